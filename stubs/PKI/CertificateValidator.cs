// Stand-in for the chain validation of the maker's PKI library (SE.CS.PKI.Services.CertificateValidator
// and its settings, template and result types), which is not served. It builds a certificate's chain
// from the stores it is given and the machine's Root and CA stores, and reports each fault it finds.
// It lives in the SecurityServices assembly because its statuses are that assembly's ValidationStatus
// values. Written from the callers in SecurityServices only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Security;
using SE.CS.PKI.Common;
using SecurityServices;

namespace SE.CS.PKI.Services
{
    [Flags]
    public enum X509VerificationPolicy
    {
        None = 0,
        /// <summary>A chain that ends outside the trusted store is not reported as not trusted.</summary>
        AllowUnknownCertificateAuthority = 1
    }

    /// <summary>
    /// The statuses that the validator reports, as the ValidationStatus values that
    /// SecurityServices.CertificateValidator stores them under.
    /// </summary>
    public static class X509ValidationStatus
    {
        public const ValidationStatus NotTrusted = ValidationStatus.UntrustedRoot;
        public const ValidationStatus NotTimeValid = ValidationStatus.NotTimeValid;
        public const ValidationStatus NotTimeNested = ValidationStatus.NotTimeNested;
        public const ValidationStatus SignatureInvalid = ValidationStatus.NotSignatureValid;
        public const ValidationStatus SignatureNonRoot = ValidationStatus.NotSignatureValid;
        public const ValidationStatus DigitalSignatureInvalid = ValidationStatus.NotSignatureValid;
        public const ValidationStatus Revoked = ValidationStatus.Revoked;
        public const ValidationStatus RevocationStatusUnknown = ValidationStatus.RevocationStatusUnknown;
        public const ValidationStatus ChainRevocationOffline = ValidationStatus.OfflineRevocation;
        public const ValidationStatus ChainRevocationOnlineButCorrupt = ValidationStatus.OfflineRevocation;
        public const ValidationStatus CruncherFailure = ValidationStatus.PartialChain;
    }

    public class WindowsCertificateStore
    {
        public WindowsCertificateStore(StoreName storeName, StoreLocation storeLocation)
        {
            Store = new X509Store(storeName, storeLocation);
        }

        public X509Store Store { get; private set; }

        internal X509Certificate2Collection GetCertificates()
        {
            Store.Open(OpenFlags.ReadOnly);
            try { return Store.Certificates; }
            finally { Store.Close(); }
        }
    }

    public class CertificateValidatorSettings
    {
        /// <param name="trustedStore">A chain is trusted when one of its certificates is in this store.</param>
        /// <param name="disallowedStore">A chain with a certificate in this store is not trusted.</param>
        /// <param name="chainStore">Where the chain's issuers are looked for, besides the Root and CA stores.</param>
        public CertificateValidatorSettings(WindowsCertificateStore trustedStore, WindowsCertificateStore disallowedStore, WindowsCertificateStore chainStore)
        {
            TrustedStore = trustedStore;
            DisallowedStore = disallowedStore;
            ChainStore = chainStore;
        }

        public WindowsCertificateStore TrustedStore { get; private set; }
        public WindowsCertificateStore DisallowedStore { get; private set; }
        public WindowsCertificateStore ChainStore { get; private set; }
        public bool EnableRevocationCheck { get; set; }
    }

    public class CertificateValidationTemplate
    {
        public X509VerificationPolicy X509VerificationPolicy { get; set; }
        public X509KeyUsageExtension ExpectedKeyUsage { get; set; }
        public X509BasicConstraintsExtension ExpectedBasicConstraints { get; set; }
        public bool AllowSelfSignedCertificates { get; set; }
    }

    public class CertificateValidationError
    {
        public ValidationStatus X509ValidationStatus { get; set; }
        public string ValidationMessage { get; set; }
    }

    public class CertificateValidationResult
    {
        public X509Certificate2 Certificate { get; set; }
        public List<CertificateValidationError> CertificateValidationErrors { get; } = new List<CertificateValidationError>();

        internal void Add(ValidationStatus status, X509Certificate2 certificate, string message)
        {
            CertificateValidationErrors.Add(new CertificateValidationError { X509ValidationStatus = status, ValidationMessage = message + ": " + certificate.Subject });
        }
    }

    public class CertificateValidator
    {
        public CertificateValidator(CertificateValidatorSettings settings, CertificateValidationTemplate template)
        {
            CertificateValidatorSettings = settings;
            ValidationPolicies = template;
        }

        public CertificateValidatorSettings CertificateValidatorSettings { get; private set; }
        public CertificateValidationTemplate ValidationPolicies { get; private set; }

