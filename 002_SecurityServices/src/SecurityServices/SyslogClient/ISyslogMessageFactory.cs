/*
 * Declares the dual COM interface that builds syslog messages. It is set up with an app name, a
 * sender and a target standard, and then offers one method per event category in Events.
 */
using System.Runtime.InteropServices;

namespace SecurityServices.SyslogClient
{
    using Events;

    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISyslogMessageFactory
    {
        void SetAppName(string AppName);

        string GetAppName();

        void SetSender(ISyslogMessageSender sender);

        ISyslogMessageSender GetSender();

        /// <summary>
        /// Standard is a flags enum, so one call may target both standards at once, for example
        /// _62443 | _1686 (0x03).
        /// </summary>
        void SetTargetStandard(Standard standard);

        Standard GetTargetStandard();

        void AuthenticationMessage(string processName, AuthenticationEvent ev, string message, string localInterface, string peer, string userLogin);

        void AuthorizationMessage(string processName, AuthorizationEvent ev, string message, string userLogin, string objectUsed, AuthorizationAction action);

        void ConfigurationMessage(ConfigurationEvent ev, string message, string objectName, string value);

        void BackupMessage(BackupEvent ev, string message, string objectName);

        void CredentialMessage(CredentialEvent ev, string message, string name);

        void SystemMessage(SystemEvent ev, string message);

        void SecurityMessage(SecurityEvent ev, string message);
    }
}
