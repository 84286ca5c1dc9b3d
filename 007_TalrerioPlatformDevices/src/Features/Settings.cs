/*
 * Declares the shared names the device layer uses: string keys for features and for effect
 * parameters, small enums for on/off state, endpoint kinds and repository key kinds, locations and
 * types, plus the delegate signature for property-change notifications. Nothing here holds state
 * or runs logic; every member is a compile-time constant, an enum or a delegate type, so consumers
 * depend on the exact strings and numbers. Const strings and enum values are copied into each
 * calling assembly at build time, so changing one requires rebuilding every user, and stored data
 * written with an old value will no longer match.
 */
namespace Talrerio.Platform.Devices.Features
{
    /// <summary>
    /// Off is 0 and On is 1 by declaration order, so (GenericOnOff)1 is On; inserting a member
    /// before On would shift its number and break stored 0/1 values.
    /// </summary>
    public enum GenericOnOff : int
    {
        Off,
        On
    }

    /// <summary>
    /// Every value here equals its constant's name except Eax3ReflectionsEffectParameterId. Values
    /// end in EffectParameterId or ParameterId, apart from BassMgmtSubwooferGainId and
    /// SuperXFiActiveMultiModeRoomResponseModeChannel.
    /// </summary>
    public static class EffectParameterIds
    {
        public const string CrystalizerLevelEffectParameterId = "CrystalizerLevelEffectParameterId";

        public const string CrystalizerPreAttenuationEffectParameterId = "CrystalizerPreAttenuationEffectParameterId";

        public const string DialogAdvantageEffectParameterId = "DialogAdvantageEffectParameterId";

        public const string SmartVolumeEffectParameterId = "SmartVolumeEffectParameterId";

        public const string CmssSurroundEffectParameterId = "CmssSurroundEffectParameterId";

        public const string EaxEnvironmentEffectParameterId = "EaxEnvironmentEffectParameterId";

        public const string XBassCrossOverFrequencyEffectParameterId = "XBassCrossOverFrequencyEffectParameterId";

        public const string XBassStrengthEffectParameterId = "XBassStrengthEffectParameterId";

        public const string BassMgmtCrossOverFreqEffectParameterId = "BassMgmtCrossOverFreqEffectParameterId";
        /// <summary>
        /// Name and value end in Id alone, with no ParameterId suffix, so a filter that picks
        /// parameter keys by that suffix would skip this one.
        /// </summary>
        public const string BassMgmtSubwooferGainId = "BassMgmtSubwooferGainId";

        public const string CalibrationLevelEffectParameterId = "CalibrationLevelEffectParameterId";

        public const string CalibrationDelayEffectParameterId = "CalibrationDelayEffectParameterId";

        /// <summary>
        /// No per-band key exists; one band-level string serves every band, and the pre-amp has its
        /// own key.
        /// </summary>
        public const string GraphicEqBandLevelEffectParameterId = "GraphicEqBandLevelEffectParameterId";
        public const string GraphicPreAmpEffectParameterId = "GraphicPreAmpEffectParameterId";

        /// <summary>
        /// The microphone EQ follows the same pair as the graphic EQ: one band-level key and one
        /// pre-amp key.
        /// </summary>
        public const string MicEqBandLevelEffectParameterId = "MicEqBandLevelEffectParameterId";
        public const string MicEqPreAmpEffectParameterId = "MicEqPreAmpEffectParameterId";

        public const string MicSmartVolumeEffectParameterId = "MicSmartVolumeEffectParameterId";

        public const string NoiseReductionEffectParameterId = "NoiseReductionEffectParameterId";
        public const string NoiseReductionAutoEnabledEffectParameterId = "NoiseReductionAutoEnabledEffectParameterId";

        /// <summary>
        /// Far-end noise reduction has the same level and auto-enable pair, plus two keys carrying
        /// V2 in their values; they share the V2 prefix with FarEndNoiseReductionV2FeatureId only
        /// by name.
        /// </summary>
        public const string FarEndNoiseReductionEffectParameterId = "FarEndNoiseReductionEffectParameterId";
        public const string FarEndNoiseReductionAutoEnabledEffectParameterId = "FarEndNoiseReductionAutoEnabledEffectParameterId";
        public const string FarEndNoiseReductionV2CommAudioEnableEffectParameterId = "FarEndNoiseReductionV2CommAudioEnableEffectParameterId";
        public const string FarEndNoiseReductionV2SpeechDetectEffectParameterId = "FarEndNoiseReductionV2SpeechDetectEffectParameterId";

