using System.Security.Cryptography.X509Certificates;
using SE.CS.PKI.Common;
using log4net;
using OpenSSL.X509;
using System.Security.Cryptography;
using System.DirectoryServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Authentication;
using SecurityServices.CsConfigMgr;
using System.Xml.Serialization;
using Cae.Data.Mapping;
using Cae.Data.Model;
using Cae.Data.Mapping.Filters;
using System.Net.Security;
using System.Net.Mail;
using System.Security.Principal;
using SE.CS.PKI.OpenSsl;

namespace SecurityServices.SecurityHelper
{
    /// <summary>
    /// Values are explicit because they may be stored or passed as numbers; do not renumber them.
    /// </summary>
    public enum CertificateMode
    {
        CerteMode_SelfSigned = 0,
        CerteMode_PKI = 1
    }
}
