/*
 * Reads and writes string settings in the Windows registry and forwards numbered calls to a host
 * dispatcher. The registry methods build key paths with the inherited RegistryHelper formatting
 * and read helpers; ConfigStore adds only the write side. Each forwarding method boxes its id and
 * inputs into an object array and reserves a final null slot for the output. It passes the array,
 * an empty string and the stream from DispatchHost.qx() to uo on the object from
 * DispatchHost.qw(), then casts that last slot to string as the result. The class shares no state
 * between calls apart from the static KnownCodes array.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security;
using Microsoft.Win32;

/// <summary>
/// This class holds registry write helpers and calls forwarded to the host dispatcher.
/// </summary>
sealed class ConfigStore : RegistryHelper
{
	/// <summary>
	/// This class will not get instantiated
	/// </summary>
	private ConfigStore()
	{
	}

	internal static int[] KnownCodes = new int[] { 250873036, 181081919, 22925544, 205156089, 15838259, 207069215, 155243242, 171319226 };

	/// <summary>
	/// Passes a one-element array holding the boxed id to um and casts its return to string; a null
	/// return comes back as null, and any non-string return throws InvalidCastException.
	/// </summary>
	internal static string GetHostStringById(uint id)
	{
		object[] args = new object[1];
		args[0] = id;
		return (string)DispatchHost.qw().um(DispatchHost.qx(), "", args);
	}

	/// <summary>
	/// Helper function to read the trace target from the registry.
	/// </summary>
	/// <param name="applicationKey">The key containing configuration data.</param>
	/// <param name="branch">The registry branch where the settings are located.</param>
	/// <returns>The location of the trace target from the registry. If there is no such entry, it is generated from the location of the executing assembly.</returns>
	internal static string ResolveAssemblyPath(string applicationKey, string branch)
	{
		// The trace value sits under the same application, branch and context key that
		// RegistryHelper uses for its other logging settings.
		string loggingKey = RegistryHelper.FormatRegistryPath(applicationKey, branch, StringResolver.aii(-905720339));
		string path = string.Empty;
		// The returned success flag is ignored and only the emptiness of path decides the
		// fallback, so a value that exists but is empty also falls back. With the 64-bit flag and
		// the HKEY_LOCAL_MACHINE root, the read goes through the managed OpenSubKey path.
		RegistryHelper.TryReadRegistryString(loggingKey, StringResolver.aii(-905719408), out path, RegistryHelper.RegistryViewFlags.KEY_WOW64_64KEY);
		if (string.IsNullOrEmpty(path))
		{
			path = Assembly.GetExecutingAssembly().Location;
			// The fallback derives the path from the executing assembly's own location by
			// replacing one substring with another.
			path = path.Replace(StringResolver.aii(-905720744), StringResolver.aii(-905719395));
		}
		return path;
	}

	/// <summary>
	/// Helper function to write a string value to the registry.
	/// </summary>
	/// <param name="subKey">The registry key where the setting shall be stored; it is created if missing.</param>
	/// <param name="valueName">The name of the value to write.</param>
	/// <param name="value">The string that contains the value to write to the registry.</param>
	/// <param name="rootKey">The registry key below which the setting is to be written.</param>
	/// <returns>Returns <see langword="true"/> if successful, otherwise <see langword="false"/>.</returns>
	internal static bool TryWriteRegistryValue(string subKey, string valueName, string value, RegistryKey rootKey)
	{
		// Starts as true and turns false only on the two caught access exceptions; any other
		// exception leaves the method.
		bool success = true;
		// OpenSubKey sits outside any try block, so a SecurityException raised by opening the key
		// reaches the caller.
		RegistryKey key = rootKey.OpenSubKey(subKey, true);
		if (key == null)
		{
			try
			{
				// If creation fails, key stays null, nothing is written and the method returns
				// false.
				key = rootKey.CreateSubKey(subKey, RegistryKeyPermissionCheck.ReadWriteSubTree);
			}
			catch (UnauthorizedAccessException exception)
			{
				if (exception != null)
				{
					success = false;
				}
			}
			catch (SecurityException exception)
			{
				if (exception != null)
				{
					success = false;
				}
			}
		}
		// With a null value the key is still opened or created and then closed unwritten, and the
		// method returns true. For example, if the key already exists and value is null, success
		// stays true.
		if (key != null && value != null)
		{
			try
			{
				key.SetValue(valueName, value, RegistryValueKind.String);
			}
			catch (UnauthorizedAccessException exception)
			{
				if (exception != null)
				{
					success = false;
				}
			}
			catch (SecurityException exception)
			{
				if (exception != null)
				{
					success = false;
				}
			}
			finally
			{
				// Closing in finally releases the key handle even when SetValue throws an
				// exception that is not caught here.
				key.Close();
			}
		}
		else if (key != null)
		{
			key.Close();
		}
		return success;
	}

	/// <summary>
	/// Reads the stored value from the current user's registry settings.
	/// </summary>
	/// <returns>The value read from the registry, or an empty string if there is none.</returns>
	internal static string ReadCurrentUserValue()
	{
		string value = string.Empty;
		// The key path is built from a format string and three resolved parts. Because the root is
		// CurrentUser, TryReadRegistryValue takes its managed branch and the 32-bit view flag has
		// no effect. Its result is ignored, so a missing value yields the initial empty string.
		RegistryHelper.TryReadRegistryValue(string.Format(CultureInfo.InvariantCulture, StringResolver.aii(-905719047), new object[] { StringResolver.aii(-905720373), StringResolver.aii(-905719061), StringResolver.aii(-905719409) }), StringResolver.aii(-905719391), out value, Registry.CurrentUser, RegistryHelper.RegistryViewFlags.KEY_WOW64_32KEY);
		return value;
	}

	/// <summary>
	/// Writes the value to the current user's registry settings.
	/// </summary>
	/// <param name="value">The value to store.</param>
	/// <returns><see langword="true"/> if successful, otherwise <see langword="false"/></returns>
	internal static bool WriteCurrentUserValue(string value)
	{
		// Uses the same key path and value name as ReadCurrentUserValue, so a value written here
		// is what that method reads back; the two sets of arguments must change together.
		return ConfigStore.TryWriteRegistryValue(string.Format(CultureInfo.InvariantCulture, StringResolver.aii(-905719047), new object[] { StringResolver.aii(-905720373), StringResolver.aii(-905719061), StringResolver.aii(-905719409) }), StringResolver.aii(-905719391), value, Registry.CurrentUser);
	}

	internal static void CallHostWithOutput(uint id, uint argument, out string result)
	{
		// The layout is the id, then the input, then a null slot that uo is expected to fill with
		// the output.
		object[] args = new object[3];
		args[0] = id;
		args[1] = argument;
		args[2] = null;
		Invoker invoker = DispatchHost.qw();
		Stream stream = DispatchHost.qx();
		try
		{
			// The return value of uo is discarded and the result comes only from args[2]; if
			// nothing is stored there, result is null.
			invoker.uo(stream, "", args);
		}
		finally
		{
			// Reading in finally assigns the out parameter whether or not uo throws. If the slot
			// holds a non-string, the cast throws here and replaces any exception that uo raised.
			result = (string)args[2];
		}
	}

	internal static void CallHostWithThreeInputs(uint id, uint first, uint second, out string result)
	{
		// Two inputs follow the id, so the output slot moves to index 3.
		object[] args = new object[4];
		args[0] = id;
		args[1] = first;
		args[2] = second;
		args[3] = null;
		Invoker invoker = DispatchHost.qw();
		Stream stream = DispatchHost.qx();
		try
		{
			invoker.uo(stream, "", args);
		}
		finally
		{
			result = (string)args[3];
		}
	}

	/// <summary>
	/// The array layout matches CallHostWithOutput exactly; only the id the caller passes tells the
	/// two calls apart.
	/// </summary>
	internal static void CallHostWithOutputAlt(uint id, uint argument, out string result)
	{
		object[] args = new object[3];
		args[0] = id;
		args[1] = argument;
		args[2] = null;
		Invoker invoker = DispatchHost.qw();
		Stream stream = DispatchHost.qx();
		try
		{
			invoker.uo(stream, "", args);
		}
		finally
		{
			result = (string)args[2];
		}
	}

	internal static void CallHostWithOutputB(uint id, uint argument, out string result)
	{
		object[] args = new object[3];
		args[0] = id;
		args[1] = argument;
		args[2] = null;
		Invoker invoker = DispatchHost.qw();
		Stream stream = DispatchHost.qx();
		try
		{
			invoker.uo(stream, "", args);
		}
		finally
		{
			result = (string)args[2];
		}
	}

	internal static void CallHostWithSevenArgs(uint id, string first, string second, int third, int fourth, uint fifth, out string result)
	{
		// The int and uint inputs are boxed as their own types, so the receiver sees Int32 in
		// slots 3 and 4 and UInt32 in slot 5. The output is read from slot 6.
		object[] args = new object[7];
		args[0] = id;
		args[1] = first;
		args[2] = second;
		args[3] = third;
		args[4] = fourth;
		args[5] = fifth;
		args[6] = null;
		Invoker invoker = DispatchHost.qw();
		Stream stream = DispatchHost.qx();
		try
		{
			invoker.uo(stream, "", args);
		}
		finally
		{
			result = (string)args[6];
		}
	}

	internal static void CallHostWithOutputC(uint id, uint argument, out string result)
	{
		object[] args = new object[3];
		args[0] = id;
		args[1] = argument;
		args[2] = null;
		Invoker invoker = DispatchHost.qw();
		Stream stream = DispatchHost.qx();
		try
		{
			invoker.uo(stream, "", args);
		}
		finally
		{
			result = (string)args[2];
		}
	}

	internal static void CallHostWithSixArgs(uint id, string first, string second, uint third, uint fourth, out string result)
	{
		// The two strings are followed by two uint inputs, and the output sits in slot 5.
		object[] args = new object[6];
		args[0] = id;
		args[1] = first;
		args[2] = second;
		args[3] = third;
		args[4] = fourth;
		args[5] = null;
		Invoker invoker = DispatchHost.qw();
		Stream stream = DispatchHost.qx();
		try
		{
			invoker.uo(stream, "", args);
		}
		finally
		{
			result = (string)args[5];
		}
	}

	internal static void CallHostWithFourInputsAlt(uint id, uint first, uint second, out string result)
	{
		// Despite the name, the array holds the id, two inputs and the output, the same layout as
		// CallHostWithThreeInputs.
		object[] args = new object[4];
		args[0] = id;
		args[1] = first;
		args[2] = second;
		args[3] = null;
		Invoker invoker = DispatchHost.qw();
		Stream stream = DispatchHost.qx();
		try
		{
			invoker.uo(stream, "", args);
		}
		finally
		{
			result = (string)args[3];
		}
	}

	internal static void CallHostWithFourArgs(uint id, string text, uint length, out string result)
	{
		// The length travels separately from text and is not checked against text here.
		object[] args = new object[4];
		args[0] = id;
		args[1] = text;
		args[2] = length;
		args[3] = null;
		Invoker invoker = DispatchHost.qw();
		Stream stream = DispatchHost.qx();
		try
		{
			invoker.uo(stream, "", args);
		}
		finally
		{
			result = (string)args[3];
		}
	}

	internal static void CallHostPairD(uint id, uint argument, out string result)
	{
		// Like the other single-input wrappers, the output is read from slot 2.
		object[] args = new object[3];
		args[0] = id;
		args[1] = argument;
		args[2] = null;
		Invoker invoker = DispatchHost.qw();
		Stream stream = DispatchHost.qx();
		try
		{
			invoker.uo(stream, "", args);
		}
		finally
		{
			result = (string)args[2];
		}
	}

	internal static void CallHostFourArgsAlt(uint id, string text, uint length, out string result)
	{
		// The array layout matches CallHostWithFourArgs; the caller's id selects the behaviour.
		object[] args = new object[4];
		args[0] = id;
		args[1] = text;
		args[2] = length;
		args[3] = null;
		Invoker invoker = DispatchHost.qw();
		Stream stream = DispatchHost.qx();
		try
		{
			invoker.uo(stream, "", args);
		}
		finally
		{
			result = (string)args[3];
		}
	}

	internal static void CallHostPairE(uint id, uint argument, out string result)
	{
		object[] args = new object[3];
		args[0] = id;
		args[1] = argument;
		args[2] = null;
		Invoker invoker = DispatchHost.qw();
		Stream stream = DispatchHost.qx();
		try
		{
			invoker.uo(stream, "", args);
		}
		finally
		{
			result = (string)args[2];
		}
	}

	internal static void CallHostFiveArgs(uint id, string first, string second, uint length, out string result)
	{
		// The output is read from slot 4, after the two strings and the length.
		object[] args = new object[5];
		args[0] = id;
		args[1] = first;
		args[2] = second;
		args[3] = length;
		args[4] = null;
		Invoker invoker = DispatchHost.qw();
		Stream stream = DispatchHost.qx();
		try
		{
			invoker.uo(stream, "", args);
		}
		finally
		{
			result = (string)args[4];
		}
	}

	internal static void CallHostPairF(uint id, uint argument, out string result)
	{
		object[] args = new object[3];
		args[0] = id;
		args[1] = argument;
		args[2] = null;
		Invoker invoker = DispatchHost.qw();
		Stream stream = DispatchHost.qx();
		try
		{
			invoker.uo(stream, "", args);
		}
		finally
		{
			result = (string)args[2];
		}
	}

	internal static void CallHostPairG(uint id, uint argument, out string result)
	{
		object[] args = new object[3];
		args[0] = id;
		args[1] = argument;
		args[2] = null;
		Invoker invoker = DispatchHost.qw();
		Stream stream = DispatchHost.qx();
		try
		{
			invoker.uo(stream, "", args);
		}
		finally
		{
			result = (string)args[2];
		}
	}

	internal static void CallHostPairH(uint id, uint argument, out string result)
	{
		object[] args = new object[3];
		args[0] = id;
		args[1] = argument;
		args[2] = null;
		Invoker invoker = DispatchHost.qw();
		Stream stream = DispatchHost.qx();
		try
		{
			invoker.uo(stream, "", args);
		}
		finally
		{
			result = (string)args[2];
		}
	}

	internal static void CallHostWithBytes(uint id, int kind, byte[] data, uint length, out string result)
	{
		// The array reference itself is stored in slot 2, and length is passed separately without
		// being compared to data.Length.
		object[] args = new object[5];
		args[0] = id;
		args[1] = kind;
		args[2] = data;
		args[3] = length;
		args[4] = null;
		Invoker invoker = DispatchHost.qw();
		Stream stream = DispatchHost.qx();
		try
		{
			invoker.uo(stream, "", args);
		}
		finally
		{
			result = (string)args[4];
		}
	}

	internal static void CallHostPairI(uint id, uint argument, out string result)
	{
		object[] args = new object[3];
		args[0] = id;
		args[1] = argument;
		args[2] = null;
		Invoker invoker = DispatchHost.qw();
		Stream stream = DispatchHost.qx();
		try
		{
			invoker.uo(stream, "", args);
		}
		finally
		{
			result = (string)args[2];
		}
	}

	internal static void CallHostWithIntArg(uint id, int value, uint length, out string result)
	{
		object[] args = new object[4];
		args[0] = id;
		// The value is boxed as Int32 and the length as UInt32, so the receiver can tell the two
		// slots apart by type.
		args[1] = value;
		args[2] = length;
		args[3] = null;
		Invoker invoker = DispatchHost.qw();
		Stream stream = DispatchHost.qx();
		try
		{
			invoker.uo(stream, "", args);
		}
		finally
		{
			result = (string)args[3];
		}
	}

	internal static void CallHostPairJ(uint id, uint argument, out string result)
	{
		object[] args = new object[3];
		args[0] = id;
		args[1] = argument;
		args[2] = null;
		Invoker invoker = DispatchHost.qw();
		Stream stream = DispatchHost.qx();
		try
		{
			invoker.uo(stream, "", args);
		}
		finally
		{
			result = (string)args[2];
		}
	}

	internal static void CallHostPairK(uint id, uint argument, out string result)
	{
		object[] args = new object[3];
		args[0] = id;
		args[1] = argument;
		args[2] = null;
		Invoker invoker = DispatchHost.qw();
		Stream stream = DispatchHost.qx();
		try
		{
			invoker.uo(stream, "", args);
		}
		finally
		{
			result = (string)args[2];
		}
	}

	internal static void CallHostWithBoolArg(uint id, bool flag, uint length, out string result)
	{
		// The flag is boxed as Boolean, and the output is again read from the last slot, index 3.
		object[] args = new object[4];
		args[0] = id;
		args[1] = flag;
		args[2] = length;
		args[3] = null;
		Invoker invoker = DispatchHost.qw();
		Stream stream = DispatchHost.qx();
		try
		{
			invoker.uo(stream, "", args);
		}
		finally
		{
			result = (string)args[3];
		}
	}
}
