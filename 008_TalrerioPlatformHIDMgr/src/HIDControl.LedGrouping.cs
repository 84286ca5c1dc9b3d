/*
 * Manages LED grouping and colours on the attached HID device through HIDCtrl and the
 * CTHIDRpALibrary interop types. The colour setters store ARGB bytes in instance fields, and
 * LEDGrouping_ForAvenger later reads them into each group's first colour layer. The grouping
 * methods build a table in which each row is one group: column 0 holds the LED count and the
 * following columns hold the LED indices. They marshal that table into unmanaged buffers and then
 * call the library in a fixed order: allocate, fill each group, send, deallocate. GetLEDGroupNum
 * and SetLEDGroupNum share the cached group count in NumLEDGroup. The keyboard helpers pass each
 * pattern on to a one-group or an eight-group routine.
 */
using System;
using System.Runtime.InteropServices;
using CTHIDRpALibrary;

namespace Talrerio.Platform.HIDMgr
{
    public partial class HIDControl
    {
        // Avenger //////////////////////////////////////////////////////////////////////

        public void FillClolorByGroup(string ColorMode, byte GAlpha, byte GRed, byte GGreen, byte GBlue)
        {
            // Stores one ARGB colour into one of eight sets of group fields, chosen by the name in
            // ColorMode. A name that matches no case, including a null string, leaves every field
            // unchanged. LEDGrouping_ForAvenger reads these fields into the first colour layer of
            // each group's row. For example, "ColorGroupTwo" with (255, 10, 20, 30) sets
            // GroupAlpha2 to 255 and GroupRed2, GroupGreen2 and GroupBlue2 to 10, 20 and 30.
            switch (ColorMode)
            {
                // Group zero uses the fields without a numeric suffix. Every other group uses a
                // suffix that matches its index.
                case "ColorGroupZero":
                     GroupAlpha = GAlpha;
                     GroupRed = GRed;
                     GroupGreen = GGreen;
                     GroupBlue = GBlue;
                    break;
                case "ColorGroupOne":
                     GroupAlpha1 = GAlpha;
                     GroupRed1 = GRed;
                     GroupGreen1 = GGreen;
                     GroupBlue1 = GBlue;
                    break;
                case "ColorGroupTwo":
                     GroupAlpha2 = GAlpha;
                     GroupRed2 = GRed;
                     GroupGreen2 = GGreen;
                     GroupBlue2 = GBlue;
                    break;
                case "ColorGroupThree":
                     GroupAlpha3 = GAlpha;
                     GroupRed3 = GRed;
                     GroupGreen3 = GGreen;
                     GroupBlue3 = GBlue;
                    break;
                case "ColorGroupFour":
                        GroupAlpha4 = GAlpha;
                        GroupRed4 = GRed;
                        GroupGreen4 = GGreen;
                        GroupBlue4 = GBlue;
                    break;
                case "ColorGroupFive":
                        GroupAlpha5 = GAlpha;
                        GroupRed5 = GRed;
                        GroupGreen5 = GGreen;
                        GroupBlue5 = GBlue;
                    break;
                case "ColorGroupSix":
                        GroupAlpha6 = GAlpha;
                        GroupRed6 = GRed;
                        GroupGreen6 = GGreen;
                        GroupBlue6 = GBlue;
                    break;
                case "ColorGroupSeven":
                        GroupAlpha7 = GAlpha;
                        GroupRed7 = GRed;
                        GroupGreen7 = GGreen;
                        GroupBlue7 = GBlue;
                    break;
            }
        }

        // Avenger //////////////////////////////////////////////////////////////////////

