using System.Runtime.InteropServices;

namespace SecurityServices
{
    /// <summary>
    /// Releases the security server's objects. Marshal.ReleaseComObject throws for an object that is not
    /// a COM object (as the in-memory stand-in of the server under Mono), so only COM objects are released.
    /// </summary>
    internal static class ComRelease
    {
        internal static int Release(object o)
        {
            return Marshal.IsComObject(o) ? Marshal.ReleaseComObject(o) : 0;
        }
    }
}
