/*
 * Declares the integer ids that select a device feature and, within it, a parameter. _etFeature
 * picks the feature and the _etParam* enum of that feature picks the parameter, while the AT*,
 * Atxefx and ET* enums give parameter ids under attribute names. Nothing here runs: every member
 * is a compile-time constant, and a member with no explicit value is one more than the member
 * before it. Several enums give two names to one id, and Enum.ToString or Enum.GetName on such a
 * value may return either name.
 */
namespace VellaZa
{
    using System.Runtime.InteropServices;

    // Interop enums before _etParamProcessingControl (see CTSoundInterfaceDB.cs). Where no caller
    // fixes a value the ids run from 0 in the order listed; a second name for one id is an alias.

    public enum _etContext
    {
        /// <summary>
        /// default(_etContext) is 0, not this value, so a field or array element left unset does
        /// not read as invalid; only an explicit assignment gives -1.
        /// </summary>
        eContext_Invalid = -1
    }

    public enum _etDirectMonitorInputSource
    {
    }

    public enum _etEventMask
    {
    }

    /// <summary>
    /// The high nibble groups features: 0 system, 1 playback effects, 2 decoders, 3 voice input
    /// processing, 4 encoders. 0x30000004 (mic reverb) and 0x80000001 (surround type) are used
    /// by callers as raw values and are kept free here. No caller fixes the ids of the comms kit's
    /// voice features (0x30000009 to 0x3000000C); they take the next free ids of their group.
    /// </summary>
    public enum _etFeature
    {
        /// <summary>
        /// Within each group the low 28 bits start at 1, so the group is (uint)value &gt;&gt; 28
        /// and the index is value &amp; 0x0FFFFFFF; for 0x10000005 that gives group 1, index 5. No
        /// member is 0, so default(_etFeature) names no feature.
        /// </summary>
        efxMalcolmDeviceControl = 0x00000001,
        efxProcessingControl = 0x00000002,
        efxHWProfileControl = 0x00000003,
        efxEfxMasterControl = 0x00000004,
        efxUSBPowerOverdrive = 0x00000005,
        efxEffectsProfile = 0x00000006,
        efxDeviceControlPermission = 0x00000007,
        efxBluetoothAutoConnect = 0x00000008,
        efxXena2Control = 0x00000009,
        efxDirectMonitorControl = 0x0000000A,
        efxBattery = 0x0000000B,
        efxLEDControl = 0x0000000C,
        efxMiscellaneous = 0x0000000D,
        efxSystemMicrophoneConfig = 0x0000000E,
        efxDeviceMicrophoneControl = 0x0000000F,
        efxSirenControl = 0x00000010,
        efxANC = 0x00000011,
        /// <summary>
        /// The playback group starts again at 1 and runs without gaps to efxCustomEQ at 0x1000000F,
        /// its fifteenth id.
        /// </summary>
        efxCMSS3D = 0x10000001,
        efxDialogPlus = 0x10000002,
        efxSmartVolume = 0x10000003,
        efxCrystalizer = 0x10000004,
        efxGraphicEQ = 0x10000005,
        efxXBassControl = 0x10000006,
        efxBassManagement = 0x10000007,
        efxSpeakerEnhancement = 0x10000008,
        efxSpeakerCalibrator = 0x10000009,
        efxSimpleSurround = 0x1000000A,
        efxEAXEnvironment = 0x1000000B,
        efxEAX3 = 0x1000000C,
        efxReverb = 0x1000000D,
        efxPitchShift = 0x1000000E,
        efxCustomEQ = 0x1000000F,
        /// <summary>
        /// The decoder group holds ids 1 to 3 only.
        /// </summary>
        efxFentetiaDigital = 0x20000001,
        efxDTS = 0x20000002,
        efxFentetiaTrueHD = 0x20000003,
        efxVIP_VoiceFX = 0x30000001,
        efxVIP_Silencer = 0x30000002,
        efxVIP_NoiseReduction = 0x30000003,
        efxVIP_AEC = 0x30000005,
        efxVIP_MicArray = 0x30000006,
        efxVIP_MicSmartVolume = 0x30000007,
        efxVIP_MicEQ = 0x30000008,
        efxVIP_VoiceActivityDetection = 0x30000009,
        efxVIP_VoiceActivityDetectionV2 = 0x3000000A,
        efxVIP_FarEndNoiseReduction = 0x3000000B,
        efxVIP_FarEndNoiseReductionV2 = 0x3000000C,
        /// <summary>
        /// 0x30000011, 0x30000017 and 0x30000018 are 0x10 above VoiceFX, MicSmartVolume and MicEQ,
        /// and 0x30000014 is 0x10 above the raw 0x30000004. The ids 0x30000012, 0x30000013,
        /// 0x30000015 and 0x30000016 have no name, so casting one of them gives an unnamed
        /// _etFeature.
        /// </summary>
        efxVIP_VoiceFX2 = 0x30000011,
        /// <summary>
        /// By its high nibble this id sits in group 3, while efxReverb (0x1000000D) is in group 1.
        /// </summary>
        efxReverb2 = 0x30000014,
        efxVIP_MicSmartVolume2 = 0x30000017,
        efxVIP_MicEQ2 = 0x30000018,
        /// <summary>
        /// The encoder group holds ids 1 and 2 only.
        /// </summary>
        efxDDLive = 0x40000001,
        efxDTSInteractive = 0x40000002,
        /// <summary>
        /// From here on each member is a second name for an id above and adds no new id. A switch
        /// with case labels for both an efx name and its alias fails to compile as a duplicate
        /// case. Not every feature has an alias: efxHWProfileControl and efxReverb, for example,
        /// have none.
        /// </summary>
        eFeature_System_MalcolmDeviceControl = efxMalcolmDeviceControl,
        eFeature_System_ProcessingControl = efxProcessingControl,
        eFeature_EfxMasterControl = efxEfxMasterControl,
        eFeature_LEDControl = efxLEDControl,
        eFeature_Miscellaneous = efxMiscellaneous,
        eFeature_Device_MicrophoneControl = efxDeviceMicrophoneControl,
        eFeature_Effects_CMSS3D = efxCMSS3D,
        eFeature_Effects_DialogPlus = efxDialogPlus,
        eFeature_Effects_SmartVolume = efxSmartVolume,
        eFeature_Effects_Crystalizer = efxCrystalizer,
        eFeature_Effects_GraphicEQ = efxGraphicEQ,
        eFeature_Effects_XBass = efxXBassControl,
        eFeature_Effects_BassManagement = efxBassManagement,
        eFeature_Effects_SpeakerEnhancement = efxSpeakerEnhancement,
        eFeature_Effects_SpeakerCalibrator = efxSpeakerCalibrator,
        eFeature_Effects_EAXEnvironment = efxEAXEnvironment,
        eFeature_Effects_EAX3 = efxEAX3,
        eFeature_Effects_CustomEQ = efxCustomEQ,
        /// <summary>
        /// efxFentetiaDigital is the only decoder feature with an alias; efxDTS and
        /// efxFentetiaTrueHD have none.
        /// </summary>
        eFeature_Decoder_FentetiaDigital = efxFentetiaDigital,
        /// <summary>
        /// The voice-group aliases use the Effects_ prefix like the playback ones; efxVIP_Silencer
        /// and the 0x3000001x ids have no alias.
        /// </summary>
        eFeature_Effects_VIP_VoiceFX = efxVIP_VoiceFX,
        eFeature_Effects_VIP_NoiseReduction = efxVIP_NoiseReduction,
        eFeature_Effects_VIP_AEC = efxVIP_AEC,
        eFeature_Effects_VIP_MicArray = efxVIP_MicArray,
        eFeature_Effects_VIP_MicSmartVolume = efxVIP_MicSmartVolume,
        eFeature_Effects_VIP_MicEQ = efxVIP_MicEQ,
        eFeature_Effects_VIP_VoiceActivityDetection = efxVIP_VoiceActivityDetection,
        eFeature_Effects_VIP_VoiceActivityDetectionV2 = efxVIP_VoiceActivityDetectionV2,
        eFeature_Effects_VIP_FarEndNoiseReduction = efxVIP_FarEndNoiseReduction,
        eFeature_Effects_VIP_FarEndNoiseReductionV2 = efxVIP_FarEndNoiseReductionV2,
        eFeature_Encoder_DDLive = efxDDLive,
        eFeature_Encoder_DTSInteractive = efxDTSInteractive
    }

