/*
 * Declares the dual COM interface for an LDAP session: logging in with a base DN and credentials,
 * checking group membership, fetching the server certificate and reporting errors. It also defines
 * the result codes that GetLastError returns.
 */
using System.Runtime.InteropServices;

namespace SecurityServices
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ILdapServices
    {

        bool LogIn(
			string strBaseDN, 
			string strUsername,
			string strPassword,
            string strIpDns, 
			int iPort,
			int iTimeOut);

        bool CheckGroupListAgainstServerGroup(string[] strGroupList);

        string[] GetParticipationGroups();

        ICertificate RetrieveLDAPServerCert(string strIpDns, int iPort);

        ICertificate GetLDAPServerCert();

        /// <summary>
        /// Dispose is declared directly rather than by inheriting IDisposable, so a C# using
        /// statement cannot take an ILdapServices; callers must call Dispose themselves.
        /// </summary>
        void Dispose();

        LdapResultCode GetLastError();

        string GetErrorMessage();
    };

    /// <summary>
    /// Values up to 0x60 sit in the LDAP protocol and client-library range, and the gaps between
    /// them are codes left out here. The codes defined for this library start at 0x70 and are
    /// grouped in blocks at 0x1000 and 0x2000.
    /// </summary>
    public enum LdapResultCode
    {
        //From LDAP v3
        LDAP_SUCCESS = 0x00,
        LDAP_OPERATIONS_ERROR = 0X01,
        LDAP_PROTOCOL_ERROR = 0x02,
        LDAP_TIMELIMIT_EXCEEDED = 0x03,
        LDAP_SIZELIMIT_EXCEEDED = 0x04,
        LDAP_AUTH_METHOD_NOT_SUPPORTED = 0x07,
        LDAP_PARTIAL_RESULTS = 0x09,
        LDAP_ADMIN_LIMIT_EXCEEDED = 0x0B,
        LDAP_CONFIDENTIALITY_REQUIRED = 0x0D,
        LDAP_NO_SUCH_ATTRIBUTE = 0x10,

        LDAP_INVALID_CREDENTIALS = 0x31,
        LDAP_INSUFFICIENT_RIGHTS = 0x32,
        LDAP_BUSY = 0x33,
        LDAP_UNAVAILABLE = 0x34,
        LDAP_UNWILLING_TO_PERFORM = 0x35,
        LDAP_RESULTS_TOO_LARGE = 0x46,

        LDAP_OTHER = 0x50,
        LDAP_SERVER_DOWN = 0x51,
        LDAP_TIMEOUT = 0x55,
        LDAP_AUTH_UNKNOWN = 0x56,
        LDAP_FILTER_ERROR = 0x57,
        LDAP_PARAM_ERROR = 0x59,
        LDAP_NO_MEMORY = 0x5A,
        LDAP_CONNECT_ERROR = 0x5B,
        LDAP_NO_RESULTS_RETURNED = 0x5E,
        LDAP_CLIENT_LOOP = 0x60,

        TLS_NOT_SUPPORTED = 0x70,

        ExceptionThrown = 0x1000,
        NotFound = 0x1001,
        NotSupported = 0x1002,
        EmptyOrNull = 0x1003,
        ConnectionError = 0x1004,
        ResponseError = 0x1005,
        TLSFailure = 0x1006,
        BindError = 0x1007,
        SearchError = 0x1008,
        
        InvalidCert = 0x2000,
    };
}
