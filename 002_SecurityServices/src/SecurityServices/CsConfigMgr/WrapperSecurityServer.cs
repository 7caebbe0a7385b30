/*
 * Drives a COM security server through UnitySecurityServer.ISecurity to clear and refill its
 * database: users, products with their user functions and profiles, security policies and
 * certificates. Each method takes a collection interface from m_pSecurity, checks whether the item
 * exists before adding it, and releases the COM objects it obtains through ComRelease.Release. It
 * reports an INTEROP_RETURN_VALUES code and logs failures through LogHelper. Every item added is
 * also appended as a readable line to m_sLogAddedInDatabase, which is shared by all calls on one
 * instance. AddRoleInDatabase looks up an existing product by name and does not create one.
 */
using Log4NetHelper;
using log4net;
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;


namespace SecurityServices.CsConfigMgr
{
    /// <summary>
    /// Hides this class from COM clients even when the rest of the assembly is exposed to COM.
    /// </summary>
    [ComVisible(false)]
    public class WrapperSecurityServer
    {
        #region attributs
        /// <summary>
        /// The server that every method works through. Only DeleteAllEntranceInDatabase checks it
        /// for null. AddSecurityPolicyInDatabase, AddRoleInDatabase, AddUserInDatabase and
        /// AddCertificateInDatabase make their first call on it inside a try block.
        /// </summary>
        private UnitySecurityServer.ISecurity m_pSecurity = null;
        /// <summary>
        /// Compared in AddUserInDatabase to decide whether a password change applies to the
        /// connected user.
        /// </summary>
        private string m_sCurUser = null;
        /// <summary>
        /// Password of m_sCurUser, given as the old password whenever AddUserInDatabase changes the
        /// password of an existing user.
        /// </summary>
        private System.Security.SecureString m_ssUserPsswrd = null;
        /// <summary>
        /// Grows one tab-indented, newline-ended line per item added. Methods only append to it;
        /// only the constructor resets it.
        /// </summary>
        public String m_sLogAddedInDatabase = "";

        private static readonly ILog log = LogManager.GetLogger(typeof(WrapperSecurityServer));
        #endregion

        #region constructor

        /// <summary>
        /// Stores the server, user name and password as given, without checks. The SecureString is
        /// kept by reference.
        /// </summary>
        public WrapperSecurityServer(UnitySecurityServer.ISecurity pSecurity,  string sCurUser,  System.Security.SecureString userPsswrd)
        {
            m_pSecurity = pSecurity;
            m_sCurUser = sCurUser;
            m_ssUserPsswrd = userPsswrd;
            m_sLogAddedInDatabase = "";
        }
        #endregion