    public enum _etHardwareInfoType
    {
        /// <summary>
        /// Two names for the only id. Because 0 is also default(_etHardwareInfoType), an unset
        /// value selects this one.
        /// </summary>
        ehwEndpointID = 0,
        eHardwareInfoType_EndpointId = 0
    }

    public enum _etMicrophoneConfigSource
    {
    }

    public enum _etParam
    {
    }

    public enum _etParamANC
    {
        eANCEnable = 0
    }

    public enum _etParamBassManagement
    {
        eSubWooferManageEnable = 0,
        eSubWooferManageCutOffFrequency = 1,
        eSubWooferManageBoostEnable = 2
    }

    public enum _etParamBattery
    {
        eBatteryLevel = 0,
        eBatteryStatus = 1,
        eBatteryInfo = 2
    }

    public enum _etParamBluetoothAutoConnect
    {
        eBluetoothAutoConnectEnable = 0
    }

    public enum _etParamCMSS3D
    {
        eCMSS3DEnable = 0,
        eCMSS3DValue = 1,
        eCMSS3DMode = 2
    }

    /// <summary>
    /// Reverb parameter ids under their common names; callers cast them to _etParamReverb, so each
    /// carries the _etParamReverb value of the same parameter.
    /// </summary>
    public enum _etParamCommonReverb
    {
        /// <summary>
        /// Each value is taken from _etParamReverb at compile time, so the two enums stay in step
        /// and a cast either way keeps the parameter: (_etParamReverb)Reverb_Room is
        /// eParamReverb_RoomLevel.
        /// </summary>
        Reverb_Room = _etParamReverb.eParamReverb_RoomLevel,
        Reverb_RoomHf = _etParamReverb.eParamReverb_RoomHF,
        Reverb_RoomLf = _etParamReverb.eParamReverb_RoomLF,
        Reverb_DecayTime = _etParamReverb.eParamReverb_DecayTime,
        Reverb_DecayHfRatio = _etParamReverb.eParamReverb_DecayHFRatio,
        Reverb_DecayLfRatio = _etParamReverb.eParamReverb_DecayLFRatio,
        Reverb_ReflectionsLevel = _etParamReverb.eParamReverb_ReflectionsLevel,
        Reverb_ReflectionsDelay = _etParamReverb.eParamReverb_ReflectionsDelay,
        Reverb_ReverbLevel = _etParamReverb.eParamReverb_ReverbLevel,
        Reverb_ReverbDelay = _etParamReverb.eParamReverb_ReverbDelay,
        Reverb_Diffusion = _etParamReverb.eParamReverb_Diffusion,
        Reverb_AirAbsorptionHf = _etParamReverb.eParamReverb_AirAbsorptionHF,
        Reverb_DecayTimeScale = _etParamReverb.eParamReverb_DecayTimeScale,
        Reverb_DecayHfLimit = _etParamReverb.eParamReverb_DecayHFLimit,
        Reverb_ReflectionsLevelScale = _etParamReverb.eParamReverb_ReflectionsLevelScale,
        Reverb_ReflectionsDelayScale = _etParamReverb.eParamReverb_ReflectionsDelayScale,
        Reverb_ReverbLevelScale = _etParamReverb.eParamReverb_ReverbLevelScale,
        Reverb_ReverbDelayScale = _etParamReverb.eParamReverb_ReverbDelayScale,
        Reverb_HFCutoff = _etParamReverb.eParamReverb_HFCutOff,
        Reverb_LFCutoff = _etParamReverb.eParamReverb_LFCutOff,
        Reverb_DetuneRate = _etParamReverb.eParamReverb_DetuneRate,
        Reverb_DetuneDepth = _etParamReverb.eParamReverb_DetuneDepth,
        Reverb_EchoDepth = _etParamReverb.eParamReverb_EchoDepth,
        Reverb_EchoRate = _etParamReverb.eParamReverb_EchoRate,
        Reverb_DetuneRateScale = _etParamReverb.eParamReverb_DetuneRateScale,
        Reverb_EchoRateScale = _etParamReverb.eParamReverb_EchoRateScale,
        Reverb_ReflectionsPanAzimuth = _etParamReverb.eParamReverb_ReflectionsPanAzimuth,
        Reverb_ReflectionsPanDiverge = _etParamReverb.eParamReverb_ReflectionsPanDiverge,
        Reverb_ReverbPanAzimuth = _etParamReverb.eParamReverb_ReverbPanAzimuth,
        Reverb_ReverbPanDiverge = _etParamReverb.eParamReverb_ReverbPanDiverge
    }

