using System.Runtime.InteropServices;

namespace SecurityServices.SyslogClient
{
    /// <summary>
    /// Dual COM interface to the size of the queue of syslog messages waiting to be sent.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISyslogMessageQueue
    {
        int GetQueueSize();

        bool SetQueueSize(int size);
    }
}
