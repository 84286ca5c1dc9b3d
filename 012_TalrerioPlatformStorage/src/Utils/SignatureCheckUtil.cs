using Talrerio.Platform.Storage.Utils;
using log4net;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace Talrerio.Platform.Storage.Utils
{
    public static class SignatureCheckUtil
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        [DllImport("Wintrust.dll", PreserveSig = true, SetLastError = false)]
        private static extern uint WinVerifyTrust(IntPtr hWnd, IntPtr pgActionID, IntPtr pWinTrustData);

        /// <summary>
        /// Returns true only when WinVerifyTrust accepts the file, chain building succeeds or fails
        /// only with tolerated statuses, and the subject names the expected publisher exactly. A
        /// missing file returns false before any native call.
        /// </summary>
        public static bool CheckSignature(string filePath, bool checkRevocationOnline = true)
        {
            if (!System.IO.File.Exists(filePath))
            {
                Logger.Debug("File not found");
                return false;
            }

            // If the WinVerifyTrust check fails, no chain is built and false is returned.
            var signed = IsTrusted(filePath);

            if (signed)
            {

                X509Certificate2 certificate = null;
                bool isValid = false;

                try
                {
                    // CreateFromSignedFile throws when the file carries no embedded signature;
                    // that case is treated as unsigned.
                    X509Certificate cert = X509Certificate.CreateFromSignedFile(filePath);
                    certificate = new X509Certificate2(cert);
                }
                catch (Exception e)
                {
                    Logger.Info("No digital signature found for " + filePath + "\n" + e.Message);
                    return false;
                }

                isValid = false;
                var chain = new X509Chain();
                // ExcludeRoot checks revocation for every certificate in the chain except the
                // root.
                chain.ChainPolicy.RevocationFlag = X509RevocationFlag.ExcludeRoot;

                if (checkRevocationOnline)
                {
                    // If set to true, The Talrerio.Platform.Storage.Tests will cause a timeout reponse if internet connection not sufficient.
                    chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                }
                else
                {
                    chain.ChainPolicy.RevocationMode = X509RevocationMode.Offline;
                }

                // Caps the time spent fetching revocation data to one minute.
                chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
                chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;

                isValid = chain.Build(certificate);

                if (isValid)
                {
                    // Digital signature can be verified
                    Logger.Info("Digital signature found for " + filePath);
                    Logger.Debug("Publisher Information : " + certificate.SubjectName.Name);
                    Logger.Debug("Valid From: " + certificate.GetEffectiveDateString());
                    Logger.Debug("Valid To: " + certificate.GetExpirationDateString());
                    Logger.Debug("Issued By: " + certificate.Issuer);

                    // The O or CN attribute of the subject must equal the publisher text exactly.
                    signed = signed && IsExpectedPublisher(certificate);
                }
                else
                {
                    // Check the status only if the crtificate cannot be verified
                    foreach (X509ChainStatus status in chain.ChainStatus)
                    {
                        Logger.Info(string.Format("Status {0}", status.Status));
                        // PartialChain       - cannot trace till RootA Ca
                        // NotTimeValid       - package signed when cert. was not valid
                        // RevocationStatusUnknown - cannot validate online (can't get CRL info) possibility no Internet connection
                        // OfflineRevocation  - turn off CRL List check
                        if (status.Status != X509ChainStatusFlags.NotTimeValid &&
                            status.Status != X509ChainStatusFlags.PartialChain &&
                            status.Status != X509ChainStatusFlags.RevocationStatusUnknown &&
                            status.Status != X509ChainStatusFlags.OfflineRevocation)
                        {
                            // Any status outside the four tolerated ones rejects the file. A chain
                            // that fails only with tolerated statuses leaves signed true.
                            Logger.Debug("Chain Not Valid (certificate is self-signed)");
                            signed = false;
                            break;
                        }
                    }

                    // Reached with signed still true only when every status was tolerated. The
                    // publisher test still applies.
                    signed = signed && IsExpectedPublisher(certificate);
                }
            }

            return signed;
        }

        private static bool IsExpectedPublisher(X509Certificate2 certificate)
        {
            string[] parts = certificate.SubjectName.Decode(X500DistinguishedNameFlags.UseNewLines)
                .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string rdn in parts)
            {
                string part = rdn.Trim();
                if (part == "O=Talrerio Technology" || part == "CN=Talrerio Technology")
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the raw WinVerifyTrust code, where 0 means verified. The native structures live
        /// in HGlobal blocks that the using statements free right after the call.
        /// </summary>
        static uint WinVerifyTrust(string fileName)
        {
            Guid wVerifyActionGenericVerifyV2 = new Guid("{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}");
            uint result = 0;

            // Guid.Empty leaves pgKnownSubject zero, so no extra block is allocated.
            using (WINTRUST_FILE_INFO wInfo = new WINTRUST_FILE_INFO(fileName, Guid.Empty))
            using (UnmanagedPointer guidPtr = new UnmanagedPointer(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid))), AllocMethod.HGlobal))
            using (UnmanagedPointer wvtDataPtr = new UnmanagedPointer(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_DATA))), AllocMethod.HGlobal))
            {
                WINTRUST_DATA wData = new WINTRUST_DATA(wInfo);
                IntPtr pGuid = (IntPtr)guidPtr;
                IntPtr pData = (IntPtr)wvtDataPtr;

                Marshal.StructureToPtr(wVerifyActionGenericVerifyV2, pGuid, true);
                Marshal.StructureToPtr(wData, pData, true);

                result = WinVerifyTrust(IntPtr.Zero, pGuid, pData);
            }

            return result;
        }

        // Sample makes use of WinVerifyTrust API from V2 default provider.
        // WinTrust verification requires specification of type of action name supported
        // by default provider. Look at http://msdn.microsoft.com/library/default.asp?url=/library/en-us/seccrypto/security/using_the_wintrust_provider_s_wintrust_verify__verification_actions.asp

        // WinVerifyTrust determines whether a file is signed,
        // and if so, verifies its signature.
        // Chain construction validates that the signer's certificate is valid
        // and, optionally, traces the chain to a trusted root authority
        public static bool IsTrusted(string fileName)
        {
            // Only 0 counts as trusted. Every nonzero result returns false.
            return WinVerifyTrust(fileName) == 0;
        }
    }

    /// <summary>
    /// Marshaled to the native WINTRUST_FILE_INFO, so field order must stay as declared.
    /// </summary>
    internal struct WINTRUST_FILE_INFO : IDisposable
    {
        public uint cbStruct;

        [MarshalAs(UnmanagedType.LPTStr)]
        public string pcwszFilePath;      // required, file name to be verified
        public IntPtr hFile;              // optional, open handle to FilePath
        public IntPtr pgKnownSubject;     // optional, subject type if it is known and max size is sizeof(GUID)

        public WINTRUST_FILE_INFO(string fileName, Guid subject)
        {
            // cbStruct must hold the marshaled size of this struct.
            cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_FILE_INFO));
            pcwszFilePath = fileName;

            if (subject != Guid.Empty)
            {
                pgKnownSubject = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid)));
                Marshal.StructureToPtr(subject, pgKnownSubject, true);
            }
            else
                pgKnownSubject = IntPtr.Zero;

            hFile = IntPtr.Zero;
        }

        /// <summary>
        /// This is a struct, so copies share pgKnownSubject. Only one copy may be disposed, or the
        /// block is freed twice.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (pgKnownSubject != IntPtr.Zero)
            {
                Marshal.DestroyStructure(pgKnownSubject, typeof(Guid));
                Marshal.FreeHGlobal(pgKnownSubject);
            }
        }
    }

    /// <summary>
    /// Owns one unmanaged block and frees it with the allocator named by AllocMethod. The finalizer
    /// frees it if Dispose was never called.
    /// </summary>
    internal sealed class UnmanagedPointer : IDisposable
    {
        private IntPtr m_ptr;
        private AllocMethod m_meth;

        internal UnmanagedPointer(IntPtr ptr, AllocMethod method)
        {
            m_meth = method;
            m_ptr = ptr;
        }

        ~UnmanagedPointer()
        {
            Dispose(false);
        }

        private void Dispose(bool disposing)
        {
            if (m_ptr != IntPtr.Zero)
            {
                if (m_meth == AllocMethod.HGlobal)
                    Marshal.FreeHGlobal(m_ptr);
                else if (m_meth == AllocMethod.CoTaskMem)
                    Marshal.FreeCoTaskMem(m_ptr);
                // Zeroing the pointer makes a second Dispose, or the finalizer, a no-op.
                m_ptr = IntPtr.Zero;
            }

            if (disposing)
                GC.SuppressFinalize(this);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Hands out the raw pointer without giving up ownership. The pointer is invalid once this
        /// object is disposed.
        /// </summary>
        public static implicit operator IntPtr(UnmanagedPointer ptr)
        {
            return ptr.m_ptr;
        }
    }
}
