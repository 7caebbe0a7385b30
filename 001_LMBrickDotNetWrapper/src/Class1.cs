/*
 * Reads and writes string and unsigned values in the Windows registry, builds product key paths
 * from resource-string lookups, and falls back to temp-folder or assembly-relative paths when a
 * value is missing. Local-machine reads of the 32-bit view from a 64-bit process go through direct
 * Advapi32 calls; every other read uses the managed RegistryKey API. ConfigStore adds registry
 * writes, one per-user setting, and a family of methods. Each of those methods packs its arguments
 * into an object array, hands it to a ScriptEngine, and reads the string result back from the
 * array's last slot. UnmanagedBuffer and NativeStruct each own a block of unmanaged memory that
 * they free on Dispose.
 */
using System;

using System.IO;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Reflection;
using System.ComponentModel;

using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Security.Policy;
using System.Security.Permissions;
using System.Security.Principal;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Text;
using System.Net;
using System.Net.Security;
using System.Net.Mail;

internal partial class RegistryHelper
{
	/// <summary>
	/// The Win32 predefined HKEY_LOCAL_MACHINE handle value, passed straight to RegOpenKeyEx by
	/// QueryRegistryValue.
	/// </summary>
	internal static UIntPtr HKeyLocalMachine = new UIntPtr(0x80000002);

	/// <summary>
	/// The returned object is unboxed with (uint), so the call must yield a boxed uint exactly; a
	/// boxed int or any other type throws InvalidCastException.
	/// </summary>
	internal static uint GetBuildNumber()
	{
		return (uint)NativeBridge.qw().tv(NativeBridge.qx(), "?fgJ6kND$k", (object[])null);
	}

	/// <summary>
	/// The (string) cast lets a null result through as null, but throws InvalidCastException for
	/// any non-string result.
	/// </summary>
	internal static string GetStringValue(string value)
	{
		object[] args = new object[] { value };
		return (string)NativeBridge.qw().tv(NativeBridge.qx(), "", args);
	}

	internal static uint GetUintValue(uint value)
	{
		object[] args = new object[] { value };
		return (uint)NativeBridge.qw().tv(NativeBridge.qx(), "", args);
	}

	internal static uint GetNativeUintValue(uint value)
	{
		object[] args = new object[] { value };
		return (uint)NativeBridge.qw().tv(NativeBridge.qx(), "", args);
	}

	/// <summary>
	/// Always reads under HKEY_LOCAL_MACHINE. A Registry64 view never takes the native path in
	/// TryReadRegistryString, so it reads through the managed key in the process's default view.
	/// </summary>
	internal static bool TryGetRegistryString(string keyPath, string valueName, out string value, RegistryViewFlags view)
	{
		string readValue = string.Empty;
		bool found = TryReadRegistryString(keyPath, valueName, out readValue, Registry.LocalMachine, view);
		value = readValue;
		return found;
	}

	/// <summary>
	/// Returns true only when the value exists; value starts as string.Empty, so a miss on the
	/// managed path leaves it empty.
	/// </summary>
	internal static bool TryReadRegistryString(string keyPath, string valueName, out string value, RegistryKey registryLocation, RegistryViewFlags view)
	{
		bool found = false;
		value = string.Empty;
		// The native branch runs only for a 64-bit process reading the local machine's 32-bit
		// view; every other combination of size, hive and view uses the managed branch.
		if (IntPtr.Size == 8 && registryLocation == Registry.LocalMachine && view == RegistryViewFlags.Registry32)
		{
			// On a miss this assigns null, not string.Empty, so callers on this path can receive
			// null together with false.
			value = ReadRegistryValue(keyPath, valueName);
			if (value != null)
			{
				found = true;
			}
		}
		else
		{
			// Opened read-only; a missing key gives null and the method returns false with an
			// empty value.
			RegistryKey subKey = registryLocation.OpenSubKey(keyPath, false);
			if (subKey != null)
			{
				object registryReturn = subKey.GetValue(valueName);
				// The key is closed before the value is converted, so ToString works on the
				// already fetched object and never touches the key.
				subKey.Close();
				if (registryReturn != null)
				{
					value = registryReturn.ToString();
					found = true;
				}
			}
		}
		return found;
	}

