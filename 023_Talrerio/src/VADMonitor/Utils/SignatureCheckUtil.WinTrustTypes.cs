/*
 * WINTRUST_DATA mirrors the Win32 structure passed to WinVerifyTrust, and it is set up here for
 * checking a single file. The enums supply the numeric values for its fields. UnmanagedPointer
 * pairs a raw pointer with the allocator whose matching free routine must release it, so a using
 * block can own that memory.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Talrerio.VADMonitor.Utils
{
    #region WinTrustData usage stuff

    [StructLayout(LayoutKind.Sequential)]
    internal class WINTRUST_DATA
    {
        public UInt32 StructSize; // in bytes
        public IntPtr PolicyCallbackData;
        public IntPtr SIPCallbackData;
        public UiChoice UIChoice;
        public RevocationCheckFlags RevocationChecks;
        public UnionChoice UnionChoice;
        public IntPtr FileInfo;   // WINTRUST_FILE_INFO*
        public StateAction StateAction;
        public IntPtr StateData;     // HANDLE to state structure
        public String URLReference;
        public TrustProviderFlags ProviderFlags; // WTD_*
        public UIContext UIContext;

        /// <summary>
        /// Verifies one file with no UI and no revocation check. FileInfo is a copy of fileInfo
        /// in unmanaged memory, freed by the caller after the call.
        /// </summary>
        public WINTRUST_DATA(WINTRUST_FILE_INFO fileInfo)
        {
            // Win32 reads this size field to know which layout it was given, so it takes the
            // marshalled size rather than a hand-written constant.
            StructSize = (uint)Marshal.SizeOf(typeof(WINTRUST_DATA));
            UIChoice = UiChoice.NoUI;
            RevocationChecks = RevocationCheckFlags.None;
            UnionChoice = UnionChoice.File;
            StateAction = StateAction.Ignore;
            FileInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)));
            // fDeleteOld is false because the freshly allocated block holds no earlier structure
            // to release.
            Marshal.StructureToPtr(fileInfo, FileInfo, false);
        }
    }

    /// <summary>
    /// Owns a block of unmanaged memory and frees it, with the matching method, on Dispose.
    /// </summary>
    internal sealed class UnmanagedPointer : IDisposable
    {
        private IntPtr pointer;
        private readonly AllocMethod method;

        public UnmanagedPointer(IntPtr pointer, AllocMethod method)
        {
            this.pointer = pointer;
            this.method = method;
        }

        /// <summary>
        /// The cast hands out the pointer without giving up ownership, and after Dispose it yields
        /// IntPtr.Zero.
        /// </summary>
        public static explicit operator IntPtr(UnmanagedPointer unmanagedPointer) => unmanagedPointer.pointer;

        public void Dispose()
        {
            // The zero check, together with the reset below, makes a second Dispose do nothing
            // instead of freeing twice.
            if (pointer == IntPtr.Zero) return;
            // The free routine must match the allocation: HGlobal uses FreeHGlobal, and any other
            // value uses FreeCoTaskMem.
            if (method == AllocMethod.HGlobal)
                Marshal.FreeHGlobal(pointer);
            else
                Marshal.FreeCoTaskMem(pointer);
            pointer = IntPtr.Zero;
        }
    }

    enum AllocMethod
    {
        HGlobal, CoTaskMem
    };

    internal enum UiChoice
    {
        /// <summary>
        /// Counting starts at 1, so NoUI is 2, the value Win32 defines for showing no UI.
        /// </summary>
        All = 1,
        NoUI,
        NoBad,
        NoGood
    }

    internal enum RevocationCheckFlags
    {
        None = 0x00000000,
        WholeChain = 0x00000001
    }

    internal enum UnionChoice
    {
        /// <summary>
        /// File is 1, which tells WinVerifyTrust to read the FileInfo member of the union.
        /// </summary>
        File = 1,
        Catalog,
        Blob,
        Signer,
        Cert
    }

    internal enum StateAction
    {
        /// <summary>
        /// Ignore keeps no state data, so no later Close call is needed to release it.
        /// </summary>
        Ignore = 0x00000000,
        Verify = 0x00000001,
        Close = 0x00000002,
        AutoCache = 0x00000003,
        AutoCacheFlush = 0x00000004
    }


    internal enum TrustProviderFlags
    {
        UseIE4Trust = 0x00000001,
        NoIE4Chain = 0x00000002,
        NoPolicyUsage = 0x00000004,
        RevocationCheckNone = 0x00000010,
        RevocationCheckEndCert = 0x00000020,
        RevocationCheckChain = 0x00000040,
        RecovationCheckChainExcludeRoot = 0x00000080,
        Safer = 0x00000100, // for SaferTrustVerificationResult
        HashOnly = 0x00000200,
        UseDefaultOSVerCheck = 0x00000400,
        LifetimeSigning = 0x00000800
    }

    internal enum UIContext
    {
        Execute = 0,
        Install
    }
    #endregion

}
