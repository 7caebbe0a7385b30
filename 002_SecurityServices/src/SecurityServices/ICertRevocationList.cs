using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SecurityServices
{
    /// <summary>
    /// Definition for CSTool Certificate Revocation List object.
    /// Used to check whether certificate is revoked
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICertRevocationList
    {
        /// <summary>
        /// Get linked certificate of CRL
        /// </summary>
        ICertificate GetLinkedCertificate();

        /// <summary>
        /// Get effective date
        /// </summary>
        long EffectiveDate();

        /// <summary>
        /// Get next update
        /// </summary>
        long NextUpdate();

        /// <summary>
        /// Get issuer DN (distinguished name)
        /// </summary>
        string GetIssuerDN();

        /// <summary>
        /// Get version
        /// </summary>
        string Version();

        /// <summary>
        /// Get length of CRL raw data buffer
        /// </summary>
        uint GetRawDataLength();

        /// <summary>
        /// Get CRL raw data buffer
        /// </summary>
        byte[] GetRawData();

        /// <summary>
        /// Get Object Id
        /// </summary>
        void GetOid(out Struct_Oid stOid);

        /// <summary>
        /// Check whether a certificate is revoked
        /// </summary>
        bool IsRevoked(ICertificate pICert);

        /// <summary>
        /// Get last error as enum
        /// </summary>
        CertMngtErrorType GetLastError();

        /// <summary>
        /// Get last error description
        /// </summary>
        string GetErrorMessage();
    }
}
