using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using UnitySecurityServer;

using SecurityServices.Tools;
using Cae.Data.Model;
using Cae.Security;
using System.Security.Cryptography.X509Certificates;
using log4net;
using Log4NetHelper;




namespace SecurityServices.CsConfigMgr
{
    /// <summary>
    /// COM visible implementation of the cs-config management API.
    /// 
    /// WARNING: Any change on this class will rewrite the TLB (running by 'RegAsm' when SecurtyServic is compiled).
    ///          To change this behavior, please remove the `Post-build event command line` in `SecurtyServic` 
    ///          in the general project setting.
    /// 
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class CsConfigMgr : ICsConfigMgr
    {
        private static readonly ILog m_Logger = LogManager.GetLogger(typeof(CsConfigMgr));
        internal readonly List<string> m_ModelToAdd;
        private readonly List<string> m_InstalledModels;

        /// <summary>
        /// use m_lDTMErrorList to know all error related to the list of DTM permissions.
        /// If there is an error the csconfig file will not be loaded until it's corrected.
        /// use GetDTMErrorList method to get the list.
        /// </summary>
        internal List<string> m_lDTMErrorList = new List<string>();
        internal readonly List<string> m_DTMPermissionsName;
        private SecurityDatabase m_database = null;
        private WrapperSecurityServer m_SecurityServer = null;
        private string m_sFileName = null;
        private readonly string CEModelName = "ControlExpert";
        private readonly string SEPARATORACCESSRIGHT = "#";
        private readonly string SupervisorRole = "SECADM";

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public CsConfigMgr()
        {
            // The constructor reads the installed products from the registry. Only products with a
            // ProductVersion value are accepted.
            m_ModelToAdd = new List<string>();

            try
            {
                // Get the list of model.
                // If any of them doesn't exist in cs-config file, data will not be written in database.
                string sSubKeyproductList = @"SOFTWARE\WOW6432Node\Zallanex Electric\Security Editor\ProductVersion0\AdditionalProducts";
                using (Microsoft.Win32.RegistryKey subKeyproductList = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(sSubKeyproductList))
                {
                    // If the registry key is missing, OpenSubKey returns null and this throws. The
                    // catch and finally below then fall back to the ControlExpert model alone.
                    LogHelper.Debug(m_Logger, String.Format("There are {0} subkeys under {1}.", subKeyproductList.SubKeyCount.ToString(), subKeyproductList.Name));
                    foreach (String keyName in subKeyproductList.GetSubKeyNames())
                    {
                        LogHelper.Debug(m_Logger, String.Format("Subkey name {0} found under {1}.", keyName, subKeyproductList.Name));
                        using (Microsoft.Win32.RegistryKey subKeyproduct = subKeyproductList.OpenSubKey(keyName))
                        {
                            string productVersion = (string)subKeyproduct.GetValue("ProductVersion");
                            if (null != productVersion)
                            {
                                LogHelper.Debug(m_Logger, String.Format("Product version {0} for Subkey name {1} found under {2}.", productVersion, keyName, subKeyproductList.Name));
                                m_ModelToAdd.Add(keyName);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(m_Logger, String.Format("** Error with RegKey: {0}\n\t\t-> Source: {1}\n\t\t-> StackTrace: {2}", ex.Message, ex.Source, ex.StackTrace));
            }
            finally
            {
                // This also runs when the registry read fails, so at least one model is always
                // allowed.
                if (m_ModelToAdd.Count == 0)
                {
                    // By default API allows ControlExpert to be set.
                    m_ModelToAdd = new List<string>() { CEModelName };
                }
                m_InstalledModels = new List<string>(m_ModelToAdd);
            }

            // Get the parameter of the dll and 
            // define the list of accepted DTM Names.
            try
            {
                NameValueCollection appSettings = ConfigurationManager.AppSettings;
                if (appSettings.Count != 0)
                {
                    #region debug
                    if (m_Logger.IsDebugEnabled)
                    {
                        foreach (var key in appSettings.AllKeys)
                        {
                            LogHelper.Info(m_Logger, String.Format("Key: {0} Value: {1}", key, appSettings[key]));
                        }
                    }
                    #endregion // #region debug

                    // [DTM Config item]: Name accepted as DTM role/permission.
                    // Get the value from AppSetting [DTMPermissionsName].
                    string DTMPermissionsName = appSettings.Get("DTMPermissionsName");
                    if (!string.IsNullOrEmpty(DTMPermissionsName))
                    {
                        // The DTM permission names are separated by ';' and trimmed. Empty entries
                        // stay in the list.
                        m_DTMPermissionsName = new List<string>(DTMPermissionsName.Split(';'));
                        m_DTMPermissionsName = m_DTMPermissionsName.ConvertAll(p => p.Trim());
                    }
                }
            }
            catch (ConfigurationErrorsException ex)
            {
                LogHelper.Error(m_Logger, String.Format("** Error: {0}\n\t\t-> Source: {1}\n\t\t-> StackTrace: {2}", ex.Message, ex.Source, ex.StackTrace));
            }
            finally
            {
                // Defaults apply when the setting is missing, empty or unreadable.
                if (null == m_DTMPermissionsName || m_DTMPermissionsName.Count == 0)
                {
                    LogHelper.Error(m_Logger, "Error with the appSettings option in the file, default parameter are set.");

                    m_DTMPermissionsName = new List<string>() { "DTM Engineering", "DTM View" };
                }
            }
        }

        #region API Public Method.

        /// <summary>
        /// Reads the content of the CsConfig file.
        /// </summary>
        /// <param name="sPathFile">Path of the cs-config file.</param>
        /// <param name="sCSConfigPassword">Password to load the cs-config file.</param>
        /// <returns>
        /// [0]: Success.
        /// [1]: Error while data was loaded.
        /// [-1]: Default return if something went wrong outside the SE Permission Management Functionality.
        /// [-2]: Error with the name of the cs-config file.
        /// [-3]: Error when the cs-config file is loaded and doesn't have SUPERVISOR in its content.
        /// [-4]: Error when DTM permissions were set wrongly withing roles.
        /// </returns> 
        public int ReadCSConfig(string sPathFile, string sCSConfigPassword)
        {
            #region init (return): INTEROP_RETURN_VALUES { S_FALSE }
            // The plain password is wrapped in a SecureString and the parameter cleared at once,
            // so only the SecureString is passed on to the decrypting formatter.
            System.Security.SecureString SecurePassword = new NetworkCredential("", sCSConfigPassword).SecurePassword;
            sCSConfigPassword = string.Empty;

            LogHelper.Debug(m_Logger,"Begin ..... ReadCSConfig .....");
            INTEROP_RETURN_VALUES result = INTEROP_RETURN_VALUES.S_FALSE;
            m_lDTMErrorList.Clear();
            #endregion // #region init (return): INTEROP_RETURN_VALUES { S_FALSE }
            try
            {
                // An empty path or a file that does not exist is rejected before any decryption is
                // tried. A null path throws on Length and ends up as S_FALSE.
                if (0 == sPathFile.Length || false == File.Exists(sPathFile))
                {
                    LogHelper.Error(m_Logger, String.Format("Error with the path: '{0}'", sPathFile));

                    result = INTEROP_RETURN_VALUES.E_PATH_ISSUE;
                }
                else
                {
                    // Only the file name part is kept. It is handed to the server after a
                    // successful import.
                    m_sFileName = sPathFile.Substring(sPathFile.LastIndexOf("\\") + 1);

                    var formatter = new SecurityDatabaseEncryptedFileFormatter<SecurityDatabase>();
                    if (null == formatter)
                    {
                        LogHelper.Error(m_Logger, "Error with the formatter, CsConfig can't be loaded");
                        
                        result = INTEROP_RETURN_VALUES.E_CSCONFIG_NOT_LOADED;
                    }
                    else
                    {
                        LogHelper.Debug(m_Logger, "Begin ..... Decrypt and Deserialize .....");
                        // Get **cs-config** file content
                        m_database = formatter.Deserialize(sPathFile, SecurePassword);
                        LogHelper.Debug(m_Logger, "..... Decrypt and Deserialize ..... End");


                        if (null == m_database )
                        {
                            LogHelper.Error(m_Logger, "Database is null");

                            result = INTEROP_RETURN_VALUES.E_CSCONFIG_NOT_LOADED;
                        }
                        else
                        {
                            LogHelper.Info(m_Logger, "Database is read and loaded");

                            #region Check if the file contains Data
                            bool isContentValid = false;

                            #region Check if File have SUPERVISOR rights
                            // The file is only accepted if at least one user holds the supervisor
                            // role. Otherwise the result is E_NO_SUPERVISOR_IN_FILE.
                            foreach (UserDetails user in m_database.Users)
                            {
                                if (IsSupervisor(user.Id))
                                {
                                    isContentValid = true;
                                    break;
                                }
                            }
                            #endregion

                            if (true == isContentValid)
                            {
                                #region Check if model added was really in the Cs-config file
                                // m_ModelToAdd starts again from the installed models, and names
                                // are removed from it while looping over those. After this step
                                // the list holds only models that are both installed and present
                                // in this file, and later lookups by name rely on that.
                                m_ModelToAdd.Clear();
                                m_ModelToAdd.AddRange(m_InstalledModels);
                                foreach (string sModelName in m_InstalledModels)
                                {
                                    var model = m_database.Models.Find(m => m.Name == sModelName);
                                    if (null == model)
                                    {
                                        m_ModelToAdd.Remove(sModelName);
                                    }
                                }
                                #endregion

                                #region Check if DTM Rights in file were correctly set in the file
                                // The DTM check runs only once the model list has been pruned, and
                                // it appends a message for each bad role to m_lDTMErrorList, which
                                // holds the messages of this read only.
                                if (false == IsDTMRightCorrect())
                                {
                                    isContentValid = false;

                                    result = INTEROP_RETURN_VALUES.E_DTM_RIGHT_INCORRECT_IN_FILE;
                                }
                                #endregion

                                if (true == isContentValid)
                                {
                                    result = INTEROP_RETURN_VALUES.S_OK;
                                }
                            }
                            else
                            {
                                result = INTEROP_RETURN_VALUES.E_NO_SUPERVISOR_IN_FILE;
                            }
                            #endregion // #region Check if the file contains Data

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception thrown here, including a failed decryption, leaves the result at
                // S_FALSE.
                LogHelper.Error(m_Logger, String.Format("** Error: {0}\n\t\t-> Source: {1}\n\t\t-> StackTrace: {2}", ex.Message, ex.Source, ex.StackTrace));
            }

            // A file that is not accepted leaves nothing to provide, not even an earlier file.
            if (INTEROP_RETURN_VALUES.S_OK != result)
                m_database = null;

            LogHelper.Debug(m_Logger, "..... ReadCSConfig ..... End\n");

            return (int)result;
        }

        /// <summary>
        /// Provide data fromt he csconfig file to the Security Server COM (from CspaceSecurityAdmin product)
        /// </summary>
        /// <param name="iPtrSecurity">COM interface pointers: `ISecurityProduil`.</param>
        /// <param name="userPsswrd">Password to authenticate `CspaceSecurityAdmin` product.</param>
        /// 
        /// <returns>
        /// [0]: Success.
        /// [1]: Error while data was loaded or no data was fill.
        /// [-1]: Default return if something went wrong outside the SE Permission Management Functionality.
        /// </returns> 
        public int ProvideToSecurityServer(IntPtr iPtrSecurity, string userPsswrd)
        {
            LogHelper.Debug(m_Logger, "Begin ..... ProvideToSecurityServer .....");
            #region init (return): INTEROP_RETURN_VALUES { S_FALSE }
            #region Register COM interface from IntPtr
            List<Tuple<X509Certificate2, int>> whitelist = null;
            INTEROP_RETURN_VALUES result = INTEROP_RETURN_VALUES.S_FALSE;
            ISecurity iSecurityServer = (ISecurity)Marshal.GetObjectForIUnknown(iPtrSecurity);
            #endregion
            #endregion // #region init (return): INTEROP_RETURN_VALUES { S_FALSE }
            try
            {
                // Without a database loaded by ReadCSConfig, nothing is changed and the result
                // stays S_FALSE.
                if (null != iSecurityServer && null != m_database)
                {
                    m_SecurityServer = new WrapperSecurityServer(iSecurityServer, "SecurityAdmin", new System.Net.NetworkCredential("", userPsswrd).SecurePassword);
                    SecurityServices.Tools.SecurityServerTools tool = new SecurityServices.Tools.SecurityServerTools();

                    // Debug: Get database content before change anything.
                    LogHelper.Debug(m_Logger, tool.ShowInformationFromDatabase("logDatabases_1.xml", iPtrSecurity));

                    // #1 Delete all data in database.
                    result = m_SecurityServer.DeleteAllEntranceInDatabase();

                    // Debug: Get database content before add new data.
                    LogHelper.Debug(m_Logger, tool.ShowInformationFromDatabase("logDatabases_2.xml", IntPtr.Zero));

                    // #2 Add from cs-config file to database.
                    if (INTEROP_RETURN_VALUES.S_OK == result)
                    {
                        // Filling only starts if the delete step succeeded.
                        result = FillDatabase(out whitelist);

                        // #3 Delete Authentication informations
                        iSecurityServer.DeleteAuthenticationInfosInterface();

                        if (INTEROP_RETURN_VALUES.S_OK == result)
                        {
                            iSecurityServer.SetFileNameofImportedCsConfig(m_sFileName);
                        }
                    }

                    // Debug: Get database content after add data.
                    LogHelper.Debug(m_Logger, tool.ShowInformationFromDatabase("logDatabases_3.xml", IntPtr.Zero));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(m_Logger, String.Format("** Error: {0}\n\t\t-> Source: {1}\n\t\t-> StackTrace: {2}", ex.Message, ex.Source, ex.StackTrace));
                
                result = INTEROP_RETURN_VALUES.E_CSCONFIG_NOT_LOADED;
            }

            #region Add Certificate in Window security Store
            // whitelist is only non-null when FillDatabase reached its certificate step. Store
            // updates therefore happen even if that step reported an error, and also after an
            // exception was caught above.
            if (null != whitelist)
            {
                bool isAdded = true;
                CertificateMngt certMngt = new CertificateMngt();
                X509Certificate2Collection chainCert = new X509Certificate2Collection();
                foreach (var certificate in whitelist)
                {
                    var certType = (CertificateType)certificate.Item2;
                    switch (certType)
                    {
                        case CertificateType.Whitelist:
                            isAdded = certMngt.ReplaceCertificateInWhiteListStore(certificate.Item1);

                            if (isAdded)
                            {
                                string sAddedInStore = CertificateParamHelper.GetCommonName(certificate.Item1.Subject);

                                LogHelper.Info(m_Logger, String.Format("Certificate {0} was added in the store: {1}", sAddedInStore, certType.ToString()));
                            }
                            else
                                LogHelper.Error(m_Logger, String.Format("Error: {0}", CertificateMngt.GetErrorMsg));

                            break;
                        // CA certificates are gathered first and then written to the store in a
                        // single call, so the root chain is replaced as one set.
                        case CertificateType.IntermediateCA:
                        case CertificateType.RootCA:
                            chainCert.Add(certificate.Item1);
                            break;
                        default:
                            LogHelper.Error(m_Logger, String.Format("Error: The certificate type is false: {0}", certType.ToString()));
                            isAdded = false;
                            break;
                    }
                }

                // Add Certificate chain in Store
                if (chainCert.Count > 0)
                {
                    if (!certMngt.ReplaceRootChainInStore(chainCert))
                        LogHelper.Error(m_Logger, String.Format("Error: {0}", CertificateMngt.GetErrorMsg));
                    else
                        LogHelper.Info(m_Logger, "Root Chain certificates was added in the store");
                }
            }
            #endregion // #region Add Certificate in Window security Store

            LogHelper.Debug(m_Logger, "..... ProvideToSecurityServer ..... End\n");
            return (int)result;
        }

        /// <summary>
        /// Return the DTM Error list to show error after the trial of loading wrongly 
        /// </summary>
        public void GetDTMErrorList([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] ref string[] lDTMErrorList)
        {
            // The caller must pass an array with at least GetDTMErrorListLenght() elements.
            // SetValue throws on a shorter array.
            int iter = 0;
            foreach (string s in m_lDTMErrorList)
            {
                lDTMErrorList.SetValue(s, iter);
                iter++;
            }
        }

        /// <summary>
        /// Return the Size of the DTM Error list.
        /// </summary>
        public int GetDTMErrorListLenght()
        {
            return m_lDTMErrorList.Count;
        }

        #endregion // #region API Public Method

        #region private methods

        /// <summary>
        /// Fill the Databse with models' permissions and security policies from the cs-config file.
        /// </summary>
        /// <returns>
        /// [0]: Success.
        /// [1]: Error while data was loaded or no data was fill.
        /// [-1]: Default return if something went wrong outside the SE Permission Management Functionality.
        /// </returns> 
        private INTEROP_RETURN_VALUES FillDatabase(out List<Tuple<X509Certificate2, int>> whitelist)
        {
            INTEROP_RETURN_VALUES result = INTEROP_RETURN_VALUES.S_FALSE;
            UnitySecurityServer.ISecurityProduct securityProduct;
            whitelist = null;
            
            m_SecurityServer.m_sLogAddedInDatabase += "................................. Show Information From Added Entry .................................\n";
            #region Model, Permissions and Roles
            m_SecurityServer.m_sLogAddedInDatabase += "\t ----- Add Models, Permissions and Roles in Database .........\n";
                Dictionary<string, List<Tuple<int, string, string>>> lModelsInFile = new Dictionary<string, List<Tuple<int, string, string>>>();

            try
            {
                foreach (Model model in m_database.Models)
                {
                    if (m_ModelToAdd.Contains(model.Name))
                    {
                        // #1 Models and permissions.

                        List<Tuple<int, string, string>> permissions = new List<Tuple<int, string, string>>();

                        string key = "";
                        try
                        {
                            // Each permission turns into one entry per object operation, such as
                            // "right#object#operation". When an object has no operations the entry
                            // is "right#object", and when there are no objects it is just the
                            // right. Item2 holds the translated name when a translation exists and
                            // Item3 always holds the raw name. For example, right R, object O and
                            // operations a and b give R#O#a and R#O#b.
                            m_database.Permissions.FindAll(p => p.ModelId == model.Id).ForEach(n =>
                            {
                                key = "";
                                Tuple<int, string, string> tTemp = new Tuple<int, string, string>(n.Id,
                                    WrapperTranslateAccessRight.TranslateAccessRight(n.Name, out key) ? key : n.Name,
                                    n.Name);

                                //Model.List permissions
                                List<Tuple<int, string, string>> lTempPerm = new List<Tuple<int, string, string>>();
                                m_database.PermissionObjects.FindAll(o => o.PermissionId == tTemp.Item1).ForEach(po =>
                                {
                                    bool bOpAdd = false;

                                    var m = m_database.Objects.Find(it => it.Id == po.ObjectId);
                                    //Model.List object and operation for permissions
                                    Tuple<int, string, string> lTempObj = new Tuple<int, string, string>(tTemp.Item1,
                                        tTemp.Item2 + this.SEPARATORACCESSRIGHT + m.Name,
                                        tTemp.Item3 + this.SEPARATORACCESSRIGHT + m.Name);

                                    m_database.ObjectOperations.FindAll(op => op.ObjectId == po.ObjectId).ForEach(oo =>
                                    {
                                        bOpAdd = true;
                                        var o = m_database.Operations.Find(it => it.Id == oo.OperationId);

                                        lTempPerm.Add(new Tuple<int, string, string>(tTemp.Item1,
                                            lTempObj.Item2 + SEPARATORACCESSRIGHT + o.Name,
                                            lTempObj.Item3 + SEPARATORACCESSRIGHT + o.Name));
                                    });

                                    if (!bOpAdd)
                                    {
                                        lTempPerm.Add(lTempObj);
                                    }
                                });

                                if (lTempPerm.Count == 0)
                                {
                                    lTempPerm.Add(tTemp);
                                }
                                lTempPerm.ForEach(t => permissions.Add(t));

                            }
                            );
                        }
                        catch (Exception ex)
                        {
                            // After a translation error the result is overwritten by the call just
                            // below, so only the permissions gathered so far are added.
                            LogHelper.Error(m_Logger, String.Format("** Error: {0}\n\t\t-> Translate Access right went wrong: key: {1}.", ex.Message, key));
                            result = INTEROP_RETURN_VALUES.E_ERROR;
                        }

                        LogHelper.Debug(m_Logger, String.Format("Model in file: {0} -- Count: {1}", model.Name, permissions.Count));

                        // Add model and permissions.
                        result = m_SecurityServer.AddModelAndPermissionsInDatabase(model.Name,
                            model.Description,
                            permissions,
                            out securityProduct);

                        // Add model and permissions whitelist.
                        if (null != securityProduct && INTEROP_RETURN_VALUES.S_OK == result)
                        {
                            lModelsInFile.Add(securityProduct.Name, permissions);

                            // #2 Add roles in database.
                            // Information will be used by user part 

                            m_SecurityServer.m_sLogAddedInDatabase += String.Format("\t\t   -> Profile for the product {0}:\n", model.Name);

                            foreach (Role role in m_database.Roles)
                            {
                                if (RoleHaveCorrectModel(role.Id, model.Id))
                                {
                                    Dictionary<int, int> rolePermissions = new Dictionary<int, int>() { };
                                    // Dictionary.Add throws if the same permission is linked twice
                                    // to one role, and that aborts the whole fill.
                                    m_database.RolePermissions.FindAll(rp => rp.RoleId == role.Id).ForEach(rp => rolePermissions.Add(rp.PermissionId, rp.IsEnabled ? 1 : 0));

                                    string sTemp = securityProduct.Name;

                                    result = m_SecurityServer.AddRoleInDatabase(sTemp, role.Name, permissions, rolePermissions);
                                    if (INTEROP_RETURN_VALUES.S_OK != result)
                                    {
                                        break;
                                    }
                                }

                            }
                        }
                        if (null != securityProduct)
                        {
                            ComRelease.Release(securityProduct);
                        }

                        // The first model that fails stops the loop. The result then skips users,
                        // policies and certificates.
                        if (INTEROP_RETURN_VALUES.S_OK != result)
                        {
                            break;
                        }

                    }
                }

                m_SecurityServer.m_sLogAddedInDatabase += "\t ----- .......................................................\n";

                #endregion

                #region Use Information
                if (INTEROP_RETURN_VALUES.S_OK == result)
                {
                    m_SecurityServer.m_sLogAddedInDatabase += "\t ----- Add Users in Database ..........\n";

                    #region Add user in database
                    foreach (UserDetails user in m_database.Users)
                    {
                        LogHelper.Debug(m_Logger, String.Format("User in file: {0}", user.Username));

                        #region #1 Get models and role information for the user.

                        List<Tuple<string, string>> lModelsExpand = new List<Tuple<string, string>>();
                        foreach (string sNameModel in m_ModelToAdd)
                        {
                            // Models.Find relies on m_ModelToAdd having been pruned against the
                            // file in ReadCSConfig.
                            var userRoles = m_database.UserRoles.FindAll(
                                ur => ur.UserId == user.Id &&
                                RoleHaveCorrectModel(ur.RoleId, m_database.Models.Find(m => m.Name == sNameModel).Id));

                            foreach (UserRole userRole in userRoles)
                            {
                                lModelsExpand.Add(new Tuple<string, string>(sNameModel, m_database.Roles.Find(r => r.Id == userRole.RoleId).Name));

                            }
                        }
                        #endregion

                        #region #2 Add user in database.

                        bool bIsSupervisor = IsSupervisor(user.Id);
                        // Check if have model without being supervisor
                        if (true == bIsSupervisor || 0 < lModelsExpand.Count)
                        {
                            // #2.1 Get only the last added password for the current user.
                            var sPsswrd = m_database.UserPasswords
                                .Where(p => p.UserId == user.Id && p.PasswordType == UserPasswordType.ValidSecuredDomain)
                                .OrderByDescending(p => p.CreateDate)
                                .FirstOrDefault();
                            // A user without such a password can't be added; the others still are.
                            if (null == sPsswrd)
                            {
                                LogHelper.Error(m_Logger, String.Format("** Error: User {0} has no password in the file and is not added.", user.Username));
                                continue;
                            }
                            // #2.2 Get hashed password.
                            var bPsswrd = sPsswrd.PasswordSha256;
                            // #2.3 Convert hashed value in String.
                            var sPsswrdBase64 = Convert.ToBase64String(bPsswrd);
                            // #2.4 Convert hashed value as `SecureString` type.
                            System.Security.SecureString SecureUserPassword = new System.Net.NetworkCredential("", sPsswrdBase64).SecurePassword;

                            result = m_SecurityServer.AddUserInDatabase(user.Username,
                                SecureUserPassword,
                                lModelsExpand,
                                bIsSupervisor);
                            if (INTEROP_RETURN_VALUES.S_OK != result)
                            {
                                break;
                            }
                        }

                        #endregion
                    }

                    #endregion

                    m_SecurityServer.m_sLogAddedInDatabase += "\t ----- ................................\n";
                }
                #endregion

                #region Policy
                if (INTEROP_RETURN_VALUES.S_OK == result)
                {
                    m_SecurityServer.m_sLogAddedInDatabase += "\t ----- Add Security Policies in Database ..........\n";

                    foreach (SecurityPolicy policy in m_database.SecurityPolicies)
                    {
                        string sValue = policy.Value;
                        // For policy key 41 a numeric value is read as a role id and swapped for
                        // that role's name. A non-numeric value is passed on unchanged.
                        if (policy.Key == 41)
                        {
                            int supervisorId = 0;
                            if (int.TryParse(policy.Value, out supervisorId))
                            {
                                sValue = m_database.Roles.Find(r => r.Id == supervisorId).Name;
                            }                            
                        }

                        // The first policy that fails stops the loop, and certificates are not
                        // added. With no policies, result stays S_OK.
                        result = m_SecurityServer.AddSecurityPolicyInDatabase(policy.Key,
                            policy.CategoryId,
                            sValue,
                            policy.Description);
                        if (INTEROP_RETURN_VALUES.S_OK != result)
                        {
                            break;
                        }
                    }

                    m_SecurityServer.m_sLogAddedInDatabase += "\t ----- ............................................\n";
                }
                #endregion

                #region Add certificates
                if (INTEROP_RETURN_VALUES.S_OK == result)
                {
                    m_SecurityServer.m_sLogAddedInDatabase += "\t ----- Add Certificates in Database ..........\n";

                    whitelist = new List<Tuple<X509Certificate2, int>>();
                    foreach (Cae.Data.Model.Certificate certificate in m_database.Certificates)
                    {
                        // As with policies, the first certificate that fails stops the loop. The
                        // ref list gathers the certificates that are later placed in the Windows
                        // stores.
                        result = m_SecurityServer.AddCertificateInDatabase(certificate.Id, certificate.Name,
                            (int)certificate.CertificateType,
                            certificate.DistinguishedNameSpecified ? certificate.DistinguishedName : "",
                            certificate.Description, certificate.Data, certificate.ModificationDate,
                            ref whitelist);
                        if (INTEROP_RETURN_VALUES.S_OK != result)
                        {
                            break;
                        }
                    }

                    m_SecurityServer.m_sLogAddedInDatabase += "\t ----- .......................................\n";
                }
                #endregion

                m_SecurityServer.m_sLogAddedInDatabase += "................................. ................................. .................................\n";
                LogHelper.Debug(m_Logger, m_SecurityServer.m_sLogAddedInDatabase);
            }
            catch (Exception ex)
            {
                m_SecurityServer.m_sLogAddedInDatabase += "................................. Error with FillDatabase function ..................................\n";
                LogHelper.Debug(m_Logger, m_SecurityServer.m_sLogAddedInDatabase);

                // Rethrowing with "throw ex" resets the stack trace. The caller catches this and
                // reports E_CSCONFIG_NOT_LOADED.
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Give informations if the userId provided has status of 'supervisor'.
        /// </summary>
        /// <param name="userId">userId userd to check {discret information}.</param>
        /// 
        /// <returns>
        ///     True   : The userId has the supervisor rights.
        ///     False  : The userId doesn't has the supervisor rights.
        /// </returns>
        private bool IsSupervisor(int userId)
        {
            // The supervisor role is found by its trimmed name, so stray spaces in the file still
            // match. When no role has that name, every user is treated as a non-supervisor and the
            // error is logged on each call.
            var oSupervisorRole = m_database.Roles.Find(r => r.Name.Trim() == this.SupervisorRole);

            if (null != oSupervisorRole)
            {
                var r = m_database.UserRoles.Find(ur => ur.UserId == userId && ur.RoleId == oSupervisorRole.Id);
                if (null != r)
                {
                    return true;
                }
            }
            else
            {
                LogHelper.Error(m_Logger, "** Error: SECADM role was not found in the file.");
            }
            return false;
        }

        /// <summary>
        /// Check if role containes at least the modelId
        /// 
        /// - If modelId not set in parameter (by setting -1), 
        ///     then all model will be used {from function}
        ///     
        /// </summary>
        /// <param name="roleId">roleId userd to check {discret information}.</param>
        /// <param name="modelId">modelId model to check {discret information}.
        /// Set to '-1' if no modelId needed like checking the SUPERVISOR role.
        /// </param>
        /// 
        /// <returns>
        ///     True   : if all conditions are passed.
        ///     False  : role does not contain modelId.
        /// </returns> 
        private bool RoleHaveCorrectModel(int roleId, int modelId = -1)
        {
            List<int> modelIdToAdd = new List<int>();

            // Any non-negative id is taken as a single model. A negative id means "any model in
            // m_ModelToAdd".
            if (0 <= modelId)
            {
                modelIdToAdd.Add(modelId);
            }
            else
            {
                m_ModelToAdd.ForEach(sName => modelIdToAdd.Add(m_database.Models.Find(m => m.Name == sName).Id));
            }

            foreach (int mId in modelIdToAdd)
            {
                var lPermissions = m_database.Permissions.FindAll(p => p.ModelId == mId);

                // A model with no permissions can never match, so such a model is skipped rather
                // than matched.
                if (0 < lPermissions.Count)
                {
                    var lRolePermissions = m_database.RolePermissions.FindAll(rp => rp.RoleId == roleId);
                    // A role belongs to a model as soon as one of its role-permission links points
                    // at a permission of that model, whether that link is enabled or not.
                    var lRightsInRole = m_database.RolePermissions.FindAll(rp => rp.RoleId == roleId && lPermissions.Exists(p => p.Id == rp.PermissionId));

                    if (0 < lRightsInRole.Count)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Check if DTM Permissions were correctly set for every role.
        /// 
        /// - Only one DTM permission should be checked,
        ///     if more, it's not done correctly in the cs-config file.
        /// - At least one DTM permission should be checked,
        ///     if less, it's not done correctly in the cs-config file.
        /// 
        /// </summary>
        /// 
        /// <returns>
        ///     True   : Each role is checked correctly.
        ///     False  : Two or more permissions were noticed or none.
        /// </returns> 
        private bool IsDTMRightCorrect()
        {
            bool bIsCorrect = true;
            string sTraceInformation = "Error with the permissions with DTM:\n";
            var ModelCE = m_database.Models.Find(m => m.Name == this.CEModelName);

            // Without a ControlExpert model in the file there is nothing to check, so the file
            // passes this test.
            if (null != ModelCE)
            {
                foreach (Role role in m_database.Roles)
                {
                    // With the default modelId of -1 this looks at every model still in
                    // m_ModelToAdd, so ReadCSConfig must prune that list first. Otherwise
                    // Models.Find returns null for a missing name and reading its Id throws.
                    if (RoleHaveCorrectModel(role.Id))
                    {
                        bool bIsOnceActivated = false;
                        bool bIsDTMPolicyTrouble = false;

                        // A role passes only when exactly one configured DTM permission of the
                        // ControlExpert model is enabled for it. A DTM name with no matching
                        // permission in the model is skipped. A second enabled one, or a listed
                        // permission with no role link at all, flags the role and stops this loop.
                        foreach (String DTMPermissionName in this.m_DTMPermissionsName)
                        {
                            var permission = m_database.Permissions.Find(p => p.Name.Trim() == DTMPermissionName && p.ModelId == ModelCE.Id);
                            if (null != permission)
                            {
                                var RolePermission = m_database.RolePermissions.Find(rp => rp.RoleId == role.Id && rp.PermissionId == permission.Id);

                                if (null != RolePermission &&
                                    RolePermission.IsEnabled &&
                                    false == bIsOnceActivated)
                                {
                                    bIsOnceActivated = true;
                                    continue;
                                }
                                else if ((null == RolePermission) ||
                                    (true == RolePermission.IsEnabled &&
                                    true == bIsOnceActivated))
                                {
                                    bIsOnceActivated = false;
                                    bIsDTMPolicyTrouble = true;
                                    bIsCorrect = false;

                                    sTraceInformation += String.Format("\t - Role {0}: 2 or more DTM permissions activated.\n", role.Name);
                                    m_lDTMErrorList.Add(String.Format("Role \"{0}\": 2 or more DTM permissions activated.", role.Name));

                                    break;
                                }
                            }
                        }

                        // Reached only when no error was flagged in the loop above and nothing was
                        // enabled. That means every listed permission was linked but disabled, or
                        // none of them exists in the model.
                        if (false == bIsOnceActivated &&
                            false == bIsDTMPolicyTrouble)
                        {
                            bIsCorrect = false;
                            sTraceInformation += String.Format("\t - Role {0}: No DTM permissions activated.\n", role.Name);
                            m_lDTMErrorList.Add(String.Format("Role \"{0}\": No DTM permissions activated.", role.Name));
                        }

                    }
                }
            }
            else
            {
                LogHelper.Info(m_Logger, "** Info: Control Expert model was not found in the file.");

                bIsCorrect = true;
            }

            if (!bIsCorrect)
            {
                LogHelper.Error(m_Logger, sTraceInformation);
            }
            else
            {
                LogHelper.Debug(m_Logger, "DTM Permissions are correctly set for all roles.");
            }

            return bIsCorrect;
        }
    } // #region private methods

    #endregion

}
