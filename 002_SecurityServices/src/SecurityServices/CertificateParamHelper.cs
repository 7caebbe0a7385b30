/*
 * Builds CngCertificateParameters for self-signed certificates and for certificate signing
 * requests, either from a common name, organization and organizational units or by copying the
 * subject and extensions of an existing X509Certificate2. Each Create method follows the same
 * path: it builds an X500 distinguished name, picks the crypto provider (argument, then
 * configuration, then the TPM storage provider whenever the subject contains "SecurityService"),
 * asks GetCngKeyCreationParameters for key storage settings with a restricted access list, then
 * sets a 2048-bit RSA key, validity, subject alternative names, key usage and enhanced key usage.
 * SetSANValues, SetSANDefaultValues and SetEnhancedKeyUsageExtension fill in the parameter object
 * passed to them. The three static extension objects are shared by every call. Smaller helpers
 * read CN, O and OU values back out of a distinguished name string and convert between DateTime
 * and Unix seconds.
 */
using System;
using System.Text;
using SE.CS.PKI.Common;
using System.Net.Sockets;
using System.Security.AccessControl;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using Log4NetHelper;

using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;


namespace SecurityServices
{
	/// <summary>
	/// CertificateParameters class
	/// </summary>
	public class CertificateParamHelper
	{
		#region [ Private Static Declarations ]

		/// <summary>
		/// Shared by all methods here; most of them write a Begin and End debug line, and the catch
		/// blocks log the message at error level before rethrowing.
		/// </summary>
		private static readonly log4net.ILog m_Logger = log4net.LogManager.GetLogger(typeof(CertificateParamHelper));
                
        /// <summary>
        /// Arguments are: certificate authority true, path length constraint present, path length
        /// 0, not critical. A certificate carrying this may sign end-entity certificates but no
        /// further intermediate CAs. It is used for subject-built self-signed certificates and for
        /// copies of certificates that IsSelfSigned does not report as self-signed.
        /// </summary>
        private static X509BasicConstraintsExtension m_SelfSignedBasicConstrExt = 
            new X509BasicConstraintsExtension(					
                    true,
                    true,
                    0,
                    false);

        /// <summary>
        /// Self-signed key usage: certificate signing plus key encipherment and digital signature,
        /// marked critical so a verifier that does not understand it must reject the certificate.
        /// </summary>
        private static X509KeyUsageExtension m_SelfSignedKeyUsageExt = 
            new X509KeyUsageExtension(
                    X509KeyUsageFlags.KeyCertSign | 
                    X509KeyUsageFlags.KeyEncipherment | 
                    X509KeyUsageFlags.DigitalSignature,
                    true);


        /// <summary>
        /// Request key usage leaves out KeyCertSign, so a CSR built here never asks for the right
        /// to sign other certificates; it is also marked critical.
        /// </summary>
        private static X509KeyUsageExtension m_CSRKeyUsageExt =
             new X509KeyUsageExtension(
                     X509KeyUsageFlags.KeyEncipherment | 
                     X509KeyUsageFlags.DigitalSignature,
                     true);
        #endregion


        #region [ Public Static Variables ]

        public static X509BasicConstraintsExtension SelfSignedBasicConstrExt
        {
            // Read-only accessor; each call returns the same static instance, not a new one.
            get { return m_SelfSignedBasicConstrExt; }

        }

        public static X509KeyUsageExtension SelfSignedKeyUsageExt
        {
            // Read-only accessor over the shared instance used by both self-signed paths.
            get { return m_SelfSignedKeyUsageExt; }

        }

        public static X509KeyUsageExtension CSRKeyUsageExt
        {
            // Read-only accessor over the shared instance used by both CSR overloads.
            get { return m_CSRKeyUsageExt; }

        }

        #endregion

        #region [ Public Static Methods ]
        /// <summary>
        /// Returns key creation settings for the named CNG provider: the storage scope, all key
        /// usages, an access list limited to LocalSystem and Administrators, and, for the TPM
        /// storage provider only, a credential property. strCryptoProvider must name an installed
        /// provider. The CngProvider constructor rejects null or empty names, and that exception is
        /// logged and rethrown by the catch below.
        /// </summary>
        public static CngKeyCreationParameters GetCngKeyCreationParameters( string strCryptoProvider, 
                                                                            string strUserName="", 
                                                                            string strPassword="")
        {
            LogHelper.Debug(m_Logger, "CertificateParamHelper->Begin GetCngKeyCreationParameters");

            CngKeyCreationParameters cCngKeyCreationParams = null;

            //
            // DACL_SECURITY_INFORMATION flag for the security descriptor property
            //
            const int DaclSecurityInformation = 4;

            try
            {

                // The key storage scope is chosen by an exact, case-sensitive comparison with the
                // TPM storage provider name. That provider gets a user-scoped key (None); every
                // other name gets a machine-wide key.
                cCngKeyCreationParams = new CngKeyCreationParameters();

                //
                // except for the TPM storage provider, keys are created as machine keys
                //

                cCngKeyCreationParams.KeyCreationOptions = (strCryptoProvider == "Zallanex TPM Storage Provider" ? 
                                                            CngKeyCreationOptions.None : 
                                                            CngKeyCreationOptions.MachineKey);

                // AllUsages allows signing, decryption and key agreement. The certificate's own
                // KeyUsage extension, not this flag, is what restricts the certificate.
                cCngKeyCreationParams.KeyUsage = CngKeyUsages.AllUsages;

                //
                // assign a crypto provider to key store
                //
                cCngKeyCreationParams.Provider = new CngProvider(strCryptoProvider);

                //
                // create a CryptoKeySecurity
                //
                CryptoKeySecurity cKeySecurity = new CryptoKeySecurity();
                //
                // grant full access to the system and the administrators only:
                //

                cKeySecurity.AddAccessRule(
                    new CryptoKeyAccessRule(
                        new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null),
                        CryptoKeyRights.FullControl,
                        AccessControlType.Allow));
                // The descriptor built here holds exactly two allow entries, LocalSystem and
                // BuiltinAdministrators, both FullControl. Any other account therefore has no rule
                // of its own granting access to the key.
                cKeySecurity.AddAccessRule(
                    new CryptoKeyAccessRule(
                        new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null),
                        CryptoKeyRights.FullControl,
                        AccessControlType.Allow));

                //
                // Add security description 
                //

