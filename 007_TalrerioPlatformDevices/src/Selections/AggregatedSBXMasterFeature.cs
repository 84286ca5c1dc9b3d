/*
 * Reports and toggles five sound-effect switches for a selection of endpoints through the
 * ISBXMasterFeature found under FeatureId on the first selected endpoint. Each property and method
 * looks the feature up on every use. When it is absent, reads give false and Enable/Disable do
 * nothing.
 */
using System.Collections.Generic;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Selections
{
    public class AggregatedSBXMasterFeature : AggregatedFeature
    {
        /// <summary>
        /// All five properties follow the same pattern: resolve the feature, read one flag, and
        /// fall back to false.
        /// </summary>
        public bool SurroundEnable
        {
            get { return (SelecteDeviceEndpoints[0].GetFeature(FeatureId) as ISBXMasterFeature)?.SurroundEnable ?? false; }
        }

        public bool CrystalizerEnable
        {
            get { return (SelecteDeviceEndpoints[0].GetFeature(FeatureId) as ISBXMasterFeature)?.CrystalizerEnable ?? false; }
        }

        public bool XBassEnable
        {
            get { return (SelecteDeviceEndpoints[0].GetFeature(FeatureId) as ISBXMasterFeature)?.XBassEnable ?? false; }
        }

        public bool SVMEnable
        {
            get { return (SelecteDeviceEndpoints[0].GetFeature(FeatureId) as ISBXMasterFeature)?.SVMEnable ?? false; }
        }

        public bool DialogPlusEnable
        {
            get { return (SelecteDeviceEndpoints[0].GetFeature(FeatureId) as ISBXMasterFeature)?.DialogPlusEnable ?? false; }
        }

        public AggregatedSBXMasterFeature()
        { 
        }

        public AggregatedSBXMasterFeature(List<DeviceEndpoint> selecteDeviceEndpoints) : base(selecteDeviceEndpoints, "MasterOnOffFeatureId")
        {
        }

        /// <summary>
        /// Passes all five flags through unchanged in a single call. How each flag is applied is
        /// decided by the underlying feature; the same holds for Disable.
        /// </summary>
        public void Enable(bool surround, bool crystalizer, bool xbass, bool svm, bool dialogplus)
        {
            var feature = SelecteDeviceEndpoints[0].GetFeature(FeatureId) as ISBXMasterFeature;
            feature?.Enable(surround, crystalizer, xbass, svm, dialogplus);
        }

        public void Disable(bool surround, bool crystalizer, bool xbass, bool svm, bool dialogplus)
        {
            var feature = SelecteDeviceEndpoints[0].GetFeature(FeatureId) as ISBXMasterFeature;
            feature?.Disable(surround, crystalizer, xbass, svm, dialogplus);
        }
    }
}
