/*
 * Implements ICTI013Messages by returning, from each method, the static member with the same name
 * on the CTI013Messages class in the SE.CS.SyslogClient.Messages namespace, so code written
 * against the interface need not name that static class. Every method is a one-line pass-through:
 * no arguments, no formatting, no branching. The class declares no fields and no constructor, so
 * instances share no state, calls may come in any order, and one instance can serve every caller.
 * Methods are grouped by prefix: connection, firmware, configuration, audit, device state,
 * hardware, accounts and certificates.
 */
using SE.CS.SyslogClient.Messages;

namespace SecurityServices.SyslogClient.Messages
{
    /// <summary>
    /// Inside this class body the bare name CTI013Messages resolves to this class, not to the
    /// imported static class of the same name. That is why every return statement spells out the
    /// full SE.CS.SyslogClient.Messages prefix. Shortening it would point each lookup at this
    /// class, which has no such static members, and the build would fail.
    /// </summary>
    public class CTI013Messages : ICTI013Messages
    {
        /// <summary>
        /// Methods are instance members rather than static so that they can satisfy the interface.
        /// Each one reads the source member when it is called and stores nothing, so the caller
        /// gets whatever that member holds at that moment. This class adds no null check, default
        /// or formatting.
        /// </summary>
        public string ConnectionSuccess_NetworkPairing()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.ConnectionSuccess_NetworkPairing;
        }

