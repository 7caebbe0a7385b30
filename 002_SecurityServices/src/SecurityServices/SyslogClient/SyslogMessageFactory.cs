/*
 * Accepts security audit events from callers, hands them to a single worker thread, and forwards
 * each one to the static syslog factory of the SE.CS.SyslogClient library after converting this
 * assembly's event enums into that library's types. Each public message method packs its arguments
 * into a ThreadData, enqueues a callback through QueueUserWorkItem, and returns without waiting
 * for the send. On the worker, the matching Do...(Object) method unpacks the slots and calls the
 * typed overload, which does the conversion and the send. QueueUserWorkItem records a queue
 * overflow, or the queue filling past 80%, in two locked flags. ManageAuditMessages runs at the
 * start of each worker callback, clears those flags and sends a security message for each one it
 * finds. The application name, sender and standard are copied into static properties of the
 * library factory whenever any of them is set, so every user of that library in the process shares
 * them.
 */
using Log4NetHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using SE.CS.SyslogClient;
using System.IO;
using SecurityServices.SyslogClient.Events;
using SecurityServices.SyslogClient.Messages;

namespace SecurityServices.SyslogClient
{
    /// <summary>
    /// Implements both the message-creation and the queue-size interfaces. The one SingleThreadPool
    /// created in the constructor is the only queue, so all seven message kinds share its capacity.
    /// </summary>
    public class SyslogMessageFactory: ISyslogMessageFactory, ISyslogMessageQueue
    {
        // Attributes
        private static readonly log4net.ILog m_Logger = log4net.LogManager.GetLogger(typeof(SyslogMessageFactory));
        /// <summary>
        /// Kept so that GetAppName can return it. The value the library actually uses is the static
        /// copy written by updateSyslogMessageFactoryParams.
        /// </summary>
        private String m_appName;
        /// <summary>
        /// Held as the concrete wrapper type rather than the interface, because
        /// updateSyslogMessageFactoryParams needs its inner m_sender field. While this is null,
        /// every worker callback drops its message.
        /// </summary>
        private SyslogMessageSender m_sender;
        /// <summary>
        /// Starts as the enum's default, with underlying value zero, until SetTargetStandard is
        /// called. It is held in the library's enum type and converted back by value in
        /// GetTargetStandard.
        /// </summary>
        private SE.CS.SyslogClient.Events.Standard m_standard = default(SE.CS.SyslogClient.Events.Standard);
        /// <summary>
        /// Owns the worker thread and its queue. It is also the lock object in QueueUserWorkItem,
        /// so concurrent callers cannot interleave their count, enqueue and count steps.
        /// </summary>
        private SingleThreadPool m_singleThreadPool;
        /// <summary>
        /// Lock for m_bQueueOverflow, which caller threads set in QueueUserWorkItem and the worker
        /// reads and clears in ManageAuditMessages.
        /// </summary>
        private object m_bQueueOverflowObj = new object();
        private bool m_bQueueOverflow = false;
        /// <summary>
        /// Lock for m_bQueueNearlyFull, which follows the same pattern as the overflow flag:
        /// callers set it and the worker clears it.
        /// </summary>
        private object m_bQueueNearlyFullObj = new object();
        /// <summary>
        /// Set once for each upward crossing of the 80% fill level, and stays true until the next
        /// worker callback reports it.
        /// </summary>
        private bool m_bQueueNearlyFull = false;
        
        /// <summary>
        /// Class to pass more than one object from the caller thread to the other thread
        /// </summary>
        public class ThreadData
        {
            /// <summary>
            /// Untyped slots filled by position. Each Do...(Object) method casts them back in the
            /// same order. If the packing order and the casts disagree, InvalidCastException is
            /// thrown before the typed overload's try block is reached. Enum arguments are boxed
            /// here.
            /// </summary>
            public Object m_arg1;
            public Object m_arg2;
            public Object m_arg3;
            public Object m_arg4;
            public Object m_arg5;
            public Object m_arg6;

            /// <summary>
            /// Unused slots are passed as null. Backup, Configuration, Credential, System and
            /// Security messages fill only the leading slots.
            /// </summary>
            public ThreadData(Object o1, Object o2, Object o3, Object o4, Object o5, Object o6)
            {
                m_arg1 = o1;
                m_arg2 = o2;
                m_arg3 = o3;
                m_arg4 = o4;
                m_arg5 = o5;
                m_arg6 = o6;
            }

            public override string ToString()
            {
                // Builds a parenthesised, comma-separated list of the non-null slots. For example,
                // ThreadData(BackupEvent.BACKUP, "msg", "obj", null, null, null) gives
                // "(BACKUP,msg,obj)".
                string outputString = "(";

                if (m_arg1 != null)
                    outputString += m_arg1.ToString();

                // A comma goes before every slot after the first. A null first slot with a
                // non-null second gives "(,x)", while a null slot in the middle is skipped with no
                // empty entry, so (a, null, c) gives "(a,c)".
                if (m_arg2 != null)
                    outputString += "," + m_arg2.ToString();

                if (m_arg3 != null)
                    outputString += "," + m_arg3.ToString();

                if (m_arg4 != null)
                    outputString += "," + m_arg4.ToString();

                if (m_arg5 != null)
                    outputString += "," + m_arg5.ToString();

                if (m_arg6 != null)
                    outputString += "," + m_arg6.ToString();

                outputString += ")";
                // Object.ToString returns the full type name, so the result starts with
                // SecurityServices.SyslogClient.SyslogMessageFactory+ThreadData and is followed by
                // the list.
                return base.ToString() + ": " + outputString;
            }
        }

