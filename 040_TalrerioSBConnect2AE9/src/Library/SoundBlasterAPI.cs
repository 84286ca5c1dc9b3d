/*
 * Declares the library's shared value types: enums that name device controls, control groups,
 * products and setting modes, and two structs that describe a jack and its pin configuration. No
 * logic runs here, so changing an explicit number changes the value every user of that member
 * gets. MalcolmControlID numbers are laid out so that integer division by 100 gives a
 * MalcolmGroupID value. JackStatus embeds PinConfig, whose fields are typed by the Pin enums
 * further down.
 */
using System;

namespace Talrerio.SBConnect2.AE9.Library
{
    /// <summary>
    /// The underlying type is uint, so no negative member such as -1 is possible;
    /// default(DialogPlusModeID) is 0, which is Off.
    /// </summary>
    public enum DialogPlusModeID : uint
    {
        /// <summary>
        /// Default and Normal share the value 1, so they compare equal and a stored 1 cannot tell
        /// which name was meant.
        /// </summary>
        Default = 1,
        Off = 0,
        Normal = 1,
        Balanced = 2,
        DialogFocus = 3
    }

    /// <summary>
    /// Members take the implicit values 0, 1 and 2 in order, so inserting or reordering a member
    /// renumbers the ones after it.
    /// </summary>
    public enum JackConfigExInfoType
    {
        configExHPComboJackInfo,
        configExDuplicateJackLocationInfo,
        configExMultiJackLinkInfo
    }

    /// <summary>
    /// As a struct it is copied on assignment and when passed by value, so changing a field of a
    /// copy leaves the original unchanged.
    /// </summary>
    public struct JackStatus
    {
        public Int32 JackID;
        public Boolean Connected;
        /// <summary>
        /// PinConfig is also a struct, held inline, so each JackStatus copy carries its own pin
        /// configuration.
        /// </summary>
        public PinConfig Config;
        public Int32 ConfigExOrder;
        public Int32 ConfigExCustomJack;
        public Int32 ConfigExDupLocation;
    }

