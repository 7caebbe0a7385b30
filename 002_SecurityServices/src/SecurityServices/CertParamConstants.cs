namespace SecurityServices
{
    /// <summary>
    /// Different certificate crypto provider
    /// </summary>
    public static class CertParamConstants
    {
        /// <summary>
        /// Crypto provider (microsoft TPM)
        /// </summary>
        public const string PlaformCryptoProvider = "Microsoft Platform Crypto Provider";

        /// <summary>
        /// Crypto provider (software)
        /// </summary>
        public const string SoftwareCryptoProvider = "Microsoft Software Key Storage Provider";

        /// <summary>
        /// Crypto provider (Zallanex TPM)
        /// </summary>
        public const string ZallanexCryptoProvider = "Zallanex TPM Storage Provider";

        /// <summary>
        /// Certificate mandatory values
        /// </summary>
        public const string Organization = "ZALLANEX-ELECTRIC.COM";

        /// <summary>
        /// Used together with Organization as mandatory subject values in certificate requests.
        /// </summary>
        public const string OrganizationalUnits = "Zallanex Electric Industries SAS";
    }
}
