using System.Runtime.InteropServices;

namespace SecurityServices.SyslogClient
{
    /// <summary>
    /// Dual COM interface, the entry point of the syslog client: it hands out the sender factory, the
    /// message factory and the message catalogue.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISyslogClient
    {
        ISyslogMessageSenderFactory getSyslogMessageSenderFactory();

        ISyslogMessageFactory getSyslogMessageFactory();

        Messages.ICTI013Messages getCTI013Messages();
    }
}
