// Stand-in for the native licence library that LMBrickWrapper calls. The real library can't be had here,
// so every entry point refuses: a non-zero code, false, or no handle. No key, setting or date changes that.
using System;
using System.Text;
using LMBrickDotNetWrapper;

static class NativeLicenseApi
{
	/// <summary>
	/// The code every job and feature call returns: no licence.
	/// </summary>
	internal const uint NotLicensed = 0x80000101;

	internal static uint LMBrickGetBrickVersion(StringBuilder version) { return NotLicensed; }

	internal static uint LMBrickInitJob(string productName, string versionNumber, ref uint job, ref CallbackHandlerStruct callbacks, string licenseSearchPath, uint reminderSettings, uint language, StringBuilder check) { return NotLicensed; }

	internal static uint LMBrickFreeJob(uint job, uint language, StringBuilder check) { return NotLicensed; }

	internal static uint LMBrickCheckoutFeature(uint job, string featureName, string featureVersion, int count, int grouping, uint language, StringBuilder check) { return NotLicensed; }

	internal static uint LMBrickCheckoutFloatingFeature(uint job, string featureName, string featureVersion, uint count, out uint totalObtainedCount, uint language, StringBuilder check)
	{
		totalObtainedCount = 0;
		return NotLicensed;
	}

	internal static uint LMBrickCheckinFeature(uint job, string featureName, uint language, StringBuilder check) { return NotLicensed; }

	internal static uint LMBrickGetFeatureInfo(uint job, string featureName, ref FeatureInfo featureInfo, uint language, StringBuilder check) { return NotLicensed; }

	internal static uint LMBrickCheckFeatureAvailability(uint job, string featureName, string featureVersion, uint language, StringBuilder check) { return NotLicensed; }

	internal static uint LMBrickGetFeatureList(uint job, FeatureInfo[] featureInfoList, ref uint listLength, uint language, StringBuilder check) { return NotLicensed; }

	internal static uint LMBrickSetJobAttribute(uint job, int attribute, byte[] attributeValue, uint language, StringBuilder check) { return NotLicensed; }

	internal static uint LMBrickGetJobAttribute(uint job, int attribute, IntPtr attributeValue, uint language, StringBuilder check) { return NotLicensed; }

	internal static uint LMBrickGetReminderInfo(uint job, ref uint reminderValue) { return NotLicensed; }

	internal static uint LMBrickActivateTrialLicense(uint job) { return NotLicensed; }

	internal static uint LMBrickIsRecognizedVM(uint job, out bool isVM, out EnumHypervisorType hypervisorType, uint language, StringBuilder check)
	{
		isVM = false;
		hypervisorType = default(EnumHypervisorType);
		return NotLicensed;
	}

	internal static uint LMBrickLaunchLicenseManager(uint job, string commandLineParameters, uint language, LMLicenseManagerExitHandler exitHandler) { return NotLicensed; }

	internal static uint LMBrickGetCheckConnectivityTimeout(ref uint timeout) { return NotLicensed; }

	internal static bool LMBrickGetVendorStringAttributeValueString(string vendorString, string attributeName, StringBuilder attributeValue) { return false; }

	internal static bool LMBrickGetSwLicPortalUri(StringBuilder uri, int size, EnumSwLicUriType uriType) { return false; }

	internal static bool LMBrickGetJonasServicesUri(StringBuilder uri, int size) { return false; }

	internal static bool LMBrickIsValidEmailAddress(string emailAddress) { return false; }

	internal static IntPtr LMBrickLoadLibraryEx(string fileName, IntPtr file, uint flags) { return IntPtr.Zero; }

	internal static bool LMBrickFreeLibrary(IntPtr module) { return false; }

	internal static bool LMBrickLoadString(IntPtr module, int id, StringBuilder text, int size) { return false; }
}
