using System;
using System.Runtime.InteropServices;

using Talrerio.Platform.Mixer.Library;

namespace Talrerio.Platform.Mixer
{
    /// <summary>
    /// Raised with a volume change of an endpoint and its channel levels copied out of native memory.
    /// </summary>
    public delegate void AudioLibAVolumeCallbackHandle(MalcolmLegacy.CTREGISTERVOLUMEPROC_DATA volumeProcData, float[] channelVolumes);

    /// <summary>
    /// What the mixer page shares over the legacy mixer library: the event context of this
    /// application's changes, the current playback endpoint and the mic boost / AGC probes.
    /// </summary>
    public class CTAudioLibrary
    {
        /// <summary>
        /// Passed by reference with every change this application makes.
        /// </summary>
        public Guid CTAppGUID = Guid.NewGuid();

        /// <summary>
        /// The default multimedia playback endpoint, or null when there is none.
        /// </summary>
        public string PlaybackEndpointID
        {
            get
            {
                MalcolmLegacy.CTAUDENDPOINT endpoint = new MalcolmLegacy.CTAUDENDPOINT();
                endpoint.dwSize = (uint)Marshal.SizeOf(endpoint);
                if (MalcolmLegacy.MalLgcyLibrary.GetDefaultAudioEndpoint(MalcolmLegacy.CTAUDENDPOINTDATAFLOW.AUDENDPOINTDATAFLOW_RENDER, MalcolmLegacy.CTAUDENDPOINTROLE.AUDENDPOINTROLE_MULTIMEDIA,
                    (uint)MalcolmLegacy.CTAUDENDPOINTSTATE.AUDENDPOINTSTATE_ACTIVE, ref endpoint) != CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success)
                {
                    return null;
                }

                string endpointId = endpoint.lpwszID;
                MalcolmLegacy.CSCTReleaseAudioEndpoint(ref endpoint);
                return endpointId;
            }
        }

        /// <summary>
        /// Opens the mic boost control of the endpoint (the same node MicBoost opens); false when it has none.
        /// </summary>
        public bool RegisterMicBoostCallback(string endpointId, MalcolmLegacy.PFNCTREGISTERCONTROLCHANGEPROC proc, ref IntPtr handle)
        {
            return MalcolmLegacy.MalLgcyLibrary.OpenKsNodeTypeVolumeOfAudioEndpoint(endpointId, 1, MalcolmLegacy.ToNative(proc), 0, ref handle) == CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        public void UnregisterMicBoostCallback(IntPtr handle)
        {
            MalcolmLegacy.MalLgcyLibrary.CloseKsNodeTypeVolumeOfAudioEndpoint(handle);
        }

        /// <summary>
        /// Opens the AGC control of the endpoint (the same node MicAGC opens); false when it has none.
        /// </summary>
        public bool RegisterMicAGCCallback(string endpointId, MalcolmLegacy.PFNCTREGISTERCONTROLCHANGEPROC proc, ref IntPtr handle)
        {
            return MalcolmLegacy.MalLgcyLibrary.OpenKsNodeTypeAutoGainControlOfAudioEndpoint(endpointId, 0, MalcolmLegacy.ToNative(proc), 0, ref handle) == CTMalLgcyLibrary.CTAUDENDPOINTRESULT.CTAUDENDPOINTRESULT_Success;
        }

        public void UnregisterMicAGCCallback(IntPtr handle)
        {
            MalcolmLegacy.MalLgcyLibrary.CloseKsNodeTypeAutoGainControlOfAudioEndpoint(handle);
        }
    }
}