        public bool LEDGrouping_ForAvenger(uint ASlotIndex, string Device, string colorMode, uint dwTarget = 0, CTLED_Pattern APattern = (CTLED_Pattern)0xFFFFFFFF)
        {
            // Only "Rainbow" does extra work here: it calls Rainbow() before the grouping is
            // built. "NormalColorFill" and any other mode go straight on to the table setup below.
            // The later checks test only for "SoloColorFill".
            switch (colorMode)
            {
                case "Rainbow":
                    Rainbow();
                    break;
                case "NormalColorFill":
                    break;
            }

            // bRes starts as E_FAIL, so the final comparison returns false unless a library call
            // really returned S_OK.
            uint bRes               = HRes.E_FAIL;
            uint dwAdaptorId        = 0;
            int[,] twoDLedGrouping  = null;
            // The group count defaults to 7, and each product branch below sets it. It is used as
            // the group count passed to the library, as the bound of the fill loop and as the row
            // count of the colour table.
            uint uiNumLedGroupSolo  = 7;
            CTLED_Pattern pattern;

            // There are four layouts, chosen by product ID and by whether colorMode is
            // "SoloColorFill". The solo layouts put every LED into a single group. The other
            // layouts split the LEDs into several groups.
            if (nProductID == 12871 && colorMode == "SoloColorFill")
            {
                // One row with 50 columns holds the count 49 in column 0 and the indices in
                // columns 1 to 49.
                twoDLedGrouping = new int[1, 50];
                twoDLedGrouping[0, 0] = 49;
                for (int i = 1; i < 50; i++)
                {
                    // Column i holds LED index i-1, so the row reads 49, 0, 1, ..., 48.
                    twoDLedGrouping[0, i] = i-1;
                }
                uiNumLedGroupSolo = 1;
            }
            else if (nProductID == 12871)
            {
                // For Avenger all LEDs of all the 8 groups (56)
                twoDLedGrouping = new int[iRow_MaxNumLedGroup, iCol_MaxNumLedPerGroup + 1];

                // For this product each of rows 0 to 6 has count 7 followed by seven consecutive
                // LED indices. Row r covers indices 7r to 7r+6. For example, row 2 holds 14 to 20
                // and row 6 holds 42 to 48.
                twoDLedGrouping[0, 0] = 7;

                twoDLedGrouping[0, 1] = 0;
                twoDLedGrouping[0, 2] = 1;
                twoDLedGrouping[0, 3] = 2;
                twoDLedGrouping[0, 4] = 3;
                twoDLedGrouping[0, 5] = 4;
                twoDLedGrouping[0, 6] = 5;
                twoDLedGrouping[0, 7] = 6;

                twoDLedGrouping[1, 0] = 7;
                twoDLedGrouping[1, 1] = 7;
                twoDLedGrouping[1, 2] = 8;
                twoDLedGrouping[1, 3] = 9;
                twoDLedGrouping[1, 4] = 10;
                twoDLedGrouping[1, 5] = 11;
                twoDLedGrouping[1, 6] = 12;
                twoDLedGrouping[1, 7] = 13;

                twoDLedGrouping[2, 0] = 7;
                twoDLedGrouping[2, 1] = 14;
                twoDLedGrouping[2, 2] = 15;
                twoDLedGrouping[2, 3] = 16;
                twoDLedGrouping[2, 4] = 17;
                twoDLedGrouping[2, 5] = 18;
                twoDLedGrouping[2, 6] = 19;
                twoDLedGrouping[2, 7] = 20;

                twoDLedGrouping[3, 0] = 7;
                twoDLedGrouping[3, 1] = 21;
                twoDLedGrouping[3, 2] = 22;
                twoDLedGrouping[3, 3] = 23;
                twoDLedGrouping[3, 4] = 24;
                twoDLedGrouping[3, 5] = 25;
                twoDLedGrouping[3, 6] = 26;
                twoDLedGrouping[3, 7] = 27;

                twoDLedGrouping[4, 0] = 7;
                twoDLedGrouping[4, 1] = 28;
                twoDLedGrouping[4, 2] = 29;
                twoDLedGrouping[4, 3] = 30;
                twoDLedGrouping[4, 4] = 31;
                twoDLedGrouping[4, 5] = 32;
                twoDLedGrouping[4, 6] = 33;
                twoDLedGrouping[4, 7] = 34;

                twoDLedGrouping[5, 0] = 7;
                twoDLedGrouping[5, 1] = 35;
                twoDLedGrouping[5, 2] = 36;
                twoDLedGrouping[5, 3] = 37;
                twoDLedGrouping[5, 4] = 38;
                twoDLedGrouping[5, 5] = 39;
                twoDLedGrouping[5, 6] = 40;
                twoDLedGrouping[5, 7] = 41;

                twoDLedGrouping[6, 0] = 7;
                twoDLedGrouping[6, 1] = 42;
                twoDLedGrouping[6, 2] = 43;
                twoDLedGrouping[6, 3] = 44;
                twoDLedGrouping[6, 4] = 45;
                twoDLedGrouping[6, 5] = 46;
                twoDLedGrouping[6, 6] = 47;
                twoDLedGrouping[6, 7] = 48;

                // Empty, invalid group
                twoDLedGrouping[7, 0] = 7;
                twoDLedGrouping[7, 1] = 0;
                twoDLedGrouping[7, 2] = 0;
                twoDLedGrouping[7, 3] = 0;
                twoDLedGrouping[7, 4] = 0;
                twoDLedGrouping[7, 5] = 0;
                twoDLedGrouping[7, 6] = 0;
                twoDLedGrouping[7, 7] = 0;
                // Because the count is 7, the fill loop visits only rows 0 to 6, so row 7 of this
                // table is never sent to the device.
                uiNumLedGroupSolo = 7;
            }
            else if (nProductID == 12490 && colorMode == "SoloColorFill")
            {
                // The solo layout for this product is one group of 8 LEDs. The row reads 8, 0, 1,
                // ..., 7.
                twoDLedGrouping = new int[1, 9];
                twoDLedGrouping[0, 0] = 8;
                for (int i = 1; i < 9; i++)
                {
                    twoDLedGrouping[0, i] = i-1;
                }
                uiNumLedGroupSolo = 1;
            }
            else if (nProductID == 12490)
            {
                // The non-solo layout for this product is eight groups of one LED each. Row i
                // holds count 1 and index i, so row 3 reads 1, 3.
                twoDLedGrouping = new int[8, 2];
                uiNumLedGroupSolo = 8;
                for (int i = 0; i < uiNumLedGroupSolo; i++)
                {
                    twoDLedGrouping[i, 0] = 1;
                    twoDLedGrouping[i, 1] = i;
                }
            }

            // The value 0xFFFFFFFF is the default of APattern and means no pattern was given. In
            // that case the device's current active pattern is read and used instead.
            pattern = APattern;

            if (APattern == (CTLED_Pattern)0xFFFFFFFF)
            {
                pattern = (CTLED_Pattern)GetCurrentActiveLEDPattern();
            }

            // HARDWARE_PLAYBACK_MEMORY and SOLID are not grouped here. For either pattern the
            // method returns false without allocating memory or calling the device.
            if ((pattern != CTLED_Pattern.HARDWARE_PLAYBACK_MEMORY) && (pattern != CTLED_Pattern.SOLID))
            {
                // Only one colour layer per group is sent. This count limits both the copy from
                // twoDColourLed and the number of layers marshalled into unmanaged memory.
                uint dwSourceSlot = 1;
                SETDEVICECONTROLPARAM_SetTalrerioLedColour paramSetLedColour = new SETDEVICECONTROLPARAM_SetTalrerioLedColour();
                // The group count is stored in the structure before the structure is copied to
                // unmanaged memory, so the copy already carries it.
                paramSetLedColour.colourLed.dwNumLedGroups = uiNumLedGroupSolo;

                // The HIDCtrl calls below all work on this unmanaged copy. It is released with
                // FreeHGlobal both on the normal exit and on the exception path.
                IntPtr pDeviceCtrlColour = Marshal.AllocHGlobal(Marshal.SizeOf(paramSetLedColour));
                Marshal.StructureToPtr(paramSetLedColour, pDeviceCtrlColour, false);
                uint dwIndex = ASlotIndex;
                paramSetLedColour.dwIndexSlotProfile = ASlotIndex;
                // The library call reserves space for uiNumLedGroupSolo groups with the given
                // target, slot and pattern. Group filling happens only if this call succeeds. If
                // it fails, the method frees the buffer and returns false because bRes is still
                // E_FAIL.
                if (HIDCtrl.AllocateLedGroupingPatternAndColour(pDeviceCtrlColour, dwTarget, dwIndex, pattern, uiNumLedGroupSolo, dwAdaptorId) == HRes.S_OK)
                {
                    // Each pass sends one group, identified by its row index i, to the structure
                    // reserved above.
                    for (int i = 0; i < uiNumLedGroupSolo; i++)
                    {
                        // The per-group LED count repeats the branch logic above: 49 or 7 for
                        // product 12871, and 8 or 1 for product 12490. It must agree with column 0
                        // of the row and with the table width, because columns 1 to
                        // iNumLedPerGroup are read below.
                        int iNumLedPerGroup = iCol_MaxNumLedPerGroup;
                        if (nProductID == 12871 && colorMode == "SoloColorFill")
                        {
                            iNumLedPerGroup = 49;
                        }
                        else if (nProductID == 12871)
                        {
                            iNumLedPerGroup = 7;
                        }
                        else if (nProductID == 12490 && colorMode == "SoloColorFill")
                        {
                            iNumLedPerGroup = 8;
                        }
                        else if (nProductID == 12490)
                        {
                            iNumLedPerGroup = 1;
                        }
                        // Copies the index columns of row i into a flat array, skipping the count
                        // in column 0. For product 12871 in non-solo mode, row 1 gives 7 to 13.
                        int[] arrLedGrouping = new int[iNumLedPerGroup];

                        for (int j = 0; j < iNumLedPerGroup; j++)
                        {
                            arrLedGrouping[j] = twoDLedGrouping[i, j + 1];
                        }

                        // Marshals the indices into unmanaged memory using the shared field
                        // pArray_LedGrouping. The size is the size of one int times the number of
                        // LEDs, for example 4 × 7 = 28 bytes for a seven-LED group.
                        pArray_LedGrouping = Marshal.AllocHGlobal(Marshal.SizeOf(arrLedGrouping[0]) * iNumLedPerGroup);
                        Marshal.Copy(arrLedGrouping, 0, pArray_LedGrouping, iNumLedPerGroup);

                        // The colour table has one row per group. In "SoloColorFill" mode it has a
                        // single row, because there is only one group.
                        int iNumLedLayerSolo = (int)uiNumLedGroupSolo;
                        if (colorMode == "SoloColorFill") iNumLedLayerSolo = 1;

                        // Row 0 always takes the group-zero colour in layer 0. Layer 1 of each row
                        // is set to fixed ARGB values.
                        CTColour[,] twoDColourLed = new CTColour[iNumLedLayerSolo, iCol_MaxNumColourLayer];
                        twoDColourLed[0, 0].bAlpha = GroupAlpha;
                        twoDColourLed[0, 0].bRed = GroupRed;
                        twoDColourLed[0, 0].bGreen = GroupGreen;
                        twoDColourLed[0, 0].bBlue = GroupBlue;
                        // Layer 1 is filled here, but dwSourceSlot is 1, so only layer 0 is copied
                        // out and sent.
                        twoDColourLed[0, 1].bAlpha = 255;
                        twoDColourLed[0, 1].bRed = 120;
                        twoDColourLed[0, 1].bGreen = 154;
                        twoDColourLed[0, 1].bBlue = 188;

                        // Rows 1 to 6 exist only when the table has at least seven rows, which is
                        // the non-solo layout for either product. The solo table has a single row,
                        // so these writes are skipped for it.
                        if (iNumLedLayerSolo >= 7)
                        {
                            twoDColourLed[1, 0].bAlpha = GroupAlpha1;
                            twoDColourLed[1, 0].bRed = GroupRed1;
                            twoDColourLed[1, 0].bGreen = GroupGreen1;
                            twoDColourLed[1, 0].bBlue = GroupBlue1;
                            twoDColourLed[1, 1].bAlpha = 255;
                            twoDColourLed[1, 1].bRed = 68;
                            twoDColourLed[1, 1].bGreen = 85;
                            twoDColourLed[1, 1].bBlue = 102;

                            twoDColourLed[2, 0].bAlpha = GroupAlpha2;
                            twoDColourLed[2, 0].bRed = GroupRed2;
                            twoDColourLed[2, 0].bGreen = GroupGreen2;
                            twoDColourLed[2, 0].bBlue = GroupBlue2;
                            twoDColourLed[2, 1].bAlpha = 170;
                            twoDColourLed[2, 1].bRed = 187;
                            twoDColourLed[2, 1].bGreen = 204;
                            twoDColourLed[2, 1].bBlue = 221;

                            twoDColourLed[3, 0].bAlpha = GroupAlpha3;
                            twoDColourLed[3, 0].bRed = GroupRed3;
                            twoDColourLed[3, 0].bGreen = GroupGreen3;
                            twoDColourLed[3, 0].bBlue = GroupBlue3;
                            twoDColourLed[3, 1].bAlpha = 170;
                            twoDColourLed[3, 1].bRed = 187;
                            twoDColourLed[3, 1].bGreen = 204;
                            twoDColourLed[3, 1].bBlue = 221;

                            twoDColourLed[4, 0].bAlpha = GroupAlpha4;
                            twoDColourLed[4, 0].bRed = GroupRed4;
                            twoDColourLed[4, 0].bGreen = GroupGreen4;
                            twoDColourLed[4, 0].bBlue = GroupBlue4;
                            twoDColourLed[4, 1].bAlpha = 170;
                            twoDColourLed[4, 1].bRed = 187;
                            twoDColourLed[4, 1].bGreen = 204;
                            twoDColourLed[4, 1].bBlue = 221;

                            twoDColourLed[5, 0].bAlpha = GroupAlpha5;
                            twoDColourLed[5, 0].bRed = GroupRed5;
                            twoDColourLed[5, 0].bGreen = GroupGreen5;
                            twoDColourLed[5, 0].bBlue = GroupBlue5;
                            twoDColourLed[5, 1].bAlpha = 170;
                            twoDColourLed[5, 1].bRed = 187;
                            twoDColourLed[5, 1].bGreen = 204;
                            twoDColourLed[5, 1].bBlue = 221;

                            twoDColourLed[6, 0].bAlpha = GroupAlpha6;
                            twoDColourLed[6, 0].bRed = GroupRed6;
                            twoDColourLed[6, 0].bGreen = GroupGreen6;
                            twoDColourLed[6, 0].bBlue = GroupBlue6;
                            twoDColourLed[6, 1].bAlpha = 170;
                            twoDColourLed[6, 1].bRed = 187;
                            twoDColourLed[6, 1].bGreen = 204;
                            twoDColourLed[6, 1].bBlue = 221;
                        }

                        // Row 7 exists only in the eight-row table for product 12490 in non-solo
                        // mode. With seven groups, GroupAlpha7 and the other group-seven fields
                        // are not used.
                        if (iNumLedLayerSolo >= 8)
                        {
                            twoDColourLed[7, 0].bAlpha = GroupAlpha7;
                            twoDColourLed[7, 0].bRed = GroupRed7;
                            twoDColourLed[7, 0].bGreen = GroupGreen7;
                            twoDColourLed[7, 0].bBlue = GroupBlue7;
                            twoDColourLed[7, 1].bAlpha = 170;
                            twoDColourLed[7, 1].bRed = 187;
                            twoDColourLed[7, 1].bGreen = 204;
                            twoDColourLed[7, 1].bBlue = 221;
                        }

                        // This array is sized for the maximum number of layers, but only the first
                        // dwSourceSlot entries are filled from row i of the colour table.
                        CTColour[] arrColourLayer = new CTColour[iCol_MaxNumColourLayer];

                        for (int j = 0; j < dwSourceSlot; j++)
                        {
                            arrColourLayer[j] = twoDColourLed[i, j];
                        }

                        // The unmanaged layer buffer is sized for iCol_MaxNumColourLayer entries.
                        // Layer k is written at offset k times the marshalled size of one
                        // CTColour.
                        pArray_LedColourLayer = Marshal.AllocHGlobal(Marshal.SizeOf(arrColourLayer[0]) * iCol_MaxNumColourLayer);
                        for (int k = 0; k < dwSourceSlot; k++)
                        {
                            Marshal.StructureToPtr(arrColourLayer[k], pArray_LedColourLayer + (Marshal.SizeOf(arrColourLayer[0]) * k), false);
                        }

                        // Fills group i with its LED count from column 0, its index buffer and its
                        // layer buffer. The pattern argument 0xFFFFFFFF is the same value used
                        // above for "no pattern given", and the pattern chosen for the whole set
                        // was already passed when space was reserved.
                        bRes = HIDCtrl.FillupLedGroupingPatternAndColour(pDeviceCtrlColour, (uint)i, (uint)twoDLedGrouping[i, 0], pArray_LedGrouping, (CTLED_Pattern)(0xFFFFFFFF), dwSourceSlot, pArray_LedColourLayer, 0);
                        // A failed group stops the loop, and bRes keeps the failure code, so the
                        // set call below is skipped.
                        if (bRes != HRes.S_OK) break;
                        Marshal.FreeHGlobal(pArray_LedGrouping);
                        Marshal.FreeHGlobal(pArray_LedColourLayer);
                    }
                    // The colour structure is sent to the device only when every group was filled
                    // successfully.
                    if (bRes == HRes.S_OK)
                    {
                        try
                        {
                            bRes = HIDCtrl.SetDeviceControlParam(SETDEVICECONTROL_Msg.SET_TALRERIO_LED_COLOUR, pDeviceCtrlColour, 0);
                        }
                        catch (Exception exp)
                        {
                            // If the send throws, the library-side allocation is released before
                            // the unmanaged buffer is freed. The exception message is logged and
                            // the method reports failure.
                            HIDCtrl.DeallocateLedGroupingPatternAndColour(pDeviceCtrlColour, 0);
                            Marshal.FreeHGlobal(pDeviceCtrlColour);
                            Util.PrintDebug(@exp.Message);
                            return false;// handle exception
                        }
                    }
                    // The library-side allocation is released after the send whether or not the
                    // send succeeded. This happens before FreeHGlobal because the deallocate call
                    // is given that same buffer.
                    HIDCtrl.DeallocateLedGroupingPatternAndColour(pDeviceCtrlColour, 0);
                }
                Marshal.FreeHGlobal(pDeviceCtrlColour);
                // The method returns true only when the last library call in the sequence returned
                // S_OK.
                return bRes == HRes.S_OK ? true : false;
            }
            else return false;
        }

