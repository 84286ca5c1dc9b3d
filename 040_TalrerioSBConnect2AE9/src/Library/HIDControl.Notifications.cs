/*
 * Turns notifications from the CTHIDRpALibrary native callback into calls on the WPF UI thread,
 * and also pushes lighting presets to the device. OnCTHIDRpANotify reads each message's payload
 * from the unmanaged pointer into a managed structure. It then queues a typed handler through
 * Application.Current.Dispatcher.BeginInvoke, so the handler runs later on the dispatcher thread.
 * The non-empty handlers call delegate fields, several of which are filled through the SetCBFn
 * methods here, passing at most one value and skipping the call when the field is null. The two
 * lighting methods set the pattern first and the LED on/off state last, with timing, direction and
 * colour steps in between chosen by pattern.
 */
using System;
using System.Windows;
using System.Windows.Threading;

using ZalnoBex.UI.Framework.Utils.Lighting;
using ZalnoBex.UI.Framework.Utils;
using CTHIDRpALibrary;

namespace Talrerio.SBConnect2.AE9.Library
{
    public partial class HIDControl
    {
        // Call back function.
        private int OnCTHIDRpANotify(CTHIDRPANOTIFYPROCMSG msgCTHIDRpANotifyProc, IntPtr lparamCTHIDRpANotifyProcData, IntPtr lparamUserData)
        {
            // Logs the message name on whichever thread the library called from, before anything
            // is queued to the dispatcher.
            Util.PrintDebug("Opened class: " + msgCTHIDRpANotifyProc.ToString());

            // The shared library sends each notification to ask the client to take action.
            // Usually, the notification message is sent from another thread context.
            // It is recommended that sending the message to main thread context after receipt.
            switch (msgCTHIDRpANotifyProc)
            {
                // Set Restore Default
                case CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_SETRESTOREDEFAULT:
                    // Restore-default reads nothing from the pointer, so its handler is queued
                    // with no arguments. BeginInvoke returns at once, and the handler runs later
                    // on the UI thread. Work queued at the same priority runs in the order it was
                    // posted.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new funcCTHIDRpANotifyDeviveControlStatusRestoreDefault(HandleDeviceControlStatusRestoreDefaultNotifyCallback));
                    break;
                // Set Audio Prompt Control
                case CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SETAUDIOPROMPTCONTROL:

                    // Each payload case follows one pattern. It builds a managed object from the
                    // memory at lparamCTHIDRpANotifyProcData while still inside the callback, then
                    // hands that object to BeginInvoke. The queued handler receives the object,
                    // never the pointer.
                    CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetAudioPromptControl ApControl = new CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetAudioPromptControl();
                    // PtrToStructure assumes the pointer addresses a structure of exactly this
                    // layout. Only the message kind selects the type, so a mismatch between
                    // message and payload type is not detected here.
                    ApControl = (CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetAudioPromptControl)System.Runtime.InteropServices.Marshal.PtrToStructure(lparamCTHIDRpANotifyProcData, typeof(CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetAudioPromptControl));
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new funcCTHIDRpANotifyDeviveControlStatusSetAudioPromptControl(HandleDeviceControlStatusSetAudioPromptControlNotifyCallback), ApControl);
                    break;

                // Set Active Speaker Output Target
                case CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SETACTIVESPEAKERSOUTPUTTARGET:
                    // The output-target payload is read as a SETDEVICECONTROLPARAM type rather
                    // than a status type. The queued delegate and its handler must accept that
                    // same type.
                    SETDEVICECONTROLPARAM_SetActiveSpeakersOutputTarget OutputTarget = new SETDEVICECONTROLPARAM_SetActiveSpeakersOutputTarget();
                    OutputTarget = (SETDEVICECONTROLPARAM_SetActiveSpeakersOutputTarget)System.Runtime.InteropServices.Marshal.PtrToStructure(lparamCTHIDRpANotifyProcData, typeof(SETDEVICECONTROLPARAM_SetActiveSpeakersOutputTarget));
                    // The delegate type passed to BeginInvoke must match the handler's signature.
                    // The extra argument after it is passed as the handler's single parameter.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new funcCTHIDRpANotifyDeviveControlStatusOutputTarget(HandleDeviceControlStatusOutputTargetStatusNotifyCallback), OutputTarget);
                    break;

                // Set Active Auto Sleep Mode
                case CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SETAUTOSLEEPMODE:
                    CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetAutoSleepMode AutoMode = new CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetAutoSleepMode();
                    AutoMode = (CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetAutoSleepMode)System.Runtime.InteropServices.Marshal.PtrToStructure(lparamCTHIDRpANotifyProcData, typeof(CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetAutoSleepMode));
                    // The auto-sleep handler turns this structure's bState into a bool before
                    // calling its listener.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new funcCTHIDRpANotifyDeviveControlStatusSetAutoSleepMode(HandleDeviceControlStatusSetAutoSleepModeNotifyCallback), AutoMode);
                    break;

                // Set LED ONOFF Mode
                case CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_CTHIDDEVICECONTROLSTATUS_SETTALRERIOLEDSTATE:

                    CTHIDDEVICECONTROLSTATUS_SetTalrerioLedState eMode = new CTHIDDEVICECONTROLSTATUS_SetTalrerioLedState();
                    eMode = (CTHIDDEVICECONTROLSTATUS_SetTalrerioLedState)System.Runtime.InteropServices.Marshal.PtrToStructure(lparamCTHIDRpANotifyProcData, typeof(CTHIDDEVICECONTROLSTATUS_SetTalrerioLedState));
                    // The LED on/off handler turns dwState into a bool for CBLEDonoff.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new funcCTHIDRpANotifyDeviveControlStatusLEDONOFMode(HandleDeviceControlStatusLEDONOFModeNotifyCallback), eMode);
                    break;

                // Set LED Active Slot
                case CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_CTHIDDEVICECONTROLSTATUS_SETTALRERIOLEDACTIVESLOT:

                    SETDEVICECONTROLPARAM_SetTalrerioLedActiveSlot eSlot = new SETDEVICECONTROLPARAM_SetTalrerioLedActiveSlot();
                    eSlot = (SETDEVICECONTROLPARAM_SetTalrerioLedActiveSlot)System.Runtime.InteropServices.Marshal.PtrToStructure(lparamCTHIDRpANotifyProcData, typeof(SETDEVICECONTROLPARAM_SetTalrerioLedActiveSlot));
                    // The slot, pattern, timing, direction and profile-name cases all copy their
                    // structure and queue a matching handler in the same way.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new funcCTHIDRpANotifyDeviveControlStatusSetLedActiveSlot(HandleDeviceControlStatusLEDActiveSlotModeNotifyCallback), eSlot);
                    break;

                // Set LED Active Pattern
                case CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_CTHIDDEVICECONTROLSTATUS_SETTALRERIOLEDACTIVEPATTERN:

                    SETDEVICECONTROLPARAM_SetTalrerioLedPattern ePattern = new SETDEVICECONTROLPARAM_SetTalrerioLedPattern();
                    ePattern = (SETDEVICECONTROLPARAM_SetTalrerioLedPattern)System.Runtime.InteropServices.Marshal.PtrToStructure(lparamCTHIDRpANotifyProcData, typeof(SETDEVICECONTROLPARAM_SetTalrerioLedPattern));
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new funcCTHIDRpANotifyDeviveControlStatusSetLedActivePattern(HandleDeviceControlStatusLEDActivePatternModeNotifyCallback), ePattern);
                    break;

