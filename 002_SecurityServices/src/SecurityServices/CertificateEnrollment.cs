/*
 * Builds certificate signing requests (CSRs), keeps the last one in memory and writes it out as a
 * PEM text file or as entries in a zip archive. Every public operation records its outcome in a
 * shared error code and message instead of throwing for expected failures. Creating a CSR first
 * builds parameters with CertificateParamHelper, then has a CertificateManager make a new
 * certificate. That certificate is used to produce the CSR bytes and is added to the current
 * user's personal store. Export and zip methods read the CSR buffer left by the most recent
 * successful creation, so creation must come first.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Diagnostics;

using Log4NetHelper;
using SE.CS.PKI.Common;
using SE.CS.PKI.Services;

namespace SecurityServices
{
    /// <summary>
    /// Holds the result of the most recent CSR operation: the new certificate, the CSR bytes and an
    /// error code with its message. Each call overwrites this state, so an instance reflects only
    /// its last call.
    /// </summary>
    public class CertificateEnrollment : ICertificateEnrollment
    {
        /// <summary>
        /// Error code and message of the last public call; success paths reset them, and caught
        /// failures copy the exception's error type and message here.
        /// </summary>
        private CertMngtErrorType m_enError = CertMngtErrorType.NoError;
        private String m_strErrorMsg = "No error";
        /// <summary>
        /// Wraps the certificate created by the last successful CSR call; it stays null until one
        /// succeeds.
        /// </summary>
        private Certificate m_Cert;
        /// <summary>
        /// Raw CSR bytes from the last creation; failures set it to null, and export and zip output
        /// read from it.
        /// </summary>
        private Byte[] m_CertSignReq;

        /// <summary>
        /// These properties return the same fields as GetCertificateObj, GetCSRequestBuffer,
        /// GetLastError and GetErrorMessage, but they never log or change the error state.
        /// </summary>
        public Certificate GetCertificate { get { return m_Cert; } }
        public Byte[] GetCSRBuffer { get { return m_CertSignReq; } }
        public CertMngtErrorType GetErrorType { get { return m_enError; } }
        public string GetErrorMsg { get { return m_strErrorMsg; } }

        private static readonly log4net.ILog m_Logger = log4net.LogManager.GetLogger(typeof(CertificateEnrollment));

        public CertificateEnrollment()
        {
            LogHelper.Debug(m_Logger, "CertificateEnrollment->Begin ctor");

            //Initialize
            m_Cert = null;
            m_CertSignReq = null;
    
            LogHelper.Debug(m_Logger, "CertificateEnrollment->End ctor");
        }

        /// <summary>
        /// Builds a new certificate for the given common name plus optional organization, units and
        /// subject alternative names, then makes a CSR from it. Returns true only when CSR bytes
        /// exist and the error code is NoError. A CertMngtException becomes a false return with the
        /// error recorded; any other exception is recorded and then rethrown.
        /// </summary>
        public bool CreateCSRequest(string strCommonName, CertAuthenticationType enAuthType = CertAuthenticationType.NoAuthentication,
                                    string strCryptoProvider = "",
                                    string strAuthRole = null, string strChallengePassword = null,
                                    string strOrganization = null, string[] sArrOrganizationalUnits = null,
                                    ISubjectAltNameList pISubAltNameList = null)
        {
            LogHelper.Debug(m_Logger, "CertificateEnrollment->Begin CreateCSRequest");

            CertificateManager cMngr = null;

            try
            {
                // An empty or null common name stops the call before any certificate work, so the
                // result is false with EmptyOrNull.
                if (string.IsNullOrEmpty(strCommonName))
                   throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "Common name is empty or NULL");

                //Create parameters object
                CngCertificateParameters cParam = null;

                try
                {
                    // The cast to SubjectAltNameList sits inside this inner try, so an
                    // ICertificate list of another type, or any failure while building parameters,
                    // is reported as CreationError with the original message.
                    List<SanElement> colSansList = null;
                    //Get from interface
                    if (pISubAltNameList != null)
                        colSansList = ((SubjectAltNameList)pISubAltNameList).GetSANnamesList;

                    //Create the parameters for certificate request
                    cParam = CertificateParamHelper.CreateCSRCngParameters(strCommonName, enAuthType, strCryptoProvider, strAuthRole,
                                                                           strOrganization, sArrOrganizationalUnits, colSansList);
                }
                catch (Exception ex) { throw new CertMngtException(CertMngtErrorType.CreationError, ex.Message); }

                if(cParam == null)
                    throw new CertMngtException(CertMngtErrorType.CreationError, "CSR CngCertificateParameters == NULL");

                // The manager is created only after the parameters are valid; the finally block
                // disposes it on every exit, including rethrown exceptions.
                cMngr = new CertificateManager();

                // The certificate made here is used in three places: it signs the CSR, it is
                // wrapped into m_Cert, and it is added to the store.
                X509Certificate2 pX509Cert2 = cMngr.CreateCertificate(cParam);

                if (pX509Cert2 != null)
                {
                    // A null or empty challenge password both end up as an empty string passed to
                    // the manager.
                    if(string.IsNullOrEmpty(strChallengePassword))
                    {
                        //Create Certificate Signing Request without Challenge Password
                        m_CertSignReq = cMngr.CreateCertificateSigningRequest(pX509Cert2, "");
                    }
                    else
                        //Create Certificate Signing Request with Challenge Password
                        m_CertSignReq = cMngr.CreateCertificateSigningRequest(pX509Cert2, strChallengePassword);
                }

                // Turns a missing CSR from the manager into a CreationError, so nothing is stored
                // and m_Cert is not replaced.
                if (m_CertSignReq == null)
                    throw new CertMngtException(CertMngtErrorType.CreationError, "The Certificate Signing Request creation error");

                m_Cert = new Certificate(pX509Cert2);

                //Store the certificate in MY Store
                X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                // The new certificate goes into the CurrentUser My store, opened for writing. This
                // runs only after the CSR exists, so a failed request adds nothing to the store.
                store.Open(OpenFlags.ReadWrite);
                store.Add(pX509Cert2);
                store.Close();

                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";
            }
            catch(CertMngtException ex)
            {
                // Clearing the CSR here makes the final return false and keeps export methods from
                // writing an older request.
                m_CertSignReq = null;
                m_enError = ex.ErrorType;
                m_strErrorMsg = ex.Message;
                LogHelper.Error(m_Logger, "CertificateEnrollment::CreateCSRequest() : " + m_strErrorMsg);
            }
            catch(Exception ex)
            {
                m_CertSignReq = null;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                LogHelper.Error(m_Logger, "CertificateEnrollment::CreateCSRequest() : " + m_strErrorMsg);
                throw ex;
            }
            finally { if (cMngr != null) cMngr.Dispose(); }

            LogHelper.Debug(m_Logger, "CertificateEnrollment->End CreateCSRequest");

            // Both conditions must hold, because a caught CertMngtException leaves the CSR null
            // and sets a non-NoError code.
            return (m_CertSignReq != null && m_enError == CertMngtErrorType.NoError);
        }

        /// <summary>
        /// Looks up an existing certificate by common name in the LocalMachine My store and makes a
        /// new CSR from its data. The lookup reads LocalMachine, while the new certificate is added
        /// to the CurrentUser store.
        /// </summary>
        public bool CreateCSRFromExistingCertificate(string strCommonName,
                                                     string strCryptoProvider = "",
                                                     string strAuthRole = null, string strChallengePassword = null)
        {
            LogHelper.Debug(m_Logger, "CertificateEnrollment->Begin CreateCSRFromExistingCertificate");

            bool bRet = false;

            try
            {
                if (string.IsNullOrEmpty(strCommonName))
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "Common name is empty or NULL");

                //Find certificate
                X509Certificate2 pX509Cert2 = CertificateMngt.FindCertByCommonName(strCommonName, StoreName.My, StoreLocation.LocalMachine, true);

                // If the lookup finds nothing, the CertificateMngt static error code and message
                // are rethrown, so the caller sees the lookup's own reason.
                if (pX509Cert2 == null)
                    throw new CertMngtException(CertificateMngt.GetErrorType, CertificateMngt.GetErrorMsg);

                // The X509Certificate2 overload sets the CSR, the certificate and the error state
                // itself. This method only passes its boolean result through.
                bRet =  CreateCSRFromCertificate(pX509Cert2, strCryptoProvider, strAuthRole, strChallengePassword);
            }
            catch(CertMngtException ex)
            {
                m_CertSignReq = null;
                m_enError = ex.ErrorType;
                m_strErrorMsg = ex.Message;
                LogHelper.Error(m_Logger, "CertificateEnrollment::CreateCSRFromExistingCertificate() : " + m_strErrorMsg);
            }
            catch(Exception ex)
            {
                m_CertSignReq = null;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                LogHelper.Error(m_Logger, "CertificateEnrollment::CreateCSRFromExistingCertificate() : " + m_strErrorMsg);
                throw ex;
            }

            LogHelper.Debug(m_Logger, "CertificateEnrollment->End CreateCSRFromExistingCertificate");

            return bRet;
        }

        /// <summary>
        /// Takes the interface form, unwraps the underlying X509Certificate2 and delegates to the
        /// X509Certificate2 overload.
        /// </summary>
        public bool CreateCSRFromCertificate(ICertificate pICertificate,
                                             string strCryptoProvider = "",
                                             string strAuthRole = null, string strChallengePassword = null)
        {
            LogHelper.Debug(m_Logger, "CertificateEnrollment->Begin CreateCSRFromCertificate");

            bool bRet = false;

            try
            {
                // A null argument casts to null and is caught below as EmptyOrNull. An
                // ICertificate of another class throws InvalidCastException, which is recorded as
                // ExceptionThrown and rethrown.
                Certificate pCert = (Certificate)pICertificate;

                if(pCert == null)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "Certificate object is NULL");

                // Rejects a wrapper that holds no X509 object before X509CertObj is read.
                if(!pCert.IsCertificateAttached())
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached to ICertificate (obj. == NULL)");

                bRet = CreateCSRFromCertificate(pCert.X509CertObj, strCryptoProvider, strAuthRole, strChallengePassword);
            }
            catch (CertMngtException ex)
            {
                m_CertSignReq = null;
                m_enError = ex.ErrorType;
                m_strErrorMsg = ex.Message;
                // Unlike the other handlers, this one logs the failure at debug level.
                LogHelper.Debug(m_Logger, "CertificateEnrollment::CreateCSRFromCertificate() : " + m_strErrorMsg);
            }
            catch(Exception ex)
            {
                m_CertSignReq = null;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                LogHelper.Error(m_Logger, "CertificateEnrollment::CreateCSRFromCertificate() : " + m_strErrorMsg);
                throw ex;
            }

            LogHelper.Debug(m_Logger, "CertificateEnrollment->End CreateCSRFromCertificate");

            return bRet;
        }

        /// <summary>
        /// Core routine for CSRs based on an existing certificate: it builds parameters from that
        /// certificate and then follows the same create, sign and store steps as CreateCSRequest.
        /// </summary>
        public bool CreateCSRFromCertificate(X509Certificate2 x509Cert2, 
                                             string strCryptoProvider = "",
                                             string strAuthRole = null, string strChallengePassword = null)
        {
            LogHelper.Debug(m_Logger, "CertificateEnrollment->Begin CreateCSRFromCertificate");

            // Clears any earlier CSR first, so the null check after signing also catches a null
            // certificate returned by the manager.
            if(m_CertSignReq != null) m_CertSignReq = null;

            // This check is outside the try, so a direct call with null throws to the caller and
            // leaves the error fields unchanged. The other overloads never pass null here.
            if (x509Cert2 == null)
               throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "X509Certificate2 obj. is NULL");

            CertificateManager cMngr = null;

            //Create parameters object
            CngCertificateParameters cParam = null;

            try
            {
                try
                {
                    //Create the parameters for certificate request
                    cParam = CertificateParamHelper.CreateCSRCngParameters(x509Cert2, strCryptoProvider, strAuthRole);
                }
                catch (Exception ex) { throw new CertMngtException(CertMngtErrorType.CreationError, ex.Message); }

                // Parameter-building exceptions have already become CreationError above; this also
                // covers a helper that returns null without throwing.
                if (cParam == null)
                    throw new CertMngtException(CertMngtErrorType.CreationError, "CSR CngCertificateParameters obj. == NULL");

                cMngr = new CertificateManager();

                // Creates a new certificate from parameters derived from x509Cert2. The CSR is
                // signed with this new certificate, not with x509Cert2.
                X509Certificate2 pX509Cert2 = cMngr.CreateCertificate(cParam);

                if (pX509Cert2 != null)
                {
                    if (string.IsNullOrEmpty(strChallengePassword))
                    {
                        //Create Certificate Signing Request without Challenge Password
                        m_CertSignReq = cMngr.CreateCertificateSigningRequest(pX509Cert2, "");
                    }
                    else
                        //Create Certificate Signing Request with Challenge Password
                        m_CertSignReq = cMngr.CreateCertificateSigningRequest(pX509Cert2, strChallengePassword);
                }

                if (m_CertSignReq == null)
                    throw new CertMngtException(CertMngtErrorType.CreationError, "The Certificate Signing Request creation error");

                // m_Cert wraps the newly created certificate, which is also what gets added to the
                // store below.
                m_Cert = new Certificate(pX509Cert2);

                //Store the certificate in MY Store
                X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                // Same store step as in CreateCSRequest. It runs only after the CSR bytes exist.
                store.Open(OpenFlags.ReadWrite);
                store.Add(pX509Cert2);
                store.Close();

                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";
            }
            catch (CertMngtException ex)
            {
                m_CertSignReq = null;
                m_enError = ex.ErrorType;
                m_strErrorMsg = ex.Message;
                LogHelper.Error(m_Logger, "CertificateEnrollment::CreateCSRFromCertificate() : " + m_strErrorMsg);
            }
            catch (Exception ex)
            {
                m_CertSignReq = null;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                LogHelper.Error(m_Logger, "CertificateEnrollment::CreateCSRFromCertificate() : " + m_strErrorMsg);
                throw ex;
            }
            finally { if (cMngr != null) cMngr.Dispose(); }

            LogHelper.Debug(m_Logger, "CertificateEnrollment->End CreateCSRFromCertificate");

            // Returns false after any caught CertMngtException, because the handler clears the
            // CSR.
            return (m_CertSignReq != null && m_enError == CertMngtErrorType.NoError);
        }

        /// <summary>
        /// Returns the stored CSR array itself, not a copy, so changes by the caller affect later
        /// exports. With no CSR it returns null and records NotAttached instead of throwing.
        /// </summary>
        public Byte[] GetCSRequestBuffer()
        {
            LogHelper.Debug(m_Logger, "CertificateEnrollment->Begin GetCSRequestBuffer");

            try
            {
                // This is the only failure case. It is thrown and caught right here just to record
                // the error and log it.
                if (m_CertSignReq == null)
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No Certificate Signing Request attached to Certificate Enrollment (CSR obj. == NULL)");


                m_enError = CertMngtErrorType.NoError; 
                m_strErrorMsg = "No Error";

            }
            catch (CertMngtException ex)
            {
                m_enError = ex.ErrorType;
                m_strErrorMsg = ex.Message;
                LogHelper.Error(m_Logger, "CertificateEnrollment::GetCSRequestBuffer() : " + m_strErrorMsg);
            }
            catch (Exception ex)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                LogHelper.Error(m_Logger, "CertificateEnrollment::GetCSRequestBuffer() : " + m_strErrorMsg);
                throw ex;
            }

            LogHelper.Debug(m_Logger, "CertificateEnrollment->End GetCSRequestBuffer");

            return m_CertSignReq;
        }

        /// <summary>
        /// Writes the stored CSR as a PEM text file. Returns false, with the error recorded, for an
        /// empty path, a wrong extension or a missing CSR.
        /// </summary>
        public bool ExportCSRequest(string strFilePath)
        {
            LogHelper.Debug(m_Logger, "CertificateEnrollment->Begin ExportCSRequest");

            bool bRet = false;

            try
            {
                if (string.IsNullOrEmpty(strFilePath))
                   throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "The file path is empty or NULL");

                // The extension test ignores case, so "Req.CSR" is accepted while "req.pem" fails
                // with FileExtensionError.
                if(Path.GetExtension(strFilePath.ToLower()) != ".csr")
                    throw new CertMngtException(CertMngtErrorType.FileExtensionError, "Incorrect saving file extension");

                if(m_CertSignReq == null)
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No Certificate Signing Request attached to Certificate Enrollment (CSR obj. == NULL)");

                // The PEM layout is a header line, then Base64 wrapped at 76 characters per line
                // by InsertLineBreaks, then the footer with no trailing newline.
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("-----BEGIN CERTIFICATE REQUEST-----");
                sb.AppendLine(Convert.ToBase64String(m_CertSignReq, Base64FormattingOptions.InsertLineBreaks));
                sb.Append("-----END CERTIFICATE REQUEST-----");

                // Creates the file or overwrites an existing one; I/O exceptions are recorded as
                // ExceptionThrown and rethrown.
                File.WriteAllText(strFilePath, sb.ToString());

                bRet = true;
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No error";

            }
            catch (CertMngtException ex)
            {
                m_enError = ex.ErrorType;
                m_strErrorMsg = ex.Message;
                LogHelper.Error(m_Logger, "CertificateEnrollment::ExportCSRequest() : " + m_strErrorMsg);
            }
            catch (Exception ex)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                LogHelper.Error(m_Logger, "CertificateEnrollment::ExportCSRequest() : " + m_strErrorMsg);
                throw ex;
            }

            LogHelper.Debug(m_Logger, "CertificateEnrollment->End ExportCSRequest");

            return bRet;
        }

        /// <summary>
        /// For each common name, makes a CSR from the matching LocalMachine certificate and writes
        /// it as "&lt;name&gt;.csr" into a new zip file. Returns true only if every name succeeds.
        /// </summary>
        public bool CreateZipCSRList(string[] sCertCommonNamesList, string strZipFilePath,
                                     string strCryptoProvider = "",
                                     string strChallengePassword = null)
        {
            LogHelper.Debug(m_Logger, "CertificateEnrollment->Begin CreateZipCSRList");

            bool bRet = false;

            try
            {
                // A null or empty list fails before any file is touched.
                if(sCertCommonNamesList == null || sCertCommonNamesList.Length == 0)
                   throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "The Common Names List is empty or NULL");

                if(string.IsNullOrEmpty(strZipFilePath))
                   throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "The Zip file path is empty or NULL");

                // Checked before the delete below, so a path with the wrong extension never
                // removes an existing file.
                if (Path.GetExtension(strZipFilePath.ToLower()) != ".zip")
                    throw new CertMngtException(CertMngtErrorType.FileExtensionError, "Incorrect saving file extension");

                //Already exists - delete file
                if (File.Exists(strZipFilePath))
                    File.Delete(strZipFilePath);

                // The archive is closed on every way out, so a list stopped early leaves a
                // readable archive of the requests made so far.
                using (ZipArchive pZipArch = ZipFile.Open(strZipFilePath, ZipArchiveMode.Create))
                {
                    // Each pass overwrites m_CertSignReq and m_Cert, and adds another certificate
                    // to the CurrentUser store. After the loop they hold the last name's results.
                    foreach (string sCommonName in sCertCommonNamesList)
                    {
                        //Create csr for previously generated certificate from local machine storage
                        if (!CreateCSRFromExistingCertificate(sCommonName, strCryptoProvider, null, strChallengePassword))
                            return bRet;

                        // On a failed name the method has already returned false, with the error
                        // state left by CreateCSRFromExistingCertificate. Only names that
                        // succeeded reach this point and get an entry.
                        ZipArchiveEntry pZipArchEntry = pZipArch.CreateEntry(sCommonName + ".csr", CompressionLevel.Optimal);

                        // The writer is disposed before the entry stream, which flushes the text
                        // into the entry before it is closed.
                        using (Stream st = pZipArchEntry.Open())
                        {
                            using (StreamWriter stW = new StreamWriter(st))
                            {
                                // Same PEM layout as ExportCSRequest, so each entry matches a file
                                // written by that method.
                                StringBuilder sb = new StringBuilder();
                                sb.AppendLine("-----BEGIN CERTIFICATE REQUEST-----");
                                sb.AppendLine(Convert.ToBase64String(m_CertSignReq, Base64FormattingOptions.InsertLineBreaks));
                                sb.Append("-----END CERTIFICATE REQUEST-----");

                                stW.Write(sb);
                            }
                        }
                    }
                }

                // Reached only after the archive has been closed and every name has produced an
                // entry.
                bRet = true;
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No error";
            }
            catch(CertMngtException ex)
            {
                m_enError = ex.ErrorType;
                m_strErrorMsg = ex.Message;
                LogHelper.Error(m_Logger, "CertificateEnrollment::CreateZipCSRList() : " + m_strErrorMsg);
            }
            catch (Exception ex)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                LogHelper.Error(m_Logger, "CertificateEnrollment::CreateZipCSRList() : " + m_strErrorMsg);
                throw ex;
            }

            LogHelper.Debug(m_Logger, "CertificateEnrollment->End CreateZipCSRList");

            return bRet;
        }

        /// <summary>
        /// Reports whether the last successful CSR call left a certificate with an X509 object
        /// attached. A false result is also recorded as NotAttached.
        /// </summary>
        public bool IsCertificateAttached()
        {
            LogHelper.Debug(m_Logger, "CertificateEnrollment->Begin IsCertificateAttached");

            bool bRet = false;

            try
            {
                // m_Cert is null before any successful creation, and both conditions fail the same
                // way.
                if(m_Cert == null || !m_Cert.IsCertificateAttached())
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached to ICertificate (cert. obj. == NULL)");

                bRet = true;
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No error";
            }
            catch (CertMngtException ex)
            {
                m_enError = ex.ErrorType;
                m_strErrorMsg = ex.Message;
                LogHelper.Error(m_Logger, "CertificateEnrollment::IsCertificateAttached() : " + m_strErrorMsg);
            }
            catch (Exception ex)
            {
                bRet = false;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                LogHelper.Error(m_Logger, "CertificateEnrollment::IsCertificateAttached() : " + m_strErrorMsg);
                throw ex;
            }

            LogHelper.Debug(m_Logger, "CertificateEnrollment->End IsCertificateAttached");

            return bRet;
        }
       
        /// <summary>
        /// Returns the wrapper directly, without logging or changing the error state; it can be
        /// null.
        /// </summary>
        public ICertificate GetCertificateObj()
        {
            return m_Cert;
        }

        /// <summary>
        /// Reads the provider name from the CertMngtConfig singleton and copies the config's static
        /// error state into this instance.
        /// </summary>
        public string GetCryptoProvider()
        {
            LogHelper.Debug(m_Logger, "CertificateEnrollment->Begin GetCryptoProvider");

            string sProvider = CertMngtConfig.GetInstance.CryptoProvider;

            // Read after the property access, so it reflects any error raised while the
            // configuration was loaded.
            m_enError = CertMngtConfig.GetErrorType;
            m_strErrorMsg = CertMngtConfig.GetErrorMsg;

            LogHelper.Debug(m_Logger, "CertificateEnrollment->End GetCryptoProvider");

            return sProvider;
        }

        /// <summary>
        /// Code from the last call that updated the error state; GetCertificateObj and these
        /// getters do not update it.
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
        /// Because of the Conditional attribute, calls to this method are removed from callers
        /// built without DEBUG defined. It writes the given certificate as DER and the stored CSR
        /// as PEM into the temp folder.
        /// </summary>
        [Conditional("DEBUG")]
        public void SaveCSR(string strFileName, X509Certificate2 x509Cert2)
        {
            LogHelper.Debug(m_Logger, "CertificateEnrollment->Begin SaveCSR");

            // The temp path ends with a directory separator, so plain concatenation with the file
            // name forms a full path.
            string strPath = Path.GetTempPath();

            // m_Cert is dereferenced without a null check, so this expects an earlier successful
            // CSR creation.
            if(m_Cert.IsCertificateAttached()) 
            {
                CertificateMngt mngt = new CertificateMngt();

                // Saves the x509Cert2 argument, not m_Cert, to "<name>.der".
                if(mngt.SaveCertificate(strPath + strFileName + ".der", 
                                       X509ContentType.Cert, "", x509Cert2))
                    LogHelper.Debug(m_Logger, "CertificateEnrollment->SaveCSR() : done by path => " + strPath + strFileName + ".der");
            }
            // The CSR file is written independently of the certificate step and is skipped when no
            // CSR is stored.
            if (m_CertSignReq != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("-----BEGIN CERTIFICATE REQUEST-----");
                sb.AppendLine(Convert.ToBase64String(m_CertSignReq, Base64FormattingOptions.InsertLineBreaks));
                sb.Append("-----END CERTIFICATE REQUEST-----");

                File.WriteAllText(strPath + strFileName + ".csr", sb.ToString());

                LogHelper.Debug(m_Logger, "CertificateEnrollment->SaveCSR() : done by path => " + strPath + strFileName + ".csr"); 
            }

            LogHelper.Debug(m_Logger, "CertificateEnrollment->End SaveCSR");
        }
    }
}