        #region methods
        /// <summary>
        /// Empties the database in four passes: users except the connected one, products except
        /// "Security Editor", all security policies and all certificates. Each pass first copies
        /// ids and names into a list, releasing each enumerated item, and only then deletes from
        /// that list, so nothing is deleted while the COM collection is being enumerated.
        /// Exceptions from the COM calls are not caught here.
        /// </summary>
        internal INTEROP_RETURN_VALUES DeleteAllEntranceInDatabase()
        {
            INTEROP_RETURN_VALUES retVal = INTEROP_RETURN_VALUES.S_FALSE;
            if (m_pSecurity != null)
            {
                #region delete users
                UnitySecurityServer.ISecurityUsers pUsers = (m_pSecurity.GetUsersInterface());
                // The connected user is fetched so the first pass can keep it and not remove the
                // account in use.
                UnitySecurityServer.ISecurityUser currenUser = m_pSecurity.GetConnectedUser();
                if ( pUsers != null)
                {
                    List<Tuple<int, String>> oUserList = new List<Tuple<int, string>>();
                    foreach (UnitySecurityServer.ISecurityUser user in pUsers)
                    {
                        Tuple<int, String> oUser = new Tuple<int, string>(user.Id, user.Name);
                        oUserList.Add(oUser);
                        // Each enumerated user is released at once; only its id and name survive
                        // in the list.
                        ComRelease.Release(user);
                    }

                    oUserList.ForEach((u) =>
                    {
                        // The names are compared in upper case, so "admin" and "Admin" count as
                        // the same user and are both kept.
                        if (currenUser.Name.ToUpper() != u.Item2.ToUpper())
                        {
                            // The server deletes a user by both name and id.
                            pUsers.Delete(u.Item2, u.Item1);
                        }
                    });
                    ComRelease.Release(pUsers);
                    ComRelease.Release(currenUser); 
                }
                #endregion

                #region delete products
                UnitySecurityServer.ISecurityProducts pProducts = (m_pSecurity.GetProductsInterface());
                if (pProducts != null)
                {

                    List<Tuple<int, String>> oProductList = new List<Tuple<int, string>>();
                    foreach (UnitySecurityServer.ISecurityProduct prod in pProducts)
                    {
                        // "Security Editor" is kept. AddUserInDatabase later grants its
                        // "Supervisor" profile.
                        if (prod.Name != "Security Editor")
                        {
                            Tuple<int, String> oProd = new Tuple<int, string>(prod.Id, prod.Name);
                            oProductList.Add(oProd);
                        }
                        // Released whether or not the product was kept.
                        ComRelease.Release(prod);
                    }

                    oProductList.ForEach((p) => {
                        pProducts.Delete(p.Item2, p.Item1);
                    });
                    ComRelease.Release(pProducts);
                }
                #endregion

                #region delete security policies
                UnitySecurityServer.ISecuritySecurityPolicies pSecurityPolicies = (m_pSecurity.GetSecurityPoliciesInterface());
                if (pSecurityPolicies != null)
                {
                    List<int> oSecPolList = new List<int>();
                    foreach (UnitySecurityServer.ISecuritySecurityPolicy secuPol in pSecurityPolicies)
                    {
                        // Policies are collected and deleted by their Key alone.
                        oSecPolList.Add(secuPol.Key);
                        ComRelease.Release(secuPol);
                    }

                    oSecPolList.ForEach((sp) => {
                        pSecurityPolicies.Delete(sp);
                    });
                    ComRelease.Release(pSecurityPolicies);
                }
                #endregion

                #region delete certificates
                UnitySecurityServer.ISecurityCertificates pCertificates = (m_pSecurity.GetCertificatesInterface());
                if (pCertificates != null)
                {
                    List<int> oCertsIdList = new List<int>();
                    foreach (UnitySecurityServer.ISecurityCertificate cert in pCertificates)
                    {
                        // Certificates are collected and deleted by Id alone.
                        oCertsIdList.Add(cert.Id);
                        ComRelease.Release(cert);
                    }

                    oCertsIdList.ForEach((c) => {
                        pCertificates.Delete(c);
                    });
                    ComRelease.Release(pCertificates); 
                }
                #endregion
            }
            // Reached whenever no exception escapes, including when m_pSecurity is null and
            // nothing was deleted.
            retVal = INTEROP_RETURN_VALUES.S_OK;
            return retVal;
        }

        /// <summary>
        /// Creates the product only when none of that name exists, sets it to mandatory login, and
        /// then adds one user function per permission tuple. Item2 gives the function name and
        /// Item3 its description; Item1 is not used here. If the product already exists, the method
        /// returns S_FALSE, adds nothing and leaves pProduct null. The created product is handed
        /// back through pProduct and is not released here.
        /// </summary>
        internal INTEROP_RETURN_VALUES AddModelAndPermissionsInDatabase(String name, String description, List<Tuple<int, String, String>> dPermissions, out UnitySecurityServer.ISecurityProduct pProduct)
        {
            INTEROP_RETURN_VALUES retVal = INTEROP_RETURN_VALUES.S_FALSE;

            //Add products in database
            UnitySecurityServer.ISecurityProducts products = m_pSecurity.GetProductsInterface();
            // Assigned before any branch so that every path sets the out parameter.
            pProduct = null;

            // A result of 0 is treated as "no such product".
            if (products.IsProductExist(name) == 0)
            {
                try
                {
                    pProduct = products.Add(name);
                    pProduct.LoginType = UnitySecurityServer.eSecurityServerLoginType.SECSRV_ProductSecurityOnMandatoryLogin;
                    if (pProduct != null)
                    {
                        // The description appears only in this trail; it is not passed to the
                        // server.
                        m_sLogAddedInDatabase += String.Format("\t   Security Product: {0} // Description; {1}" + "\n", name, description);
                        
                        retVal = INTEROP_RETURN_VALUES.S_OK;
                    }
                    else
                    {
                        LogHelper.Error(log, String.Format("/!\\ Product {0} was not added in the database /!\\", name)); 
                        retVal = INTEROP_RETURN_VALUES.S_FALSE;
                    }
                }
                catch (Exception e)
                {
                    LogHelper.Error(log, String.Format("** Error: {0}\n\t\t-> Add Product Went wrong: {1}.", e.Message, name)); 
                    retVal = INTEROP_RETURN_VALUES.S_FALSE;
                }

                #region add user function
                // User functions are added only when the product was created without error.
                if (retVal == INTEROP_RETURN_VALUES.S_OK)
                {
                    m_sLogAddedInDatabase += String.Format("\t\t   -> User Fonction for the product {0}:" + "\n", name);
                    foreach (Tuple<int, String, String> oPerm in dPermissions)
                    {
                        UnitySecurityServer.UserFunction pUserFunction = pProduct.Model.Add(oPerm.Item2, oPerm.Item3, 0, 0, 0);
                        if (pUserFunction != null)
                        { 
                            m_sLogAddedInDatabase += String.Format("\t\t\t   * User Function: {0} // Description: {1}" + "\n", oPerm.Item2, oPerm.Item3); 
                            // retVal is overwritten on every permission, so the result reflects
                            // the last one. For example, A added, B null, C added gives S_OK. An
                            // empty list keeps the S_OK from the product step.
                            retVal = INTEROP_RETURN_VALUES.S_OK;
                            ComRelease.Release(pUserFunction);
                        }
                        else
                        {
                            LogHelper.Error(log, String.Format("/!\\ UF {0} - {1} was not added in the database /!\\", oPerm.Item2, oPerm.Item3)); 
                            retVal = INTEROP_RETURN_VALUES.S_FALSE;
                        }
                    }
                }
                #endregion 
             
            }
            // Only the collection is released; pProduct stays live for the caller.
            if (products != null) ComRelease.Release(products);
            return retVal;
           
        }

