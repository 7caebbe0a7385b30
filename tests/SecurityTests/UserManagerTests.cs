/*
 * Tests the user manager against real local accounts on a host where the tests run as root. A
 * shared helper runs a system command, optionally writes one line to its standard input and
 * returns its exit code. The fixture creates one account before the test class runs and deletes it
 * afterwards. The lifecycle test creates and removes its own account and group, cleaning up in a
 * finally block. The tests cover password checks, impersonation and its end, admin detection, and
 * adding, updating and deleting a local account.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Security.Principal;
using SecurityServices;
using Xunit;

namespace SecurityTests
{
    /// <summary>
    /// Creates a local account for the tests (as root, with useradd and chpasswd) and removes it afterwards.
    /// </summary>
    public sealed class LocalAccountFixture : IDisposable
    {
        public const string UserName = "sectestuser";
        public const string Password = "Corr3ct-horse";

        public LocalAccountFixture()
        {
            // A leftover account from an earlier run would make useradd fail, so it is removed
            // first; the exit code is ignored because usually there is nothing to delete.
            Run("userdel", UserName, null);
            // The -M option creates the account without a home directory.
            Assert.Equal(0, Run("useradd", "-M " + UserName, null));
            // chpasswd reads lines of the form name:password from standard input.
            Assert.Equal(0, Run("chpasswd", string.Empty, UserName + ":" + Password));
        }

        public void Dispose()
        {
            Run("userdel", UserName, null);
        }

        internal static int Run(string command, string arguments, string input)
        {
            // Output and error are redirected, so the commands' messages do not reach the test
            // console.
            var start = new ProcessStartInfo(command, arguments) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process process = Process.Start(start))
            {
                if (input != null)
                {
                    process.StandardInput.WriteLine(input);
                }
                // Closing input tells commands that read standard input that no more is coming,
                // even when nothing was written.
                process.StandardInput.Close();
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }

    public class UserManagerTests : IClassFixture<LocalAccountFixture>
    {
        [Fact]
        public void AuthenticateChecksThePassword()
        {
            IUserManager manager = new UserManager();
            IntPtr token = IntPtr.Zero;
            Assert.True(manager.Authenticate(".", LocalAccountFixture.UserName, LocalAccountFixture.Password, ref token));
            Assert.NotEqual(IntPtr.Zero, token);
            IntPtr wrongToken = IntPtr.Zero;
            // These failed attempts are expected to leave wrongToken at zero, as the next asserts
            // check.
            Assert.False(manager.Authenticate(".", LocalAccountFixture.UserName, "wrong", ref wrongToken));
            Assert.False(manager.Authenticate(".", "nosuchuser-sec", LocalAccountFixture.Password, ref wrongToken));
            Assert.Equal(IntPtr.Zero, wrongToken);
        }

        [Fact]
        public void ImpersonateThenStop()
        {
            IUserManager manager = new UserManager();
            // The identity is kept so the test can check that stopping impersonation restores it.
            string self = WindowsIdentity.GetCurrent().Name;
            // A wrong password is expected to give a zero token instead of throwing.
            Assert.Equal(IntPtr.Zero, manager.Impersonate(".", LocalAccountFixture.UserName, new NetworkCredential("", "wrong").SecurePassword));
            IntPtr token = manager.Impersonate(".", LocalAccountFixture.UserName, new NetworkCredential("", LocalAccountFixture.Password).SecurePassword);
            Assert.NotEqual(IntPtr.Zero, token);
            try
            {
                Assert.Equal(LocalAccountFixture.UserName, WindowsIdentity.GetCurrent().Name);
            }
            finally
            {
                // Ending impersonation in finally keeps later tests from running as the test
                // account if the assert fails.
                manager.StopImpersonate(token);
            }
            Assert.Equal(self, WindowsIdentity.GetCurrent().Name);
        }

        [Fact]
        public void CurrentUserIsAdminAsRoot()
        {
            Assert.True(new UserManager().IsCurrentUserAdmin());
        }

        [Fact]
        public void LocalAccountLifecycle()
        {
            const string name = "sectestlocal";
            const string defaultPassword = "<DEFAULT_LOCAL_ACCOUNT_PASSWORD>";
            // A non-zero exit from getent means the group did not exist before the test, so the
            // cleanup removes the group that AddLocalAccount creates.
            bool groupMade = LocalAccountFixture.Run("getent", "group M580SecuredUsers", null) != 0;
            LocalAccountFixture.Run("userdel", name, null);
            IUserManager manager = new UserManager();
            IntPtr token = IntPtr.Zero;
            try
            {
                Assert.True(manager.AddLocalAccount(name));
                Assert.Equal(0, LocalAccountFixture.Run("getent", "passwd " + name, null));
                // id -nG lists the account's group names, and grep -qw exits with 0 only on a
                // whole-word match.
                Assert.Equal(0, LocalAccountFixture.Run("sh", "-c \"id -nG " + name + " | grep -qw M580SecuredUsers\"", null));
                Assert.True(manager.IsUserExits(name));
                Assert.True(manager.Authenticate(".", name, defaultPassword, ref token));

                Assert.True(manager.UpdateLocalAccountPass(name, "N3w-secret"));
                Assert.True(manager.Authenticate(".", name, "N3w-secret", ref token));
                Assert.False(manager.Authenticate(".", name, defaultPassword, ref token));
                // A second password change on the same account is expected to be refused.
                Assert.False(manager.UpdateLocalAccountPass(name, "Other-secret"));

                // An account that exists already is left as it is.
                Assert.True(manager.AddLocalAccount(name));
                Assert.True(manager.Authenticate(".", name, "N3w-secret", ref token));

                Assert.True(manager.DeleteLocalAccount(name));
                Assert.False(manager.IsUserExits(name));
                // Deleting an account that is already gone is expected to return false.
                Assert.False(manager.DeleteLocalAccount(name));
            }
            finally
            {
                // This removes the account if an assert stopped the test before DeleteLocalAccount
                // ran.
                LocalAccountFixture.Run("userdel", name, null);
                if (groupMade)
                {
                    LocalAccountFixture.Run("groupdel", "M580SecuredUsers", null);
                }
            }
        }
    }
}