	/// <summary>
	/// Never throws on bad data: a missing key, missing value or unconvertible value all return
	/// defaultValue.
	/// </summary>
	internal static uint ReadRegistryUInt(string key, string name, uint defaultValue, RegistryKey registryLocation)
	{
		uint tempReturnValue = (uint)defaultValue;
		object registryReturn = null;

		RegistryKey subKey = registryLocation.OpenSubKey(key, false);
		if (subKey != null)
		{
			registryReturn = subKey.GetValue(name);
			subKey.Close();
		}

		if (registryReturn != null)
		{
			//If we get an invalid cast exception, assign the temporary value to tempReturnValue
			try
			{
				// A string such as "42" gives 42, and "abc" gives a FormatException. A DWORD of
				// 0xFFFFFFFF comes back as int -1 and overflows. A byte[] value is an
				// InvalidCastException. Each of these failures falls back to defaultValue.
				tempReturnValue = Convert.ToUInt32(registryReturn, CultureInfo.InvariantCulture);
			}
			catch (InvalidCastException)
			{
				tempReturnValue = (uint)defaultValue;
			}
			catch (OverflowException)
			{
				tempReturnValue = (uint)defaultValue;
			}
			catch (FormatException)
			{
				tempReturnValue = (uint)defaultValue;
			}
		}
		return tempReturnValue;
	}

	/// <summary>
	/// Builds a key path from a resource format string filled with a resource prefix followed by
	/// keyPath, keyName and subKey, in that order; the invariant culture keeps the result
	/// independent of the current locale.
	/// </summary>
	internal static string FormatRegistryPath(string keyPath, string keyName, string subKey)
	{
		return string.Format(CultureInfo.InvariantCulture, ResourceStrings.aii(-1316815970), new object[]
						{
				ResourceStrings.aii(-1316816000), keyPath, keyName, subKey
						});
	}

	/// <summary>
	/// Uses the registry value when it is found, even an empty one, and uses a folder under the
	/// user's temp path only when the lookup returns false.
	/// </summary>
	internal static string GetInstallDirectory(string keyPath, string keyName)
	{
		string bricksdir = string.Empty;
		if (!TryGetRegistryString(FormatRegistryPath(keyPath, keyName, ResourceStrings.aii(-1316815962)), ResourceStrings.aii(-1316821936), out bricksdir, RegistryViewFlags.Registry64))
		{
			bricksdir = Path.Combine(Path.GetTempPath(), ResourceStrings.aii(-1316821950));
		}
		return bricksdir;
	}

	/// <summary>
	/// Returns 1 when the key or value is missing, or when the value cannot be converted.
	/// </summary>
	internal static uint ReadLocalMachineUInt(string keyPath, string keyName)
	{
		return ReadRegistryUInt(FormatRegistryPath(keyPath, keyName, ResourceStrings.aii(-1316815962)), ResourceStrings.aii(-1316821904), 1u, Registry.LocalMachine);
	}

	/// <summary>
	/// The fallback strips a resource substring from the executing assembly's path, removing every
	/// occurrence, and then appends a resource folder name.
	/// </summary>
	internal static string GetAssemblyDirectory(string keyPath, string keyName)
	{
		string settingsDir = string.Empty;
		if (!TryGetRegistryString(FormatRegistryPath(keyPath, keyName, ResourceStrings.aii(-1316815962)), ResourceStrings.aii(-1316821919), out settingsDir, RegistryViewFlags.Registry64))
		{
			settingsDir = Path.Combine(Assembly.GetExecutingAssembly().Location.Replace(ResourceStrings.aii(-1316821997), string.Empty), ResourceStrings.aii(-1316822009));
		}
		return settingsDir;
	}

	/// <summary>
	/// Maps a Windows locale id to its two-letter ISO language, for example 1033 gives "en".
	/// Unknown ids, and ids above int.MaxValue that wrap to negative, throw ArgumentException
	/// subclasses and give an empty string.
	/// </summary>
	internal static string GetTwoLetterLanguage(uint lcId)
	{
		string languageString = String.Empty;
		try
		{
			languageString = (CultureInfo.GetCultureInfo((int)lcId)).TwoLetterISOLanguageName;
		}
		catch (ArgumentException)
		{
			languageString = String.Empty;
		}
		return languageString;
	}

	internal static bool WriteInformationEvent(string message)
	{
		return WriteEventLogEntry(message, EventLogEntryType.Information);
	}

