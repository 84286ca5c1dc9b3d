/*
 * Turns a requested lighting pattern into an LED setting on the device. A dispatcher picks a
 * handler by pattern, and three nearly identical builders each send one LED group with an empty
 * LED ID list. Each builder fills a SETGENERALCONTROLPARAM_SetLedV2Settings from the class's
 * profile, master-state and timing fields and marshals it into unmanaged memory. It then runs a
 * fixed sequence against HIDCtrl: allocate grouping storage, fill group 0 with a colour list,
 * apply the settings through setGeneralControlParam, then deallocate. Colours come from the
 * KBSolo* fields for Solo and from the KBGroup0* fields otherwise, and each builder also writes
 * the shared bGlobalPatternMode, pArray_LedGrouping and pArray_LedColourLayer fields.
 */
using System;
using System.Windows;

using System.Runtime.InteropServices;
using CTHIDRpALibrary;              // via we can communicate with HID device
using System.Windows.Controls;


// 
// HID ctrl interfaces
//

namespace Talrerio.SBConnect2.AE9.Library
{
    public partial class HIDControl
    {
        //
        // >>>>>>>>>>LEDGrouping_ for Draven/App Keys<<<<<<<<<< 
        //
        #region  Draven

        //
        // >>>>>>>>>>LEDGrouping_, Draven<<<<<<<<<< 
        //
        #region Draven main let Keys pattern
        public bool LEDGrouping_PatternForExternalDraven(bool AGolbalPatternMode, CTLED_Pattern APattern, uint NumberOfLeds, CTLED_PatternDirection APatternDirection, CTLED_PatternDirectionFlag ADirectionFlag, uint ATimingBPS)
        {
            // Breath, Solo and Static share one branch, where AGolbalPatternMode chooses between
            // the single-group keyboard builder and the seven-group path. Example: Static with the
            // flag true reaches LEDGrouping_OneLEDGroupForKeyboard with 7 colour slots, and Solo
            // with the flag true reaches it with 1.
            if (APattern == CTLED_Pattern.CTLED_Breath || APattern == CTLED_Pattern.CTLED_Solo || APattern == CTLED_Pattern.CTLED_Static)
            {
                if (APattern == CTLED_Pattern.CTLED_Breath)
                {
                    // Breath always takes the non-global path whatever the caller passed, because
                    // the flag is cleared before the test below; the bool is a by-value parameter,
                    // so the caller's variable is unchanged.
                    AGolbalPatternMode = false;
                }

                if (AGolbalPatternMode == true)
                {
                    // Direction and direction flag are forwarded, but the keyboard builder marks
                    // them ignored for every pattern except Wave, so for these three patterns they
                    // have no effect.
                    return LEDGrouping_OneLEDGroupForKeyboard(APattern, APatternDirection, ADirectionFlag, ATimingBPS);
                }
                else
                {
                    // NumberOfLeds is read only on this path; no other branch of this method uses
                    // it.
                    return LEDGrouping_SevenLEDGroupForDraven(APattern, NumberOfLeds, APatternDirection, ADirectionFlag, ATimingBPS);
                }
            }
            else if (APattern == CTLED_Pattern.CTLED_Wave)
            {
                // Wave is the only pattern sent to the external builder, and there Wave is also
                // the one pattern whose direction and direction flag are not marked ignored, so
                // APatternDirection and ADirectionFlag take effect. AGolbalPatternMode is not
                // consulted for Wave.
                return LEDGrouping_OneLEDGroupForExternalDraven(APattern, APatternDirection, ADirectionFlag, ATimingBPS);

            }
            else if (APattern == CTLED_Pattern.CTLED_Cycle)
            {
                // The direction flag is passed before the direction here, the reverse of the order
                // in which this method receives them.
                return SetCyclePattern_Draven(APattern, ADirectionFlag, APatternDirection, ATimingBPS);
            }
            else if (APattern == CTLED_Pattern.CTLED_RainbowCustom)
            {
                // RainbowCustom drops the caller's direction, flag and timing: both enums get the
                // all-ones value from an unchecked cast of -1, and the ignore flags below mark
                // them unused.
                CTLED_PatternDirection ePatternDirection = unchecked((CTLED_PatternDirection)(-1));
                CTLED_PatternDirectionFlag eDirectionFlag = unchecked((CTLED_PatternDirectionFlag)(-1));
                bool bIgnoreDirection = true;
                bool bIgnoreDirectionFlag = true;
                bool bPersistent = true;
                // The shared bGlobalPatternMode field is set before the call, so it reads true
                // even if SetPatternAllKey_Draven fails.
                bGlobalPatternMode = true;
                // ATimingBPS is not forwarded; 0u goes in its place, with persistence on.
                return SetPatternAllKey_Draven(false, APattern, bIgnoreDirectionFlag, eDirectionFlag, bIgnoreDirection, ePatternDirection, true, 0u, bPersistent);
            }
            else
            {
                // Any other pattern value is rejected without touching the device or the shared
                // fields.
                return false;
            }
        }
        #endregion
        //

