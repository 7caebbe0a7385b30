/*
 * Wraps a native licensing library: most public methods forward to a NativeLicenseApi entry point
 * and map a missing entry point to an error code or false. The constructor, given a product name
 * and version, stores them and loads a language resource DLL. The instance owns that handle until
 * Dispose, the finalizer or LMSetLanguage frees it, and LMGetErrorMessage and LMGetResourceText
 * read strings from it. Job wrappers share one sequence: take a language from
 * RegistryHelper.GetHostUint, build a string via ConfigStore, and pass it in a StringBuilder to
 * the native call. On success they compare it ordinally with a second ConfigStore result.
 * LMInitJob yields the job value that the other job methods take.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Text;
using System.IO;
using System.Security.Permissions;

namespace LMBrickDotNetWrapper
{
    /// <summary>
    /// Wrapper class for LMBrick.NET functionality
    /// </summary>
    [CLSCompliant(false)]
    public class LMBrickWrapper : IDisposable
    {
        /// <summary>
        /// Default language ID. It is used when no language is given, and it is recorded whenever
        /// the language DLL is loaded from the US English directory instead.
        /// </summary>
        private const uint LanguageUSA = 1033;
        /// <summary>
        /// Success code shared with the native library. Every uint wrapper starts from this value,
        /// and the ConfigStore cross-check runs only when the native call returns it.
        /// </summary>
        private const uint BrickSuccess = 0;
        /// <summary>
        /// Returned by the uint wrappers when the native entry point can't be found
        /// (EntryPointNotFoundException). No other exception is caught, so any other exception
        /// reaches the caller.
        /// </summary>
        private const uint BrickApiException = 0x80000001;
        /// <summary>
        /// Replaces a native success when the second ConfigStore string differs, by ordinal
        /// comparison, from the StringBuilder content handed to the native call. A native failure
        /// code is never replaced by this value.
        /// </summary>
        private const uint BrickInvalidLanguageResourceDll = 0x80000003;
        /// <summary>
        /// Flags argument for LMBrickLoadLibraryEx when mapping the language resource DLL. The
        /// resulting handle is then only used with LMBrickLoadString and LMBrickFreeLibrary.
        /// </summary>
        private const uint LoadLibraryAsDatafile = 2;

        /// <summary>
        /// Set by the first Dispose(bool) call, so later calls, including the finalizer's, don't
        /// free the handle a second time.
        /// </summary>
        private bool dispozed = false;

        #region IDisposable Members

        /// <summary>
        /// Constructor, which defaults to the 1033 language ID.
        /// </summary>
        public LMBrickWrapper(string productName, string versionNumber) : this(productName, versionNumber, LanguageUSA)
        { }

        /// <summary>
        /// Language Resource Dll class variables.
        /// </summary>
        private string prodName = string.Empty;
        /// <summary>
        /// prodName and versionNum stay empty unless the constructor received both values.
        /// LMInitJob passes them to the native call, and LoadLanguageResourceDll uses them to
        /// locate the resource directory.
        /// </summary>
        private string versionNum = string.Empty;
        /// <summary>
        /// Handle of the loaded language resource DLL, owned by this instance. IntPtr.Zero means
        /// none is loaded, and LMGetErrorMessage and LMGetResourceText then return false.
        /// </summary>
        private IntPtr languageResourceDllPtr = IntPtr.Zero;
        /// <summary>
        /// Language of the DLL actually loaded, not necessarily the one requested. It becomes 1033
        /// when the US fallback is used and keeps its old value when a load fails. Read by
        /// LMLaunchLicenseManager and LMGetLanguage.
        /// </summary>
        private uint currentLanguageId = LanguageUSA;

        /// <param name="productName">Must match our LANDETRO products.fil file</param>
        /// <param name="versionNumber">Must match our LANDETRO products.fil file</param>
        /// <param name="language">Specifies the initial language REsource DLL to load</param>
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals")]
        public LMBrickWrapper(string productName, string versionNumber, uint language)
        {
            // Both values must be non-empty. Otherwise nothing is resolved or loaded, leaving
            // empty names, no resource DLL and language 1033; later wrapper calls still go to the
            // native library with those empty names.
            if (!String.IsNullOrEmpty(productName) && !String.IsNullOrEmpty(versionNumber))
            {
                // Stored before the DLL load because LoadLanguageResourceDll reads prodName and
                // versionNum to build the resource path.
                prodName = productName;
                versionNum = versionNumber;
                RegistryHelper.ResolveInstallPath(productName, versionNumber);
                RegistryHelper.ReadRegistryFlag(productName, versionNumber);

                // load the initial language resource DLL
                LoadLanguageResourceDll(language);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // The finalizer would only repeat the handle release, so it is suppressed once Dispose
            // has run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Frees the resource DLL on both the explicit and the finalizer path without consulting
        /// the disposing flag, since the only resource held is an unmanaged module handle.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.dispozed)
            {
                if (languageResourceDllPtr != IntPtr.Zero)
                {
                    // free the library and reset the handle
                    NativeLicenseApi.LMBrickFreeLibrary(languageResourceDllPtr);
                    // Zeroing the handle makes LMGetErrorMessage and LMGetResourceText return
                    // false after disposal instead of reading from a freed module.
                    languageResourceDllPtr = IntPtr.Zero;
                }

                // Mark as disposed. 
                this.dispozed = true;
            }
        }

        ~LMBrickWrapper()
        {
            // Runs only if Dispose was never called, because Dispose suppresses finalization. It
            // releases the handle through the same Dispose(bool) path.
            Dispose(false);
        }

        #endregion // IDisposable Members

        #region Error Reporting Wrappers

        /// <summary>
        /// Wrapper function for event reporting. The event details are formatted and the call always succeeds.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
        public bool LMReportEvent(int level, uint type, int line, string description)
        {
            // A null description skips the formatting. The result is true for every input, null
            // included.
            if (description != null)
            {
                String.Format(CultureInfo.InvariantCulture, "LMReportEvent -- L:'{0}' ; T:'{1}' ; P:'{2}' ; D:'{3}'",
                              level, type, line, description);
            }
            return true;
        }
        #endregion

        #region SEMBrick Wrappers

        /// <summary>
        /// Wraps native call to retrieved the version of the LMBrick dll for diagnostic purposes.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference")]
        public uint LMGetBrickVersion(ref string version)
        {
            uint returnValue = BrickSuccess;
            // Cleared first, so a failed or missing native call hands back an empty string rather
            // than the caller's original value.
            version = String.Empty;

            // Ten-character buffer for the native call to write into. Its text is copied to
            // version only when the call returns BrickSuccess.
            StringBuilder _version = new StringBuilder(10);

            try
            {
                returnValue = NativeLicenseApi.LMBrickGetBrickVersion(_version);
                if (returnValue == BrickSuccess)
                {
                    version = _version.ToString();
                }
            }
            catch (EntryPointNotFoundException)
            {
                returnValue = BrickApiException;
            }

            return returnValue;
        }

        #region Initialization of the "Job" context

        /// <summary>
        /// Wrapper for initlaizing the "Job" context for LANDETRO call stack services
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference"),
         SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters")]
        public uint LMInitJob(out uint job,
                              ref CallbackHandlerStruct callbacks)
        {
            // Defaults are a null license search path and reminder settings 0, forwarded to the
            // four-argument overload.
            return LMInitJob(out job, ref callbacks, (string)null, 0);
        }

        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters"),
         SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference")]
        public uint LMInitJob(out uint job,
                              ref CallbackHandlerStruct callbacks,
                              string licenseSearchPath)
        {
            // Same as the four-argument overload with reminder settings fixed at 0.
            return LMInitJob(out job, ref callbacks, licenseSearchPath, 0);
        }

        /// <summary>
        /// Wrapper for initlaizing the "Job" context for LANDETRO call stack services
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters"),
         SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference")]
        public uint LMInitJob(out uint job,
                              ref CallbackHandlerStruct callbacks,
                              string licenseSearchPath,
                              uint reminderSettings)
        {
            uint returnValue = BrickSuccess;
            // The language argument for the native call comes from GetHostUint, not from
            // currentLanguageId.
            uint currentLanguage = RegistryHelper.GetHostUint();

            string inLine_ReminderSettingsErrorCode;
            // job starts at 0 and is written only by the native call, so it is still 0 if the
            // entry point is missing.
            job = 0;
            // This first string, derived from reminderSettings and the language, is handed to the
            // native call and later serves as the reference for the success check.
            ConfigStore.CallHostWithOutput(
                reminderSettings,
                currentLanguage,
                out inLine_ReminderSettingsErrorCode);
            // The builder starts with the ConfigStore string. The native call receives it, and the
            // check below reads its content after that call.
            StringBuilder Languageinstance28 = new StringBuilder(inLine_ReminderSettingsErrorCode);

            try
            {
                // prodName and versionNum are passed as stored, so they are empty strings when the
                // constructor skipped initialisation.
                returnValue = NativeLicenseApi.LMBrickInitJob(prodName, versionNum, ref job, ref callbacks,
                                                licenseSearchPath, reminderSettings, currentLanguage, Languageinstance28);
            }
            catch (EntryPointNotFoundException)
            {
                returnValue = BrickApiException;
            }
            // The cross-check runs only on success, so native failure codes reach the caller
            // unchanged.
            if (returnValue == BrickSuccess)
            {
                string inLine_ReturnValueErrorCode;
                // The second string depends on the language, the job written by the native call
                // and the return code. It must match the builder ordinally; otherwise the result
                // becomes BrickInvalidLanguageResourceDll even though job already holds a value.
                ConfigStore.CallHostWithThreeInputs(
                    currentLanguage,
                    job,
                    returnValue,
                    out inLine_ReturnValueErrorCode);
                if (string.Compare(inLine_ReturnValueErrorCode, Languageinstance28.ToString(), StringComparison.Ordinal) != 0)
                {
                    returnValue = BrickInvalidLanguageResourceDll;
                }
            }

            return returnValue;
        }


        /// <summary>
        /// Wrapper around fucntionality to free a job context.
        /// </summary>
        public uint LMFreeJob(uint job)
        {
            uint returnValue = BrickSuccess;
            uint currentLanguage = RegistryHelper.GetHostUint();

            string inLine_ReturnValueErrorCode;
            // Here the first string is derived from the job being freed and the language,
            // following the same pattern as LMInitJob.
            ConfigStore.CallHostWithOutputAlt(job, currentLanguage, out inLine_ReturnValueErrorCode);
            StringBuilder Languageinstance28 = new StringBuilder(inLine_ReturnValueErrorCode);

            try
            {
                returnValue = NativeLicenseApi.LMBrickFreeJob(job, currentLanguage, Languageinstance28);
            }
            catch (EntryPointNotFoundException)
            {
                returnValue = BrickApiException;
            }
            if (returnValue == BrickSuccess)
            {
                string inLine_ReturnValueErrorCode0;
                // Unlike LMInitJob, the verification string here is built from the language and
                // return code only, not from the job.
                ConfigStore.CallHostWithOutputB(
                    currentLanguage,
                    returnValue,
                    out inLine_ReturnValueErrorCode0);
                if (string.Compare(inLine_ReturnValueErrorCode0, Languageinstance28.ToString(), StringComparison.Ordinal) != 0)
                {
                    returnValue = BrickInvalidLanguageResourceDll;
                }
            }

            return returnValue;
        }

        #endregion // Initialization of the "Job" context

        /// <summary>
        /// Wrapper around functionality to checkout a feature.
        /// </summary>
        public uint LMCheckoutFeature(uint job, string featureName, string featureVersion)
        {
            // Defaults are count 1 and grouping 16384; the four-argument overload uses the same
            // grouping.
            return LMCheckoutFeature(job, featureName, featureVersion, 1, 16384);
        }

        public uint LMCheckoutFeature(uint job, string featureName, string featureVersion, int count)
        {
            // Only count is taken from the caller; grouping keeps the 16384 default.
            return LMCheckoutFeature(job, featureName, featureVersion, count, 16384);
        }

        /// <summary>
        /// Wrapper around functionality to checkout a feature.
        /// </summary>
        public uint LMCheckoutFeature(uint job, string featureName, string featureVersion, int count, int grouping)
        {
            uint returnValue = BrickSuccess;
            uint currentLanguage = RegistryHelper.GetHostUint();

            string inLine_GroupingErrorCode;
            // Every checkout argument, count and grouping included, feeds the first ConfigStore
            // string, so it differs between calls with different arguments.
            ConfigStore.CallHostWithSevenArgs(job, featureName, featureVersion,
                                         count, grouping, currentLanguage,
                                         out inLine_GroupingErrorCode);
            StringBuilder Languageinstance34 = new StringBuilder(inLine_GroupingErrorCode);

            try
            {
                returnValue = NativeLicenseApi.LMBrickCheckoutFeature(job, featureName, featureVersion, count,
                                                        grouping, currentLanguage, Languageinstance34);
            }
            catch (EntryPointNotFoundException)
            {
                returnValue = BrickApiException;
            }
            if (returnValue == BrickSuccess)
            {
                string inLine_ReturnValueErrorCode;
                // The comparison value depends only on the language and return code. A mismatch
                // turns a successful checkout into BrickInvalidLanguageResourceDll.
                ConfigStore.CallHostWithOutputC(currentLanguage, returnValue,
                                            out inLine_ReturnValueErrorCode);
                if (string.Compare(inLine_ReturnValueErrorCode, Languageinstance34.ToString(), StringComparison.Ordinal)
                    != 0)
                {
                    returnValue = BrickInvalidLanguageResourceDll;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Wrapper around functionality to checkout a floating feature.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference")]
        public uint LMCheckoutFloatingFeature(uint job, string featureName, string featureVersion, uint count,
                                              ref uint totalObtainedCount)
        {
            uint returnValue = BrickSuccess;
            uint currentLanguage = RegistryHelper.GetHostUint();

            string inLine_TotalObtainedCountErrorCode;
            // count goes into the first string, but the obtained total does not, since it isn't
            // known until the native call returns.
            ConfigStore.CallHostWithSixArgs(job, featureName, featureVersion,
                                       count, currentLanguage,
                                       out inLine_TotalObtainedCountErrorCode);
            StringBuilder Languageinstance37 = new StringBuilder(inLine_TotalObtainedCountErrorCode);

            try
            {
                // The native side treats totalObtainedCount as out while the wrapper exposes it as
                // ref. The caller's value survives only when the entry point is missing and the
                // call never runs.
                returnValue = NativeLicenseApi.LMBrickCheckoutFloatingFeature(job, featureName, featureVersion, count,
                                                                out totalObtainedCount, currentLanguage,
                                                                Languageinstance37);
            }
            catch (EntryPointNotFoundException)
            {
                returnValue = BrickApiException;
            }
            if (returnValue == BrickSuccess)
            {
                string inLine_ReturnValueErrorCode;
                // The total written by the native call is part of the second string, which must
                // then match the builder content.
                ConfigStore.CallHostWithFourInputsAlt(
                    currentLanguage, totalObtainedCount, returnValue,
                    out inLine_ReturnValueErrorCode);
                if (string.Compare(inLine_ReturnValueErrorCode, Languageinstance37.ToString(), StringComparison.Ordinal)
                    != 0)
                {
                    returnValue = BrickInvalidLanguageResourceDll;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Wrapper around functionality to checkin a feature.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Checkin"),
         SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Checkin")]
        public uint LMCheckinFeature(uint job, string featureName)
        {
            uint returnValue = BrickSuccess;
            uint currentLanguage = RegistryHelper.GetHostUint();

            string inLine_ReturnValueErrorCode;
            // Job, feature name and language make up the first string for the check-in.
            ConfigStore.CallHostWithFourArgs(job, featureName, currentLanguage, out inLine_ReturnValueErrorCode);
            StringBuilder Languageinstance28 = new StringBuilder(inLine_ReturnValueErrorCode);

            try
            {
                returnValue = NativeLicenseApi.LMBrickCheckinFeature(job, featureName, currentLanguage,
                                                       Languageinstance28);
            }
            catch (EntryPointNotFoundException)
            {
                returnValue = BrickApiException;
            }
            if (returnValue == BrickSuccess)
            {
                string inLine_ReturnValueErrorCode0;
                // On success, a string built from the language and return code must equal the
                // builder text, or the success is downgraded.
                ConfigStore.CallHostPairD(currentLanguage,
                                           returnValue,
                                           out inLine_ReturnValueErrorCode0);
                if (
                    string.Compare(inLine_ReturnValueErrorCode0, Languageinstance28.ToString(), StringComparison.Ordinal) !=
                    0)
                {
                    returnValue = BrickInvalidLanguageResourceDll;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Wrapper around functionality to retrieve feature info for a specific feature
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference")]
        public uint LMGetFeatureInfo(uint job, string featureName,
                                     ref FeatureInfo featureInfo)
        {
            uint returnValue = BrickSuccess;
            uint currentLanguage = RegistryHelper.GetHostUint();

            string inLine_ReturnValueErrorCode;
            ConfigStore.CallHostFourArgsAlt(
                job, featureName,
                currentLanguage,
                out inLine_ReturnValueErrorCode);
            StringBuilder Languageinstance28 = new StringBuilder(inLine_ReturnValueErrorCode);

            try
            {
                // featureInfo goes by ref, so the native call fills the caller's struct in place.
                // The wrapper does not reset it when the call fails.
                returnValue = NativeLicenseApi.LMBrickGetFeatureInfo(job, featureName, ref featureInfo,
                                                       currentLanguage, Languageinstance28);
            }
            catch (EntryPointNotFoundException)
            {
                returnValue = BrickApiException;
            }
            if (returnValue == BrickSuccess)
            {
                string inLine_ReturnValueErrorCode0;
                ConfigStore.CallHostPairE(currentLanguage,
                                              returnValue,
                                              out inLine_ReturnValueErrorCode0);
                if (string.Compare(inLine_ReturnValueErrorCode0, Languageinstance28.ToString(), StringComparison.Ordinal) !=
                    0)
                {
                    returnValue = BrickInvalidLanguageResourceDll;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Wrapper around functionality to determine if a feature is available for checkout
        /// </summary>
        public uint LMCheckFeatureAvailability(uint job, string featureName, string featureVersion)
        {
            uint returnValue = BrickSuccess;
            uint currentLanguage = RegistryHelper.GetHostUint();

            string inLine_ReturnValueErrorCode;
            // Job, feature name, version and language make up the first string, as in the other
            // feature wrappers.
            ConfigStore.CallHostFiveArgs(job, featureName, featureVersion,
                                            currentLanguage, out inLine_ReturnValueErrorCode);
            StringBuilder Languageinstance32 = new StringBuilder(inLine_ReturnValueErrorCode);

            try
            {
                returnValue = NativeLicenseApi.LMBrickCheckFeatureAvailability(job, featureName, featureVersion,
                                                                 currentLanguage, Languageinstance32);
            }
            catch (EntryPointNotFoundException)
            {
                returnValue = BrickApiException;
            }
            if (returnValue == BrickSuccess)
            {
                string inLine_ReturnValueErrorCode0;
                ConfigStore.CallHostPairF(currentLanguage,
                                                returnValue,
                                                out inLine_ReturnValueErrorCode0);
                if (string.Compare(inLine_ReturnValueErrorCode0, Languageinstance32.ToString(), StringComparison.Ordinal) !=
                    0)
                {
                    returnValue = BrickInvalidLanguageResourceDll;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Wrapper around functionality to return a full list of feature info for all features in a license
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference")]
        public uint LMGetFeatureList(uint job, ref FeatureInfo[] featureInfoList, ref uint listLength)
        {
            uint returnValue = BrickSuccess;
            uint currentLanguage = RegistryHelper.GetHostUint();

            string inLine_ReturnValueErrorCode;
            ConfigStore.CallHostPairG(
                job,
                currentLanguage,
                out inLine_ReturnValueErrorCode);
            StringBuilder Languageinstance27 = new StringBuilder(inLine_ReturnValueErrorCode);

            try
            {
                // The array reference is forwarded as given: the wrapper neither allocates nor
                // replaces it, and listLength goes by ref to the native call.
                returnValue = NativeLicenseApi.LMBrickGetFeatureList(job, featureInfoList, ref listLength,
                                                       currentLanguage, Languageinstance27);
            }
            catch (EntryPointNotFoundException)
            {
                returnValue = BrickApiException;
            }
            if (returnValue == BrickSuccess)
            {
                string inLine_ReturnValueErrorCode0;
                ConfigStore.CallHostPairH(currentLanguage,
                                               returnValue,
                                               out inLine_ReturnValueErrorCode0);
                if (string.Compare(inLine_ReturnValueErrorCode0, Languageinstance27.ToString(), StringComparison.Ordinal) !=
                    0)
                {
                    returnValue = BrickInvalidLanguageResourceDll;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Wrapper around functionality to set a job attribute.
        /// </summary>
        [SuppressMessage("Microsoft.Design",
                         "CA1045:DoNotPassTypesByReference")]
        public uint LMSetJobAttribute(uint job,
                                      int attribute,
                                      byte[] attributeValue)
        {
            uint returnValue = BrickSuccess;
            uint currentLanguage = RegistryHelper.GetHostUint();

            string inLine_ReturnValueErrorCode;
            // The raw attribute bytes also feed the first ConfigStore string, together with the
            // job, attribute number and language.
            ConfigStore.CallHostWithBytes(
                job,
                attribute,
                attributeValue,
                currentLanguage,
                out inLine_ReturnValueErrorCode);
            StringBuilder Languageinstance28 = new StringBuilder(inLine_ReturnValueErrorCode);

            try
            {
                returnValue = NativeLicenseApi.LMBrickSetJobAttribute(job,
                                                        attribute, attributeValue,
                                                        currentLanguage,
                                                        Languageinstance28);
            }
            catch (EntryPointNotFoundException)
            {
                returnValue = BrickApiException;
            }
            if (returnValue == BrickSuccess)
            {
                string inLine_ReturnValueErrorCode0;
                ConfigStore.CallHostPairI(currentLanguage,
                                                returnValue,
                                                out inLine_ReturnValueErrorCode0);
                if (string.Compare(inLine_ReturnValueErrorCode0, Languageinstance28.ToString(), StringComparison.Ordinal) !=
                    0)
                {
                    returnValue = BrickInvalidLanguageResourceDll;
                }
            }

            return returnValue;
        }

        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference")]
        public uint LMGetJobAttribute(uint job, int attribute,
                                      ref int attributeValue)
        {
            uint returnValue = BrickSuccess;
            uint currentLanguage = RegistryHelper.GetHostUint();

            string inLine_ReturnValueErrorCode;
            ConfigStore.CallHostWithIntArg(
                job, attribute,
                currentLanguage,
                out inLine_ReturnValueErrorCode);
            StringBuilder Languageinstance29 = new StringBuilder(inLine_ReturnValueErrorCode);
            // Four bytes of unmanaged memory receive the native int. They are read only on success
            // and released in the finally block, even if a ConfigStore call throws.
            IntPtr refVariableAttributeValue = Marshal.AllocHGlobal(4);

            try
            {
                try
                {
                    returnValue = NativeLicenseApi.LMBrickGetJobAttribute(job, attribute, refVariableAttributeValue,
                                                            currentLanguage, Languageinstance29);
                }
                catch (EntryPointNotFoundException)
                {
                    returnValue = BrickApiException;
                }
                if (returnValue == BrickSuccess)
                {
                    // Read before the cross-check, so attributeValue is updated even when the
                    // check then reports BrickInvalidLanguageResourceDll.
                    attributeValue = Marshal.ReadInt32(refVariableAttributeValue);
                    string inLine_ReturnValueErrorCode_0_1;
                    ConfigStore.CallHostPairJ(currentLanguage, returnValue, out inLine_ReturnValueErrorCode_0_1);
                    if (string.Compare(inLine_ReturnValueErrorCode_0_1, Languageinstance29.ToString(), StringComparison.Ordinal)
                        != 0)
                    {
                        returnValue = BrickInvalidLanguageResourceDll;
                    }
                }
            }
            finally
            {
                Marshal.FreeHGlobal(refVariableAttributeValue);
            }

            return returnValue;
        }

        /// <summary>
        /// Wrapper around functionality to get the reminder information of a job.
        /// </summary>
        [SuppressMessage("Microsoft.Design",
                         "CA1045:DoNotPassTypesByReference")]
        public uint LMGetReminderInfo(uint job,
                                      ref uint reminderValue)
        {
            // Unlike the job wrappers above, this one makes no language or ConfigStore check. Only
            // a missing entry point is translated.
            uint returnValue = BrickSuccess;

            try
            {
                returnValue = NativeLicenseApi.LMBrickGetReminderInfo(job,
                                                        ref reminderValue);
            }
            catch (EntryPointNotFoundException)
            {
                returnValue = BrickApiException;
            }

            return returnValue;
        }

        /// <summary>
        /// Wrapper around functionality to activate a trial license.
        /// </summary>
        public uint LMActivateTrialLicense(uint job)
        {
            // Forwards the job alone; there is no language argument and no cross-check, and the
            // native code is returned as is.
            uint returnValue = BrickSuccess;

            try
            {
                returnValue = NativeLicenseApi.LMBrickActivateTrialLicense(job);
            }
            catch (EntryPointNotFoundException)
            {
                returnValue = BrickApiException;
            }

            return returnValue;
        }

        /// <summary>
        /// Wrapper around function to determine whether the product runs on a recognized virtual machine.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "LMIs")]
        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference")]
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "LMIs")]
        public uint LMIsRecognizedVM(uint job, ref bool isVM, ref EnumHypervisorType hypervisorType)
        {
            uint returnValue = BrickSuccess;
            uint currentLanguage = RegistryHelper.GetHostUint();

            string inLine_ReturnValueErrorCode;
            ConfigStore.CallHostPairK(job, currentLanguage, out inLine_ReturnValueErrorCode);
            StringBuilder Languageinstance27 = new StringBuilder(inLine_ReturnValueErrorCode);

            try
            {
                // isVM and hypervisorType are out parameters on the native side. isVM then feeds
                // the second ConfigStore string along with the return code.
                returnValue = NativeLicenseApi.LMBrickIsRecognizedVM(job, out isVM, out hypervisorType,
                                                       currentLanguage, Languageinstance27);
            }
            catch (EntryPointNotFoundException)
            {
                returnValue = BrickApiException;
            }
            if (returnValue == BrickSuccess)
            {
                string inLine_ReturnValueErrorCode0;
                ConfigStore.CallHostWithBoolArg(currentLanguage, isVM,
                                                 returnValue,
                                                 out inLine_ReturnValueErrorCode0);
                if (string.Compare(inLine_ReturnValueErrorCode0, Languageinstance27.ToString(), StringComparison.Ordinal) !=
                    0)
                {
                    returnValue = BrickInvalidLanguageResourceDll;
                }
            }

            return returnValue;
        }

        public uint LMLaunchLicenseManager(uint job, string commandLineParameters)
        {
            // No exit handler is registered; null is forwarded to the three-argument overload.
            return LMLaunchLicenseManager(job, commandLineParameters, null);
        }

        public uint LMLaunchLicenseManager(uint job, string commandLineParameters,
                                           LMLicenseManagerExitHandler licenseManagerExitHandler)
        {
            // The language passed here is currentLanguageId, the loaded resource DLL's language,
            // unlike the job wrappers, which use GetHostUint.
            uint returnValue = BrickSuccess;

            try
            {
                returnValue = NativeLicenseApi.LMBrickLaunchLicenseManager(job, commandLineParameters,
                                                             currentLanguageId,
                                                             licenseManagerExitHandler);
            }
            catch (EntryPointNotFoundException)
            {
                returnValue = BrickApiException;
            }

            return returnValue;
        }

        /// <summary>
        /// wrapper around functionality to get the license search path for the specified search path type.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters")]
        public bool LMGetLicenseSearchPath(EnumSearchPathType searchPathType, out string licenseSearchPath)
        {
            bool returnValue = true;
            string LMProductsFilePath = string.Empty;

            // Builds the registry key path "LANDETRO\products.fil".
            string fullFilePath =
                String.Format(CultureInfo.InvariantCulture, "{0}\\{1}.{2}", "LANDETRO",
                              "products", "fil");
            // LicenseServers and DonglePaths read different value names from the same key in the
            // 32-bit registry view. Any other enum value returns false with an empty path.
            if (searchPathType == EnumSearchPathType.LicenseServers)
            {
                returnValue = RegistryHelper.TryReadRegistryString(fullFilePath,
                                                                  "SELICPRODSINSTALLDIR",
                                                                  out LMProductsFilePath,
                                                                  RegistryHelper.RegistryViewFlags.KEY_WOW64_32KEY);
            }
            else if (searchPathType == EnumSearchPathType.DonglePaths)
            {
                returnValue = RegistryHelper.TryReadRegistryString(fullFilePath,
                                                                  "SELDONGLEPRODSINSTALLDIR",
                                                                  out LMProductsFilePath,
                                                                  RegistryHelper.RegistryViewFlags.KEY_WOW64_32KEY);
            }
            else
            {
                returnValue = false;
            }
            // Whatever the registry read placed in LMProductsFilePath, or the empty default, is
            // handed back even when returnValue is false.
            licenseSearchPath = LMProductsFilePath;
            return returnValue;
        }

        /// <summary>
        /// wrapper around functionality to get a vendor string attribute.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters"),
         SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames")]
        public bool LMGetVendorStringAttributeValueString(string vendorString, string attributeName, out string attributeValue)
        {
            bool returnValue = true;
            attributeValue = string.Empty;
            // 128-character buffer; its text reaches attributeValue only when the native call
            // returns true.
            StringBuilder _attributeValue = new StringBuilder(128);

            // A null or empty vendorString or attributeName returns false without calling the
            // native library.
            if (!String.IsNullOrEmpty(vendorString) &&
                !String.IsNullOrEmpty(attributeName))
            {
                try
                {
                    returnValue = NativeLicenseApi.LMBrickGetVendorStringAttributeValueString(vendorString, attributeName, _attributeValue);
                }
                catch (EntryPointNotFoundException)
                {
                    returnValue = false;
                }
            }
            else
            {
                returnValue = false;
            }
            if (returnValue)
            {
                attributeValue = _attributeValue.ToString();
            }

            return returnValue;
        }

        /// <summary>
        /// Wrapper function to retrieve customer email from the registry
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters")]
        public bool LMGetCustomerEmailFromRegistry(out string customerEmail)
        {
            // Always returns true, whatever ReadCurrentUserValue returns.
            bool returnValue = true;
            customerEmail = ConfigStore.ReadCurrentUserValue();
            return returnValue;
        }

        /// <summary>
        /// Sets the customer email in the Registry.
        /// </summary>
        public bool LMSetCustomerEmailInRegistry(string customerEmail)
        {
            bool returnValue = true;

            // A null or empty address returns false without writing anything.
            if (!String.IsNullOrEmpty(customerEmail))
            {
                // The result of WriteCurrentUserValue with the e-mail becomes the return value.
                returnValue = ConfigStore.WriteCurrentUserValue(customerEmail);
            }
            else
            {
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// Loads the language specific resource Dll for this product and specified language
        /// </summary>
        /// <param name="languageId">Language id to use when loading the language resource DLL.</param>
        private bool LoadLanguageResourceDll(uint languageId)
        {
            // Path layout is <assembly directory>\<two-letter
            // language>\LANDETROLanguageResources.dll.
            bool returnValue = false;
            // The product's resource root comes from the stored name and version, so it depends on
            // the constructor having set them.
            string productLanguagePath = RegistryHelper.ResolveExecutablePath(prodName,
                                                                          versionNum);
            string langName = RegistryHelper.GetTwoLetterLanguage(languageId);
            string languageDllPath = Path.Combine(Path.Combine(productLanguagePath, langName),
                                                  "LANDETROLanguageResources.dll");
            // Check to see if the file exists; if not, fall back to American English
            if (File.Exists(languageDllPath))
            {
                // Load the native DLL as a data file.
                this.languageResourceDllPtr = NativeLicenseApi.LMBrickLoadLibraryEx(languageDllPath, IntPtr.Zero, LoadLibraryAsDatafile);
                // Records the requested language only when its own directory held the DLL and it loaded.
                if (this.languageResourceDllPtr != IntPtr.Zero)
                {
                    this.currentLanguageId = languageId;
                    returnValue = true;
                }
            }
            else
            {
                // If it fails, load the American English Dll (if not already done)
                if (langName != ResourceUtilities.USLanguageDir)
                {
                    // Use the US English language directory to load the resource DLL
                    langName = ResourceUtilities.USLanguageDir;
                    languageDllPath = Path.Combine(Path.Combine(productLanguagePath, langName),
                                                   "LANDETROLanguageResources.dll");

                    if (File.Exists(languageDllPath))
                    {
                        this.languageResourceDllPtr = NativeLicenseApi.LMBrickLoadLibraryEx(languageDllPath, IntPtr.Zero, LoadLibraryAsDatafile);
                        if (this.languageResourceDllPtr != IntPtr.Zero)
                        {
                            // Records 1033 rather than the requested ID, so LMGetLanguage and
                            // LMLaunchLicenseManager report the language actually loaded.
                            this.currentLanguageId = LanguageUSA;
                            returnValue = true;
                        }
                    }
                }
            }

            // False when neither file exists or the load fails. currentLanguageId is then left as
            // it was, and so is the handle unless a load failed.
            return returnValue;
        }

        /// <summary>
        /// Frees the currently loaded language resource Dll and loads the specified one
        /// </summary>
        public bool LMSetLanguage(uint languageId)
        {
            bool returnValue = false;
            // Requesting the current ID returns true at once without reloading, even if no
            // resource DLL is loaded at that moment.
            if (languageId != currentLanguageId)
            {
                // Free the existing language resource Dll
                if (languageResourceDllPtr != IntPtr.Zero &&
                    NativeLicenseApi.LMBrickFreeLibrary(languageResourceDllPtr))
                {
                    // Clear it so that LoadLanguageResourceDll will actually do something
                    languageResourceDllPtr = IntPtr.Zero;
                }

                // Load the new language resource Dll
                if (LoadLanguageResourceDll(languageId))
                {
                    // Reached only when the new DLL or its US fallback loaded. Otherwise false is
                    // returned; if the old handle was freed, no resource DLL remains loaded and
                    // currentLanguageId keeps the previous ID.
                    returnValue = true;
                }
            }
            else
            {
                returnValue = true;
            }
            return returnValue;
        }

        /// <summary>
        /// Returns the language of the currently loaded language resource dll.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters")]
        public bool LMGetLanguage(out uint languageId)
        {
            bool returnValue = true;
            // Always true. Before any successful load this reports 1033, the field's initial
            // value.
            languageId = currentLanguageId;
            return returnValue;
        }

        /// <summary>
        /// Wrapper function for call to retrieve an error message.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters")]
        public bool LMGetErrorMessage(uint errorCode, out string errorHeadline, out string errorReason)
        {
            bool returnValue = false;
            errorHeadline = string.Empty;
            errorReason = string.Empty;

            StringBuilder _errorHeadline = new StringBuilder(1024);
            StringBuilder _errorReason = new StringBuilder(1024);

            // Without a loaded resource DLL the method returns false and both outputs stay empty.
            if (languageResourceDllPtr != IntPtr.Zero)
            {
                // Headline string ID chosen by error code range. Codes outside every listed range,
                // including those below 0x80000001, keep 0x8000.
                int dwHeadlineID = 0x8000;
                if (errorCode >= 0x80000001 &&
                    errorCode < 0x80000100)
                {
                    dwHeadlineID = 0x8000;
                }
                else if ((errorCode >= 0x80000100 &&
                     errorCode < 0x80000200) ||
                    (errorCode >= 0x80000500 &&
                     errorCode < 0x80000700))
                {
                    // Two separate ranges share this headline: 0x80000100–0x800001FF and
                    // 0x80000500–0x800006FF. For example, 0x80000550 gets 0x8001.
                    dwHeadlineID = 0x8001;
                }
                else if (errorCode >= 0x80000200 &&
                         errorCode < 0x80000300)
                {
                    dwHeadlineID = 0x8002;
                }
                else if (errorCode >= 0x80000300 &&
                         errorCode < 0x80000500)
                {
                    dwHeadlineID = 0x8003;
                }
                else if (errorCode >= 0x80000700 &&
                         errorCode < 0x80000800)
                {
                    dwHeadlineID = 0x8004;
                }
                else if (errorCode >= 0x80000800 &&
                         errorCode < 0x80000900)
                {
                    dwHeadlineID = 0x8005;
                }
                else if (errorCode >= 0x80000900 &&
                         errorCode <= 0x80000A00)
                {
                    // This upper bound is inclusive, so 0x80000A00 itself maps to 0x8006 while
                    // 0x80000A01 falls to the default 0x8000.
                    dwHeadlineID = 0x8006;
                }
                else
                {
                    dwHeadlineID = 0x8000;
                }
                // Load the headline and reason
                if (NativeLicenseApi.LMBrickLoadString(languageResourceDllPtr, dwHeadlineID, _errorHeadline, 1024) &&
                    NativeLicenseApi.LMBrickLoadString(languageResourceDllPtr, (int)errorCode & 0xFFFF, _errorReason, 1024))
                {
                    // Both loads must succeed. The reason ID is the low 16 bits of the code: for
                    // example, 0x80000203 loads reason string 0x0203 under headline 0x8002.
                    errorHeadline = _errorHeadline.ToString();
                    errorReason = _errorReason.ToString();
                    returnValue = true;
                }
            }
            if (returnValue)
            {
                // The uppercase hex code is appended after two "\n\r" pairs only when both strings
                // loaded. For example, 0x80000203 yields "...\n\r\n\rError code: 80000203".
                errorReason = errorReason + string.Format(CultureInfo.InvariantCulture,
                                                          "\n\r\n\rError code: {0}",
                                                          errorCode.ToString("X", CultureInfo.InvariantCulture));
            }
            return returnValue;
        }

        /// <summary>
        /// Wrapper function for call to retrieve resource text.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters")]
        public bool LMGetResourceText(uint resourceId, out string resourceText)
        {
            bool returnValue = false;
            resourceText = string.Empty;

            // 1024-character buffer, the same size passed as the limit to LMBrickLoadString.
            StringBuilder localResourceText = new StringBuilder(1024);
            // Load the language-specific string, optionally inserting the resource id
            if (languageResourceDllPtr != IntPtr.Zero &&
                NativeLicenseApi.LMBrickLoadString(languageResourceDllPtr, (int)resourceId, localResourceText, 1024))
            {
                resourceText = localResourceText.ToString();

                // IDs 6000 through 30000 inclusive have every "%1" replaced by the ID itself;
                // other IDs are returned verbatim. For example, ID 6005 with text "code %1"
                // becomes "code 6005".
                if (resourceId >= 6000 && resourceId <= 30000)
                {
                    resourceText = resourceText.Replace("%1", resourceId.ToString(CultureInfo.InvariantCulture));
                }
                returnValue = true;
            }
            return returnValue;
        }

        /// <summary>
        /// Retrieves the current Software Licensing Portal URI.
        /// </summary>
        [SuppressMessage("Microsoft.CodeQuality.Analyzers", "CA1054:ChangeTypeOfParameterFromStringToUri"),
         SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference"),
         SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly"),
         SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly")]
        public bool LMGetSwLicPortalUri(ref string uri, EnumSwLicUriType uriType)
        {
            bool returnValue = true;
            uri = string.Empty;
            // 255-character buffer matching the capacity argument; uri stays empty unless the
            // native call returns true.
            StringBuilder uriValue = new StringBuilder(255);
            try
            {
                returnValue = NativeLicenseApi.LMBrickGetSwLicPortalUri(uriValue, 255, uriType);
            }
            catch (EntryPointNotFoundException)
            {
                returnValue = false;
            }
            if (returnValue)
            {
                uri = uriValue.ToString();
            }

            return returnValue;
        }

        [SuppressMessage("Microsoft.CodeQuality.Analyzers", "CA1054:ChangeTypeOfParameterFromStringToUri"),
         SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference")]
        public bool LMGetJonasServicesUri(ref string uri)
        {
            bool returnValue = true;
            uri = string.Empty;
            // Same buffer size and success rule as LMGetSwLicPortalUri, but without a URI type
            // argument.
            StringBuilder uriValue = new StringBuilder(255);
            try
            {
                returnValue = NativeLicenseApi.LMBrickGetJonasServicesUri(uriValue, 255);
            }
            catch (EntryPointNotFoundException)
            {
                returnValue = false;
            }
            if (returnValue)
            {
                uri = uriValue.ToString();
            }

            return returnValue;
        }

        /// <summary>
        /// Wrapper function for call to get the current connection timeout window
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference")]
        public uint LMGetCheckConnectivityTimeout(ref uint timeout)
        {
            uint returnValue = BrickSuccess;

            try
            {
                // timeout goes by ref to the native call and is left as given if the entry point
                // is missing.
                returnValue = NativeLicenseApi.LMBrickGetCheckConnectivityTimeout(ref timeout);
            }
            catch (EntryPointNotFoundException)
            {
                returnValue = BrickApiException;
            }
            return returnValue;
        }

        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "LMIs"),
         SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "LMIs")]
        public bool LMIsValidEmailAddress(string emailAddress)
        {
            bool returnValue = false;
            try
            {
                // The address is forwarded as is, with no null or empty check in this wrapper. A
                // missing entry point counts as invalid.
                returnValue = NativeLicenseApi.LMBrickIsValidEmailAddress(emailAddress);
            }
            catch (EntryPointNotFoundException)
            {
                returnValue = false;
            }
            return returnValue;
        }

        #endregion //LANDETRO Brick Wrappers
    }
}