	/// <summary>
	/// Returns true only when an entry was actually written. A gate value must exist in the 32-bit
	/// registry view, but its content is never examined. The event source must also already exist,
	/// since this method never registers one.
	/// </summary>
	internal static bool WriteEventLogEntry(string message, EventLogEntryType logEntryType)
	{
		bool isEventLogOn = false;

		string levelString = String.Empty;
		// Any failure to find the gate value skips logging entirely and returns false without
		// touching the event log.
		if (TryGetRegistryString(ResourceStrings.aii(-1316821955), ResourceStrings.aii(-1316821772), out levelString, RegistryViewFlags.Registry32))
		{
			try
			{
				// SourceExists can throw SecurityException when some logs cannot be searched; the
				// catch blocks below turn that and the other listed failures into a false return.
				if (System.Diagnostics.EventLog.SourceExists(ResourceStrings.aii(-1316821859)))
				{
					using (System.Diagnostics.EventLog myLog = new System.Diagnostics.EventLog())
					{
						myLog.Source = ResourceStrings.aii(-1316821885);
						myLog.WriteEntry(message, logEntryType);
						isEventLogOn = true;
					}
				}
			}
			catch (System.Security.SecurityException)
			{
				isEventLogOn = false;
			}

			catch (System.ArgumentException)
			{
				isEventLogOn = false;
			}

			catch (System.InvalidOperationException)
			{
				isEventLogOn = false;
			}

			catch (System.ComponentModel.Win32Exception)
			{
				isEventLogOn = false;
			}
		}
		return isEventLogOn;
	}

	/// <summary>
	/// Fixes the view to the 32-bit registry and always queries under HKEY_LOCAL_MACHINE.
	/// </summary>
	internal static string ReadRegistryValue(string keyPath, string valueName)
	{
		return QueryRegistryValue(keyPath, RegistryViewFlags.Registry32, valueName);
	}

	/// <summary>
	/// Returns null on any failure to open the key or read the value, and otherwise returns the
	/// text the query placed in the buffer.
	/// </summary>
	internal static string QueryRegistryValue(string keyPath, RegistryViewFlags view, string valueName)
	{
		int result;
		IntPtr keyHandle = IntPtr.Zero;
		string value = null;
		try
		{
			// The access mask ORs the view flag with 1, the KEY_QUERY_VALUE right, so the key is
			// opened for reading values only.
			result = RegistryNative.RegOpenKeyEx(HKeyLocalMachine, keyPath, 0u, 1 | (int)view, out keyHandle);
			if (result == 0)
			{
				uint valueType = 0u;
				// lpcbData is a byte count, so 1024 bytes holds at most 512 UTF-16 characters even
				// though the StringBuilder can hold 1024; a longer value makes the query fail and
				// the method returns null.
				uint bufferSize = 1024u;
				StringBuilder buffer = new StringBuilder(1024);
				result = RegistryNative.RegQueryValueEx(keyHandle, valueName, 0, ref valueType, buffer, ref bufferSize);
				if (result == 0)
				{
					value = buffer.ToString();
				}
			}
		}
		finally
		{
			// The handle is closed in finally so that it is released even if the query throws; a
			// failed open leaves the handle zero and nothing is closed.
			if (keyHandle != IntPtr.Zero)
			{
				result = RegistryNative.RegCloseKey(keyHandle);
			}
		}
		return value;
	}

	/// <summary>
	/// The CharSet.Unicode setting binds the wide-character entry points, matching the UTF-16
	/// strings and StringBuilder that are marshaled.
	/// </summary>
	internal static class RegistryNative
	{
		#region Imports

		[DllImport("Advapi32.dll", EntryPoint = "RegOpenKeyEx", CharSet = CharSet.Unicode)]
		internal static extern int RegOpenKeyEx(
				UIntPtr hkey,
				[MarshalAs(UnmanagedType.LPTStr)] string subKey,
				uint ulOptions,
				int samDesired,
				out IntPtr hkResult
			);

		[DllImport("Advapi32.dll", EntryPoint = "RegCloseKey", CharSet = CharSet.Unicode)]
		internal static extern int RegCloseKey(
				[In] IntPtr hkey
			);

		[DllImport("Advapi32.dll", EntryPoint = "RegQueryValueEx", CharSet = CharSet.Unicode)]
		internal static extern int RegQueryValueEx(
				IntPtr hkey,
				[MarshalAs(UnmanagedType.LPTStr)]
			string lpszValueName,
				int dwReserved,
				ref uint lpdwRegType,
				StringBuilder lpPtrReturnBuffer,
				ref uint lpdwReturnBufferSize
			);
		#endregion
	}
}

