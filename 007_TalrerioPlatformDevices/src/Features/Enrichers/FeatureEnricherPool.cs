/*
 * Keeps one shared registry that maps each feature id to the enricher that builds it, filled once
 * by the private constructor. Callers look up an enricher, enrich a single id, or run every
 * registered enricher against one target. EnrichAll throws the returned features away, so results
 * reach the endpoint only through each enricher's own bookkeeping. The master on/off enricher
 * calls back into Instance.Enrich for its sub-features, so the pool is entered again while an
 * enrichment is still running.
 */
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    public class FeatureEnricherPool
    {
        #region Singleton
        /// <summary>
        /// Created by the type's static initialisation, so every enricher is constructed on first
        /// use of the pool. Enrichers that need the pool reach it only when enriching, not when
        /// constructed.
        /// </summary>
        public static readonly FeatureEnricherPool Instance = new FeatureEnricherPool();
        private FeatureEnricherPool()
        {
            // Registration uses the indexer, so a repeated id would replace the earlier enricher
            // rather than throw.
            featureEnrichers["AudioPositionFeatureId"] = new AudioPositionFeatureEnricher();
            featureEnrichers["CMSSSurroundFeatureId"] = new CmssSurroundFeatureEnricher();
            featureEnrichers["ImmersionFeatureId"] = new ImmersionFeatureEnricher();
            featureEnrichers["DialogAdvantageFeatureId"] = new DialogAdvantageFeatureEnricher();
            featureEnrichers["SVMFeatureId"] = new SmartVolumeFeatureEnricher();
            featureEnrichers["CrystalizerFeatureId"] = new CrystalizerFeatureEnricher();
            featureEnrichers["GraphicEqFeatureId"] = new GraphicsEqFeatureEnricher();
            featureEnrichers["XBassXFi23FeatureId"] = new XBassXFi23FeatureEnricher();
            featureEnrichers["MasterOnOffFeatureId"] = new MasterOnOffFeatureEnricher();
            featureEnrichers["EAXEnvironmentFeatureId"] = new EaxEnvironmentFeatureEnricher();
            featureEnrichers["CalibrationFeatureId"] = new CalibrationFeatureEnricher();
            featureEnrichers["ScoutFeatureId"] = new ScoutModeFeatureEnricher();
            featureEnrichers["MicSVMFeatureId"] = new MicSmartVolumeFeatureEnricher();
            featureEnrichers["NoiseReductionFeatureId"] = new NoiseReductionFeatureEnricher();
            // The near-end enricher class is reused with the far-end feature, strength and
            // auto-switch ids. Its own stored id, not the dictionary key, names the built feature.
            featureEnrichers["FarEndNoiseReductionFeatureId"] = new NoiseReductionFeatureEnricher("FarEndNoiseReductionFeatureId",
                "FarEndNoiseReductionEffectParameterId", "FarEndNoiseReductionAutoEnabledEffectParameterId");
            featureEnrichers["FarEndNoiseReductionV2FeatureId"] = new FarEndNoiseReductionV2FeatureEnricher();
            featureEnrichers["VoiceActivityDetectionFeatureId"] = new VoiceActivityDetectionFeatureEnricher();
            // Each of the two detection ids gets its own instance of the same enricher class. The
            // dictionary key reaches it as featureId through Enrich.
            featureEnrichers["VoiceActivityDetectionV2FeatureId"] = new VoiceActivityDetectionFeatureEnricher();
            featureEnrichers["VoiceFxFeatureId"] = new VoiceFxFeatureEnricher();
            featureEnrichers["MicEqFeatureId"] = new MicEqFeatureEnricher();
            featureEnrichers["AECFeatureId"] = new AECFeatuerEnricher();
            featureEnrichers["SpeakerConfigFeatureId"] = new SpeakerConfigFeatureEnricher();
            featureEnrichers["SpeakerEqFeatureId"] = new SpeakerEqFeatureEnricher();
            featureEnrichers["Eax3FeatureId"] = new Eax3FeatureEnricher();
            featureEnrichers["Reality3DFeatureId"] = new Reality3DFeatureEnricher();
            featureEnrichers["HeadphoneLoadFeatureId"] = new HeadphoneLoadFeatureEnricher();
            featureEnrichers["HeadphoneOutputFeatureId"] = new HeadphoneOutputFeatureEnricher();
            featureEnrichers["VoiceFocusFeatureId"] = new VoiceFocusFeatureEnricher();
            featureEnrichers["MasterVIPOnOffFeatureId"] = new MasterVIPOnOffFeatureEnricher();
            featureEnrichers["SPDIFSourceSelectFeatureId"] = new SPDIFSourceSelectFeatureEnricher();
            featureEnrichers["MultiplexInputFeatureId"] = new MultiplexInputFeatureEnricher();
            featureEnrichers["MultiplexOutputFeatureId"] = new MultiplexOutputFeatureEnricher();
            featureEnrichers["DACFilterFeatureId"] = new DACFilterFeatureEnricher();
            featureEnrichers["FentetiaFeatureId"] = new FentetiaFeatureEnricher();
            featureEnrichers["StereoDirectFeatureId"] = new StereoDirectFeatureEnricher();
            featureEnrichers["SPDIFOutDirectFeatureId"] = new SPDIFOutDirectFeatureEnricher();
            featureEnrichers["SpeakerHRTFFeatureId"] = new SpeakerHRTFFeatureEnricher();
            featureEnrichers["VoicingEqFeatureId"] = new VoicingEQFeatureEnricher();
            featureEnrichers["DACFilterEnumerableFeatureId"] = new DACFilterEnumerableFeatureEnricher();
            featureEnrichers["AudioProfileFeatureId"] = new AudioProfileFeatureEnricher();
            featureEnrichers["SuperXFiFeatureId"] = new SuperXFiFeatureEnricher();
            featureEnrichers["SuperXFiHPCompFeatureId"] = new SuperXFiHeadphoneCompFeatureEnricher();
            featureEnrichers["FirmwareFeatureId"] = new FirmwareFeatureEnricher();
            featureEnrichers["LightingFeatureId"] = new LightingFeatureEnricher();
            featureEnrichers["DeviceStatusFeatureId"] = new DeviceStatusFeatureEnricher();
            featureEnrichers["DDLiveFeatureId"] = new DDLFeatureEnricher();
            featureEnrichers["DTSInteractiveFeatureId"] = new DTSInteractiveFeatureEnricher();
            featureEnrichers["MicBoostFeatureId"] = new MicBoostFeatureEnricher();
            featureEnrichers["NonEssentialLEDFeatureId"] = new NonEssentialLEDFeatureEnricher();
            featureEnrichers["HeadphoneGainFeatureId"] = new HeadphoneGainFeatureEnricher();
            featureEnrichers["HeadphoneGainSaveFeatureId"] = new HeadphoneGainSaveFeatureEnricher();
            featureEnrichers["DeviceEQFeatureId"] = new DeviceEQFeatureEnricher();
            featureEnrichers["AudioPromptFeatureId"] = new AudioPromptFeatureEnricher();
            featureEnrichers["StereoMicFeatureId"] = new StereoMicFeatureEnricher();
            featureEnrichers["GameVoiceFeatureId"] = new GameVoiceFeatureEnricher();
            featureEnrichers["BassRedirectionFeatureId"] = new BassRedirectionFeatureEnricher();
            featureEnrichers["AudioEnhancementFeatureId"] = new AudioEnhancementFeatureEnricher();
            featureEnrichers["UAC2FeatureId"] = new UAC2FeatureEnricher();
            featureEnrichers["MusicCallFeatureId"] = new MusicCallFeatureEnricher();
            // EndpointFeatureEnricher takes a builder delegate instead of being subclassed. Here
            // the delegate builds a MixerFeature from the target's endpoint and store.
            featureEnrichers["MixerFeatureId"] = new EndpointFeatureEnricher(target => new MixerFeature(target.DeviceEndpoint, target.DeviceRepo));
            // Same wrapper, but with a named static builder instead of a lambda.
            featureEnrichers["AudioFormatFeatureId"] = new EndpointFeatureEnricher(EndpointFeatureEnricher.BuildAudioFormatFeature);
        }
        #endregion
        #region Private Members
        /// <summary>
        /// Field initialisers run before the constructor body, so the dictionary already exists
        /// when the registrations above execute. Keys use the default ordinal, case-sensitive
        /// string comparison.
        /// </summary>
        private Dictionary<string, IFeatureEnricher> featureEnrichers = new Dictionary<string, IFeatureEnricher>();
        #endregion
        #region Public functions
        /// <summary>
        /// An id that was never registered returns null instead of throwing KeyNotFoundException.
        /// </summary>
        public IFeatureEnricher GetFeatureEnricher(string featureId)
        {
            if (!featureEnrichers.ContainsKey(featureId))
            {
                return null;
            }
            return featureEnrichers[featureId];
        }

        public IFeature Enrich(FeatureEnrichTarget target, string featureId)
        {
            // For an unknown id, the null-conditional call returns null and no enricher runs.
            return GetFeatureEnricher(featureId)?.Enrich(target, featureId);
        }

        /// <summary>
        /// The dictionary's enumeration order is not a documented guarantee. Enrichers that read
        /// sibling features straight from the endpoint may find more or fewer of them depending on
        /// which ids have already been handled.
        /// </summary>
        public void EnrichAll(FeatureEnrichTarget target)
        {
            foreach (var feature in featureEnrichers)
            {
                // The returned feature is discarded. Enrichers derived from
                // AbstractFeatureEnricher still record it, or NotSupported, on the endpoint.
                feature.Value.Enrich(target, feature.Key);
            }
        }
        #endregion
    }
}
