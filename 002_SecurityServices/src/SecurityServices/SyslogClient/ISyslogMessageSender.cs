using System.Runtime.InteropServices;

namespace SecurityServices.SyslogClient
{
    /// <summary>
    /// Dual COM interface that marks a sender of syslog messages, as the sender factory creates it and the
    /// message factory takes it.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISyslogMessageSender
    {
    }
}