/// <summary>
/// Extends RegistryHelper so that its static helpers can be called unqualified; the private
/// constructor means the class is used only through its static members.
/// </summary>
internal sealed class ConfigStore : RegistryHelper
{
	private ConfigStore()
	{
	}

	internal static int[] KeyTable = new int[] { 0, 0, 0, 0, 0, 0, 0, 0 };

	/// <summary>
	/// Same pattern as the RegistryHelper wrappers: the value is boxed into the argument array, and
	/// any non-string result makes the cast throw.
	/// </summary>
	internal static string FormatUintValue(uint value)
	{
		object[] args = new object[] { value };
		return (string)NativeBridge.qw().tv(NativeBridge.qx(), "", args);
	}

	/// <summary>
	/// The registry value wins unless it is missing or empty. Only then is the path rebuilt from
	/// the executing assembly's location.
	/// </summary>
	internal static string GetExecutablePath(string keyPath, string keyName)
	{
		//Get Base product key to be used to look up registry info
		string baseProductKey = FormatRegistryPath(keyPath, keyName, ResourceStrings.aii(-1316815962));

		string brandDllPath = String.Empty;
		TryGetRegistryString(baseProductKey, ResourceStrings.aii(-1316821029), out brandDllPath, RegistryViewFlags.Registry64);

		//If registry lookup fails, generate path and filename based on root path.
		if (string.IsNullOrEmpty(brandDllPath))
		{
			// Replace changes every occurrence of the resource substring in the full path, not
			// just the file name.
			brandDllPath = Assembly.GetExecutingAssembly().Location;
			brandDllPath = brandDllPath.Replace(ResourceStrings.aii(-1316821997), ResourceStrings.aii(-1316821034));
		}
		return brandDllPath;
	}

