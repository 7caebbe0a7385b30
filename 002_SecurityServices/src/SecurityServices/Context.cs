
namespace SecurityServices
{
    /** @brief Implementation of ContextNetAPI.cs interface
      */
    public class Context : IContext
    {
        /// <summary>
        /// Static, so one provider is shared by every Context and read through
        /// getSyslogMessageFactoryProvider.
        /// </summary>
        private static ISyslogMessageFactoryProvider s_provider;

        /// <summary>
        /// The provider that this instance registered.
        /// </summary>
        private ISyslogMessageFactoryProvider m_provider;

        /// <summary>
        /// The finalizer clears the shared provider only when this instance registered it.
        /// </summary>
        ~Context()
        {
            if (s_provider == m_provider)
                s_provider = null;
        }

        /**
         * @brief Interface ContextNetAPI.cs methond
         */
        public bool RegisterProvider(ISyslogMessageFactoryProvider provider)
        {
            // Replaces any provider already registered. Always returns true.
            s_provider = provider;
            m_provider = provider;
            return true;
        }

        /**
         * @brief Interface ContextNetAPI.cs methond
         */
        public bool UnregisterProvider(ISyslogMessageFactoryProvider provider)
        {
            // This is reference equality on the interface, so only the registered instance can
            // unregister itself.
            if (s_provider == provider)
            {
                s_provider = null;
                return true;
            }
            return false;
        }

        /**
         * @brief Interface ContextNetAPI.cs methond
         */
        public static ISyslogMessageFactoryProvider getSyslogMessageFactoryProvider()
        {
            // May return null if no provider is registered, or after it was unregistered or
            // cleared by the finalizer of the Context that registered it.
            return s_provider;
        }
    }
}