        public const string AudioFormatParameterId = "AudioFormatParameterId";

        /// <summary>
        /// The five voice activity detection keys share a prefix and suffix; only the middle word
        /// (ThresholdMode, PresetVoice, PresetEnvironment, MuteDelay, PresetMicrophone) tells them
        /// apart.
        /// </summary>
        public const string VoiceActivityDetectionThresholdModeEffectParameterId = "VoiceActivityDetectionThresholdModeEffectParameterId";
        public const string VoiceActivityDetectionPresetVoiceEffectParameterId = "VoiceActivityDetectionPresetVoiceEffectParameterId";
        public const string VoiceActivityDetectionPresetEnvironmentEffectParameterId = "VoiceActivityDetectionPresetEnvironmentEffectParameterId";
        public const string VoiceActivityDetectionMuteDelayEffectParameterId = "VoiceActivityDetectionMuteDelayEffectParameterId";
        public const string VoiceActivityDetectionPresetMicrophoneEffectParameterId = "VoiceActivityDetectionPresetMicrophoneEffectParameterId";

        public const string VoiceFxEffectParameterId = "VoiceFxEffectParameterId";

        /// <summary>
        /// The Eax3 block has one key per reverb property; all end in EffectParameterId except
        /// RoomRolloffFactor and Flags, which end in ParameterId alone, so a suffix match must
        /// allow both.
        /// </summary>
        public const string Eax3EnvironmentEffectParameterId = "Eax3EnvironmentEffectParameterId";

        public const string Eax3EnvironmentSizeEffectParameterId = "Eax3EnvironmentSizeEffectParameterId";

        public const string Eax3EnvironmentDiffusionEffectParameterId = "Eax3EnvironmentDiffusionEffectParameterId";

        public const string Eax3RoomEffectParameterId = "Eax3RoomEffectParameterId";

        public const string Eax3RoomHfEffectParameterId = "Eax3RoomHfEffectParameterId";

        public const string Eax3RoomLfEffectParameterId = "Eax3RoomLfEffectParameterId";

        public const string Eax3DecayTimeEffectParameterId = "Eax3DecayTimeEffectParameterId";

        public const string Eax3DecayHfRatioEffectParameterId = "Eax3DecayHfRatioEffectParameterId";

        public const string Eax3DecayLfRatioEffectParameterId = "Eax3DecayLfRatioEffectParameterId";

        /// <summary>
        /// The value says Reflection, singular, while the name says Reflections; the neighbouring
        /// ReflectionsDelay and ReflectionsPan values keep the plural.
        /// </summary>
        public const string Eax3ReflectionsEffectParameterId = "Eax3ReflectionEffectParameterId";

        public const string Eax3ReflectionsDelayEffectParameterId = "Eax3ReflectionsDelayEffectParameterId";

        public const string Eax3ReflectionsPanEffectParameterId = "Eax3ReflectionsPanEffectParameterId";

        public const string Eax3ReverbEffectParameterId = "Eax3ReverbEffectParameterId";

        public const string Eax3ReverbDelayEffectParameterId = "Eax3ReverbDelayEffectParameterId";

        public const string Eax3ReverbPanEffectParameterId = "Eax3ReverbPanEffectParameterId";

        public const string Eax3EchoTimeEffectParameterId = "Eax3EchoTimeEffectParameterId";

        public const string Eax3EchoDepthEffectParameterId = "Eax3EchoDepthEffectParameterId";

        public const string Eax3ModulationTimeEffectParameterId = "Eax3ModulationTimeEffectParameterId";

        public const string Eax3ModulationDepthEffectParameterId = "Eax3ModulationDepthEffectParameterId";

        public const string Eax3AirAbsorptionEffectParameterId = "Eax3AirAbsorptionEffectParameterId";

        public const string Eax3HfReferenceEffectParameterId = "Eax3HfReferenceEffectParameterId";

        public const string Eax3LfReferenceEffectParameterId = "Eax3LfReferenceEffectParameterId";

        public const string Eax3RoomRolloffFactorParameterId = "Eax3RoomRolloffFactorParameterId";

        public const string Eax3FlagsParameterId = "Eax3FlagsParameterId";

        public const string VoiceFocusWedgeAngleParameterId = "VoiceFocusWedgeAngleParameterId";

        public const string FentetiaDynamicRangeParameterId = "FentetiaDynamicRangeParameterId";

        public const string FentetiaIndicatorParameterId = "FentetiaIndicatorParameterId";

