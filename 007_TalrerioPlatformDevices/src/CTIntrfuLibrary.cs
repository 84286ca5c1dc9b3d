/*
 * Declares native bindings into the library at the relative path Platform\CTIntrfu.dll.
 * CTCreateInstanceEx takes class and interface GUIDs plus several path strings, writes the created
 * object's pointer into ppv and returns a CTINTRFCRESULT status.
 */
using System;
using System.Runtime.InteropServices;

public class CTIntrfuLibrary
{
    /// <summary>
    /// Backed by uint so that UnknownError's all-ones value fits; Success is zero.
    /// </summary>
    public enum CTINTRFCRESULT : uint
    {
        CTINTRFCRESULT_Success = 0,
        CTINTRFCRESULT_CannotLoadLibrary = 1,
        CTINTRFCRESULT_UnrecognizedLibrary = 2,
        CTINTRFCRESULT_CannotCreateComponent = 3,
        CTINTRFCRESULT_CannotCreateInterface = 4,
        CTINTRFCRESULT_ComponentNotRegistered = 5,
        CTINTRFCRESULT_InvalidCLSID = 6,
        CTINTRFCRESULT_InvalidCLSIDString = 7,
        CTINTRFCRESULT_InvalidObjectID = 8,
        CTINTRFCRESULT_InvalidObjectIDString = 9,
        CTINTRFCRESULT_BufferTooSmall = 10,
        CTINTRFCRESULT_OperationFailed = 11,
        CTINTRFCRESULT_BadParam = 12,
        CTINTRFCRESULT_CannotPerformRegistryOperations = 13,
        CTINTRFCRESULT_AccessDenied = 14,
        CTINTRFCRESULT_CannotPerformIniFileOperations = 15,
        CTINTRFCRESULT_NotLicensed = 16,
        CTINTRFCRESULT_UnknownError = 0xffffffff
    };

    /// <summary>
    /// Cdecl and UTF-16 string marshaling must match the native export, or the stack or strings get
    /// corrupted. The GUIDs go by ref because the native side takes pointers, and ppv is ref so the
    /// object pointer can be written back.
    /// </summary>
    [DllImport("Platform\\CTIntrfu.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    public static extern CTINTRFCRESULT
        CTCreateInstanceEx(
        [In] ref Guid rclsid,
        [In] IntPtr lpUnknownOuter,
        [In] UInt32 dwClsContext,
        [In] ref Guid riid,
        [In][MarshalAs(UnmanagedType.LPWStr)] String lpcszCategoryExt,
        [In][MarshalAs(UnmanagedType.LPWStr)] String lpcszCategoryFileDir,
        [In][MarshalAs(UnmanagedType.LPWStr)] String lpcszLibFile,
        [In][MarshalAs(UnmanagedType.LPWStr)] String lpcszSideBySideDirPath,
        ref IntPtr ppv);

    /// <summary>
    /// Uses the same library path and calling convention as the creation call.
    /// </summary>
    [DllImport("Platform\\CTIntrfu.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    public static extern void CTFreeUnusedLibrariesEx();
}
