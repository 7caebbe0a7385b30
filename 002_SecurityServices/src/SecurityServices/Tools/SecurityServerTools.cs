/*
 * Connects to a COM security server as supervisor, writes out the contents of its security
 * database as text and optionally as an XML file, and uses the registry and the file system to
 * decide whether a migration folder is usable. ConnectToServer creates the server object and
 * stores the server's current security mode in a static field. It then switches the server to
 * Secured mode and logs in. DisconnectToServer can verify the password and save, then closes the
 * session, puts back the stored mode and releases the server. ShowInformationFromDatabase reads
 * through m_pSecurity, which ConnectToServer sets or the caller passes as an IUnknown pointer, and
 * each COM object it fetches is released through ComRelease after use. Most failures are logged
 * and turned into return codes or empty output instead of being thrown.
 */
using System;
using System.IO;

using System.Net;
using Microsoft.Win32;

using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using SecurityServices.CsConfigMgr;

using UnitySecurityServer;

namespace SecurityServices.Tools
{
    // ----------------------------------------------------------------------------------------------
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class SecurityServerTools : SecurityServices.Tools.ISecurityServerTools
    {
        // --------- PUBLIC ATTRIBUTES -----------
        public UnitySecurityServer.ISecurity m_pSecurity = null;
        /// <summary>
        /// Both references are public and shared across calls: ConnectToServer fills them and
        /// DisconnectToServer releases them and sets them back to null, so a later connect starts
        /// fresh.
        /// </summary>
        public UnitySecurityServer.ISecurityServer m_pSecurityServer = null;
        // --------- ------------------ -----------

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SecurityServices.CsConfigMgr.WrapperSecurityServer));

        // Security Mode read in regkey
        private static eSecurityServerSecurityMode secModeRegKey = eSecurityServerSecurityMode.SECSRV_SecurityMode_Not_Initialized;

        // ----------------------------------------------------------------------------------------------
        public SecurityServerTools() { }

        // ----------------------------------------------------------------------------------------------
        public SecurityServices.CsConfigMgr.INTEROP_RETURN_VALUES ConnectToServer(string sSupervisorLogin, SecureString sSupervisorPssword, string sPathDatase)
        {
            // S_FALSE is what comes back when no step sets another code, for example when the
            // login works but GetConnectedUser returns null.
            SecurityServices.CsConfigMgr.INTEROP_RETURN_VALUES fcReturn = SecurityServices.CsConfigMgr.INTEROP_RETURN_VALUES.S_FALSE;

            // The session is always opened in supervisor mode; the caller cannot choose another
            // mode.
            eSecurityServerOpenMode nMode = eSecurityServerOpenMode.supervisor;

            try
            {
                // An existing server object is reused, so a second call without a disconnect does
                // not create another one.
                if (m_pSecurityServer == null)
                {
                    m_pSecurityServer = new UnitySecurityServer.SecurityServer();
                }
            }
            catch (Exception e)
            {
                // If creating the object fails, m_pSecurityServer stays null, so the login block
                // is skipped. The result is then E_CANNOT_FIND_SERVER unless m_pSecurity is still
                // set from an earlier session.
                Log4NetHelper.LogHelper.Error(log, string.Format(" ** Error : {0}\n\t\tCan not find Server..", e.Message));
                fcReturn = SecurityServices.CsConfigMgr.INTEROP_RETURN_VALUES.E_CANNOT_FIND_SERVER;
            }

            if (m_pSecurityServer != null)
            {
                try
                {
                    eSecurityServerSecurityMode currentSecMode = m_pSecurityServer.GetSecurityMode();
                    Log4NetHelper.LogHelper.Info(log, $"Connect -- Security Server security mode before setting SecuredMode: {currentSecMode}");

                    // The mode the server had before the connect is kept in the static field so
                    // DisconnectToServer can restore it. Because the field is static, it is shared
                    // by all instances of this class.
                    secModeRegKey = currentSecMode;

                    // The server is switched to Secured mode before Login, and both the mode
                    // before and the mode after are logged for comparison.
                    m_pSecurityServer.SetSecurityMode(eSecurityServerSecurityMode.SECSRV_SecurityMode_Secured);

                    currentSecMode = m_pSecurityServer.GetSecurityMode();
                    Log4NetHelper.LogHelper.Info(log, $"Connect -- Security Server security mode: {currentSecMode}");
                    // The NetworkCredential turns the SecureString into a plain managed string
                    // only for this call, because Login takes the password as a string.
                    m_pSecurity = m_pSecurityServer.Login(sSupervisorLogin, (new NetworkCredential(string.Empty, sSupervisorPssword)).Password, nMode);
                }
                catch (Exception e)
                {
                    Log4NetHelper.LogHelper.Error(log, $"** Error: Connection problem .....\n\t\tError: {e.Message}\n\t\tConnection problem for Supervisor -- Path : {sPathDatase}");
                    // At this point m_pSecurity is normally still null, so the disconnect skips
                    // the save. It only restores the stored mode and releases the server, leaving
                    // m_pSecurityServer null.
                    DisconnectToServer(sSupervisorPssword);
                    fcReturn = SecurityServices.CsConfigMgr.INTEROP_RETURN_VALUES.E_CANNOT_CONNECT_SERVER;
                }
            }

            // A session counts as connected only when the login produced a security object and
            // that object reports a connected user. This is the only path that returns S_OK.
            if (m_pSecurity != null)
            {
                UnitySecurityServer.ISecurityUser m_pUser = null;
                try
                {
                    m_pUser = m_pSecurity.GetConnectedUser();

                    if (m_pUser != null)
                    {
                        Log4NetHelper.LogHelper.Info(log, "Connected to the Security Server");
                        fcReturn = SecurityServices.CsConfigMgr.INTEROP_RETURN_VALUES.S_OK;
                    }
                    else
                    {
                        // When there is no user, nothing is closed: the session and server stay
                        // open and the result stays at its earlier value, normally S_FALSE.
                        Log4NetHelper.LogHelper.Error(log, $"** Error: Connection problem .....\n\t\tError: User is null\n\t\tConnection problem for Supervisor -- Path : {sPathDatase}");
                    }
                }
                catch (Exception e)
                {
                    Log4NetHelper.LogHelper.Error(log, $"** Error: Connection problem .....\n\t\tError: {e.Message}\n\t\tConnection problem for Supervisor -- Path : {sPathDatase}");
                    // On this path m_pSecurity is set, so the disconnect (bSave defaults to true)
                    // verifies the password and saves before closing.
                    DisconnectToServer(sSupervisorPssword);
                    fcReturn = SecurityServices.CsConfigMgr.INTEROP_RETURN_VALUES.E_CANNOT_CONNECT_SERVER;
                }

                // The user object is released on both the success path and the caught-error path,
                // after its last use.
                if (m_pUser != null) ComRelease.Release(m_pUser);
            }
            else
            {
                Log4NetHelper.LogHelper.Error(log, $"** Error: Connection problem .....\n\t\tError: Pointer to Security is null\n\t\tConnection problem -- Path : {sPathDatase}");
            }

            return fcReturn;
        }

        // ----------------------------------------------------------------------------------------------
        public void DisconnectToServer(SecureString sSupervisorPssword, bool bSave = true)
        {
            try
            {
                // The session part is skipped when there is no session. The server part below
                // still runs.
                if (m_pSecurity != null)
                {
                    // With bSave, the connected user's password is checked before Save. If
                    // VerifyPassword or Save throws, Close is skipped and m_pSecurity keeps its
                    // value, but the catch lets the server part below still run.
                    if (bSave)
                    {
                        UnitySecurityServer.ISecurityUser m_pUser = m_pSecurity.GetConnectedUser();
                        m_pUser.VerifyPassword((new NetworkCredential(string.Empty, sSupervisorPssword)).Password);
                        m_pSecurity.Save();
                        ComRelease.Release(m_pUser);
                    }
                    m_pSecurity.Close();
                    ComRelease.Release(m_pSecurity);
                    m_pSecurity = null;
                }
            }
            catch (Exception e)
            {
                Log4NetHelper.LogHelper.Error(log, string.Format("** Error : {0} -- Error during the save of all databases or the closing of the Security.", e.Message));
            }

            if (m_pSecurityServer != null)
            {
                // The mode is restored only if ConnectToServer stored one. The field is then set
                // back to Not_Initialized, so a second disconnect does not restore it again. These
                // mode calls are outside any try, so an exception from them reaches the caller.
                if (secModeRegKey != eSecurityServerSecurityMode.SECSRV_SecurityMode_Not_Initialized)
                {
                    eSecurityServerSecurityMode currentSecMode = m_pSecurityServer.GetSecurityMode();
                    Log4NetHelper.LogHelper.Info(log, $"Disconnect -- Security Server security mode before resetting previous mode: {currentSecMode}");

                    m_pSecurityServer.SetSecurityMode(secModeRegKey);

                    secModeRegKey = eSecurityServerSecurityMode.SECSRV_SecurityMode_Not_Initialized;
                    currentSecMode = m_pSecurityServer.GetSecurityMode();
                    Log4NetHelper.LogHelper.Info(log, $"Disconnect -- Security Server security mode : {currentSecMode}");
                }

                try
                {
                    // The release has its own try so that m_pSecurityServer is set to null even
                    // when the release fails; the next ConnectToServer then creates a new object.
                    ComRelease.Release(m_pSecurityServer);
                }
                catch (Exception e)
                {
                    Log4NetHelper.LogHelper.Error(log, string.Format("** Error : {0} -- Error during the closing of the Security Server.", e.Message));
                }
                m_pSecurityServer = null;
            }
            // This message is logged even when the steps above logged errors.
            Log4NetHelper.LogHelper.Info(log, "Disconnected to the Security Server");
        }


        // - ####################################################################################### -
        public string ShowInformationFromDatabase(string sFilename, IntPtr pSecurity = default(IntPtr))
        {
            // A non-zero pointer replaces m_pSecurity with a wrapper for the given COM object, so
            // the dump reads from the caller's session instead of one opened by ConnectToServer.
            if (pSecurity != IntPtr.Zero)
            {
                m_pSecurity = (UnitySecurityServer.ISecurity) Marshal.GetObjectForIUnknown(pSecurity);
            }

            string sText = "";
            // An empty file name gives text output only. The XML string is still built, but access
            // rights, profiles, policy categories and certificate elements are added only when a
            // file will be written.
            bool bWriteXml = sFilename.Length > 0;
            // Without a security object nothing is read, and the method returns an empty string.
            if (m_pSecurity != null)
            {
                // Values are placed into the XML with string.Format, each text escaped so that a
                // quote, '<' or '&' in a name or description keeps the file well formed.
                string sXml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<Databases>";

                // --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- ---
                sText += ".............................. Show Information From Database ..............................\n";
                // --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- ---
                sText += "\t ----- Show User in Database .........\n";
                // Each section (users, products, policies, certificates) has its own try, so a
                // failure in one is logged and the sections after it are still read and written.
                sXml += "<Users>";
                try
                {
                    UnitySecurityServer.ISecurityUsers p_pSecUsers = m_pSecurity.GetUsersInterface();

                    foreach (UnitySecurityServer.ISecurityUser p_pSecUser in p_pSecUsers)
                    {
                        sText += string.Format("\t   User: {0} // Max mode: {1}\n", p_pSecUser.Name, p_pSecUser.MaxSecurityMode);
                        sXml += string.Format(@"<User Username=""{0}"" MaxMode=""{1}"">", SecurityElement.Escape(p_pSecUser.Name), p_pSecUser.MaxSecurityMode);

                        object obj1 = null;
                        object obj2 = null;

                        // The two out values are parallel arrays: index i of the first holds a
                        // product name and index i of the second holds that entry's profile text.
                        p_pSecUser.GetListProductProfile(out obj1, out obj2);
                        string[] aProducts = obj1 as string[];
                        string[] aProfiles = obj2 as string[];

                        // Entries are grouped by product name so a product that appears more than
                        // once becomes one Product element. Example: products [A, A, B] with
                        // profiles [p1, p2, p3] gives A -> [p1, p2] and B -> [p3].
                        Dictionary<string, List<string>> lProductProfiles = new Dictionary<string, List<string>>();
                        for (int i = 0; i < aProducts.Length; i++)
                        {
                            string sProfileName = p_pSecUser.GetProfileName(aProducts[i]);
                            // The text output shows each profile twice, once from the list and
                            // once from GetProfileName, so the two sources can be compared line by
                            // line.
                            sText += string.Format("\t\t   -> Product: {0} // Profile via List: {1} - Profile via function: {2}\n", aProducts[i], aProfiles[i], sProfileName);
                            if (lProductProfiles.ContainsKey(aProducts[i]))
                                lProductProfiles[aProducts[i]].Add(aProfiles[i]);
                            else
                                lProductProfiles.Add(aProducts[i], new List<string> { aProfiles[i] });
                        }

                        foreach (KeyValuePair<string, List<string>> kpProducts in lProductProfiles)
                        {
                            // The Profiles attribute comes from GetProfileName, while the child
                            // Profile elements come from the list entries.
                            string sProfileName = p_pSecUser.GetProfileName(kpProducts.Key);
                            sXml += string.Format(@"<Product Name=""{0}"" Profiles=""{1}"">", SecurityElement.Escape(kpProducts.Key), SecurityElement.Escape(sProfileName));
                            foreach (string sProfiles in kpProducts.Value)
                            {
                                // One list entry can hold several profiles separated by commas.
                                // For example, "Op,Admin" becomes two Profile elements named "Op"
                                // and "Admin".
                                string[] aSplitProfiles = sProfiles.Split(',');
                                foreach (string sProfile in aSplitProfiles)
                                    sXml += string.Format(@"<Profile Name=""{0}""/>", SecurityElement.Escape(sProfile));
                            }
                            sXml += "</Product>";
                        }
                        // Each user is released inside the loop after its last use. The collection
                        // is released once after the loop.
                        ComRelease.Release(p_pSecUser);
                        sXml += "</User>";
                    }
                    ComRelease.Release(p_pSecUsers);
                }
                catch (Exception e)
                {
                    Log4NetHelper.LogHelper.Error(log, string.Format("** Error: {0}\n\t\t-> The show of user information went wrong.", e.Message));
                }
                sText += "\t ----- ...............................\n";
                sXml += "</Users>";

                // --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- ---
                sXml += "<Products>";
                sText += "\t ----- Show Product and Profile in Database .........\n";
                UnitySecurityServer.ISecurityProducts p_pSecProducts = null;
                try
                {
                    p_pSecProducts = m_pSecurity.GetProductsInterface();
                    foreach (UnitySecurityServer.ISecurityProduct p_pSecProduct in p_pSecProducts)
                    {
                        sText += string.Format("\t   Security Product: {0}\n", p_pSecProduct.Name);
                        sXml += string.Format(@"<Product Name=""{0}"">", SecurityElement.Escape(p_pSecProduct.Name));

                        sText += string.Format("\t\t   -> Profile for the product {0}:\n", p_pSecProduct.Name);

                        //- --- - - - - - - - - -
                        object obj = null;
                        // GetListProfiles returns an object array of parallel arrays. Here slot 0
                        // gives the profile names and slot 2 their descriptions, and both are
                        // indexed together.
                        p_pSecProduct.GetListProfiles(out obj);
                        object[] aProfile = obj as object[];
                        string[] aProfileName = aProfile[0] as string[];
                        string[] aProfileDescription = aProfile[2] as string[];

                        for (int iProfile = 0; iProfile < aProfileName.Length; iProfile++)
                        {
                            sText += string.Format("\t\t\t   * Profile: {0} // Description: {1}\n", aProfileName[iProfile], aProfileDescription[iProfile]);
                        }

                        //- --- - - - - - - - - -
                        sText += string.Format("\t\t   -> User Fonction for the product {0}:\n", p_pSecProduct.Name);
                        // The ProductAccessRight element is always opened and closed, but its
                        // AccessRight children are added only when a file is being written.
                        sXml += "<ProductAccessRight>";
                        object obj_Usf = null;
                        // The product model returns five parallel arrays in slots 0 to 4: name,
                        // description, state, audit and confirm. Index i across all five describes
                        // one user function.
                        p_pSecProduct.Model.GetListUserFunction(out obj_Usf);
                        object[] aRightsSet = obj_Usf as object[];
                        string[] aName = aRightsSet[0] as string[];
                        string[] aDescription = aRightsSet[1] as string[];
                        int[] aState = aRightsSet[2] as int[];
                        int[] aAudit = aRightsSet[3] as int[];
                        int[] aConfirm = aRightsSet[4] as int[];

                        for (int i = 0; i < aName.Length; i++)
                        {
                            sText += string.Format("\t\t\t   * User Function: {0} // Description: {1} // State: {2}\n", aName[i], aDescription[i], aState[i]);
                            if (bWriteXml)
                                sXml += string.Format(@"<AccessRight Name=""{0}"" Description=""{1}"" DefaultSate=""{2}"" DefaultAudit=""{3}"" DefaultConfirm=""{4}""/>",
                                    SecurityElement.Escape(aName[i]), SecurityElement.Escape(aDescription[i]), aState[i], aAudit[i], aConfirm[i]);
                        }
                        sXml += "</ProductAccessRight>";

                        //- --- - - - - - - - - -
                        if (bWriteXml)
                        {
                            sXml += "<Profiles>";
                            for (int iProfile = 0; iProfile < aProfileName.Length; iProfile++)
                            {
                                UnitySecurityServer.ISecurityProfile p_pProfile = null;
                                // Each profile object is fetched by indexing the product with the
                                // name from GetListProfiles. The profile's own user-function list
                                // uses the same five-slot layout as the product model.
                                p_pProfile = p_pSecProduct[aProfileName[iProfile], 0];
                                sXml += string.Format(@"<Profile Name=""{0}"">", SecurityElement.Escape(p_pProfile.Name));
                                object obj_Pusf = null;
                                p_pProfile.GetListUserFunction(1, out obj_Pusf);
                                object[] aProfileSet = obj_Pusf as object[];
                                string[] aPName = aProfileSet[0] as string[];
                                string[] aPDescription = aProfileSet[1] as string[];
                                int[] aPState = aProfileSet[2] as int[];
                                int[] aPAudit = aProfileSet[3] as int[];
                                int[] aPConfirm = aProfileSet[4] as int[];
                                for (int i = 0; i < aPName.Length; i++)
                                {
                                    sXml += string.Format(@"<AccessRight Name=""{0}"" Description=""{1}"" State=""{2}"" Audit=""{3}"" Confirm=""{4}""/>",
                                        SecurityElement.Escape(aPName[i]), SecurityElement.Escape(aPDescription[i]), aPState[i], aPAudit[i], aPConfirm[i]);
                                }
                                sXml += "</Profile>";
                                // Each profile is released after its access rights have been
                                // written, before the next profile is fetched.
                                ComRelease.Release(p_pProfile);
                            }
                            sXml += "</Profiles>";
                        }

                        // The product is released only after both its text and XML output are
                        // finished. If an exception occurs partway through, this release is
                        // skipped for that product.
                        ComRelease.Release(p_pSecProduct);
                        sXml += "</Product>";
                    }

                    ComRelease.Release(p_pSecProducts);
                }
                catch (Exception e)
                {
                    Log4NetHelper.LogHelper.Error(log, string.Format("** Error: {0}\n\t\t-> The show of Product and Profile information went wrong.", e.Message));
                }
                sText += "\t ----- ..............................................\n";
                sXml += "</Products>";

                // ---
                sText += "\t ----- Show Security Policies in Database .........\n";
                sXml += "<SecurityPolicies>";
                try
                {
                    // Policies are grouped by category id so the XML can nest them under one
                    // Category element per id. Each policy's XML is built here even when no file
                    // will be written.
                    Dictionary<int, List<string>> lPolicies = new Dictionary<int, List<string>>();
                    UnitySecurityServer.ISecuritySecurityPolicies p_aPolicies = m_pSecurity.GetSecurityPoliciesInterface();
                    foreach (UnitySecurityServer.ISecuritySecurityPolicy p_pPolicy in p_aPolicies)
                    {
                        sText += string.Format("\t   Security Policy: {0} -- {1}: {2}\n", p_pPolicy.Key, p_pPolicy.Description, p_pPolicy.Value);
                        string sPolicyXml = string.Format(@"<SecurityPolicy Key=""{0}"" Description=""{1}"" Value=""{2}""/>", p_pPolicy.Key, SecurityElement.Escape(p_pPolicy.Description), SecurityElement.Escape(p_pPolicy.Value));
                        if (lPolicies.ContainsKey(p_pPolicy.CatId))
                            lPolicies[p_pPolicy.CatId].Add(sPolicyXml);
                        else
                            lPolicies.Add(p_pPolicy.CatId, new List<string> { sPolicyXml });

                        // Each policy is released right after its fields are read, because later
                        // steps use only the strings already built.
                        ComRelease.Release(p_pPolicy);
                    }
                    ComRelease.Release(p_aPolicies);

                    // The category grouping is written only when a file was requested; the text
                    // output lists the policies without categories.
                    if (bWriteXml)
                    {
                        foreach (KeyValuePair<int, List<string>> kpPolicies in lPolicies)
                        {
                            // The category name comes from ConvertCategoryIdToText. For example,
                            // id 2 gives InterpretedName "Logs", and an id outside 1 to 8 gives an
                            // empty name.
                            sXml += String.Format(@"<Category Id=""{0}"" InterpretedName=""{1}"">", kpPolicies.Key, ConvertCategoryIdToText(kpPolicies.Key));
                            foreach (string sPolicyXml in kpPolicies.Value)
                            {
                                sXml += sPolicyXml;
                            }
                            sXml += "</Category>";
                        }
                    }
                }
                catch (Exception e)
                {
                    Log4NetHelper.LogHelper.Error(log, string.Format("** Error: {0}\n\t\t-> The show of security policies information went wrong.", e.Message));
                }
                sText += "\t ----- ............................................\n";
                sXml += "</SecurityPolicies>";

                // --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- ---
                sText += "\t ----- Show Certificates in Database .........\n";
                sXml += "<Certificates>";
                try
                {
                    UnitySecurityServer.ISecurityCertificates p_pCertificates = m_pSecurity.GetCertificatesInterface();
                    foreach (UnitySecurityServer.ISecurityCertificate p_pCertificate in p_pCertificates)
                    {
                        // The text line shows id, type, name and description. Distinguished name,
                        // thumbprint and modification date appear only in the XML.
                        sText += string.Format("\t   Certificate: {0} -- {1} -- {2}: {3}\n", p_pCertificate.Id, p_pCertificate.CertType, p_pCertificate.Name, p_pCertificate.Description);
                        if (bWriteXml)
                        {
                            sXml += string.Format(@"<Certificate Id=""{0}"" Name=""{1}"" Type=""{2}"">" +
                                @"<Description>{3}</Description>" +
                                @"<DistinguishedName>{4}</DistinguishedName>" +
                                @"<Thumbprint>{5}</Thumbprint>" +
                                @"<ModificationDate>{6}</ModificationDate>" +
                                "</Certificate>", p_pCertificate.Id, SecurityElement.Escape(p_pCertificate.Name), p_pCertificate.CertType, SecurityElement.Escape(p_pCertificate.Description),
                                SecurityElement.Escape(p_pCertificate.DistinguishedName), SecurityElement.Escape(p_pCertificate.Thumbprint), SecurityElement.Escape(p_pCertificate.ModificationDate));
                        }
                        // Each certificate is released after both outputs are built, and the
                        // collection is released after the loop.
                        ComRelease.Release(p_pCertificate);
                    }
                    ComRelease.Release(p_pCertificates);
                }
                catch (Exception e)
                {
                    Log4NetHelper.LogHelper.Error(log, string.Format("** Error: {0}\n\t\t-> The show of certificates information went wrong.", e.Message));
                }
                sText += "\t ----- .......................................\n";
                sXml += "</Certificates>";

                // --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- --- ---
                sText += ".............................. .............................. ..............................\n";
                // Closing the root element here, after all four sections, keeps the document well
                // formed even when a section failed and was left empty.
                sXml += "</Databases>\n";

                // The file goes under the current working directory, and File.WriteAllText
                // replaces any existing file. It writes UTF-8 without a byte order mark, which
                // matches the encoding named in the declaration.
                if (bWriteXml)
                    File.WriteAllText("./" + sFilename, sXml);
            }

            // The text summary is returned whether or not a file was written.
            return sText;
        }

        // ----------------------------------------------------------------------------------------------
        public int IsMigrationPossible(ref string migrationPath)
        {
            // The result is 1 or 0 rather than a bool. migrationPath is changed only when the
            // result is 1; otherwise the caller's value is left as it was.
            bool migrationPossible = false;
            string migrationPathKey = "";

            try
            {
                bool isMigrationMode = false;

                // The key is opened under the 32-bit registry view of HKLM. If it is missing,
                // OpenSubKey returns null and the first member access throws, which the catch
                // below turns into a result of 0.
                string registryKeyPath = "SOFTWARE\\WOW6432Node\\Zallanex Electric\\Security Server\\ProductVersion0\\Install";

                using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(registryKeyPath))
                {
                    Log4NetHelper.LogHelper.Debug(log, string.Format("There are {0} subkeys under {1}.", registryKey.SubKeyCount.ToString(), registryKey.Name));

                    object valueOfServerMigration = registryKey.GetValue("ServerMigration");

                    // A missing ServerMigration value or a value of 0 means no migration, and any
                    // other integer means migration mode. A value that is not an int makes the
                    // cast throw, which also leads to 0.
                    isMigrationMode = valueOfServerMigration == null ? false : (int)valueOfServerMigration == 0 ? false : true;

                    if (isMigrationMode)
                    {
                        // MigrationPath defaults to an empty string when absent. An empty path
                        // fails the length check below, so the method returns 0.
                        migrationPathKey = registryKey.GetValue("MigrationPath", "", RegistryValueOptions.None).ToString();
                    }

                    registryKey.Close();
                }

                if (isMigrationMode && migrationPathKey.Length > 0)
                {
                    // A trailing backslash is added so file names can be joined to the folder. For
                    // example, C:\Mig becomes C:\Mig\.
                    if (!migrationPathKey.EndsWith(@"\"))
                    {
                        migrationPathKey += @"\";
                    }

                    if (Directory.Exists(migrationPathKey))
                    {
                        string usersBaseRegKey = "SOFTWARE\\WOW6432Node\\Zallanex Electric\\Security Server\\ProductVersion0\\SERVERS";

                        string userBasePath = migrationPathKey;
                        string profileBasePath = migrationPathKey;

                        using (RegistryKey pcKey = Registry.LocalMachine.OpenSubKey(usersBaseRegKey))
                        {
                            Log4NetHelper.LogHelper.Debug(log, string.Format("There are {0} subkeys under {1}.", pcKey.SubKeyCount.ToString(), pcKey.Name));

                            userBasePath += (string)pcKey.GetValue("UsersBase");
                            profileBasePath += (string)pcKey.GetValue("ProfilesBase");

                            pcKey.Close();
                        }

                        // Migration is possible only if the folder exists and the users base, the
                        // profiles base and SERVER.DLL are all found there.
                        migrationPossible = File.Exists(userBasePath) && File.Exists(profileBasePath) && File.Exists(migrationPathKey + @"\SERVER.DLL");
                    }
                }
            }
            catch (Exception e)
            {
                // Any registry or file error is logged with its source and stack trace.
                // migrationPossible stays false, so the method returns 0.
                Log4NetHelper.LogHelper.Error(log, string.Format("** Error with RegKey: {0}\n\t\t-> Source: {1}\n\t\t-> StackTrace: {2}",
                    e.Message, e.Source, e.StackTrace));
            }

            if (migrationPossible)
            {
                migrationPath = migrationPathKey;
            }

            return migrationPossible ? 1 : 0;
        }

        // ----------------------------------------------------------------------------------------------
        static internal string ConvertCategoryIdToText(Int32 cat)
        {
            // Ids 1 to 8 are turned into category names for the InterpretedName attribute of the
            // policy XML; any other id gives an empty string instead of an error.
            switch (cat)
            {
                case 1:
                    return "User Accounts";
                case 2:
                    return "Logs";
                case 3:
                    return "Security Banners";
                case 4:
                    return "Authentication Configuration";
                case 5:
                    return "Authentication Configuration - Radius Mode";
                case 6:
                    return "Authentication Configuration - LDAP Mode";
                case 7:
                    return "Project Parameters";
                case 8:
                    return "Certificate Management - Certificate Policy";
                default:
                    return "";
            }
        }
    }
}