                // Set Led Active Pattern Timing
                case CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_CTHIDDEVICECONTROLSTATUS_SETTALRERIOLEDACTIVEPATTERNTIMING:

                    CTHIDDEVICECONTROL_TalrerioLedPatternTiming eTime = new CTHIDDEVICECONTROL_TalrerioLedPatternTiming();
                    eTime = (CTHIDDEVICECONTROL_TalrerioLedPatternTiming)System.Runtime.InteropServices.Marshal.PtrToStructure(lparamCTHIDRpANotifyProcData, typeof(CTHIDDEVICECONTROL_TalrerioLedPatternTiming));
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new funcCTHIDRpANotifyDeviveControlStatusSetLedActivePatternTiming(HandleDeviceControlStatusLEDActivePatternTimingModeNotifyCallback), eTime);
                    break;

                // Set LED Active Wave Pattern Direction
                case CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_CTHIDDEVICECONTROLSTATUS_SETTALRERIOLEDACTIVEWAVEPATTERNDIRECTION:

                    CTHIDDEVICECONTROL_TalrerioLedPatternDirection eDirection = new CTHIDDEVICECONTROL_TalrerioLedPatternDirection();
                    eDirection = (CTHIDDEVICECONTROL_TalrerioLedPatternDirection)System.Runtime.InteropServices.Marshal.PtrToStructure(lparamCTHIDRpANotifyProcData, typeof(CTHIDDEVICECONTROL_TalrerioLedPatternDirection));
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new funcCTHIDRpANotifyDeviveControlStatusSetLedActiveWavePatternDirection(HandleDeviceControlStatusLEDActivePatternDirectionModeNotifyCallback), eDirection);
                    break;

                // Set LED Slot Profile Name
                case CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_CTHIDDEVICECONTROLSTATUS_SETTALRERIOLEDSLOTPROFILENAME:
                    CTHIDDEVICECONTROL_TalrerioLedSlotProfileName eProfileName = new CTHIDDEVICECONTROL_TalrerioLedSlotProfileName();
                    eProfileName = (CTHIDDEVICECONTROL_TalrerioLedSlotProfileName)System.Runtime.InteropServices.Marshal.PtrToStructure(lparamCTHIDRpANotifyProcData, typeof(CTHIDDEVICECONTROL_TalrerioLedSlotProfileName));
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new funcCTHIDRpANotifyDeviveControlStatusSetTalrerioLedSlotProfileName(HandleDeviceControlStatusLedSlotProfileNameNotifyCallback), eProfileName);
                    break;

                // Set LED Slot Color
                case CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_CTHIDDEVICECONTROLSTATUS_SETTALRERIOLEDACTIVECOLOUR:

                    CTHIDDEVICECONTROLSTATUS_SetTalrerioLedColour eColor = new CTHIDDEVICECONTROLSTATUS_SetTalrerioLedColour();
                    eColor = (CTHIDDEVICECONTROLSTATUS_SetTalrerioLedColour)System.Runtime.InteropServices.Marshal.PtrToStructure(lparamCTHIDRpANotifyProcData, typeof(CTHIDDEVICECONTROLSTATUS_SetTalrerioLedColour));
                    // The colour notification is copied whole. The handler decides from its
                    // dwTarget field which listener, if any, is told.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new funcCTHIDRpANotifyDeviveControlStatusSetTalrerioLedSlotColor(HandleDeviceControlStatusLEDActiveColorNotifyCallback), eColor);
                    break;

                // Set LED V2 Profile Parameters
                case CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_CTHIDGENERALCONTROL_SETLEDV2PROFILEPARAMETERS:
                    // The LED V2 profile and setting notifications pass no data to their handlers,
                    // so those handlers can only signal that a change happened.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new funcCTHIDRpANotifyGeneralControlStatusSetLedV2ProfileParameters(HandlefuncGeneralControlStatusSetLedV2ProfileParametersNotifyCallback));
                    break;

                // Set LED V2 Setting Parameters
                case CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_CTHIDGENERALCONTROL_SETLEDV2SETTINGPARAMETERS:
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new funcCTHIDRpANotifyGeneralControlStatusSetLedV2SettingParameters(HandlefuncGeneralControlStatusSetLedV2SettingParametersNotifyCallback));
                    break;

                // Set Performance Active Dpi Preset
                case CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_CTHIDGENERALCONTROL_SETPERFORMANCEACTIVEDPIPRESET:
                    // The DPI preset payload is read as the general CTHIDGENERALCONTROL_Data
                    // structure. Only its dwData1 field reaches the listener.
                    CTHIDGENERALCONTROL_Data _Data = new CTHIDGENERALCONTROL_Data();
                    _Data = (CTHIDGENERALCONTROL_Data)System.Runtime.InteropServices.Marshal.PtrToStructure(lparamCTHIDRpANotifyProcData, typeof(CTHIDGENERALCONTROL_Data));
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new funcCTHIDRpANotifyGeneralControlStatusSetPerformanceActiveDpiPreset(HandlefuncGeneralControlStatusSetPerformanceActiveDpiPresetNotifyCallback), _Data);
                    break;

                // Enumeration command group
                case CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_CTHIDDEVICECONTROLSTATUS_ENUMERATION:
                    // These messages are recognised but take no action: nothing is read from the
                    // pointer and nothing is queued. The method still returns 0 below.
                    break;

                case CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_CTHIDDEVICEINFORMATION_ENUMERATION:
                    break;

                case CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_CTHIDDEVICESPECIALINFORMATION:
                    break;

                case CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_CTHIDDEVICEIDENTIFICATION_ENUMERATION:
                    break;

                // Set Unlocked Custom Mode
                case CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_UNLOCKEDCUSTOMMODE:
                    break;

                // Set HyperFireMode
                case CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_ENABLEHYPERFIREMODE:
                    break;

                case CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SETWIRELESSMODE:
                    break;
            }

            // Returns 0 for every message, including ones that match no case.
            return 0;
        }

        /// <summary>
        /// Register methods combine the delegate into a multicast field with +=, so registering the
        /// same method twice makes it run twice per notification. The matching _Unregister method
        /// uses -=, which removes one occurrence and does nothing if the method was never added.
        /// </summary>
        public void SetCBFnLEDSlotColor(PFNLEDSlotColor AFunction)
        {
            CBLEDColor += AFunction;
        }

        public void SetCBFnLEDSlotColor_Unregister(PFNLEDSlotColor AFunction)
        {
            CBLEDColor -= AFunction;
        }

        /// <summary>
        /// Same add/remove pairing for the listener that receives the active pattern from colour
        /// notifications.
        /// </summary>
        public void SetCBFnLEDSlotColorPattern(PFNLEDSlotColorPattern AFunction)
        {
            CBLEDColorPattern += AFunction;
        }

        public void SetCBFnLEDSlotColorPattern_Unregister(PFNLEDSlotColorPattern AFunction)
        {
            CBLEDColorPattern -= AFunction;
        }

        /// <summary>
        /// Listeners for the two LED V2 notifications take no arguments, matching the parameterless
        /// handlers below.
        /// </summary>
        public void SetCBFnLEDV2ProfileParam(PFNLEDV2ProfileParam AFunction)
        {
            LEDV2ProfileParam += AFunction;
        }

        public void SetCBFnLEDV2ProfileParam_Unregister(PFNLEDV2ProfileParam AFunction)
        {
            LEDV2ProfileParam -= AFunction;
        }

        public void SetCBFnLEDV2SettingsParamChange(PFNLEDV2SettingsParamChange AFunction)
        {
            LEDV2SettingsParamChange += AFunction;
        }

        public void SetCBFnLEDV2SettingsParamChange_Unregister(PFNLEDV2SettingsParamChange AFunction)
        {
            LEDV2SettingsParamChange -= AFunction;
        }

        /// <summary>
        /// Registers the listener that receives dwData1 from DPI preset notifications.
        /// </summary>
        public void SetCBFnPerformanceActiveDpiPreset(PFNPerformanceActiveDpiPreset AFunction)
        {
            CBPerformanceActiveDpiPreset += AFunction;
        }

        public void SetCBFnPerformanceActiveDpiPreset_Unregister(PFNPerformanceActiveDpiPreset AFunction)
        {
            CBPerformanceActiveDpiPreset -= AFunction;
        }

        /// <summary>
        /// Runs on the UI thread. dwTarget picks the listener: the LED-slot target sends
        /// dwIndexSlotProfile to CBLEDColor, and the active-pattern target sends patternLed to
        /// CBLEDColorPattern. Any other target is ignored.
        /// </summary>
        private void HandleDeviceControlStatusLEDActiveColorNotifyCallback(CTHIDRpALibrary.CTHIDDEVICECONTROLSTATUS_SetTalrerioLedColour AData)
        {
            if (AData.dwTarget == (uint)CTHIDDEVICECONTROLSTATUS_TARGET.CTHIDDEVICECONTROLSTATUS_TARGET_LEDSLOT)
            {
                Util.PrintDebug("Callback Set Led Slot Profile Name " + AData.dwIndexSlotProfile.ToString());
                // The null check is needed because invoking a delegate field with no subscribers
                // throws NullReferenceException.
                if (this.CBLEDColor != null)
                {
                    this.CBLEDColor(AData.dwIndexSlotProfile);

                }
            }
            else if (AData.dwTarget == (uint)CTHIDDEVICECONTROLSTATUS_TARGET.CTHIDDEVICECONTROLSTATUS_TARGET_ACTIVEPATTERN)
            {
                Util.PrintDebug("Callback Set Led Slot Profile Name " + AData.dwIndexSlotProfile.ToString());
                if (this.CBLEDColorPattern != null)
                {
                    // Convert.ToInt32 turns patternLed into the int that the pattern listener
                    // takes.
                    this.CBLEDColorPattern(System.Convert.ToInt32(AData.patternLed));
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread with no payload. It only tells the registered listener that
        /// profile parameters changed.
        /// </summary>
        private void HandlefuncGeneralControlStatusSetLedV2ProfileParametersNotifyCallback()
        {
            Util.PrintDebug("Callback Set LedV2ProfileParameters");
            if (this.LEDV2ProfileParam != null)
            {
                this.LEDV2ProfileParam();
            }
        }

        /// <summary>
        /// Same as the profile handler, but for setting parameters and the LEDV2SettingsParamChange
        /// listener.
        /// </summary>
        private void HandlefuncGeneralControlStatusSetLedV2SettingParametersNotifyCallback()
        {
            Util.PrintDebug("Callback Set LedV2SettingParameters");
            if (this.LEDV2SettingsParamChange != null)
            {
                this.LEDV2SettingsParamChange();
            }
        }

        private void HandlefuncGeneralControlStatusSetPerformanceActiveDpiPresetNotifyCallback(CTHIDRpALibrary.CTHIDGENERALCONTROL_Data AData)
        {
            Util.PrintDebug("Callback SetPerformanceActiveDpiPreset");
            if (this.CBPerformanceActiveDpiPreset != null)
            {
                // Only dwData1 is forwarded; the other fields of the structure are not passed on.
                this.CBPerformanceActiveDpiPreset(AData.dwData1);
            }
        }

        /// <summary>
        /// Queued for restore-default notifications. The body is empty, so that message has no
        /// effect beyond the debug log in the callback.
        /// </summary>
        private void HandleDeviceControlStatusRestoreDefaultNotifyCallback()
        {

        }

        private void HandleDeviceControlStatusSetAudioPromptControlNotifyCallback(CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetAudioPromptControl AData)
        {

            Util.PrintDebug("Callback Set Audio Prompt Control: " + AData.bState.ToString());
            if (this.CBAudioPromptCtrl != null)
            {
                // Convert.ToInt16 narrows bState for the listener and throws OverflowException if
                // the value ever falls outside the Int16 range.
                this.CBAudioPromptCtrl(System.Convert.ToInt16(AData.bState));

            }
        }

        private void HandleDeviceControlStatusSetAutoSleepModeNotifyCallback(CTHIDRpALibrary.CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetAutoSleepMode AData)
        {
            Util.PrintDebug("Callback Set Audio Prompt Control: " + AData.bState.ToString());
            // Convert.ToBoolean maps zero to false and any non-zero value to true; for example, a
            // bState of 1 or 2 both give true.
            bool State = System.Convert.ToBoolean(AData.bState);
            if (this.CBAutoSleepMode != null)
            {
                this.CBAutoSleepMode(State);

            }
        }

        private void HandleDeviceControlStatusLEDONOFModeNotifyCallback(CTHIDRpALibrary.CTHIDDEVICECONTROLSTATUS_SetTalrerioLedState AData)
        {

            Util.PrintDebug("Callback Set LED ONOFF Control: " + AData.dwState.ToString());
            // dwState follows the same rule: 0 switches the listener's state off, any other value
            // switches it on.
            bool State = System.Convert.ToBoolean(AData.dwState);
            if (this.CBLEDonoff != null)
            {
                this.CBLEDonoff(State);
            }
        }

        /// <summary>
        /// Applies a fixed neutral look: pattern Neutral, then a hard-coded timing for that
        /// pattern, then LED state off. Unlike the preset path, no group count, direction or colour
        /// fields are touched.
        /// </summary>
        public void SetNeutralLightingProfileToSlotID(UInt32 SlotID)
        {
            //---SetLedLedActivePattern ---
            CTLED_Pattern nLedPatternType = CTLED_Pattern.CTLED_Pattern_Neutral;
            // The pattern is set before its timing, and the timing call names the same Neutral
            // pattern.
            SetCurrentActiveLEDPattern(nLedPatternType);

            //---SeLedActivelPatternTiming (Hard-Coded)---
            UInt32 nTiming = 0x78;

            // 0x78 is a fixed timing value, independent of any preset.
            SetCurrentActiveLEDPatternTiming(nLedPatternType, nTiming);

            //---SetTalrerioLedState---
            SetCurrentLEDONMode(false);
        }

        /// <summary>
        /// Pushes a saved preset. For Pattern DoubleWave with ColorGroups 1, the trace is: group
        /// count 1, pattern set, timing skipped, no direction, seven colours copied, SoloColorFill
        /// grouping, then OnOff. For Wave with ColorGroups 3, the trace is: no group-count call,
        /// pattern, timing from Speed, direction, colours, NormalColorFill, then OnOff.
        /// </summary>
        public void SetLightingUserProfileToSloid(UInt32 SlotID, LEDPresetInfo AnLEDPreset)
        {
            //---SetLedActivePattern---
            CTLED_Pattern nLedPatternType;
            // Pattern is cast directly, so an undefined number matches none of the special
            // branches below. It still reaches the pattern, timing and colour steps.
            nLedPatternType = (CTLED_Pattern)AnLEDPreset.Pattern;

            // DoubleWave is the only pattern given a group count. It is 1 when the preset has a
            // single colour group, and 7 for any other ColorGroups value, including 0.
            if (nLedPatternType == CTLED_Pattern.CTLED_Pattern_DoubleWave && AnLEDPreset.ColorGroups == 1)
            {
                SetLEDGroupNum(CTLED_Pattern.CTLED_Pattern_DoubleWave, 1);
            }
            else if (nLedPatternType == CTLED_Pattern.CTLED_Pattern_DoubleWave)
            {
                SetLEDGroupNum(CTLED_Pattern.CTLED_Pattern_DoubleWave, 7);
            }

            //---If group numbers are different, need to call SetLEDGroupNum()
            //---SetGroup Number is needed to be called whenever pattern is applied.---
            
            SetCurrentActiveLEDPattern(nLedPatternType);



            //---SetLEDLedActivePatternTiming---

            if (nLedPatternType != CTLED_Pattern.CTLED_Pattern_DoubleWave)
            {

                // DoubleWave skips timing; every other pattern, Neutral and Custom included, sends
                // the preset's Speed.
                SetCurrentActiveLEDPatternTiming(nLedPatternType, AnLEDPreset.Speed);
            }


            //---SetLedActivePatternDirection---
            if (nLedPatternType == CTLED_Pattern.CTLED_Pattern_Wave)
            {
                // Direction applies only to Wave. DirectionFlag and Direction are cast through int
                // into the library's enums, so their numeric values must line up with those enums.
                SetCurrentActiveLEDPatternDirection(
                        (CTLED_Pattern)AnLEDPreset.Pattern,
                         (CTLED_PatternDirectionFlag)(int)AnLEDPreset.DirectionFlag,
                         (CTLED_PatternDirection)(int)AnLEDPreset.Direction);
            }



            //---SetLedSlotColor---


            if (nLedPatternType != CTLED_Pattern.CTLED_Pattern_Custom &&
                nLedPatternType != CTLED_Pattern.CTLED_Pattern_Neutral)
            {
                // For every pattern except Custom and Neutral, the first seven entries of row 0 of
                // LEDColors are copied channel by channel into the class's Group fields, so row 0
                // must hold at least seven colours. Custom and Neutral leave those fields as they
                // were and make no grouping call.
                GroupAlpha = AnLEDPreset.LEDColors[0, 0].A;
                GroupRed = AnLEDPreset.LEDColors[0, 0].R;
                GroupGreen = AnLEDPreset.LEDColors[0, 0].G;
                GroupBlue = AnLEDPreset.LEDColors[0, 0].B;

                GroupAlpha1 = AnLEDPreset.LEDColors[0, 1].A;
                GroupRed1 = AnLEDPreset.LEDColors[0, 1].R;
                GroupGreen1 = AnLEDPreset.LEDColors[0, 1].G;
                GroupBlue1 = AnLEDPreset.LEDColors[0, 1].B;

                GroupAlpha2 = AnLEDPreset.LEDColors[0, 2].A;
                GroupRed2 = AnLEDPreset.LEDColors[0, 2].R;
                GroupGreen2 = AnLEDPreset.LEDColors[0, 2].G;
                GroupBlue2 = AnLEDPreset.LEDColors[0, 2].B;

                GroupAlpha3 = AnLEDPreset.LEDColors[0, 3].A;
                GroupRed3 = AnLEDPreset.LEDColors[0, 3].R;
                GroupGreen3 = AnLEDPreset.LEDColors[0, 3].G;
                GroupBlue3 = AnLEDPreset.LEDColors[0, 3].B;

                GroupAlpha4 = AnLEDPreset.LEDColors[0, 4].A;
                GroupRed4 = AnLEDPreset.LEDColors[0, 4].R;
                GroupGreen4 = AnLEDPreset.LEDColors[0, 4].G;
                GroupBlue4 = AnLEDPreset.LEDColors[0, 4].B;

                GroupAlpha5 = AnLEDPreset.LEDColors[0, 5].A;
                GroupRed5 = AnLEDPreset.LEDColors[0, 5].R;
                GroupGreen5 = AnLEDPreset.LEDColors[0, 5].G;
                GroupBlue5 = AnLEDPreset.LEDColors[0, 5].B;

                GroupAlpha6 = AnLEDPreset.LEDColors[0, 6].A;
                GroupRed6 = AnLEDPreset.LEDColors[0, 6].R;
                GroupGreen6 = AnLEDPreset.LEDColors[0, 6].G;
                GroupBlue6 = AnLEDPreset.LEDColors[0, 6].B;

                // The grouping call comes only after all seven Group fields are written.
                // SoloColorFill pairs with the single-group DoubleWave case set earlier; every
                // other pattern here, including DoubleWave with 7 groups, uses NormalColorFill.
                if (nLedPatternType == CTLED_Pattern.CTLED_Pattern_DoubleWave && AnLEDPreset.ColorGroups == 1)
                {
                    LEDGrouping_ForAvenger("Avenger", "SoloColorFill");
                }
                else

                {
                    LEDGrouping_ForAvenger("Avenger", "NormalColorFill");
                }
            }

            //---SetTalrerioLedState---
            SetCurrentLEDONMode(AnLEDPreset.OnOff);





        }
    }
}
