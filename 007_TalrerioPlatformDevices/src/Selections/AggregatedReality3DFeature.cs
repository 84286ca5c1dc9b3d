/*
 * Forwards Reality3D mode reads and writes to the concrete Reality3DFeature under FeatureId on the
 * first selected endpoint. Reads return Music when no such feature is present, and writes are then
 * ignored.
 */
using System.Collections.Generic;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Selections
{
    public class AggregatedReality3DFeature : AggregatedFeature, IAggregatedReality3DFeature
    {
        public AggregatedReality3DFeature(List<DeviceEndpoint> selecteDeviceEndpoints) : base(selecteDeviceEndpoints, "Reality3DFeatureId")
        {
        }

        public Reality3DMode GetMode()
        {
            var feature = SelecteDeviceEndpoints[0].GetFeature(FeatureId) as Reality3DFeature;
            return feature?.GetMode() ?? Reality3DMode.Music;
        }

        public void SetMode(Reality3DMode mode)
        {
            var feature = SelecteDeviceEndpoints[0].GetFeature(FeatureId) as Reality3DFeature;
            feature?.SetMode(mode);
        }
    }
}
