using System;

using System.Runtime.InteropServices;

namespace Talrerio.Platform.Devices.Features.SpeakerConfigs.SpeakerTest
{
    partial class CTMFSessLibrary
    {
        // @brief	Result of CTMFSessLibrary operations.
        public enum CTINTRFCRESULT : uint
        {
            CTINTRFCRESULT_Success = 0x00000000,	// The operation completes successfully.
            CTINTRFCRESULT_CannotLoadLibrary = 0x00000001,	// CTMFSessLibrary cannot load the required external DLL library.
            CTINTRFCRESULT_UnrecognizedLibrary = 0x00000002,	// CTMFSessLibrary discovers that an external DLL library is not a proper version.
            CTINTRFCRESULT_CannotCreateComponent = 0x00000003,	// CTMFSessLibrary fails to create the specified component.
            /// <summary>
            /// A code of 0 means success, and 0xFFFFFFFF is the catch-all. The values must match
            /// the native library, so they cannot be renumbered.
            /// </summary>
            CTINTRFCRESULT_CannotCreateInterface = 0x00000004,	// CTMFSess cannot create an interface object (plug-in) its own resources.  Please
            // use the driver (mfsc/reg/exe) version of the plug-in pack.
            CTINTRFCRESULT_ComponentNotRegistered = 0x00000005,	// CTMFSess needs to access the requested component, but its registration information
            // cannot be found in the right place in the registry.
            CTINTRFCRESULT_InvalidCLSID = 0x00000006,	// The GUID is not valid.
            CTINTRFCRESULT_InvalidCLSIDString = 0x00000007,	// The string format for the GUID is incorrect.  For an example of a valid string
            // format, see StringFromCLSID().
            CTINTRFCRESULT_InvalidObjectID = 0x00000008,	// The ID is out of the array index range.  Check the ID value.
            CTINTRFCRESULT_InvalidObjectIDString = 0x00000009,	// The ID does not match any valid descriptive name.
            CTINTRFCRESULT_BufferTooSmall = 0x0000000a,	// The size of the given buffer is insufficient.  More bytes are needed.
            CTINTRFCRESULT_OperationFailed = 0x0000000b,	// If No specific information is available, please contact technical support.  CTMFSessLibrary
            // discovers that the requested operation is not a member of the interface object
            // or that the interface object cannot perform one of its own operations.  This
            // result may indicate a bug in the plug-in pack driver (mflsc/reg/exe).
            CTINTRFCRESULT_BadParam = 0x0000000c,	// CTMFSessLibrary detects a bad parameter.  CTMFSessLibrary is required pointers or
            // parameters, but this error code is returned if one or more is NULL.
            CTINTRFCRESULT_CannotPerformRegistryOperations = 0x0000000d,	// CTMFSessLibrary cannot perform any registry operation.
            CTINTRFCRESULT_AccessDenied = 0x0000000e,	// CTMFSessLibrary discovers that the user does not have the required privilege to
            // perform the requested registry operation.  Possibly all the registry entries
            // are created by the SBCIntrfcMgr process, so such a process can be terminated.
            CTINTRFCRESULT_CannotPerformIniFileOperations = 0x0000000f,	// CTMFSessLibrary cannot perform file operation on any INI file.
            CTINTRFCRESULT_NotLicensed = 0x00000010,
            CTINTRFCRESULT_UnknownError = 0xFFFFFFFF,	// CTMFSessLibrary cannot decide the error type or does not care the error type.
        };
        /// <summary>
        /// The vtable order of these methods must match the native interface exactly, so members
        /// cannot be reordered, inserted or removed. PreserveSig returns the raw HRESULT instead of
        /// throwing.
        /// </summary>
        [Guid("EE391CA9-5FF4-4f24-8C95-4A189F038F57")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface ICTMFSession
        {
            /// <summary>
            /// The same handle is passed as both the instance and the video window by
            /// CTMFSessControl.
            /// </summary>
            [PreserveSig]
            Int32 Initialize(
            [In] IntPtr hInstance,
            [In, MarshalAs(UnmanagedType.FunctionPtr)] PFNCTMFSESSIONPROC pfnCTMFSessionProc,
            [In] Int32 lparamUserData,
            [In] IntPtr hwndVideo);

            [PreserveSig]
            Int32 SetAudioRenderer(
                [In, MarshalAs(UnmanagedType.BStr)] string lpcwszAudioOutputEndpointID);

            [PreserveSig]
            Int32 GetState(
            [In, Out] ref CTMFPLAYERSTATE pCTMFPlayerState);

            [PreserveSig]
            Int32 OpenURL(
                [In, MarshalAs(UnmanagedType.BStr)] string lpcszURL);

            [PreserveSig]
            Int32 Play();

            [PreserveSig]
            Int32 Pause();

            [PreserveSig]
            Int32 Stop();

            [PreserveSig]
            Int32 Shutdown();

            [PreserveSig]
            Int32 GetMute(
            ref bool pfMute);

            [PreserveSig]
            Int32 SetMute(
            bool fMute);

            [PreserveSig]
            Int32 GetMasterVolume(
            ref float pflLevel);

            [PreserveSig]
            Int32 SetMasterVolume(
            float flLevel);

            [PreserveSig]
            Int32 GetAudioStreamVolume(
            ref float pflLevel);

            [PreserveSig]
            Int32 SetAudioStreamVolume(
            float flLevel);

            [PreserveSig]
            Int32 RepaintVideo();

            [PreserveSig]
            Int32 ResizeVideo(
            UInt16 wWidth,
            UInt16 wHeight);

            [PreserveSig]
            Int32 HasVideo(
            ref bool pfHasVideo);
        };
    }
}
