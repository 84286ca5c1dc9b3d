#region Using Directives

using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Features.PropKeys;
using System;

#endregion

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    /// <summary>
    /// Builder of headphone output feature.
    /// </summary>
    public class HeadphoneOutputFeatureEnricher : AbstractFeatureEnricher
    {
        /// <summary>
        /// Builds the headphone output feature and applies the repo to the feature.
        /// </summary>
        /// <param name="featureId">
        /// The id of the feature to build.
        /// </param>
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            // An endpoint that exposes a CDC repo gets the toggleable CDC variant; all others fall
            // through to the plain headphone output feature.
            IDeviceRepository cdcRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.CDC);
            if (cdcRepo != null)
            {
                // This toggle key and the parameter key below are both fixed to Apo, so the two
                // resolve to the same entry.
                CDCHeadphoneOutputFeature feature = new CDCHeadphoneOutputFeature(target.DeviceEndpoint, target.DeviceRepo, "HeadphoneOutputFeatureId",
                    target.DeviceRepo.GetKey("HeadphoneOutputAttributeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), false);
                
                // Two-state selector: 0 or 1 in steps of 1, default 0.
                feature.AddEffectParameter(new BasicNonIndexedEffectParameter(target.DeviceEndpoint, target.DeviceRepo, typeof(UInt32), "HeadphoneOutputAttributeId",
                    target.DeviceRepo.GetKey("HeadphoneOutputAttributeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
                    new EffectParameterRangeConfig<UInt32>(0, 1, 1, 0)));
                
                return feature;
            }

            // Fallback path, reached only when no CDC repo exists; it watches the same attribute
            // key.
            HeadphoneOutputFeature headphoneOutputFeature = new HeadphoneOutputFeature(target.DeviceEndpoint, target.DeviceRepo, "HeadphoneOutputFeatureId");
                
            headphoneOutputFeature.HeadphoneOutputPropKey = target.DeviceRepo.GetKey("HeadphoneOutputAttributeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature);
            headphoneOutputFeature.InterestedKeys.Add(headphoneOutputFeature.HeadphoneOutputPropKey);
                
            return headphoneOutputFeature;
        }
    }

    /// <summary>
    /// Builder of headphone load feature.
    /// </summary>
    public class HeadphoneLoadFeatureEnricher : AbstractFeatureEnricher
    {
        /// <summary>
        /// Builds the headphone load feature and applies the repo to the feature.
        /// </summary>
        /// <param name="featureId">
        /// The id of the feature to build.
        /// </param>
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            HeadphoneLoadFeature feature = new HeadphoneLoadFeature(target.DeviceEndpoint, target.DeviceRepo, "HeadphoneLoadFeatureId");

            // Both keys are added to InterestedKeys so changes to either load or its retain
            // setting reach the feature.
            feature.HeadphoneLoadPropKey = target.DeviceRepo.GetKey("HeadphoneLoadAttributeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature);
            feature.HeadphoneLoadRetainPropKey = target.DeviceRepo.GetKey("HeadphoneLoadRetainAttributeId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature);
            feature.InterestedKeys.Add(feature.HeadphoneLoadPropKey);
            feature.InterestedKeys.Add(feature.HeadphoneLoadRetainPropKey);
                
            return feature;
        }
    }
}
