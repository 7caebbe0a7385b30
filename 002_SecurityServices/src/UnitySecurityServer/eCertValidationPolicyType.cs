using System;
using System.Runtime.InteropServices;

namespace UnitySecurityServer
{
    /// <summary>
    /// Members are implicitly numbered 0 to 3 in declaration order; COM clients see these integers,
    /// so order must not change.
    /// </summary>
    [Guid("6274FEBB-5967-4DF7-8812-5D690E6CE0EA")]
    public enum eCertValidationPolicyType
    {
        [ComVisibleAttribute(true)]
        ValidationPolicy_EnforceExpiration, //// Enforce certificate expiration
        [ComVisibleAttribute(true)]
        ValidationPolicy_EnableRevocation,  //// enable revocation control of certificate
        /// <summary>
        /// Unlike EnableRevocation, this one also requires the revocation status to be valid.
        /// </summary>
        [ComVisibleAttribute(true)]
        ValidationPolicy_EnforceRevocation, //// enable revocation control and ensure that status valid
        [ComVisibleAttribute(true)]
        ValidationPolicy_EnforceStatusCheck, //// use white list for check certificate status before validation.this certificate must appear in white list.
    };
}
