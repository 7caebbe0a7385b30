using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using Microsoft.Win32;

/// <summary>
/// This class holds utility functions to provide access to the Windows registry and to determine the log file location.
/// </summary>
partial class RegistryHelper
{
	/// <summary>
	/// The predefined handle of the HKEY_LOCAL_MACHINE node of the registry.
	/// This handle will be used when calling RegOpenKeyEx.
	/// </summary>
	internal static UIntPtr LocalMachineKey = new UIntPtr(0x80000002u);

	internal static uint GetHostUint()
	{
		return (uint)DispatchHost.qw().um(DispatchHost.qx(), "4GS]IKnY;;", (object[])null);
	}

	internal static string GetHostString(string value)
	{
		object[] args = new object[1];
		args[0] = value;
		return (string)DispatchHost.qw().um(DispatchHost.qx(), "", args);
	}

	internal static uint GetHostUintById(uint id)
	{
		object[] args = new object[1];
		args[0] = id;
		return (uint)DispatchHost.qw().um(DispatchHost.qx(), "", args);
	}

	internal static uint GetHostUintByIndex(uint index)
	{
		object[] args = new object[1];
		args[0] = index;
		return (uint)DispatchHost.qw().um(DispatchHost.qx(), "", args);
	}

	/// <summary>
	/// Reads a value below HKEY_LOCAL_MACHINE and returns the result as an output parameter of type string.
	/// </summary>
	/// <param name="subKey">The registry key where the setting is located.</param>
	/// <param name="valueName">The name of the value to read.</param>
	/// <param name="value">Contains the value read from the registry. If there is no such value, <paramref name="value"/> remains empty.</param>
	/// <param name="view">The registry view to be opened.</param>
	/// <returns>Returns <see langword="true"/> if successful, otherwise <see langword="false"/>.</returns>
	internal static bool TryReadRegistryString(string subKey, string valueName, out string value, RegistryViewFlags view)
	{
		string readValue = string.Empty;
		bool success = TryReadRegistryValue(subKey, valueName, out readValue, Registry.LocalMachine, view);
		value = readValue;
		return success;
	}

	/// <summary>
	/// Reads a registry value and returns the result as an output parameter of type string.
	/// </summary>
	/// <param name="subKey">The registry key where the setting is located.</param>
	/// <param name="valueName">The name of the value to read.</param>
	/// <param name="value">Contains the value read from the registry. If there is no such value, <paramref name="value"/> remains empty.</param>
	/// <param name="rootKey">The registry key from which the setting is to be opened.</param>
	/// <param name="view">The registry view to be opened. In a 64-bit process the 32-bit view of HKEY_LOCAL_MACHINE is read natively.</param>
	/// <returns>Returns <see langword="true"/> if successful, otherwise <see langword="false"/>.</returns>
	internal static bool TryReadRegistryValue(string subKey, string valueName, out string value, RegistryKey rootKey, RegistryViewFlags view)
	{
		bool success = false;
		value = string.Empty;
		if (IntPtr.Size == 8 && rootKey == Registry.LocalMachine && view == RegistryViewFlags.KEY_WOW64_32KEY)
		{
			value = ReadNativeRegistryString(subKey, valueName);
			if (value != null)
			{
				success = true;
			}
		}
		else
		{
			RegistryKey key = rootKey.OpenSubKey(subKey);
			if (key != null)
			{
				object rawValue = null;
				rawValue = key.GetValue(valueName);
				key.Close();
				if (rawValue != null)
				{
					value = rawValue.ToString();
					success = true;
				}
			}
		}
		return success;
	}

	/// <summary>
	/// Retrieves the requested value as an unsigned integer from the registry.
	/// </summary>
	/// <param name="subKey">The registry key from which the setting is to be opened.</param>
	/// <param name="valueName">The value to read.</param>
	/// <param name="defaultValue">Default value if the entry in the registry is not available.</param>
	/// <param name="rootKey">Registry root key.</param>
	/// <returns>The value read from the registry or <paramref name="defaultValue"/> if the value could not be read.</returns>
	internal static uint ReadRegistryUInt(string subKey, string valueName, uint defaultValue, RegistryKey rootKey)
	{
		uint result = defaultValue;
		object rawValue = null;
		RegistryKey key = rootKey.OpenSubKey(subKey);
		if (key != null)
		{
			rawValue = key.GetValue(valueName);
			key.Close();
		}
		if (rawValue != null)
		{
			try
			{
				result = Convert.ToUInt32(rawValue, CultureInfo.InvariantCulture);
			}
			catch (InvalidCastException)
			{
				result = defaultValue;
			}
			catch (OverflowException)
			{
				result = defaultValue;
			}
			catch (FormatException)
			{
				result = defaultValue;
			}
		}
		return result;
	}