    public enum _etParamCrystalizer
    {
        eCrystalizerEnable = 0,
        eCrystalizerValue = 1
    }

    /// <summary>
    /// Preset operations from 0x100 up, as in the reverb and mic EQ enums.
    /// </summary>
    public enum _etParamCustomEQ
    {
        /// <summary>
        /// Band n has id n + 1, so eCustomEQBand1 is 2 and eCustomEQBand8 is 9, with the bass and
        /// treble levels after them at 10 and 11.
        /// </summary>
        eCustomEQEnable = 0,
        eCustomEQPreamp = 1,
        eCustomEQBand1 = 2,
        eCustomEQBand2 = 3,
        eCustomEQBand3 = 4,
        eCustomEQBand4 = 5,
        eCustomEQBand5 = 6,
        eCustomEQBand6 = 7,
        eCustomEQBand7 = 8,
        eCustomEQBand8 = 9,
        eCustomEQMultibandBassLevel = 10,
        eCustomEQMultibandTrebleLevel = 11,
        /// <summary>
        /// Among the preset ids, 0x101 has no name here, and 260 is 0x104, the id after Save
        /// (0x103).
        /// </summary>
        eCustomEQEnumMultibandPreset = 0x100,
        eCustomEQActiveMultibandPreset = 0x102,
        eCustomEQSaveMultibandPreset = 0x103,
        eCustomEQRemoveMultibandPreset = 260,
        /// <summary>
        /// The voicing preset ids are 0x10 above the multiband ones: 0x110 and 0x112 against 0x100
        /// and 0x102.
        /// </summary>
        eCustomEQEnumVoicingPreset = 0x110,
        eCustomEQActiveVoicingPreset = 0x112
    }

