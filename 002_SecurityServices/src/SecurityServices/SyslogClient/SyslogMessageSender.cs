/*
 * Wraps a transport-level syslog sender and, when the garbage collector finalizes the wrapper,
 * disconnects that transport and drops the reference.
 */
using Log4NetHelper;
using log4net;
using SE.CS.SyslogClient;
using SE.CS.SyslogClient.Transport;


namespace SecurityServices.SyslogClient
{
    public class SyslogMessageSender : ISyslogMessageSender
    {
        public SE.CS.SyslogClient.Transport.ISyslogMessageSender m_sender ;
        private static readonly ILog m_Logger = LogManager.GetLogger(typeof(SyslogMessageSender));



        public SyslogMessageSender(SE.CS.SyslogClient.Transport.ISyslogMessageSender sender)
        {
            LogHelper.Debug(m_Logger, "SyslogMessageSender ctor : begin");
            this.m_sender = sender;
            LogHelper.Debug(m_Logger, "SyslogMessageSender ctor : end");

        }

        /// <summary>
        /// Disconnect runs only on the finalizer thread, so the connection stays open until
        /// collection happens, which can be long after the wrapper is no longer used; nulling the
        /// field stops Disconnect from being called again on the same sender.
        /// </summary>
        ~SyslogMessageSender()
        {
            if (this.m_sender != null)
            {
                this.m_sender.Disconnect();
                this.m_sender = null;
            }

        }

    }
}