    /// <summary>
    /// Values come in blocks whose hundreds part matches a MalcolmGroupID: EqualizerBand1 = 507
    /// gives 507 / 100 = 5 (Equalizer), and MicReverbRoomLevel = 10301 gives 103 (MicReverb).
    /// Numbers in the gaps, such as 120 to 200, have no name. default(MalcolmControlID) is 0, which
    /// is not a member.
    /// </summary>
    public enum MalcolmControlID
    {
        THXMasterOnOff             = 100,
        THXSurroundEnable          = 101,
        THXSurroundValue           = 102,
        THXSurroundMode            = 103,
        THXSimpleSurroundEnable    = 104,
        THXSimpleSurroundValue     = 105,
        THXSurroundActiveType      = 106,
        THXCrystalEnable           = 107,
        THXCrystalValue            = 108,
        THXBassEnable              = 109,
        THXBassValue               = 110,
        THXBassFreqValue           = 111,
        THXDlgPlusEnable           = 112,
        THXDlgPlusValue            = 113,
        THXDlgPlusMode             = 114,
        THXSmrtVolEnable           = 115,
        THXSmrtVolValue            = 116,
        THXSmrtVolMode             = 117,
        THXSmrtVolPlusMode         = 118,
        THXSpeakerEQ               = 119,
        SpkSwfMgtEnable            = 201,
        SpkSwfMgtFreqValue         = 202,
        SpkSwfBoostEnable          = 203,
        SpkConfig                  = 211,
        SpkPhysicalSpkConfig       = 212,
        SpkSizeSpkConfig           = 213,
        SpkEnumSpkConfig           = 214,
        SpkEnhancementPreset       = 215,
        SpkEnumSpkEnhancementPreset= 216,
        SpkEnumMultiplexOutputs    = 221,
        SpkMultiplexOutput         = 222,
        SpkHpLoadSettings          = 223,
        SpkRetainHpLoadSettings    = 224,
        SpkEnumSpeakerEQ           = 225,
        SpkEQ                      = 226,
        SpkDirectMode              = 227,
        SpkStereoDirectMode        = 228,
        SpkSPDIFInPassThrough      = 229,
        SpkSPDIFOutPassThrough     = 230,
        SpkHighPowerAmplifier      = 231,
        SpkHRTFMode                = 232,
        SpkCalibratorCenterEQ      = 301,
        /// <summary>
        /// The level, invert and delay entries each list eight channels in the same order:
        /// FrontLeft, FrontRight, FrontCenter, LFE, RearLeft, RearRight, SurroundLeft,
        /// SurroundRight. A channel's value is therefore the first value of its kind plus an index
        /// from 0 to 7, for example RearLeft delay = 318 + 4 = 322.
        /// </summary>
        SpkCalibratorFrontLeftLevel= 302,
        SpkCalibratorFrontRightLevel=303,
        SpkCalibratorFrontCenterLevel=304,
        SpkCalibratorLFELevel      = 305,
        SpkCalibratorRearLeftLevel = 306,
        SpkCalibratorRearRightLevel= 307,
        SpkCalibratorSurroundLeftLevel=308,
        SpkCalibratorSurroundRightLevel=309,
        SpkCalibratorFrontLeftInvert=310,
        SpkCalibratorFrontRightInvert=311,
        SpkCalibratorFrontCenterInvert=312,
        SpkCalibratorLFEInvert     = 313,
        SpkCalibratorRearLeftInvert= 314,
        SpkCalibratorRearRightInvert=315,
        SpkCalibratorSurroundLeftInvert=316,
        SpkCalibratorSurroundRightInvert=317,
        SpkCalibratorFrontLeftDelay= 318,
        SpkCalibratorFrontRightDelay=319,
        SpkCalibratorFrontCenterDelay=320,
        SpkCalibratorLFEDelay      = 321,
        SpkCalibratorRearLeftDelay = 322,
        SpkCalibratorRearRightDelay=323,
        SpkCalibratorSurroundLeftDelay=324,
        SpkCalibratorSurroundRightDelay=325,
        SpkCalibratorMasterVolume  = 326,
        SpkCalibratorMute          = 327,
        SpkCalibratorMaxSpeakerDistance=328,
        MixerUpdate                = 401,
        MixerEnumMultiplexInputs   = 402,
        MixerMultiplexInput        = 403,
        MixerEnumDirectMonitorSource=404,
        MixerDirectMonitorLineIn1Enable=405,
        MixerDirectMonitorLineIn2Enable=406,
        MixerDirectMonitorMic1Enable=407,
        MixerDirectMonitorMic2Enable=408,
        MixerDirectMonitorFPMic1Enable=409,
        MixerDirectMonitorFPAux1Enable=410,
        MixerDirectMonitorMasterMicEnable=411,
        MixerDirectMonitorMic1Level=  412,
        MixerDirectMonitorMic2Level=  413,
        MixerEnumAssociatedDeviceData=414,
        EqualizerEnable            = 501,
        EqualizerActivePreset      = 502,
        EqualizerEnumPreset        = 503,
        EqualizerSavePreset        = 504,
        EqualizerRemovePreset      = 505,
        EqualizerPreamp            = 506,
        /// <summary>
        /// The ten bands run consecutively after EqualizerPreamp (506), so band n is 506 + n, for
        /// example Band10 = 516.
        /// </summary>
        EqualizerBand1             = 507,
        EqualizerBand2             = 508,
        EqualizerBand3             = 509,
        EqualizerBand4             = 510,
        EqualizerBand5             = 511,
        EqualizerBand6             = 512,
        EqualizerBand7             = 513,
        EqualizerBand8             = 514,
        EqualizerBand9             = 515,
        EqualizerBand10            = 516,
        EqualizerBassLevel         = 517,
        EqualizerTrebleLevel       = 518,
        /// <summary>
        /// This is the only 6xx member, and 6 is the value of MalcolmGroupID.Karaoke.
        /// </summary>
        PitchShiftFactor           = 601,
        CineEncDDLEnable           = 701,
        CineEncDTSEnable           = 702,
        CineEncDTSNeoPCEnable      = 703,
        CineEncDTSNeoPCMode        = 704,
        CineEncDTSNeoPCLevel       = 705,
        CineDecDRCMode             = 706,
        CineDecDPLMode             = 707,
        CineDecDDExMode            = 708,
        JackEnumDeviceConfig       = 801,
        JackDeviceConfig           = 802,
        JackLineOutConfig          = 803,
        /// <summary>
        /// This member shares its name with the JackStatus struct; inside this enum the name means
        /// only the number 804.
        /// </summary>
        JackStatus                 = 804,
        JackInfo                   = 805,
        AdvBitMatch                = 901,
        AdvSpdifOutSource          = 902,
        AdvUSBPowerOverdrive       = 903,
        AdvBluetoothAutoConnect    = 904,
        AdvNumHWProfileTHX         = 905,
        AdvSaveHWProfileTHX        = 906,
        AdvSaveHWProfileTHXValid   = 907,
        AdvLoadHWProfileTHX        = 908,
        AdvQueryHWProfileTHX       = 909,
        AdvLEDOnOff                = 910,
        AdvLEDMode                 = 911,
        AdvLEDIntensity            = 912,
        AdvLEDPulsation            = 913,
        AdvSirenCtrlEnable         = 914,
        AdvBluetoothDeviceInfo     = 915,
        AdvMiscellaneousSingleCommand=916,
        AdvMiscellaneousMultipleCommands=917,
        AdvMiscellaneousXPlusModeEnable=918,
        AdvMiscellaneousAPOEnable  = 919,
        AdvFirmwareVersionStringEx = 920,
        /// <summary>
        /// Numbering jumps from 920 to 1101, so no member has hundreds part 10, the value of
        /// MalcolmGroupID.Reserved.
        /// </summary>
        EAXEnvEnable               = 1101,
        EAXEnvValue                = 1102,
        EAX3ActivePreset           = 1103,
        EAX3EnumPreset             = 1104,
        ScoutModeOnOff             = 1201,
        ProfileNum                 = 1301,
        ProfileInfo                = 1302,
        ProfileSave                = 1303,
        ProfileLoad                = 1304,
        ProfileActive              = 1305,
        ProfileDetail              = 1306,
        ProfileCopy                = 1307,
        ProfileSwap                = 1308,
        ProfileDetailEx            = 1309,
        ProfileAvatarID            = 1310,
        ProfileRestore             = 1311,
        ProfileLoadComplete        = 1312,
        ProfileName                = 1313,
        /// <summary>
        /// Its value 1314 continues the 13xx profile block after ProfileName, so by the hundreds
        /// rule it falls under EffectsProfile (13).
        /// </summary>
        SBXMasterOnOff             = 1314,
        DeviceControlPermissionState          = 1401,
        Xena2ControlSlotcardStatus            = 1501,
        Xena2ControlHeadsetStatus             = 1502,
        Xena2ControlPulsation                 = 1503,
        Xena2ControlIntensity                 = 1504,
        Xena2ControlBatteryLevel              = 1505,
        Xena2ControlBatteryLevelStepSize      = 1506,
        Xena2ControlBatteryChargingStatus     = 1507,
        Xena2ControlLowBattStatus             = 1508,
        Xena2ControlUSBPowered                = 1509,
        Xena2ControlPollingInterval           = 1510,
        Xena2ControlTxVersion                 = 1511,
        Xena2ControlRxVersion                 = 1512,
        BatteryInfo                           = 1601,
        BatteryLevel                          = 1602,
        BatteryStatus                         = 1603,
        /// <summary>
        /// 1701 / 100 = 17, which is the value of MalcolmGroupID.DeviceFeature.
        /// </summary>
        ANCEnable                             = 1701,
        CustomEQEnable                        = 1801,
        CustomEQActiveMultibandPreset         = 1802,
        CustomEQEnumMultibandPreset           = 1803,
        CustomEQSaveMultibandPreset           = 1804,
        CustomEQRemoveMultibandPreset         = 1805,
        CustomEQActiveVoicingPreset           = 1806,
        CustomEQEnumVoicingPreset             = 1807,
        CustomEQPreamp                        = 1808,
        /// <summary>
        /// As in the equalizer block, the preamp sits just below the bands, so CustomEQ band n is
        /// 1808 + n: Band1 = 1809 and Band10 = 1818.
        /// </summary>
        CustomEQBand1                         = 1809,
        CustomEQBand2                         = 1810,
        CustomEQBand3                         = 1811,
        CustomEQBand4                         = 1812,
        CustomEQBand5                         = 1813,
        CustomEQBand6                         = 1814,
        CustomEQBand7                         = 1815,
        CustomEQBand8                         = 1816,
        CustomEQBand9                         = 1817,
        CustomEQBand10                        = 1818,
        CustomEQMultibandBassLevel            = 1819,
        CustomEQMultibandTrebleLevel          = 1820,
        LightingEnable                        = 1901,
        LightingSlot                          = 1902,
        LightingPattern                       = 1903,
        LightingPresetName                    = 1904,
        /// <summary>
        /// Microphone members use five-digit values; value / 100 gives 101, 102 or 103, the three
        /// microphone MalcolmGroupID values.
        /// </summary>
        MicMasterOnOff             = 10101,
        MicVoiceFXEnable           = 10102,
        MicVoiceFXActivePreset     = 10103,
        MicVoiceFXEnumPreset       = 10104,
        MicVoiceFXSavePreset       = 10105,
        MicVoiceFXRemovePreset     = 10106,
        MicVoiceFXPitch            = 10107,
        MicVoiceFXFormats          = 10108,
        MicVoiceFXF1               = 10109,
        MicVoiceFXF2               = 10110,
        MicVoiceFXF3               = 10111,
        MicVoiceFXQuiver           = 10112,
        MicVoiceFXModulation       = 10113,
        MicVoiceFXVariability      = 10114,
        MicSmrtVolEnable           = 10115,
        MicSmrtVolValue            = 10116,
        MicEQEnable                = 10117,
        MicEQActivePreset          = 10118,
        MicEQEnumPreset            = 10119,
        MicEQSavePreset            = 10120,
        MicEQRemovePreset          = 10121,
        MicEQPreampGain            = 10122,
        /// <summary>
        /// The microphone EQ has eight bands, 10123 to 10130, so band n is MicEQPreampGain (10122)
        /// + n.
        /// </summary>
        MicEQBand1                 = 10123,
        MicEQBand2                 = 10124,
        MicEQBand3                 = 10125,
        MicEQBand4                 = 10126,
        MicEQBand5                 = 10127,
        MicEQBand6                 = 10128,
        MicEQBand7                 = 10129,
        MicEQBand8                 = 10130,
        MicNoiseEnable             = 10131,
        MicNoiseLevel              = 10132,
        MicEchoEnable              = 10133,
        MicVoiceFcsEnable          = 10134,
        MicVoiceFcsValue           = 10135,
        MicReverbEnable            = 10136,
        MicReverbActivePreset      = 10137,
        MicReverbEnumPreset        = 10138,
        MicReverbSavePreset        = 10139,
        MicReverbRemovePreset      = 10140,
        MicrophoneMasterMute       = 10141,
        MicrophoneBoost            = 10142,
        MicrophoneConfigEnumSource = 10143,
        MicrophoneConfigEnumType   = 10144,
        MicrophoneConfigMic1Type   = 10145,
        MicrophoneConfigMic2Type   = 10146,
        MicLineMic1Config          = 10147,
        MicLineMic2Config          = 10148,
        MicEnumVIPSource           = 10149,
        MicVIPSourceSelect         = 10150,
        MicWindowsDefault          = 10151,
        /// <summary>
        /// The Mic2 block holds a subset of the Mic names in the same relative order, packed
        /// without gaps. Mic2 values are therefore not Mic values plus 100: MicEQBand1 is 10123,
        /// but Mic2EQBand1 is 10214, not 10223.
        /// </summary>
        Mic2VoiceFXEnable          = 10201,
        Mic2VoiceFXActivePreset    = 10202,
        Mic2VoiceFXEnumPreset      = 10203,
        Mic2VoiceFXSavePreset      = 10204,
        Mic2VoiceFXRemovePreset    = 10205,
        Mic2SmrtVolEnable          = 10206,
        Mic2SmrtVolValue           = 10207,
        Mic2EQEnable               = 10208,
        Mic2EQActivePreset         = 10209,
        Mic2EQEnumPreset           = 10210,
        Mic2EQSavePreset           = 10211,
        Mic2EQRemovePreset         = 10212,
        Mic2EQPreampGain           = 10213,
        Mic2EQBand1                = 10214,
        Mic2EQBand2                = 10215,
        Mic2EQBand3                = 10216,
        Mic2EQBand4                = 10217,
        Mic2EQBand5                = 10218,
        Mic2EQBand6                = 10219,
        Mic2EQBand7                = 10220,
        Mic2EQBand8                = 10221,
        Mic2ReverbEnable           = 10222,
        /// <summary>
        /// The reverb parameters 10301 to 10331 form their own 103xx block, separate from
        /// MicReverbEnable (10136) and Mic2ReverbEnable (10222).
        /// </summary>
        MicReverbRoomLevel         = 10301,
        MicReverbRoomHF            = 10302,
        MicReverbRoomLF            = 10303,
        MicReverbDecayTime         = 10304,
        MicReverbDecayHFRatio      = 10305,
        MicReverbDecayLFRatio      = 10306,
        MicReverbReflectionsLevel  = 10307,
        MicReverbReflectionsDelay  = 10308,
        MicReverbReverbLevel       = 10309,
        MicReverbReverbDelay       = 10310,
        MicReverbSize              = 10311,
        MicReverbDiffusion         = 10312,
        MicReverbAirAbsorptionHF   = 10313,
        MicReverbDecayTimeScale    = 10314,
        MicReverbDecayHFLimit      = 10315,
        MicReverbReflectionsLevelScale=10316,
        MicReverbReflectionsDelayScale=10317,
        MicReverbReverbLevelScale  = 10318,
        MicReverbReverbDelayScale  = 10319,
        MicReverbHFCutOff          = 10320,
        MicReverbLFCutOff          = 10321,
        MicReverbDetuneRate        = 10322,
        MicReverbDetuneDepth       = 10323,
        MicReverbEchoDepth         = 10324,
        MicReverbEchoRate          = 10325,
        MicReverbDetuneRateScale   = 10326,
        MicReverbEchoRateScale     = 10327,
        MicReverbReflectionsPanAzimuth=10328,
        MicReverbReflectionsPanDiverge=10329,
        MicReverbReverbPanAzimuth  = 10330,
        MicReverbReverbPanDiverge  = 10331,
        /// <summary>
        /// -1 lies outside every block; C# integer division gives -1 / 100 = 0, which is no
        /// MalcolmGroupID.
        /// </summary>
        Invalid                    =   -1
    }

