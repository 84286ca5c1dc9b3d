/*
 * Decides whether a named device feature is available by translating the feature id into a
 * SoundCore feature type. Two things must then hold: that type must be in the list handed to the
 * constructor, and the device's product must pass the SupportedModels check for the same id. The
 * mapping table is static and shared by every instance, while the supported list belongs to each
 * instance.
 */
using Talrerio.Platform.Devices.Models;
using VellaZa;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Features.SoundCore
{
    public class SoundCoreFeatureChecker : IFeatureChecker
    {
        /// <summary>
        /// Map the Device featureID to SoundCore feature type.
        /// </summary>
        private static Dictionary<string, _etFeature> dict = new Dictionary<string, _etFeature>() 
        {
            {"CrystalizerFeatureId", _etFeature.eFeature_Effects_Crystalizer},
            {"CMSSSurroundFeatureId", _etFeature.eFeature_Effects_CMSS3D},
            {"DialogAdvantageFeatureId", _etFeature.eFeature_Effects_DialogPlus},
            {"XBassXFi23FeatureId", _etFeature.eFeature_Effects_XBass},
            {"XBassMgmtXFi23FeatureId", _etFeature.eFeature_Effects_BassManagement},
            {"SVMFeatureId", _etFeature.eFeature_Effects_SmartVolume},
            {"GraphicEqFeatureId", _etFeature.eFeature_Effects_GraphicEQ},
            {"CalibrationFeatureId", _etFeature.eFeature_Effects_SpeakerCalibrator},
            {"VoiceFxFeatureId", _etFeature.eFeature_Effects_VIP_VoiceFX},
            {"NoiseReductionFeatureId", _etFeature.eFeature_Effects_VIP_NoiseReduction},
            {"FarEndNoiseReductionFeatureId", _etFeature.eFeature_Effects_VIP_FarEndNoiseReduction},
            {"FarEndNoiseReductionV2FeatureId", _etFeature.eFeature_Effects_VIP_FarEndNoiseReductionV2},
            {"VoiceActivityDetectionFeatureId", _etFeature.eFeature_Effects_VIP_VoiceActivityDetection},
            {"VoiceActivityDetectionV2FeatureId", _etFeature.eFeature_Effects_VIP_VoiceActivityDetectionV2},
            {"MicSVMFeatureId", _etFeature.eFeature_Effects_VIP_MicSmartVolume},
            {"AECFeatureId", _etFeature.eFeature_Effects_VIP_AEC},
            {"EAXEnvironmentFeatureId", _etFeature.eFeature_Effects_EAXEnvironment},
            {"Eax3FeatureId", _etFeature.eFeature_Effects_EAX3},
            {"MasterOnOffFeatureId", _etFeature.eFeature_EfxMasterControl},
            {"ScoutFeatureId", _etFeature.eFeature_EfxMasterControl},
            {"SpeakerConfigFeatureId", _etFeature.eFeature_System_ProcessingControl},
            {"SpeakerEqFeatureId", _etFeature.eFeature_Effects_SpeakerEnhancement},
            {"HeadphoneLoadFeatureId", _etFeature.eFeature_System_MalcolmDeviceControl},
            {"HeadphoneOutputFeatureId", _etFeature.eFeature_System_MalcolmDeviceControl},
            {"VoiceFocusFeatureId", _etFeature.eFeature_Effects_VIP_MicArray},
            {"MasterVIPOnOffFeatureId", _etFeature.eFeature_EfxMasterControl},
            {"SPDIFSourceSelectFeatureId", _etFeature.eFeature_System_MalcolmDeviceControl},
            {"MultiplexInputFeatureId", _etFeature.eFeature_System_MalcolmDeviceControl},
            {"MultiplexOutputFeatureId", _etFeature.eFeature_System_MalcolmDeviceControl},
            {"DACFilterFeatureId", _etFeature.eFeature_System_MalcolmDeviceControl},
            {"FentetiaFeatureId", _etFeature.eFeature_Decoder_FentetiaDigital},
            {"StereoDirectFeatureId", _etFeature.eFeature_System_ProcessingControl},
            {"SPDIFOutDirectFeatureId", _etFeature.eFeature_System_ProcessingControl},
            {"SpeakerHRTFFeatureId", _etFeature.eFeature_System_ProcessingControl},
            {"DACFilterEnumerableFeatureId", _etFeature.eFeature_System_MalcolmDeviceControl},
            {"DDLiveFeatureId", _etFeature.eFeature_Encoder_DDLive},
            {"DTSInteractiveFeatureId", _etFeature.eFeature_Encoder_DTSInteractive},
            {"MicBoostFeatureId", _etFeature.eFeature_Device_MicrophoneControl},
            {"NonEssentialLEDFeatureId", _etFeature.eFeature_LEDControl},
            {"MicEqFeatureId", _etFeature.eFeature_Effects_VIP_MicEQ},
            {"UAC2FeatureId", _etFeature.eFeature_Miscellaneous},
            { "BassRedirectionFeatureId", _etFeature.eFeature_Effects_BassManagement },
        };
        /// <summary>
        /// The constructor stores this list by reference, not as a copy, so changes the caller
        /// makes to the list later also change what IsSupported reports. It is protected, so
        /// subclasses that override IsSupported can consult it.
        /// </summary>
        protected List<_etFeature> supportedSndCoreFeatures;

        /// <param name="supportedSndCoreFeatures">The SoundCore feature types that supported by the device's current framework.</param>
        public SoundCoreFeatureChecker(List<_etFeature> supportedSndCoreFeatures)
        {
            this.supportedSndCoreFeatures = supportedSndCoreFeatures;
        }

        /// <summary>
        /// Several ids share one SoundCore type. For example, MasterOnOffFeatureId, ScoutFeatureId
        /// and MasterVIPOnOffFeatureId pass or fail the list check together and differ only in the
        /// model check. Ids are matched ordinally and case-sensitively against the static table.
        /// </summary>
        public virtual bool IsSupported(string featureId, DeviceEndpoint ep = null)
        {
            // An id missing from the table is reported unsupported, whatever the list or the model
            // data would say.
            if (!dict.ContainsKey(featureId))
            {
                return false;
            }

            // The && short-circuits, so ep.ProductCodeName is read only after the type is found in
            // the list by a linear search. For example, BassRedirectionFeatureId needs
            // eFeature_Effects_BassManagement in the list, while XBassXFi23FeatureId needs
            // eFeature_Effects_XBass. This holds even though both ids resolve to the same
            // redirection property key in ApoDeviceRepoKeyFactory.
            return supportedSndCoreFeatures.Contains(dict[featureId]) &&
                SupportedModels.IsSupported(ep.ProductCodeName, featureId);
        }
    }
}
