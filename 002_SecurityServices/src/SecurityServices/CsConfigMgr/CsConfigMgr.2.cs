/*
 * Declares the dual COM interface used to read a CS configuration file under a password, pass it
 * to a security server through a raw pointer and fetch the DTM error list, plus its integer result
 * codes.
 */
using System;
using System.IO.Compression;
using System.Runtime.InteropServices;
using log4net;
using Microsoft.Win32.SafeHandles;
using System.Data.SqlTypes;
using Cae.Data.Model;
using System.Security;
using System.Xml.Serialization;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;
using System.Security.Policy;

namespace SecurityServices.CsConfigMgr
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICsConfigMgr
    {
        int ReadCSConfig(string sPathFile, string sCSConfigPassword);
        int ProvideToSecurityServer(IntPtr iPtrSecurity, string userPsswrd);
        void GetDTMErrorList([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] ref string[] lDTMErrorList);
        int GetDTMErrorListLenght();
    }

    /// <summary>
    /// Follows the HRESULT sign convention: every E_ value is negative, running consecutively from
    /// -2147483647 to -2147483638, so a result &lt; 0 test catches each of them, while
    /// S_NO_ACCESS_RIGHT, being 2, passes that test as a success.
    /// </summary>
    [ComVisible(true)]
    public enum INTEROP_RETURN_VALUES
    {
        S_OK = 0,
        S_FALSE = 1,
        S_NO_ACCESS_RIGHT = 2,
        E_ERROR = -2147483647,
        E_CSCONFIG_NOT_LOADED = -2147483646,
        E_PATH_ISSUE = -2147483645,
        E_CANNOT_FIND_SERVER = -2147483644,
        E_CANNOT_CONNECT_SERVER = -2147483643,
        E_ERROR_IN_WRAPPER = -2147483642,
        E_NO_SUPERVISOR_LOGIN = -2147483641,
        E_CANNOT_CREATE_SERVER = -2147483640,
        E_NO_SUPERVISOR_IN_FILE = -2147483639,
        E_DTM_RIGHT_INCORRECT_IN_FILE = -2147483638
    }
}
