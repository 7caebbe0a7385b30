/*
 * Declares the calls a COM client makes on the security server: connect with a supervisor login,
 * password and database path, disconnect with an optional save, show a database file's
 * information, and test whether migration is possible.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace SecurityServices.Tools
{
    /// <summary>
    /// Dual COM interface of SecurityServerTools: the supervisor's connection to the security server.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISecurityServerTools
    {
        SecurityServices.CsConfigMgr.INTEROP_RETURN_VALUES ConnectToServer(string sSupervisorLogin, SecureString sSupervisorPssword, string sPathDatase);
        void DisconnectToServer(SecureString sSupervisorPssword, bool bSave = true);
        string ShowInformationFromDatabase(string sFilename, IntPtr pSecurity = default(IntPtr));
        /// <summary>
        /// migrationPath is passed by ref, so an implementation can hand a different path back to
        /// the caller along with the int result.
        /// </summary>
        int IsMigrationPossible(ref string migrationPath);
    }
}
