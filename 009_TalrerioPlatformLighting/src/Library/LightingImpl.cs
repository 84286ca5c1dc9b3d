/*
 * Declares the managed bindings for a native library that creates components: two identifier
 * strings, a result-code enum and two P/Invoke entry points into Platform\CTIntrfu.dll.
 * CTCreateInstanceEx takes class and interface Guids by reference plus four wide-string search
 * arguments, writes the created interface pointer into ppv, and reports the outcome as a
 * CTINTRFCRESULT; CTFreeUnusedLibrariesEx takes no arguments and returns nothing.
 */
using log4net;
using System;
using System.Runtime.InteropServices;
using Talrerio.Platform.Lighting.Library;

namespace Talrerio.Platform.Lighting.Library
{
    public class Guid_CCTLEDMgr
    {
        /// <summary>
        /// Both identifiers are plain strings, so they must be parsed into Guid values before they
        /// can be passed by reference to CTCreateInstanceEx.
        /// </summary>
        public const string Guid_CCTLEDMgr_CLSID = "3370DE2D-576E-421D-9D04-E01B84D0E3EA";
        public const string Guid_ICTLEDMgr_IID = "1185BF2F-BEF2-4477-8B6F-A40D529D22EB";

    }

    public class CTIntrfuLibrary
    {
        #region CTIntrfu.h

        /// <summary>
        /// Members after Success take implicit consecutive values starting at 0, so inserting or
        /// reordering members changes the numbers the native side's results map to; only
        /// UnknownError is pinned, at 0xFFFFFFFF.
        /// </summary>
        public enum CTINTRFCRESULT : uint
        {
            CTINTRFCRESULT_Success,
            CTINTRFCRESULT_CannotLoadLibrary,
            CTINTRFCRESULT_UnrecognizedLibrary,
            CTINTRFCRESULT_CannotCreateComponent,
            CTINTRFCRESULT_CannotCreateInterface,
            CTINTRFCRESULT_ComponentNotRegistered,
            CTINTRFCRESULT_InvalidCLSID,
            CTINTRFCRESULT_InvalidCLSIDString,
            CTINTRFCRESULT_InvalidObjectID,
            CTINTRFCRESULT_InvalidObjectIDString,
            CTINTRFCRESULT_BufferTooSmall,

            CTINTRFCRESULT_OperationFailed,
            CTINTRFCRESULT_BadParam,
            CTINTRFCRESULT_CannotPerformRegistryOperations,
            CTINTRFCRESULT_AccessDenied,
            CTINTRFCRESULT_CannotPerformIniFileOperations,
            CTINTRFCRESULT_NotLicensed,

            CTINTRFCRESULT_UnknownError = 0xFFFFFFFF
        }

        /// <summary>
        /// The DLL path is relative, Cdecl is used, and each string argument is marshalled as a
        /// null-terminated UTF-16 pointer; ppv is passed by reference so the native call can write
        /// the resulting interface pointer back.
        /// </summary>
        [DllImport("Platform\\CTIntrfu.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTIntrfuLibrary.CTINTRFCRESULT CTCreateInstanceEx(
        [In]            ref Guid rclsid,
        [In]            IntPtr lpUnknownOuter,
        [In]            uint dwClsContext,
        [In]            ref Guid riid,
        [In, MarshalAs(UnmanagedType.LPWStr)]           string lpcszCategoryExt,
        [In, MarshalAs(UnmanagedType.LPWStr)]           string lpcszCategoryFileDir,
        [In, MarshalAs(UnmanagedType.LPWStr)]           string lpcszLibFile,
        [In, MarshalAs(UnmanagedType.LPWStr)]           string lpcszSideBySideDirPath,
        ref IntPtr ppv);

        [DllImport("Platform\\CTIntrfu.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void CTFreeUnusedLibrariesEx();

        #endregion  //CTIntrfu.h

    }
}