        public const string StereoDirectParameterId = "StereoDirectParameterId";

        public const string SPDIFOutDirectParameterId = "SPDIFOutDirectParameterId";

        public const string SpeakerHRTFParameterId = "SpeakerHRTFParameterId";
        public const string MultiplexOutputParameterId = "MultiplexOutputParameterId";

        public const string DACFilterEnumerableParameterId = "DACFilterEnumerableParameterId";

        /// <summary>
        /// The SuperXFi keys cover room response, headphone compensation, product auth, user
        /// profile and channels; overlapping names such as SupportedMultiModeRRModeChannel and
        /// SupportedChannel are still distinct strings.
        /// </summary>
        public const string SuperXFiRoomResponseParameterId = "SuperXFiRoomResponseParameterId";
        public const string SuperXFiMultiModeRRSupportParameterId = "SuperXFiMultiModeRRSupportParameterId";
        public const string SuperXFiRRMetadataVersionParameterId = "SuperXFiRRMetadataVersionParameterId";
        public const string SuperXFiEnabledMultiModeRRModeParameterId = "SuperXFiEnabledMultiModeRRModeParameterId";
        public const string SuperXFiSupportedMultiModeRRModeChannelParameterId = "SuperXFiSupportedMultiModeRRModeChannelParameterId";
        public const string SuperXFiRRStoreOnlyParameterId = "SuperXFiRRStoreOnlyParameterId";
        public const string SuperXFiHeadphoneCompensationParameterId = "SuperXFiHeadphoneCompensationParameterId";
        public const string SuperXFiProductAuthIdParameterId = "SuperXFiProductAuthIdParameterId";
        public const string SuperXFiUserProfileParameterId = "SuperXFiUserProfileParameterId";
        public const string SuperXFiSupportedChannelParameterId = "SuperXFiSupportedChannelParameterId";
        public const string SuperXFiHeadphoneCompensationFormatParameterId = "SuperXFiHeadphoneCompensationFormatParameterId";
        /// <summary>
        /// This key has no ParameterId suffix in name or value, and it spells out RoomResponse
        /// where its neighbours abbreviate to RR.
        /// </summary>
        public const string SuperXFiActiveMultiModeRoomResponseModeChannel = "SuperXFiActiveMultiModeRoomResponseModeChannel";
        public const string SuperXFiActiveHpInfoParameterId = "SuperXFiActiveHpInfoParameterId";

        /// <summary>
        /// Version, factory reset, update, update start and serial each get their own key;
        /// FirmwareUpdate and FirmwareUpdateStart differ only by the word Start.
        /// </summary>
        public const string FirmwareVersionParameterId = "FirmwareVersionParameterId";
        public const string FirmwareFactoryResetParameterId = "FirmwareFactoryResetParameterId";
        public const string FirmwareUpdateParameterId = "FirmwareUpdateParameterId";
        public const string FirmwareUpdateStartParameterId = "FirmwareUpdateStartParameterId";
        public const string FirmwareSerialParameterId = "FirmwareSerialParameterId";

        /// <summary>
        /// Charging and low battery are two separate status keys; BatteryLevelParameterId below is
        /// a third key that does not share the BatteryStatus prefix.
        /// </summary>
        public const string BatteryStatusChargingParameterId = "BatteryStatusChargingParameterId";
        public const string BatteryStatusLowBatteryParameterId = "BatteryStatusLowBatteryParameterId";

        public const string BatteryLevelParameterId = "BatteryLevelParameterId";
        public const string DeviceConnectionModeParameterId = "DeviceConnectionModeParameterId";
        public const string MicBoostLevelParameterId = "MicBoostLevelParameterId";
        public const string NonEssentialLEDParameterId = "NonEssentialLEDParameterId";

        public const string LightingSingleColorParameterId = "LightingSingleColorParameterId";
        public const string LightingColorRangeParameterId = "LightingColorRangeParameterId";
        public const string LightingSpeedParameterId = "LightingSpeedParameterId";
        public const string LightingMotionParameterId = "LightingMotionParameterId";

        public const string SpeakerConfigFirmwareParameterId = "SpeakerConfigFirmwareParameterId";

        public const string HeadphoneGainParameterId = "HeadphoneGainParameterId";
        /// <summary>
        /// Saving headphone gain has its own key apart from the gain itself, matching the separate
        /// HeadphoneGainFeatureId and HeadphoneGainSaveFeatureId entries.
        /// </summary>
        public const string HeadphoneGainSaveParameterId = "HeadphoneGainSaveParameterId";

