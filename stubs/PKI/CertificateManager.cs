// Stand-in for the certificate services of the maker's PKI library (SE.CS.PKI.Services.CertificateManager),
// which is not served. It makes self-signed certificates and PKCS#10 requests and fetches certificate
// revocation lists over HTTP, with BouncyCastle where Mono's own classes (CertificateRequest, CngKey)
// throw. Written from the callers in SecurityServices only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Extension;
using SE.CS.PKI.Common;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;
using X509Extension = System.Security.Cryptography.X509Certificates.X509Extension;

namespace SE.CS.PKI.Services
{
    public class GetCertificateRevocationListResult
    {
        public bool IsGood { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public IX509Crl X509Crl { get; set; }
    }

    public class CertificateManager : IDisposable
    {
        private readonly HttpClient m_Http;
        private readonly bool m_OwnsHttp;

        /// <param name="httpClient">Client for the CRL downloads; null: the manager makes its own.</param>
        public CertificateManager(HttpClient httpClient = null)
        {
            m_OwnsHttp = httpClient == null;
            m_Http = httpClient ?? new HttpClient();
        }

        public void Dispose()
        {
            if (m_OwnsHttp)
                m_Http.Dispose();
        }

        /// <summary>
        /// Makes an RSA key of the requested size and a v3 certificate signed by it, with exactly
        /// the requested subject, validity and extensions. The result holds its private key.
        /// </summary>
        public X509Certificate2 CreateCertificate(CngCertificateParameters parameters)
        {
            RsaKeyPairGenerator keyGenerator = new RsaKeyPairGenerator();
            keyGenerator.Init(new KeyGenerationParameters(new SecureRandom(), parameters.AlgorithmParameter.KeySize));
            AsymmetricCipherKeyPair keys;
            // Mono re-encodes a private key (for its native certificate code and for PKCS#12) with
            // its numbers padded to full length, and loses the key when a number is a byte or more
            // shorter than that. Such keys are drawn again.
            do
                keys = keyGenerator.GenerateKeyPair();
            while (!HasFullLengthNumbers((RsaPrivateCrtKeyParameters)keys.Private));

            X509Name name = X509Name.GetInstance(parameters.SubjectName.RawData);
            X509V3CertificateGenerator generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(new BigInteger(1, SecureRandom.GetNextBytes(new SecureRandom(), 16)));
            generator.SetIssuerDN(name);
            generator.SetSubjectDN(name);
            generator.SetNotBefore(parameters.NotBefore.ToUniversalTime());
            generator.SetNotAfter(parameters.NotAfter.ToUniversalTime());
            generator.SetPublicKey(keys.Public);

            List<X509Extension> extensions = new List<X509Extension> { parameters.BasicConstraints, parameters.KeyUsage, parameters.EnhancedKeyUsageExtension };
            if (parameters.AddSubjectKeyIdentifierExtension)
                extensions.Add(new X509Extension("2.5.29.14", X509ExtensionUtilities.CreateSubjectKeyIdentifier(keys.Public).GetEncoded(), false));
            extensions.Add(parameters.SubjectAltNames.Build());
            if (parameters.CertificateExtensions != null)
                extensions.AddRange(parameters.CertificateExtensions);
            foreach (X509Extension extension in extensions)
                if (extension != null)
                    generator.AddExtension(new DerObjectIdentifier(extension.Oid.Value), new Org.BouncyCastle.Asn1.X509.X509Extension(extension.Critical, new DerOctetString(extension.RawData)));

            X509Certificate certificate = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", keys.Private));
            RSA key = PersistKey(certificate, (RsaPrivateCrtKeyParameters)keys.Private);
            return new X509Certificate2(certificate.GetEncoded()).CopyWithPrivateKey(key);
        }

        /// <summary>
        /// A DER PKCS#10 request for the certificate's subject and key, with the challenge password
        /// (when not empty) and the certificate's extensions, signed with the certificate's key.
        /// </summary>
        public byte[] CreateCertificateSigningRequest(X509Certificate2 certificate, string challengePassword)
        {
            List<Asn1Encodable> attributes = new List<Asn1Encodable>();
            if (!string.IsNullOrEmpty(challengePassword))
                attributes.Add(new AttributePkcs(PkcsObjectIdentifiers.Pkcs9AtChallengePassword, new DerSet(new DerUtf8String(challengePassword))));
            X509Extensions extensions = DotNetUtilities.FromX509Certificate(certificate).CertificateStructure.TbsCertificate.Extensions;
            if (extensions != null)
                attributes.Add(new AttributePkcs(PkcsObjectIdentifiers.Pkcs9AtExtensionRequest, new DerSet(extensions)));

            AsymmetricCipherKeyPair keys = DotNetUtilities.GetRsaKeyPair(certificate.GetRSAPrivateKey());
            Pkcs10CertificationRequest request = new Pkcs10CertificationRequest(new Asn1SignatureFactory("SHA256WITHRSA", keys.Private),
                X509Name.GetInstance(certificate.SubjectName.RawData), keys.Public, new DerSet(attributes.ToArray()));
            return request.GetDerEncoded();
        }

