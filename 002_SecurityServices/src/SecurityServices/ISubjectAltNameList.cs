using System.Runtime.InteropServices;

namespace SecurityServices
{
    /// <summary>
    /// Dual COM interface of the subject alternative names list (SubjectAltNameList); keep member
    /// order stable.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISubjectAltNameList
    {
        bool AddSubjectAlternativeName(SanType enSanType, string strSanValue);

        bool RemSubjectAlternativeName(SanType enSanType, string strSanValue);

        bool ClearSubjectAlternativeNames();

        int GetSubjectAlternativeNamesCount();

        void GetSubjectAlternativeNameByInd(int iInd, out SanElement stSanElem);

        CertMngtErrorType GetLastError();

        string GetErrorMessage();
    }
}
