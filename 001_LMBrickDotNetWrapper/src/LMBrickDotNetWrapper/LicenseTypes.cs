using System;
using System.Runtime.InteropServices;

namespace LMBrickDotNetWrapper
{
    /// <summary>
    /// The kind of licence a feature was granted from, as the licence library reports it in FeatureInfo.
    /// </summary>
    public enum EnumLicenseType
    {
    }

    /// <summary>
    /// The status code of the Authenticode verification, as GetTrustResult returns it.
    /// </summary>
    public enum TrustResults : uint
    {
    }

    /// <summary>
    /// The callbacks handed to the licence library when a job is initialized.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CallbackHandlerStruct
    {
    }

    /// <summary>
    /// The hypervisor that LMIsRecognizedVM reports.
    /// </summary>
    public enum EnumHypervisorType
    {
    }

    /// <summary>
    /// The licence search path that LMGetLicenseSearchPath reads.
    /// </summary>
    public enum EnumSearchPathType
    {
        LicenseServers,
        DonglePaths
    }

    /// <summary>
    /// The Software Licensing Portal URI that LMGetSwLicPortalUri reads.
    /// </summary>
    public enum EnumSwLicUriType
    {
    }

    /// <summary>
    /// Called by the licence library when the licence manager it launched exits.
    /// </summary>
    public delegate void LMLicenseManagerExitHandler(uint exitCode);
}
