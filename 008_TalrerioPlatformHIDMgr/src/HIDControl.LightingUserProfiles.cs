/*
 * Writes LED lighting presets to the device and forwards device status notifications to registered
 * delegates. SetLightingUserProfileToSloid programs one firmware LED slot through a fixed sequence
 * of pattern, group-count, timing, direction and color-group calls. SetKeyboardUserProfile and
 * SetMouseUserProfile first copy preset colors into shared class fields and then call grouping
 * helpers that take no color arguments, followed by a per-key or per-LED list call. Both profile
 * methods use shared fields (bSetProfileID, dwFlagForApplySettings, nProfileMainID, nProfileSubID)
 * that they set at entry, change between calls, and reset at exit. The performance methods marshal
 * a struct into unmanaged memory for the general control calls, and the Handle* methods check for
 * a subscriber before invoking it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Windows.Controls;
using CTHIDRpALibrary;
using log4net;


namespace Talrerio.Platform.HIDMgr
{
    public partial class HIDControl
    {
        #region VT1728 SCP_QueryParam

        /// <summary>
        /// Logs the notification, then passes the status struct unchanged to
        /// CBVT1728MalcolmSCPQueryParam. The null check keeps the handler from throwing when no
        /// delegate is registered.
        /// </summary>
        private void HandleVT1728MalcolmSCPQueryParamStatusNotifyCallback(CTHIDRpALibrary.CTHIDVT1728MALCOLMSCPQUERYPARAMSTATUS AData)
        {
            Util.PrintDebug("Callback VT1728MalcolmSCPQueryParamStatus ");
            {
                if (CBVT1728MalcolmSCPQueryParam != null)
                {
                    CBVT1728MalcolmSCPQueryParam(AData); //Call the callback function as pass the status data
                }
            }
        }

        /// <summary>
        /// Removes a delegate from the multicast list; removing one that was never added leaves the
        /// list unchanged.
        /// </summary>
        public void SetCBFnVT1728MalcolmSCPQueryParam_Unregister(PFNVT1728MalcolmSCPQueryParam AFunction)
        {
            CBVT1728MalcolmSCPQueryParam -= AFunction;
        }

        #endregion

        #region Firmware: LED-ActiveSlot Set/Get/OnOff by Set,LED-Pattern Set/Get/OnOff by

        /// <summary>
        /// Resets a slot to the static pattern with timing value 120. The last argument is 0, the
        /// same value SetLightingUserProfileToSloid passes for product 12490 or for the active
        /// slot.
        /// </summary>
        public void SetNeutralLightingProfileToSlotID(uint SlotID)
        {
            CTHIDRpALibrary.CTLED_Pattern nLedPattern = CTHIDRpALibrary.CTLED_Pattern.CTLED_Pattern_Static;
            SetLEDPatternBySlotIndex(nLedPattern, SlotID);
            SetLEDPatternTiming(SlotID, nLedPattern, 120, 0);
        }

        public void SetLightingUserProfileToSloid(uint SlotID, LEDPresetInfo AnLEDPreset)
        {
            // Compares against the active slot once, before any write, so later writes in this
            // method cannot change which branch is taken.
            bool fReAssignToActiveSloidID = false;
            if (GetCurrentLEDActiveSlot() == SlotID)
            {
                fReAssignToActiveSloidID = true;
            }

            // The defaults are flag 1 with the pattern set first. Product 12490, or a write to the
            // active slot, switches to flag 0 and moves the pattern call after the group-count
            // call.
            uint dwApplyToFlashOrUpdateOnly = 1;
            bool bSetActiveSlotFirst = true;
            if (nProductID == 12490 || fReAssignToActiveSloidID)
            {
                dwApplyToFlashOrUpdateOnly = 0;
                bSetActiveSlotFirst = false;
            }

            // Casts the preset's raw Pattern value directly to the enum. Values outside the enum
            // are passed on as they are.
            CTHIDRpALibrary.CTLED_Pattern nLedPattern = (CTHIDRpALibrary.CTLED_Pattern)AnLEDPreset.Pattern;

            if (bSetActiveSlotFirst)
            {
                SetLEDPatternBySlotIndex(nLedPattern, SlotID);
            }

            // Solo color fill gets group count 1 when the preset has one color group and 7
            // otherwise. Other patterns skip the group-count call.
            if ((nLedPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_Pattern_SoloColorFill) && AnLEDPreset.ColorGroups == 1)
            {
                SetLEDGroupNum(SlotID, CTHIDRpALibrary.CTLED_Pattern.CTLED_Pattern_SoloColorFill, 1, dwApplyToFlashOrUpdateOnly);
            }
            else if (nLedPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_Pattern_SoloColorFill)
            {
                SetLEDGroupNum(SlotID, CTHIDRpALibrary.CTLED_Pattern.CTLED_Pattern_SoloColorFill, 7, dwApplyToFlashOrUpdateOnly);
            }

            if (!bSetActiveSlotFirst)
            {
                SetLEDPatternBySlotIndex(nLedPattern, SlotID);
            }

            if (nLedPattern != CTHIDRpALibrary.CTLED_Pattern.CTLED_Pattern_SoloColorFill) // If the neutral introducing is solo color fill, after idle, the idle flow triggered will issue a solo LED group command so that LED will become off in the neutral profile.
            {
                SetLEDPatternTiming(SlotID, nLedPattern, AnLEDPreset.Speed, dwApplyToFlashOrUpdateOnly);
            }

            // Direction is written only for the color shifter pattern, using the preset's
            // Direction and DirectionFlag cast to the library enums.
            if (nLedPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_Pattern_ColorShifter)
            {
                SetLEDPatternDirection(SlotID, (CTHIDRpALibrary.CTLED_Pattern)AnLEDPreset.Pattern, (CTLED_PatternDirectionFlag)(AnLEDPreset.DirectionFlag),  (CTLED_PatternDirection)(AnLEDPreset.Direction), dwApplyToFlashOrUpdateOnly);
            }

            // Off and Static skip the color-group write. Every other pattern reads LEDColors[0,0]
            // through [0,7], so row 0 needs at least 8 entries or an IndexOutOfRangeException is
            // thrown.
            if (nLedPattern != CTHIDRpALibrary.CTLED_Pattern.CTLED_Pattern_Off && nLedPattern != CTHIDRpALibrary.CTLED_Pattern.CTLED_Pattern_Static)
            {
                //solo, only use 1 group, but due to performace reason, still have to set other 6 groups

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

                GroupAlpha7 = AnLEDPreset.LEDColors[0, 7].A;
                GroupRed7 = AnLEDPreset.LEDColors[0, 7].R;
                GroupGreen7 = AnLEDPreset.LEDColors[0, 7].G;
                GroupBlue7 = AnLEDPreset.LEDColors[0, 7].B;

                if ((nLedPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_Pattern_SoloColorFill) && AnLEDPreset.ColorGroups == 1)
                {
                    // The single-group solo case uses the "SoloColorFill" grouping. Every other
                    // pattern, including solo with several groups, uses "NormalColorFill" with its
                    // own pattern value.
                    LEDGrouping_ForAvenger(SlotID, "Avenger", "SoloColorFill", dwApplyToFlashOrUpdateOnly, CTHIDRpALibrary.CTLED_Pattern.CTLED_Pattern_SoloColorFill);
                }
                else
                {
                    LEDGrouping_ForAvenger(SlotID, "Avenger", "NormalColorFill", dwApplyToFlashOrUpdateOnly, nLedPattern);
                }
            }

            // Only re-assign LED ONOFF mode when Set Slot ID is equal to current Active Slot ID.
            if (fReAssignToActiveSloidID)
            {
                // Uses the slot comparison made at the start, so the OnOff write happens after all
                // pattern and color writes for that slot.
                SetCurrentLEDONMode(AnLEDPreset.OnOff);
            }
        }
        #endregion

        #region Set LED User Profile

        /// <summary>
        /// Translates a preset into keyboard LED calls. The order is: optional wave replay, then
        /// global colors and pattern, then the per-key list, then the off switch.
        /// </summary>
        public void SetKeyboardUserProfile(LEDPresetInfo AnLEDPreset)
        {
            // bSetProfileID and the profile IDs stay set through every device call below and are
            // cleared only at the end of the method.
            bSetProfileID = true;
            dwFlagForApplySettings = 1;

            // Convert.ToUInt32 throws OverflowException if the ID is negative, before any device
            // call is made.
            nProfileMainID = Convert.ToUInt32(AnLEDPreset.PresetID);
            nProfileSubID = Convert.ToUInt32(AnLEDPreset.SubPresetID);

            CTHIDRpALibrary.CTLED_Pattern nLedPattern = (CTHIDRpALibrary.CTLED_Pattern)AnLEDPreset.Pattern;

            // To check if OnOff or Pulsate or Heartbeat 
            // Firmware need to check OnOff and Pulsate or Hartbeat on control, to trigger flow : IDLE
            // Since it has no IDLE actived, it will use continuously wave replay. 
            if ((AnLEDPreset.nNumIndividualKeys > 0 && AnLEDPreset.individualKeyInfo != null) || AnLEDPreset.OnOff == false)
            {
                dwFlagForApplySettings = 2;
                // 2 : Info: Update Cache only if settings less than; 3 : Applystore + Update cache if settings more than 3 / All Key Wave type.
            }
            else
                dwFlagForApplySettings = 1;

            // SpeedPulsate or SpeedBlink, use the Wave replay to low layer.
            if (AnLEDPreset.nNumIndividualKeys > 0 && AnLEDPreset.individualKeyInfo != null)
            {
                if (AnLEDPreset.SpeedPulsate > 0)
                {
                    CTHIDRpALibrary.CTLED_Pattern nWavePattern = CTHIDRpALibrary.CTLED_Pattern.CTLED_Pattern_Breathing;
                    CTHIDRpALibrary.CTLED_PatternDirection nLedDirection = CTHIDRpALibrary.CTLED_PatternDirection.CTLED_PatternDirection_Invalid;
                    bool bApply = true, bWave = true;
                    SetKeyboadPatternAllKey(false, nWavePattern, bApply, nLedDirection, false, AnLEDPreset.SpeedPulsate, bWave);
                }
                if (AnLEDPreset.SpeedBlink > 0)
                {
                    CTHIDRpALibrary.CTLED_Pattern nWavePattern = CTHIDRpALibrary.CTLED_Pattern.CTLED_Pattern_Blinking;
                    CTHIDRpALibrary.CTLED_PatternDirection nLedDirection = CTHIDRpALibrary.CTLED_PatternDirection.CTLED_PatternDirection_Invalid;
                    bool bApply = true, bWave = true;
                    SetKeyboadPatternAllKey(false, nWavePattern, bApply, nLedDirection, false, AnLEDPreset.SpeedBlink, bWave);
                }
            }

            // The flag marks the single-group solo case. That case loads only the KBSolo fields
            // and skips both the eight-group color copy and the pattern grouping below.
            bool antialiasing = false;
            if ((nLedPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_Pattern_SoloColorFill) && AnLEDPreset.ColorGroups == 1)
            {
                antialiasing = true;
                //solo
                KBSoloAlpha0 = AnLEDPreset.LEDColors[0, 0].A;
                KBSoloRed0 = AnLEDPreset.LEDColors[0, 0].R;
                KBSoloGreen0 = AnLEDPreset.LEDColors[0, 0].G;
                KBSoloBlue0 = AnLEDPreset.LEDColors[0, 0].B;
                LEDGrouping_SoloForKeyboard();
            }

            // Copies all eight group colors unless the pattern is Off. Pattern grouping runs even
            // for Off.
            if (!antialiasing)
            {
                if (nLedPattern != CTHIDRpALibrary.CTLED_Pattern.CTLED_Pattern_Off)
                {
                    KBGroup0Alpha0 = AnLEDPreset.LEDColors[0, 0].A;
                    KBGroup0Red0 = AnLEDPreset.LEDColors[0, 0].R;
                    KBGroup0Green0 = AnLEDPreset.LEDColors[0, 0].G;
                    KBGroup0Blue0 = AnLEDPreset.LEDColors[0, 0].B;

                    KBGroup0Alpha1 = AnLEDPreset.LEDColors[0, 1].A;
                    KBGroup0Red1 = AnLEDPreset.LEDColors[0, 1].R;
                    KBGroup0Green1 = AnLEDPreset.LEDColors[0, 1].G;
                    KBGroup0Blue1 = AnLEDPreset.LEDColors[0, 1].B;

                    KBGroup0Alpha2 = AnLEDPreset.LEDColors[0, 2].A;
                    KBGroup0Red2 = AnLEDPreset.LEDColors[0, 2].R;
                    KBGroup0Green2 = AnLEDPreset.LEDColors[0, 2].G;
                    KBGroup0Blue2 = AnLEDPreset.LEDColors[0, 2].B;

                    KBGroup0Alpha3 = AnLEDPreset.LEDColors[0, 3].A;
                    KBGroup0Red3 = AnLEDPreset.LEDColors[0, 3].R;
                    KBGroup0Green3 = AnLEDPreset.LEDColors[0, 3].G;
                    KBGroup0Blue3 = AnLEDPreset.LEDColors[0, 3].B;

                    KBGroup0Alpha4 = AnLEDPreset.LEDColors[0, 4].A;
                    KBGroup0Red4 = AnLEDPreset.LEDColors[0, 4].R;
                    KBGroup0Green4 = AnLEDPreset.LEDColors[0, 4].G;
                    KBGroup0Blue4 = AnLEDPreset.LEDColors[0, 4].B;

                    KBGroup0Alpha5 = AnLEDPreset.LEDColors[0, 5].A;
                    KBGroup0Red5 = AnLEDPreset.LEDColors[0, 5].R;
                    KBGroup0Green5 = AnLEDPreset.LEDColors[0, 5].G;
                    KBGroup0Blue5 = AnLEDPreset.LEDColors[0, 5].B;

                    KBGroup0Alpha6 = AnLEDPreset.LEDColors[0, 6].A;
                    KBGroup0Red6 = AnLEDPreset.LEDColors[0, 6].R;
                    KBGroup0Green6 = AnLEDPreset.LEDColors[0, 6].G;
                    KBGroup0Blue6 = AnLEDPreset.LEDColors[0, 6].B;

                    KBGroup0Alpha7 = AnLEDPreset.LEDColors[0, 7].A;
                    KBGroup0Red7 = AnLEDPreset.LEDColors[0, 7].R;
                    KBGroup0Green7 = AnLEDPreset.LEDColors[0, 7].G;
                    KBGroup0Blue7 = AnLEDPreset.LEDColors[0, 7].B;
                }
                // IndividualMode is false only for solo color fill. That is reached here when
                // ColorGroups is not 1.
                bool IndividualMode = true;
                if (nLedPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_Pattern_SoloColorFill)
                {
                    IndividualMode = false;
                }

                LEDGrouping_PatternForKeyboard(IndividualMode, nLedPattern, (CTHIDRpALibrary.CTLED_PatternDirection)AnLEDPreset.Direction, (CTHIDRpALibrary.CTLED_PatternDirectionFlag)AnLEDPreset.DirectionFlag, AnLEDPreset.Speed);
            }

            // Builds four parallel lists (index, pattern, speed, color), one entry per key. Keys
            // listed in individualKeyInfo come first, followed by a follow-global entry for every
            // other key below nNumTotalKeyboardKeys.
            if (AnLEDPreset.nNumIndividualKeys > 0 && AnLEDPreset.individualKeyInfo != null)
            {
                List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> nListLEDKBIndex = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
                List<CTHIDRpALibrary.CTLED_Pattern> nListPattern = new List<CTHIDRpALibrary.CTLED_Pattern>();
                List<UInt32> nListSpeed = new List<UInt32>();
                List<Color> nListColor = new List<Color>();

                int nNumKBKeys = nNumTotalKeyboardKeys;
                int nNumKeys = AnLEDPreset.individualKeyInfo.Length;

                // Tracks which keys have their own entry. Worked example: with 4 total keys and
                // ButtonIDs 1 and 9, the lists become 1, 9, 0, 2, 3. Key 9 is still listed, but
                // because it is out of range it is not marked.
                bool[] fIndividualOverwrite = new bool[nNumKBKeys];
                for (int d = 0; d < nNumKBKeys; d++)
                {
                    fIndividualOverwrite[d] = false;
                }

                for (int i = 0; i < nNumKeys; i++)
                {
                    uint dwButtonID = AnLEDPreset.individualKeyInfo[i].ButtonID;

                    if (dwButtonID < nNumKBKeys)
                    {
                        fIndividualOverwrite[dwButtonID] = true;
                    }

                    // Only LEDColors[0,0] of each key is used. The key's pattern and speed are
                    // cast and copied as they are.
                    CTLED_Pattern nLEDPattern_ = (CTLED_Pattern)AnLEDPreset.individualKeyInfo[i].Pattern;
                    uint dwSpeed_ = AnLEDPreset.individualKeyInfo[i].Speed;
                    Color color_ = new Color();
                    color_.A = AnLEDPreset.individualKeyInfo[i].LEDColors[0, 0].A;
                    color_.R = AnLEDPreset.individualKeyInfo[i].LEDColors[0, 0].R;
                    color_.G = AnLEDPreset.individualKeyInfo[i].LEDColors[0, 0].G;
                    color_.B = AnLEDPreset.individualKeyInfo[i].LEDColors[0, 0].B;

                    nListLEDKBIndex.Add((CTKEYBOARD_LEDIndex)((int)dwButtonID));
                    nListPattern.Add(nLEDPattern_);
                    nListSpeed.Add(dwSpeed_);
                    nListColor.Add(color_);
                }

                // Keys that follow the global pattern get opaque black and speed 0 in their list
                // slots.
                Color color = new Color();
                color.A = 255;
                color.R = 0;
                color.G = 0;
                color.B = 0;

                for (int i = 0; i < nNumKBKeys; i++)
                {
                    if (fIndividualOverwrite[i])
                    {
                        Util.PrintDebug("Not follow global - " + (i).ToString());
                    }
                    else
                    {
                        Util.PrintDebug("Follow global - " + (i).ToString());
                        nListLEDKBIndex.Add((CTKEYBOARD_LEDIndex)i);
                        nListPattern.Add(CTLED_Pattern.CTLED_Pattern_FollowGlobal);
                        nListSpeed.Add(0);
                        nListColor.Add(color);
                    }
                }

                // The count is zero only when individualKeyInfo is empty and nNumTotalKeyboardKeys
                // is 0. In that case no per-key call is made.
                if (nListLEDKBIndex.Count > 0)
                {
                    // Flag 2 is used when lighting is off, and flag 3 when it is on, for the
                    // per-key write.
                    if (AnLEDPreset.OnOff == false)
                    {
                        dwFlagForApplySettings = 2;
                    }
                    else
                    {
                        dwFlagForApplySettings = 3;
                    }

                    LED_SetIndividualKeyForKeyboard(nListLEDKBIndex, nListPattern, null, null, nListSpeed, nListColor, 1);
                }

            }

            // When lighting is off, the off switch is sent last with flag 3, after all pattern
            // writes.
            if (AnLEDPreset.OnOff == false)
            {
                dwFlagForApplySettings = 3;
                SetKeyboardOnOff(AnLEDPreset.OnOff);
            }

            // Restores the defaults, so later calls outside a profile write run with bSetProfileID
            // false and flag 1.
            bSetProfileID = false;
            dwFlagForApplySettings = 1;
        }

        /// <summary>
        /// Same sequence as SetKeyboardUserProfile, with these differences: there is no blink
        /// replay, bSetProfileID is cleared around each grouping call, IndividualMode starts from
        /// GlobalPattern, breathing has an extra first step, and per-LED IDs go through a remap.
        /// </summary>
        public void SetMouseUserProfile(LEDPresetInfo AnLEDPreset)
        {
            bSetProfileID = true;
            dwFlagForApplySettings = 1;

            nProfileMainID = Convert.ToUInt32(AnLEDPreset.PresetID);
            nProfileSubID = Convert.ToUInt32(AnLEDPreset.SubPresetID);

            CTHIDRpALibrary.CTLED_Pattern nLedPattern = (CTHIDRpALibrary.CTLED_Pattern)AnLEDPreset.Pattern;

            // To check if OnOff or Pulsate or Heartbeat 
            // Firmware need to check OnOff and Pulsate or Hartbeat on control, to trigger flow : IDLE
            // Since it has no IDLE actived, it will use continuously wave replay. 
            if ((AnLEDPreset.nNumIndividualKeys > 0 && AnLEDPreset.individualKeyInfo != null) || AnLEDPreset.OnOff == false)
            {
                dwFlagForApplySettings = 2;
                // 2 : Info: Update Cache only if settings less than; 3 : Applystore + Update cache if settings more than 3 / All Key Wave type.
            }
            else
                dwFlagForApplySettings = 1;

            // SpeedPulsate, use the Wave replay to low layer.
            if (AnLEDPreset.nNumIndividualKeys > 0 && AnLEDPreset.individualKeyInfo != null)
            {
                if (AnLEDPreset.SpeedPulsate > 0)
                {
                    CTHIDRpALibrary.CTLED_Pattern nWavePattern = CTHIDRpALibrary.CTLED_Pattern.CTLED_Pattern_Breathing;
                    CTHIDRpALibrary.CTLED_PatternDirection nLedDirection = CTHIDRpALibrary.CTLED_PatternDirection.CTLED_PatternDirection_Invalid;
                    bool bApply = true, bWave = true;
                    SetKeyboadPatternAllKey(false, nWavePattern, bApply, nLedDirection, false, AnLEDPreset.SpeedPulsate, bWave);
                }
            }

            bool antialiasing = false;
            if ((nLedPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_Pattern_SoloColorFill) && AnLEDPreset.ColorGroups == 1)
            {
                antialiasing = true;
                //solo
                KBSoloAlpha0 = AnLEDPreset.LEDColors[0, 0].A;
                KBSoloRed0 = AnLEDPreset.LEDColors[0, 0].R;
                KBSoloGreen0 = AnLEDPreset.LEDColors[0, 0].G;
                KBSoloBlue0 = AnLEDPreset.LEDColors[0, 0].B;
                // Saves and clears bSetProfileID only for the duration of the solo grouping call,
                // then restores true for the later calls.
                bool bCurProfileID = bSetProfileID;
                bSetProfileID = false;
                LEDGrouping_SoloForKeyboard();
                bSetProfileID = bCurProfileID;
            }

            if (!antialiasing)
            {
                if (nLedPattern != CTHIDRpALibrary.CTLED_Pattern.CTLED_Pattern_Off)
                {
                    KBGroup0Alpha0 = AnLEDPreset.LEDColors[0, 0].A;
                    KBGroup0Red0 = AnLEDPreset.LEDColors[0, 0].R;
                    KBGroup0Green0 = AnLEDPreset.LEDColors[0, 0].G;
                    KBGroup0Blue0 = AnLEDPreset.LEDColors[0, 0].B;

                    KBGroup0Alpha1 = AnLEDPreset.LEDColors[0, 1].A;
                    KBGroup0Red1 = AnLEDPreset.LEDColors[0, 1].R;
                    KBGroup0Green1 = AnLEDPreset.LEDColors[0, 1].G;
                    KBGroup0Blue1 = AnLEDPreset.LEDColors[0, 1].B;

                    KBGroup0Alpha2 = AnLEDPreset.LEDColors[0, 2].A;
                    KBGroup0Red2 = AnLEDPreset.LEDColors[0, 2].R;
                    KBGroup0Green2 = AnLEDPreset.LEDColors[0, 2].G;
                    KBGroup0Blue2 = AnLEDPreset.LEDColors[0, 2].B;

                    KBGroup0Alpha3 = AnLEDPreset.LEDColors[0, 3].A;
                    KBGroup0Red3 = AnLEDPreset.LEDColors[0, 3].R;
                    KBGroup0Green3 = AnLEDPreset.LEDColors[0, 3].G;
                    KBGroup0Blue3 = AnLEDPreset.LEDColors[0, 3].B;

                    KBGroup0Alpha4 = AnLEDPreset.LEDColors[0, 4].A;
                    KBGroup0Red4 = AnLEDPreset.LEDColors[0, 4].R;
                    KBGroup0Green4 = AnLEDPreset.LEDColors[0, 4].G;
                    KBGroup0Blue4 = AnLEDPreset.LEDColors[0, 4].B;

                    KBGroup0Alpha5 = AnLEDPreset.LEDColors[0, 5].A;
                    KBGroup0Red5 = AnLEDPreset.LEDColors[0, 5].R;
                    KBGroup0Green5 = AnLEDPreset.LEDColors[0, 5].G;
                    KBGroup0Blue5 = AnLEDPreset.LEDColors[0, 5].B;

                    KBGroup0Alpha6 = AnLEDPreset.LEDColors[0, 6].A;
                    KBGroup0Red6 = AnLEDPreset.LEDColors[0, 6].R;
                    KBGroup0Green6 = AnLEDPreset.LEDColors[0, 6].G;
                    KBGroup0Blue6 = AnLEDPreset.LEDColors[0, 6].B;

                    KBGroup0Alpha7 = AnLEDPreset.LEDColors[0, 7].A;
                    KBGroup0Red7 = AnLEDPreset.LEDColors[0, 7].R;
                    KBGroup0Green7 = AnLEDPreset.LEDColors[0, 7].G;
                    KBGroup0Blue7 = AnLEDPreset.LEDColors[0, 7].B;
                }
                // Unlike the keyboard path, IndividualMode follows the preset's GlobalPattern.
                // Solo color fill still forces it to false.
                bool IndividualMode = AnLEDPreset.GlobalPattern;
                if (nLedPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_Pattern_SoloColorFill)
                {
                    IndividualMode = false;
                }

                // Breathing with GlobalPattern true sends the pattern to the PatternMotion group
                // first, with last argument 7, before the general grouping call. bSetProfileID is
                // cleared for both calls.
                if (nLedPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_Pattern_Breathing
                    && IndividualMode != false)
                {
                    // Full color for MOUSE_GroupIndex_PatternMotion must be first.
                    bool bCurProfileID = bSetProfileID;
                    bSetProfileID = false;
                    SetIndividualLEDMouse(IndividualMode,
                        new List<CTMOUSE_LEDIndex>() { CTMOUSE_LEDIndex.MOUSE_GroupIndex_PatternMotion },
                        new List<CTLED_Pattern>() { nLedPattern },
                        null, null, null, null, 7);

                    LEDGrouping_PatternForKeyboard(IndividualMode, nLedPattern, (CTHIDRpALibrary.CTLED_PatternDirection)AnLEDPreset.Direction, (CTHIDRpALibrary.CTLED_PatternDirectionFlag)AnLEDPreset.DirectionFlag, AnLEDPreset.Speed);

                    bSetProfileID = bCurProfileID;
                }
                else
                {
                    // Every other pattern runs the general grouping with bSetProfileID cleared,
                    // then restored.
                    bool bCurProfileID = bSetProfileID;
                    bSetProfileID = false;
                    LEDGrouping_PatternForKeyboard(IndividualMode, nLedPattern, (CTHIDRpALibrary.CTLED_PatternDirection)AnLEDPreset.Direction, (CTHIDRpALibrary.CTLED_PatternDirectionFlag)AnLEDPreset.DirectionFlag, AnLEDPreset.Speed);
                    bSetProfileID = bCurProfileID;
                }
            }
            // Builds per-LED lists only from IDs that fall into one of the three branches below.
            // Unlike the keyboard path, LEDs without an entry get no follow-global entry, so the
            // lists can be empty.
            if (AnLEDPreset.nNumIndividualKeys > 0 && AnLEDPreset.individualKeyInfo != null)
            {
                List<CTHIDRpALibrary.CTMOUSE_LEDIndex> nListLEDKBIndex = new List<CTHIDRpALibrary.CTMOUSE_LEDIndex>();
                List<CTHIDRpALibrary.CTLED_Pattern> nListPattern = new List<CTHIDRpALibrary.CTLED_Pattern>();
                List<UInt32> nListSpeed = new List<UInt32>();
                List<Color> nListColor = new List<Color>();

                int nNumKBKeys = nNumTotalMouseLEDs;
                int nNumKeys = AnLEDPreset.individualKeyInfo.Length;

                bool[] fIndividualOverwrite = new bool[nNumKBKeys];
                for (int d = 0; d < nNumKBKeys; d++)
                {
                    fIndividualOverwrite[d] = false;
                }
                for (int i = 0; i < nNumKeys; i++)
                {
                    uint dwButtonID = AnLEDPreset.individualKeyInfo[i].ButtonID;
                    // IDs below nNumTotalMouseLEDs are listed as they are. Because this branch is
                    // tested first, IDs 11 or 12 land here if the LED count exceeds them.
                    if(dwButtonID < nNumKBKeys)
                    { 
                        fIndividualOverwrite[dwButtonID] = true;

                        CTLED_Pattern nLEDPattern_ = (CTLED_Pattern)AnLEDPreset.individualKeyInfo[i].Pattern;
                        uint dwSpeed_ = AnLEDPreset.individualKeyInfo[i].Speed;
                        Color color_ = new Color();
                        color_.A = AnLEDPreset.individualKeyInfo[i].LEDColors[0, 0].A;
                        color_.R = AnLEDPreset.individualKeyInfo[i].LEDColors[0, 0].R;
                        color_.G = AnLEDPreset.individualKeyInfo[i].LEDColors[0, 0].G;
                        color_.B = AnLEDPreset.individualKeyInfo[i].LEDColors[0, 0].B;

                        nListLEDKBIndex.Add((CTMOUSE_LEDIndex)((int)dwButtonID));
                        nListPattern.Add(nLEDPattern_);
                        nListSpeed.Add(dwSpeed_);
                        nListColor.Add(color_);
                    }
                    // mouse wheel and logo
                    else if (dwButtonID == 11 || dwButtonID == (0x80000000 | 1)) // mouse top led
                    {
                        if (AnLEDPreset.GlobalPattern == false
                            || nLedPattern != CTHIDRpALibrary.CTLED_Pattern.CTLED_Pattern_Breathing)
                        {
                            CTLED_Pattern nLEDPattern_ = (CTLED_Pattern)AnLEDPreset.individualKeyInfo[i].Pattern;
                            uint dwSpeed_ = AnLEDPreset.individualKeyInfo[i].Speed;
                            Color color_ = new Color();
                            color_.A = AnLEDPreset.individualKeyInfo[i].LEDColors[0, 0].A;
                            color_.R = AnLEDPreset.individualKeyInfo[i].LEDColors[0, 0].R;
                            color_.G = AnLEDPreset.individualKeyInfo[i].LEDColors[0, 0].G;
                            color_.B = AnLEDPreset.individualKeyInfo[i].LEDColors[0, 0].B;

                            nListLEDKBIndex.Add(unchecked((CTMOUSE_LEDIndex)(0x80000000 | 1)));
                            nListPattern.Add(nLEDPattern_);
                            nListSpeed.Add(dwSpeed_);
                            nListColor.Add(color_);
                        }
                    }
                    else if (dwButtonID == 12 || dwButtonID == (0x80000000 | 2)) // mouse logo led
                    {
                        CTLED_Pattern nLEDPattern_ = (CTLED_Pattern)AnLEDPreset.individualKeyInfo[i].Pattern;
                        uint dwSpeed_ = AnLEDPreset.individualKeyInfo[i].Speed;
                        Color color_ = new Color();
                        color_.A = AnLEDPreset.individualKeyInfo[i].LEDColors[0, 0].A;
                        color_.R = AnLEDPreset.individualKeyInfo[i].LEDColors[0, 0].R;
                        color_.G = AnLEDPreset.individualKeyInfo[i].LEDColors[0, 0].G;
                        color_.B = AnLEDPreset.individualKeyInfo[i].LEDColors[0, 0].B;

                        nListLEDKBIndex.Add(unchecked((CTMOUSE_LEDIndex)(0x80000000 | 2)));
                        nListPattern.Add(nLEDPattern_);
                        nListSpeed.Add(dwSpeed_);
                        nListColor.Add(color_);
                    }
                }

                // If every ID was dropped, the count is zero, the call is skipped, and the flag
                // keeps the value set at entry.
                if (nListLEDKBIndex.Count > 0)
                {
                    if (AnLEDPreset.OnOff == false)
                    {
                        dwFlagForApplySettings = 2;
                    }
                    else
                    {
                        dwFlagForApplySettings = 3;
                    }

                    // Passes the preset's GlobalPattern, not the IndividualMode computed above, so
                    // solo color fill is not forced to false here.
                    SetIndividualLEDMouse(AnLEDPreset.GlobalPattern, nListLEDKBIndex, nListPattern, null, null, nListSpeed, nListColor, 1);
                }

            }


            // The off switch is sent through SetKeyboardOnOff for the mouse profile too, with flag
            // 3, after all other writes.
            if (AnLEDPreset.OnOff == false)
            {
                dwFlagForApplySettings = 3;
                SetKeyboardOnOff(AnLEDPreset.OnOff);
            }

            bSetProfileID = false;
            dwFlagForApplySettings = 1;
        }

        #endregion
        #region KeyBoardMouseLED New Control

        /// <summary>
        /// Reads one value through the general control interface. The request struct is copied into
        /// an unmanaged buffer, the same buffer is read back on S_OK, and dwData1 is left unchanged
        /// on failure or exception.
        /// </summary>
        public bool GetKeyboardMousePerformance(GETGENERALCONTROL_Msg AMsg, ref uint dwData1)
        {
            bool result = false;
            CTHIDGENERALCONTROL_GetData getData = new CTHIDGENERALCONTROL_GetData();

            // Asks the lower layer to answer from its cache when it has the value, instead of
            // querying the device.
            getData.fGetFromCacheIfAvailableInsteadOfFromDevice = true;

            IntPtr pAttrInBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(getData));
            // fDeleteOld is false because the buffer is freshly allocated and holds no earlier
            // structure.
            Marshal.StructureToPtr(getData, pAttrInBuffer, false);


            uint uiInSize = 0;


            try
            {
                // The size argument is 0, and the buffer's own size is not passed.
                uint iResult = HIDCtrl.GetGeneralControlParam(AMsg, pAttrInBuffer, uiInSize);
                if (iResult == HRes.S_OK)
                {
                    // The result is read back from the same buffer, so the callee must have
                    // written the reply into the input struct.
                    getData = (CTHIDGENERALCONTROL_GetData)Marshal.PtrToStructure(pAttrInBuffer, typeof(CTHIDGENERALCONTROL_GetData));
                    dwData1 = getData.dwData1;
                    result = true;
                }
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
            }
            finally
            {
                // Frees the buffer on every path, including after a logged exception.
                Marshal.FreeHGlobal(pAttrInBuffer);
            }

            return result;
        }

        /// <summary>
        /// Writes one value with flag 1, persistent storage, and skip-if-unchanged set. Returns
        /// true only when the call reports S_OK; exceptions are logged and give false.
        /// </summary>
        public bool SetKeyboardMousePerformance(SETGENERALCONTROL_Msg AMsg, uint dwData1)
        {
            bool result = false;
            // inprarm: setData
            CTHIDGENERALCONTROL_SetData setData = new CTHIDGENERALCONTROL_SetData();

            setData.dwFlagForApplySettings = 1;
            setData.fPersistent = true;
            setData.fSkipIfSameValue = true;
            setData.dwData1 = dwData1;

            IntPtr pAttrInBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(setData));
            Marshal.StructureToPtr(setData, pAttrInBuffer, false);

            uint uiInSize = 0;
            try
            {
                uint iResult = HIDCtrl.SetGeneralControlParam(AMsg, pAttrInBuffer, uiInSize);

                if (iResult == HRes.S_OK)
                {
                    result = true;
                }
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
            }
            finally
            {
                Marshal.FreeHGlobal(pAttrInBuffer);
            }

            return result;
        }

        #endregion KeyBoardMouseLED New Control

        #region Test MAPI New, LEDActiveSlot,LED-ActivePattern Controll
        /// <summary>
        /// Logs the new slot state, then converts the state to int before invoking the subscribers.
        /// </summary>
        private void HandleDeviceControlStatusLEDActiveSlotModeNotifyCallback(CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetTalrerioLedActiveSlot AData)
        {
            Util.PrintDebug("Callback Set LED Active Slot Control: " + AData.dwState.ToString());
            if(CBLEDActiveSlot != null)
            {
                CBLEDActiveSlot.Invoke(Convert.ToInt32(AData.dwState));
            }
        }
         
        /// <summary>
        /// Uses += on a multicast delegate, so registering the same function twice makes it run
        /// twice per event.
        /// </summary>
        public void SetCBFnAudioPrompt(PFNCBAudioPromptCtrl ACBFn)
        {
            CBAudioPromptCtrl += ACBFn;
        }        
        public void SetCBFnAutoSleepMode(PFNCBAutoSleepMode ACBFn)
        {
            CBAutoSleepMode += ACBFn;
        }

        /// <summary>
        /// Forwards the speaker output target bitmask unchanged to the subscribers.
        /// </summary>
        private void HandleDeviceControlStatusOutputTargetStatusNotifyCallback(CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetActiveSpeakersOutputTarget AData)
        {
            Util.PrintDebug("Callback Output Target: " + AData.dwSpeakersOutputTargetBitwiseMask.ToString());
            if (CBOutputTargetCtrl != null)
            {
                CBOutputTargetCtrl.Invoke(AData.dwSpeakersOutputTargetBitwiseMask);
            }
        }

        public void SetCBFnOutputTargetStatus(PFNCBOutputTargetCtrl ACBFn)
        {
            CBOutputTargetCtrl += ACBFn;
        } 
        public void SetCBFnLEDONOFMode(PFNLEDONOFMode led)
        {
            CBLEDonoff += led;
        }

        public void SetCBFnLEDONOFMode_UnRegister(PFNLEDONOFMode led)
        {
            CBLEDonoff -= led;
        }

        public void SetCBFnLEDActiveSlotMode(PFNLEDActiveSlotMode ledASlot)
        {
            CBLEDActiveSlot += ledASlot;
        }
        public void SetCBFnLEDActiveSlotMode_UnRegister(PFNLEDActiveSlotMode ledASlot)
        {
            CBLEDActiveSlot -= ledASlot;
        }

        /// <summary>
        /// Returns early on the Unknown pattern, so subscribers only receive known pattern values,
        /// converted to uint.
        /// </summary>
        private void HandleDeviceControlStatusLEDActivePatternModeNotifyCallback(CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetTalrerioLedPattern AData)
        {
            Util.PrintDebug("Callback Set LED Active Pattern Control: " + AData.patternLed_.ToString());
            if (AData.patternLed_ == CTLED_Pattern.CTLED_Pattern_Unknown)
            {
                Util.PrintDebug("CTLED_Pattern_Unknown!!! " );
                return;
            }
          
            if (CBLEDActivePattern != null)
            {
                CBLEDActivePattern.Invoke(Convert.ToUInt32(AData.patternLed_));
            }
   
        }

        public void SetCBFnLEDActivePatternMode(PFNLEDActivePatternMode ledAPattern)
        {
            CBLEDActivePattern += ledAPattern;
        }
        /// <summary>
        /// Removes the delegate. A delegate added twice needs two removals before it stops being
        /// called.
        /// </summary>
        public void SetCBFnLEDActivePatternMode_Unregister(PFNLEDActivePatternMode ledAPattern)
        {
            CBLEDActivePattern -= ledAPattern;
        }

        #endregion
    }
}