	/// <summary>
	/// A helper function that builds a subkey based on the application key, subkey and provided context.
	/// </summary>
	/// <param name="applicationKey">The key containing configuration data.</param>
	/// <param name="subKey">The subkey containing further configuration values.</param>
	/// <param name="context">The context of the setting.</param>
	/// <returns>Returns the concatenated subkey.</returns>
	internal static string FormatRegistryPath(string applicationKey, string subKey, string context)
	{
		return string.Format(CultureInfo.InvariantCulture, StringResolver.aii(-905720363), new object[] { StringResolver.aii(-905720373), applicationKey, subKey, context });
	}

	/// <summary>
	/// Gets the log file path from the registry. If there is no setting, a default path in the temporary folder is returned.
	/// </summary>
	/// <param name="applicationKey">The key containing configuration data.</param>
	/// <param name="branch">The registry branch where the settings are located.</param>
	/// <returns>The log file path read from the registry or the default file path if the entry in the registry is not available.</returns>
	internal static string ResolveInstallPath(string applicationKey, string branch)
	{
		string path = string.Empty;
		if (!TryReadRegistryString(FormatRegistryPath(applicationKey, branch, StringResolver.aii(-905720339)), StringResolver.aii(-905720805), out path, RegistryViewFlags.KEY_WOW64_64KEY))
		{
			path = Path.Combine(Path.GetTempPath(), StringResolver.aii(-905720823));
		}
		return path;
	}

	/// <summary>
	/// Gets the numeric logging setting from the registry.
	/// </summary>
	/// <param name="applicationKey">The key containing configuration data.</param>
	/// <param name="branch">The registry branch where the settings are located.</param>
	/// <returns>The numeric value if the corresponding entry in the registry is present, otherwise 1.</returns>
	internal static uint ReadRegistryFlag(string applicationKey, string branch)
	{
		return ReadRegistryUInt(FormatRegistryPath(applicationKey, branch, StringResolver.aii(-905720339)), StringResolver.aii(-905720773), 1, Registry.LocalMachine);
	}

	/// <summary>
	/// Gets the trace target from the registry. If no such setting exists, it is constructed from Assembly.GetExecutingAssembly().Location.
	/// </summary>
	/// <param name="applicationKey">The key containing configuration data.</param>
	/// <param name="branch">The registry branch where the settings are located.</param>
	/// <returns>The trace target read from the registry or constructed from the assembly location if the entry in the registry is not available.</returns>
	internal static string ResolveExecutablePath(string applicationKey, string branch)
	{
		string path = string.Empty;
		if (!TryReadRegistryString(FormatRegistryPath(applicationKey, branch, StringResolver.aii(-905720339)), StringResolver.aii(-905720790), out path, RegistryViewFlags.KEY_WOW64_64KEY))
		{
			path = Path.Combine(Assembly.GetExecutingAssembly().Location.Replace(StringResolver.aii(-905720744), string.Empty), StringResolver.aii(-905720756));
		}
		return path;
	}

	/// <summary>
	/// Converts the <paramref name="languageId">locale ID</paramref> (LCID) into the corresponding two-letter ISO 639-1 language name.
	/// </summary>
	/// <param name="languageId">The locale ID (LCID) which shall be converted.</param>
	/// <returns>The two-letter ISO 639-1 language name, or an empty string if the locale ID is unknown.</returns>
	internal static string GetTwoLetterLanguage(uint languageId)
	{
		string languageName = string.Empty;
		try
		{
			languageName = (CultureInfo.GetCultureInfo((int)languageId) as CultureInfo).TwoLetterISOLanguageName;
		}
		catch (ArgumentException)
		{
			languageName = string.Empty;
		}
		return languageName;
	}

	/// <summary>
	/// Helper function for writing to the Windows event log.
	/// </summary>
	/// <param name="message">The message to write to the event log.</param>
	/// <returns>Returns <see langword="true"/> if the entry was written, otherwise <see langword="false"/>.</returns>
	internal static bool TryWriteEventLog(string message)
	{
		return WriteEventLogEntry(message, EventLogEntryType.Information);
	}

	/// <summary>
	/// Helper function for writing to the Windows event log with specified severity.
	/// </summary>
	/// <param name="message">The message to write to the event log.</param>
	/// <param name="entryType">Entry type.</param>
	/// <returns>Returns <see langword="true"/> if the entry was written, otherwise <see langword="false"/>.</returns>
	internal static bool WriteEventLogEntry(string message, EventLogEntryType entryType)
	{
		bool written = false;
		string setting = string.Empty;
		if (TryReadRegistryString(StringResolver.aii(-905720714), StringResolver.aii(-905720641), out setting, RegistryViewFlags.KEY_WOW64_32KEY))
		{
			try
			{
				if (EventLog.SourceExists(StringResolver.aii(-905720618)))
				{
					using (EventLog eventLog = new EventLog())
					{
						eventLog.Source = StringResolver.aii(-905720632);
						eventLog.WriteEntry(message, entryType);
						written = true;
					}
				}
			}
			catch (SecurityException)
			{
				written = false;
			}
			catch (ArgumentException)
			{
				written = false;
			}
			catch (InvalidOperationException)
			{
				written = false;
			}
			catch (Win32Exception)
			{
				written = false;
			}
		}
		return written;
	}