        /// <summary>
        /// Returns S_OK only when a new policy is added. It returns S_FALSE when the key already
        /// exists, the interface is null or Add returns null, and E_ERROR after logging all
        /// arguments when any call throws.
        /// </summary>
        internal INTEROP_RETURN_VALUES AddSecurityPolicyInDatabase(int key, int categoryId, String value, String description)
        {
            INTEROP_RETURN_VALUES retVal = INTEROP_RETURN_VALUES.S_FALSE;
            try
            {
                UnitySecurityServer.ISecuritySecurityPolicies pSecPols = (m_pSecurity.GetSecurityPoliciesInterface());

                if (pSecPols != null)
                {
                    if (pSecPols.IsSecurityPolicyExist(key) == 0)
                    {
                        UnitySecurityServer.ISecuritySecurityPolicy pSecPol = pSecPols.Add(key, categoryId, value, description);
                        if (pSecPol != null)
                        {
                            m_sLogAddedInDatabase += String.Format("\t\t   -> Security Policy: {0} // Description: {1}" + "\n", key, description);
                            retVal = INTEROP_RETURN_VALUES.S_OK;
                            ComRelease.Release(pSecPol);
                        }
                        else
                        {
                            LogHelper.Error(log, String.Format("/!\\ Security Policy {0} - {1} was not added in the database /!\\", key, description)); 
                            retVal = INTEROP_RETURN_VALUES.S_FALSE;
                        }
                    }
                    // Released after the existence check, whether or not a policy was added.
                    ComRelease.Release(pSecPols);
                }
            }
            catch (Exception e)
            {

                LogHelper.Error(log, string.Format("** Error: {0}\n\t\t-> Security Policy Key: {1} - Categorie Id: {2} - Value: {3} - description: {4}", e.Message, key, categoryId, value, description)); 
                retVal = INTEROP_RETURN_VALUES.E_ERROR;
            }
            return retVal;
        }

