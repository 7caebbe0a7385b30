/*
 * Lists COM-visible security modes. Not_Initialized is explicitly 0, matching the default of an
 * unassigned field, followed by Standard 1 and Secured 2.
 */
using System;
using System.Runtime.InteropServices;

namespace UnitySecurityServer
{
    [Guid("E22F34AB-9400-40D0-975D-93A1FB89B263")]
    public enum eSecurityServerSecurityMode
    {
        [ComVisibleAttribute(true)]
        SECSRV_SecurityMode_Not_Initialized = 0,
        [ComVisibleAttribute(true)]
        SECSRV_SecurityMode_Standard,
        [ComVisibleAttribute(true)]
        SECSRV_SecurityMode_Secured
    };
}
