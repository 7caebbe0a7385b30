// Stand-in for wintrust's WinVerifyTrust, which this machine lacks. It verifies nothing and answers
// TRUST_E_PROVIDER_UNKNOWN.
using System;

static class TrustVerifier
{
	internal static uint VerifyTrust(IntPtr window, IntPtr action, IntPtr trustData)
	{
		return 0x800B0001;
	}
}