    /// <summary>
    /// Values run 1 to 19, then 101 to 103, with no 0 member, so default(MalcolmGroupID) has no
    /// name. By the hundreds rule, Reserved (10) has no control IDs and DeviceFeature (17) has only
    /// ANCEnable.
    /// </summary>
    public enum MalcolmGroupID
    {
        THXTruStudioPro           = 1,
        SpeakerHeadphone          = 2,
        SpeakerCalibrator         = 3,
        Mixer                     = 4,
        Equalizer                 = 5,
        Karaoke                   = 6,
        Cinematic                 = 7,
        JackSetup                 = 8,
        Advance                   = 9,
        Reserved                  = 10,
        EAXReverb                 = 11,
        ScoutMode                 = 12,
        EffectsProfile            = 13,
        DeviceControlPermission   = 14,
        Xena2Control              = 15,
        Battery                   = 16,
        DeviceFeature             = 17,
        CustomEQ                  = 18,
        Lighting                  = 19,
        MicrophoneLineIn          = 101,
        MicrophoneLineIn2         = 102,
        MicReverb                 = 103
    }

    /// <summary>
    /// Members run 0 to 29 without gaps, plus None = -1. Because MORB is 0, an unset field or
    /// default(MalcolmProductID) reads as MORB, not None. RunUokePatch compares the current product
    /// against Uoke (12).
    /// </summary>
    public enum MalcolmProductID
    {
        MORB            = 0,
        Saturn          = 1,
        SaturnSBX       = 2,
        Mercury         = 3,
        SBReconi        = 4,
        SBReconiSBX     = 5,
        Mars            = 6,
        Ironman         = 7,
        IronmanSBX      = 8,
        SW20            = 9,
        Zeta            = 10,
        U2              = 11,
        Uoke            = 12,
        C4              = 13,
        ESeries         = 14,
        RSeries         = 15,
        BlasterX        = 16,
        Ace             = 17,
        Ace2C           = 18,
        U1              = 19,
        SBX50           = 20,
        Vortex          = 21,
        ZxRi            = 22,
        MB5             = 23,
        HunterAnalog    = 24,
        HunterUSB       = 25,
        Apollo8         = 26,
        Apollo18        = 27,
        Apollo28        = 28,
        Malcolm         = 29,
        None            = -1
    }

