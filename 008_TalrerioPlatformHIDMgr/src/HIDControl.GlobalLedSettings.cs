/*
 * Reads and writes LED lighting settings on a HID device through the HIDCtrl library. Every call
 * fills a LedV2 settings struct, copies it to unmanaged memory, and passes the pointer, with its
 * embedded colour structure at offset 76, to the general-control get or set call. The read methods
 * store what they learn in shared fields: profile IDs, master-LED availability, global pattern
 * mode, the active pattern, direction and timing, and the KBSolo and KBGroup0 colour slots.
 * SetIndividualLEDMouse later reads those same fields. So the getters, GetIsKeyboardLEDOn above
 * all, should run before a set that relies on cached colours or flags.
 */
using CTHIDRpALibrary;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Media;

namespace Talrerio.Platform.HIDMgr
{
    public partial class HIDControl
    {
        /// <summary>
        /// Sends one LED group per entry of AButtonIDList, each holding that single button, with
        /// pattern APatternList[i] and nColourLayer colour layers. It then writes the whole
        /// settings block to the device as persistent. Colours come from AColorList[i] as layer 0,
        /// or from the cached KBSolo/KBGroup0 fields when AColorList is null. The direction,
        /// direction-flag and timing lists are not read here. Returns true only when allocation,
        /// every group fill and the final send all return S_OK.
        /// </summary>
        public bool SetIndividualLEDMouse(bool bGlobal, List<CTMOUSE_LEDIndex> AButtonIDList, List<CTLED_Pattern> APatternList, List<CTLED_PatternDirection> APatternDirectionList, List<CTLED_PatternDirectionFlag> ADirectionFlagList, List<uint> ATimingBPSList, List<Color> AColorList, int nColourLayer)
        {
            uint nResult = HRes.E_FAIL;
            uint dwFlags = 0U;
            int[,] LedGroupingArray = null;
            // One group per button ID. The list must not be empty: with a count of 0 the array
            // below has no rows, and writing [0, 0] throws IndexOutOfRangeException.
            int nLedGroupNumber = AButtonIDList.Count;
            int nArrayLength = 1;
            // Each row is [LED count, LED index]. With nArrayLength 1 a row is two ints wide, so
            // for three buttons the array is 3 x 2.
            LedGroupingArray = new int[nLedGroupNumber, nArrayLength + 1];
            LedGroupingArray[0, 0] = nLedGroupNumber;
            // The loop overwrites [0, 0] with 1, so every row ends up as {1, buttonID}. For
            // example, buttons {7, 9} give rows {1, 7} and {1, 9}.
            for (int i = 0; i < nLedGroupNumber; i++)
            {
                LedGroupingArray[i, 0] = 1;
                LedGroupingArray[i, 1] = (int)AButtonIDList[i];
            }
            int nLedColourLayerNumber = nColourLayer;
            SETGENERALCONTROLPARAM_SetLedV2Settings ledSettings = default(SETGENERALCONTROLPARAM_SetLedV2Settings);
            // Starts from the shared initial values so that any field not set below keeps a
            // defined default before marshalling.
            this.InitGetSetLedV2Settings(ref ledSettings);
            // The profile IDs come from the fields that GetCurrentKeyboardProfileID caches. They
            // are ignored unless bSetProfileID is set.
            ledSettings.fIgnoreProfileID = !this.bSetProfileID;
            ledSettings.dwProfileIDMain = this.nProfileMainID;
            ledSettings.dwProfileIDSub = this.nProfileSubID;
            ledSettings.fPersistent = true;
            // The master LED state of 1 is only applied when an earlier GetIsKeyboardLEDOn
            // succeeded and set bKeyboardOnOffAvailable. Otherwise the device is told to ignore
            // it.
            ledSettings.fIgnoreMasterLedState = !this.bKeyboardOnOffAvailable;
            ledSettings.dwMasterLedState = 1U;
            // The top-level pattern, direction, flag and timing fields are marked ignored and
            // filled with all-ones or zero. Only the per-group pattern and colour data written
            // into the colour structure below take effect, because fIgnoreColour is false.
            ledSettings.dwLedIndex = uint.MaxValue;
            ledSettings.fGlobalPatternMode = bGlobal;
            ledSettings.fIgnorePattern = true;
            ledSettings.patternLed = (CTLED_Pattern)uint.MaxValue;
            ledSettings.fIgnorePatternDirection = true;
            ledSettings.directionLed = unchecked((CTLED_PatternDirection)(-1));
            ledSettings.fIgnorePatternDirectionFlag = true;
            ledSettings.flagLedPatternDirection = unchecked((CTLED_PatternDirectionFlag)(-1));
            ledSettings.fIgnorePeriodicTime = true;
            ledSettings.dwPeriodicTimeInMilliseconds = 0U;
            ledSettings.dwPeriodicTimeInCyclesPerMinute = 0U;
            ledSettings.fIgnoreColour = false;
            // The cached mode is updated here before anything is sent, so it changes even when the
            // later calls fail. SaveColor reads this flag to choose its slot mapping.
            bGlobalPatternMode = ledSettings.fGlobalPatternMode;
            // The struct is copied to unmanaged memory because the library works on the pointer.
            // The grouping and colour calls below all address the same block at offset 76.
            IntPtr pLedSetV2Data = Marshal.AllocHGlobal(Marshal.SizeOf(ledSettings));
            Marshal.StructureToPtr(ledSettings, pLedSetV2Data, false);
            // Reserves room in the colour structure for nLedGroupNumber groups. If this does not
            // return S_OK, nothing is filled or sent, and the method returns false with nResult
            // still E_FAIL.
            if (this.HIDCtrl.AllocateLedV2GroupingPatternAndColour(pLedSetV2Data + 76, (uint)nLedGroupNumber, dwFlags) == HRes.S_OK)
            {
                int nArrayGroupingLength = nArrayLength;
                // The width is at least 7 so that the seven cached KBGroup0 layers always fit, and
                // wider when more layers are asked for. For example, nColourLayer 3 gives 7
                // columns and nColourLayer 9 gives 9. Cells that are never assigned stay default,
                // with all channels zero.
                CTColour[,] arrayColourForAllGrouping = new CTColour[nLedGroupNumber, Math.Max(nLedColourLayerNumber, 7)];
                for (int i = 0; i < nLedGroupNumber; i++)
                {
                    // Takes the LED indices of row i, which is one button ID since each group
                    // holds one LED.
                    int[] arrayGroupingLedIndexValue = new int[nArrayGroupingLength];
                    for (int j = 0; j < nArrayGroupingLength; j++)
                    {
                        arrayGroupingLedIndexValue[j] = LedGroupingArray[i, j + 1];
                    }
                    // The buffer is sized as 4 bytes (one int) times nArrayGroupingLength, so 4
                    // bytes here. The field is reassigned on every pass of the loop.
                    this.pArray_LedGrouping = Marshal.AllocHGlobal(Marshal.SizeOf(arrayGroupingLedIndexValue[0]) * nArrayGroupingLength);
                    Marshal.Copy(arrayGroupingLedIndexValue, 0, this.pArray_LedGrouping, nArrayGroupingLength);
                    // With no colour list, the colours come from the cached fields that
                    // GetGlobalLEDColorForKeyboard filled through its single-colour path or
                    // through SaveColor.
                    if (AColorList == null)
                    {
                        // A single layer uses the solo colour. If nColourLayer is 0, neither
                        // branch runs and no colour is filled.
                        if (nLedColourLayerNumber == 1)
                        {
                            arrayColourForAllGrouping[i, 0].bAlpha = this.KBSoloAlpha0;
                            arrayColourForAllGrouping[i, 0].bRed = this.KBSoloRed0;
                            arrayColourForAllGrouping[i, 0].bGreen = this.KBSoloGreen0;
                            arrayColourForAllGrouping[i, 0].bBlue = this.KBSoloBlue0;
                        }
                        else if (nLedColourLayerNumber > 1 && nLedColourLayerNumber <= 7)
                        {
                            // From 2 to 7 layers, all seven cached group-0 slots are copied. Only
                            // the first nLedColourLayerNumber of them are sent below, so with 3
                            // layers only slots 0 to 2 reach the device.
                            arrayColourForAllGrouping[i, 0].bAlpha = this.KBGroup0Alpha0;
                            arrayColourForAllGrouping[i, 0].bRed = this.KBGroup0Red0;
                            arrayColourForAllGrouping[i, 0].bGreen = this.KBGroup0Green0;
                            arrayColourForAllGrouping[i, 0].bBlue = this.KBGroup0Blue0;
                            arrayColourForAllGrouping[i, 1].bAlpha = this.KBGroup0Alpha1;
                            arrayColourForAllGrouping[i, 1].bRed = this.KBGroup0Red1;
                            arrayColourForAllGrouping[i, 1].bGreen = this.KBGroup0Green1;
                            arrayColourForAllGrouping[i, 1].bBlue = this.KBGroup0Blue1;
                            arrayColourForAllGrouping[i, 2].bAlpha = this.KBGroup0Alpha2;
                            arrayColourForAllGrouping[i, 2].bRed = this.KBGroup0Red2;
                            arrayColourForAllGrouping[i, 2].bGreen = this.KBGroup0Green2;
                            arrayColourForAllGrouping[i, 2].bBlue = this.KBGroup0Blue2;
                            arrayColourForAllGrouping[i, 3].bAlpha = this.KBGroup0Alpha3;
                            arrayColourForAllGrouping[i, 3].bRed = this.KBGroup0Red3;
                            arrayColourForAllGrouping[i, 3].bGreen = this.KBGroup0Green3;
                            arrayColourForAllGrouping[i, 3].bBlue = this.KBGroup0Blue3;
                            arrayColourForAllGrouping[i, 4].bAlpha = this.KBGroup0Alpha4;
                            arrayColourForAllGrouping[i, 4].bRed = this.KBGroup0Red4;
                            arrayColourForAllGrouping[i, 4].bGreen = this.KBGroup0Green4;
                            arrayColourForAllGrouping[i, 4].bBlue = this.KBGroup0Blue4;
                            arrayColourForAllGrouping[i, 5].bAlpha = this.KBGroup0Alpha5;
                            arrayColourForAllGrouping[i, 5].bRed = this.KBGroup0Red5;
                            arrayColourForAllGrouping[i, 5].bGreen = this.KBGroup0Green5;
                            arrayColourForAllGrouping[i, 5].bBlue = this.KBGroup0Blue5;
                            arrayColourForAllGrouping[i, 6].bAlpha = this.KBGroup0Alpha6;
                            arrayColourForAllGrouping[i, 6].bRed = this.KBGroup0Red6;
                            arrayColourForAllGrouping[i, 6].bGreen = this.KBGroup0Green6;
                            arrayColourForAllGrouping[i, 6].bBlue = this.KBGroup0Blue6;
                        }
                    }
                    else
                    {
                        // A caller-supplied colour goes to layer 0 only. Any further layers asked
                        // for through nColourLayer stay all-zero.
                        arrayColourForAllGrouping[i, 0].bAlpha = AColorList[i].A;
                        arrayColourForAllGrouping[i, 0].bRed = AColorList[i].R;
                        arrayColourForAllGrouping[i, 0].bGreen = AColorList[i].G;
                        arrayColourForAllGrouping[i, 0].bBlue = AColorList[i].B;
                    }
                    // With zero layers the library receives a null colour pointer together with a
                    // layer count of 0.
                    if (nLedColourLayerNumber == 0)
                    {
                        this.pArray_LedColourLayer = IntPtr.Zero;
                    }
                    else
                    {
                        // Copies row i of the 2-D array into a flat array so that its layers can
                        // be marshalled one after another.
                        CTColour[] arrayColourLayer = new CTColour[nLedColourLayerNumber];
                        for (int k = 0; k < nLedColourLayerNumber; k++)
                        {
                            arrayColourLayer[k] = arrayColourForAllGrouping[i, k];
                        }
                        // The buffer size is SizeOf(CTColour) times the layer count. Layer l is
                        // written at byte offset SizeOf(CTColour) times l, so the layers sit back
                        // to back in order.
                        this.pArray_LedColourLayer = Marshal.AllocHGlobal(Marshal.SizeOf(arrayColourLayer[0]) * nLedColourLayerNumber);
                        for (int l = 0; l < nLedColourLayerNumber; l++)
                        {
                            Marshal.StructureToPtr(arrayColourLayer[l], this.pArray_LedColourLayer + Marshal.SizeOf(arrayColourLayer[0]) * l, false);
                        }
                    }
                    // Each call fills group i with one LED (the count in LedGroupingArray[i,0]) and the
                    // button ID copied into pLedGrouping, using pattern APatternList[i] and nLedColourLayerNumber
                    // colour layers. APatternList must therefore have at least as many entries as
                    // AButtonIDList.
                    nResult = this.HIDCtrl.FillupLedV2GroupingPatternAndColour(pLedSetV2Data + 76, (uint)i, (uint)LedGroupingArray[i, 0], this.pArray_LedGrouping, APatternList[i], (uint)nLedColourLayerNumber, this.pArray_LedColourLayer, dwFlags);
                    // The first group that fails stops the loop, and nResult keeps that failure code,
                    // so the settings are never sent.
                    if (nResult != HRes.S_OK)
                    {
                        break;
                    }
                }
                // Only the buffers from the last loop pass are freed here, after all fills are
                // done.
                Marshal.FreeHGlobal(this.pArray_LedGrouping);
                Marshal.FreeHGlobal(this.pArray_LedColourLayer);
                if (nResult == HRes.S_OK)
                {
                    // The settings block is sent only when every group was filled. Its result
                    // becomes the method's result.
                    nResult = this.HIDCtrl.SetGeneralControlParam(SETGENERALCONTROL_Msg.SETGENERALCONTROL_Msg_SetLedV2Settings, pLedSetV2Data, dwFlags);
                }
                // Releases the grouping and colour data reserved inside the block. This runs
                // whether or not the send succeeded, but only after a successful allocation.
                this.HIDCtrl.DeallocateLedGroupingPatternAndColour(pLedSetV2Data + 76, dwFlags);
            }
            if (nResult == HRes.S_OK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Asks the device for its current profile IDs and caches them in nProfileMainID and
        /// nProfileSubID, which SetIndividualLEDMouse sends. On failure both outputs are
        /// uint.MaxValue and the method returns false.
        /// </summary>
        public bool GetCurrentKeyboardProfileID(ref uint nMainID, ref uint nSubID)
        {
            uint dwFlags = 0u;
            GETGENERALCONTROLPARAM_GetLedV2Settings settingGet = default;
            InitGetSetLedV2Settings(ref settingGet);
            // Only the profile ID is requested. The other fields keep the ignore state that
            // InitGetSetLedV2Settings sets.
            settingGet.fIgnoreProfileID = false;
            IntPtr ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(settingGet));
            Marshal.StructureToPtr(settingGet, ptrParam, fDeleteOld: false);
            // The colour structure inside the block is initialised before the get call. It is
            // released with the same offset on each path that reads or abandons the result.
            HIDCtrl.InitialiseLedV2ColourStructure(ptrParam + 76, dwFlags);
            try
            {
                if (HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, ptrParam, dwFlags) != HRes.S_OK)
                {
                    HIDCtrl.ReleaseLedV2ColourStructure(ptrParam + 76, dwFlags);
                    Marshal.FreeHGlobal(ptrParam);
                    nMainID = uint.MaxValue;
                    nSubID = uint.MaxValue;
                    return false;
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                nMainID = uint.MaxValue;
                nSubID = uint.MaxValue;
                return false;
            }
            // The block is copied back into managed memory to read what the device wrote, before
            // the unmanaged memory is released.
            settingGet = (GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(ptrParam, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings));
            HIDCtrl.ReleaseLedV2ColourStructure(ptrParam + 76, dwFlags);
            Marshal.FreeHGlobal(ptrParam);
            // Updates the shared cache first and then copies it to the outputs, so that later set
            // calls use the same IDs.
            nProfileMainID = settingGet.dwProfileIDMain;
            nProfileSubID = settingGet.dwProfileIDSub;
            nMainID = nProfileMainID;
            nSubID = nProfileSubID;
            return true;
        }
        /// <summary>
        /// Queries the master LED state and reports whether it equals 1. It also records whether
        /// the query works at all: the availability flag is cleared first and set only on success.
        /// That flag decides whether the master LED state is ignored in SetIndividualLEDMouse and
        /// GetGlobalLEDColorForKeyboard.
        /// </summary>
        public bool GetIsKeyboardLEDOn(ref bool ALightingOn)
        {
            bKeyboardOnOffAvailable = false;
            uint dwFlags = 0u;
            GETGENERALCONTROLPARAM_GetLedV2Settings settingGet = default;
            InitGetSetLedV2Settings(ref settingGet);
            // Asks for the master LED state only.
            settingGet.fIgnoreMasterLedState = false;
            IntPtr ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(settingGet));
            Marshal.StructureToPtr(settingGet, ptrParam, fDeleteOld: false);
            HIDCtrl.InitialiseLedV2ColourStructure(ptrParam + 76, dwFlags);
            try
            {
                if (HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, ptrParam, dwFlags) != HRes.S_OK)
                {
                    HIDCtrl.ReleaseLedV2ColourStructure(ptrParam + 76, dwFlags);
                    Marshal.FreeHGlobal(ptrParam);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }
            settingGet = (GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(ptrParam, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings));
            HIDCtrl.ReleaseLedV2ColourStructure(ptrParam + 76, dwFlags);
            Marshal.FreeHGlobal(ptrParam);
            // Any state other than 1 counts as off.
            ALightingOn = (settingGet.dwMasterLedState == 1);
            bKeyboardOnOffAvailable = true;
            return true;
        }

