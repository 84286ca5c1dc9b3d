/*
 * Reads LED lighting settings from a HID device through the native HIDCtrl library and turns them
 * into an LEDPresetInfo, into the KBGroup0 colour fields, or into per-key callbacks. Each reader
 * copies a settings structure into unmanaged memory, initialises the colour structure that starts
 * 76 bytes into that block, sends Msg_GetLedV2Settings, copies the reply back and walks groups,
 * LEDs and colour layers with the Retrieve calls. The colour structure must be initialised before
 * the request and released before the block is freed. Slot choice reads shared class state
 * (nDeviceCategory, activeKBPattern, bKeyboardOnOffAvailable), and the per-key reader reports
 * through CBKeyboardPerKeyInfo.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Windows;
using ZalnoBex.UI.Framework.Utils.Lighting;

namespace Talrerio.SBConnect2.AE9.Library
{
    public partial class HIDControl
    {
        #region Keyboard LED
        //This is the one interacting with HID Module
        //Used to call the HID Module control, all parameters are passed ready to send to HID Module

        public bool GetGlobalLEDColorForKeyboard(bool bGlobal, ref LEDPresetInfo AnLEDPreset)
        {
            // Reads the device's global or per-profile LED preset into AnLEDPreset in two
            // requests: the first learns the active global pattern, the second asks again with
            // that pattern selected and reads direction, speed and colours. Starts as E_FAIL, so
            // the method reports failure unless a native call later sets S_OK.
            UInt32 result = HRes.E_FAIL;
            // Passed as the last argument of every native call in this method; it is never
            // changed.
            UInt32 reserved = 0;

            //Definition of uniquekeyboard
            CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings LedSetting = new CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings();

            //Inner Param
            InitGetSetLedV2Settings(ref LedSetting);
            // The only field set on top of InitGetSetLedV2Settings for the first request; it
            // chooses whether global settings are asked for.
            LedSetting.fGlobal = bGlobal;

            //Cast from C++ structure to C#
            IntPtr LedSettingsPtr = Marshal.AllocHGlobal(Marshal.SizeOf(LedSetting));
            // The native library works on the unmanaged copy, so any field change made after this
            // line is not seen by the device until the structure is copied again.
            Marshal.StructureToPtr(LedSetting, LedSettingsPtr, false);

            // The colour structure is set up in place inside the block, so it has to be
            // initialised before GetGeneralControlParam writes into it. The status returned here
            // is overwritten by the request that follows and is never checked.
            result = HIDCtrl.InitialiseLedV2ColourStructure(LedSettingsPtr + 76, reserved);

            try
            {
                // The first request fills the unmanaged block; only activeGlobalLedPattern is
                // taken from this reply.
                result = HIDCtrl.GetGeneralControlParam(CTHIDRpALibrary.GETGENERALCONTROL_Msg.Msg_GetLedV2Settings, LedSettingsPtr, reserved);
            }
            catch (System.Exception ex)
            {
                Util.PrintDebug(ex.Message);

                return (false);
            }

            // On failure the colour structure set up above is released before returning. On
            // success it is released before the second block replaces this one.
            if (result != HRes.S_OK)
            {
                //release the ColourStructure
                HIDCtrl.ReleaseLedV2ColourStructure(LedSettingsPtr + 76, reserved);
                // The colour structure is released before the block is freed, because it lives
                // inside that block.
                Marshal.FreeHGlobal(LedSettingsPtr);
                return (false);
            }
            else
            {


                LedSetting = new CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings();
                // Copies the first reply back into managed memory so that its active pattern can
                // be read and the structure reused for the second request.
                LedSetting = (CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(LedSettingsPtr, typeof(CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings));

                // The preset's pattern comes from this first reply, not from the second one.
                AnLEDPreset.Pattern = (UInt32)LedSetting.activeGlobalLedPattern;

                //Inner Param
                LedSetting.fIgnoreProfileID = true;
                // These flags make the second request carry the pattern, its timing, direction,
                // direction flag and colours, and skip the profile ID. The master LED state is
                // left out whenever the class flag bKeyboardOnOffAvailable is false.
                LedSetting.fGlobal = bGlobal;
                LedSetting.fIgnoreMasterLedState = !bKeyboardOnOffAvailable;
                LedSetting.fIgnorePattern = false;
                LedSetting.fIgnorePeriodicTime = false;
                LedSetting.fIgnorePatternDirection = false;
                LedSetting.fIgnorePatternDirectionFlag = false;
                LedSetting.fIgnoreColour = false;

                // Asks for the settings of the pattern that the first reply reported as active.
                LedSetting.patternLed = LedSetting.activeGlobalLedPattern;

                // The old block and its colour structure are freed before a fresh block is made
                // from the edited managed copy, so only one block is held at a time.
                HIDCtrl.ReleaseLedV2ColourStructure(LedSettingsPtr + 76, reserved);
                Marshal.FreeHGlobal(LedSettingsPtr);
                LedSettingsPtr = Marshal.AllocHGlobal(Marshal.SizeOf(LedSetting));
                // Writes the edited flags and patternLed into the new block; without this copy the
                // second request would carry no data.
                Marshal.StructureToPtr(LedSetting, LedSettingsPtr, false);

                // A fresh block holds no colour structure, so it is initialised again before the
                // second request, just as for the first.
                result = HIDCtrl.InitialiseLedV2ColourStructure(LedSettingsPtr + 76, reserved);

                try
                {
                    // The reply to this second request is the source of direction, speed and every
                    // colour stored below.
                    result = HIDCtrl.GetGeneralControlParam(CTHIDRpALibrary.GETGENERALCONTROL_Msg.Msg_GetLedV2Settings, LedSettingsPtr, reserved);

                    if (result == HRes.S_OK)
                    {
                        // A failed second request leaves the preset with only its Pattern set and
                        // skips to the finally block.
                        LedSetting = (CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(LedSettingsPtr, typeof(CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings));

                        // Each enum is cast through Int32 before UInt32, so its numeric value is
                        // stored as an unsigned number.
                        AnLEDPreset.Direction = (UInt32)(Int32)LedSetting.directionLed;
                        AnLEDPreset.DirectionFlag = (UInt32)(Int32)LedSetting.flagLedPatternDirection;
                        // Speed is taken in cycles per minute; the per-key reader further down
                        // passes milliseconds instead.
                        AnLEDPreset.Speed = LedSetting.dwPeriodicTimeInCyclesPerMinute;

                        //The number of LED groups
                        UInt32 nNumLEDGroup = 0;

                        // If the device reports zero groups, the loop below does not run and no
                        // colour is written to the preset.
                        result = HIDCtrl.RetrieveNumLedV2GroupsFromColourStructure(LedSettingsPtr + 76, ref nNumLEDGroup, reserved);

                        for (UInt32 lgcount = 0; lgcount < nNumLEDGroup; lgcount++)
                        {
                            //Retrieve the LED pattern corresponding to a specific LED Group
                            CTHIDRpALibrary.CTLED_Pattern nGroupPattern = CTHIDRpALibrary.CTLED_Pattern.Max;

                            // The group's pattern and LED count are read here but are not used
                            // when colours are stored below.
                            result = HIDCtrl.RetrieveLedV2PatternOfGroupFromColourStructure(LedSettingsPtr + 76, lgcount, ref nGroupPattern, reserved);

                            //The number of LEDs in a group
                            UInt32 nNumLED = 0;

                            result = HIDCtrl.RetrieveNumLedV2InGroupFromColourStructure(LedSettingsPtr + 76, lgcount, ref nNumLED, reserved);

                            //The number of colour layers from a given LED group
                            UInt32 nNumLayers = 0;
                            // The layer count is read per group, so each group can have a
                            // different number of layers.
                            result = HIDCtrl.RetrieveNumLedV2ColourLayersFromColourStructure(LedSettingsPtr + 76, lgcount, ref nNumLayers, reserved);

                            for (UInt32 ccount = 0; ccount < nNumLayers; ccount++)
                            {
                                CTHIDRpALibrary.CTColour colourLayerHid = new CTHIDRpALibrary.CTColour();
                                // Each colour layer gets its own small unmanaged buffer for the
                                // native call to fill.
                                IntPtr colourLayerHidPtr = Marshal.AllocHGlobal(Marshal.SizeOf(colourLayerHid));
                                Marshal.StructureToPtr(colourLayerHid, colourLayerHidPtr, false);

                                result = HIDCtrl.RetrieveLedV2ColourFromColourStructure(LedSettingsPtr + 76, lgcount, ccount, colourLayerHidPtr, reserved);

                                // The colour is copied out and its buffer freed at once, so no
                                // per-layer memory outlives the iteration.
                                colourLayerHid = (CTHIDRpALibrary.CTColour)Marshal.PtrToStructure(colourLayerHidPtr, typeof(CTHIDRpALibrary.CTColour));
                                Marshal.FreeHGlobal(colourLayerHidPtr);

                                // Save Color
                                if ((nNumLEDGroup == 1) && (nNumLayers == 1))
                                {
                                    // Where the colour goes depends on the shape of the reply. One
                                    // group with one layer goes straight to slot [0,0] with one
                                    // group and one layer. One group with several layers uses the
                                    // layer index as the slot. Several groups with one layer each
                                    // use the group index. Several groups with several layers
                                    // match no branch and store nothing.
                                    AnLEDPreset.ColorGroups = 1;
                                    AnLEDPreset.ColorLayers = 1;

                                    AnLEDPreset.LEDColors[0, 0].A = colourLayerHid.bAlpha;
                                    AnLEDPreset.LEDColors[0, 0].R = colourLayerHid.bRed;
                                    AnLEDPreset.LEDColors[0, 0].G = colourLayerHid.bGreen;
                                    AnLEDPreset.LEDColors[0, 0].B = colourLayerHid.bBlue;
                                }
                                else if ((nNumLEDGroup == 1) && (nNumLayers > 1))
                                {
                                    // Save Color
                                    SaveColor(ccount, colourLayerHid, ref AnLEDPreset);
                                }
                                else if ((nNumLEDGroup > 1) && (nNumLayers == 1))
                                {
                                    // Save Color
                                    SaveColor(lgcount, colourLayerHid, ref AnLEDPreset);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A failed second request is logged only; result stays non-S_OK, so the
                        // method returns false after the finally block.
                        Util.PrintDebug("GETGENERALCONTROL_Msg_GetLedV2Settings FAILED.");
                    }
                }
                catch (System.Exception ex)
                {
                    Util.PrintDebug(ex.Message);
                    return (false);
                }
                finally
                {
                    //release the ColourStructure
                    HIDCtrl.ReleaseLedV2ColourStructure(LedSettingsPtr + 76, reserved);
                    // Runs on success, on failure and when the catch returns false, so the second
                    // block and its colour structure are freed on all three paths.
                    Marshal.FreeHGlobal(LedSettingsPtr);
                }
            }

            // result holds the status of the last native call made, which is often a colour
            // retrieval from the loops rather than the settings request itself.
            if (result == HRes.S_OK)
            {

                return (true);
            }
            else
            {

                return (false);
            }
        }

        /// <summary>
        /// Follows the same two-request sequence as GetGlobalLEDColorForKeyboard. The difference is
        /// that multi-slot colours are placed with SaveColor_DravenExternalLEDPreset, which scales
        /// the index by TotalNumberOfLEDs.
        /// </summary>
        public bool GetGlobalLEDColorForExternalDraven(bool bGlobal, UInt32 TotalNumberOfLEDs, ref LEDPresetInfo AnLEDPreset)
        {
            UInt32 result = HRes.E_FAIL;
            // Holds the total LED count, which reaches only SaveColor_DravenExternalLEDPreset; it
            // is not sent to the native library.
            UInt32 reserved = TotalNumberOfLEDs;

            //Definition of uniquekeyboard

            //added for reset LED
            UInt32 ResetReserved = 0;

            // ResetReserved, always 0, is what every native call in this method receives in place
            // of reserved.
            CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings LedSetting = new CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings();

            //Inner Param
            InitGetSetLedV2Settings(ref LedSetting);
            LedSetting.fGlobal = bGlobal;

            //Cast from C++ structure to C#
            IntPtr LedSettingsPtr = Marshal.AllocHGlobal(Marshal.SizeOf(LedSetting));
            Marshal.StructureToPtr(LedSetting, LedSettingsPtr, false);

            // The colour structure is initialised inside the block before the first request, as in
            // the keyboard reader.
            result = HIDCtrl.InitialiseLedV2ColourStructure(LedSettingsPtr + 76, ResetReserved);

            try
            {
                result = HIDCtrl.GetGeneralControlParam(CTHIDRpALibrary.GETGENERALCONTROL_Msg.Msg_GetLedV2Settings, LedSettingsPtr, ResetReserved);
            }
            catch (System.Exception ex)
            {
                Util.PrintDebug(ex.Message);

                return (false);
            }

            // On failure the colour structure is released and the block freed before returning
            // false.
            if (result != HRes.S_OK)
            {
                //release the ColourStructure
                HIDCtrl.ReleaseLedV2ColourStructure(LedSettingsPtr + 76, ResetReserved);
                Marshal.FreeHGlobal(LedSettingsPtr);
                return (false);
            }
            else
            {


                LedSetting = new CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings();
                LedSetting = (CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(LedSettingsPtr, typeof(CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings));

                // As in the keyboard reader, the pattern is the active global pattern from the
                // first reply.
                AnLEDPreset.Pattern = (UInt32)LedSetting.activeGlobalLedPattern;

                //Inner Param
                LedSetting.fIgnoreProfileID = true;
                LedSetting.fGlobal = bGlobal;
                // The master LED state is excluded when bKeyboardOnOffAvailable is false, just as
                // for the keyboard.
                LedSetting.fIgnoreMasterLedState = !bKeyboardOnOffAvailable;
                LedSetting.fIgnorePattern = false;
                LedSetting.fIgnorePeriodicTime = false;
                LedSetting.fIgnorePatternDirection = false;
                LedSetting.fIgnorePatternDirectionFlag = false;
                LedSetting.fIgnoreColour = false;

                LedSetting.patternLed = LedSetting.activeGlobalLedPattern;

                // Frees the first block before building the second request from the edited
                // structure.
                HIDCtrl.ReleaseLedV2ColourStructure(LedSettingsPtr + 76, ResetReserved);
                Marshal.FreeHGlobal(LedSettingsPtr);
                LedSettingsPtr = Marshal.AllocHGlobal(Marshal.SizeOf(LedSetting));
                Marshal.StructureToPtr(LedSetting, LedSettingsPtr, false);

                // Re-initialises the colour structure in the new block before the second request.
                result = HIDCtrl.InitialiseLedV2ColourStructure(LedSettingsPtr + 76, ResetReserved);

                try
                {
                    result = HIDCtrl.GetGeneralControlParam(CTHIDRpALibrary.GETGENERALCONTROL_Msg.Msg_GetLedV2Settings, LedSettingsPtr, ResetReserved);

                    if (result == HRes.S_OK)
                    {
                        // Direction, direction flag and speed are taken from the second reply.
                        LedSetting = (CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(LedSettingsPtr, typeof(CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings));

                        AnLEDPreset.Direction = (UInt32)(Int32)LedSetting.directionLed;
                        AnLEDPreset.DirectionFlag = (UInt32)(Int32)LedSetting.flagLedPatternDirection;
                        AnLEDPreset.Speed = LedSetting.dwPeriodicTimeInCyclesPerMinute;

                        //the number of LED groups
                        UInt32 nNumLEDGroup = 0;

                        // The returned group count drives the loop that follows; zero groups
                        // leaves the preset's colours as they were.
                        result = HIDCtrl.RetrieveNumLedV2GroupsFromColourStructure(LedSettingsPtr + 76, ref nNumLEDGroup, ResetReserved);

                        for (UInt32 lgcount = 0; lgcount < nNumLEDGroup; lgcount++)
                        {
                            //Retrieve the LED pattern corresponding to a specific LED Group
                            CTHIDRpALibrary.CTLED_Pattern nGroupPattern = CTHIDRpALibrary.CTLED_Pattern.Max;

                            result = HIDCtrl.RetrieveLedV2PatternOfGroupFromColourStructure(LedSettingsPtr + 76, lgcount, ref nGroupPattern, ResetReserved);

                            //the number of LEDs in a group
                            UInt32 nNumLED = 0;

                            result = HIDCtrl.RetrieveNumLedV2InGroupFromColourStructure(LedSettingsPtr + 76, lgcount, ref nNumLED, ResetReserved);

                            //the number of colour layers from a given LED group
                            UInt32 nNumLayers = 0;
                            result = HIDCtrl.RetrieveNumLedV2ColourLayersFromColourStructure(LedSettingsPtr + 76, lgcount, ref nNumLayers, ResetReserved);

                            //All given the same count value, but have to loop individually
                            for (UInt32 ccount = 0; ccount < nNumLayers; ccount++)
                            {
                                // A per-layer buffer is filled by the native call, copied back and
                                // freed within the same iteration.
                                CTHIDRpALibrary.CTColour colourLayerHid = new CTHIDRpALibrary.CTColour();
                                IntPtr colourLayerHidPtr = Marshal.AllocHGlobal(Marshal.SizeOf(colourLayerHid));
                                Marshal.StructureToPtr(colourLayerHid, colourLayerHidPtr, false);

                                result = HIDCtrl.RetrieveLedV2ColourFromColourStructure(LedSettingsPtr + 76, lgcount, ccount, colourLayerHidPtr, ResetReserved);

                                colourLayerHid = (CTHIDRpALibrary.CTColour)Marshal.PtrToStructure(colourLayerHidPtr, typeof(CTHIDRpALibrary.CTColour));
                                Marshal.FreeHGlobal(colourLayerHidPtr);

                                // Save Color
                                if ((nNumLEDGroup == 1) && (nNumLayers == 1))
                                {
                                    // The single-group, single-layer case is stored directly at
                                    // [0,0] and does not need the LED total.
                                    AnLEDPreset.ColorGroups = 1;
                                    AnLEDPreset.ColorLayers = 1;

                                    AnLEDPreset.LEDColors[0, 0].A = colourLayerHid.bAlpha;
                                    AnLEDPreset.LEDColors[0, 0].R = colourLayerHid.bRed;
                                    AnLEDPreset.LEDColors[0, 0].G = colourLayerHid.bGreen;
                                    AnLEDPreset.LEDColors[0, 0].B = colourLayerHid.bBlue;
                                }
                                else if ((nNumLEDGroup == 1) && (nNumLayers > 1))
                                {
                                    // Save Color
                                    SaveColor_DravenExternalLEDPreset(reserved, ccount, colourLayerHid, ref AnLEDPreset);
                                }
                                else if ((nNumLEDGroup > 1) && (nNumLayers == 1))
                                {
                                    // Save Color
                                    SaveColor_DravenExternalLEDPreset(reserved, lgcount, colourLayerHid, ref AnLEDPreset);
                                }
                            }
                        }
                    }
                    else
                    {
                        Util.PrintDebug("GETGENERALCONTROL_Msg_GetLedV2Settings FAILED.");
                    }
                }
                catch (System.Exception ex)
                {
                    Util.PrintDebug(ex.Message);
                    return (false);
                }
                finally
                {
                    //release the ColourStructure
                    HIDCtrl.ReleaseLedV2ColourStructure(LedSettingsPtr + 76, ResetReserved);
                    // Frees the second block and its colour structure whichever way the try block
                    // ends.
                    Marshal.FreeHGlobal(LedSettingsPtr);
                }
            }

            // The result reflects the last native call, as in the keyboard reader.
            if (result == HRes.S_OK)
            {

                return (true);
            }
            else
            {

                return (false);
            }
        }

        /// <summary>
        /// Reads only the periodic time for a pattern the caller names, in a single request without
        /// a colour structure. nTimingForPattern is changed only for Disco and ColorStream; for any
        /// other pattern it keeps the caller's value even when the method returns true.
        /// </summary>
        public bool GetGlobalLEDTimeByPatternForKeyboard(bool bGlobal, CTHIDRpALibrary.CTLED_Pattern APattern, ref uint nTimingForPattern)
        {
            UInt32 result = HRes.E_FAIL;
            UInt32 reserved = 0;

            //Definition of uniquekeyboard
            CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings LedSetting = new CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings();

            //Inner Param
            InitGetSetLedV2Settings(ref LedSetting);
            // Only the pattern and periodic-time flags are cleared on top of
            // InitGetSetLedV2Settings, so the request asks for timing of APattern.
            LedSetting.fGlobal = bGlobal;
            LedSetting.fIgnorePattern = false;
            LedSetting.fIgnorePeriodicTime = false;

            LedSetting.patternLed = APattern;

            //Cast from C++ structure to C#
            IntPtr LedSettingsPtr = Marshal.AllocHGlobal(Marshal.SizeOf(LedSetting));
            Marshal.StructureToPtr(LedSetting, LedSettingsPtr, false);

            try
            {
                // No colour structure is initialised or released here, so the finally block only
                // frees the block.
                result = HIDCtrl.GetGeneralControlParam(CTHIDRpALibrary.GETGENERALCONTROL_Msg.Msg_GetLedV2Settings, LedSettingsPtr, reserved);

                if (result == HRes.S_OK)
                {
                    // The reply is copied back only on S_OK; a failed request leaves
                    // nTimingForPattern untouched.
                    LedSetting = (CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(LedSettingsPtr, typeof(CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings));

                    if (APattern == CTHIDRpALibrary.CTLED_Pattern.Disco)  //Default setting for pattern is 0x05
                    {
                        nTimingForPattern = LedSetting.dwPeriodicTimeInCyclesPerMinute;
                    }
                    else if (APattern == CTHIDRpALibrary.CTLED_Pattern.ColorStream)
                    {
                        nTimingForPattern = LedSetting.dwPeriodicTimeInCyclesPerMinute;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return (false);
            }
            finally
            {
                Marshal.FreeHGlobal(LedSettingsPtr);
            }

            // Returns true only if the single request returned S_OK.
            if (result == HRes.S_OK)
            {

                return (true);
            }
            else
            {

                return (false);
            }
        }

        /// <summary>
        /// Writes one colour into one of the eight KBGroup0 colour sets on the class instead of
        /// into a preset. The slot is derived from nColorGroup and depends on the device category,
        /// the class's activeKBPattern and the given LED total.
        /// </summary>
        private void SaveColor_DravenExternal(UInt32 nTotalNumLeds, UInt32 nColorGroup, CTHIDRpALibrary.CTColour colourLayerHid)
        {
            uint c = nColorGroup;

            // Slot mapping applies only for StaticBreath, Disco and ColorStream; for other
            // patterns c stays nColorGroup, and any value above 7 is dropped by the final switch.
            if (nDeviceCategory == DeviceCategory.Mouse)
            {
                //Mouse will only have 12 Color Group
                if (activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.StaticBreath || activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.Disco ||
                    activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.ColorStream)
                {
                    // Folds twelve mouse groups into eight slots; pairs share a slot, so the later
                    // group overwrites the earlier one. For example, groups 9 and 10 both map to
                    // slot 0, and group 11 maps to slot 7.
                    switch (nColorGroup)
                    {
                        case 0:
                        case 1:
                            c = 6;//[GI] KBGroup0Red6
                            break;

                        case 2:
                        case 3:
                            c = 5;//[NMC] KBGroup0Red5
                            break;

                        case 4:
                            c = 4;//[NMC] KBGroup0Red4
                            break;

                        case 5:
                            c = 3;//[NMC] KBGroup0Red3
                            break;

                        case 6:
                            c = 2;//[EM] KBGroup0Red2
                            break;

                        case 7:
                        case 8:
                            c = 1;//[WM] KBGroup0Red1
                            break;

                        case 9:
                        case 10:
                            c = 0;//[BM] KBGroup0Red0
                            break;

                        case 11:
                            c = 7;//[RM] KBGroup0Red7
                            break;
                        // Group 12 or higher keeps its own index and is then ignored by the final
                        // switch.
                        default:
                            break;
                    }
                }
            }
            else
            {
                // Non-mouse devices scale by the LED total instead of using a table.
                if (activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.StaticBreath || activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.Disco ||
                    activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.ColorStream)
                {
                    UInt32 nLedCount = (nTotalNumLeds); //16=>2, 15=>2, 11=>1, 10=>1, 9=>1 
                    UInt32 nColourLayerCount = (7);
                    UInt32 nLedsPerLayer = nLedCount / nColourLayerCount;
                    // Worked example: with 16 LEDs, nLedsPerLayer is 16 / 7 = 2, so group 13 goes
                    // to slot 6. With 10 LEDs it is 1, so slot equals group.
                    c = nColorGroup / nLedsPerLayer;
                }
            }

            // Slots 0 to 7 each own one alpha, red, green and blue field set; the default branch
            // discards anything else.
            switch (c)
            {
                case 0:
                    KBGroup0Alpha0 = colourLayerHid.bAlpha;
                    KBGroup0Red0 = colourLayerHid.bRed;
                    KBGroup0Green0 = colourLayerHid.bGreen;
                    KBGroup0Blue0 = colourLayerHid.bBlue;
                    break;
                case 1:
                    KBGroup0Alpha1 = colourLayerHid.bAlpha;
                    KBGroup0Red1 = colourLayerHid.bRed;
                    KBGroup0Green1 = colourLayerHid.bGreen;
                    KBGroup0Blue1 = colourLayerHid.bBlue;
                    break;
                case 2:
                    KBGroup0Alpha2 = colourLayerHid.bAlpha;
                    KBGroup0Red2 = colourLayerHid.bRed;
                    KBGroup0Green2 = colourLayerHid.bGreen;
                    KBGroup0Blue2 = colourLayerHid.bBlue;
                    break;
                case 3:
                    KBGroup0Alpha3 = colourLayerHid.bAlpha;
                    KBGroup0Red3 = colourLayerHid.bRed;
                    KBGroup0Green3 = colourLayerHid.bGreen;
                    KBGroup0Blue3 = colourLayerHid.bBlue;
                    break;
                case 4:
                    KBGroup0Alpha4 = colourLayerHid.bAlpha;
                    KBGroup0Red4 = colourLayerHid.bRed;
                    KBGroup0Green4 = colourLayerHid.bGreen;
                    KBGroup0Blue4 = colourLayerHid.bBlue;
                    break;
                case 5:
                    KBGroup0Alpha5 = colourLayerHid.bAlpha;
                    KBGroup0Red5 = colourLayerHid.bRed;
                    KBGroup0Green5 = colourLayerHid.bGreen;
                    KBGroup0Blue5 = colourLayerHid.bBlue;
                    break;
                case 6:
                    KBGroup0Alpha6 = colourLayerHid.bAlpha;
                    KBGroup0Red6 = colourLayerHid.bRed;
                    KBGroup0Green6 = colourLayerHid.bGreen;
                    KBGroup0Blue6 = colourLayerHid.bBlue;
                    break;
                case 7:
                    KBGroup0Alpha7 = colourLayerHid.bAlpha;
                    KBGroup0Red7 = colourLayerHid.bRed;
                    KBGroup0Green7 = colourLayerHid.bGreen;
                    KBGroup0Blue7 = colourLayerHid.bBlue;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Same as SaveColor_DravenExternal but with the non-mouse LED total fixed at 10. Because
        /// 10 / 7 is 1, the non-mouse mapping leaves the slot equal to nColorGroup.
        /// </summary>
        private void SaveColor(UInt32 nColorGroup, CTHIDRpALibrary.CTColour colourLayerHid)
        {
            UInt32 c = nColorGroup;

            if (nDeviceCategory == DeviceCategory.Mouse)
            {
                //Mouse will only have 12 Color Group
                if (activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.StaticBreath || activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.Disco ||
                    activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.ColorStream)
                {
                    switch (nColorGroup)
                    {
                        case 0:
                        case 1:
                            c = 6;//[GI] KBGroup0Red6
                            break;

                        case 2:
                        case 3:
                            c = 5;//[NMC] KBGroup0Red5
                            break;

                        case 4:
                            c = 4;//[NMC] KBGroup0Red4
                            break;

                        case 5:
                            c = 3;//[NMC] KBGroup0Red3
                            break;

                        case 6:
                            c = 2;//[EM] KBGroup0Red2
                            break;

                        case 7:
                        case 8:
                            c = 1;//[WM] KBGroup0Red1
                            break;

                        case 9:
                        case 10:
                            c = 0;//[BM] KBGroup0Red0
                            break;

                        case 11:
                            c = 7;//[RM] KBGroup0Red7
                            break;
                        default:
                            break;
                    }
                }
            }
            else
            {
                if (activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.StaticBreath || activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.Disco ||
                    activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.ColorStream)
                {
                    // The fixed 10 gives nLedsPerLayer 1, so groups 0 to 7 fill slots 0 to 7 and
                    // higher groups are dropped.
                    Int32 nLedCount = (10); //16=>2, 15=>2, 11=>1, 10=>1, 9=>1 
                    UInt32 nColourLayerCount = (7);
                    UInt32 nLedsPerLayer = (UInt32)nLedCount / nColourLayerCount;
                    // Worked example: group 5 gives 5 / 1 = 5, so KBGroup0 set 5 is written.
                    c = nColorGroup / nLedsPerLayer;
                }
            }

            // The same eight-way write as in SaveColor_DravenExternal.
            switch (c)
            {
                case 0:
                    KBGroup0Alpha0 = colourLayerHid.bAlpha;
                    KBGroup0Red0 = colourLayerHid.bRed;
                    KBGroup0Green0 = colourLayerHid.bGreen;
                    KBGroup0Blue0 = colourLayerHid.bBlue;
                    break;
                case 1:
                    KBGroup0Alpha1 = colourLayerHid.bAlpha;
                    KBGroup0Red1 = colourLayerHid.bRed;
                    KBGroup0Green1 = colourLayerHid.bGreen;
                    KBGroup0Blue1 = colourLayerHid.bBlue;
                    break;
                case 2:
                    KBGroup0Alpha2 = colourLayerHid.bAlpha;
                    KBGroup0Red2 = colourLayerHid.bRed;
                    KBGroup0Green2 = colourLayerHid.bGreen;
                    KBGroup0Blue2 = colourLayerHid.bBlue;
                    break;
                case 3:
                    KBGroup0Alpha3 = colourLayerHid.bAlpha;
                    KBGroup0Red3 = colourLayerHid.bRed;
                    KBGroup0Green3 = colourLayerHid.bGreen;
                    KBGroup0Blue3 = colourLayerHid.bBlue;
                    break;
                case 4:
                    KBGroup0Alpha4 = colourLayerHid.bAlpha;
                    KBGroup0Red4 = colourLayerHid.bRed;
                    KBGroup0Green4 = colourLayerHid.bGreen;
                    KBGroup0Blue4 = colourLayerHid.bBlue;
                    break;
                case 5:
                    KBGroup0Alpha5 = colourLayerHid.bAlpha;
                    KBGroup0Red5 = colourLayerHid.bRed;
                    KBGroup0Green5 = colourLayerHid.bGreen;
                    KBGroup0Blue5 = colourLayerHid.bBlue;
                    break;
                case 6:
                    KBGroup0Alpha6 = colourLayerHid.bAlpha;
                    KBGroup0Red6 = colourLayerHid.bRed;
                    KBGroup0Green6 = colourLayerHid.bGreen;
                    KBGroup0Blue6 = colourLayerHid.bBlue;
                    break;
                case 7:
                    KBGroup0Alpha7 = colourLayerHid.bAlpha;
                    KBGroup0Red7 = colourLayerHid.bRed;
                    KBGroup0Green7 = colourLayerHid.bGreen;
                    KBGroup0Blue7 = colourLayerHid.bBlue;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Stores one colour in row 0 of the preset's LEDColors. It is called by the keyboard
        /// reader with either a layer index or a group index as nColorGroup.
        /// </summary>
        private void SaveColor(UInt32 nColorGroup, CTHIDRpALibrary.CTColour colourLayerHid, ref LEDPresetInfo AnLEDPreset)
        {
            // Every call marks the preset as eight groups of one layer, whatever slot is written.
            AnLEDPreset.ColorGroups = 8;
            AnLEDPreset.ColorLayers = 1;

            UInt32 c = nColorGroup;

            // Only mice with StaticBreath, Disco or ColorStream remap the index; in every other
            // case the slot is nColorGroup as given.
            if (nDeviceCategory == DeviceCategory.Mouse)
            {
                //Mouse will only have 12 Color Group
                if (activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.StaticBreath || activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.Disco ||
                    activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.ColorStream)
                {
                    switch (nColorGroup)
                    {
                        case 0:
                        case 1:
                            c = 6;//[GI] KBGroup0Red6
                            break;

                        case 2:
                        case 3:
                            c = 5;//[NMC] KBGroup0Red5
                            break;

                        case 4:
                            c = 4;//[NMC] KBGroup0Red4
                            break;

                        case 5:
                            c = 3;//[NMC] KBGroup0Red3
                            break;

                        case 6:
                            c = 2;//[EM] KBGroup0Red2
                            break;

                        case 7:
                        case 8:
                            c = 1;//[WM] KBGroup0Red1
                            break;

                        case 9:
                        case 10:
                            c = 0;//[BM] KBGroup0Red0
                            break;

                        case 11:
                            c = 7;//[RM] KBGroup0Red7
                            break;
                        default:
                            break;
                    }
                }
            }

            // The lower check always holds for an unsigned value; the upper one drops slots 8 and
            // above. For example, a keyboard group 9 writes nothing, while a mouse group 11 in
            // Disco writes slot 7.
            if ((c >= 0) && (c < 8))
            {
                AnLEDPreset.LEDColors[0, (int)c].A = colourLayerHid.bAlpha;
                AnLEDPreset.LEDColors[0, (int)c].R = colourLayerHid.bRed;
                AnLEDPreset.LEDColors[0, (int)c].G = colourLayerHid.bGreen;
                AnLEDPreset.LEDColors[0, (int)c].B = colourLayerHid.bBlue;
            }
        }

        /// <summary>
        /// Stores one colour in row 0 of the preset for an external device whose index is scaled by
        /// its LED total. Unlike SaveColor, it does not look at the device category.
        /// </summary>
        private void SaveColor_DravenExternalLEDPreset(UInt32 nTotalNumLeds, UInt32 nColorGroup, CTHIDRpALibrary.CTColour colourLayerHid, ref LEDPresetInfo AnLEDPreset)
        {
            // The preset is described as eight groups of one layer on every call.
            AnLEDPreset.ColorGroups = 8;
            AnLEDPreset.ColorLayers = 1;

            UInt32 c = nColorGroup;

            // Scaling applies only while activeKBPattern is StaticBreath, Disco or ColorStream.
            if (activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.StaticBreath || activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.Disco ||
                activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.ColorStream)
            {
                UInt32 nLedCount = (nTotalNumLeds); //16=>2, 15=>2, 11=>1, 10=>1, 9=>1 
                UInt32 nColourLayerCount = (7);
                UInt32 nLedsPerLayer = nLedCount / nColourLayerCount;
                // Worked example: with 15 LEDs, 15 / 7 = 2, so index 14 lands in slot 7. With 10
                // LEDs, index 8 or 9 gives slot 8 or 9 and nothing is written.
                c = nColorGroup / nLedsPerLayer;

                if ((c >= 0) && (c < 8))
                {
                    AnLEDPreset.LEDColors[0, (int)c].A = colourLayerHid.bAlpha;
                    AnLEDPreset.LEDColors[0, (int)c].R = colourLayerHid.bRed;
                    AnLEDPreset.LEDColors[0, (int)c].G = colourLayerHid.bGreen;
                    AnLEDPreset.LEDColors[0, (int)c].B = colourLayerHid.bBlue;
                }
            }
            else
            {
                // For other patterns the index is used as the slot unchanged, within slots 0 to 7.
                if ((c >= 0) && (c < 8))
                {
                    AnLEDPreset.LEDColors[0, (int)c].A = colourLayerHid.bAlpha;
                    AnLEDPreset.LEDColors[0, (int)c].R = colourLayerHid.bRed;
                    AnLEDPreset.LEDColors[0, (int)c].G = colourLayerHid.bGreen;
                    AnLEDPreset.LEDColors[0, (int)c].B = colourLayerHid.bBlue;
                }
            }
        }

        /// <summary>
        /// Reads non-global LED settings in one request and reports every colour layer of every LED
        /// through CBKeyboardPerKeyInfo. Nothing is stored on the class or returned apart from the
        /// success flag.
        /// </summary>
        public bool GetAllIndividualLEDColorForKeyboard()
        {
            UInt32 result = HRes.E_FAIL;
            UInt32 reserved = 0;

            //Definition of uniquekeyboard
            CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings LedSetting = new CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings();

            //Inner Param
            InitGetSetLedV2Settings(ref LedSetting);
            // fGlobal is false, so the request asks for per-key rather than global settings.
            LedSetting.fGlobal = false;

            // The master LED state is excluded when bKeyboardOnOffAvailable is false, and colours
            // are requested.
            LedSetting.fIgnoreMasterLedState = !bKeyboardOnOffAvailable;
            LedSetting.fIgnoreColour = false;

            //Cast from C++ structure to C#
            IntPtr LedSettingsPtr = Marshal.AllocHGlobal(Marshal.SizeOf(LedSetting));
            Marshal.StructureToPtr(LedSetting, LedSettingsPtr, false);

            // The colour structure has to be initialised in place before the request fills it.
            result = HIDCtrl.InitialiseLedV2ColourStructure(LedSettingsPtr + 76, reserved);

            try
            {
                result = HIDCtrl.GetGeneralControlParam(CTHIDRpALibrary.GETGENERALCONTROL_Msg.Msg_GetLedV2Settings, LedSettingsPtr, reserved);
            }
            catch (System.Exception ex)
            {
                Util.PrintDebug(ex.Message);

                return (false);
            }

            // Unlike the global readers, there is no second request; group data is walked straight
            // from this reply.
            if (result == HRes.S_OK)
            {
                LedSetting = (CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(LedSettingsPtr, typeof(CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings));

                //The number of LED groups
                UInt32 nNumLEDGroup = 0;

                // With zero groups, no callback fires and the method's result comes from this
                // call.
                result = HIDCtrl.RetrieveNumLedV2GroupsFromColourStructure(LedSettingsPtr + 76, ref nNumLEDGroup, reserved);

                for (UInt32 lgcount = 0; lgcount < nNumLEDGroup; lgcount++)
                {
                    //Retrieve the LED pattern corresponding to a specific LED Group
                    CTHIDRpALibrary.CTLED_Pattern nGroupPattern = CTHIDRpALibrary.CTLED_Pattern.Max;

                    result = HIDCtrl.RetrieveLedV2PatternOfGroupFromColourStructure(LedSettingsPtr + 76, lgcount, ref nGroupPattern, reserved);

                    //The number of LEDs in a group
                    UInt32 nNumLED = 0;

                    result = HIDCtrl.RetrieveNumLedV2InGroupFromColourStructure(LedSettingsPtr + 76, lgcount, ref nNumLED, reserved);

                    // Every LED's ID is kept, so each colour layer is reported for every LED of
                    // the group.
                    UInt32[] ledIds = new UInt32[nNumLED];
                    // An empty group gives a zero-length ID array, so its layers are still read
                    // but no callback fires for them.
                    for (UInt32 index = 0; index < nNumLED; index++)
                    {
                        // Each ID is written straight into the array element passed by ref.
                        result = HIDCtrl.RetrieveLedV2IDFromColourStructure(LedSettingsPtr + 76, lgcount, index, ref ledIds[index], reserved);
                    }

                    //The number of colour layers from a given LED group
                    UInt32 nNumLayers = 0;
                    // Layer counts can differ per group, so they are read inside the group loop.
                    result = HIDCtrl.RetrieveNumLedV2ColourLayersFromColourStructure(LedSettingsPtr + 76, lgcount, ref nNumLayers, reserved);

                    //All given the same count value, but have to loop individually
                    for (UInt32 ccount = 0; ccount < nNumLayers; ccount++)
                    {
                        // The per-layer colour buffer is allocated, filled, copied back and freed
                        // within each iteration.
                        CTHIDRpALibrary.CTColour colourLayerHid = new CTHIDRpALibrary.CTColour();
                        IntPtr colourLayerHidPtr = Marshal.AllocHGlobal(Marshal.SizeOf(colourLayerHid));
                        Marshal.StructureToPtr(colourLayerHid, colourLayerHidPtr, false);

                        result = HIDCtrl.RetrieveLedV2ColourFromColourStructure(LedSettingsPtr + 76, lgcount, ccount, colourLayerHidPtr, reserved);

                        colourLayerHid = (CTHIDRpALibrary.CTColour)Marshal.PtrToStructure(colourLayerHidPtr, typeof(CTHIDRpALibrary.CTColour));
                        Marshal.FreeHGlobal(colourLayerHidPtr);

                        // Save Color
                        //Call data back from HIDControl
                        if (CBKeyboardPerKeyInfo != null)
                        {
                            // Every LED in the group receives the same layer colour. For example,
                            // a group of 3 LEDs with 2 layers produces 6 callbacks.
                            foreach (UInt32 nLed in ledIds)
                            {
                                // Each LED ID is cast to the keyboard LED index enum, and the
                                // callback receives the group's pattern and the periodic time in
                                // milliseconds from the reply.
                                CBKeyboardPerKeyInfo((CTHIDRpALibrary.CTKEYBOARD_LEDIndex)nLed, nGroupPattern, colourLayerHid,
                                                                            LedSetting.dwPeriodicTimeInMilliseconds);
                            }
                        }
                    }
                }
            }
            else
            {
                // A failed request is only logged; the cleanup below still runs and false is
                // returned.
                Util.PrintDebug("GETGENERALCONTROL_Msg_GetLedV2Settings FAILED.");
            }
            //release the ColourStructure
            HIDCtrl.ReleaseLedV2ColourStructure(LedSettingsPtr + 76, reserved);
            Marshal.FreeHGlobal(LedSettingsPtr);

            // result is the status of the last native call made, which after the loops is the last
            // colour or ID retrieval.
            if (result == HRes.S_OK)
            {

                return (true);
            }
            else
            {

                return (false);
            }
        }

        #endregion
    }
}