        // Mouse CR2FIX/////////////////////////////////////////////////////////////////////
        public bool GetLEDGroupNum(CTLED_Pattern APattern, ref uint dwNumLedGroup)
        {
            // A non-zero cached group count is returned at once without querying the device. A
            // cached value of 0 is treated as unknown, so the device is queried again.
            if (NumLEDGroup != 0)
            {
                dwNumLedGroup = NumLEDGroup;
                return true;
            }

            // The query follows this order: initialise the colour structure, read it from the
            // device, extract the group count, then release the structure. Each step runs only
            // after the previous step returned S_OK.
            uint HResult = HRes.E_FAIL;
            uint dwAdaptorId = 0;
            GETDEVICECONTROLPARAM_GetTalrerioLedColour paramGetLedColour = new GETDEVICECONTROLPARAM_GetTalrerioLedColour();
            uint dwSourceSlot = 0;
            uint dwIndexSlot = 0xFFFFFFFF;
            // The GET structure is copied into unmanaged memory, and the library initialises and
            // fills that copy rather than paramGetLedColour.
            IntPtr pDeviceCtrlColour = Marshal.AllocHGlobal(Marshal.SizeOf(paramGetLedColour));
            Marshal.StructureToPtr(paramGetLedColour, pDeviceCtrlColour, false);
            CTLED_Pattern pattern = APattern;
            // Initialises the structure with source slot 0, the all-ones slot index and the
            // caller's pattern on adaptor 0.
            HResult = HIDCtrl.InitialiseLedColourStructure(pDeviceCtrlColour, dwSourceSlot, dwIndexSlot, pattern, dwAdaptorId);
            if (HResult == HRes.S_OK)
            {
                try
                {
                    HResult = HIDCtrl.GetDeviceControlParam(GETDEVICECONTROL_Msg.GET_TALRERIO_LED_COLOUR, pDeviceCtrlColour, dwAdaptorId);
                    if (HResult == HRes.S_OK)
                    {
                        uint dwNumLedGrp = 0;
                        // If the count cannot be extracted, the cache is set to 0 so that the next
                        // call queries the device again.
                        HResult = HIDCtrl.RetrieveNumLedGroupsFromColourStructure(pDeviceCtrlColour, ref dwNumLedGrp, 0);
                        if (HResult != HRes.S_OK) dwNumLedGrp = 0;
                        NumLEDGroup = dwNumLedGrp;
                        // The structure is released only on the successful read path, and always
                        // before the buffer is freed at the end.
                        HIDCtrl.ReleaseLedColourStructure(pDeviceCtrlColour, 0);
                    }
                }
                catch (Exception exp)
                {
                    // If an exception occurs, the caller is given a group count of 1 and the
                    // method returns false. The cache in NumLEDGroup is left unchanged.
                    dwNumLedGroup = 1;
                    Util.PrintDebug(@exp.Message);
                    Marshal.FreeHGlobal(pDeviceCtrlColour);
                    return false;// handle exception
                }
            }
            Marshal.FreeHGlobal(pDeviceCtrlColour);
            // On any non-exception path the caller gets the cached value, which is 0 if the device
            // query failed. The return value reflects the last library result, which is the
            // extraction step when the read succeeded.
            dwNumLedGroup = NumLEDGroup;
            return HResult == HRes.S_OK ? true : false;
        }

