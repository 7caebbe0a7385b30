using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.DirectoryServices.Protocols;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using log4net;

using Log4NetHelper;

namespace SecurityServices
{
    /// <summary>
    /// State kept across calls: the open connection, the identity resolved at login, cached naming
    /// contexts and group lists, the last captured server certificate and the last error. Each
    /// LogIn replaces the connection and the identity.
    /// </summary>
    public class LdapServices: ILdapServices, IDisposable
	{
        /// <summary>
        /// Carries an LdapResultCode along with the message, so the catch blocks can copy both into
        /// m_enError and m_strErrorMsg. The constructors that take no code leave LDAP_SUCCESS,
        /// which LogIn's generic catch reads as "no error recorded yet".
        /// </summary>
        private class LdapServicesException : Exception
        {
            public LdapResultCode LdapResult
            {
                get { return m_enResult; }
            }
            private LdapResultCode m_enResult = LdapResultCode.LDAP_SUCCESS;

            public LdapServicesException()
            {
            }
            public LdapServicesException(string message) : base(message)
            {
            }
            public LdapServicesException(string message, Exception innerException) : base(message, innerException)
            {
            }
            protected LdapServicesException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
                : base(info, context)
            {
            }
            public LdapServicesException(LdapResultCode enResult, string message) : base(message)
            {
                m_enResult = enResult;
            }
        }

        private static readonly ILog m_Logger =
                    LogManager.GetLogger(typeof(LdapServices));

        /// <summary>
        /// Declaration order matters: DoBind walks these values in this order, so its bind attempts
        /// run displayName, then cn, then uid. Unknown means no form has been decided yet, and
        /// BuildUserFilter returns no filter for it.
        /// </summary>
        private enum LoginType { Unknown, domainUser, displayName, userPrincipalName, cn, uid }

        /// <summary>
        /// Outcome of the latest operation. Success paths reset it to LDAP_SUCCESS with a "No
        /// error" text; failure paths set a code and a message, and some of them append to text
        /// already there.
        /// </summary>
        private LdapResultCode m_enError = LdapResultCode.LDAP_SUCCESS;
        private string m_strErrorMsg = "No error";

        /// <summary>
        /// Set by Init from the shape of the user name, or by DoBind from the bind form that
        /// succeeded. BuildUserFilter picks its search attribute from it.
        /// </summary>
        private LoginType m_enLoginType = LoginType.Unknown;
        /// <summary>
        /// CN and UID of the logged-in user, filled by DoBind or by LookForUser from the directory
        /// entry. Once set, LookForUser does not overwrite them, and the group lookups prefer CN
        /// over UID.
        /// </summary>
        private string m_strUserCN = "";
        private string m_strUserID = "";
        private string m_strDomainUser = "";
        private string m_strDisplayName = "";
        private string m_strUPN = "";
        /// <summary>
        /// Bare account name: the part after the backslash, the part before the '@', or otherwise
        /// the whole input.
        /// </summary>
        private string m_strUser = "";
        private System.Security.SecureString m_strPassword = new System.Security.SecureString();     
        /// <summary>
        /// May start empty. LookForUser then fills it with the parent DN of the user's entry.
        /// GetUserGroupListFromServer requires it to be non-empty.
        /// </summary>
        private string m_strBaseDN = "";
        private string m_strSrvAddr = "";
        private int m_iPort = -1;
        private int m_iTimeOut = -1;

        /// <summary>
        /// Raw memberOf DNs of the user. GetUserGroupListFromServer fills this once and reuses it
        /// while it is non-empty.
        /// </summary>
        public List<String> UserNetworkGroups
        {
            get { return m_UserNetworkGroups; }
        }
        private List<String> m_UserNetworkGroups = new List<String>();

        /// <summary>
        /// Names from the caller's list that CheckGroupListAgainstServerGroup matched to the user.
        /// The list is rebuilt on each call.
        /// </summary>
        public List<String> UserParticipationGroups
        {
            get { return m_UserParticipationGroups; }
        }
        private List<String> m_UserParticipationGroups = new List<String>();

        /// <summary>
        /// Cache of the server's namingContexts. The lookups load it on first need, and Init clears
        /// it.
        /// </summary>
        private string[] m_RootBaseDNList = null;

        /// <summary>
        /// Connection opened by LogIn and used by every search. It is null before login and after
        /// Dispose or a failed login.
        /// </summary>
        LdapConnection m_Connection = null;
        /// <summary>
        /// Last certificate seen in a TLS handshake. CheckServerCert sets it during LogIn, and
        /// SetLDAPServerCert sets it during RetrieveLDAPServerCert.
        /// </summary>
        Certificate m_LDAPserverCert = null;


		/// <summary>
		/// Leaves all settings empty; LogIn supplies them later.
		/// </summary>
		public LdapServices()
		{
            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->Begin ctor");

            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->End ctor");
        }
        /// <summary>
        /// Falls back to Dispose. Dispose calls GC.SuppressFinalize, so after any explicit Dispose,
        /// including the ones LogIn makes, this finalizer does not run.
        /// </summary>
        ~LdapServices()
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->Begin destr");

            this.Dispose();

            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->End destr");
        }

        /// <summary>
        /// Stores the settings through Init but opens no connection. LogIn takes its own arguments
        /// and runs Init again, replacing these.
        /// </summary>
        public LdapServices(string strBaseDN, string strUsername,
            System.Security.SecureString strPassword, string strSrvAddr, int iPort, int iTimeOut)
		{
            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->Begin ctor");
          
            this.Init(strBaseDN, strUsername, strPassword, strSrvAddr, iPort, iTimeOut);
       
            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->End ctor");
        }

        /// <summary>
        /// Resets all per-user state before storing the new settings. CN, UID, group lists and
        /// cached naming contexts from a previous login therefore never carry into the next one.
        /// </summary>
        private void Init(string strBaseDN, string strUsername,
            System.Security.SecureString strPassword, string strSrvAddr, int iPort, int iTimeOut)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->Begin Init");
           
            m_enError = LdapResultCode.LDAP_SUCCESS;
            m_strErrorMsg = "No error";
            m_enLoginType = LoginType.Unknown;
            m_strUserCN = "";
            m_strUserID = "";
            m_strDomainUser = "";
            m_strDisplayName = "";
            m_strUPN = "";
            m_strUser = "";
            // The previous SecureString is disposed here, so a SecureString handed to the
            // constructor is disposed by the next Init call. The one assigned below is the
            // caller's own object held by reference.
            m_strPassword.Dispose();
            m_strPassword = new System.Security.SecureString();
            m_UserNetworkGroups = new List<string>();
            m_UserParticipationGroups = new List<string>();
            m_RootBaseDNList = null;

            m_strBaseDN = strBaseDN;

            m_strPassword = strPassword;
            m_strSrvAddr = strSrvAddr;
            m_iPort = iPort;
            m_iTimeOut = iTimeOut;

