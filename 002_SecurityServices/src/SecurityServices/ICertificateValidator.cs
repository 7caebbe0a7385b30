/*
 * Declares the dual COM interface that holds per-policy values and checks certificates against a
 * server address, against the store, or as a root chain.
 */
using SE.CS.PKI.Common;
using System.Runtime.InteropServices;
using log4net;

namespace SecurityServices
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICertificateValidator
    {

        /// <summary>
        /// The setter and GetValidationPolicy share the ValidationPolicy key and a uint value, the
        /// same pair ICertificateManager.SetValidationPolicy takes.
        /// </summary>
        void SetValidationPolicy(ValidationPolicy enValidPolicy, uint uiPolicyVal);

        uint GetValidationPolicy(ValidationPolicy enValidPolicy);

        bool Validate(string strSrvAddr, ICertificate pICert);

        bool ValidateByIgnoringCertStore(ICertificate pICert);

        bool IsAcceptable(ICertificate pICert);

        bool ValidateCARootChain(ICertificateList pICertList);

        bool ValidateServerCert(string strSrvAddr, ICertificate pICert);

        CertMngtErrorType GetLastError();

        string GetErrorMessage();
    };
}
