/*
 * Declares the dual COM interface for certificate work: creating self-signed certificates, editing
 * the store, its white-list store and root chains, and saving, importing, finding and validating
 * certificates. Most members report failure only as false or a result, so GetLastError and
 * GetErrorMessage are the way to learn why. Validation can run through a replaceable
 * ICertificateValidator reached by GetValidator and SetValidator.
 */
using System.Security.Cryptography.X509Certificates;
using SE.CS.PKI.Common;
using log4net;
using System.Runtime.InteropServices;

namespace SecurityServices
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICertificateManager
    {
        ICertificate CreateSelfSignedCertificate(
            string strCommonName,
            CertAuthenticationType enAuthType,
            string strCryptoProvider,
            long   iExpirationBefore,
            long   iExpirationAfter,
            string strOrganization,
            string[] sArrOrganizationalUnits,
            ISubjectAltNameList pISubAltNameList
        );

        ICertificate CreateSelfSignedCertByExistingCert(
            string strCommonName,
            string strCryptoProvider,
            long iExpirationBefore,
            long iExpirationAfter
            );

        ICertificate CreateSelfSignedCertByCert(ICertificate pICertificate,
            string strCryptoProvider,
            long iExpirationBefore,
            long iExpirationAfter
            );

        ICertificate CreateCertificateByRawData(byte[] btRawData);

        /// <summary>
        /// Returns void, so no failure comes back through a return value; a problem with these
        /// credentials can only show up in later calls or through GetLastError.
        /// </summary>
        void SetSecurityCredentials(string strUserName, string strPassword);

        bool AddCertificateToStore(ICertificate pICertificate);

        /// <summary>
        /// Add and Replace each come in plain-store and white-list-store forms, but removal of a
        /// single certificate is declared for the plain store only.
        /// </summary>
        bool AddCertificateToWhiteListStore(ICertificate pICertificate);

        bool RemCertificateFromStore(ICertificate pICertificate);

        bool ReplaceCertificateInStore(ICertificate pICertificate);

        bool ReplaceCertificateInWhiteListStore(ICertificate pICertificate);

        bool AddRootChainToStore(ICertificateList pICertList);

        bool RemRootChainFromStore(ICertificateList pICertList);

        bool ReplaceRootChainInStore(ICertificateList pICertList);

        ICertificateList CreateCertificateList(string[] sCertCommonNamesList);

        bool SaveCertificate(ICertificate pICertificate, string strFilePath);

        /// <summary>
        /// A COM type library cannot carry overloads, so this second SaveCertificate is exported to
        /// COM under a decorated name such as SaveCertificate_2, while .NET callers see an ordinary
        /// overload.
        /// </summary>
        bool SaveCertificate
            (ICertificate pICertificate
            , string strFilePath
            , X509_ContentType enExportType
            , string strPassWord);

        ICertificate ImportCertificate(string strFilePath);

        ICertificate ImportCACertAndBindPrivateKey(string strFilePath);

        ICertificate FindCertByProductName(string strProdName, string strProdVersion);

        ICertificate FindCertByThumbprint(string strThumbprint);

        ICertificate FindCertBySubjectCN(string strSubjectCN);

        ICertificate FindCertByIssuerCN(string strIssuerCN);

        /// <summary>
        /// oFindValue is an object so COM callers can pass a VARIANT of whatever type the chosen
        /// find type needs; unlike the FindCertBy members, this returns a whole list.
        /// </summary>
        ICertificateList FindCertificate(CertificateFindType   enFindType, object oFindValue,	bool bValidOnly);

        string GetCryptoProvider();

        /// <summary>
        /// SetValidationPolicy, ValidateCARootChain and IsAcceptable below have the same shapes as
        /// the matching members of ICertificateValidator.
        /// </summary>
        ICertificateValidator GetValidator();

        void SetValidator(ICertificateValidator pICertValidator);

        bool ValidateCARootChain(ICertificateList pICertList);

        void SetValidationPolicy(ValidationPolicy enValidPolicy, uint uiPolicyVal);

        bool ValidateCertificate(string strSrvAddr, ICertificate pICertificate);

        bool ValidateCertByIgnoringStore(ICertificate pICertificate);

        bool IsCertificateValid(ICertificate pICertificate);

        bool IsAcceptable(ICertificate pICertificate);

        bool IsCertificateInWhiteListStore(ICertificate pICertificate);

        ICertRevocationList GetCertRevocationList(ICertificate pICert);

        /// <summary>
        /// Gets the last error.
        /// </summary>
        /// <returns>Last error info</returns>
        CertMngtErrorType GetLastError();

        string GetErrorMessage();
    };
}