	/// <summary>
	/// Returns false only when creating the key or setting the value is refused for access or
	/// security reasons; other exceptions, such as IOException, propagate to the caller.
	/// </summary>
	internal static bool WriteRegistryString(string keyPath, string valueName, string value, RegistryKey registryLocation)
	{
		bool written = true;
		// The key is opened writable first, and it is created only when it does not exist yet.
		RegistryKey subKey = registryLocation.OpenSubKey(keyPath, true);
		if (subKey == null)
		{
			try
			{
				// ReadWriteSubTree gives write access on the new key, which SetValue needs below.
				subKey = registryLocation.CreateSubKey(keyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
			}
			catch (UnauthorizedAccessException)
			{
				written = false;
			}
			catch (System.Security.SecurityException)
			{
				written = false;
			}
		}

		// A null value writes nothing, yet the key is still opened or created and then closed, and
		// the method returns true.
		if (subKey != null && value != null)
		{
			try
			{
				subKey.SetValue(valueName, value, RegistryValueKind.String);
			}
			catch (UnauthorizedAccessException)
			{
				written = false;
			}
			catch (System.Security.SecurityException)
			{
				written = false;
			}
			finally
			{
				subKey.Close();
			}
		}
		else if (subKey != null)
		{
			// Closes the key on the null-value path so the handle is never left open.
			subKey.Close();
		}
		return written;
	}

	/// <summary>
	/// Reads from HKEY_CURRENT_USER, which always uses the managed branch, so a missing value
	/// yields string.Empty rather than null.
	/// </summary>
	internal static string ReadUserSetting()
	{
		string setting = string.Empty;
		TryReadRegistryString(string.Format(CultureInfo.InvariantCulture, ResourceStrings.aii(-1316821326), new object[] { ResourceStrings.aii(-1316816000), ResourceStrings.aii(-1316821344), ResourceStrings.aii(-1316821052) }), ResourceStrings.aii(-1316821014), out setting, Registry.CurrentUser, RegistryViewFlags.Registry32);
		return setting;
	}

	/// <summary>
	/// Writes the given setting to the same current-user key and value that ReadUserSetting reads,
	/// and returns whether the write succeeded.
	/// </summary>
	internal static bool HasUserSetting(string setting)
	{
		return WriteRegistryString(string.Format(CultureInfo.InvariantCulture, ResourceStrings.aii(-1316821326), new object[] { ResourceStrings.aii(-1316816000), ResourceStrings.aii(-1316821344), ResourceStrings.aii(-1316821052) }), ResourceStrings.aii(-1316821014), setting, Registry.CurrentUser);
	}

	/// <summary>
	/// The result slot is the last array element, its index equal to the number of inputs. It is
	/// read in finally, so the caller's out variable is assigned even when the call throws and the
	/// exception then propagates.
	/// </summary>
	internal static void InvokeQueryOne(uint first, uint second, out string result)
	{
		object[] args = new object[] { first, second, null };
		ScriptEngine engine = NativeBridge.qw();
		Stream code = NativeBridge.qx();
		try
		{
			engine.uc(code, ")!U5HkND$k", args);
		}
		finally
		{
			// The cast accepts null, but any non-string object left in the slot throws
			// InvalidCastException from inside finally.
			result = (string)args[2];
		}
	}

	/// <summary>
	/// Same pattern with three inputs, so the result is read from index 3.
	/// </summary>
	internal static void InvokeQueryTwo(uint first, uint second, uint third, out string result)
	{
		object[] args = new object[] { first, second, third, null };
		ScriptEngine engine = NativeBridge.qw();
		Stream code = NativeBridge.qx();
		try
		{
			engine.uc(code, "", args);
		}
		finally
		{
			result = (string)args[3];
		}
	}

	internal static void InvokeQueryThree(uint first, uint second, out string result)
	{
		object[] args = new object[] { first, second, null };
		ScriptEngine engine = NativeBridge.qw();
		Stream code = NativeBridge.qx();
		try
		{
			engine.uc(code, "1[+#bkND$k", args);
		}
		finally
		{
			result = (string)args[2];
		}
	}

	internal static void InvokeQueryFour(uint first, uint second, out string result)
	{
		object[] args = new object[] { first, second, null };
		ScriptEngine engine = NativeBridge.qw();
		Stream code = NativeBridge.qx();
		try
		{
			engine.uc(code, ":A<r7kND$k", args);
		}
		finally
		{
			result = (string)args[2];
		}
	}

	/// <summary>
	/// Six mixed-type inputs occupy indexes 0 to 5 in parameter order, so the result is read from
	/// index 6.
	/// </summary>
	internal static void InvokeQuerySeven(uint first, string second, string third, int fourth, int fifth, uint sixth, out string result)
	{
		object[] args = new object[] { first, second, third, fourth, fifth, sixth, null };
		ScriptEngine engine = NativeBridge.qw();
		Stream code = NativeBridge.qx();
		try
		{
			engine.uc(code, "", args);
		}
		finally
		{
			result = (string)args[6];
		}
	}

	internal static void InvokeQueryFive(uint first, uint second, out string result)
	{
		object[] args = new object[] { first, second, null };
		ScriptEngine engine = NativeBridge.qw();
		Stream code = NativeBridge.qx();
		try
		{
			engine.uc(code, "RJ,h,kND$k", args);
		}
		finally
		{
			result = (string)args[2];
		}
	}

	internal static void InvokeQuerySix(uint first, string second, string third, uint fourth, uint fifth, out string result)
	{
		object[] args = new object[] { first, second, third, fourth, fifth, null };
		ScriptEngine engine = NativeBridge.qw();
		Stream code = NativeBridge.qx();
		try
		{
			engine.uc(code, "", args);
		}
		finally
		{
			result = (string)args[5];
		}
	}

	internal static void InvokeQueryEight(uint first, uint second, uint third, out string result)
	{
		object[] args = new object[] { first, second, third, null };
		ScriptEngine engine = NativeBridge.qw();
		Stream code = NativeBridge.qx();
		try
		{
			engine.uc(code, "", args);
		}
		finally
		{
			result = (string)args[3];
		}
	}

	internal static void InvokeQueryNine(uint first, string second, uint third, out string result)
	{
		object[] args = new object[] { first, second, third, null };
		ScriptEngine engine = NativeBridge.qw();
		Stream code = NativeBridge.qx();
		try
		{
			engine.uc(code, "", args);
		}
		finally
		{
			result = (string)args[3];
		}
	}

	internal static void InvokeQueryTen(uint first, uint second, out string result)
	{
		object[] args = new object[] { first, second, null };
		ScriptEngine engine = NativeBridge.qw();
		Stream code = NativeBridge.qx();
		try
		{
			engine.uc(code, "[.WVFkND$k", args);
		}
		finally
		{
			result = (string)args[2];
		}
	}

	internal static void InvokeQueryEleven(uint first, string second, uint third, out string result)
	{
		object[] args = new object[] { first, second, third, null };
		ScriptEngine engine = NativeBridge.qw();
		Stream code = NativeBridge.qx();
		try
		{
			engine.uc(code, "", args);
		}
		finally
		{
			result = (string)args[3];
		}
	}

	internal static void InvokeQueryTwelve(uint first, uint second, out string result)
	{
		object[] args = new object[] { first, second, null };
		ScriptEngine engine = NativeBridge.qw();
		Stream code = NativeBridge.qx();
		try
		{
			engine.uc(code, "ch-D`kND$k", args);
		}
		finally
		{
			result = (string)args[2];
		}
	}

	internal static void InvokeQueryThirteen(uint first, string second, string third, uint fourth, out string result)
	{
		object[] args = new object[] { first, second, third, fourth, null };
		ScriptEngine engine = NativeBridge.qw();
		Stream code = NativeBridge.qx();
		try
		{
			engine.uc(code, "", args);
		}
		finally
		{
			result = (string)args[4];
		}
	}

	internal static void InvokeQueryFourteen(uint first, uint second, out string result)
	{
		object[] args = new object[] { first, second, null };
		ScriptEngine engine = NativeBridge.qw();
		Stream code = NativeBridge.qx();
		try
		{
			engine.uc(code, ")YE4UkND$k", args);
		}
		finally
		{
			result = (string)args[2];
		}
	}

	internal static void InvokeQueryFifteen(uint first, uint second, out string result)
	{
		object[] args = new object[] { first, second, null };
		ScriptEngine engine = NativeBridge.qw();
		Stream code = NativeBridge.qx();
		try
		{
			engine.uc(code, "2=p\"okND$k", args);
		}
		finally
		{
			result = (string)args[2];
		}
	}

	internal static void InvokeQuerySixteen(uint first, uint second, out string result)
	{
		object[] args = new object[] { first, second, null };
		ScriptEngine engine = NativeBridge.qw();
		Stream code = NativeBridge.qx();
		try
		{
			engine.uc(code, ":%IK1kND$k", args);
		}
		finally
		{
			result = (string)args[2];
		}
	}

	/// <summary>
	/// The byte array goes into the argument array by reference, so the callee sees the caller's
	/// array object itself.
	/// </summary>
	internal static void InvokeQuerySeventeen(uint first, int second, byte[] data, uint fourth, out string result)
	{
		object[] args = new object[] { first, second, data, fourth, null };
		ScriptEngine engine = NativeBridge.qw();
		Stream code = NativeBridge.qx();
		try
		{
			engine.uc(code, "", args);
		}
		finally
		{
			result = (string)args[4];
		}
	}

	internal static void InvokeQueryEighteen(uint first, uint second, out string result)
	{
		object[] args = new object[] { first, second, null };
		ScriptEngine engine = NativeBridge.qw();
		Stream code = NativeBridge.qx();
		try
		{
			engine.uc(code, "Ab\"sHkND$k", args);
		}
		finally
		{
			result = (string)args[2];
		}
	}

	internal static void InvokeQueryNineteen(uint first, int second, uint third, out string result)
	{
		object[] args = new object[] { first, second, third, null };
		ScriptEngine engine = NativeBridge.qw();
		Stream code = NativeBridge.qx();
		try
		{
			engine.uc(code, "", args);
		}
		finally
		{
			result = (string)args[3];
		}
	}

	internal static void InvokeQueryTwenty(uint first, uint second, out string result)
	{
		object[] args = new object[] { first, second, null };
		ScriptEngine engine = NativeBridge.qw();
		Stream code = NativeBridge.qx();
		try
		{
			engine.uc(code, "^$t4JkND$k", args);
		}
		finally
		{
			result = (string)args[2];
		}
	}

	internal static void InvokeQueryTwentyOne(uint first, uint second, out string result)
	{
		object[] args = new object[] { first, second, null };
		ScriptEngine engine = NativeBridge.qw();
		Stream code = NativeBridge.qx();
		try
		{
			engine.uc(code, "ec4gqkND$k", args);
		}
		finally
		{
			result = (string)args[2];
		}
	}

	/// <summary>
	/// The bool is boxed into slot 1, and the result is taken from slot 3.
	/// </summary>
	internal static void InvokeQueryTwentyTwo(uint first, bool flag, uint third, out string result)
	{
		object[] args = new object[] { first, flag, third, null };
		ScriptEngine engine = NativeBridge.qw();
		Stream code = NativeBridge.qx();
		try
		{
			engine.uc(code, "", args);
		}
		finally
		{
			result = (string)args[3];
		}
	}
}

/// <summary>
/// Takes ownership of a native pointer and frees it with the allocator named at construction,
/// either on Dispose or in the finalizer.
/// </summary>
internal sealed class UnmanagedBuffer : IDisposable
{
	private IntPtr buffer;
	private AllocatorKind allocator;

