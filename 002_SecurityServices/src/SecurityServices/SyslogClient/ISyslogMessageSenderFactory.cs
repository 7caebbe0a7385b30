using System.Runtime.InteropServices;

namespace SecurityServices.SyslogClient
{
    /// <summary>
    /// Dual COM interface that creates the senders of syslog messages, over TCP or UDP.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISyslogMessageSenderFactory
    {
        ISyslogMessageSender createSyslogTcpServer(string hostname, int port, int timeout, bool shouldAutoConnect = true);

        ISyslogMessageSender createSyslogUdpServer(string hostname, int port);
    }
}