        /// <summary>
        /// Reads whether the device is in global pattern mode and caches it in bGlobalPatternMode,
        /// the flag that SaveColor uses to decide whether mouse slot remapping applies.
        /// </summary>
        public bool GetIsLEDPatternModeGlobal(ref bool AIsGlobal)
        {
            uint dwFlags = 0u;
            GETGENERALCONTROLPARAM_GetLedV2Settings settingGet = default;
            InitGetSetLedV2Settings(ref settingGet);
            IntPtr ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(settingGet));
            Marshal.StructureToPtr(settingGet, ptrParam, fDeleteOld: false);
            HIDCtrl.InitialiseLedV2ColourStructure(ptrParam + 76, dwFlags);
            try
            {
                if (HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, ptrParam, dwFlags) != HRes.S_OK)
                {
                    HIDCtrl.ReleaseLedV2ColourStructure(ptrParam + 76, dwFlags);
                    Marshal.FreeHGlobal(ptrParam);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }
            settingGet = (GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(ptrParam, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings));
            HIDCtrl.ReleaseLedV2ColourStructure(ptrParam + 76, dwFlags);
            Marshal.FreeHGlobal(ptrParam);
            // The cached flag and the output always match after a successful call.
            bGlobalPatternMode = settingGet.fGlobalPatternMode;
            AIsGlobal = bGlobalPatternMode;
            return true;
        }

