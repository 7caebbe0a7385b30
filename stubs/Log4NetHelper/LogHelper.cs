// Stand-in for the maker's Log4NetHelper library, which is not served: a thin layer over log4net (the real
// package) that writes each message at its level when the logger has that level on.
using log4net;

namespace Log4NetHelper
{
    public static class LogHelper
    {
        public static void Debug(ILog logger, string message)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug(message);
            }
        }

        public static void Info(ILog logger, string message)
        {
            if (logger.IsInfoEnabled)
            {
                logger.Info(message);
            }
        }

        public static void Error(ILog logger, string message)
        {
            if (logger.IsErrorEnabled)
            {
                logger.Error(message);
            }
        }
    }
}
