// Stand-in for the event types of the maker's syslog client library (SE.CS.SyslogClient), which is not served.
// Each event class holds the enum of its events and a static member for each, named as this project's enums
// name them; the name of an event is the MSGID of its syslog message.
using System;

namespace SE.CS.SyslogClient.Events
{
    /// <summary>
    /// The standards a message is written for; the values are those of SecurityServices' Standard.
    /// </summary>
    [Flags]
    public enum Standard
    {
        None = 0x00,
        _62443 = 0x01,
        _1686 = 0x02
    }

    public enum AuthorizationAction
    {
        Create,
        Read,
        Update,
        Delete
    }

    public static class AuthenticationEvent
    {
        public enum AuthenticationEventType { CONNECTION_SUCCESS, CONNECTION_INVALID_CREDENTIAL, CONNECTION_FAILURE, CONNECTION_FAILURE_AND_BLOCK, CONNECTION_FAILURE_ON_BLOCKED, DISCONNECTION }

        public const AuthenticationEventType CONNECTION_SUCCESS = AuthenticationEventType.CONNECTION_SUCCESS;
        public const AuthenticationEventType CONNECTION_INVALID_CREDENTIAL = AuthenticationEventType.CONNECTION_INVALID_CREDENTIAL;
        public const AuthenticationEventType CONNECTION_FAILURE = AuthenticationEventType.CONNECTION_FAILURE;
        public const AuthenticationEventType CONNECTION_FAILURE_AND_BLOCK = AuthenticationEventType.CONNECTION_FAILURE_AND_BLOCK;
        public const AuthenticationEventType CONNECTION_FAILURE_ON_BLOCKED = AuthenticationEventType.CONNECTION_FAILURE_ON_BLOCKED;
        public const AuthenticationEventType DISCONNECTION = AuthenticationEventType.DISCONNECTION;
    }

    public static class AuthorizationEvent
    {
        public enum AuthorizationEventType { OPERATION_UNAUTHORIZED, OPERATION_AUTHORIZED, OPERATION_AUTHORIZED_FORWARDED }

        public const AuthorizationEventType OPERATION_UNAUTHORIZED = AuthorizationEventType.OPERATION_UNAUTHORIZED;
        public const AuthorizationEventType OPERATION_AUTHORIZED = AuthorizationEventType.OPERATION_AUTHORIZED;
        public const AuthorizationEventType OPERATION_AUTHORIZED_FORWARDED = AuthorizationEventType.OPERATION_AUTHORIZED_FORWARDED;
    }

    public static class BackupEvent
    {
        public enum BackupEventType { BACKUP, RESTORE }

        public const BackupEventType BACKUP = BackupEventType.BACKUP;
        public const BackupEventType RESTORE = BackupEventType.RESTORE;
    }

    public static class ConfigurationEvent
    {
        public enum ConfigurationEventType { FIRMWARE_UPDATE, FIRMWARE_INVALID, CS_CONFIGURATION_CHANGE, CS_CONFIGURATION_ACCESS, CS_CONFIGURATION_USE_ATTEMPT, CS_CONFIGURATION_INVALID, TIME_CHANGE, TIME_UNEXPECTED, VALUE_FORCING, CONFIGURATION_CHANGE, CONFIGURATION_ACCESS, CONFIGURATION_INVALID, CODE_INVALID }