        public int GetLEDNum()
        {
            // Reads the total number of LEDs from the device through GET_TALRERIO_LED_INFO. It
            // returns 0 if the call fails or throws.
            int NumLED = 0;
            uint HResult = HRes.E_FAIL;
            uint dwAdaptorId = 0;
            GETDEVICECONTROLPARAM_GetTalrerioLedInfo paramGetTalrerioLedInfo = new GETDEVICECONTROLPARAM_GetTalrerioLedInfo();
            IntPtr pDeviceCtrlColour = Marshal.AllocHGlobal(Marshal.SizeOf(paramGetTalrerioLedInfo));
            Marshal.StructureToPtr(paramGetTalrerioLedInfo, pDeviceCtrlColour, false);

            try
            {
                HResult = HIDCtrl.GetDeviceControlParam(GETDEVICECONTROL_Msg.GET_TALRERIO_LED_INFO, pDeviceCtrlColour, dwAdaptorId);
                if (HResult == HRes.S_OK)
                {
                    // The device fills the unmanaged buffer, so the structure is marshalled back
                    // before dwTotalNumLeds is read.
                    paramGetTalrerioLedInfo = (GETDEVICECONTROLPARAM_GetTalrerioLedInfo)Marshal.PtrToStructure(pDeviceCtrlColour, typeof(GETDEVICECONTROLPARAM_GetTalrerioLedInfo));
                    NumLED = (int)paramGetTalrerioLedInfo.dwTotalNumLeds;
                }
            }catch (Exception exp){
                Util.PrintDebug(@exp.Message);
                return NumLED;// handle exception
            }
            Marshal.FreeHGlobal(pDeviceCtrlColour);
            return NumLED;
        }

