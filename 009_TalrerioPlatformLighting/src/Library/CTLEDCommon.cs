/*
 * Defines the data that crosses into the native LED manager: the colour layout, the pattern,
 * direction and LED-index enums, and the settings structs passed by address. It also holds the
 * device vendor/product ID tables and the shared constants. Every struct here uses sequential
 * layout, so field order and field types make up the binary contract, and reordering a field moves
 * every later offset. GetDefaultCTLEDMGRCMDPARAM_SetLedSettings gives callers a settings block in
 * which almost everything is ignored, so a caller only clears the ignore flags for what it sets.
 * HResult.SUCCEEDED reads the int status codes the native calls return.
 */
using System.Runtime.InteropServices;
using System.Windows.Media;

namespace Talrerio.Platform.Lighting.Library
{
    /// <summary>
    /// Common code shared by CTLEDMgr and CTLEDLib
    /// </summary>
    public static class CTLEDCommon
    {
        #region Device_VID_PID-SoundBlasterX_AE_5
        /// <summary>
        /// Four bytes, in memory order red, green, blue, alpha. A CTColour array can therefore be
        /// handed to native code as a tightly packed RGBA buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CTColour
        {
            // order : R G B A
            public byte bRed;
            public byte bGreen;
            public byte bBlue;
            public byte bAlpha;

            /// <summary>
            /// Copies the four 8-bit channels of a WPF Color directly, with no premultiplying and
            /// no channel swap.
            /// </summary>
            public CTColour(Color color)
            {
                bRed = color.R;
                bGreen = color.G;
                bBlue = color.B;
                bAlpha = color.A;
            }

            /// <summary>
            /// Packs alpha into the high byte and red into the low byte, so on a little-endian
            /// machine the int's bytes match the struct's R,G,B,A order. Example: R=0x10, G=0x20,
            /// B=0x30, A=0xFF gives 0xFF302010. The byte fields are promoted to int before
            /// shifting, so any alpha of 0x80 or more yields a negative result (here -13623280).
            /// </summary>
            public int ToInt32()
            {
                return (bAlpha << 24) | (bBlue << 16) | (bGreen << 8) | bRed;
            }
        }

        /// <summary>
        /// Holds only a count and an address. The CTColour array itself has to be allocated
        /// separately and kept valid while native code reads it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CTColourLayerForMultipleLedGroups
        {
            public uint dwNumLedGroups;
            /// <summary>
            /// Raw address of the first of dwNumLedGroups CTColour entries, one per LED group.
            /// </summary>
            public nint hColourLayerForLedGroupArray; // CTColour*
        }

        // CTLED CommandParam No
        public enum CTLED_ConnectionType : byte
        {
            /// <summary>
            /// Byte-sized, so 0xFF is the largest value and serves as Unknown.
            /// </summary>
            CTLED_ConnectionType_BuiltIn = 0,
            CTLED_ConnectionType_External = 1,
            CTLED_ConnectionType_Unknown = 0xFF,
            // Another name callers use for the same value.
            CTLED_LIB_BOTH = CTLED_ConnectionType_External,
            // The device's own LEDs, reached over its USB connection.
            USB = CTLED_ConnectionType_BuiltIn
        }

        public enum CTLED_HardwareType : byte
        {
            CTLED_HardwareType_SeparateClockAndData = 0,
            CTLED_HardwareType_ClockEncodedWithData = 1,
            CTLED_HardwareType_Unknown = 0xFF
        }

        /// <summary>
        /// The members from None to Aurora take the implicit values 0 to 8, so inserting one there
        /// would renumber every later member in that run.
        /// </summary>
        public enum CTLED_Pattern : uint
        {
            CTLED_Pattern_None = 0,
            CTLED_Pattern_ColourCycle,
            CTLED_Pattern_SpectrumAnalyzer,
            CTLED_Pattern_Static,
            CTLED_Pattern_Wave,
            CTLED_Pattern_Pulsate,
            CTLED_Pattern_Blink,
            CTLED_Pattern_Morph,
            CTLED_Pattern_Aurora,

            /// <summary>
            /// Explicit values in the 1000 and 2000 ranges stay fixed no matter what is added to
            /// the first run.
            /// </summary>
            CTLED_Pattern_Cosmic = 1000,
            CTLED_Pattern_WaveCycleBounce = 1001,
            CTLED_Pattern_Impact = 1002,

            CTLED_Pattern_PeakMeterSpectrum = 2000,