        public const ConfigurationEventType FIRMWARE_UPDATE = ConfigurationEventType.FIRMWARE_UPDATE;
        public const ConfigurationEventType FIRMWARE_INVALID = ConfigurationEventType.FIRMWARE_INVALID;
        public const ConfigurationEventType CS_CONFIGURATION_CHANGE = ConfigurationEventType.CS_CONFIGURATION_CHANGE;
        public const ConfigurationEventType CS_CONFIGURATION_ACCESS = ConfigurationEventType.CS_CONFIGURATION_ACCESS;
        public const ConfigurationEventType CS_CONFIGURATION_USE_ATTEMPT = ConfigurationEventType.CS_CONFIGURATION_USE_ATTEMPT;
        public const ConfigurationEventType CS_CONFIGURATION_INVALID = ConfigurationEventType.CS_CONFIGURATION_INVALID;
        public const ConfigurationEventType TIME_CHANGE = ConfigurationEventType.TIME_CHANGE;
        public const ConfigurationEventType TIME_UNEXPECTED = ConfigurationEventType.TIME_UNEXPECTED;
        public const ConfigurationEventType VALUE_FORCING = ConfigurationEventType.VALUE_FORCING;
        public const ConfigurationEventType CONFIGURATION_CHANGE = ConfigurationEventType.CONFIGURATION_CHANGE;
        public const ConfigurationEventType CONFIGURATION_ACCESS = ConfigurationEventType.CONFIGURATION_ACCESS;
        public const ConfigurationEventType CONFIGURATION_INVALID = ConfigurationEventType.CONFIGURATION_INVALID;
        public const ConfigurationEventType CODE_INVALID = ConfigurationEventType.CODE_INVALID;
    }

    public static class CredentialEvent
    {
        public enum CredentialEventType { USERACCOUNT_CHANGE, CERTIFICATE_CHANGE, CERTIFICATE_ENROLMENT_FAILURE, CERTIFICATE_ABOUT_TO_EXPIRE, CERTIFICATE_EXPIRED }

        public const CredentialEventType USERACCOUNT_CHANGE = CredentialEventType.USERACCOUNT_CHANGE;
        public const CredentialEventType CERTIFICATE_CHANGE = CredentialEventType.CERTIFICATE_CHANGE;
        public const CredentialEventType CERTIFICATE_ENROLMENT_FAILURE = CredentialEventType.CERTIFICATE_ENROLMENT_FAILURE;
        public const CredentialEventType CERTIFICATE_ABOUT_TO_EXPIRE = CredentialEventType.CERTIFICATE_ABOUT_TO_EXPIRE;
        public const CredentialEventType CERTIFICATE_EXPIRED = CredentialEventType.CERTIFICATE_EXPIRED;
    }

    public static class SystemEvent
    {
        public enum SystemEventType { REBOOT, STARTUP, OPERATING_MODE_CHANGE, HARDWARE_CHANGE, HARDWARE_INVALID, TAMPERING, SHUTDOWN }

        public const SystemEventType REBOOT = SystemEventType.REBOOT;
        public const SystemEventType STARTUP = SystemEventType.STARTUP;
        public const SystemEventType OPERATING_MODE_CHANGE = SystemEventType.OPERATING_MODE_CHANGE;
        public const SystemEventType HARDWARE_CHANGE = SystemEventType.HARDWARE_CHANGE;
        public const SystemEventType HARDWARE_INVALID = SystemEventType.HARDWARE_INVALID;
        public const SystemEventType TAMPERING = SystemEventType.TAMPERING;
        public const SystemEventType SHUTDOWN = SystemEventType.SHUTDOWN;
    }
}

namespace SE.CS.SyslogClient
{
    public static class SecurityLogEvent
    {
        public enum SecurityLogEventType { SEC_LOGS_ACCESS, AUDIT_STORAGE_NEARLY_FULL, AUDIT_PROCESSING_FAILURE, MARK }

        public const SecurityLogEventType SEC_LOGS_ACCESS = SecurityLogEventType.SEC_LOGS_ACCESS;
        public const SecurityLogEventType AUDIT_STORAGE_NEARLY_FULL = SecurityLogEventType.AUDIT_STORAGE_NEARLY_FULL;
        public const SecurityLogEventType AUDIT_PROCESSING_FAILURE = SecurityLogEventType.AUDIT_PROCESSING_FAILURE;
        public const SecurityLogEventType MARK = SecurityLogEventType.MARK;
    }
}
