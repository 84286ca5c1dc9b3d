/*
 * Wraps device-control requests sent through HIDCtrl and setGeneralControlParam so callers can
 * read and change profile names, keyboard lighting, audio prompts, output targets, LED slot and
 * state, auto-sleep and factory reset. Each method fills a marshalable request struct, copies it
 * into a block from Marshal.AllocHGlobal, passes the pointer with a count of zero, and on S_OK
 * reads the reply back with PtrToStructure before freeing the block. The lighting setters start
 * from InitGetSetLedV2Settings and then override fields, reading shared class state such as
 * bGlobalPatternMode, bKeyboardOnOffAvailable, bSetProfileID and the profile IDs. They also update
 * the cached activeKBTimingBPM. Getters fall back to default or zero values when the request fails
 * or throws, because exceptions are caught and only logged.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using CTHIDRpALibrary;

namespace Talrerio.SBConnect2.AE9.Library
{
    public partial class HIDControl
    {
        /// <summary>
        /// Reads the name of an audio-slot profile by index; returns true only on S_OK, and on any
        /// other result ASlotProfileName keeps whatever value the caller passed in.
        /// </summary>
        public bool GetTalrerioAudioSlotProfileName(uint dwIdx, ref string ASlotProfileName)
        {
            bool result = false;
            CTHIDDEVICECONTROL_ProfileName STRUCT_HIDDEVICECONTROL_ProfileName = default(CTHIDDEVICECONTROL_ProfileName);
            STRUCT_HIDDEVICECONTROL_ProfileName.paramProfileTypeID = PROFILETYPEID.USAGE_PROFILETYPEID_AUDIO_SLOT;
            // The index is narrowed to a byte, so in the default unchecked context only the low 8
            // bits reach the device: 258 becomes 2.
            STRUCT_HIDDEVICECONTROL_ProfileName.dwIndex = (byte)dwIdx;
            IntPtr pParam = Marshal.AllocHGlobal(Marshal.SizeOf(STRUCT_HIDDEVICECONTROL_ProfileName));
            // The request must be copied into unmanaged memory before the call so the device side
            // sees the profile type and index; fDeleteOld is false because the block is freshly
            // allocated and holds no earlier structure.
            Marshal.StructureToPtr(STRUCT_HIDDEVICECONTROL_ProfileName, pParam, fDeleteOld: false);
            uint Count = 0u;
            try
            {
                if (HIDCtrl.GetDeviceControlParam(GETDEVICECONTROL_Msg.USAGE_GETDEVICECONTROL_MSG_DEVICECONTROL_PROFILENAME, pParam, Count) == HRes.S_OK)
                {
                    // The same block carries the reply, so it is unmarshaled back over the request
                    // struct to pick up szName.
                    STRUCT_HIDDEVICECONTROL_ProfileName = (CTHIDDEVICECONTROL_ProfileName)Marshal.PtrToStructure(pParam, typeof(CTHIDDEVICECONTROL_ProfileName));
                    ASlotProfileName = STRUCT_HIDDEVICECONTROL_ProfileName.szName;
                    Util.PrintDebug("Get Talrerio Audio Slot Profile Name: " + ASlotProfileName);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            // Placed after the try/catch so the block is released whether the call succeeded,
            // failed or threw.
            Marshal.FreeHGlobal(pParam);
            return result;
        }

        /// <summary>
        /// Switches all keyboard LEDs on or off persistently by sending the master LED state as 1
        /// or 0; returns true only when setGeneralControlParam reports S_OK.
        /// </summary>
        public bool SetKeyboardOnOff(bool AOn)
        {
            SETGENERALCONTROLPARAM_SetLedV2Settings STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings = default(SETGENERALCONTROLPARAM_SetLedV2Settings);
            // Must run before the field assignments below, since it sets the baseline and the
            // later lines override its values for this request.
            InitGetSetLedV2Settings(ref STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings);
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fPersistent = true;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fIgnoreMasterLedState = false;
            // uint.MaxValue is the LED index every lighting setter in this class sends.
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.dwLedIndex = uint.MaxValue;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fGlobalPatternMode = bGlobalPatternMode;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.dwMasterLedState = (uint)(AOn ? 1 : 0);
            IntPtr pParam = Marshal.AllocHGlobal(Marshal.SizeOf(STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings));
            Marshal.StructureToPtr(STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings, pParam, fDeleteOld: false);
            uint Skip = 0u;
            uint nRet = setGeneralControlParam(pParam, Skip);
            Marshal.FreeHGlobal(pParam);
            return nRet == HRes.S_OK;
        }

        /// <summary>
        /// Stores a main and sub profile ID on the device persistently; fIgnoreProfileID is cleared
        /// so the two IDs are actually applied.
        /// </summary>
        public bool SetKeyboardProfileIDs(uint AMainID, uint ASubID)
        {
            SETGENERALCONTROLPARAM_SetLedV2Settings STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings = default(SETGENERALCONTROLPARAM_SetLedV2Settings);
            InitGetSetLedV2Settings(ref STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings);
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fIgnoreProfileID = false;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fPersistent = true;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.dwLedIndex = uint.MaxValue;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fGlobalPatternMode = bGlobalPatternMode;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.dwProfileIDMain = AMainID;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.dwProfileIDSub = ASubID;
            IntPtr pParam = Marshal.AllocHGlobal(Marshal.SizeOf(STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings));
            Marshal.StructureToPtr(STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings, pParam, fDeleteOld: false);
            uint Skip = 0u;
            uint nRet = setGeneralControlParam(pParam, Skip);
            Marshal.FreeHGlobal(pParam);
            return nRet == HRes.S_OK;
        }

        /// <summary>
        /// Applies a lighting pattern to all keys. The TF arguments are ignore flags, not enable
        /// flags: PatternTF, DirectionTF and TimeTF set to true make the device skip pattern,
        /// direction and timing respectively.
        /// </summary>
        public bool SetKeyboadPatternAllKey(bool PatternTF, CTLED_Pattern APattern, bool DirectionTF, CTLED_PatternDirection Direction, bool TimeTF, uint Timing, bool bPersistant)
        {
            SETGENERALCONTROLPARAM_SetLedV2Settings STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings = default(SETGENERALCONTROLPARAM_SetLedV2Settings);
            InitGetSetLedV2Settings(ref STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings);
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fPersistent = bPersistant;
            // The master LED state is forced on only when keyboard on/off is supported; otherwise
            // the device is told to ignore that field.
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fIgnoreMasterLedState = ((!bKeyboardOnOffAvailable) ? true : false);
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.dwMasterLedState = 1u;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.dwLedIndex = uint.MaxValue;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fIgnorePattern = PatternTF;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.patternLed = APattern;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fGlobalPatternMode = bGlobalPatternMode;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fIgnorePatternDirectionFlag = false;
            // The direction flag is always applied as NORMAL here; the other variant below lets
            // the caller choose it.
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.flagLedPatternDirection = CTLED_PatternDirectionFlag.USAGE_LED_PATTERN_DIRECTION_FLAG_NORMAL;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fIgnorePatternDirection = DirectionTF;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.directionLed = Direction;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fIgnorePeriodicTime = TimeTF;
            // Timing is sent as cycles per minute, with the millisecond period left at zero.
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.dwPeriodicTimeInMilliseconds = 0u;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.dwPeriodicTimeInCyclesPerMinute = Timing;
            // Colour is never touched by this request, so existing key colours stay as they are.
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fIgnoreColour = true;
            IntPtr pParam = Marshal.AllocHGlobal(Marshal.SizeOf(STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings));
            Marshal.StructureToPtr(STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings, pParam, fDeleteOld: false);
            uint Skip = 0u;
            uint nRet = setGeneralControlParam(pParam, Skip);
            Marshal.FreeHGlobal(pParam);
            if (nRet == HRes.S_OK)
            {
                // The cached timing changes only when the send succeeded, both pattern and timing
                // were applied, and the pattern is the active one. For example, with TimeTF and
                // PatternTF false, APattern equal to activeKBPattern and Timing 60,
                // activeKBTimingBPM becomes 60; with PatternTF true it stays unchanged.
                if (!TimeTF && !PatternTF && APattern == activeKBPattern)
                {
                    activeKBTimingBPM = Timing;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same as the all-key setter above, but the caller also controls the direction flag and
        /// whether it is ignored. It also sends the class-level profile IDs.
        /// </summary>
        public bool SetPatternAllKey_Draven(bool PatternTF, CTLED_Pattern APattern, bool DirectionFlagTF, CTLED_PatternDirectionFlag FlageDirection, bool DirectionTF, CTLED_PatternDirection Direction, bool TimeTF, uint Timing, bool bPersistant)
        {
            SETGENERALCONTROLPARAM_SetLedV2Settings STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings = default(SETGENERALCONTROLPARAM_SetLedV2Settings);
            InitGetSetLedV2Settings(ref STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings);
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fPersistent = bPersistant;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fIgnoreMasterLedState = ((!bKeyboardOnOffAvailable) ? true : false);
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.dwMasterLedState = 1u;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.dwLedIndex = uint.MaxValue;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fIgnorePattern = PatternTF;
            // The profile IDs in nProfileMainID and nProfileSubID are applied only when
            // bSetProfileID is true; otherwise the device ignores them.
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fIgnoreProfileID = ((!bSetProfileID) ? true : false);
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.dwProfileIDMain = nProfileMainID;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.dwProfileIDSub = nProfileSubID;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.patternLed = APattern;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fGlobalPatternMode = bGlobalPatternMode;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fIgnorePatternDirectionFlag = DirectionFlagTF;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.flagLedPatternDirection = FlageDirection;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fIgnorePatternDirection = DirectionTF;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.directionLed = Direction;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fIgnorePeriodicTime = TimeTF;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.dwPeriodicTimeInMilliseconds = 0u;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.dwPeriodicTimeInCyclesPerMinute = Timing;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fIgnoreColour = true;
            IntPtr pParam = Marshal.AllocHGlobal(Marshal.SizeOf(STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings));
            Marshal.StructureToPtr(STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings, pParam, fDeleteOld: false);
            uint Skip = 0u;
            uint nRet = setGeneralControlParam(pParam, Skip);
            Marshal.FreeHGlobal(pParam);
            if (nRet == HRes.S_OK)
            {
                if (!TimeTF && !PatternTF && APattern == activeKBPattern)
                {
                    activeKBTimingBPM = Timing;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends a cycling pattern with fixed choices: persistent, global pattern mode forced on
        /// regardless of bGlobalPatternMode, and both pattern and timing applied.
        /// </summary>
        public bool SetCyclePattern_Draven(CTLED_Pattern APattern, CTLED_PatternDirectionFlag FlageDirection, CTLED_PatternDirection Direction, uint Timing)
        {
            SETGENERALCONTROLPARAM_SetLedV2Settings STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings = default(SETGENERALCONTROLPARAM_SetLedV2Settings);
            InitGetSetLedV2Settings(ref STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings);
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fPersistent = true;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fIgnoreMasterLedState = ((!bKeyboardOnOffAvailable) ? true : false);
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.dwMasterLedState = 1u;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.dwLedIndex = uint.MaxValue;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fIgnorePattern = false;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fIgnoreProfileID = ((!bSetProfileID) ? true : false);
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.dwProfileIDMain = nProfileMainID;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.dwProfileIDSub = nProfileSubID;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.patternLed = APattern;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fGlobalPatternMode = true;
            // The direction flag and direction are written but marked ignored, so FlageDirection
            // and Direction do not affect the device in this request.
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fIgnorePatternDirectionFlag = true;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.flagLedPatternDirection = FlageDirection;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fIgnorePatternDirection = true;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.directionLed = Direction;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fIgnorePeriodicTime = false;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.dwPeriodicTimeInMilliseconds = 0u;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.dwPeriodicTimeInCyclesPerMinute = Timing;
            STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings.fIgnoreColour = true;
            // These locals are fixed at false, so the cache check below reduces to whether
            // APattern equals activeKBPattern.
            bool TimeTF = false;
            bool PatternTF = false;
            IntPtr pParam = Marshal.AllocHGlobal(Marshal.SizeOf(STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings));
            Marshal.StructureToPtr(STRUCT_SETGENERALCONTROLPARAM_SetLedV2Settings, pParam, fDeleteOld: false);
            uint Skip = 0u;
            uint nRet = setGeneralControlParam(pParam, Skip);
            Marshal.FreeHGlobal(pParam);
            if (nRet == HRes.S_OK)
            {
                if (!TimeTF && !PatternTF && APattern == activeKBPattern)
                {
                    activeKBTimingBPM = Timing;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fills the caller's struct with the supported audio prompt controls and returns true when
        /// the total count is non-zero.
        /// </summary>
        public bool EnumAudioPrompts(ref GETDEVICECONTROLPARAM_GetSupportedAudioPromptControl GetSupportedAudioPromptCtrl)
        {
            // Only the device reply is read back; the caller's struct is not copied into the block
            // before the call, and the allocation just reserves its size.
            IntPtr pParam = Marshal.AllocHGlobal(Marshal.SizeOf(GetSupportedAudioPromptCtrl));
            uint Count = 0u;
            try
            {
                if (HIDCtrl.GetDeviceControlParam(GETDEVICECONTROL_Msg.USAGE_GETDEVICE_CONTROL_MSG_GET_SUPPORTED_AUDIO_PROMPT_CONTROL, pParam, Count) == HRes.S_OK)
                {
                    GetSupportedAudioPromptCtrl = (GETDEVICECONTROLPARAM_GetSupportedAudioPromptControl)Marshal.PtrToStructure(pParam, typeof(GETDEVICECONTROLPARAM_GetSupportedAudioPromptControl));
                }
                else
                {
                    // A non-S_OK result zeroes the count so the method returns false. If the call
                    // throws, the caller's struct is left as passed in and the return value
                    // depends on its existing count.
                    GetSupportedAudioPromptCtrl.dwTotalNumberOfAudioPromptControl = 0u;
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            Marshal.FreeHGlobal(pParam);
            return GetSupportedAudioPromptCtrl.dwTotalNumberOfAudioPromptControl != 0;
        }

        /// <summary>
        /// Returns the current audio prompt state as an int. When the request fails or throws, the
        /// default-initialised struct is converted instead, so the caller gets its zero value.
        /// </summary>
        public int GetCurrentAudioPrompt()
        {
            GETDEVICECONTROLPARAM_GetAudioPromptControl STRUCT_GETDEVICECONTROLPARAM_GetAudioPromptControl = default(GETDEVICECONTROLPARAM_GetAudioPromptControl);
            IntPtr pParam = Marshal.AllocHGlobal(Marshal.SizeOf(STRUCT_GETDEVICECONTROLPARAM_GetAudioPromptControl));
            uint Count = 0u;
            try
            {
                if (HIDCtrl.GetDeviceControlParam(GETDEVICECONTROL_Msg.USAGE_GETDEVICE_CONTROL_MSG_GET_AUDIO_PROMPT_CONTROL, pParam, Count) == HRes.S_OK)
                {
                    STRUCT_GETDEVICECONTROLPARAM_GetAudioPromptControl = (GETDEVICECONTROLPARAM_GetAudioPromptControl)Marshal.PtrToStructure(pParam, typeof(GETDEVICECONTROLPARAM_GetAudioPromptControl));
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            Marshal.FreeHGlobal(pParam);
            // The field is converted through its string form; on success this yields the numeric
            // state the device returned.
            return Convert.ToInt32(STRUCT_GETDEVICECONTROLPARAM_GetAudioPromptControl.bState.ToString());
        }

        /// <summary>
        /// Sets the audio prompt state from a decimal string.
        /// </summary>
        public void SetCurrentAudioPrompt(string stringIdx)
        {
            SETDEVICECONTROLPARAM_SetAudioPromptControl STRUCT_SETDEVICECONTROLPARAM_SetAudioPromptControl = default(SETDEVICECONTROLPARAM_SetAudioPromptControl);
            // Convert.ToByte parses the string before anything is allocated and outside the try. A
            // null string gives 0, while text that is not a number or a value above 255 throws
            // FormatException or OverflowException to the caller.
            STRUCT_SETDEVICECONTROLPARAM_SetAudioPromptControl.bState = Convert.ToByte(stringIdx);
            IntPtr pParam = Marshal.AllocHGlobal(Marshal.SizeOf(STRUCT_SETDEVICECONTROLPARAM_SetAudioPromptControl));
            Marshal.StructureToPtr(STRUCT_SETDEVICECONTROLPARAM_SetAudioPromptControl, pParam, fDeleteOld: false);
            uint Count = 0u;
            try
            {
                // The method returns nothing; only an exception from this call is caught and
                // logged, and it does not stop the block from being freed.
                HIDCtrl.SetDeviceControlParam(SETDEVICECONTROL_Msg.USAGE_SETDEVICE_CONTROL_MSG_SET_AUDIO_PROMPT_CONTROL, pParam, Count);
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            Marshal.FreeHGlobal(pParam);
        }

        /// <summary>
        /// Returns the bitmask of active speaker output targets through AJackMask, or 0 when the
        /// request fails or throws.
        /// </summary>
        public void GetCurrentOutputTargetStatus(ref uint AJackMask)
        {
            GETDEVICECONTROLPARAM_GetActiveSpeakersOutputTarget STRUCT_GETDEVICECONTROLPARAM_GetActiveSpeakersOutputTarget = default(GETDEVICECONTROLPARAM_GetActiveSpeakersOutputTarget);
            IntPtr pParam = Marshal.AllocHGlobal(Marshal.SizeOf(STRUCT_GETDEVICECONTROLPARAM_GetActiveSpeakersOutputTarget));
            uint Count = 0u;
            // The flag defers writing AJackMask until after the block is freed, and it decides
            // between the device value and the 0 fallback.
            bool bReceived = false;
            try
            {
                if (HIDCtrl.GetDeviceControlParam(GETDEVICECONTROL_Msg.USAGE_GETDEVICE_CONTROL_MSG_GET_ACTIVE_SPEAKERS_OUT_TARGETS, pParam, Count) == HRes.S_OK)
                {
                    STRUCT_GETDEVICECONTROLPARAM_GetActiveSpeakersOutputTarget = (GETDEVICECONTROLPARAM_GetActiveSpeakersOutputTarget)Marshal.PtrToStructure(pParam, typeof(GETDEVICECONTROLPARAM_GetActiveSpeakersOutputTarget));
                    bReceived = true;
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            Marshal.FreeHGlobal(pParam);
            if (bReceived)
            {
                AJackMask = STRUCT_GETDEVICECONTROLPARAM_GetActiveSpeakersOutputTarget.dwSpeakersOutputTargetBitwiseMask;
            }
            else
            {
                AJackMask = 0u;
            }
        }

        /// <summary>
        /// Returns the active LED slot reported by the device; on failure or exception the default
        /// struct's dwState is converted, giving its zero value.
        /// </summary>
        public int GetCurrentLEDActiveSlot()
        {
            GETDEVICECONTROLPARAM_GetTalrerioLedActiveSlot STRUCT_GETDEVICECONTROLPARAM_GetTalrerioLedActiveSlot = default(GETDEVICECONTROLPARAM_GetTalrerioLedActiveSlot);
            IntPtr pParam = Marshal.AllocHGlobal(Marshal.SizeOf(STRUCT_GETDEVICECONTROLPARAM_GetTalrerioLedActiveSlot));
            uint Count = 0u;
            try
            {
                if (HIDCtrl.GetDeviceControlParam(GETDEVICECONTROL_Msg.USAGE_GETDEVICE_CONTROL_MSG_TALRERIO_LED_ACTIVE_SLOT, pParam, Count) == HRes.S_OK)
                {
                    STRUCT_GETDEVICECONTROLPARAM_GetTalrerioLedActiveSlot = (GETDEVICECONTROLPARAM_GetTalrerioLedActiveSlot)Marshal.PtrToStructure(pParam, typeof(GETDEVICECONTROLPARAM_GetTalrerioLedActiveSlot));
                    Util.PrintDebug("ActiveSlot" + STRUCT_GETDEVICECONTROLPARAM_GetTalrerioLedActiveSlot);
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            Marshal.FreeHGlobal(pParam);
            return Convert.ToInt32(STRUCT_GETDEVICECONTROLPARAM_GetTalrerioLedActiveSlot.dwState.ToString());
        }

        /// <summary>
        /// Sends the given slot ID as the active LED slot; failures of the call are only logged if
        /// they throw.
        /// </summary>
        public void SetCurrentLEDActiveSlot(uint activeSlotID)
        {
            SETDEVICECONTROLPARAM_SetTalrerioLedActiveSlot STRUCT_SETDEVICECONTROLPARAM_SetTalrerioLedActiveSlot = default(SETDEVICECONTROLPARAM_SetTalrerioLedActiveSlot);
            STRUCT_SETDEVICECONTROLPARAM_SetTalrerioLedActiveSlot.dwState = activeSlotID;
            IntPtr pParam = Marshal.AllocHGlobal(Marshal.SizeOf(STRUCT_SETDEVICECONTROLPARAM_SetTalrerioLedActiveSlot));
            Marshal.StructureToPtr(STRUCT_SETDEVICECONTROLPARAM_SetTalrerioLedActiveSlot, pParam, fDeleteOld: false);
            uint Count = 0u;
            try
            {
                HIDCtrl.SetDeviceControlParam(SETDEVICECONTROL_Msg.USAGE_SETDEVICE_CONTROL_MSG_SET_TALRERIO_LED_ACTIVE_SLOT, pParam, Count);
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            Marshal.FreeHGlobal(pParam);
        }

        /// <summary>
        /// Reads the auto-sleep setting; any non-zero state maps to true, and a failed or throwing
        /// request yields the default struct's state, which is false.
        /// </summary>
        public bool GetCurrentAutoSleepMode()
        {
            GETDEVICECONTROLPARAM_GetAutoSleepMode STRUCT_GETDEVICECONTROLPARAM_GetAutoSleepMode = default(GETDEVICECONTROLPARAM_GetAutoSleepMode);
            IntPtr pParam = Marshal.AllocHGlobal(Marshal.SizeOf(STRUCT_GETDEVICECONTROLPARAM_GetAutoSleepMode));
            uint Count = 0u;
            try
            {
                if (HIDCtrl.GetDeviceControlParam(GETDEVICECONTROL_Msg.USAGE_GETDEVICECONTRO_MSG_GETAUTOSLEEPMODE, pParam, Count) == HRes.S_OK)
                {
                    STRUCT_GETDEVICECONTROLPARAM_GetAutoSleepMode = (GETDEVICECONTROLPARAM_GetAutoSleepMode)Marshal.PtrToStructure(pParam, typeof(GETDEVICECONTROLPARAM_GetAutoSleepMode));
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            Marshal.FreeHGlobal(pParam);
            return Convert.ToBoolean(STRUCT_GETDEVICECONTROLPARAM_GetAutoSleepMode.bState);
        }

        public void SetCurrentAutoSleepMode(bool bAutoSleep)
        {
            SETDEVICECONTROLPARAM_SetAutoSleepMode STRUCT_SETDEVICECONTROLPARAM_SetAutoSleepMode = default(SETDEVICECONTROLPARAM_SetAutoSleepMode);
            // Convert.ToByte on a bool produces 1 for true and 0 for false, matching how the
            // getter maps non-zero to true.
            STRUCT_SETDEVICECONTROLPARAM_SetAutoSleepMode.bState = Convert.ToByte(bAutoSleep);
            IntPtr pParam = Marshal.AllocHGlobal(Marshal.SizeOf(STRUCT_SETDEVICECONTROLPARAM_SetAutoSleepMode));
            Marshal.StructureToPtr(STRUCT_SETDEVICECONTROLPARAM_SetAutoSleepMode, pParam, fDeleteOld: false);
            uint Count = 0u;
            try
            {
                HIDCtrl.SetDeviceControlParam(SETDEVICECONTROL_Msg.USAGE_SETDEVICECONTROL_MSG_SET_AUTOSLEEPMODE, pParam, Count);
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            Marshal.FreeHGlobal(pParam);
        }

        /// <summary>
        /// Reads the LED on/off state; a non-zero dwState means on, and a failed request falls back
        /// to the default struct, giving false.
        /// </summary>
        public bool GetCurrentLEDONMode()
        {
            GETDEVICECONTROLPARAM_GetTalrerioLedState STRUCT_GETDEVICECONTROLPARAM_GetTalrerioLedState = default(GETDEVICECONTROLPARAM_GetTalrerioLedState);
            IntPtr pParam = Marshal.AllocHGlobal(Marshal.SizeOf(STRUCT_GETDEVICECONTROLPARAM_GetTalrerioLedState));
            uint Count = 0u;
            try
            {
                if (HIDCtrl.GetDeviceControlParam(GETDEVICECONTROL_Msg.USAGE_GETDEVICE_CONTROL_MSG_TALRERIO_LED_STATE, pParam, Count) == HRes.S_OK)
                {
                    STRUCT_GETDEVICECONTROLPARAM_GetTalrerioLedState = (GETDEVICECONTROLPARAM_GetTalrerioLedState)Marshal.PtrToStructure(pParam, typeof(GETDEVICECONTROLPARAM_GetTalrerioLedState));
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            Marshal.FreeHGlobal(pParam);
            return Convert.ToBoolean(STRUCT_GETDEVICECONTROLPARAM_GetTalrerioLedState.dwState);
        }

        public void SetCurrentLEDONMode(bool bLed)
        {
            SETDEVICECONTROLPARAM_SetTalrerioLedState STRUCT_SETDEVICECONTROLPARAM_SetTalrerioLedState = default(SETDEVICECONTROLPARAM_SetTalrerioLedState);
            // Convert.ToUInt32 on a bool yields 1 or 0, the encoding the getter above reads back.
            STRUCT_SETDEVICECONTROLPARAM_SetTalrerioLedState.dwState = Convert.ToUInt32(bLed);
            IntPtr pParam = Marshal.AllocHGlobal(Marshal.SizeOf(STRUCT_SETDEVICECONTROLPARAM_SetTalrerioLedState));
            Marshal.StructureToPtr(STRUCT_SETDEVICECONTROLPARAM_SetTalrerioLedState, pParam, fDeleteOld: false);
            uint Count = 0u;
            try
            {
                HIDCtrl.SetDeviceControlParam(SETDEVICECONTROL_Msg.USAGE_SETDEVICE_CONTROL_MSG_SET_TALRERIO_LED_STATE, pParam, Count);
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            Marshal.FreeHGlobal(pParam);
        }

        /// <summary>
        /// Requests a factory reset with flag 1.
        /// </summary>
        public void ResetHIDDevice()
        {
            SETDEVICECONTROLPARAM_FactoryReset STRUCT_SETDEVICECONTROLPARAM_FactoryReset = default(SETDEVICECONTROLPARAM_FactoryReset);
            STRUCT_SETDEVICECONTROLPARAM_FactoryReset.dwFlag = 1u;
            IntPtr pParam = Marshal.AllocHGlobal(Marshal.SizeOf(STRUCT_SETDEVICECONTROLPARAM_FactoryReset));
            Marshal.StructureToPtr(STRUCT_SETDEVICECONTROLPARAM_FactoryReset, pParam, fDeleteOld: false);
            uint Count = 0u;
            // Unlike the other device setters, this call is not wrapped in try/catch, so an
            // exception from it propagates to the caller.
            HIDCtrl.SetDeviceControlParam(SETDEVICECONTROL_Msg.USAGE_SETDEVICECONTROL_MSG_FACTORY_RESET, pParam, Count);
            Marshal.FreeHGlobal(pParam);
        }
    }
}