            /// <summary>
            /// The two highest uint values are set apart as markers rather than real effects.
            /// </summary>
            CTLED_Pattern_FollowGlobal = 0xFFFFFFFE,
            CTLED_Pattern_Unknown = 0xFFFFFFFF,
        }

        public enum CTLED_PatternDirection : uint
        {
            CTLED_PatternDirection_LeftToRight = 1,
            CTLED_PatternDirection_RightToLeft = 2,
            CTLED_PatternDirection_TopToBottom = 3,
            CTLED_PatternDirection_BottomToTop = 4,
            CTLED_PatternDirection_Clockwise = 5,
            CTLED_PatternDirection_Anticlockwise = 6,
            /// <summary>
            /// Unknown and NotApplicable are the same number. Code cannot tell them apart,
            /// duplicate case labels for both will not compile, and the name Enum.ToString returns
            /// for 0xFFFFFFFF is not fixed.
            /// </summary>
            CTLED_PatternDirection_Unknown = 0xFFFFFFFF,
            CTLED_PatternDirection_NotApplicable = 0xFFFFFFFF,
            // Another name callers use for the same value: "no direction given".
            CTLED_EnablePatternSentinel = CTLED_PatternDirection_NotApplicable
        }

        public enum CTLED_PatternDirectionFlag : uint
        {
            CTLED_PatternDirectionFlag_Looping = 0,
            CTLED_PatternDirectionFlag_Bouncing = 1,
            CTLED_PatternDirectionFlag_Unknown = 0xFFFFFFFF,
            CTLED_PatternDirectionFlag_NotApplicable = 0xFFFFFFFF,
            // Another name callers use for the same value: "no flag given".
            CTLED_PatternFlags_Sentinel = CTLED_PatternDirectionFlag_NotApplicable
        }

        /// <summary>
        /// Plain numbered LEDs use 0 to 10, while named parts use values with the top bit set, so
        /// the two ranges cannot collide.
        /// </summary>
        public enum CTMOUSE_LEDIndex : uint
        {
            CTMOUSE_LEDIndex_0 = 0,
            CTMOUSE_LEDIndex_1 = 1,
            CTMOUSE_LEDIndex_2 = 2,
            CTMOUSE_LEDIndex_3 = 3,
            CTMOUSE_LEDIndex_4 = 4,
            CTMOUSE_LEDIndex_5 = 5,
            CTMOUSE_LEDIndex_6 = 6,
            CTMOUSE_LEDIndex_7 = 7,
            CTMOUSE_LEDIndex_8 = 8,
            CTMOUSE_LEDIndex_9 = 9,
            CTMOUSE_LEDIndex_10 = 10,

            CTMOUSE_LEDIndex_Logo = 0x80000001, // 2147483649
            CTMOUSE_LEDIndex_Wheel = 0x80000002, // 2147483650

            CTMOUSE_LEDIndex_NotApplicable = 0xFFFFFFFF
        }

        ///////////////////////////////////////////////// CTLED CommandParam Type
        [StructLayout(LayoutKind.Sequential)]
        public struct CTLEDMGRCMDPARAM_RestartLedSettings
        {
            /// <summary>
            /// An unattributed bool in a marshalled struct becomes a 4-byte Win32 BOOL. Each flag
            /// in these structs therefore takes as much room as a uint.
            /// </summary>
            public bool fReserved1;
            public uint dwReserved2;
            public uint dwReserved3;
        }