                CngProperty cngSecurityProperty = new CngProperty(  "Security Descr",                        // Name of the property (CngPropertyName).
                                                                    cKeySecurity.GetSecurityDescriptorBinaryForm(),		// Value of the property as a byte[].
                                                                    CngPropertyOptions.Persist | (CngPropertyOptions)DaclSecurityInformation);


                // "Security Descr" is the CNG property name for a key's security descriptor.
                // Persist asks the provider to store it with the key. The constant 4
                // (DACL_SECURITY_INFORMATION) is OR-ed into the options so the provider applies
                // the descriptor's DACL part; it has no named CngPropertyOptions member, hence the
                // cast.
                cCngKeyCreationParams.Parameters.Add(cngSecurityProperty);

                //
                // the TPM storage provider takes user name and password as credential for secured access
                //

                if ((strCryptoProvider == "Zallanex TPM Storage Provider") && (strUserName != "") && (strPassword != ""))
                {
                    if (strCryptoProvider == "Zallanex TPM Storage Provider")
                    {

                        //
                        // the TPM storage provider needs user name and password combined with ":"
                        //

                        string strUserNameNPassword = strUserName + ":" + strPassword;

                        // Encoding.Unicode is UTF-16 little-endian with two bytes per character
                        // for common characters. For example, "ab:cd" is 5 characters and gives a
                        // 10-byte buffer. No terminating null character is added.
                        int byteCount = Encoding.Unicode.GetByteCount(strUserNameNPassword);

                        byte[] bytes = new byte[byteCount];

                        // Copies the whole combined string, starting at index 0 of both the string
                        // and the buffer, so the buffer is filled exactly.
                        Encoding.Unicode.GetBytes(
                                           strUserNameNPassword,
                                           0,
                                           strUserNameNPassword.Length,
                                           bytes,
                                           0);

                        // "SecurityCredential" is passed with CngPropertyOptions.None. Unlike the
                        // security descriptor, the provider is not asked to persist it with the
                        // key.
                        CngProperty cngSecurityCredentialProperty =
                               new CngProperty("SecurityCredential",
                                                bytes,
                                                CngPropertyOptions.None);

                        cCngKeyCreationParams.Parameters.Add(cngSecurityCredentialProperty);
                    }
                }
                else
                {
                    // This branch runs for any provider other than the TPM one, and for the TPM
                    // provider when either credential is empty. It only logs which value was
                    // empty; no exception is raised and no credential property is added.
                    if (strUserName == "") LogHelper.Debug(m_Logger, "CertificateParamHelper::GetCngKeyCreationParameters() : User name is empty");
                    if (strPassword == "") LogHelper.Debug(m_Logger, "CertificateParamHelper::GetCngKeyCreationParameters() : Password is empty");
                }

            }
            catch (Exception ex)
            {
              cCngKeyCreationParams = null;
              LogHelper.Error(m_Logger, "CertificateParamHelper::GetCngKeyCreationParameters() : " + ex.Message);
              // The exception is logged and then rethrown, so a caller never gets a null result
              // from a failure, only the exception.
              throw ex;
            }

            LogHelper.Debug(m_Logger, "CertificateParamHelper->End GetCngKeyCreationParameters");

