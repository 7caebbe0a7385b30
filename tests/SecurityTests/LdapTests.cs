/*
 * Logs in to a live directory with LdapServices and checks the login forms, the error reporting,
 * group lookups, root naming contexts and the server certificate. The TrustedServer fixture is
 * built once for the class. It trusts the certificate before the first test and removes it after
 * the last. The one test that revokes trust restores it in a finally block, so the tests after it
 * can still connect. LogIn asserts that the login succeeds, so any test that uses it stops there
 * if the server cannot be reached.
 */
using System;
using System.DirectoryServices.Protocols;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using SecurityServices;
using Xunit;

namespace SecurityTests
{
    // Runs against the slapd of tests/ldap (slapd.sh start), found through LDAP_TEST_HOST, LDAP_TEST_PORT and
    // LDAP_TEST_DIR. Its self-signed certificate is trusted through LocalMachine's TrustedPeople store.
    public class LdapTests : IClassFixture<LdapTests.TrustedServer>
    {
        /// <summary>
        /// Carol is a full DN. It is used as a login name under People and also with an empty base
        /// DN.
        /// </summary>
        const string People = "ou=people,dc=example,dc=com", Carol = "cn=carol," + People;
        static readonly string Host = Environment.GetEnvironmentVariable("LDAP_TEST_HOST");
        /// <summary>
        /// A missing LDAP_TEST_PORT gives port 0. A non-numeric value makes int.Parse throw while
        /// the class is initialized, which fails every test.
        /// </summary>
        static readonly int Port = int.Parse(Environment.GetEnvironmentVariable("LDAP_TEST_PORT") ?? "0");

        public class TrustedServer : IDisposable
        {
            /// <summary>
            /// With LDAP_TEST_DIR unset, Path.Combine yields just server.crt, which is then read
            /// from the working directory.
            /// </summary>
            public readonly X509Certificate2 Cert = new X509Certificate2(
                Path.Combine(Environment.GetEnvironmentVariable("LDAP_TEST_DIR") ?? "", "server.crt"));

            public TrustedServer() { Trust(true); }

            public void Trust(bool on)
            {
                // Adding to or removing from a LocalMachine store needs ReadWrite and the rights
                // to change machine-wide stores.
                using (X509Store store = new X509Store(StoreName.TrustedPeople, StoreLocation.LocalMachine))
                {
                    store.Open(OpenFlags.ReadWrite);
                    if (on) store.Add(Cert); else store.Remove(Cert);
                }
            }

            public void Dispose() { Trust(false); }
        }

        readonly TrustedServer m_Server;

        public LdapTests(TrustedServer server) { m_Server = server; }

        static LdapServices LogIn(string baseDN, string user, string password)
        {
            LdapServices ldap = new LdapServices();
            Assert.True(ldap.LogIn(baseDN, user, password, Host, Port, 10));
            return ldap;
        }

        [Fact]
        public void LogIn_UnderBaseDN_ByCnUidOrDisplayName()
        {
            // The first two logins are short names that must be looked up under People. The third
            // is already a full DN.
            foreach (string[] login in new[] { new[] { "alice", "alice-pw" }, new[] { "mcnab", "mcnab-pw" }, new[] { Carol, "carol-pw" } })
                using (LdapServices ldap = LogIn(People, login[0], login[1]))
                    Assert.Equal(LdapResultCode.LDAP_SUCCESS, ldap.GetLastError());
        }

        [Fact]
        public void LogIn_WithEmptyBaseDN_FindsTheUserUnderTheNamingContexts()
        {
            // The admins membership shows that the user was resolved even though no base DN was
            // given.
            using (LdapServices ldap = LogIn("", Carol, "carol-pw"))
                Assert.True(ldap.CheckGroupListAgainstServerGroup(new[] { "admins" }));
        }

        [Fact]
        public void LogIn_WithWrongPassword_FailsWithInvalidCredentials()
        {
            LdapServices ldap = new LdapServices();
            Assert.Throws<COMException>(() => ldap.LogIn(People, "alice", "wrong", Host, Port, 10));
            // The error code and its text are still recorded although LogIn threw.
            Assert.Equal(LdapResultCode.LDAP_INVALID_CREDENTIALS, ldap.GetLastError());
            Assert.Contains("by cn => Invalid credentials", ldap.GetErrorMessage());
        }

        [Fact]
        public void GroupChecks_FindTheUsersGroups()
        {
            using (LdapServices ldap = LogIn(People, "alice", "alice-pw"))
            {
                // The check passes when any listed group matches. Operators plus admins passes,
                // while admins alone fails below.
                Assert.True(ldap.CheckGroupListAgainstServerGroup(new[] { "operators", "admins" }));
                // Participation groups come back as short cn values, while UserNetworkGroups keeps
                // the full DNs.
                Assert.Equal(new[] { "operators" }, ldap.GetParticipationGroups());
                Assert.Equal(new[] { "cn=operators,ou=groups,dc=example,dc=com" }, ldap.UserNetworkGroups);
                Assert.False(ldap.CheckGroupListAgainstServerGroup(new[] { "admins" }));
                // Later checks use the groups already fetched; the server is not asked again.
                ldap.Dispose();
                Assert.True(ldap.CheckGroupListAgainstServerGroup(new[] { "operators" }));
            }
        }

        [Fact]
        public void RootBaseDNsAndUsersByGroup()
        {
            using (LdapServices ldap = LogIn(People, "mcnab", "mcnab-pw"))
            {
                Assert.Equal(new[] { "dc=example,dc=com" }, ldap.GetRootBaseDNs());
                // Members come back as DNs and are reduced to user names. Their order is part of
                // the assertion.
                Assert.Equal(new[] { "mcnab", "carol" },
                    ldap.GetNetworkUsersByGroup("admins").Select(LdapServices.RetrieveUserNameFromDN));
            }
        }

        [Fact]
        public void ServerCert_IsRetrievedAndKept()
        {
            LdapServices ldap = new LdapServices();
            // The fetched certificate must match the fixture's file by thumbprint.
            // GetLDAPServerCert then returns the same certificate from the instance.
            Assert.Equal(m_Server.Cert.Thumbprint, ldap.RetrieveLDAPServerCert(Host, Port).GetThumbprint());
            Assert.Equal(m_Server.Cert.Thumbprint, ldap.GetLDAPServerCert().GetThumbprint());
        }

        [Fact]
        public void LogIn_StopsOnAnUntrustedServerCert()
        {
            // Trust is shared through the class fixture, so it is restored in finally even when an
            // assert fails.
            m_Server.Trust(false);
            try
            {
                LdapServices ldap = new LdapServices();
                // An untrusted certificate throws LdapException, not the COMException that a wrong
                // password gives.
                Assert.Throws<LdapException>(() => ldap.LogIn(People, "alice", "alice-pw", Host, Port, 10));
                Assert.Equal(LdapResultCode.InvalidCert, ldap.GetLastError());
            }
            finally { m_Server.Trust(true); }
        }
    }
}
