// Types of the HID device library (CTHIDRpA) as its callers use them: messages, ids,
// and the parameter blocks exchanged with the device.
using System;
using System.Runtime.InteropServices;

namespace CTHIDRpALibrary
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct CTColour
    {
        public byte bAlpha;
        public byte bRed;
        public byte bGreen;
        public byte bBlue;
    }

    public enum TARGET : uint
    {
        TARGET_DEFAULT = 0,
        TARGET_HARDWARE
    }

    public enum CTDeviceCategory : uint
    {
        CTDEVICECATEGORY_XLOGO = 0,
        CTDEVICECATEGORY_ALLKEYBOARD,
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct CTHIDDEVICECHANGESTATUS_DeviceInfo
    {
        public ushort usVendorID;
        public ushort usProductID;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct CTHIDDEVICECONTROLSTATUS_SetTalrerioLedColour
    {
        public uint dwTarget;
        public uint dwIndexSlotProfile;
        public CTLED_Pattern patternLed;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct CTHIDDEVICECONTROLSTATUS_SetTalrerioLedState
    {
        public uint dwState;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct CTHIDDEVICECONTROL_ProfileName
    {
        public PROFILETYPEID paramProfileTypeID;
        public uint dwIndex;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string szName;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct CTHIDDEVICECONTROL_TalrerioLedPatternDirection
    {
        public CTLED_PatternDirectionFlag flagLedPatternDirection;
        public CTLED_PatternDirection directionLed;
        public CTLED_Pattern patternLed_;
        public uint dwTarget;
        public uint dwIndexSlotProfile;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct CTHIDDEVICECONTROL_TalrerioLedPatternTiming
    {
        public CTLED_Pattern patternLed_;
        public uint dwPeriodicTimeInMilliseconds;
        public uint dwTarget;
        public uint dwIndexSlotProfile;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct CTHIDDEVICECONTROL_TalrerioLedSlotProfileCopy
    {
        public uint dwIndexDestination;
        public uint dwIndexSource;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct CTHIDDEVICECONTROL_TalrerioLedSlotProfileName
    {
        public uint dwIndex;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)] public char[] szName;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct CTHIDDEVICECONTROL_TalrerioLedSlotProfileNameSupportedInfo
    {
        public uint dwMaxLen;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct CTHIDDEVICECONTROL_TalrerioLedSlotProfileSwap
    {
        public uint dwIndexA;
        public uint dwIndexB;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct CTHIDGENERALCONTROL_Data
    {
        public uint dwData1;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct CTHIDGENERALCONTROL_GetData
    {
        public bool fGetFromCacheIfAvailableInsteadOfFromDevice;
        public uint dwData1;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct CTHIDGENERALCONTROL_MacroKeyMap
    {
        public uint dwMacroIndex;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)] public byte[] bDataArray;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct CTHIDGENERALCONTROL_SetData
    {
        public uint dwFlagForApplySettings;
        public bool fPersistent;
        public bool fSkipIfSameValue;
        public uint dwData1;
    }

    public enum CTHIDLib : uint
    {
    }

    public enum CTHIDRPANOTIFYPROCMSG : uint
    {
        CTHIDRPANOTIFYPROCMSG_DeviceArrival = 0,
        CTHIDRPANOTIFYPROCMSG_DeviceRemoveComplete,
        CTHIDRPANOTIFYPROCMSG_DEVICECONTROLSTATUS_RESTOREPORFILE,
        CTHIDRPANOTIFYPROCMSG_VT1728MALCOLMDEVICECONTROLSTATUS_SETBUTTONSTATE,
        CTHIDRPANOTIFYPROCMSG_VT1728MALCOLMDEVICECONTROLSTATUS_SETACTIVEPROFILE,
        CTHIDRPANOTIFYPROCMSG_VT1728MALCOLMDEVICECONTROLSTATUS_SETAUDIOPROMPTCONTROL,
        CTHIDRPANOTIFYPROCMSG_OUTPUTTARGETSTATUS_SETACTIVESPEAKERSOUTPUTTARGET,
        CTHIDRPANOTIFYPROCMSG_VT1728MALCOLMDEVICECONTROLSTATUS_SETAUTOSLEEPMODE,
        CTHIDRPANOTIFYPROCMSG_VT1728MALCOLMDEVICECONTROLSTATUS_QUERYPARAM,
        CTHIDRPANOTIFYPROCMSG_VT1728MALCOLMDEVICECONTROLSTATUS_SETPROFILENAME,
        CTHIDRPANOTIFYPROCMSG_DEVICESTATUS_VT1728MALCOLM,
        CTHIDRPANOTIFYPROCMSG_VT1728MALCOLMDEVICECONTROLSTATUS_SETPROFILEINFO,
        CTHIDRPANOTIFYPROCMSG_DEVICECONTROLSTATUS_SETLEDONOFMODE,
        CTHIDRPANOTIFYPROCMSG_DEVICECONTROLSTATUS_SETLEDACTIVESLOT,
        CTHIDRPANOTIFYPROCMSG_DEVICECONTROLSTATUS_SETLEDACTIVEPATTERN,
        CTHIDRPANOTIFYPROCMSG_DEVICECONTROLSTATUS_SETLEDACTIVEPATTERNTIMING,
        CTHIDRPANOTIFYPROCMSG_DEVICECONTROLSTATUS_SETLEDACTIVEWAVEPATTERNDIRECTION,
        CTHIDRPANOTIFYPROCMSG_DEVICECONTROSTATUS_SETLEDSTSLOTPROFILENAME,
        CTHIDRPANOTIFYPROCMSG_DEVICECONTROLSTATUS_SETLEDSLOTCOLOR,
        CTHIDRPANOTIFYPROCMSG_GENERALCONTROLSTATUS_SETLEDV2PROFILEPARAMETERS,
        CTHIDRPANOTIFYPROCMSG_GENERALCONTROLSTATUS_SETLEDV2SETTINGPARAMETERS,
        CTHIDRPANOTIFYPROCMSG_GENERALCONTROLSTATUS_SETPERFORMANCEACTIVEDPIPRESET,
        CTHIDRPANOTIFYPROCMSG_DEVICECONTROSTATUS_SETPROFILENAME,
        CTHIDRPANOTIFYPROCMSG_DEVICECONTROLSTATUS_RESTOREDEFAULT,
        CTHIDRPANOTIFYPROC_Msg_OtherEvent,
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetActiveProfile
    {
        public byte bIndex;
        public byte bType;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetAudioPromptControl
    {
        public byte bState;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetAutoSleepMode
    {
        public byte bState;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetButtonState
    {
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetProfileInfo
    {
        public byte bIndex;
        public byte bCategory;
        public byte bSubCategory;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct CTHIDVT1728MALCOLMSCPQUERYPARAMSTATUS
    {
    }

    public enum CTKEYANDBUTTON_FunctionId : uint
    {
        CTBUTTON_FunctionId_UserDefinedSavedMacro = 0,
    }

    public enum CTKEYBOARD_KeyIndex : uint
    {
    }

    public enum CTKEYBOARD_LEDIndex : uint
    {
        CT_KEYBOARD_LEDINVALID_INDEX = 0,
    }

    public enum CTLED_Color_Group : uint
    {
        CTLED_COLOR_GROUP_0 = 0,
        CTLED_COLOR_GROUP_1,
        CTLED_COLOR_GROUP_2,
        CTLED_COLOR_GROUP_3,
        CTLED_COLOR_GROUP_4,
        CTLED_COLOR_GROUP_5,
        CTLED_COLOR_GROUP_6,
        CTLED_COLOR_GROUP_7,
    }

    public enum CTLED_MasterTurnOn : uint
    {
        CTLED_MASTERTURNON_ON = 0,
    }

    public enum CTLED_Pattern : uint
    {
        HARDWARE_PLAYBACK_MEMORY = 0,
        SOLID,
        BREATHING,
        CUSTOM,
        WAVE,
        HARDWARWARE_PLAYBACK,
        CT_LED_PULSE,
        CT_LED_RIPPLE,
        CT_LED_COLOURCYCLE,
        CTLED_Pattern_ColourCycle,
        CTLED_Pattern_Triangle,
        CTLED_Pattern_Circle,
        UNKNOWN,
        CTLED_Pattern_CustomInitAll,
        CTLED_PATTERN_MULTI_COLOUR,
        CTLED_PATTERN_UNIFORM,
        CTLED_Pattern_SoloColorFill,
        CTLED_Pattern_ColorShifter,
        CTLED_Pattern_Static,
        CTLED_Pattern_Off,
        CTLED_Pattern_Breathing,
        CTLED_Pattern_Blinking,
        CTLED_Pattern_FollowGlobal,
        CTLED_Pattern_Unknown,
        CTLED_PATTERN_SOLID,
        CTLED_PATTERN_IGNORE,
        CTLED_PATTERN_RAINBOW,
    }

    public enum CTLED_PatternDirection
    {
        INVALID_PATTERN_DIRECTION = 0,
        CTLED_PatternDirection_Invalid,
        CTLED_PATTERN_DIRECTION_ALL,
    }

    public enum CTLED_PatternDirectionFlag
    {
        INVALID_PATTERN_DIRECTION_FLAG = 0,
        DEFAULT_DIRECTION_ONLY,
        CTLED_PATTERN_DIRECTION_FLAG_ALL,
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct CTLED_TargetInfo
    {
        public const uint CTLED_TARGETINFO_GROUP0 = 0;
    }

    public enum CTLED_V2_Group : uint
    {
        CTLED_V2_GROUP_6_XLOGO = 0,
        CTLED_V2_GROUP_4_WHEEL,
    }

    public enum CTMOUSE_ButtonIndex : uint
    {
    }

    public enum CTMOUSE_LEDIndex : uint
    {
        UNKNOWN = 0,
        CTMOUSE_LEDINDEX_TALRERIO_XLOGO,
        CTMOUSE_LEDINDEX_TALRERIO_WHEEL,
        MOUSE_GroupIndex_PatternMotion,
    }

    public enum CTSwUpd : uint
    {
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct CollectionVT1728I2CPassthroughSCPCommandParam
    {
        public uint dwReserved;
        public uint dwCount;
        public IntPtr pVT1728I2CPassthroughSCPCommandParamArray;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct ColourLed
    {
        public uint dwNumLedGroups;
    }

    public enum DEFINITION_InitializeOption : uint
    {
        STND_InitOption_TransferMsgInNotifyCallback = 0,
        STND_InitOption_RealTimeUpdateLED,
    }

    public enum DEFINITION_PassThroughDataType : uint
    {
        STND_PassThroughData_RoomCalibration = 0,
        STND_PassThroughData_RoomCalibrationID,
        STND_PassThoughData_HpCompData,
        STND_PassThroughData_HpCompID,
        STND_PassThroughData_UserProfileId,
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct GETDEVICECONTROLPARAM_GetActiveProfile
    {
        public PROFILETYPEID paramProfileTypeID;
        public byte bIndex;
        public bool fDirty;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct GETDEVICECONTROLPARAM_GetActiveSpeakersOutputTarget
    {
        public uint dwSpeakersOutputTargetBitwiseMask;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct GETDEVICECONTROLPARAM_GetAudioPromptControl
    {
        public byte bState;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct GETDEVICECONTROLPARAM_GetAutoSleepMode
    {
        public byte bState;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct GETDEVICECONTROLPARAM_GetButton
    {
        public uint dwButtonBitwiseMask;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct GETDEVICECONTROLPARAM_GetDefaultProfile
    {
        public PROFILETYPEID paramProfileTypeID;
        public byte bIndex;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct GETDEVICECONTROLPARAM_GetFeatureMask
    {
        public MaskFeature0 maskFeature0;
        public MaskFeature1 maskFeature1;
        public MaskFeature2 maskFeature2;
        public MaskFeature3 maskFeature3;
        public MaskFeature4 maskFeature4;
        public MaskFeature5 maskFeature5;
        public MaskFeature6 maskFeature6;
        public MaskFeature7 maskFeature7;
        public MaskFeature8 maskFeature8;
        public MaskFeature9 maskFeature9;
        public MaskFeature10 maskFeature10;
        public MaskFeature11 maskFeature11;
        public MaskFeature12 maskFeature12;
        public MaskFeature13 maskFeature13;
        public MaskFeature14 maskFeature14;
        public MaskFeature15 maskFeature15;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct GETDEVICECONTROLPARAM_GetFirmwareVersionString
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)] public char[] szFirmwareVersionString;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct GETDEVICECONTROLPARAM_GetNumProfile
    {
        public PROFILETYPEID paramProfileTypeID;
        public byte bNum;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct GETDEVICECONTROLPARAM_GetPassthroughData
    {
        public DEFINITION_PassThroughDataType dwDataType;
        public uint dwTotalBufferSize;
        public System.IntPtr pbBuffer;
        public uint dwDataSize;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct GETDEVICECONTROLPARAM_GetProfileDataEx
    {
        public PROFILETYPEID paramProfileTypeID;
        public byte bIndex;
        public uint dwGenreBitwiseMask;
        public uint dwCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)] public VT1728I2CPASSTHROUGHSCPCOMMANDPARAM[] arrayVT1728I2CPassthroughSCPCommandParam;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct GETDEVICECONTROLPARAM_GetProfileInfo
    {
        public PROFILETYPEID paramProfileTypeID;
        public byte bIndex;
        // Packed bytes: bit 7 is a flag (factory default / customization / autosave), bits 0-6 the value.
        public uint bDefaultCustom1Category7;
        public uint bCustomization1Subcategory7;
        public uint bAutosave1Reserved7;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct GETDEVICECONTROLPARAM_GetProfileVisibility
    {
        public PROFILETYPEID paramProfileTypeID;
        public byte bIndex;
        public byte bProfileVisibility;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct GETDEVICECONTROLPARAM_GetSupportedAudioPromptControl
    {
        public uint dwTotalNumberOfAudioPromptControl;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct GETDEVICECONTROLPARAM_GetSupportedTalrerioLedPattern
    {
        public uint dwTotalNumberOfLedPattern;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct GETDEVICECONTROLPARAM_GetSupportedTalrerioLedPatternTiming
    {
        public CTLED_Pattern patternLed;
        public RangeTiming rangeTiming;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct GETDEVICECONTROLPARAM_GetTalrerioLedActiveSlot
    {
        public uint dwState;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct GETDEVICECONTROLPARAM_GetTalrerioLedColour
    {
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct GETDEVICECONTROLPARAM_GetTalrerioLedInfo
    {
        public uint dwTotalNumLeds;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct GETDEVICECONTROLPARAM_GetTalrerioLedPattern
    {
        public uint dwIndexSlotProfile;
        public CTLED_Pattern patternLed_;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct GETDEVICECONTROLPARAM_GetTalrerioLedState
    {
        public uint dwState;
    }

    public enum GETDEVICECONTROL_Msg : uint
    {
        CTHIDDEVICECONTROLSTATUSPROCMSG_GetFirmwareVersionString = 0,
        GET_TALRERIO_LED_COLOUR,
        GET_TALRERIO_LED_INFO,
        GETDEVICECONTROL_TALRERIOLEDSLOTPROFILENAME,
        GETDEVICECONTROL_TALRERIOLEDSLOTCOLOUR,
        GETDEVICECONTROL_TALRERIOLEDSLOTPROFILENAMELENGTH,
        CT_HIDControl_GetSupportedAudioPromptControl,
        CT_HIDControl_GetProfileIDMainName,
        CT_HIDControl_GetAudioPromptControl,
        CT_HIDControl_GetActiveSpeakersOutputTarget,
        CT_HIDControl_GetTalrerioLedActiveSlot,
        CT_HIDControl_GetAutoSleepMode,
        CT_HIDControl_GetTalrerioLedState,
        GETDEVICECONTROL_Msg_GetNumProfile,
        GETDEVICECONTROL_Msg_GetProfileInfo,
        GETDEVICECONTROL_Msg_GetActiveProfile,
        GETDEVICECONTROL_Msg_GetDefaultProfile,
        GETDEVICECONTROL_Msg_GetProfileDataEx,
        GETDEVICECONTROL_Msg_GetProfileVisibility,
        GETDEVICECONTROL_Msg_GetFeatureMask,
        GETDEVICECONTROL_Msg_GetSupportedTalrerioLedPattern,
        GETDEVICECONTROL_Msg_GetTalrerioLedPattern,
        GETDEVICECONTROL_Msg_LedPatternTiming,
        GETDEVICECONTROL_Msg_LedPatternPeriodTiming,
        GETDEVICECONTROL_Msg_LedPatternDirection,
        STND_GetControl_Button,
        STND_GetControl_PassThroughData,
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct GETGENERALCONTROLPARAM_GetLedV2Settings
    {
        public bool fIgnoreProfileID;
        public bool fIgnoreMasterLedState;
        public bool fIgnorePattern;
        public bool fIgnorePatternDirection;
        public bool fIgnorePatternDirectionFlag;
        public bool fIgnorePeriodicTime;
        public bool fIgnoreColour;
        public bool fGetFromCacheIfAvailableInsteadOfFromDevice;
        public uint dwProfileIDMain;
        public uint dwProfileIDSub;
        public uint dwMasterLedState;
        public bool fGlobalPatternMode;
        public bool fGlobal;
        public CTLED_Pattern activeGlobalLedPattern;
        public CTLED_Pattern patternLed;
        public CTLED_PatternDirection directionLed;
        public CTLED_PatternDirectionFlag flagLedPatternDirection;
        public uint dwPeriodicTimeInCyclesPerMinute;
        public uint dwPeriodicTimeInMilliseconds;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct GETGENERALCONTROLPARAM_GetMacroKeyAssignment
    {
        public bool fGetFromCacheIfAvailableInsteadOfFromDevice;
        public uint dwMacroIndex;
        public CTKEYANDBUTTON_FunctionId idFunction;
        public uint dwParam1;
        public uint dwParam2;
        public uint dwParam3;
        public uint dwParam4;
    }

    public enum GETGENERALCONTROL_Msg : uint
    {
        GETGENERALCONTROL_Msg_GetLedV2Settings = 0,
        GETGENERALCONTROL_SETGETLEDV2SETTINGS,
        GETGENERALCONTROL_Msg_MacroKeyAssignment,
        GETGENERALCONTROL_Msg_MacroKeyMap,
        GETGENERALCONTROL_Msg_MacroOnOff,
        STND_GetControl_AudioProfileDefault,
        STND_GetControl_AudioProfile,
        GETGENERALCONTROL_GetMacroKeyAssignment,
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct MaskFeature0
    {
        public uint dwSupportedFeatureBitwiseMask;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct MaskFeature1
    {
        public uint dwSupportedFeatureBitwiseMask;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct MaskFeature10
    {
        public uint dwSupportedFeatureBitwiseMask;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct MaskFeature11
    {
        public uint dwSupportedFeatureBitwiseMask;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct MaskFeature12
    {
        public uint dwSupportedFeatureBitwiseMask;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct MaskFeature13
    {
        public uint dwSupportedFeatureBitwiseMask;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct MaskFeature14
    {
        public uint dwSupportedFeatureBitwiseMask;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct MaskFeature15
    {
        public uint dwSupportedFeatureBitwiseMask;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct MaskFeature2
    {
        public uint dwSupportedFeatureBitwiseMask;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct MaskFeature3
    {
        public uint dwSupportedFeatureBitwiseMask;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct MaskFeature4
    {
        public uint dwSupportedFeatureBitwiseMask;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct MaskFeature5
    {
        public uint dwSupportedFeatureBitwiseMask;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct MaskFeature6
    {
        public uint dwSupportedFeatureBitwiseMask;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct MaskFeature7
    {
        public uint dwSupportedFeatureBitwiseMask;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct MaskFeature8
    {
        public uint dwSupportedFeatureBitwiseMask;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct MaskFeature9
    {
        public uint dwSupportedFeatureBitwiseMask;
    }

    public enum PROFILETYPEID : uint
    {
        PROFILETYPEID_AUDIOSETTINGS = 0,
        MAIN_ID,
        PROFILETYPE_CONFIG,
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct RangeTiming
    {
        public uint dwMin;
        public uint dwMax;
        public uint dwStep;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SETDEVICECONTROLPARAM_CopyProfile
    {
        public PROFILETYPEID paramProfileTypeID;
        public byte bIndexDestination;
        public byte bIndexSource;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SETDEVICECONTROLPARAM_FactoryReset
    {
        public uint dwFlag;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SETDEVICECONTROLPARAM_RestoreProfile
    {
        public PROFILETYPEID paramProfileTypeID;
        public byte bIndex;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SETDEVICECONTROLPARAM_SetActiveProfile
    {
        public PROFILETYPEID paramProfileTypeID;
        public byte bIndex;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SETDEVICECONTROLPARAM_SetActiveSpeakersOutputTarget
    {
        public uint dwSpeakersOutputTargetBitwiseMask;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SETDEVICECONTROLPARAM_SetAudioPromptControl
    {
        public byte bState;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SETDEVICECONTROLPARAM_SetAutoSleepMode
    {
        public byte bState;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SETDEVICECONTROLPARAM_SetButton
    {
        public byte bButtonState;
        public byte bButtonID;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SETDEVICECONTROLPARAM_SetPassthroughData
    {
        public DEFINITION_PassThroughDataType dwDataType;
        public uint dwDataSize;
        public System.IntPtr pbBuffer;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SETDEVICECONTROLPARAM_SetProfileDataEx
    {
        public PROFILETYPEID paramProfileTypeID;
        public byte bIndex;
        public uint dwGenreBitwiseMask;
        public CollectionVT1728I2CPassthroughSCPCommandParam collectionVT1728I2CPassthroughSCPCommandParam;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SETDEVICECONTROLPARAM_SetProfileInfo
    {
        public PROFILETYPEID paramProfileTypeID;
        public byte bCategory;
        public byte bSubCategory;
        public byte bIndex;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SETDEVICECONTROLPARAM_SetTalrerioLedActiveSlot
    {
        public uint dwState;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SETDEVICECONTROLPARAM_SetTalrerioLedColour
    {
        public ColourLed colourLed;
        public uint dwIndexSlotProfile;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SETDEVICECONTROLPARAM_SetTalrerioLedPattern
    {
        public CTLED_Pattern patternLed_;
        public uint dwIndexSlotProfile;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SETDEVICECONTROLPARAM_SetTalrerioLedState
    {
        public uint dwState;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SETDEVICECONTROLPARAM_SwapProfile
    {
        public PROFILETYPEID paramProfileTypeID;
        public byte bIndexA;
        public byte bIndexB;
    }

    public enum SETDEVICECONTROL_Msg : uint
    {
        SET_TALRERIO_LED_COLOUR = 0,
        SETDEVICECONTROL_TALRERIOLEDSLOTPROFILENAME,
        SETDEVICECONTROL_PROFILENAME,
        SETDEVICECONTROL_TALRERIOLEDSLOTPROFILECOPY,
        SETDEVICECONTROL_TALRERIOLEDSLOTPROFILESWAP,
        CT_HIDControl_SetAudioPromptControl,
        CT_HIDControl_SetTalrerioLedActiveSlot,
        CT_HIDControl_SetAutoSleepMode,
        CT_HIDControl_SetTalrerioLedState,
        CT_DEVICECONTROL_FactoryReset,
        SETDEVICECONTROL_Msg_SetProfileInfo,
        SETDEVICECONTROL_Msg_SetActiveProfile,
        SETDEVICECONTROL_Msg_RestoreProfile,
        SETDEVICECONTROL_Msg_SetProfileDataEx,
        SETDEVICECONTROL_Msg_CopyProfile,
        SETDEVICECONTROL_Msg_SwapProfile,
        SETDEVICECONTROL_Msg_SetProfileVisibility,
        SETDEVICECONTROL_Msg_TalrerioLedPattern,
        SETDEVICECONTROL_Msg_LedPatternPeriodTiming,
        SETDEVICECONTROL_Msg_LedPatternDirection,
        STND_SetControl_Button,
        STND_SetControl_PassThroughData,
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SETGENERALCONTROLPARAM_SetLedV2Settings
    {
        public bool fIgnoreProfileID;
        public bool fIgnoreMasterLedState;
        public bool fIgnorePattern;
        public bool fIgnorePatternDirection;
        public bool fIgnorePatternDirectionFlag;
        public bool fIgnorePeriodicTime;
        public bool fIgnoreColour;
        public uint dwFlagForApplySettings;
        public uint dwProfileIDMain;
        public uint dwProfileIDSub;
        public bool fPersistent;
        public uint dwMasterLedState;
        public uint dwLedIndex;
        public bool fGlobalPatternMode;
        public CTLED_Pattern patternLed;
        public CTLED_PatternDirection directionLed;
        public CTLED_PatternDirectionFlag flagLedPatternDirection;
        public uint dwPeriodicTimeInMilliseconds;
        public uint dwPeriodicTimeInCyclesPerMinute;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SETGENERALCONTROLPARAM_SetMacroKeyAssignment
    {
        public bool fApplySettings;
        public uint dwMacroIndex;
        public CTKEYANDBUTTON_FunctionId idFunction;
        public uint dwParam1;
        public uint dwParam2;
        public uint dwParam3;
        public uint dwParam4;
    }

    public enum SETGENERALCONTROL_Msg : uint
    {
        SETGENERALCONTROL_Msg_SetLedV2Settings = 0,
        CT_DEVICECONTROL_SetLedsV2,
        SETGENERALCONTROL_Msg_MacroKeyAssignment,
        SETGENERALCONTROL_Msg_MacroKeyMap,
        SETGENERALCONTROL_Msg_MacroOnOff,
        CTHIDRPA_SETGENERALCONTROLMSG_LED_V2GROUP_RGBSETTINGS,
        STND_SetControl_AudioProfile,
        SETGENERALCONTROL_SetMacroKeyAssignment,
        SETGENERALCONTROL_MacroKeyMap,
    }

    public enum STND_Button_ID : uint
    {
        STND_Button_SuperXfi = 0,
    }

    public enum STND_Button_Mask : uint
    {
        STND_Button_SuperXfi = 0,
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct VT1728I2CPASSTHROUGHSCPCOMMANDPARAM
    {
        public VT1728MALCOLMSCPQUERY_ParamType paramType;
        public VT1728MALCOLMSCPQUERY_SourceID paramSrcID;
        public float flValue;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct VT1728MALCOLMSCPQUERYPARAM
    {
        public VT1728MALCOLMSCPQUERY_ParamType paramType;
        public VT1728MALCOLMSCPQUERY_SourceID paramSrcID;
        public float flValue;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct VT1728MALCOLMSCPQUERYRANGE
    {
    }

    public enum VT1728MALCOLMSCPQUERY_ParamType : uint
    {
        // Band and voice settings run consecutively: callers send band i as Band1 + i (98 + i).
        SCP_SETTING_SURROUND_ENABLE_LV0 = 64,
        SCP_SETTING_SURROUND_LEVEL_LV0 = 65,
        SCP_SETTING_SURROUND_MODE = 66,
        SCP_SETTING_CRYSTALIZER_ENABLE_LV0 = 67,
        SCP_SETTING_CRYSTALIZER_LEVEL_LV0 = 68,
        SCP_SETTING_BASS_ENABLE_LV0 = 69,
        SCP_SETTING_BASS_LEVEL_LV0 = 70,
        SCP_SETTING_BASS_CUTOFFFREQ = 71,
        SCP_SETTING_SVM_ENABLE_LV0 = 72,
        SCP_SETTING_SVM_LEVEL_LV0 = 73,
        SCP_SETTING_SVM_PLUS_MODE = 74,
        SCP_SETTING_DIALOGPLUS_ENABLE_LV0 = 75,
        SCP_SETTING_DIALOGPLUS_LEVEL_LV0 = 76,
        SCP_SETTING_DIALOGPLUS_MODE = 77,
        SCP_SETTING_DOLBYDIGITAL_MODE = 78,
        SCP_SETTING_AEC_Enable = 79,
        SCP_SETTING_AEC_Level = 80,
        SCP_SETTING_ENABLE_ACOUSTICECHOCANCEL = 81,
        SCP_SETTING_GraphicEQ_Enable = 82,
        SCP_SETTING_GraphicEQ_PreAmp = 83,
        SCP_SETTING_GraphicEQ_Band1 = 98,
        SCP_SETTING_GraphicEQ_Band2 = 99,
        SCP_SETTING_GraphicEQ_Band3 = 100,
        SCP_SETTING_GraphicEQ_Band4 = 101,
        SCP_SETTING_GraphicEQ_Band5 = 102,
        SCP_SETTING_GraphicEQ_Band6 = 103,
        SCP_SETTING_GraphicEQ_Band7 = 104,
        SCP_SETTING_GraphicEQ_Band8 = 105,
        SCP_SETTING_GraphicEQ_Band9 = 106,
        SCP_SETTING_GraphicEQ_Band10 = 107,
        SCP_SETTING_VoiceFX_1_1 = 108,
        SCP_SETTING_VoiceFX_2_1 = 109,
        SCP_SETTING_VoiceFX_3_1 = 110,
        SCP_SETTING_VoiceFX_4_1 = 111,
        SCP_SETTING_VoiceFX_5_1 = 112,
        SCP_SETTING_VoiceFX_6_1 = 113,
        SCP_SETTING_VoiceFX_7_1 = 114,
        SCP_SETTING_VoiceFX_8_1 = 115,
        SCP_SETTING_VoiceFX_Enable = 116,
    }

    public enum VT1728MALCOLMSCPQUERY_SourceID : uint
    {
        SCP_SOURCE_SETTING_SURROUND_ENABLE_LV0 = 64,
        SCP_SOURCE_SETTING_SURROUND_LEVEL_LV0 = 65,
        SCP_SOURCE_SETTING_SURROUND_MODE_IS_NORMAL = 66,
        SCP_SOURCE_SETTING_CRYSTALIZER_ENABLE_LV0 = 67,
        SCP_SOURCE_SETTING_CRYSTALIZER_LEVEL_LV0 = 68,
        SCP_SOURCE_SETTING_BASS_ENABLE_LV0 = 69,
        SCP_SOURCE_SETTING_BASS_LEVEL_LV0 = 70,
        SCP_SOURCE_SETTING_BASS_CUTOFFFREQ = 71,
        SCP_SOURCE_SETTING_SVM_ENABLE_LV0 = 72,
        SCP_SOURCE_SETTING_SVM_LEVEL_LV0 = 73,
        SCP_SOURCE_SETTING_SVM_PLUS_MODE = 74,
        SCP_SOURCE_SETTING_DIALOGPLUS_ENABLE_LV0 = 75,
        SCP_SOURCE_SETTING_DIALOGPLUS_LEVEL_LV0 = 76,
        SCP_SOURCE_SETTING_DIALOGPLUS_MODE = 77,
        SCP_SOURCE_SETTING_DOLBYDIGITAL_IS_ON = 78,
        SCP_SOURCE_SETTING_AEC_Enable = 79,
        SCP_SOURCE_SETTING_GraphicEQ_Enable = 80,
        SCP_SOURCE_SETTING_GraphicEQ_PreAmp = 81,
        SCP_SOURCE_SETTING_GraphicEQ_Band1 = 82,
        SCP_SOURCE_SETTING_VoiceFX_1_1 = 83,
        SCP_SOURCE_SETTING_VoiceFX_Enable = 84,
        // Another name callers use for the source of every EQ band.
        SPEAKEREQ_BAND2_GAIN = SCP_SOURCE_SETTING_GraphicEQ_Band1,
    }

}