    public enum Mode_FentetiaDigital_FentetiaPrologic
    {
        DOLBYDIGITAL_PROLOGIC_CFG_OFF  = 0,
        DOLBYDIGITAL_PROLOGIC_CFG_ON   = 1,
        DOLBYDIGITAL_PROLOGIC_CFG_AUTO = 2
    }

    /// <summary>
    /// Values start at 1, so 0, the default of an unset field, is not a named mode.
    /// </summary>
    public enum Mode_FentetiaDigital_DynamicRange
    {
        DOLBYDIGITAL_DYNAMICRANGE_MODE_FULL   = 1,
        DOLBYDIGITAL_DYNAMICRANGE_MODE_NORMAL = 2,
        DOLBYDIGITAL_DYNAMICRANGE_MODE_NIGHT  = 3
    }

    /// <summary>
    /// Only 1 and 15 are named; other numbers still cast to this type but ToString prints them as
    /// plain numbers.
    /// </summary>
    public enum PinAssociation
    {
        Group = 1,
        Standalone = 15,
    }

    /// <summary>
    /// All sixteen values from 0 to 15 are named, so any 4-bit number maps to a member.
    /// </summary>
    public enum PinColor
    {
        Unknown   = 0,
        Black     = 1,
        Grey      = 2,
        Blue      = 3,
        Green     = 4,
        Red       = 5,
        Orange    = 6,
        Yellow    = 7,
        Purple    = 8,
        Pink      = 9,
        Gold      = 10,
        Reserved2 = 11,
        Reserved3 = 12,
        Reserved4 = 13,
        White     = 14,
        Other     = 15,
    }

