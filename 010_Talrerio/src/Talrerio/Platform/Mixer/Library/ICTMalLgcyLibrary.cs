/*
 * Declares the native mixer calls that MalcolmLegacy's static methods forward to, so the
 * MalcolmLegacy.MalLgcyLibrary property can hold either the CTMalLgcyLibrary wrapper or another
 * implementation. Each call names its target either by an endpoint id string or by an IntPtr
 * handle. Open and Register calls hand a handle back through a ref parameter, and the matching
 * Close or Unregister call takes that handle. Every output travels through a ref parameter while
 * the return value carries only the result code, so a caller reads the ref values after checking
 * that code.
 */
using System;

namespace Talrerio.Platform.Mixer.Library
{
    /// <summary>
    /// Calls into the native legacy mixer library; every call returns the native result code.
    /// </summary>
    public interface ICTMalLgcyLibrary
    {
        /// <summary>
        /// The scalar flag is handed down unchanged; the same flag appears on each level getter and
        /// setter here, while GetLevelRangeOfKsNodeTypeVolumeOfAudioEndpoint takes none.
        /// </summary>
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT GetMasterVolume(string endpointId, bool scalar, ref float level);
        /// <summary>
        /// eventContext is passed by ref on each setter, so a value the library writes into it
        /// reaches the caller through MalcolmLegacy, which passes the caller's own variable on.
        /// </summary>
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT SetMasterVolume(string endpointId, bool scalar, float level, ref Guid eventContext);
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT GetMute(string endpointId, ref bool mute);
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT SetMute(string endpointId, bool mute, ref Guid eventContext);
        /// <summary>
        /// The endpoint channel count is an int, while GetVolumeChannelCountOfMonitoringControl
        /// returns a uint and channel indexes are uint.
        /// </summary>
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT GetChannelCount(string endpointId, ref int channelCount);
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT GetChannelVolume(string endpointId, bool scalar, uint channel, ref float level);
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT SetChannelVolume(string endpointId, bool scalar, uint channel, float level, ref Guid eventContext);
        /// <summary>
        /// The delegate type is CTMalLgcyLibrary's own, so MalcolmLegacy converts its caller's
        /// delegate before calling. The handle written to handleCallback is what
        /// UnregisterVolumeCallback takes, and userData here is an int.
        /// </summary>
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT RegisterVolumeCallback(string endpointId, CTMalLgcyLibrary.PFNCTREGISTERVOLUMEPROC proc, int userData, ref IntPtr handleCallback);
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT UnregisterVolumeCallback(IntPtr handleCallback);
        /// <summary>
        /// The collection is exchanged by ref as CTMalLgcyLibrary.CTHANDLECOLLECTION, a type
        /// distinct from MalcolmLegacy's, which is why MalcolmLegacy copies its fields in and out
        /// around this call and around CloseMonitoringControl.
        /// </summary>
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT OpenMonitoringControl(string endpointId, uint flags, ref CTMalLgcyLibrary.CTHANDLECOLLECTION collection);
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT CloseMonitoringControl(ref CTMalLgcyLibrary.CTHANDLECOLLECTION collection);
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT GetHighestVolumeLevelOfMonitoringControl(IntPtr handle, bool scalar, ref float level);
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT SetVolumeLevelUniformOfMonitoringControl(IntPtr handle, bool scalar, float level, ref Guid eventContext);
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT GetVolumeChannelCountOfMonitoringControl(IntPtr handle, ref uint channelCount);
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT GetVolumeLevelOfMonitoringControl(IntPtr handle, uint channel, bool scalar, ref float level);
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT SetVolumeLevelOfMonitoringControl(IntPtr handle, uint channel, bool scalar, float level, ref Guid eventContext);
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT GetMuteOfMonitoringControl(IntPtr handle, ref bool mute);
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT SetMuteOfMonitoringControl(IntPtr handle, bool mute, ref Guid eventContext);
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT GetNameOfVolumeMonitoringControl(IntPtr handle, ref string name);
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT GetNameOfMuteMonitoringControl(IntPtr handle, ref string name);
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT GetNameOfConnectorOfMonitoringControl(IntPtr handle, ref string name);
        /// <summary>
        /// userData is an IntPtr here, unlike the int taken by RegisterVolumeCallback and by the
        /// KsNode open calls.
        /// </summary>
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT RegisterMonitoringControlChangeCallback(IntPtr handle, CTMalLgcyLibrary.CTPARTSUBTYPE subtypePart, CTMalLgcyLibrary.PFNCTREGISTERCONTROLCHANGEPROC proc, IntPtr userData, ref IntPtr handleCallback);
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT UnregisterMonitoringControlChangeCallback(IntPtr handleCallback);
        /// <summary>
        /// The change callback is given at open time instead of through a separate Register call,
        /// and the returned handle is the one that the Close, range and level calls for this node
        /// take.
        /// </summary>
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT OpenKsNodeTypeVolumeOfAudioEndpoint(string endpointId, uint index, CTMalLgcyLibrary.PFNCTREGISTERCONTROLCHANGEPROC proc, int userData, ref IntPtr handle);
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT CloseKsNodeTypeVolumeOfAudioEndpoint(IntPtr handle);
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT GetLevelRangeOfKsNodeTypeVolumeOfAudioEndpoint(IntPtr handle, ref float minimum, ref float maximum, ref float step);
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT GetLevelOfKsNodeTypeVolumeOfAudioEndpoint(IntPtr handle, bool scalar, ref float level);
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT SetLevelOfKsNodeTypeVolumeOfAudioEndpoint(IntPtr handle, bool scalar, float level, ref Guid eventContext);
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT OpenKsNodeTypeAutoGainControlOfAudioEndpoint(string endpointId, uint index, CTMalLgcyLibrary.PFNCTREGISTERCONTROLCHANGEPROC proc, int userData, ref IntPtr handle);
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT CloseKsNodeTypeAutoGainControlOfAudioEndpoint(IntPtr handle);
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT GetStateOfKsNodeTypeAutoGainControlOfAudioEndpoint(IntPtr handle, ref bool agc);
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT SetStateOfKsNodeTypeAutoGainControlOfAudioEndpoint(IntPtr handle, bool agc, ref Guid eventContext);
        /// <summary>
        /// These three take MalcolmLegacy's CTAUDENDPOINT and endpoint enums directly, so endpoint
        /// data needs no conversion, unlike result codes, subtypes and handle collections.
        /// </summary>
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT GetAudioEndpointInfo(string endpointId, uint flags, ref MalcolmLegacy.CTAUDENDPOINT endpoint);
        /// <summary>
        /// stateMask is a plain uint, so CTAUDENDPOINTSTATE flags are cast to uint to pass them.
        /// </summary>
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT GetDefaultAudioEndpoint(MalcolmLegacy.CTAUDENDPOINTDATAFLOW dataflow, MalcolmLegacy.CTAUDENDPOINTROLE role, uint stateMask, ref MalcolmLegacy.CTAUDENDPOINT endpoint);
        CTMalLgcyLibrary.CTAUDENDPOINTRESULT ReleaseAudioEndpoint(ref MalcolmLegacy.CTAUDENDPOINT endpoint);
    }
}
