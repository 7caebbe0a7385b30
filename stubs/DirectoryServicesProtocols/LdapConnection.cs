// Stands in for the framework's System.DirectoryServices.Protocols, whose Mono copy throws
// NotImplementedException in new LdapConnection: only the members that LdapServices calls. It speaks
// LDAP v3 over TCP through OpenLDAP's client library (libldap and liblber, mapped to Debian's sonames in
// DirectoryServicesProtocols.dll.config).
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace System.DirectoryServices.Protocols
{
    /// <summary>
    /// Only Basic is declared, with the same value as the framework's AuthType.Basic.
    /// </summary>
    public enum AuthType { Basic = 1 }

    public delegate bool VerifyServerCertificateCallback(LdapConnection connection, X509Certificate certificate);

    public class DirectoryControlCollection { }

    public class LdapDirectoryIdentifier
    {
        internal readonly string m_strUri;

        public LdapDirectoryIdentifier(string server, int portNumber)
        {
            m_strUri = "ldap://" + server + ":" + portNumber;
        }
    }

    public class LdapException : Exception
    {
        public LdapException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; private set; }

        // libldap's own (negative) codes become the client codes of RFC 1823 that Windows gives: -1 => 0x51.
        internal static void Check(int rc)
        {
            if (rc != 0) throw new LdapException(rc < 0 ? 0x50 - rc : rc, Native.Utf8(Native.ldap_err2string(rc)));
        }
    }

    public class LdapConnection : IDisposable
    {
        private IntPtr m_Ld;

        public LdapConnection(LdapDirectoryIdentifier identifier)
        {
            LdapException.Check(Native.ldap_initialize(out m_Ld, identifier.m_strUri));
            SessionOptions = new LdapSessionOptions(this);
        }

        public LdapSessionOptions SessionOptions { get; private set; }

        /// <summary>
        /// AuthType is stored but never read, so Bind always does a simple bind, while the
        /// framework picks the bind mechanism from this value.
        /// </summary>
        public AuthType AuthType { get; set; }

        public NetworkCredential Credential { private get; set; }

        internal IntPtr Handle
        {
            get
            {
                // After Dispose this throws LdapException with code 0x51 (Check maps -1 to 0x50 +
                // 1), while the framework throws ObjectDisposedException.
                if (m_Ld == IntPtr.Zero) LdapException.Check(-1);
                return m_Ld;
            }
        }

        // A simple bind: the credential's user name is the bind DN.
        public void Bind()
        {
            byte[] password = Text.Encoding.UTF8.GetBytes(Credential.Password ?? "");
            GCHandle pin = GCHandle.Alloc(password, GCHandleType.Pinned);
            try
            {
                Native.BerVal cred = new Native.BerVal { Len = (IntPtr)password.Length, Val = pin.AddrOfPinnedObject() };
                LdapException.Check(Native.ldap_sasl_bind_s(Handle, Credential.UserName, IntPtr.Zero, ref cred,
                    IntPtr.Zero, IntPtr.Zero, IntPtr.Zero));
            }
            finally
            {
                Array.Clear(password, 0, password.Length);
                pin.Free();
            }
        }

        public SearchResponse SendRequest(SearchRequest request)
        {
            return request.Send(Handle);
        }

        public void Dispose()
        {
            if (m_Ld != IntPtr.Zero) Native.ldap_unbind_ext_s(m_Ld, IntPtr.Zero, IntPtr.Zero);
            m_Ld = IntPtr.Zero;
        }
    }

    public class LdapSessionOptions
    {
        private readonly LdapConnection m_Connection;

        internal LdapSessionOptions(LdapConnection connection)
        {
            m_Connection = connection;
        }

        /// <summary>
        /// Set-only here, while the framework's property can also be read.
        /// </summary>
        public int ProtocolVersion
        {
            set { LdapException.Check(Native.ldap_set_option(m_Connection.Handle, Native.LDAP_OPT_PROTOCOL_VERSION, ref value)); }
        }

        public VerifyServerCertificateCallback VerifyServerCertificate { get; set; }

        // StartTLS with TLS 1.2 and up. With a callback, libldap lets any server certificate through the
        // handshake, the callback judges it afterwards, and the connection is closed when it answers false.
        public void StartTransportLayerSecurity(DirectoryControlCollection controls)
        {
            // The controls argument is ignored, while the framework sends them with the StartTLS
            // request.
            IntPtr ld = m_Connection.Handle;
            int iTls12 = 0x303, iAllow = 3, iClient = 0;
            LdapException.Check(Native.ldap_set_option(ld, Native.LDAP_OPT_X_TLS_PROTOCOL_MIN, ref iTls12));
            if (VerifyServerCertificate != null)
                LdapException.Check(Native.ldap_set_option(ld, Native.LDAP_OPT_X_TLS_REQUIRE_CERT, ref iAllow));
            LdapException.Check(Native.ldap_set_option(ld, Native.LDAP_OPT_X_TLS_NEWCTX, ref iClient));
            LdapException.Check(Native.ldap_start_tls_s(ld, IntPtr.Zero, IntPtr.Zero));
            if (VerifyServerCertificate == null) return;

            Native.BerVal der = new Native.BerVal();
            LdapException.Check(Native.ldap_get_option(ld, Native.LDAP_OPT_X_TLS_PEERCERT, ref der));
            byte[] raw = new byte[(long)der.Len];
            Marshal.Copy(der.Val, raw, 0, raw.Length);
            Native.ldap_memfree(der.Val);
            if (!VerifyServerCertificate(m_Connection, new X509Certificate(raw)))
            {
                m_Connection.Dispose();
                throw new LdapException(0x51, "The server certificate was rejected");
            }
        }

        // libldap cannot take TLS down on an open connection: this ends the connection.
        public void StopTransportLayerSecurity()
        {
            // Afterwards Handle throws and the connection cannot be reused, while the framework
            // keeps the connection open without TLS.
            m_Connection.Dispose();
        }
    }

    internal static class Native
    {
        internal const int LDAP_OPT_PROTOCOL_VERSION = 0x11, LDAP_OPT_X_TLS_REQUIRE_CERT = 0x6006,
            LDAP_OPT_X_TLS_PROTOCOL_MIN = 0x6007, LDAP_OPT_X_TLS_NEWCTX = 0x600f, LDAP_OPT_X_TLS_PEERCERT = 0x6015;

        [StructLayout(LayoutKind.Sequential)]
        internal struct BerVal
        {
            internal IntPtr Len;
            internal IntPtr Val;
        }

        [DllImport("ldap")] internal static extern int ldap_initialize(out IntPtr ld, string uri);
        [DllImport("ldap")] internal static extern int ldap_set_option(IntPtr ld, int option, ref int value);
        [DllImport("ldap")] internal static extern int ldap_get_option(IntPtr ld, int option, ref BerVal value);
        [DllImport("ldap")] internal static extern int ldap_start_tls_s(IntPtr ld, IntPtr sctrls, IntPtr cctrls);
        [DllImport("ldap")] internal static extern int ldap_sasl_bind_s(IntPtr ld, string dn, IntPtr mechanism,
            ref BerVal cred, IntPtr sctrls, IntPtr cctrls, IntPtr servercred);
        [DllImport("ldap")] internal static extern int ldap_search_ext_s(IntPtr ld, string baseDn, int scope, string filter,
            string[] attrs, int attrsonly, IntPtr sctrls, IntPtr cctrls, IntPtr timeout, int sizelimit, out IntPtr res);
        [DllImport("ldap")] internal static extern IntPtr ldap_first_entry(IntPtr ld, IntPtr res);
        [DllImport("ldap")] internal static extern IntPtr ldap_next_entry(IntPtr ld, IntPtr entry);
        [DllImport("ldap")] internal static extern IntPtr ldap_get_dn(IntPtr ld, IntPtr entry);
        [DllImport("ldap")] internal static extern IntPtr ldap_first_attribute(IntPtr ld, IntPtr entry, out IntPtr ber);
        [DllImport("ldap")] internal static extern IntPtr ldap_next_attribute(IntPtr ld, IntPtr entry, IntPtr ber);
        [DllImport("ldap")] internal static extern IntPtr ldap_get_values_len(IntPtr ld, IntPtr entry, IntPtr attr);
        [DllImport("ldap")] internal static extern void ldap_value_free_len(IntPtr vals);
        [DllImport("ldap")] internal static extern int ldap_msgfree(IntPtr res);
        [DllImport("ldap")] internal static extern void ldap_memfree(IntPtr p);
        [DllImport("ldap")] internal static extern int ldap_unbind_ext_s(IntPtr ld, IntPtr sctrls, IntPtr cctrls);
        [DllImport("ldap")] internal static extern IntPtr ldap_err2string(int rc);
        [DllImport("lber")] internal static extern void ber_free(IntPtr ber, int freebuf);

        internal static byte[] Bytes(IntPtr p, int len)
        {
            byte[] res = new byte[len];
            Marshal.Copy(p, res, 0, len);
            return res;
        }

        internal static string Utf8(IntPtr p)
        {
            int len = 0;
            while (Marshal.ReadByte(p, len) != 0) len++;
            return Text.Encoding.UTF8.GetString(Bytes(p, len));
        }
    }
}