        #region OneLEDGroupForKeyboard
        private bool LEDGrouping_OneLEDGroupForKeyboard(CTLED_Pattern APattern, CTLED_PatternDirection APatternDirection, CTLED_PatternDirectionFlag ADirectionFlag, uint ATimingBPS)
        {
            // ret starts as failure, so if grouping storage cannot be allocated, every later step
            // is skipped and the method returns false.
            uint ret = HRes.E_FAIL;
            // pResult goes by value to every HIDCtrl call and to setGeneralControlParam and is
            // never read back here.
            uint pResult = 0;
            int[,] LedIDArray1 = null;          // Don't need free memory
            // Exactly one group is built; the switch below fills LedIDArray1 only for a count of
            // 1, the only value used.
            uint GroupingDataCount = 1;

            // Each row of LedIDArray1 holds the group's LED ID in column 0, followed by
            // RowColumnArraySizeInt32 extra IDs; with 0 extras the array is 1 by 1.
            int RowColumnArraySizeInt32 = 0;
            switch (GroupingDataCount)
            {
                case 1:
                    {
                        LedIDArray1 = new int[GroupingDataCount, RowColumnArraySizeInt32 + 1];

                        // Group 0 gets LED ID 0, which the fill call later receives as the LED ID
                        // for group j.
                        LedIDArray1[0, 0] = 0;                       
                            
                    }

                    break;

            }
            // Seven colour slots for multi-colour patterns and one for Solo. The count sizes the
            // managed colour arrays and the unmanaged colour block and is passed to the fill call,
            // so all of them must agree.
            uint uiColourCount = 7;                         
            if (APattern == CTLED_Pattern.CTLED_Solo)
            {
                uiColourCount = 1;
            }

            SETGENERALCONTROLPARAM_SetLedV2Settings pYSetting;
            pYSetting = new SETGENERALCONTROLPARAM_SetLedV2Settings();
            /* Whether to ignore profile ID. */

            InitGetSetLedV2Settings(ref pYSetting);
            // Profile IDs count only when the class's bSetProfileID flag is set; otherwise the
            // main and sub IDs below are still sent but flagged as ignored.
            pYSetting.fIgnoreProfileID = !bSetProfileID;
            /* Main profile ID. */
            pYSetting.dwProfileIDMain = nProfileMainID;
            /* Sub profile ID. */
            pYSetting.dwProfileIDSub = nProfileSubID;

            // The setting is stored persistently, and the master LED state is forced on, though
            // that field counts only when bKeyboardOnOffAvailable is true.
            pYSetting.fPersistent = true;
            /* Whether to ignore Master Led State or not. */
            pYSetting.fIgnoreMasterLedState = !bKeyboardOnOffAvailable;
            /* Set Master Led state 0 -- Off, !0 -- On */
            pYSetting.dwMasterLedState = 1;
            /* the index of Mail Led, 0 = disable. */
            pYSetting.dwLedIndex = unchecked((uint)-1);
            // Global pattern mode is always on here, matching the single group sent with an empty
            // LED ID list. Direction and direction flag below are marked ignored unless the
            // pattern is Wave.
            pYSetting.fGlobalPatternMode = true;
            /* Whether to ignore pattern or not. */
            pYSetting.fIgnorePattern = false;
            /* Select Pattern see enum CTLED_Pattern*/
            pYSetting.patternLed = APattern;
            /* Whether to ignore Pattern Direction or not. */
            pYSetting.fIgnorePatternDirection = !(APattern == CTLED_Pattern.CTLED_Wave);
            /* Select Direction Pattern see enum CTLED_PatternDirection */
            pYSetting.directionLed = APatternDirection;
            /* Whether to ignore Pattern Direction Flag or not. */
            pYSetting.fIgnorePatternDirectionFlag = !(APattern == CTLED_Pattern.CTLED_Wave);
            /* Select Direction Flag Pattern ref to dirrectionFlags */
            pYSetting.flagLedPatternDirection = ADirectionFlag;
            /* Whether to ignore Time Interval or not. */
            pYSetting.fIgnorePeriodicTime = false;
            /* In milliseconds, light on and light off at the same time. */
            pYSetting.dwPeriodicTimeInMilliseconds = 0;
            /* In cycles, light on and light off at the same time, this field overrides dwPeriodicTimeInMilliseconds. */
            pYSetting.dwPeriodicTimeInCyclesPerMinute = ATimingBPS;
            /* Whether to ignore group colour or not. */
            pYSetting.fIgnoreColour = false;
            // The shared bGlobalPatternMode mirrors what is being sent and is updated before any
            // device call, so it stays true even if later steps fail.
            bGlobalPatternMode = pYSetting.fGlobalPatternMode;


            IntPtr pPtr;
            // HIDCtrl works on raw pointers, so the settings are copied into unmanaged memory.
            // This block must outlive the apply and deallocate steps and is freed only at the end
            // of the method.
            pPtr = Marshal.AllocHGlobal(Marshal.SizeOf(pYSetting));
            // fDeleteOld is false because the block is freshly allocated and holds no earlier
            // structure.
            Marshal.StructureToPtr(pYSetting, pPtr, false);

        
            // Every grouping call gets the address 76 bytes into the marshalled settings rather
            // than its start, and allocate, fill and deallocate must all use that same offset.
            // Fill, apply and deallocate run only if this allocation returns S_OK.
            if (HIDCtrl.AllocateLedV2GroupingPatternAndColour(pPtr + 76, GroupingDataCount, pResult) == HRes.S_OK)
            {
                // One pass per group; with GroupingDataCount 1 this runs once, with j = 0.
                for (int j = 0; j < GroupingDataCount; j++)
                {

                    // aTemp collects the group's extra LED IDs from column 1 onward; with a width
                    // of 0 it is empty and the copy loop does not run.
                    int[] aTemp = new int[RowColumnArraySizeInt32];
                    for (int k = 0; k < RowColumnArraySizeInt32; k++)
                    {
                        aTemp[k] = LedIDArray1[j, 1 + k];
                    }

                    // An empty ID list is sent as a null pointer rather than a zero-length block;
                    // Marshal.FreeHGlobal on IntPtr.Zero does nothing, so the frees at the end of
                    // the pass still hold.
                    if (RowColumnArraySizeInt32 == 0)
                    {
                        this.pArray_LedGrouping = IntPtr.Zero;
                    }
                    else
                    {
                        // Otherwise the IDs go into an unmanaged int block of SizeOf(int) times
                        // the count, held in the shared pArray_LedGrouping field.
                        pArray_LedGrouping = Marshal.AllocHGlobal(Marshal.SizeOf(aTemp[0]) * RowColumnArraySizeInt32);

                        Marshal.Copy(aTemp, 0, pArray_LedGrouping, RowColumnArraySizeInt32);
                    }

                    CTColour[,] AaAColourArray1;

                    // A one-row 2-D array holds the colours; only row 0 is used, and it is
                    // flattened below.
                    AaAColourArray1 = new CTColour[1, (Int32)uiColourCount];
                    // Solo fills only slot 0 from the KBSolo* fields; every other pattern fills
                    // slots 0 to 6 from KBGroup0*0 to KBGroup0*6, one slot per index.
                    if (APattern == CTLED_Pattern.CTLED_Solo)
                    {
                        AaAColourArray1[0, 0].bAlpha = KBSoloAlpha0;
                        AaAColourArray1[0, 0].bRed = KBSoloRed0;
                        AaAColourArray1[0, 0].bGreen = KBSoloGreen0;
                        AaAColourArray1[0, 0].bBlue = KBSoloBlue0;
                    }
                    else
                    {
                        AaAColourArray1[0, 0].bAlpha = KBGroup0Alpha0;
                        AaAColourArray1[0, 0].bRed = KBGroup0Red0;
                        AaAColourArray1[0, 0].bGreen = KBGroup0Green0;
                        AaAColourArray1[0, 0].bBlue = KBGroup0Blue0;

                        AaAColourArray1[0, 1].bAlpha = KBGroup0Alpha1;
                        AaAColourArray1[0, 1].bRed = KBGroup0Red1;
                        AaAColourArray1[0, 1].bGreen = KBGroup0Green1;
                        AaAColourArray1[0, 1].bBlue = KBGroup0Blue1;

                        AaAColourArray1[0, 2].bAlpha = KBGroup0Alpha2;
                        AaAColourArray1[0, 2].bRed = KBGroup0Red2;
                        AaAColourArray1[0, 2].bGreen = KBGroup0Green2;
                        AaAColourArray1[0, 2].bBlue = KBGroup0Blue2;

                        AaAColourArray1[0, 3].bAlpha = KBGroup0Alpha3;
                        AaAColourArray1[0, 3].bRed = KBGroup0Red3;
                        AaAColourArray1[0, 3].bGreen = KBGroup0Green3;
                        AaAColourArray1[0, 3].bBlue = KBGroup0Blue3;

                        AaAColourArray1[0, 4].bAlpha = KBGroup0Alpha4;
                        AaAColourArray1[0, 4].bRed = KBGroup0Red4;
                        AaAColourArray1[0, 4].bGreen = KBGroup0Green4;
                        AaAColourArray1[0, 4].bBlue = KBGroup0Blue4;

                        AaAColourArray1[0, 5].bAlpha = KBGroup0Alpha5;
                        AaAColourArray1[0, 5].bRed = KBGroup0Red5;
                        AaAColourArray1[0, 5].bGreen = KBGroup0Green5;
                        AaAColourArray1[0, 5].bBlue = KBGroup0Blue5;

                        AaAColourArray1[0, 6].bAlpha = KBGroup0Alpha6;
                        AaAColourArray1[0, 6].bRed = KBGroup0Red6;
                        AaAColourArray1[0, 6].bGreen = KBGroup0Green6;
                        AaAColourArray1[0, 6].bBlue = KBGroup0Blue6;
                    }

                    // The row is copied into a plain array so the elements can be marshalled one
                    // after another.
                    CTColour[] aAColourArray1 = new CTColour[uiColourCount];

                    for (int k = 0; k < uiColourCount; k++)
                    {
                        aAColourArray1[k] = AaAColourArray1[0, k];
                    }

                    // The colour block holds uiColourCount structures back to back. Example: Solo
                    // gives one CTColour at offset 0; other patterns give 7, with element k
                    // written at k times SizeOf(CTColour).
                    this.pArray_LedColourLayer = Marshal.AllocHGlobal(Marshal.SizeOf(aAColourArray1[0]) * ((Int32)uiColourCount));

                    for (int k = 0; k < (Int32)uiColourCount; k++)
                    {
                        Marshal.StructureToPtr(aAColourArray1[k], pArray_LedColourLayer + Marshal.SizeOf(aAColourArray1[0]) * k, false);
                    }

               
                    // Fills group j with its LED ID, ID list pointer, colour count and colour
                    // block. The pattern argument is the all-ones value cast from 0xFFFFFFFF
                    // rather than APattern, which reaches the device through patternLed in the
                    // settings.
                    ret = HIDCtrl.FillupLedV2GroupingPatternAndColour(pPtr + 76
                        , (uint)j
                        , (uint)LedIDArray1[j, 0]
                        , pArray_LedGrouping
                        , unchecked((CTLED_Pattern)0xFFFFFFFF)
                        , uiColourCount
                        , pArray_LedColourLayer
                        , pResult
                        );

                    // On failure the loop stops and ret keeps the error, so the apply step below
                    // is skipped and the method returns false; the two frees after this test do
                    // not run for that pass.
                    if (ret != HRes.S_OK)
                        break;

                    // Both per-group blocks are released after each successful fill, before the
                    // next pass writes the shared fields again.
                    Marshal.FreeHGlobal(pArray_LedGrouping);
                    Marshal.FreeHGlobal(pArray_LedColourLayer);

                }

                // The settings go to the device only when every group was filled;
                // setGeneralControlParam takes the start of the block, not the +76 address.
                if (ret == HRes.S_OK)
                {
                    ret = setGeneralControlParam(pPtr, pResult);
                }

                // Deallocation runs whenever allocation succeeded, even if fill or apply failed,
                // and it has to come before the settings block is freed.
                HIDCtrl.DeallocateLedGroupingPatternAndColour(pPtr + 76, pResult);

            }

            // The settings block is released on every path, including a failed allocation.
            Marshal.FreeHGlobal(pPtr);

            // The result reflects the last step that ran: allocation failure, a failed fill, or
            // the apply step.
            return (ret == HRes.S_OK);
            
        }
        #endregion