	internal UnmanagedBuffer(IntPtr buffer, AllocatorKind allocator)
	{
		this.allocator = allocator;
		this.buffer = buffer;
	}

	/// <summary>
	/// Runs only if Dispose was never called, because an explicit Dispose suppresses finalization.
	/// </summary>
	~UnmanagedBuffer()
	{
		Dispose(false);
	}

	/// <summary>
	/// Repeat calls do nothing, because the pointer is zeroed after the first release.
	/// </summary>
	private void Dispose(bool disposing)
	{
		if (buffer != IntPtr.Zero)
		{
			// The allocator kind must match how the memory was obtained; any other kind frees
			// nothing and only clears the field.
			if (allocator == AllocatorKind.HGlobal)
			{
				Marshal.FreeHGlobal(buffer);
			}
			else if (allocator == AllocatorKind.CoTaskMem)
			{
				Marshal.FreeCoTaskMem(buffer);
			}
			buffer = IntPtr.Zero;
		}
		// Finalization is suppressed only on the explicit Dispose path, since the finalizer path
		// is already finalizing.
		if (disposing)
		{
			GC.SuppressFinalize(this);
		}
	}

	public void Dispose()
	{
		Dispose(true);
	}

	/// <summary>
	/// After Dispose this yields IntPtr.Zero, and converting a null reference throws
	/// NullReferenceException.
	/// </summary>
	public static implicit operator IntPtr(UnmanagedBuffer value)
	{
		return value.buffer;
	}
}

/// <summary>
/// Field order and types set the marshaled layout, and Size records that layout's byte size, so
/// reordering or adding fields changes what native code receives.
/// </summary>
internal struct NativeStruct : IDisposable
{
	public uint Size;
	public IntPtr Context;
	public IntPtr Handle;
	public BlockVersion Mode;
	public BlockKind Kind;
	public BlockState Status;
	public IntPtr DataPointer;
	public BlockLevel Level;
	public IntPtr Cookie;
	private IntPtr reserved;
	public BlockOptions Option;
	public BlockTag Tag;

