// Stands in for the search classes of the framework's System.DirectoryServices.Protocols (see
// LdapConnection.cs): a subtree/one-level/base search through libldap, its entries and their attributes.
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace System.DirectoryServices.Protocols
{
    public enum SearchScope { Base = 0, OneLevel = 1, Subtree = 2 }

    public class SearchRequest
    {
        private readonly string m_strDN, m_strFilter;
        private readonly SearchScope m_Scope;
        private readonly string[] m_Attributes;

        public SearchRequest(string distinguishedName, string ldapFilter, SearchScope searchScope, params string[] attributeList)
        {
            m_strDN = distinguishedName;
            m_strFilter = ldapFilter;
            m_Scope = searchScope;
            m_Attributes = attributeList;
        }

        internal SearchResponse Send(IntPtr ld)
        {
            string[] attrs = null;
            if (m_Attributes != null && m_Attributes.Length > 0)
            {
                attrs = new string[m_Attributes.Length + 1]; // NULL-terminated char*[]
                m_Attributes.CopyTo(attrs, 0);
            }
            IntPtr res;
            // Sends no size or time limit and no controls, and asks for values as well as names;
            // the framework's SearchRequest has SizeLimit, TimeLimit, TypesOnly and Controls for
            // these, which this stub lacks.
            int rc = Native.ldap_search_ext_s(ld, m_strDN, (int)m_Scope, m_strFilter, attrs, 0,
                IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, 0, out res);
            try
            {
                LdapException.Check(rc);
                SearchResponse resp = new SearchResponse();
                for (IntPtr e = Native.ldap_first_entry(ld, res); e != IntPtr.Zero; e = Native.ldap_next_entry(ld, e))
                    resp.Entries.m_List.Add(new SearchResultEntry(ld, e));
                return resp;
            }
            finally
            {
                if (res != IntPtr.Zero) Native.ldap_msgfree(res);
            }
        }
    }

    /// <summary>
    /// Carries only the entries, unlike the framework's SearchResponse, which also has ResultCode,
    /// MatchedDN, ErrorMessage, Controls and References.
    /// </summary>
    public class SearchResponse
    {
        public SearchResultEntryCollection Entries { get; } = new SearchResultEntryCollection();
    }

    public class SearchResultEntryCollection
    {
        internal readonly List<SearchResultEntry> m_List = new List<SearchResultEntry>();

        public int Count { get { return m_List.Count; } }

        public SearchResultEntry this[int index] { get { return m_List[index]; } }
    }

    public class SearchResultEntry
    {
        internal SearchResultEntry(IntPtr ld, IntPtr entry)
        {
            IntPtr dn = Native.ldap_get_dn(ld, entry);
            DistinguishedName = Native.Utf8(dn);
            Native.ldap_memfree(dn);

            IntPtr ber;
            for (IntPtr attr = Native.ldap_first_attribute(ld, entry, out ber); attr != IntPtr.Zero;
                attr = Native.ldap_next_attribute(ld, entry, ber))
            {
                Attributes.m_Dict[Native.Utf8(attr)] = new DirectoryAttribute(Native.ldap_get_values_len(ld, entry, attr));
                Native.ldap_memfree(attr);
            }
            if (ber != IntPtr.Zero) Native.ber_free(ber, 0);
        }

        public string DistinguishedName { get; private set; }

        public SearchResultAttributeCollection Attributes { get; } = new SearchResultAttributeCollection();
    }

    public class SearchResultAttributeCollection
    {
        internal readonly Dictionary<string, DirectoryAttribute> m_Dict =
            new Dictionary<string, DirectoryAttribute>(StringComparer.OrdinalIgnoreCase);

        public int Count { get { return m_Dict.Count; } }

        public bool Contains(string attributeName)
        {
            return m_Dict.ContainsKey(attributeName);
        }

        /// <summary>
        /// A name that is not in the entry throws KeyNotFoundException here, unlike the framework's
        /// indexer, which gives null.
        /// </summary>
        public DirectoryAttribute this[string attributeName] { get { return m_Dict[attributeName]; } }
    }

    /// <summary>
    /// Lacks the framework's Name and GetValues(Type).
    /// </summary>
    public class DirectoryAttribute
    {
        private static readonly Text.Encoding m_Utf8 = new Text.UTF8Encoding(false, true);
        private readonly List<object> m_Values = new List<object>();

        // A value is a string where it is UTF-8, else its bytes.
        internal DirectoryAttribute(IntPtr vals)
        {
            for (int i = 0; vals != IntPtr.Zero && Marshal.ReadIntPtr(vals, i * IntPtr.Size) != IntPtr.Zero; i++)
            {
                Native.BerVal bv = (Native.BerVal)Marshal.PtrToStructure(Marshal.ReadIntPtr(vals, i * IntPtr.Size), typeof(Native.BerVal));
                byte[] raw = Native.Bytes(bv.Val, (int)bv.Len);
                try { m_Values.Add(m_Utf8.GetString(raw)); }
                catch (ArgumentException) { m_Values.Add(raw); }
            }
            if (vals != IntPtr.Zero) Native.ldap_value_free_len(vals);
        }

        public int Count { get { return m_Values.Count; } }

        public object this[int index] { get { return m_Values[index]; } }
    }
}
