/*
 * Picks the key storage provider name for certificate work and exposes it through one shared
 * instance created when the class is first used. CryptoProvider fills its value lazily on first
 * read. It starts from the software key storage provider and keeps it when LSA runs as a protected
 * process. Otherwise it asks WMI whether a TPM is activated, and switches to the TPM-backed
 * provider when the TPM's spec subversion is above 1.16. Failures during that lookup are stored in
 * the static error type and message, which callers read through GetErrorType and GetErrorMsg.
 */
using Log4NetHelper;
using Microsoft.Win32;
using System;
using System.Globalization;
using System.Management;
using System.Runtime.InteropServices;

namespace SecurityServices
{
    public class CertMngtConfig
    {
        #region TPM related

        public enum TBS_RESULT : UInt32
        {
            SUCCESS = 0x00000000,
            OWNERAUTH_NOT_FOUND = 0x80284015,
            BAD_PARAMETER = 0x80284002,
        }

        internal struct TPM_DEVICE_INFO
        {
            public readonly UInt32 structVersion;
            public readonly UInt32 tpmVersion;
            public readonly UInt32 tpmInterfaceType;
            public readonly UInt32 tpmImpRevision;
        }

        [DllImport("tbs.dll", CharSet = CharSet.Unicode)]
        internal static extern TBS_RESULT Tbsi_GetDeviceInfo(
        UInt32 Size,
        ref TPM_DEVICE_INFO Context);

        #endregion

        /// <summary>
        /// Declared before m_CfgObj so that static initializers, which run in text order, create
        /// the logger before the private constructor logs with it.
        /// </summary>
        private static readonly log4net.ILog m_Logger = log4net.LogManager.GetLogger(typeof(CertMngtConfig));

        private static string m_strCfgFile = "";

        private static CertMngtErrorType m_enError = CertMngtErrorType.NoError;
        private static string m_strErrorMsg = "No error";
        /// <summary>
        /// Single instance built during static initialization; the constructor is private, so
        /// GetInstance is the only way to reach it.
        /// </summary>
        private static CertMngtConfig m_CfgObj = new CertMngtConfig();

        private string m_strCryptoProvider = "";

        public string CryptoProvider
        {
            get
            {
                // The default is assigned before any lookup, so after the first read the value is
                // never empty and later reads return the cached result without querying again,
                // even if the first lookup failed.
                if (m_strCryptoProvider == "")
                {
                    try
                    {
                        m_strCryptoProvider = "Microsoft Software Key Storage Provider";
                        using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Lsa", false))
                        {
                            int iPPLRunning = 0;
                            if (rk?.GetValue("RunAsPPL") != null)
                                iPPLRunning = Convert.ToInt32(rk?.GetValue("RunAsPPL"));
                            // A RunAsPPL value of 1 returns the software provider without probing
                            // the TPM; a missing key or value leaves iPPLRunning at 0.
                            if (iPPLRunning == 1)
                            {
                                LogHelper.Debug(m_Logger, "CertMngtConfig->CryptoProvider: RunAsPPL is detected");
                                return m_strCryptoProvider;
                            }
                        }

                        ManagementObject tpmObject =
                            new ManagementObject(@"ROOT\CIMV2\Security\MicrosoftTpm", "Win32_Tpm=@", null);
                        ManagementBaseObject inParams = tpmObject.InvokeMethod("IsActivated", null, null);
                        object retVal = inParams.GetPropertyValue("IsActivated");
                        if
                        (retVal != null && (bool)retVal == true)
                        {
                            string Version = (tpmObject.GetPropertyValue("SpecVersion") as String);
                            // For example a SpecVersion of "2.0, 0, 1.38" splits on spaces into
                            // "2.0,", "0," and "1.38"; the third token parses as 1.38, which is
                            // above 1.16, so the TPM provider is chosen. Invariant format info
                            // makes the dot the decimal separator in any culture.
                            string[] TpmVersion = Version.Split(' ');
                            LogHelper.Debug(m_Logger, string.Format("CertMngtConfig->CryptoProvider: TPM version is {0}", TpmVersion[0]));
                            LogHelper.Debug(m_Logger, string.Format("CertMngtConfig->CryptoProvider: TPM subversion is {0}", TpmVersion[2]));
                            float Ver = Single.Parse(TpmVersion[2], NumberFormatInfo.InvariantInfo);
                            if (Ver > (float)1.16)
                            {
                                m_strCryptoProvider = "Zallanex TPM Storage Provider";
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The provider keeps the value it had when the exception was thrown,
                        // normally the software default, and the error is reported only through
                        // the static error properties.
                        m_enError = CertMngtErrorType.ReadError;
                        m_strErrorMsg = ex.Message;
                    }
                }

                return m_strCryptoProvider;
            }
        }

        public static CertMngtErrorType GetErrorType
        {
            get
            {
                return m_enError;
            }
        }

        public static string GetErrorMsg
        {
            get
            {
                return m_strErrorMsg;
            }
        }

        public static CertMngtConfig GetInstance
        {
            get
            {
                return m_CfgObj;
            }
        }

        private CertMngtConfig()
        {
            LogHelper.Debug(m_Logger, "CertMngtConfig->Begin ctor");
            ReadConfig();
            LogHelper.Debug(m_Logger, "CertMngtConfig->End ctor");
        }

        private void ReadConfig()
        {
            LogHelper.Debug(m_Logger, "CertMngtConfig->Begin ReadConfig");
            LogHelper.Debug(m_Logger, "CertMngtConfig->End ReadConfig");
        }
    }
}
