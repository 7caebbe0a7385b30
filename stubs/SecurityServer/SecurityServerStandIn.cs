// Stand-in for the external COM security server (ProgID SecurityServer.SecurityServer.1), which can't be had
// here and which Mono can't reach anyway (no COM). A plain in-memory server behind the UnitySecurityServer
// interfaces, with only the members that SecurityServerHelper, SecurityServerTools and CsConfigMgr call:
// - one database shared by every SecurityServerStandIn (as all COM clients reach the one server), holding users,
//   products (model with user functions, profiles), security policies and certificate records; a fresh server
//   holds the supervisor FreshSupervisor (password FreshPassword) and the "Security Editor" product with its
//   "Supervisor" profile;
// - the server-wide security mode; an anonymous login (notConnected) is refused in secured mode;
// - Login checks the name, the password and the user's highest mode, and opens a session on a copy of the
//   database; Save (modification or supervisor sessions) makes that copy the server's database;
// - a certificate made from raw data validates with .NET's X509Chain (dates, chain, no revocation check): the
//   chain's statuses become errors, except an unknown root when the server holds the certificate in its
//   whitelist or its root as a root CA; passing the share of the validity period set by the policy
//   "CertificateRenewalThreshold" gives an IsAboutToExpire warning. The server address is not checked.
// Items are named by name, or by id when the name is empty. Unknown items and refused calls throw, as a failed
// HRESULT does through COM interop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography.X509Certificates;

namespace UnitySecurityServer
{
    public class SecurityServerStandIn : SecurityServer
    {
        public const string FreshSupervisor = "SecurityAdmin";
        public const string FreshPassword = "Fresh-Server-1";

        private static eSecurityServerSecurityMode s_Mode = eSecurityServerSecurityMode.SECSRV_SecurityMode_Standard;

        /// <summary>The server's saved database.</summary>
        public static StandInDatabase Database { get; private set; } = StandInDatabase.Fresh();

        /// <summary>Puts the server back in the state of a fresh install.</summary>
        public static void Reset()
        {
            Database = StandInDatabase.Fresh();
            s_Mode = eSecurityServerSecurityMode.SECSRV_SecurityMode_Standard;
        }

        internal static void Commit(StandInDatabase db)
        {
            Database = db.Copy();
        }

        public Security Login(string Login, string Password, eSecurityServerOpenMode mode)
        {
            StandInDatabase db = Database.Copy();
            if (mode == eSecurityServerOpenMode.notConnected)
            {
                if (s_Mode == eSecurityServerSecurityMode.SECSRV_SecurityMode_Secured)
                    throw new UnauthorizedAccessException("Anonymous login is refused in secured mode");
                return new StandInSecurity(db, null, mode);
            }
            StandInUser user = db.Users.Items.Find(u => u.Name == Login);
            if (user == null || user.Password != Password)
                throw new UnauthorizedAccessException("Wrong user name or password");
            if (mode < eSecurityServerOpenMode.consultation || mode > user.MaxSecurityMode)
                throw new UnauthorizedAccessException(Login + " may not log in in the mode " + mode);
            return new StandInSecurity(db, user, mode);
        }

        public eSecurityServerSecurityMode GetSecurityMode()
        {
            return s_Mode;
        }

        public void SetSecurityMode(eSecurityServerSecurityMode mode)
        {
            s_Mode = mode;
        }

        internal static bool Named(string itemName, int itemId, string name, int id)
        {
            return string.IsNullOrEmpty(name) ? itemId == id : itemName == name;
        }

        internal static short Bool(bool b)
        {
            return (short)(b ? -1 : 0);
        }

        internal static T Found<T>(T item, string what) where T : class
        {
            if (item == null) throw new ArgumentException(what + " not found");
            return item;
        }
    }

    [Serializable]
    public class StandInDatabase
    {
        public StandInUsers Users;
        public StandInProducts Products;
        public StandInPolicies Policies = new StandInPolicies();
        public StandInCertificates Certificates;
        public string ImportedCsConfig = "";
        private int m_LastId;

        internal int NextId()
        {
            return ++m_LastId;
        }

        internal static StandInDatabase Fresh()
        {
            StandInDatabase db = new StandInDatabase();
            db.Users = new StandInUsers(db);
            db.Products = new StandInProducts(db);
            db.Certificates = new StandInCertificates(db);
            db.Products.Add("Security Editor").Add("Supervisor");
            db.Users.Add(SecurityServerStandIn.FreshSupervisor, SecurityServerStandIn.FreshPassword, eSecurityServerUserType.SECSRV_UserPredefined)
                .AddProfile("Security Editor", 0, "Supervisor", 0);
            return db;
        }

