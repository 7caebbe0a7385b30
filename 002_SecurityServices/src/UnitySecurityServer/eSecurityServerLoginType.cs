/*
 * Lists COM-visible login modes, numbered explicitly from 1 to 4, so no member is 0 and an
 * unassigned field holds a value outside the enum.
 */
using System;
using System.Runtime.InteropServices;

namespace UnitySecurityServer
{
    [Guid("1E37DA1C-D3B6-4821-8F10-FEAED883833C")]
    public enum eSecurityServerLoginType
    {
        [ComVisibleAttribute(true)]
        SECSRV_ProductSecurityOff = 1,
        [ComVisibleAttribute(true)]
        SECSRV_ProductSecurityOnAvoidLogin = 2,
        [ComVisibleAttribute(true)]
        SECSRV_ProductSecurityOnMandatoryLogin = 3,
        [ComVisibleAttribute(true)]
        SECSRV_ProductSecurityOnNoLogin = 4

    };
}
