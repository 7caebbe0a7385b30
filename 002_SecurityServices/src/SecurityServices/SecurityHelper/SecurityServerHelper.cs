/*
 * Wraps a security server session so certificates can be validated against server policy and
 * checked for upcoming expiry. A connection is opened in the constructor or by ConnectToServer,
 * and the resulting session hands out the certificate and policy collections on first use.
 * ValidateCertificate builds and validates a server certificate object and keeps it, so the error
 * and warning accessors only work after a validation has run. Every public method records a
 * last-error code and message, resets them to NoError on success, and throws on failure.
 * DisconnectFromServer, reached from Dispose or the finalizer, releases everything and restores
 * any security mode the anonymous login changed.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Security;

namespace SecurityServices.SecurityHelper
{
    /// <summary>
    /// Holds one session and one last-validated certificate per instance, so two validations from
    /// different threads on the same helper would overwrite each other's result.
    /// </summary>
    public class SecurityServerHelper : IDisposable
    {
        #region public properties
        /// <summary>
        /// Exposes the live session, which becomes null once the helper is disposed or a connect
        /// attempt fails.
        /// </summary>
        public UnitySecurityServer.ISecurity GetISecurity
        {
            get { return m_pISecurity; }
        }
        #endregion

        #region private members
        /// <summary>
        /// Last-error pair read through GetLastError and GetErrorMessage; failures set it before
        /// throwing and successful certificate calls reset it.
        /// </summary>
        private CertMngtErrorType m_enError = CertMngtErrorType.NoError;
        private string m_strErrorMsg = "No error";
        private string m_strUserName = "";
        /// <summary>
        /// Replaced by the caller's SecureString on each connect; the initial empty instance is not
        /// used for any login.
        /// </summary>
        private SecureString m_strPssword = new SecureString();
        /// <summary>
        /// When true, the login mode is forced to Token whatever the user name.
        /// </summary>
        private bool m_bIsTokenLogin = false;
        private UnitySecurityServer.ISecurity m_pISecurity = null;
        private UnitySecurityServer.ISecurityServer m_pISecurityServer = null;
        /// <summary>
        /// Saved server mode to restore on disconnect; Not_Initialized means nothing was changed
        /// and nothing needs restoring.
        /// </summary>
        private UnitySecurityServer.eSecurityServerSecurityMode m_SecMode = UnitySecurityServer.eSecurityServerSecurityMode.SECSRV_SecurityMode_Not_Initialized;
        private UnitySecurityServer.ISecurityCertificates m_pISecCertificates = null;
        private UnitySecurityServer.ISecurityCertificate m_pISecCertificate = null;
        private UnitySecurityServer.ISecuritySecurityPolicies m_pISecuritySecurityPolicies = null;
        #endregion

        #region constructor and destructor
        /// <summary>
        /// Connects anonymously with an empty user name and an empty password, which takes the
        /// notConnected branch in ConnectToServer and temporarily switches the server to Standard
        /// security mode.
        /// </summary>
        public SecurityServerHelper()
        {
            SecureString pwdS = new NetworkCredential("", "").SecurePassword;
            ConnectToServer("", pwdS);
        }
        /// <summary>
        /// Finalizer path for helpers that were never disposed, so the server objects and the saved
        /// security mode are still handled.
        /// </summary>
        ~SecurityServerHelper()
        {
            DisconnectFromServer();
        }
        #endregion

        #region security server
        /// <summary>
        /// Opens a fresh server object and logs in, storing the credentials for the session.
        /// Failure is reported by setting the error pair, tearing everything down and throwing, so
        /// a failed call leaves no session behind.
        /// </summary>
        public bool ConnectToServer(string strUserName, SecureString strPssword)
        {
            bool bRetVal = false;
            // Reconnecting first releases the previous server and session and restores its saved
            // mode before a new server object is created.
            if (m_pISecurityServer != null) DisconnectFromServer();
            // Create a new security server object
            m_pISecurityServer = new UnitySecurityServer.SecurityServer();
            if (m_pISecurityServer != null)
            {
                try
                {
                    m_strUserName = strUserName;
                    m_strPssword = strPssword;
                    // Login client to server (at least in consultation mode)
                    UnitySecurityServer.eSecurityServerOpenMode eMode;
                    // An empty user name means an anonymous login: the current mode is saved
                    // before being forced to Standard, so DisconnectFromServer can put it back. A
                    // named user logs in in consultation mode and leaves the server mode
                    // untouched.
                    if (m_strUserName == "")
                    {
                        eMode = UnitySecurityServer.eSecurityServerOpenMode.notConnected;
                        m_SecMode = m_pISecurityServer.GetSecurityMode();
                        m_pISecurityServer.SetSecurityMode(UnitySecurityServer.eSecurityServerSecurityMode.SECSRV_SecurityMode_Standard);
                    }
                    else eMode = UnitySecurityServer.eSecurityServerOpenMode.consultation;

                    // Example: with the token flag set and user "ops", the mode becomes Token
                    // rather than consultation.
                    UnitySecurityServer.eSecurityServerOpenMode eOMode = m_bIsTokenLogin ? UnitySecurityServer.eSecurityServerOpenMode.Token : eMode;
                    // The SecureString is turned into a plain string through NetworkCredential
                    // because Login takes the password as a string.
                    m_pISecurity = m_pISecurityServer.Login(m_strUserName, new System.Net.NetworkCredential(string.Empty, m_strPssword).Password, eOMode);
                }
                catch (System.Exception e)
                {
                    // Teardown runs before rethrowing so a half-built session is not kept.
                    m_enError = CertMngtErrorType.ExceptionThrown;
                    m_strErrorMsg = e.Message;
                    DisconnectFromServer();
                    throw e;
                }
            }
            else
            {
                m_enError = CertMngtErrorType.InterfaceError;
                m_strErrorMsg = "ISecurityServer instance creation failed";
                DisconnectFromServer();
                throw new System.Exception(m_strErrorMsg);
            }
            // Login may return without throwing yet give no session; this is treated as a failure
            // too.
            if (m_pISecurity == null)
            {
                m_enError = CertMngtErrorType.InterfaceError;
                m_strErrorMsg = "ISecurity instance creation failed";
                DisconnectFromServer();
                throw new System.Exception(m_strErrorMsg);
            }
            return bRetVal;
        }
        #endregion

        #region security server		
        /// <summary>
        /// Releases in dependency order: the certificate, then the collections, then the session
        /// (closed before release), and finally the server. The saved security mode is restored
        /// before the server is released. Each stage swallows its own errors so teardown always
        /// reaches the server. Safe to call repeatedly because every field is nulled.
        /// </summary>
        private void DisconnectFromServer()
        {
            try
            {
                if (m_pISecCertificate != null)
                {
                    ComRelease.Release(m_pISecCertificate);
                    m_pISecCertificate = null;
                }
                if (m_pISecCertificates != null)
                {
                    ComRelease.Release(m_pISecCertificates);
                    m_pISecCertificates = null;
                }
                if (m_pISecuritySecurityPolicies != null)
                {
                    ComRelease.Release(m_pISecuritySecurityPolicies);
                    m_pISecuritySecurityPolicies = null;
                }
                if (m_pISecurity != null)
                {
                    m_pISecurity.Close();
                    ComRelease.Release(m_pISecurity);
                    m_pISecurity = null;
                }
            }
            catch { }
            if (m_pISecurityServer != null)
            {
                try
                {
                    if (m_SecMode != UnitySecurityServer.eSecurityServerSecurityMode.SECSRV_SecurityMode_Not_Initialized)
                    {
                        m_pISecurityServer.SetSecurityMode(m_SecMode);
                        m_SecMode = UnitySecurityServer.eSecurityServerSecurityMode.SECSRV_SecurityMode_Not_Initialized;
                    }
                }
                catch { }
                try
                {
                    ComRelease.Release(m_pISecurityServer);
                    m_pISecurityServer = null;
                }
                catch { }
            }
        }
        #endregion

        #region certificate methods
        public bool ValidateCertificate(ICertificate pICert, string strSrvAddr = "")
        {
            // A null argument casts to null and is reported as EmptyOrNull; a non-null object of
            // another ICertificate type makes the cast itself throw InvalidCastException.
            Certificate pCert = (Certificate)pICert;
            if (pCert == null)
            {
                m_enError = CertMngtErrorType.EmptyOrNull;
                throw new System.Exception("ICertificate object is NULL");
            }
            // A wrapper without an attached X509Certificate2 is rejected before anything is sent
            // to the server.
            if (!pCert.IsCertificateAttached())
            {
                m_enError = CertMngtErrorType.NotAttached;
                throw new System.Exception("No X509Certificate2 certificate attached to ICertificate");
            }
            // Delegates through the X509Certificate2 overload down to the raw-data overload, which
            // does the server work.
            return ValidateCertificate(((Certificate)pICert).X509CertObj, strSrvAddr);
        }
        public bool ValidateCertificate(X509Certificate2 x509Cert, string strSrvAddr = "")
        {
            if (x509Cert == null)
            {
                m_enError = CertMngtErrorType.EmptyOrNull;
                throw new System.Exception("X509Certificate2 object is NULL");
            }
            // Only the DER bytes are passed on, so all three overloads end in the same validation.
            return ValidateCertificate(x509Cert.RawData, strSrvAddr);
        }
        /// <summary>
        /// Validates the encoded certificate against the session: gets the certificates collection,
        /// replaces the stored certificate with one built from these bytes, then asks it to
        /// validate. The new certificate stays stored so GetCertErrorCount, GetCertErrorByInd,
        /// GetCertWarningCount and GetCertWarningByInd report on this validation.
        /// </summary>
        public bool ValidateCertificate(byte[] btRawData, string strSrvAddr = "")
        {
            bool bReVal = false;
            if (btRawData == null)
            {
                m_enError = CertMngtErrorType.EmptyOrNull;
                throw new System.Exception("X509Certificate2 raw data is NULL");
            }

            try
            {
                // The certificates collection is fetched once per session and reused. If the
                // helper has been disposed, m_pISecurity is null and this call throws.
                if (m_pISecCertificates == null) m_pISecCertificates = m_pISecurity.GetCertificatesInterface();
            }
            catch (System.Exception e)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                throw e;
            }

            //Release old certificate
            if (m_pISecCertificate != null)
            {
                // The previous certificate is released even if its release throws, so a new
                // validation always starts without a stale result.
                try
                {
                    ComRelease.Release(m_pISecCertificate);
                }
                catch { }
                m_pISecCertificate = null;
            }

            //Create new certificate
            if (m_pISecCertificates != null)
            {
                try
                {
                    // The COM method takes its raw data as a ref object, so the byte array is
                    // boxed into a local first.
                    object objRD = btRawData;
                    m_pISecCertificate = m_pISecCertificates.CreateCertificateByRawData(ref objRD);
                }
                catch (System.Exception e)
                {
                    m_enError = CertMngtErrorType.ExceptionThrown;
                    m_strErrorMsg = e.Message;
                    throw e;
                }
            }
            else
            {
                m_enError = CertMngtErrorType.InterfaceError;
                m_strErrorMsg = "ISecurityCertificates of ISecurity is NULL";
                throw new System.Exception(m_strErrorMsg);
            }

            //Validate the certificate
            if (m_pISecCertificate != null)
            {
                try
                {
                    // The server reports success as 1; any other value, including error codes,
                    // gives false without throwing.
                    bReVal =
                        (m_pISecCertificate.Validate(strSrvAddr) == 1) ? true : false;
                }
                catch (System.Exception e)
                {
                    m_enError = CertMngtErrorType.ExceptionThrown;
                    m_strErrorMsg = e.Message;
                    throw e;
                }
            }
            else
            {
                m_enError = CertMngtErrorType.InterfaceError;
                m_strErrorMsg = "ISecurityCertificate creation failed";
                throw new System.Exception(m_strErrorMsg);
            }
            // Reaching this point means the server call worked, even when the certificate itself
            // failed validation and false is returned.
            m_enError = CertMngtErrorType.NoError;
            m_strErrorMsg = "No Error";
            return bReVal;
        }
        /// <summary>
        /// Valid only after ValidateCertificate; returns the count of errors found by the server
        /// for the stored certificate.
        /// </summary>
        public int GetCertErrorCount()
        {
            int iErrCnt = -1;
            // Also reached when the previous validation threw before a certificate was created,
            // since the old one was already released.
            if (m_pISecCertificate == null)
            {
                m_enError = CertMngtErrorType.NotYetValidated;
                m_strErrorMsg = "The certificate is not yet validated";
                throw new System.Exception(m_strErrorMsg);
            }
            try
            {
                iErrCnt = m_pISecCertificate.GetErrorCount();
            }
            catch (System.Exception e)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                throw e;
            }
            m_enError = CertMngtErrorType.NoError;
            m_strErrorMsg = "No Error";
            return iErrCnt;
        }
        /// <summary>
        /// Index range is checked by the server object; an ArgumentOutOfRangeException from it is
        /// recorded as OutOfRange, while any other failure is recorded as ExceptionThrown.
        /// </summary>
        public ValidationError GetCertErrorByInd(int iInd)
        {
            if (m_pISecCertificate == null)
            {
                m_enError = CertMngtErrorType.NotYetValidated;
                m_strErrorMsg = "The certificate is not yet validated";
                throw new System.Exception(m_strErrorMsg);
            }
            ValidationError ValError;
            try
            {
                string strvalMsg;
                UnitySecurityServer.eCertValidationErrorType eValErr;
                // The output parameters are filled by the COM call and then copied into the
                // returned value.
                m_pISecCertificate.GetErrorByInd(iInd, out eValErr, out strvalMsg);
                // Server codes map to ValidationStatus by numeric value, so the two enums must
                // keep the same numbering.
                ValError.m_ValidStatus = (ValidationStatus)eValErr;
                ValError.m_strValidMsg = strvalMsg;
            }
            catch (System.ArgumentOutOfRangeException e)
            {
                m_enError = CertMngtErrorType.OutOfRange;
                m_strErrorMsg = e.Message;
                throw e;
            }
            catch (System.Exception e)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                throw e;

            }
            m_enError = CertMngtErrorType.NoError;
            m_strErrorMsg = "No Error";
            return ValError;
        }
        public int GetCertWarningCount()
        {
            int iWarnCnt = -1;
            if (m_pISecCertificate == null)
            {
                m_enError = CertMngtErrorType.NotYetValidated;
                m_strErrorMsg = "The certificate is not yet validated";
                throw new System.Exception(m_strErrorMsg);
            }
            try
            {
                iWarnCnt = m_pISecCertificate.GetWarningCount();
            }
            catch (System.Exception e)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                throw e;
            }

            m_enError = CertMngtErrorType.NoError;
            m_strErrorMsg = "No Error";
            return iWarnCnt;
        }
        /// <summary>
        /// Like GetCertErrorByInd, but a warning also carries the policy that raised it and that
        /// policy's numeric value.
        /// </summary>
        public ValidationWarning GetCertWarningByInd(int iInd)
        {
            ValidationWarning valWarning = new ValidationWarning();
            if (m_pISecCertificate == null)
            {
                m_enError = CertMngtErrorType.NotYetValidated;
                m_strErrorMsg = "The certificate is not yet validated";
                throw new System.Exception(m_strErrorMsg);
            }
            try
            {
                string strvalMsg;
                UnitySecurityServer.eCertValidationErrorType eValErr;
                UnitySecurityServer.eCertValidationPolicyType ePolicy;
                UInt32 iPolicyValue = 0;
                // Policy type and value map to ValidationPolicy and the UInt32 field by the same
                // numeric-value rule as the status.
                m_pISecCertificate.GetWarningByInd(iInd, out eValErr, out ePolicy, out iPolicyValue, out strvalMsg);
                valWarning.m_ValidStatus = (ValidationStatus)eValErr;
                valWarning.m_Policy = (ValidationPolicy)ePolicy;
                valWarning.mi_PolicyValue = iPolicyValue;
                valWarning.m_strValidMsg = strvalMsg;
            }
            catch (System.ArgumentOutOfRangeException e)
            {
                m_enError = CertMngtErrorType.OutOfRange;
                m_strErrorMsg = e.Message;
                throw e;
            }
            catch (System.Exception e)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                throw e;
            }
            m_enError = CertMngtErrorType.NoError;
            m_strErrorMsg = "No Error";
            return valWarning;
        }
        /// <summary>
        /// Uses the server's "CertificateRenewalThreshold" policy as the percentage of the validity
        /// period after which the certificate counts as near expiry; the remaining days come back
        /// through the out parameter.
        /// </summary>
        public bool IsCertInExpirationPeriod(X509Certificate2 x509Cert, out int iRemainingDaysBeforeExpiration)
        {
            if (x509Cert == null)
            {
                m_enError = CertMngtErrorType.EmptyOrNull;
                throw new System.Exception("X509Certificate2 object is NULL");
            }
            //First, get the customized validityPeriod threshold from the CS config policies
            string strCertificateRenewalThreshold = GetCSConfigPolicyValue("CertificateRenewalThreshold");
            int iThreshold = -1;
            // A missing policy gives an empty string and is reported as NotFound. A non-numeric
            // value makes Int32.Parse throw FormatException, which propagates without the error
            // pair being set here.
            if (strCertificateRenewalThreshold.Length > 0)
            {
                iThreshold = Int32.Parse(strCertificateRenewalThreshold);
                if (iThreshold < 0)
                {
                    m_enError = CertMngtErrorType.OutOfRange;
                    throw new System.Exception("The CS config threshold(%) is < 0, it must be[0, 100]");
                }
            }
            else
            {
                m_enError = CertMngtErrorType.NotFound;
                throw new System.Exception("The CS config threshold(%) not found");
            }
            // The threshold test and day count are done locally by the Certificate wrapper, not by
            // the server.
            Certificate pCert = new Certificate(x509Cert);
            bool bRltVal = pCert.IsNowAfterThresholdInValidityPeriod(iThreshold,out iRemainingDaysBeforeExpiration);
            m_enError = CertMngtErrorType.NoError;
            m_strErrorMsg = "No Error";
            return bRltVal;
        }
        /// <summary>
        /// Checks the wrapper the same way as ValidateCertificate does, then forwards to the
        /// policy-driven X509 overload.
        /// </summary>
        public bool IsCertInExpirationPeriod(ICertificate pICert, out int iRemainingDaysBeforeExpiration)
        {
            Certificate pCert = (Certificate)pICert;
            if (pCert == null)
            {
                m_enError = CertMngtErrorType.EmptyOrNull;
                throw new System.Exception("ICertificate object is NULL");
            }
            if (!pCert.IsCertificateAttached())
            {
                m_enError = CertMngtErrorType.NotAttached;
                throw new System.Exception("No X509Certificate2 certificate attached to ICertificate");
            }
            return IsCertInExpirationPeriod(pCert.X509CertObj,out iRemainingDaysBeforeExpiration);
        }
        /// <summary>
        /// Same test with a caller-supplied percentage instead of the server policy, so no session
        /// call is made.
        /// </summary>
        public bool IsCertInExpirationPeriod(X509Certificate2 x509Cert, out int iRemainingDaysBeforeExpiration, int iThreshold)
        {
            if (x509Cert == null)
            {
                m_enError = CertMngtErrorType.EmptyOrNull;
                throw new System.Exception("X509Certificate2 object is NULL");
            }
            if (iThreshold < 0)
            {
                m_enError = CertMngtErrorType.OutOfRange;
                throw new System.Exception("The user defined threshold(%) is < 0, it must be[0, 100]");
            }
            Certificate pCert = new Certificate(x509Cert);
            bool bRltVal = pCert.IsNowAfterThresholdInValidityPeriod(iThreshold, out iRemainingDaysBeforeExpiration);
            m_enError = CertMngtErrorType.NoError;
            m_strErrorMsg = "No Error";
            return bRltVal;
        }
        /// <summary>
        /// Wrapper-checking form of the explicit-threshold overload.
        /// </summary>
        public bool IsCertInExpirationPeriod(ICertificate pICert, out int iRemainingDaysBeforeExpiration, int iThreshold)
        {
            Certificate pCert = (Certificate)pICert;
            if (pCert == null)
            {
                m_enError = CertMngtErrorType.EmptyOrNull;
                throw new System.Exception("ICertificate object is NULL");
            }
            if (!pCert.IsCertificateAttached())
            {
                m_enError = CertMngtErrorType.NotAttached;
                throw new System.Exception("No X509Certificate2 certificate attached to ICertificate");
            }
            return IsCertInExpirationPeriod(pCert.X509CertObj, out iRemainingDaysBeforeExpiration, iThreshold);
        }
        /// <summary>
        /// Reads the "Certificate mode" policy: 0 selects self-signed mode and any other integer
        /// selects PKI. Example: "0" gives CerteMode_SelfSigned, "1" gives CerteMode_PKI.
        /// </summary>
        public CertificateMode GetCertificateMode()
        {
            CertificateMode certMode = CertificateMode.CerteMode_PKI;
            // A missing policy returns an empty string, which makes the parse below throw and be
            // recorded as ExceptionThrown.
            string strCertCommuMode = GetCSConfigPolicyValue("Certificate mode");
            try
            {
                int iCertCommuMode = Int32.Parse(strCertCommuMode);
                if (iCertCommuMode == 0) certMode = CertificateMode.CerteMode_SelfSigned;
            }
            catch (Exception e)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                throw;
            }
            m_enError = CertMngtErrorType.NoError;
            m_strErrorMsg = "No Error";
            return certMode;
        }
        /// <summary>
        /// Finds a policy by its Description, using an exact case-sensitive match, and returns its
        /// Value from the first match, or an empty string when none matches.
        /// </summary>
        private string GetCSConfigPolicyValue (string strPolicyName)
        {
            string strRltVal = "";
            // The policies collection is fetched once per session and shared by every later
            // lookup.
            if (m_pISecuritySecurityPolicies == null) m_pISecuritySecurityPolicies = m_pISecurity.GetSecurityPoliciesInterface();
            if (m_pISecuritySecurityPolicies != null)
            {
                try
                {
                    // The count is read first and the loop runs exactly that many MoveNext steps,
                    // so the walk is bounded by Count rather than by MoveNext's return value.
                    int iPolicyCount = m_pISecuritySecurityPolicies.Count;
                    System.Collections.IEnumerator eItorPolicies = m_pISecuritySecurityPolicies.GetEnumerator();
                    if (eItorPolicies != null)
                    {
                        // Reset puts the enumerator before the first item so the first MoveNext
                        // lands on item zero.
                        eItorPolicies.Reset();
                        for (int iInd = 0; iInd < iPolicyCount; iInd++)
                        {
                            eItorPolicies.MoveNext();
                            // Items are cast to the policy interface; an item of another type
                            // throws and is recorded below as ExceptionThrown.
                            UnitySecurityServer.ISecuritySecurityPolicy pISecP = (UnitySecurityServer.ISecuritySecurityPolicy)eItorPolicies.Current;
                            if (pISecP.Description == strPolicyName)
                            {
                                strRltVal = pISecP.Value;
                                break;
                            }

                        }
                    }
                }
                catch (System.Exception e)
                {
                    m_enError = CertMngtErrorType.ExceptionThrown;
                    m_strErrorMsg = e.Message;
                    throw e;
                }
            }
            else
            {
                m_enError = CertMngtErrorType.InterfaceError;
                m_strErrorMsg = "ISecuritySecurityPolicies of ISecurity is NULL";
                throw new System.Exception(m_strErrorMsg);
            }
            return strRltVal;
        }
        #endregion
        #region class level methods
        /// <summary>
        /// Returns the code set by the most recent failing or successful certificate or policy call
        /// on this instance.
        /// </summary>
        public CertMngtErrorType GetLastError()
        {
            return m_enError;
        }
        public string GetErrorMessage()
        {
            return m_strErrorMsg;
        }
        #endregion
        #region IDispose implementation
        /// <summary>
        /// Releases the session early; the finalizer still runs later but finds every field null
        /// and does nothing more.
        /// </summary>
        public void Dispose()
        {
            DisconnectFromServer();
        }

        #endregion
    }
}
