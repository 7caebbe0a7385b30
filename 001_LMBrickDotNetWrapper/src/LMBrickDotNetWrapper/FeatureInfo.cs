/*
 * Holds the details of one licensed feature in a value type laid out for exchange with native
 * code. The field order, the fixed character count given to each string, and the use of uint and
 * bool all shape the block that the interop marshaler reads or writes. Each field is wrapped by a
 * property. The string getters turn a null or empty field into string.Empty, so a default or
 * partly filled instance never hands null to callers, while every setter stores its value
 * unchanged.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace LMBrickDotNetWrapper {
    /// <summary>
    /// A C# struct with no StructLayout attribute gets sequential layout and ANSI character
    /// marshaling, so the declaration order below is the native field order and must not be
    /// rearranged. Equality falls back to the default ValueType comparison, as the suppression
    /// accepts.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes")]
    [CLSCompliant(false)]
    public struct FeatureInfo { // Because unsigned int.
        /// <summary>
        /// ByValTStr embeds the string inline as a fixed buffer of SizeConst characters that
        /// includes the terminating null, so at most 30 characters of a feature name reach native
        /// code; a longer value is truncated when marshaled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
        private string featureName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        private string featureVersion;

        /// <summary>
        /// A bool field marshals by default as a 4-byte Win32 BOOL, so each bool here takes four
        /// bytes in the native block, not one.
        /// </summary>
        private bool isExpiringLicense;

        /// <summary>
        /// Unsigned 32-bit, matching a native unsigned int; a default instance holds 0.
        /// </summary>
        private uint expirationInDays;

        private bool isFloatingLicense;

        /// <summary>
        /// 256 characters leaves room for a host name of up to 255 characters plus the null
        /// terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        private string hostName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        private string vendorDaemon;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
        private string issuer;

        /// <summary>
        /// The three date fields share a 12-character size, so each date text is capped at 11
        /// characters when passed to native code.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
        private string expirationDate;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
        private string startDate;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
        private string issueDate;

        private bool isFreeLicense;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
        private string activationDispreadId;

        /// <summary>
        /// The largest buffer in the struct: up to 512 characters of vendor text plus the null
        /// terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 513)]
        private string vendorString;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
        private string activationId;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 26)]
        private string entitlementId;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
        private string partNumber;

        /// <summary>
        /// Shares the 256-character size with hostName, ownerEmail and userEmail, while
        /// productVersion below allows only 10 characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        private string productName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        private string productVersion;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        private string ownerEmail;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        private string userEmail;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)]
        private string corporateLicenseCompany;

        private uint licensedNumberUsers;

        private bool isTSLicense;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 101)]
        private string fulfillmentId;

        private bool isTrialLicense;

        private bool isDetachedLicense;

        /// <summary>
        /// An enum field marshals as its underlying integer type; default(FeatureInfo) holds the
        /// value 0 here.
        /// </summary>
        private EnumLicenseType licenseType;

        public string FeatureName {
            // Example: on default(FeatureInfo) featureName is null, so the getter stores and
            // returns string.Empty. Because the getter writes to the field, calling it on a copy
            // of the struct, such as one read from a readonly field, changes only that copy. The
            // native buffer size comes from SizeConst, not from the length of the stored string.
            get {
                if (string.IsNullOrEmpty(featureName)) {
                    featureName = new string(new char[31]);
                    featureName = string.Empty;
                }
                return featureName;
            }
            // Stores the value as given, including null or a string longer than the buffer. Null
            // reads back as string.Empty through the getter, and excess characters are cut off
            // only when the struct is marshaled.
            set {
                featureName = value;
            }
        }
        public string FeatureVersion {
            get {
                if (string.IsNullOrEmpty(featureVersion)) {
                    featureVersion = new string(new char[11]);
                    featureVersion = string.Empty;
                }
                return featureVersion;
            }
            set {
                featureVersion = value;
            }
        }
        public bool IsExpiringLicense {
            get {
                return (isExpiringLicense);
            }
            set {
                isExpiringLicense = value;
            }
        }
        /// <summary>
        /// Kept independently of IsExpiringLicense and ExpirationDate; no property cross-checks the
        /// others.
        /// </summary>
        public uint ExpirationInDays {
            get {
                return (expirationInDays);
            }
            set {
                expirationInDays = value;
            }
        }
        public bool IsFloatingLicense {
            get {
                return (isFloatingLicense);
            }
            set {
                isFloatingLicense = value;
            }
        }
        public string HostName {
            get {
                if (string.IsNullOrEmpty(hostName)) {
                    hostName = new string(new char[256]);
                    hostName = string.Empty;
                }
                return hostName;
            }
            set {
                hostName = value;
            }
        }
        public string VendorDaemon {
            get {
                if (string.IsNullOrEmpty(vendorDaemon)) {
                    vendorDaemon = new string(new char[11]);
                    vendorDaemon = string.Empty;
                }
                return vendorDaemon;
            }
            set {
                vendorDaemon = value;
            }
        }
        public string Issuer {
            get {
                if (string.IsNullOrEmpty(issuer)) {
                    issuer = new string(new char[31]);
                    issuer = string.Empty;
                }
                return issuer;
            }
            set {
                issuer = value;
            }
        }
        public string ExpirationDate {
            get {
                if (string.IsNullOrEmpty(expirationDate)) {
                    expirationDate = new string(new char[12]);
                    expirationDate = string.Empty;
                }
                return expirationDate;
            }
            set {
                expirationDate = value;
            }
        }
        public string StartDate {
            get {
                if (string.IsNullOrEmpty(startDate)) {
                    startDate = new string(new char[12]);
                    startDate = string.Empty;
                }
                return startDate;
            }
            set {
                startDate = value;
            }
        }
        public string IssueDate {
            get {
                if (string.IsNullOrEmpty(issueDate)) {
                    issueDate = new string(new char[12]);
                    issueDate = string.Empty;
                }
                return issueDate;
            }
            set {
                issueDate = value;
            }
        }
        public bool IsFreeLicense {
            get {
                return (isFreeLicense);
            }
            set {
                isFreeLicense = value;
            }
        }
        public string ActivationDispreadId {
            get {
                if (string.IsNullOrEmpty(activationDispreadId)) {
                    activationDispreadId = new string(new char[17]);
                    activationDispreadId = string.Empty;
                }
                return activationDispreadId;
            }
            set {
                activationDispreadId = value;
            }
        }
        public string VendorString {
            get {
                if (string.IsNullOrEmpty(vendorString)) {
                    vendorString = new string(new char[513]);
                    vendorString = string.Empty;
                }
                return vendorString;
            }
            set {
                vendorString = value;
            }
        }
        public string ActivationId {
            get {
                if (string.IsNullOrEmpty(activationId)) {
                    activationId = new string(new char[17]);
                    activationId = string.Empty;
                }
                return activationId;
            }
            set {
                activationId = value;
            }
        }
        public string EntitlementId {
            get {
                if (string.IsNullOrEmpty(entitlementId)) {
                    entitlementId = new string(new char[26]);
                    entitlementId = string.Empty;
                }
                return entitlementId;
            }
            set {
                entitlementId = value;
            }
        }
        public string PartNumber {
            get {
                if (string.IsNullOrEmpty(partNumber)) {
                    partNumber = new string(new char[21]);
                    partNumber = string.Empty;
                }
                return partNumber;
            }
            set {
                partNumber = value;
            }
        }
        public string ProductName {
            get {
                if (string.IsNullOrEmpty(productName)) {
                    productName = new string(new char[256]);
                    productName = string.Empty;
                }
                return productName;
            }
            set {
                productName = value;
            }
        }
        public string ProductVersion {
            get {
                if (string.IsNullOrEmpty(productVersion)) {
                    productVersion = new string(new char[11]);
                    productVersion = string.Empty;
                }
                return productVersion;
            }
            set {
                productVersion = value;
            }
        }
        public string OwnerEmail {
            get {
                if (string.IsNullOrEmpty(ownerEmail)) {
                    ownerEmail = new string(new char[256]);
                    ownerEmail = string.Empty;
                }
                return ownerEmail;
            }
            set {
                ownerEmail = value;
            }
        }
        public string UserEmail {
            get {
                if (string.IsNullOrEmpty(userEmail)) {
                    userEmail = new string(new char[256]);
                    userEmail = string.Empty;
                }
                return userEmail;
            }
            set {
                userEmail = value;
            }
        }
        public string CorporateLicenseCompany {
            get {
                if (string.IsNullOrEmpty(corporateLicenseCompany)) {
                    corporateLicenseCompany = new string(new char[129]);
                    corporateLicenseCompany = string.Empty;
                }
                return corporateLicenseCompany;
            }
            set {
                corporateLicenseCompany = value;
            }
        }
        /// <summary>
        /// Unsigned, so a negative count cannot be stored; any value from 0 to 4294967295 passes
        /// through without checks.
        /// </summary>
        public uint LicensedNumberUsers {
            get {
                return (licensedNumberUsers);
            }
            set {
                licensedNumberUsers = value;
            }
        }
        public bool IsTSLicense {
            get {
                return (isTSLicense);
            }
            set {
                isTSLicense = value;
            }
        }
        public string FulfillmentId {
            get {
                if (string.IsNullOrEmpty(fulfillmentId)) {
                    fulfillmentId = new string(new char[101]);
                    fulfillmentId = string.Empty;
                }
                return fulfillmentId;
            }
            set {
                fulfillmentId = value;
            }
        }
        public bool IsTrialLicense {
            get {
                return (isTrialLicense);
            }
            set {
                isTrialLicense = value;
            }
        }
        public bool IsDetachedLicense {
            get {
                return (isDetachedLicense);
            }
            set {
                isDetachedLicense = value;
            }
        }
        /// <summary>
        /// Returns whatever was stored, including an integer that matches no named EnumLicenseType
        /// member, because neither the setter nor the marshaler validates it.
        /// </summary>
        public EnumLicenseType LicenseType {
            get {
                return (licenseType);
            }
            set {
                licenseType = value;
            }
        }
    }
}
