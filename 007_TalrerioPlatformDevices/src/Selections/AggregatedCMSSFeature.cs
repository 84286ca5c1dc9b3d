/*
 * Exposes CMSS surround mode and per-effect mode access for a selection of device endpoints by
 * forwarding each call to the feature registered under FeatureId on the first selected endpoint.
 * The feature is looked up again on every call, so results follow whatever that endpoint holds at
 * the time. When the lookup or cast yields null, getters fall back to Normal, -1 or 0, and setters
 * do nothing.
 */
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Selections
{
    public class AggregatedCMSSFeature : AggregatedFeature, IAggregatedCMSSFeature, IMode
    {
        public AggregatedCMSSFeature()
        { }

        public AggregatedCMSSFeature(List<DeviceEndpoint> selecteDeviceEndpoints) : base(selecteDeviceEndpoints, "CMSSSurroundFeatureId")
        {
        }

        public CMSSMode GetCMSSMode()
        {
            var feature = SelecteDeviceEndpoints[0].GetFeature(FeatureId) as ICMSSModeFeature;
            return feature?.GetCMSSMode() ?? CMSSMode.Normal;
        }

        public void SetCMSSMode(CMSSMode mode)
        {
            var feature = SelecteDeviceEndpoints[0].GetFeature(FeatureId) as ICMSSModeFeature;
            feature?.SetCMSSMode(mode);
        }
        
        public virtual int GetMode(string effectId)
        {
            // Casts to IMode instead of ICMSSModeFeature, so these mode calls reach the feature
            // only if that same object also implements IMode.
            var feature = SelecteDeviceEndpoints[0].GetFeature(FeatureId) as IMode;
            return feature?.GetMode(effectId) ?? -1;
        }

        public virtual void SetMode(string effectId, int mode)
        {
            var feature = SelecteDeviceEndpoints[0].GetFeature(FeatureId) as IMode;
            feature?.SetMode(effectId, mode);
        }

        public virtual int GetModeCount(string effectId)
        {
            var feature = SelecteDeviceEndpoints[0].GetFeature(FeatureId) as IMode;
            return feature?.GetModeCount(effectId) ?? 0;
        }
    }
}
