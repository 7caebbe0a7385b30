using System;

namespace SecurityServices
{
    // referencing enumeration of CAPICOM

    public enum CertificateFindType
    {
        /// <summary>
        /// Certificate Thumbprint
        /// </summary>
        Thumbprint,
        /// <summary>
        /// Subject Common Name  
        /// </summary>
        SubjectName,
        /// <summary>
        /// Subject DN (Distinguished Name)
        /// </summary>
        SubjectDistinguishedName,
        /// <summary>
        /// Issuer Common Name
        /// </summary>
        IssuerName,
        /// <summary>
        /// Issuer DN (Distinguished Name)
        /// </summary>
        IssuerDistinguishedName,
        /// <summary>
        /// Serial Number of the certificate
        /// </summary>
        SerialNumber,

        //Available only on remote Windows machine (unavailable on current CAPICOM binaries)
        TimeValid,
        /// <summary>
        /// Values follow the order of this enum, so new members belong at the end to keep existing
        /// numbers.
        /// </summary>
        TimeNotYetValid,
        TimeExpired,
        TemplateName,
        ApplicationPolicy,
        CertificatePolicy,

        // Private Extensions Type
        Extension,

        //Extension types (public extensions)
        KeyUsage,
        SubjectKeyIdentifier,
    }
}
