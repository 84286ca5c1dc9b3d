/*
 * Declares the native legacy mixer library's functions, result codes, structures and callback
 * types, and exposes each function through a public instance method that forwards its arguments,
 * so callers can depend on ICTMalLgcyLibrary. Endpoint-level calls take an endpoint id string.
 * Monitoring-control and KS-node calls take a handle obtained from an Open or Register call, which
 * is later given to the matching Close or Unregister. Setters carry an event context Guid by
 * reference, and callbacks receive a pointer to one of the data structures declared here. No
 * method checks or translates the result it returns.
 */
using System;
using System.Runtime.InteropServices;

namespace Talrerio.Platform.Mixer.Library
{
    /// <summary>
    /// Thin wrapper over the native legacy mixer library; results are passed back unchanged.
    /// Levels are scalars from 0 to 1, names come back as BSTRs the marshaller frees.
    /// </summary>
    public class CTMalLgcyLibrary : ICTMalLgcyLibrary
    {
        /// <summary>
        /// Loaded at the first call to any import below, so a missing or unloadable library shows
        /// up then as DllNotFoundException, not when the class is created.
        /// </summary>
        private const string MalLgcyBinary = "Platform\\MalLgcy.dll";

        /// <summary>
        /// Success is 0, and callers such as CTAudioLibrary treat any other value as failure.
        /// </summary>
        public enum CTAUDENDPOINTRESULT
        {
            CTAUDENDPOINTRESULT_Success = 0,
            CTAUDENDPOINTRESULT_Fail = 1,
            CTAUDENDPOINTRESULT_InvalidParameter = 2,
            CTAUDENDPOINTRESULT_NotFound = 3
        }

        /// <summary>
        /// Names which control a change notification concerns; passed to
        /// RegisterMonitoringControlChangeCallback and reported back in
        /// CTREGISTERCONTROLCHANGEPROC_DATA.subtypePart.
        /// </summary>
        public enum CTPARTSUBTYPE
        {
            CTPARTSUBTYPE_VolumeOfAudioEndpoint = 0,
            CTPARTSUBTYPE_AutoGainControlOfAudioEndpoint = 1,
            CTPARTSUBTYPE_MonitoringVolume = 2,
            CTPARTSUBTYPE_MonitoringMute = 3
        }

        /// <summary>
        /// Filled by OpenMonitoringControl with dwCount and an unmanaged array at pHandleArray, and
        /// given back by reference to CloseMonitoringControl; the handles it lists are what the
        /// monitoring-control methods take.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CTHANDLECOLLECTION
        {
            public uint dwCount;
            public IntPtr pHandleArray;
        }

        /// <summary>
        /// Read from the pointer that a PFNCTREGISTERVOLUMEPROC receives, so field order and types
        /// must match the native layout. fMuted marshals as a 4-byte Win32 BOOL, as bool fields do
        /// by default. pflChannelVolumesArray is a native pointer, and its uiChannels floats must
        /// be copied out with Marshal.Copy to be used as an array.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CTREGISTERVOLUMEPROC_DATA
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpcwszAudEndpointID;
            /// <summary>
            /// Context Guid of the change; a handler can compare it with the Guid passed to the
            /// setters, such as CTAudioLibrary's CTAppGUID.
            /// </summary>
            public Guid guidEventContext;
            public float flMasterVolume;
            public bool fMuted;
            public uint uiChannels;
            public IntPtr pflChannelVolumesArray;
        }

