/*
 * Pushes keyboard and logo LED colour settings to the device by building one native settings block
 * per request and sending it through HIDCtrl. Each method follows the same order: fill a
 * SETGENERALCONTROLPARAM_SetLedV2Settings value, copy it into unmanaged memory, have HIDCtrl
 * allocate the group table 76 bytes into that block, fill each group with LED indices, a pattern
 * and colour layers, send the block, then release the group table and the block. The private
 * methods apply one whole-keyboard group, the X logo, or a fixed eight-group or seven-group
 * layout. The public overloads give every listed key its own group. They share instance state:
 * profile IDs, availability flags, stored KBSolo/KBGroup0 colours, the scratch pointers
 * pArray_LedGrouping and pArray_LedColourLayer, and bGlobalPatternMode, which each call
 * overwrites.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using CTHIDRpALibrary;
using Talrerio.Platform.Devices;

namespace Talrerio.Platform.HIDMgr
{
    public partial class HIDControl
    {
        #region LED Grouping

        /// <summary>
        /// Applies one pattern to the keyboard as a single group in global pattern mode and returns
        /// true only when every native call in the chain returns S_OK. A solid pattern sends one
        /// colour layer taken from the KBSolo fields. Any other pattern sends seven layers taken
        /// from the KBGroup0 fields 0 to 6.
        /// </summary>
        private bool LEDGrouping_OneLEDGroupForKeyboard(CTLED_Pattern APattern, CTLED_PatternDirection APatternDirection, CTLED_PatternDirectionFlag ADirectionFlag, uint ATimingBPS)
        {

            #region LED grouping data

            // Starts as E_FAIL, so if the native allocation step fails the method returns false
            // without sending anything.
            uint nResult = HRes.E_FAIL;
            uint nOutputParam = 0;

            // The grouping table has one row per group: column 0 holds the LED count and columns
            // 1..nArrayLength hold the LED indices. Here there is a single row of eight zeros, so
            // the count passed is 0 and the seven index slots are all 0.
            int[,] LedGroupingArray = null;
            uint nLedGroupNumber = 1;
            int nArrayLength = 7;
            #region Grouping Array
            LedGroupingArray = new int[nLedGroupNumber, nArrayLength + 1];
            LedGroupingArray[0, 0] = 0;
            #endregion

            // Seven colour layers by default. The solid case drops to one because only the first
            // slot is filled and sent for it.
            uint nLedColourLayerNumber = 7;
            if (APattern == CTLED_Pattern.CTLED_PATTERN_SOLID)
            {
                nLedColourLayerNumber = 1;
            }


            #endregion
            #region Set
            // The fields set after InitGetSetLedV2Settings override whatever it wrote to them. The
            // struct is copied into unmanaged memory only after every field is final.
            SETGENERALCONTROLPARAM_SetLedV2Settings ledSettig = new SETGENERALCONTROLPARAM_SetLedV2Settings();
            InitGetSetLedV2Settings(ref ledSettig);
            // Profile IDs are sent only when bSetProfileID is set. Otherwise the ignore flag tells
            // the device to skip them.
            ledSettig.fIgnoreProfileID = !bSetProfileID;
            ledSettig.dwProfileIDMain = nProfileMainID;
            ledSettig.dwProfileIDSub = nProfileSubID;
            ledSettig.fPersistent = true;

            // The master LED state (forced on) is applied only when the keyboard reports on/off
            // support through bKeyboardOnOffAvailable.
            ledSettig.fIgnoreMasterLedState = !bKeyboardOnOffAvailable;
            ledSettig.dwMasterLedState = (uint)CTLED_MasterTurnOn.CTLED_MASTERTURNON_ON;
            ledSettig.dwLedIndex = (uint)CTDeviceCategory.CTDEVICECATEGORY_ALLKEYBOARD;
            // Global pattern mode carries the pattern at the top level. That is why each group
            // below is filled with CTLED_PATTERN_IGNORE instead of APattern.
            ledSettig.fGlobalPatternMode = true;
            ledSettig.fIgnorePattern = false;
            ledSettig.patternLed = APattern;
            // Direction and direction flag are marked as ignored for every pattern except rainbow.
            // For example, a solid pattern sends both fields but flags them to be skipped.
            ledSettig.fIgnorePatternDirection = (APattern == CTLED_Pattern.CTLED_PATTERN_RAINBOW) ? false : true;
            ledSettig.directionLed = APatternDirection;
            ledSettig.fIgnorePatternDirectionFlag = (APattern == CTLED_Pattern.CTLED_PATTERN_RAINBOW) ? false : true;
            ledSettig.flagLedPatternDirection = ADirectionFlag;
            // The timing goes through the cycles-per-minute field, with milliseconds left at 0.
            ledSettig.fIgnorePeriodicTime = false;
            ledSettig.dwPeriodicTimeInMilliseconds = 0;
            ledSettig.dwPeriodicTimeInCyclesPerMinute = ATimingBPS;
            ledSettig.fIgnoreColour = false;

            // Records the mode just requested in the shared field, so other code in the class can
            // see whether the last request was global or per-group.
            bGlobalPatternMode = ledSettig.fGlobalPatternMode;
            // allocate memory for fixed length of GRP struct
            IntPtr pLedSetV2Data = Marshal.AllocHGlobal(Marshal.SizeOf(ledSettig));
            // copy it over
            Marshal.StructureToPtr(ledSettig, pLedSetV2Data, false);
            #endregion


            // The group table lives at byte offset 76 of the unmanaged settings block. Allocate,
            // Fillup and Deallocate must all get the same address, and they run only while
            // pLedSetV2Data is still allocated.
            if (HIDCtrl.AllocateLedV2GroupingPatternAndColour(pLedSetV2Data + 76, nLedGroupNumber, nOutputParam) == HRes.S_OK)
            {
                #region Fillup Grouping and Colour data
                for (int i = 0; i < nLedGroupNumber; i++)
                {
                    // Copies columns 1..nArrayLength of the current row into a flat array so
                    // Marshal.Copy can move it to unmanaged memory.
                    int[] arraygrouping = new int[nArrayLength];

                    for (int j = 0; j < nArrayLength; j++)
                        arraygrouping[j] = LedGroupingArray[i, j + 1];

                    // With no LED indices, a null pointer is passed instead of an empty buffer.
                    // This also avoids calling SizeOf on a zero-length array's first element.
                    if (nArrayLength == 0)
                    {
                        pArray_LedGrouping = IntPtr.Zero;
                    }
                    else
                    {
                        pArray_LedGrouping = Marshal.AllocHGlobal((Marshal.SizeOf(arraygrouping[0]) * nArrayLength));
                        Marshal.Copy(arraygrouping, 0, pArray_LedGrouping, nArrayLength);
                    }

                    // A single-row colour matrix is enough because this method has only one group.
                    CTColour[,] arrayColour = new CTColour[1,nLedColourLayerNumber];
                    if (APattern == CTLED_Pattern.CTLED_PATTERN_SOLID)
                    {
                        arrayColour[0,0].bAlpha = KBSoloAlpha0;
                        arrayColour[0,0].bRed = KBSoloRed0;
                        arrayColour[0,0].bGreen = KBSoloGreen0;
                        arrayColour[0,0].bBlue = KBSoloBlue0;
                    }
                    else
                    {
                        arrayColour[0,0].bAlpha = KBGroup0Alpha0;
                        arrayColour[0,0].bRed = KBGroup0Red0;
                        arrayColour[0,0].bGreen = KBGroup0Green0;
                        arrayColour[0,0].bBlue = KBGroup0Blue0;


                        arrayColour[0,1].bAlpha = KBGroup0Alpha1;
                        arrayColour[0,1].bRed = KBGroup0Red1;
                        arrayColour[0,1].bGreen = KBGroup0Green1;
                        arrayColour[0,1].bBlue = KBGroup0Blue1;


                        arrayColour[0,2].bAlpha = KBGroup0Alpha2;
                        arrayColour[0,2].bRed = KBGroup0Red2;
                        arrayColour[0,2].bGreen = KBGroup0Green2;
                        arrayColour[0,2].bBlue = KBGroup0Blue2;


                        arrayColour[0,3].bAlpha = KBGroup0Alpha3;
                        arrayColour[0,3].bRed = KBGroup0Red3;
                        arrayColour[0,3].bGreen = KBGroup0Green3;
                        arrayColour[0,3].bBlue = KBGroup0Blue3;

                        arrayColour[0,4].bAlpha = KBGroup0Alpha4;
                        arrayColour[0,4].bRed = KBGroup0Red4;
                        arrayColour[0,4].bGreen = KBGroup0Green4;
                        arrayColour[0,4].bBlue = KBGroup0Blue4;

                        arrayColour[0,5].bAlpha = KBGroup0Alpha5;
                        arrayColour[0,5].bRed = KBGroup0Red5;
                        arrayColour[0,5].bGreen = KBGroup0Green5;
                        arrayColour[0,5].bBlue = KBGroup0Blue5;

                        arrayColour[0,6].bAlpha = KBGroup0Alpha6;
                        arrayColour[0,6].bRed = KBGroup0Red6;
                        arrayColour[0,6].bGreen = KBGroup0Green6;
                        arrayColour[0,6].bBlue = KBGroup0Blue6;
                    }

                  
                     // Flattens row i of the matrix into a one-dimensional array. With one group,
                     // i is always 0 here.
                     CTColour[] arrayColour1 = new CTColour[nLedColourLayerNumber];
                    for (int ii = 0; ii < nLedColourLayerNumber; ii++)
                    {
                        arrayColour1[ii] = arrayColour[i, ii];

                    }
                    // Lays the colours out back to back in unmanaged memory, each at index times
                    // the marshalled size of one CTColour. For example, with seven layers, layer 3
                    // starts at 3 × SizeOf bytes.
                    pArray_LedColourLayer = Marshal.AllocHGlobal(Marshal.SizeOf(arrayColour1[0]) * (int)nLedColourLayerNumber);
                    for (int ii = 0; ii < nLedColourLayerNumber; ii++)
                    {
                        Marshal.StructureToPtr(arrayColour1[ii], pArray_LedColourLayer + Marshal.SizeOf(arrayColour1[0]) * ii, false);
                    }

                    #endregion

                    // Fills group i with its LED count (column 0 of the grouping row), the index
                    // buffer and the colour layers. The pattern is ignored per group because the
                    // global pattern applies.
                    nResult = HIDCtrl.FillupLedV2GroupingPatternAndColour(pLedSetV2Data + 76, (uint)i, (uint)LedGroupingArray[i, 0],
                                                                           pArray_LedGrouping, CTLED_Pattern.CTLED_PATTERN_IGNORE, nLedColourLayerNumber, pArray_LedColourLayer, nOutputParam);
                    // Leaves the loop on the first failed group, so the settings are not sent and
                    // nResult carries the failure to the return value.
                    if (nResult != HRes.S_OK)
                        break;
                    Marshal.FreeHGlobal(pArray_LedGrouping);
                    Marshal.FreeHGlobal(pArray_LedColourLayer);
                }

                // The settings block is sent to the device only after every group was filled
                // successfully.
                if (nResult == HRes.S_OK)
                {
                    nResult = HIDCtrl.SetGeneralControlParam(SETGENERALCONTROL_Msg.CTHIDRPA_SETGENERALCONTROLMSG_LED_V2GROUP_RGBSETTINGS, pLedSetV2Data, nOutputParam);
                }
                #region De-Allocate memory

                // Releases the native group table whether or not sending succeeded. It must run
                // before the block it sits in is freed below.
                HIDCtrl.DeallocateLedGroupingPatternAndColour(pLedSetV2Data + 76, nOutputParam);
                #endregion

            }
            // Freed last, because the group table at offset 76 has already been released.
            Marshal.FreeHGlobal(pLedSetV2Data);
            if (nResult == HRes.S_OK)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Sends one pattern to the X logo LEDs using the same sequence as the whole-keyboard case,
        /// with the same colour rules. The difference is that the group carries no LED index list
        /// and targets CTDEVICECATEGORY_XLOGO. The result is true only when every native step
        /// returns S_OK.
        /// </summary>
        private bool LEDGrouping_XLogo(CTLED_Pattern APattern, CTLED_PatternDirection APatternDirection, CTLED_PatternDirectionFlag ADirectionFlag, uint ATimingBPS)
        {
            #region LED grouping data

            uint nResult = HRes.E_FAIL ;
            uint nOutputParam = 0;

            int[,] LedGroupingArray = null;
            uint nLedGroupNumber = 1;
            // Zero LED indices: the one grouping row holds only the count 0, so a null index
            // pointer is passed for the group.
            int nArrayLength = 0;
            #region Grouping Array
            LedGroupingArray = new int[nLedGroupNumber, nArrayLength + 1];
            LedGroupingArray[0, 0] = 0;
            #endregion

            uint nLedColourLayerNumber = 7;
            if (APattern == CTLED_Pattern.CTLED_PATTERN_SOLID)
            {
                nLedColourLayerNumber = 1;
            }


            #endregion
            #region Set
            SETGENERALCONTROLPARAM_SetLedV2Settings ledSettig = new SETGENERALCONTROLPARAM_SetLedV2Settings();
            InitGetSetLedV2Settings(ref ledSettig);
            ledSettig.fIgnoreProfileID = !bSetProfileID;
            ledSettig.dwProfileIDMain = nProfileMainID;
            ledSettig.dwProfileIDSub = nProfileSubID;
            ledSettig.fPersistent = true;

            ledSettig.fIgnoreMasterLedState = !bKeyboardOnOffAvailable;
            ledSettig.dwMasterLedState = (uint)CTLED_MasterTurnOn.CTLED_MASTERTURNON_ON;
            // The target category selects the logo LEDs rather than the keyboard, so no per-key
            // indices are needed.
            ledSettig.dwLedIndex = (uint)CTDeviceCategory.CTDEVICECATEGORY_XLOGO;
            ledSettig.fGlobalPatternMode = true;
            ledSettig.fIgnorePattern = false;
            ledSettig.patternLed = APattern;
            ledSettig.fIgnorePatternDirection = (APattern == CTLED_Pattern.CTLED_PATTERN_RAINBOW) ? false : true;
            ledSettig.directionLed = APatternDirection;
            ledSettig.fIgnorePatternDirectionFlag = (APattern == CTLED_Pattern.CTLED_PATTERN_RAINBOW) ? false : true;
            ledSettig.flagLedPatternDirection = ADirectionFlag;
            ledSettig.fIgnorePeriodicTime = false;
            ledSettig.dwPeriodicTimeInMilliseconds = 0;
            ledSettig.dwPeriodicTimeInCyclesPerMinute = ATimingBPS;
            ledSettig.fIgnoreColour = false;

            bGlobalPatternMode = ledSettig.fGlobalPatternMode;
            // allocate memory for fixed length of GRP struct
            IntPtr pLedSetV2Data = Marshal.AllocHGlobal(Marshal.SizeOf(ledSettig));
            // copy it over
            Marshal.StructureToPtr(ledSettig, pLedSetV2Data, false);
            #endregion

            // Same offset-76 group table as the other methods. One group is allocated.
            if (HIDCtrl.AllocateLedV2GroupingPatternAndColour(pLedSetV2Data + 76, nLedGroupNumber, nOutputParam) == HRes.S_OK)
            {
                #region Fillup Grouping and Colour data
                for (int i = 0; i < nLedGroupNumber; i++)
                {
                    int[] arraygrouping = new int[nArrayLength];

                    for (int j = 0; j < nArrayLength; j++)
                        arraygrouping[j] = LedGroupingArray[i, j + 1];

                    // Always taken here because nArrayLength is 0, so no index buffer is allocated
                    // and freeing the null pointer later does nothing.
                    if (nArrayLength == 0)
                    {
                        pArray_LedGrouping = IntPtr.Zero;
                    }
                    else
                    {
                        pArray_LedGrouping = Marshal.AllocHGlobal((Marshal.SizeOf(arraygrouping[0]) * nArrayLength));
                        Marshal.Copy(arraygrouping, 0, pArray_LedGrouping, nArrayLength);
                    } 
                    // A solid pattern fills one layer from the KBSolo colours. Other patterns fill
                    // seven layers from KBGroup0 colours 0 to 6, the same values the keyboard
                    // group uses.
                    CTColour[,] arrayColour = new CTColour[1,nLedColourLayerNumber];
                    if (APattern == CTLED_Pattern.CTLED_PATTERN_SOLID)
                    {
                        arrayColour[0,0].bAlpha = KBSoloAlpha0;
                        arrayColour[0,0].bRed = KBSoloRed0;
                        arrayColour[0,0].bGreen = KBSoloGreen0;
                        arrayColour[0,0].bBlue = KBSoloBlue0;
                    }
                    else
                    {
                        arrayColour[0,0].bAlpha = KBGroup0Alpha0;
                        arrayColour[0,0].bRed = KBGroup0Red0;
                        arrayColour[0,0].bGreen = KBGroup0Green0;
                        arrayColour[0,0].bBlue = KBGroup0Blue0;


                        arrayColour[0,1].bAlpha = KBGroup0Alpha1;
                        arrayColour[0,1].bRed = KBGroup0Red1;
                        arrayColour[0,1].bGreen = KBGroup0Green1;
                        arrayColour[0,1].bBlue = KBGroup0Blue1;


                        arrayColour[0,2].bAlpha = KBGroup0Alpha2;
                        arrayColour[0,2].bRed = KBGroup0Red2;
                        arrayColour[0,2].bGreen = KBGroup0Green2;
                        arrayColour[0,2].bBlue = KBGroup0Blue2;


                        arrayColour[0,3].bAlpha = KBGroup0Alpha3;
                        arrayColour[0,3].bRed = KBGroup0Red3;
                        arrayColour[0,3].bGreen = KBGroup0Green3;
                        arrayColour[0,3].bBlue = KBGroup0Blue3;

                        arrayColour[0,4].bAlpha = KBGroup0Alpha4;
                        arrayColour[0,4].bRed = KBGroup0Red4;
                        arrayColour[0,4].bGreen = KBGroup0Green4;
                        arrayColour[0,4].bBlue = KBGroup0Blue4;

                        arrayColour[0,5].bAlpha = KBGroup0Alpha5;
                        arrayColour[0,5].bRed = KBGroup0Red5;
                        arrayColour[0,5].bGreen = KBGroup0Green5;
                        arrayColour[0,5].bBlue = KBGroup0Blue5;

                        arrayColour[0,6].bAlpha = KBGroup0Alpha6;
                        arrayColour[0,6].bRed = KBGroup0Red6;
                        arrayColour[0,6].bGreen = KBGroup0Green6;
                        arrayColour[0,6].bBlue = KBGroup0Blue6;
                    }


                    CTColour[] arrayColour1 = new CTColour[nLedColourLayerNumber];
                    for (int ii = 0; ii < nLedColourLayerNumber; ii++)
                    {
                        arrayColour1[ii] = arrayColour[i, ii];

                    }
                    pArray_LedColourLayer = Marshal.AllocHGlobal(Marshal.SizeOf(arrayColour1[0]) * (int)nLedColourLayerNumber);
                    for (int ii = 0; ii < nLedColourLayerNumber; ii++)
                    {
                        Marshal.StructureToPtr(arrayColour1[ii], pArray_LedColourLayer + Marshal.SizeOf(arrayColour1[0]) * ii, false);
                    }

                    #endregion

                    // The group is filled with the ignore pattern because the global pattern set
                    // at the top level drives the logo.
                    nResult = HIDCtrl.FillupLedV2GroupingPatternAndColour(pLedSetV2Data + 76, (uint)i, (uint)LedGroupingArray[i, 0],
                                                                           pArray_LedGrouping, CTLED_Pattern.CTLED_PATTERN_IGNORE, nLedColourLayerNumber, pArray_LedColourLayer, nOutputParam);
                    if (nResult != HRes.S_OK)
                        break;
                    Marshal.FreeHGlobal(pArray_LedGrouping);
                    Marshal.FreeHGlobal(pArray_LedColourLayer);
                }

                if (nResult == HRes.S_OK)
                {
                    nResult = HIDCtrl.SetGeneralControlParam(SETGENERALCONTROL_Msg.CTHIDRPA_SETGENERALCONTROLMSG_LED_V2GROUP_RGBSETTINGS, pLedSetV2Data, nOutputParam);
                }
                #region De-Allocate memory

                HIDCtrl.DeallocateLedGroupingPatternAndColour(pLedSetV2Data + 76, nOutputParam);
                #endregion

            }
            Marshal.FreeHGlobal(pLedSetV2Data);
            if (nResult == HRes.S_OK)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Splits the LEDs into fixed groups and gives each group its own stored colour with the
        /// pattern applied per group (global mode off). A keyboard device gets eight groups of up
        /// to 19 key indices. Any other device category gets seven groups of up to two indices. It
        /// returns true only when every native step returns S_OK.
        /// </summary>
        private bool LEDGrouping_EightLEDGroupForKeyboard(CTLED_Pattern APattern, CTLED_PatternDirection APatternDirection, CTLED_PatternDirectionFlag ADirectionFlag, uint ATimingBPS)
        {


            #region LED grouping data

            uint nResult = HRes.E_FAIL;
            uint nOutputParam = 0;

            uint[,] LedGroupingArray = null;
            // Eight groups for a keyboard. The other branch lowers this to seven, and the loops,
            // the allocation and the colour matrix all follow this value.
            uint nLedGroupNumber = 8;
            int nArrayLength ;

            #region GroupingArray

          // The device category picks which grouping table and index width are used for every
          // later step.
          if (nDeviceCategory == DeviceCategory.Keyboard)
            {
                nArrayLength = 19;
                #region Grouping Array
                // Each row starts with the number of valid indices, followed by the key indices,
                // and is padded to 19 slots with uint.MaxValue. For example, the second row holds
                // count 15, then fifteen indices, then four padding values. The padding slots are
                // still copied to the device, but the count tells it how many to read.
                LedGroupingArray = new uint[,]{
									 { 16, 0x00000000,0x00000001,0x0000000D, 0x0000000E, 0x0000000F, 0x0000001D, 0x0000001E, 0x0000001F, 0x0000002C, 0x0000002D,0x0000003B, 0x0000003C,0x0000004A,0x0000004B,0x0000004C,0x0000003D,        uint.MaxValue,   uint.MaxValue,              uint.MaxValue},
									{15,        0x00000002,0x00000003,0x00000010,0x00000011,0x00000012,0x00000020,0x00000021,0x00000022,0x0000002E,0x0000002F,0x00000030,0x0000003E,0x0000003F, 0x00000040,0x0000004D,      uint.MaxValue,uint.MaxValue, uint.MaxValue, uint.MaxValue},
									{16,       0x00000004,0x00000005,0x00000006, 0x00000013,0x00000014,0x00000015,0x00000023,0x00000024,0x00000025,0x00000031,0x00000032,0x00000033,0x00000041,0x00000042,0x00000043,0x00000050,   uint.MaxValue,   uint.MaxValue,              uint.MaxValue},
									{15,		0x00000007, 0x00000008,0x00000016,0x00000017,0x00000018,0x00000026,0x00000027,0x00000028,0x00000034,0x00000035,0x00000036,0x00000044,0x00000045,0x00000046,0x00000054,      uint.MaxValue, uint.MaxValue, uint.MaxValue,  uint.MaxValue},
									{19, 		0x00000009,0x0000000A, 0x0000000B,0x0000000C,0x00000019,0x0000001A,0x0000001C,0x00000029,0x0000002A,0x0000002B,0x00000037,0x00000038,0x0000003A,0x00000047,0x00000049,0x00000055,0x00000056,0x00000057, 0x00000039 },
									{13,        0x0000006D,0x00000075,0x0000007D, 0x00000064, 0x00000063, 0x00000062, 0x0000006C, 0x0000006B, 0x0000006A, 0x00000073, 0x00000074, 0x0000007C, 0x0000007B, uint.MaxValue, uint.MaxValue, uint.MaxValue, uint.MaxValue,uint.MaxValue, uint.MaxValue},
									{17, 		0x00000061, 0x00000060, 0x0000005F, 0x0000005E,0x00000069, 0x00000068, 0x00000067, 0x00000066, 0x00000071, 0x00000070, 0x0000006F, 0x00000072, 0x00000078, 0x00000077, 0x00000076, 0x0000007A, 0x00000079, uint.MaxValue, uint.MaxValue },
								    {01,        0x0000007E, uint.MaxValue, uint.MaxValue, uint.MaxValue, uint.MaxValue, uint.MaxValue, uint.MaxValue, uint.MaxValue, uint.MaxValue, uint.MaxValue, uint.MaxValue, uint.MaxValue, uint.MaxValue, uint.MaxValue, uint.MaxValue, uint.MaxValue, uint.MaxValue, uint.MaxValue, uint.MaxValue} };
                #endregion


                #region Get Grouaping Settings
                #endregion
            }
            else
            {
                // Two index slots per row and seven groups. Rows with a single LED are padded with
                // uint.MaxValue.
                nArrayLength = 2;
                nLedGroupNumber = 7;
                #region Grouping Array  for A CL P
               
                // The table holds nine rows, but the fill loop runs only for nLedGroupNumber (7),
                // so only the first seven rows are sent.
                LedGroupingArray = new uint[,]{
                                    { 2, 0x0000000A,0x00000009}, //white box 9 and 10 index  0
                                    { 2, 0x00000008,0x00000007}, //white box 7 and 8 index   1
                                    { 1, 0x00000006,  uint.MaxValue}, //white box logo index  2
                                    { 1,0x00000005,  uint.MaxValue}, //index5   3
                                    { 1,0x00000004,  uint.MaxValue}, //index4   4
                                    { 2,0x00000003,0x00000002}, //remaining index in white box  
                                    { 2,0x00000001,0x00000000}, //remaining index in white box  
                                    { 1,0x80000001,  uint.MaxValue}, //orange box circle lady
                                    { 1,0x80000002,  uint.MaxValue}};
                                   
                #endregion
            }
            #endregion
            #region Get LED Colour Layer Number
            // One colour layer per group: each group gets a single fixed colour.
            uint nLedColourLayerNumber = 1;
            #endregion
            #endregion


            #region Set "CTHIDRPA_SETGENERALCONTROLMSG_LED_V2GROUP_RGBSETTINGS" Variant

            SETGENERALCONTROLPARAM_SetLedV2Settings ledSettig = new SETGENERALCONTROLPARAM_SetLedV2Settings();
            InitGetSetLedV2Settings(ref ledSettig);
            ledSettig.fIgnoreProfileID = !bSetProfileID;
            ledSettig.dwProfileIDMain = nProfileMainID;
            ledSettig.dwProfileIDSub = nProfileSubID;
            ledSettig.fPersistent = true;

            ledSettig.fIgnoreMasterLedState = !bKeyboardOnOffAvailable;
            ledSettig.dwMasterLedState = (uint)CTLED_MasterTurnOn.CTLED_MASTERTURNON_ON;
            ledSettig.dwLedIndex = (uint)CTDeviceCategory.CTDEVICECATEGORY_ALLKEYBOARD;
            // Per-group mode: the top-level pattern is ignored and APattern is passed with each
            // group instead.
            ledSettig.fGlobalPatternMode = false;
            ledSettig.fIgnorePattern = true;
            ledSettig.patternLed = CTLED_Pattern.CTLED_PATTERN_IGNORE;
            ledSettig.fIgnorePatternDirection = (APattern == CTLED_Pattern.CTLED_PATTERN_RAINBOW) ? false : true;
            ledSettig.directionLed = APatternDirection;
            ledSettig.fIgnorePatternDirectionFlag = (APattern == CTLED_Pattern.CTLED_PATTERN_RAINBOW) ? false : true;
            ledSettig.flagLedPatternDirection = ADirectionFlag;
            ledSettig.fIgnorePeriodicTime = false;
            ledSettig.dwPeriodicTimeInMilliseconds = 0;
            ledSettig.dwPeriodicTimeInCyclesPerMinute = ATimingBPS;
            ledSettig.fIgnoreColour = false;

            bGlobalPatternMode = ledSettig.fGlobalPatternMode;
            IntPtr pLedSetV2Data = Marshal.AllocHGlobal(Marshal.SizeOf(ledSettig));// allocate memory for fixed length of GRP struct
            Marshal.StructureToPtr(ledSettig, pLedSetV2Data, false);               // copy it over


            if (HIDCtrl.AllocateLedV2GroupingPatternAndColour(pLedSetV2Data + 76, nLedGroupNumber, nOutputParam) == HRes.S_OK)
            {
                // Runs once per group. Group i takes grouping row i and colour row i, so the table
                // must have at least nLedGroupNumber rows.
                for (uint i = 0; i < nLedGroupNumber; i++)
                {
                    // Sets the number of index slots copied for each row: 19 for a keyboard, 2
                    // otherwise. These match the column widths of the two tables.
                    int nArrayGroupingLength = nArrayLength;                      //specific group number
                    if (nDeviceCategory == DeviceCategory.Keyboard)
                    {
                        nArrayGroupingLength = 19;   //full keys
                    }
                    else
                    {
                        nArrayGroupingLength = 2;
                    }
                    #region KeyValue
                    int[] arrayGroupingLedIndexValue = new int[nArrayGroupingLength];
                    for (int j = 0; j < nArrayGroupingLength; j++)
                        arrayGroupingLedIndexValue[j] = (int)LedGroupingArray[i, j + 1];
                    #endregion
                    // The (int) cast turns uint.MaxValue padding into -1 in unchecked arithmetic,
                    // so the unmanaged buffer holds the same bit pattern as the table.
                    pArray_LedGrouping = Marshal.AllocHGlobal((Marshal.SizeOf(arrayGroupingLedIndexValue[0]) * nArrayGroupingLength));
                    Marshal.Copy(arrayGroupingLedIndexValue, 0, pArray_LedGrouping, nArrayGroupingLength);

                    #region Fillup Grouping and Colour data  
                    // Builds one colour row per group, using only column 0, so group n gets the
                    // KBGroup0 colour fields with suffix n.
                    CTColour[,] arrayColour = new CTColour[nLedGroupNumber, nLedColourLayerNumber];

                    arrayColour[0, 0].bAlpha = KBGroup0Alpha0;
                    arrayColour[0, 0].bRed = KBGroup0Red0;
                    arrayColour[0, 0].bGreen = KBGroup0Green0;
                    arrayColour[0, 0].bBlue = KBGroup0Blue0;

                    arrayColour[1, 0].bAlpha = KBGroup0Alpha1;
                    arrayColour[1, 0].bRed = KBGroup0Red1;
                    arrayColour[1, 0].bGreen = KBGroup0Green1;
                    arrayColour[1, 0].bBlue = KBGroup0Blue1;

                    arrayColour[2, 0].bAlpha = KBGroup0Alpha2;
                    arrayColour[2, 0].bRed = KBGroup0Red2;
                    arrayColour[2, 0].bGreen = KBGroup0Green2;
                    arrayColour[2, 0].bBlue = KBGroup0Blue2;


                    arrayColour[3, 0].bAlpha = KBGroup0Alpha3;
                    arrayColour[3, 0].bRed = KBGroup0Red3;
                    arrayColour[3, 0].bGreen = KBGroup0Green3;
                    arrayColour[3, 0].bBlue = KBGroup0Blue3;

                    arrayColour[4, 0].bAlpha = KBGroup0Alpha4;
                    arrayColour[4, 0].bRed = KBGroup0Red4;
                    arrayColour[4, 0].bGreen = KBGroup0Green4;
                    arrayColour[4, 0].bBlue = KBGroup0Blue4;

                    arrayColour[5, 0].bAlpha = KBGroup0Alpha5;
                    arrayColour[5, 0].bRed = KBGroup0Red5;
                    arrayColour[5, 0].bGreen = KBGroup0Green5;
                    arrayColour[5, 0].bBlue = KBGroup0Blue5;

                    arrayColour[6, 0].bAlpha = KBGroup0Alpha6;
                    arrayColour[6, 0].bRed = KBGroup0Red6;
                    arrayColour[6, 0].bGreen = KBGroup0Green6;
                    arrayColour[6, 0].bBlue = KBGroup0Blue6;
                    // The eighth colour exists only for the keyboard layout. Writing row 7 with
                    // seven groups would be out of range.
                    if (nLedGroupNumber >= 8)
                    {
                        arrayColour[7, 0].bAlpha = KBGroup0Alpha7;
                        arrayColour[7, 0].bRed = KBGroup0Red7;
                        arrayColour[7, 0].bGreen = KBGroup0Green7;
                        arrayColour[7, 0].bBlue = KBGroup0Blue7;
                    }
                    //end of Color Value
                    #endregion


                    CTColour[] arrayColour1 = new CTColour[nLedColourLayerNumber];
                    // With one layer this copies just arrayColour[i, 0], the colour for the
                    // current group.
                    for (int ii = 0; ii < nLedColourLayerNumber; ii++)          
                    {
                        arrayColour1[ii] = arrayColour[i, ii];
                    }
                    pArray_LedColourLayer = Marshal.AllocHGlobal(Marshal.SizeOf(arrayColour1[0]) * (int)nLedColourLayerNumber);
                    for (int ii = 0; ii < (int)nLedColourLayerNumber; ii++)
                    {
                        Marshal.StructureToPtr(arrayColour1[ii], pArray_LedColourLayer + Marshal.SizeOf(arrayColour1[0]) * ii, false);
                    }
                    #endregion
                    // Unlike the single-group methods, this passes the caller's pattern with each
                    // group. LedGroupingArray is uint here, so the count needs no cast.
                    nResult = HIDCtrl.FillupLedV2GroupingPatternAndColour(pLedSetV2Data + 76, i, LedGroupingArray[i, 0],
                                                                           pArray_LedGrouping, APattern, nLedColourLayerNumber, pArray_LedColourLayer, nOutputParam);
                    if (nResult != HRes.S_OK)
                        break;
                    Marshal.FreeHGlobal(pArray_LedGrouping);
                    Marshal.FreeHGlobal(pArray_LedColourLayer);
                }

                if (nResult == HRes.S_OK)
                {
                    // Sent only when all groups filled successfully. Otherwise nResult already
                    // holds the failing HRESULT.
                    nResult = HIDCtrl.SetGeneralControlParam(SETGENERALCONTROL_Msg.CTHIDRPA_SETGENERALCONTROLMSG_LED_V2GROUP_RGBSETTINGS, pLedSetV2Data, nOutputParam);
                }
                #region De-Allocate memory

                // The group table must be released before pLedSetV2Data, which contains it, is
                // freed.
                HIDCtrl.DeallocateLedGroupingPatternAndColour(pLedSetV2Data + 76, nOutputParam);
                #endregion

            }
            // Always runs, even when allocation failed, because the block came from AllocHGlobal
            // at the start.
            Marshal.FreeHGlobal(pLedSetV2Data);
            if (nResult == HRes.S_OK)
                return true;
            else
                return false;
        }
        #endregion

        #region LED_SetIndividualKeyForKeyboard

        /// <summary>
        /// Convenience overload: one colour layer and no colour list, so each listed key gets the
        /// stored KBSolo colour with its own pattern from APatternList.
        /// </summary>
        public bool LED_SetIndividualKeyForKeyboard(List<CTKEYBOARD_LEDIndex> AButtonIDList, List<CTLED_Pattern> APatternList)
        {
            return LED_SetIndividualKeyForKeyboard(AButtonIDList, APatternList, null, null, null, null, 1);
        }

        /// <summary>
        /// Gives each key in AButtonIDList its own group holding exactly that one LED, with pattern
        /// APatternList[i]. APatternList must have at least as many entries as AButtonIDList. When
        /// AColorList is given, AColorList[i] sets layer 0 of key i. Otherwise the stored colours
        /// fill the layers. nColourLayer sets how many layers each key sends, and 0 sends none.
        /// </summary>
        public bool LED_SetIndividualKeyForKeyboard(List<CTKEYBOARD_LEDIndex> AButtonIDList, List<CTLED_Pattern> APatternList, List<CTLED_PatternDirection> APatternDirectionList, 
            List<CTLED_PatternDirectionFlag> ADirectionFlagList, List<uint> ATimingBPSList, List<System.Windows.Media.Color> AColorList, int nColourLayer)
        {

            #region LED grouping data

            uint nResult = HRes.E_FAIL;
            uint nOutputParam = 0;

            int[,] LedGroupingArray = null;
            // One group per key. For example, three keys give three groups, each with count 1 and
            // one LED index.
            int nLedGroupNumber = AButtonIDList.Count;
            uint nArrayLength = 1;

           
            #region Grouping Array
            LedGroupingArray = new int[nLedGroupNumber, (int)nArrayLength + 1];

            // Every row is set to count 1 in the loop that follows, so each group's count ends up
            // 1 whatever is written here first.
            LedGroupingArray[0, 0] = nLedGroupNumber;
            int i = 0; 
            for (i = 0; i < nLedGroupNumber; i++)
            {
                LedGroupingArray[i, 0] = 1;
                LedGroupingArray[i, 1] = (int)AButtonIDList[i];
            }
          
            #endregion


            #region Get Colour Layer
            // The layer count passed to the device for every group is nColourLayer as given.
            uint nLedColourLayerNumber = (uint)nColourLayer;
            #endregion
            #endregion


            #region Set "CTHIDRPA_SETGENERALCONTROLMSG_LED_V2GROUP_RGBSETTINGS" Variant

            SETGENERALCONTROLPARAM_SetLedV2Settings ledSettig = new SETGENERALCONTROLPARAM_SetLedV2Settings();
            InitGetSetLedV2Settings(ref ledSettig);
            ledSettig.fIgnoreProfileID = !bSetProfileID;
            ledSettig.dwProfileIDMain = nProfileMainID;
            ledSettig.dwProfileIDSub = nProfileSubID;
            ledSettig.fPersistent = true;

            ledSettig.fIgnoreMasterLedState = !bKeyboardOnOffAvailable;
            ledSettig.dwMasterLedState = (uint)CTLED_MasterTurnOn.CTLED_MASTERTURNON_ON;
            ledSettig.dwLedIndex = (uint)CTDeviceCategory.CTDEVICECATEGORY_ALLKEYBOARD;
            ledSettig.fGlobalPatternMode = false;
            ledSettig.fIgnorePattern = true;
            ledSettig.patternLed = CTLED_Pattern.CTLED_PATTERN_IGNORE;
            // Direction, direction flag and periodic time are all flagged as ignored, so only the
            // pattern and colours given per key take effect.
            ledSettig.fIgnorePatternDirection = true;
            ledSettig.directionLed = CTLED_PatternDirection.CTLED_PATTERN_DIRECTION_ALL;
            ledSettig.fIgnorePatternDirectionFlag = true;
            ledSettig.flagLedPatternDirection = CTLED_PatternDirectionFlag.CTLED_PATTERN_DIRECTION_FLAG_ALL;
            ledSettig.fIgnorePeriodicTime = true;
            ledSettig.dwPeriodicTimeInMilliseconds = 0;
            ledSettig.dwPeriodicTimeInCyclesPerMinute = 0;
            ledSettig.fIgnoreColour = false;

            bGlobalPatternMode = ledSettig.fGlobalPatternMode;
            // allocate memory for fixed length of GRP struct
            IntPtr pLedSetV2Data = Marshal.AllocHGlobal(Marshal.SizeOf(ledSettig));
            // copy it over
            Marshal.StructureToPtr(ledSettig, pLedSetV2Data, false);


            // The native table is sized for the number of keys. If allocation fails, nothing is
            // sent and the method returns false.
            if (HIDCtrl.AllocateLedV2GroupingPatternAndColour(pLedSetV2Data + 76, (uint)nLedGroupNumber, nOutputParam) == HRes.S_OK)
            {
                int nArrayGroupingLength = (int)nArrayLength;

                // Allocated once for all keys, with one row per key and at least seven columns so
                // the default colours fit. Only the first nColourLayer columns are sent.
                CTColour[,] arrayColourForAllGrouping = new CTColour[nLedGroupNumber, Math.Max(nLedColourLayerNumber, 7u)];

                #region Fillup Grouping and Colour data
                // Reuses the method-level i, which the grouping loop above left at
                // nLedGroupNumber. It is reset to 0 here.
                for (i = 0; i < nLedGroupNumber; i++)
                {

                    #region KeyValue
                    int[] arrayGroupingLedIndexValue = new int[nArrayGroupingLength];
                    for (int j = 0; j < nArrayGroupingLength; j++)
                        arrayGroupingLedIndexValue[j] = LedGroupingArray[i, j + 1];
                    #endregion

                    pArray_LedGrouping = Marshal.AllocHGlobal((Marshal.SizeOf(arrayGroupingLedIndexValue[0]) * nArrayGroupingLength));
                    Marshal.Copy(arrayGroupingLedIndexValue, 0, pArray_LedGrouping, nArrayGroupingLength);
 #region Fillup Grouping and Colour data

                    // Without a colour list, layers come from the stored colours. The branch
                    // depends on nColourLayer, not on the key.
                    if (AColorList == null)
                    {


                        #region Get Colour Value

                        // One layer uses the solo colour. From two to seven layers, slots 0 to 6
                        // get the KBGroup0 colours, and only the first nColourLayer of them are
                        // sent. For example, nColourLayer 3 sends KBGroup0 colours 0, 1 and 2.
                        // Above seven, this method assigns no layer values.
                        if (nColourLayer == 1)
                        {
                            arrayColourForAllGrouping[i, 0].bAlpha = KBSoloAlpha0;
                            arrayColourForAllGrouping[i, 0].bRed = KBSoloRed0;
                            arrayColourForAllGrouping[i, 0].bGreen = KBSoloGreen0;
                            arrayColourForAllGrouping[i, 0].bBlue = KBSoloBlue0;
                        }
                        else if (nColourLayer > 1 && nColourLayer <= 7)
                        {
                            arrayColourForAllGrouping[i, 0].bAlpha = KBGroup0Alpha0;
                            arrayColourForAllGrouping[i, 0].bRed = KBGroup0Red0;
                            arrayColourForAllGrouping[i, 0].bGreen = KBGroup0Green0;
                            arrayColourForAllGrouping[i, 0].bBlue = KBGroup0Blue0;


                            arrayColourForAllGrouping[i, 1].bAlpha = KBGroup0Alpha1;
                            arrayColourForAllGrouping[i, 1].bRed = KBGroup0Red1;
                            arrayColourForAllGrouping[i, 1].bGreen = KBGroup0Green1;
                            arrayColourForAllGrouping[i, 1].bBlue = KBGroup0Blue1;


                            arrayColourForAllGrouping[i, 2].bAlpha = KBGroup0Alpha2;
                            arrayColourForAllGrouping[i, 2].bRed = KBGroup0Red2;
                            arrayColourForAllGrouping[i, 2].bGreen = KBGroup0Green2;
                            arrayColourForAllGrouping[i, 2].bBlue = KBGroup0Blue2;


                            arrayColourForAllGrouping[i, 3].bAlpha = KBGroup0Alpha3;
                            arrayColourForAllGrouping[i, 3].bRed = KBGroup0Red3;
                            arrayColourForAllGrouping[i, 3].bGreen = KBGroup0Green3;
                            arrayColourForAllGrouping[i, 3].bBlue = KBGroup0Blue3;

                            arrayColourForAllGrouping[i, 4].bAlpha = KBGroup0Alpha4;
                            arrayColourForAllGrouping[i, 4].bRed = KBGroup0Red4;
                            arrayColourForAllGrouping[i, 4].bGreen = KBGroup0Green4;
                            arrayColourForAllGrouping[i, 4].bBlue = KBGroup0Blue4;

                            arrayColourForAllGrouping[i, 5].bAlpha = KBGroup0Alpha5;
                            arrayColourForAllGrouping[i, 5].bRed = KBGroup0Red5;
                            arrayColourForAllGrouping[i, 5].bGreen = KBGroup0Green5;
                            arrayColourForAllGrouping[i, 5].bBlue = KBGroup0Blue5;

                            arrayColourForAllGrouping[i, 6].bAlpha = KBGroup0Alpha6;
                            arrayColourForAllGrouping[i,6].bRed = KBGroup0Red6;
                            arrayColourForAllGrouping[i, 6].bGreen = KBGroup0Green6;
                            arrayColourForAllGrouping[i, 6].bBlue = KBGroup0Blue6;
                        }
                        #endregion
                    }
                    else
                    {
                        // A supplied colour list fills only layer 0 of each key, so with more than
                        // one layer the other layers are not assigned here. AColorList needs an
                        // entry for every key.
                        arrayColourForAllGrouping[i, 0].bAlpha = AColorList[i].A;
                        arrayColourForAllGrouping[i, 0].bRed = AColorList[i].R;
                        arrayColourForAllGrouping[i, 0].bGreen = AColorList[i].G;
                        arrayColourForAllGrouping[i, 0].bBlue = AColorList[i].B;
                    }
                    #endregion

                    // Zero layers pass a null colour pointer, and the later FreeHGlobal on
                    // IntPtr.Zero does nothing.
                    if (nColourLayer == 0)
                    {
                        pArray_LedColourLayer = IntPtr.Zero;
                    }
                    else
                    {
                        // Copies the first nColourLayer slots of row i. The row is at least seven
                        // wide, so up to seven layers fit, and wider rows match nColourLayer
                        // exactly.
                        CTColour[] arrayColour1 = new CTColour[nColourLayer];
                        for (int ii = 0; ii < nColourLayer; ii++)
                        {
                            arrayColour1[ii] = arrayColourForAllGrouping[i, ii];

                        }
                        

                        // Packs the layers contiguously, each at its index times the marshalled
                        // CTColour size.
                        pArray_LedColourLayer = Marshal.AllocHGlobal(Marshal.SizeOf(arrayColour1[0]) * nColourLayer);
                        for (int ii = 0; ii < nColourLayer; ii++)
                        {
                            Marshal.StructureToPtr(arrayColour1[ii], pArray_LedColourLayer + Marshal.SizeOf(arrayColour1[0]) * ii, false);
                        }
                    }

                    #endregion
                    // Fills key group i with count 1, its single index, its own pattern and
                    // nLedColourLayerNumber layers. This equals nColourLayer, so it matches the
                    // buffer size.
                    nResult = HIDCtrl.FillupLedV2GroupingPatternAndColour(pLedSetV2Data + 76, (uint)i, (uint)LedGroupingArray[i, 0],
                                                                         pArray_LedGrouping, APatternList[i], nLedColourLayerNumber, pArray_LedColourLayer, nOutputParam);
                    // Both buffers are freed before the result is checked, so they are released on
                    // failure as well as on success.
                    Marshal.FreeHGlobal(pArray_LedGrouping);
                    Marshal.FreeHGlobal(pArray_LedColourLayer);
                    if (nResult != HRes.S_OK)
                        break;


                }
                // The settings go to the device only if every key group was filled without error.
                if (nResult == HRes.S_OK)
                {

                    nResult = HIDCtrl.SetGeneralControlParam(SETGENERALCONTROL_Msg.CTHIDRPA_SETGENERALCONTROLMSG_LED_V2GROUP_RGBSETTINGS, pLedSetV2Data, nOutputParam);
                }
                #region De-Allocate memory

                // Always releases the native group table at offset 76 once allocation succeeded,
                // before the enclosing block is freed.
                HIDCtrl.DeallocateLedGroupingPatternAndColour(pLedSetV2Data + 76, nOutputParam);
                #endregion


            }
            // Releases the settings block on every path. The return value reports only whether the
            // final native call returned S_OK.
            Marshal.FreeHGlobal(pLedSetV2Data);
            if (nResult == HRes.S_OK)
                return true;
            else
                return false;
        }
        #endregion
        #endregion
    }
}
