/*
 * Configures LED grouping and colour on a HID device through the CTHIDRpALibrary wrapper held in
 * HIDCtrl. The FillClolor setters only store ARGB bytes in instance fields, and
 * LEDGrouping_ForAvenger later reads the group fields when it builds colour layers. Both grouping
 * writers follow the same unmanaged sequence: marshal a param struct into HGlobal memory,
 * AllocateLedGroupingPatternAndColour, FillupLedGroupingPatternAndColour once per group,
 * SetDeviceControlParam, DeallocateLedGroupingPatternAndColour, then FreeHGlobal. GetLEDGroupNum
 * reads the group count from the device and caches it in NumLEDGroup, which SetLEDGroupNum
 * overwrites. The pattern routers pick a one-group, eight-group or five-group helper from the
 * pattern and the device category.
 */
using System;
using CTHIDRpALibrary;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Talrerio.SBConnect2.AE9.Library;
using System.Windows;
using System.Windows.Input;

namespace Talrerio.SBConnect2.AE9.Library
{
    public partial class HIDControl
    {
        /// <summary>
        /// Stores an ARGB colour in one of eight group slots, chosen by the exact strings
        /// "ColorGroupZero" to "ColorGroupSeven". Any other string, null included, matches no case
        /// and changes nothing. Nothing is sent to the device here; the values wait until
        /// LEDGrouping_ForAvenger copies slot n into row n of its colour table.
        /// </summary>
        public void FillClolorByGroup(string ColorMode, byte GAlpha, byte GRed, byte GGreen, byte GBlue)
        {
		
            switch (ColorMode)
            {
                case "ColorGroupZero":
                    GroupAlpha = GAlpha;
                    GroupRed = GRed;
                    GroupGreen = GGreen;
                    GroupBlue = GBlue;
                    break;
                case "ColorGroupOne":
                    this.GroupAlpha1 = GAlpha;
                    this.GroupRed1 = GRed;
                    this.GroupGreen1 = GGreen;
                    this.GroupBlue1 = GBlue;
                    break;
                case "ColorGroupTwo":
                    this.GroupAlpha2 = GAlpha;
                    this.GroupRed2 = GRed;
                    this.GroupGreen2 = GGreen;
                    this.GroupBlue2 = GBlue;
                    break;
                case "ColorGroupThree":
                    this.GroupAlpha3 = GAlpha;
                    this.GroupRed3 = GRed;
                    this.GroupGreen3 = GGreen;
                    this.GroupBlue3 = GBlue;
                    break;
                case "ColorGroupFour":
                    this.GroupAlpha4 = GAlpha;
                    this.GroupRed4 = GRed;
                    this.GroupGreen4 = GGreen;
                    this.GroupBlue4 = GBlue;
                    break;
                case "ColorGroupFive":
                    this.GroupAlpha5 = GAlpha;
                    this.GroupRed5 = GRed;
                    this.GroupGreen5 = GGreen;
                    this.GroupBlue5 = GBlue;
                    break;
                case "ColorGroupSix":
                    this.GroupAlpha6 = GAlpha;
                    this.GroupRed6 = GRed;
                    this.GroupGreen6 = GGreen;
                    this.GroupBlue6 = GBlue;
                    break;
                case "ColorGroupSeven":
                    this.GroupAlpha7 = GAlpha;
                    this.GroupRed7 = GRed;
                    this.GroupGreen7 = GGreen;
                    this.GroupBlue7 = GBlue;
                    break;
            }//end of switch
        }

        /// <summary>
        /// Copies a smaller table into the top-left corner of a new iRowLength x iColLength table;
        /// every cell outside the source stays 0. The source must be no larger than the target in
        /// either dimension, or the copy throws IndexOutOfRangeException. Example: the Krato2 8x2
        /// table comes out as rows {1, i, 0, 0, ...}, so each row is wide enough for the
        /// fixed-width read in the group loops.
        /// </summary>
        private static int[,] ExpandLedGrouping(int[,] arrayRows, int iRowLength, int iColLength)
        {
            int[,] arrayLedGrouping = new int[iRowLength, iColLength];
            for (int row = 0; row < arrayRows.GetLength(0); row++)
            {
                for (int col = 0; col < arrayRows.GetLength(1); col++)
                {
                    arrayLedGrouping[row, col] = arrayRows[row, col];
                }
            }
            return arrayLedGrouping;
        }