            int iFindIdx = -1;
            iFindIdx = strUsername.IndexOf("\\", 0);
            if (iFindIdx != -1)
            {
                m_enLoginType = LoginType.domainUser;
                m_strDomainUser = strUsername;
                m_strUser = m_strDomainUser.Substring(iFindIdx + 1);
            }
            else if ((iFindIdx = strUsername.IndexOf("@", 0)) != -1)
            {
                m_enLoginType = LoginType.userPrincipalName;
                m_strUPN = strUsername;
                m_strUser = m_strUPN.Substring(0, iFindIdx);
            }
            else m_strUser = strUsername;

            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->End Init");
        }


        /// <summary>
        /// VerifyServerCertificate callback used by LogIn; returning false makes the StartTLS
        /// handshake fail. It stores the certificate and runs the validator with the configured
        /// server address. A certificate that has validation errors is still accepted when
        /// IsCertHasFatalError finds none of them fatal.
        /// </summary>
        private bool CheckServerCert(System.DirectoryServices.Protocols.LdapConnection connection,
            X509Certificate x509Cert)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->Begin CheckServerCert");

            bool bRes = false;
            
            m_LDAPserverCert = new Certificate(new X509Certificate2(x509Cert));

            CertificateValidator validator = new CertificateValidator();
            bRes = validator.ValidateServerCert(m_strSrvAddr, m_LDAPserverCert);
            if (!bRes)
            {
                if (IsCertHasFatalError())
                {
                    // Only fatal errors record InvalidCert. LogIn's TLS catch keeps that code and
                    // appends this list of validation messages to the exception text.
                    m_enError = LdapResultCode.InvalidCert;
                    m_strErrorMsg = "Invalid server certificate: ";
                    for (int i = 0; i < m_LDAPserverCert.ValidationErrors.Count; i++)
                    {
                        ValidationError valError = m_LDAPserverCert.ValidationErrors[i];
                        m_strErrorMsg = m_strErrorMsg + "  - " + valError.m_strValidMsg + "\n";
                    }
                    Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->CheckServerCert() : fatal errors found");
                }
                else
                {
                    bRes = true;
                    Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->CheckServerCert() : no fatal errors found");
                }
            }
            else Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->CheckServerCert() : no error found");

			Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->End CheckServerCert");
            return bRes;
        }
        /// <summary>
        /// Decides which validator findings reject the certificate. Time or signature problems
        /// (NotTimeValid, NotTimeNested, NotSignatureValid, CtlNotSignatureValid, HasWeakSignature)
        /// are always fatal. For a CA-signed certificate, chain problems (Cyclic, PartialChain,
        /// UntrustedRoot, RevocationStatusUnknown, Revoked) count only when NotInTrustedStore is
        /// also reported. For a certificate that is not CA-signed, NotInTrustedStore alone is
        /// fatal.
        /// </summary>
        private bool IsCertHasFatalError()
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->Begin IsCertHasFatalError");

            bool bRes = false;


            List<ValidationError> valList = m_LDAPserverCert.ValidationErrors;

            int iErrIdx = valList.FindIndex(delegate(ValidationError x) { return x.m_ValidStatus == ValidationStatus.NotTimeValid ||
                x.m_ValidStatus == ValidationStatus.NotTimeNested || x.m_ValidStatus == ValidationStatus.NotSignatureValid ||
                x.m_ValidStatus == ValidationStatus.CtlNotSignatureValid || x.m_ValidStatus == ValidationStatus.HasWeakSignature; });
            if (iErrIdx != -1) bRes = true;
            if (bRes == false)
            {
                // Example: a CA-signed certificate reporting only UntrustedRoot is accepted, while
                // UntrustedRoot together with NotInTrustedStore is rejected. A CA-signed
                // certificate reporting NotInTrustedStore alone is also accepted, because no chain
                // problem was found first.
                if (m_LDAPserverCert.IsCertCASigned())
                {
                    iErrIdx = valList.FindIndex(delegate(ValidationError x) { return x.m_ValidStatus == ValidationStatus.Cyclic ||
                       x.m_ValidStatus == ValidationStatus.PartialChain ||
                        x.m_ValidStatus == ValidationStatus.UntrustedRoot ||
                        x.m_ValidStatus == ValidationStatus.RevocationStatusUnknown ||
                        x.m_ValidStatus == ValidationStatus.Revoked; });

                    if (iErrIdx != -1)
                    {
                        iErrIdx = valList.FindIndex(delegate(ValidationError x)
                        { return x.m_ValidStatus == ValidationStatus.NotInTrustedStore; });
                        if (iErrIdx != -1) bRes = true;
                    }
                }
                else
                {
                    iErrIdx = valList.FindIndex(delegate(ValidationError x)
                    {
                        return x.m_ValidStatus == ValidationStatus.NotInTrustedStore;
                    });
                    if (iErrIdx != -1) bRes = true;
                }
            }
            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->End IsCertHasFatalError");
             
            return bRes;
        }

        /// <summary>
        /// Connects, secures and authenticates in three stages. Each stage has its own catch that
        /// disposes the connection, records the error and rethrows. On failure the method therefore
        /// throws rather than returning false, and true is the only value it returns. LDAP errors
        /// come out as LdapException; other bind-stage failures are rethrown as COMException
        /// carrying the original message and HResult.
        /// </summary>
        public bool LogIn(string strBaseDN, string strUsername, string strPassword, string strIpDns, int iPort, int iTimeOut)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger,
                "LdapServices->Begin LogIn for user: " + strUsername);

            bool bRes = false;

            // Closes the previous session first; the connection built below replaces m_Connection.
            if (m_Connection != null) this.Dispose();

            try
            {

                Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->LogIn(), Create LdapConnection obj." );


                // NetworkCredential converts the plain password into a SecureString, which Init
                // then keeps as m_strPassword.
                System.Security.SecureString strSecurePassword =
                                          new NetworkCredential("", strPassword).SecurePassword;
                
                Init(strBaseDN, strUsername, strSecurePassword, strIpDns, iPort, iTimeOut);

                // LDAP v3 is needed for the StartTLS extended operation. The certificate callback
                // must be attached before StartTLS so that it runs during the handshake.
                LdapDirectoryIdentifier ldapId = new LdapDirectoryIdentifier(m_strSrvAddr, m_iPort);
                m_Connection = new LdapConnection(ldapId);
                m_Connection.SessionOptions.ProtocolVersion = 3;
                m_Connection.SessionOptions.VerifyServerCertificate += 
                    new VerifyServerCertificateCallback(this.CheckServerCert);
            }
			catch (Exception ex)
			{
                if (m_Connection != null) m_Connection.Dispose();
                m_Connection = null;

                m_strErrorMsg = ex.Message;
                m_enError = LdapResultCode.ExceptionThrown;
                Log4NetHelper.LogHelper.Error(m_Logger,
                    "LdapServices->LogIn(), Failed init parameters: " + m_strErrorMsg);
                throw;
			}
            try
            {
                Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->LogIn(), Start TLS");

                // Upgrades the plain connection to TLS, and CheckServerCert judges the server
                // certificate during this call. The bind stage, which sends the password, runs
                // only after this succeeds.
                m_Connection.SessionOptions.StartTransportLayerSecurity(null);
            }
			catch (LdapException ldapEx)
			{
                if (m_Connection != null) m_Connection.Dispose();
                m_Connection = null;

			    // An InvalidCert set by CheckServerCert is kept, so callers can tell a rejected
			    // certificate from other TLS failures. Otherwise the server's error code is used
			    // when LdapResultCode defines it, and TLSFailure when it does not. The message
			    // becomes "exception text (earlier message)", which carries the certificate error
			    // list when there is one.
			    if (m_enError != LdapResultCode.InvalidCert) m_enError = Enum.IsDefined(typeof(LdapResultCode), ldapEx.ErrorCode) ? (LdapResultCode)ldapEx.ErrorCode
				    : LdapResultCode.TLSFailure;
				m_strErrorMsg = ldapEx.Message + " (" + m_strErrorMsg + ")";
                Log4NetHelper.LogHelper.Error(m_Logger,
				    "LdapServices->LogIn(), Start TLS failed: " + m_strErrorMsg);
                throw;
            }
			catch (Exception ex)
			{
                if (m_Connection != null) m_Connection.Dispose();
                m_Connection = null;

                m_strErrorMsg = ex.Message + " (" + m_strErrorMsg + ")";
                m_enError = LdapResultCode.TLSFailure;
                Log4NetHelper.LogHelper.Error(m_Logger,
				    "LdapServices->LogIn(), Start TLS failed: " + m_strErrorMsg);
                throw;
            }
            try
            {
                Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->LogIn(), Trying to bind");

                // Basic is a simple bind of name and password, carried inside the TLS session set
                // up above.
                m_Connection.AuthType = System.DirectoryServices.Protocols.AuthType.Basic;
                if (m_enLoginType == LoginType.domainUser || m_enLoginType == LoginType.userPrincipalName)
                {
                    m_Connection.Credential = new System.Net.NetworkCredential(strUsername, m_strPassword);
                    m_Connection.Bind();
                    bRes = true;
                }
                else
                {
                    bRes = DoBind();
                    if (!bRes) throw new LdapServicesException(m_enError, m_strErrorMsg);
                }
                // Without a configured base DN, the user's container is looked up so the group
                // searches have a base. If that lookup fails, the whole login fails.
                if (bRes && m_strBaseDN == "") bRes = SetUserPathBaseDN();
                // The exception thrown here carries no code. The catch below then keeps whatever
                // error SetUserPathBaseDN or DoBind already recorded.
                if (!bRes) throw new LdapServicesException();
                m_enError = LdapResultCode.LDAP_SUCCESS;
                m_strErrorMsg = "No error";

			}
			catch (LdapException ldapEx)
			{
                this.Dispose();
                // Maps the server's result code onto LdapResultCode when that value is defined
                // there, and uses BindError otherwise.
                m_enError = Enum.IsDefined(typeof(LdapResultCode), ldapEx.ErrorCode) ? (LdapResultCode)ldapEx.ErrorCode
                    : LdapResultCode.BindError;
                m_strErrorMsg = ldapEx.Message;
                bRes = false;
                Log4NetHelper.LogHelper.Error(m_Logger,
                    "LdapServices->LogIn(), LDAP bind failed: " + m_strErrorMsg);
                throw;
            }
			catch (Exception ex)
			{
                this.Dispose();
                if (m_enError == LdapResultCode.LDAP_SUCCESS)
                {
                    m_enError = LdapResultCode.ExceptionThrown;
                    m_strErrorMsg = ex.Message;
                    Log4NetHelper.LogHelper.Error(m_Logger,
                        "LdapServices->LogIn() : " + m_strErrorMsg);
                }
                bRes = false;
                // Non-LDAP failures leave as COMException, with the original exception's message
                // and HResult copied into it.
                throw new System.Runtime.InteropServices.COMException(ex.Message, ex.HResult);
            }

            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->End LogIn");

            
            return bRes;
        }


        /// <summary>
        /// Searches each root naming context in turn with the user filter and stops at the first
        /// one where LookForUser finds the user; that call also sets m_strBaseDN. It returns false
        /// with the error recorded and does not throw, because exceptions from GetRootBaseDNs are
        /// caught here.
        /// </summary>
        private bool SetUserPathBaseDN()
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->Begin SetUserPathBaseDN");

            bool bRes = false;

            try
            {
                if (m_Connection == null)
                    throw new LdapServicesException(LdapResultCode.ConnectionError, "No connection to LDAP server");
                if (string.IsNullOrEmpty(m_strUser))
                    throw new LdapServicesException(LdapResultCode.EmptyOrNull, "User name is empty");

                // Naming contexts are fetched once and cached for the other lookups.
                if (m_RootBaseDNList == null) m_RootBaseDNList = GetRootBaseDNs();
                if (m_RootBaseDNList == null || m_RootBaseDNList.Length == 0)
                {
                    m_enError = LdapResultCode.NotFound;
                    m_strErrorMsg = "Root BaseDN list cannot be found";
                    Log4NetHelper.LogHelper.Error(m_Logger,
                        "LdapServices->SetUserPathBaseDN() : " + m_strErrorMsg);
                    Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->End SetUserPathBaseDN");

                    return bRes;
                }
                String strUserFilter = BuildUserFilter();
                if (strUserFilter == "")
                {
                    Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->End SetUserPathBaseDN");
                    return bRes;
                }
                // Contexts are tried in the order the server listed them, and the first hit ends
                // the loop.
                foreach (string strBaseDN in m_RootBaseDNList)
                {
                    if (LookForUser(strBaseDN, strUserFilter))
                    {
                        bRes = true;
                        break;
                    }
                }
            }
            catch (LdapServicesException ldapservicesEx)
            {
                m_enError = ldapservicesEx.LdapResult;
                m_strErrorMsg = ldapservicesEx.Message;
                Log4NetHelper.LogHelper.Error(m_Logger,
                    "LdapServices->SetUserPathBaseDN() : " + m_strErrorMsg);
            }
            catch (Exception ex)
            {
                m_enError = LdapResultCode.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                Log4NetHelper.LogHelper.Error(m_Logger,
                    "LdapServices->SetUserPathBaseDN() : " + m_strErrorMsg);
            }


            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->End SetUserPathBaseDN");
            return bRes;

        }
        /// <summary>
        /// Tries bind forms in LoginType declaration order and stops at the first success: the bare
        /// name (displayName), then 'cn=&lt;user&gt;,&lt;baseDN&gt;', then
        /// 'uid=&lt;user&gt;,&lt;baseDN&gt;'. The last two run only when a base DN is set. Example
        /// with user 'user1' and base 'ou=People,dc=example,dc=com': it binds as 'user1', then
        /// 'cn=user1,ou=People,dc=example,dc=com', then 'uid=user1,ou=People,dc=example,dc=com'.
        /// m_enError ends with the code of the last failure.
        /// </summary>
        private bool DoBind()
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->Begin DoBind");
            
            bool bRes = false;
            // Cleared so the per-attempt failure lines accumulate from empty.
            m_strErrorMsg = "";
            foreach (LoginType loginType in Enum.GetValues(typeof(LoginType)))
            {
                try
                {
                    // Unknown, domainUser and userPrincipalName match no branch and are skipped
                    // without a bind.
                    if (m_strBaseDN != "" && (loginType == LoginType.cn || loginType == LoginType.uid))
                    {
                        string strULoginType = loginType.ToString();
                        m_Connection.Credential = new System.Net.NetworkCredential(
                            strULoginType + "=" + m_strUser + "," + m_strBaseDN, m_strPassword);
                        m_Connection.Bind();
                        // The form that succeeded becomes the login type, so later searches filter
                        // on the same attribute. The bare name is recorded as the user's CN or
                        // UID.
                        m_enLoginType = loginType;
                        if (m_enLoginType == LoginType.cn)
                        {
                            m_strUserCN = m_strUser;
                        }
                        else m_strUserID = m_strUser;
                        bRes = true;
                        m_enError = LdapResultCode.LDAP_SUCCESS;
                        m_strErrorMsg = "No error";
                        break;

                    }
                    else if (loginType == LoginType.displayName)
                    {
                        m_Connection.Credential = new System.Net.NetworkCredential(m_strUser, m_strPassword);
                        m_Connection.Bind();
                        m_enLoginType = loginType;
                        m_strDisplayName = m_strUser;
                        bRes = true;
                        m_enError = LdapResultCode.LDAP_SUCCESS;
                        m_strErrorMsg = "No error";
                        break;
                    }
                }
                catch (LdapException ldapEx)
                {
                    m_enError = Enum.IsDefined(typeof(LdapResultCode), ldapEx.ErrorCode) ? (LdapResultCode)ldapEx.ErrorCode
                        : LdapResultCode.BindError;
                    // Example after two failed attempts: "by displayName => <message>\nby cn =>
                    // <message>\n".
                    m_strErrorMsg += "by " + loginType.ToString() + " => "
                        + ldapEx.Message + "\n";
                    continue;
                }
                catch (Exception ex)
                {
                    m_strErrorMsg += "by " + loginType.ToString() + " => "
                        + ex.Message + "\n";
                    m_enError = LdapResultCode.BindError;
                    continue;
                }

            }


            if (!bRes) Log4NetHelper.LogHelper.Error(m_Logger,
                    "LdapServices->DoBind(), LDAP bind failed: " + m_strErrorMsg);


            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->End DoBind");

            return bRes;

        }

        /// <summary>
        /// Makes sure at least one of CN or UID is known, searching the directory when DoBind did
        /// not set them. It returns false with the error recorded, and exceptions, including those
        /// from GetRootBaseDNs, are caught here and not rethrown.
        /// </summary>
        private bool GetUser_CN_UID()
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->Begin GetUser_CN_UID");
            bool bRes = false;

            try
            {
                // Either value is enough for the member-list match, so one that already exists
                // short-circuits the search.
                if (m_strUserCN != "" || m_strUserID != "")
                {
                    Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->End GetUser_CN_UID");
                    return true;
                }


                if (m_Connection == null)
                    throw new LdapServicesException(LdapResultCode.ConnectionError, "No connection to LDAP server");
                if (string.IsNullOrEmpty(m_strUser))
                    throw new LdapServicesException(LdapResultCode.EmptyOrNull, "User name is empty");

                String strUserFilter = BuildUserFilter();
                if (strUserFilter == "")
                {
                    Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->End GetUser_CN_UID");
                    return bRes;
                }

                // A configured or discovered base DN narrows the search to that subtree; otherwise
                // every root naming context is tried until one hits.
                if (m_strBaseDN == "")
                {
                    if (m_RootBaseDNList == null) m_RootBaseDNList = GetRootBaseDNs();
                    if (m_RootBaseDNList == null || m_RootBaseDNList.Length == 0)
                    {
                        m_enError = LdapResultCode.NotFound;
                        m_strErrorMsg = "Root BaseDN list cannot be found";
                        Log4NetHelper.LogHelper.Error(m_Logger,
                            "LdapServices->GetUser_CN_UID() : " + m_strErrorMsg);
                        Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->End GetUser_CN_UID");
                        return bRes;
                    }

                    foreach (string baseDN in m_RootBaseDNList)
                    {
                        if (LookForUser(baseDN, strUserFilter))
                        {
                            bRes = true;
                            break;
                        }
                    }
                }
                else bRes = LookForUser(m_strBaseDN, strUserFilter);
            }
            catch (LdapServicesException ldapservicesEx)
            {
                m_enError = ldapservicesEx.LdapResult;
                m_strErrorMsg = ldapservicesEx.Message;
                Log4NetHelper.LogHelper.Error(m_Logger,
                    "LdapServices->GetUser_CN_UID() : " + m_strErrorMsg);
            }
            catch (Exception ex)
            {
                m_enError = LdapResultCode.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                Log4NetHelper.LogHelper.Error(m_Logger,
                    "LdapServices->GetUser_CN_UID() : " + m_strErrorMsg);
            }

            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->End GetUser_CN_UID");
			return bRes;

        }
        /// <summary>
        /// Searches one subtree for the first person-like entry matching the filter and reads its
        /// cn and uid. It succeeds when either attribute is present, filling each only if it is
        /// still empty. When no base DN is set yet, it also sets m_strBaseDN to the entry's parent
        /// DN, or to the searched base when the DN has no comma. Errors are recorded and false is
        /// returned; exceptions do not escape.
        /// </summary>
        private bool LookForUser(string strBaseDN, string strUserFilter)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->Begin LookForUser");

            bool bRes = false;

            try
            {
                String[] strAttributeListArr = new String[] { "cn", "uid" };

                // The objectClass alternative closes its own '(|' but leaves '(&' open. Every
                // filter from BuildUserFilter ends with an extra ')' that closes it. Example:
                // filter '(cn=user1))' yields
                // '(&(|(objectClass=person)...(objectClass=user))(cn=user1))'.
                String strQuery = "(&(|(objectClass=person)(objectClass=inetOrgPerson)" +
                                                "(objectClass=organizationalPerson)" +
                                                "(objectClass=posixAccount)" +
                                                "(objectClass=sambaSamAccount)" +
                                                "(objectClass=user))";
                 strQuery += strUserFilter;


                System.DirectoryServices.Protocols.SearchRequest searchReq =
                    new System.DirectoryServices.Protocols.SearchRequest(strBaseDN,
                    strQuery, System.DirectoryServices.Protocols.SearchScope.Subtree, strAttributeListArr);
   
                System.DirectoryServices.Protocols.SearchResponse searchResp = null;
                searchResp = (System.DirectoryServices.Protocols.SearchResponse)
                    m_Connection.SendRequest(searchReq);

                if (searchResp != null && searchResp.Entries.Count > 0)
                {
                    // Only the first entry is used when the filter matches several.
                    System.DirectoryServices.Protocols.SearchResultEntry seResEntry = searchResp.Entries[0];
                    if (seResEntry.Attributes.Count > 0)
                    {
                        if (seResEntry.Attributes.Contains(strAttributeListArr[0]))
                        {
                            // Kept when already set, so a CN chosen by DoBind wins over the
                            // directory value.
                            if (m_strUserCN == "")
                                m_strUserCN = (string)seResEntry.Attributes[strAttributeListArr[0]][0];
                            bRes = true;
                        }
                        else
                        {
                            m_enError = LdapResultCode.NotSupported;
                            m_strErrorMsg = "Not supported attribute by LDAP server: " + strAttributeListArr[0];
                            Log4NetHelper.LogHelper.Error(m_Logger,
                                "LdapServices->LookForUser() : " + m_strErrorMsg);
                        }
                        if (seResEntry.Attributes.Contains(strAttributeListArr[1]))
                        {
                            if (m_strUserID == "")
                                m_strUserID = (string)seResEntry.Attributes[strAttributeListArr[1]][0];
                            bRes = true;
                        }
                        else
                        {
                            m_enError = LdapResultCode.NotSupported;
                            m_strErrorMsg = "Not supported attribute by LDAP server: " + strAttributeListArr[1];
                            Log4NetHelper.LogHelper.Error(m_Logger,
                                "LdapServices->LookForUser() : " + m_strErrorMsg);
                        }
                        // A missing attribute records NotSupported, but finding the other
                        // attribute still counts as success and resets the error here.
                        if (bRes == true)
                        {
                            m_enError = LdapResultCode.LDAP_SUCCESS;
                            m_strErrorMsg = "No error";
                        }
                    }
                    else
                    {
                        m_enError = LdapResultCode.NotSupported;
                        m_strErrorMsg = "Not supported attributes by LDAP server: " + strAttributeListArr[0] +
                            ", " + strAttributeListArr[1];
                        Log4NetHelper.LogHelper.Error(m_Logger,
                            "LdapServices->LookForUser() : " + m_strErrorMsg);
                    }

                    // Example: DN 'cn=user1,ou=People,dc=example,dc=com' makes the base DN
                    // 'ou=People,dc=example,dc=com'.
                    if (bRes == true && m_strBaseDN == "")
                    {
                        m_strBaseDN = strBaseDN;

                        string strUserDN = seResEntry.DistinguishedName;
                        if (!string.IsNullOrEmpty(strUserDN))
                        {
                            int iFindIdx = strUserDN.IndexOf(',');
                            if (iFindIdx != -1) m_strBaseDN = strUserDN.Substring(iFindIdx + 1);
                        }
                    }
                }
                else
                {
                    m_enError = LdapResultCode.ResponseError;
                    m_strErrorMsg = "LDAP server response is empty or null on BaseDN=" + strBaseDN;
                    Log4NetHelper.LogHelper.Error(m_Logger,
                        "LdapServices->LookForUser() : " + m_strErrorMsg);
                }
            }
            catch (LdapException ldapEx)
            {
                bRes = false;
                m_enError = Enum.IsDefined(typeof(LdapResultCode), ldapEx.ErrorCode) ? (LdapResultCode)ldapEx.ErrorCode
                    : LdapResultCode.SearchError;
                // Appends rather than replaces, so text recorded earlier in this search stays in
                // front of the exception message.
                m_strErrorMsg = m_strErrorMsg + ldapEx.Message + "\n";
                Log4NetHelper.LogHelper.Error(m_Logger,
                   "LdapServices->LookForUser() : " + ldapEx.Message);
            }
            catch (Exception ex)
            {
                bRes = false;
                m_enError = LdapResultCode.ExceptionThrown;
                m_strErrorMsg = m_strErrorMsg + ex.Message + "\n";
                Log4NetHelper.LogHelper.Error(m_Logger,
                   "LdapServices->LookForUser() : " + ex.Message);
            }

            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->End LookForUser");

            return bRes;
        }
        /// <summary>
        /// Escapes the characters that have special meaning in an LDAP filter value, writing each
        /// as a backslash plus two hex digits. It works one character at a time, so an inserted
        /// backslash is never escaped again. Example: 'a*b(c)' becomes 'a\2ab\28c\29'. Null or
        /// empty input is returned unchanged.
        /// </summary>
        private static string EscapeLdapFilterValue(string strValue)
        {
            if (string.IsNullOrEmpty(strValue)) return strValue;

            System.Text.StringBuilder sbRes = new System.Text.StringBuilder();
            foreach (char ch in strValue)
            {
                switch (ch)
                {
                    case '\\': sbRes.Append("\\5c"); break;
                    case '*': sbRes.Append("\\2a"); break;
                    case '(': sbRes.Append("\\28"); break;
                    case ')': sbRes.Append("\\29"); break;
                    case '\0': sbRes.Append("\\00"); break;
                    default: sbRes.Append(ch); break;
                }
            }
            return sbRes.ToString();
        }
        /// <summary>
        /// Builds the user-specific part of a search filter from the login type, escaping each
        /// value. Every result ends with one extra ')' that closes the '(&amp;' opened by the
        /// callers' objectClass prefix. For domainUser, the bare name is tried against five
        /// attributes at once: 'user1' gives
        /// '(|(cn=user1)(uid=user1)(displayName=user1)(sAMAccountName=user1)(userPrincipalName=user1)))'.
        /// Unknown yields an empty string and records NotSupported.
        /// </summary>
        private string BuildUserFilter()
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->End BuildUserFilter");

            string strRes = "";
            string strUser = EscapeLdapFilterValue(m_strUser);
            switch (m_enLoginType)
            {
                case LoginType.cn:

                    strRes = "(cn=" + EscapeLdapFilterValue(m_strUserCN) + "))";
                    break;

                case LoginType.uid:

                    strRes = "(uid=" + EscapeLdapFilterValue(m_strUserID) + "))";
                    break;

                case LoginType.displayName:

                    strRes = "(displayName=" + EscapeLdapFilterValue(m_strDisplayName) + "))";
                    break;
                case LoginType.userPrincipalName:

                    strRes = "(userPrincipalName=" + EscapeLdapFilterValue(m_strUPN) + "))";
                    break;

                case LoginType.domainUser:

                    strRes = "(|(cn=" + strUser + ")(uid="+strUser+")(displayName=" + strUser +
                        ")(sAMAccountName=" + strUser + ")" +
                        "(userPrincipalName=" + strUser + ")))";
                    break;

            }
            if (strRes == "")
            {
                m_enError = LdapResultCode.NotSupported;
                m_strErrorMsg = "Build failure => Not supported login type";
            }

            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->End BuildUserFilter");

            return strRes;
        }
        /// <summary>
        /// Returns a copy of the groups matched by the last CheckGroupListAgainstServerGroup call.
        /// It returns null, not an empty array, when none matched or no check has run, and it
        /// resets the error state to success.
        /// </summary>
        public String[] GetParticipationGroups()
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->Begin GetParticipationGroups");

            string[] strArr = null;

            try
            {
                if (m_UserParticipationGroups.Count > 0) strArr = m_UserParticipationGroups.ToArray();
                m_enError = LdapResultCode.LDAP_SUCCESS;
                m_strErrorMsg = "No error";

            }
            catch (Exception ex)
            {
                m_strErrorMsg = ex.Message;
                m_enError = LdapResultCode.ExceptionThrown;
                strArr = null;
                Log4NetHelper.LogHelper.Error(m_Logger,
                    "LdapServices->GetParticipationGroups() : " + m_strErrorMsg);
            }

            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->End GetParticipationGroups");

            return strArr;

        }
        /// <summary>
        /// Reads the user's memberOf values from the first matching entry under m_strBaseDN and
        /// caches them; a non-empty cache returns true at once without a search. The identity used
        /// is CN first, then UID, then the login-type filter. It returns true only when at least
        /// one group was found; no entry, or an entry without memberOf, returns false with the
        /// error recorded. Exceptions clear the list and are rethrown.
        /// </summary>
        public bool GetUserGroupListFromServer()
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->Begin GetUserGroupListFromServer");

            if (m_UserNetworkGroups.Count > 0) return true;

            bool bRes = false;

            try
            {
                if (m_Connection == null)
                    throw new LdapServicesException(LdapResultCode.ConnectionError, "No connection to LDAP server");
                // The search base comes from LogIn, either given or found by LookForUser. An empty
                // base is treated as an error rather than searched from the root.
                if (string.IsNullOrEmpty(m_strBaseDN))
                    throw new LdapServicesException(LdapResultCode.EmptyOrNull, "BaseDN is empty");

                String strUserFilter = "";

                if (m_strUserCN != "")
                {
                    // Like BuildUserFilter's output, this ends with the ')' that closes the '(&'
                    // in the query below.
                    strUserFilter = "(cn=" + EscapeLdapFilterValue(m_strUserCN) + "))";
                }
                else if (m_strUserID != "")
                {
                    strUserFilter = "(uid=" + EscapeLdapFilterValue(m_strUserID) + "))";

                }
                else
                { 
                    strUserFilter = BuildUserFilter();
                    if (strUserFilter == "")
                    {
                        m_UserNetworkGroups.Clear();
                        Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->End GetUserGroupListFromServer");

                        return bRes;
                    }
                }

                String strQuery = "(&(|(objectClass=person)(objectClass=inetOrgPerson)" +
                                                "(objectClass=organizationalPerson)" +
                                                "(objectClass=posixAccount)" +
                                                "(objectClass=sambaSamAccount)" +
                                                "(objectClass=user))" + 
                                                 strUserFilter;

                String[] strAttributeListArr = new String[] { "memberOf" };

                System.DirectoryServices.Protocols.SearchRequest searchReq =
                    new System.DirectoryServices.Protocols.SearchRequest(m_strBaseDN,
                    strQuery, System.DirectoryServices.Protocols.SearchScope.Subtree,
                                                            strAttributeListArr);

                System.DirectoryServices.Protocols.SearchResponse searchResp = null;
                searchResp = (System.DirectoryServices.Protocols.SearchResponse)
                    m_Connection.SendRequest(searchReq);

                if (searchResp != null && searchResp.Entries.Count > 0)
                {
                    System.DirectoryServices.Protocols.SearchResultEntry seResEntry =
                        searchResp.Entries[0];
                    if (seResEntry.Attributes.Count > 0 &&
                        seResEntry.Attributes.Contains(strAttributeListArr[0]))
                    {
                        int iCnt = seResEntry.Attributes[strAttributeListArr[0]].Count;
                        // Every value of the multi-valued attribute is kept as a full group DN,
                        // e.g. 'CN=Admins,OU=Groups,DC=example,DC=com'.
                        for (int i = 0; i < iCnt; i++)
                            m_UserNetworkGroups.Add(seResEntry.Attributes[strAttributeListArr[0]][i].ToString());
                    }
                    else
                    {
                        m_enError = LdapResultCode.NotSupported;
                        m_strErrorMsg = "Not supported attribute by LDAP server: " + strAttributeListArr[0];
                        Log4NetHelper.LogHelper.Error(m_Logger,
                            "LdapServices->GetUserGroupListFromServer() : " + m_strErrorMsg);
                    }
                }
                else
                {
                    m_enError = LdapResultCode.ResponseError;
                    m_strErrorMsg = "LDAP server response is empty or null on BaseDN=" +
                        m_strBaseDN + " by " + strAttributeListArr[0];
                    Log4NetHelper.LogHelper.Error(m_Logger,
                        "LdapServices->GetUserGroupListFromServer() : " + m_strErrorMsg);
                }
                // Success rests on having collected groups; an entry found without them keeps the
                // error set above and returns false.
                if (m_UserNetworkGroups.Count > 0)
                {
                    bRes = true;
                    m_enError = LdapResultCode.LDAP_SUCCESS;
                    m_strErrorMsg = "No error";
                }
            }
            catch (LdapException ldapEx)
            {
                m_enError = Enum.IsDefined(typeof(LdapResultCode), ldapEx.ErrorCode) ? (LdapResultCode)ldapEx.ErrorCode
                    : LdapResultCode.SearchError;
                m_strErrorMsg = ldapEx.Message;
                m_UserNetworkGroups.Clear();
                bRes = false;
                Log4NetHelper.LogHelper.Error(m_Logger,
                    "LdapServices->GetUserGroupListFromServer() : " + m_strErrorMsg);
                throw;
            }
            catch (LdapServicesException ldapservicesEx)
            {
                m_enError = ldapservicesEx.LdapResult;
                m_strErrorMsg = ldapservicesEx.Message;
                m_UserNetworkGroups.Clear();
                bRes = false;
                Log4NetHelper.LogHelper.Error(m_Logger,
                    "LdapServices->GetUserGroupListFromServer() : " + m_strErrorMsg);
                throw;
            }
            catch (Exception ex)
            {
                m_enError = LdapResultCode.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                m_UserNetworkGroups.Clear();
                bRes = false;
                Log4NetHelper.LogHelper.Error(m_Logger,
                    "LdapServices->GetUserGroupListFromServer() : " + m_strErrorMsg);
                throw;
            }


            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->End GetUserGroupListFromServer");

            return bRes;

        }
        /// <summary>
        /// Tells which of the caller's group names the user belongs to, stores them in
        /// m_UserParticipationGroups, and returns true when at least one matched. It tries the
        /// user's memberOf list first. If that yields nothing, it reads each named group's member
        /// list and looks for the user's CN or UID there, which costs one search per group and
        /// naming context.
        /// </summary>
        public bool CheckGroupListAgainstServerGroup(string[] strGroupList)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->Begin CheckGroupListAgainstServerGroup");

            bool bRes = false;

            try
            {
                // A null or empty list is an error and is rethrown to the caller. A check that
                // simply finds no match returns false instead.
                if (strGroupList == null || strGroupList.Length == 0)
                    throw new LdapServicesException(LdapResultCode.EmptyOrNull,
                    "Group list parameter is empty or null");

                // Cleared up front so results from a previous call never mix with this one.
                if (m_UserParticipationGroups.Count > 0) m_UserParticipationGroups.Clear();
                // An exception from GetUserGroupListFromServer propagates out through the catches
                // below; only a plain false result leads to the fallback branch.
                bRes = m_UserNetworkGroups.Count > 0 || GetUserGroupListFromServer();
                if (bRes && m_UserNetworkGroups.Count > 0)
                {
                    foreach (string strAppGroup in strGroupList)
                    {
                        foreach (string strNetGoup in m_UserNetworkGroups)
                        {
                            // Match rule: the uppercased group DN must contain '=' + NAME + ','.
                            // Example: app group 'admins' matches
                            // 'CN=Admins,OU=Groups,DC=example,DC=com' through '=ADMINS,'. A name
                            // that appears only as the last component, with no comma after it,
                            // does not match. A name listed twice by the caller is stored once.
                            if (strNetGoup.ToUpper().IndexOf("="+strAppGroup.ToUpper()+",") != -1)
                            {
                                if (!m_UserParticipationGroups.Contains(strAppGroup))
                                    m_UserParticipationGroups.Add(strAppGroup);
                                break;
                            }
                        }
                    }
                }
                else
                {

                    //no possible to retrieve the list of groups of user (cn,uid)
                    //==> more costly
                    if (string.IsNullOrEmpty(m_strUserCN) && string.IsNullOrEmpty(m_strUserID))
                    {
                        // The result is ignored; the check below decides by whether CN or UID got
                        // filled.
                        GetUser_CN_UID();
                    }

                    if (m_strUserCN != "" || m_strUserID != "")
                    {
                        foreach (string strAppGroup in strGroupList)
                        {
                            string[] arrUsers = GetNetworkUsersByGroup(strAppGroup);
                            if (arrUsers != null)
                            {
                                foreach (string strUser in arrUsers)
                                {
                                    // Same pattern as the memberOf match, applied to member DNs.
                                    // Example: CN 'user1' matches
                                    // 'cn=user1,ou=People,dc=example,dc=com'.
                                    if (strUser.ToUpper().IndexOf("=" + m_strUserCN.ToUpper() + ",") != -1 ||
                                        strUser.ToUpper().IndexOf("=" + m_strUserID.ToUpper() + ",") != -1)
                                    {
                                        if (!m_UserParticipationGroups.Contains(strAppGroup))
                                            m_UserParticipationGroups.Add(strAppGroup);
                                        break;
                                    }
                                }
                            }
                        }
                    }                
                }
                // The result depends only on matches, so a fallback with no matches returns false
                // with whatever error the lookups recorded.
                bRes = m_UserParticipationGroups.Count > 0 ;
                if (bRes)
                {
                    m_strErrorMsg = "No Error";
                    m_enError = LdapResultCode.LDAP_SUCCESS;
                }
            }
            catch (LdapServicesException ldapEx)
            {
                m_enError = ldapEx.LdapResult;
                m_strErrorMsg = ldapEx.Message;
                bRes = false;
                Log4NetHelper.LogHelper.Error(m_Logger,
                    "LdapServices->CheckGroupListAgainstServerGroup() : " + m_strErrorMsg);
                throw;
            }
            catch (Exception ex)
            {
                // Keeps an error the lookups already recorded instead of overwriting it with the
                // exception text.
                if (m_enError == LdapResultCode.LDAP_SUCCESS)
                {
                    m_enError = LdapResultCode.ExceptionThrown;
                    m_strErrorMsg = ex.Message;

                }
                bRes = false;
                Log4NetHelper.LogHelper.Error(m_Logger,
                    "LdapServices->CheckGroupListAgainstServerGroup() : " + m_strErrorMsg);
                throw;
            }
            
            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->End CheckGroupListAgainstServerGroup");

            return bRes;
        }

        /// <summary>
        /// Returns the member DNs of the group whose cn equals the given name, searching every root
        /// naming context. For each hit it reads the first entry, taking member if present and
        /// uniqueMember otherwise. The loop does not stop at a hit, so a later naming context that
        /// also returns the group replaces the array. Per-context search failures are logged and
        /// skipped. It returns null when nothing was found, while a missing connection or other
        /// setup failures throw.
        /// </summary>
        public String[] GetNetworkUsersByGroup(string strGroupName)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->Begin GetNetworkUsersByGroup");

            string[] strArr = null;

            try
            {
                if (m_Connection == null)
                    throw new LdapServicesException(LdapResultCode.ConnectionError, "No connection to LDAP server");
 
                string[] strAttributeListArr = new String[] { "member" , "uniqueMember" };

                if (m_RootBaseDNList == null) m_RootBaseDNList = GetRootBaseDNs();
                if (m_RootBaseDNList != null && m_RootBaseDNList.Length != 0)
                {

                    // The group name is escaped, and this filter closes its own '(&', unlike the
                    // user searches.
                    String strQuery = "(&(|(objectClass=group)(objectClass=groupOfNames)" +
                                                "(objectClass=groupOfUniqueNames))(cn=" +
                                                 EscapeLdapFilterValue(strGroupName) + "))";

                    foreach (string strBaseDN in m_RootBaseDNList)
                    {
                        System.DirectoryServices.Protocols.SearchRequest searchReq =
                       new System.DirectoryServices.Protocols.SearchRequest(strBaseDN,
                       strQuery, System.DirectoryServices.Protocols.SearchScope.Subtree,
                       strAttributeListArr);

                        try
                        {
                            System.DirectoryServices.Protocols.SearchResponse searchResp = null;
                            searchResp = (System.DirectoryServices.Protocols.SearchResponse)
                                m_Connection.SendRequest(searchReq);

                            if (searchResp != null && searchResp.Entries.Count > 0)
                            {
                                System.DirectoryServices.Protocols.SearchResultEntry seResEntry =
                                    searchResp.Entries[0];
                                // member is tried before uniqueMember, and the break keeps the
                                // first attribute present. Each missing attribute adds its name to
                                // the NotSupported message.
                                foreach (string strAttribute in strAttributeListArr)
                                {
                                    if (seResEntry.Attributes.Count > 0 &&
                                        seResEntry.Attributes.Contains(strAttribute))
                                    {
                                        int iCnt = seResEntry.Attributes[strAttribute].Count;
                                        strArr = new string[iCnt];
                                        for (int i = 0; i < iCnt; i++)
                                            strArr[i] = seResEntry.Attributes[strAttribute][i].ToString();
                                        break;
                                    }
                                    else
                                    {
                                        string strErMsg = "Not supported attribute by LDAP server: ";
                                        // The "Not supported" prefix is written only when no
                                        // earlier error exists, and further attribute names are
                                        // appended after it.
                                        if (m_enError == LdapResultCode.LDAP_SUCCESS)
                                            m_strErrorMsg = strErMsg;
                                        m_enError = LdapResultCode.NotSupported;
                                        m_strErrorMsg = m_strErrorMsg + strAttribute + " ";
                                        strErMsg = strErMsg + strAttribute;
                                        Log4NetHelper.LogHelper.Error(m_Logger,
                                            "LdapServices->GetUserGroups() : " + strErMsg);
                                    }
                                }
                            }
                        }
                        catch (LdapException ldapEx)
                        {
                            m_enError = Enum.IsDefined(typeof(LdapResultCode), ldapEx.ErrorCode) 
                                ? (LdapResultCode)ldapEx.ErrorCode : LdapResultCode.SearchError;
                            // Appends the failing base DN to the accumulated message; the
                            // exception text itself goes only to the log.
                            m_strErrorMsg = m_strErrorMsg + " (query => " + strBaseDN + ")\n";
                            Log4NetHelper.LogHelper.Error(m_Logger,
                                "LdapServices->GetNetworkUsersByGroup() : " + ldapEx.Message + " (query => "
                                + strBaseDN + ")");
                            continue;
                        }
                        catch (Exception ex)
                        {
                            m_enError = LdapResultCode.ResponseError;
                            m_strErrorMsg = m_strErrorMsg + " (query => " + strBaseDN + ")\n";
                            Log4NetHelper.LogHelper.Error(m_Logger,
                                "LdapServices->GetNetworkUsersByGroup() : " + ex.Message + " (query => "
                                + strBaseDN + ")");
                            continue;
                        }                      
                    }
                    // Success is reset only when some members were found; otherwise the
                    // accumulated per-context errors stay.
                    if (strArr != null && strArr.Length > 0)
                    {
                        m_strErrorMsg = "No Error";
                        m_enError = LdapResultCode.LDAP_SUCCESS;
                    }
                }
                else
                {
                    m_enError = LdapResultCode.NotFound;
                    m_strErrorMsg = "Root BaseDN list cannot be found";
                    strArr = null;
                    Log4NetHelper.LogHelper.Error(m_Logger,
                        "LdapServices->GetNetworkUsersByGroup() : " + m_strErrorMsg);                  
                }
            }
            catch (LdapServicesException ldapservicesEx)
            {
                m_enError = ldapservicesEx.LdapResult;
                m_strErrorMsg = ldapservicesEx.Message;
                strArr = null;
                Log4NetHelper.LogHelper.Error(m_Logger,
                    "LdapServices->GetNetworkUsersByGroup() : " + m_strErrorMsg);
                throw;
            }
            catch (Exception ex)
            {
                m_enError = LdapResultCode.ExceptionThrown;
                m_strErrorMsg =  ex.Message;
                strArr = null;

                Log4NetHelper.LogHelper.Error(m_Logger,
                    "LdapServices->GetNetworkUsersByGroup() : " + m_strErrorMsg);
                throw;
            }

            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->End GetNetworkUsersByGroup");

            return strArr;
        }

        /// <summary>
        /// Reads the namingContexts attribute of the root DSE, using an empty base DN, base scope
        /// and any object class. This gives the top-level suffixes the server holds, e.g.
        /// 'dc=example,dc=com'. It returns null with NotSupported when the attribute is absent, or
        /// with ResponseError when no entry came back. LDAP and other exceptions are recorded and
        /// rethrown.
        /// </summary>
        public String[] GetRootBaseDNs()
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->Begin GetRootBaseDNs");

            string[] strArr = null;

            try
            {
                if (m_Connection == null)
                    throw new LdapServicesException(LdapResultCode.ConnectionError, "No connection to LDAP server");

                string[] strAttributeListArr = new String[] { "namingContexts" };


                System.DirectoryServices.Protocols.SearchRequest searchReq =
                    new System.DirectoryServices.Protocols.SearchRequest("","objectClass=*",
                    System.DirectoryServices.Protocols.SearchScope.Base, new String[] { strAttributeListArr[0] });

                System.DirectoryServices.Protocols.SearchResponse searchResp = null;
                searchResp = (System.DirectoryServices.Protocols.SearchResponse)
                    m_Connection.SendRequest(searchReq);

                if (searchResp != null && searchResp.Entries.Count > 0)
                {
                    System.DirectoryServices.Protocols.SearchResultEntry seResEntry = searchResp.Entries[0];
                    if (seResEntry.Attributes.Count > 0 &&
                                        seResEntry.Attributes.Contains(strAttributeListArr[0]))
                    {
                        int iCnt = seResEntry.Attributes[strAttributeListArr[0]].Count;
                        strArr = new string[iCnt];
                        for (int i = 0; i < iCnt; i++)
                            strArr[i] = seResEntry.Attributes[strAttributeListArr[0]][i].ToString();
                        m_strErrorMsg = "No Error";
                        m_enError = LdapResultCode.LDAP_SUCCESS;
                    }
                    else
                    {
                        m_enError = LdapResultCode.NotSupported;
                        m_strErrorMsg = "Not supported attribute by LDAP server: " + strAttributeListArr[0];
                        Log4NetHelper.LogHelper.Error(m_Logger,
                            "LdapServices->GetRootBaseDNs() : " + m_strErrorMsg);
                    }
                }
                else
                {
                    m_enError = LdapResultCode.ResponseError;
                    m_strErrorMsg = "LDAP server response is empty or null";
                    Log4NetHelper.LogHelper.Error(m_Logger,
                        "LdapServices->GetRootBaseDNs() : " + m_strErrorMsg);
                }
            }
            catch (LdapException ldapEx)
            {
                m_enError = Enum.IsDefined(typeof(LdapResultCode), ldapEx.ErrorCode) ? (LdapResultCode)ldapEx.ErrorCode
                    : LdapResultCode.SearchError;
                m_strErrorMsg = ldapEx.Message;
                strArr = null;
                Log4NetHelper.LogHelper.Error(m_Logger,
                    "LdapServices->GetRootBaseDNs() : " + m_strErrorMsg);
                throw;
            }
            catch (LdapServicesException ldapservicesEx)
            {
                m_enError = ldapservicesEx.LdapResult;
                m_strErrorMsg = ldapservicesEx.Message;
                strArr = null;
                Log4NetHelper.LogHelper.Error(m_Logger,
                    "LdapServices->GetRootBaseDNs() : " + m_strErrorMsg);
                throw;
            }
            catch (Exception ex)
            {
                m_enError = LdapResultCode.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                strArr = null;
                Log4NetHelper.LogHelper.Error(m_Logger,
                    "LdapServices->GetRootBaseDNs() : " + m_strErrorMsg);
                throw;
            }

            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->End GetRootBaseDNs");

            return strArr;
        }
        /// <summary>
        /// Extracts a readable name from a DN. It picks the first of CN, UID and GID that occurs as
        /// 'X=' anywhere in the uppercased DN. It then returns the trimmed value of the first
        /// comma-separated component whose attribute equals that choice. Example:
        /// 'uid=user1,ou=People,dc=example,dc=com' gives 'user1'. With no match it returns the DN
        /// itself; exceptions are swallowed, so a null DN returns null.
        /// </summary>
        public static string RetrieveUserNameFromDN(string strDN)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->Begin RetrieveUserNameFromDN");

            string strRes = "";

            try
            {
                string strAttrb = "";
                string[] attrbList = new String[] { "CN", "UID", "GID" };

                foreach (string tmp in attrbList)
                {
                    string tmpDN = strDN;
                    // The priority is fixed and the test covers the whole DN, so
                    // 'uid=user1,cn=staff,dc=example,dc=com' picks CN and returns 'staff'.
                    int iFindIdx = tmpDN.ToUpper().IndexOf(tmp + "=", 0);
                    if (iFindIdx != -1)
                    {
                        strAttrb = tmp;
                        break;
                    }
                }
                if (strAttrb.Length > 0)
                {
                    // Splits on plain commas. Each component is then split on '=' and needs at
                    // least two parts to be considered.
                    string[] sTmpArr = strDN.Split(new char[] { ',' });

                    for (int i = 0; i < sTmpArr.Length; i++)
                    {
                        string strTmp = sTmpArr[i];
                        string[] sCNArr = strTmp.Split(new char[] { '=' });

                        if (sCNArr.Length > 1)
                        {
                            string strTmpArrbUpp = sCNArr[0].Trim().ToUpper();
                            string strRes2 = sCNArr[1].Trim();

                            if (strTmpArrbUpp == strAttrb)
                            {
                                strRes = strRes2;
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            if (strRes.Length == 0) strRes = strDN;

            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->End RetrieveUserNameFromDN");

            return strRes;
        }
        /// <summary>
        /// Certificate callback for RetrieveLDAPServerCert. It stores the presented certificate
        /// without validating it and always accepts, so the handshake completes and the certificate
        /// can be handed back.
        /// </summary>
        private bool SetLDAPServerCert(System.DirectoryServices.Protocols.LdapConnection connection,
            X509Certificate x509Cert)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->Begin GetServerCert");

            m_LDAPserverCert = new Certificate(new X509Certificate2(x509Cert));

            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->End GetServerCert");

            return true;
        }
        /// <summary>
        /// Fetches the certificate an LDAP server presents on StartTLS, using its own temporary
        /// connection so m_Connection is untouched. A certificate captured earlier has its X509
        /// object disposed first, which also affects a Certificate this instance returned before.
        /// After the handshake the temporary connection is closed, ignoring errors, and the
        /// captured certificate is returned. Setup and TLS failures are recorded and rethrown.
        /// </summary>
        public ICertificate RetrieveLDAPServerCert(string strIpDns, int iPort)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->Begin RetrieveLDAPServerCert");

            if (m_LDAPserverCert != null)
            {
                m_LDAPserverCert.X509CertObj.Dispose();
                m_LDAPserverCert = null;
            }

            LdapConnection ldapConnection = null;
            try
            {
                LdapDirectoryIdentifier ldapId = new LdapDirectoryIdentifier(strIpDns, iPort);
                ldapConnection = new LdapConnection(ldapId);
                ldapConnection.SessionOptions.ProtocolVersion = 3;
                ldapConnection.SessionOptions.VerifyServerCertificate +=
                    new VerifyServerCertificateCallback(this.SetLDAPServerCert);
            }
            catch (Exception ex)
            {
                if (ldapConnection != null) ldapConnection.Dispose();
                ldapConnection = null;

                m_strErrorMsg = ex.Message;
                m_enError = LdapResultCode.ExceptionThrown;
                Log4NetHelper.LogHelper.Error(m_Logger,
                    "LdapServices->RetrieveLDAPServerCert(), Failed init parameters: " + m_strErrorMsg);
                throw;
            }
            try
            {
                // The handshake runs SetLDAPServerCert, which fills m_LDAPserverCert.
                ldapConnection.SessionOptions.StartTransportLayerSecurity(null);
            }
            catch (LdapException ldapEx)
            {
                ldapConnection.Dispose();
                ldapConnection = null;

                m_enError = Enum.IsDefined(typeof(LdapResultCode), ldapEx.ErrorCode) ? (LdapResultCode)ldapEx.ErrorCode
                    : LdapResultCode.TLSFailure;
                m_strErrorMsg = ldapEx.Message;
                Log4NetHelper.LogHelper.Error(m_Logger,
                    "LdapServices->RetrieveLDAPServerCert(), Start TLS with LDAP server failed: " + m_strErrorMsg);
                throw;

            }
            catch (Exception ex)
            {
                ldapConnection.Dispose();
                ldapConnection = null;
                m_strErrorMsg = ex.Message;
                m_enError = LdapResultCode.TLSFailure;
                Log4NetHelper.LogHelper.Error(m_Logger,
                    "LdapServices->RetrieveLDAPServerCert(), Start TLS with LDAP server failed: " + m_strErrorMsg);
                throw;
            }

            try
            {
                if (ldapConnection != null)
                {
                    // Ends the TLS session before disposing. Errors here are ignored because the
                    // certificate is already captured.
                    ldapConnection.SessionOptions.StopTransportLayerSecurity();
                    ldapConnection.Dispose();
                    ldapConnection = null;
                }
            }
            catch
            {
            }


            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->End RetrieveLDAPServerCert");

            return m_LDAPserverCert;
        }

        /// <summary>
        /// Returns the certificate from the last handshake of either kind, or null when none has
        /// been captured since the last reset.
        /// </summary>
        public ICertificate GetLDAPServerCert()
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->Begin GetLDAPserverCert");

            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->End GetLDAPserverCert");

            return m_LDAPserverCert;
        }
       

        /// <summary>
        /// Stops TLS and disposes the connection in separate try blocks, so a failure in the first
        /// still lets the second run; errors go to the error fields and are not thrown.
        /// m_Connection is null afterwards, while user state and the stored certificate are kept. A
        /// call with no connection does nothing beyond suppressing finalization.
        /// </summary>
        public void Dispose()
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->Begin Dispose");

            try
            {
                if (m_Connection != null) m_Connection.SessionOptions.StopTransportLayerSecurity(); 
            }
            catch (Exception ex)
            {
                m_strErrorMsg = ex.Message;
                m_enError = LdapResultCode.ExceptionThrown;
                Log4NetHelper.LogHelper.Error(m_Logger,
                    "LdapServices->Dispose() : " + m_strErrorMsg);
            }
            try
            {
                if (m_Connection != null) m_Connection.Dispose(); 
            }
            catch (Exception ex)
            {
                m_strErrorMsg = ex.Message;
                m_enError = LdapResultCode.ExceptionThrown;
                Log4NetHelper.LogHelper.Error(m_Logger,
                    "LdapServices->Dispose() : " + m_strErrorMsg);
            }
            m_Connection = null;

            // With finalization suppressed, the finalizer will not call Dispose again later.
            GC.SuppressFinalize(this);

            Log4NetHelper.LogHelper.Debug(m_Logger, "LdapServices->End Dispose");

        }

        /// <summary>
        /// Code recorded by the most recent operation. Most methods overwrite it, so read it right
        /// after the call of interest.
        /// </summary>
        public LdapResultCode GetLastError()
        {
            return m_enError;
        }
        /// <summary>
        /// Text matching GetLastError. Success reads "No error" or "No Error", depending on the
        /// method that set it.
        /// </summary>
        public string GetErrorMessage()
        {
            return m_strErrorMsg;
        }


	}
}
