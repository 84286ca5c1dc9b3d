/*
 * Wraps single device-control requests to a HID device. Every method builds one interop structure,
 * copies it into unmanaged memory from Marshal.AllocHGlobal, and passes that pointer to HIDCtrl
 * through GetDeviceControlParam, SetDeviceControlParam or SetGeneralControlParam, always with
 * device index 0. Getters copy the structure back only when the call returns HRes.S_OK. Exceptions
 * are logged with Util.PrintDebug rather than rethrown, and the unmanaged buffer is freed
 * afterwards. The LED methods read the shared flags bGlobalPatternMode and
 * bKeyboardOnOffAvailable, and the pattern setters update the cached activeKBTimingBPM.
 */
using System;
using System.Runtime.InteropServices;
using log4net;

namespace Talrerio.Platform.HIDMgr
{
    public partial class HIDControl
    {
        /// <summary>
        /// Reads the main-profile name at slot dwIdx by sending a ProfileName structure tagged
        /// MAIN_ID and reading szName back from the same buffer. It returns true only when the
        /// device answers S_OK. Otherwise ASlotProfileName keeps the caller's value and the result
        /// is false.
        /// </summary>
        public bool GetTalrerioAudioSlotProfileName(uint dwIdx, ref string ASlotProfileName)
        {
            bool bResult = false;
            CTHIDRpALibrary.CTHIDDEVICECONTROL_ProfileName AProfileMainIDandName = new CTHIDRpALibrary.CTHIDDEVICECONTROL_ProfileName();
            AProfileMainIDandName.paramProfileTypeID = (CTHIDRpALibrary.PROFILETYPEID.MAIN_ID);
            // The index is narrowed to a byte, so values above 255 wrap: 256 becomes 0 and 257
            // becomes 1.
            AProfileMainIDandName.dwIndex = (byte)dwIdx;

            // The structure must be copied into unmanaged memory before the call, because the
            // native side reads the profile type and index from this buffer and writes the name
            // into it.
            IntPtr ptrAProfileMainIDandName = Marshal.AllocHGlobal(Marshal.SizeOf(AProfileMainIDandName));
            Marshal.StructureToPtr(AProfileMainIDandName, ptrAProfileMainIDandName, false);
            uint DeviceIndex = 0;
            try
            {
                //Get profile main name
                uint hRes = HIDCtrl.GetDeviceControlParam(CTHIDRpALibrary.GETDEVICECONTROL_Msg.CT_HIDControl_GetProfileIDMainName, ptrAProfileMainIDandName, DeviceIndex);

                if (hRes == HRes.S_OK)
                {
                    //Set Audio Slot Label
                    AProfileMainIDandName = (CTHIDRpALibrary.CTHIDDEVICECONTROL_ProfileName)Marshal.PtrToStructure(ptrAProfileMainIDandName, typeof(CTHIDRpALibrary.CTHIDDEVICECONTROL_ProfileName));
                    ASlotProfileName = AProfileMainIDandName.szName;                    
                    Util.PrintDebug("Get Talrerio Audio Slot Profile Name: " + ASlotProfileName);
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            // This line runs on success, on failure and after a caught exception, because the
            // catch block does not rethrow.
            Marshal.FreeHGlobal(ptrAProfileMainIDandName);
            return bResult;
        }

        /// <summary>
        /// Turns the lighting master state on or off for all LEDs. It returns false at once,
        /// without touching unmanaged memory, when the keyboard on/off feature is flagged
        /// unavailable. Fields not assigned here keep the values that InitGetSetLedV2Settings gave
        /// them.
        /// </summary>
        public bool SetKeyboardOnOff(bool AOn)
        {
            if (!this.bKeyboardOnOffAvailable)
            {
                return false;
            }
            CTHIDRpALibrary.SETGENERALCONTROLPARAM_SetLedV2Settings LedSettings = new CTHIDRpALibrary.SETGENERALCONTROLPARAM_SetLedV2Settings();
            InitGetSetLedV2Settings(ref LedSettings);
            LedSettings.fPersistent = true;
            // Clearing the ignore flag makes the device apply dwMasterLedState below rather than
            // skip it.
            LedSettings.fIgnoreMasterLedState = false;
            LedSettings.dwLedIndex = 0xFFFFFFFF;

            LedSettings.fGlobalPatternMode = this.bGlobalPatternMode;
            // AOn true sends 1 and false sends 0.
            LedSettings.dwMasterLedState = AOn ? (uint)1 : 0;

            IntPtr ptrLedSettings = Marshal.AllocHGlobal(Marshal.SizeOf(LedSettings));
            Marshal.StructureToPtr(LedSettings, ptrLedSettings, false);
            uint DeviceIndex = 0;
            try
            {
                uint hRes = this.HIDCtrl.SetGeneralControlParam(CTHIDRpALibrary.SETGENERALCONTROL_Msg.CT_DEVICECONTROL_SetLedsV2, ptrLedSettings, DeviceIndex);
                if (hRes == HRes.S_OK)
                {
                }
                return true;
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }
            finally
            {
                // The finally block frees the buffer on both return paths, including the one taken
                // from the catch block.
                Marshal.FreeHGlobal(ptrLedSettings);
            }
        }


       /// <summary>
       /// Writes the main and sub profile IDs through the same LED V2 settings message used by the
       /// other LED setters, targeting every LED. fIgnoreProfileID is cleared so that the two IDs
       /// are applied. The master state is left as InitGetSetLedV2Settings set it.
       /// </summary>
       public bool SetKeyboardProfileIDs(uint AMainID, uint ASubID)
       {
            CTHIDRpALibrary.SETGENERALCONTROLPARAM_SetLedV2Settings LedSettings = new CTHIDRpALibrary.SETGENERALCONTROLPARAM_SetLedV2Settings();
            InitGetSetLedV2Settings(ref LedSettings);
            LedSettings.fIgnoreProfileID = false;
            LedSettings.fPersistent = true;
            LedSettings.dwLedIndex = 0xFFFFFFFF;  // 0 ~ (dwTotalNumberOfLed - 1), 0xFFFFFFFF: ALL

            LedSettings.fGlobalPatternMode = this.bGlobalPatternMode;

            LedSettings.dwProfileIDMain = AMainID;     // Main Profile ID
            LedSettings.dwProfileIDSub = ASubID;     // Sub Profile ID

            IntPtr ptrLedSettings = Marshal.AllocHGlobal(Marshal.SizeOf(LedSettings));
            Marshal.StructureToPtr(LedSettings, ptrLedSettings, false);
            uint DeviceIndex = 0;
            try
            {
                uint hRes = this.HIDCtrl.SetGeneralControlParam(CTHIDRpALibrary.SETGENERALCONTROL_Msg.CT_DEVICECONTROL_SetLedsV2, ptrLedSettings, DeviceIndex);
                if (hRes == HRes.S_OK)
                {
                }
                return true;
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(ptrLedSettings);
            }
        }
       

        /// <summary>
        /// Applies a lighting pattern, direction and timing to every key. Each *TF argument is
        /// copied into the matching fIgnore* flag, so passing true tells the device to skip that
        /// part. For example, PatternTF = true with TimeTF = false changes only the timing. Colour
        /// is always flagged as ignored here.
        /// </summary>
        public bool SetKeyboadPatternAllKey(bool PatternTF, CTHIDRpALibrary.CTLED_Pattern APattern, bool DirectionTF, CTHIDRpALibrary.CTLED_PatternDirection Direction, bool TimeTF, uint Timing, bool bPersistant)
        {
            CTHIDRpALibrary.SETGENERALCONTROLPARAM_SetLedV2Settings LedSettings = new CTHIDRpALibrary.SETGENERALCONTROLPARAM_SetLedV2Settings();
            InitGetSetLedV2Settings(ref LedSettings);
            LedSettings.fPersistent = bPersistant;
            // When on/off is supported, the master state is not ignored and is forced to 1, so
            // setting a pattern also switches the lights on. When it is not supported, the master
            // state is skipped.
            LedSettings.fIgnoreMasterLedState = !this.bKeyboardOnOffAvailable;
            LedSettings.dwMasterLedState = (1);
            LedSettings.dwLedIndex = 0xFFFFFFFF;  // 0 ~ (dwTotalNumberOfLed - 1), 0xFFFFFFFF: ALL

            LedSettings.fIgnorePattern = PatternTF;
            LedSettings.patternLed = APattern;
            LedSettings.fGlobalPatternMode = this.bGlobalPatternMode;
            LedSettings.fIgnorePatternDirectionFlag = false;
            LedSettings.flagLedPatternDirection = CTHIDRpALibrary.CTLED_PatternDirectionFlag.DEFAULT_DIRECTION_ONLY;    // use b0/b1 as the indicator for direction setting
            LedSettings.fIgnorePatternDirection = DirectionTF;
            LedSettings.directionLed = Direction;
            LedSettings.fIgnorePeriodicTime = TimeTF;
            LedSettings.dwPeriodicTimeInMilliseconds = 0;     // 0: controlled by cycle per minute(cpm), not 0: controlled by time in ms and take higher priority than cpm        
            LedSettings.dwPeriodicTimeInCyclesPerMinute = Timing;     // 0: note to be used as the divider, not 0: (qrtz / cpm) as the duration of the period

            LedSettings.fIgnoreColour = true;

            IntPtr ptrLedSettings = Marshal.AllocHGlobal(Marshal.SizeOf(LedSettings));
            Marshal.StructureToPtr(LedSettings, ptrLedSettings, false);
            uint DeviceIndex = 0;
            try
            {
                uint hRes = this.HIDCtrl.SetGeneralControlParam(CTHIDRpALibrary.SETGENERALCONTROL_Msg.CT_DEVICECONTROL_SetLedsV2, ptrLedSettings, DeviceIndex);
                if (hRes == HRes.S_OK)
                {
                    // The cached timing follows the device only when both pattern and timing were
                    // actually applied and the pattern matches the one already recorded as active.
                    // For example, TimeTF = false, PatternTF = false, APattern equal to
                    // activeKBPattern and Timing = 120 stores 120 in activeKBTimingBPM. Any ignore
                    // flag set, or a different pattern, leaves the cache unchanged.
                    if (!TimeTF && !PatternTF && APattern == this.activeKBPattern)
                    {
                        this.activeKBTimingBPM = Timing;
                    }
                    
                }
               
                // True here means only that no exception was raised; the status code feeds the
                // cache update above.
                return true;
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(ptrLedSettings);
            }
        }

        /// <summary>
        /// Sends the same settings as SetKeyboadPatternAllKey, field for field, except the LED
        /// index. It also updates the same activeKBTimingBPM cache under the same condition, so
        /// changing one method's settings usually means changing the other to match.
        /// </summary>
        public bool SetXLogoPattern(bool PatternTF, CTHIDRpALibrary.CTLED_Pattern APattern, bool DirectionTF, CTHIDRpALibrary.CTLED_PatternDirection Direction, bool TimeTF, uint Timing, bool bPersistant)
        {
            CTHIDRpALibrary.SETGENERALCONTROLPARAM_SetLedV2Settings LedSettings = new CTHIDRpALibrary.SETGENERALCONTROLPARAM_SetLedV2Settings();
            InitGetSetLedV2Settings(ref LedSettings);
            LedSettings.fPersistent = bPersistant;
            LedSettings.fIgnoreMasterLedState = !this.bKeyboardOnOffAvailable;
            LedSettings.dwMasterLedState = (1);
            // The index is 0x80000001 instead of the 0xFFFFFFFF used to address all keys. This is
            // the only field that differs from the all-key method.
            LedSettings.dwLedIndex = 0x80000001;  // 0 ~ (dwTotalNumberOfLed - 1), 0xFFFFFFFF: ALL

            LedSettings.fIgnorePattern = PatternTF;
            LedSettings.patternLed = APattern;
            LedSettings.fGlobalPatternMode = this.bGlobalPatternMode;
            LedSettings.fIgnorePatternDirectionFlag = false;
            LedSettings.flagLedPatternDirection = CTHIDRpALibrary.CTLED_PatternDirectionFlag.DEFAULT_DIRECTION_ONLY;    // use b0/b1 as the indicator for direction setting
            LedSettings.fIgnorePatternDirection = DirectionTF;
            LedSettings.directionLed = Direction;
            LedSettings.fIgnorePeriodicTime = TimeTF;
            LedSettings.dwPeriodicTimeInMilliseconds = 0;     // 0: controlled by cycle per minute(cpm), not 0: controlled by time in ms and take higher priority than cpm        
            LedSettings.dwPeriodicTimeInCyclesPerMinute = Timing;     // 0: note to be used as the divider, not 0: (qrtz / cpm) as the duration of the period

            LedSettings.fIgnoreColour = true;

            IntPtr ptrLedSettings = Marshal.AllocHGlobal(Marshal.SizeOf(LedSettings));
            Marshal.StructureToPtr(LedSettings, ptrLedSettings, false);
            uint DeviceIndex = 0;
            try
            {
                uint hRes = this.HIDCtrl.SetGeneralControlParam(CTHIDRpALibrary.SETGENERALCONTROL_Msg.CT_DEVICECONTROL_SetLedsV2, ptrLedSettings, DeviceIndex);
                if (hRes == HRes.S_OK)
                {
                    // The condition is identical to the one in the all-key setter, so the logo
                    // call can overwrite the keyboard's cached timing when the patterns match.
                    if (!TimeTF && !PatternTF && APattern == this.activeKBPattern)
                    {
                        this.activeKBTimingBPM = Timing;
                    }
                    
                }
               
                return true;
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(ptrLedSettings);
            }
        }

        
        /// <summary>
        /// Fills the caller's structure with the list of supported audio prompt controls and
        /// returns whether the count is nonzero. The caller passes the structure by ref and gets
        /// the device's copy back on S_OK.
        /// </summary>
        public bool EnumAudioPrompts(ref CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetSupportedAudioPromptControl GetSupportedAudioPromptCtrl)
        {
            // The buffer is sized from the caller's structure type and passed to the device, which
            // fills it. The managed copy is only read back after S_OK.
            IntPtr ptrGetSupportedAudioPromptCtrl = Marshal.AllocHGlobal(Marshal.SizeOf(GetSupportedAudioPromptCtrl));
            uint DeviceIndex = 0;
            try
            {
                //Get supported audio prompt controls
                uint hRes = HIDCtrl.GetDeviceControlParam(CTHIDRpALibrary.GETDEVICECONTROL_Msg.CT_HIDControl_GetSupportedAudioPromptControl, ptrGetSupportedAudioPromptCtrl, DeviceIndex);

                if (hRes == HRes.S_OK)
                {
                    GetSupportedAudioPromptCtrl = (CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetSupportedAudioPromptControl)Marshal.PtrToStructure(ptrGetSupportedAudioPromptCtrl, typeof(CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetSupportedAudioPromptControl));
                }
                else
                {
                    // On a non-S_OK status the count is forced to 0, so the method returns false.
                    GetSupportedAudioPromptCtrl.dwTotalNumberOfAudioPromptControl = 0;
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            Marshal.FreeHGlobal(ptrGetSupportedAudioPromptCtrl);

            // After a caught exception, neither branch above runs, so the result depends on the
            // count the caller passed in.
            return GetSupportedAudioPromptCtrl.dwTotalNumberOfAudioPromptControl != 0;
        }
        

        /// <summary>
        /// Returns the device's current audio prompt state as an int. If the call fails or throws,
        /// it returns whatever bState holds in the freshly constructed structure.
        /// </summary>
        public int GetCurrentAudioPrompt()
        {
            CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetAudioPromptControl GetAudioControl = new CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetAudioPromptControl();
            IntPtr ptrGetAudioControl = Marshal.AllocHGlobal(Marshal.SizeOf(GetAudioControl));
            uint DeviceIndex = 0;
            try
            {
                //Get current audio prompt setting
                uint hRes = HIDCtrl.GetDeviceControlParam(CTHIDRpALibrary.GETDEVICECONTROL_Msg.CT_HIDControl_GetAudioPromptControl, ptrGetAudioControl, DeviceIndex);
                if (hRes == HRes.S_OK)
                {
                    GetAudioControl = (CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetAudioPromptControl)Marshal.PtrToStructure(ptrGetAudioControl, typeof(CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetAudioPromptControl));
                }          
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            Marshal.FreeHGlobal(ptrGetAudioControl);
            // The state is turned into text and parsed back as an int, so a state of 3 becomes "3"
            // and then 3.
            return Convert.ToInt32(GetAudioControl.bState.ToString());
        }

        /// <summary>
        /// Sends a new audio prompt state given as decimal text. Status and exceptions from the
        /// device call are only logged, so the caller gets no indication of failure.
        /// </summary>
        public void SetCurrentAudioPrompt(string stringIdx)
        {
            CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetAudioPromptControl SetAudioControl = new CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetAudioPromptControl();
            // Convert.ToByte parses decimal text: "2" gives 2, and null gives 0. Text such as
            // "abc" or "300" throws before any memory is allocated, outside the try block, so that
            // exception reaches the caller.
            SetAudioControl.bState = Convert.ToByte(stringIdx);
            IntPtr ptrSetAudioControl = Marshal.AllocHGlobal(Marshal.SizeOf(SetAudioControl));
            Marshal.StructureToPtr(SetAudioControl, ptrSetAudioControl, false);
            uint DeviceIndex = 0;
            try
            {
                //Set current audio prompt setting
                uint hRes = HIDCtrl.SetDeviceControlParam(CTHIDRpALibrary.SETDEVICECONTROL_Msg.CT_HIDControl_SetAudioPromptControl, ptrSetAudioControl, DeviceIndex);
                if (hRes == HRes.S_OK)
                {
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            Marshal.FreeHGlobal(ptrSetAudioControl);
        }

        /// <summary>
        /// Reports the bitwise mask of active speaker output targets through AJackMask. A failed
        /// status or a caught exception yields 0, so a zero mask cannot be told apart from a failed
        /// read.
        /// </summary>
        public void GetCurrentOutputTargetStatus(ref uint AJackMask)
        {
            //Get Current Output Target Status
            CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetActiveSpeakersOutputTarget SpkOutputTargetState = new CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetActiveSpeakersOutputTarget();
            IntPtr ptrSpkOutputTargetState = Marshal.AllocHGlobal(Marshal.SizeOf(SpkOutputTargetState));
            uint DeviceIndex = 0;
            bool bSuccess = false;
            try
            {
                uint hRes = HIDCtrl.GetDeviceControlParam(CTHIDRpALibrary.GETDEVICECONTROL_Msg.CT_HIDControl_GetActiveSpeakersOutputTarget, ptrSpkOutputTargetState, DeviceIndex);

                if (hRes == HRes.S_OK)
                {
                    SpkOutputTargetState = (CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetActiveSpeakersOutputTarget)Marshal.PtrToStructure(ptrSpkOutputTargetState, typeof(CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetActiveSpeakersOutputTarget));
                    bSuccess = true;
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }

            // The buffer is freed before AJackMask is assigned. This is safe because the value was
            // already copied into the managed structure.
            Marshal.FreeHGlobal(ptrSpkOutputTargetState);

            if (bSuccess)
            {
                AJackMask = SpkOutputTargetState.dwSpeakersOutputTargetBitwiseMask;
            }
            else
            {
                AJackMask = 0;
            }

         }
        /// <summary>
        /// Returns the active LED slot number and logs it on success. On failure or exception, it
        /// returns dwState from the freshly constructed structure.
        /// </summary>
        public int GetCurrentLEDActiveSlot()
        {
            CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetTalrerioLedActiveSlot GetLEDActiveSlot = new CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetTalrerioLedActiveSlot();
            IntPtr ptrGetLEDActiveSlot = Marshal.AllocHGlobal(Marshal.SizeOf(GetLEDActiveSlot));
            uint DeviceIndex = 0;
            try
            {
                //Get current LED active slot
                uint hRes = HIDCtrl.GetDeviceControlParam(CTHIDRpALibrary.GETDEVICECONTROL_Msg.CT_HIDControl_GetTalrerioLedActiveSlot, ptrGetLEDActiveSlot, DeviceIndex);
                if (hRes == HRes.S_OK)
                {
                    GetLEDActiveSlot = (CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetTalrerioLedActiveSlot)Marshal.PtrToStructure(ptrGetLEDActiveSlot, typeof(CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetTalrerioLedActiveSlot));
                    Util.PrintDebug("Get ActiveSlot" + GetLEDActiveSlot.dwState.ToString());
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            Marshal.FreeHGlobal(ptrGetLEDActiveSlot);
            // The same text round trip as the audio prompt getter: the value becomes a decimal
            // string and is then parsed as an int. A uint above int.MaxValue would make
            // Convert.ToInt32 throw here, outside the try block.
            return Convert.ToInt32(GetLEDActiveSlot.dwState.ToString());
        }

        /// <summary>
        /// Sends activeSlotID to the device as the active LED slot. Success is only logged, and
        /// failures are swallowed after logging.
        /// </summary>
        public void SetCurrentLEDActiveSlot(uint activeSlotID)
        {
            CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetTalrerioLedActiveSlot SetLEDActiveSlot = new CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetTalrerioLedActiveSlot();
            SetLEDActiveSlot.dwState = activeSlotID;
            IntPtr ptrSetLEDActiveSlot = Marshal.AllocHGlobal(Marshal.SizeOf(SetLEDActiveSlot));
            Marshal.StructureToPtr(SetLEDActiveSlot, ptrSetLEDActiveSlot, false);
            uint DeviceIndex = 0;
            try
            {
                //Set current LED active slot
                uint hRes = HIDCtrl.SetDeviceControlParam(CTHIDRpALibrary.SETDEVICECONTROL_Msg.CT_HIDControl_SetTalrerioLedActiveSlot, ptrSetLEDActiveSlot, DeviceIndex);
                if (hRes == HRes.S_OK)
                {
                    Util.PrintDebug("Set ActiveSlot" + activeSlotID.ToString());
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            Marshal.FreeHGlobal(ptrSetLEDActiveSlot);
        }

        /// <summary>
        /// Returns the auto-sleep flag. Any nonzero bState read from the device counts as true. On
        /// failure, the value comes from the freshly constructed structure.
        /// </summary>
        public bool GetCurrentAutoSleepMode()
        {
            CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetAutoSleepMode GetAutoSleep = new CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetAutoSleepMode();
            IntPtr ptrGetAutoSleep = Marshal.AllocHGlobal(Marshal.SizeOf(GetAutoSleep));
            uint DeviceIndex = 0;
            try
            {
                //Get current auto sleep setting
                uint hRes = HIDCtrl.GetDeviceControlParam(CTHIDRpALibrary.GETDEVICECONTROL_Msg.CT_HIDControl_GetAutoSleepMode, ptrGetAutoSleep, DeviceIndex);
                if (hRes == HRes.S_OK)
                {
                    GetAutoSleep = (CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetAutoSleepMode)Marshal.PtrToStructure(ptrGetAutoSleep, typeof(CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetAutoSleepMode));
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            Marshal.FreeHGlobal(ptrGetAutoSleep);
            return Convert.ToBoolean(GetAutoSleep.bState);
        }

        /// <summary>
        /// Sends the auto-sleep flag to the device; errors are only logged.
        /// </summary>
        public void SetCurrentAutoSleepMode(bool bAutoSleep)
        {
            CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetAutoSleepMode SetAutoSleep = new CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetAutoSleepMode();
            // Convert.ToByte maps true to 1 and false to 0.
            SetAutoSleep.bState = Convert.ToByte(bAutoSleep);
            IntPtr ptrSetAutoSleep = Marshal.AllocHGlobal(Marshal.SizeOf(SetAutoSleep));
            Marshal.StructureToPtr(SetAutoSleep, ptrSetAutoSleep, false);
            uint DeviceIndex = 0;
            try
            {
                //Set current auto sleep setting
                uint hRes = HIDCtrl.SetDeviceControlParam(CTHIDRpALibrary.SETDEVICECONTROL_Msg.CT_HIDControl_SetAutoSleepMode, ptrSetAutoSleep, DeviceIndex);
                if (hRes == HRes.S_OK)
                {
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            Marshal.FreeHGlobal(ptrSetAutoSleep);
        }
        /// <summary>
        /// Returns whether the LEDs are on. Any nonzero dwState counts as true, so a device value
        /// of 2 also reads as on.
        /// </summary>
        public bool GetCurrentLEDONMode()
        {
            CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetTalrerioLedState GetLEDONMode = new CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetTalrerioLedState();
            IntPtr ptrGetLEDONMode = Marshal.AllocHGlobal(Marshal.SizeOf(GetLEDONMode));
            uint DeviceIndex = 0;
            try
            {
                //Get current LED state
                uint hRes = HIDCtrl.GetDeviceControlParam(CTHIDRpALibrary.GETDEVICECONTROL_Msg.CT_HIDControl_GetTalrerioLedState, ptrGetLEDONMode, DeviceIndex);
                if (hRes == HRes.S_OK)
                {
                    GetLEDONMode = (CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetTalrerioLedState)Marshal.PtrToStructure(ptrGetLEDONMode, typeof(CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetTalrerioLedState));
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            Marshal.FreeHGlobal(ptrGetLEDONMode);
            return Convert.ToBoolean(GetLEDONMode.dwState);
        }

        /// <summary>
        /// Sends the LED on/off state to the device; errors are only logged.
        /// </summary>
        public void SetCurrentLEDONMode(bool bLed)
        {
            CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetTalrerioLedState SetLEDONMode = new CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetTalrerioLedState();
            // Convert.ToUInt32 maps true to 1 and false to 0.
            SetLEDONMode.dwState = Convert.ToUInt32(bLed);
            IntPtr ptrSetLEDONMode = Marshal.AllocHGlobal(Marshal.SizeOf(SetLEDONMode));
            Marshal.StructureToPtr(SetLEDONMode, ptrSetLEDONMode, false);
            uint DeviceIndex = 0;
            try
            {
                //Set current LED state
                uint hRes = HIDCtrl.SetDeviceControlParam(CTHIDRpALibrary.SETDEVICECONTROL_Msg.CT_HIDControl_SetTalrerioLedState, ptrSetLEDONMode, DeviceIndex);
                if (hRes == HRes.S_OK)
                {
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            Marshal.FreeHGlobal(ptrSetLEDONMode);
        }

        /// <summary>
        /// Sends the factory-reset request to device index 0. The outcome is not reported to the
        /// caller; exceptions are logged and swallowed.
        /// </summary>
        public void ResetHIDDevice()
        {
            CTHIDRpALibrary.SETDEVICECONTROLPARAM_FactoryReset DeviceFactoryReset = new CTHIDRpALibrary.SETDEVICECONTROLPARAM_FactoryReset();
            DeviceFactoryReset.dwFlag = 1;
            IntPtr ptrDeviceFactoryReset = Marshal.AllocHGlobal(Marshal.SizeOf(DeviceFactoryReset));
            Marshal.StructureToPtr(DeviceFactoryReset, ptrDeviceFactoryReset, false);
            uint DeviceIndex = 0;
            try
            {
                //Reset device to factory settings
                uint hRes = HIDCtrl.SetDeviceControlParam(CTHIDRpALibrary.SETDEVICECONTROL_Msg.CT_DEVICECONTROL_FactoryReset, ptrDeviceFactoryReset, DeviceIndex);
                if (hRes == HRes.S_OK)
                {
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            Marshal.FreeHGlobal(ptrDeviceFactoryReset);
        }
    }
}
