/*
 * Checks a signed file's trust through native code and reads its signing certificate.
 * GetTrustResult builds the native request in global-heap buffers, calls TrustVerifier.VerifyTrust
 * and casts the raw code to TrustResults. GetX509Certificate reads the certificate directly from
 * the file.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System.Diagnostics.CodeAnalysis;

namespace LMBrickDotNetWrapper
{
    public class LMBrickVerifySignedFile
    {
        /// <summary>
        /// The LMBrickVerifySignedFile Class Is Used To Access (Authenticode) Verification Information.
        /// </summary>
        public LMBrickVerifySignedFile()
        {
        }

        private static uint _GetTrustResult(string filename)
        {
            uint result;
            var actionId = new Guid(StringResolver.GetString(-905719142));
            using (var fileInfo = new ManagedStructure(filename, Guid.Empty))
            {
                // Both buffers come from AllocHGlobal and are held by UnmanagedBuffer objects that
                // are disposed at the end of each using block, so the pointers taken from them are
                // used only before VerifyTrust returns.
                using (var actionBuffer = new UnmanagedBuffer(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid))), AllocKind.ConvertToGlobalHeapUni))
                {
                    using (var dataBuffer = new UnmanagedBuffer(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeRecord))), AllocKind.ConvertToGlobalHeapUni))
                    {
                        var trustData = new NativeRecord(fileInfo);
                        trustData.mode = HandleMode.All;
                        trustData.access |= AccessMask.CacheOnlyUrlRetrieval;
                        var lpAction = (IntPtr) actionBuffer;
                        var lpTrustData = (IntPtr) dataBuffer;

                        // The values are copied into native memory here, so trustData must be
                        // fully set before this point; later changes to it would not reach
                        // VerifyTrust.
                        Marshal.StructureToPtr(actionId, lpAction, true);
                        Marshal.StructureToPtr(trustData, lpTrustData, true);

                        result = TrustVerifier.VerifyTrust(IntPtr.Zero, lpAction, lpTrustData);
                    }
                }
            }
            return result;
        }

        public static TrustResults GetTrustResult(string filename)
        {
            return (TrustResults) _GetTrustResult(filename);
        }

        public static X509Certificate2 GetX509Certificate(string filename)
        {
            // CreateFromSignedFile throws a CryptographicException when the file has no signature,
            // and the result is wrapped in X509Certificate2 to expose its extended properties.
            return new X509Certificate2(X509Certificate.CreateFromSignedFile(filename));
        }
    }
}
