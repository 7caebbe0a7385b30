/*
 * Builds syslog senders for TCP or UDP by constructing the matching transport sender, wrapping it
 * in SyslogMessageSender and returning it as ISyslogMessageSender. Each method logs begin and end
 * at debug level. A construction failure is logged at error level with its message and then
 * rethrown, so a caller gets either a sender or an exception, never null.
 */
using System;
using Log4NetHelper;
using log4net;
using SE.CS.SyslogClient.Transport;

namespace SecurityServices.SyslogClient
{
    public class SyslogMessageSenderFactory : ISyslogMessageSenderFactory
    {
        private static readonly ILog m_Logger = LogManager.GetLogger(typeof(SyslogMessageSenderFactory));
        public ISyslogMessageSender createSyslogTcpServer(string hostname, int port, int timeout, bool shouldAutoConnect = true)
        {
            LogHelper.Debug(m_Logger, "createSyslogTcpServer : begin");
            ISyslogMessageSender sender = null;
            try
            {
                // shouldAutoConnect, which defaults to true, and timeout are passed straight to
                // SyslogTcpSender; anything its constructor throws reaches the catch below.
                sender = new SyslogMessageSender(new SyslogTcpSender(hostname, port, timeout, shouldAutoConnect));
            }
            catch (Exception e)
            {
                sender = null;
                LogHelper.Error(m_Logger, "createSyslogTcpServer : exception thrown : " + e.Message);
                throw e;
                
            }
            

            LogHelper.Debug(m_Logger, "createSyslogTcpServer : end");
            return sender; 

        }

        public ISyslogMessageSender createSyslogUdpServer(string hostname, int port)
        {
            LogHelper.Debug(m_Logger, "createSyslogUdpServer : begin");
            ISyslogMessageSender sender = null;

            try
            {
                // The UDP path takes only host and port and has no timeout or auto-connect option.
                sender = new SyslogMessageSender(new SyslogUdpSender(hostname, port));
            }
            catch (Exception e)
            {
                sender = null;
                LogHelper.Error(m_Logger, "createSyslogUdpServer : exception thrown : " + e.Message);
                throw e;

            }

            

            LogHelper.Debug(m_Logger, "createSyslogUdpServer : end");
            return sender;

        }

    }
}
