using System.Runtime.InteropServices;

namespace SecurityServices
{
    /// <summary>
    /// Dual COM interface through which a caller registers the provider of the syslog message factory.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IContext
    {
        bool RegisterProvider(ISyslogMessageFactoryProvider provider);

        bool UnregisterProvider(ISyslogMessageFactoryProvider provider);
    }
}
