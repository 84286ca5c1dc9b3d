/*
 * Applies a stored LED preset to a lighting device, reads and writes single general-control values
 * through unmanaged buffers, and hands device notifications to subscribed delegates. Each of the
 * three preset methods runs the same sequence. It raises bSetProfileID and copies the preset IDs
 * into shared fields, then sets dwFlagForApplySettings before each helper call. It fills the
 * KBSolo/KBGroup0 colour fields and then calls a grouping helper. Finally it pushes per-key
 * overrides and turns the lights off if the preset says so. At the end of each preset method the
 * profile flag is cleared and the apply flag goes back to APPLYAPPENDING, so later calls outside a
 * preset start from that state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

using ZalnoBex.UI.Framework.Utils.Lighting;

using BOOL = System.Boolean;

namespace Talrerio.SBConnect2.AE9.Library
{
    /// <summary>
    /// Control all HID property
    /// </summary>
    public partial class HIDControl
    {
        /// <summary>
        /// Pushes one preset to the keyboard. The helper calls it makes run while bSetProfileID is
        /// true and nProfileMainID/nProfileSubID hold the preset's IDs. The apply flag changes
        /// between steps. For example, a preset that is on and has 3 individual keys runs the
        /// pulsate, blink and group calls under APPLYCACHE, the per-key call under APPLYALWAYS, and
        /// ends at APPLYAPPENDING. A preset that is off and has no keys runs the group call under
        /// APPLYCACHE and SetKeyboardOnOff under APPLYALWAYS.
        /// </summary>
        public void SetKeyboardUserProfile(LEDPresetInfo AnLEDPreset)
        {
            bSetProfileID = true;
            dwFlagForApplySettings = CTHIDRpALibrary.CTAPPLYSETTINGS_NLWFlags.CTAPPLYSETTINGS_APPLYAPPENDING;
            // Convert.ToUInt32 throws if PresetID or SubPresetID is negative or too large for a
            // uint, and the method then stops before the profile flag is cleared.
            nProfileMainID = Convert.ToUInt32(AnLEDPreset.PresetID);
            nProfileSubID = Convert.ToUInt32(AnLEDPreset.SubPresetID);
            CTHIDRpALibrary.CTLED_Pattern PatternType;
            PatternType = (CTHIDRpALibrary.CTLED_Pattern)AnLEDPreset.Pattern; 
            // Uses the cache flag when more steps will follow: the per-key push or the switch-off.
            // Only a preset that is on and has no per-key entries sends its group pattern with
            // APPLYAPPENDING.
            if ((AnLEDPreset.nNumIndividualKeys > 0 && AnLEDPreset.individualKeyInfo != null) || (AnLEDPreset.OnOff == false))
            {
                dwFlagForApplySettings = CTHIDRpALibrary.CTAPPLYSETTINGS_NLWFlags.CTAPPLYSETTINGS_APPLYCACHE;
            }
            else
            {
                dwFlagForApplySettings = CTHIDRpALibrary.CTAPPLYSETTINGS_NLWFlags.CTAPPLYSETTINGS_APPLYAPPENDING;
            }

            // Pulsate and blink speeds are applied to all keys only when per-key entries exist. A
            // speed of 0 skips that call.
            if (AnLEDPreset.nNumIndividualKeys > 0 && AnLEDPreset.individualKeyInfo != null)
            {
                if (AnLEDPreset.SpeedPulsate > 0)
                {
                    CTHIDRpALibrary.CTLED_Pattern PatternTypePulsate = CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_TYPE_PULSATE;
                    CTHIDRpALibrary.CTLED_PatternDirection PulsateDirection = CTHIDRpALibrary.CTLED_PatternDirection.CTLED_PATTERN_DIRECTION_BACKFORTH;
                    BOOL Pulsate_stretch = true;
                    BOOL Pulsate_SpeedUp = true;
                    SetKeyboadPatternAllKey(false, PatternTypePulsate, Pulsate_stretch, PulsateDirection, false, AnLEDPreset.SpeedPulsate, Pulsate_SpeedUp);
                }
                if (AnLEDPreset.SpeedBlink > 0)
                {
                    CTHIDRpALibrary.CTLED_Pattern PatternTypeBlink = CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_TYPE_BLINK;
                    CTHIDRpALibrary.CTLED_PatternDirection BlinkDirection = CTHIDRpALibrary.CTLED_PatternDirection.CTLED_PATTERN_DIRECTION_BACKFORTH;
                    BOOL Blink_stretch = true;
                    BOOL Blink_SpeedUp = true;
                    SetKeyboadPatternAllKey(false, PatternTypeBlink, Blink_stretch, BlinkDirection, false, AnLEDPreset.SpeedBlink, Blink_SpeedUp);
                }
            }
            BOOL fIsSolo = false;
            // Takes the solo path only when the pattern is SOLO and exactly one colour group is
            // set. A SOLO pattern with 2 colour groups falls through to the grouped path below,
            // with bCyclic false.
            if( (PatternType == CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_TYPE_SOLO) && (AnLEDPreset.ColorGroups == 1) )
            {
                fIsSolo = true;
                // Only the first colour slot, LEDColors[0,0], is used for solo. The alpha is
                // copied too, not forced to opaque.
                KBSoloAlpha0 = AnLEDPreset.LEDColors[0,0].A;
                KBSoloRed0 = AnLEDPreset.LEDColors[0,0].R;
                KBSoloGreen0 = AnLEDPreset.LEDColors[0,0].G;
                KBSoloBlue0 = AnLEDPreset.LEDColors[0,0].B;
                LEDGrouping_SoloForKeyboard();
            }
            if (!fIsSolo)
            {
                // A DISABLE pattern leaves the KBGroup0 colour fields as they were and still calls
                // the grouping helper with the new pattern.
                if (PatternType != CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_TYPE_DISABLE)
                {
                    // Copies row 0 of LEDColors into eight colour slots, 0 to 7. The array needs
                    // at least 8 columns in row 0, or the read throws IndexOutOfRangeException.
                    KBGroup0Alpha0 = AnLEDPreset.LEDColors[0,0].A;
                    KBGroup0Red0 = AnLEDPreset.LEDColors[0,0].R;
                    KBGroup0Green0 = AnLEDPreset.LEDColors[0,0].G;
                    KBGroup0Blue0 = AnLEDPreset.LEDColors[0,0].B;

                    KBGroup0Alpha1 = AnLEDPreset.LEDColors[0,1].A;
                    KBGroup0Red1 = AnLEDPreset.LEDColors[0,1].R;
                    KBGroup0Green1 = AnLEDPreset.LEDColors[0,1].G;
                    KBGroup0Blue1 = AnLEDPreset.LEDColors[0,1].B;

                    KBGroup0Alpha2 = AnLEDPreset.LEDColors[0,2].A;
                    KBGroup0Red2 = AnLEDPreset.LEDColors[0,2].R;
                    KBGroup0Green2 = AnLEDPreset.LEDColors[0,2].G;
                    KBGroup0Blue2 = AnLEDPreset.LEDColors[0,2].B;

                    KBGroup0Alpha3 = AnLEDPreset.LEDColors[0,3].A;
                    KBGroup0Red3 = AnLEDPreset.LEDColors[0,3].R;
                    KBGroup0Green3 = AnLEDPreset.LEDColors[0,3].G;
                    KBGroup0Blue3 = AnLEDPreset.LEDColors[0,3].B;

                    KBGroup0Alpha4 = AnLEDPreset.LEDColors[0,4].A;
                    KBGroup0Red4 = AnLEDPreset.LEDColors[0,4].R;
                    KBGroup0Green4 = AnLEDPreset.LEDColors[0,4].G;
                    KBGroup0Blue4 = AnLEDPreset.LEDColors[0,4].B;

                    KBGroup0Alpha5 = AnLEDPreset.LEDColors[0,5].A;
                    KBGroup0Red5 = AnLEDPreset.LEDColors[0,5].R;
                    KBGroup0Green5 = AnLEDPreset.LEDColors[0,5].G;
                    KBGroup0Blue5 = AnLEDPreset.LEDColors[0,5].B;

                    KBGroup0Alpha6 = AnLEDPreset.LEDColors[0,6].A;
                    KBGroup0Red6 = AnLEDPreset.LEDColors[0,6].R;
                    KBGroup0Green6 = AnLEDPreset.LEDColors[0,6].G;
                    KBGroup0Blue6 = AnLEDPreset.LEDColors[0,6].B;

                    KBGroup0Alpha7 = AnLEDPreset.LEDColors[0,7].A;
                    KBGroup0Red7 = AnLEDPreset.LEDColors[0,7].R;
                    KBGroup0Green7 = AnLEDPreset.LEDColors[0,7].G;
                    KBGroup0Blue7 = AnLEDPreset.LEDColors[0,7].B;
                }
                // Cyclic is turned off only for SOLO. The DISABLE pattern still goes through as
                // cyclic.
                BOOL bCyclic = true;
                if (PatternType == CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_TYPE_SOLO)
                {
                    bCyclic = false;
                }
                // Direction and DirectionFlag are cast straight to the library enums, so any
                // integer in the preset is passed through unchecked.
                LEDGrouping_PatternForKeyboard(bCyclic, PatternType, (CTHIDRpALibrary.CTLED_PatternDirection)AnLEDPreset.Direction, (CTHIDRpALibrary.CTLED_PatternDirectionFlag)AnLEDPreset.DirectionFlag, AnLEDPreset.Speed);
            }

            // Builds four parallel lists, one entry per LED at the same position: index, pattern,
            // speed and colour. The first entries are the preset's own per-key settings. After
            // them come entries for every remaining key, which reset that key to the global
            // pattern.
            if (AnLEDPreset.nNumIndividualKeys > 0 && AnLEDPreset.individualKeyInfo != null)
            {
                List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> ledindex = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
                List<CTHIDRpALibrary.CTLED_Pattern> ledpattern = new List<CTHIDRpALibrary.CTLED_Pattern>();
                List<uint> ledspeed = new List<uint>();
                List<Color> ledcolor = new List<Color>();

                // The key count comes from nNumTotalKeyboardKeys, and the number of entries comes
                // from the array length, not from nNumIndividualKeys. nNumIndividualKeys only
                // gates this block.
                int nKeyNumber = nNumTotalKeyboardKeys;
                int nWantToSetKeyNumber = AnLEDPreset.individualKeyInfo.Length;
                bool[] flagArray = new bool[nKeyNumber];
                for (int i = 0; i < nKeyNumber; i++)
                {
                    flagArray[i] = false;
                }

                for (int i = 0; i < nWantToSetKeyNumber; i++)
                {
                    uint ledid = AnLEDPreset.individualKeyInfo[i].ButtonID;
                    // A ButtonID at or above the key count marks no slot but is still appended
                    // below, so the list then holds more entries than there are keys. A ButtonID
                    // repeated in the preset is appended once per occurrence.
                    if (ledid < nKeyNumber)
                    {
                        flagArray[ledid] = true;
                    }
                    CTHIDRpALibrary.CTLED_Pattern ledpat = (CTHIDRpALibrary.CTLED_Pattern)AnLEDPreset.individualKeyInfo[i].Pattern;
                    uint ledspd = AnLEDPreset.individualKeyInfo[i].Speed;
                    // Each key takes only its first colour slot, LEDColors[0,0].
                    Color lc = new Color();
                    lc.A = AnLEDPreset.individualKeyInfo[i].LEDColors[0,0].A;
                    lc.R = AnLEDPreset.individualKeyInfo[i].LEDColors[0,0].R;
                    lc.G = AnLEDPreset.individualKeyInfo[i].LEDColors[0,0].G;
                    lc.B = AnLEDPreset.individualKeyInfo[i].LEDColors[0,0].B;

                    ledindex.Add((CTHIDRpALibrary.CTKEYBOARD_LEDIndex)ledid);
                    ledpattern.Add(ledpat);
                    ledspeed.Add(ledspd);
                    ledcolor.Add(lc);
                }
                // Keys not named in the preset get pattern UNKNOWN, speed 0 and opaque black. For
                // example, with 4 keys and preset entries for IDs 1 and 3, the lists end as
                // indexes 1, 3, 0, 2. Keys 0 and 2 carry the UNKNOWN/0/black filler.
                Color c = new Color();
                c.A = 255;
                c.R = 0;
                c.G = 0;
                c.B = 0;
                for (int i = 0; i < nKeyNumber; i++)
                {
                    if (flagArray[i] == true)
                    {
                        Util.PrintDebug("Not follow global - "+i.ToString());
                    }
                    else
                    {
                        Util.PrintDebug("Follow global - " + i.ToString());
                        ledindex.Add((CTHIDRpALibrary.CTKEYBOARD_LEDIndex)i);

                        ledpattern.Add(CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_TYPE_UNKNOWN);
                        ledspeed.Add(0);
                        ledcolor.Add(c);
                    }
                }
                
                // The count is above 0 whenever the key count or the preset's entry count is above
                // 0. With both at zero, no per-key call is made.
                if (ledindex.Count > 0)
                {
                    // When the preset is off, the per-key write is only cached, because the
                    // switch-off step below follows.
                    if (AnLEDPreset.OnOff == false)
                    {
                        dwFlagForApplySettings = CTHIDRpALibrary.CTAPPLYSETTINGS_NLWFlags.CTAPPLYSETTINGS_APPLYCACHE;
                    }
                    else
                    {
                        dwFlagForApplySettings = CTHIDRpALibrary.CTAPPLYSETTINGS_NLWFlags.CTAPPLYSETTINGS_APPLYALWAYS;
                    }
                    // Both null arguments and the trailing 1 are passed as they stand. The lists
                    // must stay the same length, because entries line up by position.
                    LED_SetIndividualKeyForKeyboard(ledindex, ledpattern, null, null, ledspeed, ledcolor, 1);
                }
            }

            // Switching off is done last, under APPLYALWAYS, after the colours and patterns have
            // been set.
            if (AnLEDPreset.OnOff == false)
            {
                dwFlagForApplySettings = CTHIDRpALibrary.CTAPPLYSETTINGS_NLWFlags.CTAPPLYSETTINGS_APPLYALWAYS;
                SetKeyboardOnOff(AnLEDPreset.OnOff);
            }
            // Restores the shared state for callers outside a preset apply. An exception thrown by
            // a helper above skips this reset.
            bSetProfileID = false;
            dwFlagForApplySettings = CTHIDRpALibrary.CTAPPLYSETTINGS_NLWFlags.CTAPPLYSETTINGS_APPLYAPPENDING;
        }

        /// <summary>
        /// Same sequence as SetKeyboardUserProfile, but the solo and grouped steps go to the Draven
        /// helpers. Only five group colour slots are copied, so LEDColors row 0 needs at least 5
        /// columns. The per-key step still uses nNumTotalKeyboardKeys and
        /// LED_SetIndividualKeyForKeyboard.
        /// </summary>
        public void SetKeyboardUserProfile_Draven(LEDPresetInfo AnLEDPreset)
        {
            bSetProfileID = true;
            dwFlagForApplySettings = CTHIDRpALibrary.CTAPPLYSETTINGS_NLWFlags.CTAPPLYSETTINGS_APPLYAPPENDING;
            nProfileMainID = Convert.ToUInt32(AnLEDPreset.PresetID);
            nProfileSubID = Convert.ToUInt32(AnLEDPreset.SubPresetID);
            CTHIDRpALibrary.CTLED_Pattern PatternType;
            PatternType = (CTHIDRpALibrary.CTLED_Pattern)AnLEDPreset.Pattern; 
            // Cache while more writes follow, or while the lights will be switched off at the end.
            // Otherwise append.
            if ((AnLEDPreset.nNumIndividualKeys > 0 && AnLEDPreset.individualKeyInfo != null) || (AnLEDPreset.OnOff == false))
            {
                dwFlagForApplySettings = CTHIDRpALibrary.CTAPPLYSETTINGS_NLWFlags.CTAPPLYSETTINGS_APPLYCACHE;
            }
            else
            {
                dwFlagForApplySettings = CTHIDRpALibrary.CTAPPLYSETTINGS_NLWFlags.CTAPPLYSETTINGS_APPLYAPPENDING;
            }

            // Pulsate and blink are set across all keys only when per-key entries exist, and each
            // only when its speed is above 0.
            if (AnLEDPreset.nNumIndividualKeys > 0 && AnLEDPreset.individualKeyInfo != null)
            {
                if (AnLEDPreset.SpeedPulsate > 0)
                {
                    CTHIDRpALibrary.CTLED_Pattern PatternTypePulsate = CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_TYPE_PULSATE;
                    CTHIDRpALibrary.CTLED_PatternDirection PulsateDirection = CTHIDRpALibrary.CTLED_PatternDirection.CTLED_PATTERN_DIRECTION_BACKFORTH;
                    BOOL Pulsate_stretch = true;
                    BOOL Pulsate_SpeedUp = true;
                    SetKeyboadPatternAllKey(false, PatternTypePulsate, Pulsate_stretch, PulsateDirection, false, AnLEDPreset.SpeedPulsate, Pulsate_SpeedUp);
                }
                if (AnLEDPreset.SpeedBlink > 0)
                {
                    CTHIDRpALibrary.CTLED_Pattern PatternTypeBlink = CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_TYPE_BLINK;
                    CTHIDRpALibrary.CTLED_PatternDirection BlinkDirection = CTHIDRpALibrary.CTLED_PatternDirection.CTLED_PATTERN_DIRECTION_BACKFORTH;
                    BOOL Blink_stretch = true;
                    BOOL Blink_SpeedUp = true;
                    SetKeyboadPatternAllKey(false, PatternTypeBlink, Blink_stretch, BlinkDirection, false, AnLEDPreset.SpeedBlink, Blink_SpeedUp);
                }
            }
            BOOL fIsSolo = false;
            // Solo needs both the SOLO pattern and exactly one colour group. Any other SOLO preset
            // goes to the grouped path non-cyclic.
            if( (PatternType == CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_TYPE_SOLO) && (AnLEDPreset.ColorGroups == 1) )
            {
                fIsSolo = true;
                KBSoloAlpha0 = AnLEDPreset.LEDColors[0,0].A;
                KBSoloRed0 = AnLEDPreset.LEDColors[0,0].R;
                KBSoloGreen0 = AnLEDPreset.LEDColors[0,0].G;
                KBSoloBlue0 = AnLEDPreset.LEDColors[0,0].B;
                // The solo colour is taken from LEDColors[0,0] into the KBSolo fields before this
                // call.
                LEDGrouping_SoloForDraven();
            }

            if (!fIsSolo)
            {
                // With a DISABLE pattern, the group colour fields keep their earlier values.
                if (PatternType != CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_TYPE_DISABLE)
                {
                    // Copies slots 0 to 4 of row 0. Slots 5 to 7 of KBGroup0 are not touched here,
                    // so they keep whatever an earlier call left in them.
                    KBGroup0Alpha0 = AnLEDPreset.LEDColors[0,0].A;
                    KBGroup0Red0 = AnLEDPreset.LEDColors[0,0].R;
                    KBGroup0Green0 = AnLEDPreset.LEDColors[0,0].G;
                    KBGroup0Blue0 = AnLEDPreset.LEDColors[0,0].B;

                    KBGroup0Alpha1 = AnLEDPreset.LEDColors[0,1].A;
                    KBGroup0Red1 = AnLEDPreset.LEDColors[0,1].R;
                    KBGroup0Green1 = AnLEDPreset.LEDColors[0,1].G;
                    KBGroup0Blue1 = AnLEDPreset.LEDColors[0,1].B;

                    KBGroup0Alpha2 = AnLEDPreset.LEDColors[0,2].A;
                    KBGroup0Red2 = AnLEDPreset.LEDColors[0,2].R;
                    KBGroup0Green2 = AnLEDPreset.LEDColors[0,2].G;
                    KBGroup0Blue2 = AnLEDPreset.LEDColors[0,2].B;

                    KBGroup0Alpha3 = AnLEDPreset.LEDColors[0,3].A;
                    KBGroup0Red3 = AnLEDPreset.LEDColors[0,3].R;
                    KBGroup0Green3 = AnLEDPreset.LEDColors[0,3].G;
                    KBGroup0Blue3 = AnLEDPreset.LEDColors[0,3].B;

                    KBGroup0Alpha4 = AnLEDPreset.LEDColors[0,4].A;
                    KBGroup0Red4 = AnLEDPreset.LEDColors[0,4].R;
                    KBGroup0Green4 = AnLEDPreset.LEDColors[0,4].G;
                    KBGroup0Blue4 = AnLEDPreset.LEDColors[0,4].B;
                }
                BOOL bCyclic = true;
                if (PatternType == CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_TYPE_SOLO)
                {
                    bCyclic = false;
                }
                // The bCyclic value is false only for SOLO.
                LEDGrouping_PatternForInternalDraven(bCyclic, PatternType, (CTHIDRpALibrary.CTLED_PatternDirection)AnLEDPreset.Direction, (CTHIDRpALibrary.CTLED_PatternDirectionFlag)AnLEDPreset.DirectionFlag, AnLEDPreset.Speed);
            }
            // Preset keys go first, then every key not named gets the UNKNOWN pattern, speed 0 and
            // opaque black. All four lists stay aligned by position.
            if (AnLEDPreset.nNumIndividualKeys > 0 && AnLEDPreset.individualKeyInfo != null)
            {
                List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> ledindex = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
                List<CTHIDRpALibrary.CTLED_Pattern> ledpattern = new List<CTHIDRpALibrary.CTLED_Pattern>();
                List<uint> ledspeed = new List<uint>();
                List<Color> ledcolor = new List<Color>();

                int nKeyNumber = nNumTotalKeyboardKeys;
                int nWantToSetKeyNumber = AnLEDPreset.individualKeyInfo.Length;
                bool[] flagArray = new bool[nKeyNumber];
                for (int i = 0; i < nKeyNumber; i++)
                {
                    flagArray[i] = false;
                }

                for (int i = 0; i < nWantToSetKeyNumber; i++)
                {
                    uint ledid = AnLEDPreset.individualKeyInfo[i].ButtonID;
                    // An ID outside 0 to key count minus 1 flags nothing but is still appended.
                    // Duplicate IDs are each appended.
                    if (ledid < nKeyNumber)
                    {
                        flagArray[ledid] = true;
                    }
                    CTHIDRpALibrary.CTLED_Pattern ledpat = (CTHIDRpALibrary.CTLED_Pattern)AnLEDPreset.individualKeyInfo[i].Pattern;
                    uint ledspd = AnLEDPreset.individualKeyInfo[i].Speed;
                    Color lc = new Color();
                    lc.A = AnLEDPreset.individualKeyInfo[i].LEDColors[0,0].A;
                    lc.R = AnLEDPreset.individualKeyInfo[i].LEDColors[0,0].R;
                    lc.G = AnLEDPreset.individualKeyInfo[i].LEDColors[0,0].G;
                    lc.B = AnLEDPreset.individualKeyInfo[i].LEDColors[0,0].B;

                    ledindex.Add((CTHIDRpALibrary.CTKEYBOARD_LEDIndex)ledid);
                    ledpattern.Add(ledpat);
                    ledspeed.Add(ledspd);
                    ledcolor.Add(lc);
                }
                Color c = new Color();
                c.A = 255;
                c.R = 0;
                c.G = 0;
                c.B = 0;
                for (int i = 0; i < nKeyNumber; i++)
                {
                    if (flagArray[i] == true)
                    {
                        Util.PrintDebug("Not follow global - " + i.ToString());
                    }
                    else
                    {
                        Util.PrintDebug("Follow global - " + i.ToString());
                        ledindex.Add((CTHIDRpALibrary.CTKEYBOARD_LEDIndex)i);

                        ledpattern.Add(CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_TYPE_UNKNOWN);
                        ledspeed.Add(0);
                        ledcolor.Add(c);
                    }
                }
                
                // Under APPLYCACHE when the preset is off, under APPLYALWAYS when it is on.
                if (ledindex.Count > 0)
                {
                    if (AnLEDPreset.OnOff == false)
                    {
                        dwFlagForApplySettings = CTHIDRpALibrary.CTAPPLYSETTINGS_NLWFlags.CTAPPLYSETTINGS_APPLYCACHE;
                    }
                    else
                    {
                        dwFlagForApplySettings = CTHIDRpALibrary.CTAPPLYSETTINGS_NLWFlags.CTAPPLYSETTINGS_APPLYALWAYS;
                    }
                    LED_SetIndividualKeyForKeyboard(ledindex, ledpattern, null, null, ledspeed, ledcolor, 1);
                }
            }

            // The switch-off runs last, under APPLYALWAYS, so the earlier cached writes are
            // followed by it.
            if (AnLEDPreset.OnOff == false)
            {
                dwFlagForApplySettings = CTHIDRpALibrary.CTAPPLYSETTINGS_NLWFlags.CTAPPLYSETTINGS_APPLYALWAYS;
                SetKeyboardOnOff(AnLEDPreset.OnOff);
            }
            // Resets the shared flags. This reset is reached only if no helper call above threw.
            bSetProfileID = false;
            dwFlagForApplySettings = CTHIDRpALibrary.CTAPPLYSETTINGS_NLWFlags.CTAPPLYSETTINGS_APPLYAPPENDING;
        }

        /// <summary>
        /// Handle the mouse performance reading command.
        /// </summary>
        /// <param name="AMsg">The information of the mouse performance to be read.</param>
        /// <param name="dwData1">The value read from the device</param>
        public bool GetKeyboardMousePerformance(CTHIDRpALibrary.GETGENERALCONTROL_Msg AMsg, ref uint dwData1)
        {
            // Reads one general-control value. The request struct asks for the cached value when
            // one is available. It is copied into unmanaged memory and passed with a size of 0. On
            // S_OK the struct is read back from the same buffer and its dwData1 is stored in the
            // caller's variable.
            Boolean fResultOK = false;
            CTHIDRpALibrary.CTHIDGENERALCONTROL_GetData HIDGeneralControlGetData = new CTHIDRpALibrary.CTHIDGENERALCONTROL_GetData();
            HIDGeneralControlGetData.fGetFromCacheIfAvailableInsteadOfFromDevice = true;
            // The buffer is sized from the managed struct's marshalled size. The finally block
            // frees it whether the call succeeds, fails or throws.
            IntPtr unmanagedPointer = Marshal.AllocHGlobal(Marshal.SizeOf(HIDGeneralControlGetData));
            Marshal.StructureToPtr(HIDGeneralControlGetData, unmanagedPointer, false);
            UInt32 dwSz = 0;
            try
            {
                UInt32 res;
                res = HIDCtrl.GetGeneralControlParam(AMsg, unmanagedPointer, dwSz);
                // Any result other than S_OK leaves dwData1 unchanged and returns false.
                if (res == HRes.S_OK)
                {
                    HIDGeneralControlGetData = (CTHIDRpALibrary.CTHIDGENERALCONTROL_GetData)Marshal.PtrToStructure(unmanagedPointer, typeof(CTHIDRpALibrary.CTHIDGENERALCONTROL_GetData));
                    dwData1 = HIDGeneralControlGetData.dwData1;
                    fResultOK = true;
                }
            }
            catch(Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            finally
            {
                Marshal.FreeHGlobal(unmanagedPointer);
            }
            return fResultOK;
        }

        /// <summary>
        /// Handle the mouse performance setting command.
        /// </summary>
        /// <param name="AMsg">The message indicates what settings are to be applied.</param>
        /// <param name="dwData1">The value to be set for the settings.</param>
        public bool SetKeyboardMousePerformance(CTHIDRpALibrary.SETGENERALCONTROL_Msg AMsg , UInt32 dwData1)
        {
            // Writes one general-control value. It is marked persistent, skipped if the value is
            // already the same, and applied with APPLYAPPENDING. The call returns true only when
            // setGeneralControlParam reports S_OK.
            CTHIDRpALibrary.CTHIDGENERALCONTROL_SetData HIDGeneralControlSetData = new CTHIDRpALibrary.CTHIDGENERALCONTROL_SetData();
            HIDGeneralControlSetData.dwFlagForApplySettings = CTHIDRpALibrary.CTAPPLYSETTINGS_NLWFlags.CTAPPLYSETTINGS_APPLYAPPENDING;
            HIDGeneralControlSetData.fPersistent = true;
            HIDGeneralControlSetData.fSkipIfSameValue = true;
            HIDGeneralControlSetData.dwData1 = dwData1;
            // The struct is marshalled into a fresh global buffer, which is freed right after the
            // call returns.
            IntPtr unmanagedPointer = Marshal.AllocHGlobal(Marshal.SizeOf(HIDGeneralControlSetData));
            Marshal.StructureToPtr(HIDGeneralControlSetData, unmanagedPointer, false);
            UInt32 dwSz = 0;
            bool fResultOK = (setGeneralControlParam(unmanagedPointer, dwSz)==HRes.S_OK);
            Marshal.FreeHGlobal(unmanagedPointer);
            return fResultOK;
        }

        /// <summary>
        /// Same sequence as SetKeyboardUserProfile, but for the external Draven path. NumberOfLeds
        /// is passed only to the grouped-pattern helper. Seven group colour slots, 0 to 6, are
        /// copied, so LEDColors row 0 needs at least 7 columns. The solo step uses
        /// LEDGrouping_SoloForDraven, and the per-key step still works over nNumTotalKeyboardKeys.
        /// </summary>
        public void SetKeyboardUserProfile_DravenExternal(LEDPresetInfo AnLEDPreset, uint NumberOfLeds)
        {
            bSetProfileID = true;
            uint uintNumberOfLeds = NumberOfLeds;
			
            dwFlagForApplySettings = CTHIDRpALibrary.CTAPPLYSETTINGS_NLWFlags.CTAPPLYSETTINGS_APPLYAPPENDING;
            nProfileMainID = Convert.ToUInt32(AnLEDPreset.PresetID);
            nProfileSubID = Convert.ToUInt32(AnLEDPreset.SubPresetID);
            CTHIDRpALibrary.CTLED_Pattern PatternType;
            PatternType = (CTHIDRpALibrary.CTLED_Pattern)AnLEDPreset.Pattern; 
            // APPLYCACHE when per-key entries or a switch-off will follow, else APPLYAPPENDING.
            if ((AnLEDPreset.nNumIndividualKeys > 0 && AnLEDPreset.individualKeyInfo != null) || (AnLEDPreset.OnOff == false))
            {
                dwFlagForApplySettings = CTHIDRpALibrary.CTAPPLYSETTINGS_NLWFlags.CTAPPLYSETTINGS_APPLYCACHE;
            }
            else
            {
                dwFlagForApplySettings = CTHIDRpALibrary.CTAPPLYSETTINGS_NLWFlags.CTAPPLYSETTINGS_APPLYAPPENDING;
            }

            // All-key pulsate and blink are applied only alongside per-key entries, each gated on
            // a speed above 0.
            if (AnLEDPreset.nNumIndividualKeys > 0 && AnLEDPreset.individualKeyInfo != null)
            {
                if (AnLEDPreset.SpeedPulsate > 0)
                {
                    CTHIDRpALibrary.CTLED_Pattern PatternTypePulsate = CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_TYPE_PULSATE;
                    CTHIDRpALibrary.CTLED_PatternDirection PulsateDirection = CTHIDRpALibrary.CTLED_PatternDirection.CTLED_PATTERN_DIRECTION_BACKFORTH;
                    BOOL Pulsate_stretch = true;
                    BOOL Pulsate_SpeedUp = true;
                    SetKeyboadPatternAllKey(false, PatternTypePulsate, Pulsate_stretch, PulsateDirection, false, AnLEDPreset.SpeedPulsate, Pulsate_SpeedUp);
                }
                if (AnLEDPreset.SpeedBlink > 0)
                {
                    CTHIDRpALibrary.CTLED_Pattern PatternTypeBlink = CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_TYPE_BLINK;
                    CTHIDRpALibrary.CTLED_PatternDirection BlinkDirection = CTHIDRpALibrary.CTLED_PatternDirection.CTLED_PATTERN_DIRECTION_BACKFORTH;
                    BOOL Blink_stretch = true;
                    BOOL Blink_SpeedUp = true;
                    SetKeyboadPatternAllKey(false, PatternTypeBlink, Blink_stretch, BlinkDirection, false, AnLEDPreset.SpeedBlink, Blink_SpeedUp);
                }
            }
            BOOL fIsSolo = false;
            // Solo only for SOLO with one colour group. Other SOLO presets take the grouped path
            // below with bCyclic false.
            if( (PatternType == CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_TYPE_SOLO) && (AnLEDPreset.ColorGroups == 1) )
            {
                fIsSolo = true;
                KBSoloAlpha0 = AnLEDPreset.LEDColors[0,0].A;
                KBSoloRed0 = AnLEDPreset.LEDColors[0,0].R;
                KBSoloGreen0 = AnLEDPreset.LEDColors[0,0].G;
                KBSoloBlue0 = AnLEDPreset.LEDColors[0,0].B;
                LEDGrouping_SoloForDraven();
            }

            if (!fIsSolo)
            {
                if (PatternType != CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_TYPE_DISABLE)
                {
                    // Copies row 0 slots 0 to 6. KBGroup0 slot 7 keeps its earlier value.
                    KBGroup0Alpha0 = AnLEDPreset.LEDColors[0,0].A;
                    KBGroup0Red0 = AnLEDPreset.LEDColors[0,0].R;
                    KBGroup0Green0 = AnLEDPreset.LEDColors[0,0].G;
                    KBGroup0Blue0 = AnLEDPreset.LEDColors[0,0].B;

                    KBGroup0Alpha1 = AnLEDPreset.LEDColors[0,1].A;
                    KBGroup0Red1 = AnLEDPreset.LEDColors[0,1].R;
                    KBGroup0Green1 = AnLEDPreset.LEDColors[0,1].G;
                    KBGroup0Blue1 = AnLEDPreset.LEDColors[0,1].B;

                    KBGroup0Alpha2 = AnLEDPreset.LEDColors[0,2].A;
                    KBGroup0Red2 = AnLEDPreset.LEDColors[0,2].R;
                    KBGroup0Green2 = AnLEDPreset.LEDColors[0,2].G;
                    KBGroup0Blue2 = AnLEDPreset.LEDColors[0,2].B;

                    KBGroup0Alpha3 = AnLEDPreset.LEDColors[0,3].A;
                    KBGroup0Red3 = AnLEDPreset.LEDColors[0,3].R;
                    KBGroup0Green3 = AnLEDPreset.LEDColors[0,3].G;
                    KBGroup0Blue3 = AnLEDPreset.LEDColors[0,3].B;

                    KBGroup0Alpha4 = AnLEDPreset.LEDColors[0,4].A;
                    KBGroup0Red4 = AnLEDPreset.LEDColors[0,4].R;
                    KBGroup0Green4 = AnLEDPreset.LEDColors[0,4].G;
                    KBGroup0Blue4 = AnLEDPreset.LEDColors[0,4].B;

                    KBGroup0Alpha5 = AnLEDPreset.LEDColors[0,5].A;
                    KBGroup0Red5 = AnLEDPreset.LEDColors[0,5].R;
                    KBGroup0Green5 = AnLEDPreset.LEDColors[0,5].G;
                    KBGroup0Blue5 = AnLEDPreset.LEDColors[0,5].B;

                    KBGroup0Alpha6 = AnLEDPreset.LEDColors[0,6].A;
                    KBGroup0Red6 = AnLEDPreset.LEDColors[0,6].R;
                    KBGroup0Green6 = AnLEDPreset.LEDColors[0,6].G;
                    KBGroup0Blue6 = AnLEDPreset.LEDColors[0,6].B;

                }
                BOOL bCyclic = true;
                if (PatternType == CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_TYPE_SOLO)
                {
                    bCyclic = false;
                }
                // The LED count is passed between the pattern and the direction arguments. The
                // other arguments match the internal Draven call.
                LEDGrouping_PatternForExternalDraven(bCyclic, PatternType, uintNumberOfLeds, (CTHIDRpALibrary.CTLED_PatternDirection)AnLEDPreset.Direction, (CTHIDRpALibrary.CTLED_PatternDirectionFlag)AnLEDPreset.DirectionFlag, AnLEDPreset.Speed);
            }

            // Per-key list: the preset entries first, then a filler entry for each key not named
            // (UNKNOWN pattern, speed 0, opaque black), so every key in range gets exactly one
            // filler or at least one preset entry.
            if (AnLEDPreset.nNumIndividualKeys > 0 && AnLEDPreset.individualKeyInfo != null)
            {
                List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> ledindex = new List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex>();
                List<CTHIDRpALibrary.CTLED_Pattern> ledpattern = new List<CTHIDRpALibrary.CTLED_Pattern>();
                List<uint> ledspeed = new List<uint>();
                List<Color> ledcolor = new List<Color>();

                int nKeyNumber = nNumTotalKeyboardKeys;
                int nWantToSetKeyNumber = AnLEDPreset.individualKeyInfo.Length;
                bool[] flagArray = new bool[nKeyNumber];
                for (int i = 0; i < nKeyNumber; i++)
                {
                    flagArray[i] = false;
                }

                for (int i = 0; i < nWantToSetKeyNumber; i++)
                {
                    uint ledid = AnLEDPreset.individualKeyInfo[i].ButtonID;
                    // An out-of-range ButtonID is appended without marking a slot, and a repeated
                    // ID is appended each time.
                    if (ledid < nKeyNumber)
                    {
                        flagArray[ledid] = true;
                    }
                    CTHIDRpALibrary.CTLED_Pattern ledpat = (CTHIDRpALibrary.CTLED_Pattern)AnLEDPreset.individualKeyInfo[i].Pattern;
                    uint ledspd = AnLEDPreset.individualKeyInfo[i].Speed;
                    Color lc = new Color();
                    lc.A = AnLEDPreset.individualKeyInfo[i].LEDColors[0,0].A;
                    lc.R = AnLEDPreset.individualKeyInfo[i].LEDColors[0,0].R;
                    lc.G = AnLEDPreset.individualKeyInfo[i].LEDColors[0,0].G;
                    lc.B = AnLEDPreset.individualKeyInfo[i].LEDColors[0,0].B;

                    ledindex.Add((CTHIDRpALibrary.CTKEYBOARD_LEDIndex)ledid);
                    ledpattern.Add(ledpat);
                    ledspeed.Add(ledspd);
                    ledcolor.Add(lc);
                }
                Color c = new Color();
                c.A = 255;
                c.R = 0;
                c.G = 0;
                c.B = 0;
                for (int i = 0; i < nKeyNumber; i++)
                {
                    if (flagArray[i] == true)
                    {
                        Util.PrintDebug("Not follow global - " + i.ToString());
                    }
                    else
                    {
                        Util.PrintDebug("Follow global - " + i.ToString());
                        ledindex.Add((CTHIDRpALibrary.CTKEYBOARD_LEDIndex)i);

                        ledpattern.Add(CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_TYPE_UNKNOWN);
                        ledspeed.Add(0);
                        ledcolor.Add(c);
                    }
                }
                
                // Per-key push under APPLYCACHE if the preset is off, else APPLYALWAYS.
                if (ledindex.Count > 0)
                {
                    if (AnLEDPreset.OnOff == false)
                    {
                        dwFlagForApplySettings = CTHIDRpALibrary.CTAPPLYSETTINGS_NLWFlags.CTAPPLYSETTINGS_APPLYCACHE;
                    }
                    else
                    {
                        dwFlagForApplySettings = CTHIDRpALibrary.CTAPPLYSETTINGS_NLWFlags.CTAPPLYSETTINGS_APPLYALWAYS;
                    }
                    LED_SetIndividualKeyForKeyboard(ledindex, ledpattern, null, null, ledspeed, ledcolor, 1);
                }
            }

            // Turns the lights off last, under APPLYALWAYS.
            if (AnLEDPreset.OnOff == false)
            {
                dwFlagForApplySettings = CTHIDRpALibrary.CTAPPLYSETTINGS_NLWFlags.CTAPPLYSETTINGS_APPLYALWAYS;
                SetKeyboardOnOff(AnLEDPreset.OnOff);
            }
            // Returns the shared flags to their idle values. This reset is skipped if an earlier
            // step threw.
            bSetProfileID = false;
            dwFlagForApplySettings = CTHIDRpALibrary.CTAPPLYSETTINGS_NLWFlags.CTAPPLYSETTINGS_APPLYAPPENDING;
        }

        /// <summary>
        /// Forwards an active-slot notification to every delegate registered through
        /// SetCBFnLEDActiveSlotMode. Nothing is called when none are registered.
        /// </summary>
        private void HandleDeviceControlStatusLEDActiveSlotModeNotifyCallback(CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetTalrerioLedActiveSlot AData)
        {
            Util.PrintDebug("Callback Set LED Active Slot Control: " + AData.dwState.ToString());
            if (CBLEDActiveSlot != null)
            {
                // Convert.ToInt32 throws OverflowException for a state above Int32.MaxValue, and
                // then no delegate is called.
                CBLEDActiveSlot(Convert.ToInt32(AData.dwState));
            }
        }

        /// <summary>
        /// Register a callback function to receive the notification of Audio Prompt Control.
        /// </summary>
        /// <param name="ACBFn">A pointer to a function for Audio Prompt callback.</param>
        public void SetCBFnAudioPrompt(PFNCBAudioPromptCtrl ACBFn)
        {
            // Adds to the multicast delegate, so registering the same function twice makes it run
            // twice per notification. This method offers no way to remove it.
            CBAudioPromptCtrl += ACBFn;

        }

        //Auto Sleep Control
        public void SetCBFnAutoSleepMode(PFNCBAutoSleepMode ACBFn)
        {
            // Adds to the auto-sleep delegate chain. Repeated registration adds repeated calls.
            CBAutoSleepMode += ACBFn;
        }

        /// <summary>
        /// Passes the speaker output-target bitmask to every registered output-target delegate,
        /// unchanged. The null check skips the call when nothing is registered.
        /// </summary>
        private void HandleDeviceControlStatusOutputTargetStatusNotifyCallback(CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetActiveSpeakersOutputTarget AData)
        {
            Util.PrintDebug("Callback Output Target: " + AData.dwSpeakersOutputTargetBitwiseMask.ToString());
            if (CBOutputTargetCtrl != null)
            {
                CBOutputTargetCtrl(AData.dwSpeakersOutputTargetBitwiseMask);
            }
        }

        /// <summary>
        /// Register a callback function to receive the notification of Output Target Status
        /// </summary>
        /// <param name="ACBFn">A pointer to a function for Output Target callback.</param>
        public void SetCBFnOutputTargetStatus(PFNCBOutputTargetCtrl ACBFn)
        {
            // Multicast add: each registration adds another call, duplicates included.
            CBOutputTargetCtrl += ACBFn;
        }

        /// <summary>
        /// Register a callback function to receive the notification of LED ON/OFF changed
        /// </summary>
        /// <param name="led">A pointer to a function for LED ON/OFF mode callback.</param>
        public void SetCBFnLEDONOFMode(PFNLEDONOFMode led)
        {
            // Adds to the LED on/off chain. SetCBFnLEDONOFMode_UnRegister undoes one registration.
            CBLEDonoff += led;
        }

        /// <summary>
        /// Removes one registration of this delegate, the last one added. Removing a delegate that
        /// was never added leaves the chain unchanged.
        /// </summary>
        public void SetCBFnLEDONOFMode_UnRegister(PFNLEDONOFMode led)
        {
            CBLEDonoff -= led;
        }


        /// <summary>
        /// Adds to the delegates that the active-slot notification handler calls.
        /// </summary>
        public void SetCBFnLEDActiveSlotMode(PFNLEDActiveSlotMode ledASlot)
        {
            CBLEDActiveSlot += ledASlot;
        }

        /// <summary>
        /// Removes the last matching active-slot registration. If it was the only one, the chain
        /// becomes null and the handler skips the call.
        /// </summary>
        public void SetCBFnLEDActiveSlotMode_UnRegister(PFNLEDActiveSlotMode ledASlot)
        {
            CBLEDActiveSlot -= ledASlot;
        }

        /// <summary>
        /// Event handler for Device Control Status LED Active Pattern notification.
        /// </summary>
        /// <param name="AData">The struct that contains the result of Device Control Status LED Active Pattern notification</param> 
        private void HandleDeviceControlStatusLEDActivePatternModeNotifyCallback(CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetTalrerioLedPattern AData)
        {
            // Forwards the notified pattern value, converted to int, to every registered
            // active-pattern delegate. Convert.ToInt32 throws if the value does not fit in an int.
            Util.PrintDebug("Callback Set LED Active Pattern Control: " + AData.patternLed_.ToString());
            if (CBLEDActivePattern != null)
            {
                CBLEDActivePattern(Convert.ToInt32(AData.patternLed_));
            }
        }

        /// <summary>
        /// Register a callback function to receive the notification of LED Active Pattern Status.
        /// </summary>
        /// <param name="ledAPattern">A pointer to a function for LED Active Pattern callback.</param>
        public void SetCBFnLEDActivePatternMode(PFNLEDActivePatternMode ledAPattern)
        {
            // Multicast add with no matching remove here, so a registered delegate stays
            // subscribed for the life of this object.
            CBLEDActivePattern += ledAPattern;
        }
    }
}