        #region OneLEDGroupForInternalDraven
        /// <summary>
        /// Follows the same sequence as the keyboard builder but uses five colour slots instead of
        /// seven; PatternForExternalDraven above does not route to it.
        /// </summary>
        private bool LEDGrouping_OneLEDGroupForInternalDraven(CTLED_Pattern APattern, CTLED_PatternDirection APatternDirection, CTLED_PatternDirectionFlag ADirectionFlag , uint ATimingBPS)
        {
            uint ret = HRes.E_FAIL;
            uint pResult = 0;
            int[,] LedIDArray1 = null;          // Don't need free memory
            // A single group with LED ID 0 and no extra IDs, built exactly as in the keyboard
            // builder.
            uint GroupingDataCount = 1;

            int RowColumnArraySizeInt32 = 0;
            switch (GroupingDataCount)
            {
                case 1:
                    {
                        LedIDArray1 = new int[GroupingDataCount, RowColumnArraySizeInt32 + 1];

                        LedIDArray1[0, 0] = 0;                                                                         
                    }

                    break;         
            }

            // Five slots for multi-colour patterns and one for Solo; the else branch below fills
            // exactly indices 0 to 4, so the count and that branch must change together.
            uint uiColourCount = 5;
            if (APattern == CTLED_Pattern.CTLED_Solo)
            {
                uiColourCount = 1;
            }
            
            SETGENERALCONTROLPARAM_SetLedV2Settings pYSetting;
            pYSetting = new SETGENERALCONTROLPARAM_SetLedV2Settings();
            /* Whether to ignore profile ID. */

            InitGetSetLedV2Settings(ref pYSetting);
            // Profile, persistence, master state and LED index are set as in the keyboard builder;
            // 0x1 is the same value as the 1 used there.
            pYSetting.fIgnoreProfileID = !bSetProfileID;
            /* Main profile ID. */
            pYSetting.dwProfileIDMain = nProfileMainID;
            /* Sub profile ID. */
            pYSetting.dwProfileIDSub = nProfileSubID;

            pYSetting.fPersistent = true;
            /* Whether to ignore Master Led State or not. */
            pYSetting.fIgnoreMasterLedState = !bKeyboardOnOffAvailable;
            /* Set Master Led state 0 -- Off, !0 -- On */
            pYSetting.dwMasterLedState = 0x1;
            /* the index of Mail Led, 0 = disable. */
            pYSetting.dwLedIndex = unchecked((uint)-1);
            // Global pattern mode is forced on, and the direction fields are honoured only for
            // Wave.
            pYSetting.fGlobalPatternMode = true;
            /* Whether to ignore pattern or not. */
            pYSetting.fIgnorePattern = false;
            /* Select Pattern see enum CTLED_Pattern*/
            pYSetting.patternLed = APattern;
            /* Whether to ignore Pattern Direction or not. */
            pYSetting.fIgnorePatternDirection = !(APattern == CTLED_Pattern.CTLED_Wave);
            /* Select Direction Pattern see enum CTLED_PatternDirection */
            pYSetting.directionLed = APatternDirection;
            /* Whether to ignore Pattern Direction Flag or not. */
            pYSetting.fIgnorePatternDirectionFlag = !(APattern == CTLED_Pattern.CTLED_Wave);
            /* Select Direction Flag Pattern ref to dirrectionFlags */
            pYSetting.flagLedPatternDirection = ADirectionFlag;
            /* Whether to ignore Time Interval or not. */
            pYSetting.fIgnorePeriodicTime = false;
            /* In milliseconds, light on and light off at the same time. */
            pYSetting.dwPeriodicTimeInMilliseconds = 0;
            /* In cycles, light on and light off at the same time, this field overrides dwPeriodicTimeInMilliseconds. */
            pYSetting.dwPeriodicTimeInCyclesPerMinute = ATimingBPS;
            /* Whether to ignore group colour or not. */
            pYSetting.fIgnoreColour = false;
            // The shared flag is updated before the device is contacted, so a later failure does
            // not undo it.
            bGlobalPatternMode = pYSetting.fGlobalPatternMode;
            IntPtr pPtr;
            pPtr = Marshal.AllocHGlobal(Marshal.SizeOf(pYSetting));
            // The unmanaged settings block stays allocated until the final free, after
            // deallocation.
            Marshal.StructureToPtr(pYSetting, pPtr, false);

          
            // The same 76-byte offset into the settings is used as in the other builders, and
            // nothing below runs unless this allocation succeeds.
            if (HIDCtrl.AllocateLedV2GroupingPatternAndColour(pPtr + 76, GroupingDataCount, pResult) == HRes.S_OK)
            {
                for (int j = 0; j < GroupingDataCount; j++)
                {

                    int[] aTemp = new int[RowColumnArraySizeInt32];
                    for (int k = 0; k < RowColumnArraySizeInt32; k++)
                    {
                        aTemp[k] = LedIDArray1[j, 1 + k];
                    }

                    // With no extra LED IDs, a null grouping pointer is passed, and freeing it
                    // later is a no-op.
                    if (RowColumnArraySizeInt32 == 0)
                    {
                        this.pArray_LedGrouping = IntPtr.Zero;
                    }
                    else
                    {
                        pArray_LedGrouping = Marshal.AllocHGlobal(Marshal.SizeOf(aTemp[0]) * RowColumnArraySizeInt32);

                        Marshal.Copy(aTemp, 0, pArray_LedGrouping, RowColumnArraySizeInt32);
                    }

                    CTColour[,] AaAColourArray1;

                    AaAColourArray1 = new CTColour[1, (Int32)uiColourCount];

                    // Solo uses the KBSolo* colour in slot 0; otherwise KBGroup0*0 to KBGroup0*4
                    // fill all five slots.
                    if(APattern == CTLED_Pattern.CTLED_Solo)
                    {
                        AaAColourArray1[0, 0].bAlpha = KBSoloAlpha0;
                        AaAColourArray1[0, 0].bRed = KBSoloRed0;
                        AaAColourArray1[0, 0].bGreen = KBSoloGreen0;
                        AaAColourArray1[0, 0].bBlue = KBSoloBlue0;
                    }
                    else
                    {
                        AaAColourArray1[0, 0].bAlpha = KBGroup0Alpha0;
                        AaAColourArray1[0, 0].bRed = KBGroup0Red0;
                        AaAColourArray1[0, 0].bGreen = KBGroup0Green0;
                        AaAColourArray1[0, 0].bBlue = KBGroup0Blue0;

                        AaAColourArray1[0, 1].bAlpha = KBGroup0Alpha1;
                        AaAColourArray1[0, 1].bRed = KBGroup0Red1;
                        AaAColourArray1[0, 1].bGreen = KBGroup0Green1;
                        AaAColourArray1[0, 1].bBlue = KBGroup0Blue1;

                        AaAColourArray1[0, 2].bAlpha = KBGroup0Alpha2;
                        AaAColourArray1[0, 2].bRed = KBGroup0Red2;
                        AaAColourArray1[0, 2].bGreen = KBGroup0Green2;
                        AaAColourArray1[0, 2].bBlue = KBGroup0Blue2;

                        AaAColourArray1[0, 3].bAlpha = KBGroup0Alpha3;
                        AaAColourArray1[0, 3].bRed = KBGroup0Red3;
                        AaAColourArray1[0, 3].bGreen = KBGroup0Green3;
                        AaAColourArray1[0, 3].bBlue = KBGroup0Blue3;

                        AaAColourArray1[0, 4].bAlpha = KBGroup0Alpha4;
                        AaAColourArray1[0, 4].bRed = KBGroup0Red4;
                        AaAColourArray1[0, 4].bGreen = KBGroup0Green4;
                        AaAColourArray1[0, 4].bBlue = KBGroup0Blue4;
                    }

                    CTColour[] aAColourArray1 = new CTColour[uiColourCount];
                    for (int k = 0; k < uiColourCount; k++)
                    {
                        aAColourArray1[k] = AaAColourArray1[0, k];
                    }

                    // Example: with five colours the block holds five CTColour structures, element
                    // k at k times SizeOf(CTColour); with Solo it holds one.
                    this.pArray_LedColourLayer = Marshal.AllocHGlobal(Marshal.SizeOf(aAColourArray1[0]) * ((Int32)uiColourCount));

                    for (int k = 0; k < (Int32)uiColourCount; k++)
                    {
                        Marshal.StructureToPtr(aAColourArray1[k], pArray_LedColourLayer + Marshal.SizeOf(aAColourArray1[0]) * k, false);
                    }

                    // Group j is filled with its LED ID, the grouping pointer, the colour count
                    // and the block; the pattern slot gets the all-ones value, not APattern.
                    ret = HIDCtrl.FillupLedV2GroupingPatternAndColour(pPtr + 76
                        , (uint)j
                        , (uint)LedIDArray1[j, 0]
                        , pArray_LedGrouping
                        , unchecked((CTLED_Pattern)0xFFFFFFFF)
                        , uiColourCount
                        , pArray_LedColourLayer
                        , pResult
                        );
                

                    // A failed fill ends the loop with ret set, which skips both the frees for
                    // this pass and the apply step.
                    if (ret != HRes.S_OK)
                        break;

                    Marshal.FreeHGlobal(pArray_LedGrouping);
                    Marshal.FreeHGlobal(pArray_LedColourLayer);
                        
                }

                // Applies the whole settings block from its start, only if every fill succeeded.
                if (ret == HRes.S_OK)
                {
                    ret = setGeneralControlParam(pPtr, pResult);
                }

                // Always paired with the successful allocation above, regardless of later
                // failures.
                HIDCtrl.DeallocateLedGroupingPatternAndColour(pPtr + 76, pResult);

            }

            Marshal.FreeHGlobal(pPtr);
            // Returns true only if the final step that ran returned S_OK.
            return (ret == HRes.S_OK);
            
        }
        #endregion       