        public const string DeviceEQParameterId = "DeviceEQParameterId";
        public const string DeviceEQCountParameterId = "DeviceEQCountParameterId";
        public const string DeviceEQInfoSpeakerParameterId = "DeviceEQInfoSpeakerParameterId";
        public const string DeviceEQInfoHeadphoneParameterId = "DeviceEQInfoHeadphoneParameterId";

        public const string AudioPromptParameterId = "AudioPromptParameterId";

        public const string StereoMicParameterId = "StereoMicParameterId";
        public const string GameLevelParameterId = "GameLevelParameterId";
        public const string VoiceLevelParameterId = "VoiceLevelParameterId";

        /// <summary>
        /// Device mode and feature mode are separate keys; they share only the MusicCall prefix
        /// with MusicCallFeatureId.
        /// </summary>
        public const string MusicCallDeviceModeParameterId = "MusicCallDeviceModeParameterId";
        public const string MusicCallFeatureModeParameterId = "MusicCallFeatureModeParameterId";
    }

    /// <summary>
    /// Names features by string; every value equals its constant's name except two, noted at those
    /// entries.
    /// </summary>
    public static class FeatureIds
    {
        public const string ScoutFeatureId = "ScoutFeatureId";

        public const string MasterOnOffFeatureId = "MasterOnOffFeatureId";

        /// <summary>
        /// The value carries an extra Surround word (CMSSSurroundFeatureId), so it cannot be
        /// rebuilt from the constant's name.
        /// </summary>
        public const string CMSSFeatureId = "CMSSSurroundFeatureId";

        public const string ImmersionFeatureId = "ImmersionFeatureId";

        public const string DialogAdvantageFeatureId = "DialogAdvantageFeatureId";

        public const string SVMFeatureId = "SVMFeatureId";

        public const string CrystalizerFeatureId = "CrystalizerFeatureId";

        public const string GraphicEqFeatureId = "GraphicEqFeatureId";

        public const string XBassXFi23FeatureId = "XBassXFi23FeatureId";

        public const string XBassMgmtXFi23FeatureId = "XBassMgmtXFi23FeatureId";

        public const string EAXEnvironmentFeatureId = "EAXEnvironmentFeatureId";

        public const string CalibrationFeatureId = "CalibrationFeatureId";

        public const string AudioPositionFeatureId = "AudioPositionFeatureId";

        public const string MicSVMFeatureId = "MicSVMFeatureId";

        public const string NoiseReductionFeatureId = "NoiseReductionFeatureId";

        public const string FarEndNoiseReductionFeatureId = "FarEndNoiseReductionFeatureId";
        /// <summary>
        /// V2 variants are their own keys; nothing here maps a feature to its V2 form.
        /// </summary>
        public const string FarEndNoiseReductionV2FeatureId = "FarEndNoiseReductionV2FeatureId";

        public const string MixerFeatureId = "MixerFeatureId";

        public const string AudioFormatFeatureId = "AudioFormatFeatureId";

        public const string VoiceActivityDetectionFeatureId = "VoiceActivityDetectionFeatureId";
        /// <summary>
        /// Same as the noise reduction pair: the V2 key stands alone, with no link to the first
        /// version.
        /// </summary>
        public const string VoiceActivityDetectionV2FeatureId = "VoiceActivityDetectionV2FeatureId";

        public const string VoiceFxFeatureId = "VoiceFxFeatureId";

        public const string MicEqFeatureId = "MicEqFeatureId";

        public const string AECFeatureId = "AECFeatureId";

        public const string SpeakerConfigFeatureId = "SpeakerConfigFeatureId";

        public const string SpeakerEqFeatureId = "SpeakerEqFeatureId";

        public const string Eax3FeatureId = "Eax3FeatureId";

        public const string Reality3DFeatureId = "Reality3DFeatureId";

        public const string HeadphoneLoadFeatureId = "HeadphoneLoadFeatureId";

        public const string HeadphoneOutputFeatureId = "HeadphoneOutputFeatureId";

        public const string VoiceFocusFeatureId = "VoiceFocusFeatureId";

        public const string MasterVIPOnOffFeatureId = "MasterVIPOnOffFeatureId";

        public const string SPDIFSourceSelectFeatureId = "SPDIFSourceSelectFeatureId";

        public const string MultiplexInputFeatureId = "MultiplexInputFeatureId";

        public const string MultiplexOutputFeatureId = "MultiplexOutputFeatureId";

        public const string FentetiaFeatureId = "FentetiaFeatureId";

