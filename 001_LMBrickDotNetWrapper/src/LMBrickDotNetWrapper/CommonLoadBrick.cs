using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;

namespace LMBrickDotNetWrapper
{
    /// <summary>
    /// The CommonLoadBrick Class Is Common To All Other Bricks.  However, Bricks
    /// That Need Access To An Extended Flexnet Publisher (FNP) License API's Should
    /// Use The LANDETRO Brick To Ensure Full Access Is Provided. To Make Dispose Calls,
    /// Use A Using Block Around The Constructor Call.
    /// </summary>
    public class CommonLoadBrick : IDisposable {
        /// <summary>
        /// Set once by Dispose(bool) so a second Dispose, or the finalizer after an explicit
        /// Dispose, does not decrement instanceCount again.
        /// </summary>
        bool disposed;

        /// <summary>
        /// Shared by every instance in the process and changed without locking, so constructing or
        /// disposing bricks on several threads at once can leave the count off.
        /// </summary>
        static uint instanceCount;

        /// <summary>
        /// Once any constructor passes true this stays true for the process, because no code path
        /// ever sets it back to false.
        /// </summary>
        static bool extraCleanupAtLastInstance;

        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "FNP")]
        public CommonLoadBrick(string productName, string productVersion) : this(productName, productVersion, false) {
        }

        /// <summary>
        /// The CommonLoadBrick Class Is Common To All Other Bricks.  However, Bricks
        /// That Need Access To An 11.6.1 FlexNet Common Licensing Library (FNP) API's Should
        /// Use The LANDETRO Brick To Ensure Full Access Is Provided.
        /// </summary>
        public CommonLoadBrick(string lmBrickLibraryFilePathName) : this(lmBrickLibraryFilePathName, false) {
        }

        readonly string productName = string.Empty;
        readonly string productVersion = string.Empty;
        string licenseFilePath = string.Empty;

        [SuppressMessage("Microsoft.NetCore.Analyzers", "CA2000:CallSystemIDisposableDispose")]
        public CommonLoadBrick(string productName, string productVersion, bool extraFNPCleanupAtLastInstanceCleanup = false) {
            // The count is raised before Acquire runs, so an exception from Acquire leaves it one
            // higher and the last-instance cleanup in Dispose will not fire.
            instanceCount++;
            if (extraFNPCleanupAtLastInstanceCleanup) {
                extraCleanupAtLastInstance = extraFNPCleanupAtLastInstanceCleanup;
            }
            this.productName = productName;
            this.productVersion = productVersion;
            // GetLicenseFilePath resolves the path from the product name and version here, because
            // licenseFilePath is still empty at this point.
            LicenseHandle.Acquire(GetLicenseFilePath());
        }

        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "FNP")]
        [SuppressMessage("Microsoft.NetCore.Analyzers", "CA2000:CallSystemIDisposableDispose")]
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        public CommonLoadBrick(string lmBrickLibraryFilePathName, bool extraFNPCleanupAtLastInstanceCleanup = false) {
            instanceCount++;
            if (extraFNPCleanupAtLastInstanceCleanup) {
                extraCleanupAtLastInstance = extraFNPCleanupAtLastInstanceCleanup;
            }
            // The path is stored before Acquire so GetLicenseFilePath returns it as given; a null
            // or empty value makes it fall back to resolving from the empty product name and
            // version.
            SetLicenseFilePath(lmBrickLibraryFilePathName);
            LicenseHandle.Acquire(GetLicenseFilePath());
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        [SuppressMessage("Microsoft.NetCore.Analyzers", "CA2000:CallSystemIDisposableDispose")]
        public bool IsInitialized {
            get {
                bool initialized = false;
                // Acquire is passed an empty path here and in Dispose, so it reaches the handle
                // without naming a license file; a null result is read as not initialized.
                LicenseHandle lStartup = LicenseHandle.Acquire(string.Empty);
                if ( lStartup != null ) {
                    initialized = lStartup.IsInitialized;
                }
                return (initialized);
            }
        }

        /// <summary>
        /// Implemented Dispose Pattern.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
        ~CommonLoadBrick() {
            // The finalizer passes false, so the instance count is still lowered and cleanup can
            // still run on the finalizer thread if Dispose was never called.
            RegistryHelper.TryWriteEventLog(StringResolver.GetString(-905720582));
            Dispose(false);
            RegistryHelper.TryWriteEventLog(StringResolver.GetString(-905719026));
        }

        /// <summary>
        /// Implemented Dispose Pattern.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
        public void Dispose() {
            RegistryHelper.TryWriteEventLog(StringResolver.GetString(-905718972));
            Dispose(true);
            // This stops the finalizer from running Dispose(false) again after the instance has
            // already been counted out.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Implemented Dispose Pattern.
        /// </summary>
        /// <param name="disposing">true if Brick is disposing.</param>
        [SuppressMessage("Microsoft.NetCore.Analyzers", "CA2000:CallSystemIDisposableDispose")]
        protected virtual void Dispose(bool disposing) {
            if (!disposed) {
                // The decrement happens whether disposing is true or false, so each instance is
                // counted out exactly once, by Dispose or by the finalizer.
                instanceCount--;
                if (extraCleanupAtLastInstance) {
                    LicenseHandle lStartup = LicenseHandle.Acquire(string.Empty);
                    if (lStartup != null) {
                        // Cleanup runs only when this is the last open instance, for example when
                        // two bricks were open and this is the second one being disposed.
                        if (0 == instanceCount) {
                            RegistryHelper.TryWriteEventLog(StringResolver.GetString(-905718881));
                            // A failed cleanup is only logged as an error; the instance is still
                            // marked disposed and nothing is thrown.
                            if (!lStartup.Cleanup()) {
                                RegistryHelper.WriteEventLogEntry(StringResolver.GetString(-905718834), EventLogEntryType.Error);
                            }
                        }
                    }
                }
                // Set after the cleanup attempt, so an exception from Acquire or Cleanup leaves
                // the instance undisposed and a later call decrements the count again.
                disposed = true;
                RegistryHelper.TryWriteEventLog(StringResolver.GetString(-905719207));
            }
        }

        internal string GetLicenseFilePath() {
            // A path that was set explicitly is kept; only a null or empty path is resolved, and
            // the result is cached for later calls.
            if (string.IsNullOrEmpty(licenseFilePath)) {
                licenseFilePath = ConfigStore.ResolveAssemblyPath(productName, productVersion);
            }
            return licenseFilePath;
        }

        internal void SetLicenseFilePath(string filePath) {
            licenseFilePath = filePath;
        }
    }
}
