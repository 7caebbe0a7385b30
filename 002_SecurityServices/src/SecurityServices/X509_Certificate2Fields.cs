/*
 * Flat record of a certificate's main fields, with validity dates held both as longs and as
 * strings. Copying the struct copies the public key array reference, so both copies share one byte
 * buffer.
 */
namespace SecurityServices
{
    public struct X509_Certificate2Fields
    {
        public int m_iVersion;
        public string m_strIssuerName;
        public long m_iNotAfter;
        public long m_iNotBefore;
        public string m_strNotAfter;
        public string m_strNotBefore;
        public string m_strSubjectName;
        public string m_strSialNumber;
        public string m_strThumbprint;
        public byte[] m_uchArrPublicKey;
        public Struct_Oid m_stOidSigntureAlgo;      
    }   
}
