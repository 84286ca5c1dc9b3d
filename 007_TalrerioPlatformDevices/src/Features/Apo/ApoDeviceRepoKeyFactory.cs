/*
 * Resolves string feature, effect-parameter and attribute names to repository keys built from
 * native property-store keys for the Apo endpoint type. One shared instance, reached through a
 * static field, builds the whole name-to-key table when it is created. After that, GetKey only
 * reads the table, so the same name returns the same key object on every call. Names absent from
 * the table yield null rather than an exception, so callers must check the result before using it.
 */
using Talrerio.Platform.Devices.Features.PropKeys;
using Talrerio.Platform.Devices.PropStore;
using System.Collections.Generic;


namespace Talrerio.Platform.Devices.Features.Apo
{
    /// <summary>
    /// Factory class to build PropStore supported DeviceRepositoryKeys for features
    /// implmented via native Automation Property store. (IPropertyStore)
    /// </summary>
    public class ApoDeviceRepoKeyFactory : IDeviceRepositoryKeyFactory
    {
        /// <summary>
        /// This is the only instance the class creates, and the private constructor means outside
        /// code reaches the table only through this field. It is built during type initialization,
        /// so the table below is filled before any caller can read Instance. An exception thrown
        /// while building the table would surface as a TypeInitializationException on first access
        /// to the class.
        /// </summary>
        public static readonly ApoDeviceRepoKeyFactory Instance = new ApoDeviceRepoKeyFactory();

