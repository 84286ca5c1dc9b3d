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
        // A whole raw macro as the macro recorder packs it (2048 bytes).
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)] public byte[] bDataArray;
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
        // Further names 040 uses.
        CTHIDRPANOTIFYPROCMSG_CTHIDDEVICECONTROLSTATUS_ENUMERATION,
        CTHIDRPANOTIFYPROCMSG_CTHIDDEVICECONTROLSTATUS_SETTALRERIOLEDACTIVECOLOUR,
        CTHIDRPANOTIFYPROCMSG_CTHIDDEVICECONTROLSTATUS_SETTALRERIOLEDACTIVEPATTERN,
        CTHIDRPANOTIFYPROCMSG_CTHIDDEVICECONTROLSTATUS_SETTALRERIOLEDACTIVEPATTERNTIMING,
        CTHIDRPANOTIFYPROCMSG_CTHIDDEVICECONTROLSTATUS_SETTALRERIOLEDACTIVESLOT,
        CTHIDRPANOTIFYPROCMSG_CTHIDDEVICECONTROLSTATUS_SETTALRERIOLEDACTIVEWAVEPATTERNDIRECTION,
        CTHIDRPANOTIFYPROCMSG_CTHIDDEVICECONTROLSTATUS_SETTALRERIOLEDSLOTPROFILENAME,
        CTHIDRPANOTIFYPROCMSG_CTHIDDEVICECONTROLSTATUS_SETTALRERIOLEDSTATE,
        CTHIDRPANOTIFYPROCMSG_CTHIDDEVICEIDENTIFICATION_ENUMERATION,
        CTHIDRPANOTIFYPROCMSG_CTHIDDEVICEINFORMATION_ENUMERATION,
        CTHIDRPANOTIFYPROCMSG_CTHIDDEVICESPECIALINFORMATION,
        CTHIDRPANOTIFYPROCMSG_CTHIDGENERALCONTROL_SETLEDV2PROFILEPARAMETERS,
        CTHIDRPANOTIFYPROCMSG_CTHIDGENERALCONTROL_SETLEDV2SETTINGPARAMETERS,
        CTHIDRPANOTIFYPROCMSG_CTHIDGENERALCONTROL_SETPERFORMANCEACTIVEDPIPRESET,
        CTHIDRPANOTIFYPROCMSG_CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_ENABLEHYPERFIREMODE,
        CTHIDRPANOTIFYPROCMSG_CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SETACTIVESPEAKERSOUTPUTTARGET,
        CTHIDRPANOTIFYPROCMSG_CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SETAUDIOPROMPTCONTROL,
        CTHIDRPANOTIFYPROCMSG_CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SETAUTOSLEEPMODE,
        CTHIDRPANOTIFYPROCMSG_CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SETWIRELESSMODE,
        CTHIDRPANOTIFYPROCMSG_SETRESTOREDEFAULT,
        CTHIDRPANOTIFYPROCMSG_UNLOCKEDCUSTOMMODE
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
        public CTHIDVT1728_MALCOLM_SCP_QUERY_PARAM_TYPE paramType;
    }

    public enum CTHIDVT1728_MALCOLM_SCP_QUERY_PARAM_TYPE : uint
    {
        CT_VT1728_MALCOLM_SCP_QUERY_PARAM_TYPE_FENTETIA_MODE
    }

    /// <summary>The mouse's two lit logos, as mouse LED indices; INVALID marks an unused slot.</summary>
    public enum CTMOUSE_CUSTOM_LED_ID
    {
        CTMOUSE_CUSTOM_LED_INVALID = -1,
        CTMOUSE_CUSTOM_LED_X_LOGO = (int)CTMOUSE_LEDIndex.CTMOUSE_LEDINDEX_TALRERIO_XLOGO,
        CTMOUSE_CUSTOM_LED_LOGO = (int)CTMOUSE_LEDIndex.CTMOUSE_LEDINDEX_TALRERIO_WHEEL
    }

    public enum CTKEYANDBUTTON_FunctionId : int
    {
        // 0 is what a key with no assignment reads: no function has it.
        CTKEYANDBUTTON_FUNCTION_DISABLED = 1,
        CTKEYANDBUTTON_FUNCTION_KEYBOARD,
        CTKEYANDBUTTON_FUNCTION_MACRO_KEYBOARD,
        CTKEYANDBUTTON_FUNCTION_MOUSE_BUTTON,
        CTKEYANDBUTTON_FUNCTION_MOUSE_WHEEL,
        CTKEYANDBUTTON_FUNCTION_NAVIGATE,
        CTKEYANDBUTTON_FUNCTION_NONE,
        CTKEYANDBUTTON_FUNCTION_SIMPLEMACRO,
        CTKEYANDBUTTON_FUNCTION_TURBO,
        CTKEYANDBUTTON_FUNCTION_UNKNOWN,
        CTKEYANDBUTTON_FunctionId_BUTTON,
        CTKEYANDBUTTON_FunctionId_DPI,
        CTKEYANDBUTTON_FunctionId_DPIM,
        CTKEYANDBUTTON_FunctionId_DPIP,
        CTKEYANDBUTTON_FunctionId_Disabled,
        CTKEYANDBUTTON_FunctionId_Factory,
        CTKEYANDBUTTON_FunctionId_KEY,
        CTKEYANDBUTTON_FunctionId_Keystroke,
        CTKEYANDBUTTON_FunctionId_Mouse,
        CTKEYANDBUTTON_FunctionId_MouseLimit,
        CTKEYANDBUTTON_FunctionId_MouseWheel,
        CTKEYANDBUTTON_FunctionId_Reserved6,
        CTKEYANDBUTTON_FunctionId_Undefined,
        CTKEYANDBUTTON_FunctionId_WHEEL,
        // The saved macro 008's MacrosMgr assigns, under the names 018's keyboard and mouse pages read it by.
        CTBUTTON_FunctionId_UserDefinedSavedMacro = CTKEYANDBUTTON_FUNCTION_SIMPLEMACRO,
        CTKEYANDBUTTON_FunctionId_Macro = CTKEYANDBUTTON_FUNCTION_SIMPLEMACRO,
    }

    public enum CTKEYBOARD_KeyIndex : int
    {
        CTKEYBOARD_KEYINDEX_BACKSPACE,
        CTKEYBOARD_KEYINDEX_DOWNARROW,
        CTKEYBOARD_KEYINDEX_ENTER,
        CTKEYBOARD_KEYINDEX_KEYPADASTERISK,
        CTKEYBOARD_KEYINDEX_KEYPADDELETE,
        CTKEYBOARD_KEYINDEX_KEYPADENTER,
        CTKEYBOARD_KEYINDEX_KEYPADHYPHEN,
        CTKEYBOARD_KEYINDEX_KEYPADPLUS,
        CTKEYBOARD_KEYINDEX_KEYPADSLASH,
        CTKEYBOARD_KEYINDEX_LEFTALT,
        CTKEYBOARD_KEYINDEX_LEFTARROW,
        CTKEYBOARD_KEYINDEX_LEFTCTRL,
        CTKEYBOARD_KEYINDEX_LEFTSHIFT,
        CTKEYBOARD_KEYINDEX_LEFTWINDOWS,
        CTKEYBOARD_KEYINDEX_MAC_END,
        CTKEYBOARD_KEYINDEX_MAC_START,
        CTKEYBOARD_KEYINDEX_RIGHTALT,
        CTKEYBOARD_KEYINDEX_RIGHTARROW,
        CTKEYBOARD_KEYINDEX_RIGHTCTRL,
        CTKEYBOARD_KEYINDEX_RIGHTMENU,
        CTKEYBOARD_KEYINDEX_RIGHTSHIFT,
        CTKEYBOARD_KEYINDEX_SPACE,
        CTKEYBOARD_KEYINDEX_TAB,
        CTKEYBOARD_KEYINDEX_UNKNOWN,
        CTKEYBOARD_KEYINDEX_UPARROW,
        CTKEYBOARD_KeyIndex_Invalid,
        CTKEYBOARD_KeyIndex_Reserved,
        CTKEYBOARD_KeyIndex_0,
        CTKEYBOARD_KeyIndex_1,
        CTKEYBOARD_KeyIndex_2,
        CTKEYBOARD_KeyIndex_3,
        CTKEYBOARD_KeyIndex_4,
        CTKEYBOARD_KeyIndex_5,
        CTKEYBOARD_KeyIndex_6,
        CTKEYBOARD_KeyIndex_7,
        CTKEYBOARD_KeyIndex_8,
        CTKEYBOARD_KeyIndex_9,
        CTKEYBOARD_KeyIndex_A,
        CTKEYBOARD_KeyIndex_Apostrophe,
        CTKEYBOARD_KeyIndex_B,
        CTKEYBOARD_KeyIndex_BackQuote,
        CTKEYBOARD_KeyIndex_BackSlash,
        CTKEYBOARD_KeyIndex_Backspace,
        CTKEYBOARD_KeyIndex_C,
        CTKEYBOARD_KeyIndex_CapsLock,
        CTKEYBOARD_KeyIndex_ClosedBracket,
        CTKEYBOARD_KeyIndex_Comma,
        CTKEYBOARD_KeyIndex_D,
        CTKEYBOARD_KeyIndex_Delete,
        CTKEYBOARD_KeyIndex_DownArrow,
        CTKEYBOARD_KeyIndex_E,
        CTKEYBOARD_KeyIndex_End,
        CTKEYBOARD_KeyIndex_Enter,
        CTKEYBOARD_KeyIndex_Equal,
        CTKEYBOARD_KeyIndex_Esc,
        CTKEYBOARD_KeyIndex_F,
        CTKEYBOARD_KeyIndex_F1,
        CTKEYBOARD_KeyIndex_F10,
        CTKEYBOARD_KeyIndex_F11,
        CTKEYBOARD_KeyIndex_F12,
        CTKEYBOARD_KeyIndex_F2,
        CTKEYBOARD_KeyIndex_F3,
        CTKEYBOARD_KeyIndex_F4,
        CTKEYBOARD_KeyIndex_F5,
        CTKEYBOARD_KeyIndex_F6,
        CTKEYBOARD_KeyIndex_F7,
        CTKEYBOARD_KeyIndex_F8,
        CTKEYBOARD_KeyIndex_F9,
        CTKEYBOARD_KeyIndex_Fn,
        CTKEYBOARD_KeyIndex_ForwardSlash,
        CTKEYBOARD_KeyIndex_Fullstop,
        CTKEYBOARD_KeyIndex_G,
        CTKEYBOARD_KeyIndex_H,
        CTKEYBOARD_KeyIndex_Home,
        CTKEYBOARD_KeyIndex_I,
        CTKEYBOARD_KeyIndex_Insert,
        CTKEYBOARD_KeyIndex_J,
        CTKEYBOARD_KeyIndex_K,
        CTKEYBOARD_KeyIndex_L,
        CTKEYBOARD_KeyIndex_LeftAlt,
        CTKEYBOARD_KeyIndex_LeftArrow,
        CTKEYBOARD_KeyIndex_LeftCtrl,
        CTKEYBOARD_KeyIndex_LeftShift,
        CTKEYBOARD_KeyIndex_LeftWindows,
        CTKEYBOARD_KeyIndex_M,
        CTKEYBOARD_KeyIndex_M1,
        CTKEYBOARD_KeyIndex_M2,
        CTKEYBOARD_KeyIndex_M3,
        CTKEYBOARD_KeyIndex_M4,
        CTKEYBOARD_KeyIndex_M5,
        CTKEYBOARD_KeyIndex_Menu,
        CTKEYBOARD_KeyIndex_Minus,
        CTKEYBOARD_KeyIndex_N,
        CTKEYBOARD_KeyIndex_O,
        CTKEYBOARD_KeyIndex_OpenBracket,
        CTKEYBOARD_KeyIndex_P,
        CTKEYBOARD_KeyIndex_Pad0,
        CTKEYBOARD_KeyIndex_Pad1,
        CTKEYBOARD_KeyIndex_Pad2,
        CTKEYBOARD_KeyIndex_Pad3,
        CTKEYBOARD_KeyIndex_Pad4,
        CTKEYBOARD_KeyIndex_Pad5,
        CTKEYBOARD_KeyIndex_Pad6,
        CTKEYBOARD_KeyIndex_Pad7,
        CTKEYBOARD_KeyIndex_Pad8,
        CTKEYBOARD_KeyIndex_Pad9,
        CTKEYBOARD_KeyIndex_PadAsterisk,
        CTKEYBOARD_KeyIndex_PadEnter,
        CTKEYBOARD_KeyIndex_PadForwardSlash,
        CTKEYBOARD_KeyIndex_PadFullstop,
        CTKEYBOARD_KeyIndex_PadMinus,
        CTKEYBOARD_KeyIndex_PadNumLock,
        CTKEYBOARD_KeyIndex_PadPlus,
        CTKEYBOARD_KeyIndex_PageDown,
        CTKEYBOARD_KeyIndex_PageUp,
        CTKEYBOARD_KeyIndex_Pause,
        CTKEYBOARD_KeyIndex_PrintScreen,
        CTKEYBOARD_KeyIndex_Q,
        CTKEYBOARD_KeyIndex_R,
        CTKEYBOARD_KeyIndex_Reserved57,
        CTKEYBOARD_KeyIndex_Reserved61,
        CTKEYBOARD_KeyIndex_RightAlt,
        CTKEYBOARD_KeyIndex_RightArrow,
        CTKEYBOARD_KeyIndex_RightCtrl,
        CTKEYBOARD_KeyIndex_RightShift,
        CTKEYBOARD_KeyIndex_S,
        CTKEYBOARD_KeyIndex_ScrollLock,
        CTKEYBOARD_KeyIndex_Semicolon,
        CTKEYBOARD_KeyIndex_Space,
        CTKEYBOARD_KeyIndex_T,
        CTKEYBOARD_KeyIndex_Tab,
        CTKEYBOARD_KeyIndex_U,
        CTKEYBOARD_KeyIndex_UpArrow,
        CTKEYBOARD_KeyIndex_V,
        CTKEYBOARD_KeyIndex_W,
        CTKEYBOARD_KeyIndex_X,
        CTKEYBOARD_KeyIndex_Y,
        CTKEYBOARD_KeyIndex_Z,
    }

    public enum CTKEYBOARD_LEDIndex : uint
    {
        CT_KEYBOARD_LEDINVALID_INDEX = 0,
        A,
        APOSTROPHE,
        APPLICATION,
        B,
        BACKSLASH,
        BACK_LIGHT,
        BACK_SPACE,
        C,
        CAPSLOCK,
        CLOSE_BRACE,
        COMMA,
        CTHIDRpAX_KEYBOARD_LED_INDEX_BACKSLASH,
        CTHIDRpAX_KEYBOARD_LED_INDEX_BACK_SPACE,
        CTHIDRpAX_KEYBOARD_LED_INDEX_C,
        CTHIDRpAX_KEYBOARD_LED_INDEX_CAPSLOCK,
        CTHIDRpAX_KEYBOARD_LED_INDEX_CAP_LOCK,
        CTHIDRpAX_KEYBOARD_LED_INDEX_COMMA,
        CTHIDRpAX_KEYBOARD_LED_INDEX_CONTEXTMENU,
        CTHIDRpAX_KEYBOARD_LED_INDEX_DELETE,
        CTHIDRpAX_KEYBOARD_LED_INDEX_DOWNARROW,
        CTHIDRpAX_KEYBOARD_LED_INDEX_EQUAL,
        CTHIDRpAX_KEYBOARD_LED_INDEX_FN,
        CTHIDRpAX_KEYBOARD_LED_INDEX_INSERT,
        CTHIDRpAX_KEYBOARD_LED_INDEX_KP_0,
        CTHIDRpAX_KEYBOARD_LED_INDEX_KP_1,
        CTHIDRpAX_KEYBOARD_LED_INDEX_KP_2,
        CTHIDRpAX_KEYBOARD_LED_INDEX_KP_3,
        CTHIDRpAX_KEYBOARD_LED_INDEX_KP_4,
        CTHIDRpAX_KEYBOARD_LED_INDEX_KP_5,
        CTHIDRpAX_KEYBOARD_LED_INDEX_KP_6,
        CTHIDRpAX_KEYBOARD_LED_INDEX_KP_7,
        CTHIDRpAX_KEYBOARD_LED_INDEX_KP_8,
        CTHIDRpAX_KEYBOARD_LED_INDEX_KP_9,
        CTHIDRpAX_KEYBOARD_LED_INDEX_KP_DIVIDE,
        CTHIDRpAX_KEYBOARD_LED_INDEX_KP_DOT,
        CTHIDRpAX_KEYBOARD_LED_INDEX_KP_ENTER,
        CTHIDRpAX_KEYBOARD_LED_INDEX_KP_MINUS,
        CTHIDRpAX_KEYBOARD_LED_INDEX_KP_MULTIPLY,
        CTHIDRpAX_KEYBOARD_LED_INDEX_KP_PLUS,
        CTHIDRpAX_KEYBOARD_LED_INDEX_KP_TIMES,
        CTHIDRpAX_KEYBOARD_LED_INDEX_LEFTARROW,
        CTHIDRpAX_KEYBOARD_LED_INDEX_LEFT_ALT,
        CTHIDRpAX_KEYBOARD_LED_INDEX_LEFT_BRACE,
        CTHIDRpAX_KEYBOARD_LED_INDEX_LEFT_CONTROL,
        CTHIDRpAX_KEYBOARD_LED_INDEX_LEFT_WINDOWS,
        CTHIDRpAX_KEYBOARD_LED_INDEX_M,
        CTHIDRpAX_KEYBOARD_LED_INDEX_MEDIAPLAY_PAUSE,
        CTHIDRpAX_KEYBOARD_LED_INDEX_MENU,
        CTHIDRpAX_KEYBOARD_LED_INDEX_MICMUTE,
        CTHIDRpAX_KEYBOARD_LED_INDEX_MINUS,
        CTHIDRpAX_KEYBOARD_LED_INDEX_MUTE,
        CTHIDRpAX_KEYBOARD_LED_INDEX_NEXT,
        CTHIDRpAX_KEYBOARD_LED_INDEX_NUM_LOCK,
        CTHIDRpAX_KEYBOARD_LED_INDEX_OPENI,
        CTHIDRpAX_KEYBOARD_LED_INDEX_P,
        CTHIDRpAX_KEYBOARD_LED_INDEX_PAGEDOWN,
        CTHIDRpAX_KEYBOARD_LED_INDEX_PAGEUP,
        CTHIDRpAX_KEYBOARD_LED_INDEX_PERIOD,
        CTHIDRpAX_KEYBOARD_LED_INDEX_PIPE,
        CTHIDRpAX_KEYBOARD_LED_INDEX_PREVIOUSSONG,
        CTHIDRpAX_KEYBOARD_LED_INDEX_RCLOSE,
        CTHIDRpAX_KEYBOARD_LED_INDEX_RETURN,
        CTHIDRpAX_KEYBOARD_LED_INDEX_RIGHTARROW,
        CTHIDRpAX_KEYBOARD_LED_INDEX_RIGHT_ALT,
        CTHIDRpAX_KEYBOARD_LED_INDEX_RIGHT_BRACE,
        CTHIDRpAX_KEYBOARD_LED_INDEX_RIGHT_CONTROL,
        CTHIDRpAX_KEYBOARD_LED_INDEX_RIGHT_SHIFT,
        CTHIDRpAX_KEYBOARD_LED_INDEX_ROPEN,
        CTHIDRpAX_KEYBOARD_LED_INDEX_SCLOSE,
        CTHIDRpAX_KEYBOARD_LED_INDEX_SHIFT,
        CTHIDRpAX_KEYBOARD_LED_INDEX_SIMICOLON,
        CTHIDRpAX_KEYBOARD_LED_INDEX_SLOSE,
        CTHIDRpAX_KEYBOARD_LED_INDEX_SOPEN,
        CTHIDRpAX_KEYBOARD_LED_INDEX_SPACEBAR,
        CTHIDRpAX_KEYBOARD_LED_INDEX_SQUIGGLE,
        CTHIDRpAX_KEYBOARD_LED_INDEX_SUBTRACT,
        CTHIDRpAX_KEYBOARD_LED_INDEX_TAB,
        CTHIDRpAX_KEYBOARD_LED_INDEX_UPARROW,
        CTHIDRpAX_KEYBOARD_LED_INDEX_VOLUMEDOWN,
        CTHIDRpAX_KEYBOARD_LED_INDEX_VOLUMEUP,
        CTHIDRpAX_KEYBOARD_LED_INDEX_X,
        CTHIDRpAX_KEYBOARD_LED_INDEX_Z,
        CTHIDRpA_KEYBOARD_LED_INDEX_0,
        CTHIDRpA_KEYBOARD_LED_INDEX_1,
        CTHIDRpA_KEYBOARD_LED_INDEX_2,
        CTHIDRpA_KEYBOARD_LED_INDEX_3,
        CTHIDRpA_KEYBOARD_LED_INDEX_4,
        CTHIDRpA_KEYBOARD_LED_INDEX_5,
        CTHIDRpA_KEYBOARD_LED_INDEX_6,
        CTHIDRpA_KEYBOARD_LED_INDEX_7,
        CTHIDRpA_KEYBOARD_LED_INDEX_8,
        CTHIDRpA_KEYBOARD_LED_INDEX_9,
        CTHIDRpA_KEYBOARD_LED_INDEX_A,
        CTHIDRpA_KEYBOARD_LED_INDEX_BACKSPACE,
        CTHIDRpA_KEYBOARD_LED_INDEX_D,
        CTHIDRpA_KEYBOARD_LED_INDEX_E,
        CTHIDRpA_KEYBOARD_LED_INDEX_ESCAPE,
        CTHIDRpA_KEYBOARD_LED_INDEX_F,
        CTHIDRpA_KEYBOARD_LED_INDEX_F1,
        CTHIDRpA_KEYBOARD_LED_INDEX_F10,
        CTHIDRpA_KEYBOARD_LED_INDEX_F2,
        CTHIDRpA_KEYBOARD_LED_INDEX_F3,
        CTHIDRpA_KEYBOARD_LED_INDEX_F4,
        CTHIDRpA_KEYBOARD_LED_INDEX_F5,
        CTHIDRpA_KEYBOARD_LED_INDEX_F6,
        CTHIDRpA_KEYBOARD_LED_INDEX_F7,
        CTHIDRpA_KEYBOARD_LED_INDEX_F8,
        CTHIDRpA_KEYBOARD_LED_INDEX_F9,
        CTHIDRpA_KEYBOARD_LED_INDEX_G,
        CTHIDRpA_KEYBOARD_LED_INDEX_H,
        CTHIDRpA_KEYBOARD_LED_INDEX_I,
        CTHIDRpA_KEYBOARD_LED_INDEX_J,
        CTHIDRpA_KEYBOARD_LED_INDEX_K,
        CTHIDRpA_KEYBOARD_LED_INDEX_L,
        CTHIDRpA_KEYBOARD_LED_INDEX_O,
        CTHIDRpA_KEYBOARD_LED_INDEX_Q,
        CTHIDRpA_KEYBOARD_LED_INDEX_R,
        CTHIDRpA_KEYBOARD_LED_INDEX_S,
        CTHIDRpA_KEYBOARD_LED_INDEX_SUBTRACT,
        CTHIDRpA_KEYBOARD_LED_INDEX_T,
        CTHIDRpA_KEYBOARD_LED_INDEX_U,
        CTHIDRpA_KEYBOARD_LED_INDEX_W,
        CTHIDRpA_KEYBOARD_LED_INDEX_Y,
        CTKEYLEDProfile,
        CT_LED_KEYBOARD_INVALID,
        D,
        D0,
        D1,
        D2,
        D3,
        D4,
        D5,
        D6,
        D7,
        D8,
        D9,
        DELETE,
        DOWN_ARROW,
        E,
        END,
        ENTER,
        EQUALS,
        ESCAPE,
        EUROPE_1,
        EUROPE_2,
        F,
        FORWARD_SLASH,
        F_EIGHT,
        F_ELEVEN,
        F_FIVE,
        F_FOUR,
        F_NINE,
        F_ONE,
        F_SEVEN,
        F_SIX,
        F_TEN,
        F_THREE,
        F_TWELVE,
        F_TWO,
        G,
        H,
        HOME,
        I,
        INSERT,
        INTERNATIONAL_1,
        INTERNATIONAL_3,
        INTERNATIONAL_5,
        ISO_ENTER,
        J,
        K,
        KP_ASTERIKS,
        KP_DEL,
        KP_EIGHT,
        KP_ENTER,
        KP_FIVE,
        KP_FORWARDSLASH,
        KP_FOUR,
        KP_MINUS,
        KP_NINE,
        KP_NONUS_POUND,
        KP_NUMLOCK,
        KP_ONE,
        KP_PLUS,
        KP_SEVEN,
        KP_SIX,
        KP_THREE,
        KP_TWO,
        KP_ZERO,
        L,
        LEFT_ALT,
        LEFT_ARROW,
        LEFT_CTRL,
        LEFT_GUI,
        LEFT_SHIFT,
        M,
        MINUS,
        N,
        O,
        OPEN_BRACE,
        P,
        PAGEDOWN,
        PAGEUP,
        PAUSE,
        PERIOD,
        PRINTSCREEN,
        Q,
        R,
        RIGHT_ALT,
        RIGHT_ARROW,
        RIGHT_CTRL,
        RIGHT_FUNCTION,
        RIGHT_SHIFT,
        S,
        SCROLLLOCK,
        SEMICOLON,
        SPACEBAR,
        T,
        TAB,
        TILDE,
        U,
        UP_ARROW,
        V,
        W,
        X,
        Y,
        Z,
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
        APattern_Aurora,
        APattern_BreathingCycle,
        APattern_BreathingPulsate,
        APattern_BreathingWave,
        APattern_Cycle,
        APattern_Off,
        APattern_Pulsate,
        APattern_Random,
        APattern_Solo,
        APattern_Wave,
        AURORA,
        BLINK,
        Breathing,
        CBLP_LastRecord,
        CBLP_Pulsate,
        CBLP_Steady,
        COLOUR_CYCLE,
        CTLED_PATTERN_FLAME,
        CTLED_PATTERN_PULSATE,
        CTLED_PATTERN_RANDOM,
        CTLED_PATTERN_REACTIVE,
        CTLED_PATTERN_SOUND,
        CTLED_PATTERN_STATIC,
        CTLED_PATTERN_WAVE,
        CTLED_Pattern_Solo,
        CTPulsate,
        CTSolo,
        CTWave,
        ECT_LED_PATTERN_BLINK,
        ECT_LED_PATTERN_BOUNCE,
        ECT_LED_PATTERN_COSMIC,
        ECT_LED_PATTERN_CYCLE,
        ECT_LED_PATTERN_MAX,
        ECT_LED_PATTERN_PULSATE,
        ECT_LED_PATTERN_SOLID,
        ECT_LED_PATTERN_WAVE,
        FollowGlobal,
        HID_FOLLOWINGHOST,
        HID_PULSATING,
        HID_SOLID,
        Invalid,
        LED_PATTERN__STATIC_COLOR,
        MOOD_LIGHT,
        NO_CHANGE,
        PULSATE,
        Pulsate,
        RCT_LED_AURORA,
        RCT_LED_COLOR_CYCLE,
        RCT_LED_MORPH,
        RCT_LED_PULSATE,
        RCT_LED_STATIC,
        RCT_LED_STATIC_SOLO,
        RCT_LED_WAVE,
        STATIC,
        Solo,
        Wave,
        eCTLPBlink,
        eCTLPIndirectC1,
        eCTLPIndirectC2,
        eCTLPIndividual,
        eCTLPLinear,
        eCTLPMorph,
        eCTLPPulsate,
        eCTLPwave,
        // Further names 040 uses.
        BreathingPattern,
        CTLED_Breath,
        CTLED_Cycle,
        CTLED_PATTERN_BREATHING,
        CTLED_PATTERN_COLOUR,
        CTLED_PATTERN_COLOUR_CYCLE,
        CTLED_PATTERN_RAINBOW_COLOUR_CYCLE,
        CTLED_PATTERN_SPIN,
        CTLED_PATTERN_TYPE_BLINK,
        CTLED_PATTERN_TYPE_DISABLE,
        CTLED_PATTERN_TYPE_PULSATE,
        CTLED_PATTERN_TYPE_SOLO,
        CTLED_PATTERN_TYPE_UNKNOWN,
        CTLED_Pattern_Breath,
        CTLED_Pattern_Custom,
        CTLED_Pattern_DoubleWave,
        CTLED_Pattern_Neutral,
        CTLED_Pattern_NoOfPattern,
        CTLED_Pattern_Solid,
        CTLED_Pattern_Spectrum,
        CTLED_Pattern_Wave,
        CTLED_RainbowCustom,
        CTLED_Solo,
        CTLED_Static,
        CTLED_Wave,
        ColorStream,
        Disco,
        INVALID,
        LED_PATTERN_AURORA,
        LED_PATTERN_CYCLE,
        LED_PATTERN_PULSE,
        LED_PATTERN_SOLO,
        LED_PATTERN_WAVE,
        Max,
        StaticBreath,
        // Further names 016's lighting page uses; an alias has the value of the pattern the page
        // treats as the same one (sent under one name, read back under the other).
        CTLED_Pattern_Pulsate,
        CTLED_PAT_AURORA,
        CTLED_PAT_AURORA_MONOCHROME,
        CTLED_PAT_MONOCHROME,
        CTLED_PAT_SPARK,
        CTLED_PAT_STARLIGHT,
        CTLED_PATTERN_AURORA = CTLED_PAT_AURORA,
        CTLED_Pattern_LowSpeedAurora = CTLED_PAT_AURORA,
        CTLED_Pattern_HueShift = CTLED_PATTERN_STATIC,
        CTLED_PAT_COLOR = CTLED_PATTERN_STATIC,
        CTLED_PAT_RIPPLE = CTLED_Pattern_Wave,
        CTLED_PAT_SNAP = CTLED_Pattern_Pulsate,
        CTLED_PAT_SPECTRUM = CTLED_Pattern_Spectrum
    }

    public enum CTLED_PatternDirection
    {
        INVALID_PATTERN_DIRECTION = 0,
        CTLED_PatternDirection_Invalid,
        CTLED_PATTERN_DIRECTION_ALL,
        AntiClockwise,
        CTAntiClockwise,
        CTClockwise,
        CTKEYBOARD_LIGHTING_DIRECTION_WAVELEFT,
        CTKEYBOARD_LIGHTING_DIRECTION_WAVERIGHT,
        CTLED_LEFTRIGHT,
        CTLED_OUTSIDEIN,
        CTLED_PATTERNDIRECTION_ANTICLOCKWISE,
        CTLED_PATTERNDIRECTION_CLOCKWISE,
        CTLED_RIGHTLEFT,
        CT_UNKNOWN_DIRECTION,
        Clockwise,
        CounterClockwise,
        DTOU,
        DownToUp,
        ECT_LED_DIRECTION_MAX,
        Invalid,
        KBUnidirectionalVertical_Down,
        KBUnidirectionalVertical_Up,
        LED_DIRECTION__IGNORE,
        LEFT_TO_RIGHT,
        LTOR,
        Left,
        LeftToRight,
        None,
        RCT_LED_PATTERN_DIR_CLOCKWISE,
        RCT_LED_PATTERN_DIR_COUNTER_CLOCKWISE,
        RCT_LED_PATTERN_DIR_INVALID,
        RIGHT_TO_LEFT,
        RTOL,
        Right,
        RightToLeft,
        UTOD,
        UniDirectionalHorizontal_Right,
        UpToDown,
        eCTLPDClockWise,
        eCTLPDDown,
        eCTLPDLeft,
        eCTLPDNone,
        eCTLPDRight,
        eCTLPDUp,
        eCTLPDUpAntiClockWise,
        // Further names 040 uses.
        CTLED_PATTERN_DIRECTION_BACKFORTH,
        INVALID,
        RBOW_SHIFT_NONE,
        RBOW_SHIFT_SPECTRUM,
        // Names 016 uses for the two wave directions.
        CTLED_PATTERN_DIRECTION_LEFT = LeftToRight,
        CTLED_PATDIRECTION_CC = LeftToRight,
        CTLED_PATTERN_DIRECTION_RIGHT = RightToLeft,
        CTLED_PATDIRECTION_C = RightToLeft
    }

    public enum CTLED_PatternDirectionFlag
    {
        INVALID_PATTERN_DIRECTION_FLAG = 0,
        DEFAULT_DIRECTION_ONLY,
        CTLED_PATTERN_DIRECTION_FLAG_ALL,
        BOUNCE,
        LED_DIRECTION_FLAG__USE_FIRST_COLOR,
        LOOP,
        Loop,
        // Further names 040 uses.
        INVALID,
        RBOW_FLAG_SPECTRUM_NONE,
        RBOW_FLAG_SPECTRUM_REVERSE,
        USAGE_LED_PATTERN_DIRECTION_FLAG_NORMAL,
        // Further names 016 uses: loop (one way) and bounce (both ways).
        None,
        Bounce,
        CTLED_PATTERN_DIRECTION_FLAG_ONE_WAY = Loop,
        CTLED_PATDIRECTION_FLAG_NORMAL = Loop,
        CTLED_PATTERN_DIRECTION_FLAG_BOUNCE = Bounce,
        CTLED_PATDIRECTION_FLAG_BIDIRECTIONAL = Bounce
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

    public enum CTMOUSE_ButtonIndex : int
    {
        CTMOUSE_ButtonIndex_BACKWARD,
        CTMOUSE_ButtonIndex_Back,
        CTMOUSE_ButtonIndex_DPICYCLE,
        CTMOUSE_ButtonIndex_Dpi,
        CTMOUSE_ButtonIndex_FIRE,
        CTMOUSE_ButtonIndex_FORWARD,
        CTMOUSE_ButtonIndex_Forward,
        CTMOUSE_ButtonIndex_Left,
        CTMOUSE_ButtonIndex_Middle,
        CTMOUSE_ButtonIndex_Right,
        CTMOUSE_ButtonIndex_Sniper,
        CTMOUSE_ButtonIndex_WHEELDOWN,
        CTMOUSE_ButtonIndex_WHEELUP,
        CTMOUSE_ButtonIndex_WheelDown,
        CTMOUSE_ButtonIndex_WheelUp,
    }

    public enum CTMOUSE_LEDIndex : uint
    {
        UNKNOWN = 0,
        CTMOUSE_LEDINDEX_TALRERIO_XLOGO,
        CTMOUSE_LEDINDEX_TALRERIO_WHEEL,
        MOUSE_GroupIndex_PatternMotion,
        BOTTOM,
        BOTTOM_ZONE,
        CTMOUSE_ContainterSpecial1,
        CTMOUSE_ContainterSpecial2,
        CTMOUSE_LEDInd_CTMOUSE_WHEEL,
        CTMOUSE_LEDInd_LED10,
        CTMOUSE_LEDInd_LED7,
        CTMOUSE_LEDInd_LED8,
        CTMOUSE_LEDInd_LED9,
        CTMOUSE_LEDInd_Total_LEDs,
        CTMOUSE_LEDInd_WHEEL_LEFT,
        CTMOUSE_LEDInd_WHEEL_RIGHT,
        CTMOUSE_LEDInd_XLOGO,
        CTMOUSE_LEDInd_XLOGO_LEFT,
        CTMOUSE_LEDInd_XLOGO_RIGHT,
        CTMOUSE_LED_LOGO,
        CTMOUSE_LED_X_LOGO,
        LOGO,
        LOGO_LED_INDEX,
        LOGO_ZONE,
        RIGHT,
        SCROLLBACK,
        SCROLLFORWARD,
        SCROLLMID,
        TOP,
        TOP_ZONE,
        WING_LED_INDEX,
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
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public uint[] dwAudioPromptControlArray;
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
        CT_GET_TALRERIO_LED_COLOUR,
        // Names 040 uses for the same messages.
        GETDEVICECONTROL_FEATUREMASK = GETDEVICECONTROL_Msg_GetFeatureMask,
        GETDEVICECONTROL_GET_SUPPORTED_TALRERIOLEDPATTERNS = GETDEVICECONTROL_Msg_GetSupportedTalrerioLedPattern,
        GETDEVICECONTROL_GET_SUPPORTED_TALRERIOLEDPATTERNTIMINGS = GETDEVICECONTROL_Msg_LedPatternTiming,
        GETDEVICECONTROL_GET_TALRERIOLEDPATTERN = GETDEVICECONTROL_Msg_GetTalrerioLedPattern,
        GETDEVICECONTROL_GET_TALRERIOLEDPATTERNDIRECTION = GETDEVICECONTROL_Msg_LedPatternDirection,
        GETDEVICECONTROL_GET_TALRERIOLEDPATTERNTIMING = GETDEVICECONTROL_Msg_LedPatternPeriodTiming,
        GETDEVICECONTROL_Msg_TalrerioLedColour = GETDEVICECONTROL_TALRERIOLEDSLOTCOLOUR,
        GETDEVICECONTROL_Msg_TalrerioLedSlotProfileName = GETDEVICECONTROL_TALRERIOLEDSLOTPROFILENAME,
        GETDEVICECONTROL_Msg_TalrerioLedSlotProfileNameSupportedInfo = GETDEVICECONTROL_TALRERIOLEDSLOTPROFILENAMELENGTH,
        USAGE_GETDEVICECONTROL_MSG_DEVICECONTROL_PROFILENAME = CT_HIDControl_GetProfileIDMainName,
        USAGE_GETDEVICECONTRO_MSG_GETAUTOSLEEPMODE = CT_HIDControl_GetAutoSleepMode,
        USAGE_GETDEVICE_CONTROL_MSG_GET_ACTIVE_SPEAKERS_OUT_TARGETS = CT_HIDControl_GetActiveSpeakersOutputTarget,
        USAGE_GETDEVICE_CONTROL_MSG_GET_AUDIO_PROMPT_CONTROL = CT_HIDControl_GetAudioPromptControl,
        USAGE_GETDEVICE_CONTROL_MSG_GET_SUPPORTED_AUDIO_PROMPT_CONTROL = CT_HIDControl_GetSupportedAudioPromptControl,
        USAGE_GETDEVICE_CONTROL_MSG_TALRERIO_LED_ACTIVE_SLOT = CT_HIDControl_GetTalrerioLedActiveSlot,
        USAGE_GETDEVICE_CONTROL_MSG_TALRERIO_LED_STATE = CT_HIDControl_GetTalrerioLedState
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
        // The name 008 reads the LED V2 settings under.
        GETGENERALCONTROL_SETGETLEDV2SETTINGS = GETGENERALCONTROL_Msg_GetLedV2Settings,
        GETGENERALCONTROL_Msg_MacroKeyAssignment,
        GETGENERALCONTROL_Msg_MacroKeyMap,
        GETGENERALCONTROL_Msg_MacroOnOff,
        STND_GetControl_AudioProfileDefault,
        STND_GetControl_AudioProfile,
        GetKeyboard_PollingRate,
        // Names 040 uses for the same messages. The DPI preset message ..._SetPerformanceModeActiveDpiPreset has no store of its own here and shares the macro switch's value.
        CTHIDGENERALCONTROLSTATUSPROCMSG_GetMacroKeyAssignment = GETGENERALCONTROL_Msg_MacroKeyAssignment,
        CTHIDGENERALCONTROLSTATUSPROCMSG_SetPerformanceModeActiveDpiPreset = GETGENERALCONTROL_Msg_MacroOnOff,
        Msg_GetLedV2Settings = GETGENERALCONTROL_Msg_GetLedV2Settings,
        // 008's MacrosMgr names the message HIDControl sends as GETGENERALCONTROL_Msg_MacroKeyAssignment.
        GETGENERALCONTROL_GetMacroKeyAssignment = GETGENERALCONTROL_Msg_MacroKeyAssignment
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
        // Names 040 uses for the audio settings profile type.
        PROFILETYPEID_Audio = PROFILETYPEID_AUDIOSETTINGS,
        USAGE_PROFILETYPEID_AUDIO_SLOT = PROFILETYPEID_AUDIOSETTINGS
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
        CT_SET_TALRERIO_LED_COLOUR,
        // Names 040 uses for the same messages.
        SETDEVICECONTROL_Msg_TalrerioAudioSlotProfileStore = SETDEVICECONTROL_PROFILENAME,
        SETDEVICECONTROL_Msg_TalrerioLedSlotProfileCopy = SETDEVICECONTROL_TALRERIOLEDSLOTPROFILECOPY,
        SETDEVICECONTROL_Msg_TalrerioLedSlotProfileStore = SETDEVICECONTROL_TALRERIOLEDSLOTPROFILENAME,
        SETDEVICECONTROL_Msg_TalrerioLedSlotProfileSwapA = SETDEVICECONTROL_TALRERIOLEDSLOTPROFILESWAP,
        SETDEVICECONTROL_TALRERIOLEDPATTERN = SETDEVICECONTROL_Msg_TalrerioLedPattern,
        SETDEVICECONTROL_TALRERIOLEDPATTERNDIRECTION = SETDEVICECONTROL_Msg_LedPatternDirection,
        SETDEVICECONTROL_TALRERIOLEDPATTERNTIMING = SETDEVICECONTROL_Msg_LedPatternPeriodTiming,
        USAGE_SETDEVICECONTROL_MSG_FACTORY_RESET = CT_DEVICECONTROL_FactoryReset,
        USAGE_SETDEVICECONTROL_MSG_SET_AUTOSLEEPMODE = CT_HIDControl_SetAutoSleepMode,
        USAGE_SETDEVICE_CONTROL_MSG_SET_AUDIO_PROMPT_CONTROL = CT_HIDControl_SetAudioPromptControl,
        USAGE_SETDEVICE_CONTROL_MSG_SET_TALRERIO_LED_ACTIVE_SLOT = CT_HIDControl_SetTalrerioLedActiveSlot,
        USAGE_SETDEVICE_CONTROL_MSG_SET_TALRERIO_LED_STATE = CT_HIDControl_SetTalrerioLedState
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
        SetKeyboard_PollingRate,
        // Names 040 uses for the same messages. The DPI preset message ..._SetPerformanceModeActiveDpiPreset has no store of its own here and shares the macro switch's value.
        CTHIDGENERALCONTROLPROCMSG_SetMacroKeyAssignment = SETGENERALCONTROL_Msg_MacroKeyAssignment,
        CTHIDGENERALCONTROLSTATUSPROCMSG_SetPerformanceModeActiveDpiPreset = SETGENERALCONTROL_Msg_MacroOnOff,
        // 008's MacrosMgr names the message HIDControl sends as SETGENERALCONTROL_Msg_MacroKeyAssignment.
        SETGENERALCONTROL_SetMacroKeyAssignment = SETGENERALCONTROL_Msg_MacroKeyAssignment,
        // and the macro key map message as SETGENERALCONTROL_Msg_MacroKeyMap.
        SETGENERALCONTROL_MacroKeyMap = SETGENERALCONTROL_Msg_MacroKeyMap
    }

    public enum STND_Button_ID : uint
    {
        STND_Button_SuperXfi = 0,
    }

    public enum STND_Button_Mask : uint
    {
        STND_Button_SuperXfi = 1 << (int)STND_Button_ID.STND_Button_SuperXfi,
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

    public static class CTAPPLYSETTINGS_NLWFlags { public const uint CTAPPLYSETTINGS_APPLYALWAYS = 1, CTAPPLYSETTINGS_APPLYAPPENDING = 2, CTAPPLYSETTINGS_APPLYCACHE = 4; }
    public enum CTMASTER_LED_State : uint { CTMASTER_LED_State_Off, CTMASTER_LED_State_On }
    public enum CTHIDDEVICECONTROLSTATUS_TARGET : uint { CTHIDDEVICECONTROLSTATUS_TARGET_LEDSLOT, CTHIDDEVICECONTROLSTATUS_TARGET_ACTIVEPATTERN }
}