        public bool SetLEDGroupNum(uint ASlotIndex, CTLED_Pattern APattern, uint dwNumLedGroup, uint dwTarget = 0)
        {
            uint bRes = HRes.E_FAIL;
            uint dwAdaptorId = 0;
            // The requested count is cached before any device call. A later GetLEDGroupNum call
            // therefore returns this value even if this method fails, unless the value is 0.
            NumLEDGroup = dwNumLedGroup;
            int[,] twoDLedGrouping = null;

            // The total LED count chooses the layout and sets the per-group size. For 49 LEDs
            // split into 7 groups, each group gets 49 / 7 = 7 LEDs.
            int nTotalLED = GetLEDNum();
            if (dwNumLedGroup == 1)
            {
                // A single group holds every LED. With 8 LEDs the row reads 8, 0, 1, ..., 7, with
                // the count in column 0 and the indices after it.
                twoDLedGrouping = new int[1, nTotalLED + 1];
                twoDLedGrouping[0, 0] = nTotalLED;
                for (int i = 1; i < nTotalLED + 1; i++)
                {
                    twoDLedGrouping[0, i] = i-1;
                }
            }
            else if (dwNumLedGroup == nTotalLED)
            {
                // One group per LED puts one index in each row. The table has eight rows, so it
                // holds at most eight such groups.
                twoDLedGrouping = new int[8, 2];
                for (int i = 0; i < dwNumLedGroup; i++)
                {
                    twoDLedGrouping[i, 0] = 1;
                    twoDLedGrouping[i, 1] = i;
                }
            }
            else// for others
            {
                // For Avenger all LEDs of all the 8 groups (56)
                twoDLedGrouping = new int[iRow_MaxNumLedGroup, iCol_MaxNumLedPerGroup + 1];

                // Any other group count uses the same fixed seven-LED rows as
                // LEDGrouping_ForAvenger, with rows 0 to 6 covering LEDs 0 to 48.
                twoDLedGrouping[0, 0] = 7;

                twoDLedGrouping[0, 1] = 0;
                twoDLedGrouping[0, 2] = 1;
                twoDLedGrouping[0, 3] = 2;
                twoDLedGrouping[0, 4] = 3;
                twoDLedGrouping[0, 5] = 4;
                twoDLedGrouping[0, 6] = 5;
                twoDLedGrouping[0, 7] = 6;

                twoDLedGrouping[1, 0] = 7;
                twoDLedGrouping[1, 1] = 7;
                twoDLedGrouping[1, 2] = 8;
                twoDLedGrouping[1, 3] = 9;
                twoDLedGrouping[1, 4] = 10;
                twoDLedGrouping[1, 5] = 11;
                twoDLedGrouping[1, 6] = 12;
                twoDLedGrouping[1, 7] = 13;

                twoDLedGrouping[2, 0] = 7;
                twoDLedGrouping[2, 1] = 14;
                twoDLedGrouping[2, 2] = 15;
                twoDLedGrouping[2, 3] = 16;
                twoDLedGrouping[2, 4] = 17;
                twoDLedGrouping[2, 5] = 18;
                twoDLedGrouping[2, 6] = 19;
                twoDLedGrouping[2, 7] = 20;

                twoDLedGrouping[3, 0] = 7;
                twoDLedGrouping[3, 1] = 21;
                twoDLedGrouping[3, 2] = 22;
                twoDLedGrouping[3, 3] = 23;
                twoDLedGrouping[3, 4] = 24;
                twoDLedGrouping[3, 5] = 25;
                twoDLedGrouping[3, 6] = 26;
                twoDLedGrouping[3, 7] = 27;

                twoDLedGrouping[4, 0] = 7;
                twoDLedGrouping[4, 1] = 28;
                twoDLedGrouping[4, 2] = 29;
                twoDLedGrouping[4, 3] = 30;
                twoDLedGrouping[4, 4] = 31;
                twoDLedGrouping[4, 5] = 32;
                twoDLedGrouping[4, 6] = 33;
                twoDLedGrouping[4, 7] = 34;

                twoDLedGrouping[5, 0] = 7;
                twoDLedGrouping[5, 1] = 35;
                twoDLedGrouping[5, 2] = 36;
                twoDLedGrouping[5, 3] = 37;
                twoDLedGrouping[5, 4] = 38;
                twoDLedGrouping[5, 5] = 39;
                twoDLedGrouping[5, 6] = 40;
                twoDLedGrouping[5, 7] = 41;

                twoDLedGrouping[6, 0] = 7;
                twoDLedGrouping[6, 1] = 42;
                twoDLedGrouping[6, 2] = 43;
                twoDLedGrouping[6, 3] = 44;
                twoDLedGrouping[6, 4] = 45;
                twoDLedGrouping[6, 5] = 46;
                twoDLedGrouping[6, 6] = 47;
                twoDLedGrouping[6, 7] = 48;

                // Empty, invalid group
                twoDLedGrouping[7, 0] = 7;
                twoDLedGrouping[7, 1] = 0;
                twoDLedGrouping[7, 2] = 0;
                twoDLedGrouping[7, 3] = 0;
                twoDLedGrouping[7, 4] = 0;
                twoDLedGrouping[7, 5] = 0;
                twoDLedGrouping[7, 6] = 0;
                twoDLedGrouping[7, 7] = 0;
            }

            CTLED_Pattern pattern = APattern;
            // As in LEDGrouping_ForAvenger, HARDWARE_PLAYBACK_MEMORY and SOLID skip the device
            // update. In that case bRes stays E_FAIL and the method returns false, although
            // NumLEDGroup has already been updated.
            if ((pattern != CTLED_Pattern.HARDWARE_PLAYBACK_MEMORY) && (pattern != CTLED_Pattern.SOLID))
            {
                // Zero colour layers are sent here. pArray_LedColourLayer is passed as it stands
                // together with a layer count of 0, so only the grouping changes.
                uint dwSourceSlot = 0;
                SETDEVICECONTROLPARAM_SetTalrerioLedColour paramSetTalrerioLedColour = new SETDEVICECONTROLPARAM_SetTalrerioLedColour();
                // The group count is written into the structure before it is copied to unmanaged
                // memory, and the same count is passed when space is reserved below.
                paramSetTalrerioLedColour.colourLed.dwNumLedGroups = dwNumLedGroup;
                IntPtr pDeviceCtrlColour = Marshal.AllocHGlobal(Marshal.SizeOf(paramSetTalrerioLedColour));
                Marshal.StructureToPtr(paramSetTalrerioLedColour, pDeviceCtrlColour, false);
                uint dwIndex = ASlotIndex;
                // This uses the same allocate, fill each group, send and deallocate order as
                // LEDGrouping_ForAvenger, with the caller's pattern, slot and target.
                if (HIDCtrl.AllocateLedGroupingPatternAndColour(pDeviceCtrlColour, dwTarget, dwIndex, pattern, dwNumLedGroup, dwAdaptorId) == HRes.S_OK)
                {
                    for (int i = 0; i < dwNumLedGroup; i++)
                    {
                        // The per-group size is integer division of the total by the group count.
                        // For 8 LEDs in 8 groups this gives 1, and for 49 LEDs in 7 groups it
                        // gives 7.
                        int iNumLedPerGroup = nTotalLED / (int)dwNumLedGroup;
                        // For a single group, the size is fixed by product ID to 8 or 49 instead
                        // of using the queried total. Any other product keeps the divided value.
                        if (dwNumLedGroup == 1)
                        {
                            if (nProductID == 12490)
                            {
                                iNumLedPerGroup = 8;
                            }
                            else if (nProductID == 12871)
                            {
                                iNumLedPerGroup = 49;
                            }
                        }
                        // Copies columns 1 to iNumLedPerGroup of row i, leaving out the count in
                        // column 0, before the indices are marshalled.
                        int[] arrLedGrouping = new int[iNumLedPerGroup];

                        for (int j = 0; j < iNumLedPerGroup; j++)
                        {
                            arrLedGrouping[j] = twoDLedGrouping[i, j + 1];
                        }

                        pArray_LedGrouping = Marshal.AllocHGlobal(Marshal.SizeOf(arrLedGrouping[0]) * iNumLedPerGroup);
                        Marshal.Copy(arrLedGrouping, 0, pArray_LedGrouping, iNumLedPerGroup);
                        // Each group is filled with its count from column 0 and its index buffer.
                        // The first failure stops the loop.
                        bRes = HIDCtrl.FillupLedGroupingPatternAndColour(pDeviceCtrlColour, (uint)i, (uint)twoDLedGrouping[i, 0], pArray_LedGrouping, (CTLED_Pattern)(0xFFFFFFFF), dwSourceSlot, pArray_LedColourLayer, 0);
                        if (bRes != HRes.S_OK) break;
                        Marshal.FreeHGlobal(pArray_LedGrouping);
                    }
                    if (bRes == HRes.S_OK)
                    {
                        try
                        {
                            // The grouping is sent only when every group was filled successfully.
                            bRes = HIDCtrl.SetDeviceControlParam(SETDEVICECONTROL_Msg.SET_TALRERIO_LED_COLOUR, pDeviceCtrlColour, dwAdaptorId);
                        }
                        catch (Exception exp)
                        {
                            Util.PrintDebug(@exp.Message);
                            return false;// handle exception
                        }
                    }
                    // The library-side allocation is released after the send and before the
                    // unmanaged buffer is freed.
                    HIDCtrl.DeallocateLedGroupingPatternAndColour(pDeviceCtrlColour, dwAdaptorId);
                }
                Marshal.FreeHGlobal(pDeviceCtrlColour);
            }
            // Returns true only if the last library call returned S_OK. The skipped-pattern path
            // returns false because bRes stays E_FAIL.
            return bRes == HRes.S_OK ? true : false;
        }

