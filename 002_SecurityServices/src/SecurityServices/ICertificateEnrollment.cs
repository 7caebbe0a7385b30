using System.Linq;
using System.Runtime.InteropServices;

namespace SecurityServices
{
    /// <summary>
    /// Available authentication type
    /// </summary>
    public enum CertAuthenticationType
    {
        /// <summary>
        /// Members have implicit values starting at 0; reordering them changes the values COM
        /// callers pass.
        /// </summary>
        NoAuthentication,           // No authentication
        WebServerAuthentication,    //Server Authentication (ICS),
        WebClientAuthentication,    //Client Authentication (ICS),
        WebClientServerAuthentication   //Server and Client Authentication (ICS) 
    };

    /// <summary>
    /// Dual COM interface for building certificate signing requests; changing the member order
    /// breaks existing COM clients.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICertificateEnrollment
    {
        /// <summary>
        /// Create certificate signing request
        /// </summary>
        bool CreateCSRequest(string strCommonName, CertAuthenticationType enAuthType, string strCryptoProvider, string strAuthRole, string strChallengePassword, string strOrganization, string[] sArrOrganizationalUnits, ISubjectAltNameList pISubAltNameList);


        /// <summary>
        /// Create a certificate signing request with existing certificate
        /// </summary>
        bool CreateCSRFromExistingCertificate(string strCommonName, string strCryptoProvider, string strAuthRole, string strChallengePassword);

        /// <summary>
        /// Create a certificate signing request with a certificate
        /// Allow to preserve Subject Alternative Name and other information from the requested certificate
        /// </summary>
        bool CreateCSRFromCertificate(ICertificate pICertificate, string strCryptoProvider, string strAuthRole, string strChallengePassword);

        /// <summary>
        /// Get CSR buffer
        /// </summary>
        byte[] GetCSRequestBuffer();

        /// <summary>
        /// Save certficate signing request to a file
        /// </summary>
        bool ExportCSRequest(string strFilePath);

        /// <summary>
        /// Save certificate signing requests to a zip file
        /// </summary>
        bool CreateZipCSRList(string[] sCertCommonNamesList, string strZipFilePath, string strCryptoProvider, string strChallengePassword);

        /// <summary>
        /// Check whether a certificate is attached
        /// </summary>
        bool IsCertificateAttached();

        /// <summary>
        /// Get object wrapper in CSTool's certificate object
        /// </summary>
        ICertificate GetCertificateObj();

        /// <summary>
        /// Get crypto provider
        /// </summary>
        string GetCryptoProvider();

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
