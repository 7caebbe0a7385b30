using System.Runtime.InteropServices;

namespace SecurityServices
{
    /// <summary>
    /// Dual COM interface, so it can be called both early-bound and through IDispatch; member order
    /// is part of the COM contract.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICertificate
    {
        /// <summary>
        /// Attach certificate
        /// </summary>
        bool AttachCertificate(ICertificate certObj);

        /// <summary>
        /// Detach certificate and release resources
        /// </summary>
        void DetachCertificate();

        /// <summary>
        /// Check whether a certificate is attached
        /// </summary>
        bool IsCertificateAttached();

        /// <summary>
        /// Check whether certificate is self-signed
        /// </summary>
        bool IsCertSelfSigned();

        /// <summary>
        /// Check whether certificate is CA-Signed
        /// </summary>
        bool IsCertCASigned();

        //certificate properties
        /// <summary>
        /// Get main certificate fields
        /// </summary>
        bool GetCertificateFields(out X509_Certificate2Fields pstCertFields);

        /// <summary>
        /// Get certificate thumbprint
        /// </summary>
        string GetThumbprint();

        /// <summary>
        /// Get issuer common name (CN)
        /// </summary>
        string GetIssuerCommonName();

        /// <summary>
        /// Get subject common name (CN)
        /// </summary>
        string GetSubjectCommonName();

        //certificate  raw data
        /// <summary>
        /// Get certificate raw data length
        /// </summary>
        uint GetRawDataLength();

        /// <summary>
        /// Get certificate raw data buffer
        /// </summary>
        byte[] GetRawData();

        /// <summary>
        /// Get certificate as string
        /// </summary>
        string GetCertificateString(bool bVerbos);

        /// <summary>
        /// Get subject alternative names list
        /// </summary>
        ISubjectAltNameList GetSubjectAlternativeNames();

        /// <summary>
        /// Check whether certificate has a private key
        /// </summary>
        bool HasPrivateKey();

        /// <summary>
        /// Check whether certificate is valid
        /// </summary>
        bool IsValid();

        /// <summary>
        /// Check certificate validity period
        /// </summary>
        bool IsNowAfterThresholdInValidityPeriod(int threshold, out int remainingDaysBeforeEndOfPeriod);

        /// <summary>
        /// Get validation error count
        /// </summary>
        int GetValidationErrCount();

        /// <summary>
        /// Get error item by index
        /// </summary>
        void GetValidationErrByInd(int iInd, out ValidationError stValidErr);

        /// <summary>
        /// Set validation error
        /// </summary>
        void SetValidationError(ValidationError stValidErr);

        /// <summary>
        /// Get validation warning count
        /// </summary>
        int GetValidationWarnCount();

        /// <summary>
        /// Get warning item by index
        /// </summary>
        void GetValidationWarnByInd(int iInd, out ValidationWarning stValidErr);

        /// <summary>
        /// Set security credentials
        /// </summary>
        bool SetSecurityCredentials(string strUserName, string strPassword, string strIpAddr, string strPort);

        /// <summary>
        /// Get last error as enum
        /// </summary>
        CertMngtErrorType GetLastError();

        /// <summary>
        /// Get last error description
        /// </summary>
        string GetErrorMessage();
    }
}