        #region OneLEDGroupForExternalDraven
        /// <summary>
        /// Same as the keyboard builder, with seven colour slots or one for Solo; the dispatcher
        /// sends Wave here, so direction and direction flag are honoured on the path it uses.
        /// </summary>
        private bool LEDGrouping_OneLEDGroupForExternalDraven(CTLED_Pattern APattern, CTLED_PatternDirection APatternDirection, CTLED_PatternDirectionFlag ADirectionFlag, uint ATimingBPS)
        {
            uint ret = HRes.E_FAIL;
            uint pResult = 0;
            int[,] LedIDArray1 = null;          // Don't need free memory
            // One group, LED ID 0, no extra LED IDs; the switch covers only a count of 1.
            uint GroupingDataCount = 1;

            int RowColumnArraySizeInt32 = 0;
            switch (GroupingDataCount)
            {
                case 1:
                    {
                        LedIDArray1 = new int[GroupingDataCount, RowColumnArraySizeInt32 + 1];

                        LedIDArray1[0, 0] = 0;                       
                    }

                    break;

            }

            // Seven slots normally, one for Solo; this count must match both the colour fill
            // branch and the unmanaged block size.
            uint uiColourCount = 7;
            if (APattern == CTLED_Pattern.CTLED_Solo)
            {
                uiColourCount = 1;
            }

            SETGENERALCONTROLPARAM_SetLedV2Settings pYSetting;
            pYSetting = new SETGENERALCONTROLPARAM_SetLedV2Settings();
            /* Whether to ignore profile ID. */

            InitGetSetLedV2Settings(ref pYSetting);
            pYSetting.fIgnoreProfileID = !bSetProfileID;
            /* Main profile ID. */
            pYSetting.dwProfileIDMain = nProfileMainID;
            /* Sub profile ID. */
            pYSetting.dwProfileIDSub = nProfileSubID;

            // Persistent setting with master state on; the master state counts only when
            // bKeyboardOnOffAvailable is true.
            pYSetting.fPersistent = true;
            /* Whether to ignore Master Led State or not. */
            pYSetting.fIgnoreMasterLedState = !bKeyboardOnOffAvailable;
            /* Set Master Led state 0 -- Off, !0 -- On */
            pYSetting.dwMasterLedState = 1;
            /* the index of Mail Led, 0 = disable. */
            pYSetting.dwLedIndex = unchecked((uint)-1);
            // Global pattern mode is forced on, and for Wave, the case the dispatcher sends,
            // direction and flag are not marked ignored.
            pYSetting.fGlobalPatternMode = true;
            /* Whether to ignore pattern or not. */
            pYSetting.fIgnorePattern = false;
            /* Select Pattern see enum CTLED_Pattern*/
            pYSetting.patternLed = APattern;
            /* Whether to ignore Pattern Direction or not. */
            pYSetting.fIgnorePatternDirection = !(APattern == CTLED_Pattern.CTLED_Wave);
            /* Select Direction Pattern see enum CTLED_PatternDirection */
            pYSetting.directionLed = APatternDirection;
            /* Whether to ignore Pattern Direction Flag or not. */
            pYSetting.fIgnorePatternDirectionFlag = !(APattern == CTLED_Pattern.CTLED_Wave);
            /* Select Direction Flag Pattern ref to dirrectionFlags */
            pYSetting.flagLedPatternDirection = ADirectionFlag;
            /* Whether to ignore Time Interval or not. */
            pYSetting.fIgnorePeriodicTime = false;
            /* In milliseconds, light on and light off at the same time. */
            pYSetting.dwPeriodicTimeInMilliseconds = 0;
            /* In cycles, light on and light off at the same time, this field overrides dwPeriodicTimeInMilliseconds. */
            pYSetting.dwPeriodicTimeInCyclesPerMinute = ATimingBPS;
            /* Whether to ignore group colour or not. */
            pYSetting.fIgnoreColour = false;
            // Updates the shared flag before any device call.
            bGlobalPatternMode = pYSetting.fGlobalPatternMode;
            IntPtr pPtr;
            pPtr = Marshal.AllocHGlobal(Marshal.SizeOf(pYSetting));
            Marshal.StructureToPtr(pYSetting, pPtr, false);
       

            // Fill, apply and deallocate all depend on this allocation at the 76-byte offset into
            // the marshalled settings.
            if (HIDCtrl.AllocateLedV2GroupingPatternAndColour(pPtr + 76, GroupingDataCount, pResult) == HRes.S_OK)
            {
                for (int j = 0; j < GroupingDataCount; j++)
                {

                    int[] aTemp = new int[RowColumnArraySizeInt32];
                    for (int k = 0; k < RowColumnArraySizeInt32; k++)
                    {
                        aTemp[k] = LedIDArray1[j, 1 + k];
                    }

                    // An empty ID list becomes IntPtr.Zero, which the free at the end of the pass
                    // accepts.
                    if (RowColumnArraySizeInt32 == 0)
                    {
                        this.pArray_LedGrouping = IntPtr.Zero;
                    }
                    else
                    {
                        pArray_LedGrouping = Marshal.AllocHGlobal(Marshal.SizeOf(aTemp[0]) * RowColumnArraySizeInt32);

                        Marshal.Copy(aTemp, 0, pArray_LedGrouping, RowColumnArraySizeInt32);
                    }

                    CTColour[,] AaAColourArray1;

                    AaAColourArray1 = new CTColour[1, (Int32)uiColourCount];


                    // Solo takes its one colour from KBSolo*; Wave and the other patterns take
                    // seven from KBGroup0*0 to KBGroup0*6.
                    if(APattern == CTLED_Pattern.CTLED_Solo)
                    {
                        AaAColourArray1[0, 0].bAlpha = KBSoloAlpha0;
                        AaAColourArray1[0, 0].bRed = KBSoloRed0;
                        AaAColourArray1[0, 0].bGreen = KBSoloGreen0;
                        AaAColourArray1[0, 0].bBlue = KBSoloBlue0;
                    }
                    else
                    {
                        AaAColourArray1[0, 0].bAlpha = KBGroup0Alpha0;
                        AaAColourArray1[0, 0].bRed = KBGroup0Red0;
                        AaAColourArray1[0, 0].bGreen = KBGroup0Green0;
                        AaAColourArray1[0, 0].bBlue = KBGroup0Blue0;

                        AaAColourArray1[0, 1].bAlpha = KBGroup0Alpha1;
                        AaAColourArray1[0, 1].bRed = KBGroup0Red1;
                        AaAColourArray1[0, 1].bGreen = KBGroup0Green1;
                        AaAColourArray1[0, 1].bBlue = KBGroup0Blue1;

                        AaAColourArray1[0, 2].bAlpha = KBGroup0Alpha2;
                        AaAColourArray1[0, 2].bRed = KBGroup0Red2;
                        AaAColourArray1[0, 2].bGreen = KBGroup0Green2;
                        AaAColourArray1[0, 2].bBlue = KBGroup0Blue2;

                        AaAColourArray1[0, 3].bAlpha = KBGroup0Alpha3;
                        AaAColourArray1[0, 3].bRed = KBGroup0Red3;
                        AaAColourArray1[0, 3].bGreen = KBGroup0Green3;
                        AaAColourArray1[0, 3].bBlue = KBGroup0Blue3;

                        AaAColourArray1[0, 4].bAlpha = KBGroup0Alpha4;
                        AaAColourArray1[0, 4].bRed = KBGroup0Red4;
                        AaAColourArray1[0, 4].bGreen = KBGroup0Green4;
                        AaAColourArray1[0, 4].bBlue = KBGroup0Blue4;

                        AaAColourArray1[0, 5].bAlpha = KBGroup0Alpha5;
                        AaAColourArray1[0, 5].bRed = KBGroup0Red5;
                        AaAColourArray1[0, 5].bGreen = KBGroup0Green5;
                        AaAColourArray1[0, 5].bBlue = KBGroup0Blue5;

                        AaAColourArray1[0, 6].bAlpha = KBGroup0Alpha6;
                        AaAColourArray1[0, 6].bRed = KBGroup0Red6;
                        AaAColourArray1[0, 6].bGreen = KBGroup0Green6;
                        AaAColourArray1[0, 6].bBlue = KBGroup0Blue6;
                    }

                 
                    CTColour[] aAColourArray1 = new CTColour[uiColourCount];

                    for (int k = 0; k < uiColourCount; k++)
                    {
                        aAColourArray1[k] = AaAColourArray1[0, k];
                    }

                    // The unmanaged colour block is sized as uiColourCount times SizeOf(CTColour),
                    // for example 7 elements for Wave.
                    this.pArray_LedColourLayer = Marshal.AllocHGlobal(Marshal.SizeOf(aAColourArray1[0]) * ((Int32)uiColourCount));

                    for (int k = 0; k < (Int32)uiColourCount; k++)
                    {
                        Marshal.StructureToPtr(aAColourArray1[k], pArray_LedColourLayer + Marshal.SizeOf(aAColourArray1[0]) * k, false);
                    }

                    // The pattern argument is the all-ones value; APattern reaches the device only
                    // through the settings block applied below.
                    ret = HIDCtrl.FillupLedV2GroupingPatternAndColour(pPtr + 76
                        , (uint)j
                        , (uint)LedIDArray1[j, 0]
                        , pArray_LedGrouping
                        , unchecked((CTLED_Pattern)0xFFFFFFFF)
                        , uiColourCount
                        , pArray_LedColourLayer
                        , pResult
                        );
                  

                    // Stops at the first failed fill, leaving ret non-S_OK so the apply step is
                    // skipped.
                    if (ret != HRes.S_OK)
                        break;

                    Marshal.FreeHGlobal(pArray_LedGrouping);
                    Marshal.FreeHGlobal(pArray_LedColourLayer);
                        
                }

                // The device receives the settings only after every group has been filled.
                if (ret == HRes.S_OK)
                {
                    ret = setGeneralControlParam(pPtr, pResult);
                }

                // Grouping storage is released whenever it was allocated, before the settings
                // block it lives in is freed.
                HIDCtrl.DeallocateLedGroupingPatternAndColour(pPtr + 76, pResult);

            }

            // The settings block is freed last, on every path through the method.
            Marshal.FreeHGlobal(pPtr);
            return (ret == HRes.S_OK);
            
        }
        #endregion

        #endregion
        
    }
}
