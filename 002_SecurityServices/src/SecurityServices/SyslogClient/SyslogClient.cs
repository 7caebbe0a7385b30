using log4net;
using Log4NetHelper;
using System;


namespace SecurityServices.SyslogClient
{
    /// <summary>
    /// Client for Syslog.
    /// </summary>
    public class SyslogClient : ISyslogClient
    {
        /// <summary>
        /// One logger is shared by all instances and is keyed to this type.
        /// </summary>
        private static readonly ILog m_Logger = LogManager.GetLogger(typeof(SyslogClient));

        /// <summary>
        /// To get the instance of Syslog message sender factory.
        /// </summary>
        /// <returns>the instance of Syslog message sender factory</returns>
        /// <exception cref="System.Exception"></exception>
        public ISyslogMessageSenderFactory getSyslogMessageSenderFactory()
        {
            LogHelper.Debug(m_Logger, "getSyslogMessageSenderFactory : begin");
            ISyslogMessageSenderFactory retFactory = null;

            try
            {
                retFactory = new SyslogMessageSenderFactory();
            }
            catch (Exception e)
            {
                retFactory = null;
                LogHelper.Error(m_Logger, "getSyslogMessageSenderFactory throws exception : " + e.Message);
                throw e;
            }

            LogHelper.Debug(m_Logger, "getSyslogMessageSenderFactory : end");
            return retFactory;
        }

        /// <summary>
        /// To get the instance of Syslog message factory.
        /// </summary>
        /// <returns>the instance of Syslog message factory</returns>
        /// <exception cref="System.Exception"></exception>
        public ISyslogMessageFactory getSyslogMessageFactory()
        {
            LogHelper.Debug(m_Logger, "getSyslogMessageFactory : begin");
            ISyslogMessageFactory retFactory = null;

            try
            {
                retFactory = new SyslogMessageFactory();
            }
            catch (Exception e)
            {
                retFactory = null;
                LogHelper.Error(m_Logger, "getSyslogMessageFactory throws exception : " + e.Message);
                throw e;
            }

            LogHelper.Debug(m_Logger, "getSyslogMessageFactory : end");
            return retFactory;
        }

        /// <summary>
        /// To get the instance of CTI013 message .
        /// </summary>
        /// <returns>the instance of CTI013 message  factory</returns>
        /// <exception cref="System.Exception"></exception>
        public Messages.ICTI013Messages getCTI013Messages()
        {
            LogHelper.Debug(m_Logger, "getCTI013Messages : begin");
            Messages.ICTI013Messages retFactory = null;

            try
            {
                retFactory = new Messages.CTI013Messages();
            }
            catch (Exception e)
            {
                retFactory = null;
                LogHelper.Error(m_Logger, "getCTI013Messages throws exception : " + e.Message);
                throw e;
            }

            LogHelper.Debug(m_Logger, "getCTI013Messages : end");
            return retFactory;
        }
    }
}