    /// <summary>
    /// Each part of the configuration is a separately typed field, with Misc kept as a raw UInt32.
    /// In a default PinConfig every enum field is 0: Sequence FrontSpk, Color Unknown, ConnType
    /// Unknown, DefDevice LineOut, Location1 NA, Location2 External and Connectivity Jack.
    /// DefAssociation is also 0, which has no name.
    /// </summary>
    public struct PinConfig
    {
        public PinSequence Sequence;
        public PinAssociation DefAssociation;
        public UInt32 Misc;
        public PinColor Color;
        public PinConnType ConnType;
        public PinDefaultDevice DefDevice;
        public PinLocation03 Location1;
        public PinLocation45 Location2;
        public PinConnectivity Connectivity;
    }

    /// <summary>
    /// Every value from 0 to 15 is named, with Other1 to Other4 filling 12 to 15.
    /// </summary>
    public enum PinConnType
    {
        Unknown     = 0,
        stmo1of8    = 1,
        stmo1of4    = 2,
        ATAPIInternal = 3,
        RCA         = 4,
        Optical     = 5,
        OtherDigital = 6,
        OtherAnalog = 7,
        MultichDIN  = 8,
        XLRPro      = 9,
        RJ11        = 10,
        Combination = 11,
        Other1      = 12,
        Other2      = 13,
        Other3      = 14,
        Other4      = 15,
    }