        private void InitGetSetLedV2Settings(ref CTHIDRpALibrary.SETGENERALCONTROLPARAM_SetLedV2Settings paramSetLEDv2)
        {
            // Sets every ignore flag on the set structure. The caller then clears only the flags
            // for the settings it wants applied. The structure is passed by ref, so the caller's
            // copy is the one changed.
            paramSetLEDv2.fIgnoreProfileID = true;
            paramSetLEDv2.fIgnoreMasterLedState = true;
            paramSetLEDv2.fIgnorePattern = true;
            paramSetLEDv2.fIgnorePatternDirection = true;
            paramSetLEDv2.fIgnorePatternDirectionFlag = true;
            paramSetLEDv2.fIgnorePeriodicTime = true;
            paramSetLEDv2.fIgnoreColour = true;
            // Copies the instance field dwFlagForApplySettings into the structure, so every set
            // request prepared here uses the same apply mode.
            paramSetLEDv2.dwFlagForApplySettings = dwFlagForApplySettings; // pass in Hardware setting flags, or Factory Default
        }

        private void InitGetSetLedV2Settings(ref CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings paramGetLEDv2)
        {
            // Sets every ignore flag on the get structure, mirroring the set overload, so that the
            // caller can enable just the fields it wants to read.
            paramGetLEDv2.fIgnoreProfileID = true;
            paramGetLEDv2.fIgnoreMasterLedState = true;
            paramGetLEDv2.fIgnorePattern = true;
            paramGetLEDv2.fIgnorePatternDirection = true;
            paramGetLEDv2.fIgnorePatternDirectionFlag = true;
            paramGetLEDv2.fIgnorePeriodicTime = true;
            paramGetLEDv2.fIgnoreColour = true;
            // Asks the library to answer from its cache when it can instead of querying the
            // device.
            paramGetLEDv2.fGetFromCacheIfAvailableInsteadOfFromDevice = true;
        }

