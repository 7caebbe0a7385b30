// Stand-in for the part of the security server's interop types (UnitySecurityServer, ProgID
// SecurityServer.SecurityServer.1) that the first commit lacks: the interfaces and coclass interfaces
// that SecurityServerHelper, SecurityServerTools and CsConfigMgr call, with only the members they call.
// The server's type library is not available, so the GUIDs below are new ones made for this stand-in,
// not the server's, and the members carry no DispIds. SecurityServer names the in-memory stand-in
// (SecurityServerStandIn.cs) as its coclass, so `new UnitySecurityServer.SecurityServer()` creates it.
using System.Collections;
using System.Runtime.InteropServices;

namespace UnitySecurityServer
{
    [ComImport]
    [Guid("AA80B2B5-C7F8-46EE-B348-5482DFFC0C2C")]
    [CoClass(typeof(SecurityServerStandIn))]
    public interface SecurityServer : ISecurityServer
    {
    }

    /// <summary>A session opened by ISecurityServer.Login.</summary>
    [ComImport]
    [Guid("413E0FE9-29F6-4167-A139-DCA422CCA7AD")]
    public interface ISecurity
    {
        ISecurityUser GetConnectedUser();
        ISecurityUsers GetUsersInterface();
        ISecurityProducts GetProductsInterface();
        ISecuritySecurityPolicies GetSecurityPoliciesInterface();
        ISecurityCertificates GetCertificatesInterface();
        void DeleteAuthenticationInfosInterface();
        void SetFileNameofImportedCsConfig(string fileName);
        void Save();
        void Close();
    }

    [ComImport]
    [Guid("789F3011-D0AF-4108-99A9-3C2F210D3052")]
    public interface Security : ISecurity
    {
    }

    [ComImport]
    [Guid("7CFF556F-ADEB-4B47-828B-CCBDEDF9F80C")]
    public interface ISecurityUsers : IEnumerable
    {
        short IsUserExist(string userName);
        User Add(string userName, string password, eSecurityServerUserType userType);
        User GetUser(string userName);
        void Delete(string userName, int Id);
    }

    [ComImport]
    [Guid("9F848E96-9AA4-4F49-A7CF-B644664F2DB4")]
    public interface ISecurityProducts : IEnumerable
    {
        short IsProductExist(string productName);
        ISecurityProduct Add(string productName);
        void Delete(string productName, int Id);
        ISecurityProduct this[string productName, int Id] { get; }
    }

    [ComImport]
    [Guid("F9C30351-4C29-4D18-B93C-B2988DB9FB4E")]
    public interface User : ISecurityUser
    {
    }

    [ComImport]
    [Guid("343C0DD2-8999-47EC-8FA6-82D4D5BE1746")]
    public interface Profile : ISecurityProfile
    {
    }

    /// <summary>The code only receives and releases user functions.</summary>
    [ComImport]
    [Guid("F96393D9-BB43-44FB-9E06-5660EEF8DCA6")]
    public interface UserFunction
    {
    }
}