	public NativeStruct(BlockHeader header)
	{
		// Marshal.SizeOf measures the marshaled size, which can differ from the managed size of
		// the struct.
		Size = (uint)Marshal.SizeOf(typeof(NativeStruct));
		DataPointer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(BlockHeader)));
		// fDeleteOld is false because the memory was just allocated and holds no earlier structure
		// to release.
		Marshal.StructureToPtr(header, DataPointer, false);
		Status = BlockState.Owned;
		Context = IntPtr.Zero;
		Handle = IntPtr.Zero;
		Mode = BlockVersion.Version2;
		Kind = BlockKind.None;
		Level = BlockLevel.None;
		Cookie = IntPtr.Zero;
		reserved = IntPtr.Zero;
		Option = BlockOptions.Default;
		Tag = BlockTag.None;
	}

	/// <summary>
	/// Being a struct, every copy shares one DataPointer, and Dispose does not clear the field, so
	/// exactly one copy owns the release.
	/// </summary>
	public void Dispose()
	{
		if (Status == BlockState.Owned)
		{
			BlockHeader header = default(BlockHeader);
			// The header is read back into a managed copy so its own Dispose can run before the
			// native block is torn down.
			header = (BlockHeader)Marshal.PtrToStructure(DataPointer, typeof(BlockHeader));
			header.Dispose();
			// DestroyStructure releases memory the marshaler allocated for the header's
			// reference-type fields; the block itself is freed next.
			Marshal.DestroyStructure(DataPointer, typeof(BlockHeader));
		}
		// Runs whatever the Status is, so the HGlobal block from the constructor is always freed.
		Marshal.FreeHGlobal(DataPointer);
	}
}