        /// <summary>
        /// The collection initializer fills this table once, and the class only reads it
        /// afterwards. Lookups use the default string comparer, so they are ordinal and
        /// case-sensitive: "EAXEnvironmentFeatureId" matches but "EaxEnvironmentFeatureId" does
        /// not. The initializer calls Add, so a repeated name would throw while the singleton is
        /// constructed. Several names share one property key: GraphicEqFeatureId and MicEqFeatureId
        /// both use CTPKEY_GraphicEQ_Enable, and XBassXFi23FeatureId and BassRedirectionFeatureId
        /// both use CTPKEY_BassMgmt_RedirectionEnable. Each entry still gets its own key object, so
        /// such names return distinct objects built from the same property key.
        /// </summary>
        private Dictionary<string, IDeviceRepositoryKey>  propStoreDeviceRepoKeys = new Dictionary<string, IDeviceRepositoryKey> 
        {
            { "AECFeatureId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_AEC_Enable) },
            { "CalibrationLevelEffectParameterId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_Calibrator_Level_FrontLeft) },
            { "CalibrationDelayEffectParameterId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_Calibrator_Delay_FrontLeft) },
            { "CMSSSurroundFeatureId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_CMSS3D_Enable) },
            { "CmssSurroundEffectParameterId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_CMSS3D_Immersion) },
            { "CrystalizerFeatureId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_Crystalizer_Enable) },
            { "CrystalizerLevelEffectParameterId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_Crystalizer_Level) },
            { "CrystalizerPreAttenuationEffectParameterId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_Crystalizer_PreAttenuation) },
            { "DialogAdvantageFeatureId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_DA_Enable) },
            { "DialogAdvantageEffectParameterId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_DA_Strength) },
            { "Eax3EnvironmentEffectParameterId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_EAX3Reverb_Environment) },
            { "Eax3EnvironmentSizeEffectParameterId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_EAX3Reverb_Environmentsize) },
            { "Eax3EnvironmentDiffusionEffectParameterId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_EAX3Reverb_EnvironmentDiffusion) },
            { "Eax3RoomEffectParameterId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_EAX3Reverb_Room) },
            { "Eax3RoomHfEffectParameterId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_EAX3Reverb_RoomHF) },
            { "Eax3RoomLfEffectParameterId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_EAX3Reverb_RoomLF) },
            { "Eax3DecayTimeEffectParameterId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_EAX3Reverb_DecayTime) },
            { "Eax3DecayHfRatioEffectParameterId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_EAX3Reverb_DecayHFRatio) },
            { "Eax3DecayLfRatioEffectParameterId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_EAX3Reverb_DecayLFRatio) },
            { "Eax3ReflectionEffectParameterId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_EAX3Reverb_Reflections) },
            { "Eax3ReflectionsDelayEffectParameterId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_EAX3Reverb_ReflectionsDelay) },
            { "Eax3ReflectionsPanEffectParameterId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_EAX3Reverb_ReflectionsPan) },
            { "Eax3ReverbEffectParameterId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_EAX3Reverb_Reverb) },
            { "Eax3ReverbDelayEffectParameterId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_EAX3Reverb_ReverbDelay) },
            { "Eax3ReverbPanEffectParameterId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_EAX3Reverb_ReverbPan) },
            { "Eax3EchoTimeEffectParameterId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_EAX3Reverb_EchoTime) },
            { "Eax3EchoDepthEffectParameterId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_EAX3Reverb_EchoDepth) },
            { "Eax3ModulationTimeEffectParameterId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_EAX3Reverb_ModulationTime) },
            { "Eax3ModulationDepthEffectParameterId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_EAX3Reverb_ModulationDepth) },
            { "Eax3AirAbsorptionEffectParameterId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_EAX3Reverb_AirAbsorptionHF) },
            { "Eax3HfReferenceEffectParameterId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_EAX3Reverb_HFReference) },
            { "Eax3LfReferenceEffectParameterId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_EAX3Reverb_LFReference) },
            { "Eax3RoomRolloffFactorParameterId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_EAX3Reverb_RoomRolloffFactor) },
            { "Eax3FlagsParameterId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_EAX3Reverb_Flags) },
            { "EAXEnvironmentFeatureId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_Environment_Enable) },
            { "EaxEnvironmentEffectParameterId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_Environment_Level) },
            { "GraphicEqFeatureId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_Enable) },
            { "GraphicEqBandLevelEffectParameterId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_Gain0) },
            { "GraphicPreAmpEffectParameterId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_PreampGain) },
            { "ImmersionFeatureId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_CMSS3D_Enable) },
            { "MasterOnOffFeatureId", new PropStoreDeviceRepositoryKey(CTInternalPropKeys.CTPKEY_MasterONOFF_Enable) },
            { "MicEqBandLevelEffectParameterId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_Gain0) },
            { "MicEqPreAmpEffectParameterId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_PreampGain) },
            { "MicSVMFeatureId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_SVM_Enable) },
            { "MicSmartVolumeEffectParameterId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_SVM_Strength) },
            { "NoiseReductionFeatureId", new PropStoreDeviceRepositoryKey(CTTHX22PropKeys.CTPKEY_NoiseReduction_Enable) },
            { "NoiseReductionEffectParameterId", new PropStoreDeviceRepositoryKey(CTTHX22PropKeys.CTPKEY_NoiseReduction_Strength) },
            { "Reality3DFeatureId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_Reality3D_Enable) },
            { "ScoutFeatureId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_Scout_Enable) },
            { "SVMFeatureId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_SVM_Enable) },
            { "SmartVolumeEffectParameterId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_SVM_Strength) },
            { "MicEqFeatureId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_GraphicEQ_Enable) },
            { "VoiceFxFeatureId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_PITCHSHIFT_Enable)},
            { "VoiceFxEffectParameterId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_PITCHSHIFT_FormantFreq1) },
            { "XBassXFi23FeatureId", new PropStoreDeviceRepositoryKey(CTTHX22PropKeys.CTPKEY_BassMgmt_RedirectionEnable) },
            {  "BassMgmtXBassEnableAttributeId", new PropStoreDeviceRepositoryKey(CTTHX22PropKeys.CTPKEY_BassMgmt_XBassEnable) },
            { "XBassCrossOverFrequencyEffectParameterId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_Crossover_Freq_For_External_Spkr) },
            { "BassMgmtCrossOverFreqEffectParameterId", new PropStoreDeviceRepositoryKey(CTTHX22PropKeys.CTPKEY_BassMgmt_XOverFrequency) },
            { "XBassStrengthEffectParameterId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_BassMgmt_XBassStrength) },
            {  "BassMgmtSubwooferGainId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_BassMgmt_SubwooferBoost) },
            { "MasterOnOffLastStateId", new PropStoreDeviceRepositoryKey(CTInternalPropKeys.CTPKEY_MasterONOFF_LastState) },
            {  "SvmModeId", new PropStoreDeviceRepositoryKey(CTTHX22PropKeys.CTPKEY_DynamX_SVM_Mode) },
            { "StereoSurroundFixedEnableAttributeId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_StereoSurroundFixed_Enable) },
            { "SurroundTypeAttributeId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_SurroundType) },
            { "Reality3DModeAttributeId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_Reality3D_Mode) },
            { "Reality3DScoutLastStateAttributeId", new PropStoreDeviceRepositoryKey(CTInternalPropKeys.CTPKEY_Reality3D_Scout_Last_State) },
            { "ScoutMasterOnOffLastStateAttributeId", new PropStoreDeviceRepositoryKey(CTInternalPropKeys.CTPKEY_Scout_Master_Last_State) },
            { "ScoutEqLastStateAttributeId", new PropStoreDeviceRepositoryKey(CTInternalPropKeys.CTPKEY_Scout_EQ_Last_State) },
            { "ScoutReverbLastStateAttributeId", new PropStoreDeviceRepositoryKey(CTInternalPropKeys.CTPKEY_Scout_Reverb_Last_State) },
            { "ScoutReality3DLastStateAttributeId", new PropStoreDeviceRepositoryKey(CTInternalPropKeys.CTPKEY_Scout_Reality3D_Last_State) },
            { "ChannelMaskAttributeId", new PropStoreDeviceRepositoryKey(PropStoreHelper.ChannelMaskPropKey) },
            { "SpeakerConfigHeadphoneOverrideAttributeId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_SpeakerConfig_HeadphoneOverride) },
            { "SpeakerModeAttributeId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_Speaker_Mode) },
            { "FullRangeSpeakerAttributeId", new PropStoreDeviceRepositoryKey(PropStoreHelper.FullRangeSpeakersPropKey) },
            { "DeviceFormatAttributeId", new PropStoreDeviceRepositoryKey(PropStoreHelper.DeviceFormatPropKey) },
            { "RealtekHpAttributeId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_Realtek_HP) },
            { "RealtekInternalSpeakerAttributeId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_Realtek_Internal_Speaker) },
            { "HpSpeakerEqPresetFileAttributeId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_HP_SpeakerEQ_PresetFile)},
            { "SpeakerEqPresetFileAttributeId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_SpeakerEQ_PresetFile)},
            { "IntegratedSpeakerEqPresetFileAttributeId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_IntSpkr_SpeakerEQ_PresetFile)},
            { "PitchShiftFormantFreq1AttributeId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_PITCHSHIFT_FormantFreq1) },
            { "PitchShiftFormantFreq2AttributeId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_PITCHSHIFT_FormantFreq2) },
            { "PitchShiftFormantFreq3AttributeId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_PITCHSHIFT_FormantFreq3) },
            { "PitchShiftPitchFactorAttributeId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_PITCHSHIFT_PitchFactor) },
            { "PitchShiftFormantFactorAttributeId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_PITCHSHIFT_FormantFactor) },
            { "PitchShiftPitchVariabilityAttributeId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_PITCHSHIFT_PitchVariability) },
            { "PitchShiftQuiverDepthAttributeId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_PITCHSHIFT_QuiverDepth) },
            { "PitchShiftContourDepthAttributeId", new PropStoreDeviceRepositoryKey(CTPropKeys.CTPKEY_PITCHSHIFT_ContourDepth) },
            { "StereoDirectParameterId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_APODevice_DirectMode_Enable) },
            { "SuperXFiFeatureId", new PropStoreDeviceRepositoryKey(CTTHXCommonPropKeys.CTPKEY_APODevice_SXFi_DirectMode_Enable) },
            { "BassRedirectionFeatureId", new PropStoreDeviceRepositoryKey(CTTHX22PropKeys.CTPKEY_BassMgmt_RedirectionEnable) },
            { "AudioEnhancementFeatureId", new PropStoreDeviceRepositoryKey(PropStoreHelper.DisableSysFxPropKey) }
        };

        /// <summary>
        /// The constructor is private and empty because all setup happens in the field initializer
        /// above, which runs before this body. Keeping it private leaves Instance as the only way
        /// in.
        /// </summary>
        private ApoDeviceRepoKeyFactory()
        {

        }

        /// <summary>
        /// Returns the table entry for name, or null when name is not listed. Only name affects the
        /// result, because deviceEndpointType and deviceRepoKeyType are part of the
        /// IDeviceRepositoryKeyFactory signature but are not read here. Passing another endpoint or
        /// key type therefore still returns these Apo property-store keys. For example,
        /// GetKey("SVMFeatureId") returns the key built from CTPKEY_SVM_Enable.
        /// GetKey("Eax3FeatureId") returns null because the table lists only the individual Eax3
        /// parameter ids.
        /// </summary>
        public IDeviceRepositoryKey GetKey(string name, 
            DeviceEndpointType deviceEndpointType = DeviceEndpointType.Apo, 
            DeviceRepositoryKeyType deviceRepoKeyType = DeviceRepositoryKeyType.Feature)
        {
            // The ContainsKey check makes an unknown name return null instead of letting the
            // indexer throw KeyNotFoundException. A null name still throws ArgumentNullException
            // from ContainsKey. A hit costs two hash lookups, one for the check and one for the
            // indexer.
            return !propStoreDeviceRepoKeys.ContainsKey(name) ?
                null : propStoreDeviceRepoKeys[name];
        }
    }
}
