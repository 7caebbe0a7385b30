// Stand-in for the licence runtime's session handle that CommonLoadBrick acquires. The real runtime can't be
// had here, so the handle is never initialized and its cleanup fails. No key, setting or date changes that.
sealed class LicenseHandle
{
	private static readonly LicenseHandle m_Handle = new LicenseHandle();

	private LicenseHandle()
	{
	}

	internal static LicenseHandle Acquire(string licenseFilePath)
	{
		return m_Handle;
	}

	internal bool IsInitialized
	{
		get { return false; }
	}

	internal bool Cleanup()
	{
		return false;
	}
}
