/*
 * Wraps one X509Certificate2 so callers can attach or detach it, read its fields, names and raw
 * bytes, parse its subject alternative names, test where the current time falls in its validity
 * window, record validation results, and set credentials on its CNG RSA private key. Nearly every
 * method follows the same pattern: check that a certificate is attached, do the work, then set a
 * shared error code and message and log, rethrowing any exception after recording it. The error
 * code and message are static, so the last call on any instance decides what GetLastError and
 * GetErrorMessage report. Validation results are not computed here; the error and warning lists
 * are filled from outside, and a null list means "not yet validated".
 */
using Log4NetHelper;
using SE.CS.PKI.Common;
using SE.CS.PKI.Services;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace SecurityServices
{
    /// <summary>
    /// Instances hold only a certificate reference plus two result lists. They start empty with the
    /// parameterless constructor or already attached with the other one, and the reference can be
    /// swapped later through AttachCertificate, DetachCertificate or X509CertObj.
    /// </summary>
    public class Certificate : ICertificate
    {
        /// <summary>
        /// One logger shared by all instances; each method logs a Debug line on entry and on normal
        /// exit, and an Error line before rethrowing.
        /// </summary>
        private static readonly log4net.ILog m_Logger = log4net.LogManager.GetLogger(typeof(Certificate));

        /// <summary>
        /// Static, like m_strErrorMsg below, so all instances and threads share one last-error
        /// slot: a call on one instance overwrites the outcome of a call on another. Successful
        /// calls reset it to NoError.
        /// </summary>
        private static CertMngtErrorType m_enError = CertMngtErrorType.NoError;
        /// <summary>
        /// Paired with m_enError; on failure it holds the caught exception's Message text.
        /// </summary>
        private static string m_strErrorMsg = "No error";

        /// <summary>
        /// Null means no certificate is attached. Each method that reads the certificate checks
        /// this first and throws CertMngtException with NotAttached.
        /// </summary>
        private X509Certificate2 m_X509Cert2;

        /// <summary>
        /// Null means "not yet validated" and makes IsValid and the error getters throw
        /// NotYetValidated; an empty list means validated with no errors. SetValidationError
        /// creates it on first use, and the ValidationErrors setter can replace it. Attaching or
        /// detaching a certificate leaves it as it is.
        /// </summary>
        private List<ValidationError> m_ValidErrList = null;
        /// <summary>
        /// Same null-means-not-validated rule as the error list, but in this class only the
        /// ValidationWarnings setter fills it; no method appends warnings.
        /// </summary>
        private List<ValidationWarning> m_ValidWarnList = null;

        /// <summary>
        /// Leaves the instance unattached, so every certificate getter throws NotAttached until
        /// AttachCertificate or X509CertObj supplies a certificate.
        /// </summary>
        public Certificate()
        {
            LogHelper.Debug(m_Logger, "Certificate->Begin ctor");

            m_X509Cert2 = null;

            LogHelper.Debug(m_Logger, "Certificate->End ctor");
        }
        /// <summary>
        /// Stores the given reference as it is; a null argument gives the same unattached state as
        /// the parameterless constructor.
        /// </summary>
        public Certificate(X509Certificate2 x509Cert2)
        {
            LogHelper.Debug(m_Logger, "Certificate->Begin ctor");

            m_X509Cert2 = x509Cert2;

            LogHelper.Debug(m_Logger, "Certificate->End ctor");
        }
        /// <summary>
        /// The finalizer leaves the wrapped certificate alone: other wrappers and callers may share
        /// it (the constructor, AttachCertificate and X509CertObj take it as it is).
        /// </summary>
        ~Certificate()
        {
            LogHelper.Debug(m_Logger, "Certificate->Begin destr");

            LogHelper.Debug(m_Logger, "Certificate->End destr");

        }

        #region Implement interface ICertificate

        // _DO_:   Attach a certificate
        // _OUT_:  bool, true in case of success
        //         m_enError, m_strErrorMsg        
        public bool AttachCertificate(ICertificate certObj)
        {
            LogHelper.Debug(m_Logger, "Certificate->Begin AttachCertificate");

            // Only true ever reaches the caller; failures surface as rethrown exceptions, never as
            // false.
            bool bRetVal = false;

            try
            {
                // Works only for this concrete class: any other ICertificate implementation raises
                // InvalidCastException, and a null argument raises NullReferenceException on the
                // property read; both are recorded as ExceptionThrown and rethrown. On success
                // both wrappers point at the same X509Certificate2 object, and this instance's
                // validation lists are left untouched.
                m_X509Cert2 = ((Certificate)certObj).X509CertObj;

                // Set the error stuff
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No error";

                bRetVal = true;
            }
            catch (Exception eX)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = eX.Message;

                LogHelper.Error(m_Logger, "Certificate::AttachCertificate() : " + m_strErrorMsg);
                throw eX;
            }

            LogHelper.Debug(m_Logger, "Certificate->End AttachCertificate");
            return bRetVal;
        }
        public bool AttachCertificate(X509Certificate2 x509Cert)
        {
            LogHelper.Debug(m_Logger, "Certificate->Begin AttachCertificate");

            bool bRetVal = false;

            try
            {
                // Null is accepted here without complaint: the instance becomes unattached but the
                // call still reports NoError and returns true.
                m_X509Cert2 = x509Cert;

                // Set the error stuff
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No error";

                bRetVal = true;
            }
            catch (Exception eX)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = eX.Message;

                LogHelper.Error(m_Logger, "Certificate::AttachCertificate() : " + m_strErrorMsg);
                throw eX;
            }

            LogHelper.Debug(m_Logger, "Certificate->End AttachCertificate");
            return bRetVal;
        }

        // _DO_:   Detach a certificate (remove private copy of certificate stored inside this class)
        // _OUT_:  m_enError, m_strErrorMsg        
        public void DetachCertificate()
        {
            LogHelper.Debug(m_Logger, "Certificate->Begin DetachCertificate");

            try
            {
                // Only the reference is dropped. The validation lists stay, so results recorded
                // earlier still count after another certificate is attached.
                m_X509Cert2 = null;

                // Set the error stuff
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No error";
            }
            catch (Exception eX)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = eX.Message;

                LogHelper.Error(m_Logger, "Certificate::DetachCertificate() : " + m_strErrorMsg);
                throw eX;
            }

            LogHelper.Debug(m_Logger, "Certificate->End DetachCertificate");
        }
        public bool IsCertificateAttached()
        {
            LogHelper.Debug(m_Logger, "Certificate->Begin IsCertificateAttached");

            bool bRetVal = false;

            // Unlike the getters, this method reports a missing certificate through its return
            // value and the NotAttached code rather than by throwing.
            m_enError = CertMngtErrorType.NoError;

            try
            {
                if (m_X509Cert2 != null)
                {
                    bRetVal = true;

                    m_strErrorMsg = "No error";
                }
                else
                {
                    m_enError = CertMngtErrorType.NotAttached;
                    m_strErrorMsg = "No certificate attached (cert. obj. == NULL)";
                }
            }
            catch (Exception eX)
            {
                bRetVal = false;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = eX.Message;

                LogHelper.Error(m_Logger, "Certificate::IsCertificateAttached() : " + m_strErrorMsg);
                throw eX;
            }

            LogHelper.Debug(m_Logger, "Certificate->End IsCertificateAttached");
            return bRetVal;
        }
        public bool IsCertSelfSigned()
        {
            LogHelper.Debug(m_Logger, "Certificate->Begin IsCertSelfSigned");

            bool bRetVal = false;

            try
            {
                // Check the prerequisites
                if (m_X509Cert2 == null)
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached (cert. obj. == NULL)");

                // A missing certificate has already thrown NotAttached above, so IsSelfSigned is
                // only called on an attached certificate.
                bRetVal = m_X509Cert2.IsSelfSigned();

                // Set the error stuff
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No error";
            }
            catch (CertMngtException cmEx)
            {
                bRetVal = false;
                m_enError = cmEx.ErrorType;
                m_strErrorMsg = cmEx.Message;

                LogHelper.Error(m_Logger, "Certificate::IsCertSelfSigned() : " + m_strErrorMsg);
                throw cmEx;
            }
            catch (Exception eX)
            {
                bRetVal = false;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = eX.Message;

                LogHelper.Error(m_Logger, "Certificate::IsCertSelfSigned() : " + m_strErrorMsg);
                throw eX;
            }

            LogHelper.Debug(m_Logger, "Certificate->End IsCertSelfSigned");
            return bRetVal;
        }
        public bool IsCertCASigned()
        {
            LogHelper.Debug(m_Logger, "Certificate->Begin IsCertCASigned");

            bool bRetVal = false;

            try
            {
                // Check the prerequisites
                if (m_X509Cert2 == null)
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached (cert. obj. == NULL)");

                // Defined as the plain negation of IsSelfSigned, so any certificate that is not
                // self-signed counts as CA-signed; no issuer or chain check happens here.
                bRetVal = !m_X509Cert2.IsSelfSigned();

                // Set the error stuff
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No error";
            }
            catch (CertMngtException cmEx)
            {
                bRetVal = false;
                m_enError = cmEx.ErrorType;
                m_strErrorMsg = cmEx.Message;

                LogHelper.Error(m_Logger, "Certificate::IsCertCASigned() : " + m_strErrorMsg);
                throw cmEx;
            }
            catch (Exception eX)
            {
                bRetVal = false;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = eX.Message;

                LogHelper.Error(m_Logger, "Certificate::IsCertCASigned() : " + m_strErrorMsg);
                throw eX;
            }

            LogHelper.Debug(m_Logger, "Certificate->End IsCertCASigned");
            return bRetVal;
        }
        public bool GetCertificateFields(out X509_Certificate2Fields stCertFields)
        {
            LogHelper.Debug(m_Logger, "Certificate->Begin GetCertificateFields");

            bool bRetVal = false;
            // Created before the try so the caller holds an empty struct whenever the method
            // returns false.
            stCertFields = new X509_Certificate2Fields();

            try
            {
                // Check the prerequisites
                if (m_X509Cert2 == null)
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached (cert. obj. == NULL)");

                stCertFields.m_iVersion = m_X509Cert2.Version;
                stCertFields.m_strIssuerName = m_X509Cert2.Issuer;
                stCertFields.m_strSubjectName = m_X509Cert2.Subject;
                stCertFields.m_strSialNumber = m_X509Cert2.SerialNumber;
                // Each date is copied twice: as text in the current culture's default format, and,
                // after converting from the platform's local-time value to UTC, as the number
                // produced by ConvertDateTime2TimeT.
                stCertFields.m_strNotAfter = m_X509Cert2.NotAfter.ToString();
                stCertFields.m_iNotAfter = CertificateParamHelper.ConvertDateTime2TimeT(m_X509Cert2.NotAfter.ToUniversalTime());
                stCertFields.m_strNotBefore = m_X509Cert2.NotBefore.ToString();
                stCertFields.m_iNotBefore = CertificateParamHelper.ConvertDateTime2TimeT(m_X509Cert2.NotBefore.ToUniversalTime());
                stCertFields.m_strThumbprint = m_X509Cert2.Thumbprint;
                // Only the encoded public key value is copied, not the key's algorithm parameters.
                stCertFields.m_uchArrPublicKey = m_X509Cert2.PublicKey.EncodedKeyValue.RawData;
                stCertFields.m_stOidSigntureAlgo.m_strFriendlyName = m_X509Cert2.SignatureAlgorithm.FriendlyName;
                stCertFields.m_stOidSigntureAlgo.m_strValue = m_X509Cert2.SignatureAlgorithm.Value;

                // Set the error stuff
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";

                bRetVal = true;
            }
            catch (CertMngtException cmEx)
            {
                // This method alone swallows its own CertMngtException, so an unattached instance
                // returns false with NotAttached set instead of throwing; other exceptions are
                // still rethrown.
                bRetVal = false;
                m_enError = cmEx.ErrorType;
                m_strErrorMsg = cmEx.Message;

                LogHelper.Error(m_Logger, "Certificate::GetCertificateFields() : " + m_strErrorMsg);
            }
            catch (Exception eX)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = eX.Message;

                LogHelper.Error(m_Logger, "Certificate::GetCertificateFields() : " + m_strErrorMsg);
                throw eX;
            }

            LogHelper.Debug(m_Logger, "Certificate->End GetCertificateFields");
            return bRetVal;
        }
        public string GetThumbprint()
        {
            LogHelper.Debug(m_Logger, "Certificate->Begin GetThumbprint");

            // The empty starting value never reaches the caller, because each failure path throws.
            string strRetVal = "";
            try
            {
                // Check the prerequisites
                if (m_X509Cert2 == null)
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached (cert. obj. == NULL)");

                // The platform thumbprint is the hexadecimal SHA-1 hash of the encoded
                // certificate.
                strRetVal = m_X509Cert2.Thumbprint;

                // Set the error stuff
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";
            }
            catch (CertMngtException cmEx)
            {
                m_enError = cmEx.ErrorType;
                m_strErrorMsg = cmEx.Message;

                LogHelper.Error(m_Logger, "Certificate::GetThumbprint() : " + m_strErrorMsg);
                throw cmEx;
            }
            catch (Exception eX)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = eX.Message;

                LogHelper.Error(m_Logger, "Certificate::GetThumbprint() : " + m_strErrorMsg);
                throw eX;
            }

            LogHelper.Debug(m_Logger, "Certificate->End GetThumbprint");
            return strRetVal;
        }
        public string GetIssuerCommonName()
        {
            LogHelper.Debug(m_Logger, "Certificate->Begin GetIssuerCommonName");
            string strRetVal = "";

            try
            {
                // Check the prerequisites
                if (m_X509Cert2 == null)
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached (cert. obj. == NULL)");

                // Picking the common name out of the issuer's distinguished name is left to
                // CertificateParamHelper.GetCommonName.
                strRetVal = CertificateParamHelper.GetCommonName(m_X509Cert2.Issuer);

                // Set the error stuff
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";
            }
            catch (CertMngtException cmEx)
            {
                m_enError = cmEx.ErrorType;
                m_strErrorMsg = cmEx.Message;

                LogHelper.Error(m_Logger, "Certificate::GetIssuerCommonName() : " + m_strErrorMsg);
                throw cmEx;
            }
            catch (Exception eX)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = eX.Message;

                LogHelper.Error(m_Logger, "Certificate::GetIssuerCommonName() : " + m_strErrorMsg);
                throw eX;
            }

            LogHelper.Debug(m_Logger, "Certificate->End GetIssuerCommonName");
            return strRetVal;
        }
        public string GetSubjectCommonName()
        {
            LogHelper.Debug(m_Logger, "Certificate->Begin GetSubjectCommonName");
            string strRetVal = "";

            try
            {
                // Check the prerequisites
                if (m_X509Cert2 == null)
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached (cert. obj. == NULL)");

                // Same helper as GetIssuerCommonName, applied to the subject's distinguished name.
                strRetVal = CertificateParamHelper.GetCommonName(m_X509Cert2.Subject);

                // Set the error stuff
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";
            }
            catch (CertMngtException cmEx)
            {
                m_enError = cmEx.ErrorType;
                m_strErrorMsg = cmEx.Message;

                LogHelper.Error(m_Logger, "Certificate::GetSubjectCommonName() : " + m_strErrorMsg);
                throw cmEx;
            }
            catch (Exception eX)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = eX.Message;

                LogHelper.Error(m_Logger, "Certificate::GetSubjectCommonName() : " + m_strErrorMsg);
                throw eX;
            }

            LogHelper.Debug(m_Logger, "Certificate->End GetSubjectCommonName");
            return strRetVal;
        }
        public uint GetRawDataLength()
        {
            LogHelper.Debug(m_Logger, "Certificate->Begin GetRawDataLength");
            uint uiRetVal = 0;

            try
            {
                // Check the prerequisites
                if (m_X509Cert2 == null)
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached (cert. obj. == NULL)");

                // Length in bytes of the encoded certificate; an array length is never negative,
                // so the cast to uint keeps the value.
                uiRetVal = (uint)m_X509Cert2.RawData.Length;

                // Set the error stuff
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";
            }
            catch (CertMngtException cmEx)
            {
                m_enError = cmEx.ErrorType;
                m_strErrorMsg = cmEx.Message;

                LogHelper.Error(m_Logger, "Certificate::GetRawDataLength() : " + m_strErrorMsg);
                throw cmEx;
            }
            catch (Exception eX)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = eX.Message;

                LogHelper.Error(m_Logger, "Certificate::GetRawDataLength() : " + m_strErrorMsg);
                throw eX;
            }

            LogHelper.Debug(m_Logger, "Certificate->End GetRawDataLength");
            return uiRetVal;
        }
        public byte[] GetRawData()
        {
            LogHelper.Debug(m_Logger, "Certificate->Begin GetRawData");
            byte[] uiRetVal = new byte[0];

            try
            {
                // Check the prerequisites
                if (m_X509Cert2 == null)
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached (cert. obj. == NULL)");

                // The empty starting array never reaches the caller, because an unattached
                // instance throws before this point.
                uiRetVal = m_X509Cert2.RawData;

                // Set the error stuff
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";
            }
            catch (CertMngtException cmEx)
            {
                m_enError = cmEx.ErrorType;
                m_strErrorMsg = cmEx.Message;

                LogHelper.Error(m_Logger, "Certificate::GetRawData() : " + m_strErrorMsg);
                throw cmEx;
            }
            catch (Exception eX)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = eX.Message;

                LogHelper.Error(m_Logger, "Certificate::GetRawData() : " + m_strErrorMsg);
                throw eX;
            }

            LogHelper.Debug(m_Logger, "Certificate->End GetRawData");
            return uiRetVal;
        }
        public string GetCertificateString(bool bVerbos)
        {
            LogHelper.Debug(m_Logger, "Certificate->Begin GetCertificateString");
            string strRetVal = "";

            try
            {
                // Check the prerequisites
                if (m_X509Cert2 == null)
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached (cert. obj. == NULL)");

                // bVerbos selects between the platform's short and detailed text forms of the
                // certificate.
                strRetVal = m_X509Cert2.ToString(bVerbos);

                // Set the error stuff
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";
            }
            catch (CertMngtException cmEx)
            {
                m_enError = cmEx.ErrorType;
                m_strErrorMsg = cmEx.Message;

                LogHelper.Error(m_Logger, "Certificate::GetCertificateString() : " + m_strErrorMsg);
                throw cmEx;
            }
            catch (Exception eX)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = eX.Message;

                LogHelper.Error(m_Logger, "Certificate::GetCertificateString() : " + m_strErrorMsg);
                throw eX;
            }

            LogHelper.Debug(m_Logger, "Certificate->End GetCertificateString");
            return strRetVal;
        }
        public bool HasPrivateKey()
        {
            LogHelper.Debug(m_Logger, "Certificate->Begin HasPrivateKey");
            bool bRetVal = false;

            try
            {
                // Check the prerequisites
                if (m_X509Cert2 == null)
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached (cert. obj. == NULL)");

                // Reads the platform's HasPrivateKey flag; SetSecurityCredentials needs such a key
                // to be present.
                bRetVal = m_X509Cert2.HasPrivateKey;

                // Set the error stuff
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";
            }
            catch (CertMngtException cmEx)
            {
                m_enError = cmEx.ErrorType;
                m_strErrorMsg = cmEx.Message;

                LogHelper.Error(m_Logger, "Certificate::HasPrivateKey() : " + m_strErrorMsg);
                throw cmEx;
            }
            catch (Exception eX)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = eX.Message;

                LogHelper.Error(m_Logger, "Certificate::HasPrivateKey() : " + m_strErrorMsg);
                throw eX;
            }

            LogHelper.Debug(m_Logger, "Certificate->End HasPrivateKey");
            return bRetVal;
        }
        public bool IsValid()
        {
            LogHelper.Debug(m_Logger, "Certificate->Begin IsValid");
            bool bRetVal = false;

            try
            {
                // Check the prerequisites
                if (m_X509Cert2 == null)
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached (cert. obj. == NULL)");

                // Two preconditions in this order: a certificate must be attached, then an error
                // list must exist. Only after both checks does IsCertValid read the list, which it
                // could not do while the list is null.
                if (m_ValidErrList == null)
                    throw new CertMngtException(CertMngtErrorType.NotYetValidated, "The certificate is not yet validated");

                // True exactly when no validation errors were recorded; warnings play no part in
                // the answer.
                bRetVal = IsCertValid;

                // Set the error stuff
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";
            }
            catch (CertMngtException cmEx)
            {
                bRetVal = false;
                m_enError = cmEx.ErrorType;
                m_strErrorMsg = cmEx.Message;

                LogHelper.Error(m_Logger, "Certificate::IsValid() : " + m_strErrorMsg);
                throw cmEx;
            }
            catch (Exception eX)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = eX.Message;

                LogHelper.Error(m_Logger, "Certificate::IsValid() : " + m_strErrorMsg);
                throw eX;
            }

            LogHelper.Debug(m_Logger, "Certificate->End IsValid");
            return bRetVal;
        }
        /// <summary>
        /// Returns true when the current time is past threshold percent of the certificate's
        /// validity span and still before NotAfter. Only in that case is the number of whole
        /// remaining days filled in; otherwise it stays 0.
        /// </summary>
        public bool IsNowAfterThresholdInValidityPeriod(int threshold, out int remainingDaysBeforeEndOfPeriod)
        {
            LogHelper.Debug(m_Logger, "Certificate->Begin IsNowAfterThresholdInValidityPeriod");
            bool bRetVal = false;

            remainingDaysBeforeEndOfPeriod = 0;

            try
            {
                // Check the prerequisites
                if (m_X509Cert2 == null)
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached (cert. obj. == NULL)");

                // Only negative values are rejected. A threshold above 100 is accepted but can
                // never yield true, because the elapsed time would have to exceed the whole span
                // while now is still before NotAfter.
                if (threshold < 0)
                    throw new CertMngtException(CertMngtErrorType.OutOfRange, "The threshold(%) is < 0, it must be [0, 100]");

                // DateTime.Now is local time, matching NotBefore and NotAfter, which the platform
                // also reports in local time, so the differences below compare like with like.
                DateTime dtNow = DateTime.Now;

                double dlFrom_start = (dtNow - m_X509Cert2.NotBefore).TotalSeconds;
                double dlEnd_start = (m_X509Cert2.NotAfter - m_X509Cert2.NotBefore).TotalSeconds;

                // Example: NotBefore at day 0, NotAfter at day 100, threshold 80, now at day 90.
                // Elapsed is 90 days and 80 percent of the span is 80 days, so the result is true
                // and 10 remaining days are reported; at day 70 the result is false. With
                // threshold 0 any moment inside the window qualifies. Before NotBefore the elapsed
                // time is negative and the result is false.
                bRetVal = (DateTime.Compare(dtNow, m_X509Cert2.NotAfter) < 0) && (dlFrom_start > (threshold * dlEnd_start / 100));
                if (bRetVal)
                {
                    // The cast truncates, so 9.7 days left is reported as 9, and less than a full
                    // day as 0 even though the result is true.
                    remainingDaysBeforeEndOfPeriod = (int)(m_X509Cert2.NotAfter - dtNow).TotalDays;
                }

                // Set the error stuff
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";
            }
            catch (CertMngtException cmEx)
            {
                bRetVal = false;
                m_enError = cmEx.ErrorType;
                m_strErrorMsg = cmEx.Message;

                LogHelper.Error(m_Logger, "Certificate::IsNowAfterThresholdInValidityPeriod() : " + m_strErrorMsg);
                throw cmEx;
            }
            catch (Exception eX)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = eX.Message;

                LogHelper.Error(m_Logger, "Certificate::IsNowAfterThresholdInValidityPeriod() : " + m_strErrorMsg);
                throw eX;
            }

            LogHelper.Debug(m_Logger, "Certificate->End IsNowAfterThresholdInValidityPeriod");
            return bRetVal;
        }

        /// <summary>
        /// Returns the shared static code, which may have been set by a call on a different
        /// instance.
        /// </summary>
        public CertMngtErrorType GetLastError()
        {
            return m_enError;
        }
        public string GetErrorMessage()
        {
            return m_strErrorMsg;
        }
        /// <summary>
        /// Needs validation results only, not an attached certificate; throws NotYetValidated while
        /// the list is null.
        /// </summary>
        public int GetValidationErrCount()
        {
            LogHelper.Debug(m_Logger, "Certificate->Begin GetValidationErrorsCount");
            int iRetVal = 0;

            try
            {
                // Check the prerequisites
                if (m_ValidErrList == null)
                    throw new CertMngtException(CertMngtErrorType.NotYetValidated, "The certificate is not yet validated");

                iRetVal = m_ValidErrList.Count;

                // Set the error stuff
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";
            }
            catch (CertMngtException cmEx)
            {
                m_enError = cmEx.ErrorType;
                m_strErrorMsg = cmEx.Message;

                LogHelper.Error(m_Logger, "Certificate::GetValidationErrorsCount() : " + m_strErrorMsg);
                throw cmEx;
            }
            catch (Exception eX)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = eX.Message;

                LogHelper.Error(m_Logger, "Certificate::GetValidationErrorsCount() : " + m_strErrorMsg);
                throw;
            }

            LogHelper.Debug(m_Logger, "Certificate->End GetValidationErrorsCount");
            return iRetVal;
        }
        /// <summary>
        /// The index must lie in 0 to count minus 1. Any other value, negative included, makes the
        /// list indexer throw ArgumentOutOfRangeException, which is recorded as OutOfRange and
        /// rethrown.
        /// </summary>
        public void GetValidationErrByInd(int iInd, out ValidationError stValidErr)
        {
            LogHelper.Debug(m_Logger, "Certificate->Begin GetValidationErrByInd");

            stValidErr = new ValidationError();
            try
            {
                // Check the prerequisites
                if (m_ValidErrList == null)
                    throw new CertMngtException(CertMngtErrorType.NotYetValidated, "The certificate is not yet validated");

                // Copies both fields into the caller's struct rather than handing out the stored
                // element.
                stValidErr.m_ValidStatus = m_ValidErrList[iInd].m_ValidStatus;
                stValidErr.m_strValidMsg = m_ValidErrList[iInd].m_strValidMsg;

                // Set the error stuff
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";
            }
            catch (ArgumentOutOfRangeException aEx)
            {
                m_enError = CertMngtErrorType.OutOfRange;
                m_strErrorMsg = aEx.Message;

                LogHelper.Error(m_Logger, "Certificate::GetValidationErrByInd() : " + m_strErrorMsg);
                throw aEx;
            }
            catch (CertMngtException cmEx)
            {
                m_enError = cmEx.ErrorType;
                m_strErrorMsg = cmEx.Message;

                LogHelper.Error(m_Logger, "Certificate::GetValidationErrByInd() : " + m_strErrorMsg);
                throw cmEx;
            }
            catch (Exception eX)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = eX.Message;

                LogHelper.Error(m_Logger, "Certificate::GetValidationErrByInd() : " + m_strErrorMsg);
                throw;
            }

            LogHelper.Debug(m_Logger, "Certificate->End GetValidationErrByInd");
        }
        public ValidationError GetValidationErrByInd(int iInd)
        {
            LogHelper.Debug(m_Logger, "Certificate->Begin GetValidationErrByInd");

            // The local is never constructed. Assigning both fields below is what makes it
            // definitely assigned, so ValidationError must be a struct whose instance fields are
            // exactly these two.
            ValidationError stValidErr;
            try
            {
                // Check the prerequisites
                if (m_ValidErrList == null)
                    throw new CertMngtException(CertMngtErrorType.NotYetValidated, "The certificate is not yet validated");

                stValidErr.m_ValidStatus = m_ValidErrList[iInd].m_ValidStatus;
                stValidErr.m_strValidMsg = m_ValidErrList[iInd].m_strValidMsg;

                // Set the error stuff
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";
            }
            catch (ArgumentOutOfRangeException aEx)
            {
                m_enError = CertMngtErrorType.OutOfRange;
                m_strErrorMsg = aEx.Message;

                LogHelper.Error(m_Logger, "Certificate::GetValidationErrByInd() : " + m_strErrorMsg);
                throw aEx;
            }
            catch (CertMngtException cmEx)
            {
                m_enError = cmEx.ErrorType;
                m_strErrorMsg = cmEx.Message;

                LogHelper.Error(m_Logger, "Certificate::GetValidationErrByInd() : " + m_strErrorMsg);
                throw cmEx;
            }
            catch (Exception eX)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = eX.Message;

                LogHelper.Error(m_Logger, "Certificate::GetValidationErrByInd() : " + m_strErrorMsg);
                throw;
            }

            LogHelper.Debug(m_Logger, "Certificate->End GetValidationErrByInd");
            return stValidErr;
        }
        /// <summary>
        /// Appends one error and creates the list on the first call, so a single call moves the
        /// instance from not-validated to invalid. Duplicates are not filtered. Unlike the list
        /// getters, it requires an attached certificate.
        /// </summary>
        public void SetValidationError(ValidationError stValidErr)
        {
            LogHelper.Debug(m_Logger, "Certificate->Begin SetValidationError");

            try
            {
                // Check the prerequisites
                if (m_X509Cert2 == null)
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached (cert. obj. == NULL)");

                if (m_ValidErrList == null)
                    m_ValidErrList = new List<ValidationError>();

                m_ValidErrList.Add(stValidErr);

                // Set the error stuff
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";
            }
            catch (CertMngtException cmEx)
            {
                m_enError = cmEx.ErrorType;
                m_strErrorMsg = cmEx.Message;

                LogHelper.Error(m_Logger, "Certificate::SetValidationError() : " + m_strErrorMsg);
                throw cmEx;
            }
            catch (Exception eX)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = eX.Message;

                LogHelper.Error(m_Logger, "Certificate::SetValidationError() : " + m_strErrorMsg);
                throw;
            }

            LogHelper.Debug(m_Logger, "Certificate->End SetValidationError");
        }
        /// <summary>
        /// Same rule as the error count: it throws NotYetValidated until the ValidationWarnings
        /// setter has supplied a list.
        /// </summary>
        public int GetValidationWarnCount()
        {
            LogHelper.Debug(m_Logger, "Certificate->Begin GetValidationWarnCount");
            int iRetVal = 0;

            try
            {
                // Check the prerequisites
                if (m_ValidWarnList == null)
                    throw new CertMngtException(CertMngtErrorType.NotYetValidated, "The certificate is not yet validated");

                iRetVal = m_ValidWarnList.Count;

                // Set the error stuff
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";
            }
            catch (CertMngtException cmEx)
            {
                m_enError = cmEx.ErrorType;
                m_strErrorMsg = cmEx.Message;

                LogHelper.Error(m_Logger, "Certificate::GetValidationWarnCount() : " + m_strErrorMsg);
                throw cmEx;
            }
            catch (Exception eX)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = eX.Message;

                LogHelper.Error(m_Logger, "Certificate::GetValidationWarnCount() : " + m_strErrorMsg);
                throw;
            }

            LogHelper.Debug(m_Logger, "Certificate->End GetValidationWarnCount");
            return iRetVal;
        }
        public void GetValidationWarnByInd(int iInd, out ValidationWarning stValidWarn)
        {
            LogHelper.Debug(m_Logger, "Certificate->Begin GetValidationWarnByInd");

            stValidWarn = new ValidationWarning();
            try
            {
                // Check the prerequisites
                if (m_ValidWarnList == null)
                    throw new CertMngtException(CertMngtErrorType.NotYetValidated, "The certificate is not yet validated");

                // Copies all four fields of the stored warning, using the same index rule as
                // GetValidationErrByInd.
                stValidWarn.m_ValidStatus = m_ValidWarnList[iInd].m_ValidStatus;
                stValidWarn.m_Policy = m_ValidWarnList[iInd].m_Policy;
                stValidWarn.mi_PolicyValue = m_ValidWarnList[iInd].mi_PolicyValue;
                stValidWarn.m_strValidMsg = m_ValidWarnList[iInd].m_strValidMsg;

                // Set the error stuff
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";
            }
            catch (ArgumentOutOfRangeException aEx)
            {
                m_enError = CertMngtErrorType.OutOfRange;
                m_strErrorMsg = aEx.Message;

                LogHelper.Error(m_Logger, "Certificate::GetValidationWarnByInd() : " + m_strErrorMsg);
                throw aEx;
            }
            catch (CertMngtException cmEx)
            {
                m_enError = cmEx.ErrorType;
                m_strErrorMsg = cmEx.Message;

                LogHelper.Error(m_Logger, "Certificate::GetValidationWarnByInd() : " + m_strErrorMsg);
                throw cmEx;
            }
            catch (Exception eX)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = eX.Message;

                LogHelper.Error(m_Logger, "Certificate::GetValidationWarnByInd() : " + m_strErrorMsg);
                throw;
            }

            LogHelper.Debug(m_Logger, "Certificate->End GetValidationWarnByInd");
        }
        public ValidationWarning GetValidationWarnByInd(int iInd)
        {
            LogHelper.Debug(m_Logger, "Certificate->Begin GetValidationWarnByInd");

            // As with the error variant, the struct local becomes definitely assigned only because
            // all four of its fields are set below.
            ValidationWarning stValidWarn;
            try
            {
                // Check the prerequisites
                if (m_ValidWarnList == null)
                    throw new CertMngtException(CertMngtErrorType.NotYetValidated, "The certificate is not yet validated");

                stValidWarn.m_ValidStatus = m_ValidWarnList[iInd].m_ValidStatus;
                stValidWarn.m_Policy = m_ValidWarnList[iInd].m_Policy;
                stValidWarn.mi_PolicyValue = m_ValidWarnList[iInd].mi_PolicyValue;
                stValidWarn.m_strValidMsg = m_ValidWarnList[iInd].m_strValidMsg;

                // Set the error stuff
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";
            }
            catch (ArgumentOutOfRangeException aEx)
            {
                m_enError = CertMngtErrorType.OutOfRange;
                m_strErrorMsg = aEx.Message;

                LogHelper.Error(m_Logger, "Certificate::GetValidationWarnByInd() : " + m_strErrorMsg);
                throw aEx;
            }
            catch (CertMngtException cmEx)
            {
                m_enError = cmEx.ErrorType;
                m_strErrorMsg = cmEx.Message;

                LogHelper.Error(m_Logger, "Certificate::GetValidationWarnByInd() : " + m_strErrorMsg);
                throw cmEx;
            }
            catch (Exception eX)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = eX.Message;

                LogHelper.Error(m_Logger, "Certificate::GetValidationWarnByInd() : " + m_strErrorMsg);
                throw;
            }

            LogHelper.Debug(m_Logger, "Certificate->End GetValidationWarnByInd");
            return stValidWarn;
        }

        /// <summary>
        /// Writes a user name and password, optionally with host and port, to the certificate's RSA
        /// private key as a CNG property, but only when the configured crypto provider equals the
        /// single provider name tested below. For any other provider it logs and returns true
        /// without touching the key or the shared error state.
        /// </summary>
        public bool SetSecurityCredentials(string strUserName, string strPassword, string strIpAddr = "" , string strPort ="")
        {
            LogHelper.Debug(m_Logger, "Certificate->Begin SetSecurityCredentials");
            bool bRetVal = false;

            /**Check crypto provider is the TPM Storage Provider**/
            if (CertMngtConfig.GetInstance.CryptoProvider == "Zallanex TPM Storage Provider")
            {
                try
                {
                    // Check the prerequisites
                    if (m_X509Cert2 == null)
                        throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached (cert. obj. == NULL)");

                    /*Build Security Credential*/
                    string scredential = strUserName + ":" + strPassword;
                    // Host and port are appended only when both are non-empty. Example: user "u",
                    // password "p", host "h", port "1" gives "u:p:h:1", while an empty port gives
                    // just "u:p".
                    if(!String.IsNullOrEmpty(strIpAddr) && !String.IsNullOrEmpty(strPort))
                        scredential += ":" + strIpAddr + ":" + strPort;
                    // Encoding.Unicode is UTF-16 little-endian, so "u:p" takes 6 bytes; the count
                    // is taken first so the buffer fits exactly.
                    int byteCount = System.Text.Encoding.Unicode.GetByteCount(scredential);
                    byte[] SecurityCredentialvalue = new byte[byteCount];
                    System.Text.Encoding.Unicode.GetBytes(scredential, 0, scredential.Length, SecurityCredentialvalue, 0);

                    // The key must be CNG-backed: any other RSA implementation fails the cast with
                    // InvalidCastException, which is recorded as ExceptionThrown. A certificate
                    // with no RSA private key yields null and is reported as CertPrivateKeyError.
                    RSACng RSACng_Obj = (RSACng)m_X509Cert2.GetRSAPrivateKey();
                    if(null != RSACng_Obj)
                    {
                        // The credential bytes are set first, then the second named property is
                        // set with no value; both names are passed to the key's provider as they
                        // are.
                        RSACng_Obj.Key.SetProperty(new CngProperty("SecurityCredential", SecurityCredentialvalue, CngPropertyOptions.None));
                        RSACng_Obj.Key.SetProperty(new CngProperty("IncrementKeyUsage", null, CngPropertyOptions.None));
                    }
                    else
                        throw new CertMngtException(CertMngtErrorType.CertPrivateKeyError, "Certificate does not have a private key");
                    
                    bRetVal = true;

                    // Set the error stuff
                    m_enError = CertMngtErrorType.NoError;
                    m_strErrorMsg = "No Error";
                }
                catch (CertMngtException cmEx)
                {
                    m_enError = cmEx.ErrorType;
                    m_strErrorMsg = cmEx.Message;

                    LogHelper.Error(m_Logger, "Certificate::SetSecurityCredentials() : " + m_strErrorMsg);
                    throw cmEx;
                }
                catch (Exception eX)
                {
                    m_enError = CertMngtErrorType.ExceptionThrown;
                    m_strErrorMsg = eX.Message;

                    LogHelper.Error(m_Logger, "Certificate::SetSecurityCredentials() : " + m_strErrorMsg);
                    throw;
                }

                LogHelper.Debug(m_Logger, "Certificate->End SetSecurityCredentials");
            }
            else
            {
                // Logged at Error level even though the call counts as a success; the error code
                // and message keep whatever an earlier call left.
                LogHelper.Error(m_Logger, "Certificate::SetSecurityCredentials() : SecurityCredentail not supported  for default providers so ignoring");
                return true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Returns null, not an empty list, when no extension's OID matches
        /// Constants.SubjectAlternativeNames. Otherwise only the first matching extension is
        /// parsed.
        /// </summary>
        public ISubjectAltNameList GetSubjectAlternativeNames()
        {
            LogHelper.Debug(m_Logger, "Certificate->Begin GetSubjectAlternativeNames");
            SubjectAltNameList retSAN = null;

            try
            {
                // Check the prerequisites
                if (m_X509Cert2 == null)
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached (cert. obj. == NULL)");

                X509ExtensionCollection xtCol = m_X509Cert2.Extensions;
                X509ExtensionEnumerator xtEnum = xtCol.GetEnumerator();
                while (xtEnum.MoveNext())
                {
                    X509Extension xt = xtEnum.Current;
                    if (xt.Oid.Value == Constants.SubjectAlternativeNames.Value)
                    {
                        // Format(true) renders the extension as multi-line text, one name per
                        // line, which GetSANValues parses back into typed entries.
                        retSAN = GetSANValues(xt.Format(true));
                        break;
                    }
                }
                // Set the error stuff
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";
            }
            catch (CertMngtException cmEx)
            {
                m_enError = cmEx.ErrorType;
                m_strErrorMsg = cmEx.Message;

                LogHelper.Error(m_Logger, "Certificate::GetSubjectAlternativeNames() : " + m_strErrorMsg);
                throw cmEx;
            }
            catch (Exception eX)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = eX.Message;

                LogHelper.Error(m_Logger, "Certificate::GetSubjectAlternativeNames() : " + m_strErrorMsg);
                throw eX;
            }

            LogHelper.Debug(m_Logger, "Certificate->End GetSubjectAlternativeNames");
            return retSAN;
        }
        /// <summary>
        /// Turns lines of the form label=value into a SubjectAltNameList; a null or empty input
        /// gives an empty list.
        /// </summary>
        public SubjectAltNameList GetSANValues(string strSANList)
        {
            LogHelper.Debug(m_Logger, "CertificateParamHelper->Begin GetSANValues");

            SubjectAltNameList retObj = new SubjectAltNameList();
            // Any exception while parsing is swallowed by the empty catch below, so the returned
            // list holds only the entries added before the failing line.
            try
            {
                if (strSANList == null || strSANList.Length == 0)
                    return retObj;

                // Splits on all three line-ending styles; empty lines then fall through as unknown
                // and are skipped.
                string[] split = strSANList.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);

                foreach (var item in split)
                {
                    // Classification ignores case, and order matters: the first keyword found
                    // anywhere in the line wins, so a line containing DNS is a DnsName even if it
                    // also contains URL. The IP test requires a space on one side of the two
                    // letters.
                    SanType stype = SanType.UnKnown;
                    if (item.ToUpper().IndexOf("DNS") >= 0)
                    {
                        stype = SanType.DnsName;
                    }
                    else if (item.ToUpper().IndexOf("RFC822") >= 0)
                    {
                        stype = SanType.EmailAddress;
                    }
                    else if ((item.ToUpper().IndexOf(" IP") >= 0) || (item.ToUpper().IndexOf("IP ") >= 0))
                    {
                        stype = SanType.IpAddress;
                    }
                    else if (item.ToUpper().IndexOf("URL") >= 0)
                    {
                        stype = SanType.Uri;
                    }
                    else if (item.ToUpper().IndexOf("PRINCIPAL") >= 0)
                    {
                        stype = SanType.UserPrincipalName;
                    }

                    if (SanType.UnKnown == stype)
                    {
                        continue; //Skip
                    }

                    var i = item;
                    // The value is the trimmed text between the first '=' and any second one. For
                    // example, "DNS Name=a.b" yields DnsName "a.b". A classified line with no '='
                    // makes arr[1] throw IndexOutOfRangeException.
                    string[] arr = i.Split('=');
                    string val = arr[1].Trim();

                    // Each case makes the same call with its own type. The default branch cannot
                    // be reached, because unknown lines were skipped above.
                    switch (stype)
                    {
                        case SanType.DnsName:
                            {
                                retObj.AddSubjectAlternativeName(SanType.DnsName, val);
                            }
                            break;
                        case SanType.EmailAddress:
                            {
                                retObj.AddSubjectAlternativeName(SanType.EmailAddress, val);
                            }
                            break;
                        case SanType.IpAddress:
                            {
                                retObj.AddSubjectAlternativeName(SanType.IpAddress, val);
                            }
                            break;
                        case SanType.Uri:
                            {
                                retObj.AddSubjectAlternativeName(SanType.Uri, val);
                            }
                            break;
                        case SanType.UserPrincipalName:
                            {
                                retObj.AddSubjectAlternativeName(SanType.UserPrincipalName, val);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            catch { }

            LogHelper.Debug(m_Logger, "CertificateParamHelper->End GetSANValues");
            return retObj;
        }

        #endregion

        #region properties  

        /// <summary>
        /// Direct access to the wrapped reference: setting it skips logging and error-state
        /// updates, and AttachCertificate(ICertificate) reads it from the other instance.
        /// </summary>
        public X509Certificate2 X509CertObj
        {
            get { return m_X509Cert2; }
            set { m_X509Cert2 = value; }
        }
        /// <summary>
        /// Property form of GetLastError, reading the same static code; GetErrorMsg below likewise
        /// mirrors GetErrorMessage.
        /// </summary>
        public CertMngtErrorType GetErrorType
        {
            get { return m_enError; }
        }
        public string GetErrorMsg
        {
            get { return m_strErrorMsg; }
        }
        /// <summary>
        /// Lets outside code read or install the whole error list. Setting null returns the
        /// instance to the not-validated state, and an empty list marks it validated without
        /// errors.
        /// </summary>
        public List<ValidationError> ValidationErrors
        {
            get { return m_ValidErrList; }
            set { m_ValidErrList = value; }
        }

        /// <summary>
        /// The only way in this class to supply warnings; the same null-means-not-validated rule
        /// applies.
        /// </summary>
        public List<ValidationWarning> ValidationWarnings
        {
            get { return m_ValidWarnList; }
            set { m_ValidWarnList = value; }
        }

        /// <summary>
        /// Reading this while the error list is null throws NullReferenceException; IsValid checks
        /// for that before reading it.
        /// </summary>
        public bool IsCertValid
        {
            get { return (0 == m_ValidErrList.Count); }
        }

        #endregion
    }
}
