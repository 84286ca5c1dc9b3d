/*
 * Describes LED lighting presets as plain value structs, and declares the identifiers and delegate
 * signatures used by the HIDControl partial class. Each preset carries a two-dimensional colour
 * grid sized by its layer and group counts, plus an optional per-key array that can be rebuilt
 * empty or grown one entry at a time. HIDControl contributes enums for features, device categories
 * and prompt modes, public callback delegate types, private notification delegate types, and a
 * method that sends one SCP query parameter through HIDCtrl. All members here work on the values
 * they are given and keep no other state.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Interop;
using log4net;
using System.Windows.Media;

namespace Talrerio.Platform.HIDMgr
{
    /// <summary>
    /// Settings for one key's LED. Because this is a struct, assigning it or passing it by value
    /// copies the fields, but LEDColors is an array, so every copy shares the same colour grid.
    /// </summary>
    public struct LEDIndividualKeyInfo
    {
        public uint ButtonID;	//NOTE: MAX_uint for global Pattern
        public uint Pattern;
        public uint Speed;

        /// <summary>
        /// ColorLayers and ColorGroups are the first and second dimensions of LEDColors, so valid
        /// indexes are LEDColors[0..ColorLayers-1, 0..ColorGroups-1].
        /// </summary>
        public uint ColorLayers;
        public uint ColorGroups;
        public Color[,] LEDColors;

        /// <summary>
        /// Writing new LEDIndividualKeyInfo() with no arguments does not call this constructor; it
        /// yields all-zero fields and a null grid. Calling it with explicit or default sizes sets
        /// ButtonID to the global-pattern marker and allocates a 1 by 1 grid by default.
        /// </summary>
        public LEDIndividualKeyInfo(uint sizeX = 1, uint sizeY = 1)
        {
            ButtonID = UInt32.MaxValue;
            Pattern = 0;
            Speed = 0;

            ColorLayers = sizeX;
            ColorGroups = sizeY;
            // A size of zero is allowed and gives an empty grid; for example sizes 3 and 0 make a
            // 3 by 0 array with no elements.
            LEDColors = new Color[ColorLayers, ColorGroups];
        }
    }

    /// <summary>
    /// Whole-preset LED settings, optionally with per-key overrides in individualKeyInfo. Its
    /// mutating methods change only the copy they are called on, so calling them on a copy read
    /// from a collection or a readonly field leaves the stored value unchanged.
    /// </summary>
    public struct LEDPresetInfo
    {
        public LEDPresetType PresetType;
        public string FileName;
        public string AvatarFileName;
        public string DisplayName;
        public string PresetID;
        public string SubPresetID;
        public bool OnOff;		/* Specify true for on or false for off */
        public bool GlobalPattern; /* Applies same pattern to all LEDs  */
        public uint nNumIndividualKeys;
        public uint Pattern;
        public uint Direction;
        public uint DirectionFlag;
        public uint Speed;	/* User chosen constant-speed, 0 means default */
        public uint SpeedPulsate;	/* User chosen pulsate-speed, 0 means default */
        public uint SpeedBlink;		/* User chosen blink-speed, 0 means default */
        public uint ColorLayers; /* Total number of colour layers. Applies same number to all LEDs */
        public uint ColorGroups; /* Number of colours in a color layer. 0 means no colour for an LED */
        public Color[,] LEDColors;
        /// <summary>
        /// Stays null until CreateIndividualKeyInfo or AddIndividualKeyInfo fills it;
        /// nNumIndividualKeys is not updated by either method.
        /// </summary>
        public LEDIndividualKeyInfo[] individualKeyInfo;

        /// <summary>
        /// Struct constructors must assign every field, which is why each one is listed; strings
        /// start empty, the preset starts on, and no per-key array exists.
        /// </summary>
        public LEDPresetInfo(uint sizeX, uint sizeY)
        {
            PresetType = LEDPresetType.PresetTypeFactory;
            FileName = "";
            AvatarFileName = "";
            DisplayName = "";
            PresetID = "";
            SubPresetID = "";
            OnOff = true;
            GlobalPattern = false;
            nNumIndividualKeys = 0;
            Pattern = 0;
            Direction = 0;
            DirectionFlag = 0;
            Speed = 0;
            SpeedPulsate = 0;
            SpeedBlink = 0;
            ColorLayers = sizeX;
            ColorGroups = sizeY;
            LEDColors = new Color[ColorLayers, ColorGroups];
            individualKeyInfo = null;
        }

        /// <summary>
        /// Replaces any existing per-key array with a fresh one of the requested length, or null
        /// for zero. The new entries are default values rather than constructor output, so each has
        /// ButtonID 0, zero sizes and a null LEDColors grid.
        /// </summary>
        public void CreateIndividualKeyInfo(uint nNumIndividualKeys)
        {
            ClearIndividualKeyInfo();
            if (nNumIndividualKeys > 0)
            {
                individualKeyInfo = new LEDIndividualKeyInfo[nNumIndividualKeys];
            }
            else
            {
                individualKeyInfo = null;
            }
        }

        /// <summary>
        /// Only drops the reference to the array; the entries themselves are not touched.
        /// </summary>
        private void ClearIndividualKeyInfo()
        {
            if (individualKeyInfo != null)
            {
                individualKeyInfo = null;
            }
        }

        /// <summary>
        /// Appends one entry by building a new array one element longer. For example, with 3
        /// existing entries it copies them aside, allocates length 4, copies them back to indexes 0
        /// to 2 and stores ANewInfo at index 3. With a null array it creates a single-entry array.
        /// </summary>
        public void AddIndividualKeyInfo(LEDIndividualKeyInfo ANewInfo)
        {
            int nIndex = 0;

            LEDIndividualKeyInfo[] TempInfo = null;
            if (individualKeyInfo != null)
            {
                // The old length doubles as the index where the new entry goes.
                nIndex = individualKeyInfo.Length;
                TempInfo = new LEDIndividualKeyInfo[nIndex];

                for (int i = 0; i < nIndex; ++i)
                    TempInfo[i] = individualKeyInfo[i];
            }

            ClearIndividualKeyInfo();

            individualKeyInfo = new LEDIndividualKeyInfo[nIndex + 1];

            if (TempInfo != null)
            {
                for (int i = 0; i < nIndex; ++i)
                    individualKeyInfo[i] = TempInfo[i];

                TempInfo = null;
            }

            // ANewInfo is stored by value, so later changes to the caller's variable do not reach
            // this array, except through the shared LEDColors grid.
            individualKeyInfo[nIndex] = ANewInfo;
        }
    }

    public partial class HIDControl
    {
        // Init the log
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Availability states for a feature.
        /// </summary>
        public enum FeatureAvailability
        {
            Supported,
            NotSupported,
            Hidden,
            CurrentlyUnavailable
        }

        /// <summary>
        /// Device kinds backed by uint values so they match uint identifiers exchanged elsewhere.
        /// </summary>
        public enum DeviceCategory : uint
        {
            Audio = 0x00000000,
            Keyboard = 0x00000001,
            Mouse = 0x00000002,
            /// <summary>
            /// All 32 bits set, the largest uint value.
            /// </summary>
            Not_Supported = 0xFFFFFFFF
        }

        public enum FeatureValueType
        {
            Boolean,
            UnsignedInteger,
            Float,
            List,
            Long,
            String,
            Command
        }

        /// <summary>
        /// Top-level feature groups; the FeatureID members below are grouped under these by their
        /// heading comments.
        /// </summary>
        public enum MainFeatureID : uint
        {
            Surround = 0x00000001,
            DialogPlus = 0x00000002,
            SmartVolumePlus = 0x00000003,
            GraphicEQ = 0x00000004,
            Roar = 0x00000005,
            SpeakerProfile = 0x00000065,
            XVoice = 0x000003E8,
            MicSmartVolume = 0x000003E9,
            VoiceFocus = 0x000003EA,
            VoiceFX = 0x000003EB,
            Firmware = 0x000007D0,
            Restore = 0x000007D1,
            ControlPermission = 0x000007D2,
            AudioPromptControl = 0x000007D3,
            DeviceDisplayTime = 0x000007D4,
            Device = 0x00000BB7,
            LEDDevice = 0x00000BB8,
        }

        /// <summary>
        /// Default and ToneAndVoice share the value 1, so they compare equal and cannot be told
        /// apart once stored.
        /// </summary>
        public enum AudioPromptControlModeID : uint
        {
            Default = 0x00000001,
            Off = 0x00000000,
            ToneAndVoice = 0x00000001,
            ToneOnly = 0x00000002
        }

        /// <summary>
        /// Sub-feature identifiers, each listed under the heading of its main feature group.
        /// </summary>
        public enum FeatureID : uint
        {
            //Main: Surround
            SurroundMode = 0x00000066,

            //Main: Dialog+
            DialogPlusEnable = 0x000000C9,
            DialogPlusValue = 0x000000CA,
            DialogPlusMode = 0x000000CB,

            //Main: SmartVolumePlus
            SmartVolumePlusMode = 0x0000012d,

            //Main: GraphicEQ
            GraphicEQEnable = 0x00000191,
            GraphicEQActivePreset = 0x00000192,
            GraphicEQEnumPreset = 0x00000193,
            GraphicEQSavePreset = 0x00000194,
            GraphicEQRemovePreset = 0x00000195,
            GraphicEQPreampGain = 0x00000196,
            GraphicEQBand1Gain = 0x00000197,
            GraphicEQBand2Gain = 0x00000198,
            GraphicEQBand3Gain = 0x00000199,
            GraphicEQBand4Gain = 0x0000019A,
            GraphicEQBand5Gain = 0x0000019B,
            GraphicEQBand6Gain = 0x0000019C,
            GraphicEQBand7Gain = 0x0000019D,
            GraphicEQBand8Gain = 0x0000019E,
            GraphicEQBand9Gain = 0x0000019F,
            GraphicEQBand10Gain = 0x000001A0,
            GraphicEQBassGain = 0x000001A1,
            GraphicEQTrebleGain = 0x000001A2,

            //Main: Roar
            RoarEnable = 0x000001F5,

            //Main: Speaker Profile
            SpeakerActiveProfile = 0x00002775,
            SpeakerEnumProfile = 0x00002776,

            //Main: XVoice
            XVoiceMasterEnable = 0x000186A1,

            //Main: MicSmartVolume
            MicSmartVolumeEnable = 0x00018705,
            MicSmartVolumeValue = 0x00018706,
            MicSmartVolumeMode = 0x00018707,

            //Main: VoiceFocus
            VoiceFocusButtonEnable = 0x00018769,

            //Main: VoiceFX
            VoiceFXActivePreset = 0x000187CD,
            VoiceFXEnumPreset = 0x000187CE,
            VoiceFXPlayVoice = 0x000187CF,

            //Main: Firmware
            FirmwareVersion = 0x00030D41,

            //Main: Restore
            RestoreDefault = 0x00030DA5,

            //Main: ControlPermission
            ControlPermissionEnable = 0x00030E09,

            //Main: AudioPromptControl
            AudioPromptControlEnumMode = 0x00030E6D,
            AudioPromptControlActiveMode = 0x00030E6E,

            //Main: DeviceDisplayTime
            DeviceDisplayTimeGetTime = 0x00030ED1,	/* Current Device Time */
            DeviceDisplayTimeSetTime = 0x00030ED2, /* sets and get the device time */

            //Main: AutoSleepMode
            AutoSleepModeEnumMode = 0x00030F35,
            AutoSleepModeActiveMode = 0x00030F36,

            /// <summary>
            /// The trailing comment states this forces an unplug and replug of the device.
            /// </summary>
            DeviceReset = 0x0004937D,	/* Force unplug/replug */

			// LED 
        LEDOnOffMode = 0x000493E1,		/* YES/NO command - master control */
        }


        /// <summary>
        /// Public callback signatures; most pass plain numbers, flags or indexes, while the VT1728
        /// query and per-key delegates pass CTHIDRpALibrary structures or enums directly.
        /// </summary>
        public delegate void PFNCBAudioPromptCtrl(int iAudioPromptMode);
        public delegate void PFNCBOutputTargetCtrl(UInt32 dwMask);
        public delegate void PFNActiveProfile(uint nActiveProfileIndex);
        public delegate void PFNRestoreDefault();
        public delegate void PFNRestoreProfile();
        public delegate void PFNLEDSlotColorPattern(uint bLEDActivePattern);
        public delegate void PFNLEDActivePatternModeTiming(uint bLEDActivePattern, Int32 bLEDActivePatternTiming);
        public delegate void PFNLEDActiveWavePatternModeDirection(uint bLEDActivePattern, uint bLEDActivePatternDirectionFlag, uint bLEDActivePatternDirection);
        public delegate void PFNLEDActivePatternMode(uint bLEDActivePattern);
        public delegate void PFNLEDActiveSlotMode(Int32 bLEDActiveSlot);
        public delegate void PFNLEDSlotColor(uint nSlotIndex);
        public delegate void PFNAudioSlotProfileName(uint nSlotIndex);
        public delegate void PFNLEDSlotProfileName(uint nSlotIndex);
        public delegate void PFNPerformanceActiveDpiPreset(uint nPerformanceActiveDpiPreset);
        public delegate void PFNProfileInfo(uint nSlotIndex, uint nMainID, uint nSubID);
        public delegate void PFNVT1728MalcolmSCPQueryParam(CTHIDRpALibrary.CTHIDVT1728MALCOLMSCPQUERYPARAMSTATUS AData);
        public delegate void PFNCBAutoSleepMode(bool bAutoSleep);
        public delegate void PFNKEYBOARD_PERKEYINFO(CTHIDRpALibrary.CTKEYBOARD_LEDIndex nButtonID, CTHIDRpALibrary.CTLED_Pattern nPatternID, CTHIDRpALibrary.CTColour color, uint nPeriodTimeMS);
        public delegate void PFNMOUSE_PERKEYINFO(CTHIDRpALibrary.CTMOUSE_LEDIndex nButtonID, CTHIDRpALibrary.CTLED_Pattern nPatternID, CTHIDRpALibrary.CTColour color, uint nPeriodTimeMS);
        public delegate void PFNMOUSE_XLOGO(CTHIDRpALibrary.CTColour[] colors);
        public delegate void PFNSTOPKEYBORDMOUSESIMULATIONTIMER();
        public delegate void PFNLEDONOFMode(bool bLedONOF);
 
        public delegate void PFNLEDV2ProfileParam();
        public delegate void PFNLEDV2SettingsParamChange();
 
 
 

        //*********************************************************/
        //*****************CallBack APIs***************************/
        //*********************************************************/
        private delegate void funcCTHIDRpANotifyDeviveControlStatusSetAudioPromptControl(CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetAudioPromptControl AData);
        /// <summary>
        /// Private delegate types whose single parameter, where present, is the CTHIDRpALibrary
        /// status structure for one device-control or general-control change.
        /// </summary>
        private delegate void funcCTHIDRpANotifyDeviveControlStatusOutputTarget(CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetActiveSpeakersOutputTarget AData);
        private delegate void funcCTHIDRpANotifyDeviveControlStatusSetActiveProfile(CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetActiveProfile AData);
        private delegate void funcCTHIDRpANotifyDeviveControlStatusRestoreDefault();
        private delegate void funcCTHIDRpANotifyDeviveControlStatusRestoreProfile();
        private delegate void funcCTHIDRpANotifyDeviveControlStatusSetLedActivePattern(CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetTalrerioLedPattern AData);
        private delegate void funcCTHIDRpANotifyDeviveControlStatusSetLedActiveWavePatternDirection(CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternDirection AData);
        private delegate void funcCTHIDRpANotifyDeviveControlStatusSetLedActivePatternTiming(CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternTiming AData);
        private delegate void funcCTHIDRpANotifyDeviveControlStatusSetLedActiveSlot(CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetTalrerioLedActiveSlot AData);
        private delegate void funcCTHIDRpANotifyDeviveControlStatusSetTalrerioLedSlotColor(CTHIDRpALibrary.CTHIDDEVICECONTROLSTATUS_SetTalrerioLedColour AData);
        private delegate void funcCTHIDRpANotifyDeviveControlStatusSetTalrerioLedSlotProfileName(CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedSlotProfileName AData);
        private delegate void funcCTHIDRpANotifyDeviveControlStatusSetProfileName(CTHIDRpALibrary.CTHIDDEVICECONTROL_ProfileName AData);
        private delegate void funcCTHIDRpANotifyGeneralControlStatusSetPerformanceActiveDpiPreset(CTHIDRpALibrary.CTHIDGENERALCONTROL_Data AData);
        private delegate void funcCTHIDRpANotifyDeviveControlStatusSetProfileInfo(CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetProfileInfo AData);
        private delegate void funcCTHIDRpANotifyVT1728MalcolmSCPQueryParamStatus(CTHIDRpALibrary.CTHIDVT1728MALCOLMSCPQUERYPARAMSTATUS AData);
        private delegate void funcCTHIDRpANotifyDeviveControlStatusSetAutoSleepMode(CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetAutoSleepMode AData);

        /// <summary>
        /// Carries the LED state structure; the matching public PFNLEDONOFMode signature takes a
        /// bool instead.
        /// </summary>
        private delegate void funcCTHIDRpANotifyDeviveControlStatusLEDONOFMode(CTHIDRpALibrary.CTHIDDEVICECONTROLSTATUS_SetTalrerioLedState AData);
        private delegate void funcCTHIDRpANotifyGeneralControlStatusSetLedV2ProfileParameters();
        private delegate void funcCTHIDRpANotifyGeneralControlStatusSetLedV2SettingParameters();



        /// <summary>
        /// Packs a parameter ID, source ID and float value into a passthrough SCP command structure
        /// and hands it to HIDCtrl. It returns false when the call throws, after printing the
        /// exception message, and true otherwise.
        /// </summary>
        public bool SetVT1728MalcolmSCPQuery( UInt32 dwParamID, UInt32 dwSrcID, float fValue )
        {
            CTHIDRpALibrary.VT1728I2CPASSTHROUGHSCPCOMMANDPARAM VT1728I2CPassthroughSCPCommandParam = new CTHIDRpALibrary.VT1728I2CPASSTHROUGHSCPCOMMANDPARAM();
            // The uint arguments are cast straight to the library enums with no range check, so
            // any number passes through unchanged.
            VT1728I2CPassthroughSCPCommandParam.paramType = (CTHIDRpALibrary.VT1728MALCOLMSCPQUERY_ParamType)dwParamID;
            VT1728I2CPassthroughSCPCommandParam.paramSrcID = (CTHIDRpALibrary.VT1728MALCOLMSCPQUERY_SourceID)dwSrcID;
            VT1728I2CPassthroughSCPCommandParam.flValue = fValue;
            UInt32 retval = 0;
            try
            {
                // The structure is passed with out, so the call may overwrite it; the second
                // argument is 0.
                retval = HIDCtrl.SetVT1728I2CPassthroughSCPCommandParam(out VT1728I2CPassthroughSCPCommandParam, 0);
                if (retval == HRes.S_OK)
                {

                }
            }
            catch (Exception ex)
            {
                // Only the exception message is printed; the stack trace is not kept.
                Util.PrintDebug(ex.Message);
                return false;
            }
            // Reached after the call returns, whatever value retval holds.
            return true;
        }

    }
}
