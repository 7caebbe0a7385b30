/*
 * Declares the dual COM interface for an ICertificate list: editing and indexing entries, building
 * it from common names, and zipping or unzipping it.
 */
using System.Runtime.InteropServices;
using System.IO.Compression;
using System.Diagnostics.Eventing;
using log4net;
using SE.CS.PKI.Common;

namespace SecurityServices
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICertificateList
    {
        bool AddCertificate(ICertificate certObj);
        bool RemCertificate(ICertificate certObj);
        ICertificate GetAt(int uiInd);
        bool ClearList();
        int GetCertCount();
        bool CreateCertificateList(string[] sArrCertCommonNamesList);
        bool ZipCertificateList(string strZipFilePath);
        string[] GetCertSubjectCNListFromZip(string strZipFilePath);
        bool UnZipImportCertificateList(string strZipFilePath);
        /// <summary>
        /// The bool members give no reason when they return false; this and GetErrorMessage are the
        /// interface's only way to read one.
        /// </summary>
        CertMngtErrorType GetLastError();
        string GetErrorMessage();
    };
}
