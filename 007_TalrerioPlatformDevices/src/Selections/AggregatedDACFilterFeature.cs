/*
 * Exposes the DAC filter setting of a selection of device endpoints by forwarding each call to the
 * feature stored under "DACFilterFeatureId" on the first endpoint only. Each method looks the
 * feature up again on every call. When the feature is absent or is not a DACFilterFeature, the
 * reads return null or 0 and the write does nothing.
 */
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Selections
{
    public class AggregatedDACFilterFeature
        : AggregatedFeature, IAggregatedDACFilterFeature
    {
        public AggregatedDACFilterFeature(List<Models.DeviceEndpoint> selecteDeviceEndpoints)
            : base(selecteDeviceEndpoints, "DACFilterFeatureId")
        {}

        public List<DACFilter> EnumDACFilter()
        {
            var feature = SelecteDeviceEndpoints[0].GetFeature("DACFilterFeatureId") 
                as DACFilterFeature;

            return feature == null ? null : feature.EnumDACFilter();
        }

        public uint GetDACFilter()
        {
            var feature = SelecteDeviceEndpoints[0].GetFeature("DACFilterFeatureId") 
                as DACFilterFeature;

            return feature == null ? 0 : feature.GetDACFilter();
        }

        public void SetDACFilter(uint idx)
        {
            var feature = SelecteDeviceEndpoints[0].GetFeature("DACFilterFeatureId") 
                as DACFilterFeature;

            if (feature != null)
            {
                feature.SetDACFilter(idx);
            }
        }
    }
}
