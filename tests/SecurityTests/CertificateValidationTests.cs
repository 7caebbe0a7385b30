/*
 * Tests certificate validation, CRL reading and certificate enrolment through the Mngt and
 * CertificateEnrollment services. FileServer listens on a free loopback port and answers each
 * request from its Files dictionary. xUnit hands the test class one shared FileServer through the
 * class fixture. PublishCrl writes each CA's signed CRL into it under a name built from the CA's
 * thumbprint, which is the same name CrlUrl puts into issued certificates, so their distribution
 * point resolves to that CRL. The tests build certificates with the base class helpers, put them
 * in stores, set validation policies and compare the statuses recorded on each certificate after a
 * validation call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using SecurityServices;
using Xunit;

namespace SecurityTests
{
    /// <summary>A tiny HTTP server on 127.0.0.1 that serves the files put into it (CRLs here).</summary>
    public sealed class FileServer : IDisposable
    {
        /// <summary>
        /// Listens under the single prefix Url. Dispose closes it, and that ends the accept loop in
        /// Serve.
        /// </summary>
        private readonly HttpListener m_Listener = new HttpListener();
        /// <summary>
        /// Keyed by request path without the leading slash. The tests write it and listener
        /// callbacks read it on other threads, so both sides lock on the dictionary itself.
        /// </summary>
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public readonly string Url;

        public FileServer()
        {
            // Binding port 0 makes the system choose a free port. The port is read back and the
            // probe released before HttpListener registers the URL.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            m_Listener.Prefixes.Add(Url);
            m_Listener.Start();
            // Only one context is awaited at a time, and Serve starts the next wait each time it
            // runs.
            m_Listener.BeginGetContext(Serve, null);
        }

        private void Serve(IAsyncResult request)
        {
            HttpListenerContext context;
            try
            {
                // The next wait starts before this response is written, so another request can be
                // accepted meanwhile. Once Dispose has closed the listener, EndGetContext throws
                // and the callback returns without starting another wait.
                context = m_Listener.EndGetContext(request);
                m_Listener.BeginGetContext(Serve, null);
            }
            catch (Exception)
            {
                return;
            }
            byte[] body;
            // A request for /abc.crl looks up the key "abc.crl". An unknown key leaves body null.
            lock (Files)
                Files.TryGetValue(context.Request.Url.AbsolutePath.TrimStart('/'), out body);
            // Unknown files get a 404 with an empty body.
            context.Response.StatusCode = body == null ? 404 : 200;
            if (body != null)
                context.Response.OutputStream.Write(body, 0, body.Length);
            // Close sends the response and releases the context.
            context.Response.Close();
        }

        public void Dispose() { m_Listener.Close(); }
    }

    /// <summary>
    /// Tests in the same xUnit collection don't run in parallel, so they don't interleave their
    /// changes to the shared certificate stores and policies.
    /// </summary>
    [Collection("Certificates")]
    public class CertificateValidationTests : CertificateTestBase, IClassFixture<FileServer>
    {
        /// <summary>
        /// Cut to whole seconds because CRL times are encoded to the second, so the times read back
        /// compare equal. It is then set an hour back so thisUpdate lies in the past. For example
        /// 10:15:42.7 becomes 10:15:42 and then 09:15:42. As a static field it is the same for
        /// every test in the run.
        /// </summary>
        private static readonly DateTime CrlIssued = new DateTime(DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond * TimeSpan.TicksPerSecond, DateTimeKind.Utc).AddHours(-1);
        private readonly FileServer m_Crls;

        public CertificateValidationTests(FileServer crls) { m_Crls = crls; }

        /// <summary>
        /// Keeps only the statuses, in recorded order, so tests can assert an exact list.
        /// </summary>
        private static ValidationStatus[] Errors(Certificate cert) { return cert.ValidationErrors.Select(e => e.m_ValidStatus).ToArray(); }

        /// <summary>
        /// Gives the same file name PublishCrl stores under, so a certificate issued with this URL
        /// finds its CA's CRL.
        /// </summary>
        private string CrlUrl(Certificate ca) { return m_Crls.Url + ca.GetThumbprint() + ".crl"; }

        /// <summary>Serves ca's CRL, which lists the certificates given, at CrlUrl(ca).</summary>
        private byte[] PublishCrl(Certificate ca, params Certificate[] revoked)
        {
            X509V2CrlGenerator gen = new X509V2CrlGenerator();
            // The issuer name is built from the CA's raw subject encoding, so it matches the
            // issuer of the certificates that CA signed.
            gen.SetIssuerDN(X509Name.GetInstance(ca.X509CertObj.SubjectName.RawData));
            gen.SetThisUpdate(CrlIssued);
            gen.SetNextUpdate(CrlIssued.AddDays(7));
            // SerialNumber is a hexadecimal string, hence base 16. Each entry carries the issue
            // time and the KeyCompromise reason. With no certificates given, the CRL lists none.
            foreach (Certificate cert in revoked)
                gen.AddCrlEntry(new BigInteger(cert.X509CertObj.SerialNumber, 16), CrlIssued, CrlReason.KeyCompromise);
            // Signed as SHA-256 with RSA using the CA's private key. ReadCrl expects that
            // algorithm's OID back.
            byte[] crl = gen.Generate(new Asn1SignatureFactory("SHA256WITHRSA", PrivateKey(ca))).GetEncoded();
            // Assigning replaces any earlier CRL of the same CA. The lock matches the reads in
            // Serve.
            lock (m_Crls.Files)
                m_Crls.Files[ca.GetThumbprint() + ".crl"] = crl;
            // The encoding is returned so a test can compare it with what the service downloads.
            return crl;
        }

        /// <summary>A root CA made by CertificateMngt, in the LocalMachine Root store.</summary>
        private Certificate Root(string name)
        {
            Certificate root = SelfSigned(name);
            // The test stops here if the root can't be added to the store.
            Assert.True(Mngt.AddRootChainToStore(List(root)));
            return root;
        }

        /// <summary>What a CA makes of the request: its subject, key and requested extensions.</summary>
        private Certificate IssueFromRequest(Certificate ca, byte[] request, string crlUrl)
        {
            Pkcs10CertificationRequest csr = new Pkcs10CertificationRequest(request);
            // The issued certificate takes the request's subject, public key and requested
            // extensions. Enrol passes a null crlUrl for the certificate whose revocation status
            // the tests expect to be unknown.
            return Issue(ca, csr.GetCertificationRequestInfo().Subject, csr.GetPublicKey(), csr.GetRequestedExtensions(), false, crlUrl);
        }

        private ICertificate Bind(Certificate issued)
        {
            // ImportCACertAndBindPrivateKey takes a file path, so the certificate is written to
            // Dir as a .cer named by its thumbprint.
            string path = Path.Combine(Dir, issued.GetThumbprint() + ".cer");
            File.WriteAllBytes(path, issued.GetRawData());
            // Returns null when no key for the certificate is found, as the enrolment test shows
            // with a plain root.
            return Mngt.ImportCACertAndBindPrivateKey(path);
        }

        /// <summary>A certificate that ca issued for a request of CertificateEnrollment, bound to its key.</summary>
        private Certificate Enrol(Certificate ca, string name, bool withCrl)
        {
            CertificateEnrollment enrol = new CertificateEnrollment();
            // The common name is prefixed with Tag, and the SAN is the name plus ".test".
            Assert.True(enrol.CreateCSRequest(Tag + name, CertAuthenticationType.WebClientAuthentication, "", null, null, null, null, Sans(name + ".test")));
            Track((Certificate)enrol.GetCertificateObj());
            // With withCrl the CA's CRL URL is passed to the issuer. Otherwise null is passed.
            return Track((Certificate)Bind(IssueFromRequest(ca, enrol.GetCSRequestBuffer(), withCrl ? CrlUrl(ca) : null)));
        }

        [Fact]
        public void Validate_SelfSignedCertificatesByStoreAndValidityPeriod()
        {
            // valid and expired go into the whitelist store, and outside is not added to it.
            Certificate valid = SelfSigned("Valid"), outside = SelfSigned("Outside");
            Certificate expired = SelfSigned("Expired", TimeT(DateTime.UtcNow.AddDays(-10)), TimeT(DateTime.UtcNow.AddDays(-1)));
            Assert.True(Mngt.AddCertificateToWhiteListStore(valid) && Mngt.AddCertificateToWhiteListStore(expired));
            // Asking before any validation throws and leaves NotYetValidated as the last error.
            Assert.Throws<CertMngtException>(() => Mngt.IsCertificateValid(valid));
            Assert.Equal(CertMngtErrorType.NotYetValidated, Mngt.GetLastError());

            // A successful ValidateCertificate records the result that IsCertificateValid then
            // reports.
            Assert.True(Mngt.ValidateCertificate(null, valid));
            Assert.True(Mngt.IsCertificateValid(valid));
            Assert.False(Mngt.ValidateCertificate(null, expired));
            Assert.Equal(new[] { ValidationStatus.NotTimeValid }, Errors(expired));
            Assert.False(Mngt.IsCertificateValid(expired));
            Assert.False(Mngt.ValidateCertificate(null, outside));
            Assert.Equal(new[] { ValidationStatus.NotInTrustedStore }, Errors(outside));
            // Ignoring the store accepts outside, whose only error was the store, but expired
            // still fails on its dates.
            Assert.True(Mngt.ValidateCertByIgnoringStore(outside));
            Assert.False(Mngt.ValidateCertByIgnoringStore(expired));
        }

        [Fact]
        public void IsAcceptable_TurnsErrorsThatThePoliciesAllowIntoWarnings()
        {
            Certificate expired = SelfSigned("Expired", TimeT(DateTime.UtcNow.AddDays(-10)), TimeT(DateTime.UtcNow.AddDays(-1)));
            Assert.True(Mngt.AddCertificateToWhiteListStore(expired));
            Assert.False(Mngt.ValidateCertificate(null, expired));
            // With EnforceExpiration at 1 the expired certificate is not acceptable. At 0,
            // IsAcceptable moves its NotTimeValid error into the warnings, tagged with that
            // policy.
            Mngt.SetValidationPolicy(ValidationPolicy.EnforceExpiration, 1);
            Assert.False(Mngt.IsAcceptable(expired));
            Mngt.SetValidationPolicy(ValidationPolicy.EnforceExpiration, 0);
            Assert.True(Mngt.IsAcceptable(expired));
            Assert.Empty(expired.ValidationErrors);
            Assert.Equal(ValidationPolicy.EnforceExpiration, expired.ValidationWarnings.Single().m_Policy);

            // CA-signed certificates whose only errors are revocation errors.
            Certificate root = Root("AccRoot");
            // Only revoked carries the CA's CRL URL, so only its revocation can be checked.
            Certificate revoked = Enrol(root, "Revoked", true), unknown = Enrol(root, "NoCrl", false);
            // The CRL is published after issuing because it needs revoked's serial number.
            PublishCrl(root, revoked);
            Assert.True(Mngt.AddCertificateToStore(revoked) && Mngt.AddCertificateToStore(unknown));
            // With revocation checking on, Revoked is the only error, since the root is in the
            // Root store and the certificate in a store.
            Mngt.SetValidationPolicy(ValidationPolicy.EnableRevocation, 1);
            Assert.False(Mngt.ValidateCertificate(null, revoked));
            Assert.Equal(new[] { ValidationStatus.Revoked }, Errors(revoked));
            Mngt.SetValidationPolicy(ValidationPolicy.EnforceRevocation, 1);
            Assert.False(Mngt.IsAcceptable(revoked));
            // With EnforceRevocation off, the Revoked error becomes the single warning.
            Mngt.SetValidationPolicy(ValidationPolicy.EnforceRevocation, 0);
            Assert.True(Mngt.IsAcceptable(revoked));
            Assert.Equal(ValidationStatus.Revoked, revoked.ValidationWarnings.Single().m_ValidStatus);

            // With no CRL URL the status is unknown. IsAcceptable still accepts it here and
            // records a warning under EnforceStatusCheck.
            Assert.False(Mngt.ValidateCertificate(null, unknown));
            Assert.Equal(new[] { ValidationStatus.RevocationStatusUnknown }, Errors(unknown));
            Assert.True(Mngt.IsAcceptable(unknown));
            Assert.Empty(unknown.ValidationErrors);
            Assert.Equal(ValidationPolicy.EnforceStatusCheck, unknown.ValidationWarnings.Single().m_Policy);
        }

        [Fact]
        public void ValidateCARootChain_TrustsTheChainInTheStoresOnly()
        {
            Certificate root = SelfSigned("ChainRoot");
            // The intermediate points at root's CRL, which is published with no entries, so its
            // check finds it not revoked.
            Certificate intermediate = IssueCa(root, "ChainCA", CrlUrl(root));
            PublishCrl(root);
            ICertificateList chain = List(root, intermediate);
            Assert.True(Mngt.AddRootChainToStore(chain));
            Assert.True(Mngt.ValidateCARootChain(chain));

            // A self-signed root that was put in no store fails with UntrustedRoot as its only
            // error.
            ICertificateList strays = List(SelfSigned("StrayRoot"));
            Assert.False(Mngt.ValidateCARootChain(strays));
            Assert.Equal(new[] { ValidationStatus.UntrustedRoot }, Errors((Certificate)strays.GetAt(0)));
        }

        [Fact]
        public void ValidateServerCert_MatchesTheNamesAndWildcardsOfTheSans()
        {
            // One SAN is an exact host name, and the other is a wildcard under wild.
            Certificate server = SelfSigned("Server", sans: Sans("srv." + Tag + ".test", "*.wild." + Tag + ".test"));
            Assert.True(Mngt.AddCertificateToWhiteListStore(server));
            ICertificateValidator validator = Mngt.GetValidator();

            // Matching ignores case, so SRV matches srv.
            Assert.True(validator.ValidateServerCert("SRV." + Tag + ".test", server));
            // With a host name, ValidateCertificate also checks identity, and any.wild matches
            // *.wild.
            Assert.True(Mngt.ValidateCertificate("any.wild." + Tag + ".test", server));
            Assert.False(validator.ValidateServerCert("other." + Tag + ".test", server));
            Assert.Equal(new[] { ValidationStatus.InvalidServerIdentity }, Errors(server));
            // The wildcard stands for a single label, so a.b.wild does not match.
            Assert.False(validator.ValidateServerCert("a.b.wild." + Tag + ".test", server));

            Certificate root = SelfSigned("BareRoot");
            // Issued with a null extensions argument and a fresh RSA key, so there is no SAN to
            // match. Other errors may be recorded too, hence Contains.
            Certificate bare = Issue(root, new X509Name("CN=" + Tag + "Bare"), DotNetUtilities.GetRsaKeyPair(RSA.Create()).Public, null, false, null);
            Assert.False(validator.ValidateServerCert("bare.test", bare));
            Assert.Contains(ValidationStatus.InvalidServerIdentity, Errors(bare));

            // A peer of the issuer in the whitelist store trusts what that issuer signed, not what a namesake signed.
            Certificate ca = Root("PeerCA"), namesake = SelfSigned("PeerCA");
            // Only the peer that ca issued goes into the whitelist store.
            Assert.True(Mngt.AddCertificateToWhiteListStore(IssueCa(ca, "Peer", null)));
            // namesake has ca's subject name but its own key, so forged and genuine name the same
            // issuer and differ only in who signed them.
            Certificate genuine = IssueCa(ca, "Genuine", null), forged = IssueCa(namesake, "Forged", null);
            // The return value is ignored. Only the recorded errors are checked.
            validator.ValidateServerCert("x.test", genuine);
            Assert.DoesNotContain(ValidationStatus.NotInTrustedStore, Errors(genuine));
            validator.ValidateServerCert("x.test", forged);
            Assert.Contains(ValidationStatus.NotInTrustedStore, Errors(forged));
        }

        [Fact]
        public void GetCertRevocationList_ReadsTheCrlOfTheDistributionPoint()
        {
            Certificate root = SelfSigned("CrlRoot");
            Certificate revoked = IssueCa(root, "Gone", CrlUrl(root)), kept = IssueCa(root, "Kept", CrlUrl(root));
            // ReadCrl leaves its CRL object behind for collection. After the collection and its
            // finalizers, revoked must still return its common name.
            ReadCrl(root, revoked, kept, PublishCrl(root, revoked));
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.Equal(Tag + "Gone", revoked.GetSubjectCommonName());

            // No CRL is found for the root itself, and the error is GetCRLFailed.
            Assert.Null(Mngt.GetCertRevocationList(root));
            Assert.Equal(CertMngtErrorType.GetCRLFailed, Mngt.GetLastError());
        }

        /// <summary>
        /// Without inlining, the locals of ReadCrl don't outlive the call in the caller's frame, so
        /// the collection afterwards can reclaim them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadCrl(Certificate root, Certificate revoked, Certificate kept, byte[] published)
        {
            // Fetched from the URL in revoked's distribution point, which FileServer answers with
            // the published CRL.
            ICertRevocationList crl = Mngt.GetCertRevocationList(revoked);
            Assert.True(crl != null, Mngt.GetErrorMessage());
            Assert.Equal(TimeT(CrlIssued), crl.EffectiveDate());
            Assert.Equal(TimeT(CrlIssued.AddDays(7)), crl.NextUpdate());
            Assert.Equal(root.X509CertObj.Subject, crl.GetIssuerDN());
            // X509V2CrlGenerator produces a version 2 CRL.
            Assert.Equal("2", crl.Version());
            Assert.Equal(published, crl.GetRawData());
            Assert.Equal((uint)published.Length, crl.GetRawDataLength());
            Struct_Oid oid;
            crl.GetOid(out oid);
            // The standard OID of SHA-256 with RSA, the algorithm PublishCrl signs with.
            Assert.Equal("1.2.840.113549.1.1.11", oid.m_strValue);
            Assert.True(crl.IsRevoked(revoked));
            Assert.False(crl.IsRevoked(kept));
            // The CRL keeps a link to the certificate it was fetched for.
            Assert.Equal(revoked.GetThumbprint(), crl.GetLinkedCertificate().GetThumbprint());
        }

        [Fact]
        public void Enrolment_RequestsExportsZipsAndBindsTheIssuedCertificate()
        {
            CertificateEnrollment enrol = new CertificateEnrollment();
            // Role Operator and a challenge password are given along with one SAN.
            Assert.True(enrol.CreateCSRequest(Tag + "Csr", CertAuthenticationType.WebClientServerAuthentication, "", "Operator", "s3cret", null, null, Sans("csr.test")));
            Certificate requester = Track((Certificate)enrol.GetCertificateObj());
            // The requester certificate made for the request is placed in CurrentUser My.
            Assert.True(InStore(requester, StoreName.My, StoreLocation.CurrentUser));
            Pkcs10CertificationRequest request = new Pkcs10CertificationRequest(enrol.GetCSRequestBuffer());
            Assert.True(request.Verify());
            Assert.Equal(Tag + "Csr", CertificateParamHelper.GetCommonName(request.GetCertificationRequestInfo().Subject.ToString()));
            X509Extensions requested = request.GetRequestedExtensions();
            // The requested extended key usages are server authentication then client
            // authentication, in that order.
            Assert.Equal(new[] { "1.3.6.1.5.5.7.3.1", "1.3.6.1.5.5.7.3.2" },
                ExtendedKeyUsage.GetInstance(requested.GetExtensionParsedValue(X509Extensions.ExtendedKeyUsage)).GetAllUsages().Select(u => u.Id));
            Assert.Equal("csr.test", GeneralNames.GetInstance(requested.GetExtensionParsedValue(X509Extensions.SubjectAlternativeName)).GetNames()[0].Name.ToString());
            // The role travels as raw ASCII bytes, both in the request's extensions and in the
            // requester certificate.
            Assert.Equal(Encoding.ASCII.GetBytes("Operator"), requested.GetExtension(new DerObjectIdentifier(SE.CS.PKI.Common.Constants.RoleExtension.Value)).Value.GetOctets());
            Assert.Equal(Encoding.ASCII.GetBytes("Operator"), requester.X509CertObj.Extensions[SE.CS.PKI.Common.Constants.RoleExtension.Value].RawData);
            // The challenge password is sent as a PKCS#9 attribute of the request.
            Assert.Contains(request.GetCertificationRequestInfo().Attributes.OfType<Asn1Encodable>().Select(a => AttributePkcs.GetInstance(a)),
                a => a.AttrType.Equals(PkcsObjectIdentifiers.Pkcs9AtChallengePassword) && a.AttrValues[0].ToString() == "s3cret");

            string csrPath = Path.Combine(Dir, "request.csr");
            Assert.True(enrol.ExportCSRequest(csrPath));
            string[] pem = File.ReadAllLines(csrPath);
            Assert.Equal("-----BEGIN CERTIFICATE REQUEST-----", pem.First());
            // The PEM body is every line between the header and the footer. Decoded, it equals the
            // request buffer.
            Assert.Equal(enrol.GetCSRequestBuffer(), Convert.FromBase64String(string.Concat(pem.Skip(1).Take(pem.Length - 2))));
            using (Process openssl = Process.Start(new ProcessStartInfo("openssl", "req -verify -noout -in " + csrPath) { UseShellExecute = false, RedirectStandardError = true }))
            {
                // Standard error is read to the end before waiting, so a full pipe can't block the
                // process. The run needs openssl on the PATH.
                Assert.Contains("verify OK", openssl.StandardError.ReadToEnd());
                openssl.WaitForExit();
                Assert.Equal(0, openssl.ExitCode);
            }
            // A path with a .txt extension is refused with FileExtensionError.
            Assert.False(enrol.ExportCSRequest(Path.Combine(Dir, "request.txt")));
            Assert.Equal(CertMngtErrorType.FileExtensionError, enrol.GetLastError());

            Certificate root = SelfSigned("EnrolRoot");
            // Binding pairs the issued certificate with the key CreateCSRequest made, so the
            // public key's modulus equals the private key's.
            ICertificate bound = Bind(IssueFromRequest(root, enrol.GetCSRequestBuffer(), null));
            X509Certificate2 boundX509 = ((Certificate)bound).X509CertObj;
            Assert.Equal(((RSA)boundX509.PublicKey.Key).ExportParameters(false).Modulus, boundX509.GetRSAPrivateKey().ExportParameters(false).Modulus);
            Assert.Equal(Tag + "Csr", bound.GetSubjectCommonName());
            // After binding, the requester certificate is no longer in CurrentUser My.
            Assert.False(InStore(requester, StoreName.My, StoreLocation.CurrentUser));
            // The root was not requested through enrolment, so binding it finds no key and reports
            // NotFound.
            Assert.Null(Bind(root));
            Assert.Equal(CertMngtErrorType.NotFound, Mngt.GetLastError());

            Certificate source = SelfSigned("Source"), second = SelfSigned("Second");
            Assert.True(Mngt.AddCertificateToStore(source) && Mngt.AddCertificateToStore(second));
            // A request made from source gives a new requester certificate with its own
            // thumbprint, placed in CurrentUser My.
            Assert.True(enrol.CreateCSRFromCertificate(source, "", null, null));
            Certificate renewed = Track((Certificate)enrol.GetCertificateObj());
            Assert.NotEqual(source.GetThumbprint(), renewed.GetThumbprint());
            Assert.True(InStore(renewed, StoreName.My, StoreLocation.CurrentUser));
            // Looks up the stored certificate by common name. A name with no match fails with
            // NotFound.
            Assert.True(enrol.CreateCSRFromExistingCertificate(Tag + "Source", "", null, null));
            Assert.Equal(Tag + "Source", CertificateParamHelper.GetCommonName(new Pkcs10CertificationRequest(enrol.GetCSRequestBuffer()).GetCertificationRequestInfo().Subject.ToString()));
            Assert.False(enrol.CreateCSRFromExistingCertificate(Tag + "Missing", "", null, null));
            Assert.Equal(CertMngtErrorType.NotFound, enrol.GetLastError());

            string zip = Path.Combine(Dir, "requests.zip");
            // Each name gives one entry, name plus ".csr", in the order given.
            Assert.True(enrol.CreateZipCSRList(new[] { Tag + "Source", Tag + "Second" }, zip, "", null));
            using (ZipArchive archive = ZipFile.OpenRead(zip))
                Assert.Equal(new[] { Tag + "Source.csr", Tag + "Second.csr" }, archive.Entries.Select(e => e.Name));
            // A missing name makes the call fail. The zip written then holds only the requests
            // made before that name.
            Assert.False(enrol.CreateZipCSRList(new[] { Tag + "Source", Tag + "Missing" }, zip, "", null));
            using (ZipArchive archive = ZipFile.OpenRead(zip))
                Assert.Equal(new[] { Tag + "Source.csr" }, archive.Entries.Select(e => e.Name));
        }
    }
}
