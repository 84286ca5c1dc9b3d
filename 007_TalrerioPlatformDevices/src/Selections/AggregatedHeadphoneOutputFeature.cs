/*
 * Lists the headphone outputs and gets or sets the selected one by index, delegating to the
 * HeadphoneOutputFeature under "HeadphoneOutputFeatureId" on the first selected endpoint only.
 */
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Selections
{
    public class AggregatedHeadphoneOutputFeature 
        : AggregatedFeature, IAggregatedHeadphoneOutputFeature
    {
        /// <summary>
        /// Leaves the endpoint list and feature id to the base's parameterless constructor. The
        /// methods below use the literal id either way.
        /// </summary>
        public AggregatedHeadphoneOutputFeature() { }

        public AggregatedHeadphoneOutputFeature(List<DeviceEndpoint> selecteDeviceEndpoints)
            : base(selecteDeviceEndpoints, "HeadphoneOutputFeatureId")
        { }

        public List<HeadphoneOutput> EnumHeadphoneOutput()
        {
            var feature = SelecteDeviceEndpoints[0].GetFeature(
                "HeadphoneOutputFeatureId") as HeadphoneOutputFeature;
            return feature == null ? null : feature.EnumHeadphoneOutput();
        }

        public uint GetHeadphoneOutput()
        {
            var feature = SelecteDeviceEndpoints[0].GetFeature(
                "HeadphoneOutputFeatureId") as HeadphoneOutputFeature;
            // Returns 0 when the feature is missing, which is the same value as a real first
            // index.
            return feature == null ? 0 : feature.GetHeadphoneOutput();
        }

        public void SetHeadphoneOutput(uint idx)
        {
            var feature = SelecteDeviceEndpoints[0].GetFeature(
                "HeadphoneOutputFeatureId") as HeadphoneOutputFeature;

            if (feature != null)
            {
                feature.SetHeadphoneOutput(idx);
            }
        }
    }
}
