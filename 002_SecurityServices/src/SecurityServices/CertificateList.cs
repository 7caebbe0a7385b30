/*
 * Keeps an in-memory list of certificate wrappers, filled one at a time, by common-name lookup in
 * the local machine stores, or from a zip archive, and written back out as a zip of .cer files.
 * Most operations record their outcome in two shared fields, an error kind and a message, which
 * GetLastError, GetErrorMessage and the two matching properties expose afterwards. Expected
 * failures raised as CertMngtException are caught, recorded and turned into a false, null or empty
 * result. Any other exception is recorded as ExceptionThrown and rethrown. The same list is read
 * and replaced by every method, so the order of calls decides what zipping, counting or indexing
 * sees.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

using Log4NetHelper;

using System.IO.Compression;
using System.IO;

namespace SecurityServices
{

    /// <summary>
    /// The list, the store names and the error fields belong to each instance; only the logger is
    /// shared by all instances.
    /// </summary>
    public class CertificateList : ICertificateList
    {
        /// <summary>
        /// Kind of the most recent recorded outcome. It starts as NoError, and calls that do not
        /// set it, such as a successful GetCertCount, leave it as it was.
        /// </summary>
        private CertMngtErrorType m_enError = CertMngtErrorType.NoError;
        /// <summary>
        /// Holds the exception's Message whenever a failure is recorded, so its wording comes from
        /// the thrower, not from this class.
        /// </summary>
        private string m_strErrorMsg = "No error";
        /// <summary>
        /// Store names searched by CreateCertificateList, in this order: My first, then
        /// TrustedPeople only for names My does not hold.
        /// </summary>
        private StoreName m_StorePersonal = StoreName.My;
        private StoreName m_StoreWhiteList = StoreName.TrustedPeople;

        /// <summary>
        /// AddCertificate keeps thumbprints unique here, but CreateCertificateList and
        /// UnZipImportCertificateList add entries without that check.
        /// </summary>
        private List<Certificate> m_CertList = new List<Certificate>();

        /// <summary>
        /// To find any instance trace loggins
        /// </summary>
        private static readonly log4net.ILog m_Logger = log4net.LogManager.GetLogger(typeof(CertificateList));

        /// <summary>
        /// Same value as GetLastError.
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
        /// Returns the live list rather than a copy, so changes made through it skip the thumbprint
        /// check in AddCertificate and are seen by every later call.
        /// </summary>
        public List<Certificate> GetCertList
        {
            get { return m_CertList; }
        }

        /// <summary>
        /// Adds the certificate unless one with the same thumbprint is already held. Returns false
        /// and records NotAttached or AlreadyExist for those cases.
        /// </summary>
        public bool AddCertificate(ICertificate certObj)
        {
            LogHelper.Debug(m_Logger, "CertificateList->Begin AddCertificate");
            bool retVal = false;
            Certificate cert;

            try
            {
                // An ICertificate of another implementing class makes this cast throw
                // InvalidCastException, which is recorded as ExceptionThrown and rethrown. A null
                // certObj passes the cast and fails the same way on the next line.
                cert = (Certificate)certObj;

                if (!cert.IsCertificateAttached())
                    throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached to ICertificate obj.");

                string thumbprint = cert.X509CertObj.Thumbprint;

                // Duplicates are matched by thumbprint, not by common name, so two certificates
                // sharing a CN but differing in thumbprint are both accepted.
                if (m_CertList.Exists(x => x.X509CertObj.Thumbprint == thumbprint))
                {
                    throw new CertMngtException(CertMngtErrorType.AlreadyExist, "The certificate by CN = " + cert.GetSubjectCommonName() + " already exists in the Certificate List");
                }

                m_CertList.Add(new Certificate(cert.X509CertObj));
                retVal = true;
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";

                LogHelper.Debug(m_Logger, "CertificateList->End AddCertificate");
            }
            catch (CertMngtException ccmEx)
            {
                retVal = false;
                m_enError = ccmEx.ErrorType;
                m_strErrorMsg = ccmEx.Message;
                LogHelper.Error(m_Logger, "CertificateList::AddCertificate() : " + m_strErrorMsg);
            }
            catch (Exception ex)
            {
                retVal = false;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                LogHelper.Error(m_Logger, "CertificateList::AddCertificate() : " + m_strErrorMsg);
                throw ex;
            }

            return retVal;
        }

        /// <summary>
        /// Removes the entry whose thumbprint matches certObj, or returns false with
        /// ItemRemoveError when no entry matches.
        /// </summary>
        public bool RemCertificate(ICertificate certObj)
        {
            LogHelper.Debug(m_Logger, "CertificateList->Begin RemCertificate");
            bool retVal = false;

            try
            {
                // A null certObj passes this cast, then fails on its first use, which surfaces as
                // ExceptionThrown.
                Certificate certTemp = (Certificate)certObj;                

                // AddCertificate stores a new wrapper, so the entry is found by thumbprint.
                retVal = m_CertList.Remove(m_CertList.Find(x => x.X509CertObj.Thumbprint == certTemp.X509CertObj.Thumbprint));

                // When nothing matches, Find yields null and removing null finds nothing, so the
                // result is false and the call ends up here.
                if (!retVal)
                    throw new CertMngtException(CertMngtErrorType.ItemRemoveError, "Failed to remove or certificate by CN = " + certTemp.GetSubjectCommonName() + " not found in the list");

                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";

                LogHelper.Debug(m_Logger, "CertificateList->End RemCertificate");
            }
            catch (CertMngtException ccmEx)
            {
                retVal = false;
                m_enError = ccmEx.ErrorType;
                m_strErrorMsg = ccmEx.Message;
                LogHelper.Error(m_Logger, "CertificateList::RemCertificate() : " + m_strErrorMsg);
            }
            catch (Exception ex)
            {
                retVal = false;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                LogHelper.Error(m_Logger, "CertificateList::RemCertificate() : " + m_strErrorMsg);
                throw ex;
            }

            return retVal;
        }

        /// <summary>
        /// Returns the entry at a zero-based index. A bad index gives null with OutOfRange: with
        /// three entries, both GetAt(3) and GetAt(-1) return null.
        /// </summary>
        public ICertificate GetAt(int uiInd)
        {
            LogHelper.Debug(m_Logger, "CertificateList->Begin GetAt");
            ICertificate pCert = null;

            try
            {
                pCert = m_CertList[uiInd];

                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";

                LogHelper.Debug(m_Logger, "CertificateList->End GetAt");
            }
            catch (ArgumentOutOfRangeException oorEx)
            {
                pCert = null;
                m_enError = CertMngtErrorType.OutOfRange;
                m_strErrorMsg = oorEx.Message;
                LogHelper.Error(m_Logger, "CertificateList::GetAt() : " + m_strErrorMsg);
            }
            catch (Exception ex)
            {
                pCert = null;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                LogHelper.Error(m_Logger, "CertificateList::GetAt() : " + m_strErrorMsg);
                throw ex;
            }

            return pCert;
        }

        /// <summary>
        /// Returns true and resets the error fields to NoError unless Clear itself throws.
        /// </summary>
        public bool ClearList()
        {
            LogHelper.Debug(m_Logger, "CertificateList->Begin ClearList");
            bool retVal = false;

            try
            {
                m_CertList.Clear();
                retVal = true;
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";

                LogHelper.Debug(m_Logger, "CertificateList->End ClearList");
            }
            catch (Exception ex)
            {
                retVal = false;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                LogHelper.Error(m_Logger, "CertificateList::ClearList() : " + m_strErrorMsg);
                throw ex;
            }

            return retVal;
        }


        /// <summary>
        /// Reads the count and leaves the error fields untouched unless an exception is caught.
        /// </summary>
        public int GetCertCount()
        {
            LogHelper.Debug(m_Logger, "CertificateList->Begin GetCertCount");
            int uiCertCount = 0;

            try
            {
                uiCertCount = m_CertList.Count;
            }
            catch (Exception ex)
            {
                uiCertCount = 0;
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                LogHelper.Error(m_Logger, "CertificateList::GetCertCount() : " + m_strErrorMsg);
                throw ex;
            }

            LogHelper.Debug(m_Logger, "CertificateList->End GetCertCount");
            return uiCertCount;
        }

        /// <summary>
        /// Create a list of Certificate from the Certificate Store by Subject Common Name List
        /// </summary>
        /// <param name="sArrCertCommonNamesList"></param>
        /// <returns></returns>
        public bool CreateCertificateList(string[] sArrCertCommonNamesList)
        {
            LogHelper.Debug(m_Logger, "CertificateList->Begin CreateCertificateList");
            bool retVal = false;

            try
            {
                // The previous contents are dropped before the names are checked, so even a null
                // or empty name array leaves the list empty.
                if (m_CertList.Count > 0)
                    m_CertList.Clear();

                if (sArrCertCommonNamesList == null || sArrCertCommonNamesList.Length == 0)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "The Common Names List is empty or NULL");

                // Load all certificates from store Personal, else from store TrustedPeople
                foreach (string certCommonName in sArrCertCommonNamesList)
                {
                    // Each name is looked up in LocalMachine only. The loop stops at the first
                    // name found in neither store and keeps the certificates found for earlier
                    // names: for names A, B and C with B missing, the list ends up holding only A,
                    // and the call returns false with NotFound.
                    X509Certificate2 certObj = CertificateMngt.FindCertByCommonName(certCommonName, m_StorePersonal, StoreLocation.LocalMachine, true);

                    if (certObj == null)
                    {
                        certObj = CertificateMngt.FindCertByCommonName(certCommonName, m_StoreWhiteList, StoreLocation.LocalMachine, true);
                        if (certObj == null)
                            throw new CertMngtException(CertMngtErrorType.NotFound, "Certificate by CN = " + certCommonName + " not found in the store");
                    }
                    m_CertList.Add(new Certificate(certObj));
                }

                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";
                retVal = true;
            }
            catch (CertMngtException cmEx)
            {
                m_enError = cmEx.ErrorType;
                m_strErrorMsg = cmEx.Message;
                LogHelper.Debug(m_Logger, "CertificateList::CreateCertificateList() : " + m_strErrorMsg);
            }
            catch (Exception bEx)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = bEx.Message;
                LogHelper.Error(m_Logger, "CertificateList::CreateCertificateList() : " + m_strErrorMsg);
                throw bEx;
            }

            LogHelper.Debug(m_Logger, "CertificateList->End CreateCertificateList");
            return retVal;
        }

        /// <summary>
        /// Writes every list entry as a .cer entry in a new zip at the given path, replacing any
        /// existing file. Returns false with EmptyOrNull, FileExtensionError or NotAttached for
        /// those cases.
        /// </summary>
        public bool ZipCertificateList(string strZipFilePath)
        {
            LogHelper.Debug(m_Logger, "CertificateList->Begin ZipCertificateList");
            bool retVal = false;

            try
            {
                if (String.IsNullOrEmpty(strZipFilePath))
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "The Zip file path is empty or NULL");

                // The extension is compared after lower-casing, so "certs.ZIP" passes while
                // "certs.zip.bak" fails.
                if (Path.GetExtension(strZipFilePath.ToLower()) != ".zip")
                    throw new CertMngtException(CertMngtErrorType.FileExtensionError, "Incorrect saving file extension");

                // ZipFile.Open in Create mode throws IOException for a file that already exists,
                // so an old archive at the path is deleted first.
                if (File.Exists(strZipFilePath))
                    File.Delete(strZipFilePath);
                
                // The archive is closed on every way out; an exception in the loop leaves the
                // entries written so far.
                using (ZipArchive zip = ZipFile.Open(strZipFilePath, ZipArchiveMode.Create))
                {
                    foreach (Certificate cert in m_CertList)
                    {
                        if (!cert.IsCertificateAttached())
                            throw new CertMngtException(CertMngtErrorType.NotAttached, "No certificate attached (cert. obj. == NULL)");

                        // Entries are named by subject common name, so two list entries sharing a
                        // CN give two entries with the same name. The readers below take every
                        // entry whatever its name.
                        ZipArchiveEntry zipEntry = zip.CreateEntry(cert.GetSubjectCommonName() + ".cer", CompressionLevel.Optimal);

                        using (Stream entryStream = zipEntry.Open())
                        {
                            using (BinaryWriter bw = new BinaryWriter(entryStream))
                            {
                                // Export with the Cert content type writes only the public
                                // certificate in DER form, without any private key.
                                bw.Write(cert.X509CertObj.Export(X509ContentType.Cert));
                            }
                        }
                    }
                }

                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";
                retVal = true;
            }
            catch (CertMngtException cXcp)
            {
                m_enError = cXcp.ErrorType;
                m_strErrorMsg = cXcp.Message;
                LogHelper.Debug(m_Logger, "CertificateList::ZipCertificateList() : " + m_strErrorMsg);
            }
            catch (Exception ex)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                LogHelper.Error(m_Logger, "CertificateList::ZipCertificateList() : " + m_strErrorMsg); ;
                throw ex;
            }

            LogHelper.Debug(m_Logger, "CertificateList->End ZipCertificateList");
            return retVal;
        }

        /// <summary>
        /// Returns the subject common name of each entry, in archive order, without touching the
        /// list. On a CertMngtException the result is the empty array set at the start, not the
        /// names read so far. On success the error fields keep the values from the previous call.
        /// </summary>
        public string[] GetCertSubjectCNListFromZip(string strZipFilePath)
        {
            LogHelper.Debug(m_Logger, "CertificateList->Begin GetCertSubjectCNListFromZip");
            string[] outArrStr = new string[] { };

            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(strZipFilePath))
                {
                    if (zip.Entries.Count == 0)
                        throw new CertMngtException(CertMngtErrorType.NotFound, "No certificate found in the ZIP archive");

                    // Sized from the entry count. Every entry must parse or the whole call fails,
                    // so no slot is left null in a returned array.
                    string[] strArrOut = new string[zip.Entries.Count];
                    int i = 0;

                    foreach (ZipArchiveEntry zipEntry in zip.Entries)
                    {
                        // Directory entries and empty files report Length 0, so an archive holding
                        // either is rejected as DataError.
                        if (zipEntry.Length == 0)
                            throw new CertMngtException(CertMngtErrorType.DataError, zipEntry.Name + " data length == 0 in the ZIP archive");

                        using (BinaryReader certReader = new BinaryReader(zipEntry.Open()))
                        {
                            // The uncompressed length is cast to int because ReadBytes takes an
                            // int count.
                            byte[] certData = certReader.ReadBytes((int)(zipEntry.Length));

                            if (certData == null || certData.Length == 0)
                                throw new CertMngtException(CertMngtErrorType.ReadError, zipEntry.Name + " data read error");

                            // Bytes that do not parse as a certificate make this constructor throw
                            // CryptographicException, which is recorded as ExceptionThrown and
                            // rethrown.
                            X509Certificate2 cert2 = new X509Certificate2(certData);

                            if (cert2 == null)
                                throw new CertMngtException(CertMngtErrorType.LoadError, zipEntry.Name + " load error");

                            strArrOut[i] = CertificateParamHelper.GetCommonName(cert2.Subject);

                            i++;
                        }
                    }

                    zip.Dispose();
                    outArrStr = strArrOut;
                }
            }
            catch(CertMngtException cXcp)
            {
                m_enError = cXcp.ErrorType;
                m_strErrorMsg = cXcp.Message;
                LogHelper.Error(m_Logger, "CertificateList::GetCertSubjectCNListFromZip() : " + m_strErrorMsg);
            }
            catch (Exception ex)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                LogHelper.Error(m_Logger, "CertificateList::GetCertSubjectCNListFromZip() : " + m_strErrorMsg);
                throw ex;
            }
            
            LogHelper.Debug(m_Logger, "CertificateList->End GetCertSubjectCNListFromZip");
            return outArrStr;
        }

        /// <summary>
        /// Replaces the list with the certificates read from the archive. The list is emptied
        /// before the archive is opened, so a missing file or a bad entry leaves it empty, or
        /// holding only the entries read before the failure.
        /// </summary>
        public bool UnZipImportCertificateList(string strZipFilePath)
        {
            LogHelper.Debug(m_Logger, "CertificateList->Begin UnZipImportCertificateList");
            bool retVal = false;

            try
            {
                if (m_CertList.Count > 0)
                    m_CertList.Clear();

                using (ZipArchive zip = ZipFile.OpenRead(strZipFilePath))
                {
                    if (zip.Entries.Count == 0)
                        throw new CertMngtException(CertMngtErrorType.NotFound, "No certificate found in the ZIP archive");

                    foreach (ZipArchiveEntry zipEntry in zip.Entries)
                    {
                        if (zipEntry.Length == 0)
                            throw new CertMngtException(CertMngtErrorType.DataError, zipEntry.Name + " data length == 0 in the ZIP archive");

                        using (BinaryReader certReader = new BinaryReader(zipEntry.Open()))
                        {
                            byte[] certData = certReader.ReadBytes((int)(zipEntry.Length));

                            if (certData == null || certData.Length == 0)
                                throw new CertMngtException(CertMngtErrorType.ReadError, zipEntry.Name + " data read error");

                            X509Certificate2 cert2 = new X509Certificate2(certData);

                            if (cert2 == null)
                                throw new CertMngtException(CertMngtErrorType.LoadError, zipEntry.Name + " load error");

                            m_CertList.Add(new Certificate(cert2));
                        }
                    }

                    zip.Dispose();
                    // Success sets only the return value: the error fields keep whatever the
                    // previous call recorded.
                    retVal = true;
                }
            }
            catch (CertMngtException cXcp)
            {
                m_enError = cXcp.ErrorType;
                m_strErrorMsg = cXcp.Message;
                LogHelper.Debug(m_Logger, "CertificateList::UnZipImportCertificateList() : " + m_strErrorMsg);
            }
            catch (Exception ex)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                LogHelper.Error(m_Logger, "CertificateList::UnZipImportCertificateList() : " + m_strErrorMsg); ;
                throw ex;
            }

            LogHelper.Debug(m_Logger, "CertificateList->End UnZipImportCertificateList");
            return retVal;
        }

        /// <summary>
        /// Kind of the last recorded outcome; the notes on m_enError say which calls leave it
        /// unchanged.
        /// </summary>
        public CertMngtErrorType GetLastError()
        {
            return m_enError;
        }

        /// <summary>
        /// Message of the last recorded outcome, to be read together with GetLastError.
        /// </summary>
        public String GetErrorMessage()
        {
            return m_strErrorMsg;
        }
    }
}
