/*
 * Defines the integer parameter ids for each audio feature, plus the parameter value types and the
 * restore modes, with one enum per feature. Numbering restarts in every enum, so the same number
 * means different settings in different enums. Only a feature id sent alongside it, as _stParam
 * does with featureId, tells them apart. Most enums also carry a second group of members that
 * reuse existing values. These add no new ids, and because an enum value cannot record which name
 * produced it, Enum.ToString or a debugger may show either name.
 */
namespace VellaZa
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The twenty primary members use each id from 0 through 0x13 exactly once; the alias group
    /// below names only twelve of them, leaving the speaker model, preset, output-target and
    /// sample-rate ids reachable through the primary names alone.
    /// </summary>
    public enum _etParamProcessingControl
    {
        eParamProcessingControl_DirectMode = 7,
        eParamProcessingControl_EnumSpeakerConfig = 3,
        eParamProcessingControl_EnumSpeakersModel = 12,
        eParamProcessingControl_EnumSpeakersOutputTarget = 0x12,
        eParamProcessingControl_EnumSpeakersPreset = 15,
        eParamProcessingControl_EnumVIPSource = 6,
        eParamProcessingControl_HighPowerAmplifier = 11,
        eParamProcessingControl_MasterSampleRate = 5,
        eParamProcessingControl_PhysicalSpeakerConfig = 1,
        eParamProcessingControl_SizeSpeakerConfig = 2,
        eParamProcessingControl_SPDIFInPassThrough = 9,
        eParamProcessingControl_SPDIFOutPassThrough = 10,
        eParamProcessingControl_SpeakerConfig = 0,
        eParamProcessingControl_SpeakersHRTFMode = 0x11,
        eParamProcessingControl_SpeakersModel = 14,
        eParamProcessingControl_SpeakersModelInfo = 13,
        eParamProcessingControl_SpeakersOutputTarget = 0x13,
        eParamProcessingControl_SpeakersPreset = 0x10,
        eParamProcessingControl_StereoDirectMode = 8,
        eParamProcessingControl_VIPSourceSelect = 4,
        // names the device-control code uses for the same ids
        eSpeakerConfig = eParamProcessingControl_SpeakerConfig,
        ePhysicalSpeakerConfig = eParamProcessingControl_PhysicalSpeakerConfig,
        eSpeakerSizeConfig = eParamProcessingControl_SizeSpeakerConfig,
        eEnumSpeakerConfig = eParamProcessingControl_EnumSpeakerConfig,
        eSelectVoiceInputSource = eParamProcessingControl_VIPSourceSelect,
        eVoiceInputSourceInfoList = eParamProcessingControl_EnumVIPSource,
        eDirectMode = eParamProcessingControl_DirectMode,
        eStereoDirectMode = eParamProcessingControl_StereoDirectMode,
        eSpdifInPassThrough = eParamProcessingControl_SPDIFInPassThrough,
        eSpdifOutPassThrough = eParamProcessingControl_SPDIFOutPassThrough,
        eHighPowerAmplifier = eParamProcessingControl_HighPowerAmplifier,
        eHRTFMode = eParamProcessingControl_SpeakersHRTFMode
    }

    public enum _etParamProductInfo
    {
        eParamProductInfo_GUID = 0
    }

    /// <summary>
    /// Ids are shared within this enum's primary names too, not only by the aliases. HFCutOff and
    /// HFReference are both 20, and LFCutOff and LFReference are both 0x15. The Modulation and
    /// Detune names share 0x16, 0x17 and 0x1a.
    /// </summary>
    public enum _etParamReverb
    {
        eParamReverb_ActivePreset = 0x102,
        eParamReverb_AirAbsorptionHF = 13,
        eParamReverb_DecayHFLimit = 15,
        eParamReverb_DecayHFRatio = 5,
        eParamReverb_DecayLFRatio = 6,
        eParamReverb_DecayTime = 4,
        eParamReverb_DecayTimeScale = 14,
        eParamReverb_DetuneDepth = 0x17,
        eParamReverb_DetuneRate = 0x16,
        eParamReverb_DetuneRateScale = 0x1a,
        eParamReverb_Diffusion = 12,
        eParamReverb_EchoDepth = 0x18,
        eParamReverb_EchoRate = 0x19,
        eParamReverb_EchoRateScale = 0x1b,
        eParamReverb_Enable = 0,
        eParamReverb_EnumAllPresets = 0x101,
        /// <summary>
        /// Preset operations sit in a separate block above the continuous parameters (0 to 0x1f).
        /// EnumPreset is 0x100, EnumAllPresets 0x101, ActivePreset 0x102, SavePreset 0x103 and
        /// RemovePreset 260 (0x104). MicEQ and VoiceFX use the same block.
        /// </summary>
        eParamReverb_EnumPreset = 0x100,
        eParamReverb_HFCutOff = 20,
        eParamReverb_HFReference = 20,
        eParamReverb_LFCutOff = 0x15,
        eParamReverb_LFReference = 0x15,
        eParamReverb_ModulationDepth = 0x17,
        eParamReverb_ModulationRate = 0x16,
        eParamReverb_ModulationRateScale = 0x1a,
        eParamReverb_ReflectionsDelay = 8,
        eParamReverb_ReflectionsDelayScale = 0x11,
        eParamReverb_ReflectionsLevel = 7,
        eParamReverb_ReflectionsLevelScale = 0x10,
        eParamReverb_ReflectionsPanAzimuth = 0x1c,
        eParamReverb_ReflectionsPanDiverge = 0x1d,
        /// <summary>
        /// Written in decimal: 260 is 0x104, one past SavePreset at 0x103.
        /// </summary>
        eParamReverb_RemovePreset = 260,
        eParamReverb_ReverbDelay = 10,
        eParamReverb_ReverbDelayScale = 0x13,
        eParamReverb_ReverbLevel = 9,
        eParamReverb_ReverbLevelScale = 0x12,
        eParamReverb_ReverbPanAzimuth = 30,
        eParamReverb_ReverbPanDiverge = 0x1f,
        eParamReverb_RoomHF = 2,
        eParamReverb_RoomLevel = 1,
        eParamReverb_RoomLF = 3,
        eParamReverb_SavePreset = 0x103,
        eParamReverb_Size = 11,
        // names the device-control code uses for the same ids
        eReverbEnable = eParamReverb_Enable,
        eReverbEnumPreset = eParamReverb_EnumPreset,
        eReverbActivePreset = eParamReverb_ActivePreset,
        eReverbSavePreset = eParamReverb_SavePreset,
        eReverbRemovePreset = eParamReverb_RemovePreset
    }

    public enum _etParamSimpleSurround
    {
        eParamSimpleSurround_Enable = 0,
        eParamSimpleSurround_Level = 1,
        // names the device-control code uses for the same ids
        eSimpleSurroundEnable = eParamSimpleSurround_Enable,
        eSimpleSurroundValue = eParamSimpleSurround_Level
    }

    public enum _etParamSirenControl
    {
        eParamSirenControl_Enable = 0,
        // names the device-control code uses for the same ids
        eSirenEnable = eParamSirenControl_Enable
    }

    /// <summary>
    /// In the alias group, Mode (2) is named ReleaseTime and PlusMode (3) IntelligentTimeConstant.
    /// Code written with either name sends the same id.
    /// </summary>
    public enum _etParamSmartVolume
    {
        eParamSmartVolume_Enable = 0,
        eParamSmartVolume_Mode = 2,
        eParamSmartVolume_PlusMode = 3,
        eParamSmartVolume_Strength = 1,
        // names the device-control code uses for the same ids
        eAdaptiveDynamicRangeControlEnable = eParamSmartVolume_Enable,
        eAdaptiveDynamicRangeControlValue = eParamSmartVolume_Strength,
        eAdaptiveDynamicRangeControlReleaseTime = eParamSmartVolume_Mode,
        eAdaptiveDynamicRangeControlIntelligentTimeConstant = eParamSmartVolume_PlusMode
    }

    /// <summary>
    /// Per-speaker ids follow one order: FrontLeft, FrontRight, FrontCenter, LFE, RearLeft,
    /// RearRight, SurroundLeft, SurroundRight, numbered k = 0 to 7. Level is 1+k, Invert is 9+k and
    /// Delay is 17+k. For LFE, k = 3 gives Level 4, Invert 12 and Delay 20.
    /// </summary>
    public enum _etParamSpeakerCalibrator
    {
        eParamSpeakerCalibrator_CenterEQ = 0,
        eParamSpeakerCalibrator_FrontCenter_Delay = 0x13,
        eParamSpeakerCalibrator_FrontCenter_Invert = 11,
        eParamSpeakerCalibrator_FrontCenter_Level = 3,
        eParamSpeakerCalibrator_FrontLeft_Delay = 0x11,
        eParamSpeakerCalibrator_FrontLeft_Invert = 9,
        eParamSpeakerCalibrator_FrontLeft_Level = 1,
        eParamSpeakerCalibrator_FrontRight_Delay = 0x12,
        eParamSpeakerCalibrator_FrontRight_Invert = 10,
        eParamSpeakerCalibrator_FrontRight_Level = 2,
        eParamSpeakerCalibrator_LFE_Delay = 20,
        eParamSpeakerCalibrator_LFE_Invert = 12,
        eParamSpeakerCalibrator_LFE_Level = 4,
        /// <summary>
        /// MasterVolume (0x19) and Mute (0x1a) follow directly after the last delay id,
        /// SurroundRight_Delay at 0x18. MaxSpeakerDistance is set apart at 0x100.
        /// </summary>
        eParamSpeakerCalibrator_MasterVolume = 0x19,
        eParamSpeakerCalibrator_MaxSpeakerDistance = 0x100,
        eParamSpeakerCalibrator_Mute = 0x1a,
        eParamSpeakerCalibrator_RearLeft_Delay = 0x15,
        eParamSpeakerCalibrator_RearLeft_Invert = 13,
        eParamSpeakerCalibrator_RearLeft_Level = 5,
        eParamSpeakerCalibrator_RearRight_Delay = 0x16,
        eParamSpeakerCalibrator_RearRight_Invert = 14,
        eParamSpeakerCalibrator_RearRight_Level = 6,
        eParamSpeakerCalibrator_SurroundLeft_Delay = 0x17,
        eParamSpeakerCalibrator_SurroundLeft_Invert = 15,
        eParamSpeakerCalibrator_SurroundLeft_Level = 7,
        eParamSpeakerCalibrator_SurroundRight_Delay = 0x18,
        eParamSpeakerCalibrator_SurroundRight_Invert = 0x10,
        eParamSpeakerCalibrator_SurroundRight_Level = 8,
        // names the device-control code uses for the same ids
        eCenterEQ = eParamSpeakerCalibrator_CenterEQ,
        eFrontLeftLevel = eParamSpeakerCalibrator_FrontLeft_Level,
        eFrontLeftInvert = eParamSpeakerCalibrator_FrontLeft_Invert,
        eFrontLeftDelay = eParamSpeakerCalibrator_FrontLeft_Delay,
        eFrontRightLevel = eParamSpeakerCalibrator_FrontRight_Level,
        eFrontRightInvert = eParamSpeakerCalibrator_FrontRight_Invert,
        eFrontRightDelay = eParamSpeakerCalibrator_FrontRight_Delay,
        eFrontCenterLevel = eParamSpeakerCalibrator_FrontCenter_Level,
        eFrontCenterInvert = eParamSpeakerCalibrator_FrontCenter_Invert,
        eFrontCenterDelay = eParamSpeakerCalibrator_FrontCenter_Delay,
        eLFE_Level = eParamSpeakerCalibrator_LFE_Level,
        eLFE_Invert = eParamSpeakerCalibrator_LFE_Invert,
        eLFE_Delay = eParamSpeakerCalibrator_LFE_Delay,
        eRearLeftLevel = eParamSpeakerCalibrator_RearLeft_Level,
        eRearLeftInvert = eParamSpeakerCalibrator_RearLeft_Invert,
        eRearLeftDelay = eParamSpeakerCalibrator_RearLeft_Delay,
        eRearRightLevel = eParamSpeakerCalibrator_RearRight_Level,
        eRearRightInvert = eParamSpeakerCalibrator_RearRight_Invert,
        eRearRightDelay = eParamSpeakerCalibrator_RearRight_Delay,
        eSurroundLeftLevel = eParamSpeakerCalibrator_SurroundLeft_Level,
        eSurroundLeftInvert = eParamSpeakerCalibrator_SurroundLeft_Invert,
        eSurroundLeftDelay = eParamSpeakerCalibrator_SurroundLeft_Delay,
        eSurroundRightLevel = eParamSpeakerCalibrator_SurroundRight_Level,
        eSurroundRightInvert = eParamSpeakerCalibrator_SurroundRight_Invert,
        eSurroundRightDelay = eParamSpeakerCalibrator_SurroundRight_Delay,
        eMasterVolumeControl = eParamSpeakerCalibrator_MasterVolume,
        eMuteControl = eParamSpeakerCalibrator_Mute,
        eMax_speaker_distance = eParamSpeakerCalibrator_MaxSpeakerDistance
    }

    /// <summary>
    /// Ids 0 to 4 are each used once; two enumeration ids (2 and 3) sit between the bypass flag and
    /// the preset selector.
    /// </summary>
    public enum _etParamSpeakerEnhancement
    {
        eParamSpeakerEnhancement_BypassAttenuation = 1,
        eParamSpeakerEnhancement_EnumPreset = 2,
        eParamSpeakerEnhancement_EnumPresetV2 = 3,
        eParamSpeakerEnhancement_EQEnable = 0,
        eParamSpeakerEnhancement_Preset = 4,
        // names the device-control code uses for the same ids
        eCurrentSpeakerEQBandLevels = eParamSpeakerEnhancement_EQEnable,
        eEnumSpeakerEQ = eParamSpeakerEnhancement_EnumPreset,
        eSpeakerEQEnhancementPreset = eParamSpeakerEnhancement_EnumPresetV2,
        eSECurrentSpeakerEQBandLevel = eParamSpeakerEnhancement_Preset
    }

    public enum _etParamSurroundType
    {
        eParamSurroundType_Active = 0,
        // names the device-control code uses for the same ids
        eMalcolmActiveSurroundType = eParamSurroundType_Active
    }

    /// <summary>
    /// Two enumeration ids (0 and 1) come before the per-microphone type ids (2 and 3), and all
    /// four have aliases.
    /// </summary>
    public enum _etParamSystemMicrophoneConfig
    {
        eParamSystemMicrophoneConfig_EnumMicrophoneSource = 0,
        eParamSystemMicrophoneConfig_EnumMicrophoneType = 1,
        eParamSystemMicrophoneConfig_Mic1Type = 2,
        eParamSystemMicrophoneConfig_Mic2Type = 3,
        // names the device-control code uses for the same ids
        eSysMicrophoneConfigEnumSource = eParamSystemMicrophoneConfig_EnumMicrophoneSource,
        eSysMicrophoneConfigEnumType = eParamSystemMicrophoneConfig_EnumMicrophoneType,
        eSysMicrophoneConfigMic1Type = eParamSystemMicrophoneConfig_Mic1Type,
        eSysMicrophoneConfigMic2Type = eParamSystemMicrophoneConfig_Mic2Type
    }

    /// <summary>
    /// Float is 0, so a default or zero-filled type field reads as Float. Only Float and Dword have
    /// aliases.
    /// </summary>
    public enum _etParamType
    {
        eParamType_Bool = 1,
        eParamType_Dword = 2,
        eParamType_Float = 0,
        eParamType_LongInt = 3,
        eParamType_Select = 4,
        eParamType_VarSize = 5,
        // names the device-control code uses for the same ids
        eFLOAT = eParamType_Float,
        eDWORD = eParamType_Dword
    }

    /// <summary>
    /// Only Enable has an alias; the two current ids, 1 and 2, are reachable through their primary
    /// names alone.
    /// </summary>
    public enum _etParamUSBPowerOverdrive
    {
        eParamUSBPowerOverdrive_Enable = 0,
        eParamUSBPowerOverdrive_OffCurrent = 1,
        eParamUSBPowerOverdrive_OnCurrent = 2,
        // names the device-control code uses for the same ids
        eUSBPowerOverdriveEnable = eParamUSBPowerOverdrive_Enable
    }

    /// <summary>
    /// AutoDelay_Enable (2) and Acoust_DelayMs (1) have no alias.
    /// </summary>
    public enum _etParamVIP_AEC
    {
        eParamVIP_AEC_Acoust_DelayMs = 1,
        eParamVIP_AEC_AutoDelay_Enable = 2,
        eParamVIP_AEC_Enable = 0,
        // names the device-control code uses for the same ids
        eVIP_AECEnable = eParamVIP_AEC_Enable
    }

    /// <summary>
    /// The only member is -1, so the default value 0 of this type matches no named member, and
    /// Enum.IsDefined returns false for it.
    /// </summary>
    public enum _etParamVIP_DualMicEndFiring
    {
        eParamVIP_DualMicEndFiring_Invalid = -1
    }

    /// <summary>
    /// eVIP_MicArrayValue resolves to 2, the WedgeAngle id, not MicDistance (1). SourceAngle (3)
    /// has no alias.
    /// </summary>
    public enum _etParamVIP_MicArray
    {
        eParamVIP_MicArray_Enable = 0,
        eParamVIP_MicArray_MicDistance = 1,
        eParamVIP_MicArray_SourceAngle = 3,
        eParamVIP_MicArray_WedgeAngle = 2,
        // names the device-control code uses for the same ids
        eVIP_MicArrayEnable = eParamVIP_MicArray_Enable,
        eVIP_MicArrayValue = eParamVIP_MicArray_WedgeAngle
    }

    /// <summary>
    /// Each of the eight bands k = 0 to 7 has three ids: Level is 2+k, CenterFreq is 10+k and Width
    /// is 18+k. Band3, for example, gets Level 5, CenterFreq 13 and Width 0x15 (21). Enable is 0
    /// and PreampGain 1, and preset operations use the 0x100 to 0x104 block.
    /// </summary>
    public enum _etParamVIP_MicEQ
    {
        eParamVIP_MicEQ_ActivePreset = 0x102,
        eParamVIP_MicEQ_Band0_CenterFreq = 10,
        eParamVIP_MicEQ_Band0_Level = 2,
        eParamVIP_MicEQ_Band0_Width = 0x12,
        eParamVIP_MicEQ_Band1_CenterFreq = 11,
        eParamVIP_MicEQ_Band1_Level = 3,
        eParamVIP_MicEQ_Band1_Width = 0x13,
        eParamVIP_MicEQ_Band2_CenterFreq = 12,
        eParamVIP_MicEQ_Band2_Level = 4,
        eParamVIP_MicEQ_Band2_Width = 20,
        eParamVIP_MicEQ_Band3_CenterFreq = 13,
        eParamVIP_MicEQ_Band3_Level = 5,
        eParamVIP_MicEQ_Band3_Width = 0x15,
        eParamVIP_MicEQ_Band4_CenterFreq = 14,
        eParamVIP_MicEQ_Band4_Level = 6,
        eParamVIP_MicEQ_Band4_Width = 0x16,
        eParamVIP_MicEQ_Band5_CenterFreq = 15,
        eParamVIP_MicEQ_Band5_Level = 7,
        eParamVIP_MicEQ_Band5_Width = 0x17,
        eParamVIP_MicEQ_Band6_CenterFreq = 0x10,
        eParamVIP_MicEQ_Band6_Level = 8,
        eParamVIP_MicEQ_Band6_Width = 0x18,
        eParamVIP_MicEQ_Band7_CenterFreq = 0x11,
        eParamVIP_MicEQ_Band7_Level = 9,
        eParamVIP_MicEQ_Band7_Width = 0x19,
        eParamVIP_MicEQ_Enable = 0,
        eParamVIP_MicEQ_EnumAllPresets = 0x101,
        eParamVIP_MicEQ_EnumPreset = 0x100,
        eParamVIP_MicEQ_PreampGain = 1,
        eParamVIP_MicEQ_RemovePreset = 260,
        eParamVIP_MicEQ_SavePreset = 0x103,
        // names the device-control code uses for the same ids
        eVIP_MicEQ_Enable = eParamVIP_MicEQ_Enable,
        eVIP_MicEQ_PreampGain = eParamVIP_MicEQ_PreampGain,
        /// <summary>
        /// Alias band numbers count from one while the primary names count from zero:
        /// eVIP_MicEQ_Band1 is Band0_Level (2), and eVIP_MicEQ_Band8 is Band7_Level (9). No alias
        /// reaches the CenterFreq or Width ids.
        /// </summary>
        eVIP_MicEQ_Band1 = eParamVIP_MicEQ_Band0_Level,
        eVIP_MicEQ_Band2 = eParamVIP_MicEQ_Band1_Level,
        eVIP_MicEQ_Band3 = eParamVIP_MicEQ_Band2_Level,
        eVIP_MicEQ_Band4 = eParamVIP_MicEQ_Band3_Level,
        eVIP_MicEQ_Band5 = eParamVIP_MicEQ_Band4_Level,
        eVIP_MicEQ_Band6 = eParamVIP_MicEQ_Band5_Level,
        eVIP_MicEQ_Band7 = eParamVIP_MicEQ_Band6_Level,
        eVIP_MicEQ_Band8 = eParamVIP_MicEQ_Band7_Level,
        eVIP_MicEQ_EnumPreset = eParamVIP_MicEQ_EnumPreset,
        eVIP_MicEQ_ActivePreset = eParamVIP_MicEQ_ActivePreset,
        eVIP_MicEQ_SavePreset = eParamVIP_MicEQ_SavePreset,
        eVIP_MicEQ_RemovePreset = eParamVIP_MicEQ_RemovePreset
    }

    /// <summary>
    /// Both ids have aliases, with Strength exposed as eVIP_MicSmartVolumeValue (1).
    /// </summary>
    public enum _etParamVIP_MicSmartVolume
    {
        eParamVIP_MicSmartVolume_Enable = 0,
        eParamVIP_MicSmartVolume_Strength = 1,
        // names the device-control code uses for the same ids
        eVIP_MicSmartVolumeEnable = eParamVIP_MicSmartVolume_Enable,
        eVIP_MicSmartVolumeValue = eParamVIP_MicSmartVolume_Strength
    }

    /// <summary>
    /// eVIP_NoiseReductionLevel resolves to Strength (1); StrengthV2 (2) has no alias.
    /// </summary>
    public enum _etParamVIP_NoiseReduction
    {
        eParamVIP_NoiseReduction_Enable = 0,
        eParamVIP_NoiseReduction_Strength = 1,
        eParamVIP_NoiseReduction_StrengthV2 = 2,
        // names the device-control code uses for the same ids
        eVIP_NoiseReductionEnable = eParamVIP_NoiseReduction_Enable,
        eVIP_NoiseReductionLevel = eParamVIP_NoiseReduction_Strength
    }

    public enum _etParamVIP_Silencer
    {
        eParamVIP_Silencer_Enable = 0
    }

    /// <summary>
    /// The voice parameters occupy 1 to 8 with Enable at 0, and preset operations use the 0x100 to
    /// 0x104 block.
    /// </summary>
    public enum _etParamVIP_VoiceFX
    {
        eParamVIP_VoiceFX_ActivePreset = 0x102,
        eParamVIP_VoiceFX_ContourDepth = 8,
        eParamVIP_VoiceFX_Enable = 0,
        eParamVIP_VoiceFX_EnumAllPresets = 0x101,
        eParamVIP_VoiceFX_EnumPreset = 0x100,
        eParamVIP_VoiceFX_EnvelopeMod = 5,
        eParamVIP_VoiceFX_FormantFreq1 = 1,
        eParamVIP_VoiceFX_FormantFreq2 = 2,
        eParamVIP_VoiceFX_FormantFreq3 = 3,
        eParamVIP_VoiceFX_PitchMod = 4,
        eParamVIP_VoiceFX_PitchVariability = 6,
        eParamVIP_VoiceFX_QuiverDepth = 7,
        eParamVIP_VoiceFX_RemovePreset = 260,
        eParamVIP_VoiceFX_SavePreset = 0x103,
        // names the device-control code uses for the same ids
        eVIP_VoiceFX_Enable = eParamVIP_VoiceFX_Enable,
        eVIP_VoiceFX_F1 = eParamVIP_VoiceFX_FormantFreq1,
        eVIP_VoiceFX_F2 = eParamVIP_VoiceFX_FormantFreq2,
        eVIP_VoiceFX_F3 = eParamVIP_VoiceFX_FormantFreq3,
        eVIP_VoiceFX_Pitch = eParamVIP_VoiceFX_PitchMod,
        eVIP_VoiceFX_Modulation = eParamVIP_VoiceFX_EnvelopeMod,
        eVIP_VoiceFX_Variability = eParamVIP_VoiceFX_PitchVariability,
        eVIP_VoiceFX_Quiver = eParamVIP_VoiceFX_QuiverDepth,
        eVIP_VoiceFX_Formats = eParamVIP_VoiceFX_ContourDepth,
        eVIP_VoiceFX_EnumPreset = eParamVIP_VoiceFX_EnumPreset,
        eVIP_VoiceFX_ActivePreset = eParamVIP_VoiceFX_ActivePreset,
        eVIP_VoiceFX_SavePreset = eParamVIP_VoiceFX_SavePreset,
        eVIP_VoiceFX_RemovePreset = eParamVIP_VoiceFX_RemovePreset
    }

    public enum _etParamWaveTest
    {
        eParamWaveTest_SpeakerWhiteNoiseTest = 0
    }

    /// <summary>
    /// Strength is 1 and Freq_Hz is 2, so the declaration order does not follow the ids.
    /// </summary>
    public enum _etParamXBass
    {
        eParamXBass_Enable = 0,
        eParamXBass_Freq_Hz = 2,
        eParamXBass_Strength = 1,
        // names the device-control code uses for the same ids
        eXBassControlEnable = eParamXBass_Enable,
        eXBassControlValue = eParamXBass_Strength,
        eXBassControlFreq = eParamXBass_Freq_Hz
    }

    /// <summary>
    /// Twelve ids, 0 through 11, each used once, and the alias group renames every one of them
    /// one-to-one.
    /// </summary>
    public enum _etParamXena2Control
    {
        eParamXena2Control_BatteryChargingStatus = 6,
        eParamXena2Control_BatteryLevel = 4,
        eParamXena2Control_BatteryLevelStepSize = 5,
        eParamXena2Control_HeadsetStatus = 1,
        eParamXena2Control_Intensity = 3,
        eParamXena2Control_LowBattStatus = 7,
        eParamXena2Control_PollingInterval = 9,
        eParamXena2Control_Pulsation = 2,
        eParamXena2Control_RxVersion = 11,
        eParamXena2Control_SlotcardStatus = 0,
        eParamXena2Control_TxVersion = 10,
        eParamXena2Control_USBPowered = 8,
        // names the device-control code uses for the same ids
        eXena2SlotCardStatus = eParamXena2Control_SlotcardStatus,
        eXena2HeadsetStatus = eParamXena2Control_HeadsetStatus,
        eXena2LEDTransitionPulsation = eParamXena2Control_Pulsation,
        eXena2LEDTransitionIntensity = eParamXena2Control_Intensity,
        eXena2BattLevel = eParamXena2Control_BatteryLevel,
        eXena2BattLevelStepSize = eParamXena2Control_BatteryLevelStepSize,
        eXena2BattChargingStatus = eParamXena2Control_BatteryChargingStatus,
        eXena2LowBattStatus = eParamXena2Control_LowBattStatus,
        eXena2UsbPowered = eParamXena2Control_USBPowered,
        eXena2PollingInterval = eParamXena2Control_PollingInterval,
        eXena2TxVersion = eParamXena2Control_TxVersion,
        eXena2RxVersion = eParamXena2Control_RxVersion
    }

    /// <summary>
    /// LastState is 0, so a default or zero-filled value means last state. erlFactoryDefault
    /// resolves to Default (1), not InstallationDefault (2) or AllDefault (3), and those two have
    /// no alias.
    /// </summary>
    public enum _etRestoreState
    {
        eRestoreState_AllDefault = 3,
        eRestoreState_Default = 1,
        eRestoreState_InstallationDefault = 2,
        eRestoreState_LastState = 0,
        // names the device-control code uses for the same ids
        erlConfig = eRestoreState_LastState,
        erlFactoryDefault = eRestoreState_Default
    }
}
