/*
 * Lists COM-visible certificate categories. Not_Initialized is -1, so Whitelist is 0, which is
 * what an unassigned field of this type holds, followed by RootCa 1, IntermediateCa 2 and SoftWare
 * 3.
 */
using System;
using System.Runtime.InteropServices;

namespace UnitySecurityServer
{
    [Guid("C1587A06-844B-4AE3-90B3-4D5C12093497")]
    public enum eSecurityServerCertificateType
    {
        [ComVisibleAttribute(true)]
        SECSRV_CertificateType_Not_Initialized = -1,
        [ComVisibleAttribute(true)]
        SECSRV_CertificateType_Whitelist,
        [ComVisibleAttribute(true)]
        SECSRV_CertificateType_RootCa,
        [ComVisibleAttribute(true)]
        SECSRV_CertificateType_IntermediateCa,
        [ComVisibleAttribute(true)]
        SECSRV_CertificateType_SoftWare
    };
}
