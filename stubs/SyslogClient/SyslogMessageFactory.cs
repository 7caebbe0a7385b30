// Stand-in for the message factory of the maker's syslog client library (SE.CS.SyslogClient), which is not
// served. Each call writes one RFC 5424 message (APP-NAME from AppName, MSGID from the event, the caller's
// fields as structured data, the text as MSG) and hands it to the Sender.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Text;
using SE.CS.SyslogClient.Events;
using SE.CS.SyslogClient.Transport;

namespace SE.CS.SyslogClient
{
    public static class SyslogMessageFactory
    {
        /// <summary>
        /// The enterprise number of the SD-IDs, the one RFC 5612 reserves for documentation.
        /// </summary>
        private const string EnterpriseId = "@32473";

        // Facilities of RFC 5424.
        private const int SecurityFacility = 4;
        private const int DaemonFacility = 3;
        private const int AuditFacility = 13;
        private const int NoticeSeverity = 5;

        // The HOSTNAME and PROCID of every message, read once.
        private static readonly string s_HostName = Field(Dns.GetHostName());
        private static readonly int s_ProcessId = Process.GetCurrentProcess().Id;

        public static string AppName { get; set; }

        public static ISyslogMessageSender Sender { get; set; }

        public static Standard TargetedStandard { get; set; }

        public static void AuthenticationMessage(string processName, AuthenticationEvent.AuthenticationEventType ev, string message, string localInterface, string peer, string userLogin)
        {
            Send(SecurityFacility, ev.ToString(), message, "processName", processName, "localInterface", localInterface, "peer", peer, "userLogin", userLogin);
        }

        public static void AuthorizationMessage(string processName, AuthorizationEvent.AuthorizationEventType ev, string message, string userLogin, string objectUsed, AuthorizationAction action)
        {
            Send(SecurityFacility, ev.ToString(), message, "processName", processName, "userLogin", userLogin, "object", objectUsed, "action", action.ToString());
        }

        public static void BackupMessage(BackupEvent.BackupEventType ev, string message, string objectName)
        {
            Send(DaemonFacility, ev.ToString(), message, "object", objectName);
        }

        public static void ConfigurationMessage(ConfigurationEvent.ConfigurationEventType ev, string message, string objectName, string value)
        {
            Send(DaemonFacility, ev.ToString(), message, "object", objectName, "value", value);
        }

        public static void CredentialMessage(CredentialEvent.CredentialEventType ev, string message, string name)
        {
            Send(SecurityFacility, ev.ToString(), message, "name", name);
        }

        public static void SystemMessage(SystemEvent.SystemEventType ev, string message)
        {
            Send(DaemonFacility, ev.ToString(), message);
        }

        public static void SecurityLogMessage(SecurityLogEvent.SecurityLogEventType ev, string message)
        {
            Send(AuditFacility, ev.ToString(), message);
        }

        /// <summary>
        /// Writes the message and sends it. The fields come as name/value pairs; a null value is left out.
        /// </summary>
        private static void Send(int facility, string msgId, string text, params string[] fields)
        {
            ISyslogMessageSender sender = Sender;
            if (sender == null)
            {
                throw new InvalidOperationException("No syslog sender is set");
            }
            var data = new StringBuilder("[fields" + EnterpriseId + " standard=\"" + TargetedStandard + "\"");
            for (int i = 0; i < fields.Length; i += 2)
            {
                if (fields[i + 1] != null)
                {
                    data.Append(' ').Append(fields[i]).Append("=\"").Append(EscapeParamValue(fields[i + 1])).Append('"');
                }
            }
            data.Append(']');
            string line = string.Format(CultureInfo.InvariantCulture, "<{0}>1 {1} {2} {3} {4} {5} {6} {7}",
                facility * 8 + NoticeSeverity,
                DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture),
                s_HostName, Field(AppName), s_ProcessId, msgId, data, text);
            sender.Send(Encoding.UTF8.GetBytes(line));
        }

        /// <summary>
        /// A header field: "-" when empty, spaces removed (RFC 5424 header fields are PRINTUSASCII).
        /// </summary>
        private static string Field(string value)
        {
            return string.IsNullOrEmpty(value) ? "-" : value.Replace(" ", string.Empty);
        }

        /// <summary>
        /// Escapes '"', '\' and ']' in a PARAM-VALUE, as RFC 5424 requires.
        /// </summary>
        private static string EscapeParamValue(string value)
        {
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("]", "\\]");
        }
    }
}
