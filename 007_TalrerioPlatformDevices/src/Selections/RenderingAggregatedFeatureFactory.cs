/*
 * Builds a plain AggregatedFeature over render endpoints for the given feature id. It prefers the
 * user's selection and otherwise uses every render endpoint of the device.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Models;
using System.Collections.Generic;
using System.Linq;

namespace Talrerio.Platform.Devices.Selections
{
    public class RenderingAggregatedFeatureFactory : IAggregatedFeatureFactory
    {
        public AggregatedFeature CreateAggregatedFeature(Models.Device device,
            List<DeviceEndpoint> userSelectedEndpoints , string featureId)
        {
            List<DeviceEndpoint> endpoints;

            if (userSelectedEndpoints != null && userSelectedEndpoints.Count > 0)
            {
                var renderEndpoints = userSelectedEndpoints.Where(
                    ep => ep.DataFlow == EDataFlow.eRender).ToList();

                if (renderEndpoints.Count > 0)
                {
                    return new AggregatedFeature(renderEndpoints, featureId);
                }
            }

            // Reached when the selection is null or empty, or holds no render endpoints. For
            // example, two selected capture endpoints filter down to zero, so the device's render
            // endpoints are used, and that list may itself be empty.
            endpoints = device.DeviceEndpoints
                .Where(ep => ep.DataFlow == EDataFlow.eRender).ToList();

            return new AggregatedFeature(endpoints, featureId);
        }
    }
}
