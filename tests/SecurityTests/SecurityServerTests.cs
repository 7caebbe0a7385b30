/*
 * Drives SecurityServerHelper, SecurityServerTools and CsConfigMgr against
 * SecurityServerStandIn.Database. Tests seed certificates and policies straight into that
 * database, then check what the helper validates, what the tools report and what the importer
 * writes back. Tools sessions connect as the fixed supervisor with its fresh password. While a
 * session is connected it holds the server in Secured mode. cs-config files are built in memory by
 * CsConfig, encrypted to one temp path by Write and read by CsConfigMgr. A file must pass
 * ReadCSConfig before ProvideToSecurityServer hands its content to a session.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using Cae.Data.Model;
using Cae.Security;
using Microsoft.Win32;
using SecurityServices;
using SecurityServices.CsConfigMgr;
using SecurityServices.SecurityHelper;
using SecurityServices.Tools;
using UnitySecurityServer;
using Xunit;
using Certificate = SecurityServices.Certificate;

namespace SecurityTests
{
    /// <summary>
    /// The helper, the supervisor tools and the cs-config import against the in-memory security server
    /// (stubs/SecurityServer). The server is one static database, so each test starts from a fresh server.
    /// </summary>
    public class SecurityServerTests
    {
        /// <summary>
        /// The same text encrypts each file as a SecureString in Write and is passed in plain form
        /// to ReadCSConfig.
        /// </summary>
        private const string FilePassword = "cs-config-pw";
        /// <summary>
        /// This field is static, so one SecureString of the fresh supervisor password serves every
        /// test.
        /// </summary>
        private static readonly SecureString Supervisor = Secure(SecurityServerStandIn.FreshPassword);
        private readonly SecurityServerStandIn m_Server = new SecurityServerStandIn();

        /// <summary>
        /// xUnit creates a new instance for each test, so the static database is reset before every
        /// test.
        /// </summary>
        public SecurityServerTests()
        {
            SecurityServerStandIn.Reset();
        }

        private static SecureString Secure(string text)
        {
            // NetworkCredential turns the plain text into the SecureString that the APIs take. The
            // empty user name plays no part.
            return new NetworkCredential("", text).SecurePassword;
        }

        private static X509Certificate2 MakeCert(string cn, int fromDays, int toDays)
        {
            // fromDays and toDays are day offsets from now for the two validity bounds. For
            // example, (-30, -1) gives a certificate that expired a day ago, and (-90, 10) gives
            // one that has used 90 of its 100 days.
            return new CertificateMngt().CreateSelfSignedCertificate(cn, dtExpirationBefore: DateTime.Now.AddDays(fromDays), dtExpirationAfter: DateTime.Now.AddDays(toDays));
        }

        private static void Whitelist(X509Certificate2 cert)
        {
            // Adds a whitelist entry with ID 7, the ID that the tools report later shows. Name,
            // subject and thumbprint are taken from the certificate.
            SecurityServerStandIn.Database.Certificates.Items.Add(new StandInCertificate(null, 7, eSecurityServerCertificateType.SECSRV_CertificateType_Whitelist,
                cert.GetNameInfo(X509NameType.SimpleName, false), cert.Subject, "", cert.Thumbprint, "", null));
        }

        private static void Policy(int key, string description, string value)
        {
            // Adds a policy row with a numeric key, a description and a text value.
            // CertificateRenewalThreshold and Certificate mode are the descriptions the helper
            // tests rely on.
            SecurityServerStandIn.Database.Policies.Items.Add(new StandInPolicy(key, 8, value, description));
        }

        [Fact]
        public void HelperValidatesACertificateInEachForm()
        {
            X509Certificate2 trusted = MakeCert("TrustedPeer", -1, 30);
            Whitelist(trusted);
            using (SecurityServerHelper helper = new SecurityServerHelper())
            {
                // The same whitelisted certificate is accepted as a Certificate wrapper, as an
                // X509Certificate2 and as its raw DER bytes.
                Assert.True(helper.ValidateCertificate(new Certificate(trusted)));
                Assert.True(helper.ValidateCertificate(trusted));
                Assert.True(helper.ValidateCertificate(trusted.RawData));
                // A certificate that is not on the whitelist fails validation, and its first error
                // is UntrustedRoot.
                Assert.False(helper.ValidateCertificate(MakeCert("UnknownPeer", -1, 30)));
                Assert.Equal(ValidationStatus.UntrustedRoot, helper.GetCertErrorByInd(0).m_ValidStatus);
            }
        }

        [Fact]
        public void HelperReadsTheErrorsAndWarningsOfAnExpiredCertificate()
        {
            X509Certificate2 expired = MakeCert("ExpiredPeer", -30, -1);
            Whitelist(expired);
            Policy(1, "CertificateRenewalThreshold", "80");
            using (SecurityServerHelper helper = new SecurityServerHelper())
            {
                // Before any validation, reading the results throws, and the last error becomes
                // NotYetValidated.
                Assert.ThrowsAny<Exception>(() => helper.GetCertWarningCount());
                Assert.Equal(CertMngtErrorType.NotYetValidated, helper.GetLastError());

                // An expired whitelisted certificate yields one NotTimeValid error. It also yields
                // one IsAboutToExpire warning that carries the threshold of 80 set by policy 1.
                Assert.False(helper.ValidateCertificate(expired));
                Assert.Equal(1, helper.GetCertErrorCount());
                Assert.Equal(ValidationStatus.NotTimeValid, helper.GetCertErrorByInd(0).m_ValidStatus);
                Assert.Equal(1, helper.GetCertWarningCount());
                ValidationWarning warning = helper.GetCertWarningByInd(0);
                Assert.Equal(ValidationStatus.IsAboutToExpire, warning.m_ValidStatus);
                Assert.Equal(ValidationPolicy.EnforceExpiration, warning.m_Policy);
                Assert.Equal(80u, warning.mi_PolicyValue);

                // Index 1 is past the single error, so the call throws and records OutOfRange.
                Assert.Throws<ArgumentOutOfRangeException>(() => helper.GetCertErrorByInd(1));
                Assert.Equal(CertMngtErrorType.OutOfRange, helper.GetLastError());
            }
        }

        [Fact]
        public void HelperReadsTheRenewalThresholdAndTheCertificateMode()
        {
            X509Certificate2 cert = MakeCert("RenewPeer", -90, 10);
            int days;
            using (SecurityServerHelper bare = new SecurityServerHelper())
            {
                // With no renewal threshold on the server yet, the check throws and records
                // NotFound.
                Assert.ThrowsAny<Exception>(() => bare.IsCertInExpirationPeriod(cert, out days));
                Assert.Equal(CertMngtErrorType.NotFound, bare.GetLastError());

                // A new session reads the policies that the server holds now.
                Policy(1, "CertificateRenewalThreshold", "80");
                Policy(2, "Certificate mode", "0");
                // Reconnecting, here with an empty name and password, picks up the policies just
                // added, so the same instance now answers.
                bare.ConnectToServer("", Secure(""));
                // The certificate has used 90 of its 100 days, which is past the threshold of 80.
                Assert.True(bare.IsCertInExpirationPeriod(cert, out days));
            }

            using (SecurityServerHelper helper = new SecurityServerHelper())
            {
                Assert.True(helper.IsCertInExpirationPeriod(cert, out days));
                // Ten days remained when the certificate was made, and the range allows for the
                // time that has passed since.
                Assert.InRange(days, 9, 10);
                // A threshold of 95 passed explicitly replaces the policy's 80. At 90 % used, the
                // certificate is below it.
                Assert.False(helper.IsCertInExpirationPeriod(new Certificate(cert), out days, 95));
                // A Certificate mode policy value of 0 reads as the self-signed mode.
                Assert.Equal(CertificateMode.CerteMode_SelfSigned, helper.GetCertificateMode());
            }
        }

        [Fact]
        public void HelperDisposeGivesBackTheSecurityMode()
        {
            m_Server.SetSecurityMode(eSecurityServerSecurityMode.SECSRV_SecurityMode_Secured);
            // Creating a helper switches a Secured server to Standard. Dispose clears the session
            // and sets Secured again.
            SecurityServerHelper helper = new SecurityServerHelper();
            Assert.NotNull(helper.GetISecurity);
            Assert.Equal(eSecurityServerSecurityMode.SECSRV_SecurityMode_Standard, m_Server.GetSecurityMode());

            helper.Dispose();
            Assert.Null(helper.GetISecurity);
            Assert.Equal(eSecurityServerSecurityMode.SECSRV_SecurityMode_Secured, m_Server.GetSecurityMode());
        }

        [Fact]
        public void ToolsConnectTheSupervisorOnly()
        {
            SecurityServerTools tools = new SecurityServerTools();
            // A wrong supervisor password returns E_CANNOT_CONNECT_SERVER, leaves no session and
            // does not change the mode.
            Assert.Equal(INTEROP_RETURN_VALUES.E_CANNOT_CONNECT_SERVER, tools.ConnectToServer(SecurityServerStandIn.FreshSupervisor, Secure("wrong"), "db"));
            Assert.Null(tools.m_pSecurity);
            Assert.Equal(eSecurityServerSecurityMode.SECSRV_SecurityMode_Standard, m_Server.GetSecurityMode());

            // A connected supervisor session keeps the server in Secured mode until
            // DisconnectToServer returns it to Standard.
            Assert.Equal(INTEROP_RETURN_VALUES.S_OK, tools.ConnectToServer(SecurityServerStandIn.FreshSupervisor, Supervisor, "db"));
            Assert.Equal(eSecurityServerSecurityMode.SECSRV_SecurityMode_Secured, m_Server.GetSecurityMode());
            tools.DisconnectToServer(Supervisor);
            Assert.Null(tools.m_pSecurity);
            Assert.Equal(eSecurityServerSecurityMode.SECSRV_SecurityMode_Standard, m_Server.GetSecurityMode());
        }

        [Fact]
        public void ToolsShowWhatTheServerHolds()
        {
            Policy(41, "Certificate mode", "1");
            // Quotes, an ampersand and angle brackets check that the written XML escapes them and
            // reads them back unchanged.
            Policy(3, "Banner \"A & B\"", "<none>");
            Whitelist(MakeCert("ShownPeer", -1, 30));
            SecurityServerTools tools = new SecurityServerTools();
            tools.ConnectToServer(SecurityServerStandIn.FreshSupervisor, Supervisor, "db");
            // Returns the report text and also writes an XML file at the path given.
            string text = tools.ShowInformationFromDatabase("secserver-show.xml");
            tools.DisconnectToServer(Supervisor);

            // The SecurityAdmin user, the Security Editor product and the Supervisor profile come
            // with a fresh server, not from this test's seeding.
            Assert.Contains("User: SecurityAdmin // Max mode: supervisor", text);
            Assert.Contains("Product: Security Editor // Profile via List: Supervisor", text);
            Assert.Contains("Profile: Supervisor // Description: ", text);
            Assert.Contains("Security Policy: 41 -- Certificate mode: 1", text);
            Assert.Contains("Certificate: 7 -- SECSRV_CertificateType_Whitelist -- ShownPeer", text);
            XDocument xml = XDocument.Load("secserver-show.xml");
            // Single fails unless the XML holds exactly one Category element.
            Assert.Equal("Certificate Management - Certificate Policy", xml.Descendants("Category").Single().Attribute("InterpretedName").Value);
            Assert.Equal("<none>", xml.Descendants("SecurityPolicy").Single(p => (string)p.Attribute("Description") == "Banner \"A & B\"").Attribute("Value").Value);
            File.Delete("secserver-show.xml");
        }

        [Fact]
        public void ToolsDisconnectSavesAfterCheckingThePassword()
        {
            SecurityServerTools tools = new SecurityServerTools();
            tools.ConnectToServer(SecurityServerStandIn.FreshSupervisor, Supervisor, "db");
            // The first user is added, and the following disconnect gives the right password, so
            // the change is kept.
            tools.m_pSecurity.GetUsersInterface().Add("Bob", "pw", eSecurityServerUserType.SECSRV_UserNormal);
            tools.DisconnectToServer(Supervisor);
            tools.ConnectToServer(SecurityServerStandIn.FreshSupervisor, Supervisor, "db");
            tools.m_pSecurity.GetUsersInterface().Add("Carol", "pw", eSecurityServerUserType.SECSRV_UserNormal);
            // This disconnect gives a wrong password, so the second added user is not kept.
            tools.DisconnectToServer(Secure("wrong"));

            tools.ConnectToServer(SecurityServerStandIn.FreshSupervisor, Supervisor, "db");
            string text = tools.ShowInformationFromDatabase("");
            tools.DisconnectToServer(Supervisor, false);
            // After reconnecting, only the user whose disconnect carried the right password is
            // still on the server.
            Assert.Contains("User: Bob", text);
            Assert.DoesNotContain("User: Carol", text);
        }

        [Fact]
        public void ToolsFindWhetherMigrationIsPossible()
        {
            const string Server = @"SOFTWARE\WOW6432Node\Zallanex Electric\Security Server";
            SecurityServerTools tools = new SecurityServerTools();
            string path = "none";
            // The false argument avoids an exception when the key is already absent. With no key
            // at all, the result is 0.
            Registry.LocalMachine.DeleteSubKeyTree(Server, false);
            Assert.Equal(0, tools.IsMigrationPossible(ref path));

            // The code joins Windows paths; on Linux each '\' is part of a file name.
            string temp = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // Because of the trailing backslash, appending USERS.DB directly, or SERVER.DLL after
            // one more backslash, names the files the same way on Windows and on Linux.
            string dir = temp + @"/mig\";
            Directory.CreateDirectory(dir);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Server + @"\ProductVersion0\Install"))
            {
                key.SetValue("ServerMigration", 1);
                key.SetValue("MigrationPath", dir);
            }
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Server + @"\ProductVersion0\SERVERS"))
            {
                key.SetValue("UsersBase", "USERS.DB");
                key.SetValue("ProfilesBase", "PROFILES.DB");
            }
            File.WriteAllText(dir + "USERS.DB", "");
            File.WriteAllText(dir + "PROFILES.DB", "");
            // The flag, the path and both database files are not enough. Without SERVER.DLL the
            // result stays 0 and path is left unchanged.
            Assert.Equal(0, tools.IsMigrationPossible(ref path));
            Assert.Equal("none", path);

            File.WriteAllText(dir + @"\SERVER.DLL", "");
            // Once SERVER.DLL exists, the result is 1 and path receives MigrationPath.
            Assert.Equal(1, tools.IsMigrationPossible(ref path));
            Assert.Equal(dir, path);
            // Removes the whole tree, so the next run starts again from a missing key.
            Registry.LocalMachine.DeleteSubKeyTree(Server);
            Directory.Delete(temp, true);
        }

        /// <summary>
        /// Builds a file that ReadCSConfig accepts. Admin holds SECADM, which is role 1, the role
        /// that policy 41 names by its value. Operator1 holds Operator with Save a project and DTM
        /// Engineering enabled and DTM View disabled. Certificate i gets type (CertificateType)i,
        /// so the first becomes a whitelist entry and the second a root CA.
        /// </summary>
        private static SecurityDatabase CsConfig(params X509Certificate2[] certs)
        {
            SecurityDatabase db = new SecurityDatabase();
            db.Models.Add(new Model { Id = 1, Name = "ControlExpert", Description = "Control Expert" });
            db.Permissions.Add(new Permission { Id = 1, ModelId = 1, Name = "Save a project" });
            db.Permissions.Add(new Permission { Id = 2, ModelId = 1, Name = "DTM Engineering" });
            db.Permissions.Add(new Permission { Id = 3, ModelId = 1, Name = "DTM View" });
            db.Objects.Add(new SecuredObject { Id = 1, Name = "Project" });
            db.Operations.Add(new Operation { Id = 1, Name = "Write" });
            db.PermissionObjects.Add(new PermissionObject { PermissionId = 1, ObjectId = 1 });
            db.ObjectOperations.Add(new ObjectOperation { ObjectId = 1, OperationId = 1 });
            db.Roles.Add(new Role { Id = 1, Name = "SECADM" });
            db.Roles.Add(new Role { Id = 2, Name = "Operator" });
            db.RolePermissions.Add(new RolePermission { RoleId = 2, PermissionId = 1, IsEnabled = true });
            db.RolePermissions.Add(new RolePermission { RoleId = 2, PermissionId = 2, IsEnabled = true });
            db.RolePermissions.Add(new RolePermission { RoleId = 2, PermissionId = 3, IsEnabled = false });
            db.Users.Add(new UserDetails { Id = 1, Username = "Admin" });
            db.Users.Add(new UserDetails { Id = 2, Username = "Operator1" });
            db.UserRoles.Add(new UserRole { UserId = 1, RoleId = 1 });
            db.UserRoles.Add(new UserRole { UserId = 2, RoleId = 2 });
            // Password entries are added in Users order, so UserPasswords[1] belongs to Operator1.
            foreach (UserDetails user in db.Users)
                db.UserPasswords.Add(new UserPassword { UserId = user.Id, PasswordType = UserPasswordType.ValidSecuredDomain, CreateDate = DateTime.Now, PasswordSha256 = new byte[32] });
            db.SecurityPolicies.Add(new SecurityPolicy { Key = 41, CategoryId = 1, Value = "1", Description = "Supervisor role" });
            // IDs start at 1, so Cert0 is reported as certificate 1.
            for (int i = 0; i < certs.Length; i++)
                db.Certificates.Add(new Cae.Data.Model.Certificate { Id = i + 1, Name = "Cert" + i, CertificateType = (CertificateType)i, Data = certs[i].RawData, ModificationDate = DateTime.Now });
            return db;
        }

        private static string Write(SecurityDatabase db)
        {
            // Every call writes to the same temp path, so rewriting a changed database replaces
            // the file that a test already holds.
            string path = Path.Combine(Path.GetTempPath(), "secserver-test.csconfig");
            new SecurityDatabaseEncryptedFileFormatter<SecurityDatabase>().Serialize(path, db, Secure(FilePassword));
            return path;
        }

        [Fact]
        public void CsConfigReadChecksTheFile()
        {
            CsConfigMgr mgr = new CsConfigMgr();
            SecurityDatabase db = CsConfig();
            string file = Write(db);
            // The right password, a wrong password and a missing file give S_OK, S_FALSE and
            // E_PATH_ISSUE.
            Assert.Equal((int)INTEROP_RETURN_VALUES.S_OK, mgr.ReadCSConfig(file, FilePassword));
            Assert.Equal((int)INTEROP_RETURN_VALUES.S_FALSE, mgr.ReadCSConfig(file, "wrong"));
            Assert.Equal((int)INTEROP_RETURN_VALUES.E_PATH_ISSUE, mgr.ReadCSConfig(file + ".missing", FilePassword));

            // RolePermissions[2] is Operator's DTM View, so Operator now has both DTM permissions
            // enabled.
            db.RolePermissions[2].IsEnabled = true;
            Write(db);
            // Reading twice still gives one error, so each read replaces the error list instead of
            // adding to it.
            for (int read = 0; read < 2; read++)
            {
                Assert.Equal((int)INTEROP_RETURN_VALUES.E_DTM_RIGHT_INCORRECT_IN_FILE, mgr.ReadCSConfig(file, FilePassword));
                Assert.Equal(1, mgr.GetDTMErrorListLenght());
            }
            // The array is sized from GetDTMErrorListLenght before GetDTMErrorList fills it.
            string[] errors = new string[1];
            mgr.GetDTMErrorList(ref errors);
            Assert.Equal("Role \"Operator\": 2 or more DTM permissions activated.", errors[0]);

            // UserRoles[0] gives Admin the SECADM role. Without it, no user holds the role that
            // policy 41 names.
            db.UserRoles.RemoveAt(0);
            Write(db);
            Assert.Equal((int)INTEROP_RETURN_VALUES.E_NO_SUPERVISOR_IN_FILE, mgr.ReadCSConfig(file, FilePassword));
            File.Delete(file);
        }

        [Fact]
        public void CsConfigIsProvidedToTheServerAndTheStores()
        {
            // The import places the first certificate in TrustedPeople and the second in Root, as
            // the checks at the end show.
            X509Certificate2 peer = MakeCert("SecServerTestPeer", -1, 30), root = MakeCert("SecServerTestRoot", -1, 30);
            string file = Write(CsConfig(peer, root));
            CsConfigMgr mgr = new CsConfigMgr();
            Assert.Equal((int)INTEROP_RETURN_VALUES.S_OK, mgr.ReadCSConfig(file, FilePassword));
            SecurityServerTools tools = new SecurityServerTools();
            tools.ConnectToServer(SecurityServerStandIn.FreshSupervisor, Supervisor, "db");
            // ProvideToSecurityServer takes the tools session as an IUnknown pointer.
            IntPtr session = Marshal.GetIUnknownForObject(tools.m_pSecurity);

            // The second import first deletes what the first one added.
            Assert.Equal((int)INTEROP_RETURN_VALUES.S_OK, mgr.ProvideToSecurityServer(session, SecurityServerStandIn.FreshPassword));
            Assert.Equal((int)INTEROP_RETURN_VALUES.S_OK, mgr.ProvideToSecurityServer(session, SecurityServerStandIn.FreshPassword));
            string text = tools.ShowInformationFromDatabase("secserver-import.xml");
            tools.DisconnectToServer(Supervisor);
            File.Delete(file);

            Assert.Contains("User: Admin // Max mode: supervisor", text);
            Assert.Contains("Product: ControlExpert // Profile via List: Operator", text);
            // Save a project is translated to save_appli and then joined with its object and
            // operation by '#'.
            Assert.Contains("User Function: save_appli#Project#Write // Description: Save a project#Project#Write", text);
            Assert.Contains("User Function: DTM_engineering // Description: DTM Engineering", text);
            // Policy value 1 is shown as SECADM, the name of role 1.
            Assert.Contains("Security Policy: 41 -- Supervisor role: SECADM", text);
            Assert.Contains("Certificate: 1 -- SECSRV_CertificateType_Whitelist -- Cert0", text);
            Assert.Contains("Certificate: 2 -- SECSRV_CertificateType_RootCa -- Cert1", text);
            XElement operatorRights = XDocument.Load("secserver-import.xml").Descendants("Profiles").Elements("Profile").Single(p => (string)p.Attribute("Name") == "Operator");
            // The states follow the IsEnabled flags of Operator's three role permissions: true,
            // true and false.
            Assert.Equal(new[] { "1", "1", "0" }, operatorRights.Elements("AccessRight").Select(r => (string)r.Attribute("State")));
            File.Delete("secserver-import.xml");
            Assert.EndsWith("secserver-test.csconfig", SecurityServerStandIn.Database.ImportedCsConfig);

            foreach (var entry in new[] { Tuple.Create(StoreName.TrustedPeople, peer), Tuple.Create(StoreName.Root, root) })
            {
                using (X509Store store = new X509Store(entry.Item1, StoreLocation.LocalMachine))
                {
                    store.Open(OpenFlags.ReadWrite);
                    // Single shows that the repeated import left only one copy. Each certificate
                    // is then removed from the machine store.
                    Assert.Single(store.Certificates.Find(X509FindType.FindByThumbprint, entry.Item2.Thumbprint, false));
                    store.Remove(entry.Item2);
                }
            }
        }

        [Fact]
        public void CsConfigProvidesAnAcceptedFileOnlyAndReportsWhatFails()
        {
            CsConfigMgr mgr = new CsConfigMgr();
            SecurityServerTools tools = new SecurityServerTools();
            tools.ConnectToServer(SecurityServerStandIn.FreshSupervisor, Supervisor, "db");
            IntPtr session = Marshal.GetIUnknownForObject(tools.m_pSecurity);
            SecurityDatabase db = CsConfig();
            // A file without models is still accepted by ReadCSConfig.
            db.Models.Clear();
            string file = Write(db);
            Assert.Equal((int)INTEROP_RETURN_VALUES.S_OK, mgr.ReadCSConfig(file, FilePassword));

            // A model missing from an earlier file is imported from the next; a user without a password is left out.
            db = CsConfig();
            // Index 1 is Operator1's password entry.
            db.UserPasswords.RemoveAt(1);
            Write(db);
            Assert.Equal((int)INTEROP_RETURN_VALUES.S_OK, mgr.ReadCSConfig(file, FilePassword));
            Assert.Equal((int)INTEROP_RETURN_VALUES.S_OK, mgr.ProvideToSecurityServer(session, SecurityServerStandIn.FreshPassword));
            string text = tools.ShowInformationFromDatabase("");
            Assert.Contains("Security Product: ControlExpert", text);
            Assert.Contains("User: Admin", text);
            Assert.DoesNotContain("User: Operator1", text);
            Assert.Contains("Security Policy: 41", text);

            // A rejected file is not provided.
            db.UserRoles.RemoveAt(0);
            Write(db);
            Assert.Equal((int)INTEROP_RETURN_VALUES.E_NO_SUPERVISOR_IN_FILE, mgr.ReadCSConfig(file, FilePassword));
            // After a rejected read, providing returns S_FALSE even though an earlier file was
            // accepted.
            Assert.Equal((int)INTEROP_RETURN_VALUES.S_FALSE, mgr.ProvideToSecurityServer(session, SecurityServerStandIn.FreshPassword));

            // A policy that fails is reported although the last one is added.
            db = CsConfig();
            // Policy 41 now appears twice, and key 42 follows the duplicate.
            db.SecurityPolicies.Add(db.SecurityPolicies[0]);
            db.SecurityPolicies.Add(new SecurityPolicy { Key = 42, CategoryId = 1, Value = "1", Description = "Other" });
            Write(db);
            Assert.Equal((int)INTEROP_RETURN_VALUES.S_OK, mgr.ReadCSConfig(file, FilePassword));
            Assert.NotEqual((int)INTEROP_RETURN_VALUES.S_OK, mgr.ProvideToSecurityServer(session, SecurityServerStandIn.FreshPassword));
            tools.DisconnectToServer(Supervisor, false);
            File.Delete(file);
        }

        [Fact]
        public void AccessRightsTranslateAndReturnValuesHaveTexts()
        {
            string key;
            // Surrounding whitespace is trimmed. Known phrases map either to a fixed key or to the
            // phrase with underscores.
            Assert.True(WrapperTranslateAccessRight.TranslateAccessRight(" Save a project\t", out key));
            Assert.Equal("save_appli", key);
            Assert.True(WrapperTranslateAccessRight.TranslateAccessRight("Get an object from the safety library", out key));
            Assert.Equal("Get_an_object_from_the_safety_library", key);
            // An unknown phrase returns false and sets the key to null.
            Assert.False(WrapperTranslateAccessRight.TranslateAccessRight("Brew coffee", out key));
            Assert.Null(key);

            Assert.Equal("E_DTM_RIGHT_INCORRECT_IN_FILE", INTEROP_RETURN_VALUES_Extension.ToString(INTEROP_RETURN_VALUES.E_DTM_RIGHT_INCORRECT_IN_FILE));
            // 7 is not a named value, so its text is Error not found.
            Assert.Equal("Error not found", INTEROP_RETURN_VALUES_Extension.ToString((INTEROP_RETURN_VALUES)7));
        }
    }
}
