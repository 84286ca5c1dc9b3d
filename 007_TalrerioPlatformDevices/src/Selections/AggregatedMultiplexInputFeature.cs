/*
 * Enumerates and switches the multiplexed input of the first selected endpoint by delegating to
 * its SoundCoreMultiplexInputFeature under "MultiplexInputFeatureId". The index here is a signed
 * int, unlike the uint indexes of the other selection features. A missing or differently typed
 * feature gives null or 0 on reads and leaves the input unchanged on writes.
 */
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Selections
{
    public class AggregatedMultiplexInputFeature 
        : AggregatedFeature, IAggregatedMultiplexInputFeature
    {
        public AggregatedMultiplexInputFeature(List<DeviceEndpoint> selecteDeviceEndpoints)
            : base(selecteDeviceEndpoints, "MultiplexInputFeatureId")
        {}

        public List<etMultiplexInputs> EnumMultiplexInput()
        {
            var feature = SelecteDeviceEndpoints[0].GetFeature(
                "MultiplexInputFeatureId") as SoundCoreMultiplexInputFeature;

            return feature == null ? null : feature.EnumMultiplexInput();
        }

        public int GetMultiplexInput()
        {
            var feature = SelecteDeviceEndpoints[0].GetFeature(
                "MultiplexInputFeatureId") as SoundCoreMultiplexInputFeature;

            return feature == null ? 0 : feature.GetMultiplexInput();
        }

        /// <summary>
        /// Only the first endpoint is switched, even when several endpoints were selected.
        /// </summary>
        public void SetMultiplexInput(int idx)
        {
            var feature = SelecteDeviceEndpoints[0].GetFeature(
                "MultiplexInputFeatureId") as SoundCoreMultiplexInputFeature;

            if (feature != null)
            {
                feature.SetMultiplexInput(idx);
            }
        }
    }
}
