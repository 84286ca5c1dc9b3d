/*
 * Forwards headphone load enumeration, selection and the retain flag to the HeadphoneLoadFeature
 * registered as "HeadphoneLoadFeatureId" on the first selected endpoint. Every method repeats the
 * lookup and the cast. A feature that is absent or of another type makes reads return null, 0 or
 * false and makes writes silently do nothing.
 */
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Selections
{
    public class AggregatedHeadphoneLoadFeature
        : AggregatedFeature, IAggregatedHeadphoneLoadFeature
    {
        public AggregatedHeadphoneLoadFeature(List<DeviceEndpoint> selecteDeviceEndpoints)
            : base(selecteDeviceEndpoints, "HeadphoneLoadFeatureId")
        { }

        public List<HeadphoneLoad> EnumHeadphoneLoad()
        {
            var feature = SelecteDeviceEndpoints[0].GetFeature(
                "HeadphoneLoadFeatureId") as HeadphoneLoadFeature;
            return feature == null ? null : feature.EnumHeadphoneLoad();
        }

        /// <summary>
        /// Returns the selected index. 0 also stands for a missing feature, so it does not prove
        /// that the first load is active.
        /// </summary>
        public uint GetHeadphoneLoad()
        {
            var feature = SelecteDeviceEndpoints[0].GetFeature(
                "HeadphoneLoadFeatureId") as HeadphoneLoadFeature;
            return feature == null ? 0 : feature.GetHeadphoneLoad();
        }

        public void SetHeadphoneLoad(uint idx)
        {
            var feature = SelecteDeviceEndpoints[0].GetFeature(
                "HeadphoneLoadFeatureId") as HeadphoneLoadFeature;

            if (feature != null)
            {
                feature.SetHeadphoneLoad(idx);
            }
        }

        /// <summary>
        /// The retain flag is read and written separately from the load index, and SetHeadphoneLoad
        /// does not change it here.
        /// </summary>
        public bool GetHeadphoneLoadRetain()
        {
            var feature = SelecteDeviceEndpoints[0].GetFeature(
                "HeadphoneLoadFeatureId") as HeadphoneLoadFeature;
            return feature == null ? false : feature.GetHeadphoneLoadRetain();
        }

        public void SetHeadphoneLoadRetain(bool retain)
        {
            var feature = SelecteDeviceEndpoints[0].GetFeature(
                "HeadphoneLoadFeatureId") as HeadphoneLoadFeature;

            if (feature != null)
            {
                feature.SetHeadphoneLoadRetain(retain);
            }
        }
    }
}
