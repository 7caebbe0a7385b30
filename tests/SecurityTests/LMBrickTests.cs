/*
 * Checks how the LMBrickDotNetWrapper types behave in the current test environment. Every
 * CommonLoadBrick constructor tried yields an uninitialised brick that can be disposed twice or
 * left to its finalizer. Each job and feature call of LMBrickWrapper returns a nonzero code, and
 * some out or ref values are cleared while others are left as they were. Language, registry and
 * search path calls and reading a file's signing certificate also behave as the assertions state.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using LMBrickDotNetWrapper;
using Xunit;

namespace SecurityTests
{
    public class LMBrickTests
    {
        [Fact]
        public void CommonLoadBrickIsRefusedByEachConstructor()
        {
            // One brick for each of the four constructor forms.
            var bricks = new[]
            {
                new CommonLoadBrick("Product", "1.0"),
                new CommonLoadBrick("Product", "1.0", true),
                new CommonLoadBrick("/tmp/license.dat"),
                new CommonLoadBrick(string.Empty, false),
            };
            foreach (var brick in bricks)
            {
                Assert.False(brick.IsInitialized);
                // A second Dispose must not throw.
                brick.Dispose();
                brick.Dispose();
            }
        }

        /// <summary>
        /// Without inlining, the two unreferenced bricks don't stay alive in the test's frame, so
        /// they can be finalized.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void LeaveBricksToTheFinalizer()
        {
            new CommonLoadBrick("Product", "1.0", true);
            new CommonLoadBrick("/tmp/license.dat");
        }

        [Fact]
        public void CommonLoadBrickIsCollectedByTheFinalizer()
        {
            LeaveBricksToTheFinalizer();
            // The second collection reclaims what the finalizers released. A new brick must then
            // still be created and disposed.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            using (var brick = new CommonLoadBrick("Product", "1.0"))
            {
                Assert.False(brick.IsInitialized);
            }
        }

        [Fact]
        public void JobAndFeatureCallsAreRefused()
        {
            using (var wrapper = new LMBrickWrapper("Product", "1.0"))
            {
                var callbacks = new CallbackHandlerStruct();
                uint job;
                // Both failing calls leave job at 0, and that handle is then passed to every job
                // call below.
                Assert.NotEqual(0u, wrapper.LMInitJob(out job, ref callbacks));
                Assert.NotEqual(0u, wrapper.LMInitJob(out job, ref callbacks, "/tmp"));
                Assert.Equal(0u, job);
                Assert.NotEqual(0u, wrapper.LMFreeJob(job));
                Assert.NotEqual(0u, wrapper.LMCheckoutFeature(job, "Feature", "1.0"));
                Assert.NotEqual(0u, wrapper.LMCheckoutFeature(job, "Feature", "1.0", 2));
                uint obtained = 5;
                // obtained starts at 5 and is reset to 0 by the failing call.
                Assert.NotEqual(0u, wrapper.LMCheckoutFloatingFeature(job, "Feature", "1.0", 1, ref obtained));
                Assert.Equal(0u, obtained);
                Assert.NotEqual(0u, wrapper.LMCheckinFeature(job, "Feature"));
                var info = new FeatureInfo();
                Assert.NotEqual(0u, wrapper.LMGetFeatureInfo(job, "Feature", ref info));
                // A failed lookup leaves FeatureName as an empty string.
                Assert.Equal(string.Empty, info.FeatureName);
                Assert.NotEqual(0u, wrapper.LMCheckFeatureAvailability(job, "Feature", "1.0"));
                var list = new FeatureInfo[2];
                uint length = 2;
                Assert.NotEqual(0u, wrapper.LMGetFeatureList(job, ref list, ref length));
                Assert.NotEqual(0u, wrapper.LMSetJobAttribute(job, 1, new byte[] { 1 }));
                int attribute = 7;
                // attribute keeps its value 7 on failure, unlike obtained and isVM.
                Assert.NotEqual(0u, wrapper.LMGetJobAttribute(job, 1, ref attribute));
                Assert.Equal(7, attribute);
                bool isVM = true;
                var hypervisor = default(EnumHypervisorType);
                Assert.NotEqual(0u, wrapper.LMIsRecognizedVM(job, ref isVM, ref hypervisor));
                // isVM starts true and is reset to false.
                Assert.False(isVM);
                uint reminder = 0;
                Assert.NotEqual(0u, wrapper.LMGetReminderInfo(job, ref reminder));
                Assert.NotEqual(0u, wrapper.LMActivateTrialLicense(job));
                Assert.NotEqual(0u, wrapper.LMLaunchLicenseManager(job, "-x"));
                string version = "old";
                Assert.NotEqual(0u, wrapper.LMGetBrickVersion(ref version));
                // The version is replaced with an empty string even though the call fails.
                Assert.Equal(string.Empty, version);
                uint timeout = 0;
                Assert.NotEqual(0u, wrapper.LMGetCheckConnectivityTimeout(ref timeout));
                string value;
                // Both a non-empty and an empty source string fail, and value ends up empty.
                Assert.False(wrapper.LMGetVendorStringAttributeValueString("VENDOR=1", "VENDOR", out value));
                Assert.False(wrapper.LMGetVendorStringAttributeValueString(string.Empty, "VENDOR", out value));
                Assert.Equal(string.Empty, value);
            }
        }

        [Fact]
        public void LanguageWithoutResourceDll()
        {
            // Built with language 1031, but the wrapper reports 1033. Of the two values tried,
            // only 1033 can be set.
            using (var wrapper = new LMBrickWrapper("Product", "1.0", 1031))
            {
                uint language;
                Assert.True(wrapper.LMGetLanguage(out language));
                Assert.Equal(1033u, language);
                Assert.True(wrapper.LMSetLanguage(1033));
                Assert.False(wrapper.LMSetLanguage(1036));
                Assert.True(wrapper.LMGetLanguage(out language));
                Assert.Equal(1033u, language);
                string headline, reason, text;
                // A failed lookup sets both outputs to empty strings.
                Assert.False(wrapper.LMGetErrorMessage(0x80000123, out headline, out reason));
                Assert.Equal(string.Empty, headline);
                Assert.Equal(string.Empty, reason);
                Assert.False(wrapper.LMGetResourceText(6001, out text));
                Assert.Equal(string.Empty, text);
            }
        }

        [Fact]
        public void SettingsInTheRegistry()
        {
            using (var wrapper = new LMBrickWrapper(null, null))
            {
                string email;
                // The second email replaces the first. An empty one is refused and leaves the
                // stored value as it was.
                Assert.True(wrapper.LMSetCustomerEmailInRegistry("first@example.com"));
                Assert.True(wrapper.LMSetCustomerEmailInRegistry("someone@example.com"));
                Assert.True(wrapper.LMGetCustomerEmailFromRegistry(out email));
                Assert.Equal("someone@example.com", email);
                Assert.False(wrapper.LMSetCustomerEmailInRegistry(string.Empty));
                Assert.True(wrapper.LMGetCustomerEmailFromRegistry(out email));
                Assert.Equal("someone@example.com", email);

                string path;
                // Each of the three search path types fails, including the plain value 2.
                Assert.False(wrapper.LMGetLicenseSearchPath(EnumSearchPathType.LicenseServers, out path));
                Assert.True(string.IsNullOrEmpty(path));
                Assert.False(wrapper.LMGetLicenseSearchPath(EnumSearchPathType.DonglePaths, out path));
                Assert.False(wrapper.LMGetLicenseSearchPath((EnumSearchPathType)2, out path));
                string uri = "old";
                // The uri starts as "old" and is reset to empty on failure. It is reset the same
                // way in the next call.
                Assert.False(wrapper.LMGetSwLicPortalUri(ref uri, default(EnumSwLicUriType)));
                Assert.Equal(string.Empty, uri);
                uri = "old";
                Assert.False(wrapper.LMGetJonasServicesUri(ref uri));
                Assert.Equal(string.Empty, uri);
                // Rejected even though this address was just stored.
                Assert.False(wrapper.LMIsValidEmailAddress("someone@example.com"));
            }
        }

        [Fact]
        public void VerifySignedFile()
        {
            // The xUnit assembly is signed, and its certificate's subject names xUnit.net.
            string signed = typeof(FactAttribute).Assembly.Location;
            var certificate = LMBrickVerifySignedFile.GetX509Certificate(signed);
            Assert.Contains("xUnit.net", certificate.Subject);
            // Reading a signing certificate from the wrapper's assembly is expected to throw
            // CryptographicException.
            Assert.Throws<CryptographicException>(() => LMBrickVerifySignedFile.GetX509Certificate(typeof(LMBrickWrapper).Assembly.Location));
            // The action GUID is a hidden string, which the stand-in does not decode.
            Assert.Throws<FormatException>(() => LMBrickVerifySignedFile.GetTrustResult(signed));
        }
    }
}