        /// <summary>
        /// Reads the active lighting in two passes. The first get learns the active global pattern.
        /// The second asks again with that pattern and every ignore flag cleared, so the device
        /// also returns direction, flag, timing and per-group colours. The results go into the
        /// activeKB fields and the cached colour slots. Returns the result of the last library call
        /// in the second pass.
        /// </summary>
        public bool GetGlobalLEDColorForKeyboard(bool bGlobal)
        {
            uint nRet = HRes.E_FAIL;
            uint dwFlags = 0u;
            GETGENERALCONTROLPARAM_GetLedV2Settings settingGet = default;
            InitGetSetLedV2Settings(ref settingGet);
            settingGet.fGlobal = bGlobal;
            // The master LED state is only asked for when GetIsKeyboardLEDOn has shown that the
            // device supports it.
            settingGet.fIgnoreMasterLedState = !bKeyboardOnOffAvailable;
            IntPtr ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(settingGet));
            Marshal.StructureToPtr(settingGet, ptrParam, fDeleteOld: false);
            nRet = HIDCtrl.InitialiseLedV2ColourStructure(ptrParam + 76, dwFlags);
            try
            {
                nRet = HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, ptrParam, dwFlags);
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }
            if (nRet != HRes.S_OK)
            {
                HIDCtrl.ReleaseLedV2ColourStructure(ptrParam + 76, dwFlags);
                Marshal.FreeHGlobal(ptrParam);
                return false;
            }
            settingGet = (GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(ptrParam, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings));
            // The pattern is cached first, so SaveColor sees it during the second pass.
            activeKBPattern = settingGet.activeGlobalLedPattern;
            // For these two pattern values the method stops after the first pass and returns true.
            // The timer callback, direction, timing and colours are left untouched.
            if (activeKBPattern == (CTLED_Pattern)1000u || activeKBPattern == (CTLED_Pattern)1001u)
            {
                HIDCtrl.ReleaseLedV2ColourStructure(ptrParam + 76, dwFlags);
                Marshal.FreeHGlobal(ptrParam);
                return true;
            }
            // The simulate-timer callback is called, when one is set, before any colour field is
            // overwritten.
            if (CBStopSimulateTimer != null)
            {
                CBStopSimulateTimer();
            }
            // The same managed struct is reused with every part requested and the pattern set to
            // the active one. It is then marshalled into a new unmanaged block, because the first
            // block is freed just below.
            settingGet.fIgnoreProfileID = true;
            settingGet.fGlobal = bGlobal;
            settingGet.fIgnoreMasterLedState = !bKeyboardOnOffAvailable;
            settingGet.fIgnorePattern = false;
            settingGet.fIgnorePeriodicTime = false;
            settingGet.fIgnorePatternDirection = false;
            settingGet.fIgnorePatternDirectionFlag = false;
            settingGet.fIgnoreColour = false;
            settingGet.patternLed = activeKBPattern;
            HIDCtrl.ReleaseLedV2ColourStructure(ptrParam + 76, dwFlags);
            Marshal.FreeHGlobal(ptrParam);
            ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(settingGet));
            Marshal.StructureToPtr(settingGet, ptrParam, fDeleteOld: false);
            // The colour structure must be initialised again for the new block before the second
            // get call can fill it.
            nRet = HIDCtrl.InitialiseLedV2ColourStructure(ptrParam + 76, dwFlags);
            try
            {
                nRet = HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, ptrParam, dwFlags);
                if (nRet == HRes.S_OK)
                {
                    settingGet = (GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(ptrParam, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings));
                    // These cached values describe the active pattern for later reads by the
                    // caller.
                    activeKBPatternDirection = settingGet.directionLed;
                    activeKBDirectionFlag = settingGet.flagLedPatternDirection;
                    activeKBTimingBPM = settingGet.dwPeriodicTimeInCyclesPerMinute;
                    uint dwTotalNumLedGroups = 0u;
                    // The return codes of the retrieve calls are not checked one by one. Only the
                    // last one decides the result through nRet.
                    nRet = HIDCtrl.RetrieveNumLedV2GroupsFromColourStructure(ptrParam + 76, ref dwTotalNumLedGroups, dwFlags);
                    // Walks every group and layer the device reported. If it reports no groups, no
                    // colour is stored and nRet still holds that retrieve call's result.
                    for (uint dwLedGroupIndex = 0u; dwLedGroupIndex < dwTotalNumLedGroups; dwLedGroupIndex++)
                    {
                        CTLED_Pattern patternLed = (CTLED_Pattern)uint.MaxValue;
                        nRet = HIDCtrl.RetrieveLedV2PatternOfGroupFromColourStructure(ptrParam + 76, dwLedGroupIndex, ref patternLed, dwFlags);
                        uint dwTotalLedsInLedGroup = 0u;
                        nRet = HIDCtrl.RetrieveNumLedV2InGroupFromColourStructure(ptrParam + 76, dwLedGroupIndex, ref dwTotalLedsInLedGroup, dwFlags);
                        uint dwNumColourLayers = 0u;
                        nRet = HIDCtrl.RetrieveNumLedV2ColourLayersFromColourStructure(ptrParam + 76, dwLedGroupIndex, ref dwNumColourLayers, dwFlags);
                        Util.PrintDebug("**** GetGlobalLEDColorForKeyboard, dwTotalNumLedGroups = " + dwTotalNumLedGroups.ToString() + ", dwNumColourLayers = " + dwNumColourLayers.ToString());
                        for (uint dwColourLayerIndex = 0u; dwColourLayerIndex < dwNumColourLayers; dwColourLayerIndex++)
                        {
                            // Each colour is fetched through a small unmanaged buffer of one
                            // CTColour, read back, and freed before the next layer.
                            CTColour ledColourInLedGroup = default;
                            IntPtr ptrColour = Marshal.AllocHGlobal(Marshal.SizeOf(ledColourInLedGroup));
                            Marshal.StructureToPtr(ledColourInLedGroup, ptrColour, fDeleteOld: false);
                            nRet = HIDCtrl.RetrieveLedV2ColourFromColourStructure(ptrParam + 76, dwLedGroupIndex, dwColourLayerIndex, ptrColour, dwFlags);
                            ledColourInLedGroup = (CTColour)Marshal.PtrToStructure(ptrColour, typeof(CTColour));
                            Marshal.FreeHGlobal(ptrColour);
                            // One group with one layer fills the solo slot and reports it through
                            // the per-key callback, with the invalid key index and the pattern and
                            // period in milliseconds.
                            if (dwTotalNumLedGroups == 1 && dwNumColourLayers == 1)
                            {
                                KBSoloAlpha0 = ledColourInLedGroup.bAlpha;
                                KBSoloRed0 = ledColourInLedGroup.bRed;
                                KBSoloGreen0 = ledColourInLedGroup.bGreen;
                                KBSoloBlue0 = ledColourInLedGroup.bBlue;
                                if (CBKeyboardPerKeyInfo != null)
                                {
                                    CBKeyboardPerKeyInfo(CTKEYBOARD_LEDIndex.CT_KEYBOARD_LEDINVALID_INDEX, patternLed, ledColourInLedGroup, settingGet.dwPeriodicTimeInMilliseconds);
                                }
                            }
                            else if (dwTotalNumLedGroups == 1 && dwNumColourLayers > 1)
                            {
                                // One group with several layers stores each layer by its layer
                                // index. With 3 layers, slots 0, 1 and 2 are written.
                                SaveColor(dwColourLayerIndex, ledColourInLedGroup);
                            }
                            else if (dwTotalNumLedGroups > 1 && dwNumColourLayers == 1)
                            {
                                // Several single-layer groups are stored by group index. Several
                                // groups that each have several layers match no case, and nothing
                                // is stored for them.
                                SaveColor(dwLedGroupIndex, ledColourInLedGroup);
                            }
                        }
                    }
                    HIDCtrl.ReleaseLedV2ColourStructure(ptrParam + 76, dwFlags);
                }
                else
                {
                    Util.PrintDebug("GETGENERALCONTROL_Msg_GetLedV2Settings FAILED.");
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }
            Marshal.FreeHGlobal(ptrParam);
            // Reaching this point means no exception was thrown. The result is whatever nRet held
            // last: a failed get, or the last retrieve call after a successful get.
            if (nRet == HRes.S_OK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same two-pass read as the overload above, but writes the pattern, direction,
        /// flag, speed and colours into the caller's preset. It does not update the activeKB
        /// fields, the solo colour or the callbacks. There is no early return for any pattern
        /// value.
        /// </summary>
        public bool GetGlobalLEDColorForKeyboard(bool bGlobal, ref LEDPresetInfo AnLEDPreset)
        {
            uint nRet = HRes.E_FAIL;
            uint dwFlags = 0u;
            GETGENERALCONTROLPARAM_GetLedV2Settings settingGet = default;
            InitGetSetLedV2Settings(ref settingGet);
            // Unlike the other overload, the master LED state keeps its initial setting in this
            // first pass.
            settingGet.fGlobal = bGlobal;
            IntPtr ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(settingGet));
            Marshal.StructureToPtr(settingGet, ptrParam, fDeleteOld: false);
            nRet = HIDCtrl.InitialiseLedV2ColourStructure(ptrParam + 76, dwFlags);
            try
            {
                nRet = HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, ptrParam, dwFlags);
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }
            if (nRet != HRes.S_OK)
            {
                HIDCtrl.ReleaseLedV2ColourStructure(ptrParam + 76, dwFlags);
                Marshal.FreeHGlobal(ptrParam);
                return false;
            }
            settingGet = (GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(ptrParam, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings));
            // The preset's pattern is set from the first pass, even if the second pass later
            // fails.
            AnLEDPreset.Pattern = (uint)settingGet.activeGlobalLedPattern;
            settingGet.fIgnoreProfileID = true;
            settingGet.fGlobal = bGlobal;
            settingGet.fIgnoreMasterLedState = !bKeyboardOnOffAvailable;
            settingGet.fIgnorePattern = false;
            settingGet.fIgnorePeriodicTime = false;
            settingGet.fIgnorePatternDirection = false;
            settingGet.fIgnorePatternDirectionFlag = false;
            settingGet.fIgnoreColour = false;
            // The second query asks for the settings of the pattern that the device reports as
            // active.
            settingGet.patternLed = settingGet.activeGlobalLedPattern;
            HIDCtrl.ReleaseLedV2ColourStructure(ptrParam + 76, dwFlags);
            Marshal.FreeHGlobal(ptrParam);
            ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(settingGet));
            Marshal.StructureToPtr(settingGet, ptrParam, fDeleteOld: false);
            nRet = HIDCtrl.InitialiseLedV2ColourStructure(ptrParam + 76, dwFlags);
            try
            {
                nRet = HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, ptrParam, dwFlags);
                if (nRet == HRes.S_OK)
                {
                    settingGet = (GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(ptrParam, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings));
                    AnLEDPreset.Direction = (uint)settingGet.directionLed;
                    AnLEDPreset.DirectionFlag = (uint)settingGet.flagLedPatternDirection;
                    // The speed is taken as cycles per minute, the same field that the timing
                    // getters return.
                    AnLEDPreset.Speed = settingGet.dwPeriodicTimeInCyclesPerMinute;
                    uint dwTotalNumLedGroups = 0u;
                    nRet = HIDCtrl.RetrieveNumLedV2GroupsFromColourStructure(ptrParam + 76, ref dwTotalNumLedGroups, dwFlags);
                    for (uint dwLedGroupIndex = 0u; dwLedGroupIndex < dwTotalNumLedGroups; dwLedGroupIndex++)
                    {
                        CTLED_Pattern patternLed = (CTLED_Pattern)uint.MaxValue;
                        nRet = HIDCtrl.RetrieveLedV2PatternOfGroupFromColourStructure(ptrParam + 76, dwLedGroupIndex, ref patternLed, dwFlags);
                        uint dwTotalLedsInLedGroup = 0u;
                        nRet = HIDCtrl.RetrieveNumLedV2InGroupFromColourStructure(ptrParam + 76, dwLedGroupIndex, ref dwTotalLedsInLedGroup, dwFlags);
                        uint dwNumColourLayers = 0u;
                        nRet = HIDCtrl.RetrieveNumLedV2ColourLayersFromColourStructure(ptrParam + 76, dwLedGroupIndex, ref dwNumColourLayers, dwFlags);
                        for (uint dwColourLayerIndex = 0u; dwColourLayerIndex < dwNumColourLayers; dwColourLayerIndex++)
                        {
                            CTColour ledColourInLedGroup = default;
                            IntPtr ptrColour = Marshal.AllocHGlobal(Marshal.SizeOf(ledColourInLedGroup));
                            Marshal.StructureToPtr(ledColourInLedGroup, ptrColour, fDeleteOld: false);
                            nRet = HIDCtrl.RetrieveLedV2ColourFromColourStructure(ptrParam + 76, dwLedGroupIndex, dwColourLayerIndex, ptrColour, dwFlags);
                            ledColourInLedGroup = (CTColour)Marshal.PtrToStructure(ptrColour, typeof(CTColour));
                            Marshal.FreeHGlobal(ptrColour);
                            // The single-group, single-layer case writes cell [0, 0] and sets both
                            // counts to 1. The multi-layer and multi-group cases go through the
                            // SaveColor overload that takes the preset.
                            if (dwTotalNumLedGroups == 1 && dwNumColourLayers == 1)
                            {
                                AnLEDPreset.ColorGroups = 1u;
                                AnLEDPreset.ColorLayers = 1u;
                                AnLEDPreset.LEDColors[0, 0].A = ledColourInLedGroup.bAlpha;
                                AnLEDPreset.LEDColors[0, 0].R = ledColourInLedGroup.bRed;
                                AnLEDPreset.LEDColors[0, 0].G = ledColourInLedGroup.bGreen;
                                AnLEDPreset.LEDColors[0, 0].B = ledColourInLedGroup.bBlue;
                            }
                            else if (dwTotalNumLedGroups == 1 && dwNumColourLayers > 1)
                            {
                                SaveColor(dwColourLayerIndex, ledColourInLedGroup, ref AnLEDPreset);
                            }
                            else if (dwTotalNumLedGroups > 1 && dwNumColourLayers == 1)
                            {
                                SaveColor(dwLedGroupIndex, ledColourInLedGroup, ref AnLEDPreset);
                            }
                        }
                    }
                    HIDCtrl.ReleaseLedV2ColourStructure(ptrParam + 76, dwFlags);
                }
                else
                {
                    Util.PrintDebug("GETGENERALCONTROL_Msg_GetLedV2Settings FAILED.");
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }
            Marshal.FreeHGlobal(ptrParam);
            if (nRet == HRes.S_OK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Queries the periodic time of one given pattern. The output is written only for pulse and
        /// ripple, and in both cases as cycles per minute. For any other pattern the call can
        /// return true with nTimingForPattern unchanged.
        /// </summary>
        public bool GetGlobalLEDTimeByPatternForKeyboard(bool bGlobal, CTLED_Pattern APattern, ref uint nTimingForPattern)
        {
            uint nRet = HRes.E_FAIL;
            uint dwFlags = 0u;
            GETGENERALCONTROLPARAM_GetLedV2Settings settingGet = default;
            InitGetSetLedV2Settings(ref settingGet);
            settingGet.fGlobal = bGlobal;
            // The pattern and periodic time are requested for APattern. The colour structure is
            // not initialised here, because no colour data is read.
            settingGet.fIgnorePattern = false;
            settingGet.fIgnorePeriodicTime = false;
            settingGet.patternLed = APattern;
            IntPtr ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(settingGet));
            Marshal.StructureToPtr(settingGet, ptrParam, fDeleteOld: false);
            try
            {
                nRet = HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, ptrParam, dwFlags);
                if (nRet == HRes.S_OK)
                {
                    settingGet = (GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(ptrParam, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings));
                    // Both handled patterns read the same field.
                    if (APattern == CTLED_Pattern.CT_LED_PULSE)
                    {
                        nTimingForPattern = settingGet.dwPeriodicTimeInCyclesPerMinute;
                    }
                    else if (APattern == CTLED_Pattern.CT_LED_RIPPLE)
                    {
                        nTimingForPattern = settingGet.dwPeriodicTimeInCyclesPerMinute;
                    }
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }
            Marshal.FreeHGlobal(ptrParam);
            if (nRet == HRes.S_OK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same query as the keyboard version: only pulse and ripple write the output, and both
        /// read cycles per minute.
        /// </summary>
        public bool GetGlobalLEDTimeByPatternForMouse(bool bGlobal, CTLED_Pattern APattern, ref uint nTimingForPattern)
        {
            uint nRet = HRes.E_FAIL;
            uint dwFlags = 0u;
            GETGENERALCONTROLPARAM_GetLedV2Settings settingGet = default;
            InitGetSetLedV2Settings(ref settingGet);
            settingGet.fGlobal = bGlobal;
            settingGet.fIgnorePattern = false;
            settingGet.fIgnorePeriodicTime = false;
            settingGet.patternLed = APattern;
            IntPtr ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(settingGet));
            Marshal.StructureToPtr(settingGet, ptrParam, fDeleteOld: false);
            try
            {
                nRet = HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, ptrParam, dwFlags);
                if (nRet == HRes.S_OK)
                {
                    settingGet = (GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(ptrParam, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings));
                    if (APattern == CTLED_Pattern.CT_LED_PULSE)
                    {
                        nTimingForPattern = settingGet.dwPeriodicTimeInCyclesPerMinute;
                    }
                    else if (APattern == CTLED_Pattern.CT_LED_RIPPLE)
                    {
                        nTimingForPattern = settingGet.dwPeriodicTimeInCyclesPerMinute;
                    }
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }
            Marshal.FreeHGlobal(ptrParam);
            if (nRet == HRes.S_OK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stores one colour into cached slot KBGroup0 0 to 7, chosen by nColorGroup. For a mouse
        /// in a cycle, pulse or ripple pattern outside global mode, the index is remapped first.
        /// Indices that end above 7 are dropped without error.
        /// </summary>
        private void SaveColor(uint nColorGroup, CTColour colourLayerHid)
        {
            uint nActualColorGroup = nColorGroup;
            // The remapping applies only when all three hold: the device is a mouse, the cached
            // active pattern is one of these three, and the cached mode is not global. Both cached
            // values come from the read methods above.
            if (nDeviceCategory == HIDControl.DeviceCategory.Mouse && 
                (activeKBPattern == CTLED_Pattern.CT_LED_COLOURCYCLE || 
                 activeKBPattern == CTLED_Pattern.CT_LED_PULSE || 
                 activeKBPattern == CTLED_Pattern.CT_LED_RIPPLE) && !bGlobalPatternMode)
            {
                // For example, group 2 or 3 goes to slot 5, group 9 or 10 goes to slot 0, and
                // group 11 goes to slot 7. Pairs of device groups share one slot, so the second
                // group of a pair overwrites the first. Indices above 11 pass through unchanged.
                switch (nColorGroup)
                {
                    case 0u:
                    case 1u:
                        nActualColorGroup = 6u;
                        break;
                    case 2u:
                    case 3u:
                        nActualColorGroup = 5u;
                        break;
                    case 4u:
                        nActualColorGroup = 4u;
                        break;
                    case 5u:
                        nActualColorGroup = 3u;
                        break;
                    case 6u:
                        nActualColorGroup = 2u;
                        break;
                    case 7u:
                    case 8u:
                        nActualColorGroup = 1u;
                        break;
                    case 9u:
                    case 10u:
                        nActualColorGroup = 0u;
                        break;
                    case 11u:
                        nActualColorGroup = 7u;
                        break;
                }
            }
            // Each slot holds the alpha, red, green and blue bytes of one colour. Slots 0 to 6 are
            // the ones that SetIndividualLEDMouse reads back for its multi-layer default.
            switch (nActualColorGroup)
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
            }
        }
    }
}
