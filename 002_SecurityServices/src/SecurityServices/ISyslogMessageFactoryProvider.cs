/*
 * IUnknown-only COM interface, with no IDispatch side for late-bound callers, that hands out an
 * ISyslogMessageFactory.
 */
using System.Runtime.InteropServices;
using SecurityServices.SyslogClient;

namespace SecurityServices
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISyslogMessageFactoryProvider
    {
        ISyslogMessageFactory Provide();
    };
}
