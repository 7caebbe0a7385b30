/*
 * Dual COM interface for local accounts: adding, deleting and checking them, setting their
 * passwords, testing admin rights, and logging on or impersonating.
 */
using System;
using System.DirectoryServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Principal;
using log4net;

namespace SecurityServices
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IUserManager
    {
        bool UpdateLocalAccountPass(string username, string password);

        bool AddLocalAccount(string username);

        bool IsUserExits(string username);

        bool DeleteLocalAccount(string username);

        bool IsCurrentUserAdmin();

        /// <summary>
        /// Returns the token as an IntPtr, the same kind of handle StopImpersonate takes;
        /// Authenticate instead hands its token out through the ref argument.
        /// </summary>
        IntPtr Impersonate(string domainName, string userName, System.Security.SecureString password);

        void StopImpersonate(IntPtr tokenHandle);

        bool Authenticate(string domainName, string userName, string password, ref IntPtr iTokenHandle);
    }
}