    public enum _etParamDDLive
    {
        eDDLiveEnable = 0
    }

    public enum _etParamDeviceControlPermission
    {
        eDeviceControlPermission = 0
    }

    public enum _etParamDeviceMicrophoneControl
    {
        eDevMasterMicrophone = 0,
        eDevMicrophoneBoost = 1
    }

    public enum _etParamDialogPlus
    {
        eDialogPlusEnable = 0,
        eDialogPlusValue = 1,
        eDialogPlusMode = 2
    }

    public enum _etParamDirectMonitorControl
    {
        eMasterMicEnable = 0,
        eMic1Enable = 1,
        eMic2Enable = 2,
        eLineIn1Enable = 3,
        eLineIn2Enable = 4,
        eFPMic1Enable = 5,
        eFPAux1Enable = 6,
        /// <summary>
        /// The two mic levels follow the seven enable switches, at 7 and 8.
        /// </summary>
        eMic1DirectMonitorLevel = 7,
        eMic2DirectMonitorLevel = 8,
        eEnumDirectMonitorInputSourceInfo = 9
    }

    public enum _etParamDTS
    {
    }

    public enum _etParamDTSInteractive
    {
        eDTSInteractiveEnable = 0,
        eDTSNeoPCEnable = 1,
        eDTSNeoPCMode = 2,
        eDTSNeoPCLevel = 3
    }

    public enum _etParamEAX3
    {
        eEAX3_EnumPreset = 0,
        eEAX3_ActivePreset = 1
    }

    public enum _etParamEAXEnvironment
    {
        eEAX_EnvEnable = 0,
        eEAX_EnvValue = 1
    }

    public enum _etParamEffectsProfile
    {
        eProfileNum = 0,
        eProfileInfo = 1,
        eProfileName = 2,
        eProfileActive = 3,
        eProfileLoad = 4,
        eProfileSave = 5,
        eProfileCopy = 6,
        eProfileSwap = 7,
        eProfileRestore = 8,
        eProfileDetail = 9,
        eProfileDetailEx = 10,
        eProfileAvatarID = 11,
        eProfileLoadComplete = 12
    }

