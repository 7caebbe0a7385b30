using System;
using System.Runtime.InteropServices;

namespace UnitySecurityServer
{
    /// <summary>
    /// Values start at 3; 0 to 2 match no member, so a default-initialized field holds none of
    /// these modes.
    /// </summary>
    [Guid("E13DFABF-AC02-44DD-94E1-2DF2034DDB7F")]
    public enum eSecurityServerOpenMode
    {
        [ComVisibleAttribute(true)]
        notConnected = 3,   // Not connected (connection not available)
        [ComVisibleAttribute(true)]
        Token = 4,          // Connected via a token card
        /// <summary>
        /// consultation, modification and supervisor share the same login/password route and differ
        /// only in value, 5 to 7.
        /// </summary>
        [ComVisibleAttribute(true)]
        consultation = 5,   // Connected after issuing the login / password
        [ComVisibleAttribute(true)]
        modification = 6,   // Connected after issuing the login / password
        [ComVisibleAttribute(true)]
        supervisor = 7      // Connected after issuing the login / password
    } ;
}
