/*
 * Checks X.509 certificates against local-machine certificate stores, a fixed subject organization
 * and organizational unit, key usage and basic constraints, and, for server certificates, the
 * address the caller connected to. Each check appends ValidationError entries to the current
 * Certificate's lists, and the Certificate's IsCertValid gives the overall verdict. The caller-set
 * policy table then decides in IsAcceptable which expiration and revocation errors are downgraded
 * to warnings. Every public method records the last error type and message in instance fields and
 * rethrows most exceptions. The two store-based validators are static and are built lazily, so all
 * instances share them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using SE.CS.PKI.Common;
using SE.CS.PKI.Services;
using System.Net;


namespace SecurityServices
{
    /// <summary>
    /// Each instance holds its own policy table, last-error state and the certificate under check.
    /// The two lazily built validators are static and shared by every instance.
    /// </summary>
    public class CertificateValidator : ICertificateValidator
    {
        /// <summary>
        /// Returns the error list of the certificate checked last, or null before any certificate
        /// has been checked or after a failed validation cleared the list.
        /// </summary>
        public List<ValidationError> ValidationResult
        {
            get { return (m_CurrCert != null) ? m_CurrCert.ValidationErrors : null; }
        }

        /// <summary>
        /// Returns the warning list of the certificate checked last. IsAcceptable and
        /// CheckServerIdentity append downgraded or informational entries to it.
        /// </summary>
        public List<ValidationWarning> ValidationWarning
        {
            get { return (m_CurrCert != null) ? m_CurrCert.ValidationWarnings : null; }
        }

        /// <summary>
        /// Returns the same value as GetLastError. It describes the most recent public call, not
        /// the certificate.
        /// </summary>
        public CertMngtErrorType GetErrorType
        {
            get { return m_enError; }
        }

        public string GetErrorMsg
        {
            get { return m_strErrorMsg; }
        }

        private static readonly log4net.ILog m_Logger = log4net.LogManager.GetLogger(typeof(CertificateValidator)); // log4net
        /// <summary>
        /// Each public method sets the last-call status to NoError on success. On failure it sets
        /// the exception's error type, or ExceptionThrown for other exceptions, and stores the
        /// exception message alongside.
        /// </summary>
        private CertMngtErrorType m_enError = CertMngtErrorType.NoError;
        private string m_strErrorMsg = "No error";
        /// <summary>
        /// Maps every ValidationPolicy value, boxed as a key, to a uint. EnableRevocation equal to
        /// 1 turns on revocation checks. Enforce entries equal to 0 let IsAcceptable turn the
        /// matching error into a warning.
        /// </summary>
        private Hashtable m_ValidPolicyList = new Hashtable();
        /// <summary>
        /// The helper checks read this field and append to its lists, so each validating method
        /// must assign it and create fresh lists before calling any helper. After a call it still
        /// refers to the last certificate handled.
        /// </summary>
        private Certificate m_CurrCert = null;

        /// <summary>
        /// Static, so every CertificateValidator instance reuses the same two engine validators
        /// once CreateValidators has built them.
        /// </summary>
        private static SE.CS.PKI.Services.CertificateValidator m_CASignedValidator = null;
        private static SE.CS.PKI.Services.CertificateValidator m_SelfSignedValidator = null;

        /// <summary>
        /// Seeds every defined policy with 0, so lookups of defined values always find an entry.
        /// With the defaults, revocation checking is off and IsAcceptable may downgrade expiration
        /// and revocation errors.
        /// </summary>
        public CertificateValidator()
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->Begin ctor");

            // Init validation policy
            foreach (Object enm in Enum.GetValues(typeof(ValidationPolicy)))
                m_ValidPolicyList.Add(enm, (uint)  0);
            
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->End ctor");
        }

        /// <summary>
        /// Builds the shared validator used for certificates that report themselves as CA-signed.
        /// It searches the local machine My store and uses the local machine Disallowed store.
        /// </summary>
        private void CreateCASignedValidator()
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->Begin CreateCASignedValidator");
           // Create a new Certificate validation template to test certs in My store 
           // against.
            CertificateValidationTemplate template = new CertificateValidationTemplate();
            // With this policy, a chain that ends at an authority missing from the stores is not
            // rejected on that ground alone by the engine.
            template.X509VerificationPolicy = X509VerificationPolicy.AllowUnknownCertificateAuthority;
            // Uses the same key-usage template that IsValidKeyUsage later checks for certificates
            // that are not self-signed.
            template.ExpectedKeyUsage = CertificateParamHelper.CSRKeyUsageExt;

            // Create stores for validator
            WindowsCertificateStore trustedCASStore =
                new WindowsCertificateStore(StoreName.My, StoreLocation.LocalMachine);

            // The My store also serves as the revocation-check store for CA-signed certificates.
            WindowsCertificateStore revocCheckStore =
                             new WindowsCertificateStore(StoreName.My, StoreLocation.LocalMachine);

            WindowsCertificateStore userDisallowedStore = new WindowsCertificateStore(StoreName.Disallowed,
                                                             StoreLocation.LocalMachine);

            // The constructor receives the stores as trusted CAs, disallowed, then revocation
            // store, in that argument order.
            CertificateValidatorSettings certValidatorSettings = new CertificateValidatorSettings(
				    trustedCASStore,
				    userDisallowedStore,
				    revocCheckStore);

            // Revocation is off when the validator is created. Every CA-signed validation
            // overwrites this flag from the EnableRevocation policy before it calls Validate.
            certValidatorSettings.EnableRevocationCheck = false;

            // Create a Certificate validator utilizing all these settings.
            m_CASignedValidator = new SE.CS.PKI.Services.CertificateValidator(certValidatorSettings, template);
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->End CreateCASignedValidator");
        }

        /// <summary>
        /// Builds the shared validator for certificates that are not CA-signed. It expects the
        /// self-signed basic-constraints and key-usage templates and allows self-signed
        /// certificates.
        /// </summary>
        private void CreateSelfSignedValidator()
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->Begin CreateSelfSignedValidator");

            // Create a new Certificate validation template
            CertificateValidationTemplate template = new CertificateValidationTemplate();
            template.ExpectedBasicConstraints = CertificateParamHelper.SelfSignedBasicConstrExt;
            template.ExpectedKeyUsage = CertificateParamHelper.SelfSignedKeyUsageExt;
            // Without this flag, the engine would reject any certificate whose issuer is itself.
            template.AllowSelfSignedCertificates = true;

            WindowsCertificateStore trustedStore =
                    new WindowsCertificateStore(StoreName.My, StoreLocation.LocalMachine);

            WindowsCertificateStore revocCheckStore =
                             new WindowsCertificateStore(StoreName.TrustedPeople, StoreLocation.LocalMachine);

            WindowsCertificateStore userDisallowedStore = new WindowsCertificateStore(StoreName.Disallowed,
                                                    StoreLocation.LocalMachine);

            CertificateValidatorSettings certValidatorSettings = new CertificateValidatorSettings(
                    revocCheckStore,
                    userDisallowedStore,
                    trustedStore);

            // Nothing in this class changes this flag later, so self-signed certificates are never
            // checked for revocation through this validator.
            certValidatorSettings.EnableRevocationCheck = false;

            m_SelfSignedValidator = new SE.CS.PKI.Services.CertificateValidator(certValidatorSettings, template);

            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->End CreateSelfSignedValidator");

        }

        /// <summary>
        /// Builds only the validators that are still null. Later calls, from this or any other
        /// instance, reuse the existing ones.
        /// </summary>
        private void CreateValidators()
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->Begin CreateValidators");
            if (m_CASignedValidator == null)
                CreateCASignedValidator();

            if (m_SelfSignedValidator == null)
                CreateSelfSignedValidator();

            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->End CreateValidators");
        }

        // Validation related methods *********************************************************************//
        public void SetValidationPolicy(ValidationPolicy enValidPolicy, uint uiPolicyVal)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->Begin SetValidationPolicy");

            try
            {
                // The Hashtable indexer overwrites an existing key or adds a new one, so setting a
                // policy never throws a duplicate-key error.
                m_ValidPolicyList[enValidPolicy] = uiPolicyVal;
            }
            catch (Exception ex)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                Log4NetHelper.LogHelper.Error(m_Logger,
                            "CertificateValidator::SetValidationPolicy() : " + m_strErrorMsg);

                throw;
            }

            // The success status is recorded only after the store succeeds. A failure leaves
            // ExceptionThrown in place and rethrows.
            m_enError = CertMngtErrorType.NoError;
            m_strErrorMsg = "No error";

            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->End SetValidationPolicy");
        }

        /// <summary>
        /// Reads back a policy value that the constructor or SetValidationPolicy stored.
        /// </summary>
        public uint GetValidationPolicy(ValidationPolicy enValidPolicy)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->Begin GetValidationPolicy");

            uint uiReturn = 0;
            try
            {
                // Unboxes the stored value. A key that is absent yields null, the uint cast then
                // throws, and the catch records ExceptionThrown and rethrows.
                uiReturn = (uint)(m_ValidPolicyList[enValidPolicy]);
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No error";
            }
            catch (Exception ex)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                Log4NetHelper.LogHelper.Error(m_Logger,
                            "CertificateValidator::GetValidationPolicy() : " + m_strErrorMsg);

                throw;
            }

            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->End GetValidationPolicy");
            return uiReturn;
        }

        /// <summary>
        /// Runs the full check of a certificate and returns its IsCertValid verdict. A non-empty
        /// server address switches to ValidateServerCert, which applies a different set of checks.
        /// </summary>
        public bool Validate(string strSrvAddr, ICertificate pICert)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->Begin Validate");

            bool bReturn = false;
            try
            {
                CreateValidators();
                // A null argument casts to null and is reported as EmptyOrNull. An ICertificate of
                // another concrete type makes the cast throw, and the general catch handles it.
                m_CurrCert = (Certificate)pICert;
                if (m_CurrCert == null)
                    throw (new CertMngtException(CertMngtErrorType.EmptyOrNull, "ICertificate object is NULL"));

                if (!m_CurrCert.IsCertificateAttached())
                    throw (new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached to ICertificate"));

                // If the caller is at server site then performs IP addr validatio too
                if (! String.IsNullOrEmpty(strSrvAddr))
                    return ValidateServerCert(strSrvAddr, pICert);

                CertificateValidationResult validRes = null;
                if (m_CurrCert.IsCertCASigned())
                {
                    // Set the expected certificate revocation param
                    bool bEnfRevoc = (GetValidationPolicy(ValidationPolicy.EnableRevocation) == 1);
                    m_CASignedValidator.CertificateValidatorSettings.EnableRevocationCheck = bEnfRevoc;
                    // Validate certificate
                    validRes = m_CASignedValidator.Validate(m_CurrCert.X509CertObj, null, null);
                }
                else
                    // Validate certificate
                    validRes = m_SelfSignedValidator.Validate(m_CurrCert.X509CertObj, null, null);
                
                // Initialize validation details to Certificate object
                m_CurrCert.ValidationErrors = new List<ValidationError>();
                m_CurrCert.ValidationWarnings = new List<ValidationWarning>();

                // The common checks run first. ValidateCASigned or ValidateSelfSigned then adds
                // chain, revocation or issuer-name errors to the same list.
                ValidateCommonPart(validRes);

                if (m_CurrCert.IsCertCASigned())
                    ValidateCASigned(validRes);
                else
                    ValidateSelfSigned(validRes);

                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No error";

                bReturn = m_CurrCert.IsCertValid;
            }
            catch (CertMngtException cme)
            {
                // Clearing the error list marks the certificate as not validated, so a later
                // IsAcceptable call on it throws NotYetValidated.
                if (m_CurrCert != null)
                    m_CurrCert.ValidationErrors = null;

                m_enError = cme.ErrorType;
                m_strErrorMsg = cme.Message;
                Log4NetHelper.LogHelper.Error(m_Logger,
                            "CertificateValidator::Validate() : " + m_strErrorMsg);

                throw cme;
            }
            catch (Exception ex)
            {
                if (m_CurrCert != null)
                    m_CurrCert.ValidationErrors = null;

                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                Log4NetHelper.LogHelper.Error(m_Logger,
                            "CertificateValidator::Validate() : " + m_strErrorMsg);

                throw;
            }

            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->End Validate");

            // If not valid then logs validation errors
            if (!bReturn)
            {
                Log4NetHelper.LogHelper.Debug(m_Logger, "Validation error(s) count = " + m_CurrCert.ValidationErrors.Count.ToString());
                string strTemp = "Validation error(s) => ";
                for (int i = 0; i < m_CurrCert.ValidationErrors.Count; i++)
                {
                    strTemp += m_CurrCert.ValidationErrors[i].m_ValidStatus.ToString();
                    if (i < m_CurrCert.ValidationErrors.Count - 1)
                        strTemp += ",";
                }

                Log4NetHelper.LogHelper.Debug(m_Logger, strTemp);
            }

            return bReturn;
        }

        /// <summary>
        /// Same flow as Validate without a server address, except that the thumbprint lookup in the
        /// My and TrustedPeople stores is skipped. It does not log the error statuses when the
        /// result is false.
        /// </summary>
        public bool ValidateByIgnoringCertStore(ICertificate pICert)
        {   
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->Begin ValidateByIgnoringCertStore");

            bool bReturn = false;
            try
            {
                CreateValidators();
                m_CurrCert = (Certificate)pICert;
                if (m_CurrCert == null)
                    throw (new CertMngtException(CertMngtErrorType.EmptyOrNull, "ICertificate object is NULL"));

                if (!m_CurrCert.IsCertificateAttached())
                    throw (new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached to ICertificate"));

                CertificateValidationResult validRes = null;
                if (m_CurrCert.IsCertCASigned())
                {
                    // Set the expected certificate revocation param
                    bool bEnfRevoc = (GetValidationPolicy(ValidationPolicy.EnableRevocation) == 1);
                    m_CASignedValidator.CertificateValidatorSettings.EnableRevocationCheck = bEnfRevoc;
                    // Validate certificate
                    validRes = m_CASignedValidator.Validate(m_CurrCert.X509CertObj, null, null);
                }
                else
                    // Validate certificate
                    validRes = m_SelfSignedValidator.Validate(m_CurrCert.X509CertObj, null, null);

                // Initialize validation details to Certificate object
                m_CurrCert.ValidationErrors = new List<ValidationError>();
                m_CurrCert.ValidationWarnings = new List<ValidationWarning>();

                // Passing false skips IsInTrustedStore entirely, so a certificate missing from
                // both stores gets no NotInTrustedStore error. The time, signature, key-usage,
                // constraints and organization checks still run.
                ValidateCommonPart(validRes, false);

                if (m_CurrCert.IsCertCASigned())
                    ValidateCASigned(validRes);
                else
                    ValidateSelfSigned(validRes);

                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No error";

                bReturn = m_CurrCert.IsCertValid;
            }
            catch (CertMngtException cme)
            {
                if (m_CurrCert != null)
                    m_CurrCert.ValidationErrors = null;

                m_enError = cme.ErrorType;
                m_strErrorMsg = cme.Message;
                Log4NetHelper.LogHelper.Error(m_Logger,
                            "CertificateValidator::ValidateByIgnoringCertStore() : " + m_strErrorMsg);

                throw cme;
            }
            catch (Exception ex)
            {
                if (m_CurrCert != null)
                    m_CurrCert.ValidationErrors = null;

                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                Log4NetHelper.LogHelper.Error(m_Logger,
                            "CertificateValidator::ValidateByIgnoringCertStore() : " + m_strErrorMsg);

                throw;
            }

            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->End ValidateByIgnoringCertStore");

            return bReturn;
        }

        /// <summary>
        /// Validates a bare X509Certificate2 and returns the resulting error list rather than a
        /// verdict. An empty list means no check added an error.
        /// </summary>
        public List<ValidationError> Validate(X509Certificate2 x509Cert2)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->Begin Validate");

            try
            {
                CreateValidators();

                if (x509Cert2 == null)
                    throw (new CertMngtException(CertMngtErrorType.EmptyOrNull, "X509Certificate2 object is NULL"));

                // Wraps the certificate in a new Certificate, so the results land on this wrapper,
                // which is reachable afterwards through ValidationResult and ValidationWarning.
                m_CurrCert = new Certificate(x509Cert2);
                if (m_CurrCert == null)
                    throw (new CertMngtException(CertMngtErrorType.EmptyOrNull, "Memory allocation error"));

                CertificateValidationResult validRes = null;
                if (m_CurrCert.IsCertCASigned())
                {
                    // Set the expected certificate revocation param
                    bool bEnfRevoc = (GetValidationPolicy(ValidationPolicy.EnableRevocation) == 1);
                    m_CASignedValidator.CertificateValidatorSettings.EnableRevocationCheck = bEnfRevoc;
                    // Validate certificate
                    validRes = m_CASignedValidator.Validate(x509Cert2, null, null);
                }
                else
                    // Validate certificate
                    validRes = m_SelfSignedValidator.Validate(x509Cert2, null, null);

                // Initialize validation details to Certificate object
                m_CurrCert.ValidationErrors = new List<ValidationError>();
                m_CurrCert.ValidationWarnings = new List<ValidationWarning>();

                // Perform common part of validation
                ValidateCommonPart(validRes);
                
                // Perform specific part of validation
                if (m_CurrCert.IsCertCASigned())
                    ValidateCASigned(validRes);
                else
                    ValidateSelfSigned(validRes);

                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No error";
            }
            catch (CertMngtException cme)
            {
                if (m_CurrCert != null)
                    m_CurrCert.ValidationErrors = null;

                m_enError = cme.ErrorType;
                m_strErrorMsg = cme.Message;
                Log4NetHelper.LogHelper.Debug(m_Logger,
                            "CertificateValidator::Validate() : " + m_strErrorMsg);
            }
            catch (Exception ex)
            {
                if (m_CurrCert != null)
                    m_CurrCert.ValidationErrors = null;

                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                Log4NetHelper.LogHelper.Error(m_Logger,
                            "CertificateValidator::Validate() : " + m_strErrorMsg);

                throw;
            }

            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->End Validate");

            // On success this is the list filled above. After a handled CertMngtException it is
            // null.
            return (m_CurrCert != null) ? m_CurrCert.ValidationErrors : null;
        }

        /// <summary>
        /// Decides whether a certificate that has already been validated may still be used. It
        /// applies the Enforce policies to its errors, which moves each pardoned error from the
        /// error list to the warning list.
        /// </summary>
        public bool IsAcceptable(ICertificate pICert)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->Begin IsAcceptable");

            bool bReturn = false;
            try
            {
                Certificate pCert = (Certificate)pICert;
                if (pCert == null)
                    throw (new CertMngtException(CertMngtErrorType.EmptyOrNull, "Certificate object is NULL"));

                if (!pCert.IsCertificateAttached())
                    throw (new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached to ICertificate"));

                // Both lists are created by the validating methods and cleared on their failure,
                // so a null list means no successful validation has happened yet.
                if (pCert.ValidationErrors == null || pCert.ValidationWarnings == null)
                    throw (new CertMngtException(CertMngtErrorType.NotYetValidated, "The certificate is not yet validated"));

                // An already valid certificate returns at once. The policy lists are not touched,
                // and the stored error state keeps its previous value.
                if (pCert.IsCertValid)
                    return true;

                // Self-signed certificates can only be pardoned for expiry. Others can also be
                // pardoned for a revoked or unknown revocation status.
                if (pCert.IsCertSelfSigned())
                    bReturn = IsSelfSignedAcceptable(pCert.ValidationErrors, pCert.ValidationWarnings);
                else
                    bReturn = IsCASignedAcceptable(pCert.ValidationErrors, pCert.ValidationWarnings);

               m_enError = CertMngtErrorType.NoError;
               m_strErrorMsg = "No error";
            }
            catch (CertMngtException cme)
            {
                bReturn = false;
                m_enError = cme.ErrorType;
                m_strErrorMsg = cme.Message;
                Log4NetHelper.LogHelper.Error(m_Logger,
                            "CertificateValidator::IsAcceptable() : " + m_strErrorMsg);

                throw cme;
            }
            catch (Exception ex)
            {
                bReturn = false;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                Log4NetHelper.LogHelper.Error(m_Logger,
                            "CertificateValidator::IsAcceptable() : " + m_strErrorMsg);

                throw;
            }

            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->End IsAcceptable");

            return bReturn;
        }

        /// <summary>
        /// Returns true only when the list holds a NotTimeValid error, the EnforceExpiration policy
        /// is 0, and no error of any other status is present.
        /// </summary>
        private bool IsSelfSignedAcceptable(List<ValidationError> errList, List<ValidationWarning> warnList)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->Begin IsSelfSignedAcceptable");

            bool bReturn = false;
            bool bOtherErrFlag = false;

            // Look into return results
            foreach (ValidationError vErr in errList)
            {
                // The scan runs before any removal. A single error of another status makes the
                // final result false even if the expiry error is pardoned below.
                if (vErr.m_ValidStatus != ValidationStatus.NotTimeValid)
                {
                    bOtherErrFlag = true;
                    break;
                }
            }

            // Check expiration
            int index = errList.FindIndex(x => x.m_ValidStatus == ValidationStatus.NotTimeValid);
            // Only the first NotTimeValid entry is inspected and moved. For example, errors
            // [NotTimeValid, NotTimeValid] with the policy at 0 leave one NotTimeValid entry in
            // the error list, yet the method still returns true.
            if (index != -1)
            {
                // Expiration flag is not set
                bReturn = ((uint)m_ValidPolicyList[ValidationPolicy.EnforceExpiration] == 0);
                if (bReturn)
                {
                    ValidationWarning vWarn;
                    vWarn.m_ValidStatus = errList[index].m_ValidStatus;
                    vWarn.m_Policy = ValidationPolicy.EnforceExpiration;
                    vWarn.mi_PolicyValue = (uint)m_ValidPolicyList[ValidationPolicy.EnforceExpiration];
                    vWarn.m_strValidMsg = errList[index].m_strValidMsg;
                    warnList.Add(vWarn);
                    // The error is moved even when another error will force false below, so the
                    // certificate's lists change whenever the expiration policy is 0.
                    errList.RemoveAt(index);
                }
            }

            m_enError = CertMngtErrorType.NoError;
            m_strErrorMsg = "No error";
            if (bOtherErrFlag)
                bReturn = false;

            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->End IsSelfSignedAcceptable");

            return bReturn;
        }

        /// <summary>
        /// Starts from true and clears it for each expiry or revocation problem whose Enforce
        /// policy is not 0. Any error outside those three statuses also forces false.
        /// </summary>
        private bool IsCASignedAcceptable(List<ValidationError> errList, List<ValidationWarning> warnList)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->Begin IsCASignedAcceptable");

            bool bReturn = true;
            bool bOtherErrFlag = false;

            // Look into return results
            foreach (ValidationError vErr in errList)
            {
                // Example: errors [NotTimeValid, Revoked] pass this scan. With EnforceExpiration 0
                // and EnforceRevocation 1, the expiry error moves to the warnings, Revoked stays,
                // and the result is false.
                if (vErr.m_ValidStatus != ValidationStatus.NotTimeValid &&
                     vErr.m_ValidStatus != ValidationStatus.Revoked &&
                        vErr.m_ValidStatus != ValidationStatus.RevocationStatusUnknown)
                {
                    bOtherErrFlag = true;
                    break;
                }
            }

            // Check expiration
            int index = errList.FindIndex(x => x.m_ValidStatus == ValidationStatus.NotTimeValid);
            if (index != -1) {
                bool bRes = ((uint)m_ValidPolicyList[ValidationPolicy.EnforceExpiration] == 0);
                if (bRes) {
                    ValidationWarning vWarn;
                    vWarn.m_ValidStatus = errList[index].m_ValidStatus;
                    vWarn.m_Policy = ValidationPolicy.EnforceExpiration;
                    vWarn.mi_PolicyValue = (uint)m_ValidPolicyList[ValidationPolicy.EnforceExpiration];
                    vWarn.m_strValidMsg = errList[index].m_strValidMsg;
                    warnList.Add(vWarn);
                    errList.RemoveAt(index);
                }
                // The first problem found sets the result outright. The later checks combine with
                // it using AND, so any enforced problem keeps it false.
                bReturn = bRes;
            }
            
            // Check revoc check
            index = errList.FindIndex(x => x.m_ValidStatus == ValidationStatus.Revoked);
            if (index != -1)
            {
                bool bRes = ((uint)m_ValidPolicyList[ValidationPolicy.EnforceRevocation] == 0);
                if (bRes) {
                    ValidationWarning vWarn;
                    vWarn.m_ValidStatus = errList[index].m_ValidStatus;
                    vWarn.m_Policy = ValidationPolicy.EnforceRevocation;
                    vWarn.mi_PolicyValue = (uint)m_ValidPolicyList[ValidationPolicy.EnforceRevocation];
                    vWarn.m_strValidMsg = errList[index].m_strValidMsg;
                    warnList.Add(vWarn);
                    errList.RemoveAt(index);
                }
                // Only the first Revoked entry is moved when the revocation policy is 0.
                bReturn &= bRes;
            }

            // Check revoc status unknown
            index = errList.FindIndex(x => x.m_ValidStatus == ValidationStatus.RevocationStatusUnknown);
            if (index != -1)
            {
                bool bRes = ((uint)m_ValidPolicyList[ValidationPolicy.EnforceStatusCheck] == 0);
                if (bRes) {
                    ValidationWarning vWarn;
                    vWarn.m_ValidStatus = errList[index].m_ValidStatus;
                    vWarn.m_Policy = ValidationPolicy.EnforceStatusCheck;
                    vWarn.mi_PolicyValue = (uint)m_ValidPolicyList[ValidationPolicy.EnforceStatusCheck];
                    vWarn.m_strValidMsg = errList[index].m_strValidMsg;
                    warnList.Add(vWarn);
                    errList.RemoveAt(index);
                }
                // RevocationStatusUnknown is governed by EnforceStatusCheck, not
                // EnforceRevocation. Each entry is tested on its own.
                bReturn &= bRes;
            }

            m_enError = CertMngtErrorType.NoError;
            m_strErrorMsg = "No error";
            // The other-error flag wins over every pardon granted above, but the moves into the
            // warning list have already happened.
            if (bOtherErrFlag)
                bReturn = false;

            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->End IsCASignedAcceptable");

            return bReturn;
        }

        /// <summary>
        /// Validates every certificate in the list with revocation enabled. Self-signed
        /// certificates are checked against the local machine Root store, the others against the
        /// CertificateAuthority store. Returns false if any of them is invalid.
        /// </summary>
        public bool ValidateCARootChain(ICertificateList pICertList)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->Begin ValidateCARootChain");

            bool bReturn = true;
            try
            {
                // Both store arguments point at Root, so the trusted set and the revocation store
                // are the same store.
                WindowsCertificateStore prtTrustedCAS = new WindowsCertificateStore(StoreName.Root,
                                                           StoreLocation.LocalMachine);
                WindowsCertificateStore prtStore = new WindowsCertificateStore(StoreName.Root,
                                                        StoreLocation.LocalMachine);

                WindowsCertificateStore prtUserDisallowedStore = new WindowsCertificateStore(StoreName.Disallowed,
                                                                    StoreLocation.LocalMachine);

                CertificateValidatorSettings prtCertValidatorSettings1 =
                    new CertificateValidatorSettings(prtTrustedCAS, prtUserDisallowedStore, prtStore);

                // Revocation checking is always on here, whatever the EnableRevocation policy
                // holds.
                prtCertValidatorSettings1.EnableRevocationCheck = true;

                
                SE.CS.PKI.Services.CertificateValidator prtCertificateValidator1 =
                    new SE.CS.PKI.Services.CertificateValidator(prtCertValidatorSettings1,
                                              new CertificateValidationTemplate());

                // act as self signed validator besides the root store
                prtCertificateValidator1.ValidationPolicies.AllowSelfSignedCertificates = true;

                // The same local variables are reused to build the second validator. The first
                // validator keeps the Root-based settings it was created with.
                prtTrustedCAS = new WindowsCertificateStore(StoreName.CertificateAuthority,
                                                               StoreLocation.LocalMachine);

                prtStore = new WindowsCertificateStore(StoreName.CertificateAuthority,
                                                        StoreLocation.LocalMachine);

                prtUserDisallowedStore = new WindowsCertificateStore(StoreName.Disallowed,
                                                                    StoreLocation.LocalMachine);

                prtCertValidatorSettings1 =
                    new CertificateValidatorSettings(prtTrustedCAS, prtUserDisallowedStore, prtStore);
                prtCertValidatorSettings1.EnableRevocationCheck = true;

                SE.CS.PKI.Services.CertificateValidator prtCertificateValidator2 =
                    new SE.CS.PKI.Services.CertificateValidator(prtCertValidatorSettings1,
                                              new CertificateValidationTemplate());

                CertificateValidationResult prtResult = null;
                // The loop keeps going after an invalid certificate so that every entry gets its
                // own error list. Only a null entry stops it, by throwing EmptyOrNull. An empty
                // list returns true.
                for (int idx = 0; idx < pICertList.GetCertCount(); idx++)
                {
                    // Each entry becomes m_CurrCert in turn, so the helpers write to that entry.
                    // After the loop m_CurrCert refers to the last one.
                    m_CurrCert = (Certificate)pICertList.GetAt(idx);
                    if (m_CurrCert == null)
                    {
                        string strMsg = string.Format("ICertificate[{0}] is NULL from ICertificateList", idx);
                        throw (new CertMngtException(CertMngtErrorType.EmptyOrNull, strMsg));
                    }

                    if (m_CurrCert.IsCertSelfSigned())
                    {
                        // Validate certificate
                        prtResult = prtCertificateValidator1.Validate(m_CurrCert.X509CertObj, null, null);
                    }
                    else
                        // Validate certificate
                        prtResult = prtCertificateValidator2.Validate(m_CurrCert.X509CertObj, null, null);

                    // Initialize validation details to Certificate object
                    m_CurrCert.ValidationErrors = new List<ValidationError>();
                    m_CurrCert.ValidationWarnings = new List<ValidationWarning>();

                    // Validity
                    IsInTrustedStore(prtResult);
                    IsValidDateAndTime(prtResult);
                    IsValidSignature(prtResult);
                    IsValidRootChain(prtResult);

                    // The Revoked check is skipped when the revocation status is unknown, so at
                    // most one revocation-related error is added for each certificate.
                    if (!IsRevocStatusUnknown(prtResult))
                        IsRevoked(prtResult);

                    // The first invalid certificate clears the result for good. Later valid ones
                    // do not restore it.
                    if (!m_CurrCert.IsCertValid)
                        bReturn = false;
                }

                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No error";
            }
            catch (CertMngtException cme)
            {
                bReturn = false;
                m_enError = cme.ErrorType;
                m_strErrorMsg = cme.Message;
                Log4NetHelper.LogHelper.Error(m_Logger,
                            "CertificateValidator::ValidateCARootChain() : " + m_strErrorMsg);

                throw cme;
            }
            catch (Exception ex)
            {
                bReturn = false;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                Log4NetHelper.LogHelper.Error(m_Logger,
                            "CertificateValidator::ValidateCARootChain() : " + m_strErrorMsg);

                throw;
            }

            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->End ValidateCARootChain");

            return bReturn;
        }

        /// <summary>
        /// Validates a certificate for the given server address with newly built validators and
        /// revocation enabled. It adds the thumbprint trust lookup and the server-identity check to
        /// the time and signature checks.
        /// </summary>
        public bool ValidateServerCert(string strSrvAddr, ICertificate pICert)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->Begin ValidateServerCert");

            bool bReturn = true;
            try
            {
                // No attachment check is made here, unlike Validate, which checks attachment
                // before delegating.
                m_CurrCert = (Certificate)pICert;
                if (m_CurrCert == null)
                {
                    string strMsg = "ICertificate obj. is NULL";
                    throw (new CertMngtException(CertMngtErrorType.EmptyOrNull, strMsg));
                }

                WindowsCertificateStore prtTrustedCAS = null;
                WindowsCertificateStore prtStore = null;
                WindowsCertificateStore prtUserDisallowedStore = null;
                CertificateValidatorSettings prtCertValidatorSettings = null;
                SE.CS.PKI.Services.CertificateValidator prtCertificateValidator = null;
                CertificateValidationResult prtResult = null;
                // Self-signed certificates are checked against Root, the others against
                // CertificateAuthority, and the same stores serve as trusted and revocation
                // stores.
                if (m_CurrCert.IsCertSelfSigned())
                {
                    // Create stores for validator
                    prtTrustedCAS = new WindowsCertificateStore(StoreName.Root,
                                        StoreLocation.LocalMachine);
                    prtStore = new WindowsCertificateStore(StoreName.Root,
                                    StoreLocation.LocalMachine);
                    prtUserDisallowedStore = new WindowsCertificateStore(StoreName.Disallowed,
                                                            StoreLocation.LocalMachine);
                    
                    prtCertValidatorSettings = new CertificateValidatorSettings(prtTrustedCAS, prtUserDisallowedStore, prtStore);
                    prtCertValidatorSettings.EnableRevocationCheck = true;
                    prtCertificateValidator = new SE.CS.PKI.Services.CertificateValidator(prtCertValidatorSettings,
                                                  new CertificateValidationTemplate());

                    // act as self signed validator besides the root store
                    prtCertificateValidator.ValidationPolicies.AllowSelfSignedCertificates = true;
                    prtResult = prtCertificateValidator.Validate(m_CurrCert.X509CertObj, null, null);
                }
                else
                {
                    // Create stores for validator
                    prtTrustedCAS = new WindowsCertificateStore(StoreName.CertificateAuthority,
                                                StoreLocation.LocalMachine);
                    prtStore = new WindowsCertificateStore(StoreName.CertificateAuthority,
                                                    StoreLocation.LocalMachine);
                    prtUserDisallowedStore = new WindowsCertificateStore(StoreName.Disallowed,
                                                            StoreLocation.LocalMachine);

                    prtCertValidatorSettings =
                        new CertificateValidatorSettings(prtTrustedCAS, prtUserDisallowedStore, prtStore);
                    prtCertValidatorSettings.EnableRevocationCheck = true;
                    prtCertificateValidator = new SE.CS.PKI.Services.CertificateValidator(prtCertValidatorSettings,
                                                  new CertificateValidationTemplate());

                    // The engine runs with a default template. Key-usage expectations come from
                    // nothing here, and IsValidKeyUsage is not called on this path.
                    prtResult = prtCertificateValidator.Validate(m_CurrCert.X509CertObj, null, null);
                }

                // Initialize validation details to Certificate object
                m_CurrCert.ValidationErrors = new List<ValidationError>();
                m_CurrCert.ValidationWarnings = new List<ValidationWarning>();

                // Validity
                IsValidDateAndTime(prtResult);
                IsValidSignature(prtResult);

                // Trust is decided by the thumbprint and issuer lookup, not by the engine's
                // NotTrusted status.
                IsInTrustedStore(m_CurrCert.X509CertObj);
                // Adds either an InvalidServerIdentity error or a ServerAddrMismatch warning,
                // depending on how the address matched.
                CheckServerIdentity(strSrvAddr);

                // Chain and revocation checks apply only to CA-signed certificates. Revocation is
                // checked here whatever the EnableRevocation policy holds.
                if (m_CurrCert.IsCertCASigned())
                {
                    IsValidRootChain(prtResult);
                    if (!IsRevocStatusUnknown(prtResult))
                        IsRevoked(prtResult);
                }

                // Get the final status
                bReturn = m_CurrCert.IsCertValid;
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No error";
            }
            catch (CertMngtException cme)
            {
                bReturn = false;
                m_enError = cme.ErrorType;
                m_strErrorMsg = cme.Message;
                Log4NetHelper.LogHelper.Error(m_Logger,
                            "CertificateValidator::ValidateServerCert() : " + m_strErrorMsg);

                throw cme;
            }
            catch (Exception ex)
            {
                bReturn = false;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                Log4NetHelper.LogHelper.Error(m_Logger,
                            "CertificateValidator::ValidateServerCert() : " + m_strErrorMsg);

                throw;
            }

            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->End ValidateServerCert");

            // If not valid then logs validation errors
            if (!bReturn)
            {
                Log4NetHelper.LogHelper.Debug(m_Logger, "Validation error(s) count = " + m_CurrCert.ValidationErrors.Count.ToString());
                string strTemp = "Validation error(s) => ";
                for (int i = 0; i < m_CurrCert.ValidationErrors.Count; i++)
                {
                    strTemp += m_CurrCert.ValidationErrors[i].m_ValidStatus.ToString();
                    if (i < m_CurrCert.ValidationErrors.Count - 1)
                        strTemp += ",";
                }

                Log4NetHelper.LogHelper.Debug(m_Logger, strTemp);
            }

            return bReturn;
        }


        /// <summary>
        /// Runs the checks shared by the store-based validation paths. It appends to m_CurrCert's
        /// error list, which the caller must have created first.
        /// </summary>
        private void ValidateCommonPart(CertificateValidationResult validRes, bool bCheckTrustedStore = true)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->Begin ValidateCommonPart");

            // Validity
            if (bCheckTrustedStore)
                IsInTrustedStore(validRes.Certificate);

            IsValidDateAndTime(validRes);
            IsValidSignature(validRes);
            IsValidKeyUsage(validRes);

            // Only self-signed certificates must match the self-signed basic-constraints template.
            // CA-signed ones skip this check.
            if (m_CurrCert.IsCertSelfSigned())
                IsValidBasicConstraints(validRes);

            // Verify Org./OU.
            X509Certificate2 x509Cert = m_CurrCert.X509CertObj;

            // The subject organization must equal a fixed name, compared without regard to case
            // through ToLower on both sides.
            string strTemp = CertificateParamHelper.GetOrganization(x509Cert.Subject);
            if (!strTemp.ToLower().Equals("ZALLANEX-ELECTRIC.COM".ToLower()))
            {
                // Add validation error
                ValidationError vErr;
                vErr.m_ValidStatus = ValidationStatus.HasNotSupportedNameConstraint;
                vErr.m_strValidMsg = "Invalid Organization name of the certificate";
                m_CurrCert.ValidationErrors.Add(vErr);
            }
            
            // An empty unit list gives one error. Otherwise a single error is added only when no
            // unit matches, so this block adds at most one error.
            string[] strTempArr = CertificateParamHelper.GetOrganizationalUnits(x509Cert.Subject);
            if (strTempArr.Length == 0)
            {
                // Add validation error
                ValidationError vErr;
                vErr.m_ValidStatus = ValidationStatus.HasNotSupportedNameConstraint;
                vErr.m_strValidMsg = "Certificate has no Organizational Units";
                m_CurrCert.ValidationErrors.Add(vErr);
            }
            else
            {
                bool bFlag = false;
                foreach (string itm in strTempArr)
                {
                    // Any one matching unit is enough. Other units in the subject are ignored.
                    if (itm.ToLower().Equals("Zallanex Electric Industries SAS".ToLower()))
                    {
                        bFlag = true;
                        break;
                    }
                }

                if (!bFlag)
                {
                    // Add validation error
                    ValidationError vErr;
                    vErr.m_ValidStatus = ValidationStatus.HasNotSupportedNameConstraint;
                    vErr.m_strValidMsg = "Invalid Organizational Units of the certificate";
                    m_CurrCert.ValidationErrors.Add(vErr);
                }
            }
            // End Verify Org./OU.

            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->End ValidateCommonPart");
        }


        /// <summary>
        /// Adds an error when the subject and issuer names of a certificate handled as self-signed
        /// differ.
        /// </summary>
        private void ValidateSelfSigned(CertificateValidationResult validRes)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->Begin ValidateSelfSigned");

            // Verify self signed
            X509Certificate2 x509Cert = validRes.Certificate;
            string strSbjName = x509Cert.Subject;
            string strIssName = x509Cert.Issuer;

            // SequenceEqual compares the two strings character by character, so a difference in
            // case or spacing counts as a mismatch.
            if (!strSbjName.SequenceEqual(strIssName))
            {
                // Add validation error
                ValidationError vErr;
                vErr.m_ValidStatus = ValidationStatus.InvalidSelfSignedCertificatesAreNotAllowed;
                vErr.m_strValidMsg = "Do not match the Issuer and Subject distinguished names of self-signed certificate";
                m_CurrCert.ValidationErrors.Add(vErr);
            }
           
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->End ValidateSelfSigned");
        }

        /// <summary>
        /// Adds chain errors for a CA-signed certificate, and revocation errors only when the
        /// EnableRevocation policy is exactly 1.
        /// </summary>
        private void ValidateCASigned(CertificateValidationResult validRes)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->Begin ValidateCASigned");

            // Validity
            IsValidRootChain(validRes);
            if ((uint)m_ValidPolicyList[ValidationPolicy.EnableRevocation] == 1)
            {
                // An unknown revocation status adds its own error and suppresses the Revoked
                // check, so at most one of the two is recorded.
                if (!IsRevocStatusUnknown(validRes))
                    IsRevoked(validRes);
            }
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->End ValidateCASigned");
        }

        // Private Help methods *********************************************************************//

        private bool IsInTrustedStore(X509Certificate2 x509Cert)
        {
            // Looks up the certificate by thumbprint in the local machine My store, then
            // TrustedPeople, and finally accepts a non-self-signed certificate whose issuer is
            // vouched for. Adds NotInTrustedStore only when every route fails.
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->Begin IsInTrustedStore");

            bool bReturn = false;
            bReturn = (CertificateMngt.FindCertCollection(X509FindType.FindByThumbprint,
                                            x509Cert.Thumbprint, false, StoreLocation.LocalMachine, StoreName.My).Count > 0);
            if (!bReturn)
            {
                bReturn = (CertificateMngt.FindCertCollection(X509FindType.FindByThumbprint,
                                                x509Cert.Thumbprint, false,
                                                StoreLocation.LocalMachine, StoreName.TrustedPeople).Count > 0);
                if (!bReturn)
                {
                    // A self-signed certificate can only be trusted by its own thumbprint. The
                    // issuer route is not tried for it.
                    if (!x509Cert.IsSelfSigned())
                    {
                        // A trusted peer of the same issuer counts only when the certificate
                        // chains to that issuer in the stores and its signature verifies.
                        bReturn = (CertificateMngt.FindCertCollection(X509FindType.FindByIssuerDistinguishedName,
                                                                        x509Cert.Issuer, false,
                                                                        StoreLocation.LocalMachine,
                                                                        StoreName.TrustedPeople).Count > 0) &&
                                  IsSignedByStoredIssuer(x509Cert);
                    }

                    // Only the failure case adds an error. A successful lookup adds no warning or
                    // note.
                    if (!bReturn)
                    {
                        // Add validation error
                        ValidationError vErr;
                        vErr.m_ValidStatus = ValidationStatus.NotInTrustedStore;
                        vErr.m_strValidMsg = "The certificate is not in the trusted store.";
                        m_CurrCert.ValidationErrors.Add(vErr);
                    }
                }
            }

            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->End IsInTrustedStore");

            return bReturn;
        }

        /// <summary>
        /// Builds a chain with the platform's default stores and no revocation check. The
        /// certificate passes when an issuer was found, so the chain has more than one element, and
        /// no element reports an invalid signature.
        /// </summary>
        private static bool IsSignedByStoredIssuer(X509Certificate2 x509Cert)
        {
            using (X509Chain chain = new X509Chain())
            {
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                // The Build result is not used, because other chain problems such as an untrusted
                // root do not matter here. Only the element count and the signature status are
                // read.
                chain.Build(x509Cert);
                return chain.ChainElements.Count > 1 &&
                       !chain.ChainStatus.Any(s => s.Status == X509ChainStatusFlags.NotSignatureValid);
            }
        }

        /// <summary>
        /// Copies the engine's NotTrusted status into the error list. It stops at the first match,
        /// so at most one such error is added.
        /// </summary>
        private bool IsInTrustedStore(CertificateValidationResult validRes)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->Begin IsInTrustedStore");

            bool bReturn = true;
            foreach (CertificateValidationError itm in validRes.CertificateValidationErrors)
            {
                if (itm.X509ValidationStatus == X509ValidationStatus.NotTrusted)
                {
                    // Add validation error
                    ValidationError vErr;
                    vErr.m_ValidStatus = itm.X509ValidationStatus;
                    vErr.m_strValidMsg = itm.ValidationMessage;
                    m_CurrCert.ValidationErrors.Add(vErr);
                    bReturn = false;
                    break;
                }
            }

            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->End IsInTrustedStore");

            return bReturn;
        }

        /// <summary>
        /// Adds one error for each NotTimeValid or NotTimeNested entry in the engine result. It
        /// does not stop early, so several entries can be added.
        /// </summary>
        private bool IsValidDateAndTime(CertificateValidationResult validRes)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->Begin IsValidDateAndTime");

            bool bReturn = true;
            foreach (CertificateValidationError itm in validRes.CertificateValidationErrors)
            {
                if (itm.X509ValidationStatus == X509ValidationStatus.NotTimeValid ||
                    itm.X509ValidationStatus == X509ValidationStatus.NotTimeNested)
                {
                    // Add validation error
                    ValidationError vErr;
                    vErr.m_ValidStatus = itm.X509ValidationStatus;
                    vErr.m_strValidMsg = itm.ValidationMessage;
                    m_CurrCert.ValidationErrors.Add(vErr);
                    bReturn = false;
                }
            }

            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->End IsValidDateAndTime");

            return bReturn;
        }

        /// <summary>
        /// Adds one error for each invalid or non-root signature status reported by the engine. It
        /// returns false if any was found.
        /// </summary>
        private bool IsValidSignature(CertificateValidationResult validRes)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->Begin IsValidSignature");

            bool bReturn = true;
            foreach (CertificateValidationError itm in validRes.CertificateValidationErrors)
            {
                if (itm.X509ValidationStatus == X509ValidationStatus.SignatureInvalid ||
                    itm.X509ValidationStatus == X509ValidationStatus.SignatureNonRoot ||
                    itm.X509ValidationStatus == X509ValidationStatus.DigitalSignatureInvalid)
                {
                    // Add validation error
                    ValidationError vErr;
                    vErr.m_ValidStatus = itm.X509ValidationStatus;
                    vErr.m_strValidMsg = itm.ValidationMessage;
                    m_CurrCert.ValidationErrors.Add(vErr);
                    bReturn = false;
                }
            }

            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->End IsValidSignature");

            return bReturn;
        }


        /// <summary>
        /// Compares the certificate's basic-constraints extension with the self-signed template. It
        /// reads the extension from m_CurrCert, not from the engine result.
        /// </summary>
        private bool IsValidBasicConstraints(CertificateValidationResult validRes)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->Begin IsValidBasicConstraints");

            bool bReturn = false;
            X509BasicConstraintsExtension currExt =
            m_CurrCert.X509CertObj.GetX509BasicConstraintsExtension();
            if (currExt == null)
            {
                // Add validation error
                ValidationError vErr;
                vErr.m_ValidStatus = ValidationStatus.InvalidBasicConstraints;
                vErr.m_strValidMsg = "Missing certificate Basic Constraints extension";
                m_CurrCert.ValidationErrors.Add(vErr);
            }
            else
            {
                X509BasicConstraintsExtension expExt = CertificateParamHelper.SelfSignedBasicConstrExt;
                // This is an error when the CA flag or the presence of a path-length constraint
                // differs, or when the path-length values differ. For example, a certificate that
                // differs only in path length 0 against 1 is rejected.
                if (!(currExt.CertificateAuthority == expExt.CertificateAuthority &&
                        currExt.HasPathLengthConstraint == expExt.HasPathLengthConstraint) ||
                            currExt.PathLengthConstraint != expExt.PathLengthConstraint)
                {
                    ValidationError vErr;
                    vErr.m_ValidStatus = ValidationStatus.InvalidBasicConstraints;
                    vErr.m_strValidMsg = "Not supported certificate Basic Constraints extension";
                    m_CurrCert.ValidationErrors.Add(vErr);
                }
                else
                    bReturn = true;
            }
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->End IsValidBasicConstraints");

            return bReturn;
        }

        /// <summary>
        /// Checks that the key-usage extension exists, has the same criticality as the expected
        /// template, and carries every expected flag. Extra flags are allowed.
        /// </summary>
        private bool IsValidKeyUsage(CertificateValidationResult validRes)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->Begin IsValidKeyUsage");

            bool bReturn = false;

            // The template is chosen by whether the certificate is self-signed, matching the
            // template the corresponding shared validator was built with.
            X509KeyUsageExtension expExt = (validRes.Certificate.IsSelfSigned() == true) ?
                        CertificateParamHelper.SelfSignedKeyUsageExt :
                        CertificateParamHelper.CSRKeyUsageExt;

            X509KeyUsageExtension currExt = validRes.Certificate.GetKeyUsageExtension();
            if (currExt == null)
            {
                // Add validation error
                ValidationError vErr;
                vErr.m_ValidStatus = ValidationStatus.NotValidForUsage;
                vErr.m_strValidMsg = "Missing certificate Key Usage Extension";
                m_CurrCert.ValidationErrors.Add(vErr);
            }
            else if (currExt.Critical != expExt.Critical)
            {
                // Add validation error
                ValidationError vErr;
                // The message says the extension must be critical, but the test only compares
                // criticality with the template in either direction.
                vErr.m_ValidStatus = ValidationStatus.NotValidForUsage;
                vErr.m_strValidMsg = "Key Usage Extension must be critical";
                m_CurrCert.ValidationErrors.Add(vErr);
            }
            else if ((currExt.KeyUsages & expExt.KeyUsages) != expExt.KeyUsages)
            {
                // Add validation error
                ValidationError vErr;
                // A flag is missing when masking with the expected flags changes the value. For
                // example, expected DigitalSignature|KeyEncipherment against actual
                // DigitalSignature gives DigitalSignature, so this error is added. Actual flags
                // with an extra DataEncipherment still pass.
                vErr.m_ValidStatus = ValidationStatus.NotValidForUsage;
                vErr.m_strValidMsg = "Not supported flag in the Key Usage Extension";
                m_CurrCert.ValidationErrors.Add(vErr);
            }
            else
                bReturn = true;

            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->End IsValidKeyUsage");

            return bReturn;
        }

        /// <summary>
        /// Returns true and adds one error when the engine reported Revoked. Only the first such
        /// entry is copied.
        /// </summary>
        private bool IsRevoked(CertificateValidationResult validRes)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->Begin IsRevoked");

            bool bReturn = false;
            foreach (CertificateValidationError itm in validRes.CertificateValidationErrors)
            {
                if (itm.X509ValidationStatus == X509ValidationStatus.Revoked)
                {
                    // Add validation error
                    ValidationError vErr;
                    vErr.m_ValidStatus = itm.X509ValidationStatus;
                    vErr.m_strValidMsg = itm.ValidationMessage;
                    m_CurrCert.ValidationErrors.Add(vErr);
                    bReturn = true;
                    break;
                }
            }

            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->End IsRevoked");

            return bReturn;
        }

        /// <summary>
        /// Returns true when the engine could not determine the revocation status. It also records
        /// that as an error, so callers use the result to decide whether Revoked is checked.
        /// </summary>
        private bool IsRevocStatusUnknown(CertificateValidationResult validRes)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->Begin IsRevocStatusUnknown");

            bool bReturn = false;
            foreach (CertificateValidationError itm in validRes.CertificateValidationErrors)
            {
                if (itm.X509ValidationStatus == X509ValidationStatus.RevocationStatusUnknown)
                {
                    // Add validation error
                    ValidationError vErr;
                    vErr.m_ValidStatus = itm.X509ValidationStatus;
                    vErr.m_strValidMsg = itm.ValidationMessage;
                    m_CurrCert.ValidationErrors.Add(vErr);
                    bReturn = true;
                    break;
                }
            }

            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->End IsRevocStatusUnknown");

            return bReturn;
        }

        /// <summary>
        /// Adds one error for each offline revocation, corrupt revocation response or engine
        /// failure status in the chain result. It returns false if any was found.
        /// </summary>
        private bool IsValidRootChain(CertificateValidationResult validRes)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->Begin IsValidRootChain");

            bool bReturn = true;

            foreach (CertificateValidationError itm in validRes.CertificateValidationErrors)
            {
                if (itm.X509ValidationStatus == X509ValidationStatus.ChainRevocationOffline || 
                    itm.X509ValidationStatus == X509ValidationStatus.ChainRevocationOnlineButCorrupt ||
                    itm.X509ValidationStatus == X509ValidationStatus.CruncherFailure)
                {
                    // Add validation error
                    ValidationError vErr;
                    vErr.m_ValidStatus = itm.X509ValidationStatus;
                    vErr.m_strValidMsg = itm.ValidationMessage;
                    m_CurrCert.ValidationErrors.Add(vErr);

                    if (bReturn)
                        bReturn = false;
                }
            }
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->End IsValidRootChain");

            return bReturn;
        }


        /// <summary>
        /// Same filter as the overload above, but it appends to the given list instead of
        /// m_CurrCert's, so it does not need a current certificate.
        /// </summary>
        private bool IsValidRootChain(CertificateValidationResult validRes, List<ValidationError> errList)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->Begin IsValidRootChain");

            bool bReturn = true;

            foreach (CertificateValidationError itm in validRes.CertificateValidationErrors)
            {
                if (itm.X509ValidationStatus == X509ValidationStatus.ChainRevocationOffline || 
                        itm.X509ValidationStatus == X509ValidationStatus.ChainRevocationOnlineButCorrupt ||
                        itm.X509ValidationStatus == X509ValidationStatus.CruncherFailure)
                {
                    // Add validation error
                    ValidationError vErr;
                    vErr.m_ValidStatus = itm.X509ValidationStatus;
                    vErr.m_strValidMsg = itm.ValidationMessage;
                    errList.Add(vErr);

                    if (bReturn)
                        bReturn = false;
                }
            }
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->End IsValidRootChain");

            return bReturn;
        }

        /// <summary>
        /// Matches the server address against the certificate's subject alternative names, first
        /// directly and then, for an IP literal, through DNS. A DNS-based success adds a
        /// ServerAddrMismatch warning, and a failure adds InvalidServerIdentity.
        /// </summary>
        private bool CheckServerIdentity(string strSrvAddr)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->Begin CheckServerIdentity");

            bool bReturn = false;

            SubjectAltNameList altList = m_CurrCert.GetSubjectAlternativeNames() as SubjectAltNameList;
            bool bAddrMismatch = false;
            // A certificate without alternative names can never match, so it falls through to the
            // InvalidServerIdentity error.
            if (altList != null && altList.GetSANnamesList.Count > 0)
            {
                // Try to check server address
                bReturn = IsInSANList(strSrvAddr, altList.GetSANnamesList);

                if (!bReturn)
                {
                    // Check IP address
                    IPAddress srvAddr = null;
                    // Only an address that parses as an IP literal gets DNS fallbacks. A host name
                    // that misses the list fails at once.
                    if (IPAddress.TryParse(strSrvAddr, out srvAddr) == true)
                    {
                        try
                        {
                            IPHostEntry hostIP = Dns.GetHostEntry(srvAddr);
                            // The warning flag is set before the lookups, so any DNS-based match
                            // below produces the ServerAddrMismatch warning rather than a plain
                            // success.
                            bAddrMismatch = true;
                            // The reverse name counts only when it resolves back to the address.
                            bReturn = IsInSANList(hostIP.HostName, altList.GetSANnamesList) &&
                                      Dns.GetHostAddresses(hostIP.HostName).Contains(srvAddr);
                        }
                        catch
                        {
                            // Reached when the reverse or forward lookup throws. It then resolves
                            // each alternative name and compares the results with the address.
                            // Errors from that step are swallowed, which leaves the result false.
                            try
                            {
                                bReturn = IsIpAddresInDomainAddrList(strSrvAddr, altList.GetSANnamesList);
                                bAddrMismatch = true;
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }

            // An error and a warning are exclusive, and a direct match in the list adds neither a
            // warning nor an error.
            if (!bReturn)
            {
                // Add validation error
                ValidationError vErr;
                vErr.m_ValidStatus = ValidationStatus.InvalidServerIdentity;
                vErr.m_strValidMsg = "Invalid server identity";
                m_CurrCert.ValidationErrors.Add(vErr);
            }
            else if (bAddrMismatch)
            {
                // Add validation warning
                ValidationWarning vWarn;
                vWarn.m_ValidStatus = ValidationStatus.ServerAddrMismatch;
                // No policy governs this warning, so it carries -1 cast to the enum as a marker
                // and 0 as the policy value.
                vWarn.m_Policy = (ValidationPolicy)(-1);
                vWarn.mi_PolicyValue = 0;
                vWarn.m_strValidMsg = "The IP address of the server is different from the IP address of the certificate";
                m_CurrCert.ValidationWarnings.Add(vWarn);
            }

            Log4NetHelper.LogHelper.Debug(m_Logger, "CertificateValidator->End CheckServerIdentity");

            return bReturn;
        }


        /// <summary>
        /// Returns true when the address equals an IP or DNS alternative name, ignoring case, or
        /// falls under a DNS wildcard. An empty or null address always returns false.
        /// </summary>
        private bool IsInSANList(string strSrvAddr, List<SanElement> sanList)
        {
            bool bReturn = false;

            if (String.IsNullOrEmpty(strSrvAddr))
                return bReturn;

            // First check IP address or DnsName for equality
            foreach (SanElement sanItem in sanList)
            {
                // Exact matches are tried across all entries before any wildcard, so a literal
                // name takes priority over a wildcard entry.
                if (sanItem.GetSANType == SanType.IpAddress || sanItem.GetSANType == SanType.DnsName)
                {
                    string strSanVal = sanItem.GetSANValue;
                    if (strSanVal.ToLower() == strSrvAddr.ToLower())
                    {
                        bReturn = true;
                        break;
                    }
                }
            }

            if (bReturn == false)
            {
                // Second check DnsName wildcard covering the left-most label
                foreach (SanElement sanItem in sanList)
                {
                    // Wildcards are honored only in DNS-name entries, never in IP-address entries.
                    if (sanItem.GetSANType == SanType.DnsName)
                    {
                        string strSanVal = sanItem.GetSANValue;
                        if (IsWildcardMatch(strSanVal, strSrvAddr))
                        {
                            bReturn = true;
                            break;
                        }
                    }
                }
            }
            return bReturn;
        }

        /// <summary>
        /// Matches a pattern such as "*.a.b" against a host by comparing ".a.b" with the host text
        /// from its first dot on. "x.a.b" matches, while "y.x.a.b" (suffix ".x.a.b") and "a.b"
        /// (suffix ".b") do not.
        /// </summary>
        private static bool IsWildcardMatch(string strPattern, string strHost)
        {
            // Requires the "*." prefix and at least one character after it. A wildcard anywhere
            // else in the pattern never matches.
            if (String.IsNullOrEmpty(strPattern) || strPattern.Length < 3 || !strPattern.StartsWith("*."))
                return false;

            int idx = strHost.IndexOf('.');
            // A host with no dot, or one that starts with a dot, has no left-most label for the
            // wildcard to cover.
            if (idx <= 0)
                return false;

            return String.Equals(strPattern.Substring(1), strHost.Substring(idx), StringComparison.OrdinalIgnoreCase);
        }


        /// <summary>
        /// Resolves each IP or DNS alternative name and checks whether any resulting address equals
        /// the given address text. It stops at the first match.
        /// </summary>
        private bool IsIpAddresInDomainAddrList(string strIpAddr, List<SanElement> sanList)
        {
            bool bReturn = false;
            foreach (SanElement sanItem in sanList)
            {
                if (sanItem.GetSANType == SanType.IpAddress || sanItem.GetSANType == SanType.DnsName)
                {
                    // A lookup failure throws out of this method, and CheckServerIdentity's
                    // caller-side catch turns that into a non-match.
                    IPAddress[] ips = Dns.GetHostAddresses(sanItem.m_strSanValue);
                    foreach (IPAddress ip in ips)
                    {
                        // The addresses are compared as text, so the given address must be written
                        // exactly as IPAddress.ToString formats it.
                        if (ip.ToString() == strIpAddr)
                        {
                            bReturn = true;
                            break;
                        }
                    }
                }
                if (bReturn == true)
                {
                    break;
                }
            }
            return bReturn;
        }

        /// <summary>
        /// Returns the status of the most recent public call, the same value as the GetErrorType
        /// property.
        /// </summary>
        public CertMngtErrorType GetLastError()
        {
            return m_enError;
        }

        /// <summary>
        /// Returns the message of the most recent public call, or "No error" after a success.
        /// </summary>
        public string GetErrorMessage()
        {
            return m_strErrorMsg;
        }
    }

}
