/*
 * Keeps an in-memory list of certificate Subject Alternative Name entries, each a pair of SAN type
 * and string value. It also records the outcome of the latest operation as an error type and
 * message, which callers read through the GetError properties or through GetLastError and
 * GetErrorMessage. Add refuses an exact type-and-value duplicate, Remove matches on the same pair,
 * and lookups go by index from 0 to Count-1. Expected failures are recorded and reported as a
 * false return, while unexpected exceptions are recorded and then rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SecurityServices
{
    /// <summary>
    /// Certificate SAN Element
    /// </summary>
    public struct SanElement
    {
        /// <summary>
        /// Plain public fields, so the default struct equality that List.Remove relies on compares
        /// instances field by field.
        /// </summary>
        public SanType m_enSanType;
        public string m_strSanValue;

        /// <summary>
        /// Property that returns the SAN type
        /// </summary>
        public SanType GetSANType
        {
            get { return m_enSanType; }
        }

        /// <summary>
        /// Property that returns the SAN value
        /// </summary>
        public string GetSANValue
        {
            get { return m_strSanValue; }
        }
    }

    /// <summary>
    /// No locking is done; the list and the error fields are shared by every call on an instance.
    /// </summary>
    public class SubjectAltNameList : ISubjectAltNameList
    {
        private static readonly log4net.ILog m_Logger = log4net.LogManager.GetLogger(typeof(SubjectAltNameList));
        #region CLASS MEMBERS

        /// <summary>
        /// Error
        /// </summary>
        private CertMngtErrorType m_enError = CertMngtErrorType.NoError;
        /// <summary>
        /// Error message
        /// </summary>
        private string m_strErrorMsg = "No error";
        /// <summary>
        /// SAN list
        /// </summary>
        private List<SanElement> m_SANnamesList = new List<SanElement>();

        #endregion

        #region CLASS PROPERTIES

        /// <summary>
        /// Property that returns the Certificate manager error type
        /// </summary>
        public CertMngtErrorType GetErrorType { get { return m_enError; } }

        /// <summary>
        /// Property that returns the Certificate manager error detailed message
        /// </summary>
        public string GetErrorMsg { get { return m_strErrorMsg; } }

        /// <summary>
        /// Returns the internal list itself, so entries added or removed through it skip the
        /// duplicate check and leave the error fields unchanged.
        /// </summary>
        public List<SanElement> GetSANnamesList {get {return m_SANnamesList;}}
        #endregion

        #region CLASS METHODS


        /// <summary>
        /// Add Subject Alternative Name
        /// </summary>
        /// <param name="enSanType">SAN type</param>
        /// <param name="strSanValue">SAN value</param>
        /// <returns></returns>
        public bool AddSubjectAlternativeName(SanType enSanType, string strSanValue)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "SubjectAltNameList->Begin AddSubjectAlternativeName");
            bool bRetVal = false;
            try
			{
                SanElement stSan;
                stSan.m_enSanType = enSanType;
                stSan.m_strSanValue = strSanValue;

                // A duplicate means both type and value match, with strings compared by ==. The
                // same value under a different type is accepted, so adding one value under two
                // distinct types gives two entries.
                if (m_SANnamesList.Exists(x => x.GetSANType == enSanType &&
                    x.GetSANValue == strSanValue))
                {
                    // Thrown only to reach the catch below, which turns it into a recorded
                    // AlreadyExist error and a false return; the list stays unchanged.
                    throw new CertMngtException(CertMngtErrorType.AlreadyExist, "Type = " + enSanType.ToString() + ", Value = " + strSanValue + " already exists in the Subject Alternative Names list");
                }
				m_SANnamesList.Add(stSan);
                bRetVal = true;
				m_enError = CertMngtErrorType.NoError; 
				m_strErrorMsg = "No Error";
                Log4NetHelper.LogHelper.Debug(m_Logger, "SubjectAltNameList->End AddSubjectAlternativeName");
			}
			catch (CertMngtException ex)
			{
				// Expected failures end here: the error is recorded and bRetVal stays false, so
				// the caller gets false instead of an exception.
				m_enError = ex.ErrorType;
				m_strErrorMsg = ex.Message;
				Log4NetHelper.LogHelper.Error(m_Logger, "SubjectAltNameList::AddSubjectAlternativeName() : " + m_strErrorMsg);
			}
			catch (Exception ex)
			{
				bRetVal = false;
				m_enError = CertMngtErrorType.ExceptionThrown;
				m_strErrorMsg = ex.Message;
				Log4NetHelper.LogHelper.Error(m_Logger, "SubjectAltNameList::AddSubjectAlternativeName() : " + m_strErrorMsg);
				// Any other failure is recorded first and then propagated to the caller.
				throw ex;
            }

            return bRetVal;
        }

        /// <summary>
        /// Remove Subject Alternative Name
        /// </summary>
        /// <param name="enSanType">SAN type</param>
        /// <param name="strSanValue">SAN value</param>
        /// <returns></returns>
        public bool RemSubjectAlternativeName(SanType enSanType, string strSanValue)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "SubjectAltNameList->Begin RemSubjectAlternativeName");
            bool bRetVal = false;
            SanElement stSan;
            try
			{
                stSan.m_enSanType = enSanType;
                stSan.m_strSanValue = strSanValue;
                // Removes only the first entry equal in both type and value. Add keeps pairs
                // unique, so at most one match exists unless the list was changed through
                // GetSANnamesList.
                bRetVal = m_SANnamesList.Remove(stSan);
                // A missing pair becomes an ItemRemoveError that the catch below records, so the
                // method returns false rather than throwing.
                if(!bRetVal)
                    throw new CertMngtException(CertMngtErrorType.ItemRemoveError, "Failed to remove or Subject Alternative Name by Type = " + enSanType.ToString() + ", Value = " + strSanValue + " not found in the list");
                m_enError = CertMngtErrorType.NoError;
				m_strErrorMsg = "No Error";
			}
			catch (CertMngtException ex)
			{
				m_enError = ex.ErrorType;
				m_strErrorMsg = ex.Message;
				Log4NetHelper.LogHelper.Error(m_Logger, "SubjectAltNameList::RemSubjectAlternativeName() : " + m_strErrorMsg);
			}
			catch (Exception ex)
			{
				bRetVal = false;
				m_enError = CertMngtErrorType.ExceptionThrown;
				m_strErrorMsg = ex.Message;
				Log4NetHelper.LogHelper.Error(m_Logger, "SubjectAltNameList::RemSubjectAlternativeName() : " + m_strErrorMsg);
				throw ex;
            }
            return bRetVal;
        }

        /// <summary>
        /// Clear all SAN elements from list 
        /// </summary>
        /// <returns></returns>
        public bool ClearSubjectAlternativeNames()
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "SubjectAltNameList->Begin ClearSubjectAlternativeNames");
            bool bRetVal = false;
            try
			{
				// Clearing an already empty list still succeeds and returns true.
				m_SANnamesList.Clear();
                bRetVal = true;
				m_enError = CertMngtErrorType.NoError; 
				m_strErrorMsg = "No Error";
                Log4NetHelper.LogHelper.Debug(m_Logger, "SubjectAltNameList->End ClearSubjectAlternativeNames");
			}
			catch (Exception ex)
			{
				bRetVal = false;
				m_enError = CertMngtErrorType.ExceptionThrown;
				m_strErrorMsg = ex.Message;
				Log4NetHelper.LogHelper.Error(m_Logger, "SubjectAltNameList::ClearSubjectAlternativeNames() : " + m_strErrorMsg);
				throw ex;
            }
            return bRetVal;
        }

        /// <summary>
        /// Get SAN elements count 
        /// </summary>
        /// <returns></returns>
        public int GetSubjectAlternativeNamesCount()
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "SubjectAltNameList->Begin GetSubjectAlternativeNamesCount");
            int iRetVal = 0;
            try
			{
				// On success the previous error type and message are left as they were, whereas
				// Add, Remove, Clear and the index lookup reset them.
				iRetVal = m_SANnamesList.Count;
			}
			catch (Exception ex)
			{
                iRetVal = 0;
				m_enError = CertMngtErrorType.ExceptionThrown;
				m_strErrorMsg = ex.Message;
				Log4NetHelper.LogHelper.Error(m_Logger, "SubjectAltNameList::GetSubjectAlternativeNamesCount() : " + m_strErrorMsg);
				throw ex;
			}
            Log4NetHelper.LogHelper.Debug(m_Logger, "SubjectAltNameList->End GetSubjectAlternativeNamesCount");
            return iRetVal;
        }


        /// <summary>
        /// Get SAN element my index 
        /// </summary>
        /// <param name="iInd">index</param>
        /// <param name="stSanElem">returned SAN element</param>
        public void GetSubjectAlternativeNameByInd(int iInd, out SanElement stSanElem)
        {
            Log4NetHelper.LogHelper.Debug(m_Logger, "SubjectAltNameList->Begin GetSubjectAlternativeNameByInd");
			// Assigned before the try, so the out parameter holds a default element, with the
			// enum's zero value and a null string, until the copy below succeeds.
			stSanElem = new SanElement();

			try
			{
				// The list indexer throws ArgumentOutOfRangeException for an index below 0 or at
				// or above Count. With two entries, only 0 and 1 are valid, and index 2 lands in
				// the first catch.
				stSanElem.m_enSanType = m_SANnamesList[iInd].m_enSanType;
                stSanElem.m_strSanValue = m_SANnamesList[iInd].m_strSanValue;

				m_enError = CertMngtErrorType.NoError;
				m_strErrorMsg = "No Error";
			}
			catch (ArgumentOutOfRangeException ex)
			{
				m_enError = CertMngtErrorType.OutOfRange;
				m_strErrorMsg = ex.Message;
				Log4NetHelper.LogHelper.Error(m_Logger, "SubjectAltNameList::GetSubjectAlternativeNameByInd() : " + m_strErrorMsg);
				// Recorded as OutOfRange and then rethrown with its original stack trace, so the
				// caller still sees the exception.
				throw;
			}
			catch (Exception ex)
			{
				m_enError = CertMngtErrorType.ExceptionThrown;
				m_strErrorMsg = ex.Message;
				Log4NetHelper.LogHelper.Error(m_Logger, "Certificate::GetSubjectAlternativeNameByInd() : " + m_strErrorMsg);
				throw;
			}
            Log4NetHelper.LogHelper.Debug(m_Logger, "SubjectAltNameList->End GetSubjectAlternativeNameByInd");
        }
        #endregion

        #region Property GetLastError
        /// <summary>
        /// Reads the same field as GetErrorType, which holds the outcome of the last method that
        /// set it.
        /// </summary>
        public CertMngtErrorType GetLastError() { return m_enError; }
        #endregion

        #region Property GetErrorMessage
        public string GetErrorMessage() { return m_strErrorMsg; }
        #endregion
    }
}
