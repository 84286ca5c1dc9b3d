namespace ZalnoBex.UI.Framework.ViewModels.Mixer
{
    using System.Collections.Generic;
    using global::Talrerio.Platform.Devices.Models;
    using static global::Talrerio.Platform.Mixer.MalcolmLegacy;

    /// <summary>
    /// Device control capabilities the mixer asks about.
    /// </summary>
    public enum MalcolmControlID
    {
        MalcolmControlID_INVALID = -1,
        MalCapFET_Mic,
        MalCap_FD_Retask
    }

    /// <summary>
    /// The device control object handed to the mixer page along with the audio library.
    /// </summary>
    public class MalcolmControl
    {
    }

    /// <summary>
    /// Endpoint lookups for the mixer, answered from the endpoints the device manager discovered
    /// for the mixer and the features found on them.
    /// </summary>
    public static class MalcolmUtil
    {
        private static readonly Dictionary<MalcolmControlID, string> controlFeatureIds = new Dictionary<MalcolmControlID, string>
        {
            { MalcolmControlID.MalCapFET_Mic, "MicBoostFeatureId" },
            { MalcolmControlID.MalCap_FD_Retask, "MultiplexInputFeatureId" }
        };

        private static DeviceEndpoint FindEndpoint(string endpointId)
        {
            DeviceEndpoint endpoint = null;
            DeviceManager.Instance.MixerDiscoveredDeviceEndpoints?.TryGetValue(endpointId ?? "", out endpoint);
            return endpoint;
        }

        /// <summary>
        /// Fills the list with the endpoints in the given state that sit on the adapter or belong to
        /// an associated device; true when any was found.
        /// </summary>
        public static bool GetMalcolmEndpointList(string adapterName, List<CTAUDENDPOINT> endpointList, CTAUDENDPOINTSTATE state)
        {
            if (DeviceManager.Instance.MixerDiscoveredDeviceEndpoints == null)
            {
                return false;
            }

            foreach (DeviceEndpoint deviceEndpoint in DeviceManager.Instance.MixerDiscoveredDeviceEndpoints.Values)
            {
                if ((deviceEndpoint.DeviceState & (uint)state) == 0 ||
                    (deviceEndpoint.AdapterFriendlyName != adapterName && !CheckIfAssociatedDevice(deviceEndpoint.DeviceEndpointId)))
                {
                    continue;
                }

                CTAUDENDPOINT endpoint = new CTAUDENDPOINT();
                endpoint.dwSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf<CTAUDENDPOINT>(endpoint);
                if (CSCTGetAudioEndpointInfoEx(deviceEndpoint.DeviceEndpointId, 0, ref endpoint) == CTAUDENDPOINTRESULT.AUDENDPOINTRESULT_SUCCESS)
                {
                    endpointList.Add(endpoint);
                }
            }

            return endpointList.Count > 0;
        }

        /// <summary>
        /// True when the endpoint supports the feature behind the control.
        /// </summary>
        public static bool CheckHasMalcolmControlFeature(string endpointId, MalcolmControlID controlId)
        {
            DeviceEndpoint endpoint = FindEndpoint(endpointId);
            return endpoint != null && controlFeatureIds.ContainsKey(controlId) &&
                endpoint.IsFeatureSupported(controlFeatureIds[controlId]) == FeatureSupportState.Supported;
        }

        /// <summary>
        /// No device feature offers proprietary input monitoring, so no endpoint reports it and the
        /// control id is left as it is.
        /// </summary>
        public static bool CheckIfSoundcoreProprietryInputMonitoringSupported(string endpointId, ref MalcolmControlID controlId)
        {
            return false;
        }

        /// <summary>
        /// An endpoint of the maker's own hardware counts as associated with the mixer's device.
        /// </summary>
        public static bool CheckIfAssociatedDevice(string endpointId)
        {
            DeviceEndpoint endpoint = FindEndpoint(endpointId);
            return endpoint != null && endpoint.IsTalrerioHardware;
        }
    }
}
