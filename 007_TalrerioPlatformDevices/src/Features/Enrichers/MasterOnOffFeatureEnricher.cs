/*
 * Builds the master on/off feature in one of three forms, tested in a fixed order. If the base
 * class picked the SoundCore store, or the endpoint has both PropertyStore and CDC stores, the
 * master gets the five sibling toggles already present on the endpoint. If the PropertyStore was
 * picked without that pair, sub-features for the endpoint's data flow are enriched through the
 * pool, placed in numbered slots and their keys registered. Any other case returns null, which the
 * base class caches as NotSupported.
 */
using Talrerio.Platform.Devices.Models;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    public class MasterOnOffFeatureEnricher : AbstractFeatureEnricher
    {
        private string[] renderingDependentFeatures = new string[]
        {
            "CMSSSurroundFeatureId",
            "DialogAdvantageFeatureId",
            "SVMFeatureId",
            "CrystalizerFeatureId",
            "XBassXFi23FeatureId",
        };

        /// <summary>
        /// The integer keys become slots in MasterOnOffSubFeatureList. The render slots are 0, 1,
        /// 2, 3 and 5, with no slot 4.
        /// </summary>
        private Dictionary<int, string> renderingFeatureDict = new Dictionary<int, string>()
        {
            {0, "CMSSSurroundFeatureId" },
            {1, "DialogAdvantageFeatureId" },
            {2, "SVMFeatureId" },
            {3, "CrystalizerFeatureId" },
            {5, "XBassXFi23FeatureId" },
        };

        private string[] capturingDependentFeatures = new string[]
        {
            "MicSVMFeatureId",
            "NoiseReductionFeatureId",
            "MicEqFeatureId",
            "AECFeatureId"
        };

        /// <summary>
        /// Capture slots are 4, 2, 6 and 3. Dictionary order does not matter, since each
        /// sub-feature goes to the slot named by its key.
        /// </summary>
        private Dictionary<int, string> capturingFeatureDict = new Dictionary<int, string>()
        {
            {4, "MicSVMFeatureId" },
            {2, "NoiseReductionFeatureId" },
            {6, "MicEqFeatureId" },
            {3, "AECFeatureId" },
        };

        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            var soundCoreDeviceRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.SoundCore);
            var apoDeviceRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.PropertyStore);
            var cdcDeviceRepo = target.DeviceEndpoint.GetDeviceRepository(DeviceRepositoryType.CDC);
            // A reference comparison: only the exact SoundCore store object the base class picked
            // takes this branch.
            if (target.DeviceRepo == soundCoreDeviceRepo)
            {
                SoundCoreSBXMasterFeature feature = new SoundCoreSBXMasterFeature(target.DeviceEndpoint,
                    target.DeviceRepo, "MasterOnOffFeatureId",
                    target.DeviceRepo.GetKey("MasterOnOffFeatureId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature));
                // These lines only look up features already on the endpoint and trigger no
                // enrichment. A missing feature, or one that is not a BasicToggleableFeature,
                // leaves the property null.
                feature.Surround = target.DeviceEndpoint.GetFeature("CMSSSurroundFeatureId") as BasicToggleableFeature;
                feature.Crystalizer = target.DeviceEndpoint.GetFeature("CrystalizerFeatureId") as BasicToggleableFeature;
                feature.XBass = target.DeviceEndpoint.GetFeature("BassMgmtXBassEnableAttributeId") as BasicToggleableFeature;
                feature.SVM = target.DeviceEndpoint.GetFeature("SVMFeatureId") as BasicToggleableFeature;
                feature.DialogPlus = target.DeviceEndpoint.GetFeature("DialogAdvantageFeatureId") as BasicToggleableFeature;
                return feature;
            }

            // Tested before the PropertyStore branch, so an endpoint with both stores never
            // reaches the sub-feature enrichment below. The feature still uses the store the base
            // class picked, not the CDC store.
            if (apoDeviceRepo!= null && cdcDeviceRepo != null)
            {
                CDCApoSBXMasterFeature feature = new CDCApoSBXMasterFeature(target.DeviceEndpoint,
                    target.DeviceRepo, "MasterOnOffFeatureId",
                    target.DeviceRepo.GetKey("MasterOnOffFeatureId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature));
                feature.Surround = target.DeviceEndpoint.GetFeature("CMSSSurroundFeatureId") as BasicToggleableFeature;
                feature.Crystalizer = target.DeviceEndpoint.GetFeature("CrystalizerFeatureId") as BasicToggleableFeature;
                feature.XBass = target.DeviceEndpoint.GetFeature("BassMgmtXBassEnableAttributeId") as BasicToggleableFeature;
                feature.SVM = target.DeviceEndpoint.GetFeature("SVMFeatureId") as BasicToggleableFeature;
                feature.DialogPlus = target.DeviceEndpoint.GetFeature("DialogAdvantageFeatureId") as BasicToggleableFeature;
                return feature;
            }

            if (target.DeviceRepo == apoDeviceRepo)
            {
                ApoMasterOnOffFeature feature = new ApoMasterOnOffFeature(target.DeviceEndpoint,
                    target.DeviceRepo, "MasterOnOffFeatureId",
                    target.DeviceRepo.GetKey("MasterOnOffFeatureId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature));


                // Only eRender selects the render map; every other data flow value falls back to
                // the capture map.
                Dictionary<int, string> featureDict = target.DeviceEndpoint.DataFlow == Talrerio.Platform.CoreAudio.Enumerations.EDataFlow.eRender ? renderingFeatureDict : capturingFeatureDict;
                foreach(var idAndFeatureId in featureDict)
                {
                    // This re-enters the pool with the same target, and the base Enrich picks a
                    // store for each sub-feature. A sub-feature already built on the endpoint is
                    // returned from that cache. An unsupported or non-toggle sub-feature leaves
                    // its slot empty.
                    var subFeature = FeatureEnricherPool.Instance.Enrich(target, idAndFeatureId.Value) as BasicToggleableFeature;
                    if (subFeature!= null)
                    {
                        feature.MasterOnOffSubFeatureList[idAndFeatureId.Key] = subFeature;
                        feature.InterestedKeys.Add(subFeature.EnableKey);
                        // An XBassXFi23Feature has a second toggle key, and that key is registered
                        // too.
                        if (subFeature is XBassXFi23Feature)
                        {
                            feature.InterestedKeys.Add((subFeature as XBassXFi23Feature).XBassTogglePropertykey);
                        }
                    }
                }

                // Runs only after every slot is filled, so it sees the complete sub-feature list.
                feature.SyncCurrentStateBitMask();
                return feature;
            }

            return null;
        }
    }
}
