/*
 * Defines the COM-visible result codes for certificate validation. Each member is a distinct
 * integer, not a bit flag. Members before the jump take implicit values counting up from 0, so
 * their numbers depend on declaration order. The last three members start a separate block at
 * 0x401.
 */
using System;
using System.Runtime.InteropServices;

namespace UnitySecurityServer
{
    /// <summary>
    /// The fixed Guid gives the enum a stable identity in an exported COM type library, so changing
    /// it presents COM clients with a different type.
    /// </summary>
    [Guid("CA401809-BBA0-4FD8-8E2E-E0A02A3A9D21")]
    public enum eCertValidationErrorType
    {
        /// <summary>
        /// NoError takes the implicit value 0, which is also the default of any unassigned field of
        /// this enum type.
        /// </summary>
        [ComVisibleAttribute(true)]
        CertValidErrorType_NoError,
        [ComVisibleAttribute(true)]
        CertValidErrorType_NotTimeValid,
        [ComVisibleAttribute(true)]
        CertValidErrorType_NotTimeNested,
        /// <summary>
        /// The values are sequential, so combining members with | yields another member:
        /// NotTimeValid (1) | NotTimeNested (2) gives 3, which is Revoked.
        /// </summary>
        [ComVisibleAttribute(true)]
        CertValidErrorType_Revoked,
        [ComVisibleAttribute(true)]
        CertValidErrorType_NotSignatureValid,
        [ComVisibleAttribute(true)]
        CertValidErrorType_NotValidForUsage,
        [ComVisibleAttribute(true)]
        CertValidErrorType_UntrustedRoot,
        [ComVisibleAttribute(true)]
        CertValidErrorType_RevocationStatusUnknown,
        [ComVisibleAttribute(true)]
        CertValidErrorType_Cyclic,
        [ComVisibleAttribute(true)]
        CertValidErrorType_InvalidExtension,
        [ComVisibleAttribute(true)]
        CertValidErrorType_InvalidPolicyConstraints,
        [ComVisibleAttribute(true)]
        CertValidErrorType_InvalidBasicConstraints,
        [ComVisibleAttribute(true)]
        CertValidErrorType_InvalidNameConstraints,
        [ComVisibleAttribute(true)]
        CertValidErrorType_HasNotSupportedNameConstraint,
        [ComVisibleAttribute(true)]
        CertValidErrorType_HasNotDefinedNameConstraint,
        [ComVisibleAttribute(true)]
        CertValidErrorType_HasNotPermittedNameConstraint,
        [ComVisibleAttribute(true)]
        CertValidErrorType_HasExcludedNameConstraint,
        [ComVisibleAttribute(true)]
        CertValidErrorType_PartialChain,
        [ComVisibleAttribute(true)]
        CertValidErrorType_CtlNotTimeValid,
        [ComVisibleAttribute(true)]
        CertValidErrorType_CtlNotSignatureValid,
        [ComVisibleAttribute(true)]
        CertValidErrorType_CtlNotValidForUsage,
        [ComVisibleAttribute(true)]
        CertValidErrorType_OfflineRevocation,
        [ComVisibleAttribute(true)]
        CertValidErrorType_NoIssuanceChainPolicy,
        [ComVisibleAttribute(true)]
        CertValidErrorType_ExplicitDistrust,
        [ComVisibleAttribute(true)]
        CertValidErrorType_HasNotSupportedCriticalExtension,
        [ComVisibleAttribute(true)]
        CertValidErrorType_HasWeakSignature,
        [ComVisibleAttribute(true)]
        CertValidErrorType_HasWeakCipherStrength,
        [ComVisibleAttribute(true)]
        CertValidErrorType_HasUnsupportedEncryptionAlgorithm,
        [ComVisibleAttribute(true)]
        CertValidErrorType_InvalidHostName,
        [ComVisibleAttribute(true)]
        CertValidErrorType_NotInTrustedStore,
        [ComVisibleAttribute(true)]
        CertValidErrorType_InvalidSelfSignedCertificatesAreNotAllowed,
        [ComVisibleAttribute(true)]
        CertValidErrorType_AcceptedByUser,
        /// <summary>
        /// IsAboutToExpire is the last member of the implicit run, with value 32. Inserting a
        /// member anywhere above it shifts it and every code before the 0x401 block.
        /// </summary>
        [ComVisibleAttribute(true)]
        CertValidErrorType_IsAboutToExpire,
        /// <summary>
        /// The explicit 0x401 (1025) restarts numbering, so InvalidServerIdentity is 1026 and
        /// ServerAddrMismatch is 1027, whatever precedes them.
        /// </summary>
        [ComVisibleAttribute(true)]
        CertValidErrorType_NotInWhiteListCollection = 0x401,
        [ComVisibleAttribute(true)]
        CertValidErrorType_InvalidServerIdentity,
        [ComVisibleAttribute(true)]
        CertValidErrorType_ServerAddrMismatch,
    };

}
