/*
 * Manages X.509 certificates in the Windows certificate stores. It creates self-signed
 * certificates from CNG parameter objects and loads certificates from raw bytes or files. It adds,
 * replaces, removes and searches certificates in LocalMachine My and TrustedPeople, and CA chains
 * in Root and CertificateAuthority. It also saves certificates to files and hands validation to a
 * CertificateValidator. Most public operations come as a wrapper that casts an ICertificate or
 * ICertificateList to its concrete class, checks it and forwards the X509 object to a worker. Each
 * instance keeps the last certificate it handled in m_Cert, while the static m_enError and
 * m_strErrorMsg record the outcome of the latest call on any instance, including the static
 * finders.
 */
using log4net;
using SE.CS.PKI.Common;
using SE.CS.PKI.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

using Log4NetHelper;

namespace SecurityServices
{
    /// <summary>
    /// Each instance starts with its own CertificateValidator and empty credentials. The error pair
    /// it reports is static, so GetLastError on one instance returns whatever the most recent call
    /// on any instance, or on the static search helpers, recorded.
    /// </summary>
    public class CertificateMngt : ICertificateManager
    {
        #region ; Private members

        /// <summary>
        /// Reads and replaces the same validator field as GetValidator and SetValidator. The setter
        /// takes the concrete type directly, so no cast happens and the error state is left
        /// untouched.
        /// </summary>
        public CertificateValidator CertValidator
        {
            get { return m_CertValidator; }
            set { m_CertValidator = value; }
        }

        /// <summary>
        /// Static view of the last outcome, readable without an instance; it reads the same field
        /// that GetLastError returns.
        /// </summary>
        public static CertMngtErrorType GetErrorType
        {
            get { return m_enError; }
        }

        /// <summary>
        /// Static counterpart of GetErrorMessage. After a lookup that missed in both My and
        /// TrustedPeople, it holds both not-found messages joined by a newline, as the FindCertBy
        /// methods build it.
        /// </summary>
        public static string GetErrorMsg
        {
            get { return m_strErrorMsg; }
        }

        /// <summary>
        /// One logger for the whole class, named after the declaring type found by reflection. The
        /// static finders log through it too, which is why the field itself is static.
        /// </summary>
        private static readonly ILog m_Logger = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// My serves as the personal store and TrustedPeople as the whitelist. These fields drive
        /// the thumbprint and CN searches, the add, replace and remove methods, and the two-store
        /// lookups that try My first and TrustedPeople second.
        /// </summary>
        private StoreName m_StorePersonal = StoreName.My;
        private StoreName m_StoreWhiteList = StoreName.TrustedPeople;
        /// <summary>
        /// Only the LocalMachine location is held here. ImportCACertAndBindPrivateKey is the one
        /// method that works on CurrentUser, and it passes that location directly.
        /// </summary>
        private StoreLocation m_StoreLocation_LM = StoreLocation.LocalMachine;

        /// <summary>
        /// The certificate this instance handled last. Creation, import, raw-data loading, the
        /// FindCertBy lookups and most methods taking an ICertificate overwrite it. The file-saving
        /// worker falls back on it when no certificate is passed.
        /// </summary>
        private Certificate m_Cert = null;
        /// <summary>
        /// Created in the constructor and replaceable through SetValidator or CertValidator. Each
        /// validation method forwards to it and then copies its error type and message into this
        /// class's error state.
        /// </summary>
        private CertificateValidator m_CertValidator = null;

        /// <summary>
        /// Static, so it is shared by all instances and also written by the static
        /// FindCertCollection and FindCertByCommonName. Most methods set it to NoError on success;
        /// callers read it after a null or false result to learn why.
        /// </summary>
        private static CertMngtErrorType m_enError = CertMngtErrorType.NoError;
        private static string m_strErrorMsg = "No error";

        /// <summary>
        /// Key-access credentials, empty strings until SetSecurityCredentials runs. Every
        /// self-signed creation path passes both to CertificateParamHelper.CreateCertCngParameters
        /// at the moment the parameters are built.
        /// </summary>
        private String m_strUserName = "";
        private String m_strPassword = "";
        #endregion

        /// <summary>
        /// ctor - Constructor
        /// </summary>
        public CertificateMngt()
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin ctor");
            // Built here so the validation methods can be used straight after construction,
            // without a prior SetValidator call.
            m_CertValidator = new CertificateValidator();
            LogHelper.Debug(m_Logger, "CertificateMngt->End ctor");
        }

        /// <summary>
        /// Create a self-signed certificate (ICertificate obj.)
        /// </summary>
        /// <param name="strCommonName">Subject and Issuer Common name</param>
        /// <param name="enAuthType">
        /// Type of authentication for using private key:
        /// - NoAuthentication - allow any requester
        /// - PinAuthentication - request a pin key
        /// - UsernameAndPassword - request username and password
        /// </param>
        /// <param name="strCryptoProvider"> 
        /// Provider to create the signature, key storage and key exchange algorithms
        /// If empty (""), will be obtained from the app. config file (CertMgmtConfig.cs)
        /// </param>
        /// <param name="iExpirationBefore">iExpirationBefore Time_t (number of s since 1970), &lt;= 0 - not used</param>
        /// <param name="iExpirationAfter">iExpirationAfter Time_t (number of s since 1970), &lt;= 0 - not used</param>
        /// <param name="strOrganization">Organization name code, if (null) - not used</param>
        /// <param name="sArrOrganizationalUnits">String list (array), if == Null - not used; if Length == 0, use Machine name</param>
        /// <param name="pISubAltNameList">ISAN List obj. to be attached to the cert request for the SNA names to be included in the certificate request</param>
        /// <returns>X509Certificate2 obj</returns>
        public ICertificate CreateSelfSignedCertificate(String strCommonName, CertAuthenticationType enAuthType,
            String strCryptoProvider, long iExpirationBefore, long iExpirationAfter,
            String strOrganization, String[] sArrOrganizationalUnits, ISubjectAltNameList pISubAltNameList)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin CreateSelfSignedCertificate");
            // Stays null on every failure path, so a null return means the error pair describes
            // what went wrong. Only the general-exception path additionally rethrows.
            ICertificate pCert = null;
            try
            {
                // An empty or null common name is rejected first. It becomes EmptyOrNull, is
                // caught below and logged only at Debug level, and the method returns null instead
                // of throwing.
                if (String.IsNullOrEmpty(strCommonName))
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "Common name is empty or NULL");

                // A time_t of zero or less leaves the bound null, which the parameter helper
                // receives as not used. For example, iExpirationBefore = 0 with a positive
                // iExpirationAfter sets only the after bound.
                DateTime? dtExpirationBefore = null;
                if (iExpirationBefore > 0)
                    dtExpirationBefore = CertificateParamHelper.ConvertTimeT2DateTime(iExpirationBefore);

                DateTime? dtExpirationAfter = null;
                if (iExpirationAfter > 0)
                    dtExpirationAfter = CertificateParamHelper.ConvertTimeT2DateTime(iExpirationAfter);
                                
                CngCertificateParameters cCngCertParameters = null;
                // This inner try turns any failure while building the parameters into
                // CreationError without throwing. That covers a failed SubjectAltNameList cast as
                // well as an exception from the helper. The parameters stay null, so creation is
                // skipped.
                try
                {
                    List<SanElement> lSANnamesList = null;
                    if (pISubAltNameList != null)
                        lSANnamesList = ((SubjectAltNameList)pISubAltNameList).GetSANnamesList;

                    // The credentials are read here, at build time, so a certificate is created
                    // with whatever SetSecurityCredentials last stored. A null SAN list is passed
                    // when no alternative names were given.
                    cCngCertParameters = CertificateParamHelper.CreateCertCngParameters(strCommonName, enAuthType, strCryptoProvider,
                        dtExpirationBefore, dtExpirationAfter, strOrganization, sArrOrganizationalUnits, lSANnamesList, m_strUserName, m_strPassword);
                }
                catch (Exception e)
                {
                    cCngCertParameters = null;
                    m_enError = CertMngtErrorType.CreationError;
                    m_strErrorMsg = e.Message;
                    LogHelper.Error(m_Logger, "CertificateMngt::CreateSelfSignedCertificate() : " + m_strErrorMsg);
                }