        /// <summary>A deep copy (a session's working copy, or the saved database).</summary>
        internal StandInDatabase Copy()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, this);
                stream.Position = 0;
                return (StandInDatabase)formatter.Deserialize(stream);
            }
        }
    }

    /// <summary>A session; it works on its own copy of the database until Save.</summary>
    public class StandInSecurity : Security
    {
        private readonly StandInDatabase m_Db;
        private readonly StandInUser m_User;
        private readonly eSecurityServerOpenMode m_Mode;
        private bool m_Closed;

        internal StandInSecurity(StandInDatabase db, StandInUser user, eSecurityServerOpenMode mode)
        {
            m_Db = db;
            m_User = user;
            m_Mode = mode;
        }

        public ISecurityUser GetConnectedUser() { return m_User; }
        public ISecurityUsers GetUsersInterface() { return m_Db.Users; }
        public ISecurityProducts GetProductsInterface() { return m_Db.Products; }
        public ISecuritySecurityPolicies GetSecurityPoliciesInterface() { return m_Db.Policies; }
        public ISecurityCertificates GetCertificatesInterface() { return m_Db.Certificates; }

        /// <summary>The stand-in keeps no authentication settings (LDAP, RADIUS), so there is nothing to delete.</summary>
        public void DeleteAuthenticationInfosInterface() { }

        public void SetFileNameofImportedCsConfig(string fileName) { m_Db.ImportedCsConfig = fileName; }

        public void Save()
        {
            if (m_Closed || m_Mode < eSecurityServerOpenMode.modification)
                throw new UnauthorizedAccessException("This session may not save");
            SecurityServerStandIn.Commit(m_Db);
        }

        public void Close() { m_Closed = true; }
    }

    [Serializable]
    public class StandInUsers : ISecurityUsers
    {
        private readonly StandInDatabase m_Db;
        public readonly List<StandInUser> Items = new List<StandInUser>();

        internal StandInUsers(StandInDatabase db) { m_Db = db; }

        public IEnumerator GetEnumerator() { return Items.ToList().GetEnumerator(); }
        public short IsUserExist(string userName) { return SecurityServerStandIn.Bool(Items.Exists(u => u.Name == userName)); }

        public User Add(string userName, string password, eSecurityServerUserType userType)
        {
            if (IsUserExist(userName) != 0) throw new ArgumentException("The user " + userName + " exists already");
            StandInUser user = new StandInUser(m_Db, m_Db.NextId(), userName, password);
            Items.Add(user);
            return user;
        }

        public User GetUser(string userName) { return SecurityServerStandIn.Found(Items.Find(u => u.Name == userName), "User " + userName); }

        public void Delete(string userName, int Id)
        {
            Items.Remove(SecurityServerStandIn.Found(Items.Find(u => SecurityServerStandIn.Named(u.Name, u.Id, userName, Id)), "User " + userName));
        }
    }

    [Serializable]
    public class StandInUser : User
    {
        private readonly StandInDatabase m_Db;
        private readonly List<string[]> m_ProductProfiles = new List<string[]>();
        internal string Password;

        internal StandInUser(StandInDatabase db, int id, string name, string password)
        {
            m_Db = db;
            Id = id;
            Name = name;
            Password = password;
            MaxSecurityMode = eSecurityServerOpenMode.modification;
        }

        public string Name { get; private set; }
        public int Id { get; private set; }
        public eSecurityServerOpenMode MaxSecurityMode { get; set; }

        public void VerifyPassword(string password)
        {
            if (password != Password) throw new UnauthorizedAccessException("Wrong password for " + Name);
        }

        public void ChangePassword(string oldPassword, string newPassword)
        {
            VerifyPassword(oldPassword);
            Password = newPassword;
        }

        /// <summary>The Supervisor profile of the Security Editor makes the user a supervisor.</summary>
        public void AddProfile(string productName, int productID, string profileName, int profileID)
        {
            ISecurityProduct product = m_Db.Products[productName, productID];
            string profile = product[profileName, profileID].Name;
            if (!m_ProductProfiles.Exists(p => p[0] == product.Name && p[1] == profile))
                m_ProductProfiles.Add(new[] { product.Name, profile });
            if (product.Name == "Security Editor" && profile == "Supervisor")
                MaxSecurityMode = eSecurityServerOpenMode.supervisor;
        }

        /// <summary>Two parallel arrays, one entry per product/profile pair.</summary>
        public void GetListProductProfile(out object pProduct, out object pProfile)
        {
            pProduct = m_ProductProfiles.Select(p => p[0]).ToArray();
            pProfile = m_ProductProfiles.Select(p => p[1]).ToArray();
        }

        /// <summary>The user's profiles on the product, separated by commas.</summary>
        public string GetProfileName(string productName)
        {
            return string.Join(",", m_ProductProfiles.Where(p => p[0] == productName).Select(p => p[1]));
        }
    }

    [Serializable]
    public class StandInProducts : ISecurityProducts
    {
        private readonly StandInDatabase m_Db;
        public readonly List<StandInProduct> Items = new List<StandInProduct>();

        internal StandInProducts(StandInDatabase db) { m_Db = db; }

        public IEnumerator GetEnumerator() { return Items.ToList().GetEnumerator(); }
        public short IsProductExist(string productName) { return SecurityServerStandIn.Bool(Items.Exists(p => p.Name == productName)); }

        public ISecurityProduct Add(string productName)
        {
            if (IsProductExist(productName) != 0) throw new ArgumentException("The product " + productName + " exists already");
            StandInProduct product = new StandInProduct(m_Db, m_Db.NextId(), productName);
            Items.Add(product);
            return product;
        }

        public void Delete(string productName, int Id) { Items.Remove((StandInProduct)this[productName, Id]); }

        public ISecurityProduct this[string productName, int Id]
        {
            get { return SecurityServerStandIn.Found(Items.Find(p => SecurityServerStandIn.Named(p.Name, p.Id, productName, Id)), "Product " + productName); }
        }
    }

    [Serializable]
    public class StandInProduct : ISecurityProduct
    {
        private readonly StandInDatabase m_Db;
        private readonly StandInModel m_Model = new StandInModel();
        private readonly List<StandInProfile> m_Profiles = new List<StandInProfile>();

        internal StandInProduct(StandInDatabase db, int id, string name)
        {
            m_Db = db;
            Id = id;
            Name = name;
            LoginType = eSecurityServerLoginType.SECSRV_ProductSecurityOff;
        }

        public string Name { get; private set; }
        public int Id { get; private set; }
        public eSecurityServerLoginType LoginType { get; set; }
        public ISecurityModel Model { get { return m_Model; } }

        public IEnumerator GetEnumerator() { return m_Profiles.ToList().GetEnumerator(); }
        public short IsProfileExist(string profileName) { return SecurityServerStandIn.Bool(m_Profiles.Exists(p => p.Name == profileName)); }

        public Profile Add(string Name)
        {
            if (IsProfileExist(Name) != 0) throw new ArgumentException("The profile " + Name + " exists already");
            StandInProfile profile = new StandInProfile(m_Db.NextId(), Name, m_Model);
            m_Profiles.Add(profile);
            return profile;
        }

        /// <summary>Names, ids and descriptions (the stand-in's profiles have none) of the profiles.</summary>
        public void GetListProfiles(out object pProfilesList)
        {
            pProfilesList = new object[] { m_Profiles.Select(p => p.Name).ToArray(), m_Profiles.Select(p => p.Id).ToArray(), m_Profiles.Select(p => "").ToArray() };
        }

        public Profile this[string profileName, int Id]
        {
            get { return SecurityServerStandIn.Found(m_Profiles.Find(p => SecurityServerStandIn.Named(p.Name, p.Id, profileName, Id)), "Profile " + profileName); }
        }
    }

    [Serializable]
    public class StandInUserFunction : UserFunction
    {
        public string Key, Name;
        public int State, Audit, Confirm;

        /// <summary>Five parallel arrays: keys, names, states, audits and confirms.</summary>
        internal static object[] Lists(List<StandInUserFunction> ufs)
        {
            return new object[] { ufs.Select(u => u.Key).ToArray(), ufs.Select(u => u.Name).ToArray(),
                ufs.Select(u => u.State).ToArray(), ufs.Select(u => u.Audit).ToArray(), ufs.Select(u => u.Confirm).ToArray() };
        }
    }

    [Serializable]
    public class StandInModel : ISecurityModel
    {
        internal readonly List<StandInUserFunction> Items = new List<StandInUserFunction>();

        public IEnumerator GetEnumerator() { return Items.ToList().GetEnumerator(); }

        public UserFunction Add(string ufKey, string ufName, int ufState, int ufAudit, int ufConfirm)
        {
            if (Items.Exists(u => u.Key == ufKey)) throw new ArgumentException("The user function " + ufKey + " exists already");
            StandInUserFunction uf = new StandInUserFunction { Key = ufKey, Name = ufName, State = ufState, Audit = ufAudit, Confirm = ufConfirm };
            Items.Add(uf);
            return uf;
        }

        public void GetListUserFunction(out object pUfList) { pUfList = StandInUserFunction.Lists(Items); }
    }

    /// <summary>A profile holds, for each user function of its product's model, its own state, audit and confirm.</summary>
    [Serializable]
    public class StandInProfile : Profile
    {
        private readonly StandInModel m_Model;
        private readonly Dictionary<string, StandInUserFunction> m_Rights = new Dictionary<string, StandInUserFunction>();

        internal StandInProfile(int id, string name, StandInModel model)
        {
            Id = id;
            Name = name;
            m_Model = model;
        }

        public string Name { get; private set; }
        public int Id { get; private set; }

        public IEnumerator GetEnumerator() { return m_Rights.Values.ToList().GetEnumerator(); }

        public void ChangeProperties(string ufKey, int State, int Audit, int Confirm)
        {
            StandInUserFunction uf = SecurityServerStandIn.Found(m_Model.Items.Find(u => u.Key == ufKey), "User function " + ufKey);
            m_Rights[ufKey] = new StandInUserFunction { Key = ufKey, Name = uf.Name, State = State, Audit = Audit, Confirm = Confirm };
        }

        /// <summary>The stand-in has no nested user functions, so bGetNestedUF changes nothing.</summary>
        public void GetListUserFunction(int bGetNestedUF, out object pUfList)
        {
            pUfList = StandInUserFunction.Lists(m_Model.Items.Select(u => m_Rights.ContainsKey(u.Key) ? m_Rights[u.Key] : u).ToList());
        }
    }

    [Serializable]
    public class StandInPolicies : ISecuritySecurityPolicies
    {
        public readonly List<StandInPolicy> Items = new List<StandInPolicy>();

        public IEnumerator GetEnumerator() { return Items.ToList().GetEnumerator(); }
        public int Count { get { return Items.Count; } }
        public short IsSecurityPolicyExist(int Key) { return SecurityServerStandIn.Bool(Items.Exists(p => p.Key == Key)); }
        public void Delete(int Id) { Items.Remove(SecurityServerStandIn.Found(Items.Find(p => p.Key == Id), "Security policy " + Id)); }

        public ISecuritySecurityPolicy Add(int Key, int categorieId, string Value, string Description)
        {
            if (IsSecurityPolicyExist(Key) != 0) throw new ArgumentException("The security policy " + Key + " exists already");
            StandInPolicy policy = new StandInPolicy(Key, categorieId, Value, Description);
            Items.Add(policy);
            return policy;
        }

        internal string ValueOf(string description)
        {
            StandInPolicy policy = Items.Find(p => p.Description == description);
            return policy == null ? null : policy.Value;
        }
    }

    [Serializable]
    public class StandInPolicy : ISecuritySecurityPolicy
    {
        public StandInPolicy(int key, int catId, string value, string description)
        {
            Key = key;
            CatId = catId;
            Value = value;
            Description = description;
        }

        public int Key { get; private set; }
        public int CatId { get; private set; }
        public string Value { get; set; }
        public string Description { get; set; }
    }

    [Serializable]
    public class StandInCertificates : ISecurityCertificates
    {
        private readonly StandInDatabase m_Db;
        public readonly List<StandInCertificate> Items = new List<StandInCertificate>();

        internal StandInCertificates(StandInDatabase db) { m_Db = db; }

        public IEnumerator GetEnumerator() { return Items.ToList().GetEnumerator(); }
        public short IsCertificateExist(int Id) { return SecurityServerStandIn.Bool(Items.Exists(c => c.Id == Id)); }
        public void Delete(int Id) { Items.Remove(SecurityServerStandIn.Found(Items.Find(c => c.Id == Id), "Certificate " + Id)); }

        public ISecurityCertificate Add(int Id, int CertType, string Name, string DistinguishedName, string Description, string Thumbprint, string ModificationDate)
        {
            if (IsCertificateExist(Id) != 0) throw new ArgumentException("The certificate " + Id + " exists already");
            StandInCertificate cert = new StandInCertificate(m_Db, Id, (eSecurityServerCertificateType)CertType, Name, DistinguishedName, Description, Thumbprint, ModificationDate, null);
            Items.Add(cert);
            return cert;
        }

        /// <summary>A certificate to validate; it is not added to the database.</summary>
        public ISecurityCertificate CreateCertificateByRawData(ref object pRawData)
        {
            X509Certificate2 x509 = new X509Certificate2((byte[])pRawData);
            return new StandInCertificate(m_Db, 0, eSecurityServerCertificateType.SECSRV_CertificateType_Not_Initialized,
                x509.GetNameInfo(X509NameType.SimpleName, false), x509.Subject, "", x509.Thumbprint, "", x509.RawData);
        }

        internal bool Holds(eSecurityServerCertificateType type, string thumbprint)
        {
            return Items.Exists(c => c.CertType == type && string.Equals(c.Thumbprint, thumbprint, StringComparison.OrdinalIgnoreCase));
        }
    }

    [Serializable]
    public class StandInCertificate : ISecurityCertificate
    {
        private readonly StandInDatabase m_Db;
        private readonly byte[] m_RawData;
        private readonly List<Tuple<eCertValidationErrorType, string>> m_Errors = new List<Tuple<eCertValidationErrorType, string>>();
        private readonly List<Tuple<eCertValidationErrorType, uint, string>> m_Warnings = new List<Tuple<eCertValidationErrorType, uint, string>>();

        public StandInCertificate(StandInDatabase db, int id, eSecurityServerCertificateType type, string name, string dn, string description, string thumbprint, string date, byte[] rawData)
        {
            m_Db = db;
            Id = id;
            CertType = type;
            Name = name;
            DistinguishedName = dn;
            Description = description;
            Thumbprint = thumbprint;
            ModificationDate = date;
            m_RawData = rawData;
        }

        public int Id { get; private set; }
        public string Name { get; private set; }
        public string DistinguishedName { get; private set; }
        public string Description { get; private set; }
        public string Thumbprint { get; private set; }
        public string ModificationDate { get; private set; }
        public eSecurityServerCertificateType CertType { get; private set; }

        /// <summary>1 when the certificate is valid, else 0; fills the error and warning lists.</summary>
        public int Validate(string pSrvAddr)
        {
            if (m_RawData == null) throw new InvalidOperationException("A certificate of the database holds no raw data to validate");
            m_Errors.Clear();
            m_Warnings.Clear();
            X509Certificate2 x509 = new X509Certificate2(m_RawData);
            using (X509Chain chain = new X509Chain())
            {
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                chain.Build(x509);
                X509Certificate2 root = chain.ChainElements[chain.ChainElements.Count - 1].Certificate;
                bool bTrusted = m_Db.Certificates.Holds(eSecurityServerCertificateType.SECSRV_CertificateType_Whitelist, x509.Thumbprint)
                    || m_Db.Certificates.Holds(eSecurityServerCertificateType.SECSRV_CertificateType_RootCa, root.Thumbprint);
                foreach (X509ChainStatus status in chain.ChainStatus)
                {
                    if (bTrusted && (status.Status == X509ChainStatusFlags.UntrustedRoot || status.Status == X509ChainStatusFlags.PartialChain)) continue;
                    eCertValidationErrorType error;
                    Enum.TryParse("CertValidErrorType_" + status.Status, out error);
                    m_Errors.Add(Tuple.Create(error, status.StatusInformation));
                }
            }
            int iThreshold;
            if (int.TryParse(m_Db.Policies.ValueOf("CertificateRenewalThreshold"), out iThreshold)
                && (DateTime.Now - x509.NotBefore).TotalSeconds > iThreshold * (x509.NotAfter - x509.NotBefore).TotalSeconds / 100)
            {
                m_Warnings.Add(Tuple.Create(eCertValidationErrorType.CertValidErrorType_IsAboutToExpire, (uint)iThreshold,
                    string.Format("More than {0}% of the validity period is over", iThreshold)));
            }
            return m_Errors.Count == 0 ? 1 : 0;
        }

        public int GetErrorCount() { return m_Errors.Count; }

        public void GetErrorByInd(int iInd, out eCertValidationErrorType enError, out string pMsg)
        {
            enError = m_Errors[iInd].Item1;
            pMsg = m_Errors[iInd].Item2;
        }

        public int GetWarningCount() { return m_Warnings.Count; }

        public void GetWarningByInd(int iInd, out eCertValidationErrorType enError, out eCertValidationPolicyType puPolicy, out uint piPolicyVal, out string pMsg)
        {
            enError = m_Warnings[iInd].Item1;
            puPolicy = eCertValidationPolicyType.ValidationPolicy_EnforceExpiration;
            piPolicyVal = m_Warnings[iInd].Item2;
            pMsg = m_Warnings[iInd].Item3;
        }
    }
}