        /// <summary>
        /// Adds profileName to the named product and then sets a value for every permission of the
        /// product. The value is the one in rolePermissions under the permission's Item1, or 0 when
        /// the role does not list it. For example, permissions with ids 1, 2 and 3 and
        /// rolePermissions {2: 5} give ChangeProperties with 0, 5 and 0. An existing profile is
        /// left untouched and the method returns S_FALSE.
        /// </summary>
        internal INTEROP_RETURN_VALUES AddRoleInDatabase(String productName, String profileName, List<Tuple<int, String, String>> productPermissions, Dictionary<int, int> rolePermissions)
        {
            INTEROP_RETURN_VALUES retVal = INTEROP_RETURN_VALUES.S_FALSE;
            try
            {
                // Add profiles to the product
                UnitySecurityServer.ISecurityProducts products = m_pSecurity.GetProductsInterface();
                // Looks the product up by name; failures here end in the outer catch and return
                // E_ERROR.
                UnitySecurityServer.ISecurityProduct product = products[productName, 0];

                if (product.IsProfileExist(profileName) == 0)
                {

                    UnitySecurityServer.ISecurityProfile profile = product.Add(profileName);
                    if (profile != null)
                    {
                        m_sLogAddedInDatabase += String.Format("\t\t\t   * Profile: {0}" + "\n", profileName);
                        retVal = INTEROP_RETURN_VALUES.S_OK;
                    }
                    else
                    {
                        LogHelper.Error(log, String.Format("/!\\ Profile {0} was not added in the database /!\\", profileName)); 
                        retVal = INTEROP_RETURN_VALUES.S_FALSE;
                    }

                    if (retVal == INTEROP_RETURN_VALUES.S_OK)
                    {
                        foreach (Tuple<int, String, String> step in productPermissions)
                        {
                            try
                            {
                                if (rolePermissions.ContainsKey(step.Item1))
                                {
                                    // Item2, the permission name, identifies which right of the
                                    // profile is set.
                                    profile.ChangeProperties(step.Item2, rolePermissions[step.Item1], 0, 0);
                                }
                                else
                                {
                                    profile.ChangeProperties(step.Item2, 0, 0, 0);
                                }
                            }
                            catch (Exception e)
                            {
                                LogHelper.Error(log, string.Format("** Error: {0}\n\t\t->  Permission Id: {1} -- Name: {2}  // Product name: {3} // Profile name: {4}.", e.Message, step.Item1, step.Item3, product.Name, profileName)); 
                                // One failing permission marks the whole call E_ERROR but the loop
                                // goes on. Later successes do not reset retVal, because the loop
                                // never sets it back to S_OK.
                                retVal = INTEROP_RETURN_VALUES.E_ERROR;
                            }
                        }

                    }
                    if (profile != null) ComRelease.Release(profile);
                }
                // Product and collection are released on the normal path only; after an exception
                // the catch releases nothing.
                ComRelease.Release(product);
                ComRelease.Release(products);
            }
            catch (Exception e)
            {
                LogHelper.Error(log, string.Format("** Error: {0}\n\t\t->  Add Profile Went wrong.", e.Message)); 
                retVal = INTEROP_RETURN_VALUES.E_ERROR;
            }
            return retVal;
        }

        /// <summary>
        /// A new user is created as SECSRV_UserNormal. An existing user has its password changed
        /// instead, with the stored password of the connected user given as the old password. Each
        /// (product, profile) pair is then granted, plus "Supervisor" on "Security Editor" when
        /// isSupervisor is set. An exception outside the inner try blocks is swallowed, and the
        /// current retVal is returned.
        /// </summary>
        internal INTEROP_RETURN_VALUES AddUserInDatabase(String username, System.Security.SecureString password, List<Tuple<String, String>> profiles, bool isSupervisor)
        {
            INTEROP_RETURN_VALUES retVal = INTEROP_RETURN_VALUES.S_FALSE;
            UnitySecurityServer.ISecurityUsers users = null;
            try
            {
                users = m_pSecurity.GetUsersInterface();
                UnitySecurityServer.User user = null;
                if (users.IsUserExist(username) == 0)
                {
                    try
                    {
                        string sPwrd = null;
                        if (password != null)
                        {
                            // NetworkCredential turns the SecureString into a plain string,
                            // because the server's Add takes the password as a string.
                            sPwrd = new System.Net.NetworkCredential(string.Empty, password).Password;
                        }
                        else
                        {
                            // A null password is sent to the server as an empty string.
                            sPwrd = "";
                        }
                        user =  users.Add(username, sPwrd, UnitySecurityServer.eSecurityServerUserType.SECSRV_UserNormal);
                    }
                    catch (Exception e)
                    {
                        LogHelper.Error(log, string.Format("** Error: {0}\n\t\t->  Add User Went wrong: {1}.", e.Message, username));
                        // After a failed add, user stays null, and the check below logs that the
                        // user was not added.
                        retVal = INTEROP_RETURN_VALUES.S_FALSE;
                    }
                }
                else
                {
                    user = users.GetUser(username);
                    #region change password
                    // The same null-to-empty rule applies to the new password. The old password
                    // always comes from m_ssUserPsswrd, not from the user being changed.
                    user.ChangePassword(new System.Net.NetworkCredential(string.Empty, m_ssUserPsswrd).Password, (password != null) ? new System.Net.NetworkCredential(string.Empty, password).Password : "");
                    if (username == m_sCurUser)
                    {
                        // Keeps the stored password in step when the connected user's own password
                        // changes, so a later change gives the right old password.
                        m_ssUserPsswrd = password;
                    }
                    #endregion
                }
                if (user != null)
                {
                    m_sLogAddedInDatabase += String.Format("\t\t   -> User: {0}" + "\n", username);
                    try
                    {
                        foreach (Tuple<String, String> secuProd in profiles)
                        {
                            // Item1 names the product and Item2 the profile on that product.
                            user.AddProfile(secuProd.Item1, 0, secuProd.Item2, 0);
                            m_sLogAddedInDatabase += String.Format("\t\t   -> Product: {0} // Profile: {1}" + "\n", secuProd.Item1, secuProd.Item2);

                        }
                        if (isSupervisor)
                        {
                        
                            user.AddProfile("Security Editor", 0, "Supervisor", 0);
                            m_sLogAddedInDatabase += "\t\t   -> Product: Security Editor // Profile: Supervisor" + "\n";
                            LogHelper.Debug(log, string.Format(" ---------- ** Profile Supervisor was added to the user {0}", username));
                        }
                        // S_OK is set only after every profile is granted; the first failure skips
                        // the rest and returns S_FALSE.
                        retVal = INTEROP_RETURN_VALUES.S_OK;
                    }
                    catch (Exception e)
                    {
                        LogHelper.Error(log, string.Format("** Error: {0}\n\t\t-> Add Profile to user Went wrong: {1}.", e.Message, username));
                        retVal = INTEROP_RETURN_VALUES.S_FALSE;
                    }
                }
                else
                {
                    LogHelper.Error(log, String.Format("/!\\ User {0} was not added in the database /!\\", username));
                    retVal = INTEROP_RETURN_VALUES.S_FALSE;
                }

            }
            catch
            {
                
            }
            finally
            {
                if(users != null)
                {
                    // Released in finally so the collection is freed on both the success and the
                    // exception paths.
                    ComRelease.Release(users);
                }
            }
            
            return retVal;
        }