                // Null here means the inner catch already recorded CreationError. The method then
                // returns null without calling the creation worker.
                if (cCngCertParameters != null)
                {
                    // The worker creates the certificate, stores it in m_Cert and sets the error
                    // state. It returns null after a CertMngtException raised inside it, such as a
                    // null result from the manager.
                    X509Certificate2 x509Cert = CreateSelfSignedCertificate(cCngCertParameters);
                    // The worker sets NoError only on success, so both checks agree. A null or
                    // failed creation leaves pCert null and the worker's error in place for the
                    // caller.
                    if (x509Cert != null && m_enError == CertMngtErrorType.NoError)
                        pCert = new Certificate(x509Cert);
                }
            }
            catch (CertMngtException e)
            {
                pCert = null;
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Debug(m_Logger, "CertificateMngt::CreateSelfSignedCertificate() : " + m_strErrorMsg);
            }
            catch (Exception e)
            {
                pCert = null;
                // Exceptions other than CertMngtException are recorded as ExceptionThrown before
                // propagating, so a caller that catches them can still read the message through
                // GetErrorMsg.
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::CreateSelfSignedCertificate() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End CreateSelfSignedCertificate");
            return pCert;
        }

        /// <summary>
        /// Create a self-signed certificate
        /// </summary>
        /// <param name="strCommonName">Subject and Issuer Common name</param>
        /// <param name="enAuthType">
        /// Type of authentication for using private key:
        /// - NoAuthentication - allow any requester
        /// - PinAuthentication - request a pin key
        /// - UsernameAndPassword - request username and password
        /// </param>
        /// <param name="strCryptoProvider"> 
        /// Provider to create the signature, key storage and key exchange algorithms
        /// If empty (""), will be obtained from the app. config file (CertMgmtConfig.cs)
        /// </param>
        /// <param name="dtExpirationBefore">
        /// Expiration date/time the certificate will be valid before
        /// if (Null) - not used
        /// </param>
        /// <param name="dtExpirationAfter">DateTime - Expiration date/time the certificate will be valid after(
        /// if (Null) - not used
        /// </param>
        /// <param name="strOrganization">string - Organization name code, if (null) - not used</param>
        /// <param name="sArrOrganizationalUnits">string[] - String list (array), if == Null - not used; if Length == 0, use Machine name</param>
        /// <param name="pISubAltNameList">ISAN List obj. to be attached to the cert request for the SNA names to be included in the certificate request</param>
        /// <returns>X509Certificate2 obj</returns>
        public X509Certificate2 CreateSelfSignedCertificate(String strCommonName,
            CertAuthenticationType enAuthType = CertAuthenticationType.NoAuthentication,
            String strCryptoProvider = "", DateTime? dtExpirationBefore = null, DateTime? dtExpirationAfter = null,
            String strOrganization = null, String[] sArrOrganizationalUnits = null, ISubjectAltNameList pISubAltNameList = null)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin CreateSelfSignedCertificate");
            // Same steps as the time_t variant, but it takes DateTime bounds directly and returns
            // the bare X509Certificate2 without wrapping it in a Certificate.
            X509Certificate2 x509Cert = null;
            try
            {
                if (String.IsNullOrEmpty(strCommonName))
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "Common name is empty or NULL");

                CngCertificateParameters cCngCertParameters = null;
                // Parameter-building failures are folded into CreationError here. A failed SAN
                // list cast or an exception from the helper therefore returns null instead of
                // throwing.
                try
                {
                    List<SanElement> lSANnamesList = null;
                    if (pISubAltNameList != null)
                        lSANnamesList = ((SubjectAltNameList)pISubAltNameList).GetSANnamesList;

                    cCngCertParameters = CertificateParamHelper.CreateCertCngParameters(strCommonName, enAuthType, strCryptoProvider,
                        dtExpirationBefore, dtExpirationAfter, strOrganization, sArrOrganizationalUnits, lSANnamesList,
                        m_strUserName, m_strPassword);
                }
                catch (Exception e)
                {
                    cCngCertParameters = null;
                    m_enError = CertMngtErrorType.CreationError;
                    m_strErrorMsg = e.Message;
                    LogHelper.Error(m_Logger, "CertificateMngt::CreateSelfSignedCertificate() : " + m_strErrorMsg);
                }

                // Unlike the ICertificate variant, no NoError check follows. Whatever the worker
                // returns, including null after a failed creation, is passed back as is.
                if (cCngCertParameters != null)
                    x509Cert = CreateSelfSignedCertificate(cCngCertParameters);
            }
            catch (CertMngtException e)
            {
                // In this method only the empty common name raises a CertMngtException that
                // reaches here, because the worker and the inner catch handle their own. It is
                // logged at Debug level.
                x509Cert = null;
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Debug(m_Logger, "CertificateMngt::CreateSelfSignedCertificate() : " + m_strErrorMsg);
            }
            catch (Exception e)
            {
                x509Cert = null;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::CreateSelfSignedCertificate() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End CreateSelfSignedCertificate");
            return x509Cert;
        }

        /// <summary>
        /// Create a self-signed certificate from a existing certificate in the Store, same CN
        /// </summary>
        /// <param name="strCommonName">Existing certificate Common name</param>
        /// <param name="strCryptoProvider"> 
        /// Provider to create the signature, key storage and key exchange algorithms
        /// If empty (""), will be obtained from the app. config file (CertMgmtConfig.cs)
        /// </param>
        /// <param name="iExpirationBefore">iExpirationBefore Time_t (number of s since 1970), &lt;= 0 - not used</param>
        /// <param name="iExpirationAfter">iExpirationAfter Time_t (number of s since 1970), &lt;= 0 - not used</param>
        /// <returns>X509Certificate2 obj</returns>
        public ICertificate CreateSelfSignedCertByExistingCert(String strCommonName, String strCryptoProvider,
            long iExpirationBefore, long iExpirationAfter)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin CreateSelfSignedCertFromExistingCert");

            ICertificate pCert = null;
            try
            {
                if (String.IsNullOrEmpty(strCommonName))
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "Common name is empty or NULL");

                // The existing certificate must be in LocalMachine My with a subject CN equal to
                // the argument, ignoring case. When several certificates share that CN, the finder
                // takes the first match.
                X509Certificate2 x509Cert = FindCertByCommonName(strCommonName, StoreName.My, StoreLocation.LocalMachine, true);
                // The finder has already written NotFound and its message into the static pair.
                // Rethrowing those values carries them through the catch below unchanged.
                if (x509Cert == null)
                    throw new CertMngtException(m_enError, m_strErrorMsg);

                // The found certificate is wrapped so the ICertificate variant of
                // CreateSelfSignedCertByCert can run. That call catches its own
                // CertMngtExceptions, so a creation failure comes back here as null with its error
                // already set.
                pCert = CreateSelfSignedCertByCert(new Certificate(x509Cert), strCryptoProvider,
                    iExpirationBefore, iExpirationAfter);
            }
            catch (CertMngtException e)
            {
                pCert = null;
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::CreateSelfSignedCertFromExistingCert() : " + m_strErrorMsg);
            }
            catch (Exception e)
            {
                pCert = null;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::CreateSelfSignedCertFromExistingCert() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End CreateSelfSignedCertFromExistingCert");
            return pCert;
        }

        /// <summary>
        /// Create a self-signed certificate from a existing certificate in the Store, same CN
        /// </summary>
        /// <param name="strCommonName">Existing certificate Common name</param>
        /// <param name="strCryptoProvider"> 
        /// Provider to create the signature, key storage and key exchange algorithms
        /// If empty (""), will be obtained from the app. config file (CertMgmtConfig.cs)
        /// </param>
        /// <param name="dtExpirationBefore">
        /// Expiration date/time the certificate will be valid before
        /// if (Null) - not used
        /// </param>
        /// <param name="dtExpirationAfter">DateTime - Expiration date/time the certificate will be valid after(
        /// if (Null) - not used
        /// </param>
        /// <returns>X509Certificate2 obj</returns>
        public X509Certificate2 CreateSelfSignedCertByExistingCert(String strCommonName, String strCryptoProvider = "",
            DateTime? dtExpirationBefore = null, DateTime? dtExpirationAfter = null)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin CreateSelfSignedCertFromExistingCert");
            X509Certificate2 x509Cert = null;
            try
            {
                if (String.IsNullOrEmpty(strCommonName))
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "Common name is empty or NULL");

                // Same lookup as the time_t variant: LocalMachine My, exact subject CN match
                // ignoring case, first match wins. A miss is turned into a CertMngtException that
                // carries the finder's NotFound details.
                X509Certificate2 x509CertTmp = FindCertByCommonName(strCommonName, StoreName.My, StoreLocation.LocalMachine, true);
                if (x509CertTmp == null)
                    throw new CertMngtException(m_enError, m_strErrorMsg);

                // The DateTime bounds go straight through. The new certificate's parameters are
                // derived from the found one inside CertificateParamHelper, together with the
                // stored credentials.
                x509Cert = CreateSelfSignedCertByCert(x509CertTmp, strCryptoProvider, dtExpirationBefore, dtExpirationAfter);
            }
            catch (CertMngtException e)
            {
                x509Cert = null;
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::CreateSelfSignedCertFromExistingCert() : " + m_strErrorMsg);
            }
            catch (Exception e)
            {
                x509Cert = null;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::CreateSelfSignedCertFromExistingCert() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End CreateSelfSignedCertFromExistingCert");
            return x509Cert;
        }

        /// <summary>
        /// Create a self-signed certificate from a existing certificate
        /// </summary>
        /// <param name="pICertificate">Existing ICertificate certificate obj.</param>
        /// <param name="strCryptoProvider"> 
        /// Provider to create the signature, key storage and key exchange algorithms
        /// If empty (""), will be obtained from the app. config file (CertMgmtConfig.cs)
        /// </param>
        /// <param name="iExpirationBefore">iExpirationBefore Time_t (number of s since 1970), &lt;= 0 - not used</param>
        /// <param name="iExpirationAfter">iExpirationAfter Time_t (number of s since 1970), &lt;= 0 - not used</param>
        /// <returns>X509Certificate2 obj</returns>
        public ICertificate CreateSelfSignedCertByCert(ICertificate pICertificate, String strCryptoProvider,
            long iExpirationBefore, long iExpirationAfter)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin CreateSelfSignedCertByCert");
            ICertificate pCert = null;
            try
            {
                // The cast sits outside the inner try. An ICertificate that is not a Certificate
                // throws InvalidCastException, which the general handler records as
                // ExceptionThrown and rethrows. A null argument casts to null and is reported as
                // EmptyOrNull instead.
                Certificate pTmpCert = (Certificate)pICertificate;
                if (pTmpCert == null)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "pICertificate object is NULL");

                // A Certificate can exist without an X509 object attached, and the parameter
                // helper needs one. That case is rejected as NotAttached before any time
                // conversion or parameter work.
                if (!pTmpCert.IsCertificateAttached())
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached to ICertificate (obj. == NULL)");

                // Non-positive time_t values mean not used. For example, iExpirationBefore = -1
                // leaves this bound null, exactly like 0.
                DateTime? dtExpirationBefore = null;
                if (iExpirationBefore > 0)
                    dtExpirationBefore = CertificateParamHelper.ConvertTimeT2DateTime(iExpirationBefore);

                DateTime? dtExpirationAfter = null;
                if (iExpirationAfter > 0)
                    dtExpirationAfter = CertificateParamHelper.ConvertTimeT2DateTime(iExpirationAfter);
                
                CngCertificateParameters cCngCertParameters = null;
                try
                {
                    // Parameters come from the existing X509 certificate plus the provider, the
                    // bounds and the stored credentials. A helper exception becomes CreationError,
                    // and creation is skipped.
                    cCngCertParameters = CertificateParamHelper.CreateCertCngParameters(pTmpCert.X509CertObj, strCryptoProvider,
                        dtExpirationBefore, dtExpirationAfter, m_strUserName, m_strPassword);
                }
                catch (Exception e)
                {
                    pCert = null;
                    cCngCertParameters = null;
                    m_enError = CertMngtErrorType.CreationError;
                    m_strErrorMsg = e.Message;
                    LogHelper.Error(m_Logger, "CertificateMngt::CreateSelfSignedCertByCert() : " + m_strErrorMsg);
                }
                if (cCngCertParameters != null)
                {
                    X509Certificate2 x509Cert = CreateSelfSignedCertificate(cCngCertParameters);
                    // Wrapped only when the worker returned a certificate and reset the error to
                    // NoError. Otherwise null is returned with the worker's error.
                    if (x509Cert != null && m_enError == CertMngtErrorType.NoError)
                        pCert = new Certificate(x509Cert);
                }
            }
            catch (CertMngtException e)
            {
                pCert = null;
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::CreateSelfSignedCertByCert() : " + m_strErrorMsg);
            }
            catch (Exception e)
            {
                pCert = null;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::CreateSelfSignedCertByCert() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End CreateSelfSignedCertByCert");
            return pCert;
        }

        /// <summary>
        /// Create a self-signed certificate from a existing certificate
        /// </summary>
        /// <param name="x509Cert">Existing X509 certificate</param>
        /// <param name="strCryptoProvider"> 
        /// Provider to create the signature, key storage and key exchange algorithms
        /// If empty (""), will be obtained from the app. config file (CertMgmtConfig.cs)
        /// </param>
        /// <param name="dtExpirationBefore">
        /// Expiration date/time the certificate will be valid before
        /// if (Null) - not used
        /// </param>
        /// <param name="dtExpirationAfter">DateTime - Expiration date/time the certificate will be valid after(
        /// if (Null) - not used
        /// </param>
        /// <returns>X509Certificate2 obj</returns>
        public X509Certificate2 CreateSelfSignedCertByCert(X509Certificate2 x509Cert, String strCryptoProvider = "",
            DateTime? dtExpirationBefore = null, DateTime? dtExpirationAfter = null)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin CreateSelfSignedCertByCert");
            X509Certificate2 x509NewCert = null;
            try
            {
                // Null input is rejected before the helper runs, giving EmptyOrNull and a null
                // return.
                if (x509Cert == null)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "X509Certificate2 object is NULL");

                CngCertificateParameters cCngCertParameters = null;
                try
                {
                    // Any exception from the helper is caught just below as CreationError, so this
                    // method throws only for exceptions raised by the creation worker itself.
                    cCngCertParameters = CertificateParamHelper.CreateCertCngParameters(x509Cert, strCryptoProvider,
                        dtExpirationBefore, dtExpirationAfter, m_strUserName, m_strPassword);                    
                }
                catch (Exception e)
                {
                    x509NewCert = null;
                    cCngCertParameters = null;
                    m_enError = CertMngtErrorType.CreationError;
                    m_strErrorMsg = e.Message;
                    LogHelper.Error(m_Logger, "CertificateMngt::CreateSelfSignedCertByCert() : " + m_strErrorMsg);
                }
                // Runs only when the parameters were built. Otherwise the CreationError from the
                // inner catch is what the caller sees.
                if (cCngCertParameters != null)
                    x509NewCert = CreateSelfSignedCertificate(cCngCertParameters);
            }
            catch (CertMngtException e)
            {
                x509NewCert = null;
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::CreateSelfSignedCertByCert() : " + m_strErrorMsg);
            }
            catch (Exception e)
            {
                x509NewCert = null;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::CreateSelfSignedCertByCert() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End CreateSelfSignedCertByCert");
            return x509NewCert;
        }

        /// <summary>
        /// Create a certificate from its raw data
        /// </summary>
        /// <param name="btRawData">Raw data that should be included in this certificate</param>
        /// <returns>ICertificate obj</returns>
        public ICertificate CreateCertificateByRawData(byte[] btRawData)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin CreateCertificateByRawData");
            ICertificate pCert = null;
            try
            {
                // An empty array is treated like null, so X509Certificate2 is never asked to parse
                // zero bytes. Both cases return null with EmptyOrNull.
                if (btRawData == null || btRawData.Length == 0)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "Raw data buffer is empty or NULL");

                // The certificate is constructed from the data, and the result also becomes
                // this instance's current certificate in m_Cert.
                m_Cert = new Certificate(new X509Certificate2(btRawData));

                pCert = m_Cert;
                // The error is reset only on success. A parse failure inside X509Certificate2 is
                // recorded as ExceptionThrown and rethrown.
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";
            }
            catch (CertMngtException e)
            {
                pCert = null;
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::CreateCertificateByRawData() : " + m_strErrorMsg);
            }
            catch (Exception e)
            {
                pCert = null;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::CreateCertificateByRawData() : " + m_strErrorMsg);
                throw;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End CreateCertificateByRawData");
            return pCert;
        }

        /// <summary>
        /// Set security parameters, such as User Name and Password for Prod. Keys/Certificates access protection
        /// These parameters will be used every time when a new certificate is created
        /// </summary>
        /// <param name="strUserName">Private key access User Name string</param>
        /// <param name="strPassword">Private key access Password string</param>
        public void SetSecurityCredentials(String strUserName, String strPassword)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin SetSecurityCredentials");
            // Neither value is checked, so null or empty strings are stored as given. Only
            // certificates created after this call use the new pair, because the values are read
            // when creation parameters are built.
            m_strUserName = strUserName;
            m_strPassword = strPassword;
            // Setting credentials also clears the shared error state, so an earlier failure is no
            // longer visible through GetLastError afterwards.
            m_enError = CertMngtErrorType.NoError;
            m_strErrorMsg = "No Error";
            LogHelper.Debug(m_Logger, "CertificateMngt->End SetSecurityCredentials");
        }

        /// <summary>
        /// Add certificate (ICertificate obj.) to the Personal (My) Store
        /// </summary>
        /// <param name="pICertificate">Certificate (ICertificate obj.) to be added</param>
        /// <returns>false - FAILURE, true SUCCESS</returns>
        public bool AddCertificateToStore(ICertificate pICertificate)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin AddCertificateToStore");
            bool bResult = false;
            try
            {
                // m_Cert is overwritten before any check, so even a rejected call changes the
                // current certificate. A null argument leaves it null, which a later
                // SaveCertificate without an explicit certificate reports as NotAttached.
                m_Cert = (Certificate)pICertificate;
                if (m_Cert == null)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "pICertificate is NULL");

                if (!m_Cert.IsCertificateAttached())
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No X509 certificate attached to pICertificate");

                // Only CertMngtException is caught in this method. Other exceptions, such as an
                // InvalidCastException from a foreign ICertificate, reach the caller directly; the
                // X509 variant records its own errors before rethrowing.
                bResult = AddCertificateToStore(m_Cert.X509CertObj);
            }
            catch (CertMngtException e)
            {
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::AddCertificateToStore() : " + m_strErrorMsg);
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End AddCertificateToStore");
            return bResult;
        }

        /// <summary>
        /// Add certificate (X509Certificate2 obj.) to the Personal (My) Store
        /// </summary>
        /// <param name="x509Cert">Certificate (X509Certificate2 obj.) to be added</param>
        /// <returns>false - FAILURE, true SUCCESS</returns>
        public bool AddCertificateToStore(X509Certificate2 x509Cert)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin AddCertificateToStore");
            bool bResult = false;
            try
            {
                if (x509Cert == null)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "Certificate obj. is NULL");

                // Duplicates are detected by thumbprint in LocalMachine My, an exact match on the
                // certificate's hash. Passing false searches all certificates regardless of chain
                // validity.
                X509Certificate2Collection x509CertList = FindCertCollection(X509FindType.FindByThumbprint,
                    x509Cert.Thumbprint, false, StoreLocation.LocalMachine, m_StorePersonal);

                X509Certificate2 x509CertTmp = null;
                // Only the first hit matters, since a thumbprint match means this very certificate
                // is already present.
                if (x509CertList.Count > 0)
                    x509CertTmp = x509CertList[0];

                if (x509CertTmp != null)
                {
                    // The message labels the stored copy through IsSelfSigned. A self-signed
                    // existing copy, for example, gives "Self-signed certificate by <thumbprint>
                    // already exists". Any duplicate ends as AlreadyExist and false, not as an
                    // exception.
                    string strType = x509CertTmp.IsSelfSigned() ? "Self-signed" : "CA";
                    strType += " certificate by " + x509Cert.Thumbprint + " already exists";
                    throw new CertMngtException(CertMngtErrorType.AlreadyExist, strType);
                }
                // Opened read-write only after the duplicate check. FindCertCollection opens and
                // closes its own read-only handle first, so the two handles are not open at the
                // same time.
                X509Store x509Store = new X509Store(m_StorePersonal, m_StoreLocation_LM);
                x509Store.Open(OpenFlags.ReadWrite);
                x509Store.Add(x509Cert);
                x509Store.Close();

                // Reset after the add so the NotFound left by the empty duplicate search does not
                // remain as the outcome of a successful call.
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";
                bResult = true;
            }
            catch (CertMngtException e)
            {
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::AddCertificateToStore() : " + m_strErrorMsg);
            }
            catch (Exception e)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::AddCertificateToStore() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End AddCertificateToStore");
            return bResult;
        }

        /// <summary>
        /// Add certificate (ICertificate obj.) to the TrustedPeople (WhiteList) Store
        /// </summary>
        /// <param name="pICertificate">Certificate (ICertificate obj.) to be added</param>
        /// <returns>false - FAILURE, true SUCCESS</returns>
        public bool AddCertificateToWhiteListStore(ICertificate pICertificate)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin AddCertificateToWhiteListStore");
            bool bResult = false;
            try
            {
                // Same wrapping as AddCertificateToStore: the current certificate is replaced
                // first, and only CertMngtException is handled here.
                m_Cert = (Certificate)pICertificate;
                if (m_Cert == null)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "pICertificate is NULL");

                if (!m_Cert.IsCertificateAttached())
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No X509 certificate attached to pICertificate");

                bResult = AddCertificateToWhiteListStore(m_Cert.X509CertObj);
            }
            catch (CertMngtException e)
            {
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::AddCertificateToWhiteListStore() : " + m_strErrorMsg);
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End AddCertificateToWhiteListStore");
            return bResult;
        }

        /// <summary>
        /// Add certificate (X509Certificate2 obj.) to the TrustedPeople (WhiteList) Store
        /// </summary>
        /// <param name="x509Cert">Certificate (X509Certificate2 obj.) to be added</param>
        /// <returns>false - FAILURE, true SUCCESS</returns>
        public bool AddCertificateToWhiteListStore(X509Certificate2 x509Cert)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin AddCertificateToWhiteListStore");
            bool bResult = false;
            try
            {
                if (x509Cert == null)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "Certificate obj. is NULL");

                // Same thumbprint duplicate check as AddCertificateToStore, run against
                // TrustedPeople instead of My. Neither add method looks at the other store, so a
                // certificate may sit in both.
                X509Certificate2Collection x509CertList = FindCertCollection(X509FindType.FindByThumbprint,
                    x509Cert.Thumbprint, false, StoreLocation.LocalMachine, m_StoreWhiteList);

                X509Certificate2 x509CertTmp = null;
                if (x509CertList.Count > 0)
                    x509CertTmp = x509CertList[0];

                if (x509CertTmp != null)
                {
                    string strType = x509CertTmp.IsSelfSigned() ? "Self-signed" : "CA";
                    strType += " certificate by " + x509Cert.Thumbprint + " already exists in the WhiteList store";
                    throw new CertMngtException(CertMngtErrorType.AlreadyExist, strType);
                }
                X509Store x509Store = new X509Store(m_StoreWhiteList, m_StoreLocation_LM);
                x509Store.Open(OpenFlags.ReadWrite);
                x509Store.Add(x509Cert);
                x509Store.Close();

                // Clears the NotFound that the empty duplicate search left behind, so success
                // reads as NoError.
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";
                bResult = true;
            }
            catch (CertMngtException e)
            {
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::AddCertificateToWhiteListStore() : " + m_strErrorMsg);
            }
            catch (Exception e)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::AddCertificateToWhiteListStore() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End AddCertificateToWhiteListStore");
            return bResult;
        }

        /// <summary>
        /// Remove certificate (ICertificate obj.) from the Personal (My) and TrustedPeople (WhiteList) Stores
        /// </summary>
        /// <param name="pICertificate">Certificate (ICertificate obj.) to be removed</param>
        /// <returns>false - FAILURE, true SUCCESS</returns>
        public bool RemCertificateFromStore(ICertificate pICertificate)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin RemCertificateFromStore");
            bool bResult = false;
            try
            {
                // As in the other wrappers, the current certificate is replaced before the checks,
                // and only CertMngtException is caught here.
                m_Cert = (Certificate)pICertificate;
                if (m_Cert == null)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "pICertificate is NULL");

                if (!m_Cert.IsCertificateAttached())
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached to ICertificate");

                bResult = RemCertificateFromStore(m_Cert.X509CertObj);
            }
            catch (CertMngtException e)
            {
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::RemCertificateFromStore() : " + m_strErrorMsg);
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End RemCertificateFromStore");
            return bResult;
        }

        /// <summary>
        /// Remove certificate (X509Certificate2 obj.) from the Personal (My) and TrustedPeople (WhiteList) Stores
        /// </summary>
        /// <param name="x509Cert">Certificate (X509Certificate2 obj.) to be removed</param>
        /// <returns>false - FAILURE, true SUCCESS</returns>
        public bool RemCertificateFromStore(X509Certificate2 x509Cert)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin RemCertificateFromStore");
            bool bResult = false;
            try
            {
                if (x509Cert == null)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "Certificate obj. is NULL");

                X509Certificate2 x509CertTmp = null;

                // The store's own copy found by thumbprint is what gets removed, not the argument
                // object. The call therefore works even when the caller holds a separately loaded
                // copy of the same certificate.
                X509Certificate2Collection x509CertList = FindCertCollection(X509FindType.FindByThumbprint,
                    x509Cert.Thumbprint, false, StoreLocation.LocalMachine, m_StorePersonal);

                if (x509CertList.Count > 0)
                    x509CertTmp = x509CertList[0];

                X509Store x509Store = null;
                if (x509CertTmp != null)
                {
                    x509Store = new X509Store(m_StorePersonal, m_StoreLocation_LM);
                    x509Store.Open(OpenFlags.ReadWrite);
                    x509Store.Remove(x509CertTmp);
                    x509Store.Close();
                }

                // The TrustedPeople search always runs, even when My already held the certificate,
                // so one call clears both stores.
                X509Certificate2 x509WhiteTmp = null;

                // This second search overwrites the error state left by the first. Both results
                // are kept in locals, so the outcome below does not depend on it.
                x509CertList = FindCertCollection(X509FindType.FindByThumbprint,
                    x509Cert.Thumbprint, false, StoreLocation.LocalMachine, m_StoreWhiteList);

                if (x509CertList.Count > 0)
                    x509WhiteTmp = x509CertList[0];

                if (x509WhiteTmp != null)
                {
                    x509Store = new X509Store(m_StoreWhiteList, m_StoreLocation_LM);
                    x509Store.Open(OpenFlags.ReadWrite);
                    x509Store.Remove(x509WhiteTmp);
                    x509Store.Close();
                }

                // NotFound is reported only when neither store held the certificate. A certificate
                // present only in TrustedPeople is removed there, and the call returns true.
                if (x509CertTmp == null && x509WhiteTmp == null)
                    throw new CertMngtException(CertMngtErrorType.NotFound, "Certificate by " + x509Cert.Thumbprint + " not found in the store");

                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";
                bResult = true;
            }
            catch (CertMngtException e)
            {
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::RemCertificateFromStore() : " + m_strErrorMsg);
            }
            catch(Exception e)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::RemCertificateFromStore() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End RemCertificateFromStore");
            return bResult;
        }

        /// <summary>
        /// Remove any certificate with the same subject CN and then Add a new one (ICertificate obj.) to the Personal (My) Store
        /// </summary>
        /// <param name="pICertificate">New certificate (ICertificate obj.) to be added</param>
        /// <returns>false - FAILURE, true SUCCESS</returns>
        public bool ReplaceCertificateInStore(ICertificate pICertificate)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin ReplaceCertificateInStore");
            bool bResult = false;
            try
            {
                m_Cert = (Certificate)pICertificate;
                if (m_Cert == null)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "pICertificate is NULL");

                if (!m_Cert.IsCertificateAttached())
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached to ICertificate");

                bResult = ReplaceCertificateInStore(m_Cert.X509CertObj);
            }
            catch (CertMngtException e)
            {
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::ReplaceCertificateInStore() : " + m_strErrorMsg);
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End ReplaceCertificateInStore");
            return bResult;
        }

        /// <summary>
        /// Remove any certificate with the same subject CN and then Add a new one (X509Certificate2 obj.) to the Personal (My) Store
        /// </summary>
        /// <param name="x509Cert">New certificate (X509Certificate2 obj.) to be added</param>
        /// <returns>false - FAILURE, true SUCCESS</returns>
        public bool ReplaceCertificateInStore(X509Certificate2 x509Cert)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin ReplaceCertificateInStore");
            bool bResult = false;
            try
            {
                if (x509Cert == null)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "Certificate obj. is NULL");

                // The match is by subject CN, not thumbprint, so a different certificate that
                // shares the CN is the one replaced. GetCommonName supplies the CN from the
                // subject string.
                String strCN = CertificateParamHelper.GetCommonName(x509Cert.Subject);

                // The finder returns only the first case-insensitive exact CN match. If several
                // certificates in My share the CN, one is removed per call and the rest stay.
                X509Certificate2 x509CertTmp = FindCertByCommonName(strCN, m_StorePersonal, StoreLocation.LocalMachine);

                // Remove and add share one read-write handle. With no existing match the call is a
                // plain add, and it reports success either way.
                X509Store x509Store = new X509Store(m_StorePersonal, m_StoreLocation_LM);
                x509Store.Open(OpenFlags.ReadWrite);
                if (x509CertTmp != null)
                    x509Store.Remove(x509CertTmp);
                // No thumbprint duplicate check runs here, unlike AddCertificateToStore. If the
                // certificate itself was the CN match, it was just removed and this add puts it
                // back.
                x509Store.Add(x509Cert);
                x509Store.Close();

                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";
                bResult = true;
            }
            catch (CertMngtException e)
            {
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::ReplaceCertificateInStore() : " + m_strErrorMsg);
            }
            catch (Exception e)
            {
                bResult = false;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::ReplaceCertificateInStore() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End ReplaceCertificateInStore");
            return bResult;
        }

        /// <summary>
        /// Remove any certificate with the same subject CN and then Add a new one (ICertificate obj.) to the TrustedPeople (WhiteList) Store
        /// </summary>
        /// <param name="pICertificate">New certificate (ICertificate obj.) to be added</param>
        /// <returns>false - FAILURE, true SUCCESS</returns>
        public bool ReplaceCertificateInWhiteListStore(ICertificate pICertificate)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin ReplaceCertificateInWhiteListStore");
            bool bResult = false;
            try
            {
                m_Cert = (Certificate)pICertificate;
                if (m_Cert == null)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "pICertificate is NULL");

                if (!m_Cert.IsCertificateAttached())
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached to ICertificate");

                bResult = ReplaceCertificateInWhiteListStore(m_Cert.X509CertObj);
            }
            catch (CertMngtException e)
            {
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::ReplaceCertificateInWhiteListStore() : " + m_strErrorMsg);
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End ReplaceCertificateInWhiteListStore");
            return bResult;
        }

        /// <summary>
        /// Remove any certificate with the same subject CN and then Add a new one (X509Certificate2 obj.) to the TrustedPeople (WhiteList) Store
        /// </summary>
        /// <param name="x509Cert">New certificate (X509Certificate2 obj.) to be added</param>
        /// <returns>false - FAILURE, true SUCCESS</returns>
        public bool ReplaceCertificateInWhiteListStore(X509Certificate2 x509Cert)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin ReplaceCertificateInWhiteListStore");
            bool bResult = false;
            try
            {
                if (x509Cert == null)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "Certificate obj. is NULL");

                // TrustedPeople counterpart of ReplaceCertificateInStore: the existing entry to
                // drop is chosen by the subject CN of the new certificate.
                String strCN = CertificateParamHelper.GetCommonName(x509Cert.Subject);

                // First exact CN match in TrustedPeople, ignoring case; a certificate with the
                // same CN in My is not touched.
                X509Certificate2 x509CertTmp = FindCertByCommonName(strCN, m_StoreWhiteList, StoreLocation.LocalMachine);

                // One read-write handle covers both steps. Removing before adding keeps at most
                // one entry per CN from this call, assuming only one existed before.
                X509Store x509Store = new X509Store(m_StoreWhiteList, m_StoreLocation_LM);
                x509Store.Open(OpenFlags.ReadWrite);
                if (x509CertTmp != null)
                    x509Store.Remove(x509CertTmp);
                x509Store.Add(x509Cert);
                x509Store.Close();

                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";
                bResult = true;
            }
            catch (CertMngtException e)
            {
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::ReplaceCertificateInWhiteListStore() : " + m_strErrorMsg);
            }
            catch (Exception e)
            {
                bResult = false;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::ReplaceCertificateInWhiteListStore() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End ReplaceCertificateInWhiteListStore");
            return bResult;
        }

        /// <summary>
        /// Add Root chain CA certificates (ICertList list) to the Local Machine store
        /// CA root - LocalMachine -> StoreName.Root
        /// CA intermediate(s) - LocalMachine -> StoreName.CertificateAuthority
        /// </summary>
        /// <param name="pICertList">ICertificateList obj. with CA certificates list</param>
        /// <returns>false - FAILURE, true SUCCESS</returns>
        public bool AddRootChainToStore(ICertificateList pICertList)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin AddRootChainToStore");
            bool bResult = false;
            try
            {
                // The list must be the concrete CertificateList. A null or empty list is rejected
                // as EmptyOrNull before any store is opened, and the call returns false.
                CertificateList pList = (CertificateList)pICertList;
                if (pList == null || pList.GetCertCount() == 0)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "The Root Chain certificates list is empty or obj. = NULL");

                // Both stores stay open read-write for the whole loop. The finder used for the
                // duplicate checks opens its own read-only handles alongside them.
                X509Store rootStore = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
                rootStore.Open(OpenFlags.ReadWrite);

                X509Store interStore = new X509Store(StoreName.CertificateAuthority, StoreLocation.LocalMachine);
                interStore.Open(OpenFlags.ReadWrite);

                Certificate pCert = null;
                for (int i = 0; i < pList.GetCertCount(); i++)
                {
                    // GetAt returns the interface type, so each element is cast back to
                    // Certificate to reach IsCertSelfSigned and the X509 object.
                    pCert = (Certificate)pList.GetAt(i);

                    String strCN = CertificateParamHelper.GetCommonName(pCert.X509CertObj.Subject);
                    // Self-signed is taken to mean a root, which goes to Root; anything else goes
                    // to CertificateAuthority. For a list holding an intermediate then a root, the
                    // intermediate lands in CertificateAuthority and the root in Root, whatever
                    // the order.
                    if (pCert.IsCertSelfSigned())
                    {
                        // The duplicate check uses subject CN in the target store, not thumbprint.
                        // A different certificate with the same CN also blocks the add.
                        if (FindCertByCommonName(strCN, StoreName.Root, StoreLocation.LocalMachine, true) != null)
                        {
                            String strMgs = "CA Root certificate by CN = " + strCN + " already exists";
                            // The throw stops the loop. Certificates added earlier in this call
                            // stay in their stores, and the method returns false with
                            // AlreadyExist.
                            throw new CertMngtException(CertMngtErrorType.AlreadyExist, strMgs);
                        }
                        rootStore.Add(pCert.X509CertObj);
                    }
                    else
                    {
                        if (FindCertByCommonName(strCN, StoreName.CertificateAuthority, StoreLocation.LocalMachine, true) != null)
                        {
                            String strMgs = "CA Intermediate certificate by CN = " + strCN + " already exists";
                            throw new CertMngtException(CertMngtErrorType.AlreadyExist, strMgs);
                        }
                        interStore.Add(pCert.X509CertObj);
                    }
                }
                // Reached only when every certificate in the list was added.
                rootStore.Close();
                interStore.Close();
                
                bResult = true;
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No error";
            }
            catch (CertMngtException e)
            {
                // Empty-list and duplicate errors are logged at Debug level and reported through a
                // false return, not thrown.
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Debug(m_Logger, "CertificateMngt::AddRootChainToStore() : " + m_strErrorMsg);
            }
            catch (Exception e)
            {
                bResult = false;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::AddRootChainToStore() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End AddRootChainToStore");
            return bResult;
        }

        /// <summary>
        /// Add Root chain CA certificates (X509Certificate2Collection list) to the Local Machine store
        /// CA root - LocalMachine -> StoreName.Root
        /// CA intermediate(s) - LocalMachine -> StoreName.CertificateAuthority
        /// </summary>
        /// <param name="certList">X509Certificate2Collection list to be added</param>
        /// <returns>false - FAILURE, true SUCCESS</returns>
        public bool AddRootChainToStore(X509Certificate2Collection certList)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin AddRootChainToStore");
            bool bResult = false;
            try
            {
                // Any X509Certificate2Collection is accepted, so no cast is involved. A null or
                // empty collection gets the same EmptyOrNull result as the list variant.
                if (certList == null ||  certList.Count == 0)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "The Root Chain certificates list is empty or obj. = NULL");

                X509Store rootStore = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
                rootStore.Open(OpenFlags.ReadWrite);

                X509Store interStore = new X509Store(StoreName.CertificateAuthority, StoreLocation.LocalMachine);
                interStore.Open(OpenFlags.ReadWrite);

                X509Certificate2 cert = null;
                for (int i = 0; i < certList.Count; i++)
                {
                    cert = certList[i];

                    String strCN = CertificateParamHelper.GetCommonName(cert.Subject);
                    // IsSelfSigned works on the raw X509 object and decides root versus
                    // intermediate here, as Certificate.IsCertSelfSigned does in the list variant.
                    if (cert.IsSelfSigned())
                    {
                        // Same CN-based duplicate rule: an existing Root certificate with this CN
                        // stops the loop, keeping any certificates this call already added.
                        if (FindCertByCommonName(strCN, StoreName.Root, StoreLocation.LocalMachine, true) != null)
                        {
                            String strMgs = "CA Root certificate by CN = " + strCN + " already exists";
                            throw new CertMngtException(CertMngtErrorType.AlreadyExist, strMgs);
                        }
                        rootStore.Add(cert);
                    }
                    else
                    {
                        if (FindCertByCommonName(strCN, StoreName.CertificateAuthority, StoreLocation.LocalMachine, true) != null)
                        {
                            String strMgs = "CA Intermediate certificate by CN = " + strCN + " already exists";
                            throw new CertMngtException(CertMngtErrorType.AlreadyExist, strMgs);
                        }
                        interStore.Add(cert);
                    }
                }
                rootStore.Close();
                interStore.Close();

                bResult = true;
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No error";
            }
            catch (CertMngtException e)
            {
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Debug(m_Logger, "CertificateMngt::AddRootChainToStore() : " + m_strErrorMsg);
            }
            catch (Exception e)
            {
                bResult = false;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::AddRootChainToStore() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End AddRootChainToStore");
            return bResult;
        }

        /// <summary>
        /// Remove Root chain CA certificates (ICertList list) from the Local Machine store
        /// CA root - LocalMachine -> StoreName.Root
        /// CA intermediate(s) - LocalMachine -> StoreName.CertificateAuthority
        /// </summary>
        /// <param name="pICertList">ICertificateList obj. with CA certificates list</param>
        /// <returns>false - FAILURE, true SUCCESS</returns>
        public bool RemRootChainFromStore(ICertificateList pICertList)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin RemRootChainFromStore");
            bool bResult = false;
            try
            {
                CertificateList pList = (CertificateList)pICertList;
                if (pList == null || pList.GetCertCount() == 0)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "The Root Chain certificates list is empty or obj. = NULL");

                X509Store rootStore = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
                rootStore.Open(OpenFlags.ReadWrite);

                X509Store interStore = new X509Store(StoreName.CertificateAuthority, StoreLocation.LocalMachine);
                interStore.Open(OpenFlags.ReadWrite);

                Certificate pCert = null;
                for (int i = 0; i < pList.GetCertCount(); i++)
                {
                    pCert = (Certificate)pList.GetAt(i);

                    String strCN = CertificateParamHelper.GetCommonName(pCert.X509CertObj.Subject);
                    if (pCert.IsCertSelfSigned())
                    {
                        // Existence is checked by subject CN in the target store, but removal uses
                        // the list's own certificate object. A missing CN stops the loop with
                        // NotFound, after earlier list entries have already been removed.
                        if (FindCertByCommonName(strCN, StoreName.Root, StoreLocation.LocalMachine, true) == null)
                        {
                            String strMgs = "CA Root certificate by CN = " + strCN + " not found in the store";
                            throw new CertMngtException(CertMngtErrorType.NotFound, strMgs);
                        }
                        rootStore.Remove(pCert.X509CertObj);
                    }
                    else
                    {
                        if (FindCertByCommonName(strCN, StoreName.CertificateAuthority, StoreLocation.LocalMachine, true) == null)
                        {
                            String strMgs = "CA Intermediate certificate by CN = " + strCN + " not found in the store";
                            throw new CertMngtException(CertMngtErrorType.NotFound, strMgs);
                        }
                        interStore.Remove(pCert.X509CertObj);
                    }
                }
                rootStore.Close();
                interStore.Close();

                bResult = true;
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No error";
            }
            catch (CertMngtException e)
            {
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Debug(m_Logger, "CertificateMngt::RemRootChainFromStore() : " + m_strErrorMsg);
            }
            catch (Exception e)
            {
                bResult = false;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::RemRootChainFromStore() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End RemRootChainFromStore");
            return bResult;
        }

        /// <summary>
        /// Remove Root chain CA certificates (X509Certificate2Collection list) from the Local Machine store
        /// CA root - LocalMachine -> StoreName.Root
        /// CA intermediate(s) - LocalMachine -> StoreName.CertificateAuthority
        /// </summary>
        /// <param name="certList">X509Certificate2Collection list to be removed</param>
        /// <returns>false - FAILURE, true SUCCESS</returns>
        public bool RemRootChainFromStore(X509Certificate2Collection certList)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin RemRootChainFromStore");
            bool bResult = false;
            try
            {
                if (certList == null || certList.Count == 0)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "The Root Chain certificates list is empty or obj. = NULL");

                X509Store rootStore = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
                rootStore.Open(OpenFlags.ReadWrite);

                X509Store interStore = new X509Store(StoreName.CertificateAuthority, StoreLocation.LocalMachine);
                interStore.Open(OpenFlags.ReadWrite);

                X509Certificate2 cert = null;
                for (int i = 0; i < certList.Count; i++)
                {
                    cert = certList[i];

                    String strCN = CertificateParamHelper.GetCommonName(cert.Subject);
                    if (cert.IsSelfSigned())
                    {
                        // Same rule as the list variant: each root must be found by CN in Root
                        // before the collection's certificate is removed from that store.
                        if (FindCertByCommonName(strCN, StoreName.Root, StoreLocation.LocalMachine, true) == null)
                        {
                            String strMgs = "CA Root certificate by CN = " + strCN + " not found in the store";
                            throw new CertMngtException(CertMngtErrorType.NotFound, strMgs);
                        }
                        rootStore.Remove(cert);
                    }
                    else
                    {
                        if (FindCertByCommonName(strCN, StoreName.CertificateAuthority, StoreLocation.LocalMachine, true) == null)
                        {
                            String strMgs = "CA Intermediate certificate by CN = " + strCN + " not found in the store";
                            throw new CertMngtException(CertMngtErrorType.NotFound, strMgs);
                        }
                        interStore.Remove(cert);
                    }
                }
                rootStore.Close();
                interStore.Close();

                bResult = true;
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No error";
            }
            catch (CertMngtException e)
            {
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Debug(m_Logger, "CertificateMngt::RemRootChainFromStore() : " + m_strErrorMsg);
            }
            catch (Exception e)
            {
                bResult = false;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::RemRootChainFromStore() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End RemRootChainFromStore");
            return bResult;
        }

        /// <summary>
        /// Remove Existing & Add New Root chain CA certificates (ICertList list) to the Local Machine store
        /// CA root - LocalMachine -> StoreName.Root
        /// CA intermediate(s) - LocalMachine -> StoreName.CertificateAuthority
        /// </summary>
        /// <param name="pICertList">ICertificateList obj. with CA certificates list</param>
        /// <returns>false - FAILURE, true SUCCESS</returns>
        public bool ReplaceRootChainInStore(ICertificateList pICertList)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin ReplaceRootChainInStore");
            bool bResult = false;
            try
            {
                CertificateList pList = (CertificateList)pICertList;
                if (pList == null || pList.GetCertCount() == 0)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "The Root Chain certificates list is empty or obj. = NULL");

                X509Store rootStore = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
                rootStore.Open(OpenFlags.ReadWrite);

                X509Store interStore = new X509Store(StoreName.CertificateAuthority, StoreLocation.LocalMachine);
                interStore.Open(OpenFlags.ReadWrite);

                Certificate pCert = null;
                for (int i = 0; i < pList.GetCertCount(); i++)
                {
                    pCert = (Certificate)pList.GetAt(i);

                    String strCN = CertificateParamHelper.GetCommonName(pCert.X509CertObj.Subject);
                    if (pCert.IsCertSelfSigned())
                    {
                        // Unlike AddRootChainToStore, a CN match is removed first instead of
                        // failing. Replacing a certificate with itself simply re-adds it, and only
                        // the first CN match is removed.
                        X509Certificate2 x509Cert = FindCertByCommonName(strCN, StoreName.Root, StoreLocation.LocalMachine, true);
                        if (x509Cert != null)
                            rootStore.Remove(x509Cert);
                        // The add follows the removal on the same open handle, so each root in the
                        // list ends up in Root whether or not a certificate with its CN was there.
                        rootStore.Add(pCert.X509CertObj);
                    }
                    else
                    {
                        X509Certificate2 x509Cert = FindCertByCommonName(strCN, StoreName.CertificateAuthority, StoreLocation.LocalMachine, true);
                        if (x509Cert != null)
                            interStore.Remove(x509Cert);
                        interStore.Add(pCert.X509CertObj);
                    }
                }
                rootStore.Close();
                interStore.Close();

                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No error";                
                bResult = true;
            }
            catch (CertMngtException e)
            {
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Debug(m_Logger, "CertificateMngt::ReplaceRootChainInStore() : " + m_strErrorMsg);
            }
            catch (Exception e)
            {
                bResult = false;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::ReplaceRootChainInStore() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End ReplaceRootChainInStore");
            return bResult;
        }

        /// <summary>
        /// Remove Existing & Add New Root chain CA certificates (X509Certificate2Collection list) to the Local Machine store
        /// CA root - LocalMachine -> StoreName.Root
        /// CA intermediate(s) - LocalMachine -> StoreName.CertificateAuthority
        /// </summary>
        /// <param name="certList">X509Certificate2Collection list to be added</param>
        /// <returns>false - FAILURE, true SUCCESS</returns>
        public bool ReplaceRootChainInStore(X509Certificate2Collection certList)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin ReplaceRootChainInStore");
            bool bResult = false;
            try
            {
                if (certList == null || certList.Count == 0)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "The Root Chain certificates list is empty or obj. = NULL");

                X509Store rootStore = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
                rootStore.Open(OpenFlags.ReadWrite);

                X509Store interStore = new X509Store(StoreName.CertificateAuthority, StoreLocation.LocalMachine);
                interStore.Open(OpenFlags.ReadWrite);

                X509Certificate2 cert = null;
                for (int i = 0; i < certList.Count; i++)
                {
                    cert = certList[i];

                    String strCN = CertificateParamHelper.GetCommonName(cert.Subject);
                    if (cert.IsSelfSigned())
                    {
                        // Same remove-then-add step as the list variant, driven by IsSelfSigned on
                        // the raw certificate.
                        X509Certificate2 x509Cert = FindCertByCommonName(strCN, StoreName.Root, StoreLocation.LocalMachine, true);
                        if (x509Cert != null)
                            rootStore.Remove(x509Cert);
                        rootStore.Add(cert);
                    }
                    else
                    {
                        X509Certificate2 x509Cert = FindCertByCommonName(strCN, StoreName.CertificateAuthority, StoreLocation.LocalMachine, true);
                        if (x509Cert != null)
                            interStore.Remove(x509Cert);
                        interStore.Add(cert);
                    }
                }
                rootStore.Close();
                interStore.Close();

                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No error";
                bResult = true;
            }
            catch (CertMngtException e)
            {
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Debug(m_Logger, "CertificateMngt::ReplaceRootChainInStore() : " + m_strErrorMsg);
            }
            catch (Exception e)
            {
                bResult = false;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::ReplaceRootChainInStore() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End ReplaceRootChainInStore");
            return bResult;
        }

        /// <summary>
        /// Create a CertificateList (ICertificateList object) based on their Common Name (CN) list
        /// </summary>
        /// <param name="sCertCommonNamesList">List of their CommonNames (CN) to be included in the list</param>
        /// <returns>ICertificateList obj.</returns>
        public ICertificateList CreateCertificateList(String[] sCertCommonNamesList)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin CreateCertificateList");
            CertificateList pCertList = null;
            try
            {
                if (sCertCommonNamesList == null || sCertCommonNamesList.Length == 0)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "The Common Names List is empty or NULL");
                
                pCertList = new CertificateList();

                X509Certificate2 x509Cert = null;
                // Names are looked up in order, each in My first and TrustedPeople second, with
                // exact CN matching that ignores case. Duplicate names produce duplicate entries.
                foreach (String strCertCommonName in sCertCommonNamesList)
                {
                    x509Cert = FindCertByCommonName(strCertCommonName, m_StorePersonal, StoreLocation.LocalMachine, true);
                    if (x509Cert == null)
                    {
                        // A name missing from both stores throws NotFound, which discards the
                        // whole partial list. For names A and B with B missing, the caller gets
                        // null, not a one-element list.
                        x509Cert = FindCertByCommonName(strCertCommonName, m_StoreWhiteList, StoreLocation.LocalMachine, true);
                        if (x509Cert == null)
                            throw new CertMngtException(CertMngtErrorType.NotFound, "Certificate by CN = " + strCertCommonName + " not found in the store");
                    }
                    // Each entry wraps the store's certificate object found for that name.
                    pCertList.GetCertList.Add(new Certificate(x509Cert));
                }
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No error";
            }
            catch (CertMngtException e)
            {
                pCertList = null;
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::CreateCertificateList() : " + m_strErrorMsg);
            }
            catch (Exception e)
            {
                pCertList = null;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::CreateCertificateList() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End CreateCertificateList");
            return pCertList;
        }

        /// <summary>
        /// Save current certificate to the file
        /// Content saving type -> X509ContentType.Cert (.der, .cer)
        /// Supported file extensions (only) -> .der, .cer
        /// "No password -> always .der binary (with no password) format"
        /// </summary>
        /// <param name="pICertificate">ICertificate obj. to be saved</param>
        /// <param name="strFilePath">File path to save to</param>
        /// <returns>false - FAILURE, true SUCCESS</returns>
        public bool SaveCertificate(ICertificate pICertificate, string strFilePath)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin SaveCertificate");
            bool bResult = false;
            try
            {
                // Delegates with Cert content and a null password. The worker handles its own
                // CertMngtExceptions, so this handler sees only the null-argument error raised by
                // the next variant, which it records again and rethrows.
                bResult = SaveCertificate(pICertificate, strFilePath, X509_ContentType.Cert, null);
            }
            catch (CertMngtException e)
            {
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::SaveCertificate() : " + m_strErrorMsg);
                throw e;
            }
            catch (Exception e)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::SaveCertificate() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End SaveCertificate");
            return bResult;
        }

        /// <summary>
        /// Save current certificate to the file
        /// Supported file extensions (only) -> .der, .cer
        /// "No password or Empty (null) -> always .der binary (with no password) format"
        /// </summary>
        /// <param name="pICertificate">ICertificate obj. to be saved</param>
        /// <param name="strFilePath">File path to save to</param>
        /// <param name="enExportType">
        /// Enumerate file/content format:
        /// - X509ContentType.Cert -> .cer/.der 
        /// - X509ContentType.Pkcs12 -> .pfx
        /// </param>
        /// <param name="strPassWord">If present, password string for encoding to .pfx type</param>
        /// <returns>false - FAILURE, true SUCCESS</returns>
        public bool SaveCertificate(ICertificate pICertificate, string strFilePath, X509_ContentType enExportType, string strPassWord = null)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin SaveCertificate");
            bool bResult = false;
            try
            {
                // The certificate becomes m_Cert before the worker runs. The worker is called
                // without an explicit certificate and reads m_Cert instead.
                m_Cert = (Certificate)pICertificate;
                if (m_Cert == null)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "pICertificate is NULL");

                // The cast keeps the numeric value, so each X509_ContentType member maps to the
                // X509ContentType member with the same number. No attachment check is made here;
                // the worker reports a missing X509 object as NotAttached and returns false.
                bResult = SaveCertificate(strFilePath, (X509ContentType)enExportType, strPassWord);
            }
            catch (CertMngtException e)
            {
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::SaveCertificate() : " + m_strErrorMsg);
                // Only a null argument reaches this handler, and unlike most wrappers it rethrows.
                // Other exceptions from the worker pass through without being caught here, after
                // the worker has recorded them.
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End SaveCertificate");
            return bResult;
        }

        /// <summary>
        /// Save current certificate to the file
        /// Supported file extensions (only) -> .der, .cer
        /// "No password or Empty (null) -> always .der binary (with no password) format"
        /// </summary>
        /// <param name="strFilePath">File path to save to</param>
        /// <param name="enExportType">
        /// Enumerate file/content format:
        /// - X509ContentType.Cert -> .cer/.der 
        /// - X509ContentType.Pkcs12 -> .pfx
        /// </param>
        /// <param name="strPassWord">If present, password string for encoding to .pfx type</param>
        /// <param name="x509Cert2">If present (!= NULL), certificate to be saved</param>
        /// <returns>false - FAILURE, true SUCCESS</returns>
        public bool SaveCertificate(string strFilePath, X509ContentType enExportType, string strPassWord, X509Certificate2 x509Cert2 = null)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin SaveCertificate");
            bool bResult = false;
            try
            {
                // An empty path gives EmptyOrNull and a false return, because this method handles
                // its own CertMngtExceptions instead of rethrowing them.
                if (String.IsNullOrEmpty(strFilePath))
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "The file path is empty or NULL");

                // Only .cer, .der and .pfx pass this check, whatever the content type. The
                // extension is compared in lowercase, so ".CER" is accepted.
                if (Path.GetExtension(strFilePath.ToLower()) != ".cer" && Path.GetExtension(strFilePath.ToLower()) != ".der" && Path.GetExtension(strFilePath.ToLower()) != ".pfx")
                {
                    throw new CertMngtException(CertMngtErrorType.FileExtensionError, "Incorrect saving file extension");
                }

                // An explicit certificate wins. Otherwise the current certificate from this
                // instance's last call is used, so calling this right after FindCertByThumbprint
                // saves the certificate that search found.
                if (x509Cert2 == null && m_Cert != null)
                    x509Cert2 = m_Cert.X509CertObj;

                // Both sources empty means nothing to save. This gives NotAttached and false, not
                // an exception.
                if (x509Cert2 == null)
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached to ICertificate");

                byte[] cert = null;
                // A null or empty password takes the no-password Export path. A non-empty one is
                // passed to Export, which for Pkcs12 protects the output with it.
                if (!String.IsNullOrEmpty(strPassWord))
                {
                    cert = x509Cert2.Export(enExportType, strPassWord);
                }
                else
                    cert = x509Cert2.Export(enExportType);

                // FileMode.Create overwrites an existing file. The extension check does not tie
                // the extension to the content type, so PFX bytes can be written to a .cer path.
                BinaryWriter bw = new BinaryWriter(System.IO.File.Open(strFilePath, FileMode.Create));
                bw.Write(cert);
                bw.Close();

                bResult = true;
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No error";
            }
            catch (CertMngtException e)
            {
                // Path and attachment errors return false without throwing, while I/O and export
                // exceptions are recorded and rethrown by the general handler.
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::SaveCertificate() : " + m_strErrorMsg);
            }
            catch (Exception e)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::SaveCertificate() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End SaveCertificate");
            return bResult;
        }

        /// <summary>
        /// Import Certificate from the file (.cer/.der, .pfx/.p12 formats -> CURRENTLY NOT SUPPORTED)
        /// </summary>
        /// <param name="strFilePath">File path to import from</param>
        /// <returns>ICertificate obj</returns>
        public ICertificate ImportCertificate(string strFilePath)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin ImportCertificate");
            ICertificate pCert = null;
            try
            {
                // The path is not checked beforehand, so an empty or missing file makes the
                // constructor throw. The exception is recorded as ExceptionThrown and rethrown.
                m_Cert = new Certificate(new X509Certificate2(strFilePath));
                                
                // The loaded certificate also becomes m_Cert, so a following SaveCertificate or
                // validation call without an explicit certificate uses it.
                pCert = m_Cert;
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No error";
            }
            catch (Exception e)
            {
                pCert = null;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::ImportCertificate() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End ImportCertificate");
            return pCert;
        }

        /// <summary>
        /// Import CA Certificate from the file (.cer/.der, .pfx/.p12 formats -> CURRENTLY NOT SUPPORTED)
        /// and bind it with the private key taken from the corresponded CSR certificate in the Personal Store
        /// </summary>
        /// <param name="strFilePath">File path to import from</param>
        /// <returns>ICertificate obj</returns>
        public ICertificate ImportCACertAndBindPrivateKey(string strFilePath)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin ImportCACertAndBindPrivateKey");
            ICertificate pCert = null;
            try
            {
                // The file holds only the issued certificate. Its public key is the link back to
                // the key pair behind the earlier request certificate.
                m_Cert = new Certificate(new X509Certificate2(strFilePath));
                // The match below is exact equality of the encoded public key bytes, so only a
                // certificate carrying the same key pair qualifies.
                byte[] pubKeyBuf = m_Cert.X509CertObj.PublicKey.EncodedKeyValue.RawData;

                // Candidates are narrowed by subject name in CurrentUser My. FindBySubjectName is
                // a substring search, so certificates whose subject merely contains the CN are
                // also compared by key below.
                X509Certificate2Collection x509CertsCol = FindCertCollection(X509FindType.FindBySubjectName,
                    m_Cert.GetSubjectCommonName(), false, StoreLocation.CurrentUser, StoreName.My);

                X509Certificate2 x509CsrCert = null;
                X509Certificate2Enumerator x509Enum = x509CertsCol.GetEnumerator();
                // The first candidate whose public key bytes equal the imported ones is taken as
                // the request certificate that holds the private key.
                while (x509Enum.MoveNext())
                {
                    X509Certificate2 x509Cert = x509Enum.Current;
                    byte[] publicKeyRawData = x509Cert.PublicKey.EncodedKeyValue.RawData;

                    if (pubKeyBuf.SequenceEqual(publicKeyRawData))
                    {
                        x509CsrCert = x509Cert;
                        break;
                    }
                }

                // No matching key in CurrentUser My means there is no private key to bind. This is
                // reported as NotFound with a null return and no exception.
                if (x509CsrCert == null)
                    throw new CertMngtException(CertMngtErrorType.NotFound, "CSR corresponding certificate not found in the CurrentUser->Personal store "
                        + "for CA certificate CN = " + m_Cert.GetSubjectCommonName());

                // The private key is read as RSA, so the request certificate must carry an RSA
                // key. CopyWithPrivateKey returns a new certificate joining the imported
                // certificate with that key.
                RSA rsa = x509CsrCert.GetRSAPrivateKey();
                X509Certificate2 x509Caert = m_Cert.X509CertObj.CopyWithPrivateKey(rsa);

                // The new certificate replaces the one inside m_Cert, so the returned object and
                // the current certificate both carry the private key. This method does not add it
                // to any store.
                m_Cert.AttachCertificate(x509Caert);
                pCert = m_Cert;

                //Remove csr certificate from the store
                X509Store x509Store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                // Removal comes last, after the key is bound. A failure at any earlier step leaves
                // the request certificate in CurrentUser My for another attempt.
                x509Store.Open(OpenFlags.ReadWrite);
                x509Store.Remove(x509CsrCert);
                x509Store.Close();

                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No error";
            }
            catch (CertMngtException e)
            {
                pCert = null;
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::ImportCACertAndBindPrivateKey() : " + m_strErrorMsg);
            }
            catch (Exception e)
            {
                pCert = null;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::ImportCACertAndBindPrivateKey() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End ImportCACertAndBindPrivateKey");
            return pCert;
        }

        /// <summary>
        /// Find a certificate in the Machine store using the product name, e.g., ControlExpert
        /// (Looking for certificate subject CN like "productname_MachineName_productversion")
        /// </summary>
        /// <param name="strProdName">Product name</param>
        /// <param name="strProdVersion">Product Version - "": Empty, matching to the first found Subject CN certificate</param>
        /// <returns>ICertificate obj</returns>
        public ICertificate FindCertByProductName(string strProdName, string strProdVersion = "")
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin FindCertByProdName");
            ICertificate pCert = null;
            try
            {
                // A version gets a leading V unless it already starts with one in either case: 2.1
                // becomes V2.1, while v2.1 stays as is. An empty version skips this and lets
                // BuildCNByProductName find one.
                if (!String.IsNullOrEmpty(strProdVersion) && strProdVersion.ToUpper()[0] != 'V')
                    strProdVersion = 'V' + strProdVersion;

                // BuildCNByProductName returns an empty string both for an unknown product and for
                // any internal error, and both become NotSupportedProduct below.
                String strCertCN = BuildCNByProductName(strProdName, strProdVersion);
                if (strCertCN.Length > 0)
                {
                    // FindCertBySubjectCN looks in My, then TrustedPeople. A miss there returns
                    // null without throwing, whereas the unsupported-product case is rethrown.
                    pCert = FindCertBySubjectCN(strCertCN);
                }
                else
                    throw new CertMngtException(CertMngtErrorType.NotSupportedProduct, strProdName + " poduct is not supported");
            }
            catch (CertMngtException e)
            {
                pCert = null;
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::FindCertByProdName() : " + m_strErrorMsg);
                throw e;
            }
            catch (Exception e)
            {
                pCert = null;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::FindCertByProdName() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End FindCertByProdName");
            return pCert;
        }

        /// <summary>
        /// Build CN by a product name
        /// </summary>
        /// <param name="strProdName">Product name</param>
        /// <param name="strProdVersion">Product Version - "": Empty, skip search</param>
        /// <returns>Build CN string</returns>
        private String BuildCNByProductName(string strProdName, string strProdVersion = "")
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Start BuildCNByProductName");
            String strBuildCN = "";
            try
            {
                // With an explicit version, the CN is the name, the version, an underscore and the
                // machine name, with no separator between name and version. Version V2.1 on
                // machine HOST gives the name followed by V2.1_HOST.
                if (String.IsNullOrEmpty(strProdVersion))
                {
                    // One product name, compared exactly, takes its version from the file version
                    // of the executing assembly rather than from the registry.
                    if (strProdName == "ControlExpert")
                    {
                        // ControlExpert Version from - Application->AssemblyInfo
                        System.Diagnostics.FileVersionInfo fileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
                        strBuildCN = strProdName + "V" + fileVersion.ProductMajorPart + "." + fileVersion.ProductMinorPart + "_" + Environment.MachineName;
                    }
                    else
                    {
                        //Other additional products product version from registry
                        using (Microsoft.Win32.RegistryKey keyProducts = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Zallanex Electric\\Security Editor\\ProductVersion0\\AdditionalProducts"))
                        {
                            // OpenSubKey returns null when the key does not exist. That leaves the
                            // CN empty, which the caller reports as an unsupported product.
                            if (keyProducts != null)
                            {
                                String[] sArrProdsList = keyProducts.GetSubKeyNames();
                                foreach (String strFoundProdName in sArrProdsList)
                                {
                                    // Subkey names are compared with the product name
                                    // case-sensitively and must match exactly.
                                    if (strProdName == strFoundProdName)
                                    {
                                        using (Microsoft.Win32.RegistryKey subProdKey = keyProducts.OpenSubKey(strFoundProdName, false))
                                        {
                                            if (subProdKey != null)
                                            {
                                                // The registry value is appended as stored, with no
                                                // V prefix added, unlike the explicit-version path
                                                // in FindCertByProductName.
                                                String strFoundProdVersion = (String)subProdKey.GetValue("ProductVersion");
                                                if (strFoundProdVersion != null)
                                                {
                                                    strBuildCN = strProdName + strFoundProdVersion + "_" + Environment.MachineName;
                                                }
                                            }
                                            // The loop stops at the first matching subkey even
                                            // when it lacks a ProductVersion value, so the CN
                                            // stays empty in that case.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                    strBuildCN = strProdName + strProdVersion + "_" + Environment.MachineName;
            }
            catch (Exception e)
            {
                // Any exception, such as a registry access failure, is logged and turned into an
                // empty CN. The shared error pair is not touched here.
                LogHelper.Error(m_Logger, "CertificateMngt::BuildCNByProductName() : " + e.Message);
                strBuildCN = "";
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End BuildCNByProductName");
            return strBuildCN;
        }

        /// <summary>
        /// Find a certificate in the Machine or Trusted store using a Thumbprint
        /// </summary>
        /// <param name="strThumbprint">Found certificate Thumbprint string</param>
        /// <returns>ICertificate obj</returns>
        public ICertificate FindCertByThumbprint(string strThumbprint)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin FindCertByThumbprint");
            ICertificate pCert = null;
            try
            {
                // Thumbprint lookup in LocalMachine My first. TrustedPeople is tried only when My
                // has no match.
                X509Certificate2Collection x509CertList = FindCertCollection(X509FindType.FindByThumbprint,
                    strThumbprint, false, m_StoreLocation_LM, m_StorePersonal);

                if (x509CertList != null && x509CertList.Count > 0)
                {
                    X509Certificate2 cert = x509CertList[0];
                    m_Cert = new Certificate(cert);
                    pCert = m_Cert;
                }
                else
                {
                    // The first search's not-found message is kept. If TrustedPeople misses too,
                    // both messages end up in the error text, separated by a newline.
                    String strTmpRes = m_strErrorMsg;
                    x509CertList = FindCertCollection(X509FindType.FindByThumbprint,
                        strThumbprint, false, m_StoreLocation_LM, m_StoreWhiteList);

                    // A hit here still sets m_Cert and returns the certificate, with NoError
                    // written by this second search. A miss returns null without throwing, leaving
                    // NotFound as the error type.
                    if (x509CertList != null && x509CertList.Count > 0)
                    {
                        X509Certificate2 cert = x509CertList[0];
                        m_Cert = new Certificate(cert);
                        pCert = m_Cert;
                    }
                    else
                        m_strErrorMsg = strTmpRes + "\n" + m_strErrorMsg;
                }
            }
            catch (Exception e)
            {
                pCert = null;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::FindCertByThumbprint() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End FindCertByThumbprint");
            return pCert;
        }

        /// <summary>
        /// Find a certificate in the Machine or Trusted store using a Subject CN
        /// </summary>
        /// <param name="strSubjectCN">Found certificate subject common name string</param>
        /// <returns>ICertificate obj</returns>
        public ICertificate FindCertBySubjectCN(string strSubjectCN)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin FindCertBySubjectCN");
            ICertificate pCert = null;
            X509Certificate2 x509Cert = null;
            try
            {
                // Exact subject CN match ignoring case, in My first. TrustedPeople is searched
                // only when My has no match, and results are never combined.
                x509Cert = FindCertByCommonName(strSubjectCN, m_StorePersonal, StoreLocation.LocalMachine, true);
                if (x509Cert != null)
                {
                    m_Cert = new Certificate(x509Cert);
                    pCert = m_Cert;
                }
                else
                {
                    // Saved so that a miss in both stores reports the My and TrustedPeople
                    // messages together, joined by a newline, with the error type left at
                    // NotFound.
                    String strTmpRes = m_strErrorMsg;
                    x509Cert = FindCertByCommonName(strSubjectCN, m_StoreWhiteList, StoreLocation.LocalMachine, true);
                    if (x509Cert != null)
                    {
                        m_Cert = new Certificate(x509Cert);
                        pCert = m_Cert;
                    }
                    else
                        m_strErrorMsg = strTmpRes + "\n" + m_strErrorMsg;
                }
            }
            catch (Exception e)
            {
                pCert = null;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::FindCertBySubjectCN() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End FindCertBySubjectCN");
            return pCert;
        }

        /// <summary>
        /// Find a certificate in the Machine or Trusted store using a Issuer CN
        /// </summary>
        /// <param name="strIssuerCN">Found issuer common name string</param>
        /// <returns>ICertificate obj</returns>
        public ICertificate FindCertByIssuerCN(string strIssuerCN)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin FindCertByIssuerCN");
            ICertificate pCert = null;
            X509Certificate2 x509Cert = null;
            try
            {
                // The false flag makes the finder search by issuer and compare the issuer's CN. It
                // returns the first certificate issued by that CN, such as any certificate signed
                // by a given CA.
                x509Cert = FindCertByCommonName(strIssuerCN, m_StorePersonal, m_StoreLocation_LM, false);
                if (x509Cert != null)
                {
                    m_Cert = new Certificate(x509Cert);
                    pCert = m_Cert;
                }
                else
                {
                    String strTmpRes = m_strErrorMsg;
                    x509Cert = FindCertByCommonName(strIssuerCN, m_StoreWhiteList, m_StoreLocation_LM, false);
                    if (x509Cert != null)
                    {
                        m_Cert = new Certificate(x509Cert);
                        pCert = m_Cert;
                    }
                    else
                        m_strErrorMsg = strTmpRes + "\n" + m_strErrorMsg;
                }
            }
            catch (Exception e)
            {
                pCert = null;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::FindCertByIssuerCN() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End FindCertByIssuerCN");
            return pCert;
        }

        /// <summary>
        /// Find certificates in the Machine or Trusted store using various findig criterias
        /// </summary>
        /// <param name="enFindType">
        /// Enumerate find criteria:
        /// - X509FindType.FindBySubjectName
        /// - X509FindType.FindByIssuerName
        /// - X509FindType.FindByThumbprint
        /// - X509FindType.FindByTimeNotYetValid
        /// - X509FindType.FindByTimeExpired (timeExpired)
        /// - X509FindType.FindByTimeValid
        /// </param>
        /// <param name="oFindValue">
        /// Object to match values is compared with. This parameter must be set as a related type:
        /// - (String) for X509FindType.FindBySubjectName/FindByIssuerName/FindByThumbprint
        /// - long(time_t) for X509FindType.TimeNotYetValid/TimeExpired/TimeValid
        /// </param>
        /// <param name="bValidOnly">If TRUE searches only certificates for which the certificate chain is valid, otherwise, if FALSE, the search is conducted for all certificates</param>
        /// <returns>ICertificateList obj. (List<ICertificate>) with found certificates (can be >1)</returns>
        public ICertificateList FindCertificate(CertificateFindType enFindType, object oFindValue, bool bValidOnly)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin FindCertificate");
            ICertificateList pCertList = null;
            try
            {
                // The three time criteria take a time_t, converted to DateTime because
                // X509Certificate2Collection.Find expects a DateTime for them. Other criteria pass
                // the value through unchanged, for example a thumbprint string.
                if (enFindType == CertificateFindType.TimeValid || enFindType == CertificateFindType.TimeNotYetValid || enFindType == CertificateFindType.TimeExpired)
                {
                    oFindValue = CertificateParamHelper.ConvertTimeT2DateTime(Convert.ToInt64(oFindValue));
                }

                // The cast keeps the numeric value, so each CertificateFindType member maps to the
                // X509FindType member with the same number.
                X509Certificate2Collection x509CertList = FindCertCollection((X509FindType)enFindType,
                    oFindValue, bValidOnly, m_StoreLocation_LM, m_StorePersonal);

                // Results are not merged. TrustedPeople is searched only when My returns nothing,
                // so the list holds hits from a single store, and null means neither store
                // matched.
                if (x509CertList != null && x509CertList.Count > 0)
                {
                    pCertList = new CertificateList();

                    X509Certificate2Enumerator x509Enum = x509CertList.GetEnumerator();
                    while (x509Enum.MoveNext())
                    {
                        X509Certificate2 x509Cert = x509Enum.Current;
                        pCertList.AddCertificate(new Certificate(x509Cert));
                    }
                }
                else
                {
                    String strTmpRes = m_strErrorMsg;

                    x509CertList = FindCertCollection((X509FindType)enFindType,
                        oFindValue, bValidOnly, m_StoreLocation_LM, m_StoreWhiteList);

                    if (x509CertList != null && x509CertList.Count > 0)
                    {
                        pCertList = new CertificateList();

                        X509Certificate2Enumerator x509Enum = x509CertList.GetEnumerator();
                        while (x509Enum.MoveNext())
                        {
                            X509Certificate2 x509Cert = x509Enum.Current;
                            pCertList.AddCertificate(new Certificate(x509Cert));
                        }
                    }
                    else
                        m_strErrorMsg = strTmpRes + "\n" + m_strErrorMsg;
                }
            }
            catch (Exception e)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::FindCertificate() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End FindCertificate");
            return pCertList;
        }

        /// <summary>
        /// Static method - Find certificates in the Machine or Trusted store using various findig criterias
        /// </summary>
        /// <param name="enFindType">
        /// Enumerate find criteria:
        /// - X509FindType.FindBySubjectName
        /// - X509FindType.FindByIssuerName
        /// - X509FindType.FindByThumbprint
        /// - X509FindType.FindByTimeNotYetValid
        /// - X509FindType.FindByTimeExpired (timeExpired)
        /// - X509FindType.FindByTimeValid
        /// </param>
        /// <param name="oFindValue">
        /// Object to match values is compared with. This parameter must be set as a related type:
        /// - (String) for X509FindType.FindBySubjectName/FindByIssuerName/FindByThumbprint
        /// - long(time_t) for X509FindType.TimeNotYetValid/TimeExpired/TimeValid
        /// </param>
        /// <param name="bValidOnly">If TRUE searches only certificates for which the certificate chain is valid, otherwise, if FALSE, the search is conducted for all certificates</param>
        /// <param name="enStoreLocation">Store to be searched: LocalMachine | CurrentUser</param>
        /// <param name="enStoreName">Store name: My | TrustedPeople | Root | CertificateAuthority</param>
        /// <returns>X509Certificate2Collection obj. with found certificates (can be >1)</returns>
        public static X509Certificate2Collection FindCertCollection(X509FindType enFindType, object oFindValue, bool bValidOnly,
            StoreLocation enStoreLocation = StoreLocation.LocalMachine, StoreName enStoreName = StoreName.My)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin FindCertCollection");
            X509Store x509Store = null;
            X509Certificate2Collection x509CertList = null;
            try
            {
                // Opened read-only and closed in finally, so a lookup never changes the store and
                // never leaves its handle open.
                x509Store = new X509Store(enStoreName, enStoreLocation);
                x509Store.Open(OpenFlags.ReadOnly);

                // For FindBySubjectName and FindByIssuerName the store matches any name containing
                // the value. Callers needing an exact CN must filter further, as
                // FindCertByCommonName does.
                x509CertList = x509Store.Certificates.Find(enFindType, oFindValue, bValidOnly);

                // Both static error fields are set on every normal return, NoError or NotFound, so
                // any earlier error from the caller is overwritten by this search.
                if (x509CertList != null && x509CertList.Count > 0)
                {
                    m_enError = CertMngtErrorType.NoError;
                    m_strErrorMsg = "Certificates found in the STORE: " + enStoreLocation.ToString() + " -> " + enStoreName.ToString()
                        + ", findType = " + enFindType.ToString() + ", findValue = " + oFindValue.ToString();
                }
                else
                {
                    m_enError = CertMngtErrorType.NotFound;
                    m_strErrorMsg = "Certificates not found in the STORE: " + enStoreLocation.ToString() + " -> " + enStoreName.ToString()
                        + ", findType = " + enFindType.ToString() + ", findValue = " + oFindValue.ToString();
                }
                LogHelper.Debug(m_Logger, "CertificateMngt::FindCertCollection() : " + m_strErrorMsg);
            }
            catch (Exception e)
            {
                x509CertList = null;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::FindCertCollection() : " + m_strErrorMsg);
                throw e;
            }
            finally
            {
                if (x509Store != null)
                    x509Store.Close();
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End FindCertCollection");
            return x509CertList;
        }

        /// <summary>
        /// Static method - Find a certificate in the Machine or Trusted store using a CN
        /// </summary>
        /// <param name="strCommonName">String - Common name search value</param>
        /// <param name="enStoreName">Store name: My | TrustedPeople | Root | CertificateAuthority</param>
        /// <param name="enStoreLocation">Store to be searched: LocalMachine | CurrentUser</param>
        /// <param name="bIsSubject">TRUE: Subject CN, FALSE: Issure CN</param>
        /// <returns>X509Certificate2 obj.</returns>
        public static X509Certificate2 FindCertByCommonName(String strCommonName, StoreName enStoreName = StoreName.My,
            StoreLocation enStoreLocation = StoreLocation.LocalMachine, bool bIsSubject = true)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin FindCertByCommonName");
            X509Store x509Store = null;
            X509Certificate2 x509Cert = null;
            try
            {
                x509Store = new X509Store(enStoreName, enStoreLocation);
                x509Store.Open(OpenFlags.ReadOnly);

                // The flag picks which name field the store searches and which field's CN is
                // compared below.
                X509FindType findType = bIsSubject ? X509FindType.FindBySubjectName : X509FindType.FindByIssuerName;
                bool bFoundCert = false;

                // The store's name search is a substring match, so searching SRV also returns a
                // certificate named SRV01. The loop below keeps only an exact CN.
                X509Certificate2Collection x509CertList = x509Store.Certificates.Find(findType, strCommonName, false);
                X509Certificate2Enumerator x509Enum = x509CertList.GetEnumerator();
                while (x509Enum.MoveNext())
                {
                    X509Certificate2 cert = x509Enum.Current;

                    String strFoundCommonName = bIsSubject ? CertificateParamHelper.GetCommonName(cert.Subject) : CertificateParamHelper.GetCommonName(cert.Issuer);

                    // Both sides are upper-cased, so SRV matches srv but not SRV01. The first
                    // matching certificate wins, even if more exist.
                    if (strFoundCommonName.ToUpper() == strCommonName.ToUpper())
                    {
                        bFoundCert = true;
                        x509Cert = cert;
                        break;
                    }
                }

                if (bFoundCert)
                {
                    m_enError = CertMngtErrorType.NoError;
                    m_strErrorMsg = "Certificate by CN=" + strCommonName + " found: findType = " + (bIsSubject ? "Subject CN, " : "Issuer CN, ")
                        + "Store: " + enStoreLocation.ToString() + "->" + enStoreName.ToString();
                }
                else
                {
                    m_enError = CertMngtErrorType.NotFound;
                    m_strErrorMsg = "Certificate by CN=" + strCommonName + " not found: findType = " + (bIsSubject ? "Subject CN, " : "Issuer CN, ")
                        + "Store: " + enStoreLocation.ToString() + "->" + enStoreName.ToString();
                }
                LogHelper.Debug(m_Logger, "CertificateMngt::FindCertByCommonName() : " + m_strErrorMsg);
            }
            catch (Exception e)
            {
                x509Cert = null;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::FindCertByCommonName() : " + m_strErrorMsg);
                throw e;
            }
            finally
            {
                if (x509Store != null)
                    x509Store.Close();
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End FindCertByCommonName");
            return x509Cert;
        }

        /// <summary>
        /// Get error enumerate type
        /// </summary>
        /// <returns>Last error enumerate</returns>
        public CertMngtErrorType GetLastError()
        {
            // Returns the static field, so the value may come from a later call on another
            // instance or from a static finder.
            return m_enError;
        }

        /// <summary>
        /// Get error message
        /// </summary>
        /// <returns>Last error string</returns>
        public string GetErrorMessage()
        {
            // Returns the static message. After a two-store lookup miss it holds both not-found
            // messages separated by a newline.
            return m_strErrorMsg;
        }

        /// <summary>
        /// Worker behind every self-signed creation path. It asks a CertificateManager to build the
        /// certificate from prepared parameters and stores it in m_Cert on success. A null result
        /// becomes CreationError with a null return, and other exceptions are recorded and
        /// rethrown.
        /// </summary>
        public X509Certificate2 CreateSelfSignedCertificate(CngCertificateParameters cCngCertParameters)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin CreateSelfSignedCertificate");
            X509Certificate2 x509Cert = null;
            // The manager is disposed when the using block ends, on success and failure alike,
            // including when an exception is rethrown.
            using (CertificateManager pCertManager = new CertificateManager(null))
            {
                try
                {
                    x509Cert = pCertManager.CreateCertificate(cCngCertParameters);
                    // A null certificate from the manager becomes CreationError, caught just
                    // below, so the method returns null instead of throwing.
                    if (x509Cert == null)
                        throw new CertMngtException(CertMngtErrorType.CreationError, "The certificate creation error (obj. == NULL)");

                    // Setting m_Cert here makes the new certificate current, so a following
                    // SaveCertificate without an explicit certificate writes it.
                    m_Cert = new Certificate(x509Cert);
                    m_enError = CertMngtErrorType.NoError;
                    m_strErrorMsg = "No Error";
                }
                catch (CertMngtException e)
                {
                    m_enError = e.ErrorType;
                    m_strErrorMsg = e.Message;
                    LogHelper.Debug(m_Logger, "CertificateMngt::CreateSelfSignedCertificate() : " + m_strErrorMsg);
                }
                catch (Exception e)
                {
                    m_enError = CertMngtErrorType.ExceptionThrown;
                    m_strErrorMsg = e.Message;
                    LogHelper.Error(m_Logger, "CertificateMngt::CreateSelfSignedCertificate() : " + m_strErrorMsg);
                    throw e;
                }
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End CreateSelfSignedCertificate");
            return x509Cert;
        }

        public String GetCryptoProvider()
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin GetCryptoProvider");
            // The provider name comes from the CertMngtConfig singleton. That class's error state
            // is then copied, so GetLastError after this call reports the configuration outcome.
            String strName = CertMngtConfig.GetInstance.CryptoProvider;
            m_enError = CertMngtConfig.GetErrorType;
            m_strErrorMsg = CertMngtConfig.GetErrorMsg;
            LogHelper.Debug(m_Logger, "CertificateMngt->End GetCryptoProvider");
            return strName;
        }

        /// <summary>
        /// Get ICertificateValidator obj used by this CertificateMngt class
        /// </summary>
        /// <returns>ICertificateValidator obj</returns>
        public ICertificateValidator GetValidator()
        {
            // Returns the validator object itself, so callers and this class share it, and changes
            // made through either are visible to both.
            return m_CertValidator;
        }

        /// <summary>
        /// Set a new ICertificateValidator obj. to be used by this class
        /// </summary>
        /// <param name="pICertValidator">ICertificateValidator obj. to be set</param>
        public void SetValidator(ICertificateValidator pICertValidator)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin SetValidator");
            try
            {
                // A validator of another concrete type fails this cast; the failure is recorded as
                // ExceptionThrown and rethrown, leaving the previous validator in place.
                m_CertValidator = (CertificateValidator)pICertValidator;

                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No error";
            }
            catch (Exception e)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "Certificate::SetValidator() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End SetValidator");
        }

        /// <summary>
        /// Validate CA root chain certificates base on Chain, Keys and CA certificates policies
        /// </summary>
        /// <param name="pICertList">ICertificateList list to validate with</param>
        /// <returns>true - validation successful, false otherwise; if false - see - GetLastError()</returns>
        public bool ValidateCARootChain(ICertificateList pICertList)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin ValidateCARootChain");
            bool bResult = true;
            try
            {
                // The list goes to the validator without checks here. Its boolean result and its
                // error type and message become this class's result and error state.
                bResult = m_CertValidator.ValidateCARootChain(pICertList);

                m_enError = m_CertValidator.GetErrorType;
                m_strErrorMsg = m_CertValidator.GetErrorMsg;
            }
            catch (CertMngtException e)
            {
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::ValidateCARootChain() : " + m_strErrorMsg);
                throw e;
            }
            catch (Exception e)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::ValidateCARootChain() : " + m_strErrorMsg);
                throw;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End ValidateCARootChain");
            return bResult;
        }

        /// <summary>
        /// Set Certificate Validation Policy by specifying policy (CertificateValidator.ValidationPolicy) and its value
        /// </summary>
        /// <param name="enValidPolicy">Policy type (CertificateValidator.ValidationPolicy)</param>
        /// <param name="uiPolicyVal">Policy value (depending on the policy above)</param>
        public void SetValidationPolicy(ValidationPolicy enValidPolicy, uint uiPolicyVal)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin SetValidationPolicy");
            try
            {
                // The policy is set on the shared validator, and its error outcome replaces this
                // class's error state. An exception from the validator is recorded and rethrown.
                m_CertValidator.SetValidationPolicy(enValidPolicy, uiPolicyVal);

                m_enError = m_CertValidator.GetErrorType;
                m_strErrorMsg = m_CertValidator.GetErrorMsg;
            }
            catch (Exception e)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::SetValidationPolicy() : " + m_strErrorMsg);
                throw;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End SetValidationPolicy");
        }

        /// <summary>
        /// Validate certificate base on Chain, Store, Status, Validity and Subject policies
        /// </summary>
        /// <param name="strSrvAddr">(For Validation Subject Address Policy) - Server/HostName to be compared with the Dns in the certificate SAN or SubjectName</param>
        /// <param name="pICertificate">ICertificate obj. to validate</param>
        /// <returns>true - validation successful, false otherwise; if false - see - GetLastError()</returns>
        public bool ValidateCertificate(String strSrvAddr, ICertificate pICertificate)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin ValidateCertificate");
            bool bResult = false;
            try
            {
                m_Cert = (Certificate)pICertificate;
                if (m_Cert == null)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "pICertificate is NULL");

                if (!m_Cert.IsCertificateAttached())
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached to ICertificate");

                // strSrvAddr is passed through for the subject-address check. A failed validation
                // comes back as false plus the validator's error state, while null or unattached
                // arguments raise CertMngtException to the caller.
                bResult = m_CertValidator.Validate(strSrvAddr, m_Cert);

                m_enError = m_CertValidator.GetErrorType;
                m_strErrorMsg = m_CertValidator.GetErrorMsg;
            }
            catch (CertMngtException e)
            {
                bResult = false;
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::ValidateCertificate() : " + m_strErrorMsg);
                throw e;
            }
            catch (Exception e)
            {
                bResult = false;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::ValidateCertificate() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End ValidateCertificate");
            return bResult;
        }

        /// <summary>
        /// Validate certificate base on Chain, Keys and Validity policies by ignoring the Certificate Store policy
        /// IgnoreCertStorePolicy = 9 handler will be called
        /// </summary>
        /// <param name="pICertificate">ICertificate obj. to validate</param>
        /// <returns>true - validation successful, false otherwise; if false - see - GetLastError()</returns>
        public bool ValidateCertByIgnoringStore(ICertificate pICertificate)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin ValidateCertByIgnoringStore");
            bool bResult = false;
            try
            {
                m_Cert = (Certificate)pICertificate;
                if (m_Cert == null)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "pICertificate is NULL");

                if (!m_Cert.IsCertificateAttached())
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached to ICertificate");

                // Delegates to the validator's store-ignoring path and copies its error type and
                // message, so a false result is explained through GetLastError.
                bResult = m_CertValidator.ValidateByIgnoringCertStore(m_Cert);

                m_enError = m_CertValidator.GetErrorType;
                m_strErrorMsg = m_CertValidator.GetErrorMsg;
            }
            catch (CertMngtException e)
            {
                bResult = false;
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::ValidateCertByIgnoringStore() : " + m_strErrorMsg);
                throw e;
            }
            catch (Exception e)
            {
                bResult = false;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::ValidateCertByIgnoringStore() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End ValidateCertByIgnoringStore");
            return bResult;
        }

        /// <summary>
        /// Check does the certificate is valid (by its entity variable) but not the validator ones
        /// </summary>
        /// <param name="pICertificate">ICertificate obj. to validate</param>
        /// <returns>true - is valid, false otherwise; if false - see - GetLastError()</returns>
        public bool IsCertificateValid(ICertificate pICertificate)
        {
            LogHelper.Debug(m_Logger, "CertificateMngt->Begin IsCertificateValid");
            bool bResult = false;
            try
            {
                m_Cert = (Certificate)pICertificate;
                if (m_Cert == null)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "pICertificate is NULL");

                if (!m_Cert.IsCertificateAttached())
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached to ICertificate");

                // A null ValidationErrors is taken to mean the certificate has not been validated,
                // and it is raised as NotYetValidated. Otherwise the stored IsCertValid answer is
                // returned without validating again.
                if (m_Cert.ValidationErrors != null)
                {
                    bResult = m_Cert.IsCertValid;

                    m_enError = CertMngtErrorType.NoError;
                    m_strErrorMsg = "No Error";
                }
                else
                    throw new CertMngtException(CertMngtErrorType.NotYetValidated, "The certificate is not yet validated");
            }
            catch (CertMngtException e)
            {
                bResult = false;
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::IsCertificateValid() : " + m_strErrorMsg);
                throw e;
            }
            catch (Exception e)
            {
                bResult = false;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::IsCertificateValid() : " + m_strErrorMsg);
                throw e;
            }
            LogHelper.Debug(m_Logger, "CertificateMngt->End IsCertificateValid");
            return bResult;
        }

        /// <summary>
        ///  Check does the certificate is Acceptable -> (Cert is valid && IsInWhiteList) 
        /// </summary>
        /// <param name="pICertificate">ICertificate obj. to validate</param>
        /// <returns>true - is acceptable, false otherwise; if false - see - GetLastError()</returns>
        public bool IsAcceptable(ICertificate pICertificate)
        {
            LogHelper.Error(m_Logger, "CertificateMngt->Begin IsAcceptable");
            bool bResult = false;
            try
            {
                m_Cert = (Certificate)pICertificate;
                if (m_Cert == null)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "pICertificate is NULL");

                if (!m_Cert.IsCertificateAttached())
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached to ICertificate");

                // Acceptance is decided entirely by the validator. This method adds only the
                // argument checks and copies the validator's error state.
                bResult = m_CertValidator.IsAcceptable(m_Cert);

                m_enError = m_CertValidator.GetErrorType;
                m_strErrorMsg = m_CertValidator.GetErrorMsg;
            }
            catch (CertMngtException e)
            {
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::IsAcceptable() : " + m_strErrorMsg);
                throw e;
            }
            catch (Exception e)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::IsAcceptable() : " + m_strErrorMsg);
                throw;
            }
            LogHelper.Error(m_Logger, "CertificateMngt->End IsAcceptable");
            return bResult;
        }

        /// <summary>
        ///  Check does the certificate is in the WhiteList store (TrustedPeople store)
        /// </summary>
        /// <param name="pICertificate">ICertificate obj. to check</param>
        /// <returns>true - is in the store, false otherwise; if false - see - GetLastError()</returns>
        public bool IsCertificateInWhiteListStore(ICertificate pICertificate)
        {
            LogHelper.Error(m_Logger, "CertificateMngt->Begin IsCertificateInWhiteList");
            bool bResult = false;
            try
            {
                m_Cert = (Certificate)pICertificate;
                if (m_Cert == null)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "pICertificate is NULL");

                if (!m_Cert.IsCertificateAttached())
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached to ICertificate");

                // Membership is by exact thumbprint in LocalMachine TrustedPeople. The search
                // leaves NoError or NotFound in the error state, the only error update on the
                // normal path.
                bResult = FindCertCollection(X509FindType.FindByThumbprint,
                    m_Cert.X509CertObj.Thumbprint, false, m_StoreLocation_LM, m_StoreWhiteList).Count > 0;
            }
            catch (CertMngtException e)
            {
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::IsCertificateInWhiteList() : " + m_strErrorMsg);
                throw e;
            }
            catch (Exception e)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::IsCertificateInWhiteList() : " + m_strErrorMsg);
                throw;
            }
            LogHelper.Error(m_Logger, "CertificateMngt->End IsCertificateInWhiteList");
            return bResult;
        }

        public ICertRevocationList GetCertRevocationList(ICertificate pICert)
        {
            LogHelper.Error(m_Logger, "CertificateMngt->Begin GetCertRevocationList");
            ICertRevocationList pICRL = null;
            try
            {                
                m_Cert = (Certificate)pICert;
                if (m_Cert == null)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "ICertificate obj. is NULL");

                if (!m_Cert.IsCertificateAttached())
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached to ICertificate");

                // A separate manager instance serves this request, constructed with a null
                // argument, as in the creation worker.
                CertificateManager pCertManager = new CertificateManager(null);

                Task<GetCertificateRevocationListResult> task = pCertManager.GetCertificateRevocationListAsync(m_Cert.X509CertObj);
                // Result blocks the calling thread until the task finishes. A fault inside the
                // task surfaces as an AggregateException, which the general handler records as
                // ExceptionThrown and rethrows.
                GetCertificateRevocationListResult CrlResult = task.Result;

                // A null result sets no error, so the method returns null with whatever error
                // state the previous call left.
                if (CrlResult != null)
                {
                    // IsGood with no CRL object is treated as EmptyOrNull. A result that is not
                    // good reports GetCRLFailed with its status code in the message and returns
                    // null without throwing.
                    if (CrlResult.IsGood)
                    {
                        if (CrlResult.X509Crl == null)
                            throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "GetCertificateRevocationListResult.X509Crl obj. == NULL");

                        // The CRL is wrapped together with the certificate it was requested for,
                        // so the returned object carries both.
                        pICRL = new CertRevocationList(CrlResult.X509Crl, m_Cert.X509CertObj);

                        m_enError = CertMngtErrorType.NoError;
                        m_strErrorMsg = "No error";
                    }
                    else
                    {
                        m_enError = CertMngtErrorType.GetCRLFailed;
                        m_strErrorMsg = "Get CRL failure: " + CrlResult.StatusCode.ToString();
                    }
                }
            }
            catch (CertMngtException e)
            {
                m_enError = e.ErrorType;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::GetCertRevocationList() : " + m_strErrorMsg);
            }
            catch (Exception e)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                LogHelper.Error(m_Logger, "CertificateMngt::GetCertRevocationList() : " + m_strErrorMsg);
                throw;
            }
            LogHelper.Error(m_Logger, "CertificateMngt->End GetCertRevocationList");
            return pICRL;
        }
    }
}
