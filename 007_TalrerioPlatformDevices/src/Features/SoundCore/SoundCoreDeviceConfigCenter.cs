/*
 * Maps fixed string names to sound core repository keys, each a pair of a VellaZa feature id and a
 * parameter number within that feature. One shared instance holds the table, which a field
 * initializer builds when the type is first used. HasKey reports whether a name is present, and
 * GetKey returns the stored key or null. SoundCoreDeviceRepoKeyFactory forwards every request to
 * this instance. For indexed settings such as equalizer bands, callers derive further keys from a
 * stored base key with GenerateIndexedKey.
 */
using System.Collections.Generic;
using Talrerio.Platform.CoreAudio;

namespace Talrerio.Platform.Devices.Features.SoundCore
{
    /// <summary>
    /// Implements the IDeviceConfigCenter name lookup for sound core devices. Names are compared
    /// with the Dictionary's default string comparer, which is ordinal and case sensitive. A caller
    /// must pass a name exactly as it appears in the table, spelling and suffix included. Suffixes
    /// such as FeatureId, AttributeId or ParameterId are only part of the name; they do not change
    /// how the key is built or found. Several FeatureId names map to parameters other than an
    /// enable attribute.
    /// </summary>
    public class SoundCoreDeviceConfigCenter : IDeviceConfigCenter
    {
        /// <summary>
        /// Shared instance read by SoundCoreDeviceRepoKeyFactory. The static initializer creates
        /// it, so its table is built once, when the type is first touched. Its runtime type is
        /// always this base class, so a subclass that overrides GetKey does not change what the
        /// factory returns. If building the table throws, type initialization fails and every later
        /// use of the type throws TypeInitializationException.
        /// </summary>
        public static readonly SoundCoreDeviceConfigCenter Instance = new SoundCoreDeviceConfigCenter();