        /// <summary>
        /// If "Struct.fIgnoreA == true", then "A" will be ignored.
        /// All "Struct.fIgnoreA" flags are default to "true".
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CTLEDMGRCMDPARAM_SetLedSettings
        {
            /// <summary>
            /// Each value field is paired with the fIgnore flag just before it. Native code reads
            /// fields by position, so the pairs must stay in this order.
            /// </summary>
            public uint dwFlagForApplySettings;

            public bool fIgnoreProfileID;
            public uint dwProfileIDMain;
            public uint dwProfileIDSub;

            public bool fPersistent;

            public bool fIgnoreMasterLedState;
            /// <summary>
            /// Typed uint although it holds one of the byte on/off constants below. The value
            /// widens on assignment.
            /// </summary>
            public uint dwMasterLedState; // bool

            public bool fIgnoreGlobalPatternMode;
            public bool fGlobalPatternMode; // If (false == this.fGlobalPatternMode), then we can also set each LED group's pattern by using dwLedIndex and patternLed.

            public uint dwLedIndex; // index of LED after this.fIgnoreGlobalPatternMode == false, we have added CTKEYBOARD_LEDIndex_NotApplicable = 0xFFFFFFFF for Mouse which doesn't have index

            public bool fIgnorePattern;
            public CTLED_Pattern patternLed;

            public bool fIgnorePatternDirection;
            public CTLED_PatternDirection directionLedPattern;

            public bool fIgnorePatternDirectionFlag;
            public CTLED_PatternDirectionFlag flagLedPatternDirection;

            public bool fIgnorePeriodicTime;
            public CTLED_Pattern patternLedThePeriodicTimeIsFor; // ignored if (this.fIgnorePeriodicTime == true || this.fIgnorePattern == true)
            public CTLED_PatternDirection directionLedPatternThePeriodicTimeIsFor; // ignored if (this.fIgnorePeriodicTime == true || this.fIgnorePatternDirection == true)
            public CTLED_PatternDirectionFlag flagLedPatternDirectionThePeriodicTimeIsFor; // ignored if (this.fIgnorePeriodicTime == true || this.fIgnorePatternDirectionFlag == true)
            /// <summary>
            /// The periodic time can be given either in milliseconds or in cycles per minute; both
            /// fields are always present in the layout.
            /// </summary>
            public uint dwPeriodicTimeInMilliseconds;
            public uint dwPeriodicTimeInCyclesPerMinute;

            public bool fIgnoreColour;
            /// <summary>
            /// Embedded by value, so the struct carries the colour count and array address inline,
            /// not a pointer to another struct.
            /// </summary>
            public CTColourLayerForMultipleLedGroups colourLed;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CTLEDMGRCMDPARAM_DeviceAttributes
        {
            /// <summary>
            /// Mirrors the layout of the device-attributes block. The three string fields are raw
            /// addresses of wide strings, not managed strings, so whoever fills them owns that
            /// memory.
            /// </summary>
            public ushort usVendorID;
            public ushort usProductID;
            public ushort usReserved1;
            public ushort usReserved2;
            public ushort usReserved3;
            public uint dwReserved1;
            public uint dwReserved2;
            public nint pwszDevicePath; // lpwsz
            public nint pwszReserved1;  // lpwsz
            public nint pwszReserved2;  // lpwsz
        }
        #endregion

        #region Device_SoundBlasterXKratosS5
        /// <summary>
        /// Each device entry is a friendly name plus a 16-bit vendor ID and product ID. Language
        /// variants of one device share the vendor ID and differ only in product ID.
        /// </summary>
        public const string DEFINITION_PRODUCT_FRIENDLY_NAME_SoundBlasterXVanguardK08_USEnglish = "Sound BlasterX Vanguard K08 (US English)";
        public const ushort DEFINITION_VENDOR_ID_SoundBlasterXVanguardK08 = 0x041E;
        public const ushort DEFINITION_PRODUCT_ID_SoundBlasterXVanguardK08 = 0x3126;

        public const string DEFINITION_PRODUCT_FRIENDLY_NAME_SoundBlasterXVanguardK08_German = "Sound BlasterX Vanguard K08 (German)";
        public const ushort DEFINITION_VENDOR_ID_SoundBlasterXVanguardK08_German = 0x041E;
        public const ushort DEFINITION_PRODUCT_ID_SoundBlasterXVanguardK08_German = 0x3128;

        public const string DEFINITION_PRODUCT_FRIENDLY_NAME_SoundBlasterXVanguardK08_Nordic = "Sound BlasterX Vanguard K08 (Nordic)";
        public const ushort DEFINITION_VENDOR_ID_SoundBlasterXVanguardK08_Nordic = 0x041E;
        public const ushort DEFINITION_PRODUCT_ID_SoundBlasterXVanguardK08_Nordic = 0x3129;

        public const string DEFINITION_PRODUCT_FRIENDLY_NAME_SoundBlasterXSiegeM04 = "Sound BlasterX Siege M04";
        public const ushort DEFINITION_VENDOR_ID_SoundBlasterXSiegeM04 = 0x041E;
        public const ushort DEFINITION_PRODUCT_ID_SoundBlasterXSiegeM04 = 0x3127;

        public const string DEFINITION_PRODUCT_FRIENDLY_NAME_SoundBlasterXKatana = "Sound BlasterX Katana";
        public const ushort DEFINITION_VENDOR_ID_SoundBlasterXKatana = 0x041E;
        public const ushort DEFINITION_PRODUCT_ID_SoundBlasterXKatana = 0x3247;

        public const string DEFINITION_PRODUCT_FRIENDLY_NAME_SoundBlasterXKratosS5 = "Sound BlasterX Kratos S5";
        public const ushort DEFINITION_VENDOR_ID_SoundBlasterXKratosS5 = 0x041E;
        public const ushort DEFINITION_PRODUCT_ID_SoundBlasterXKratosS5 = 0x30CA;

        /// <summary>
        /// Three friendly names map to the single vendor/product pair below. The name, not the IDs,
        /// tells built-in lighting from external lighting.
        /// </summary>
        public const string DEFINITION_PRODUCT_FRIENDLY_NAME_SoundBlasterXAE5 = "Sound BlasterX AE-5";
        public const string DEFINITION_PRODUCT_FRIENDLY_NAME_SoundBlasterXAE5_ExternalLighting = "Sound BlasterX AE-5 (External Lighting)";
        public const string DEFINITION_PRODUCT_FRIENDLY_NAME_SoundBlasterXAE5_BuiltInLighting = "Sound BlasterX AE-5 (Built-in Lighting)";
        public const ushort DEFINITION_VENDOR_ID_SoundBlasterXAE5 = 0x1102;
        public const ushort DEFINITION_PRODUCT_ID_SoundBlasterXAE5 = 0x0051;
        #endregion

        #region Device_VID_PID-CT_PC_GenericGamingKeyboard
        // CTKEYBOARD_LEDIndex, Compact means the layout is not sparse at all
        public enum CTKEYBOARD_LEDIndex : uint
        {
            /// <summary>
            /// Values are implicit and run without gaps from Esc = 0 to Logo = 126. Reserved
            /// members hold places so that the keys after them keep their numbers. The numbers in
            /// Reserved names, the explicit Backspace = 28 and the //54 note on L all act as
            /// checks: inserting or removing a member shifts every later key.
            /// </summary>
            CTKEYBOARD_LEDIndex_Esc = 0,
            CTKEYBOARD_LEDIndex_F1,
            CTKEYBOARD_LEDIndex_F2,
            CTKEYBOARD_LEDIndex_F3,
            CTKEYBOARD_LEDIndex_F4,
            CTKEYBOARD_LEDIndex_F5,
            CTKEYBOARD_LEDIndex_F6,
            CTKEYBOARD_LEDIndex_F7,
            CTKEYBOARD_LEDIndex_F8,
            CTKEYBOARD_LEDIndex_F9,
            CTKEYBOARD_LEDIndex_F10,
            CTKEYBOARD_LEDIndex_F11,
            CTKEYBOARD_LEDIndex_F12,

            CTKEYBOARD_LEDIndex_M1,

            CTKEYBOARD_LEDIndex_BackQuote,
            CTKEYBOARD_LEDIndex_1,
            CTKEYBOARD_LEDIndex_2,
            CTKEYBOARD_LEDIndex_3,
            CTKEYBOARD_LEDIndex_4,
            CTKEYBOARD_LEDIndex_5,
            CTKEYBOARD_LEDIndex_6,
            CTKEYBOARD_LEDIndex_7,
            CTKEYBOARD_LEDIndex_8,
            CTKEYBOARD_LEDIndex_9,
            CTKEYBOARD_LEDIndex_0,
            CTKEYBOARD_LEDIndex_Minus,
            CTKEYBOARD_LEDIndex_Equal,

            /// <summary>
            /// Takes 27 implicitly: Esc 0, F1–F12 1–12, M1 13, BackQuote 14, digits 15–24, Minus
            /// 25, Equal 26.
            /// </summary>
            CTKEYBOARD_LEDIndex_Reserved27,
            CTKEYBOARD_LEDIndex_Backspace = 28,

            CTKEYBOARD_LEDIndex_M2,


            CTKEYBOARD_LEDIndex_Tab,
            CTKEYBOARD_LEDIndex_Q,
            CTKEYBOARD_LEDIndex_W,
            CTKEYBOARD_LEDIndex_E,
            CTKEYBOARD_LEDIndex_R,
            CTKEYBOARD_LEDIndex_T,
            CTKEYBOARD_LEDIndex_Y,
            CTKEYBOARD_LEDIndex_U,
            CTKEYBOARD_LEDIndex_I,
            CTKEYBOARD_LEDIndex_O,
            CTKEYBOARD_LEDIndex_P,
            CTKEYBOARD_LEDIndex_OpenBracket,
            CTKEYBOARD_LEDIndex_ClosedBracket,
            CTKEYBOARD_LEDIndex_BackSlash,


            CTKEYBOARD_LEDIndex_M3,


            CTKEYBOARD_LEDIndex_CapsLock,
            CTKEYBOARD_LEDIndex_A,
            CTKEYBOARD_LEDIndex_S,
            CTKEYBOARD_LEDIndex_D,
            CTKEYBOARD_LEDIndex_F,
            CTKEYBOARD_LEDIndex_G,
            CTKEYBOARD_LEDIndex_H,
            CTKEYBOARD_LEDIndex_J,
            CTKEYBOARD_LEDIndex_K,
            CTKEYBOARD_LEDIndex_L,//54
            CTKEYBOARD_LEDIndex_Semicolon,
            CTKEYBOARD_LEDIndex_Apostrophe,

            CTKEYBOARD_LEDIndex_Reserved57,

            /// <summary>
            /// An alias resets the implicit counter to its own value, so Enter still gets 58 and
            /// not a duplicate of 57. The same holds for NonUS61 and Z = 62.
            /// </summary>
            CTKEYBOARD_LEDIndex_NonUS57 = CTKEYBOARD_LEDIndex_Reserved57,

            CTKEYBOARD_LEDIndex_Enter,


            CTKEYBOARD_LEDIndex_M4,


            CTKEYBOARD_LEDIndex_LeftShift,

            CTKEYBOARD_LEDIndex_Reserved61,

            CTKEYBOARD_LEDIndex_NonUS61 = CTKEYBOARD_LEDIndex_Reserved61,

            CTKEYBOARD_LEDIndex_Z,
            CTKEYBOARD_LEDIndex_X,
            CTKEYBOARD_LEDIndex_C,
            CTKEYBOARD_LEDIndex_V,
            CTKEYBOARD_LEDIndex_B,
            CTKEYBOARD_LEDIndex_N,
            CTKEYBOARD_LEDIndex_M,
            CTKEYBOARD_LEDIndex_Comma,
            CTKEYBOARD_LEDIndex_Fullstop,
            CTKEYBOARD_LEDIndex_ForwardSlash,

            CTKEYBOARD_LEDIndex_Reserved72,

            CTKEYBOARD_LEDIndex_RightShift,


            CTKEYBOARD_LEDIndex_M5,


            CTKEYBOARD_LEDIndex_LeftCtrl,
            CTKEYBOARD_LEDIndex_LeftWindows,
            CTKEYBOARD_LEDIndex_LeftAlt,

            CTKEYBOARD_LEDIndex_Reserved78,
            CTKEYBOARD_LEDIndex_Reserved79,

            CTKEYBOARD_LEDIndex_Space,

            CTKEYBOARD_LEDIndex_Reserved81,
            CTKEYBOARD_LEDIndex_Reserved82,
            CTKEYBOARD_LEDIndex_Reserved83,

            CTKEYBOARD_LEDIndex_RightAlt,
            CTKEYBOARD_LEDIndex_Fn,
            CTKEYBOARD_LEDIndex_Menu,
            CTKEYBOARD_LEDIndex_RightCtrl,

            CTKEYBOARD_LEDIndex_Reserved88,
            CTKEYBOARD_LEDIndex_Reserved89,
            CTKEYBOARD_LEDIndex_Reserved90,
            CTKEYBOARD_LEDIndex_Reserved91,
            CTKEYBOARD_LEDIndex_Reserved92,
            CTKEYBOARD_LEDIndex_Reserved93,

            // Pad = Keypad
            CTKEYBOARD_LEDIndex_PadMinus,
            CTKEYBOARD_LEDIndex_PadAsterisk,
            CTKEYBOARD_LEDIndex_PadForwardSlash,
            CTKEYBOARD_LEDIndex_PadNumLock,
            CTKEYBOARD_LEDIndex_PageUp,
            CTKEYBOARD_LEDIndex_Home,
            CTKEYBOARD_LEDIndex_Insert,

            CTKEYBOARD_LEDIndex_Reserved101,

            CTKEYBOARD_LEDIndex_PadPlus,
            CTKEYBOARD_LEDIndex_Pad9,
            CTKEYBOARD_LEDIndex_Pad8,
            CTKEYBOARD_LEDIndex_Pad7,
            CTKEYBOARD_LEDIndex_PageDown,
            CTKEYBOARD_LEDIndex_End,
            CTKEYBOARD_LEDIndex_Delete,
            CTKEYBOARD_LEDIndex_PrintScreen,

            CTKEYBOARD_LEDIndex_Reserved110,

            CTKEYBOARD_LEDIndex_Pad6,
            CTKEYBOARD_LEDIndex_Pad5,
            CTKEYBOARD_LEDIndex_Pad4,
            CTKEYBOARD_LEDIndex_Pad1,
            CTKEYBOARD_LEDIndex_UpArrow,
            CTKEYBOARD_LEDIndex_LeftArrow,
            CTKEYBOARD_LEDIndex_ScrollLock,
            CTKEYBOARD_LEDIndex_PadEnter,
            CTKEYBOARD_LEDIndex_Pad3,
            CTKEYBOARD_LEDIndex_Pad2,
            CTKEYBOARD_LEDIndex_PadFullstop,
            CTKEYBOARD_LEDIndex_Pad0,
            CTKEYBOARD_LEDIndex_RightArrow,
            CTKEYBOARD_LEDIndex_DownArrow,
            CTKEYBOARD_LEDIndex_Pause,
            CTKEYBOARD_LEDIndex_Logo,

            /// <summary>
            /// Lies outside the 0–126 run and matches DEFINITION_CTLEDIndex_NotApplicable below.
            /// </summary>
            CTKEYBOARD_LEDIndex_NotApplicable = 0xFFFFFFFF
        }

        #endregion

        /// <summary>
        /// Returns a fresh copy each call, since the struct is a value type. Callers can change it
        /// freely and then clear the fIgnore flag for each field they set.
        /// </summary>
        public static CTLEDMGRCMDPARAM_SetLedSettings GetDefaultCTLEDMGRCMDPARAM_SetLedSettings()
        {
            // Fields not listed stay zero: profile IDs 0, pattern None, direction 0 (which matches
            // no member), flag Looping and a null colour address. The ignore flags make native
            // code skip all of them. Only the master LED state, global pattern mode and LED index
            // are sent as values.
            CTLEDMGRCMDPARAM_SetLedSettings ctled_SetLedSettings = new()
            {
                dwFlagForApplySettings = DEFINITION_FlagForApplySettings_Default,
                fIgnoreProfileID = true,
                fPersistent = false,
                fIgnoreMasterLedState = false,
                dwMasterLedState = DEFINITION_CTHIDGENERALCONTROL_State_LEDV2Master_On,     // Enable Led
                fIgnoreGlobalPatternMode = false,
                fGlobalPatternMode = false,                                                 // Enable Led's Inidividual Patterns
                dwLedIndex = DEFINITION_CTLEDIndex_NotApplicable,
                fIgnorePattern = true,
                fIgnorePatternDirection = true,
                fIgnorePatternDirectionFlag = true,
                fIgnorePeriodicTime = true,
                fIgnoreColour = true
            };

            return ctled_SetLedSettings;
        }

        /// <summary>
        /// Main and sub profile IDs, used together when fIgnoreProfileID is cleared.
        /// </summary>
        public const uint DEFINITION_ProfileIDMain_Custom = 126u;
        public const uint DEFINITION_ProfileIDSub_Custom = 63u;
        public const byte DEFINITION_CTHIDGENERALCONTROL_State_LEDV2Master_Off = 0x00;
        public const byte DEFINITION_CTHIDGENERALCONTROL_State_LEDV2Master_On = 0x01;
        /// <summary>
        /// Same numbers as the LEDV2Master pair above, so either pair can be written to
        /// dwMasterLedState.
        /// </summary>
        public const byte DEFINITION_CTLEDMGR_LedMaster_Off = 0x00;
        public const byte DEFINITION_CTLEDMGR_LedMaster_On = 0x01;
        /// <summary>
        /// Used as dwFlagForApplySettings by the default settings block.
        /// </summary>
        public const uint DEFINITION_FlagForApplySettings_Default = 3u;
        public const uint DEFINITION_CTLEDIndex_NotApplicable = 0xFFFFFFFF; // index of LED

        public const uint CTERROR_NewerVersionOfFirmwareIsNeeded = 101u;
    }

    #region HResultLibrary
    /// <summary>
    /// Helpers for the int status codes returned by the interop methods marked PreserveSig.
    /// </summary>
    public static class HResult
    {
        #region Constants
        public const int Success = 0; // S_OK
        #endregion

        #region Static Methods
        public static bool SUCCEEDED(int hresult)
        {
            // Non-negative means success, so S_OK (0) and positive codes such as 1 pass. Any code
            // with the top bit set is negative as an int and counts as failure.
            return 0 <= hresult;
        }
        #endregion
    }
    #endregion
}
