/*
 * Holds an object identifier as a friendly name and value string pair, and lists subject
 * alternative name kinds, with UnKnown as the 0 default.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using SE.CS.PKI.Common;

namespace SecurityServices
{
    public struct Struct_Oid
    {
        public string m_strFriendlyName;
        public string m_strValue;
    };

    public enum SanType
    {
        UnKnown,
        DnsName,
        EmailAddress,
        IpAddress,
        Uri,
        UserPrincipalName
    };
}
