/*
 * Dispose and the finalizer both run agm, with true from Dispose and false from the finalizer, and
 * each calls Diagnostics2.agr around it; defining CODE_ANALYSIS keeps the SuppressMessage
 * attributes.
 */
#define CODE_ANALYSIS

internal sealed partial class TrackedResource : System.IDisposable
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.CodeQuality.Analyzers", "CA1063:CallSystemIDisposableDispose")]
    ~TrackedResource()
    {
        Diagnostics2.agr(StringTable.aii(1670298261));
        agm(false);
        Diagnostics2.agr(StringTable.aii(1670298328));
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.CodeQuality.Analyzers", "CA1063:CallSystemIDisposableDispose")]
    public void Dispose()
    {
        Diagnostics2.agr(StringTable.aii(1670298349));
        agm(true);
        // Once Dispose has run agm(true), this stops the finalizer from running agm(false) again.
        System.GC.SuppressFinalize(this);
    }
}
