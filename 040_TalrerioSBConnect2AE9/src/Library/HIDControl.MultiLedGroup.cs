/*
 * Builds per-group LED lighting settings and sends them to the device in one call, in three
 * variants: eight table-defined groups, five table-defined groups, and seven groups whose sizes
 * are split from a given LED count. Each method fills a SETGENERALCONTROLPARAM_SetLedV2Settings
 * struct from the class's profile and on/off fields and marshals it into unmanaged memory. It then
 * asks HIDCtrl to allocate grouping storage at an address 76 bytes into that block. For each group
 * it copies LED indices and one colour layer into unmanaged buffers held in the class fields
 * pArray_LedGrouping and pArray_LedColourLayer, and calls FillupLedV2GroupingPatternAndColour.
 * Only when every group succeeds is the whole block passed to setGeneralControlParam; once
 * allocated, the grouping storage is deallocated and the block freed whatever the outcome.
 */
using System;
using System.Runtime.InteropServices;

//CT HIDRpA Library
using CTHIDRpALibrary;

namespace Talrerio.SBConnect2.AE9.Library
{
    public partial class HIDControl
    {
        //-- 20170627 AERO_BT ADD NEW DEVICE START------------
        private bool LEDGrouping_EightLEDGroupForKeyboard(CTLED_Pattern APattern, CTLED_PatternDirection APatternDirection,
                                                               CTLED_PatternDirectionFlag ADirectionFlag, uint ATimingBPS)
        {
            // Applies eight groups coloured from the KBGroup0*0 to KBGroup0*7 fields. The status
            // starts at E_FAIL, so if the grouping allocation fails the method returns false
            // without sending anything.
            uint nStatus = HRes.E_FAIL;
            uint nReservedW = 0;
            uint[,] arrGrouping = null;
            uint nNumberOfGroupSize = 8;
            // nArraySize is how many index slots after the count column are copied per group: 18
            // on keyboards (all 19 columns but the first), 2 otherwise (the 3-column table minus
            // its count).
            int nArraySize = 18;
            if (nDeviceCategory == DeviceCategory.Keyboard)
            {
                nArraySize = 18;
            }
            else
            {
                nArraySize = 2;
            }
            if (nDeviceCategory == DeviceCategory.Keyboard)
            {
                // Each row is one group. Column 0 holds how many LEDs the group has and the rest
                // are LED indices, padded with 0xFFFFFFFF to a fixed width of 19. Example: row 0
                // starts with 15 and lists 15 indices (0, 1, 13 … 76) followed by three pads. The
                // count is sent separately, while the padded list is copied as it stands.
                arrGrouping = new uint[8, 19]{ {15, 0, 1, 13, 14, 15, 29, 30, 31, 44, 45, 59, 60, 74, 75, 76, 0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF},
                                               {15, 2, 3, 16, 17, 18, 32, 33, 34, 46, 47, 48, 62, 63, 64, 77, 0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF},
                                               {16, 4, 5, 6, 19, 20, 21, 35, 36, 37, 49, 50, 51, 65, 66, 67, 80, 0XFFFFFFFF,0XFFFFFFFF},
                                               {15, 7, 8, 22, 23, 24, 38, 39, 40, 52, 53, 54, 68, 69, 70, 84, 0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF},
                                               {18, 9, 10, 11, 12, 25, 26, 28, 41, 42, 43, 55, 56, 58, 71, 73, 85, 86, 87},
                                               {13, 109, 117, 125, 100, 99, 98, 108, 107, 106, 115, 116, 124, 123, 0XFFFFFFFF, 0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF},
                                               {17, 97, 96, 95, 94, 105, 104, 103, 102, 113, 112, 111, 114, 120, 119, 118, 122, 121,0XFFFFFFFF},
                                               {1,126,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF}
                              };
            }
            else
            {
                // Same layout with width 3: {2, 10, 9} is a group of two LEDs, 10 and 9, while {1,
                // 6, 0xFFFFFFFF} is the single LED 6 followed by one pad.
                arrGrouping = new uint[8, 3] { { 2, 10, 9 } , { 2, 8, 7}, {1, 6, 0xFFFFFFFF }, {1, 5, 0xFFFFFFFF}, {1, 4, 0xFFFFFFFF}, { 2, 3, 2}, { 2,1,0}, {1, 0x80000001, 0xFFFFFFFF }};
            }
            // One colour layer per group; both the colour table and each group's colour buffer are
            // sized from this.
            uint nNumberOfValidLayer = 1;

            SETGENERALCONTROLPARAM_SetLedV2Settings param = new SETGENERALCONTROLPARAM_SetLedV2Settings();
            // The init call runs first, so any struct field not assigned below keeps the value it
            // sets.
            InitGetSetLedV2Settings(ref param);

            // Profile IDs take effect only when bSetProfileID is set, and the master on/off state
            // only when bKeyboardOnOffAvailable is set.
            param.fIgnoreProfileID = !bSetProfileID;
            param.dwProfileIDMain = nProfileMainID;
            param.dwProfileIDSub = nProfileSubID;
            param.fPersistent = true;
            param.fIgnoreMasterLedState = !bKeyboardOnOffAvailable;
            param.dwMasterLedState = 1;  // Turn ON Keyboard LEDs
            param.dwLedIndex = uint.MaxValue;
            param.fGlobalPatternMode = false;
            // Unlike the five- and seven-group variants, the struct carries no pattern here; the
            // pattern reaches the device only through each group's fill call.
            param.fIgnorePattern = true;
            param.patternLed = (CTLED_Pattern)uint.MaxValue;  // No Pattern
            // Direction and its flag are applied only for BreathingPattern. For any other pattern
            // both are marked as ignored, so APatternDirection and ADirectionFlag have no effect.
            param.fIgnorePatternDirection = (APattern == CTLED_Pattern.BreathingPattern) ? false : true;
            param.directionLed = APatternDirection;
            param.fIgnorePatternDirectionFlag = (APattern == CTLED_Pattern.BreathingPattern) ? false : true;
            param.flagLedPatternDirection = ADirectionFlag;
            // Timing is given as ATimingBPS in the cycles-per-minute field, with the millisecond
            // field left at 0.
            param.fIgnorePeriodicTime = false;
            param.dwPeriodicTimeInMilliseconds = 0;
            param.dwPeriodicTimeInCyclesPerMinute = ATimingBPS;
            param.fIgnoreColour = false;
            // Records in the class field that these settings are not in global pattern mode.
            bGlobalPatternMode = param.fGlobalPatternMode;

            // The struct is copied out before the grouping allocation because that call receives
            // an address inside this block, and every later HIDCtrl call works on that same
            // address.
            IntPtr pParam = Marshal.AllocHGlobal(Marshal.SizeOf(param));
            Marshal.StructureToPtr(param, pParam, false);

            // If allocation does not return S_OK, no group is filled, nothing is sent, and nStatus
            // stays E_FAIL.
            if (HIDCtrl.AllocateLedV2GroupingPatternAndColour(pParam + 76, nNumberOfGroupSize, nReservedW) == HRes.S_OK)
            {

                for (int nGroupIndex = 0; nGroupIndex < nNumberOfGroupSize; nGroupIndex++)
                {
                    int nColSize = nArraySize;
                    // Copies the nArraySize entries after column 0 (the count). In C#'s default
                    // unchecked context the 0xFFFFFFFF pads become -1 as int.
                    int[] arrGrouping_X = new int[nColSize];
                    for (int i = 0; i < nColSize; i++)
                    {
                        arrGrouping_X[i] = (int)arrGrouping[nGroupIndex, i + 1];
                    }
                    // The class field holds this group's index buffer; a new one is allocated on
                    // each pass.
                    pArray_LedGrouping = Marshal.AllocHGlobal(Marshal.SizeOf<int>(arrGrouping_X[0]) * nColSize);
                    Marshal.Copy(arrGrouping_X, 0, pArray_LedGrouping, nColSize);

                    // The whole colour table is rebuilt on every pass, but only row nGroupIndex is
                    // read, so group N gets the KBGroup0*N colour.
                    CTColour[,] arrColour = new CTColour[nNumberOfGroupSize, nNumberOfValidLayer];
                    arrColour[0, 0].bAlpha = KBGroup0Alpha0;
                    arrColour[0, 0].bRed = KBGroup0Red0;
                    arrColour[0, 0].bGreen = KBGroup0Green0;
                    arrColour[0, 0].bBlue = KBGroup0Blue0;
                    arrColour[1, 0].bAlpha = KBGroup0Alpha1;
                    arrColour[1, 0].bRed = KBGroup0Red1;
                    arrColour[1, 0].bGreen = KBGroup0Green1;
                    arrColour[1, 0].bBlue = KBGroup0Blue1;
                    arrColour[2, 0].bAlpha = KBGroup0Alpha2;
                    arrColour[2, 0].bRed = KBGroup0Red2;
                    arrColour[2, 0].bGreen = KBGroup0Green2;
                    arrColour[2, 0].bBlue = KBGroup0Blue2;
                    arrColour[3, 0].bAlpha = KBGroup0Alpha3;
                    arrColour[3, 0].bRed = KBGroup0Red3;
                    arrColour[3, 0].bGreen = KBGroup0Green3;
                    arrColour[3, 0].bBlue = KBGroup0Blue3;
                    arrColour[4, 0].bAlpha = KBGroup0Alpha4;
                    arrColour[4, 0].bRed = KBGroup0Red4;
                    arrColour[4, 0].bGreen = KBGroup0Green4;
                    arrColour[4, 0].bBlue = KBGroup0Blue4;
                    arrColour[5, 0].bAlpha = KBGroup0Alpha5;
                    arrColour[5, 0].bRed = KBGroup0Red5;
                    arrColour[5, 0].bGreen = KBGroup0Green5;
                    arrColour[5, 0].bBlue = KBGroup0Blue5;
                    arrColour[6, 0].bAlpha = KBGroup0Alpha6;
                    arrColour[6, 0].bRed = KBGroup0Red6;
                    arrColour[6, 0].bGreen = KBGroup0Green6;
                    arrColour[6, 0].bBlue = KBGroup0Blue6;
                    arrColour[7, 0].bAlpha = KBGroup0Alpha7;
                    arrColour[7, 0].bRed = KBGroup0Red7;
                    arrColour[7, 0].bGreen = KBGroup0Green7;
                    arrColour[7, 0].bBlue = KBGroup0Blue7;
                    CTColour[] arrColour_X = new CTColour[nNumberOfValidLayer];
                    for (int i = 0; i < nNumberOfValidLayer; i++)
                    {
                        arrColour_X[i] = arrColour[nGroupIndex, i];
                    }
                    pArray_LedColourLayer = Marshal.AllocHGlobal(Marshal.SizeOf<CTColour>(arrColour_X[0]) * (int)nNumberOfValidLayer);
                    for (int i = 0; i < nNumberOfValidLayer; i++)
                    {
                        // Layer i is written at i times the CTColour size; with a single layer
                        // only offset 0 is used.
                        Marshal.StructureToPtr(arrColour_X[i], pArray_LedColourLayer + Marshal.SizeOf<CTColour>(arrColour_X[0]) * i, false);
                    }
                    // Sends the group's count from column 0 together with its index buffer, the
                    // pattern, and its colour layer.
                    nStatus = HIDCtrl.FillupLedV2GroupingPatternAndColour(pParam + 76, (uint)nGroupIndex, arrGrouping[nGroupIndex, 0], pArray_LedGrouping, APattern, nNumberOfValidLayer, pArray_LedColourLayer, nReservedW);
                    if (nStatus != HRes.S_OK)
                    {
                        // A failed group ends the loop: later groups are not filled and
                        // setGeneralControlParam is skipped, but the deallocation below still
                        // runs.
                        break;
                    }
                    Marshal.FreeHGlobal(pArray_LedGrouping);
                    Marshal.FreeHGlobal(pArray_LedColourLayer);
                }
                if (nStatus == HRes.S_OK)
                {
                    // Sends the whole block, including the grouping data filled in at pParam + 76,
                    // in one call; its status becomes the result.
                    nStatus = setGeneralControlParam(pParam, nReservedW);
                }
                // Deallocation works on an address inside pParam, so it must run before the block
                // is freed.
                HIDCtrl.DeallocateLedGroupingPatternAndColour(pParam + 76, nReservedW);
            }

            Marshal.FreeHGlobal(pParam);

            // True only if the allocation, every group fill, and the final send all returned S_OK.
            return (nStatus == HRes.S_OK);
        }

