/*
 * Routes explicit disposal and finalization into one Dispose(bool) overload, with logging around
 * each call; the define keeps the SuppressMessage attributes, which are compiled only when
 * CODE_ANALYSIS is set.
 */
#define CODE_ANALYSIS

using System.Diagnostics.CodeAnalysis;

sealed partial class ResourceHandle : System.IDisposable
{
    [SuppressMessage("Microsoft.CodeQuality.Analyzers", "CA1063:CallSystemIDisposableDispose")]
    ~ResourceHandle()
    {
        DebugLog.Write(EncodedStrings.Decode(1316528441));
        // False marks finalizer-driven cleanup, when other managed objects may already be
        // finalized.
        Dispose(false);
        DebugLog.Write(EncodedStrings.Decode(1316528614));
    }

    [SuppressMessage("Microsoft.CodeQuality.Analyzers", "CA1063:CallSystemIDisposableDispose")]
    public void Dispose()
    {
        DebugLog.Write(EncodedStrings.Decode(1316528529));
        Dispose(true);
        // Called after cleanup so the finalizer does not run a second disposal.
        System.GC.SuppressFinalize(obj:this);
    }
}
