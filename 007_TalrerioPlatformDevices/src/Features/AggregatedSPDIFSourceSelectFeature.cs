/*
 * Routes audio from a device's capture endpoint of form factor UnknownDigitalPassthrough to its
 * SPDIF render endpoint through the encoder library's global monitoring calls. The constructor
 * resolves both endpoint ids once. It reads the mixer endpoints first, then fills any id still
 * missing from the device manager's list of devices with disabled endpoints. IsAvailable needs
 * both ids and exactly two product-table entries for the device name. SetEnabled starts or stops
 * monitoring between the two ids.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features.Encoders;
using Talrerio.Platform.Devices.Models;
using System.Linq;
using System.Runtime.InteropServices;
using System;
using static Talrerio.Platform.Devices.Features.Encoders.EncoderLibrary;

namespace Talrerio.Platform.Devices.Features
{
    public class AggregatedSPDIFSourceSelectFeature
    {

        private Device device;
        public IEncoderLibrary IEncoderLibrary { get; set; }
        public IMixerEndpointProvider MixerEndpointProvider { get; set; }

        private string spdifOutEndpointId;
        private string wuhEndpointId;
        /// <summary>
        /// Endpoint ids are resolved here with the default MixerEndpointProvider, so replacing that
        /// property later does not change them. Replacing IEncoderLibrary does affect later
        /// SetEnabled calls.
        /// </summary>
        public AggregatedSPDIFSourceSelectFeature(Device device)
        {
            this.device = device;
            IEncoderLibrary = new EncoderLibrary();
            MixerEndpointProvider = DeviceManager.Instance;
            InitEndpoints();
        }

        /// <summary>
        /// Match with device name and have 2 endpoints to match (one for SPDIF then one for WUHs)
        /// </summary>
        /// <returns></returns>
        public bool IsAvailable()
        {
            // Counts the HWInfoToProductCodeName entries whose product name equals the device
            // name. A device with one or three such entries is reported unavailable even when both
            // endpoints exist.
            var deviceFiltered = SupportedModels.HWInfoToProductCodeName.Where(kvp => kvp.Value == device.DeviceName);
            if (deviceFiltered != null && deviceFiltered.Count() == 2 && !string.IsNullOrEmpty(wuhEndpointId) && !string.IsNullOrEmpty(spdifOutEndpointId))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// set feature enable or disable
        /// </summary>
        /// <param name="isEnabled"></param>
        public void SetEnabled(bool isEnabled)
        {
            if (!isEnabled)
            {
                //stop monitoring audio input endpoint
                var result = IEncoderLibrary.StopGlobalMonitorAudioInputEndpointEx(wuhEndpointId, spdifOutEndpointId, IntPtr.Zero);
            }
            else
            {
                //start monitoring
                CTAUDEFFECTCOLLECTION effect = new CTAUDEFFECTCOLLECTION()
                {
                    dwCount = 0,
                };
                // Monitoring starts with an empty effect collection, a volume of 1.0 and the
                // library's default encoding GUID, with dwSize set to the struct's marshalled
                // size.
                float volume = 1.0f;
                CTAUDENCODING encoding = new CTAUDENCODING()
                {
                    dwSize = (uint)Marshal.SizeOf(new CTAUDENCODING()),
                    guidCTAudEncoding = EncoderLibrary.Guid_CTAUDENCODING_Default,
                };
                var result = IEncoderLibrary.StartGlobalMonitorAudioInputEndpointEx2(
                    wuhEndpointId,
                    spdifOutEndpointId,
                    0xFFFFFFFF,
                    0xFFFFFFFF,
                    CTAUDOUTPUTMONITORINGFLAG.CTAUDOUTPUTMONITORINGFLAG_Default,
                    encoding,
                    effect,
                    IntPtr.Zero,
                    volume);
            }
        }

        private void InitEndpoints()
        {
            var mixerEndpoints = MixerEndpointProvider.GetMixerDeviceEndpoints(device);
            if (mixerEndpoints != null)
            {
                foreach (var endpoint in mixerEndpoints)
                {
                    //select aggregated SPDIF input endpoint
                    if (endpoint.DataFlow == EDataFlow.eCapture && endpoint.EndpointFormFactor == EndpointFormFactor.UnknownDigitalPassthrough)
                    {
                        // In this first pass a later matching endpoint overwrites an earlier one,
                        // so the last match in the list is kept.
                        wuhEndpointId = endpoint.DeviceEndpointId;
                    }
                    //select aggregated SPDIF output endpoint
                    if (endpoint.DataFlow == EDataFlow.eRender && endpoint.EndpointFormFactor == EndpointFormFactor.SPDIF)
                    {
                        spdifOutEndpointId = endpoint.DeviceEndpointId;
                    }
                }
            }

            // The fallback runs only when at least one id is still missing, and it fills only the
            // missing one. An id found among the mixer endpoints is never replaced.
            if (string.IsNullOrEmpty(wuhEndpointId) || string.IsNullOrEmpty(spdifOutEndpointId))
            {
                if (DeviceManager.Instance.DevicesWDisabledEndpoints != null && DeviceManager.Instance.DevicesWDisabledEndpoints.Count > 0)
                {
                    // The fallback list is read from DeviceManager.Instance, not through
                    // MixerEndpointProvider, and only the first device whose name matches is
                    // searched.
                    var deviceWithDisabledEndpoint = DeviceManager.Instance.DevicesWDisabledEndpoints.Find(d => d.DeviceName == device.DeviceName);
                    var mixerDisabledEndpoints = deviceWithDisabledEndpoint?.DeviceEndpoints;
                    if (mixerDisabledEndpoints != null)
                    {
                        foreach (var endpoint in mixerDisabledEndpoints)
                        {
                            //select aggregated SPDIF input endpoint
                            if (string.IsNullOrEmpty(wuhEndpointId) && endpoint.DataFlow == EDataFlow.eCapture && endpoint.EndpointFormFactor == EndpointFormFactor.UnknownDigitalPassthrough)
                            {
                                // Because of the empty check, here the first matching disabled
                                // endpoint wins, unlike the first pass.
                                wuhEndpointId = endpoint.DeviceEndpointId;
                            }
                            //select aggregated SPDIF output endpoint
                            if (string.IsNullOrEmpty(spdifOutEndpointId) && endpoint.DataFlow == EDataFlow.eRender && endpoint.EndpointFormFactor == EndpointFormFactor.SPDIF)
                            {
                                spdifOutEndpointId = endpoint.DeviceEndpointId;
                            }
                        }
                    }
                }
            }
        }
    }
}
