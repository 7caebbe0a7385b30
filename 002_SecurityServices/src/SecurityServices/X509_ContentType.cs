namespace SecurityServices
{
    /// <summary>
    /// Certificate export content types for COM callers. The values equal those of
    /// System.Security.Cryptography.X509Certificates.X509ContentType, to which CertificateMngt
    /// casts them.
    /// </summary>
    public enum X509_ContentType
    {
        Unknown = 0,
        Cert = 1,
        SerializedCert = 2,
        Pfx = 3,
        Pkcs12 = 3,
        SerializedStore = 4,
        Pkcs7 = 5,
        Authenticode = 6
    }
}