        /// <summary>
        /// Each grouping row holds the group's LED count in column 0 and the LED indexes from
        /// column 1 on. The device and mode strings pick the layout and whether every LED sits in
        /// one group.
        /// </summary>
        public bool LEDGrouping_ForAvenger(string Device,string colorMode)//for Avenger & Krato2
        {
            // For "Rainbow", Rainbow() runs first and grouping still continues below.
            // "NormalColorFill" and unknown modes take no action in this switch.
            switch (colorMode)
            {
                case "Rainbow":
                    Rainbow(); 
                    break;
                case "NormalColorFill":
                    break;
                default:
                    break;
            }
			
            int[,] arrayLedGrouping = null; // index 0 of each row contains LedGroup_NumOfLedsUsed and the rest contains index of Led (0-48)
            // Holds only when Device matches none of the branches below; each branch overwrites it
            // with the row count of its own table.
            uint dwNumLedGroup = 7;
            uint dwFlags = HRes.E_FAIL;
            // This same zero flag is passed to Allocate, Fillup, Set and Deallocate, so all four
            // calls work on one consistent setting.
            uint dwFlagForFillupLedGroupingPatternAndColour = 0x00000000;
            CTHIDRpALibrary.CTLED_Pattern Pattern;
            if (Device == "Avenger" && colorMode == "SoloColorFill")
            {
                // A single row with count 49 and LEDs 0 to 48 places every LED in one group. It is
                // not expanded, so the row is exactly 50 wide: the 49 LEDs read below plus the
                // count column.
                arrayLedGrouping = new int[,] {
						  { 49,  0,  1,  2,  3,  4,  5,  6,  7,  8,  9,  10,     11,    12,    13,    14,    15,    16,    17,    18,    19,    20, 21,  22,  23,  24,  25,  26,  27,  28,  29,  30, 31,  32,  33,  34,  35,  36,  37,  38,  39,  40, 41,  42,  43,  44,  45,  46,  47,  48 }
					};
                dwNumLedGroup = 0x00000001;
            }
            else if (Device == "Avenger")
            {
                // Seven rows of seven consecutive LEDs cover 0 to 48. The eighth row is not read
                // while dwNumLedGroup is 7.
                arrayLedGrouping = ExpandLedGrouping(new int[,] {
						  { 7,  0,  1,  2,  3,  4,  5,  6 },
						  { 7,  7,  8,  9,  10,     11,    12,    13  },
						  { 7,  14,  15,  16,  17,  18,  19,  20 },
						  { 7,  21,  22,  23,  24,  25,  26,  27 },
						  { 7,  28,  29,  30,  31,  32,  33,  34 },
						  { 7,  35,  36,  37,  38,  39,  40,  41 },
						  { 7,  42,  43,  44,  45,  46,  47,  48 },
						  { 7,  0,  0,  0,  0,  0,  0,  0  }
					}, iRow_MaxNumLedGroup, iCol_MaxNumLedPerGroup + 1);
                dwNumLedGroup = 0x00000007;
            }
            else if (Device == "Krato2")
            {
                // Eight groups of one LED each, with LED i in group i.
                arrayLedGrouping = ExpandLedGrouping(new int[,] {
						  { 1,  0},
						  { 1,  1},
						  { 1,  2},
						  { 1,  3},
						  { 1,  4},
						  { 1,  5},
						  { 1,  6},
						  { 1,  7}
					  }, iRow_MaxNumLedGroup, iCol_MaxNumLedPerGroup + 1);
                dwNumLedGroup = 0x00000008;
            }

            // The active pattern is read from the device, not passed in. It gates the whole write
            // and is the pattern given to Allocate.
            Pattern = (CTHIDRpALibrary.CTLED_Pattern)GetCurrentActiveLEDPattern();

            // With either colour-cycle pattern active, the method returns false without allocating
            // anything or writing to the device.
            if (Pattern != CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_RAINBOW_COLOUR_CYCLE && Pattern!= CTLED_Pattern.CTLED_PATTERN_COLOUR_CYCLE)
            {

                // Exactly one colour layer per group is sent, so only column 0 of arrayColour
                // reaches the device. The column 1 values are built but never copied.
                uint dwNumLedColourIntenseLayersForLedGroup = 1;
                CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetTalrerioLedColour hParam = new CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetTalrerioLedColour();
                hParam.colourLed.dwNumLedGroups = dwNumLedGroup;
                // pParam is unmanaged memory owned by this method. It is freed after the allocate
                // block on the normal path and inside the catch on the exception path.
                IntPtr pParam = Marshal.AllocHGlobal(Marshal.SizeOf(hParam));
                Marshal.StructureToPtr(hParam, pParam, false);
                uint dwGetLedGroupIndex = 0x00000000;
                uint dwSetLedGroupIndex = uint.MaxValue;

                // If allocation fails, the loop and Set are skipped, dwFlags stays E_FAIL, and the
                // method frees pParam and returns false.
                if (HIDCtrl.AllocateLedGroupingPatternAndColour(pParam, dwGetLedGroupIndex, dwSetLedGroupIndex, Pattern, dwNumLedGroup, dwFlagForFillupLedGroupingPatternAndColour) == HRes.S_OK)
                {

                    // For each group, the method marshals its LED indexes and its colour layer,
                    // then fills that group into pParam. The first failing group ends the loop,
                    // Set is skipped, and Deallocate still runs.
                    for (System.UInt32 dwGroupIndex = 0; dwGroupIndex < dwNumLedGroup; dwGroupIndex++)
                    {
                        // Example: solo Avenger reads columns 1 to 49 of its single 50-wide row.
                        // The other layouts read iCol_MaxNumLedPerGroup entries after the count,
                        // which is why they were expanded to that width plus one.
                        int iColLength = iCol_MaxNumLedPerGroup;
                        if (Device == "Avenger" && colorMode == "SoloColorFill")
                        {
                            iColLength = 49;
                        }
                        int[] ledArray = new int[iColLength]; // the index of Led starts from 1 in each row of arrayLedGrouping

                        for (int i = 0; i < iColLength; i++)
                        {
                            // The i + 1 offset skips the count stored in column 0.
                            ledArray[i] = arrayLedGrouping[dwGroupIndex, i + 1];
                        }
                        // The buffer holds iColLength 32-bit ints, and Marshal.Copy fills it from
                        // ledArray. It is released once Fillup returns S_OK.
                        pArray_LedGrouping = Marshal.AllocHGlobal(Marshal.SizeOf(ledArray[0]) * iColLength);
                        Marshal.Copy(ledArray, 0, pArray_LedGrouping, iColLength);
                        int iRowlength = iRow_MaxNumLedGroup;
                        if (Device == "Avenger" && colorMode == "SoloColorFill")
                        {
                            // Solo mode builds a one-row colour table, so the only group index, 0,
                            // stays in range.
                            iRowlength = 1;
                        } 
                        // The table is rebuilt with the same contents on every pass, but only row
                        // dwGroupIndex is read.
                        CTHIDRpALibrary.CTColour[,] arrayColour = new CTHIDRpALibrary.CTColour[iRowlength, iCol_MaxNumColourLayer];

                        // Row 0 takes the colour stored by FillClolorByGroup("ColorGroupZero",
                        // ...).
                        arrayColour[0, 0].bAlpha = GroupAlpha;
                        arrayColour[0, 0].bRed = GroupRed;
                        arrayColour[0, 0].bGreen = GroupGreen;
                        arrayColour[0, 0].bBlue = GroupBlue;
                        arrayColour[0, 1].bAlpha = 0xFF;
                        arrayColour[0, 1].bRed = 0x78;
                        arrayColour[0, 1].bGreen = 0x9A;
                        arrayColour[0, 1].bBlue = 0xBC;

                        // Rows 1 to 7 take group slots 1 to 7, in the same order FillClolorByGroup
                        // fills them. The solo one-row table skips this block.
                        if (iRowlength > 1 && iRowlength <= 8)
                        {

                            arrayColour[1, 0].bAlpha = GroupAlpha1;
                            arrayColour[1, 0].bRed = GroupRed1;
                            arrayColour[1, 0].bGreen = GroupGreen1;
                            arrayColour[1, 0].bBlue = GroupBlue1;
                            arrayColour[1, 1].bAlpha = 0xFF;
                            arrayColour[1, 1].bRed = 0x44;
                            arrayColour[1, 1].bGreen = 0x55;
                            arrayColour[1, 1].bBlue = 0x66;

                            arrayColour[2, 0].bAlpha = GroupAlpha2;
                            arrayColour[2, 0].bRed = GroupRed2;
                            arrayColour[2, 0].bGreen = GroupGreen2;
                            arrayColour[2, 0].bBlue = GroupBlue2;
                            arrayColour[2, 1].bAlpha = 0xAA;
                            arrayColour[2, 1].bRed = 0xBB;
                            arrayColour[2, 1].bGreen = 0xCC;
                            arrayColour[2, 1].bBlue = 0xDD;

                            arrayColour[3, 0].bAlpha = GroupAlpha3;
                            arrayColour[3, 0].bRed = GroupRed3;
                            arrayColour[3, 0].bGreen = GroupGreen3;
                            arrayColour[3, 0].bBlue = GroupBlue3;
                            arrayColour[3, 1].bAlpha = 0xAA;
                            arrayColour[3, 1].bRed = 0xBB;
                            arrayColour[3, 1].bGreen = 0xCC;
                            arrayColour[3, 1].bBlue = 0xDD;


                            arrayColour[4, 0].bAlpha = GroupAlpha4;
                            arrayColour[4, 0].bRed = GroupRed4;
                            arrayColour[4, 0].bGreen = GroupGreen4;
                            arrayColour[4, 0].bBlue = GroupBlue4;
                            arrayColour[4, 1].bAlpha = 0xAA;
                            arrayColour[4, 1].bRed = 0xBB;
                            arrayColour[4, 1].bGreen = 0xCC;
                            arrayColour[4, 1].bBlue = 0xDD;

                            arrayColour[5, 0].bAlpha = GroupAlpha5;
                            arrayColour[5, 0].bRed = GroupRed5;
                            arrayColour[5, 0].bGreen = GroupGreen5;
                            arrayColour[5, 0].bBlue = GroupBlue5;
                            arrayColour[5, 1].bAlpha = 0xAA;
                            arrayColour[5, 1].bRed = 0xBB;
                            arrayColour[5, 1].bGreen = 0xCC;
                            arrayColour[5, 1].bBlue = 0xDD;

                            arrayColour[6, 0].bAlpha = GroupAlpha6;
                            arrayColour[6, 0].bRed = GroupRed6;
                            arrayColour[6, 0].bGreen = GroupGreen6;
                            arrayColour[6, 0].bBlue = GroupBlue6;
                            arrayColour[6, 1].bAlpha = 0xAA;
                            arrayColour[6, 1].bRed = 0xBB;
                            arrayColour[6, 1].bGreen = 0xCC;
                            arrayColour[6, 1].bBlue = 0xDD;

                            arrayColour[7, 0].bAlpha = GroupAlpha7;
                            arrayColour[7, 0].bRed = GroupRed7;
                            arrayColour[7, 0].bGreen = GroupGreen7;
                            arrayColour[7, 0].bBlue = GroupBlue7;
                            arrayColour[7, 1].bAlpha = 0xAA;
                            arrayColour[7, 1].bRed = 0xBB;
                            arrayColour[7, 1].bGreen = 0xCC;
                            arrayColour[7, 1].bBlue = 0xDD;
                        }

                        // Copies the first dwNumLedColourIntenseLayersForLedGroup entries of this
                        // group's row, which is one entry here.
                        CTHIDRpALibrary.CTColour[] colourArray = new CTHIDRpALibrary.CTColour[iCol_MaxNumColourLayer];

                        for (int j = 0; j < dwNumLedColourIntenseLayersForLedGroup; j++)
                            colourArray[j] = arrayColour[dwGroupIndex, j];
                        // Room is reserved for iCol_MaxNumColourLayer structs, but only the first
                        // layers are written. Layer i goes at byte offset SizeOf(CTColour) * i, so
                        // layer 0 sits at the start of the buffer.
                        pArray_LedColourLayer = Marshal.AllocHGlobal(Marshal.SizeOf(colourArray[0]) * iCol_MaxNumColourLayer);
                        for (int i = 0; i < dwNumLedColourIntenseLayersForLedGroup; i++)
                            Marshal.StructureToPtr(colourArray[i], (IntPtr)((Int64)pArray_LedColourLayer + Marshal.SizeOf(colourArray[0]) * i), false);

                        // The count from column 0 (49, 7 or 1) tells Fillup how many ints to read
                        // from pArray_LedGrouping. The per-group pattern is passed as the
                        // all-bits-set value, while Allocate received the real Pattern.
                        dwFlags = HIDCtrl.FillupLedGroupingPatternAndColour(pParam, dwGroupIndex, (uint)arrayLedGrouping[dwGroupIndex, 0], pArray_LedGrouping, unchecked((CTHIDRpALibrary.CTLED_Pattern)uint.MaxValue), dwNumLedColourIntenseLayersForLedGroup, pArray_LedColourLayer, dwFlagForFillupLedGroupingPatternAndColour);

                        // Stops at the first failing group, and dwFlags carries that code to the
                        // checks below.
                        if (dwFlags != HRes.S_OK)
                            break;
                        Marshal.FreeHGlobal(pArray_LedGrouping);
                        Marshal.FreeHGlobal(pArray_LedColourLayer);
                    }
                    if (dwFlags == HRes.S_OK)
                    {
                        try
                        {
                            // Sends the assembled structure to the device. This runs only if every
                            // group filled successfully.
                            dwFlags = HIDCtrl.SetDeviceControlParam(SETDEVICECONTROL_Msg.CT_SET_TALRERIO_LED_COLOUR, pParam, dwFlagForFillupLedGroupingPatternAndColour);
                        }
                        catch (Exception ex)
                        {
                            // On an exception, the library structure and pParam are both released
                            // here before returning, because the common cleanup below is skipped.
                            HIDCtrl.DeallocateLedGroupingPatternAndColour(pParam, dwFlagForFillupLedGroupingPatternAndColour);
                            Marshal.FreeHGlobal(pParam);
                            Util.PrintDebug(ex.Message);
                            return false;
                        }
                    }
                    // the following line is important to be called when done with SetDeviceControlParam with parameter CT_SET_TALRERIO_LED_COLOUR.
                    HIDCtrl.DeallocateLedGroupingPatternAndColour(pParam, dwFlagForFillupLedGroupingPatternAndColour);

                }
                Marshal.FreeHGlobal(pParam);

                // True only when allocation, every Fillup and the Set call all returned S_OK.
                if (dwFlags == HRes.S_OK)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else 
            {
                // Reached only for the two colour-cycle patterns.
                return false;
            }
        }


        /// <summary>
        /// Returns the cached NumLEDGroup without any device I/O when it is nonzero; APattern is
        /// ignored in that case. A cache value of 0 means unknown, so a device that reports 0
        /// groups is queried again on every call.
        /// </summary>
        public bool GetLEDGroupNum(CTLED_Pattern APattern, ref uint dwNumLedGroup)
        {

            

            if (NumLEDGroup != 0x00000000)
            {
                
                dwNumLedGroup = NumLEDGroup;
                return true;
            }
            else
            {
                
                uint dwFlags = HRes.E_FAIL;
                uint dwFlagForGetDeviceControlParamOnLedGrouping = 0x00000000;
                uint dwGetLedGroupIndex = 0x00000000;
                uint dwSetLedGroupIndex = uint.MaxValue;

                CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetTalrerioLedColour hParam = new CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetTalrerioLedColour();

                IntPtr pParam = Marshal.AllocHGlobal(Marshal.SizeOf(hParam));
                Marshal.StructureToPtr(hParam, pParam, false);


   
                // Initialise, Get, Retrieve and Release must run in this order on the same pParam,
                // all with the same zero flag.
                dwFlags = HIDCtrl.InitialiseLedColourStructure(pParam, dwGetLedGroupIndex, dwSetLedGroupIndex, APattern, dwFlagForGetDeviceControlParamOnLedGrouping);

                if (dwFlags == HRes.S_OK)
                {
                    dwFlags = HIDCtrl.GetDeviceControlParam(GETDEVICECONTROL_Msg.CT_GET_TALRERIO_LED_COLOUR, pParam, dwFlagForGetDeviceControlParamOnLedGrouping);
                    if (dwFlags == HRes.S_OK)
                    {

                        uint retrieveNumLedGroups = 0x00000000;
                        // If retrieving the count fails, 0 is stored, so the cache stays unset and
                        // the next call queries the device again.
                        dwFlags = HIDCtrl.RetrieveNumLedGroupsFromColourStructure(pParam, ref retrieveNumLedGroups, dwFlagForGetDeviceControlParamOnLedGrouping);
                        if (dwFlags != HRes.S_OK)
                        {
                            
                            retrieveNumLedGroups = 0x00000000;
                        }
                        NumLEDGroup = retrieveNumLedGroups;
      
                    }
                    // Release runs only when initialisation succeeded, whether or not Get did.
                    HIDCtrl.ReleaseLedColourStructure(pParam, dwFlagForGetDeviceControlParamOnLedGrouping);
                }
                Marshal.FreeHGlobal(pParam);
                
                // This branch starts with NumLEDGroup at 0 and changes it only after a successful
                // Get, so on any failure the caller receives 0.
                dwNumLedGroup = NumLEDGroup;

                return dwFlags == HRes.S_OK;
            }
        }


        /// <summary>
        /// The first thing the method does is overwrite the cached group count with the requested
        /// one, even when it later returns false because of a cycle pattern. A count of 1 selects
        /// the single 49-LED group; any other count selects the seven-group table. dwNumLedGroup
        /// must not exceed the expanded row count, iRow_MaxNumLedGroup, or indexing throws. A count
        /// of 0 skips the loop, leaves E_FAIL and returns false.
        /// </summary>
        public bool SetLEDGroupNum(CTHIDRpALibrary.CTLED_Pattern APattern, uint dwNumLedGroup)
        {

            uint dwFlags = HRes.E_FAIL;
            uint dwFlagForFillupLedGroupingPatternAndColour = 0x00000000;
            NumLEDGroup = dwNumLedGroup;
            int[,] arrayLedGrouping = null; 
            
            
            if (dwNumLedGroup == 0x00000001)
            {
                arrayLedGrouping = new int[,] {
						  { 49,  0,  1,  2,  3,  4,  5,  6,  7,  8,  9,  10,     11,    12,    13,    14,    15,    16,    17,    18,    19,    20, 21,  22,  23,  24,  25,  26,  27,  28,  29,  30, 31,  32,  33,  34,  35,  36,  37,  38,  39,  40, 41,  42,  43,  44,  45,  46,  47,  48 }
					};
            }
            else
            {
                arrayLedGrouping = ExpandLedGrouping(new int[,] {
						  { 7,  0,  1,  2,  3,  4,  5,  6 },
						  { 7,  7,  8,  9,  10,     11,    12,    13  },
						  { 7,  14,  15,  16,  17,  18,  19,  20 },
						  { 7,  21,  22,  23,  24,  25,  26,  27 },
						  { 7,  28,  29,  30,  31,  32,  33,  34 },
						  { 7,  35,  36,  37,  38,  39,  40,  41 },
						  { 7,  42,  43,  44,  45,  46,  47,  48 },
						  { 7,  0,  0,  0,  0,  0,  0,  0  }
					}, iRow_MaxNumLedGroup, iCol_MaxNumLedPerGroup + 1);
            }
            
            CTHIDRpALibrary.CTLED_Pattern Pattern;
            Pattern = APattern;
                  
            if (Pattern != CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_RAINBOW_COLOUR_CYCLE && Pattern!= CTLED_Pattern.CTLED_PATTERN_COLOUR_CYCLE)
            {
                // Zero colour layers are used, so this write changes grouping only and builds no
                // colour buffer.
                uint dwNumLedColourIntenseLayersForLedGroup = 0x00000000;
                CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetTalrerioLedColour hParam = new CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetTalrerioLedColour();
                hParam.colourLed.dwNumLedGroups = dwNumLedGroup;
                IntPtr pParam = Marshal.AllocHGlobal(Marshal.SizeOf(hParam));
                Marshal.StructureToPtr(hParam, pParam, false);
                uint dwGetLedGroupIndex = 0x00000000;
                uint dwSetLedGroupIndex = uint.MaxValue;

                if (HIDCtrl.AllocateLedGroupingPatternAndColour(pParam, dwGetLedGroupIndex, dwSetLedGroupIndex, Pattern, dwNumLedGroup, dwFlagForFillupLedGroupingPatternAndColour) == HRes.S_OK)
                {

                    // Same per-group marshalling as LEDGrouping_ForAvenger, but the layout is
                    // chosen by the count instead of by device name.
                    for (System.UInt32 dwGroupIndex = 0; dwGroupIndex < dwNumLedGroup; dwGroupIndex++)
                    {
                        int iColLength = iCol_MaxNumLedPerGroup;
                        
                        // Matches the single 50-wide row built for a count of 1.
                        if (dwNumLedGroup == 0x00000001)
                        {
                            iColLength = 49;
                        }
                        int[] ledArray = new int[iColLength]; 

                        for (int i = 0; i < iColLength; i++)
                        {
                            ledArray[i] = arrayLedGrouping[dwGroupIndex, i + 1];
                        }

                        pArray_LedGrouping = Marshal.AllocHGlobal(Marshal.SizeOf(ledArray[0]) * iColLength);
                        Marshal.Copy(ledArray, 0, pArray_LedGrouping, iColLength);
                 
                        dwFlags = HIDCtrl.FillupLedGroupingPatternAndColour(pParam, dwGroupIndex, (uint)arrayLedGrouping[dwGroupIndex, 0], pArray_LedGrouping, unchecked((CTHIDRpALibrary.CTLED_Pattern)uint.MaxValue), dwNumLedColourIntenseLayersForLedGroup, pArray_LedColourLayer, dwFlagForFillupLedGroupingPatternAndColour);
                        if (dwFlags != HRes.S_OK)
                            break;
                        // Only the LED index buffer is allocated per group here, so it is the only
                        // one freed.
                        Marshal.FreeHGlobal(pArray_LedGrouping);
                
                    }
                    if (dwFlags == HRes.S_OK)
                    {
                        try
                        {
                            dwFlags = HIDCtrl.SetDeviceControlParam(SETDEVICECONTROL_Msg.CT_SET_TALRERIO_LED_COLOUR, pParam, dwFlagForFillupLedGroupingPatternAndColour);
                        }
                        catch (Exception ex)
                        { 
                            Util.PrintDebug(ex.Message);
                            return false;
                        } 
                    }
                    
                    // Releases the library-side grouping structure after Set, or after a failed
                    // Fillup.
                    HIDCtrl.DeallocateLedGroupingPatternAndColour(pParam, dwFlagForFillupLedGroupingPatternAndColour);
                    
                }
                Marshal.FreeHGlobal(pParam);
               
            }
            else
            return false;

            // Also false when allocation failed, since dwFlags then still holds E_FAIL.
            return dwFlags == HRes.S_OK;
        }

  
        /// <summary>
        /// Starts a set request with every fIgnore flag true and copies the instance's
        /// dwFlagForApplySettings into it.
        /// </summary>
        private void InitGetSetLedV2Settings(ref CTHIDRpALibrary.SETGENERALCONTROLPARAM_SetLedV2Settings SetAudioPromptCtrl)
        {
            SetAudioPromptCtrl.fIgnoreProfileID = true;
            SetAudioPromptCtrl.fIgnoreMasterLedState = true;
            SetAudioPromptCtrl.fIgnorePattern = true;
            SetAudioPromptCtrl.fIgnorePatternDirection = true;
            SetAudioPromptCtrl.fIgnorePatternDirectionFlag = true;
            SetAudioPromptCtrl.fIgnorePeriodicTime = true;
            SetAudioPromptCtrl.fIgnoreColour = true;
            SetAudioPromptCtrl.dwFlagForApplySettings = dwFlagForApplySettings;
        }

        /// <summary>
        /// The overload for the get request sets the same ignore flags and also asks for cached
        /// values where they are available. It has no apply flag to copy.
        /// </summary>
        private void InitGetSetLedV2Settings(ref CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings paramHid)
        {
            paramHid.fIgnoreProfileID = true;
            paramHid.fIgnoreMasterLedState = true;
            paramHid.fIgnorePattern = true;
            paramHid.fIgnorePatternDirection = true;
            paramHid.fIgnorePatternDirectionFlag = true;
            paramHid.fIgnorePeriodicTime = true;
            paramHid.fIgnoreColour = true;
            paramHid.fGetFromCacheIfAvailableInsteadOfFromDevice = true;
        }

        /// <summary>
        /// "ColorLayerSolo" writes the KBSolo fields. "ColorLayerZero" to "ColorLayerSeven" write
        /// layers 0 to 7 of the KBGroup0 fields. Unknown strings, null included, change nothing.
        /// </summary>
        public void FillClolorByLayer(string ColorMode, byte GAlpha, byte GRed, byte GGreen, byte GBlue)
        {
            switch (ColorMode)
            {
                case "ColorLayerSolo":
                    KBSoloAlpha0 = GAlpha;
                    KBSoloRed0 = GRed;
                    KBSoloGreen0 = GGreen;
                    KBSoloBlue0 = GBlue;
                    break;
                case "ColorLayerZero":
                    KBGroup0Alpha0 = GAlpha;
                    KBGroup0Red0 = GRed;
                    KBGroup0Green0 = GGreen;
                    KBGroup0Blue0 = GBlue;
                    break;
                case "ColorLayerOne":
                    this.KBGroup0Alpha1 = GAlpha;
                    this.KBGroup0Red1 = GRed;
                    this.KBGroup0Green1 = GGreen;
                    this.KBGroup0Blue1 = GBlue;
                    break;
                case "ColorLayerTwo":
                    this.KBGroup0Alpha2 = GAlpha;
                    this.KBGroup0Red2 = GRed;
                    this.KBGroup0Green2 = GGreen;
                    this.KBGroup0Blue2 = GBlue;
                    break;
                case "ColorLayerThree":
                    this.KBGroup0Alpha3 = GAlpha;
                    this.KBGroup0Red3 = GRed;
                    this.KBGroup0Green3 = GGreen;
                    this.KBGroup0Blue3 = GBlue;
                    break;
                case "ColorLayerFour":
                    this.KBGroup0Alpha4 = GAlpha;
                    this.KBGroup0Red4 = GRed;
                    this.KBGroup0Green4 = GGreen;
                    this.KBGroup0Blue4 = GBlue;
                    break;
                case "ColorLayerFive":
                    this.KBGroup0Alpha5 = GAlpha;
                    this.KBGroup0Red5 = GRed;
                    this.KBGroup0Green5 = GGreen;
                    this.KBGroup0Blue5 = GBlue;
                    break;
                case "ColorLayerSix":
                    this.KBGroup0Alpha6 = GAlpha;
                    this.KBGroup0Red6 = GRed;
                    this.KBGroup0Green6 = GGreen;
                    this.KBGroup0Blue6 = GBlue;
                    break;
                case "ColorLayerSeven":
                    this.KBGroup0Alpha7 = GAlpha;
                    this.KBGroup0Red7 = GRed;
                    this.KBGroup0Green7 = GGreen;
                    this.KBGroup0Blue7 = GBlue;
                    break;
            }//end of switch
        }

        public bool LEDGrouping_SoloForKeyboard()
        {
            
            // Breathing pattern on one group, with direction and direction flag cast from -1 (all
            // bits set) and a timing of 0.
            return LEDGrouping_OneLEDGroupForKeyboard(CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_BREATHING, unchecked((CTHIDRpALibrary.CTLED_PatternDirection)(-1)), unchecked((CTHIDRpALibrary.CTLED_PatternDirectionFlag)(-1)), 0x00000000);

        }

        //Draven
        public bool LEDGrouping_SoloForDraven()
        {

            // The same arguments as the keyboard solo call, sent to the Draven one-group helper.
            return LEDGrouping_OneLEDGroupForInternalDraven(CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_BREATHING, unchecked((CTHIDRpALibrary.CTLED_PatternDirection)(-1)), unchecked((CTHIDRpALibrary.CTLED_PatternDirectionFlag)(-1)), 0x00000000); ;

        }

        /// <summary>
        /// SPIN, BREATHING and PULSATE honour the global flag: global uses one group, otherwise
        /// eight. COLOUR_CYCLE and COLOUR always use one group. Every other pattern, rainbow
        /// included, returns false without a device call.
        /// </summary>
        public bool LEDGrouping_PatternForKeyboard(bool AGolbalPatternMode, CTHIDRpALibrary.CTLED_Pattern APattern, CTHIDRpALibrary.CTLED_PatternDirection APatternDirection, CTHIDRpALibrary.CTLED_PatternDirectionFlag ADirectionFlag, uint ATimingBPS)
        {

            if (APattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_SPIN || APattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_BREATHING || APattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_PULSATE)
            {
                // On a mouse, SPIN is forced onto the eight-group path whatever the caller asked
                // for.
                if (nDeviceCategory == DeviceCategory.Mouse)
                {
                    if (APattern == CTLED_Pattern.CTLED_PATTERN_SPIN)
                    {
                        AGolbalPatternMode = false;
                    }
                }
                   
                if (AGolbalPatternMode)
                {
                    return LEDGrouping_OneLEDGroupForKeyboard(APattern, APatternDirection, ADirectionFlag, ATimingBPS);
                }
                else
                {
                    return LEDGrouping_EightLEDGroupForKeyboard(APattern, APatternDirection, ADirectionFlag, ATimingBPS);
                }
                
            }
            else if (APattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_COLOUR_CYCLE || APattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_COLOUR)
                return LEDGrouping_OneLEDGroupForKeyboard(APattern, APatternDirection, ADirectionFlag, ATimingBPS);
            else
                return false;
        }

        //Draven
        public bool LEDGrouping_PatternForInternalDraven(bool AGolbalPatternMode, CTHIDRpALibrary.CTLED_Pattern APattern, CTHIDRpALibrary.CTLED_PatternDirection APatternDirection, CTHIDRpALibrary.CTLED_PatternDirectionFlag ADirectionFlag, uint ATimingBPS)
        {

            // The Draven router forces SPIN onto the five-group path on every device. In global
            // mode, BREATHING and PULSATE use the keyboard one-group helper. COLOUR, COLOUR_CYCLE
            // and rainbow each have their own Draven call, and any other pattern returns false.
            if (APattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_SPIN || APattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_BREATHING || APattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_PULSATE)
            {
                
                if (APattern == CTLED_Pattern.CTLED_PATTERN_SPIN)
                {
                    AGolbalPatternMode = false;
                }


                if (AGolbalPatternMode)
                {
                    return LEDGrouping_OneLEDGroupForKeyboard(APattern, APatternDirection, ADirectionFlag, ATimingBPS);
                }
                else
                {
                    return LEDGrouping_FiveLEDGroupForDraven(APattern, APatternDirection, ADirectionFlag, ATimingBPS);
                }
                
            
            }
            else if (APattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_COLOUR)
            {
                return LEDGrouping_OneLEDGroupForInternalDraven(APattern, APatternDirection, ADirectionFlag, ATimingBPS);
            }
            else if (APattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_COLOUR_CYCLE)
            {
                // The argument order differs from the router's own: the direction flag comes
                // before the direction here.
                return SetCyclePattern_Draven(APattern, ADirectionFlag, APatternDirection, ATimingBPS);
            }
            else if (APattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_RAINBOW_COLOUR_CYCLE)
            {

                // Direction and direction flag are cast from -1, while the ignore flags below are
                // all true.
                CTHIDRpALibrary.CTLED_PatternDirection dwAPatternDirection = unchecked((CTHIDRpALibrary.CTLED_PatternDirection)(-1));
                CTHIDRpALibrary.CTLED_PatternDirectionFlag dwADirectionFlag = unchecked((CTHIDRpALibrary.CTLED_PatternDirectionFlag)(-1));
                bool fIgnoreProfileID = true;
                bool fIgnoreMasterLedState = true;
                bool fIgnorePeriodicTime = true;

                // The shared global-mode flag is set before the call and stays set even if the
                // call returns false.
                bGlobalPatternMode = true;

                return SetPatternAllKey_Draven(false, APattern, fIgnoreMasterLedState, dwADirectionFlag, fIgnorePeriodicTime, dwAPatternDirection, true, 0x00000000, fIgnoreProfileID);
                
            }
            else
                return false;
        }
    }//end of Library class
}//end of SBConnect2.AE9.Library namespace
