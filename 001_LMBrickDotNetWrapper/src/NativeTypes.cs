using System;
using System.Runtime.InteropServices;

partial class RegistryHelper
{
	/// <summary>
	/// The registry view flags that are or'ed into the access mask of RegOpenKeyEx.
	/// </summary>
	internal enum RegistryViewFlags
	{
		KEY_WOW64_64KEY = 0x100,
		KEY_WOW64_32KEY = 0x200
	}
}

/// <summary>
/// How the memory of an UnmanagedBuffer was allocated: ConvertToGlobalHeapUni by AllocHGlobal, ConvertToPStrUni by AllocCoTaskMem.
/// </summary>
enum AllocKind
{
	ConvertToGlobalHeapUni,
	ConvertToPStrUni
}

/// <summary>
/// The directory names of the language resource DLLs.
/// </summary>
static class ResourceUtilities
{
	/// <summary>
	/// The two-letter language directory of US English (1033).
	/// </summary>
	internal const string USLanguageDir = "en";
}

/// <summary>
/// The set of callbacks held by a CallbackEntry.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct HandlerSet
{
}

/// <summary>
/// The file to be verified, in the layout of WINTRUST_FILE_INFO. The path and the known subject are held in native memory until Dispose.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct ManagedStructure : IDisposable
{
	public uint size;

	public IntPtr filePath;

	public IntPtr fileHandle;

	public IntPtr knownSubject;

	public ManagedStructure(string fileName, Guid subject)
	{
		size = (uint)Marshal.SizeOf(typeof(ManagedStructure));
		filePath = Marshal.StringToCoTaskMemUni(fileName);
		fileHandle = IntPtr.Zero;
		knownSubject = IntPtr.Zero;
		if (subject != Guid.Empty)
		{
			knownSubject = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(Guid)));
			Marshal.StructureToPtr(subject, knownSubject, false);
		}
	}

	public void Dispose()
	{
		Marshal.FreeCoTaskMem(filePath);
		filePath = IntPtr.Zero;
		Marshal.FreeCoTaskMem(knownSubject);
		knownSubject = IntPtr.Zero;
	}
}

/// <summary>
/// WINTRUST_DATA's dwUIChoice.
/// </summary>
internal enum ProtectionFlags : uint
{
	QLM_LICENSE_LOCATION_DEFAULT = 2
}

/// <summary>
/// WINTRUST_DATA's fdwRevocationChecks: WTD_REVOKE_NONE and WTD_REVOKE_WHOLECHAIN.
/// </summary>
internal enum HandleMode : uint
{
	QLM_V3 = 0,
	All = 1
}

/// <summary>
/// WINTRUST_DATA's dwUnionChoice: WTD_CHOICE_FILE.
/// </summary>
internal enum OwnershipKind : uint
{
	QLM_WIDE = 1
}

/// <summary>
/// WINTRUST_DATA's dwStateAction: WTD_STATEACTION_IGNORE.
/// </summary>
internal enum FormatKind : uint
{
	QLM_NO_OPTION_DLG = 0
}

/// <summary>
/// WINTRUST_DATA's dwProvFlags: WTD_REVOCATION_CHECK_CHAIN_EXCLUDE_ROOT and WTD_CACHE_ONLY_URL_RETRIEVAL.
/// </summary>
[Flags]
internal enum AccessMask : uint
{
	QLM_PARAM_AUTO = 0x80,
	CacheOnlyUrlRetrieval = 0x1000
}

/// <summary>
/// WINTRUST_DATA's dwUIContext: WTD_UICONTEXT_EXECUTE.
/// </summary>
internal enum OptionFlags : uint
{
	QLM_RESULTS_DEFAULT = 0
}
