/*
 * Decides whether a file carries a valid signature from one specific publisher. CheckSignature
 * first requires WinVerifyTrust to accept the file, then reads the signing certificate and builds
 * its chain, with revocation checking that the caller can turn off. It finally requires the
 * certificate subject to start with a fixed common name. A chain that fails to build is still
 * accepted when its only statuses are time, partial-chain or revocation-availability problems.
 * WINTRUST_FILE_INFO carries the file path to the native call and owns an optional unmanaged GUID
 * buffer that Dispose frees.
 */
using log4net;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace Talrerio.VADMonitor.Utils {
    public static class SignatureCheckUtil {
        [DllImport("Wintrust.dll", EntryPoint = "WinVerifyTrust")]
        static extern uint WinVerifyTrust(
            [In()] IntPtr hWnd,
            [In()] IntPtr pgActionID,
            [In()] IntPtr pWinTrustData);

        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// A missing file, a failed trust check, an unreadable certificate, a disallowed chain
        /// status or a different subject each give false.
        /// </summary>
        public static bool CheckSignature(string filePath, bool checkRevocationOnline = true)
        {
            if (!File.Exists(filePath)) {
                Logger.Debug("File not found");
                return false;
            }

            bool retval = IsTrusted(filePath);

            if (retval) {
                X509Certificate2 certificate;
                X509Chain chain;

                try {
                    // Reads the certificate that signed the file; this throws when the file has no
                    // signature, and that case returns false.
                    X509Certificate cert = X509Certificate.CreateFromSignedFile(filePath);
                    certificate = new X509Certificate2(cert);
                } catch (Exception e) {
                    Logger.Info("No digital signature found for " + filePath + "\n" + e.Message);
                    return false;
                }

                chain = new X509Chain();
                // Revocation is checked for every certificate in the chain except the root; when
                // checkRevocationOnline is false, no revocation check is done at all.
                chain.ChainPolicy.RevocationFlag = X509RevocationFlag.ExcludeRoot;
                chain.ChainPolicy.RevocationMode = checkRevocationOnline ? X509RevocationMode.Online : X509RevocationMode.NoCheck;
                // Online revocation lookups may wait up to one minute.
                chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
                chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;

                if (chain.Build(certificate)) {
                    Logger.Info("Digital signature found for " + filePath);
                    Logger.Debug("Publisher Information : " + certificate.SubjectName.Name);
                    Logger.Debug("Valid From: " + certificate.GetEffectiveDateString());
                    Logger.Debug("Valid To: " + certificate.GetExpirationDateString());
                    Logger.Debug("Issued By: " + certificate.Issuer);

                    // The subject must begin with the common name followed by a comma, so a longer
                    // name that only starts with the same words does not match.
                    retval = retval && (certificate.Subject.StartsWith("CN=Sample Sound Corporation,"));
                } else {
                    // Each status must be one of the four tolerated ones; the first other status
                    // fails the check and ends the loop.
                    foreach (X509ChainStatus chainStatus in chain.ChainStatus) {
                        Logger.Info(string.Format("Status {0}", chainStatus.Status));
                        if (chainStatus.Status != X509ChainStatusFlags.NotTimeValid &&
                            chainStatus.Status != X509ChainStatusFlags.PartialChain &&
                            chainStatus.Status != X509ChainStatusFlags.RevocationStatusUnknown &&
                            chainStatus.Status != X509ChainStatusFlags.OfflineRevocation) {
                            Logger.Debug("Chain Not Valid (certificate is self-signed)");
                            retval = false;
                            break;
                        }
                    }

                    retval = retval && (certificate.Subject.StartsWith("CN=Sample Sound Corporation,"));
                }
            }

            return retval;
        }

        /// <summary>
        /// Marshals the generic verify action GUID and a WINTRUST_DATA describing the file into
        /// unmanaged blocks, calls the native WinVerifyTrust, and returns its raw result, where 0
        /// means the file is trusted.
        /// </summary>
        private static uint WinVerifyTrust(string fileName)
        {
            Guid wintrust_action_generic_verify_v2 = new Guid("{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}");
            uint result = 0;
            // No subject GUID is passed, so the file info allocates no unmanaged buffer of its
            // own.
            using (WINTRUST_FILE_INFO fileInfo = new WINTRUST_FILE_INFO(fileName, Guid.Empty))
            using (UnmanagedPointer guidPtr = new UnmanagedPointer(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid))), AllocMethod.HGlobal))
            using (UnmanagedPointer wvtDataPtr = new UnmanagedPointer(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_DATA))), AllocMethod.HGlobal)) {
                WINTRUST_DATA wd = new WINTRUST_DATA(fileInfo);

                IntPtr pGuid = (IntPtr)guidPtr;
                IntPtr pWVTData = (IntPtr)wvtDataPtr;
                Marshal.StructureToPtr(wintrust_action_generic_verify_v2, pGuid, true);
                // The block is fresh, so there is no old content to free.
                Marshal.StructureToPtr(wd, pWVTData, false);

                result = WinVerifyTrust(IntPtr.Zero, pGuid, pWVTData);
                // Freed only after the native call, since that call reads the file info through
                // this pointer.
                Marshal.FreeHGlobal(wd.FileInfo);
            }

            return result;
        }

        /// <summary>
        /// Any nonzero result counts as untrusted.
        /// </summary>
        public static bool IsTrusted(string fileName) => WinVerifyTrust(fileName) == 0;
    }

    /// <summary>
    /// Managed mirror of the native file-info structure, so the field order matters for marshaling.
    /// </summary>
    internal struct WINTRUST_FILE_INFO : IDisposable {
        public uint cbStruct;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pcwszFilePath;
        public IntPtr hFile;
        public IntPtr pgKnownSubject;

        public WINTRUST_FILE_INFO(string fileName, Guid subject)
        {
            // The native side reads this size field, so it holds the structure's marshaled size.
            cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_FILE_INFO));
            pcwszFilePath = fileName;
            if (subject != Guid.Empty) {
                pgKnownSubject = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid)));
                Marshal.StructureToPtr(subject, pgKnownSubject, true);
            } else {
                pgKnownSubject = IntPtr.Zero;
            }
            hFile = IntPtr.Zero;
        }

        public void Dispose() => Dispose(true);
        void Dispose(bool disposing)
        {
            // Only a buffer allocated in the constructor is freed; after Guid.Empty the pointer is
            // zero and nothing happens.
            if (pgKnownSubject != IntPtr.Zero) {
                Marshal.DestroyStructure(pgKnownSubject, typeof(Guid));
                Marshal.FreeHGlobal(pgKnownSubject);
            }
        }
    }
}
