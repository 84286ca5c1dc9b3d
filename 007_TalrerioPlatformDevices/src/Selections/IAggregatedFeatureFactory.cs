/*
 * Builds an AggregatedFeature for one feature id from a device and the endpoints the user
 * selected.
 */
using Talrerio.Platform.Devices.Models;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Selections
{
    public interface IAggregatedFeatureFactory
    {
        AggregatedFeature CreateAggregatedFeature(Device device, List<DeviceEndpoint> userSelectedEndpoints, string featureId);
    }
}