        #region Keyboard 

        // Keyboard//////////////////////////////////////////////////////////////////////

        public void FillColorByLayer(string ColorMode, byte GAlpha, byte GRed, byte GGreen, byte GBlue)
        {
            // Stores one ARGB colour for keyboard group 0, either in layer 0 to 7 or in the
            // separate solo slot, chosen by the name in ColorMode. A name that matches no case
            // changes nothing.
            switch (ColorMode)
            {
                case "ColorLayerZero":
                        KBGroup0Alpha0 = GAlpha;
                        KBGroup0Red0 = GRed;
                        KBGroup0Green0 = GGreen;
                        KBGroup0Blue0 = GBlue;
                    break;
                case "ColorLayerOne":
                        KBGroup0Alpha1 = GAlpha;
                        KBGroup0Red1 = GRed;
                        KBGroup0Green1 = GGreen;
                        KBGroup0Blue1 = GBlue;
                    break;
                case "ColorLayerTwo":
                        KBGroup0Alpha2 = GAlpha;
                        KBGroup0Red2 = GRed;
                        KBGroup0Green2 = GGreen;
                        KBGroup0Blue2 = GBlue;
                    break;
                case "ColorLayerThree":
                        KBGroup0Alpha3 = GAlpha;
                        KBGroup0Red3 = GRed;
                        KBGroup0Green3 = GGreen;
                        KBGroup0Blue3 = GBlue;
                    break;
                case "ColorLayerFour":
                        KBGroup0Alpha4 = GAlpha;
                        KBGroup0Red4 = GRed;
                        KBGroup0Green4 = GGreen;
                        KBGroup0Blue4 = GBlue;
                    break;
                case "ColorLayerFive":
                        KBGroup0Alpha5 = GAlpha;
                        KBGroup0Red5 = GRed;
                        KBGroup0Green5 = GGreen;
                        KBGroup0Blue5 = GBlue;
                    break;
                case "ColorLayerSix":
                        KBGroup0Alpha6 = GAlpha;
                        KBGroup0Red6 = GRed;
                        KBGroup0Green6 = GGreen;
                        KBGroup0Blue6 = GBlue;
                    break;
                case "ColorLayerSeven":
                        KBGroup0Alpha7 = GAlpha;
                        KBGroup0Red7 = GRed;
                        KBGroup0Green7 = GGreen;
                        KBGroup0Blue7 = GBlue;
                    break;
                // The solo colour is kept in its own fields, apart from the eight group-0 layers.
                case "ColorLayerSolo":
                        KBSoloAlpha0 = GAlpha;
                        KBSoloRed0 = GRed;
                        KBSoloGreen0 = GGreen;
                        KBSoloBlue0 = GBlue;
                    break;
            }
        }

