using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Features.Encoders
{
    /// <summary>
    /// Thin instance layer over the native entry points below. Each wrapper is virtual so a
    /// subclass can replace it. Every wrapper returns the native result code unchanged and never
    /// throws on a failure code.
    /// </summary>
    public class EncoderLibrary : IEncoderLibrary
    {
        /// <summary>
        /// Retrieve available audio encoders on a specific audio endpoint of an Audigy Series device.
        /// </summary>
        [DllImport("Platform\\MalLgcy.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTAUDENDPOINTRESULT CSCTGetAvailableAudioEncodersByEndpoint(
                        [MarshalAs(UnmanagedType.LPWStr)] string lpwszAudEndpointID,
                        ref CTAUDENCODERCOLLECTION pCTAudEncoderCollection);

        /// <summary>
        ///     This function gets the global monitoring status, which are the audio encoding settings and the audio effects 
        ///     collection for the audio input/output endpoint pair. 
        /// </summary>
        [DllImport("Platform\\MalLgcy.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTAUDENDPOINTRESULT CSCTGetGlobalMonitorAudioInputEndpointStatusEx(
                        [MarshalAs(UnmanagedType.LPWStr)] string lpwszAudInputEndpointID,
                        [MarshalAs(UnmanagedType.LPWStr)] string lpwszAudOutputEndpointID,
                        ref bool pfMonitoringInProgress,
                        ref CTAUDENCODING pAudEncoding,
                        ref CTAUDEFFECTCOLLECTION pCTAudEffectCollection);

        /// <summary>
        /// This function stops a specified running monitoring session.
        /// </summary>
        [DllImport("Platform\\MalLgcy.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTAUDENDPOINTRESULT CSCTStopGlobalMonitorAudioInputEndpointEx(
                        [MarshalAs(UnmanagedType.LPWStr)] string lpwszAudInputEndpointID,
                        [MarshalAs(UnmanagedType.LPWStr)] string lpwszAudOutputEndpointID,
                        IntPtr hwndContextMonitoring);

        /// <summary>
        ///     Retrieve the Windows Audio engine's device format of the Windows Vista audio input endpoint that is used in the
        ///     monitoring path of an Audigy Series device.
        /// </summary>
        [DllImport("Platform\\MalLgcy.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTAUDENDPOINTRESULT CSCTGetWindowsAudioEngineDeviceFormatOfAudioInputEndpoint(
                        [MarshalAs(UnmanagedType.LPWStr)] string lpwszAudEndpointID,
                        ref UInt32 pdwSamplesPerSec,
                        ref UInt16 pwBitsPerSample,
                        ref UInt16 pwChannels,
                        ref UInt32 pdwChannelMask);

        /// <summary>
        ///     Set the Windows Audio engine's device format of the Windows Vista audio input endpoint that is used in the
        ///     monitoring path of an Audigy Series device.
        /// </summary>
        [DllImport("Platform\\MalLgcy.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTAUDENDPOINTRESULT CSCTSetWindowsAudioEngineDeviceFormatOfAudioInputEndpoint(
                        [MarshalAs(UnmanagedType.LPWStr)] string lpwszAudEndpointID,
                        UInt32 dwSamplesPerSec,
                        UInt16 wBitsPerSample,
                        UInt16 wChannels,
                        UInt32 dwChannelMask);

        /// <summary>
        ///     Start the global monitoring session on a specific audio input/output endpoint pair.
        ///     
        ///     In any monitoring session, the following are specified: 
        ///         (1) the monitored audio input/output endpoint pair, 
        ///         (2) buffering latency and number of buffering, 
        ///         (3) audio output monitoring flag, 
        ///         (4) audio encoding settings, 
        ///         (5) audio effects list and settings, and (6) output volume.
        /// </summary>
        [DllImport("Platform\\MalLgcy.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern CTAUDENDPOINTRESULT CSCTStartGlobalMonitorAudioInputEndpointEx2(
                        [MarshalAs(UnmanagedType.LPWStr)] string lpwszAudInputEndpointID,
                        [MarshalAs(UnmanagedType.LPWStr)] string lpwszAudOutputEndpointID,
                        UInt32 dwPerBufferingLatencyInMilliseconds,
                        UInt32 dwNumBuffering,
                        CTAUDOUTPUTMONITORINGFLAG flagMonitoring,
                        CTAUDENCODING encodingAud,
                        CTAUDEFFECTCOLLECTION collectionAudEffect,
                        IntPtr hwndContextMonitoring,
                        float flOutputVolume);

        /// <summary>
        /// The fixed-size layout matches the native struct. The array must hold exactly 64 Guids
        /// when marshalled, and dwCount tells how many leading entries are meaningful.
        /// </summary>
        public struct CTAUDEFFECTCOLLECTION
        {
            public UInt32 dwCount;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public Guid[] guidCTAudEffectArray;
        }

        /// <summary>
        /// Same pattern as the effect collection but with 32 slots. After a successful query, read
        /// only the first dwCount entries.
        /// </summary>
        public struct CTAUDENCODERCOLLECTION
        {
            public UInt32 dwCount;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public Guid[] guidCTAudEncoderArray;
        }

        /// <summary>
        /// guidCTAudEncoding selects which member of the paramEncoding union is meaningful. Compare
        /// it against the Guid_CTAUDENCODING_* values declared below.
        /// </summary>
        public struct CTAUDENCODING
        {
            public UInt32 dwSize;
            public Guid guidCTAudEncoding;
            public paramEncoding guidEncoding;
        }

        /// <summary>
        /// The values are grouped in bands: 0-7 are general, 100s are device or format, 200 is
        /// effect, 300s are service, 500s are verification, 600 is CPU, and 1000s are COM. Only
        /// CTAUDENDPOINTRESULT_Success means the call did its work.
        /// </summary>
        public enum CTAUDENDPOINTRESULT : UInt32
        {
            CTAUDENDPOINTRESULT_Success = 0,
            CTAUDENDPOINTRESULT_BufferTooSmall = 1,
            CTAUDENDPOINTRESULT_OperationFailed = 2,
            CTAUDENDPOINTRESULT_BadParam = 3,
            CTAUDENDPOINTRESULT_CannotPerformRegistryOperations = 4,
            CTAUDENDPOINTRESULT_AccessDenied = 5,
            CTAUDENDPOINTRESULT_OutOfMemory = 6,
            CTAUDENDPOINTRESULT_NotFound = 7,

            CTAUDENDPOINTRESULT_AudioDeviceInUse = 100,
            CTAUDENDPOINTRESULT_UnsupportedAudioFormat = 101,
            CTAUDENDPOINTRESULT_AudioDeviceInvalidated = 102,
            CTAUDENDPOINTRESULT_ExclusiveModeNotAllowed = 103,
            CTAUDENDPOINTRESULT_AudioDeviceCannotBeCreated = 104,

            CTAUDENDPOINTRESULT_UnsupportedAudioEffect = 200,

            CTAUDENDPOINTRESULT_AudioServiceNotRunning = 300,
            CTAUDENDPOINTRESULT_FunctionNotImplementedInAudioService = 301,

            CTAUDENDPOINTRESULT_CertificateSignatureCannotBeVerified = 500,
            CTAUDENDPOINTRESULT_LicenseCannotBeVerified = 501,
            CTAUDENDPOINTRESULT_UnsupportedCPUBecauseNoSSE2 = 600,

            CTAUDENDPOINTRESULT_CoInitializeFailed = 1000,
            CTAUDENDPOINTRESULT_CoInitializeHasNotBeenCalled = 1001,

            /// <summary>
            /// unchecked is needed because -1 does not fit UInt32, so this value is 0xFFFFFFFF.
            /// </summary>
            CTAUDENDPOINTRESULT_UnknownError = unchecked((UInt32)(-1))
        }

        public enum CTAUDOUTPUTMONITORINGFLAG : uint
        {
            CTAUDOUTPUTMONITORINGFLAG_Default = 0x00000000,

            // The next two flags are mutually exclusive
            CTAUDOUTPUTMONITORINGFLAG_AutoPauseResumeMonitorBasedOnTalrerioProprietaryDetection = 0x00000001,	// Monitoring is paused when no Talrerio proprietary stream is detected at the monitored endpoint
            CTAUDOUTPUTMONITORINGFLAG_ReturnErrorEvenThoughFailureMayBeRecoverable = 0x00000002,			// By default, Talrerio proprietary streams that use the E-DMA do not respect the DirectSound API's PLAY and STOP semantics. With this flag, the audio API establishes a monitoring session in which, upon encountering the Talrerio proprietary streams, returns a value indicating that the failure may be recoverable

            // Turn on auto drop mode by clearing the flag CTAUDOUTPUTMONITORINGFLAG_TurnOffAutoDropBufferMode below.  To 
            // turn off auto drop mode, set flag CTAUDOUTPUTMONITORINGFLAG_TurnOffAutoDropBufferMode below.  
            // Auto drop mode, aka skip mode, is on (default):  When EFX lags behind far more than it is permitted, EFX
            // skips some originally permitted lag, eliminating the long, unnecessary, annoying and audible latency without losing
            // the output audio content.
            CTAUDOUTPUTMONITORINGFLAG_TurnOffAutoDropBufferMode = 0x00000004,

            /// <summary>
            /// The two high bits occupy a range separate from the low option bits, so they can be
            /// tested independently of them.
            /// </summary>
            CTAUDOUTPUTMONITORINGFLAG_MonitorViaMMEDevice = 0x80000000,	// This flag is used only in CSCTGetGlobalMonitorAudioInputEndpointStatusEx/CSCTGetGlobalMonitorAudioInputEndpointStatusEx2.
            CTAUDOUTPUTMONITORINGFLAG_MonitorViaDSDevice = 0x40000000,	// This flag is used only in CSCTGetGlobalMonitorAudioInputEndpointStatusEx/CSCTGetGlobalMonitorAudioInputEndpointStatusEx2.

            CTAUDOUTPUTMONITORINGFLAG_ReservedForInternalUse = 0x00010000,
        }

        public struct CTDOLBYDIGITALLIVEENCODING
        {
            public UInt32 dwSize;
            public UInt32 dwChannelMask;
        }

        public struct CTDTSINTERACTIVEENCODING
        {
            public UInt32 dwSize;
            public UInt32 dwChannelMask;
        }

        /// <summary>
        /// The fields are private and have no setters here, so managed code can only pass this
        /// struct through as a zero-filled or native-filled block. Its layout takes 4+4+2+2+4+16 =
        /// 32 bytes.
        /// </summary>
        public struct CTPCMENCODING
        {
            UInt32 dwSize;
            UInt32 dwSamplesPerSec;
            UInt16 wBitsPerSample;
            UInt16 wValidBitsPerSample;
            UInt32 dwChannelMask;
            Guid guidFormat;
        }


        /// <summary>
        /// This is a C-style union: all three members start at offset 0 and overlay each other. Its
        /// size is the largest member, the 32-byte PCM struct, while the two 8-byte members use
        /// only the first 8 bytes. Writing one member changes what the others read.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct paramEncoding
        {
            [FieldOffset(0)]
            public CTPCMENCODING encodingPCM;
            [FieldOffset(0)]
            public CTDOLBYDIGITALLIVEENCODING encodingFentetiaDigitalLive;
            [FieldOffset(0)]
            public CTDTSINTERACTIVEENCODING encodingDTSInteractive;
        }

        /// <summary>
        /// These values must match the Guids the native side uses in
        /// CTAUDENCODING.guidCTAudEncoding, so they cannot be regenerated.
        /// </summary>
        public static readonly Guid Guid_CTAUDENCODING_FentetiaDigitalLive = new Guid("d61422d2-3a96-11dc-9057-00142240d3b6");
        public static readonly Guid Guid_CTAUDENCODING_DTSInteractive = new Guid("d61422d3-3a96-11dc-9057-00142240d3b6");
        public static readonly Guid Guid_CTAUDENCODING_Default = new Guid("d61422d0-3a96-11dc-9057-00142240d3b6");

        /// <summary>
        /// Fills the caller's collection in place through the ref argument. Check the result before
        /// reading dwCount.
        /// </summary>
        public virtual CTAUDENDPOINTRESULT GetAvailableAudioEncodersByEndpoint(string lpwszAudEndpointID,ref CTAUDENCODERCOLLECTION pCTAudEncoderCollection)
        {
            return CSCTGetAvailableAudioEncodersByEndpoint(lpwszAudEndpointID,ref pCTAudEncoderCollection);
        }

        /// <summary>
        /// All three ref arguments are output slots that are written by the native call. Their
        /// contents are meaningful only when the result is Success.
        /// </summary>
        public virtual CTAUDENDPOINTRESULT GetGlobalMonitorAudioInputEndpointStatusEx(
            string lpwszAudInputEndpointID,
            string lpwszAudOutputEndpointID,
            ref bool pfMonitoringInProgress,
            ref CTAUDENCODING pAudEncoding, 
            ref CTAUDEFFECTCOLLECTION pCTAudEffectCollection)
        {
            return CSCTGetGlobalMonitorAudioInputEndpointStatusEx(lpwszAudInputEndpointID,
            lpwszAudOutputEndpointID,
            ref pfMonitoringInProgress,
            ref pAudEncoding,
            ref pCTAudEffectCollection);
        }

        /// <summary>
        /// Pass the same endpoint pair and window handle that were used to start the session.
        /// </summary>
        public virtual CTAUDENDPOINTRESULT StopGlobalMonitorAudioInputEndpointEx(
            string lpwszAudInputEndpointID,
            string lpwszAudOutputEndpointID,
            IntPtr hwndContextMonitoring)
        {
            return CSCTStopGlobalMonitorAudioInputEndpointEx(
                lpwszAudInputEndpointID,
                lpwszAudOutputEndpointID,
                hwndContextMonitoring);
        }

        /// <summary>
        /// Reads the engine format as sample rate, bits, channel count and channel mask into the
        /// four ref arguments.
        /// </summary>
        public virtual CTAUDENDPOINTRESULT GetWindowsAudioEngineDeviceFormatOfAudioInputEndpoint(
            string lpwszAudEndpointID,
            ref UInt32 pdwSamplesPerSec,
            ref UInt16 pwBitsPerSample,
            ref UInt16 pwChannels,
            ref UInt32 pdwChannelMask)
        {
            return CSCTGetWindowsAudioEngineDeviceFormatOfAudioInputEndpoint(
            lpwszAudEndpointID,
            ref pdwSamplesPerSec,
            ref pwBitsPerSample,
            ref pwChannels,
            ref pdwChannelMask);
        }

        /// <summary>
        /// Applies all four format fields in one call. Any combination the engine rejects comes
        /// back as a result code, not an exception.
        /// </summary>
        public virtual CTAUDENDPOINTRESULT SetWindowsAudioEngineDeviceFormatOfAudioInputEndpoint(
            string lpwszAudEndpointID, 
            UInt32 dwSamplesPerSec, 
            UInt16 wBitsPerSample, 
            UInt16 wChannels, 
            UInt32 dwChannelMask)
        {
             return CSCTSetWindowsAudioEngineDeviceFormatOfAudioInputEndpoint(
                        lpwszAudEndpointID,
                        dwSamplesPerSec,
                        wBitsPerSample,
                        wChannels,
                        dwChannelMask);
        }

        /// <summary>
        /// The encoding and the effect collection are passed by value, so the native side receives
        /// copies. The effect array must still hold exactly 64 elements for marshalling.
        /// </summary>
        public virtual CTAUDENDPOINTRESULT StartGlobalMonitorAudioInputEndpointEx2(
            string lpwszAudInputEndpointID,
            string lpwszAudOutputEndpointID,
            UInt32 dwPerBufferingLatencyInMilliseconds,
            UInt32 dwNumBuffering,
            CTAUDOUTPUTMONITORINGFLAG flagMonitoring,
            CTAUDENCODING encodingAud,
            CTAUDEFFECTCOLLECTION collectionAudEffect,
            IntPtr hwndContextMonitoring,
            float flOutputVolume)
        {
            return CSCTStartGlobalMonitorAudioInputEndpointEx2(
            lpwszAudInputEndpointID,
            lpwszAudOutputEndpointID,
            dwPerBufferingLatencyInMilliseconds,
            dwNumBuffering,
            flagMonitoring,
            encodingAud,
            collectionAudEffect,
            hwndContextMonitoring,
            flOutputVolume);
        }
    }

    /// <summary>
    /// Turns a native result code into an exception with a readable message.
    /// </summary>
    public class EncoderLibraryErrorException : Exception
    {
        /// <summary>
        /// Success has no entry because it is not an error.
        /// </summary>
        private static Dictionary<EncoderLibrary.CTAUDENDPOINTRESULT, string> messages = new Dictionary<EncoderLibrary.CTAUDENDPOINTRESULT, string>() {
            {EncoderLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_BufferTooSmall , "Buffer too Small"} ,
            {EncoderLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_OperationFailed , "Operation Failed"} ,
            {EncoderLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_BadParam , "Bad Param"} ,
            {EncoderLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_CannotPerformRegistryOperations , "Cannot Perform Registry Operations"} ,
            {EncoderLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_AccessDenied , "Access Denied"} ,
            {EncoderLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_OutOfMemory , "Out of Memory"} ,
            {EncoderLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_NotFound , "Not Found"} ,
            {EncoderLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_AudioDeviceInUse , "Audio Device In Use"} ,
            {EncoderLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_UnsupportedAudioFormat , "Unsupported Audio Format"} ,
            {EncoderLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_AudioDeviceInvalidated , "Audio Device Invalidated"} ,
            {EncoderLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_ExclusiveModeNotAllowed , "Exclusive Mode not Allowed"} ,
            {EncoderLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_AudioDeviceCannotBeCreated , "Audio Device Cannot be Created"} ,
            {EncoderLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_UnsupportedAudioEffect , "Unsupported Audio Effect"} ,
            {EncoderLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_AudioServiceNotRunning , "Audio Service Not Running"} ,
            {EncoderLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_FunctionNotImplementedInAudioService , "Function Not Implemented In Audio Service"} ,
            {EncoderLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_CertificateSignatureCannotBeVerified , "Certificate Signature Cannot Be Verified"} ,
            {EncoderLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_LicenseCannotBeVerified , "License Cannot be Verified"} ,
            {EncoderLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_UnsupportedCPUBecauseNoSSE2 , "Unsupported CPU, No SSE2"} ,
            {EncoderLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_CoInitializeFailed , "CoInitialize Failed"} ,
            {EncoderLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_CoInitializeHasNotBeenCalled , "CoInitialize has not been called"} ,
            {EncoderLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_UnknownError , "Unknown Error"} 
        };

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for Success or for any code not
        /// listed above, instead of building this exception.
        /// </summary>
        public EncoderLibraryErrorException(EncoderLibrary.CTAUDENDPOINTRESULT result)
            : base(messages[result])
        {

        }


    }
}