        /// <summary>
        /// Read from the pointer that a PFNCTREGISTERCONTROLCHANGEPROC receives; subtypePart tells
        /// which part of the control changed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CTREGISTERCONTROLCHANGEPROC_DATA
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpcwszAudEndpointID;
            public CTPARTSUBTYPE subtypePart;
            public Guid guidEventContext;
        }

        /// <summary>
        /// Cdecl to match the native side. The delegate instance given at registration must stay
        /// referenced from managed code until the matching Unregister or Close, because the garbage
        /// collector does not see the native copy of the function pointer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate CTAUDENDPOINTRESULT PFNCTREGISTERVOLUMEPROC(IntPtr pCTRegisterVolumeProcData, int lparamUserData);

        /// <summary>
        /// Same shape as PFNCTREGISTERVOLUMEPROC, except that its user data is pointer-sized here
        /// and 32-bit there.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate CTAUDENDPOINTRESULT PFNCTREGISTERCONTROLCHANGEPROC(IntPtr pCTRegisterControlChangeProcData, IntPtr lparamUserData);

        /// <summary>
        /// The extern name must equal the native export because no EntryPoint is given; bool
        /// parameters marshal as 4-byte BOOL, and the id as a UTF-16 pointer that is valid only
        /// during the call.
        /// </summary>
        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTGetMasterVolume([MarshalAs(UnmanagedType.LPWStr)] string endpointId, bool scalar, ref float level);

        /// <summary>
        /// Outputs such as level are written only by the native side, so read them only after
        /// Success.
        /// </summary>
        public CTAUDENDPOINTRESULT GetMasterVolume(string endpointId, bool scalar, ref float level)
        {
            return CSCTGetMasterVolume(endpointId, scalar, ref level);
        }

        /// <summary>
        /// Like every setter here, takes the event context Guid by reference; CTAudioLibrary passes
        /// its CTAppGUID with its own changes.
        /// </summary>
        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTSetMasterVolume([MarshalAs(UnmanagedType.LPWStr)] string endpointId, bool scalar, float level, ref Guid eventContext);

        public CTAUDENDPOINTRESULT SetMasterVolume(string endpointId, bool scalar, float level, ref Guid eventContext)
        {
            return CSCTSetMasterVolume(endpointId, scalar, level, ref eventContext);
        }

        /// <summary>
        /// mute is marshalled as a 4-byte BOOL in both directions.
        /// </summary>
        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTGetMute([MarshalAs(UnmanagedType.LPWStr)] string endpointId, ref bool mute);

        public CTAUDENDPOINTRESULT GetMute(string endpointId, ref bool mute)
        {
            return CSCTGetMute(endpointId, ref mute);
        }

        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTSetMute([MarshalAs(UnmanagedType.LPWStr)] string endpointId, bool mute, ref Guid eventContext);

        public CTAUDENDPOINTRESULT SetMute(string endpointId, bool mute, ref Guid eventContext)
        {
            return CSCTSetMute(endpointId, mute, ref eventContext);
        }

        /// <summary>
        /// channelCount is an int here, while the monitoring-control count is a uint; the
        /// per-channel calls below take uint channel indexes.
        /// </summary>
        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTGetChannelCount([MarshalAs(UnmanagedType.LPWStr)] string endpointId, ref int channelCount);

        public CTAUDENDPOINTRESULT GetChannelCount(string endpointId, ref int channelCount)
        {
            return CSCTGetChannelCount(endpointId, ref channelCount);
        }

        /// <summary>
        /// Parameter order is scalar, then channel; the monitoring-control getter takes channel
        /// before scalar.
        /// </summary>
        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTGetChannelVolumeLevelOfAudioEndpoint([MarshalAs(UnmanagedType.LPWStr)] string endpointId, bool scalar, uint channel, ref float level);

        public CTAUDENDPOINTRESULT GetChannelVolume(string endpointId, bool scalar, uint channel, ref float level)
        {
            return CSCTGetChannelVolumeLevelOfAudioEndpoint(endpointId, scalar, channel, ref level);
        }

        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTSetChannelVolumeLevelOfAudioEndpoint([MarshalAs(UnmanagedType.LPWStr)] string endpointId, bool scalar, uint channel, float level, ref Guid eventContext);

        public CTAUDENDPOINTRESULT SetChannelVolume(string endpointId, bool scalar, uint channel, float level, ref Guid eventContext)
        {
            return CSCTSetChannelVolumeLevelOfAudioEndpoint(endpointId, scalar, channel, level, ref eventContext);
        }

        /// <summary>
        /// On Success, handleCallback holds the registration handle that UnregisterVolumeCallback
        /// takes, and proc must stay referenced until that call.
        /// </summary>
        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTRegisterVolumeCallback([MarshalAs(UnmanagedType.LPWStr)] string endpointId, PFNCTREGISTERVOLUMEPROC proc, int userData, ref IntPtr handleCallback);

        public CTAUDENDPOINTRESULT RegisterVolumeCallback(string endpointId, PFNCTREGISTERVOLUMEPROC proc, int userData, ref IntPtr handleCallback)
        {
            return CSCTRegisterVolumeCallback(endpointId, proc, userData, ref handleCallback);
        }

        /// <summary>
        /// The delegate given at registration may be released only after this returns.
        /// </summary>
        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTUnregisterVolumeCallback(IntPtr handleCallback);

        public CTAUDENDPOINTRESULT UnregisterVolumeCallback(IntPtr handleCallback)
        {
            return CSCTUnregisterVolumeCallback(handleCallback);
        }

        /// <summary>
        /// flags is forwarded unchanged, and collection is filled on return.
        /// </summary>
        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTOpenMonitoringControl([MarshalAs(UnmanagedType.LPWStr)] string endpointId, uint flags, ref CTHANDLECOLLECTION collection);

        public CTAUDENDPOINTRESULT OpenMonitoringControl(string endpointId, uint flags, ref CTHANDLECOLLECTION collection)
        {
            return CSCTOpenMonitoringControl(endpointId, flags, ref collection);
        }

        /// <summary>
        /// Takes by reference the same struct that OpenMonitoringControl filled.
        /// </summary>
        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTCloseMonitoringControl(ref CTHANDLECOLLECTION collection);

        public CTAUDENDPOINTRESULT CloseMonitoringControl(ref CTHANDLECOLLECTION collection)
        {
            return CSCTCloseMonitoringControl(ref collection);
        }

        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTGetHighestVolumeLevelOfMonitoringControl(IntPtr handle, bool scalar, ref float level);

        public CTAUDENDPOINTRESULT GetHighestVolumeLevelOfMonitoringControl(IntPtr handle, bool scalar, ref float level)
        {
            return CSCTGetHighestVolumeLevelOfMonitoringControl(handle, scalar, ref level);
        }

        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTSetVolumeLevelUniformOfMonitoringControl(IntPtr handle, bool scalar, float level, ref Guid eventContext);

        public CTAUDENDPOINTRESULT SetVolumeLevelUniformOfMonitoringControl(IntPtr handle, bool scalar, float level, ref Guid eventContext)
        {
            return CSCTSetVolumeLevelUniformOfMonitoringControl(handle, scalar, level, ref eventContext);
        }

        /// <summary>
        /// Channel count of one monitoring control, returned as a uint.
        /// </summary>
        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTGetVolumeChannelCountOfMonitoringControl(IntPtr handle, ref uint channelCount);

        public CTAUDENDPOINTRESULT GetVolumeChannelCountOfMonitoringControl(IntPtr handle, ref uint channelCount)
        {
            return CSCTGetVolumeChannelCountOfMonitoringControl(handle, ref channelCount);
        }

        /// <summary>
        /// Parameter order is handle, channel, scalar, unlike the endpoint-level GetChannelVolume,
        /// which takes scalar before channel.
        /// </summary>
        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTGetVolumeLevelOfMonitoringControl(IntPtr handle, uint channel, bool scalar, ref float level);

        public CTAUDENDPOINTRESULT GetVolumeLevelOfMonitoringControl(IntPtr handle, uint channel, bool scalar, ref float level)
        {
            return CSCTGetVolumeLevelOfMonitoringControl(handle, channel, scalar, ref level);
        }

        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTSetVolumeLevelOfMonitoringControl(IntPtr handle, uint channel, bool scalar, float level, ref Guid eventContext);

        public CTAUDENDPOINTRESULT SetVolumeLevelOfMonitoringControl(IntPtr handle, uint channel, bool scalar, float level, ref Guid eventContext)
        {
            return CSCTSetVolumeLevelOfMonitoringControl(handle, channel, scalar, level, ref eventContext);
        }

        /// <summary>
        /// Mute of a monitoring control, with the same BOOL marshalling as the endpoint mute.
        /// </summary>
        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTGetMuteOfMonitoringControl(IntPtr handle, ref bool mute);

        public CTAUDENDPOINTRESULT GetMuteOfMonitoringControl(IntPtr handle, ref bool mute)
        {
            return CSCTGetMuteOfMonitoringControl(handle, ref mute);
        }

        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTSetMuteOfMonitoringControl(IntPtr handle, bool mute, ref Guid eventContext);

        public CTAUDENDPOINTRESULT SetMuteOfMonitoringControl(IntPtr handle, bool mute, ref Guid eventContext)
        {
            return CSCTSetMuteOfMonitoringControl(handle, mute, ref eventContext);
        }

        /// <summary>
        /// The value of name on entry is also sent in as a BSTR, and the native result replaces it.
        /// </summary>
        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTGetNameOfVolumeMonitoringControl(IntPtr handle, [MarshalAs(UnmanagedType.BStr)] ref string name);

        public CTAUDENDPOINTRESULT GetNameOfVolumeMonitoringControl(IntPtr handle, ref string name)
        {
            return CSCTGetNameOfVolumeMonitoringControl(handle, ref name);
        }

        /// <summary>
        /// Same BSTR pattern as GetNameOfVolumeMonitoringControl.
        /// </summary>
        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTGetNameOfMuteMonitoringControl(IntPtr handle, [MarshalAs(UnmanagedType.BStr)] ref string name);

        public CTAUDENDPOINTRESULT GetNameOfMuteMonitoringControl(IntPtr handle, ref string name)
        {
            return CSCTGetNameOfMuteMonitoringControl(handle, ref name);
        }

        /// <summary>
        /// Same BSTR pattern as GetNameOfVolumeMonitoringControl.
        /// </summary>
        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTGetNameOfConnectorOfMonitoringControl(IntPtr handle, [MarshalAs(UnmanagedType.BStr)] ref string name);

        public CTAUDENDPOINTRESULT GetNameOfConnectorOfMonitoringControl(IntPtr handle, ref string name)
        {
            return CSCTGetNameOfConnectorOfMonitoringControl(handle, ref name);
        }

        /// <summary>
        /// Registers proc for the part of the monitoring control chosen by subtypePart;
        /// handleCallback receives the handle that UnregisterMonitoringControlChangeCallback takes.
        /// </summary>
        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTRegisterMonitoringControlChangeCallback(IntPtr handle, CTPARTSUBTYPE subtypePart, PFNCTREGISTERCONTROLCHANGEPROC proc, IntPtr userData, ref IntPtr handleCallback);

        public CTAUDENDPOINTRESULT RegisterMonitoringControlChangeCallback(IntPtr handle, CTPARTSUBTYPE subtypePart, PFNCTREGISTERCONTROLCHANGEPROC proc, IntPtr userData, ref IntPtr handleCallback)
        {
            return CSCTRegisterMonitoringControlChangeCallback(handle, subtypePart, proc, userData, ref handleCallback);
        }

        /// <summary>
        /// proc must stay referenced until this returns.
        /// </summary>
        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTUnregisterMonitoringControlChangeCallback(IntPtr handleCallback);

        public CTAUDENDPOINTRESULT UnregisterMonitoringControlChangeCallback(IntPtr handleCallback)
        {
            return CSCTUnregisterMonitoringControlChangeCallback(handleCallback);
        }

        /// <summary>
        /// Opens a KS volume node of the endpoint and registers proc in the same call; index is
        /// forwarded as given, and CTAudioLibrary passes 1 for its mic boost control. The returned
        /// handle feeds the level calls and CloseKsNodeTypeVolumeOfAudioEndpoint.
        /// </summary>
        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTOpenKsNodeTypeVolumeOfAudioEndpoint([MarshalAs(UnmanagedType.LPWStr)] string endpointId, uint index, PFNCTREGISTERCONTROLCHANGEPROC proc, int userData, ref IntPtr handle);

        public CTAUDENDPOINTRESULT OpenKsNodeTypeVolumeOfAudioEndpoint(string endpointId, uint index, PFNCTREGISTERCONTROLCHANGEPROC proc, int userData, ref IntPtr handle)
        {
            return CSCTOpenKsNodeTypeVolumeOfAudioEndpoint(endpointId, index, proc, userData, ref handle);
        }

        /// <summary>
        /// Also ends the callback registered by the open, so proc must stay referenced until this
        /// returns.
        /// </summary>
        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTCloseKsNodeTypeVolumeOfAudioEndpoint(IntPtr handle);

        public CTAUDENDPOINTRESULT CloseKsNodeTypeVolumeOfAudioEndpoint(IntPtr handle)
        {
            return CSCTCloseKsNodeTypeVolumeOfAudioEndpoint(handle);
        }

        /// <summary>
        /// minimum, maximum and step are written together by the native call.
        /// </summary>
        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTGetLevelRangeOfKsNodeTypeVolumeOfAudioEndpoint(IntPtr handle, ref float minimum, ref float maximum, ref float step);

        public CTAUDENDPOINTRESULT GetLevelRangeOfKsNodeTypeVolumeOfAudioEndpoint(IntPtr handle, ref float minimum, ref float maximum, ref float step)
        {
            return CSCTGetLevelRangeOfKsNodeTypeVolumeOfAudioEndpoint(handle, ref minimum, ref maximum, ref step);
        }

        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTGetLevelOfKsNodeTypeVolumeOfAudioEndpoint(IntPtr handle, bool scalar, ref float level);

        public CTAUDENDPOINTRESULT GetLevelOfKsNodeTypeVolumeOfAudioEndpoint(IntPtr handle, bool scalar, ref float level)
        {
            return CSCTGetLevelOfKsNodeTypeVolumeOfAudioEndpoint(handle, scalar, ref level);
        }

        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTSetLevelOfKsNodeTypeVolumeOfAudioEndpoint(IntPtr handle, bool scalar, float level, ref Guid eventContext);

        public CTAUDENDPOINTRESULT SetLevelOfKsNodeTypeVolumeOfAudioEndpoint(IntPtr handle, bool scalar, float level, ref Guid eventContext)
        {
            return CSCTSetLevelOfKsNodeTypeVolumeOfAudioEndpoint(handle, scalar, level, ref eventContext);
        }

        /// <summary>
        /// Same pattern as the volume node: open and register in one call with index forwarded as
        /// given (CTAudioLibrary passes 0 for AGC), then close with
        /// CloseKsNodeTypeAutoGainControlOfAudioEndpoint.
        /// </summary>
        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTOpenKsNodeTypeAutoGainControlOfAudioEndpoint([MarshalAs(UnmanagedType.LPWStr)] string endpointId, uint index, PFNCTREGISTERCONTROLCHANGEPROC proc, int userData, ref IntPtr handle);

        public CTAUDENDPOINTRESULT OpenKsNodeTypeAutoGainControlOfAudioEndpoint(string endpointId, uint index, PFNCTREGISTERCONTROLCHANGEPROC proc, int userData, ref IntPtr handle)
        {
            return CSCTOpenKsNodeTypeAutoGainControlOfAudioEndpoint(endpointId, index, proc, userData, ref handle);
        }

        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTCloseKsNodeTypeAutoGainControlOfAudioEndpoint(IntPtr handle);

        public CTAUDENDPOINTRESULT CloseKsNodeTypeAutoGainControlOfAudioEndpoint(IntPtr handle)
        {
            return CSCTCloseKsNodeTypeAutoGainControlOfAudioEndpoint(handle);
        }

        /// <summary>
        /// agc is read through a reference as a 4-byte BOOL.
        /// </summary>
        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTGetStateOfKsNodeTypeAutoGainControlOfAudioEndpoint(IntPtr handle, ref bool agc);

        public CTAUDENDPOINTRESULT GetStateOfKsNodeTypeAutoGainControlOfAudioEndpoint(IntPtr handle, ref bool agc)
        {
            return CSCTGetStateOfKsNodeTypeAutoGainControlOfAudioEndpoint(handle, ref agc);
        }

        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTSetStateOfKsNodeTypeAutoGainControlOfAudioEndpoint(IntPtr handle, bool agc, ref Guid eventContext);

        public CTAUDENDPOINTRESULT SetStateOfKsNodeTypeAutoGainControlOfAudioEndpoint(IntPtr handle, bool agc, ref Guid eventContext)
        {
            return CSCTSetStateOfKsNodeTypeAutoGainControlOfAudioEndpoint(handle, agc, ref eventContext);
        }

        /// <summary>
        /// The managed name GetAudioEndpointInfo forwards to the Ex export; endpoint is a
        /// caller-owned struct passed by reference.
        /// </summary>
        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTGetAudioEndpointInfoEx([MarshalAs(UnmanagedType.LPWStr)] string endpointId, uint flags, ref MalcolmLegacy.CTAUDENDPOINT endpoint);

        public CTAUDENDPOINTRESULT GetAudioEndpointInfo(string endpointId, uint flags, ref MalcolmLegacy.CTAUDENDPOINT endpoint)
        {
            return CSCTGetAudioEndpointInfoEx(endpointId, flags, ref endpoint);
        }

        /// <summary>
        /// PlaybackEndpointID sets endpoint.dwSize to Marshal.SizeOf(endpoint) before this call and
        /// releases the struct afterwards.
        /// </summary>
        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTGetDefaultAudioEndpointEx(MalcolmLegacy.CTAUDENDPOINTDATAFLOW dataflow, MalcolmLegacy.CTAUDENDPOINTROLE role, uint stateMask, ref MalcolmLegacy.CTAUDENDPOINT endpoint);

        public CTAUDENDPOINTRESULT GetDefaultAudioEndpoint(MalcolmLegacy.CTAUDENDPOINTDATAFLOW dataflow, MalcolmLegacy.CTAUDENDPOINTROLE role, uint stateMask, ref MalcolmLegacy.CTAUDENDPOINT endpoint)
        {
            return CSCTGetDefaultAudioEndpointEx(dataflow, role, stateMask, ref endpoint);
        }

        /// <summary>
        /// PlaybackEndpointID copies lpwszID into a managed string before calling this, so it reads
        /// the id only before release.
        /// </summary>
        [DllImport(MalLgcyBinary, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CTAUDENDPOINTRESULT CSCTReleaseAudioEndpoint(ref MalcolmLegacy.CTAUDENDPOINT endpoint);

        public CTAUDENDPOINTRESULT ReleaseAudioEndpoint(ref MalcolmLegacy.CTAUDENDPOINT endpoint)
        {
            return CSCTReleaseAudioEndpoint(ref endpoint);
        }
    }
}
