/*
 * Tests CertificateMngt, Certificate and CertificateList from SecurityServices against the
 * machine's real certificate stores and key containers. The base class gives each test instance a
 * random tag, one manager and a temporary directory. Its helpers make self-signed certificates
 * through the manager, or issue certificates with BouncyCastle signed by a CA's own private key.
 * Every certificate made is recorded, so Dispose can remove them. Dispose first sweeps the stores
 * for any subject holding the tag, then deletes the key containers of everything recorded, and
 * only then deletes the directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using SecurityServices;
using Xunit;
using CertificateList = SecurityServices.CertificateList;

namespace SecurityTests
{
    /// <summary>
    /// Certificates made through CertificateMngt, kept in the real (file based) Mono stores. Every
    /// subject carries the test's tag; Dispose removes them from the stores with their keys.
    /// </summary>
    public abstract class CertificateTestBase : IDisposable
    {
        /// <summary>
        /// "CT" plus eight hex digits of a new GUID, e.g. "CT3f9a1c2e". Every subject made here
        /// starts with it, so the substring search in Dispose finds this test's certificates and no
        /// others. xUnit builds a new instance for each test, so each test gets its own tag and
        /// directory.
        /// </summary>
        protected readonly string Tag = "CT" + Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// One manager serves the whole test, and GetLastError reports this instance's last call.
        /// Each error assert must therefore come straight after the call it checks.
        /// </summary>
        protected readonly CertificateMngt Mngt = new CertificateMngt();
        protected readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "certtests-" + Guid.NewGuid().ToString("N"))).FullName;
        /// <summary>
        /// Certificates whose keys Dispose deletes. A certificate can appear twice, once from Track
        /// and once from the store sweep.
        /// </summary>
        private readonly List<X509Certificate2> m_Made = new List<X509Certificate2>();

        protected static long TimeT(DateTime utc) { return CertificateParamHelper.ConvertDateTime2TimeT(utc); }

        /// <summary>
        /// Names are added in the order given; no arguments gives an empty list.
        /// </summary>
        protected static SubjectAltNameList Sans(params string[] dnsNames)
        {
            SubjectAltNameList sans = new SubjectAltNameList();
            foreach (string name in dnsNames)
                sans.AddSubjectAlternativeName(SanType.DnsName, name);
            return sans;
        }

        /// <summary>A self-signed certificate with the default organization, made by CertificateMngt.</summary>
        protected Certificate SelfSigned(string name, long from = 0, long to = 0, ISubjectAltNameList sans = null)
        {
            // Organization and units are null, so the default organization applies (the test at
            // 570 checks this). Without sans, the single DNS name host.<tag>.test is used, which
            // the renewal test at 599 expects to see copied. The assert message carries the
            // manager's error text when creation returns null.
            Certificate cert = (Certificate)Mngt.CreateSelfSignedCertificate(Tag + name, CertAuthenticationType.NoAuthentication, "", from, to, null, null, sans ?? Sans("host." + Tag + ".test"));
            Assert.True(cert != null, Mngt.GetErrorMessage());
            return Track(cert);
        }

        /// <summary>
        /// Recording here lets Dispose delete the key even when the certificate never reached a
        /// store.
        /// </summary>
        protected Certificate Track(Certificate cert)
        {
            m_Made.Add(cert.X509CertObj);
            return cert;
        }

        /// <summary>
        /// A certificate issued by ca (a CA that holds its key) for the subject and public key given,
        /// with the extensions given, a CA's basic constraints when isCa, and the CRL distribution point.
        /// </summary>
        protected Certificate Issue(Certificate ca, X509Name subject, AsymmetricKeyParameter publicKey, X509Extensions extensions, bool isCa, string crlUrl)
        {
            X509V3CertificateGenerator gen = new X509V3CertificateGenerator();
            // The serial comes from the current tick count, so two certificates issued in one test
            // get different serials.
            gen.SetSerialNumber(BigInteger.ValueOf(DateTime.UtcNow.Ticks));
            // The issuer name is the CA's subject taken byte for byte from its raw data, so chain
            // building matches it exactly.
            gen.SetIssuerDN(X509Name.GetInstance(ca.X509CertObj.SubjectName.RawData));
            gen.SetSubjectDN(subject);
            gen.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            gen.SetNotAfter(DateTime.UtcNow.AddDays(30));
            gen.SetPublicKey(publicKey);
            // Every extension passed in is copied except basic constraints. A certificate issued
            // with isCa false therefore carries no basic constraints at all.
            foreach (DerObjectIdentifier oid in extensions?.GetExtensionOids() ?? new DerObjectIdentifier[0])
                if (!oid.Equals(X509Extensions.BasicConstraints))
                    gen.AddExtension(oid, extensions.GetExtension(oid));
            // A CA gets critical basic constraints marking it a CA, and critical key usage
            // allowing it to sign certificates and CRLs.
            if (isCa)
            {
                gen.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(true));
                gen.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsage.KeyCertSign | KeyUsage.CrlSign | KeyUsage.DigitalSignature | KeyUsage.KeyEncipherment));
            }
            // When crlUrl is set, one non-critical distribution point is added whose full name is
            // that URI.
            if (crlUrl != null)
                gen.AddExtension(X509Extensions.CrlDistributionPoints, false, new CrlDistPoint(new[] { new DistributionPoint(
                    new DistributionPointName(new GeneralNames(new GeneralName(GeneralName.UniformResourceIdentifier, crlUrl))), null, null) }));
            // The new X509Certificate2 is built from the encoded bytes only, so it holds no
            // private key even when the subject key's owner has one.
            return Track(new Certificate(new X509Certificate2(gen.Generate(new Asn1SignatureFactory("SHA256WITHRSA", PrivateKey(ca))).GetEncoded())));
        }

        protected static AsymmetricKeyParameter PrivateKey(Certificate cert)
        {
            // The conversion exports the private RSA parameters, so ca must hold an RSA private
            // key that can be exported.
            return DotNetUtilities.GetRsaKeyPair(cert.X509CertObj.GetRSAPrivateKey()).Private;
        }

        /// <summary>An intermediate CA under ca, named by the tag.</summary>
        protected Certificate IssueCa(Certificate ca, string name, string crlUrl)
        {
            // The subject uses the same organization and units as the manager's default, with a
            // tagged CN so Dispose finds it.
            X509Name subject = new X509Name("CN=" + Tag + name + ",O=" + CertParamConstants.Organization + ",OU=" + CertParamConstants.OrganizationalUnits);
            // Only the public half of a fresh RSA key goes into the certificate. The intermediate
            // made here therefore holds no private key and cannot be passed as ca to Issue.
            return Issue(ca, subject, DotNetUtilities.GetRsaKeyPair(RSA.Create()).Public, null, true, crlUrl);
        }

        protected static X509KeyUsageExtension Usage(X509Certificate2 cert) { return (X509KeyUsageExtension)cert.Extensions["2.5.29.15"]; }

        /// <summary>
        /// Each add is asserted, so passing the same certificate twice fails the test.
        /// </summary>
        protected static ICertificateList List(params ICertificate[] certs)
        {
            CertificateList list = new CertificateList();
            foreach (ICertificate cert in certs)
                Assert.True(list.AddCertificate(cert));
            return list;
        }

        /// <summary>
        /// Searches by thumbprint with validOnly false, so self-signed or expired certificates
        /// still count as present.
        /// </summary>
        protected static bool InStore(ICertificate cert, StoreName name, StoreLocation location = StoreLocation.LocalMachine)
        {
            return CertificateMngt.FindCertCollection(X509FindType.FindByThumbprint, cert.GetThumbprint(), false, location, name).Count > 0;
        }

        public void Dispose()
        {
            // Both locations and the four store names used by the tests are swept. Opening
            // LocalMachine stores for writing needs rights to them.
            foreach (StoreLocation location in new[] { StoreLocation.LocalMachine, StoreLocation.CurrentUser })
                foreach (StoreName name in new[] { StoreName.My, StoreName.TrustedPeople, StoreName.Root, StoreName.CertificateAuthority })
                {
                    X509Store store = new X509Store(name, location);
                    store.Open(OpenFlags.ReadWrite);
                    // FindBySubjectName matches any subject containing the tag. Certificates left
                    // in stores by a failed test are still found, and their keys are queued too.
                    foreach (X509Certificate2 cert in store.Certificates.Find(X509FindType.FindBySubjectName, Tag, false))
                    {
                        m_Made.Add(cert);
                        store.Remove(cert);
                    }
                    store.Close();
                }
            // The stand-in persists each key it makes in both key stores, named after Mono's hash.
            foreach (X509Certificate2 cert in m_Made)
                using (SHA256 sha = SHA256.Create())
                {
                    // The container name is the uppercase hex of the SHA-256 of the certificate's
                    // TBS bytes with the dashes removed, e.g. bytes 0A FF give "0AFF".
                    string container = BitConverter.ToString(sha.ComputeHash(DotNetUtilities.FromX509Certificate(cert).GetTbsCertificate())).Replace("-", "");
                    // Each name is tried in the machine key store and the user key store. With
                    // PersistKeyInCsp false, Clear deletes the container.
                    foreach (CspProviderFlags flags in new[] { CspProviderFlags.UseMachineKeyStore, CspProviderFlags.NoFlags })
                        new RSACryptoServiceProvider(new CspParameters { KeyContainerName = container, Flags = flags }) { PersistKeyInCsp = false }.Clear();
                }
            // Runs last, so an exception in the sweep above leaves the directory behind.
            Directory.Delete(Dir, true);
        }
    }

    /// <summary>
    /// xUnit does not run test classes of the same collection in parallel, so classes sharing this
    /// name take turns on the stores.
    /// </summary>
    [Collection("Certificates")]
    public class CertificateTests : CertificateTestBase
    {
        [Fact]
        public void CreateSelfSignedCertificate_HasTheSubjectDatesKeyUsageAndSansAsked()
        {
            // Midnight UTC yesterday, so the whole-second dates compare exactly after the round
            // trip at 559 and 560.
            DateTime from = DateTime.UtcNow.Date.AddDays(-1), to = from.AddDays(40);
            SubjectAltNameList sans = Sans("host." + Tag + ".test");
            sans.AddSubjectAlternativeName(SanType.IpAddress, "10.20.30.40");
            sans.AddSubjectAlternativeName(SanType.EmailAddress, "ops@" + Tag + ".test");
            // WebServerAuthentication is expected to produce the server-authentication EKU
            // 1.3.6.1.5.5.7.3.1, checked at 563.
            Certificate cert = Track((Certificate)Mngt.CreateSelfSignedCertificate(Tag + "Made", CertAuthenticationType.WebServerAuthentication, "",
                TimeT(from), TimeT(to), "Example Org", new[] { "Unit A", "Unit B" }, sans));
            X509Certificate2 x = cert.X509CertObj;

            Assert.Equal(CertMngtErrorType.NoError, Mngt.GetLastError());
            Assert.True(x.HasPrivateKey);
            Assert.Equal(Tag + "Made", CertificateParamHelper.GetCommonName(x.Subject));
            Assert.Equal("Example Org", CertificateParamHelper.GetOrganization(x.Subject));
            // The units are sorted before comparing, since their order in the subject is not
            // checked.
            Assert.Equal(new[] { "Unit A", "Unit B" }, CertificateParamHelper.GetOrganizationalUnits(x.Subject).OrderBy(u => u));
            Assert.Equal(from, x.NotBefore.ToUniversalTime());
            Assert.Equal(to, x.NotAfter.ToUniversalTime());
            Assert.True(Usage(x).Critical);
            // Self-signed certificates are expected to carry critical key usage with exactly these
            // three flags.
            Assert.Equal(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.DigitalSignature, Usage(x).KeyUsages);
            Assert.Equal("1.3.6.1.5.5.7.3.1", ((X509EnhancedKeyUsageExtension)x.Extensions["2.5.29.37"]).EnhancedKeyUsages[0].Value);
            GeneralName[] names = GeneralNames.GetInstance(x.Extensions["2.5.29.17"].RawData).GetNames();
            // BouncyCastle prints an IP address name as '#' plus hex octets: 10, 20, 30, 40 give
            // 0a, 14, 1e, 28.
            Assert.Equal(new[] { "host." + Tag + ".test", "#0a141e28", "ops@" + Tag + ".test" }, names.Select(n => n.Name.ToString()));

            // The named-argument overload returns an X509Certificate2. It falls back to the
            // default organization, and its expiry comes from the DateTime passed.
            X509Certificate2 plain = Mngt.CreateSelfSignedCertificate(Tag + "Plain", dtExpirationAfter: to, pISubAltNameList: Sans("plain.test"));
            Track(new Certificate(plain));
            Assert.True(plain.HasPrivateKey);
            Assert.Equal(CertParamConstants.Organization, CertificateParamHelper.GetOrganization(plain.Subject));
            Assert.Equal(to, plain.NotAfter.ToUniversalTime());

            // An empty common name gives null rather than an exception and sets EmptyOrNull.
            Assert.Null(Mngt.CreateSelfSignedCertificate("", CertAuthenticationType.NoAuthentication, "", 0, 0, null, null, null));
            Assert.Equal(CertMngtErrorType.EmptyOrNull, Mngt.GetLastError());

            // The key's access list grants nothing to every authenticated user.
            byte[] descriptor = CertificateParamHelper.GetCngKeyCreationParameters("Microsoft Software Key Storage Provider").Parameters.Single(p => p.Name == "Security Descr").GetValue();
            Assert.DoesNotContain(new RawSecurityDescriptor(descriptor, 0).DiscretionaryAcl.Cast<CommonAce>(), a => a.SecurityIdentifier.IsWellKnown(WellKnownSidType.AuthenticatedUserSid));
        }

        [Fact]
        public void CreateSelfSignedCertByExistingCertAndByCert_CopyTheSubjectWithANewKey()
        {
            Certificate old = SelfSigned("Renewed");
            // The original must be in the personal store, since the renewal looks it up by common
            // name there.
            Assert.True(Mngt.AddCertificateToStore(old));
            DateTime to = DateTime.UtcNow.Date.AddDays(10);

            ICertificate renewed = Track((Certificate)Mngt.CreateSelfSignedCertByExistingCert(Tag + "Renewed", "", 0, TimeT(to)));
            ICertificate copy = Track((Certificate)Mngt.CreateSelfSignedCertByCert(old, "", 0, TimeT(to)));

            // Both paths must keep the CN, default organization, key usage and SAN, but carry a
            // new key and thumbprint and the new expiry.
            foreach (Certificate made in new[] { renewed, copy })
            {
                Assert.Equal(old.GetSubjectCommonName(), made.GetSubjectCommonName());
                Assert.Equal(CertParamConstants.Organization, CertificateParamHelper.GetOrganization(made.X509CertObj.Subject));
                Assert.NotEqual(old.GetThumbprint(), made.GetThumbprint());
                Assert.True(made.IsCertSelfSigned() && made.HasPrivateKey());
                Assert.Equal(to, made.X509CertObj.NotAfter.ToUniversalTime());
                Assert.Equal(Usage(old.X509CertObj).KeyUsages, Usage(made.X509CertObj).KeyUsages);
                Assert.Equal("host." + Tag + ".test", ((SubjectAltNameList)made.GetSubjectAlternativeNames()).GetSANnamesList.Single().GetSANValue);
            }

            // A CN with no stored certificate gives null and NotFound.
            Assert.Null(Mngt.CreateSelfSignedCertByExistingCert(Tag + "Missing", "", 0, 0));
            Assert.Equal(CertMngtErrorType.NotFound, Mngt.GetLastError());
        }

        [Fact]
        public void Stores_AddReplaceAndRemoveCertificatesAndRootChains()
        {
            // Both certificates share one CN, so replacing by CN swaps one for the other.
            Certificate cert = SelfSigned("Stored"), newer = SelfSigned("Stored");
            Assert.True(Mngt.AddCertificateToStore(cert));
            Assert.False(Mngt.AddCertificateToStore(cert));
            Assert.Equal(CertMngtErrorType.AlreadyExist, Mngt.GetLastError());
            // The white-list store is TrustedPeople, as the InStore checks at 621 show.
            Assert.False(Mngt.IsCertificateInWhiteListStore(cert));
            Assert.True(Mngt.AddCertificateToWhiteListStore(cert));
            Assert.True(Mngt.IsCertificateInWhiteListStore(cert));
            Assert.False(Mngt.AddCertificateToWhiteListStore(cert));
            Assert.Equal(CertMngtErrorType.AlreadyExist, Mngt.GetLastError());

            Assert.True(Mngt.ReplaceCertificateInStore(newer));
            Assert.True(Mngt.ReplaceCertificateInWhiteListStore(newer));
            // Replacing removed the older certificate from both stores, since it has the same CN.
            Assert.False(InStore(cert, StoreName.My) || InStore(cert, StoreName.TrustedPeople));
            Assert.True(InStore(newer, StoreName.My) && Mngt.IsCertificateInWhiteListStore(newer));

            Assert.True(Mngt.RemCertificateFromStore(newer));
            // Removing deletes the certificate from TrustedPeople as well as from My.
            Assert.False(InStore(newer, StoreName.My) || InStore(newer, StoreName.TrustedPeople));
            Assert.False(Mngt.RemCertificateFromStore(newer));
            Assert.Equal(CertMngtErrorType.NotFound, Mngt.GetLastError());

            Certificate root = SelfSigned("Root");
            ICertificateList chain = List(root, IssueCa(root, "Intermediate", null));
            Assert.True(Mngt.AddRootChainToStore(chain));
            // The root goes to Root and the intermediate to CertificateAuthority.
            Assert.True(InStore(chain.GetAt(0), StoreName.Root) && InStore(chain.GetAt(1), StoreName.CertificateAuthority));
            Assert.False(Mngt.AddRootChainToStore(chain));
            Assert.Equal(CertMngtErrorType.AlreadyExist, Mngt.GetLastError());
            Assert.True(Mngt.ReplaceRootChainInStore(chain));
            Assert.True(InStore(chain.GetAt(0), StoreName.Root) && InStore(chain.GetAt(1), StoreName.CertificateAuthority));
            Assert.True(Mngt.RemRootChainFromStore(chain));
            Assert.False(InStore(chain.GetAt(0), StoreName.Root) || InStore(chain.GetAt(1), StoreName.CertificateAuthority));
            Assert.False(Mngt.RemRootChainFromStore(chain));
            Assert.Equal(CertMngtErrorType.NotFound, Mngt.GetLastError());
        }

        [Fact]
        public void Find_ByThumbprintNamesProductAndEachFindType()
        {
            DateTime from = DateTime.UtcNow.Date.AddDays(-1), to = from.AddDays(20);
            Certificate mine = SelfSigned("Found", TimeT(from), TimeT(to)), white = SelfSigned("White");
            Certificate product = SelfSigned("Prod");
            Certificate product2 = Track((Certificate)Mngt.CreateSelfSignedCertificate(Tag + "ProdV2.1_" + Environment.MachineName, CertAuthenticationType.WebServerAuthentication, "", 0, 0, null, null, Sans("p.test")));
            // product is never stored, so the thumbprint search at 657 must miss it.
            Assert.True(Mngt.AddCertificateToStore(mine) && Mngt.AddCertificateToStore(product2) && Mngt.AddCertificateToWhiteListStore(white));

            Assert.Equal(mine.GetThumbprint(), Mngt.FindCertByThumbprint(mine.GetThumbprint()).GetThumbprint());
            Assert.Equal(white.GetThumbprint(), Mngt.FindCertByThumbprint(white.GetThumbprint()).GetThumbprint());
            // Lowercase "found" still matches, so the CN comparison ignores case. The prefix at
            // 659 misses, so the whole CN must match.
            Assert.Equal(mine.GetThumbprint(), Mngt.FindCertBySubjectCN(Tag + "found").GetThumbprint());
            // Self-signed, so the issuer CN equals the subject CN. The search also covers the
            // white-list store.
            Assert.Equal(white.GetThumbprint(), Mngt.FindCertByIssuerCN(Tag + "White").GetThumbprint());
            // The product search finds a CN made of product name, "V", version, "_" and machine
            // name, as product2's CN shows.
            Assert.Equal(product2.GetThumbprint(), Mngt.FindCertByProductName(Tag + "Prod", "2.1").GetThumbprint());
            Assert.Null(Mngt.FindCertByThumbprint(product.GetThumbprint()));
            Assert.Equal(CertMngtErrorType.NotFound, Mngt.GetLastError());
            Assert.Null(Mngt.FindCertBySubjectCN(Tag + "Foun"));
            // For an unknown product name the search throws instead of returning null, and still
            // records NotSupportedProduct.
            Assert.Throws<CertMngtException>(() => Mngt.FindCertByProductName(Tag + "Unknown", ""));
            Assert.Equal(CertMngtErrorType.NotSupportedProduct, Mngt.GetLastError());

            X509Certificate2 x = mine.X509CertObj;
            string ski = ((X509SubjectKeyIdentifierExtension)x.Extensions["2.5.29.14"]).SubjectKeyIdentifier;
            // Each value should match mine. Time finds use now (valid), the day before from (not
            // yet valid) and the day after to (expired). IssuerName uses the subject CN since mine
            // is self-signed.
            Dictionary<CertificateFindType, object> finds = new Dictionary<CertificateFindType, object>
            {
                { CertificateFindType.Thumbprint, x.Thumbprint }, { CertificateFindType.SubjectName, Tag + "Found" },
                { CertificateFindType.SubjectDistinguishedName, x.Subject }, { CertificateFindType.IssuerName, Tag + "Found" },
                { CertificateFindType.IssuerDistinguishedName, x.Issuer }, { CertificateFindType.SerialNumber, x.SerialNumber },
                { CertificateFindType.TimeValid, TimeT(DateTime.UtcNow) }, { CertificateFindType.TimeNotYetValid, TimeT(from.AddDays(-1)) },
                { CertificateFindType.TimeExpired, TimeT(to.AddDays(1)) }, { CertificateFindType.Extension, "2.5.29.17" },
                { CertificateFindType.KeyUsage, X509KeyUsageFlags.KeyCertSign }, { CertificateFindType.SubjectKeyIdentifier, ski },
            };
            foreach (KeyValuePair<CertificateFindType, object> find in finds)
            {
                CertificateList found = (CertificateList)Mngt.FindCertificate(find.Key, find.Value, false);
                // Other certificates may match too; the test only needs mine among the results.
                Assert.True(found != null && found.GetCertList.Any(c => c.GetThumbprint() == x.Thumbprint), find.Key.ToString());
            }
            Assert.Equal(white.GetThumbprint(), Mngt.FindCertificate(CertificateFindType.SubjectName, Tag + "White", false).GetAt(0).GetThumbprint());
            // No certificate made here carries a template or policy, so both finds give null.
            Assert.Null(Mngt.FindCertificate(CertificateFindType.TemplateName, Tag, false));
            Assert.Null(Mngt.FindCertificate(CertificateFindType.CertificatePolicy, "1.3.6.1.4.1.32473.9", false));

            ICertificateList list = Mngt.CreateCertificateList(new[] { Tag + "Found", Tag + "White" });
            // The list keeps the order of the names asked for.
            Assert.Equal(new[] { mine.GetThumbprint(), white.GetThumbprint() }, new[] { list.GetAt(0).GetThumbprint(), list.GetAt(1).GetThumbprint() });
            // One missing name makes the whole result null, with NotFound.
            Assert.Null(Mngt.CreateCertificateList(new[] { Tag + "Found", Tag + "Missing" }));
            Assert.Equal(CertMngtErrorType.NotFound, Mngt.GetLastError());
        }

        [Fact]
        public void ImportAndExport_RawDataFilesAndZippedLists()
        {
            Certificate cert = SelfSigned("Saved"), other = SelfSigned("Other");
            Assert.Equal(cert.GetThumbprint(), Mngt.CreateCertificateByRawData(cert.GetRawData()).GetThumbprint());
            Assert.Null(Mngt.CreateCertificateByRawData(new byte[0]));
            Assert.Equal(CertMngtErrorType.EmptyOrNull, Mngt.GetLastError());

            string cer = Path.Combine(Dir, "c.cer"), pfx = Path.Combine(Dir, "c.pfx");
            Assert.True(Mngt.SaveCertificate(cert, cer));
            ICertificate imported = Mngt.ImportCertificate(cer);
            Assert.Equal(cert.GetThumbprint(), imported.GetThumbprint());
            // A .cer file carries no private key; the password-protected .pfx at 702 does.
            Assert.False(imported.HasPrivateKey());
            Assert.True(Mngt.SaveCertificate(cert, pfx, X509_ContentType.Pkcs12, "secret"));
            X509Certificate2 fromPfx = new X509Certificate2(pfx, "secret");
            Assert.True(fromPfx.HasPrivateKey, "key");
            Assert.Equal(cert.GetThumbprint(), fromPfx.Thumbprint);
            // A .txt path is rejected by its extension and sets FileExtensionError.
            Assert.False(Mngt.SaveCertificate(cert, Path.Combine(Dir, "c.txt")));
            Assert.Equal(CertMngtErrorType.FileExtensionError, Mngt.GetLastError());

            CertificateList list = (CertificateList)List(cert, other);
            Assert.False(list.AddCertificate(cert));
            Assert.Equal(CertMngtErrorType.AlreadyExist, list.GetLastError());
            Assert.Equal(other.GetThumbprint(), list.GetAt(1).GetThumbprint());
            // Index 2 of a two-item list gives null and OutOfRange rather than throwing.
            Assert.Null(list.GetAt(2));
            Assert.Equal(CertMngtErrorType.OutOfRange, list.GetLastError());
            Assert.True(list.RemCertificate(other));
            Assert.False(list.RemCertificate(other));
            Assert.Equal(CertMngtErrorType.ItemRemoveError, list.GetLastError());
            // Re-adding other restores the order cert, other, which the zip checks below rely on.
            Assert.True(list.AddCertificate(other));

            string zip = Path.Combine(Dir, "list.zip");
            Assert.True(list.ZipCertificateList(zip));
            // The CNs are read straight from the archive, in list order.
            Assert.Equal(new[] { Tag + "Saved", Tag + "Other" }, list.GetCertSubjectCNListFromZip(zip));
            CertificateList unzipped = new CertificateList();
            Assert.True(unzipped.UnZipImportCertificateList(zip));
            Assert.Equal(new[] { cert.GetThumbprint(), other.GetThumbprint() }, unzipped.GetCertList.Select(c => c.GetThumbprint()));
        }

        [Fact]
        public void Certificate_FieldsNamesRawDataSansAndValidityPeriod()
        {
            // A validity of about ten days and one hour, of which nine days have passed.
            DateTime from = DateTime.UtcNow.AddDays(-9), to = DateTime.UtcNow.AddDays(1).AddHours(1);
            SubjectAltNameList sans = Sans("a." + Tag + ".test");
            sans.AddSubjectAlternativeName(SanType.EmailAddress, "b@" + Tag + ".test");
            Certificate cert = SelfSigned("Fields", TimeT(from), TimeT(to), sans);
            X509Certificate2 x = cert.X509CertObj;

            X509_Certificate2Fields fields;
            Assert.True(cert.GetCertificateFields(out fields));
            // X.509 version 3; the signature OID checked at 745 is SHA-256 with RSA.
            Assert.Equal(3, fields.m_iVersion);
            Assert.Equal(x.Subject, fields.m_strSubjectName);
            Assert.Equal(x.Issuer, fields.m_strIssuerName);
            Assert.Equal(x.SerialNumber, fields.m_strSialNumber);
            Assert.Equal(TimeT(from), fields.m_iNotBefore);
            Assert.Equal(TimeT(to), fields.m_iNotAfter);
            Assert.Equal("1.2.840.113549.1.1.11", fields.m_stOidSigntureAlgo.m_strValue);
            Assert.Equal(x.Thumbprint, cert.GetThumbprint());
            Assert.Equal(Tag + "Fields", cert.GetSubjectCommonName());
            Assert.Equal(Tag + "Fields", cert.GetIssuerCommonName());
            Assert.Equal(x.RawData, cert.GetRawData());
            Assert.Equal((uint)x.RawData.Length, cert.GetRawDataLength());
            Assert.Equal(new[] { SanType.DnsName + "=a." + Tag + ".test", SanType.EmailAddress + "=b@" + Tag + ".test" },
                ((SubjectAltNameList)cert.GetSubjectAlternativeNames()).GetSANnamesList.Select(s => s.GetSANType + "=" + s.GetSANValue));
            Assert.True(cert.IsCertSelfSigned());
            Assert.False(cert.IsCertCASigned());

            int days;
            // 80% of about 10.04 days is about 8.03 days, and now is 9 days in, so the threshold
            // is passed. Expiry is about 1 day 1 hour away, reported as 1 day.
            Assert.True(cert.IsNowAfterThresholdInValidityPeriod(80, out days));
            Assert.Equal(1, days);
            // 95% is about 9.54 days, not yet reached at 9 days.
            Assert.False(cert.IsNowAfterThresholdInValidityPeriod(95, out days));
            Assert.Throws<CertMngtException>(() => cert.IsNowAfterThresholdInValidityPeriod(-1, out days));
            Assert.Equal(CertMngtErrorType.OutOfRange, cert.GetLastError());
            // A Certificate with no X509 object attached gives false.
            Assert.False(new Certificate().GetCertificateFields(out fields));
            Assert.Equal(CertMngtErrorType.NotAttached, cert.GetLastError());
        }

        [Fact]
        public void Certificate_StaysUsableWhenAnotherWrapperOfItIsCollected()
        {
            // The manager and the list that wrapped the certificate are garbage once the helper
            // returns. Collecting and finalizing them must leave the returned certificate working.
            ICertificate cert = MadeByATemporaryManager();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.Equal(Tag + "Kept", cert.GetSubjectCommonName());
        }

        /// <summary>
        /// NoInlining keeps the helper's locals out of the test method's frame, so they become
        /// collectable before GC.Collect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ICertificate MadeByATemporaryManager()
        {
            Certificate cert = (Certificate)new CertificateMngt().CreateSelfSignedCertificate(Tag + "Kept", CertAuthenticationType.NoAuthentication, "", 0, 0, null, null, Sans("k.test"));
            List(cert);
            return Track(cert);
        }
    }
}
