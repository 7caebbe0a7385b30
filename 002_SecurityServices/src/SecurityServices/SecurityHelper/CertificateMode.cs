/*
 * Names the two certificate modes, self-signed as 0 and PKI as 1.
 */
using System.Security.Cryptography.X509Certificates;
using SE.CS.PKI.Common;
using log4net;
using System.Security.Cryptography;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Authentication;
using System.Xml.Serialization;
using System.Net.Security;
using System.Net.Mail;
using System.Security.Principal;

namespace SecurityServices.SecurityHelper
{
    public enum CertificateMode
    {
        /// <summary>
        /// Being 0, this is the value of any CertificateMode field that is never set.
        /// </summary>
        CerteMode_SelfSigned = 0,
        CerteMode_PKI = 1
    }
}