    public enum _etParamEfxMasterControl
    {
        eEfxMasterControl = 0,
        eEfxMasterControl2 = 1,
        eEfxMasterControl3 = 2,
        eEfxMasterControl4 = 3
    }

    public enum _etParamFentetiaDigital
    {
        eDRC_Mode = 0,
        ePLMode = 1,
        eDDExMode = 2
    }

    public enum _etParamFentetiaTrueHD
    {
    }

    public enum _etParamGraphicEQ
    {
        eGraphicEQEnable = 0,
        eGraphicEQPreamp = 1,
        /// <summary>
        /// With ten bands, band n is again n + 1, so eGraphicEQBand10 is 11, two above the last
        /// custom EQ band.
        /// </summary>
        eGraphicEQBand1 = 2,
        eGraphicEQBand2 = 3,
        eGraphicEQBand3 = 4,
        eGraphicEQBand4 = 5,
        eGraphicEQBand5 = 6,
        eGraphicEQBand6 = 7,
        eGraphicEQBand7 = 8,
        eGraphicEQBand8 = 9,
        eGraphicEQBand9 = 10,
        eGraphicEQBand10 = 11,
        eGraphicEQBassLevel = 12,
        eGraphicEQTrebleLevel = 13,
        /// <summary>
        /// These use the same preset ids as the multiband ones of _etParamCustomEQ: 0x100, 0x102,
        /// 0x103 and 260 (0x104).
        /// </summary>
        eGraphicEQEnumPreset = 0x100,
        eGraphicEQActivePreset = 0x102,
        eGraphicEQSavePreset = 0x103,
        eGraphicEQRemovePreset = 260
    }

    public enum _etParamHWProfileControl
    {
        eNumStudioHWProfile = 0,
        eActiveStudioHWProfile = 1,
        eLoadStudioHWProfile = 2,
        eSaveStudioHWProfile = 3,
        eSaveStudioHWProfileGetValid = 4
    }

    public enum _etParamLEDControl
    {
        eEffectsLEDState = 0,
        eLEDTransitionMode = 1,
        eLEDTransitionIntensity = 2,
        eLEDTransitionPulsation = 3
    }

    public enum _etParamLineNoiseReduction
    {
    }

    public enum _etParamMalcolmDeviceControl
    {
        eMalcolmFirmwareVersionStringEx = 0,
        eMalcolmJackStatus = 1,
        eMalcolmEnumJackInfo = 2,
        eMalcolmEnumJackConfigurationData = 3,
        eMalcolmJackConfigurationData = 4,
        eMalcolmJackLineOutConfigNow = 5,
        eMalcolmMic1JackConfig = 6,
        eMalcolmMic2JackConfig = 7,
        eMalcolmEnumMultiplexInputItemsData = 8,
        /// <summary>
        /// A second name for 8. A switch on both names is a duplicate case.
        /// </summary>
        eParamMalcolmDeviceControl_EnumMultiplexInputs = 8,
        eMalcolmMultiplexInputItemsData = 9,
        eMalcolmEnumMultiplexOutputsItemsData = 10,
        eMalcolmMultiplexOutputsItemsData = 11,
        eMalcolmEnumAssociatedDeviceData = 12,
        eMalcolmBluetoothDeviceInfo = 13,
        eMalcolmManualHpLoadSettingsNow = 14,
        eMalcolmRetainHpCompensationSettings = 15,
        /// <summary>
        /// 0x10 is 16, the id after 15; eSpdifTxTable at 0x11 is 17.
        /// </summary>
        eMalcolmVariableBlocksizePlayback_48k_192k_mode = 0x10,
        eSpdifTxTable = 0x11
    }

    public enum _etParamMiscellaneous
    {
        eMiscellaneousSingleCommand = 0,
        eMiscellaneousMultipleCommands = 1,
        eMiscellaneousAPOEnable = 2,
        eMiscellaneousXPlusModeEnable = 3
    }

    public enum _etParamPitchShift
    {
        ePitchShiftFactor = 0
    }

    // Parameter ids by attribute name, as the device configuration table keys them; each equals
    // the _etParam* id of the same parameter where one exists.