    /// <summary>
    /// The values are implicit, Jack = 0 through JackInternal = 3, so reordering the members
    /// changes their numbers.
    /// </summary>
    public enum PinConnectivity
    {
        Jack,
        NotPhysical,
        FixedIntegrated,
        JackInternal,
    }

    /// <summary>
    /// Every value from 0 to 15 is named, with 14 as Reserved and 15 as Other.
    /// </summary>
    public enum PinDefaultDevice
    {
        LineOut = 0,
        Speaker = 1,
        HPOut = 2,
        CD = 3,
        SPDIFOut = 4,
        DigitalOtherOut = 5,
        ModemLineSide = 6,
        ModemHandsetSide = 7,
        LineIn = 8,
        AUX = 9,
        MicIn = 10,
        Telephony = 11,
        SPDIFIn = 12,
        DigitalOtherIn = 13,
        Reserved = 14,
        Other = 15,
    }

    /// <summary>
    /// Named values stop at ATAPI = 9; values 10 to 15 cast without a name.
    /// </summary>
    public enum PinLocation03
    {
        NA = 0,
        Rear = 1,
        Front = 2,
        Left = 3,
        Right = 4,
        Top = 5,
        Bottom = 6,
        RearPanel = 7,
        DriveBay = 8,
        ATAPI = 9,
    }

