/*
 * Defines the event kinds a syslog message can report, one enum per category, plus flags naming
 * the target security standards.
 */
using System;

namespace SecurityServices.SyslogClient
{
    namespace Events
    {
        /// <summary>
        /// A flags enum: _62443 and _1686 are separate bits, so both together are 0x03, and None
        /// (0) means no standard is selected. The leading underscore is needed because a C#
        /// identifier cannot start with a digit.
        /// </summary>
        [Flags]
        public enum Standard
        {
            None = 0x00,
            _62443 = 0x01,
            _1686 = 0x02
        }
        /// <summary>
        /// This enum and the ones after it set no values, so members number from 0 in declared
        /// order, with CONNECTION_SUCCESS at 0 and DISCONNECTION at 5. Inserting a member shifts
        /// every later number, including any already stored or passed over COM.
        /// </summary>
        public enum AuthenticationEvent
        {
            CONNECTION_SUCCESS,
            CONNECTION_INVALID_CREDENTIAL,
            CONNECTION_FAILURE,
            CONNECTION_FAILURE_AND_BLOCK,
            CONNECTION_FAILURE_ON_BLOCKED,
            DISCONNECTION
        }
        public enum AuthorizationAction
        {
            Create,
            Read,
            Update,
            Delete
        }
        public enum AuthorizationEvent
        {
            OPERATION_UNAUTHORIZED,
            OPERATION_AUTHORIZED,
            OPERATION_AUTHORIZED_FORWARDED
        }
        public enum ConfigurationEvent
        {
            FIRMWARE_UPDATE,
            FIRMWARE_INVALID,
            CS_CONFIGURATION_CHANGE,
            CS_CONFIGURATION_ACCESS,
            CS_CONFIGURATION_USE_ATTEMPT,
            CS_CONFIGURATION_INVALID,
            TIME_CHANGE,
            TIME_UNEXPECTED,
            VALUE_FORCING,
            CONFIGURATION_CHANGE,
            CONFIGURATION_ACCESS,
            CONFIGURATION_INVALID,
            /// <summary>
            /// The trailing comma after CODE_INVALID is legal C# and adds no member.
            /// </summary>
            CODE_INVALID,
        }

        public enum BackupEvent
        {
            BACKUP,
            RESTORE
        }

        public enum CredentialEvent
        {
            USERACCOUNT_CHANGE,
            CERTIFICATE_CHANGE,
            CERTIFICATE_ENROLMENT_FAILURE,
            CERTIFICATE_ABOUT_TO_EXPIRE,
            CERTIFICATE_EXPIRED
        }
        public enum SecurityEvent
        {
            SEC_LOGS_ACCESS,
            AUDIT_STORAGE_NEARLY_FULL,
            AUDIT_PROCESSING_FAILURE,
            MARK
        }
        public enum SystemEvent
        {
            REBOOT,
            STARTUP,
            OPERATING_MODE_CHANGE,
            HARDWARE_CHANGE,
            HARDWARE_INVALID,
            TAMPERING,
            SHUTDOWN
        }  
       
    }
}