        public string ConnectionSuccess_Logon()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.ConnectionSuccess_Logon;
        }

        public string ConnectionSuccess_SocketConnection()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.ConnectionSuccess_SocketConnection;
        }

        /// <summary>
        /// The ConnectionInvalidCredential methods and the ConnectionFailure methods below read
        /// different members, even where a suffix matches another family's.
        /// ConnectionInvalidCredential_MissingCertificate_ExtensionName and
        /// CertificateEnrolmentFailure_MissingCertificate_ExtensionName, further down, are separate
        /// sources. Swapping one return for the other would compile and log the wrong category.
        /// </summary>
        public string ConnectionInvalidCredential_ExpiredCertificate()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.ConnectionInvalidCredential_ExpiredCertificate;
        }

        public string ConnectionInvalidCredential_RevokedCertificate()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.ConnectionInvalidCredential_RevokedCertificate;
        }

        public string ConnectionInvalidCredential_OutdatedPassword()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.ConnectionInvalidCredential_OutdatedPassword;
        }

        /// <summary>
        /// Takes no parameter and inserts nothing into the text. Any detail about the extension
        /// that the caller wants to report must be added to the returned string by the caller.
        /// </summary>
        public string ConnectionInvalidCredential_MissingCertificate_ExtensionName()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.ConnectionInvalidCredential_MissingCertificate_ExtensionName;
        }

        public string ConnectionInvalidCredential_NotSupportedCertificate_ExtensionName()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.ConnectionInvalidCredential_NotSupportedCertificate_ExtensionName;
        }

        public string ConnectionInvalidCredential_CertificateUnknownRevocationStatus()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.ConnectionInvalidCredential_CertificateUnknownRevocationStatus;
        }

        /// <summary>
        /// This method and ConnectionFailureAndBlock_InvalidCertificate, further down, return two
        /// distinct members. Choosing between them belongs to the caller, since this class decides
        /// nothing about blocking.
        /// </summary>
        public string ConnectionFailure_InvalidCertificate()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.ConnectionFailure_InvalidCertificate;
        }

        public string ConnectionFailure_MaxConnectionReached()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.ConnectionFailure_MaxConnectionReached;
        }

        public string ConnectionFailure_FilteredDataFlow()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.ConnectionFailure_FilteredDataFlow;
        }

        public string ConnectionFailure_InvalidSocket()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.ConnectionFailure_InvalidSocket;
        }

        public string ConnectionFailure_InvalidSecurityPolicy()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.ConnectionFailure_InvalidSecurityPolicy;
        }

        public string ConnectionFailure_InvalidUserOrPassword()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.ConnectionFailure_InvalidUserOrPassword;
        }

        public string ConnectionFailure_InvalidChannel()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.ConnectionFailure_InvalidChannel;
        }

        public string ConnectionFailure_InvalidToken()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.ConnectionFailure_InvalidToken;
        }

        /// <summary>
        /// The two ConnectionFailureAndBlock methods pair with ConnectionFailure_InvalidCertificate
        /// and ConnectionFailure_InvalidUserOrPassword by suffix only. Nothing in code links the
        /// pairs, so adding a cause to one family does not add it to the other.
        /// </summary>
        public string ConnectionFailureAndBlock_InvalidCertificate()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.ConnectionFailureAndBlock_InvalidCertificate;
        }

        public string ConnectionFailureAndBlock_InvalidUserOrPassword()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.ConnectionFailureAndBlock_InvalidUserOrPassword;
        }

        /// <summary>
        /// The disconnection messages use two prefixes, Disconnection and DisconnectionSocket. Each
        /// method name must match its source member character for character, because the body names
        /// that member directly.
        /// </summary>
        public string Disconnection_ManualLogout()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.Disconnection_ManualLogout;
        }

        public string Disconnection_TimeoutLogout()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.Disconnection_TimeoutLogout;
        }

        public string DisconnectionSocket_Disconnection()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.DisconnectionSocket_Disconnection;
        }

        /// <summary>
        /// FirmwareInvalid is the first of four families sharing five suffixes: InvalidFormat,
        /// IncompatibleVersion, UnauthenticatedOrigin, InvalidSignature and
        /// RollbackOperationDetected. The other three are CsConfigurationInvalid,
        /// ConfigurationInvalid and CodeInvalid. For example, FirmwareInvalid_InvalidSignature
        /// returns the FirmwareInvalid member, while CodeInvalid_InvalidSignature returns the
        /// CodeInvalid one. A method copied between families without changing the prefix in its
        /// body would return the other family's text.
        /// </summary>
        public string FirmwareInvalid_InvalidFormat()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.FirmwareInvalid_InvalidFormat;
        }

        public string FirmwareInvalid_IncompatibleVersion()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.FirmwareInvalid_IncompatibleVersion;
        }

        public string FirmwareInvalid_UnauthenticatedOrigin()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.FirmwareInvalid_UnauthenticatedOrigin;
        }

        public string FirmwareInvalid_InvalidSignature()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.FirmwareInvalid_InvalidSignature;
        }

        public string FirmwareInvalid_RollbackOperationDetected()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.FirmwareInvalid_RollbackOperationDetected;
        }




        /// <summary>
        /// The CsConfigurationChange group opens with six policy, banner and reset messages before
        /// the per-service triples begin.
        /// </summary>
        public string CsConfigurationChange_UserAccountsPolicyUpdate()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_UserAccountsPolicyUpdate;
        }

        public string CsConfigurationChange_LoggingPolicyUpdate()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_LoggingPolicyUpdate;
        }

        public string CsConfigurationChange_CertificateManagementPolicyUpdate()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_CertificateManagementPolicyUpdate;
        }

        public string CsConfigurationChange_PKIPolicyUpdate()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_PKIPolicyUpdate;
        }

        public string CsConfigurationChange_SecurityBannersUpdate()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_SecurityBannersUpdate;
        }

        public string CsConfigurationChange_SecurityConfigurationReset()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_SecurityConfigurationReset;
        }

        /// <summary>
        /// From here to Iec60870Updated, fourteen services each get an Enabled, a Disabled and an
        /// Updated method, in that order: Bootp, Dhcp, Eip, Ftp, MdbTcp, Snmp, Tftp, EventLog, Ntp,
        /// Usb, IpSec, OpcUa, Dnp3 and Iec60870. Each return compiles only if the matching source
        /// member exists. Callers using the interface see a new method only once it is declared
        /// there as well.
        /// </summary>
        public string CsConfigurationChange_BootpEnabled()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_BootpEnabled;
        }

        public string CsConfigurationChange_BootpDisabled()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_BootpDisabled;
        }

        public string CsConfigurationChange_BootpUpdated()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_BootpUpdated;
        }

        public string CsConfigurationChange_DhcpEnabled()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_DhcpEnabled;
        }

        public string CsConfigurationChange_DhcpDisabled()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_DhcpDisabled;
        }

        public string CsConfigurationChange_DhcpUpdated()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_DhcpUpdated;
        }

        public string CsConfigurationChange_EipEnabled()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_EipEnabled;
        }

        public string CsConfigurationChange_EipDisabled()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_EipDisabled;
        }

        public string CsConfigurationChange_EipUpdated()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_EipUpdated;
        }

        public string CsConfigurationChange_FtpEnabled()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_FtpEnabled;
        }

        public string CsConfigurationChange_FtpDisabled()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_FtpDisabled;
        }

        public string CsConfigurationChange_FtpUpdated()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_FtpUpdated;
        }

        /// <summary>
        /// Like every triple in this run, the MdbTcp methods differ only in their last word. Their
        /// order matches the other services, which keeps a missing or misnamed member easy to spot.
        /// </summary>
        public string CsConfigurationChange_MdbTcpEnabled()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_MdbTcpEnabled;
        }

        public string CsConfigurationChange_MdbTcpDisabled()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_MdbTcpDisabled;
        }

        public string CsConfigurationChange_MdbTcpUpdated()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_MdbTcpUpdated;
        }

        public string CsConfigurationChange_SnmpEnabled()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_SnmpEnabled;
        }

        public string CsConfigurationChange_SnmpDisabled()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_SnmpDisabled;
        }

        public string CsConfigurationChange_SnmpUpdated()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_SnmpUpdated;
        }

        public string CsConfigurationChange_TftpEnabled()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_TftpEnabled;
        }

        public string CsConfigurationChange_TftpDisabled()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_TftpDisabled;
        }

        public string CsConfigurationChange_TftpUpdated()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_TftpUpdated;
        }

        public string CsConfigurationChange_EventLogEnabled()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_EventLogEnabled;
        }

        public string CsConfigurationChange_EventLogDisabled()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_EventLogDisabled;
        }

        public string CsConfigurationChange_EventLogUpdated()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_EventLogUpdated;
        }

        public string CsConfigurationChange_NtpEnabled()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_NtpEnabled;
        }

        public string CsConfigurationChange_NtpDisabled()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_NtpDisabled;
        }

        public string CsConfigurationChange_NtpUpdated()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_NtpUpdated;
        }

        /// <summary>
        /// The Usb triple reports configuration changes. It reads different members from
        /// HardwareInvalid_UsbKeyNotSupported further down, even though both concern the same port
        /// type.
        /// </summary>
        public string CsConfigurationChange_UsbEnabled()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_UsbEnabled;
        }

        public string CsConfigurationChange_UsbDisabled()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_UsbDisabled;
        }

        public string CsConfigurationChange_UsbUpdated()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_UsbUpdated;
        }

        public string CsConfigurationChange_IpSecEnabled()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_IpSecEnabled;
        }

        public string CsConfigurationChange_IpSecDisabled()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_IpSecDisabled;
        }

        public string CsConfigurationChange_IpSecUpdated()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_IpSecUpdated;
        }

        public string CsConfigurationChange_OpcUaEnabled()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_OpcUaEnabled;
        }

        public string CsConfigurationChange_OpcUaDisabled()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_OpcUaDisabled;
        }

        public string CsConfigurationChange_OpcUaUpdated()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_OpcUaUpdated;
        }

        public string CsConfigurationChange_Dnp3Enabled()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_Dnp3Enabled;
        }

        public string CsConfigurationChange_Dnp3Disabled()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_Dnp3Disabled;
        }

        public string CsConfigurationChange_Dnp3Updated()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_Dnp3Updated;
        }

        /// <summary>
        /// Iec60870Updated closes the per-service run. A new service added after it needs all three
        /// methods, so that the triple pattern stays complete.
        /// </summary>
        public string CsConfigurationChange_Iec60870Enabled()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_Iec60870Enabled;
        }

        public string CsConfigurationChange_Iec60870Disabled()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_Iec60870Disabled;
        }

        public string CsConfigurationChange_Iec60870Updated()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationChange_Iec60870Updated;
        }

        /// <summary>
        /// There are two use-attempt messages. InvalidCertificate here reads the
        /// CsConfigurationUseAttempt member, not ConnectionFailure_InvalidCertificate or
        /// CertificateEnrolmentFailure_InvalidCertificate, although all three share that suffix.
        /// </summary>
        public string CsConfigurationUseAttempt_InvalidCertificate()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationUseAttempt_InvalidCertificate;
        }

        public string CsConfigurationUseAttempt_InvalidSoftware()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationUseAttempt_InvalidSoftware;
        }

        /// <summary>
        /// This family has the same five suffixes as FirmwareInvalid above, each routed to the
        /// CsConfigurationInvalid member of the same name.
        /// </summary>
        public string CsConfigurationInvalid_InvalidFormat()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationInvalid_InvalidFormat;
        }

        public string CsConfigurationInvalid_IncompatibleVersion()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationInvalid_IncompatibleVersion;
        }

        public string CsConfigurationInvalid_UnauthenticatedOrigin()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationInvalid_UnauthenticatedOrigin;
        }

        public string CsConfigurationInvalid_InvalidSignature()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationInvalid_InvalidSignature;
        }

        public string CsConfigurationInvalid_RollbackOperationDetected()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CsConfigurationInvalid_RollbackOperationDetected;
        }

        /// <summary>
        /// This is the only time-related message, and it sits alone between two configuration
        /// families. Like every other method, it returns its member unchanged.
        /// </summary>
        public string TimeUnexpected_TimeSignalOutOfTolerance()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.TimeUnexpected_TimeSignalOutOfTolerance;
        }

        /// <summary>
        /// ConfigurationInvalid has the five shared suffixes plus IntegrityError, so it has six
        /// methods where its sibling families have five. Tampering_IntegrityError, later in the
        /// class, is a separate member with the same suffix.
        /// </summary>
        public string ConfigurationInvalid_InvalidFormat()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.ConfigurationInvalid_InvalidFormat;
        }

        public string ConfigurationInvalid_IncompatibleVersion()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.ConfigurationInvalid_IncompatibleVersion;
        }

        public string ConfigurationInvalid_UnauthenticatedOrigin()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.ConfigurationInvalid_UnauthenticatedOrigin;
        }

        public string ConfigurationInvalid_InvalidSignature()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.ConfigurationInvalid_InvalidSignature;
        }

        public string ConfigurationInvalid_RollbackOperationDetected()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.ConfigurationInvalid_RollbackOperationDetected;
        }

        public string ConfigurationInvalid_IntegrityError()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.ConfigurationInvalid_IntegrityError;
        }

        /// <summary>
        /// This is the last of the four Invalid families, with exactly the five shared suffixes and
        /// no IntegrityError.
        /// </summary>
        public string CodeInvalid_InvalidFormat()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CodeInvalid_InvalidFormat;
        }

        public string CodeInvalid_IncompatibleVersion()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CodeInvalid_IncompatibleVersion;
        }

        public string CodeInvalid_UnauthenticatedOrigin()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CodeInvalid_UnauthenticatedOrigin;
        }

        public string CodeInvalid_InvalidSignature()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CodeInvalid_InvalidSignature;
        }

        public string CodeInvalid_RollbackOperationDetected()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CodeInvalid_RollbackOperationDetected;
        }


        /// <summary>
        /// The two AuditStorageNearlyFull method names must be spelled exactly like their source
        /// members, letter case included, because each body names its member directly. No size or
        /// percentage is passed in or inserted here. The text returned is whatever the stored
        /// member says.
        /// </summary>
        public string AuditStorageNearlyFull_LessThan_x_MbOfSpaceOnTheAuditPartition()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.AuditStorageNearlyFull_LessThan_x_MbOfSpaceOnTheAuditPartition;
        }

        public string AuditStorageNearlyFull_LessThan_X_OfSpaceOnTheAuditPartitionn()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.AuditStorageNearlyFull_LessThan_X_OfSpaceOnTheAuditPartitionn;
        }

        /// <summary>
        /// Of the three processing-failure messages, none takes the reason as a parameter. Callers
        /// choose the method that matches the case they detected.
        /// </summary>
        public string AuditProcessingFailure_NoMoreSpaceOnTheAuditPartition()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.AuditProcessingFailure_NoMoreSpaceOnTheAuditPartition;
        }

        public string AuditProcessingFailure_SyslogServerDisconnected()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.AuditProcessingFailure_SyslogServerDisconnected;
        }

        public string AuditProcessingFailure_Overflow()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.AuditProcessingFailure_Overflow;
        }


        /// <summary>
        /// This is the only message in its family, and it is returned as stored.
        /// </summary>
        public string SecLogsAltered_SecurityLogCleared()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.SecLogsAltered_SecurityLogCleared;
        }

        /// <summary>
        /// Reboot_RemoteOrder and Shutdown_RemoteOrder, further down, share a suffix but read
        /// members of different families. A reboot and a shutdown therefore produce different
        /// texts.
        /// </summary>
        public string Reboot_FirmwareUpdate()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.Reboot_FirmwareUpdate;
        }

        public string Reboot_ResetButton()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.Reboot_ResetButton;
        }

        public string Reboot_RemoteOrder()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.Reboot_RemoteOrder;
        }

        /// <summary>
        /// Ten operating-mode methods follow, one per target mode or switch state. Nothing here
        /// tracks the current mode or checks that a transition is allowed; each call only returns
        /// its text.
        /// </summary>
        public string OperatingModeChange_Init()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.OperatingModeChange_Init;
        }

        public string OperatingModeChange_Run()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.OperatingModeChange_Run;
        }

        public string OperatingModeChange_Stop()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.OperatingModeChange_Stop;
        }

        public string OperatingModeChange_Halt()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.OperatingModeChange_Halt;
        }

        public string OperatingModeChange_MaintenanceMode()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.OperatingModeChange_MaintenanceMode;
        }

        public string OperatingModeChange_SafeMode()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.OperatingModeChange_SafeMode;
        }

        public string OperatingModeChange_SecureMode()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.OperatingModeChange_SecureMode;
        }

        public string OperatingModeChange_StandardMode()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.OperatingModeChange_StandardMode;
        }

        public string OperatingModeChange_SwitchEnable()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.OperatingModeChange_SwitchEnable;
        }

        public string OperatingModeChange_SwitchDisable()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.OperatingModeChange_SwitchDisable;
        }

        /// <summary>
        /// Nine hardware-change methods cover port link, enable, learning, forward and blocking
        /// states, then module insertion and extraction. No port or slot number is taken, so
        /// identifying the port is left to the caller.
        /// </summary>
        public string HardwareChange_PortLinkUp()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.HardwareChange_PortLinkUp;
        }

        public string HardwareChange_PortLinkDown()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.HardwareChange_PortLinkDown;
        }

        public string HardwareChange_PortEnable()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.HardwareChange_PortEnable;
        }

        public string HardwareChange_PortDisable()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.HardwareChange_PortDisable;
        }

        public string HardwareChange_PortLearning()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.HardwareChange_PortLearning;
        }

        public string HardwareChange_PortForward()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.HardwareChange_PortForward;
        }

        public string HardwareChange_PortBlocking()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.HardwareChange_PortBlocking;
        }

        public string HardwareChange_Insertion()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.HardwareChange_Insertion;
        }

        public string HardwareChange_Extraction()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.HardwareChange_Extraction;
        }

        /// <summary>
        /// HardwareInvalid has two members, read separately from the HardwareChange family above.
        /// </summary>
        public string HardwareInvalid_InvalidModuleInserted()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.HardwareInvalid_InvalidModuleInserted;
        }

        public string HardwareInvalid_UsbKeyNotSupported()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.HardwareInvalid_UsbKeyNotSupported;
        }

        /// <summary>
        /// Five tampering messages follow. Tampering_IntegrityError reads a different member from
        /// ConfigurationInvalid_IntegrityError above.
        /// </summary>
        public string Tampering_TamperDetection()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.Tampering_TamperDetection;
        }

        public string Tampering_BootFailure()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.Tampering_BootFailure;
        }

        public string Tampering_InvalidInternalData()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.Tampering_InvalidInternalData;
        }

        public string Tampering_IntegrityError()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.Tampering_IntegrityError;
        }

        public string Tampering_DetectionSensorTriggered()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.Tampering_DetectionSensorTriggered;
        }

        /// <summary>
        /// Shutdown has two causes, read separately from the three Reboot members above.
        /// </summary>
        public string Shutdown_ShutdownButton()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.Shutdown_ShutdownButton;
        }

        public string Shutdown_RemoteOrder()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.Shutdown_RemoteOrder;
        }

        /// <summary>
        /// The five account messages cover create, modify, delete, password update and password
        /// reset. Each one reads its own member, and none takes an account name.
        /// </summary>
        public string UserAccountChange_UserAccountCreation()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.UserAccountChange_UserAccountCreation;
        }

        public string UserAccountChange_UserAccountModification()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.UserAccountChange_UserAccountModification;
        }

        public string UserAccountChange_UserAccountDeletion()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.UserAccountChange_UserAccountDeletion;
        }

        public string UserAccountChange_PasswordUpdate()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.UserAccountChange_PasswordUpdate;
        }

        public string UserAccountChange_PasswordReset()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.UserAccountChange_PasswordReset;
        }

        /// <summary>
        /// The eight certificate-change methods come as a certificate triple and a key triple, each
        /// covering creation, renewal and deletion, followed by trust-list addition and removal.
        /// </summary>
        public string CertificateChange_CertificateCreation()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CertificateChange_CertificateCreation;
        }

        public string CertificateChange_CertificateRenewal()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CertificateChange_CertificateRenewal;
        }

        public string CertificateChange_CertificateDeletion()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CertificateChange_CertificateDeletion;
        }

        public string CertificateChange_KeysCreation()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CertificateChange_KeysCreation;
        }

        public string CertificateChange_KeysRenewal()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CertificateChange_KeysRenewal;
        }

        public string CertificateChange_KeysDeletion()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CertificateChange_KeysDeletion;
        }

        public string CertificateChange_CertificateAdditionInTrustList()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CertificateChange_CertificateAdditionInTrustList;
        }

        public string CertificateChange_CertificateRemovalFromTrustList()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CertificateChange_CertificateRemovalFromTrustList;
        }

        /// <summary>
        /// CertificateEnrolmentFailure has nine methods. The last three share suffixes with the
        /// ConnectionInvalidCredential and CertificateEnrolmentWarning families, but each reads
        /// this family's member.
        /// </summary>
        public string CertificateEnrolmentFailure_CaNotReachable()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CertificateEnrolmentFailure_CaNotReachable;
        }

        public string CertificateEnrolmentFailure_CrlDistributionPointNotReachable()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CertificateEnrolmentFailure_CrlDistributionPointNotReachable;
        }

        public string CertificateEnrolmentFailure_CrlCantBeStored()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CertificateEnrolmentFailure_CrlCantBeStored;
        }

        public string CertificateEnrolmentFailure_FailureFromCa()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CertificateEnrolmentFailure_FailureFromCa;
        }

        public string CertificateEnrolmentFailure_TrustListCantBeStored()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CertificateEnrolmentFailure_TrustListCantBeStored;
        }

        public string CertificateEnrolmentFailure_CertificateCantBeStored()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CertificateEnrolmentFailure_CertificateCantBeStored;
        }

        public string CertificateEnrolmentFailure_InvalidCertificate()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CertificateEnrolmentFailure_InvalidCertificate;
        }

        /// <summary>
        /// The MissingCertificate_ExtensionName suffix appears under three prefixes:
        /// ConnectionInvalidCredential, CertificateEnrolmentFailure and
        /// CertificateEnrolmentWarning. Each is a separate source member, so the prefix in the body
        /// must match the method name.
        /// </summary>
        public string CertificateEnrolmentFailure_MissingCertificate_ExtensionName()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CertificateEnrolmentFailure_MissingCertificate_ExtensionName;
        }

        public string CertificateEnrolmentFailure_NotSupportedCertificate_ExtensionName()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CertificateEnrolmentFailure_NotSupportedCertificate_ExtensionName;
        }



        /// <summary>
        /// CertificateAboutToExpire_KeysExpiration and CertificateExpired_KeysExpiration, just
        /// below, share a suffix but read different members. One reports approaching expiry, the
        /// other expiry that has already happened.
        /// </summary>
        public string CertificateAboutToExpire_CertificateLifetimeThreshold()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CertificateAboutToExpire_CertificateLifetimeThreshold;
        }

        public string CertificateAboutToExpire_KeysExpiration()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CertificateAboutToExpire_KeysExpiration;
        }

        public string CertificateExpired_CertificateExpiration()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CertificateExpired_CertificateExpiration;
        }

        public string CertificateExpired_KeysExpiration()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CertificateExpired_KeysExpiration;
        }

        /// <summary>
        /// The warning pair closes the class. It mirrors the two ExtensionName methods of the
        /// enrolment-failure family, but returns the CertificateEnrolmentWarning members instead.
        /// </summary>
        public string CertificateEnrolmentWarning_MissingCertificate_ExtensionName()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CertificateEnrolmentWarning_MissingCertificate_ExtensionName;
        }

        public string CertificateEnrolmentWarning_NotSupportedCertificate_ExtensionName()
        {
            return SE.CS.SyslogClient.Messages.CTI013Messages.CertificateEnrolmentWarning_NotSupportedCertificate_ExtensionName;
        }


    }
}