        /// <summary>
        /// Parses data as an X509 certificate to read its thumbprint. It stores a record with the
        /// id, type, name, distinguished name, description, thumbprint and the modification date as
        /// text. On success it appends the parsed certificate with certType to whitelist. An
        /// existing id returns S_FALSE and leaves whitelist unchanged; a parse or server error logs
        /// the details and returns E_ERROR.
        /// </summary>
        internal INTEROP_RETURN_VALUES AddCertificateInDatabase(int id, String name, int certType, String distinguishedName, String description, byte[] data, DateTime? modificationDate, ref List<Tuple<X509Certificate2, int>> whitelist)
        {
            INTEROP_RETURN_VALUES retVal = INTEROP_RETURN_VALUES.S_FALSE;
            UnitySecurityServer.ISecurityCertificates certs = null;
            try
            {
                certs = (m_pSecurity.GetCertificatesInterface());
                if (certs != null)
                {
                    if (certs.IsCertificateExist(id) == 0)
                    {
                        // Invalid certificate bytes make this constructor throw, which the catch
                        // turns into E_ERROR before anything is added.
                        X509Certificate2 cert = new X509Certificate2(data);
                        string thumbprint = cert.Thumbprint;
                        // The date is passed through ToString(), which formats it with the current
                        // culture.
                        UnitySecurityServer.ISecurityCertificate pCert = certs.Add(id, certType, name, distinguishedName, description, thumbprint, modificationDate.ToString());
                        if (pCert != null)
                        {
                            //// Add Cert and cert type to whitelist
                            Tuple<X509Certificate2, int> certTypeAndThumbprint = new Tuple<X509Certificate2, int>(cert, certType);
                            // The list is only appended to. The parsed X509Certificate2 object
                            // itself is stored with its type, not just the thumbprint.
                            whitelist.Add(certTypeAndThumbprint);
                            
                            
                            m_sLogAddedInDatabase += String.Format("\t\t   -> Certificate Id: {0} // Name: {1} // description: {2} // Date of last modification: {3}" + "\n", id, name, description, modificationDate);
                            retVal = INTEROP_RETURN_VALUES.S_OK;
                            ComRelease.Release(pCert);
                        }
                        else
                        {
                            LogHelper.Error(log, String.Format("/!\\ Certificate {0} - {1} - {2} was not added in the database /!\\", id, name, description)); 
                            retVal = INTEROP_RETURN_VALUES.S_FALSE;
                        }

                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Error(log, string.Format("** Error: {0}\n\t\t-> Certificate Id: {1} - Name: {2} - Distinguished Name: {3} - description: {4} - Date of last modification: {5}", e.Message, id, name, distinguishedName, description, modificationDate)); 
                retVal = INTEROP_RETURN_VALUES.E_ERROR;
            }
            finally
            {
                if (certs != null)
                {
                    // Released in finally on every path, including after a parse exception.
                    ComRelease.Release(certs);
                }
            }
            return retVal;
        }
        #endregion
    }
}
