/*
 * Declares a dual COM interface whose parameterless members each return a message string for one
 * specific cause, grouped by prefixes that echo the event names in Events, such as
 * ConnectionSuccess for CONNECTION_SUCCESS. Because it is dual, member order fixes the COM vtable
 * slots, so inserting or reordering members shifts every later slot for early-bound clients; new
 * members belong at the end. Since no member takes an argument, any detail a message needs cannot
 * come from the caller through this interface.
 */
namespace SecurityServices.SyslogClient.Messages
{  
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICTI013Messages
    {
        string ConnectionSuccess_NetworkPairing();

        string ConnectionSuccess_Logon();

        string ConnectionSuccess_SocketConnection();

        /// <summary>
        /// The two _ExtensionName members here take no argument, so no extension name can be passed
        /// in through them.
        /// </summary>
        string ConnectionInvalidCredential_ExpiredCertificate();

        string ConnectionInvalidCredential_RevokedCertificate();

        string ConnectionInvalidCredential_OutdatedPassword();

        string ConnectionInvalidCredential_MissingCertificate_ExtensionName();

        string ConnectionInvalidCredential_NotSupportedCertificate_ExtensionName();

        string ConnectionInvalidCredential_CertificateUnknownRevocationStatus();

        /// <summary>
        /// InvalidCertificate and InvalidUserOrPassword exist both here and under
        /// ConnectionFailureAndBlock, so the caller chooses the member that matches
        /// CONNECTION_FAILURE or CONNECTION_FAILURE_AND_BLOCK.
        /// </summary>
        string ConnectionFailure_InvalidCertificate();

        string ConnectionFailure_MaxConnectionReached();

        string ConnectionFailure_FilteredDataFlow();

        string ConnectionFailure_InvalidSocket();

        string ConnectionFailure_InvalidSecurityPolicy();

        string ConnectionFailure_InvalidUserOrPassword();

        string ConnectionFailure_InvalidChannel();

        string ConnectionFailure_InvalidToken();

        string ConnectionFailureAndBlock_InvalidCertificate();

        string ConnectionFailureAndBlock_InvalidUserOrPassword();
        
        string Disconnection_ManualLogout();

        string Disconnection_TimeoutLogout();

        string DisconnectionSocket_Disconnection();

        /// <summary>
        /// FirmwareInvalid, CsConfigurationInvalid, ConfigurationInvalid and CodeInvalid each
        /// repeat the same five causes in the same order: InvalidFormat, IncompatibleVersion,
        /// UnauthenticatedOrigin, InvalidSignature and RollbackOperationDetected.
        /// ConfigurationInvalid alone adds IntegrityError.
        /// </summary>
        string FirmwareInvalid_InvalidFormat();

        string FirmwareInvalid_IncompatibleVersion();

        string FirmwareInvalid_UnauthenticatedOrigin();

        string FirmwareInvalid_InvalidSignature();

        string FirmwareInvalid_RollbackOperationDetected();

        /// <summary>
        /// CsConfigurationChange opens with six policy-level texts, from the user accounts policy
        /// to a security configuration reset, before the per-service ones.
        /// </summary>
        string CsConfigurationChange_UserAccountsPolicyUpdate();

        string CsConfigurationChange_LoggingPolicyUpdate();

        string CsConfigurationChange_CertificateManagementPolicyUpdate();

        string CsConfigurationChange_PKIPolicyUpdate();

        string CsConfigurationChange_SecurityBannersUpdate();

        string CsConfigurationChange_SecurityConfigurationReset();

        /// <summary>
        /// From here to Iec60870, each of fourteen services has a triplet in the fixed order
        /// Enabled, Disabled, Updated, 42 members in all. A service appended after Iec60870 leaves
        /// all of these slots unchanged.
        /// </summary>
        string CsConfigurationChange_BootpEnabled();

        string CsConfigurationChange_BootpDisabled();

        string CsConfigurationChange_BootpUpdated();

        string CsConfigurationChange_DhcpEnabled();

        string CsConfigurationChange_DhcpDisabled();

        string CsConfigurationChange_DhcpUpdated();

        string CsConfigurationChange_EipEnabled();

        string CsConfigurationChange_EipDisabled();

        string CsConfigurationChange_EipUpdated();

        string CsConfigurationChange_FtpEnabled();

        string CsConfigurationChange_FtpDisabled();

        string CsConfigurationChange_FtpUpdated();

        string CsConfigurationChange_MdbTcpEnabled();

        string CsConfigurationChange_MdbTcpDisabled();

        string CsConfigurationChange_MdbTcpUpdated();

        string CsConfigurationChange_SnmpEnabled();

        string CsConfigurationChange_SnmpDisabled();

        string CsConfigurationChange_SnmpUpdated();

        string CsConfigurationChange_TftpEnabled();

        string CsConfigurationChange_TftpDisabled();

        string CsConfigurationChange_TftpUpdated();

        string CsConfigurationChange_EventLogEnabled();

        string CsConfigurationChange_EventLogDisabled();

        string CsConfigurationChange_EventLogUpdated();

        string CsConfigurationChange_NtpEnabled();

        string CsConfigurationChange_NtpDisabled();

        string CsConfigurationChange_NtpUpdated();

        string CsConfigurationChange_UsbEnabled();

        string CsConfigurationChange_UsbDisabled();

        string CsConfigurationChange_UsbUpdated();

        string CsConfigurationChange_IpSecEnabled();

        string CsConfigurationChange_IpSecDisabled();

        string CsConfigurationChange_IpSecUpdated();

        string CsConfigurationChange_OpcUaEnabled();

        string CsConfigurationChange_OpcUaDisabled();

        string CsConfigurationChange_OpcUaUpdated();

        string CsConfigurationChange_Dnp3Enabled();

        string CsConfigurationChange_Dnp3Disabled();

        string CsConfigurationChange_Dnp3Updated();

        string CsConfigurationChange_Iec60870Enabled();

        string CsConfigurationChange_Iec60870Disabled();

        string CsConfigurationChange_Iec60870Updated();

        /// <summary>
        /// CsConfigurationUseAttempt has only two causes, an invalid certificate and invalid
        /// software, unlike the five-cause invalid groups that follow.
        /// </summary>
        string CsConfigurationUseAttempt_InvalidCertificate();

        string CsConfigurationUseAttempt_InvalidSoftware();

        string CsConfigurationInvalid_InvalidFormat();

        string CsConfigurationInvalid_IncompatibleVersion();

        string CsConfigurationInvalid_UnauthenticatedOrigin();

        string CsConfigurationInvalid_InvalidSignature();

        string CsConfigurationInvalid_RollbackOperationDetected();

        string TimeUnexpected_TimeSignalOutOfTolerance();

        string ConfigurationInvalid_InvalidFormat();

        string ConfigurationInvalid_IncompatibleVersion();

        string ConfigurationInvalid_UnauthenticatedOrigin();

        string ConfigurationInvalid_InvalidSignature();

        string ConfigurationInvalid_RollbackOperationDetected();

        string ConfigurationInvalid_IntegrityError();

        string CodeInvalid_InvalidFormat();

        string CodeInvalid_IncompatibleVersion();

        string CodeInvalid_UnauthenticatedOrigin();

        string CodeInvalid_InvalidSignature();

        string CodeInvalid_RollbackOperationDetected();

        /// <summary>
        /// The two AuditStorageNearlyFull members differ by threshold kind, a fixed size (x_Mb) or
        /// a share (X) of the partition; neither takes the threshold as an argument.
        /// </summary>
        string AuditStorageNearlyFull_LessThan_x_MbOfSpaceOnTheAuditPartition();

        string AuditStorageNearlyFull_LessThan_X_OfSpaceOnTheAuditPartitionn();

        string AuditProcessingFailure_NoMoreSpaceOnTheAuditPartition();

        string AuditProcessingFailure_SyslogServerDisconnected();

        string AuditProcessingFailure_Overflow();

        string SecLogsAltered_SecurityLogCleared();

        /// <summary>
        /// Reboot and Shutdown each have their own RemoteOrder member, so the caller picks the text
        /// by event rather than sharing one.
        /// </summary>
        string Reboot_FirmwareUpdate();

        string Reboot_ResetButton();

        string Reboot_RemoteOrder();

        /// <summary>
        /// OperatingModeChange has one member per target mode or switch state, ten in all, so the
        /// caller maps its own mode value to a member.
        /// </summary>
        string OperatingModeChange_Init();

        string OperatingModeChange_Run();

        string OperatingModeChange_Stop();

        string OperatingModeChange_Halt();

        string OperatingModeChange_MaintenanceMode();

        string OperatingModeChange_SafeMode();

        string OperatingModeChange_SecureMode();

        string OperatingModeChange_StandardMode();

        string OperatingModeChange_SwitchEnable();

        string OperatingModeChange_SwitchDisable();

        /// <summary>
        /// HardwareChange lists seven port states, then module insertion and extraction, nine
        /// members in all.
        /// </summary>
        string HardwareChange_PortLinkUp();

        string HardwareChange_PortLinkDown();

        string HardwareChange_PortEnable();

        string HardwareChange_PortDisable();

        string HardwareChange_PortLearning();

        string HardwareChange_PortForward();

        string HardwareChange_PortBlocking();

        string HardwareChange_Insertion();

        string HardwareChange_Extraction();

        /// <summary>
        /// HardwareInvalid has two causes and Tampering five, from tamper detection to a triggered
        /// detection sensor.
        /// </summary>
        string HardwareInvalid_InvalidModuleInserted();

        string HardwareInvalid_UsbKeyNotSupported();

        string Tampering_TamperDetection();

        string Tampering_BootFailure();

        string Tampering_InvalidInternalData();

        string Tampering_IntegrityError();

        string Tampering_DetectionSensorTriggered();

        string Shutdown_ShutdownButton();

        string Shutdown_RemoteOrder();

        /// <summary>
        /// UserAccountChange splits a change into creation, modification, deletion, password update
        /// and password reset.
        /// </summary>
        string UserAccountChange_UserAccountCreation();

        string UserAccountChange_UserAccountModification();

        string UserAccountChange_UserAccountDeletion();

        string UserAccountChange_PasswordUpdate();

        string UserAccountChange_PasswordReset();

        /// <summary>
        /// CertificateChange splits creation, renewal and deletion for certificates and for keys
        /// separately, then adds trust-list addition and removal, eight members in all.
        /// </summary>
        string CertificateChange_CertificateCreation();

        string CertificateChange_CertificateRenewal();

        string CertificateChange_CertificateDeletion();

        string CertificateChange_KeysCreation();

        string CertificateChange_KeysRenewal();

        string CertificateChange_KeysDeletion();

        string CertificateChange_CertificateAdditionInTrustList();

        string CertificateChange_CertificateRemovalFromTrustList();

        /// <summary>
        /// CertificateEnrolmentFailure holds nine causes and ends with the two _ExtensionName
        /// members that CertificateEnrolmentWarning repeats at the end under a warning prefix.
        /// </summary>
        string CertificateEnrolmentFailure_CaNotReachable();

        string CertificateEnrolmentFailure_CrlDistributionPointNotReachable();

        string CertificateEnrolmentFailure_CrlCantBeStored();

        string CertificateEnrolmentFailure_FailureFromCa();

        string CertificateEnrolmentFailure_TrustListCantBeStored();

        string CertificateEnrolmentFailure_CertificateCantBeStored();

        string CertificateEnrolmentFailure_InvalidCertificate();

        string CertificateEnrolmentFailure_MissingCertificate_ExtensionName();

        string CertificateEnrolmentFailure_NotSupportedCertificate_ExtensionName();

        /// <summary>
        /// CertificateAboutToExpire and CertificateExpired each have one member for the certificate
        /// and one for the keys.
        /// </summary>
        string CertificateAboutToExpire_CertificateLifetimeThreshold();

        string CertificateAboutToExpire_KeysExpiration();

        string CertificateExpired_CertificateExpiration();

        string CertificateExpired_KeysExpiration();

        /// <summary>
        /// These two warnings are the last slots, so any new member goes after them to keep earlier
        /// slots fixed.
        /// </summary>
        string CertificateEnrolmentWarning_MissingCertificate_ExtensionName();

        string CertificateEnrolmentWarning_NotSupportedCertificate_ExtensionName();
    }
}
