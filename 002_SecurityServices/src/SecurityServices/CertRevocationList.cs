/*
 * Wraps a CRL object from SE.CS.PKI.Common, together with an optional linked X509Certificate2,
 * behind ICertRevocationList. Through it callers get the CRL's dates, issuer, version, raw bytes
 * and OID, and can check a certificate against it. Each accessor of the wrapped CRL first requires
 * the CRL to be present, then reads one value from it. It records the outcome in a static error
 * type and message, logs failures through log4net, and rethrows its own CertMngtException
 * failures. Because the error fields are static, GetLastError and GetErrorMessage report the most
 * recent recorded outcome of any instance in the process, not only of the one being queried.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;
namespace SecurityServices
{
    public class CertRevocationList : ICertRevocationList
    {
        //*******************************************************************
        // Logger
        //*******************************************************************
        private static readonly log4net.ILog m_Logger = log4net.LogManager.GetLogger(typeof(CertRevocationList));
        /// <summary>
        /// The wrapped CRL. While it is null, every CRL accessor below throws a CertMngtException
        /// with NotFound instead of returning a value.
        /// </summary>
        private SE.CS.PKI.Common.IX509Crl m_IX509Crl;
        /// <summary>
        /// Certificate linked to the CRL. It is exposed raw through GetLinkedCert and wrapped in a
        /// Certificate by GetLinkedCertificate.
        /// </summary>
        private X509Certificate2 m_X509Cert2;

        //*******************************************************************
        // Last error type.
        //*******************************************************************
        static CertMngtErrorType m_enError = CertMngtErrorType.NoError;

        //*******************************************************************
        // Text version of last error for developer use only.
        // Don't localize this string.
        //*******************************************************************
        static string m_strErrorMsg = "No error";

        //*******************************************************************
        // Error reporting methods
        //*******************************************************************
        public CertMngtErrorType GetErrorType
        {
            // Reads the static error field, so the value reflects the last recorded outcome across
            // all instances, not just this one.
            get
            {
                return m_enError;
            }
        }


        public string GetErrorMsg
        {
            get
            {
                return m_strErrorMsg;
            }
        }

        /// <summary>
        /// Returns the wrapped CRL object itself, which is null for an instance built with the
        /// default constructor.
        /// </summary>
        public SE.CS.PKI.Common.IX509Crl GetIX509Crl
        {
            get
            {
                return m_IX509Crl;
            }
        }

        public System.Security.Cryptography.X509Certificates.X509Certificate2 GetLinkedCert
        {
            get
            {
                return m_X509Cert2;
            }
        }



        /// <summary>
        /// Default constructor, the child class must be created with an empty ctor else the interface will not work!!
        /// </summary>
        public CertRevocationList()
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertRevocationList->Begin ctor");
            // With both fields null, every CRL accessor throws NotFound and GetLinkedCertificate
            // returns null.
            m_IX509Crl = null;
            m_X509Cert2 = null;
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertRevocationList->End ctor");
        }

        /// <summary>
        /// Constructor with param.
        /// </summary>
        /// <param name="x509Crl"> m_IX509Crl param </param>
        /// <param name="x509Cert2"> m_X509Cert2 param </param>
        public CertRevocationList(SE.CS.PKI.Common.IX509Crl x509Crl, X509Certificate2 x509Cert2)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertRevocationList->Begin ctor");
            // Both arguments are stored as given, with no null check. A null x509Crl therefore
            // behaves like the default constructor for all CRL accessors.
            m_IX509Crl  = x509Crl;
            m_X509Cert2 = x509Cert2;
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertRevocationList->End ctor");
        }



        /// <summary>
        /// Destructor
        /// </summary>
        ~CertRevocationList()
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertRevocationList->Begin destr");
            // The finalizer leaves the linked certificate alone: it is the caller's certificate.
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertRevocationList->End destr");
        }

        /// <summary>
        /// This method return last error type (e.g. : NoError).
        /// </summary>
        /// <returns> Last error type </returns>
        public CertMngtErrorType GetLastError()
        {
            // Same static value as the GetErrorType property. The method and the property are
            // interchangeable.
            return m_enError;
        }

        /// <summary>
        /// return last error message.
        /// </summary>
        /// <returns> last error message </returns>
        public string GetErrorMessage()
        {
            return m_strErrorMsg;
        }

        /// <summary>
        /// Create and return the certificated linked to the CRL.
        /// </summary>
        /// <returns> Certificate linked to the CRL. </returns>
        public ICertificate GetLinkedCertificate()
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertRevocationList->Begin GetLinkedCertificate");
            // Stays null and is returned as such when no certificate is linked, so callers must
            // check the result.
            ICertificate pICert = null;
            try
            {
                // A success here does not reset the shared error state, so GetLastError keeps
                // whatever an earlier call recorded.
                if(m_X509Cert2 != null)                
                    pICert = new Certificate(m_X509Cert2);                
            }
            catch (Exception ex)
            {
                // A failure inside the Certificate constructor is recorded as ExceptionThrown and
                // then rethrown unchanged with a bare throw.
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                Log4NetHelper.LogHelper.Error(m_Logger, "CertRevocationList::GetLinkedCertificate() : " + m_strErrorMsg);
                throw;
            }
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertRevocationList->End GetLinkedCertificate");
            return pICert;
        }


        /// <summary>
        /// Returns the updated date of the CRL
        /// </summary>
        /// <returns> CRL updated date </returns>
        public long EffectiveDate()
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertRevocationList->Begin EffectiveDate");
            long lUpdated = 0;
            try
            {
                // Example: on a default-constructed instance this throws NotFound. The catch below
                // then stores NotFound and the message "No CRL found (m_IX509Crl == NULL)" before
                // rethrowing, so GetLastError returns NotFound afterwards.
                if(m_IX509Crl == null)
                    throw new CertMngtException(CertMngtErrorType.NotFound,"No CRL found (m_IX509Crl == NULL)");

                // The DateTime from the CRL is turned into a long by
                // CertificateParamHelper.ConvertDateTime2TimeT. The unit and epoch of the result
                // are set by that helper.
                lUpdated = CertificateParamHelper.ConvertDateTime2TimeT(m_IX509Crl.EffectiveDate);

                // Success overwrites the shared error state, clearing any error left by an earlier
                // call on any instance.
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";

            }
            catch (CertMngtException scmNull)
            {
                // CertMngtException carries its own ErrorType, so NotFound or EmptyOrNull reach
                // the shared state unchanged.
                m_enError = scmNull.ErrorType;
                m_strErrorMsg = scmNull.Message;
                Log4NetHelper.LogHelper.Error(m_Logger,"CertRevocationList::EffectiveDate() : " + m_strErrorMsg);
                throw scmNull;
            }
            catch (Exception e)
            {
                // Any other exception, including one thrown by the date conversion, is recorded as
                // the generic ExceptionThrown with the exception's message.
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                Log4NetHelper.LogHelper.Error(m_Logger, "CertRevocationList::EffectiveDate() : " + m_strErrorMsg);
                throw e;
            }


            Log4NetHelper.LogHelper.Debug(m_Logger, "CertRevocationList->End EffectiveDate");
            return lUpdated;
        }

        /// <summary>
        /// Returns the next update date of the CRL
        /// </summary>
        /// <returns> Next updated CRL date </returns>
        public long NextUpdate()
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertRevocationList->Begin NextUpdate");
            long lNextUpdate = 0;
            try
            {
                if (m_IX509Crl == null)
                    throw new CertMngtException(CertMngtErrorType.NotFound, "No CRL found (m_IX509Crl == NULL)");

                // NextUpdate is optional in the CRL. A missing value is reported as EmptyOrNull,
                // which callers can tell apart from NotFound for a missing CRL.
                if(!m_IX509Crl.NextUpdate.HasValue)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull, "The CRL NextUpdate date == NULL");

                // The cast to DateTime cannot fail here because HasValue was checked just above.
                lNextUpdate = CertificateParamHelper.ConvertDateTime2TimeT((DateTime)m_IX509Crl.NextUpdate);

                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";

            }
            catch (CertMngtException scmNull)
            {
                m_enError = scmNull.ErrorType;
                m_strErrorMsg = scmNull.Message;
                Log4NetHelper.LogHelper.Error(m_Logger, "CertRevocationList::NextUpdate() : " + m_strErrorMsg);
                throw scmNull;
            }
            catch (Exception e)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                Log4NetHelper.LogHelper.Error(m_Logger, "CertRevocationList::NextUpdate() : " + m_strErrorMsg);
                throw e;
            }


            Log4NetHelper.LogHelper.Debug(m_Logger, "CertRevocationList->End NextUpdate");
            return lNextUpdate;
        }

        /// <summary>
        /// Returns the issuer distinguished name of the CRL
        /// </summary>
        /// <returns> CRL issuer name </returns>
        public string GetIssuerDN()
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertRevocationList->Begin NextUpdate");
            string strName = "";
            try
            {
                if (m_IX509Crl == null)
                    throw new CertMngtException(CertMngtErrorType.NotFound, "No CRL found (m_IX509Crl == NULL)");

                // If Issuer were null, reading Name throws a NullReferenceException, which the
                // general catch records as ExceptionThrown.
                strName = m_IX509Crl.Issuer.Name;

                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";

            }
            catch (CertMngtException scmNull)
            {
                m_enError = scmNull.ErrorType;
                m_strErrorMsg = scmNull.Message;
                Log4NetHelper.LogHelper.Error(m_Logger, "CertRevocationList::NextUpdate() : " + m_strErrorMsg);
                throw scmNull;
            }
            catch (Exception e)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                Log4NetHelper.LogHelper.Error(m_Logger, "CertRevocationList::NextUpdate() : " + m_strErrorMsg);
                throw e;
            }


            Log4NetHelper.LogHelper.Debug(m_Logger, "CertRevocationList->End NextUpdate");
            return strName;
        }

        /// <summary>
        /// Returns version number of the X509 CRL 
        /// </summary>
        /// <returns> Version </returns>
        public string Version()
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertRevocationList->Begin Version");
            string strVersion = "";

            try
            {
                if(m_IX509Crl == null)
                    throw new CertMngtException(CertMngtErrorType.NotFound,"No CRL found (m_IX509Crl == NULL)");

                // The version is passed through as the string the CRL object provides, with no
                // parsing or formatting.
                strVersion = m_IX509Crl.Version;
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";

            }
            catch (CertMngtException scmNull)
            {
                m_enError = scmNull.ErrorType;
                m_strErrorMsg = scmNull.Message;
                Log4NetHelper.LogHelper.Error(m_Logger,"CertRevocationList::Version() : " + m_strErrorMsg);
                throw scmNull;
            }
            catch (Exception e)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = e.Message;
                Log4NetHelper.LogHelper.Error(m_Logger, "CertRevocationList::Version() : " + m_strErrorMsg);
                throw e;
            }


            Log4NetHelper.LogHelper.Debug(m_Logger, "CertRevocationList->End Version");
            return strVersion;
        }

  
        /// <summary>
        /// Returns the total size of the X509 CRL
        /// </summary>
        /// <returns> X509 CRL's total size </returns>
        public uint GetRawDataLength()
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertRevocationList->Begin GetRawDataLength");
            uint uLength = 0;

            try
            {
                if(m_IX509Crl == null)
                    throw new CertMngtException(CertMngtErrorType.NotFound,"No CRL found (m_IX509Crl == NULL)");

                // The count is the number of bytes in RawData. For example, a 1024-byte encoded
                // CRL returns 1024.
                uLength = (uint)m_IX509Crl.RawData.Length;
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";
            }
            catch (CertMngtException scmNull)
            {
                m_enError = scmNull.ErrorType;
                m_strErrorMsg = scmNull.Message;
                Log4NetHelper.LogHelper.Error(m_Logger,"CertRevocationList::GetRawDataLength() : " + m_strErrorMsg);
                throw scmNull;
            }
            catch (Exception ex)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                Log4NetHelper.LogHelper.Error(m_Logger, "CertRevocationList::GetRawDataLength() : " + m_strErrorMsg);
            }


            Log4NetHelper.LogHelper.Debug(m_Logger, "CertRevocationList->End GetRawDataLength");
            return uLength;
        }


        /// <summary>
        /// Returns the X509 CRL raw data in a byte array
        /// </summary>
        /// <returns> X509 CRL raw data stored in uint8 array </returns>
        public byte[] GetRawData()
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertRevocationList->Begin GetRawData");
            byte[] pData = {};

            try
            {
                if(m_IX509Crl == null)
                    throw new CertMngtException(CertMngtErrorType.NotFound,"No CRL found (m_IX509Crl == NULL)");

                // The array comes straight from RawData. GetRawDataLength reports the length of
                // the same RawData property.
                pData = (byte[])m_IX509Crl.RawData;
                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";
            }
            catch (CertMngtException scmNull)
            {
                m_enError = scmNull.ErrorType;
                m_strErrorMsg = scmNull.Message;
                Log4NetHelper.LogHelper.Error(m_Logger, "CertRevocationList::GetRawData() : " + m_strErrorMsg);
                throw scmNull;
            }
            catch (Exception ex)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                Log4NetHelper.LogHelper.Error(m_Logger, "CertRevocationList::GetRawData() : " + m_strErrorMsg);
                throw ex;
            }


            Log4NetHelper.LogHelper.Debug(m_Logger, "CertRevocationList->End GetRawData");
            return pData;
        }

        /// <summary>
        /// Retrieves the OID of the CRL.
        /// </summary>
        /// <param name="stOid"> FriendlyName and value of the OID </param>
        public void GetOid(out Struct_Oid stOid)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertRevocationList->Begin GetOid");
            // An out parameter must be assigned before a normal return, so an empty Struct_Oid is
            // created first and then filled in.
            stOid = new Struct_Oid();
            try
            {
                if(m_IX509Crl == null)
                    throw new CertMngtException(CertMngtErrorType.NotFound,"No CRL found in the ICertRevocationList (m_IX509Crl == NULL)");

                // The OID is checked separately so that a missing OID is reported as EmptyOrNull,
                // while a missing CRL is reported as NotFound.
                if(m_IX509Crl.Oid == null)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull,"No Oid provided in the CRL (IX509Crl.Oid == NULL)");

                // Both the friendly name and the dotted value are copied into the struct's fields.
                // Neither is checked for null.
                stOid.m_strFriendlyName = m_IX509Crl.Oid.FriendlyName;
                stOid.m_strValue 		= m_IX509Crl.Oid.Value;

                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";

            }
            catch (CertMngtException scmNull)
            {
                m_enError = scmNull.ErrorType;
                m_strErrorMsg = scmNull.Message;
                Log4NetHelper.LogHelper.Error(m_Logger, "CertRevocationList::GetOid() : " + m_strErrorMsg);
                throw scmNull;
            }
            catch (Exception ex)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                Log4NetHelper.LogHelper.Error(m_Logger, "CertRevocationList::GetOid() : " + m_strErrorMsg);
                throw ex;
            }


            Log4NetHelper.LogHelper.Debug(m_Logger, "CertRevocationList->End GetOid");
            return;
        }


        /// <summary>
        /// Checks to see whether the passed certificate is contained in the CRL.
        /// </summary>
        /// <param name="pICert"> Contains the X509 certificate </param>
        /// <returns> true if it is contained in the CRL, otherwise false </returns>
        public bool IsRevoked(ICertificate pICert)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "CertRevocationList->Begin IsRevoked");
            bool bReturnValue = false;
            try
            {
                // The CRL is checked before the argument, so a call with no CRL and a null
                // certificate reports NotFound, not EmptyOrNull.
                if(m_IX509Crl == null)
                    throw new CertMngtException(CertMngtErrorType.NotFound,"No CRL found (m_IX509Crl == NULL)");

                // The explicit cast needs the concrete Certificate class. A null argument casts to
                // null and is caught next as EmptyOrNull, while another ICertificate
                // implementation throws InvalidCastException, which is recorded as
                // ExceptionThrown.
                Certificate pMyCert = (Certificate)pICert;

                if (pMyCert == null)
                    throw new CertMngtException(CertMngtErrorType.EmptyOrNull,"ICertificate obj. is NULL");

                // A Certificate object can exist without an underlying X509 certificate. That case
                // is reported as NotAttached, because there is nothing to look up in the CRL.
                if(!pMyCert.IsCertificateAttached())
                    throw new CertMngtException(CertMngtErrorType.NotAttached,"No certificate attached to ICertificate");

                // The revocation lookup itself is delegated to the wrapped CRL, which receives the
                // underlying X509 certificate object.
                bReturnValue = m_IX509Crl.IsRevoked(pMyCert.X509CertObj);

                m_enError = CertMngtErrorType.NoError;
                m_strErrorMsg = "No Error";

            }
            catch (CertMngtException scmNull)
            {
                // Errors from the three checks above reach the shared state with their own type:
                // NotFound, EmptyOrNull or NotAttached.
                m_enError = scmNull.ErrorType;
                m_strErrorMsg = scmNull.Message;
                Log4NetHelper.LogHelper.Error(m_Logger, "CertRevocationList::IsRevoked() : " + m_strErrorMsg);
                throw scmNull;
            }
            catch (Exception ex)
            {
                m_enError = CertMngtErrorType.ExceptionThrown;
                m_strErrorMsg = ex.Message;
                Log4NetHelper.LogHelper.Error(m_Logger, "CertRevocationList::IsRevoked() : " + m_strErrorMsg);
                throw ex;
            }


            Log4NetHelper.LogHelper.Debug(m_Logger, "CertRevocationList->End IsRevoked");
            return bReturnValue;
        }
    }
}