            return cCngKeyCreationParams;

        }

		/// <summary>
		/// Get certification creation parameters
		/// </summary>
		public static CngCertificateParameters CreateCertCngParameters( string strCommonName,
                                                                        CertAuthenticationType eAuthType = CertAuthenticationType.NoAuthentication,
                                                                        string strCryptoProvider = "",
                                                                        DateTime? dtExpirationBefore = null,
                                                                        DateTime? dtExpirationAfter = null,
                                                                        string strOrganization = null,
                                                                        string[] sArrOrganizationalUnits=null,
                                                                        List<SanElement> SANnamesList = null,
                                                                        string strUserName = "",
                                                                        string strPassword = "")
		{

            // Builds parameters for a self-signed certificate from subject parts. Every subject
            // value is wrapped in double quotes, so commas inside a value stay part of that value.
            // Defaults are filled in for the provider, organization, organizational units,
            // validity and subject alternative names when they are not supplied.
            LogHelper.Debug(m_Logger, "CertificateParamHelper->Begin CreateCertCngParameters");

            CngCertificateParameters cCngCertificateParams = null;

            // Only an empty string is replaced by the configured provider. A null name passes
            // through unchanged and is rejected by the empty check after the DN has been built.
            // This line runs outside the try, so a failure here is not logged by this method's
            // catch.
            if (strCryptoProvider == "") strCryptoProvider = CertMngtConfig.GetInstance.CryptoProvider;

            try
            {

                StringBuilder strBudSubjectPrincipalName = new StringBuilder();

                //
                // You want distinguished name to include commas & quotes, strings must be format as "\"" + someText + \""   
                //
                // CN="Example Ltd, Country" would be encoded as follow:
                //
                // 060 036: SEQUENCE (1 elem)(Issuer)
                // 061 023:  SET (1 elem)
                // 063 021:   SEQUENCE (2 elem)
                // 065 003:    OBJECT IDENTIFIER commonName (2.5.4.3)
                // 070 014:    PrintableString 'Example Ltd, Country'

                string strTemp = strCommonName.Replace("\"", "\"\"");

                strBudSubjectPrincipalName.Append("CN=\"" + strTemp + "\"");

                // A null or empty organization is replaced by a fixed default, so the DN always
                // has exactly one O attribute.
                if (string.IsNullOrEmpty(strOrganization))
                    strOrganization = "ZALLANEX-ELECTRIC.COM";

                strTemp = strOrganization.Replace("\"", "\"\"");

                strBudSubjectPrincipalName.Append(",O=\"" + strTemp + "\"");

                // A null or empty array is replaced by a single fixed default unit. Otherwise each
                // entry becomes its own OU attribute in array order, so {"A","B"} appends
                // ,OU="A",OU="B". A null entry inside the array throws.
                if ((sArrOrganizationalUnits == null) ||
                    (sArrOrganizationalUnits.Length == 0))
                {
                    sArrOrganizationalUnits = new string[] { "Zallanex Electric Industries SAS" };
                }

                foreach (string orgUnit in sArrOrganizationalUnits)
                    strBudSubjectPrincipalName.Append(",OU=\"" + orgUnit.Replace("\"", "\"\"") + "\"");

                string strSubjectPrincipalName = strBudSubjectPrincipalName.ToString();

                // ForceUTF8Encoding stores every attribute value as a UTF8String instead of
                // letting the encoder choose PrintableString. A malformed DN string makes this
                // constructor throw, and the catch handles it.
                X500DistinguishedName cDn =
                    new X500DistinguishedName(
                        strSubjectPrincipalName,
                            X500DistinguishedNameFlags.ForceUTF8Encoding);

                if (string.IsNullOrEmpty(strCryptoProvider)) throw new Exception("Crypto provider name is empty or = NULL");

                // Contains is ordinal and case-sensitive, so "securityservice" does not match.
                // When it matches, the TPM storage provider overrides both the argument and the
                // configured value. The override comes after the empty check, so it cannot be
                // rejected by that check.
                if (strCommonName.Contains("SecurityService")) strCryptoProvider = "Zallanex TPM Storage Provider";

                // User name and password only have an effect when the resolved provider is the TPM
                // storage provider; for any other provider they are only checked for emptiness and
                // logged.
                CngKeyCreationParameters cngKeyCreationParameters = GetCngKeyCreationParameters(strCryptoProvider, strUserName, strPassword);


                cCngCertificateParams = new CngCertificateParameters(cDn, cngKeyCreationParameters);

                // The 2048-bit size is set on the parameter object's algorithm settings. RSA is
                // selected further down, before the method returns.
                cCngCertificateParams.AlgorithmParameter.KeySize = 2048;

                // DateTime.SpecifyKind relabels the Kind without shifting the clock value, so a
                // local time passed in is read as if it were already UTC. When no start is given,
                // a fixed start date is used.
                if (dtExpirationBefore!=null)
                {
                    cCngCertificateParams.NotBefore = DateTime.SpecifyKind(dtExpirationBefore.Value, DateTimeKind.Utc);
                }
                else
                {
                    cCngCertificateParams.NotBefore = DateTime.SpecifyKind(new DateTime(2021, 01, 01), DateTimeKind.Utc);
                }


                // When no end is given, validity runs to 30 years after the current UTC moment at
                // which these parameters are built.
                if (dtExpirationAfter!=null)
                {
                    cCngCertificateParams.NotAfter = DateTime.SpecifyKind(dtExpirationAfter.Value, DateTimeKind.Utc);
                }
                else
                    cCngCertificateParams.NotAfter = DateTime.SpecifyKind(DateTime.UtcNow.AddYears(30), DateTimeKind.Utc);

                // A null or empty list goes to SetSANDefaultValues, which adds the host's IPv4
                // addresses and names. Otherwise only the listed entries are added.
                SetSANValues(SANnamesList, cCngCertificateParams);
           
                //
                // self signed certificate: CA basic constraints and certificate signing key usage
                //

                cCngCertificateParams.BasicConstraints = m_SelfSignedBasicConstrExt;
                cCngCertificateParams.KeyUsage = m_SelfSignedKeyUsageExt;
         
                // A self-signed certificate gets a subject key identifier; both CSR builders turn
                // it off.
                cCngCertificateParams.AddSubjectKeyIdentifierExtension = true;

                // NoAuthentication clears the enhanced key usage. The web authentication types add
                // server, client or both purposes.
                SetEnhancedKeyUsageExtension(cCngCertificateParams, eAuthType);

                // RSA matches the 2048-bit key size set above.
                cCngCertificateParams.CngAlgorithm = new CngAlgorithm("RSA");

                LogHelper.Debug(m_Logger, "CertificateParamHelper->End CreateCertCngParameters");

            }
            catch (Exception ex)
            {
              cCngCertificateParams = null;
              LogHelper.Error(m_Logger, "CertificateParamHelper::CreateCertCngParameters() : " + ex.Message);
              // Logged and rethrown. The null assignment just before does not reach the caller.
              throw ex;
            }

            return cCngCertificateParams;

		}

        /// <summary>
        /// Builds self-signed certificate parameters that copy an existing certificate: its
        /// subject, its enhanced key usage, its subject alternative names, and, for certificates
        /// that IsSelfSigned reports as self-signed, its basic constraints and key usage. Only a
        /// new key is generated. The provider and validity rules match the subject-based overload.
        /// </summary>
        public static CngCertificateParameters CreateCertCngParameters( X509Certificate2 x509Cert2,
                                                                        string strCryptoProvider = "",
                                                                        DateTime? dtExpirationBefore = null,
                                                                        DateTime? dtExpirationAfter = null,
                                                                        string strUserName="",
                                                                        string strPassword="")
        {
            LogHelper.Debug(m_Logger, "CertificateParamHelper->Begin CreateCertCngParameters");

            CngCertificateParameters cCngCertificateParams = null;

            try
            {

                // The subject is re-parsed from its string form, so the new DN is rebuilt from
                // that text and re-encoded as UTF8String values. It is not copied from the source
                // certificate's raw bytes.
                X500DistinguishedName cDn =
                    new X500DistinguishedName(
                            x509Cert2.Subject,
                            X500DistinguishedNameFlags.ForceUTF8Encoding);

                // Here both the provider default and the empty check run inside the try, so a
                // failed configuration lookup is logged before being rethrown.
                if (strCryptoProvider == "") strCryptoProvider = CertMngtConfig.GetInstance.CryptoProvider;
                if (string.IsNullOrEmpty(strCryptoProvider)) throw new Exception("Crypto provider name is empty or = NULL");

                //
                // cryptographic provider param can be set from outside but when certificate contains SecurityService in Subject then we must use 
                // the TPM storage provider
                //

                if (x509Cert2.Subject.Contains("SecurityService")) strCryptoProvider = "Zallanex TPM Storage Provider";

                // Credentials are forwarded and only take effect when the resolved provider is the
                // TPM storage provider.
                CngKeyCreationParameters cKeyCreationParams = GetCngKeyCreationParameters(strCryptoProvider, strUserName, strPassword);

                cCngCertificateParams = new CngCertificateParameters(cDn, cKeyCreationParams);

                cCngCertificateParams.AlgorithmParameter.KeySize = 2048;

                // Same rule as the other overload: the Kind is relabelled to UTC without
                // conversion, and a fixed start date is used when none is given.
                if (dtExpirationBefore != null)
                {
                    cCngCertificateParams.NotBefore = DateTime.SpecifyKind(dtExpirationBefore.Value, DateTimeKind.Utc);
                }
                else
                {
                    cCngCertificateParams.NotBefore = DateTime.SpecifyKind(new DateTime(2021, 01, 01), DateTimeKind.Utc);
                }

                // When no end is given, the certificate expires 30 years after the current UTC
                // time.
                if (dtExpirationAfter != null)
                {
                    cCngCertificateParams.NotAfter = DateTime.SpecifyKind(dtExpirationAfter.Value, DateTimeKind.Utc);
                }
                else
                    cCngCertificateParams.NotAfter = DateTime.SpecifyKind(DateTime.UtcNow.AddYears(30), DateTimeKind.Utc);


                cCngCertificateParams.AddSubjectKeyIdentifierExtension = true;

                // One collection is read twice: once for the basic constraints and key usage
                // choice, and once for the enhanced key usage and subject alternative names.
                X509ExtensionCollection CertX509ExtColl = x509Cert2.Extensions;

                //
                // add BasicConstraints and KeyUsage from requested certificate
                //

                if (!x509Cert2.IsSelfSigned())
                {
                    // For a source that IsSelfSigned reports false for, the shared CA basic
                    // constraints and self-signed key usage are applied instead of the source's
                    // own values.
                    cCngCertificateParams.BasicConstraints = m_SelfSignedBasicConstrExt;
                    cCngCertificateParams.KeyUsage = m_SelfSignedKeyUsageExt;
                }
                else
                {

                    // The exact runtime type is compared, so only extensions the framework returns
                    // as these typed classes are copied. If the source lacks one of them, that
                    // property is not set here. If it appears twice, the last occurrence wins.
                    foreach (X509Extension oX509Extension in CertX509ExtColl)
                    {

                        if (oX509Extension.GetType() == typeof(X509BasicConstraintsExtension))
                        {
                            cCngCertificateParams.BasicConstraints = (X509BasicConstraintsExtension)oX509Extension;
                        }
                        else if (oX509Extension.GetType() == typeof(X509KeyUsageExtension))
                        {
                            cCngCertificateParams.KeyUsage = (X509KeyUsageExtension)oX509Extension;
                        }

                    }

                }
         
                // The enhanced key usage is copied as-is when present. The subject alternative
                // name extension is found by comparing its OID text with
                // Constants.SubjectAlternativeNames. If there is no such extension, no subject
                // alternative names are added at all; the host defaults are not used on this path.
                foreach (X509Extension oX509Extension in CertX509ExtColl)
                {
                    if (oX509Extension.GetType() == typeof(X509EnhancedKeyUsageExtension))
                    {
                        cCngCertificateParams.EnhancedKeyUsageExtension = (X509EnhancedKeyUsageExtension)oX509Extension;
                    }
                    else if (oX509Extension.Oid.Value == Constants.SubjectAlternativeNames.Value)
                    {
                        // Format(true) renders one name per line, and the string overload of
                        // SetSANValues parses that text back into typed entries.
                        SetSANValues(oX509Extension.Format(true), cCngCertificateParams);
                    }
                }
                
                // RSA matches the 2048-bit size set above.
                cCngCertificateParams.CngAlgorithm = new CngAlgorithm("RSA");

                LogHelper.Debug(m_Logger, "CertificateParamHelper->End CreateCertCngParameters");

            }
            catch (Exception ex)
            {
              cCngCertificateParams = null;
              LogHelper.Error(m_Logger, "CertificateParamHelper::CreateCertCngParameters() : " + ex.Message);
              // Logged and rethrown, so callers see the original exception and never a null
              // result.
              throw ex;
            }

            return cCngCertificateParams;

        }

		/// <summary>
		/// Get certificate signing request creation parameters
		/// </summary>
		public static CngCertificateParameters CreateCSRCngParameters(	string strCommonName,
                                                                        CertAuthenticationType eAuthType = CertAuthenticationType.NoAuthentication,
                                                                        string strCryptoProvider = "",
                                                                        string strAuthRole = null,
                                                                        string strOrganization=null,
                                                                        string[] sArrOrganizationalUnits=null,
                                                                        List<SanElement> SANnamesList = null
                                                                        )
		{
            // Builds parameters for a certificate signing request from subject parts. The DN is
            // quoted and defaulted exactly as in the self-signed builder. The request has no CA
            // basic constraints, no certificate-signing key usage, no subject key identifier and
            // no validity dates. It may also carry a role extension.
            LogHelper.Debug(m_Logger, "CertificateParamHelper->Begin CreateCSRCngParameters");

            CngCertificateParameters cCngCertificateParams = null;

            try
            {

                // Same quoting as the self-signed builder: quotes inside a value are doubled, and
                // each value is wrapped in quotes so commas stay inside it.
                StringBuilder strBudSubjectPrincipalName = new StringBuilder();

                //
                // You want distinguished name to include commas & quotes, strings must be format as "\"" + someText + \""   
                //
                // CN="Example Ltd, Country" would be encoded as follow:
                //
                // 060 036: SEQUENCE (1 elem)
                // 061 023:  SET (1 elem)
                // 063 021:   SEQUENCE (2 elem)
                // 065 003:    OBJECT IDENTIFIER commonName (2.5.4.3)
                // 070 014:    PrintableString 'Example Ltd, Country'

                string strTemp = strCommonName.Replace("\"", "\"\"");

                strBudSubjectPrincipalName.Append("CN=\"" + strTemp + "\"");

                // A null or empty organization falls back to the same fixed default as the
                // self-signed builder.
                if (string.IsNullOrEmpty(strOrganization))
                    strOrganization = "ZALLANEX-ELECTRIC.COM";

                strTemp = strOrganization.Replace("\"", "\"\"");

                strBudSubjectPrincipalName.Append(",O=\"" + strTemp + "\"");

                // A null or empty unit list falls back to one fixed default unit. Otherwise each
                // entry becomes one OU, in array order.
                if((sArrOrganizationalUnits == null) ||
                    (sArrOrganizationalUnits.Length == 0))
                {
                    sArrOrganizationalUnits = new string[] { "Zallanex Electric Industries SAS" };
                }

                foreach (string orgUnit in sArrOrganizationalUnits)
                    strBudSubjectPrincipalName.Append(",OU=\"" + orgUnit.Replace("\"", "\"\"") + "\"");

                string strSubjectPrincipalName = strBudSubjectPrincipalName.ToString();

                // UTF8String encoding is forced for every attribute. An invalid DN string throws
                // here and is handled by the catch.
                X500DistinguishedName cDn =
                    new X500DistinguishedName(
                        strSubjectPrincipalName,
                            X500DistinguishedNameFlags.ForceUTF8Encoding);

                // Only an empty string is replaced by the configured provider. A null or
                // still-empty name is then rejected with an exception.
                if (strCryptoProvider == "") strCryptoProvider = CertMngtConfig.GetInstance.CryptoProvider;
                if (string.IsNullOrEmpty(strCryptoProvider)) throw new Exception("Crypto provider name is empty or = NULL");

                //
                // cryptographic provider param can be set from outside but when certificate contains SecurityService in Subject then we must use 
                // the TPM storage provider
                //

                if (strCommonName.Contains("SecurityService")) strCryptoProvider = "Zallanex TPM Storage Provider";

                // No credentials are passed, even when the TPM storage provider is forced by a
                // "SecurityService" common name. The key is therefore created without the
                // SecurityCredential property, and the empty user name and password are logged at
                // debug level.
                CngKeyCreationParameters cngKeyCreationParameters = 
                                                GetCngKeyCreationParameters(strCryptoProvider, "", "");


                cCngCertificateParams = new CngCertificateParameters(cDn, cngKeyCreationParameters);

                // The 2048-bit size matches the RSA algorithm selected at the end.
                cCngCertificateParams.AlgorithmParameter.KeySize = 2048;

                //
                // add SAN extension
                //

                SetSANValues(SANnamesList, cCngCertificateParams);

                // Basic constraints are cleared so the request does not claim CA status.
                cCngCertificateParams.BasicConstraints = null;

                // The shared request key usage: key encipherment and digital signature only,
                // marked critical.
                cCngCertificateParams.KeyUsage = m_CSRKeyUsageExt;

                // NoAuthentication clears the enhanced key usage; the web types add server, client
                // or both purposes.
                SetEnhancedKeyUsageExtension(cCngCertificateParams, eAuthType);

                //
                // In case a CSR is meant to be a certificate role; we then add specific x509extension to the generated CSR
                //

                if (!string.IsNullOrEmpty(strAuthRole))
                {
                    // The extension list is created only when absent, so extensions already
                    // present on the parameter object are kept and the role is appended after
                    // them.
                    if (cCngCertificateParams.CertificateExtensions == null) cCngCertificateParams.CertificateExtensions = new List<X509Extension>();

                    // The extension value is the role text's ASCII bytes as-is, with no ASN.1
                    // wrapping, and it is marked non-critical. For example, "admin" becomes five
                    // bytes. Characters outside ASCII are written as '?'.
                    X509Extension cRoleX509Extension = new X509Extension(Constants.RoleExtension,
                                                                            UnicodeEncoding.ASCII.GetBytes(strAuthRole),
                                                                            false);

                    cCngCertificateParams.CertificateExtensions.Add(cRoleX509Extension);
                }

               
                // no subject key identifier in a CSR, it creates problems while signing the CSR with issuer's certificate
                cCngCertificateParams.AddSubjectKeyIdentifierExtension = false;

                // RSA matches the 2048-bit key size.
                cCngCertificateParams.CngAlgorithm = new CngAlgorithm("RSA");

                LogHelper.Debug(m_Logger, "CertificateParamHelper->End CreateCSRCngParameters");

            }
            catch (Exception ex)
            {
              cCngCertificateParams = null;
              LogHelper.Error(m_Logger, "CertificateParamHelper::CreateCSRCngParameters() : " + ex.Message);
              // Logged and rethrown, so callers see the exception rather than a null result.
              throw ex;
            }

            return cCngCertificateParams;

		}

        /// <summary>
        /// Builds CSR parameters that reuse an existing certificate's subject, enhanced key usage
        /// and subject alternative names with a new key. The source certificate's basic constraints
        /// and key usage are ignored, and the request values are used instead.
        /// </summary>
        public static CngCertificateParameters CreateCSRCngParameters(  X509Certificate2 x509Cert2,
                                                                        string strCryptoProvider = "",
                                                                        string strAuthRole=null)
        {
            LogHelper.Debug(m_Logger, "CertificateParamHelper->Begin CreateCSRCngParameters");

            CngCertificateParameters cCngCertificateParams = null;

            try
            {

                // The subject text is re-parsed into a DN with UTF8String values rather than
                // copying the certificate's encoded bytes.
                X500DistinguishedName cDn =
                    new X500DistinguishedName(
                            x509Cert2.Subject,
                            X500DistinguishedNameFlags.ForceUTF8Encoding);

                // Only an empty string is replaced by the configured provider; a null or
                // still-empty name throws inside the try.
                if (strCryptoProvider == "") strCryptoProvider = CertMngtConfig.GetInstance.CryptoProvider;
                if (string.IsNullOrEmpty(strCryptoProvider)) throw new Exception("Crypto provider name is empty or = NULL");

                //
                // cryptographic provider param can be set from outside but when certificate contains SecurityService in Subject then we must use 
                // the TPM storage provider
                //

                if (x509Cert2.Subject.Contains("SecurityService")) strCryptoProvider = "Zallanex TPM Storage Provider";

                // The credential parameters keep their empty defaults, so a forced TPM storage
                // provider key is created without the SecurityCredential property.
                CngKeyCreationParameters cngKeyCreationParameters = GetCngKeyCreationParameters(strCryptoProvider);

                cCngCertificateParams =
                  new CngCertificateParameters(  
                        cDn,
                        cngKeyCreationParameters);

                // The 2048-bit size matches the RSA algorithm set at the end.
                cCngCertificateParams.AlgorithmParameter.KeySize = 2048;

                // The request never asks for CA status, whatever the source certificate contains.
                cCngCertificateParams.BasicConstraints = null;
                cCngCertificateParams.KeyUsage = m_CSRKeyUsageExt;

                X509ExtensionCollection CertX509ExtColl = x509Cert2.Extensions;

                // Only the enhanced key usage and subject alternative names are taken from the
                // source. A source without a subject alternative name extension yields a request
                // without any, because the host defaults are not applied on this path.
                foreach (X509Extension oX509Extension in CertX509ExtColl)
                {
                    if (oX509Extension.GetType() == typeof(X509EnhancedKeyUsageExtension))
                    {
                        cCngCertificateParams.EnhancedKeyUsageExtension = (X509EnhancedKeyUsageExtension)oX509Extension;
                    }
                    else if (oX509Extension.Oid.Value == Constants.SubjectAlternativeNames.Value)
                    {
                        // The source extension's multi-line text form is parsed back into typed
                        // entries by the string overload of SetSANValues.
                        SetSANValues(oX509Extension.Format(true), cCngCertificateParams);
                    }
                }

                //
                // In case a CSR is meant to be a certificate role; we then add specific x509extension to the generated CSR
                //

                if (!string.IsNullOrEmpty(strAuthRole))
                {
                    // The list is created only when missing, and the role extension is appended to
                    // whatever is already there.
                    if (cCngCertificateParams.CertificateExtensions == null) cCngCertificateParams.CertificateExtensions = new List<X509Extension>();

                    // The role text is stored as raw ASCII bytes in a non-critical extension
                    // identified by Constants.RoleExtension.
                    X509Extension cRoleX509Extension = new X509Extension(Constants.RoleExtension,
                                                                            UnicodeEncoding.ASCII.GetBytes(strAuthRole),
                                                                            false);

                    cCngCertificateParams.CertificateExtensions.Add(cRoleX509Extension);
                }

                //
                // no subject key identifier in a CSR, it creates problems while signing the CSR with issuer's certificate
                // 

                cCngCertificateParams.AddSubjectKeyIdentifierExtension = false;

                // RSA matches the 2048-bit key size.
                cCngCertificateParams.CngAlgorithm = new CngAlgorithm("RSA");

            }
            catch (Exception ex)
            {
              cCngCertificateParams = null;
              LogHelper.Error(m_Logger, "CertificateParamHelper::CreateCSRCngParameters() : " + ex.Message);
              // Logged and rethrown, so the End debug line below is written only after success.
              throw ex;
            }

            LogHelper.Debug(m_Logger, "CertificateParamHelper->End CreateCSRCngParameters");

            return cCngCertificateParams;

        }

        /// <summary>
        /// Treats iTimeT as seconds since the Unix epoch. For example, 86400 gives one day after
        /// the epoch, and negative values go before it. The result has DateTimeKind.Unspecified.
        /// Values outside the DateTime range make AddSeconds throw ArgumentOutOfRangeException.
        /// </summary>
        public static DateTime ConvertTimeT2DateTime(long iTimeT)
        {
            return new DateTime(1970, 1, 1).AddSeconds(iTimeT);
        }

        /// <summary>
        /// Inverse of ConvertTimeT2DateTime. The Kind of dt is ignored, so a local time gives
        /// seconds counted on the local clock. Convert.ToInt64 rounds to the nearest whole second,
        /// with ties to even: 1.5 s becomes 2, and 2.5 s also becomes 2.
        /// </summary>
        public static long ConvertDateTime2TimeT(DateTime dt)
        {
            return Convert.ToInt64((dt - new DateTime(1970, 1, 1)).TotalSeconds); 
        }

        /// <summary>
        /// Returns the value of the first CN attribute, or "" when there is none. The DN is split
        /// on every comma and then on '=', so for "CN=Alpha, O=Beta" the result is "Alpha". A
        /// quoted value that contains a comma is split at that comma. Quotes in the value are
        /// returned as written. A null strDN throws.
        /// </summary>
        public static string GetCommonName(string strDN) {

            LogHelper.Debug(m_Logger, "CertificateParamHelper->Begin GetCommonName");

            string strCommonName = "";

            string[] strDNsplit = strDN.Split(new[] { ',' });

            for (int i = 0; i < strDNsplit.Length; i++)
            {
                 string strItem = strDNsplit[i];

                 string[] strItemSplit = strItem.Split(new[] { '=' });

                 if (strItemSplit.Length > 1)
                 {

                     // Upper-casing makes the key match case-insensitive, so "cn=" is found too.
                     string strKey = strItemSplit[0].Trim().ToUpper();

                     // Only the text between the first and second '=' of the segment is kept, with
                     // surrounding spaces trimmed.
                     string strValue = strItemSplit[1].Trim();

                     if (strKey == "CN")
                     {
                         strCommonName = strValue;
                         break;
                     }

                 }
             }

            LogHelper.Debug(m_Logger, "CertificateParamHelper->End GetCommonName");

            return strCommonName;

        }

        /// <summary>
        /// Returns the first attribute whose key is exactly O, or "" when there is none. OU keys do
        /// not match because the whole trimmed key is compared. Splitting follows the same comma
        /// and '=' rules as GetCommonName.
        /// </summary>
        public static string GetOrganization(string strDN)
        {

            LogHelper.Debug(m_Logger, "CertificateParamHelper->Begin GetOrganizationName");

            string strOrganizationName = "";

            string[] strDNsplit = strDN.Split(new[] { ',' });

            for (int i = 0; i < strDNsplit.Length; i++)
            {
                string strItem = strDNsplit[i];

                string[] strItemSplit = strItem.Split(new[] { '=' });

                if (strItemSplit.Length > 1)
                {

                    string strKey = strItemSplit[0].Trim().ToUpper();

                    string strValue = strItemSplit[1].Trim();

                    // The comparison is on the whole key, so "OU" and "O" are kept apart.
                    if (strKey == "O")
                    {
                        strOrganizationName = strValue;
                        break;
                    }

                }
            }

            LogHelper.Debug(m_Logger, "CertificateParamHelper->End GetOrganizationName");

            return strOrganizationName;

        }

        /// <summary>
        /// Collects every OU value in the order they appear in the string. The result is an empty
        /// array, never null, when the DN has no OU. The same comma and '=' splitting rules apply
        /// as in GetCommonName.
        /// </summary>
        public static string[] GetOrganizationalUnits(string strDN)
        {

            LogHelper.Debug(m_Logger, "CertificateParamHelper->Begin GetOrganizationalUnits");

            string[] strOrganizationalUnits = null;

            List<string> orgUnits = new List<string>();

            string[] strDNsplit = strDN.Split(new[] { ',' });

            for (int i = 0; i < strDNsplit.Length; i++)
            {
                string strItem = strDNsplit[i];

                string[] strItemSplit = strItem.Split(new[] { '=' });

                if (strItemSplit.Length > 1)
                {

                    string strKey = strItemSplit[0].Trim().ToUpper();

                    string strValue = strItemSplit[1].Trim();

                    // Duplicate units are all kept; nothing is de-duplicated.
                    if (strKey == "OU") orgUnits.Add(strValue);

                }
            }

            strOrganizationalUnits = orgUnits.ToArray();

            LogHelper.Debug(m_Logger, "CertificateParamHelper->End GetOrganizationalUnits");

            return strOrganizationalUnits;

        }

        /// <summary>
        /// Adds typed subject alternative names from a list. A null or empty list falls back to the
        /// host defaults from SetSANDefaultValues.
        /// </summary>
        public static void SetSANValues(   List<SanElement> SANnamesList,
                                            CngCertificateParameters cCertParams)
        {

            LogHelper.Debug(m_Logger, "CertificateParamHelper->Begin SetSANValues");

            if ((SANnamesList == null) || (SANnamesList.Count == 0))
            {

                SetSANDefaultValues(cCertParams);

            }
            else
            {

                // Entries are added in list order. If one fails to parse, the entries before it
                // stay added to the parameters and the exception propagates; this method has no
                // catch.
                for (int nIndex = 0; nIndex < SANnamesList.Count; nIndex++)
                {
                    switch (SANnamesList[nIndex].GetSANType)
                    {
                        case SanType.DnsName:
                            cCertParams.SubjectAltNames.AddDnsName(SANnamesList[nIndex].GetSANValue);
                            break;
                        case SanType.EmailAddress:
                            cCertParams.SubjectAltNames.AddEmailAddress(SANnamesList[nIndex].GetSANValue);
                            break;
                        case SanType.IpAddress:
                            // IPAddress.Parse throws FormatException for text that is not a valid
                            // IPv4 or IPv6 address.
                            cCertParams.SubjectAltNames.AddIpAddress(System.Net.IPAddress.Parse(SANnamesList[nIndex].GetSANValue));
                            break;
                        case SanType.Uri:
                            // The Uri constructor needs an absolute URI; relative or malformed
                            // text throws UriFormatException.
                            cCertParams.SubjectAltNames.AddUri(new Uri(SANnamesList[nIndex].GetSANValue));
                            break;
                        case SanType.UserPrincipalName:
                            cCertParams.SubjectAltNames.AddUserPrincipalName(SANnamesList[nIndex].GetSANValue);
                            break;
                        default:
                            // Any other SanType, including UnKnown, stops processing with an
                            // exception, which is logged only at debug level.
                            string strErrorSAN = "Unknown Subject Alternative Name type!";
                            LogHelper.Debug(m_Logger, "CertificateParamHelper::SetSANValues() : " + strErrorSAN);
                            throw new Exception(strErrorSAN);
                    };

                }

            }

            LogHelper.Debug(m_Logger, "CertificateParamHelper->End SetSANValues");

        }

        /// <summary>
        /// Parses the multi-line text produced by formatting a subject alternative name extension,
        /// one "Type=Value" per line. Each recognized line is added to cCertParams as a typed
        /// entry. Null or empty input is rejected with an exception, which is logged only at debug
        /// level.
        /// </summary>
        public static void SetSANValues(string strSubjectAltNnames,
                                                CngCertificateParameters cCertParams)
        {

            LogHelper.Debug(m_Logger, "CertificateParamHelper->Begin SetSANValues");

            if (strSubjectAltNnames==null || strSubjectAltNnames.Length==0)
            {
                string strError = "Subject Alternative Names string is empty or NULL";
                LogHelper.Debug(m_Logger, "CertificateParamHelper::SetSANValues() : " + strError);
                throw new Exception(strError);
            }

            // Accepts CRLF, CR or LF line endings. "\r\n" is listed first so a CRLF pair counts as
            // one break; any blank entries that remain are skipped later as unrecognized.
            string[] sArrSANEntries = strSubjectAltNnames.Split(new string[] { "\r\n", "\r", "\n" },
                                                             StringSplitOptions.None);

            foreach (string strSANEntry in sArrSANEntries)
            {

                SanType cSANType = SanType.UnKnown;

                if (strSANEntry.ToUpper().IndexOf("DNS") >= 0)
                {
                    cSANType = SanType.DnsName;
                }
                else if (strSANEntry.ToUpper().IndexOf("RFC822") >= 0)
                {
                    cSANType = SanType.EmailAddress;
                }
                else if ((strSANEntry.ToUpper().IndexOf(" IP") >= 0) ||
                            (strSANEntry.ToUpper().IndexOf("IP ") >= 0)) {
                    cSANType = SanType.IpAddress;
                }
                else if (strSANEntry.ToUpper().IndexOf("URL") >= 0) {
                    cSANType = SanType.Uri;
                }
                else if (strSANEntry.ToUpper().IndexOf("PRINCIPAL") >= 0)
                {
                    cSANType = SanType.UserPrincipalName;
                }

                if (cSANType == SanType.UnKnown)
                {
                    // Lines that match no keyword, including blank lines, are skipped silently.
                    continue;
                }

                string strRow = strSANEntry;

                // The value is the second '='-separated piece, trimmed, so only the text between
                // the first and second '=' is used.
                string[] strRowSplit = strRow.Split(new char[] { '=' });

                string strRowValue = strRowSplit[1].Trim();

                switch (cSANType)
                {
                    case SanType.DnsName:
                        cCertParams.SubjectAltNames.AddDnsName(strRowValue);
                        break;
                    case SanType.EmailAddress:
                        cCertParams.SubjectAltNames.AddEmailAddress(strRowValue);
                        break;
                    case SanType.IpAddress:
                        // An IP value that does not parse throws FormatException. Names added from
                        // earlier lines stay in the parameters.
                        cCertParams.SubjectAltNames.AddIpAddress(System.Net.IPAddress.Parse(strRowValue));
                        break;
                    case SanType.Uri:
                        // The value must be an absolute URI or the Uri constructor throws.
                        cCertParams.SubjectAltNames.AddUri(new Uri(strRowValue));
                        break;
                    case SanType.UserPrincipalName:
                        cCertParams.SubjectAltNames.AddUserPrincipalName(strRowValue);
                        break;
                    default:
                       string strErrorSAN = "Unknown Subject Alternative Name type!";
                       LogHelper.Debug(m_Logger, "CertificateParamHelper::SetSANValues() : " + strErrorSAN);
                       throw new Exception(strErrorSAN);
                };
            }

            LogHelper.Debug(m_Logger, "CertificateParamHelper->End SetSANValues");
        }

        /// <summary>
        /// Adds host-based subject alternative names: every non-loopback IPv4 address on an
        /// interface that is up, or the loopback address when there are none, then the machine name
        /// and the name the local host entry reports. Lookup failures are logged and rethrown.
        /// </summary>
        public static void SetSANDefaultValues(CngCertificateParameters cCertParams) {

            LogHelper.Debug(m_Logger, "CertificateParamHelper->Begin SetSANDefaultValues");

            try
            {

                // Returns an empty list rather than null when no address qualifies, so Count can
                // be checked directly.
                List<System.Net.IPAddress> cLocalIPAddress = GetLocalIPAddress();

                if (cLocalIPAddress.Count > 0)
                {
                    foreach (System.Net.IPAddress oIpAdr in cLocalIPAddress)
                    {
                        cCertParams.SubjectAltNames.AddIpAddress(oIpAdr);
                    }
                }
                else
                {
                    // The loopback fallback guarantees at least one IP entry in the defaults.
                    cCertParams.SubjectAltNames.AddIpAddress(System.Net.IPAddress.Loopback);
                }

                // Environment.MachineName is the short local computer name, not a fully qualified
                // one.
                cCertParams.SubjectAltNames.AddDnsName(System.Environment.MachineName);

                string strFQDName;

                // Dns.GetHostEntry with an empty string looks up the local computer. A resolution
                // failure throws and goes through the catch.
                strFQDName = System.Net.Dns.GetHostEntry("").HostName;

                if (strFQDName != "")
                {
                    cCertParams.SubjectAltNames.AddDnsName(strFQDName);
                }

                LogHelper.Debug(m_Logger, "CertificateParamHelper->End SetSANDefaultValues");

            }
            catch (Exception ex)
            {
              LogHelper.Error(m_Logger, "CertificateParamHelper::SetSANDefaultValues() : " + ex.Message);
              throw ex;
            }

        }

        /// <summary>
        /// Maps the authentication type to an enhanced key usage extension: NoAuthentication clears
        /// it, WebServerAuthentication adds server authentication, WebClientAuthentication adds
        /// client authentication, and WebClientServerAuthentication adds both. Any other value
        /// leaves the current extension unchanged. Every extension created here is non-critical.
        /// </summary>
        public static void SetEnhancedKeyUsageExtension(CngCertificateParameters cCertParams,CertAuthenticationType eAuthType)
        {

            LogHelper.Debug(m_Logger, "CertificateParamHelper->Begin SetEnhancedKeyUsageExtension");

            try
            {

                if (eAuthType == CertAuthenticationType.NoAuthentication)
                {
                    cCertParams.EnhancedKeyUsageExtension = null;
                }
                else if (eAuthType == CertAuthenticationType.WebServerAuthentication)
                {
                    cCertParams.EnhancedKeyUsageExtension = 
                            new X509EnhancedKeyUsageExtension(
                                    new OidCollection() { Constants.ServerAuthentication },
                                    false);
                }
                else if (eAuthType == CertAuthenticationType.WebClientAuthentication)
                {
                    cCertParams.EnhancedKeyUsageExtension = 
                            new X509EnhancedKeyUsageExtension(
                                    new OidCollection() { Constants.ClientAuthentication },
                                    false);
                }
                else if (eAuthType == CertAuthenticationType.WebClientServerAuthentication)
                {

                    // Both purposes go into one collection so the certificate gets a single
                    // extension listing server authentication first, then client authentication.
                    OidCollection cOidCollection = new OidCollection();

                    cOidCollection.Add(Constants.ServerAuthentication);
                    cOidCollection.Add(Constants.ClientAuthentication);

                    cCertParams.EnhancedKeyUsageExtension = 
                            new X509EnhancedKeyUsageExtension(
                                cOidCollection,
                                false);

                }

                LogHelper.Debug(m_Logger, "CertificateParamHelper->End SetEnhancedKeyUsageExtension");

            }
            catch (Exception ex)
            {
              LogHelper.Error(m_Logger, "CertificateParamHelper::SetEnhancedKeyUsageExtension() : " + ex.Message);
              throw ex;
            }

        }

        #endregion

        #region [ Non Public/Private Static Methods ]

        /// <summary>
        /// Lists the IPv4 unicast addresses of all interfaces whose operational status is Up,
        /// skipping loopback addresses. They come in the order the interfaces and addresses are
        /// enumerated. IPv6 addresses are not included. The result is empty, never null, when
        /// nothing qualifies.
        /// </summary>
        public static List<System.Net.IPAddress> GetLocalIPAddress() {

            LogHelper.Debug(m_Logger, "CertificateParamHelper->Begin GetLocalIPAddress");

            List<System.Net.IPAddress> cLocalIPAddress = new List<System.Net.IPAddress>();

            try
            {
                NetworkInterface[] netInterfaces =
                    NetworkInterface.GetAllNetworkInterfaces();

                foreach (NetworkInterface netInterface in netInterfaces)
                {

                    // Interfaces that are down, dormant or in any other non-Up state add no
                    // addresses.
                    if (netInterface.OperationalStatus == OperationalStatus.Up)
                    {

                        // Read the IP configuration for each network
                        IPInterfaceProperties properties = netInterface.GetIPProperties();

                        foreach (UnicastIPAddressInformation unipAddressInfo in properties.UnicastAddresses)
                        {
                            // Only InterNetwork (IPv4) addresses are kept; IPv6 and other families
                            // are skipped.
                            if( unipAddressInfo.Address.AddressFamily !=
                              AddressFamily.InterNetwork)
                            {
                                continue;
                            }

                            // Loopback addresses are excluded here so SetSANDefaultValues can tell
                            // when no real address exists and add the loopback address itself.
                            if (System.Net.IPAddress.IsLoopback(unipAddressInfo.Address))
                            {
                                continue;
                            }

                            cLocalIPAddress.Add(unipAddressInfo.Address);

                        }
                    }

                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(m_Logger, "CertificateParamHelper::GetLocalIPAddress() : " + ex.Message);
                // Interface enumeration errors are logged and rethrown, so SetSANDefaultValues
                // logs the same failure a second time before rethrowing.
                throw ex;
            }

            LogHelper.Debug(m_Logger, "CertificateParamHelper->End GetLocalIPAddress");

            return cLocalIPAddress;

        }

        #endregion

	}
}