    /// <summary>
    /// The four values 0 to 3 fit in two bits.
    /// </summary>
    public enum PinLocation45
    {
        External = 0,
        Internal = 1,
        SeperateChassis = 2,
        Other = 3,
    }

    /// <summary>
    /// Only 0, 1, 4, 6 and 15 are named; 2, 3, 5 and 7 to 14 can still be cast but have no name.
    /// </summary>
    public enum PinSequence
    {
        FrontSpk = 0,
        CenterSub = 1,
        RearSpk = 4,
        SideSpk = 6,
        HP = 15,
    }

    public enum SVM_PLUS_MODE
    {
        SVM_PLUS_MODE_OFF   = 0,
        SVM_PLUS_MODE_AUTO  = 1,
        SVM_PLUS_MODE_NIGHT = 2
    }

    public enum THX_CMSS3D_IMMERSION_MODE
    {
        THX_CMSS3D_IMMERSION_MODE_NORMAL = 0,
        THX_CMSS3D_IMMERSION_MODE_WIDE = 1,
        THX_CMSS3D_IMMERSION_MODE_ULTRA_WIDE = 2
    }
    public enum THX_DynamX_SVM_MODE
    {
        THX_DynamX_SVM_MODE_NORMAL = 0,
        THX_DynamX_SVM_MODE_LOUD = 1,
        THX_DynamX_SVM_MODE_NIGHT = 2
    }

    /// <summary>
    /// Each member is a single bit, 1 and 2, so a status can combine them: LowBatt | Charging = 3.
    /// A bit is tested by masking, as in 3 &amp; 2 = 2 for Charging. There is no [Flags] attribute,
    /// so ToString of 3 prints "3".
    /// </summary>
    public enum ctBatteryStatus
    {
        BatteryStatus_LowBatt  = 1<<0,
        BatteryStatus_Charging = 1<<1,
    }

    /// <summary>
    /// Values start at 1, so 0 is not a named type.
    /// </summary>
    public enum ctMicrophoneConfigType
    {
        MicrophoneConfigType_Vocal = 1,
        MicrophoneConfigType_Instrument = 2
    }

    public enum etDirectMode
    {
        eDirectMode_Off        = 0,
        eDirectMode_On         = 0x1,
    }

    /// <summary>
    /// There is one bit per location (1, 2, 4, 8), so locations combine, for example Front |
    /// SideLeft = 0x5. Without [Flags], such combinations print as numbers.
    /// </summary>
    public enum etDuplicateJackLocationInfo
    {
        eDuplicateJack_Front     = 0x1,
        eDuplicateJack_Rear      = 0x2,
        eDuplicateJack_SideLeft  = 0x4,
        eDuplicateJack_SideRight = 0x8
    }

    public enum etEnumHeadphoneLoadSelect
    {
        eEnumHeadphoneLoadSelect_300Ohms = 0,
        eEnumHeadphoneLoadSelect_600Ohms = 1,
    }

