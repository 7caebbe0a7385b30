/*
 * Defines certificate validation outcome records: an error or warning pairs a ValidationStatus
 * with a message, and a warning also carries a ValidationPolicy and a uint policy value.
 */
namespace SecurityServices
{
    public struct ValidationError
    {
        public ValidationStatus m_ValidStatus;
        public string m_strValidMsg;
    };

    /// <summary>
    /// Statuses 0 to 32 run consecutively, and the second block restarts at 0x401, so
    /// InvalidServerIdentity is 0x402 and ServerAddrMismatch is 0x403. These are plain sequential
    /// numbers, not bit flags like the X509ChainStatusFlags whose names many echo, so a chain
    /// status must be mapped by name, not cast.
    /// </summary>
    public enum ValidationStatus
    {
        NoError = 0,
        NotTimeValid = 1,
        NotTimeNested = 2,
        Revoked = 3,
        NotSignatureValid = 4,
        NotValidForUsage = 5,
        UntrustedRoot = 6,
        RevocationStatusUnknown = 7,
        Cyclic = 8,
        InvalidExtension = 9,
        InvalidPolicyConstraints = 10,
        InvalidBasicConstraints = 11,
        InvalidNameConstraints = 12,
        HasNotSupportedNameConstraint = 13,
        HasNotDefinedNameConstraint = 14,
        HasNotPermittedNameConstraint = 15,
        HasExcludedNameConstraint = 16,
        PartialChain = 17,
        CtlNotTimeValid = 18,
        CtlNotSignatureValid = 19,
        CtlNotValidForUsage = 20,
        OfflineRevocation = 21,
        NoIssuanceChainPolicy = 22,
        ExplicitDistrust = 23,
        HasNotSupportedCriticalExtension = 24,
        HasWeakSignature = 25,
        HasWeakCipherStrength = 26,
        HasUnsupportedEncryptionAlgorithm = 27,
        InvalidHostName = 28,
        NotInTrustedStore = 29,
        InvalidSelfSignedCertificatesAreNotAllowed = 30,
        AcceptedByUser = 31,
        IsAboutToExpire = 32,

        NotInWhiteListCollection = 0x401,
        InvalidServerIdentity,
        ServerAddrMismatch

    };

    public struct ValidationWarning
    {
        public ValidationStatus m_ValidStatus;
        public ValidationPolicy m_Policy;
        public uint mi_PolicyValue;
        public string m_strValidMsg;
    };

    /// <summary>
    /// No explicit values are set, so EnforceExpiration is 0 and EnforceStatusCheck is 3.
    /// </summary>
    public enum ValidationPolicy
    {
        EnforceExpiration = 0,
        EnableRevocation,
        EnforceRevocation,
        EnforceStatusCheck
    };
}
