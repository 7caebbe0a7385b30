/*
 * Lists COM-visible user kinds, numbered explicitly from 1 to 3, so the default value 0 names no
 * member.
 */
using System;
using System.Runtime.InteropServices;

namespace UnitySecurityServer
{
    [Guid("0B641410-47FA-4D3C-A368-2A7466C5D622")]
    public enum eSecurityServerUserType
    {
        [ComVisibleAttribute(true)]
        SECSRV_UserNormal = 1,
        [ComVisibleAttribute(true)]
        SECSRV_UserPredefined = 2,
        [ComVisibleAttribute(true)]
        SECSRV_UserCentralizedAuthentification = 3
    };

}