        /// <param name="extraCertificates">More issuers to build the chain with; may be null.</param>
        /// <param name="verificationTime">The time the certificates must be valid at; null: now.</param>
        public CertificateValidationResult Validate(X509Certificate2 certificate, X509Certificate2Collection extraCertificates, DateTime? verificationTime)
        {
            DateTime now = verificationTime ?? DateTime.Now;
            CertificateValidationResult result = new CertificateValidationResult { Certificate = certificate };

            X509Certificate2Collection trusted = CertificateValidatorSettings.TrustedStore.GetCertificates();
            X509Certificate2Collection issuers = new X509Certificate2Collection(trusted);
            if (extraCertificates != null)
                issuers.AddRange(extraCertificates);
            issuers.AddRange(CertificateValidatorSettings.ChainStore.GetCertificates());
            issuers.AddRange(new WindowsCertificateStore(StoreName.CertificateAuthority, StoreLocation.LocalMachine).GetCertificates());
            issuers.AddRange(new WindowsCertificateStore(StoreName.Root, StoreLocation.LocalMachine).GetCertificates());

            // The chain runs from the certificate up to a self-signed one, or up to where no issuer is found.
            List<X509Certificate2> chain = new List<X509Certificate2> { certificate };
            X509Certificate2 top = certificate;
            while (!top.IsSelfSigned() && chain.Count < 10 && (top = FindIssuer(top, issuers)) != null)
                chain.Add(top);

            for (int i = 0; i < chain.Count; i++)
            {
                X509Certificate2 cert = chain[i];
                X509Certificate2 issuer = i + 1 < chain.Count ? chain[i + 1] : cert.IsSelfSigned() ? cert : null;
                if (now < cert.NotBefore || now > cert.NotAfter)
                    result.Add(X509ValidationStatus.NotTimeValid, cert, "The certificate is not within its validity period");
                if (issuer != cert && issuer != null && (cert.NotBefore < issuer.NotBefore || cert.NotAfter > issuer.NotAfter))
                    result.Add(X509ValidationStatus.NotTimeNested, cert, "The validity period is not within the issuer's");
                if (issuer != null && !IsSignedBy(cert, issuer))
                    result.Add(X509ValidationStatus.SignatureInvalid, cert, "The signature is not valid");
                if (CertificateValidatorSettings.EnableRevocationCheck && issuer != cert)
                    CheckRevocation(cert, issuer, result);
            }

            X509Certificate2Collection disallowed = CertificateValidatorSettings.DisallowedStore.GetCertificates();
            if (certificate.IsSelfSigned() && !ValidationPolicies.AllowSelfSignedCertificates)
                result.Add(X509ValidationStatus.NotTrusted, certificate, "Self-signed certificates are not allowed");
            else if (chain.Exists(c => disallowed.Find(X509FindType.FindByThumbprint, c.Thumbprint, false).Count > 0))
                result.Add(X509ValidationStatus.NotTrusted, certificate, "The chain holds a disallowed certificate");
            else if (!chain.Exists(c => trusted.Find(X509FindType.FindByThumbprint, c.Thumbprint, false).Count > 0)
                     && (ValidationPolicies.X509VerificationPolicy & X509VerificationPolicy.AllowUnknownCertificateAuthority) == 0)
                result.Add(X509ValidationStatus.NotTrusted, certificate, "The chain does not end in the trusted store");
            return result;
        }

        private static X509Certificate2 FindIssuer(X509Certificate2 certificate, X509Certificate2Collection candidates)
        {
            X509Certificate2 byName = null;
            foreach (X509Certificate2 candidate in candidates)
            {
                if (!candidate.SubjectName.RawData.SequenceEqual(certificate.IssuerName.RawData))
                    continue;
                if (IsSignedBy(certificate, candidate))
                    return candidate;
                byName = byName ?? candidate;
            }
            return byName;
        }

        private static bool IsSignedBy(X509Certificate2 certificate, X509Certificate2 issuer)
        {
            try
            {
                DotNetUtilities.FromX509Certificate(certificate).Verify(DotNetUtilities.FromX509Certificate(issuer).GetPublicKey());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void CheckRevocation(X509Certificate2 certificate, X509Certificate2 issuer, CertificateValidationResult result)
        {
            if (CertificateManager.GetCrlDistributionPoint(certificate) == null)
            {
                result.Add(X509ValidationStatus.RevocationStatusUnknown, certificate, "The certificate has no CRL distribution point");
                return;
            }

            GetCertificateRevocationListResult crl;
            try
            {
                using (CertificateManager manager = new CertificateManager())
                    crl = manager.GetCertificateRevocationListAsync(certificate).Result;
            }
            catch (Exception ex)
            {
                result.Add(X509ValidationStatus.ChainRevocationOffline, certificate, "The CRL could not be fetched (" + ex.GetBaseException().Message + ")");
                return;
            }

            if (!crl.IsGood)
                result.Add(X509ValidationStatus.ChainRevocationOffline, certificate, "The CRL could not be fetched (" + crl.StatusCode + ")");
            else if (issuer == null || !((CertificateRevocationList)crl.X509Crl).IsSignedBy(issuer))
                result.Add(X509ValidationStatus.RevocationStatusUnknown, certificate, "The CRL is not signed by the certificate's issuer");
            else if (crl.X509Crl.IsRevoked(certificate))
                result.Add(X509ValidationStatus.Revoked, certificate, "The certificate is revoked");
        }
    }
}