    public enum ATBassManagement { eATBassManagement_Enable = 0, eATBassManagement_CrossOverFreq = 1, eATBassManagement_SpkrCalibrationLevel = 2 }
    public enum ATCMSS3D { eATCMSS3D_Enable = 0, eATCMSS3D_Level = 1, eATCMSS3D_Mode = 2 }
    public enum ATCrystalizer { eATCrystalizer_Enable = 0, eATCrystalizer_Level = 1 }
    public enum ATDialogPlus { eATDialogPlus_Enable = 0, eATDialogPlus_Level = 1, eATDialogPlus_Mode = 2 }
    public enum ATDTSConnect { eATDTSConnect_Enable = 0, eATDTSConnect_PCMMode = 1, eATDTSConnect_SampleGain = 2 }
    public enum ATEAXEnvironment { eATEAXEnvironment_Enable = 0, eATEAXEnvironment_Mode = 1 }
    public enum ATEax3
    {
        /// <summary>
        /// Only the first member is fixed and the rest count on from it, so
        /// eATEax3_RoomRolloffFactor is 22, and inserting a member would shift every id after it.
        /// </summary>
        eATEax3_EnvironmentMode = 0, eATEax3_EnvironmentSize, eATEax3_EnvironmentDiffusion, eATEax3_Room, eATEax3_RoomHF,
        eATEax3_RoomLF, eATEax3_DecayTime, eATEax3_DecayHFRatio, eATEax3_DecayLFRatio, eATEax3_Reflections,
        eATEax3_ReflectionsDelay, eATEax3_ReflectionsPan, eATEax3_ReverbLevel, eATEax3_ReverbDelay, eATEax3_ReverbPan,
        eATEax3_EchoTime, eATEax3_EchoDepth, eATEax3_ModulationTime, eATEax3_ModulationDepth, eATEax3_AirAbsorption,
        eATEax3_HFReference, eATEax3_LFReference, eATEax3_RoomRolloffFactor
    }
    /// <summary>
    /// eATGraphicEQ_BandLevel is 2, the id of eGraphicEQBand1; the later band ids have no attribute
    /// name here.
    /// </summary>
    public enum ATGraphicEQ { eATGraphicEQ_Enable = 0, eATGraphicEQ_PreAmp = 1, eATGraphicEQ_BandLevel = 2 }
    public enum ATMicrophone { eATMicControl_BoostEnable = 0, eATMicControl_BoostLevel = 1 }
    public enum ATMiscellaneous { eATMisc_EnableUAC2 = 0 }
    public enum ATProcessingControl
    {
        /// <summary>
        /// The ids jump from 3 to 7, then to 0x11 (17), 0x14 (20) and 0x15 (21); the ids in between
        /// have no attribute name.
        /// </summary>
        eATProcessingControl_SpkrConfig = 0, eATProcessingControl_PhysSpkrConfig = 1, eATProcessingControl_FullRangeSpeakers = 2,
        eATProcessingControl_EnumSpkrConfig = 3, eATProcessingControl_SpdifDirectOutput = 7, eATProcessingControl_StereoDirectOutput = 8,
        eATProcessingControl_SpeakerHRTF = 0x11, eATProcessingControl_MultiplexOutput = 0x14, eATProcessingControl_SelectMultiplexOutput = 0x15
    }
    public enum ATSmartVolume { eATSmartVolume_Enable = 0, eATSmartVolume_Level = 1, eATSmartVolume_Mode = 2, eATSmartVolume_SVM_PlusMode = 3 }
    /// <summary>
    /// No member is 0, so default(ATSpeakerCalibrator) names nothing. Temp_DelayValue is 0x11, that
    /// is 17.
    /// </summary>
    public enum ATSpeakerCalibrator { eATSpeakerCalibrator_Level = 1, eATSpeakerCalibrator_Temp_DelayValue = 0x11 }
    public enum ATSystemDeviceControl
    {
        /// <summary>
        /// DacFilter fixes 0x20 (32) and the members after it count on, giving EnumDacFilter 33,
        /// HPOutput 34, HeadphoneLoad 35, LoadRetain 36 and SpdifSrcSel 37.
        /// </summary>
        eATSystemDeviceControl_EnumMultiplexInput = 8, eATSystemDeviceControl_MultiplexInput = 9, eATSystemDeviceControl_DacFilter = 0x20,
        eATSystemDeviceControl_EnumDacFilter, eATSystemDeviceControl_HPOutput, eATSystemDeviceControl_HeadphoneLoad,
        eATSystemDeviceControl_LoadRetain, eATSystemDeviceControl_SpdifSrcSel
    }
    public enum ATVIPAEC { eATVIPAEC_Enable = 0 }
    /// <summary>
    /// WedgeAngle is 2; no name takes 1.
    /// </summary>
    public enum ATVIPMicArray { eATVIPMicArray_Enable = 0, eATVIPMicArray_WedgeAngle = 2 }
    public enum ATVIPMicEQ { eATVIPMicEQ_Enable = 0, eATVIPMicEQ_BandLevel = 2 }
    public enum ATVIPNoiseReduction { eATVIPNoiseReduction_Enable = 0, eATVIPNoiseReduction_Temp_Level = 1, eATVIPNoiseReduction_AutoEnable = 3 }
    /// <summary>
    /// After the fixed 0, Level is 1 and AutoEnable is 2.
    /// </summary>
    public enum ATVIPFarEndNoiseReduction { eATVIPFarEndNoiseReduction_Enable = 0, eATVIPFarEndNoiseReduction_Level, eATVIPFarEndNoiseReduction_AutoEnable }
    public enum ATVIPFarEndNoiseReductionV2
    {
        eATVIPFarEndNoiseReductionV2_Enable = 0, eATVIPFarEndNoiseReductionV2_CommAudioEnable, eATVIPFarEndNoiseReductionV2_SpeechDetect
    }
    public enum ATVIPVoiceActivityDetection
    {
        /// <summary>
        /// These count up from 0 to PresetMicrophone at 5.
        /// </summary>
        eATVIPVoiceActivityDetection_Enable = 0, eATVIPVoiceActivityDetection_ThresholdMode, eATVIPVoiceActivityDetection_PresetVoice,
        eATVIPVoiceActivityDetection_PresetEnvironment, eATVIPVoiceActivityDetection_MuteDelay, eATVIPVoiceActivityDetection_PresetMicrophone
    }
    public enum ATVIPVoiceActivityDetectionV2 { eATVIPVoiceActivityDetectionV2_Enable = 0 }
    public enum ATVIPVoiceFX
    {
        eATVIPVoiceFX_Enable = 0, eATVIPVoiceFX_FormantFreq1 = 1, eATVIPVoiceFX_FormantFreq2 = 2, eATVIPVoiceFX_FormantFreq3 = 3,
        eATVIPVoiceFX_PitchFactor = 4, eATVIPVoiceFX_FormantFactor = 5, eATVIPVoiceFX_PitchVariability = 6,
        eATVIPVoiceFX_QuiverDepth = 7, eATVIPVoiceFX_ContourDepth = 8
    }
    public enum ATVipMicSmartVolume { eATVipMicSmartVolume_Enable = 0, eATVipMicSmartVolume_Temp_Level = 1 }
    /// <summary>
    /// The member names repeat the eATBassManagement_ prefix. Enum members are scoped by their
    /// type, so they do not clash with those of ATBassManagement.
    /// </summary>
    public enum ATXBassManagement { eATBassManagement_XBassEnable = 0, eATBassManagement_XBassBoostScale = 1, eATBassManagement_XBassCrossOverFreq = 2 }
    public enum Atxefx { eATxefx_Enable = 0, eATxefx_VIPEnable = 1, eATxefx_ScoutModeEnable = 2 }
    /// <summary>
    /// Indicator is 3; no name takes 1 or 2.
    /// </summary>
    public enum ETDecoderFentetiaDigital { eATDecoder_FentetiaDigital_DynamicRange = 0, eATDecoder_FentetiaDigital_Indicator = 3 }
    public enum ETEncoderDDLive { eATEncoder_DDLive_Enable = 0 }
    /// <summary>
    /// The only member is 4, so default(ETLed) (0) names nothing.
    /// </summary>
    public enum ETLed { eATLedControl_LEDState4 = 4 }
}
