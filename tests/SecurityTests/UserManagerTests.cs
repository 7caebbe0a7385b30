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
            Run("userdel", UserName, null);
            Assert.Equal(0, Run("useradd", "-M " + UserName, null));
            Assert.Equal(0, Run("chpasswd", string.Empty, UserName + ":" + Password));
        }

        public void Dispose()
        {
            Run("userdel", UserName, null);
        }

        private static int Run(string command, string arguments, string input)
        {
            var start = new ProcessStartInfo(command, arguments) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardError = true };
            using (Process process = Process.Start(start))
            {
                if (input != null)
                {
                    process.StandardInput.WriteLine(input);
                }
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
            Assert.False(manager.Authenticate(".", LocalAccountFixture.UserName, "wrong", ref wrongToken));
            Assert.False(manager.Authenticate(".", "nosuchuser-sec", LocalAccountFixture.Password, ref wrongToken));
            Assert.Equal(IntPtr.Zero, wrongToken);
        }

        [Fact]
        public void ImpersonateThenStop()
        {
            IUserManager manager = new UserManager();
            string self = WindowsIdentity.GetCurrent().Name;
            Assert.Equal(IntPtr.Zero, manager.Impersonate(".", LocalAccountFixture.UserName, new NetworkCredential("", "wrong").SecurePassword));
            IntPtr token = manager.Impersonate(".", LocalAccountFixture.UserName, new NetworkCredential("", LocalAccountFixture.Password).SecurePassword);
            Assert.NotEqual(IntPtr.Zero, token);
            try
            {
                Assert.Equal(LocalAccountFixture.UserName, WindowsIdentity.GetCurrent().Name);
            }
            finally
            {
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
        public void WinNTAccountCallsFailWithoutThrowing()
        {
            IUserManager manager = new UserManager();
            Assert.False(manager.IsUserExits(LocalAccountFixture.UserName));
            Assert.False(manager.AddLocalAccount("sectestother"));
            Assert.False(manager.UpdateLocalAccountPass(LocalAccountFixture.UserName, "x"));
            Assert.False(manager.DeleteLocalAccount(LocalAccountFixture.UserName));
        }
    }
}