        public bool LEDGrouping_SoloForKeyboard()
        {
            // Solo mode is a single group with the BREATHING pattern, invalid direction and
            // direction-flag values, and a timing of 0.
            return LEDGrouping_OneLEDGroupForKeyboard(CTLED_Pattern.BREATHING, CTLED_PatternDirection.INVALID_PATTERN_DIRECTION, CTLED_PatternDirectionFlag.INVALID_PATTERN_DIRECTION_FLAG, 0);
        }

        public bool LEDGrouping_PatternForKeyboard(bool AGolbalPatternMode, CTLED_Pattern APattern, CTLED_PatternDirection APatternDirection, CTLED_PatternDirectionFlag ADirectionFlag, uint ATimingBPS)
        {
            // WAVE, BREATHING and CUSTOM use one group when the global pattern mode is on and
            // eight groups when it is off. The first else belongs to the inner if on
            // AGolbalPatternMode, and the second else belongs to this outer pattern test.
            // HARDWARWARE_PLAYBACK and SOLID always use one group, and any other pattern returns
            // false without a device call.
            if (APattern == CTLED_Pattern.WAVE || APattern == CTLED_Pattern.BREATHING || APattern == CTLED_Pattern.CUSTOM)
                if (AGolbalPatternMode)
                    return LEDGrouping_OneLEDGroupForKeyboard(APattern, APatternDirection, ADirectionFlag, ATimingBPS);
                else
                    return LEDGrouping_EightLEDGroupForKeyboard(APattern, APatternDirection, ADirectionFlag, ATimingBPS);
            else if (APattern == CTLED_Pattern.HARDWARWARE_PLAYBACK || APattern == CTLED_Pattern.SOLID)
                return LEDGrouping_OneLEDGroupForKeyboard(APattern, APatternDirection, ADirectionFlag, ATimingBPS);
            else return false;
        }

        #endregion
    }
}