    public enum etEQType : uint
    {
        eEQType_None      = 0,
        eEQType_GraphicEQ = 1,
        eEQType_CustomEQ  = 2,
    }

    /// <summary>
    /// NeedExpansion is 0xF = 15, the largest value and not contiguous with the modes 0 to 2.
    /// </summary>
    public enum etHeadphoneExMode
    {
        eHeadphoneExMode_Normal = 0,
        eHeadphoneExMode_Iphone = 1,
        eHeadphoneExMode_Phone  = 2,
        eHeadphoneExMode_NeedExpansion = 0xF,
    }

    public enum etHighPowerAmplifier
    {
        eHighPowerAmplifier_Off = 0,
        eHighPowerAmplifier_On  = 1,
    }

    public enum etLineMicConfig
    {
        eLineMicConfig_Mic  = 0,
        eLineMicConfig_Line = 1,
    }

    public enum etLineOutConfig
    {
        eLineOutConfig_MultiChannel          = 0x0,
        eLineOutConfig_StereoDualHP          = 0x1,
        eLineOutConfig_MultiChannel_Pseudo71 = 0x2
    }

    /// <summary>
    /// Values start at 1; 0 has no name.
    /// </summary>
    public enum ctSurroundType
    {
        SurroundType_CMSS3D        = 1,
        SurroundType_SimpleSurround = 2,
    }

    /// <summary>
    /// Three sets of states share this enum and reuse numbers. Intensity and pulsation both use 0
    /// to 3, and all three Default members are 0xFF = 255. A value alone cannot tell which control
    /// it belongs to, equal numbers compare equal across sets, and Enum.ToString may return any of
    /// the names that share a number.
    /// </summary>
    public enum etCTHIDGENERALCONTROL_State : uint
    {
        CTHIDGENERALCONTROL_State_LEDIntensity_Off    = 0,
        CTHIDGENERALCONTROL_State_LEDIntensity_Low    = 1,
        CTHIDGENERALCONTROL_State_LEDIntensity_Medium = 2,
        CTHIDGENERALCONTROL_State_LEDIntensity_High   = 3,
        CTHIDGENERALCONTROL_State_LEDIntensity_Default = 0xFF,
        
        CTHIDGENERALCONTROL_State_LEDPulsation_Off    = 0,
        CTHIDGENERALCONTROL_State_LEDPulsation_Low    = 1,
        CTHIDGENERALCONTROL_State_LEDPulsation_Medium = 2,
        CTHIDGENERALCONTROL_State_LEDPulsation_High   = 3,
        CTHIDGENERALCONTROL_State_LEDPulsation_Default = 0xFF,

        /// <summary>
        /// The mode set has no 0 member, and its 1 and 2 equal the Low and Medium members above.
        /// </summary>
        CTHIDGENERALCONTROL_State_LEDMode_Auto        = 1,
        CTHIDGENERALCONTROL_State_LEDMode_Manual      = 2,
        CTHIDGENERALCONTROL_State_LEDMode_Default     = 0xFF,        
    }

    /// <summary>
    /// Numbering starts at 149; eSC_GlobalModuleEnd (151) is one past eSC_ModulePlaybackMgr (150).
    /// </summary>
    public enum etCommonModule
    {
       eSC_ModuleVIPMgr = 149,            // VIP Manager
       eSC_ModulePlaybackMgr = 150,       // Playback Manager
       eSC_GlobalModuleEnd = 151
    }

    /// <summary>
    /// The values are implicit on a uint base: Red = 0, Green = 1, Black = 2, so an unset value
    /// reads as Red.
    /// </summary>
    public enum ThemeColor : uint 
    {
        Red,
        Green,
        Black
    };

    /// <summary>
    /// Success is the implicit 0, so a default or unassigned MalCtrlInitResult reads as Success;
    /// the failures are 1 to 3, with Unknown = 3.
    /// </summary>
    public enum MalCtrlInitResult
    {
        Success,
        BindHardwareFail,
        GetContextFail,
        Unknown,
    }
}
