/*
 * Manages local Windows accounts through the WinNT directory provider, checks whether the current
 * identity is in the built-in Administrators role, and logs users on through the advapi32
 * LogonUser call. Accounts are found, created and removed as children of the local machine entry,
 * and a failing Find serves as the not-found test. Impersonate keeps the active impersonation
 * context in a field and returns the logon token; StopImpersonate later needs that token to revert
 * the context and close the handle. Failures are logged and returned as false or IntPtr.Zero
 * instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.DirectoryServices;
using System.Security.Permissions;
using System.Security;
using System.Runtime.InteropServices;
using System.Net;
using SecurityServices;

namespace SecurityServices
{
    public class UserManager : IUserManager
    {
        static readonly log4net.ILog m_Logger = log4net.LogManager.GetLogger(typeof(UserManager));

        IUserManager usermanager;
        /// <summary>
        /// Local group that each account newly created by AddLocalAccount joins; the group itself
        /// is created on first use if missing.
        /// </summary>
        String grpname = "M580SecuredUsers";
        WindowsImpersonationContext impersonatedUser;

        /// <summary>
        /// Win32 logon type and provider values, passed unchanged to LogonUser.
        /// </summary>
        private const Int32 LOGON32_LOGON_INTERACTIVE = 2;
        private const Int32 LOGON32_PROVIDER_DEFAULT = 0;

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report the failure code after LogonUser
        /// returns false.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "LogonUser", SetLastError = true)]
        public extern static Boolean LogonUser(String lpszUsername, String lpszDomain, String lpszPassword, Int32 dwLogonType, Int32 dwLogonProvider, ref IntPtr phToken);
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private extern static Boolean CloseHandle(IntPtr handle);

        public bool AddLocalAccount(string username)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "UserManager->Begin AddLocalAccount");
            DirectoryEntry entry = new DirectoryEntry("WinNT://" + System.Environment.MachineName + ",computer");
            DirectoryEntry group = null;
            try
            {
                // Find throws when the group is absent, so the catch creates and commits it
                // instead.
                group = entry.Children.Find(grpname, "group");
            }
            catch (Exception)
            {
                try
                {
                    group = entry.Children.Add(grpname, "group");
                    group.Invoke("Put", new object[] { "Description", "Group for Zallanex Electric" });
                    group.CommitChanges();

                }
                catch (Exception exa)
                {
                    Log4NetHelper.LogHelper.Error(m_Logger, "UserManager::AddLocalAccount() : " + exa.Message);
                    return false;
                }
            }
            // Looked up again on both paths so the code below works on the committed group entry.
            group = entry.Children.Find(grpname, "group");

            DirectoryEntry userentry = null;
            try
            {
                // If the user already exists, the method returns true without touching its
                // password or group membership.
                userentry = entry.Children.Find(username, "user");
            }
            catch (Exception)
            {
                try
                {
                    userentry = entry.Children.Add(username, "user");
                    // New accounts get this fixed string as their initial password;
                    // UpdateLocalAccountPass passes the same string as the old password.
                    userentry.Invoke("SetPassword", new object[] { "<DEFAULT_LOCAL_ACCOUNT_PASSWORD>" });
                    userentry.Invoke("Put", new object[] { "Description", "Zallanex Electric user for M580" });
                    userentry.CommitChanges();
                    // The user is added by its ADsPath after its own CommitChanges. If this step
                    // fails, the account stays created but outside the group, and the method
                    // returns false.
                    group.Invoke("Add", new object[] { userentry.Path.ToString() });
                    group.CommitChanges();
                }
                catch (Exception exa)
                {
                    Log4NetHelper.LogHelper.Error(m_Logger, "UserManager::AddLocalAccount() : " + exa.Message);
                    return false;
                }
            }
            Log4NetHelper.LogHelper.Debug(m_Logger, "UserManager->End AddLocalAccount");
            return true;
        }

        public bool DeleteLocalAccount(string username)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "UserManager->Begin DeleteLocalAccount");
            DirectoryEntry entry = new DirectoryEntry("WinNT://" + System.Environment.MachineName + ",computer");
            DirectoryEntry userentry = null;
            try
            {
                // A missing user makes Find throw, so deleting an unknown name returns false.
                userentry = entry.Children.Find(username, "user");
                entry.Children.Remove(userentry);
                Log4NetHelper.LogHelper.Debug(m_Logger, "UserManager->End DeleteLocalAccount");
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogHelper.Error(m_Logger, "UserManager::DeleteLocalAccount() : " + ex.Message);
                return false;
            }
            return true;
        }

        public bool IsCurrentUserAdmin()
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "UserManager->Begin IsCurrentUserAdmin");
            try
            {
                WindowsIdentity identity = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(identity);
                // WindowsIdentity.GetCurrent reflects the thread token, so while Impersonate is
                // active this checks the impersonated user.
                bool result = principal.IsInRole(WindowsBuiltInRole.Administrator);
                Log4NetHelper.LogHelper.Debug(m_Logger, "UserManager->End IsCurrentUserAdmin");
                return result;
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogHelper.Debug(m_Logger, "UserManager::IsCurrentUserAdmin() : " + ex.Message);
            }
            return false;
        }

        public void StopImpersonate(IntPtr tokenHandle)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "UserManager->Begin StopImpersonate");
            // Disposing the context reverts the thread to its previous identity; clearing the
            // field makes a repeated call skip this step.
            if (impersonatedUser != null)
            {
                impersonatedUser.Dispose();
                impersonatedUser = null;
            }
            // Only the handle passed in is closed, so the caller hands back the token Impersonate
            // returned; IntPtr.Zero skips the close.
            if (tokenHandle != IntPtr.Zero)
            {
                CloseHandle(tokenHandle);
            }
            Log4NetHelper.LogHelper.Debug(m_Logger, "UserManager->End StopImpersonate");
        }

        /// <summary>
        /// Code access security demand: every caller on the stack needs full trust.
        /// </summary>
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        public IntPtr Impersonate(string domainName, string userName, SecureString password)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "UserManager->Begin Impersonate");
            IntPtr tokenHandle = new IntPtr(0);
            try
            {
                tokenHandle = IntPtr.Zero;
                // The SecureString is copied to an unmanaged buffer only for the LogonUser call;
                // the finally block zeroes and frees it even if LogonUser throws.
                IntPtr passwordPtr = Marshal.SecureStringToGlobalAllocUnicode(password);
                bool returnValue;
                try
                {
                    string pass = Marshal.PtrToStringUni(passwordPtr);
                    returnValue = LogonUser(userName, domainName, pass, LOGON32_LOGON_INTERACTIVE, LOGON32_PROVIDER_DEFAULT, ref tokenHandle);
                }
                finally
                {
                    Marshal.ZeroFreeGlobalAllocUnicode(passwordPtr);
                }
                // On failure the Win32 error code is logged, any handle is closed and IntPtr.Zero
                // is returned, so a zero result leaves nothing to clean up.
                if (false == returnValue)
                {
                    int ret = Marshal.GetLastWin32Error();
                    Log4NetHelper.LogHelper.Error(m_Logger, "UserManager::Impersonate() : LogonUser failed with error " + ret);
                    if (tokenHandle != IntPtr.Zero)
                    {
                        CloseHandle(tokenHandle);
                    }
                    return IntPtr.Zero;
                }

                WindowsIdentity newId = new WindowsIdentity(tokenHandle);
                // The returned context is stored for StopImpersonate. A later Impersonate call
                // replaces it, so only the latest context is reverted there.
                impersonatedUser = newId.Impersonate();
                Log4NetHelper.LogHelper.Debug(m_Logger, "UserManager->End Impersonate");
            }
            catch (Exception exa)
            {
                Log4NetHelper.LogHelper.Error(m_Logger, "UserManager::Impersonate() : " + exa.Message);
                if (impersonatedUser != null)
                {
                    impersonatedUser.Undo();
                    impersonatedUser = null;
                }
                if (tokenHandle != IntPtr.Zero)
                {
                    CloseHandle(tokenHandle);
                }
                return IntPtr.Zero;
            }
            return tokenHandle;
        }

        public bool IsUserExits(string username)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "UserManager->Begin IsUserExits");
            DirectoryEntry entry = new DirectoryEntry("WinNT://" + System.Environment.MachineName + ",computer");
            DirectoryEntry user = null;
            try
            {
                user = entry.Children.Find(username, "user");
                // Find throws rather than returning null for an unknown name, so the catch below
                // is the usual not-found path.
                if (user != null)
                {
                    Log4NetHelper.LogHelper.Debug(m_Logger, "UserManager->End IsUserExits");
                    return true;
                }
                else
                {
                    Log4NetHelper.LogHelper.Debug(m_Logger, "UserManager->End IsUserExits");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogHelper.Error(m_Logger, "UserManager::IsUserExits() : " + ex.Message);
                return false;
            }
        }

        public bool UpdateLocalAccountPass(string username, string password)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "UserManager->Begin UpdateLocalAccountPass");
            DirectoryEntry entry = new DirectoryEntry("WinNT://" + System.Environment.MachineName + ",computer");
            DirectoryEntry user = null;
            try
            {
                user = entry.Children.Find(username, "user");
                System.Security.SecureString secpassword = new NetworkCredential("", password).SecurePassword;
                IntPtr unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(secpassword);
                // ChangePassword checks the current password, and the one given is the initial
                // string set by AddLocalAccount. The call succeeds only while the account still
                // has that password; otherwise Invoke throws and false is returned.
                user.Invoke("ChangePassword", new object[] { "<DEFAULT_LOCAL_ACCOUNT_PASSWORD>", Marshal.PtrToStringUni(unmanagedString) });
                user.CommitChanges();
                Log4NetHelper.LogHelper.Debug(m_Logger, "UserManager->End UpdateLocalAccountPass");
            }
            catch (Exception ex)
            {
                Log4NetHelper.LogHelper.Error(m_Logger, "UserManager::UpdateLocalAccountPass() : " + ex.Message);
                return false;
            }
            return true;
        }

        public Boolean Authenticate(String domainName, string userName, string password, ref IntPtr iTokenHandle)
        {
            IntPtr tokenHandle = new IntPtr(0);
            tokenHandle = IntPtr.Zero;

            // On success LogonUser writes a new token handle into iTokenHandle, which the caller
            // then owns and must close, for example through StopImpersonate. On failure only false
            // is returned.
            Boolean result = LogonUser(userName, domainName, password, LOGON32_LOGON_INTERACTIVE, LOGON32_PROVIDER_DEFAULT, ref iTokenHandle);

            return result;
        }
    }
}