        /// <summary>
        /// Syslog message factory::constructor
        /// </summary>
        public SyslogMessageFactory()
        {
            LogHelper.Debug(m_Logger, "SyslogMessageFactory ctor");
            // QueueUserWorkItem starts this pool whenever it finds it not started. That covers
            // first use and also use after SetSender(null) has stopped it.
            m_singleThreadPool = new SingleThreadPool(50);
        }

        /// <summary>
        /// Stops the pool's worker when the garbage collector finalises the factory, then clears
        /// the overflow flag and the two lock fields.
        /// </summary>
        ~SyslogMessageFactory()
        {
            m_singleThreadPool.Stop();

            m_bQueueOverflow = false;
            m_bQueueOverflowObj = null;
            m_bQueueNearlyFullObj = null;
        }

        /// <summary>
        /// Returns the application name
        /// </summary>
        public string GetAppName()
        {
            return m_appName;
        }

        /// <summary>
        /// Sets the application name
        /// </summary>
        /// <param name="AppName">Name of the application</param>
        public void SetAppName(String AppName)
        {
            // Storing the name here does not reach the library. updateSyslogMessageFactoryParams
            // copies it, along with the current sender and standard, into the library's static
            // settings.
            m_appName = AppName;
            updateSyslogMessageFactoryParams();
        }

        /// <summary>
        /// Sets the sender
        /// </summary>
        /// <param name="sender">Sender of syslog messages</param>
        public void SetSender(ISyslogMessageSender sender)
        {
            LogHelper.Debug(m_Logger, "SetSender : begin");
            LogHelper.Debug(m_Logger, "SetSender : sender = " + ((sender == null) ? "null" : sender.ToString()));
            // Explicit cast: null passes through, but any ISyslogMessageSender that is not a
            // SyslogMessageSender throws InvalidCastException here, before any state changes.
            m_sender = (SyslogMessageSender)sender;
            // A null sender stops the worker. Any callback that still runs while m_sender is null
            // returns at its null check, and a later enqueue restarts the pool.
            if (null == m_sender)
                m_singleThreadPool.Stop();
            // With a null sender, the library's static Sender keeps its previous value, because
            // updateSyslogMessageFactoryParams copies only a non-null one.
            updateSyslogMessageFactoryParams();
            LogHelper.Debug(m_Logger, "SetSender : end");
        }

        /// <summary>
        /// Returns the sender
        /// </summary>
        /// <returns>The sender of syslog messages</returns>
        public ISyslogMessageSender GetSender()
        {
            return m_sender;
        }

        /// <summary>
        /// Sets the targeted standard
        /// </summary>
        /// <param name="standard">standard of syslog messages to create</param>
        public void SetTargetStandard(SecurityServices.SyslogClient.Events.Standard standard)
        {
            // An enum-to-enum cast converts by underlying number. Each SecurityServices standard
            // value must therefore share its number with the matching library value.
            m_standard = (SE.CS.SyslogClient.Events.Standard)standard;
            updateSyslogMessageFactoryParams();
        }

        /// <summary>
        /// Returns the threads pool queue size
        /// </summary>
        /// <returns>The threads pool queue size</returns>
        public int GetQueueSize()
        {
            // Reads the capacity from the pool itself rather than caching it here.
            return m_singleThreadPool.GetQueueSize();
        }

        /// <summary>
        /// Sets the threads pool queue size
        /// </summary>
        /// <param name="size">Queue size</param>
        /// <returns>True if set to given queue size</returns>
        public bool SetQueueSize(int size)
        {
            // Zero and negative sizes are refused without touching the pool. A positive size is
            // passed on unchanged, and true is returned without checking what the pool did with
            // it.
            if (size <= 0)
                return false;

            // Changing the capacity also moves the 80% nearly-full threshold used in
            // QueueUserWorkItem; for example, going from 20 to 100 moves it from 16 to 80 items.
            m_singleThreadPool.SetQueueSize(size);
            return true;
        }

        /// <summary>
        /// Updates the underlying syslog message factory params
        /// </summary>
        private void updateSyslogMessageFactoryParams()
        {
            // These are static properties of the library factory, so they apply to every caller of
            // that library in the process. The last SyslogMessageFactory instance to set them
            // wins.
            SE.CS.SyslogClient.SyslogMessageFactory.AppName = m_appName;
            // Only a non-null sender is copied, so clearing m_sender leaves the library with the
            // previous sender. Sends are still blocked by the m_sender null checks in the worker
            // methods.
            if (null != m_sender)
                SE.CS.SyslogClient.SyslogMessageFactory.Sender = m_sender.m_sender;
            // Written on every update, so the library receives m_standard's default value until
            // SetTargetStandard has been called.
            SE.CS.SyslogClient.SyslogMessageFactory.TargetedStandard = m_standard;
        }

