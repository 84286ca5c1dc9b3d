/*
 * Exposes the legacy mixer calls as static methods that each forward to the ICTMalLgcyLibrary held
 * in MalLgcyLibrary, reading that property at call time. Result codes and subtypes cross between
 * this class's enums and CTMalLgcyLibrary's by numeric cast. Handle collections are copied field
 * by field between the two struct types, while endpoint structs are passed as they are. Callback
 * delegates go through ToNative, which caches one native-typed wrapper per caller delegate in
 * nativeProcs, a table shared by both callback kinds. Because the property is settable, a Close or
 * Unregister call goes to whatever implementation is set at that moment, not necessarily the one
 * that opened the handle.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Talrerio.Platform.Mixer.Library;

namespace Talrerio.Platform.Mixer
{
    /// <summary>
    /// The legacy mixer library's calls under their native names, for callers that import them
    /// with "using static". Each call goes through MalLgcyLibrary, the CTMalLgcyLibrary wrapper
    /// over the native library unless another ICTMalLgcyLibrary is set; result codes and
    /// subtypes share their values with CTMalLgcyLibrary's and are passed back unchanged.
    /// </summary>
    public static class MalcolmLegacy
    {
        /// <summary>
        /// Initialised with a new CTMalLgcyLibrary when the class is first used. An assignment
        /// redirects all later calls from all callers, since this is one static shared value.
        /// </summary>
        public static ICTMalLgcyLibrary MalLgcyLibrary { get; set; } = new CTMalLgcyLibrary();

        /// <summary>
        /// Only the success code is named, but any other native code still survives the cast
        /// unchanged. A failure such as 5 arrives as (CTAUDENDPOINTRESULT)5, so it has to be tested
        /// by comparison with AUDENDPOINTRESULT_SUCCESS.
        /// </summary>
        public enum CTAUDENDPOINTRESULT : uint
        {
            AUDENDPOINTRESULT_SUCCESS = 0
        }

        /// <summary>
        /// CSCTRegisterMonitoringControlChangeCallback casts this to CTMalLgcyLibrary.CTPARTSUBTYPE
        /// by number, so subtype 3 becomes whichever member is 3 on that side.
        /// </summary>
        public enum CTPARTSUBTYPE
        {
            CT_SUBTYPE_VOLUME_LEVEL_CHANGE = 2,
            CT_SUBTYPE_MUTE_CHANGE = 3
        }

        public enum CTAUDENDPOINTDATAFLOW
        {
            AUDENDPOINTDATAFLOW_RENDER = 0,
            AUDENDPOINTDATAFLOW_CAPTURE = 1
        }

        public enum CTAUDENDPOINTROLE
        {
            AUDENDPOINTROLE_MULTIMEDIA = 1
        }

        /// <summary>
        /// Flags over uint: masks combine with |, and they are cast to uint for the stateMask
        /// parameter of GetDefaultAudioEndpoint.
        /// </summary>
        [Flags]
        public enum CTAUDENDPOINTSTATE : uint
        {
            AUDENDPOINTSTATE_ACTIVE = 1
        }

        /// <summary>
        /// Read from typeAudEndpoint; a native value without a member here, such as 1, keeps its
        /// number rather than failing.
        /// </summary>
        public enum CTAUDENDPOINTTYPE
        {
            AUDENDPOINTTYPE_REMOTE_NETWORKDEVICE = 0,
            AUDENDPOINTTYPE_LINEIN_JACK = 2,
            AUDENDPOINTTYPE_HEADPHONE = 3,
            AUDENDPOINTTYPE_MICROPHONE = 4
        }

        /// <summary>
        /// Sequential with the strings marshalled as wide-character pointers, so the field order
        /// must match the native struct. The interface takes this type by ref directly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CTAUDENDPOINT
        {
            public uint dwSize;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpwszID;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpwszDesc;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpwszAudioAdapterFriendlyName;
            public CTAUDENDPOINTDATAFLOW dataflowAudEndpoint;
            public CTAUDENDPOINTTYPE typeAudEndpoint;
        }

        /// <summary>
        /// Field for field the same as CTMalLgcyLibrary.CTHANDLECOLLECTION, yet a separate type, so
        /// the open and close methods copy it across instead of casting.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CTHANDLECOLLECTION
        {
            public uint dwCount;
            public IntPtr pHandleArray;
        }

        /// <summary>
        /// Same layout as CTMalLgcyLibrary.CTREGISTERVOLUMEPROC_DATA, which the native side fills.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CTREGISTERVOLUMEPROC_DATA
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpcwszAudEndpointID;
            public Guid guidEventContext;
            public float flMasterVolume;
            /// <summary>
            /// A bool in a sequential struct marshals by default as a 4-byte Win32 BOOL, so this
            /// field takes four bytes.
            /// </summary>
            public bool fMuted;
            public uint uiChannels;
            public IntPtr pflChannelVolumesArray;
        }

        /// <summary>
        /// The data arrives as a raw pointer, which a handler can read with Marshal.PtrToStructure
        /// into CTREGISTERVOLUMEPROC_DATA.
        /// </summary>
        public delegate CTAUDENDPOINTRESULT PFNCTREGISTERVOLUMEPROC(IntPtr pCTRegisterVolumeProcData, int lparamUserData);

        /// <summary>
        /// Same shape as the volume callback, except that the user data is an IntPtr.
        /// </summary>
        public delegate CTAUDENDPOINTRESULT PFNCTREGISTERCONTROLCHANGEPROC(IntPtr pCTRegisterControlChangeProcData, IntPtr lparamUserData);

        /// <summary>
        /// The native-typed delegate handed down lives as long as the caller's own, which callers
        /// keep in a field while it is registered.
        /// </summary>
        private static readonly ConditionalWeakTable<Delegate, Delegate> nativeProcs = new ConditionalWeakTable<Delegate, Delegate>();

        /// <summary>
        /// Null maps to null. Otherwise the wrapper calls the caller's delegate with the same
        /// pointer and user data and casts its result back by number, so registering one delegate
        /// twice hands down one wrapper.
        /// </summary>
        private static CTMalLgcyLibrary.PFNCTREGISTERVOLUMEPROC ToNative(PFNCTREGISTERVOLUMEPROC proc)
        {
            return proc == null ? null : (CTMalLgcyLibrary.PFNCTREGISTERVOLUMEPROC)nativeProcs.GetValue(proc, p => new CTMalLgcyLibrary.PFNCTREGISTERVOLUMEPROC((data, user) => (CTMalLgcyLibrary.CTAUDENDPOINTRESULT)proc(data, user)));
        }

        /// <summary>
        /// Shares nativeProcs with the volume overload. A key is one delegate instance of one
        /// delegate type, so the stored value is always the wrapper type this cast expects.
        /// </summary>
        internal static CTMalLgcyLibrary.PFNCTREGISTERCONTROLCHANGEPROC ToNative(PFNCTREGISTERCONTROLCHANGEPROC proc)
        {
            return proc == null ? null : (CTMalLgcyLibrary.PFNCTREGISTERCONTROLCHANGEPROC)nativeProcs.GetValue(proc, p => new CTMalLgcyLibrary.PFNCTREGISTERCONTROLCHANGEPROC((data, user) => (CTMalLgcyLibrary.CTAUDENDPOINTRESULT)proc(data, user)));
        }

        /// <summary>
        /// Getters pass the caller's ref variable straight through, so whatever the library leaves
        /// in level reaches the caller whether or not the call succeeded.
        /// </summary>
        public static CTAUDENDPOINTRESULT CSCTGetMasterVolume(string endpointId, bool scalar, ref float level)
        {
            return (CTAUDENDPOINTRESULT)MalLgcyLibrary.GetMasterVolume(endpointId, scalar, ref level);
        }

        /// <summary>
        /// eventContext is the caller's own variable, passed on by ref.
        /// </summary>
        public static CTAUDENDPOINTRESULT CSCTSetMasterVolume(string endpointId, bool scalar, float level, ref Guid eventContext)
        {
            return (CTAUDENDPOINTRESULT)MalLgcyLibrary.SetMasterVolume(endpointId, scalar, level, ref eventContext);
        }

        public static CTAUDENDPOINTRESULT CSCTGetMute(string endpointId, ref bool mute)
        {
            return (CTAUDENDPOINTRESULT)MalLgcyLibrary.GetMute(endpointId, ref mute);
        }

        public static CTAUDENDPOINTRESULT CSCTSetMute(string endpointId, bool mute, ref Guid eventContext)
        {
            return (CTAUDENDPOINTRESULT)MalLgcyLibrary.SetMute(endpointId, mute, ref eventContext);
        }

        public static CTAUDENDPOINTRESULT CSCTGetChannelCount(string endpointId, ref int channelCount)
        {
            return (CTAUDENDPOINTRESULT)MalLgcyLibrary.GetChannelCount(endpointId, ref channelCount);
        }

        /// <summary>
        /// The library receives the wrapper from ToNative, and handleCallback is the variable it
        /// fills for CSCTUnregisterVolumeCallback.
        /// </summary>
        public static CTAUDENDPOINTRESULT CSCTRegisterVolumeCallback(string endpointId, PFNCTREGISTERVOLUMEPROC proc, int userData, ref IntPtr handleCallback)
        {
            return (CTAUDENDPOINTRESULT)MalLgcyLibrary.RegisterVolumeCallback(endpointId, ToNative(proc), userData, ref handleCallback);
        }

        /// <summary>
        /// Only the handle is passed; the nativeProcs entry for the delegate stays until that
        /// delegate is collected.
        /// </summary>
        public static CTAUDENDPOINTRESULT CSCTUnregisterVolumeCallback(IntPtr handleCallback)
        {
            return (CTAUDENDPOINTRESULT)MalLgcyLibrary.UnregisterVolumeCallback(handleCallback);
        }

        /// <summary>
        /// Example: a caller passing dwCount 0 and a zero pointer gets back whatever count and
        /// pointer the library wrote into the copy. Both fields are copied back even when the
        /// result is a failure.
        /// </summary>
        public static CTAUDENDPOINTRESULT CSCTOpenMonitoringControl(string endpointId, uint flags, ref CTHANDLECOLLECTION collection)
        {
            var handles = new CTMalLgcyLibrary.CTHANDLECOLLECTION { dwCount = collection.dwCount, pHandleArray = collection.pHandleArray };
            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = MalLgcyLibrary.OpenMonitoringControl(endpointId, flags, ref handles);
            collection.dwCount = handles.dwCount;
            collection.pHandleArray = handles.pHandleArray;
            return (CTAUDENDPOINTRESULT)result;
        }

        /// <summary>
        /// Uses the same copy-in, call, copy-out steps as opening, so any values the library
        /// changes in the collection while closing show up in the caller's struct.
        /// </summary>
        public static CTAUDENDPOINTRESULT CSCTCloseMonitoringControl(ref CTHANDLECOLLECTION collection)
        {
            var handles = new CTMalLgcyLibrary.CTHANDLECOLLECTION { dwCount = collection.dwCount, pHandleArray = collection.pHandleArray };
            CTMalLgcyLibrary.CTAUDENDPOINTRESULT result = MalLgcyLibrary.CloseMonitoringControl(ref handles);
            collection.dwCount = handles.dwCount;
            collection.pHandleArray = handles.pHandleArray;
            return (CTAUDENDPOINTRESULT)result;
        }

        public static CTAUDENDPOINTRESULT CSCTGetNameOfConnectorOfMonitoringControl(IntPtr handle, ref string name)
        {
            return (CTAUDENDPOINTRESULT)MalLgcyLibrary.GetNameOfConnectorOfMonitoringControl(handle, ref name);
        }

        public static CTAUDENDPOINTRESULT CSCTGetHighestVolumeLevelOfMonitoringControl(IntPtr handle, bool scalar, ref float level)
        {
            return (CTAUDENDPOINTRESULT)MalLgcyLibrary.GetHighestVolumeLevelOfMonitoringControl(handle, scalar, ref level);
        }

        public static CTAUDENDPOINTRESULT CSCTSetVolumeLevelUniformOfMonitoringControl(IntPtr handle, bool scalar, float level, ref Guid eventContext)
        {
            return (CTAUDENDPOINTRESULT)MalLgcyLibrary.SetVolumeLevelUniformOfMonitoringControl(handle, scalar, level, ref eventContext);
        }

        /// <summary>
        /// The count is a uint here but an int in CSCTGetChannelCount.
        /// </summary>
        public static CTAUDENDPOINTRESULT CSCTGetVolumeChannelCountOfMonitoringControl(IntPtr handle, ref uint channelCount)
        {
            return (CTAUDENDPOINTRESULT)MalLgcyLibrary.GetVolumeChannelCountOfMonitoringControl(handle, ref channelCount);
        }

        public static CTAUDENDPOINTRESULT CSCTGetMuteOfMonitoringControl(IntPtr handle, ref bool mute)
        {
            return (CTAUDENDPOINTRESULT)MalLgcyLibrary.GetMuteOfMonitoringControl(handle, ref mute);
        }

        public static CTAUDENDPOINTRESULT CSCTSetMuteOfMonitoringControl(IntPtr handle, bool mute, ref Guid eventContext)
        {
            return (CTAUDENDPOINTRESULT)MalLgcyLibrary.SetMuteOfMonitoringControl(handle, mute, ref eventContext);
        }

        /// <summary>
        /// The subtype is converted by numeric cast, and userData goes down unchanged as an IntPtr.
        /// </summary>
        public static CTAUDENDPOINTRESULT CSCTRegisterMonitoringControlChangeCallback(IntPtr handle, CTPARTSUBTYPE subtypePart, PFNCTREGISTERCONTROLCHANGEPROC proc, IntPtr userData, ref IntPtr handleCallback)
        {
            return (CTAUDENDPOINTRESULT)MalLgcyLibrary.RegisterMonitoringControlChangeCallback(handle, (CTMalLgcyLibrary.CTPARTSUBTYPE)subtypePart, ToNative(proc), userData, ref handleCallback);
        }

        public static CTAUDENDPOINTRESULT CSCTUnregisterMonitoringControlChangeCallback(IntPtr handleCallback)
        {
            return (CTAUDENDPOINTRESULT)MalLgcyLibrary.UnregisterMonitoringControlChangeCallback(handleCallback);
        }

        /// <summary>
        /// Forwards to GetAudioEndpointInfo. The struct is passed by ref with no copy because the
        /// interface uses this class's CTAUDENDPOINT type.
        /// </summary>
        public static CTAUDENDPOINTRESULT CSCTGetAudioEndpointInfoEx(string endpointId, uint flags, ref CTAUDENDPOINT endpoint)
        {
            return (CTAUDENDPOINTRESULT)MalLgcyLibrary.GetAudioEndpointInfo(endpointId, flags, ref endpoint);
        }

        /// <summary>
        /// Takes the struct filled by CSCTGetAudioEndpointInfoEx, by ref, as the library expects.
        /// </summary>
        public static CTAUDENDPOINTRESULT CSCTReleaseAudioEndpoint(ref CTAUDENDPOINT endpoint)
        {
            return (CTAUDENDPOINTRESULT)MalLgcyLibrary.ReleaseAudioEndpoint(ref endpoint);
        }
    }
}