	/// <summary>
	/// Reads a value from the 32-bit registry view of HKEY_LOCAL_MACHINE and returns the result as a string.
	/// </summary>
	/// <param name="subKey">The registry key where the setting is located.</param>
	/// <param name="valueName">The name of the value to read.</param>
	/// <returns>The value read from the registry, or <see langword="null"/> if there is no such value.</returns>
	internal static string ReadNativeRegistryString(string subKey, string valueName)
	{
		return RegistryHelper.QueryNativeRegistryValue(subKey, RegistryViewFlags.KEY_WOW64_32KEY, valueName);
	}

	/// <summary>
	/// Reads a value below HKEY_LOCAL_MACHINE through the native registry functions and returns the result as a string.
	/// </summary>
	/// <param name="subKey">The registry key where the setting is located.</param>
	/// <param name="view">The registry view to open.</param>
	/// <param name="valueName">The name of the value to read.</param>
	/// <returns>The value read from the registry, or <see langword="null"/> if there is no such value.</returns>
	internal static string QueryNativeRegistryValue(string subKey, RegistryViewFlags view, string valueName)
	{
		int result;
		IntPtr keyHandle = IntPtr.Zero;
		result = 0;
		string value;
		try
		{
			result = RegistryHelper.AdvapiNative.RegOpenKeyEx(LocalMachineKey, subKey, 0u, 1 | (int)view, out keyHandle);
			if (result != 0)
			{
				return null;
			}
			uint valueType = 0u;
			uint bufferSize = 1024u;
			StringBuilder buffer = new StringBuilder(1024);
			result = RegistryHelper.AdvapiNative.RegQueryValueEx(keyHandle, valueName, 0, ref valueType, buffer, ref bufferSize);
			if (result != 0)
			{
				return null;
			}
			value = buffer.ToString();
		}
		finally
		{
			if (keyHandle != IntPtr.Zero)
			{
				result = RegistryHelper.AdvapiNative.RegCloseKey(keyHandle);
			}
		}
		return value;
	}

	/// <summary>
	/// This static class holds the native Windows registry functions.
	/// </summary>
	internal static class AdvapiNative
	{
		/// <summary>
		/// Opens the specified registry key.
		/// </summary>
		/// <param name="rootKey">Handle of an open registry key.</param>
		/// <param name="subKey">The name of the subkey to open.</param>
		/// <param name="options">Reserved.</param>
		/// <param name="desiredAccess">A mask that specifies the desired access rights to the key.</param>
		/// <param name="keyHandle">Receives a handle to the opened key.</param>
		/// <returns>If the function succeeds, the return value is ERROR_SUCCESS. If the function fails, the return value is a nonzero error code defined in WinError.h</returns>
		[DllImport("Advapi32.dll", EntryPoint = "RegOpenKeyEx", CharSet = CharSet.Unicode)]
		internal static extern int RegOpenKeyEx(UIntPtr rootKey, string subKey, uint options, int desiredAccess, out IntPtr keyHandle);

		/// <summary>
		/// Closes a handle to the specified registry key.
		/// </summary>
		/// <param name="keyHandle">The key to be closed</param>
		/// <returns>If the function succeeds, the return value is ERROR_SUCCESS. If the function fails, the return value is a nonzero error code defined in WinError.h.</returns>
		[DllImport("Advapi32.dll", EntryPoint = "RegCloseKey", CharSet = CharSet.Unicode)]
		internal static extern int RegCloseKey(IntPtr keyHandle);

		/// <summary>
		/// Retrieves the data for the specified value name associated with an open registry key.
		/// </summary>
		/// <param name="keyHandle">Handle to an open registry key.</param>
		/// <param name="valueName">The name of the registry value.</param>
		/// <param name="reserved">Reserved; must be NULL.</param>
		/// <param name="valueType">Receives a code indicating the type of data stored in the specified value</param>
		/// <param name="data">A buffer that receives the value's data.</param>
		/// <param name="dataSize">The size of the buffer, in bytes. When the function returns, this variable contains the size of the data copied to the buffer.</param>
		/// <returns>If the function succeeds, the return value is ERROR_SUCCESS. If the function fails, the return value is a nonzero error code defined in WinError.h.</returns>
		[DllImport("Advapi32.dll", EntryPoint = "RegQueryValueEx", CharSet = CharSet.Unicode)]
		internal static extern int RegQueryValueEx(IntPtr keyHandle, string valueName, int reserved, ref uint valueType, StringBuilder data, ref uint dataSize);
	}
}