        private bool LEDGrouping_FiveLEDGroupForDraven(CTLED_Pattern APattern, CTLED_PatternDirection APatternDirection,
                                                               CTLED_PatternDirectionFlag ADirectionFlag, uint ATimingBPS)
        {
            // Applies five groups coloured from KBGroup0*0 to KBGroup0*4. On keyboards it reuses
            // the eight-row table but loops over only its first five rows, so rows 5 to 7 are
            // never sent.
            uint nStatus = HRes.E_FAIL;
            uint nReservedW = 0;
            uint[,] arrGrouping = null;
            uint nNumberOfGroupSize = 5;
            int nArraySize = 18;
            if (nDeviceCategory == DeviceCategory.Keyboard)
            {
                nArraySize = 18;
            }
            else
            {
                // On other categories each group has exactly one LED, so only one index slot is
                // copied.
                nArraySize = 1;
            }
            if (nDeviceCategory == DeviceCategory.Keyboard)
            {
                arrGrouping = new uint[8, 19]{ {15, 0, 1, 13, 14, 15, 29, 30, 31, 44, 45, 59, 60, 74, 75, 76, 0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF},
                                               {15, 2, 3, 16, 17, 18, 32, 33, 34, 46, 47, 48, 62, 63, 64, 77, 0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF},
                                               {16, 4, 5, 6, 19, 20, 21, 35, 36, 37, 49, 50, 51, 65, 66, 67, 80, 0XFFFFFFFF,0XFFFFFFFF},
                                               {15, 7, 8, 22, 23, 24, 38, 39, 40, 52, 53, 54, 68, 69, 70, 84, 0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF},
                                               {18, 9, 10, 11, 12, 25, 26, 28, 41, 42, 43, 55, 56, 58, 71, 73, 85, 86, 87},
                                               {13, 109, 117, 125, 100, 99, 98, 108, 107, 106, 115, 116, 124, 123, 0XFFFFFFFF, 0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF},
                                               {17, 97, 96, 95, 94, 105, 104, 103, 102, 113, 112, 111, 114, 120, 119, 118, 122, 121,0XFFFFFFFF},
                                               {1,126,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF}
                              };
            }
            else
            {
                // Group i holds the single LED i: {1, 3} means a count of 1 and LED 3.
                arrGrouping = new uint[5, 2] { { 1, 0 }, { 1, 1 }, { 1, 2 }, { 1, 3 }, { 1, 4 } };
            }
            uint nNumberOfValidLayer = 1;
            SETGENERALCONTROLPARAM_SetLedV2Settings param = new SETGENERALCONTROLPARAM_SetLedV2Settings();
            // Struct setup matches the eight-group variant except for the pattern fields.
            InitGetSetLedV2Settings(ref param);

            param.fIgnoreProfileID = !bSetProfileID;
            param.dwProfileIDMain = nProfileMainID;
            param.dwProfileIDSub = nProfileSubID;
            param.fPersistent = true;
            param.fIgnoreMasterLedState = !bKeyboardOnOffAvailable;
            param.dwMasterLedState = 1;  // Turn ON Keyboard LEDs
            param.dwLedIndex = uint.MaxValue;
            param.fGlobalPatternMode = false;
            // Here the pattern is set in the struct and is also passed with each group.
            param.fIgnorePattern = false;
            param.patternLed = APattern;
            param.fIgnorePatternDirection = (APattern == CTLED_Pattern.BreathingPattern) ? false : true;
            param.directionLed = APatternDirection;
            param.fIgnorePatternDirectionFlag = (APattern == CTLED_Pattern.BreathingPattern)? false : true;
            param.flagLedPatternDirection = ADirectionFlag;
            param.fIgnorePeriodicTime = false;
            param.dwPeriodicTimeInMilliseconds = 0;
            param.dwPeriodicTimeInCyclesPerMinute = ATimingBPS;
            param.fIgnoreColour = false;
            bGlobalPatternMode = param.fGlobalPatternMode;

            IntPtr pParam = Marshal.AllocHGlobal(Marshal.SizeOf(param));
            Marshal.StructureToPtr(param, pParam, false);

            if (HIDCtrl.AllocateLedV2GroupingPatternAndColour(pParam + 76, nNumberOfGroupSize, nReservedW) == HRes.S_OK)
            {

                // Runs five times, reading rows 0 to 4 of whichever table was chosen.
                for (int nGroupIndex = 0; nGroupIndex < nNumberOfGroupSize; nGroupIndex++)
                {
                    int nColSize = nArraySize;
                    int[] arrGrouping_X = new int[nColSize];
                    for (int i = 0; i < nColSize; i++)
                    {
                        arrGrouping_X[i] = (int)arrGrouping[nGroupIndex, i + 1];
                    }
                    pArray_LedGrouping = Marshal.AllocHGlobal(Marshal.SizeOf<int>(arrGrouping_X[0]) * nColSize);
                    Marshal.Copy(arrGrouping_X, 0, pArray_LedGrouping, nColSize);

                    // Only rows 0 to 4 are filled, matching the five groups; row nGroupIndex
                    // supplies this group's colour.
                    CTColour[,] arrColour = new CTColour[nNumberOfGroupSize, nNumberOfValidLayer];
                    arrColour[0, 0].bAlpha = KBGroup0Alpha0;
                    arrColour[0, 0].bRed = KBGroup0Red0;
                    arrColour[0, 0].bGreen = KBGroup0Green0;
                    arrColour[0, 0].bBlue = KBGroup0Blue0;
                    arrColour[1, 0].bAlpha = KBGroup0Alpha1;
                    arrColour[1, 0].bRed = KBGroup0Red1;
                    arrColour[1, 0].bGreen = KBGroup0Green1;
                    arrColour[1, 0].bBlue = KBGroup0Blue1;
                    arrColour[2, 0].bAlpha = KBGroup0Alpha2;
                    arrColour[2, 0].bRed = KBGroup0Red2;
                    arrColour[2, 0].bGreen = KBGroup0Green2;
                    arrColour[2, 0].bBlue = KBGroup0Blue2;
                    arrColour[3, 0].bAlpha = KBGroup0Alpha3;
                    arrColour[3, 0].bRed = KBGroup0Red3;
                    arrColour[3, 0].bGreen = KBGroup0Green3;
                    arrColour[3, 0].bBlue = KBGroup0Blue3;
                    arrColour[4, 0].bAlpha = KBGroup0Alpha4;
                    arrColour[4, 0].bRed = KBGroup0Red4;
                    arrColour[4, 0].bGreen = KBGroup0Green4;
                    arrColour[4, 0].bBlue = KBGroup0Blue4;
                    CTColour[] arrColour_X = new CTColour[nNumberOfValidLayer];
                    for (int i = 0; i < nNumberOfValidLayer; i++)
                    {
                        arrColour_X[i] = arrColour[nGroupIndex, i];
                    }
                    pArray_LedColourLayer = Marshal.AllocHGlobal(Marshal.SizeOf<CTColour>(arrColour_X[0]) * (int)nNumberOfValidLayer);
                    for (int i = 0; i < nNumberOfValidLayer; i++)
                    {
                        Marshal.StructureToPtr(arrColour_X[i], pArray_LedColourLayer + Marshal.SizeOf<CTColour>(arrColour_X[0]) * i, false);
                    }
                    // The count comes from column 0 of the table: 1 on non-keyboards, or the
                    // keyboard row's own count.
                    nStatus = HIDCtrl.FillupLedV2GroupingPatternAndColour(pParam + 76, (uint)nGroupIndex, arrGrouping[nGroupIndex, 0], pArray_LedGrouping, APattern, nNumberOfValidLayer, pArray_LedColourLayer, nReservedW);
                    if (nStatus != HRes.S_OK)
                    {
                        // Stops at the first failing group, so setGeneralControlParam is skipped
                        // and the method returns false.
                        break;
                    }
                    Marshal.FreeHGlobal(pArray_LedGrouping);
                    Marshal.FreeHGlobal(pArray_LedColourLayer);
                }
                if (nStatus == HRes.S_OK)
                {
                    nStatus = setGeneralControlParam(pParam, nReservedW);
                }
                // Runs whether or not the send happened, as long as the allocation succeeded.
                HIDCtrl.DeallocateLedGroupingPatternAndColour(pParam + 76, nReservedW);
            }

            Marshal.FreeHGlobal(pParam);

            return (nStatus == HRes.S_OK);
        }
        private bool LEDGrouping_SevenLEDGroupForDraven(CTLED_Pattern APattern, uint NumberOfLeds, CTLED_PatternDirection APatternDirection,
                                                               CTLED_PatternDirectionFlag ADirectionFlag, uint ATimingBPS)
        {
            // Applies seven groups whose LED counts are computed from NumberOfLeds rather than
            // read from a table; colours come from KBGroup0*0 to KBGroup0*6.
            uint nSpecLEDnumber = NumberOfLeds;
            uint nStatus = HRes.E_FAIL;
            uint nReservedW = 0;
            uint[,] arrGrouping = null;
            uint nNumberOfGroupSize = 7;
            int nArraySize = 18;
            if (nDeviceCategory == DeviceCategory.Keyboard)
            {
                nArraySize = 18;
            }
            else
            {
                // On other categories the index width per group equals NumberOfLeds.
                nArraySize = (int)nSpecLEDnumber;
            }
            if (nDeviceCategory == DeviceCategory.Keyboard)
            {
                arrGrouping = new uint[8, 19]{ {15, 0, 1, 13, 14, 15, 29, 30, 31, 44, 45, 59, 60, 74, 75, 76, 0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF},
                                               {15, 2, 3, 16, 17, 18, 32, 33, 34, 46, 47, 48, 62, 63, 64, 77, 0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF},
                                               {16, 4, 5, 6, 19, 20, 21, 35, 36, 37, 49, 50, 51, 65, 66, 67, 80, 0XFFFFFFFF,0XFFFFFFFF},
                                               {15, 7, 8, 22, 23, 24, 38, 39, 40, 52, 53, 54, 68, 69, 70, 84, 0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF},
                                               {18, 9, 10, 11, 12, 25, 26, 28, 41, 42, 43, 55, 56, 58, 71, 73, 85, 86, 87},
                                               {13, 109, 117, 125, 100, 99, 98, 108, 107, 106, 115, 116, 124, 123, 0XFFFFFFFF, 0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF},
                                               {17, 97, 96, 95, 94, 105, 104, 103, 102, 113, 112, 111, 114, 120, 119, 118, 122, 121,0XFFFFFFFF},
                                               {1,126,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF,0XFFFFFFFF}
                              };
            }
            else
            {
                // A zero-filled table with one count column plus NumberOfLeds slots per row. No
                // entries are assigned, so every copied index is 0.
                arrGrouping = new uint[7,nArraySize+1];
            }
            uint nNumberOfValidLayer = 1;
            SETGENERALCONTROLPARAM_SetLedV2Settings param = new SETGENERALCONTROLPARAM_SetLedV2Settings();
            InitGetSetLedV2Settings(ref param);

            param.fIgnoreProfileID = !bSetProfileID;
            param.dwProfileIDMain = nProfileMainID;
            param.dwProfileIDSub = nProfileSubID;
            param.fPersistent = true;
            param.fIgnoreMasterLedState = !bKeyboardOnOffAvailable;
            param.dwMasterLedState = 1;  // Turn ON Keyboard LEDs
            param.dwLedIndex = uint.MaxValue;
            param.fGlobalPatternMode = false;
            param.fIgnorePattern = false;
            param.patternLed = APattern;
            // Direction and its flag matter only for BreathingPattern, as in the other two
            // variants.
            param.fIgnorePatternDirection = (APattern == CTLED_Pattern.BreathingPattern) ? false : true;
            param.directionLed = APatternDirection;
            param.fIgnorePatternDirectionFlag = (APattern == CTLED_Pattern.BreathingPattern) ? false : true;
            param.flagLedPatternDirection = ADirectionFlag;
            param.fIgnorePeriodicTime = false;
            param.dwPeriodicTimeInMilliseconds = 0;
            param.dwPeriodicTimeInCyclesPerMinute = ATimingBPS;
            param.fIgnoreColour = false;
            bGlobalPatternMode = param.fGlobalPatternMode;

            IntPtr pParam = Marshal.AllocHGlobal(Marshal.SizeOf(param));
            Marshal.StructureToPtr(param, pParam, false);

            if (HIDCtrl.AllocateLedV2GroupingPatternAndColour(pParam + 76, nNumberOfGroupSize, nReservedW) == HRes.S_OK)
            {

                for (int nGroupIndex = 0; nGroupIndex < nNumberOfGroupSize; nGroupIndex++)
                {
                    int nColSize = nArraySize;
                    int[] arrGrouping_X = new int[nColSize];
                    for (int i = 0; i < nColSize; i++)
                    {
                        arrGrouping_X[i] = (int)arrGrouping[nGroupIndex, i + 1];
                    }
                    pArray_LedGrouping = Marshal.AllocHGlobal(Marshal.SizeOf<int>(arrGrouping_X[0]) * nColSize);
                    Marshal.Copy(arrGrouping_X, 0, pArray_LedGrouping, nColSize);

                    CTColour[,] arrColour = new CTColour[nNumberOfGroupSize, nNumberOfValidLayer];
                    arrColour[0, 0].bAlpha = KBGroup0Alpha0;
                    arrColour[0, 0].bRed = KBGroup0Red0;
                    arrColour[0, 0].bGreen = KBGroup0Green0;
                    arrColour[0, 0].bBlue = KBGroup0Blue0;
                    arrColour[1, 0].bAlpha = KBGroup0Alpha1;
                    arrColour[1, 0].bRed = KBGroup0Red1;
                    arrColour[1, 0].bGreen = KBGroup0Green1;
                    arrColour[1, 0].bBlue = KBGroup0Blue1;
                    arrColour[2, 0].bAlpha = KBGroup0Alpha2;
                    arrColour[2, 0].bRed = KBGroup0Red2;
                    arrColour[2, 0].bGreen = KBGroup0Green2;
                    arrColour[2, 0].bBlue = KBGroup0Blue2;
                    arrColour[3, 0].bAlpha = KBGroup0Alpha3;
                    arrColour[3, 0].bRed = KBGroup0Red3;
                    arrColour[3, 0].bGreen = KBGroup0Green3;
                    arrColour[3, 0].bBlue = KBGroup0Blue3;
                    arrColour[4, 0].bAlpha = KBGroup0Alpha4;
                    arrColour[4, 0].bRed = KBGroup0Red4;
                    arrColour[4, 0].bGreen = KBGroup0Green4;
                    arrColour[4, 0].bBlue = KBGroup0Blue4;
                    arrColour[5, 0].bAlpha = KBGroup0Alpha5;
                    arrColour[5, 0].bRed = KBGroup0Red5;
                    arrColour[5, 0].bGreen = KBGroup0Green5;
                    arrColour[5, 0].bBlue = KBGroup0Blue5;
                    arrColour[6, 0].bAlpha = KBGroup0Alpha6;
                    arrColour[6, 0].bRed = KBGroup0Red6;
                    arrColour[6, 0].bGreen = KBGroup0Green6;
                    arrColour[6, 0].bBlue = KBGroup0Blue6;
                    CTColour[] arrColour_X = new CTColour[nNumberOfValidLayer];
                    for (int i = 0; i < nNumberOfValidLayer; i++)
                    {
                        arrColour_X[i] = arrColour[nGroupIndex, i];
                    }
                    pArray_LedColourLayer = Marshal.AllocHGlobal(Marshal.SizeOf<CTColour>(arrColour_X[0]) * (int)nNumberOfValidLayer);
                    for (int i = 0; i < nNumberOfValidLayer; i++)
                    {
                        Marshal.StructureToPtr(arrColour_X[i], pArray_LedColourLayer + Marshal.SizeOf<CTColour>(arrColour_X[0]) * i, false);
                    }
                    // Splits the LEDs evenly over the seven groups and adds the remainder to the
                    // last group. Example: NumberOfLeds = 30 gives 30 / 7 = 4 with remainder 2, so
                    // groups 0 to 5 get 4 LEDs and group 6 gets 6, 30 in total. With fewer than 7
                    // LEDs, groups 0 to 5 get 0 and group 6 gets them all.
                    int nSegmentCount = (int)nNumberOfGroupSize;
                    
                    // The split always uses NumberOfLeds, even on keyboards, where the table only
                    // sets the index width.
                    int ncaseNumberofLed = (int)nSpecLEDnumber;
                    int nResultNumberofLed = ncaseNumberofLed / nSegmentCount;
                    int REMAIN = ncaseNumberofLed % nSegmentCount;
                    if (nGroupIndex == nNumberOfGroupSize - 1)
                    {
                        nResultNumberofLed = nResultNumberofLed + REMAIN;
                    }

                    // Unlike the other two variants, the index pointer passed is IntPtr.Zero, and
                    // only the computed count is sent with each group.
                    nStatus = HIDCtrl.FillupLedV2GroupingPatternAndColour(pParam + 76, (uint)nGroupIndex, (UInt32)nResultNumberofLed, IntPtr.Zero, APattern, nNumberOfValidLayer, pArray_LedColourLayer, nReservedW);
                    if (nStatus != HRes.S_OK)
                    {
                        // A failure here skips the remaining groups and the send, and the method
                        // returns false.
                        break;
                    }
                    Marshal.FreeHGlobal(pArray_LedGrouping);
                    Marshal.FreeHGlobal(pArray_LedColourLayer);
                }
                if (nStatus == HRes.S_OK)
                {
                    // Reached only when all seven groups were filled with S_OK.
                    nStatus = setGeneralControlParam(pParam, nReservedW);
                }
                HIDCtrl.DeallocateLedGroupingPatternAndColour(pParam + 76, nReservedW);
            }

            Marshal.FreeHGlobal(pParam);

            // True only if the allocation, all seven fills, and the send succeeded.
            return (nStatus == HRes.S_OK);
        }
        //-- 20170627 AERO_BT ADD NEW DEVICE END--------------
    }
}