        /// <summary>
        /// Fetches the CRL named by the certificate's CRL distribution point. A certificate without
        /// an HTTP distribution point gives NotFound.
        /// </summary>
        public async Task<GetCertificateRevocationListResult> GetCertificateRevocationListAsync(X509Certificate2 certificate)
        {
            GetCertificateRevocationListResult result = new GetCertificateRevocationListResult { StatusCode = HttpStatusCode.NotFound };
            string url = GetCrlDistributionPoint(certificate);
            if (url == null)
                return result;

            using (HttpResponseMessage response = await m_Http.GetAsync(url).ConfigureAwait(false))
            {
                result.StatusCode = response.StatusCode;
                if (response.IsSuccessStatusCode)
                {
                    result.X509Crl = new CertificateRevocationList(await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
                    result.IsGood = true;
                }
            }
            return result;
        }

        internal static string GetCrlDistributionPoint(X509Certificate2 certificate)
        {
            X509Extension extension = certificate.Extensions["2.5.29.31"];
            if (extension == null)
                return null;
            foreach (DistributionPoint point in CrlDistPoint.GetInstance(Asn1Object.FromByteArray(extension.RawData)).GetDistributionPoints())
            {
                GeneralNames names = point.DistributionPointName?.Name as GeneralNames;
                if (names == null)
                    continue;
                foreach (GeneralName name in names.GetNames())
                    if (name.TagNo == GeneralName.UniformResourceIdentifier && name.Name.ToString().StartsWith("http", StringComparison.OrdinalIgnoreCase))
                        return name.Name.ToString();
            }
            return null;
        }

        private static bool HasFullLengthNumbers(RsaPrivateCrtKeyParameters key)
        {
            int length = (key.Modulus.BitLength + 7) / 8;
            return (key.Exponent.BitLength + 7) / 8 == length
                && new[] { key.P, key.Q, key.DP, key.DQ, key.QInv }.All(n => (n.BitLength + 7) / 8 == length / 2);
        }

        // Mono's X509Store gives a stored certificate its private key from the key container named
        // after Mono.Security's hash of the certificate (its to-be-signed part hashed with the
        // signature's algorithm, upper-case hex): in the machine key store for the LocalMachine
        // stores, in the user's key store for the CurrentUser stores. The key is kept in both.
        private static RSA PersistKey(X509Certificate certificate, RsaPrivateCrtKeyParameters privateKey)
        {
            string container;
            using (SHA256 sha256 = SHA256.Create())
                container = BitConverter.ToString(sha256.ComputeHash(certificate.GetTbsCertificate())).Replace("-", "");

            RSAParameters parameters = DotNetUtilities.ToRSAParameters(privateKey);
            RSACryptoServiceProvider key = null;
            foreach (CspProviderFlags flags in new[] { CspProviderFlags.UseMachineKeyStore, CspProviderFlags.NoFlags })
            {
                key = new RSACryptoServiceProvider(new CspParameters { KeyContainerName = container, Flags = flags });
                key.ImportParameters(parameters);
                // Set after the import: Mono saves the key that the provider holds at this moment.
                key.PersistKeyInCsp = true;
            }
            return key;
        }
    }

    /// <summary>A CRL parsed by BouncyCastle.</summary>
    internal class CertificateRevocationList : IX509Crl
    {
        private readonly X509Crl m_Crl;

        public CertificateRevocationList(byte[] rawData)
        {
            m_Crl = new X509CrlParser().ReadCrl(rawData);
            RawData = m_Crl.GetEncoded();
        }

        public DateTime EffectiveDate { get { return m_Crl.ThisUpdate.ToUniversalTime(); } }
        public DateTime? NextUpdate { get { return m_Crl.NextUpdate?.ToUniversalTime(); } }
        public X500DistinguishedName Issuer { get { return new X500DistinguishedName(m_Crl.IssuerDN.GetEncoded()); } }
        public string Version { get { return m_Crl.Version.ToString(); } }
        public byte[] RawData { get; private set; }
        public Oid Oid { get { return new Oid(m_Crl.SigAlgOid); } }

        public bool IsRevoked(X509Certificate2 certificate)
        {
            return m_Crl.IsRevoked(DotNetUtilities.FromX509Certificate(certificate));
        }

        internal bool IsSignedBy(X509Certificate2 issuer)
        {
            try
            {
                m_Crl.Verify(DotNetUtilities.FromX509Certificate(issuer).GetPublicKey());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