        /// <summary>
        /// Returns the targeted standard
        /// </summary>
        /// <returns>Targeted standard</returns>
        public SecurityServices.SyslogClient.Events.Standard GetTargetStandard()
        {
            // Reverses the cast in SetTargetStandard, again by underlying number.
            return (SecurityServices.SyslogClient.Events.Standard)m_standard;
        }

        /// <summary>
        /// Enqueues a work item in the single thread pool and detects overflow or nearly full queue
        /// </summary>
        /// <param name="callBack">work</param>
        /// <param name="state">parameters</param>
        private void QueueUserWorkItem(System.Threading.WaitCallback callBack, object state)
        {
            // Locking the pool serialises concurrent callers, so the count before, the enqueue and
            // the count after all belong to one enqueue.
            lock (m_singleThreadPool)
            {
                int uwBefore = m_singleThreadPool.GetUserWorkItemCount();
                // The pool is started right after the attempt even when the enqueue fails. An
                // overflow therefore still leaves a running worker that can report it later.
                bool bResult = m_singleThreadPool.QueueUserWorkItem(callBack, state);

                // starting pool if not
                if (!m_singleThreadPool.IsStarted())
                    m_singleThreadPool.Start();

                // A refused item is dropped, not retried; only the flag is set. The overflow
                // message goes out at the start of the next worker callback that runs, through
                // ManageAuditMessages.
                if (bResult == false)
                {
                    lock (m_bQueueOverflowObj)
                    {
                        m_bQueueOverflow = true;
                    }
                    LogHelper.Debug(m_Logger, "overflow detected, arguments used for call to QueueUserWorkItem will not be used");
                    return;
                }

                // Counts are read again only after a successful enqueue. If the worker took items
                // between the two reads, uwAfter may not exceed uwBefore, and no nearly-full check
                // is made for this call.
                int uwAfter = m_singleThreadPool.GetUserWorkItemCount();
                int queueSize = m_singleThreadPool.GetQueueSize();

                // dealing with nearly full detection
                if (uwAfter > uwBefore)
                {
                    // Integer form of uwBefore/queueSize <= 0.8 < uwAfter/queueSize, so the flag
                    // is set only when this enqueue crosses 80% from at or below to above. With
                    // queueSize 50, going from 40 to 41 gives 4000 <= 4000 and 4000 < 4100, so it
                    // fires. Going from 39 to 40 fails 4000 < 4000. Going from 41 to 42 fails the
                    // first test, so a queue that stays above 80% is reported once per crossing.
                    if (uwBefore * 100 <= queueSize * 80 && queueSize * 80 < uwAfter * 100)
                    {
                        lock (m_bQueueNearlyFullObj)
                        {
                            LogHelper.Debug(m_Logger, "queue nearly full detected");
                            m_bQueueNearlyFull = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends syslog messages about nearly full or overflow detection of the syslog messages queue.
        /// </summary>
        private void ManageAuditMessages()
        {
            // Runs on the worker thread before every queued message is sent, turning the flags set
            // by QueueUserWorkItem into syslog security messages.
            bool bNearlyQueueFull = false;
            bool bQueueOverflow = false;

            // The flag is read and cleared under one lock, so a caller cannot set it between the
            // two steps. Each setting is reported at most once.
            lock (m_bQueueNearlyFullObj)
            {
                bNearlyQueueFull = m_bQueueNearlyFull;
                if (m_bQueueNearlyFull == true)
                    m_bQueueNearlyFull = false;
            }

            if (bNearlyQueueFull == true)
            {
                LogHelper.Debug(m_Logger, "queue nearly full management");

                CTI013Messages messages = new CTI013Messages();
                var message = messages.AuditStorageNearlyFull_LessThan_X_OfSpaceOnTheAuditPartitionn();
                // The message text carries an x% placeholder. 20% is the space left above the 80%
                // threshold checked in QueueUserWorkItem.
                message = message.Replace("x%", "20%");

                // Sent by calling the typed DoSecurityMessage directly on the worker rather than
                // through SecurityMessage. The report therefore needs no queue slot and does not
                // run ManageAuditMessages again.
                DoSecurityMessage(SecurityEvent.AUDIT_STORAGE_NEARLY_FULL, message);
            }

            // Handled after the nearly-full flag, so when both are pending the nearly-full message
            // is sent first.
            lock (m_bQueueOverflowObj)
            {
                bQueueOverflow = m_bQueueOverflow;
                if (m_bQueueOverflow == true)
                    m_bQueueOverflow = false;
            }

            if (bQueueOverflow == true)
            {
                LogHelper.Debug(m_Logger, "overflow management");

                CTI013Messages messages = new CTI013Messages();
                var message = messages.AuditProcessingFailure_Overflow();

                // Also sent directly, and like every send it is skipped when m_sender is null. In
                // that case the flag has already been cleared, so that overflow is not reported
                // later.
                DoSecurityMessage(SecurityEvent.AUDIT_PROCESSING_FAILURE, message);
            }
        }

        /// <summary>
        /// Authentication message interface
        /// </summary>
        /// <param name="processName">name of the process to target in message</param>
        /// <param name="ev">Authentication event</param>
        /// <param name="message">Message</param>
        /// <param name="localInterface">Local interface name</param>
        /// <param name="peer">peer host</param>
        /// <param name="userLogin">user login</param>
        public void AuthenticationMessage(string processName, AuthenticationEvent ev, string message,
            string localInterface, string peer, string userLogin)
        {
            // The argument order here fixes the slot order that DoAuthenticationMessage(Object)
            // reads back. The call returns once the item is queued or refused, without waiting for
            // the send.
            ThreadData data = new ThreadData(processName, ev, message, localInterface, peer, userLogin);
            QueueUserWorkItem(new System.Threading.WaitCallback(DoAuthenticationMessage), data);
        }

        /// <summary>
        /// Worker-side entry point: it reports pending queue conditions first, then unpacks the six
        /// slots and sends.
        /// </summary>
        private void DoAuthenticationMessage(Object obj)
        {
            ManageAuditMessages();

            ThreadData data = (ThreadData)obj;
            string processName = (string)data.m_arg1;
            AuthenticationEvent ev = (AuthenticationEvent)data.m_arg2;
            string message = (string)data.m_arg3;
            string localInterface = (string)data.m_arg4;
            string peer = (string)data.m_arg5;
            string userLogin = (string)data.m_arg6;
            // Overload resolution picks the typed method, because the arguments are no longer of
            // type object.
            DoAuthenticationMessage(processName, ev, message, localInterface, peer, userLogin);
        }

        /// <summary>
        /// Runs on the worker. It checks the sender, maps the event to the library enum and calls
        /// the library's static AuthenticationMessage; every exception is caught and logged, so
        /// none leaves this method.
        /// </summary>
        private void DoAuthenticationMessage(string processName, AuthenticationEvent ev, string message,
            string localInterface, string peer, string userLogin)
        {
            LogHelper.Debug(m_Logger, "AuthenticationMessage : begin");
            try
            {
                // check if m_sender is not set to null
                if (null == m_sender)
                {
                    LogHelper.Debug(m_Logger, "AuthenticationMessage : abort, m_sender set to null");
                    return;
                }

                // conversion to C# type
                SE.CS.SyslogClient.Events.AuthenticationEvent.AuthenticationEventType cs_ev;

                // Maps each of the six authentication events explicitly. Any other value throws
                // ArgumentOutOfRangeException, which the catch below logs, and no message is sent.
                switch (ev)
                {
                    case AuthenticationEvent.CONNECTION_SUCCESS:
                        cs_ev = SE.CS.SyslogClient.Events.AuthenticationEvent.CONNECTION_SUCCESS;
                        break;
                    case AuthenticationEvent.CONNECTION_INVALID_CREDENTIAL:
                        cs_ev = SE.CS.SyslogClient.Events.AuthenticationEvent.CONNECTION_INVALID_CREDENTIAL;
                        break;
                    case AuthenticationEvent.CONNECTION_FAILURE:
                        cs_ev = SE.CS.SyslogClient.Events.AuthenticationEvent.CONNECTION_FAILURE;
                        break;
                    case AuthenticationEvent.CONNECTION_FAILURE_AND_BLOCK:
                        cs_ev = SE.CS.SyslogClient.Events.AuthenticationEvent.CONNECTION_FAILURE_AND_BLOCK;
                        break;
                    case AuthenticationEvent.CONNECTION_FAILURE_ON_BLOCKED:
                        cs_ev = SE.CS.SyslogClient.Events.AuthenticationEvent.CONNECTION_FAILURE_ON_BLOCKED;
                        break;
                    case AuthenticationEvent.DISCONNECTION:
                        cs_ev = SE.CS.SyslogClient.Events.AuthenticationEvent.DISCONNECTION;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("ev");
                }

                // calling syslog helper method
                SE.CS.SyslogClient.SyslogMessageFactory.AuthenticationMessage(processName, cs_ev, message, localInterface, peer, userLogin);
            }
            catch (IOException ex)
            {
                // IOException and all other exceptions are logged the same way, with only the
                // exception's Message text.
                LogHelper.Error(m_Logger, "AuthenticationMessage throws exception : " + ex.Message);
            }
            catch (Exception ex)
            {
                LogHelper.Error(m_Logger, "AuthenticationMessage throws exception : " + ex.Message);
            }
            LogHelper.Debug(m_Logger, "AuthenticationMessage : end");
        }

        /// <summary>
        /// Authorization message interface
        /// </summary>
        /// <param name="processName">name of the process to target in message</param>
        /// <param name="ev">Authorization event</param>
        /// <param name="message">Message</param>
        /// <param name="userLogin">user login</param>
        /// <param name="objectUsed">Object targeted</param>
        /// <param name="action">Authorization action</param>
        public void AuthorizationMessage(string processName, AuthorizationEvent ev, string message,
            string userLogin, string objectUsed, AuthorizationAction action)
        {
            // The sixth slot holds the boxed AuthorizationAction, which
            // DoAuthorizationMessage(Object) reads back as that type.
            ThreadData data = new ThreadData(processName, ev, message, userLogin, objectUsed, action);
            QueueUserWorkItem(new System.Threading.WaitCallback(DoAuthorizationMessage), data);
        }

        private void DoAuthorizationMessage(Object obj)
        {
            // Pending overflow and nearly-full reports go out before this authorization message.
            ManageAuditMessages();

            ThreadData data = (ThreadData)obj;
            string processName = (string)data.m_arg1;
            AuthorizationEvent ev = (AuthorizationEvent)data.m_arg2;
            string message = (string)data.m_arg3;
            string userLogin = (string)data.m_arg4;
            string objectUsed = (string)data.m_arg5;
            AuthorizationAction action = (AuthorizationAction)data.m_arg6;
            DoAuthorizationMessage(processName, ev, message, userLogin, objectUsed, action);
        }

        /// <summary>
        /// Needs two conversions, one for the event and one for the action. An unknown value in
        /// either aborts the send through the catch.
        /// </summary>
        private void DoAuthorizationMessage(string processName, AuthorizationEvent ev, string message,
            string userLogin, string objectUsed, AuthorizationAction action)
        {
            LogHelper.Debug(m_Logger, "AuthorizationMessage : begin");
            try
            {
                // check if m_sender is not set to null
                if (null == m_sender)
                {
                    LogHelper.Debug(m_Logger, "AuthorizationMessage : abort, m_sender set to null");
                    return;
                }

                // conversion to C# type
                SE.CS.SyslogClient.Events.AuthorizationEvent.AuthorizationEventType cs_ev;
                // Three events are mapped; any other value throws and is logged below.
                switch (ev)
                {
                    case AuthorizationEvent.OPERATION_UNAUTHORIZED:
                        cs_ev = SE.CS.SyslogClient.Events.AuthorizationEvent.OPERATION_UNAUTHORIZED;
                        break;
                    case AuthorizationEvent.OPERATION_AUTHORIZED:
                        cs_ev = SE.CS.SyslogClient.Events.AuthorizationEvent.OPERATION_AUTHORIZED;
                        break;
                    case AuthorizationEvent.OPERATION_AUTHORIZED_FORWARDED:
                        cs_ev = SE.CS.SyslogClient.Events.AuthorizationEvent.OPERATION_AUTHORIZED_FORWARDED;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("ev");
                }

                // conversion to C# type
                SE.CS.SyslogClient.Events.AuthorizationAction cs_action;
                // Maps the action by name from this assembly's enum to the library's, covering
                // Create, Delete, Read and Update.
                switch (action)
                {
                    case AuthorizationAction.Create:
                        cs_action = SE.CS.SyslogClient.Events.AuthorizationAction.Create;
                        break;
                    case AuthorizationAction.Delete:
                        cs_action = SE.CS.SyslogClient.Events.AuthorizationAction.Delete;
                        break;
                    case AuthorizationAction.Read:
                        cs_action = SE.CS.SyslogClient.Events.AuthorizationAction.Read;
                        break;
                    case AuthorizationAction.Update:
                        cs_action = SE.CS.SyslogClient.Events.AuthorizationAction.Update;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("action");
                }

                // calling syslog helper method
                SE.CS.SyslogClient.SyslogMessageFactory.AuthorizationMessage(processName, cs_ev, message, userLogin, objectUsed, cs_action);
            }
            catch (Exception ex)
            {
                // Catches every exception, including the ArgumentOutOfRangeException from either
                // switch.
                LogHelper.Error(m_Logger, "AuthorizationMessage throws exception : " + ex.Message);
            }
            LogHelper.Debug(m_Logger, "AuthorizationMessage : end");
        }

        /// <summary>
        /// Backup message interface
        /// </summary>
        /// <param name="ev">Backup event</param>
        /// <param name="message">Message</param>
        /// <param name="objectName">Backuped object name</param>
        public void BackupMessage(BackupEvent ev, string message, string objectName)
        {
            // Uses only three slots; the rest stay null and are left out of ThreadData.ToString.
            ThreadData data = new ThreadData(ev, message, objectName, null, null, null);
            QueueUserWorkItem(new System.Threading.WaitCallback(DoBackupMessage), data);
        }

        private void DoBackupMessage(Object obj)
        {
            ManageAuditMessages();

            ThreadData data = (ThreadData)obj;
            BackupEvent ev = (BackupEvent)data.m_arg1;
            string message = (string)data.m_arg2;
            string objectName = (string)data.m_arg3;
            DoBackupMessage(ev, message, objectName);
        }

        /// <summary>
        /// Same sequence as the other typed senders: a null sender aborts, BACKUP or RESTORE is
        /// mapped, and any other value throws into the catch.
        /// </summary>
        private void DoBackupMessage(BackupEvent ev, string message, string objectName)
        {
            LogHelper.Debug(m_Logger, "BackupMessage : begin");
            try
            {
                // check if m_sender is not set to null
                if (null == m_sender)
                {
                    LogHelper.Debug(m_Logger, "BackupMessage : abort, m_sender set to null");
                    return;
                }

                // conversion to C# type
                SE.CS.SyslogClient.Events.BackupEvent.BackupEventType cs_ev;
                switch (ev)
                {
                    case BackupEvent.BACKUP:
                        cs_ev = SE.CS.SyslogClient.Events.BackupEvent.BACKUP;
                        break;
                    case BackupEvent.RESTORE:
                        cs_ev = SE.CS.SyslogClient.Events.BackupEvent.RESTORE;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("ev");
                }

                // calling syslog helper method
                SE.CS.SyslogClient.SyslogMessageFactory.BackupMessage(cs_ev, message, objectName);
            }
            catch (Exception ex)
            {
                LogHelper.Error(m_Logger, "BackupMessage throws exception : " + ex.Message);
            }
            LogHelper.Debug(m_Logger, "BackupMessage : end");
        }

        /// <summary>
        /// Configuration message interface
        /// </summary>
        /// <param name="ev">Configuration event</param>
        /// <param name="message">Message</param>
        /// <param name="objectName">Object name</param>
        /// <param name="value">New value</param>
        public void ConfigurationMessage(ConfigurationEvent ev, string message,
            string objectName, string value)
        {
            // Four slots, holding event, message, object name and new value in the order
            // DoConfigurationMessage(Object) reads them.
            ThreadData data = new ThreadData(ev, message, objectName, value, null, null);
            QueueUserWorkItem(new System.Threading.WaitCallback(DoConfigurationMessage), data);
        }

        private void DoConfigurationMessage(Object obj)
        {
            ManageAuditMessages();

            ThreadData data = (ThreadData)obj;
            ConfigurationEvent ev = (ConfigurationEvent)data.m_arg1;
            string message = (string)data.m_arg2;
            string objectName = (string)data.m_arg3;
            string value = (string)data.m_arg4;
            DoConfigurationMessage(ev, message, objectName, value);
        }

        /// <summary>
        /// Maps thirteen configuration events one to one onto the library's values. An unmapped
        /// value is logged and the message is dropped.
        /// </summary>
        private void DoConfigurationMessage(ConfigurationEvent ev, string message, string objectName, string value)
        {
            LogHelper.Debug(m_Logger, "ConfigurationMessage : begin");
            try
            {
                // check if m_sender is not set to null
                if (null == m_sender)
                {
                    LogHelper.Debug(m_Logger, "ConfigurationMessage : abort, m_sender set to null");
                    return;
                }

                // conversion to C# type
                SE.CS.SyslogClient.Events.ConfigurationEvent.ConfigurationEventType cs_ev;
                switch (ev)
                {
                    case ConfigurationEvent.FIRMWARE_UPDATE:
                        cs_ev = SE.CS.SyslogClient.Events.ConfigurationEvent.FIRMWARE_UPDATE;
                        break;
                    case ConfigurationEvent.FIRMWARE_INVALID:
                        cs_ev = SE.CS.SyslogClient.Events.ConfigurationEvent.FIRMWARE_INVALID;
                        break;
                    case ConfigurationEvent.CS_CONFIGURATION_CHANGE:
                        cs_ev = SE.CS.SyslogClient.Events.ConfigurationEvent.CS_CONFIGURATION_CHANGE;
                        break;
                    case ConfigurationEvent.CS_CONFIGURATION_ACCESS:
                        cs_ev = SE.CS.SyslogClient.Events.ConfigurationEvent.CS_CONFIGURATION_ACCESS;
                        break;
                    case ConfigurationEvent.CS_CONFIGURATION_USE_ATTEMPT:
                        cs_ev = SE.CS.SyslogClient.Events.ConfigurationEvent.CS_CONFIGURATION_USE_ATTEMPT;
                        break;
                    case ConfigurationEvent.CS_CONFIGURATION_INVALID:
                        cs_ev = SE.CS.SyslogClient.Events.ConfigurationEvent.CS_CONFIGURATION_INVALID;
                        break;
                    case ConfigurationEvent.TIME_CHANGE:
                        cs_ev = SE.CS.SyslogClient.Events.ConfigurationEvent.TIME_CHANGE;
                        break;
                    case ConfigurationEvent.TIME_UNEXPECTED:
                        cs_ev = SE.CS.SyslogClient.Events.ConfigurationEvent.TIME_UNEXPECTED;
                        break;
                    case ConfigurationEvent.VALUE_FORCING:
                        cs_ev = SE.CS.SyslogClient.Events.ConfigurationEvent.VALUE_FORCING;
                        break;
                    case ConfigurationEvent.CONFIGURATION_CHANGE:
                        cs_ev = SE.CS.SyslogClient.Events.ConfigurationEvent.CONFIGURATION_CHANGE;
                        break;
                    case ConfigurationEvent.CONFIGURATION_ACCESS:
                        cs_ev = SE.CS.SyslogClient.Events.ConfigurationEvent.CONFIGURATION_ACCESS;
                        break;
                    case ConfigurationEvent.CONFIGURATION_INVALID:
                        cs_ev = SE.CS.SyslogClient.Events.ConfigurationEvent.CONFIGURATION_INVALID;
                        break;
                    case ConfigurationEvent.CODE_INVALID:
                        cs_ev = SE.CS.SyslogClient.Events.ConfigurationEvent.CODE_INVALID;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("ev");
                }

                // calling syslog helper method
                SE.CS.SyslogClient.SyslogMessageFactory.ConfigurationMessage(cs_ev, message, objectName, value);
            }
            catch (Exception ex)
            {
                LogHelper.Error(m_Logger, "ConfigurationMessage throws exception : " + ex.Message);
            }
            LogHelper.Debug(m_Logger, "ConfigurationMessage : end");
        }

        /// <summary>
        /// Credential message interface
        /// </summary>
        /// <param name="ev">Credential event</param>
        /// <param name="message">Message</param>
        /// <param name="name">Name</param>
        public void CredentialMessage(SecurityServices.SyslogClient.Events.CredentialEvent ev, string message, string name)
        {
            // Three slots, holding event, message and name.
            ThreadData data = new ThreadData(ev, message, name, null, null, null);
            QueueUserWorkItem(new System.Threading.WaitCallback(DoCredentialMessage), data);
        }

        private void DoCredentialMessage(Object obj)
        {
            ManageAuditMessages();

            ThreadData data = (ThreadData)obj;
            SecurityServices.SyslogClient.Events.CredentialEvent ev = (SecurityServices.SyslogClient.Events.CredentialEvent)data.m_arg1;
            string message = (string)data.m_arg2;
            string name = (string)data.m_arg3;
            DoCredentialMessage(ev, message, name);
        }

        /// <summary>
        /// Five credential events are mapped. The library call receives the converted event, with
        /// the message and name unchanged.
        /// </summary>
        private void DoCredentialMessage(SecurityServices.SyslogClient.Events.CredentialEvent ev, string message, string name)
        {
            LogHelper.Debug(m_Logger, "CredentialMessage : begin");
            try
            {
                // check if m_sender is not set to null
                if (null == m_sender)
                {
                    LogHelper.Debug(m_Logger, "CredentialMessage : abort, m_sender set to null");
                    return;
                }

                // conversion to C# type
                SE.CS.SyslogClient.Events.CredentialEvent.CredentialEventType cs_ev;
                switch (ev)
                {
                    case SecurityServices.SyslogClient.Events.CredentialEvent.USERACCOUNT_CHANGE:
                        cs_ev = SE.CS.SyslogClient.Events.CredentialEvent.USERACCOUNT_CHANGE;
                        break;
                    case SecurityServices.SyslogClient.Events.CredentialEvent.CERTIFICATE_CHANGE:
                        cs_ev = SE.CS.SyslogClient.Events.CredentialEvent.CERTIFICATE_CHANGE;
                        break;
                    case SecurityServices.SyslogClient.Events.CredentialEvent.CERTIFICATE_ENROLMENT_FAILURE:
                        cs_ev = SE.CS.SyslogClient.Events.CredentialEvent.CERTIFICATE_ENROLMENT_FAILURE;
                        break;
                    case SecurityServices.SyslogClient.Events.CredentialEvent.CERTIFICATE_ABOUT_TO_EXPIRE:
                        cs_ev = SE.CS.SyslogClient.Events.CredentialEvent.CERTIFICATE_ABOUT_TO_EXPIRE;
                        break;
                    case SecurityServices.SyslogClient.Events.CredentialEvent.CERTIFICATE_EXPIRED:
                        cs_ev = SE.CS.SyslogClient.Events.CredentialEvent.CERTIFICATE_EXPIRED;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("ev");
                }

                // calling syslog helper method
                SE.CS.SyslogClient.SyslogMessageFactory.CredentialMessage(cs_ev, message, name);
            }
            catch (Exception ex)
            {
                LogHelper.Error(m_Logger, "CredentialMessage throws exception : " + ex.Message);
            }
            LogHelper.Debug(m_Logger, "CredentialMessage : end");
        }

        /// <summary>
        /// System message interface
        /// </summary>
        /// <param name="ev">Event</param>
        /// <param name="message">Message</param>
        public void SystemMessage(SecurityServices.SyslogClient.Events.SystemEvent ev, string message)
        {
            // Carries only the event and the message; the other four slots are null.
            ThreadData data = new ThreadData(ev, message, null, null, null, null);
            QueueUserWorkItem(new System.Threading.WaitCallback(DoSystemMessage), data);
        }

        private void DoSystemMessage(Object obj)
        {
            ManageAuditMessages();

            ThreadData data = (ThreadData)obj;
            SecurityServices.SyslogClient.Events.SystemEvent ev = (SecurityServices.SyslogClient.Events.SystemEvent)data.m_arg1;
            string message = (string)data.m_arg2;
            DoSystemMessage(ev, message);
        }

        /// <summary>
        /// Maps seven system events one to one. The library's SystemMessage receives the converted
        /// event and the message as given.
        /// </summary>
        private void DoSystemMessage(SecurityServices.SyslogClient.Events.SystemEvent ev, string message)
        {
            LogHelper.Debug(m_Logger, "SystemMessage : begin");
            try
            {
                // check if m_sender is not set to null
                if (null == m_sender)
                {
                    LogHelper.Debug(m_Logger, "SystemMessage : abort, m_sender set to null");
                    return;
                }

                // conversion to C# type
                SE.CS.SyslogClient.Events.SystemEvent.SystemEventType cs_ev;
                switch (ev)
                {
                    case SecurityServices.SyslogClient.Events.SystemEvent.REBOOT:
                        cs_ev = SE.CS.SyslogClient.Events.SystemEvent.REBOOT;
                        break;
                    case SecurityServices.SyslogClient.Events.SystemEvent.STARTUP:
                        cs_ev = SE.CS.SyslogClient.Events.SystemEvent.STARTUP;
                        break;
                    case SecurityServices.SyslogClient.Events.SystemEvent.OPERATING_MODE_CHANGE:
                        cs_ev = SE.CS.SyslogClient.Events.SystemEvent.OPERATING_MODE_CHANGE;
                        break;
                    case SecurityServices.SyslogClient.Events.SystemEvent.HARDWARE_CHANGE:
                        cs_ev = SE.CS.SyslogClient.Events.SystemEvent.HARDWARE_CHANGE;
                        break;
                    case SecurityServices.SyslogClient.Events.SystemEvent.HARDWARE_INVALID:
                        cs_ev = SE.CS.SyslogClient.Events.SystemEvent.HARDWARE_INVALID;
                        break;
                    case SecurityServices.SyslogClient.Events.SystemEvent.TAMPERING:
                        cs_ev = SE.CS.SyslogClient.Events.SystemEvent.TAMPERING;
                        break;
                    case SecurityServices.SyslogClient.Events.SystemEvent.SHUTDOWN:
                        cs_ev = SE.CS.SyslogClient.Events.SystemEvent.SHUTDOWN;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("ev");
                }

                // calling syslog helper method
                SE.CS.SyslogClient.SyslogMessageFactory.SystemMessage(cs_ev, message);
            }
            catch (Exception ex)
            {
                LogHelper.Error(m_Logger, "SystemMessage throws exception : " + ex.Message);
            }
            LogHelper.Debug(m_Logger, "SystemMessage : end");
        }

        /// <summary>
        /// Security message interface
        /// </summary>
        /// <param name="ev">Event</param>
        /// <param name="message">Message</param>
        public void SecurityMessage(SecurityServices.SyslogClient.Events.SecurityEvent ev, string message)
        {
            // Public entry for security events. The same events raised inside ManageAuditMessages
            // skip this queue and go straight to the typed overload.
            ThreadData data = new ThreadData(ev, message, null, null, null, null);
            QueueUserWorkItem(new System.Threading.WaitCallback(DoSecurityMessage), data);
        }

        private void DoSecurityMessage(Object obj)
        {
            // Runs the pending reports first, so an internally generated message can come before
            // this queued security message.
            ManageAuditMessages();

            ThreadData data = (ThreadData)obj;
            SecurityServices.SyslogClient.Events.SecurityEvent ev = (SecurityServices.SyslogClient.Events.SecurityEvent)data.m_arg1;
            string message = (string)data.m_arg2;
            DoSecurityMessage(ev, message);
        }

        /// <summary>
        /// Shared by queued security messages and by ManageAuditMessages. It maps to the library's
        /// SecurityLogEvent type and sends through SecurityLogMessage.
        /// </summary>
        private void DoSecurityMessage(SecurityServices.SyslogClient.Events.SecurityEvent ev, string message)
        {
            LogHelper.Debug(m_Logger, "SecurityMessage : begin");
            try
            {
                // check if m_sender is not set to null
                if (null == m_sender)
                {
                    LogHelper.Debug(m_Logger, "SecurityMessage : abort, m_sender set to null");
                    return;
                }

                // conversion to C# type
                SE.CS.SyslogClient.SecurityLogEvent.SecurityLogEventType cs_ev;
                // Four events are mapped, including the two raised by ManageAuditMessages; any
                // other value throws and is logged.
                switch (ev)
                {
                    case SecurityServices.SyslogClient.Events.SecurityEvent.AUDIT_PROCESSING_FAILURE:
                        cs_ev = SE.CS.SyslogClient.SecurityLogEvent.AUDIT_PROCESSING_FAILURE;
                        break;
                    case SecurityServices.SyslogClient.Events.SecurityEvent.AUDIT_STORAGE_NEARLY_FULL:
                        cs_ev = SE.CS.SyslogClient.SecurityLogEvent.AUDIT_STORAGE_NEARLY_FULL;
                        break;
                    case SecurityServices.SyslogClient.Events.SecurityEvent.SEC_LOGS_ACCESS:
                        cs_ev = SE.CS.SyslogClient.SecurityLogEvent.SEC_LOGS_ACCESS;
                        break;
                    case SecurityServices.SyslogClient.Events.SecurityEvent.MARK:
                        cs_ev = SE.CS.SyslogClient.SecurityLogEvent.MARK;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("ev");
                }

                // calling syslog helper method
                SE.CS.SyslogClient.SyslogMessageFactory.SecurityLogMessage(cs_ev, message);
            }
            catch (Exception ex)
            {
                // A failure here, including one while sending an overflow or nearly-full report,
                // is only logged. The flag that triggered the report is not set again.
                LogHelper.Error(m_Logger, "SecurityMessage throws exception : " + ex.Message);
            }
            LogHelper.Debug(m_Logger, "SecurityMessage : end");
        }
    }
}