        /// <summary>
        /// Name to key table. Each value pairs a VellaZa._etFeature member with a parameter number
        /// cast to uint from that feature's attribute enum. The exception is
        /// DTSInteractiveEnableAttributeId, which uses the literal 1u and so does not follow
        /// changes to ATDTSConnect. The group comments do not decide the feature: the headphone
        /// entries under System Processing Control use the device control feature. Reusing a name
        /// makes the collection initializer throw ArgumentException during type initialization.
        /// Different names may share one key, and such keys compare equal. For example,
        /// XBassXFi23FeatureId and BassRedirectionFeatureId both give the bass management enable
        /// parameter.
        /// </summary>
        private Dictionary<string, IDeviceRepositoryKey> sndCoreDeviceRepoKeys = new Dictionary<string, IDeviceRepositoryKey>()
        {
            //SmartVolume Effect
            {"SVMFeatureId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_SmartVolume, (uint)VellaZa.ATSmartVolume.eATSmartVolume_Enable)},
            {"SmartVolumeEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_SmartVolume, (uint)VellaZa.ATSmartVolume.eATSmartVolume_Level)},
            {"SvmModeId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_SmartVolume, (uint)VellaZa.ATSmartVolume.eATSmartVolume_Mode)},
            {"SvmPlusModeAttributeId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_SmartVolume, (uint)VellaZa.ATSmartVolume.eATSmartVolume_SVM_PlusMode)},

            //CMSSSurround Effect
            {"CMSSSurroundFeatureId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_CMSS3D, (uint)VellaZa.ATCMSS3D.eATCMSS3D_Enable)},
            {"CmssSurroundEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_CMSS3D, (uint)VellaZa.ATCMSS3D.eATCMSS3D_Level)},
            {"CMSSModeAttributeId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_CMSS3D, (uint)VellaZa.ATCMSS3D.eATCMSS3D_Mode)},

            //DialogAdvantage Effect
            {"DialogAdvantageFeatureId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_DialogPlus, (uint)VellaZa.ATDialogPlus.eATDialogPlus_Enable)},
            {"DialogAdvantageEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_DialogPlus, (uint)VellaZa.ATDialogPlus.eATDialogPlus_Level)},
            {"DialogAdvantageModeAttributeId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_DialogPlus, (uint)VellaZa.ATDialogPlus.eATDialogPlus_Mode)},

            //Crystalizer Effect
            {"CrystalizerFeatureId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_Crystalizer, (uint)VellaZa.ATCrystalizer.eATCrystalizer_Enable)},
            {"CrystalizerLevelEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_Crystalizer, (uint)VellaZa.ATCrystalizer.eATCrystalizer_Level)},

            //XBass Effect
            {"XBassXFi23FeatureId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_BassManagement, (uint)VellaZa.ATBassManagement.eATBassManagement_Enable)},
            {"BassMgmtXBassEnableAttributeId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_XBass, (uint)VellaZa.ATXBassManagement.eATBassManagement_XBassEnable)},
            {"XBassCrossOverFrequencyEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_XBass, (uint)VellaZa.ATXBassManagement.eATBassManagement_XBassCrossOverFreq)},

            {"BassMgmtCrossOverFreqEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_BassManagement, (uint)VellaZa.ATBassManagement.eATBassManagement_CrossOverFreq)},
            {"XBassStrengthEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_XBass, (uint)VellaZa.ATXBassManagement.eATBassManagement_XBassBoostScale)},
            {"BassMgmtSubwooferGainId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_BassManagement, (uint)VellaZa.ATBassManagement.eATBassManagement_SpkrCalibrationLevel)},

            //GraphicEq Effect
            {"GraphicEqFeatureId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_GraphicEQ, (uint)VellaZa.ATGraphicEQ.eATGraphicEQ_Enable)},
            {"GraphicEqBandLevelEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_GraphicEQ, (uint)VellaZa.ATGraphicEQ.eATGraphicEQ_BandLevel + 0)},
            {"GraphicPreAmpEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_GraphicEQ, (uint)VellaZa.ATGraphicEQ.eATGraphicEQ_PreAmp)},

            //SpeakerCalibration Effect
            {"CalibrationDelayEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_SpeakerCalibrator, (uint)VellaZa.ATSpeakerCalibrator.eATSpeakerCalibrator_Temp_DelayValue)},
            {"CalibrationLevelEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_SpeakerCalibrator, (uint)VellaZa.ATSpeakerCalibrator.eATSpeakerCalibrator_Level)},

            //VIP VoiceFx Effect
            {"VoiceFxFeatureId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_VoiceFX, (uint)VellaZa.ATVIPVoiceFX.eATVIPVoiceFX_Enable)},
            {"PitchShiftFormantFreq1AttributeId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_VoiceFX, (uint)VellaZa.ATVIPVoiceFX.eATVIPVoiceFX_FormantFreq1)},
            {"PitchShiftFormantFreq2AttributeId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_VoiceFX, (uint)VellaZa.ATVIPVoiceFX.eATVIPVoiceFX_FormantFreq2)},
            {"PitchShiftFormantFreq3AttributeId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_VoiceFX, (uint)VellaZa.ATVIPVoiceFX.eATVIPVoiceFX_FormantFreq3)},
            {"PitchShiftPitchFactorAttributeId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_VoiceFX, (uint)VellaZa.ATVIPVoiceFX.eATVIPVoiceFX_PitchFactor)},
            {"PitchShiftFormantFactorAttributeId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_VoiceFX, (uint)VellaZa.ATVIPVoiceFX.eATVIPVoiceFX_FormantFactor)},
            {"PitchShiftPitchVariabilityAttributeId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_VoiceFX, (uint)VellaZa.ATVIPVoiceFX.eATVIPVoiceFX_PitchVariability)},
            {"PitchShiftQuiverDepthAttributeId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_VoiceFX, (uint)VellaZa.ATVIPVoiceFX.eATVIPVoiceFX_QuiverDepth)},
            {"PitchShiftContourDepthAttributeId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_VoiceFX, (uint)VellaZa.ATVIPVoiceFX.eATVIPVoiceFX_ContourDepth)},

            //VIP Noise Reduction Effect
            {"NoiseReductionFeatureId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_NoiseReduction, (uint)VellaZa.ATVIPNoiseReduction.eATVIPNoiseReduction_Enable)},
            {"NoiseReductionEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_NoiseReduction, (uint)VellaZa.ATVIPNoiseReduction.eATVIPNoiseReduction_Temp_Level)},
            {"NoiseReductionAutoEnabledEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_NoiseReduction, (uint)VellaZa.ATVIPNoiseReduction.eATVIPNoiseReduction_AutoEnable)},

            //VIP Far End Noise Reduction Effect
            {"FarEndNoiseReductionFeatureId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_FarEndNoiseReduction, (uint)VellaZa.ATVIPFarEndNoiseReduction.eATVIPFarEndNoiseReduction_Enable)},
            {"FarEndNoiseReductionEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_FarEndNoiseReduction, (uint)VellaZa.ATVIPFarEndNoiseReduction.eATVIPFarEndNoiseReduction_Level)},
            {"FarEndNoiseReductionAutoEnabledEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_FarEndNoiseReduction, (uint)VellaZa.ATVIPFarEndNoiseReduction.eATVIPFarEndNoiseReduction_AutoEnable)},
            {"FarEndNoiseReductionV2FeatureId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_FarEndNoiseReductionV2, (uint)VellaZa.ATVIPFarEndNoiseReductionV2.eATVIPFarEndNoiseReductionV2_Enable)},
            {"FarEndNoiseReductionV2CommAudioEnableEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_FarEndNoiseReductionV2, (uint)VellaZa.ATVIPFarEndNoiseReductionV2.eATVIPFarEndNoiseReductionV2_CommAudioEnable)},
            {"FarEndNoiseReductionV2SpeechDetectEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_FarEndNoiseReductionV2, (uint)VellaZa.ATVIPFarEndNoiseReductionV2.eATVIPFarEndNoiseReductionV2_SpeechDetect)},

            //VIP Voice Activity Detection Effect
            {"VoiceActivityDetectionFeatureId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_VoiceActivityDetection, (uint)VellaZa.ATVIPVoiceActivityDetection.eATVIPVoiceActivityDetection_Enable)},
            {"VoiceActivityDetectionThresholdModeEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_VoiceActivityDetection, (uint)VellaZa.ATVIPVoiceActivityDetection.eATVIPVoiceActivityDetection_ThresholdMode)},
            {"VoiceActivityDetectionPresetVoiceEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_VoiceActivityDetection, (uint)VellaZa.ATVIPVoiceActivityDetection.eATVIPVoiceActivityDetection_PresetVoice)},
            {"VoiceActivityDetectionPresetEnvironmentEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_VoiceActivityDetection, (uint)VellaZa.ATVIPVoiceActivityDetection.eATVIPVoiceActivityDetection_PresetEnvironment)},
            {"VoiceActivityDetectionMuteDelayEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_VoiceActivityDetection, (uint)VellaZa.ATVIPVoiceActivityDetection.eATVIPVoiceActivityDetection_MuteDelay)},
            {"VoiceActivityDetectionPresetMicrophoneEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_VoiceActivityDetection, (uint)VellaZa.ATVIPVoiceActivityDetection.eATVIPVoiceActivityDetection_PresetMicrophone)},
            {"VoiceActivityDetectionV2FeatureId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_VoiceActivityDetectionV2, (uint)VellaZa.ATVIPVoiceActivityDetectionV2.eATVIPVoiceActivityDetectionV2_Enable)},

            //VIP Microphone Smart Volume Effect
            {"MicSVMFeatureId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_MicSmartVolume, (uint)VellaZa.ATVipMicSmartVolume.eATVipMicSmartVolume_Enable)},
            {"MicSmartVolumeEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_MicSmartVolume, (uint)VellaZa.ATVipMicSmartVolume.eATVipMicSmartVolume_Temp_Level)},

            //VIP Microphone Equalizer Effect
            {"MicEqFeatureId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_MicEQ, (uint)VellaZa.ATVIPMicEQ.eATVIPMicEQ_Enable)},
            {"MicEqBandLevelEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_MicEQ, (uint)VellaZa.ATVIPMicEQ.eATVIPMicEQ_BandLevel + 0)},

            //VIP AEC Effect
            {"AECFeatureId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_AEC, (uint)VellaZa.ATVIPAEC.eATVIPAEC_Enable)},
            
            //EAX Environment Effect
            {"EAXEnvironmentFeatureId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_EAXEnvironment, (uint)VellaZa.ATEAXEnvironment.eATEAXEnvironment_Enable)},
            {"EaxEnvironmentEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_EAXEnvironment, (uint)VellaZa.ATEAXEnvironment.eATEAXEnvironment_Mode)},

            //EAX3 Preset Effect
            {"Eax3EnvironmentEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_EAX3, (uint)VellaZa.ATEax3.eATEax3_EnvironmentMode)},
            {"Eax3EnvironmentSizeEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_EAX3, (uint)VellaZa.ATEax3.eATEax3_EnvironmentSize)},
            {"Eax3EnvironmentDiffusionEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_EAX3, (uint)VellaZa.ATEax3.eATEax3_EnvironmentDiffusion)},
            {"Eax3RoomEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_EAX3, (uint)VellaZa.ATEax3.eATEax3_Room)},
            {"Eax3RoomHfEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_EAX3, (uint)VellaZa.ATEax3.eATEax3_RoomHF)},
            {"Eax3RoomLfEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_EAX3, (uint)VellaZa.ATEax3.eATEax3_RoomLF)},
            {"Eax3DecayTimeEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_EAX3, (uint)VellaZa.ATEax3.eATEax3_DecayTime)},
            {"Eax3DecayHfRatioEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_EAX3, (uint)VellaZa.ATEax3.eATEax3_DecayHFRatio)},
            {"Eax3DecayLfRatioEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_EAX3, (uint)VellaZa.ATEax3.eATEax3_DecayLFRatio)},
            {"Eax3ReflectionEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_EAX3, (uint)VellaZa.ATEax3.eATEax3_Reflections)},
            {"Eax3ReflectionsDelayEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_EAX3, (uint)VellaZa.ATEax3.eATEax3_ReflectionsDelay)},
            {"Eax3ReflectionsPanEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_EAX3, (uint)VellaZa.ATEax3.eATEax3_ReflectionsPan)},
            {"Eax3ReverbEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_EAX3, (uint)VellaZa.ATEax3.eATEax3_ReverbLevel)},
            {"Eax3ReverbDelayEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_EAX3, (uint)VellaZa.ATEax3.eATEax3_ReverbDelay)},
            {"Eax3ReverbPanEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_EAX3, (uint)VellaZa.ATEax3.eATEax3_ReverbPan)},
            {"Eax3EchoTimeEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_EAX3, (uint)VellaZa.ATEax3.eATEax3_EchoTime)},
            {"Eax3EchoDepthEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_EAX3, (uint)VellaZa.ATEax3.eATEax3_EchoDepth)},
            {"Eax3ModulationTimeEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_EAX3, (uint)VellaZa.ATEax3.eATEax3_ModulationTime)},
            {"Eax3ModulationDepthEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_EAX3, (uint)VellaZa.ATEax3.eATEax3_ModulationDepth)},
            {"Eax3AirAbsorptionEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_EAX3, (uint)VellaZa.ATEax3.eATEax3_AirAbsorption)},
            {"Eax3HfReferenceEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_EAX3, (uint)VellaZa.ATEax3.eATEax3_HFReference)},
            {"Eax3LfReferenceEffectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_EAX3, (uint)VellaZa.ATEax3.eATEax3_LFReference)},
            {"Eax3RoomRolloffFactorParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_EAX3, (uint)VellaZa.ATEax3.eATEax3_RoomRolloffFactor)},
            // The flags follow the room rolloff factor, as in the property store's EAX3 keys.
            {"Eax3FlagsParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_EAX3, (uint)VellaZa.ATEax3.eATEax3_RoomRolloffFactor + 1)},

            //Master Control Effects
            {"MasterOnOffFeatureId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_EfxMasterControl, (uint)VellaZa.Atxefx.eATxefx_Enable)},
            {"MasterVIPOnOffFeatureId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_EfxMasterControl, (uint)VellaZa.Atxefx.eATxefx_VIPEnable)},
            {"ScoutFeatureId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_EfxMasterControl, (uint)VellaZa.Atxefx.eATxefx_ScoutModeEnable)},

            //System Processing Control Effects
            {"SpeakerConfigAttributeId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_System_ProcessingControl, (uint)VellaZa.ATProcessingControl.eATProcessingControl_SpkrConfig)},
            {"EnumrateSpeakerConfigsAttributeId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_System_ProcessingControl, (uint)VellaZa.ATProcessingControl.eATProcessingControl_EnumSpkrConfig)},
            {"PhysicalSpeakerConfigAttributeId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_System_ProcessingControl, (uint)VellaZa.ATProcessingControl.eATProcessingControl_PhysSpkrConfig)},
            {"FullRangeSpeakerAttributeId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_System_ProcessingControl, (uint)VellaZa.ATProcessingControl.eATProcessingControl_FullRangeSpeakers)},
            {"HeadphoneLoadAttributeId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_System_MalcolmDeviceControl, (uint)VellaZa.ATSystemDeviceControl.eATSystemDeviceControl_HeadphoneLoad)},
            {"HeadphoneLoadRetainAttributeId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_System_MalcolmDeviceControl, (uint)VellaZa.ATSystemDeviceControl.eATSystemDeviceControl_LoadRetain)},
            {"HeadphoneOutputAttributeId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_System_MalcolmDeviceControl, (uint)VellaZa.ATSystemDeviceControl.eATSystemDeviceControl_HPOutput)},

            //VFX Effects
            {"VoiceFocusFeatureId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_MicArray, (uint)VellaZa.ATVIPMicArray.eATVIPMicArray_Enable)},
            {"VoiceFocusWedgeAngleParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_VIP_MicArray, (uint)VellaZa.ATVIPMicArray.eATVIPMicArray_WedgeAngle)},
            
            //Master Listing DSP Features - BEGIN
            
            //[System: Encoder]
            {"SPDIFSourceSelectFeatureId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_System_MalcolmDeviceControl, (uint)VellaZa.ATSystemDeviceControl.eATSystemDeviceControl_SpdifSrcSel)},

            {"EnumerateMultiplexInputAttributeId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_System_MalcolmDeviceControl, (uint)VellaZa.ATSystemDeviceControl.eATSystemDeviceControl_EnumMultiplexInput)},
            {"MultiplexInputAttributeId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_System_MalcolmDeviceControl, (uint)VellaZa.ATSystemDeviceControl.eATSystemDeviceControl_MultiplexInput)},
            {"DACFilterAttributeId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_System_MalcolmDeviceControl, (uint)VellaZa.ATSystemDeviceControl.eATSystemDeviceControl_DacFilter)},

            {"FentetiaDynamicRangeParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Decoder_FentetiaDigital, (uint)VellaZa.ETDecoderFentetiaDigital.eATDecoder_FentetiaDigital_DynamicRange)},
            {"FentetiaIndicatorParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Decoder_FentetiaDigital, (uint)VellaZa.ETDecoderFentetiaDigital.eATDecoder_FentetiaDigital_Indicator)},

            {"StereoDirectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_System_ProcessingControl, (uint)VellaZa.ATProcessingControl.eATProcessingControl_StereoDirectOutput)},
            {"SPDIFOutDirectParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_System_ProcessingControl, (uint)VellaZa.ATProcessingControl.eATProcessingControl_SpdifDirectOutput)},
            {"SpeakerHRTFParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_System_ProcessingControl, (uint)VellaZa.ATProcessingControl.eATProcessingControl_SpeakerHRTF)},

            {"MultiplexOutputFeatureId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_System_ProcessingControl, (uint)VellaZa.ATProcessingControl.eATProcessingControl_SelectMultiplexOutput)},
            {"MultiplexOutputParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_System_ProcessingControl, (uint)VellaZa.ATProcessingControl.eATProcessingControl_MultiplexOutput)},

            {"DACFilterEnumerableFeatureId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_System_MalcolmDeviceControl, (uint)VellaZa.ATSystemDeviceControl.eATSystemDeviceControl_EnumDacFilter)},
            {"DACFilterEnumerableParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_System_MalcolmDeviceControl, (uint)VellaZa.ATSystemDeviceControl.eATSystemDeviceControl_DacFilter)},

            //[Encoder: DTS Interactive]
            {"DTSInteractiveFeatureId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Encoder_DTSInteractive, (uint)VellaZa.ATDTSConnect.eATDTSConnect_Enable)},
            {"DTSInteractiveEnableAttributeId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Encoder_DTSInteractive, 1u)},
            {"DTSInteractiveModeAttributeId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Encoder_DTSInteractive, (uint)VellaZa.ATDTSConnect.eATDTSConnect_PCMMode)},
            {"DTSInteractiveGainAttributeId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Encoder_DTSInteractive, (uint)VellaZa.ATDTSConnect.eATDTSConnect_SampleGain)},

            //[Encoder: DD Live!]
            {"DDLiveFeatureId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Encoder_DDLive, (uint)VellaZa.ETEncoderDDLive.eATEncoder_DDLive_Enable)},

            //[Device: Microphone]
            {"MicBoostFeatureId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Device_MicrophoneControl, (uint)VellaZa.ATMicrophone.eATMicControl_BoostEnable)},
            {"MicBoostLevelParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Device_MicrophoneControl, (uint)VellaZa.ATMicrophone.eATMicControl_BoostLevel)},

            //[LED Control]
            {"NonEssentialLEDParameterId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_LEDControl, (uint)VellaZa.ETLed.eATLedControl_LEDState4)},
            {"UAC2AttributeId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Miscellaneous, (uint)VellaZa.ATMiscellaneous.eATMisc_EnableUAC2)},

            //[Bass Redirection]            
            {"BassRedirectionFeatureId", new SoundCoreDeviceRepositoryKey(VellaZa._etFeature.eFeature_Effects_BassManagement, (uint)VellaZa.ATBassManagement.eATBassManagement_Enable)},
        };

        /// <summary>
        /// Protected, so code outside the class hierarchy reaches the table only through Instance,
        /// while subclasses can still be created. The body is empty because the field initializer,
        /// which runs before it, builds the table. Every object, including each subclass instance,
        /// gets its own copy. The table field is private, so a subclass can change lookups only by
        /// overriding GetKey.
        /// </summary>
        protected SoundCoreDeviceConfigCenter()
        {
        }

        /// <summary>
        /// Not virtual, and it reads the private table directly. It answers only for names in this
        /// table, even when a subclass overrides GetKey to serve other names.
        /// </summary>
        public bool HasKey(string name)
        {
            // Dictionary.ContainsKey throws ArgumentNullException for a null name, so a null name
            // raises that exception instead of returning false.
            return sndCoreDeviceRepoKeys.ContainsKey(name);
        }

        /// <summary>
        /// Returns the key registered under the name, or null when there is none. It is virtual,
        /// but the factory calls it on the base Instance, so an override takes effect only for code
        /// holding the subclass object. A null name throws ArgumentNullException from ContainsKey
        /// before the null return is reached.
        /// </summary>
        public virtual IDeviceRepositoryKey GetKey(string name)
        {
            // An unknown name yields null instead of the KeyNotFoundException the indexer would
            // raise. The factory passes this null straight through to its callers. Only the
            // constructor fills the table, so an entry found here is still present at the indexer
            // read below.
            if (!sndCoreDeviceRepoKeys.ContainsKey(name))
            {
                return null;
            }

            // Returns the stored object itself, so every caller asking for the same name gets the
            // same instance. Its properties have no public setters. For
            // GraphicEqBandLevelEffectParameterId and MicEqBandLevelEffectParameterId, the stored
            // parameter is the band level base plus 0, the first band. Calling
            // GenerateIndexedKey(3) on that key returns a new key with parameter base + 3, Index 3
            // and HasIndex true, and leaves the stored key unchanged.
            return sndCoreDeviceRepoKeys[name];
        }
    }
}