        public const string DACFilterFeatureId = "DACFilterFeatureId";

        public const string StereoDirectFeatureId = "StereoDirectFeatureId";

        public const string SPDIFOutDirectFeatureId = "SPDIFOutDirectFeatureId";

        public const string SpeakerHRTFFeatureId = "SpeakerHRTFFeatureId";

        public const string VoicingEqFeatureId = "VoicingEqFeatureId";

        /// <summary>
        /// Since DACFilterEnumerableFeatureId contains DACFilter as a prefix, a StartsWith or
        /// Contains match on DACFilterFeatureId-style text would hit both; compare whole strings.
        /// </summary>
        public const string DACFilterEnumerableFeatureId = "DACFilterEnumerableFeatureId";

        public const string AudioProfileFeatureId = "AudioProfileFeatureId";

        public const string SuperXFiFeatureId = "SuperXFiFeatureId";

        public const string SuperXFiHPCompFeatureId = "SuperXFiHPCompFeatureId";

        public const string FirmwareFeatureId = "FirmwareFeatureId";

        public const string DDLiveFeatureId = "DDLiveFeatureId";

        public const string DTSInteractiveFeatureId = "DTSInteractiveFeatureId";

        public const string MicBoostFeatureId = "MicBoostFeatureId";

        public const string NonEssentialLEDFeatureId = "NonEssentialLEDFeatureId";

        public const string LightingFeatureId = "LightingFeatureId";

        /// <summary>
        /// The name is plural (Features) and the value singular (DeviceStatusFeatureId); compare
        /// against the constant, not against the typed name.
        /// </summary>
        public const string DeviceStatusFeaturesId = "DeviceStatusFeatureId";

        public const string HeadphoneGainFeatureId = "HeadphoneGainFeatureId";
        public const string HeadphoneGainSaveFeatureId = "HeadphoneGainSaveFeatureId";

        public const string DeviceEQFeatureId = "DeviceEQFeatureId";

        public const string AudioPromptFeatureId = "AudioPromptFeatureId";

        public const string StereoMicFeatureId = "StereoMicFeatureId";
        public const string GameVoiceFeatureId = "GameVoiceFeatureId";

        public const string BassRedirectionFeatureId = "BassRedirectionFeatureId";

        public const string AudioEnhancementFeatureId = "AudioEnhancementFeatureId";

        public const string UAC2FeatureId = "UAC2FeatureId";

        public const string MusicCallFeatureId = "MusicCallFeatureId";
    }

    /// <summary>
    /// Endpoint kinds with explicit numbers; Unknown is 0, which is also what an unset field or
    /// default(DeviceEndpointType) holds.
    /// </summary>
    public enum DeviceEndpointType
    {
        Unknown = 0,
        Apo = 1,
        /// <summary>
        /// SoundCore, HID and CDC also appear in DeviceRepositoryType, but with other numbers: here
        /// 2, 4 and 5, there 1, 2 and 3. Casting one enum to the other through int therefore
        /// changes the name, and HID's 4 becomes an undefined repository value.
        /// </summary>
        SoundCore = 2,
        SoundCoreSub = 3,
        HID = 4,
        CDC = 5
    }

    /// <summary>
    /// Handlers receive one event object and return void, so the code that raises it gets nothing
    /// back from them.
    /// </summary>
    public delegate void DevicePropertyChangedEventDelegate(DevicePropertyChangedEvent devicePropertyChangedEvent);

    /// <summary>
    /// Feature is 0, so an unset key type reads as Feature.
    /// </summary>
    public enum DeviceRepositoryKeyType
    {
        Feature = 0,
        Effect = 1,
    }

    /// <summary>
    /// Microsoft is 0, so an unset location reads as Microsoft.
    /// </summary>
    public enum DeviceRepositoryLocation
    {
        Microsoft = 0,
        Talrerio = 1,
    }

    /// <summary>
    /// Because PackageRepo and CDC share the value 3, they compare equal, a switch cannot list both
    /// as cases, and Enum.ToString or Enum.GetName on 3 may return either name, so code that logs
    /// or parses names should accept both.
    /// </summary>
    public enum DeviceRepositoryType
    {
        /// <summary>
        /// PropertyStore is 0, which is what an unset repository type holds.
        /// </summary>
        PropertyStore = 0,
        SoundCore = 1,
        HID = 2,
        CDC = 3,

        // Another name callers use: the package repository's product list narrows the CDC list.
        PackageRepo = CDC,
    }
}
