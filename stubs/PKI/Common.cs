// Stand-in for the common part of the maker's PKI library (SE.CS.PKI.Common), which is not served:
// the OIDs, the certificate creation parameters, the X509Certificate2 helpers and the CRL interface
// that SecurityServices calls. Written from those callers only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace SE.CS.PKI.Common
{
    public static class Constants
    {
        public static readonly Oid SubjectAlternativeNames = new Oid("2.5.29.17");
        public static readonly Oid ServerAuthentication = new Oid("1.3.6.1.5.5.7.3.1");
        public static readonly Oid ClientAuthentication = new Oid("1.3.6.1.5.5.7.3.2");

        // The role extension is a private OID of the product whose value is not known here. This
        // stand-in gives it one under the documentation arc of private enterprise numbers (RFC 5612).
        public static readonly Oid RoleExtension = new Oid("1.3.6.1.4.1.32473.1.1");
    }

    public static class X509Certificate2Extensions
    {
        /// <summary>Issuer and subject are the same name.</summary>
        public static bool IsSelfSigned(this X509Certificate2 cert)
        {
            return cert.SubjectName.RawData.SequenceEqual(cert.IssuerName.RawData);
        }

        public static X509BasicConstraintsExtension GetX509BasicConstraintsExtension(this X509Certificate2 cert)
        {
            X509Extension ext = cert.Extensions["2.5.29.19"];
            return ext == null ? null : ext as X509BasicConstraintsExtension ?? new X509BasicConstraintsExtension(ext, ext.Critical);
        }

        public static X509KeyUsageExtension GetKeyUsageExtension(this X509Certificate2 cert)
        {
            X509Extension ext = cert.Extensions["2.5.29.15"];
            return ext == null ? null : ext as X509KeyUsageExtension ?? new X509KeyUsageExtension(ext, ext.Critical);
        }
    }

    public class AlgorithmParameter
    {
        public int KeySize { get; set; } = 2048;
    }

    /// <summary>
    /// What a new certificate is made of: subject, key, validity and extensions. The key creation
    /// parameters and the algorithm name are kept as advice; keys are RSA keys made in software.
    /// </summary>
    public class CngCertificateParameters
    {
        public CngCertificateParameters(X500DistinguishedName subjectName, CngKeyCreationParameters keyCreationParameters)
        {
            SubjectName = subjectName;
            KeyCreationParameters = keyCreationParameters;
            NotBefore = DateTime.UtcNow;
            NotAfter = NotBefore.AddYears(1);
        }

        public X500DistinguishedName SubjectName { get; private set; }
        public CngKeyCreationParameters KeyCreationParameters { get; private set; }
        public CngAlgorithm CngAlgorithm { get; set; }
        public AlgorithmParameter AlgorithmParameter { get; } = new AlgorithmParameter();
        public DateTime NotBefore { get; set; }
        public DateTime NotAfter { get; set; }
        public X509BasicConstraintsExtension BasicConstraints { get; set; }
        public X509KeyUsageExtension KeyUsage { get; set; }
        public X509EnhancedKeyUsageExtension EnhancedKeyUsageExtension { get; set; }
        public bool AddSubjectKeyIdentifierExtension { get; set; }
        public SubjectAlternativeNameBuilder SubjectAltNames { get; } = new SubjectAlternativeNameBuilder();
        public List<X509Extension> CertificateExtensions { get; set; }
    }

    public interface IX509Crl
    {
        DateTime EffectiveDate { get; }
        DateTime? NextUpdate { get; }
        X500DistinguishedName Issuer { get; }
        string Version { get; }
        byte[] RawData { get; }
        Oid Oid { get; }
        bool IsRevoked(X509Certificate2 certificate);
    }
}
