/*
 * Reads and writes keyboard LED settings through the native HID control layer, using one settings
 * structure copied into unmanaged memory for each request. Each call fills a managed settings
 * structure, copies it to an unmanaged buffer, prepares the embedded grouping and colour region 76
 * bytes into that buffer, and then makes the native get or set request. After a read, the buffer
 * is copied back into the managed structure. The region is released before the buffer is freed.
 * The readers cache their results in shared fields: profile IDs, master-LED availability, global
 * pattern mode, the active pattern and the solo colour. The per-key writer then uses those cached
 * values, so a writer call made before any reader uses whatever those fields hold at that time.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;


namespace Talrerio.SBConnect2.AE9.Library
{
    public partial class HIDControl
    {
        #region Keyboard LED APIs
        /// <summary>
        /// Sends one LED group per entry in AButtonIDList, each holding one key, along with
        /// APatternList[i] and that key's colour layers, and returns true only if every native step
        /// returned S_OK. APatternList must have at least as many entries as AButtonIDList, and so
        /// must AColorList when it is not null.
        /// </summary>
        public bool LED_SetIndividualKeyForKeyboard(List<CTHIDRpALibrary.CTKEYBOARD_LEDIndex> AButtonIDList, List<CTHIDRpALibrary.CTLED_Pattern> APatternList,
                                                    List<CTHIDRpALibrary.CTLED_PatternDirection> APatternDirectionList,
                                                    List<CTHIDRpALibrary.CTLED_PatternDirectionFlag> ADirectionFlagList,
                                                    List<UInt32> ATimingBPSList, List<System.Windows.Media.Color> AColorList, Int32 nColourLayer)
        {
            // Holds the result of the last native call, so it decides both whether later steps run
            // and the value returned.
            UInt32 hResult = HRes.E_FAIL;
            UInt32 dwFlagsForNow = 0;

            // Sets the number of LED groups to create, one per listed key.
            int nNumGroupedBtnIDsTotal = AButtonIDList.Count;

            // Each group holds one key ID.
            int nNumActualIDs = 1;
            int[,] pGroupedBtnIDs = null;
            // Builds a table with one row per key, laid out as {ID count, key ID}. For example,
            // three keys give a 3 by 2 table with rows {1, key0}, {1, key1} and {1, key2}.
            pGroupedBtnIDs = new int[nNumGroupedBtnIDsTotal, nNumActualIDs + 1];
            pGroupedBtnIDs[0, 0] = nNumGroupedBtnIDsTotal;
            for (int i = 0; i < nNumGroupedBtnIDsTotal; i++)
            {
                // Column 0 becomes the per-group ID count passed to
                // FillupLedV2GroupingPatternAndColour, and column 1 becomes the key ID copied to
                // unmanaged memory.
                pGroupedBtnIDs[i, 0] = nNumActualIDs; // Each RGB colour is a "IDs"
                pGroupedBtnIDs[i, 1] = (int)AButtonIDList[i];
            }

            // Gives the number of colour layers sent for every group, which is also how many
            // entries are copied from each row of ledColours.
            int nNumColourLayers = nColourLayer;            // 0-7. One cannot have more than CT_KEYBOARD_Num_ColourLayers(7) colour layers!!!

            CTHIDRpALibrary.SETGENERALCONTROLPARAM_SetLedV2Settings setLedSettings = new CTHIDRpALibrary.SETGENERALCONTROLPARAM_SetLedV2Settings();

            // The shared initialiser runs first so that every field not set below keeps its
            // default, and the assignments that follow override it.
            InitGetSetLedV2Settings(ref setLedSettings);

            // Profile IDs are only honoured when bSetProfileID is set. In that case they come from
            // the cached nProfileMainID and nProfileSubID, which GetCurrentKeyboardProfileID
            // fills.
            setLedSettings.fIgnoreProfileID = !bSetProfileID;
            setLedSettings.dwProfileIDMain = nProfileMainID;
            setLedSettings.dwProfileIDSub = nProfileSubID;
            setLedSettings.fPersistent = true;// default true

            // The master on/off state is only applied after GetIsKeyboardLEDOn has succeeded and
            // set bKeyboardOnOffAvailable.
            setLedSettings.fIgnoreMasterLedState = !bKeyboardOnOffAvailable;// default true
            setLedSettings.dwMasterLedState = (UInt32)CTHIDRpALibrary.CTMASTER_LED_State.CTMASTER_LED_State_On;            // default to ON

            setLedSettings.dwLedIndex = 0xffffffff;
            // This request is per-group rather than global, and the same value is mirrored into
            // bGlobalPatternMode below.
            setLedSettings.fGlobalPatternMode = false;

            // The top-level pattern is marked as ignored, because each group carries its own
            // pattern inside the grouping region.
            setLedSettings.fIgnorePattern = true;
            setLedSettings.patternLed = (CTHIDRpALibrary.CTLED_Pattern)(0xffffffff);    // Default to PATERN "off"

            // Caller must fail the next 3 paramers if "Off" is specified for PATTERN field, otherwise updating leds' color willl fail.

            setLedSettings.fIgnorePatternDirection = true;
            // Since fIgnorePatternDirection is true, this value is not applied. The unchecked cast
            // stores all bits set.
            setLedSettings.directionLed = unchecked((CTHIDRpALibrary.CTLED_PatternDirection)(-1));

            setLedSettings.fIgnorePatternDirectionFlag = true;
            setLedSettings.flagLedPatternDirection = unchecked((CTHIDRpALibrary.CTLED_PatternDirectionFlag)(-1));

            // Periodic timing is ignored, so both timing fields stay at zero.
            setLedSettings.fIgnorePeriodicTime = true;
            setLedSettings.dwPeriodicTimeInMilliseconds = 0;
            setLedSettings.dwPeriodicTimeInCyclesPerMinute = 0;     // In "cycles per minute"

            // Colour is the one top-level field that must not be ignored, because the group
            // colours are what this call changes.
            setLedSettings.fIgnoreColour = false;

            // The cached mode is kept in line with what is being sent, so later callers see
            // per-group mode.
            bGlobalPatternMode = setLedSettings.fGlobalPatternMode;

            IntPtr pStruct;
            // The buffer must stay allocated until the end of the method, because the grouping
            // region inside it is allocated, filled, sent and then deallocated in place.
            pStruct = Marshal.AllocHGlobal(Marshal.SizeOf(setLedSettings));
            Marshal.StructureToPtr(setLedSettings, pStruct, false);

            // dwNumColourLayers <= CT_KEYBOARD_Num_ColourLayers(7)
            hResult = HIDCtrl.AllocateLedV2GroupingPatternAndColour(pStruct + 76, (UInt32)(nNumGroupedBtnIDsTotal), dwFlagsForNow);

            // If allocating the group region fails, no groups are filled and nothing is sent; only
            // the settings buffer is freed.
            if (hResult == HRes.S_OK)
            {
                // Fills one group per key, in the same order as AButtonIDList.
                for (int i = 0; i < nNumGroupedBtnIDsTotal; i++)
                {
                    // Copies this row's key IDs, leaving out the count in column 0, into a plain
                    // array so it can be copied to unmanaged memory.
                    int[] thisRow = new int[nNumActualIDs];
                    for (int k = 0; k < nNumActualIDs; k++)
                        thisRow[k] = pGroupedBtnIDs[i, k + 1];
                    // there has to be one line above after all ID populated into temporary array belows
                    pArray_LedGrouping = Marshal.AllocHGlobal(Marshal.SizeOf(thisRow[0]) * nNumActualIDs);
                    Marshal.Copy(thisRow, 0, pArray_LedGrouping, nNumActualIDs);

                    // The table has at least 7 layer columns, so the default-colour branch can
                    // write indices 0 to 6 even when fewer layers are requested.
                    CTHIDRpALibrary.CTColour[,] ledColours = new CTHIDRpALibrary.CTColour[nNumGroupedBtnIDsTotal, Math.Max(nNumColourLayers, 7)];

                    // With no colour list, the colours come from cached fields; the KBSolo fields
                    // are filled by the global-colour readers below.
                    if (AColorList == null)
                    {
                        // A single layer uses the solo colour. Any count from 2 to 7 writes all
                        // seven group colours, although only the first nNumColourLayers are sent.
                        // Any other count leaves this row zeroed.
                        if (nNumColourLayers == 1)
                        {
                            ledColours[i, 0].bAlpha = KBSoloAlpha0;
                            ledColours[i, 0].bRed = KBSoloRed0;
                            ledColours[i, 0].bGreen = KBSoloGreen0;
                            ledColours[i, 0].bBlue = KBSoloBlue0;
                        }
                        else if ((nNumColourLayers > 1) && (nNumColourLayers <= 7))
                        {
                            ledColours[i, 0].bAlpha = KBGroup0Alpha0;
                            ledColours[i, 0].bRed = KBGroup0Red0;
                            ledColours[i, 0].bGreen = KBGroup0Green0;
                            ledColours[i, 0].bBlue = KBGroup0Blue0;

                            ledColours[i, 1].bAlpha = KBGroup0Alpha1;
                            ledColours[i, 1].bRed = KBGroup0Red1;
                            ledColours[i, 1].bGreen = KBGroup0Green1;
                            ledColours[i, 1].bBlue = KBGroup0Blue1;

                            ledColours[i, 2].bAlpha = KBGroup0Alpha2;
                            ledColours[i, 2].bRed = KBGroup0Red2;
                            ledColours[i, 2].bGreen = KBGroup0Green2;
                            ledColours[i, 2].bBlue = KBGroup0Blue2;

                            ledColours[i, 3].bAlpha = KBGroup0Alpha3;
                            ledColours[i, 3].bRed = KBGroup0Red3;
                            ledColours[i, 3].bGreen = KBGroup0Green3;
                            ledColours[i, 3].bBlue = KBGroup0Blue3;

                            ledColours[i, 4].bAlpha = KBGroup0Alpha4;
                            ledColours[i, 4].bRed = KBGroup0Red4;
                            ledColours[i, 4].bGreen = KBGroup0Green4;
                            ledColours[i, 4].bBlue = KBGroup0Blue4;

                            ledColours[i, 5].bAlpha = KBGroup0Alpha5;
                            ledColours[i, 5].bRed = KBGroup0Red5;
                            ledColours[i, 5].bGreen = KBGroup0Green5;
                            ledColours[i, 5].bBlue = KBGroup0Blue5;

                            ledColours[i, 6].bAlpha = KBGroup0Alpha6;
                            ledColours[i, 6].bRed = KBGroup0Red6;
                            ledColours[i, 6].bGreen = KBGroup0Green6;
                            ledColours[i, 6].bBlue = KBGroup0Blue6;
                        }
                    }
                    else
                    {
                        // An explicit colour list only sets layer 0 for this key. With more than
                        // one layer, the remaining layers stay at the zeroed default.
                        ledColours[i, 0].bAlpha = AColorList[i].A;
                        ledColours[i, 0].bRed = AColorList[i].R;
                        ledColours[i, 0].bGreen = AColorList[i].G;
                        ledColours[i, 0].bBlue = AColorList[i].B;
                    }

                    // With zero layers, a null colour pointer is passed, and the zero layer count
                    // tells the native side there is nothing to read.
                    if (nNumColourLayers == 0)
                    {
                        pArray_LedColourLayer = System.IntPtr.Zero;
                    }
                    else
                    {
                        // Copies this key's row of layers into a one-dimensional array that the
                        // unmanaged copy loop can read in order.
                        CTHIDRpALibrary.CTColour[] oneLedColours = new CTHIDRpALibrary.CTColour[nNumColourLayers];

                        for (int j = 0; j < nNumColourLayers; j++)
                            oneLedColours[j] = ledColours[i, j];

                        // The unmanaged block holds the layers packed back to back, each
                        // Marshal.SizeOf(CTColour) bytes long. Layer j starts at j times that
                        // size.
                        pArray_LedColourLayer = Marshal.AllocHGlobal(Marshal.SizeOf(oneLedColours[0]) * nNumColourLayers);

                        for (int j = 0; j < nNumColourLayers; j++)
                            Marshal.StructureToPtr(oneLedColours[j], pArray_LedColourLayer + Marshal.SizeOf(oneLedColours[0]) * j, false); // you need this for any more color layer
                    }

                    // Writes group i into the region at offset 76, using the ID count from column
                    // 0, the key ID buffer, this key's pattern and its colour layers.
                    hResult = HIDCtrl.FillupLedV2GroupingPatternAndColour(pStruct + 76, (uint)i,
                        (uint)pGroupedBtnIDs[i, 0], pArray_LedGrouping,
                        APatternList[i],
                        (UInt32)nNumColourLayers, pArray_LedColourLayer, dwFlagsForNow);

                    // The buffers for this pass are freed straight after the fill, and the fields
                    // are reset to IntPtr.Zero so that any later free of them does nothing.
                    Marshal.FreeHGlobal(pArray_LedGrouping);
                    pArray_LedGrouping = IntPtr.Zero;
                    Marshal.FreeHGlobal(pArray_LedColourLayer);
                    pArray_LedColourLayer = IntPtr.Zero;

                    // Stops at the first group that fails, and the failing hResult carries through
                    // so the settings are not sent.
                    if (hResult != HRes.S_OK)
                        break;
                }

                // Each loop pass releases its own buffers, so these calls release nothing further.
                Marshal.FreeHGlobal(pArray_LedGrouping);
                // Freeing IntPtr.Zero does nothing, so this is harmless after the loop.
                Marshal.FreeHGlobal(pArray_LedColourLayer);

                if (hResult == HRes.S_OK)
                {
                    // Settings are sent only once every group has been filled successfully, and
                    // the whole buffer, region included, goes in one call.
                    hResult = setGeneralControlParam(pStruct, dwFlagsForNow);
                }

                // The group region is deallocated whether or not the send succeeded, and this must
                // happen before the buffer holding it is freed.
                HIDCtrl.DeallocateLedGroupingPatternAndColour(pStruct + 76, dwFlagsForNow);
            }

            Marshal.FreeHGlobal(pStruct);
            // Returns true only when allocation, every fill and the send all returned S_OK.
            return (hResult == HRes.S_OK);
        }

        /// <summary>
        /// Reads the active profile IDs, caches them in nProfileMainID and nProfileSubID for
        /// LED_SetIndividualKeyForKeyboard, and returns them. On failure both outputs are set to
        /// UInt32.MaxValue and the method returns false.
        /// </summary>
        public bool GetCurrentKeyboardProfileID(ref UInt32 nMainID, ref UInt32 nSubID)
        {
            UInt32 hResult = HRes.E_FAIL;

            UInt32 dwFlagsForNow = 0;

            CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings getLedSettings = new CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings();

            InitGetSetLedV2Settings(ref getLedSettings);
            // Clearing the ignore flag asks the device to report the profile IDs.
            getLedSettings.fIgnoreProfileID = false;

            IntPtr pStruct;
            pStruct = Marshal.AllocHGlobal(Marshal.SizeOf(getLedSettings));
            Marshal.StructureToPtr(getLedSettings, pStruct, false);

            // The colour region has to be initialised before the get call writes into the buffer,
            // and it is released with ReleaseLedV2ColourStructure on every path that frees the
            // buffer.
            HIDCtrl.InitialiseLedV2ColourStructure(pStruct + 76, dwFlagsForNow);

            try
            {
                // A non-S_OK result releases the region and frees the buffer, then reports failure
                // with both IDs set to UInt32.MaxValue.
                if (HIDCtrl.GetGeneralControlParam(CTHIDRpALibrary.GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings,
                                                    pStruct, dwFlagsForNow) != HRes.S_OK)
                {
                    HIDCtrl.ReleaseLedV2ColourStructure(pStruct + 76, dwFlagsForNow);
                    Marshal.FreeHGlobal(pStruct);
                    nMainID = UInt32.MaxValue;
                    nSubID = UInt32.MaxValue;
                    return false;
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                nMainID = UInt32.MaxValue;
                nSubID = UInt32.MaxValue;
                return false; // in order not to waste time, we assume keyboard is attached but return data is not correct.
            }

            // Copies the filled buffer back into the managed structure before the region is
            // released and the buffer freed, so the values are read while they are still valid.
            getLedSettings = (CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(pStruct, typeof(CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings));
            HIDCtrl.ReleaseLedV2ColourStructure(pStruct + 76, dwFlagsForNow);
            Marshal.FreeHGlobal(pStruct);
            // Updating the cached fields means a later per-key write with bSetProfileID set
            // targets this profile.
            nProfileMainID = getLedSettings.dwProfileIDMain;
            nProfileSubID = getLedSettings.dwProfileIDSub;
            nMainID = nProfileMainID;
            nSubID = nProfileSubID;
            return true;
        }

        /// <summary>
        /// Reports whether the keyboard's master LED state is on. On success it also records that
        /// the master state can be read, which makes the writer and the global-colour readers stop
        /// ignoring that field. ALightingOn is left unchanged on failure.
        /// </summary>
        public bool GetIsKeyboardLEDOn(ref bool ALightingOn)
        {
            // The flag is cleared first and set again only after a successful read, so any failure
            // leaves the master state treated as unavailable.
            bKeyboardOnOffAvailable = false;

            UInt32 hResult = HRes.E_FAIL;

            UInt32 dwFlagsForNow = 0;

            CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings getLedSettings = new CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings();

            InitGetSetLedV2Settings(ref getLedSettings);
            // Clearing the ignore flag asks the device to report the master LED state.
            getLedSettings.fIgnoreMasterLedState = false;

            IntPtr pStruct;
            pStruct = Marshal.AllocHGlobal(Marshal.SizeOf(getLedSettings));
            Marshal.StructureToPtr(getLedSettings, pStruct, false);

            HIDCtrl.InitialiseLedV2ColourStructure(pStruct + 76, dwFlagsForNow);

            try
            {
                if (HIDCtrl.GetGeneralControlParam(CTHIDRpALibrary.GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings,
                                                    pStruct, dwFlagsForNow) != HRes.S_OK)
                {
                    HIDCtrl.ReleaseLedV2ColourStructure(pStruct + 76, dwFlagsForNow);
                    Marshal.FreeHGlobal(pStruct);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }

            getLedSettings = (CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(pStruct, typeof(CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings));
            // The lighting counts as on only when the reported state equals CTMASTER_LED_State_On;
            // any other value gives false.
            ALightingOn = (getLedSettings.dwMasterLedState == (UInt32)CTHIDRpALibrary.CTMASTER_LED_State.CTMASTER_LED_State_On);
            HIDCtrl.ReleaseLedV2ColourStructure(pStruct + 76, dwFlagsForNow);
            Marshal.FreeHGlobal(pStruct);

            // Set only after the read has succeeded.
            bKeyboardOnOffAvailable = true;

            return true;
        }

        /// <summary>
        /// Reads whether the keyboard is in global pattern mode, caches the answer in
        /// bGlobalPatternMode and returns it through AIsGlobal. On failure AIsGlobal is left
        /// unchanged.
        /// </summary>
        public bool GetIsLEDPatternModeGlobal(ref bool AIsGlobal)
        {
            UInt32 hResult = HRes.E_FAIL;

            UInt32 dwFlagsForNow = 0;

            CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings getLedSettings = new CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings();

            // Only the initialiser's defaults are used here, which is enough for the device to
            // report fGlobalPatternMode.
            InitGetSetLedV2Settings(ref getLedSettings);

            IntPtr pStruct;
            pStruct = Marshal.AllocHGlobal(Marshal.SizeOf(getLedSettings));
            Marshal.StructureToPtr(getLedSettings, pStruct, false);

            HIDCtrl.InitialiseLedV2ColourStructure(pStruct + 76, dwFlagsForNow);

            try
            {
                if (HIDCtrl.GetGeneralControlParam(CTHIDRpALibrary.GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings,
                                                    pStruct, dwFlagsForNow) != HRes.S_OK)
                {
                    HIDCtrl.ReleaseLedV2ColourStructure(pStruct + 76, dwFlagsForNow);
                    Marshal.FreeHGlobal(pStruct);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }

            getLedSettings = (CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(pStruct, typeof(CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings));
            // The cached mode is overwritten here, and LED_SetIndividualKeyForKeyboard also
            // overwrites it with false when it sends per-group settings.
            bGlobalPatternMode = getLedSettings.fGlobalPatternMode;
            HIDCtrl.ReleaseLedV2ColourStructure(pStruct + 76, dwFlagsForNow);
            Marshal.FreeHGlobal(pStruct);
            AIsGlobal = bGlobalPatternMode;
            return true;
        }

        /// <summary>
        /// Reads the keyboard's active global pattern and, when that pattern is neither Breath nor
        /// Spectrum, reads its groups and colour layers into cached fields using two get requests.
        /// The first finds the active pattern; the second asks for that pattern's full settings.
        /// </summary>
        public bool GetGlobalLEDColorForDravenInternal(bool bGlobal)
        {
            UInt32 hResult = HRes.E_FAIL;

            UInt32 dwFlagsForNow = 0;

            CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings getLedSettings = new CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings();

            InitGetSetLedV2Settings(ref getLedSettings);

            // Sets the global or per-group view from the caller's choice; the same choice is sent
            // again in the second request.
            getLedSettings.fGlobal = bGlobal; // IMPORTANT
            getLedSettings.fIgnoreMasterLedState = !(bKeyboardOnOffAvailable);// default true

            IntPtr pStruct;
            pStruct = Marshal.AllocHGlobal(Marshal.SizeOf(getLedSettings));
            Marshal.StructureToPtr(getLedSettings, pStruct, false);

            // This result is overwritten by the get call, so a failure here is only detected
            // through that call.
            hResult = HIDCtrl.InitialiseLedV2ColourStructure(pStruct + 76, dwFlagsForNow);

            try
            {
                hResult = HIDCtrl.GetGeneralControlParam(CTHIDRpALibrary.GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings,
                                                    pStruct, dwFlagsForNow);
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }

            // If the first read fails, the region is released, the buffer freed and the method
            // returns false, with no cached field changed.
            if (hResult != HRes.S_OK)
            {
                HIDCtrl.ReleaseLedV2ColourStructure(pStruct + 76, dwFlagsForNow);
                Marshal.FreeHGlobal(pStruct);
                return false;
            }

            getLedSettings = (CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(pStruct, typeof(CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings));
            // The active global pattern is cached even when the method returns early below.
            this.activeKBPattern = getLedSettings.activeGlobalLedPattern;

            // Breath and Spectrum return true here without reading any colours, so the KBSolo
            // fields and SaveColor keep their earlier values.
            if ((this.activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_Pattern_Breath) || (this.activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_Pattern_Spectrum))
            {
                HIDCtrl.ReleaseLedV2ColourStructure(pStruct + 76, dwFlagsForNow);
                Marshal.FreeHGlobal(pStruct);
                return true;
            }

            // Builds the second request from the first reply, with pattern, timing, direction and
            // colour all requested, and the pattern set to the one just found.
            getLedSettings.fIgnoreProfileID = true;

            getLedSettings.fGlobal = bGlobal; // IMPORTANT

            getLedSettings.fIgnoreMasterLedState = !(bKeyboardOnOffAvailable);// default true
            getLedSettings.fIgnorePattern = false;
            getLedSettings.fIgnorePeriodicTime = false;
            getLedSettings.fIgnorePatternDirection = false;
            getLedSettings.fIgnorePatternDirectionFlag = false;
            getLedSettings.fIgnoreColour = false;
            getLedSettings.patternLed = this.activeKBPattern;

            // The first buffer is released and freed, and a new one is filled from the updated
            // managed structure, so the second request carries the changed flags.
            HIDCtrl.ReleaseLedV2ColourStructure(pStruct + 76, dwFlagsForNow);
            Marshal.FreeHGlobal(pStruct);

            pStruct = Marshal.AllocHGlobal(Marshal.SizeOf(getLedSettings));
            Marshal.StructureToPtr(getLedSettings, pStruct, false);

            hResult = HIDCtrl.InitialiseLedV2ColourStructure(pStruct + 76, dwFlagsForNow);

            try
            {
                hResult = HIDCtrl.GetGeneralControlParam(CTHIDRpALibrary.GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings,
                                                    pStruct, dwFlagsForNow);

                // On success the reply's pattern, direction, flag and cycles-per-minute timing
                // replace the cached active values before the groups are walked.
                if (hResult == HRes.S_OK)
                {
                    getLedSettings = (CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(pStruct, typeof(CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings));

                    this.activeKBPatternDirection = getLedSettings.directionLed;
                    this.activeKBDirectionFlag = getLedSettings.flagLedPatternDirection;
                    this.activeKBTimingBPM = getLedSettings.dwPeriodicTimeInCyclesPerMinute;
                    this.activeKBPattern = getLedSettings.patternLed;

                    UInt32 dwTotalNumLedGroups = 0;
                    // The group count from the reply sets how many groups the loop visits; if it
                    // is zero, no colours are read.
                    hResult = HIDCtrl.RetrieveNumLedV2GroupsFromColourStructure(pStruct + 76, ref dwTotalNumLedGroups, dwFlagsForNow);

                    for (UInt32 ledGrpIndex = 0; ledGrpIndex < dwTotalNumLedGroups; ledGrpIndex++)
                    {
                        // All bits set act as the start value, and the retrieve call on the next
                        // line replaces it.
                        CTHIDRpALibrary.CTLED_Pattern ledPattern = (CTHIDRpALibrary.CTLED_Pattern)(0xffffffff);

                        hResult = HIDCtrl.RetrieveLedV2PatternOfGroupFromColourStructure(pStruct + 76, ledGrpIndex, ref ledPattern, dwFlagsForNow);

                        UInt32 dwNumLedInGrp = 0;
                        hResult = HIDCtrl.RetrieveNumLedV2InGroupFromColourStructure(pStruct + 76, ledGrpIndex, ref dwNumLedInGrp, dwFlagsForNow);

                        UInt32 dwNumColourLayers = 0;
                        // The layer count for this group chooses how its colours are stored below.
                        hResult = HIDCtrl.RetrieveNumLedV2ColourLayersFromColourStructure(pStruct + 76, ledGrpIndex, ref dwNumColourLayers, dwFlagsForNow);

                        Util.PrintDebug("**** GetGlobalLEDColorForKeyboard, dwTotalNumLedGroups = " + dwTotalNumLedGroups.ToString() + ", dwNumColourLayers = " + dwNumColourLayers.ToString());

                        CTHIDRpALibrary.CTColour pColourLayers;

                        pColourLayers = new CTHIDRpALibrary.CTColour();

                        IntPtr pStruct1;

                        // One unmanaged CTColour-sized buffer is reused for every layer of this
                        // group and freed after the layer loop.
                        pStruct1 = Marshal.AllocHGlobal(Marshal.SizeOf(pColourLayers));
                        Marshal.StructureToPtr(pColourLayers, pStruct1, false);

                        for (UInt32 layerIndex = 0; layerIndex < dwNumColourLayers; layerIndex++)
                        {
                            hResult = HIDCtrl.RetrieveLedV2ColourFromColourStructure(pStruct + 76, ledGrpIndex, layerIndex, 
                                pStruct1, dwFlagsForNow);
                            
                            // Copies the colour just written by the native call into a managed
                            // value before it is stored.
                            pColourLayers = (CTHIDRpALibrary.CTColour)Marshal.PtrToStructure(pStruct1, typeof(CTHIDRpALibrary.CTColour));
                        
                            // One group with one layer is the solo colour. It is cached in the
                            // KBSolo fields, which LED_SetIndividualKeyForKeyboard uses as its
                            // default, and it is reported to CBKeyboardPerKeyInfo with an LED
                            // index of all bits set.
                            if ((dwTotalNumLedGroups == 1) && (dwNumColourLayers == 1))
                            {
                                KBSoloAlpha0 = pColourLayers.bAlpha;
                                KBSoloRed0 = pColourLayers.bRed;
                                KBSoloGreen0 = pColourLayers.bGreen;
                                KBSoloBlue0 = pColourLayers.bBlue;

                                if (CBKeyboardPerKeyInfo != null)
                                {
                                    CBKeyboardPerKeyInfo(unchecked((CTHIDRpALibrary.CTKEYBOARD_LEDIndex)(-1)), ledPattern, pColourLayers, getLedSettings.dwPeriodicTimeInMilliseconds);
                                }
                            }
                            else if ((dwTotalNumLedGroups == 1) && (dwNumColourLayers > 1))                         // Group-to-group layering
                            {
                                // With one group and several layers, each layer is stored by its
                                // layer index. For example, three layers call SaveColor with 0, 1
                                // and 2.
                                SaveColor(layerIndex, pColourLayers);
                            }
                            else if ((dwTotalNumLedGroups > 1) && (dwNumColourLayers == 1))
                            {
                                // With several groups of one layer each, each colour is stored by
                                // its group index. Several groups with several layers match no
                                // branch, so nothing is stored.
                                SaveColor(ledGrpIndex, pColourLayers);
                            }

                        }
                        Marshal.FreeHGlobal(pStruct1);
                    }
                }
                else
                {
                    Util.PrintDebug("GETGENERALCONTROL_Msg_GetLedV2Settings FAILED.");
                }
                // Runs after both success and failure of the second read. If an exception is
                // thrown inside the try block, this release does not run.
                HIDCtrl.ReleaseLedV2ColourStructure(pStruct + 76, dwFlagsForNow);
                Marshal.FreeHGlobal(pStruct);

            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }

            // The result is that of the last native call made. After a full walk, that is the last
            // colour retrieve, or the group-count retrieve when there are no groups.
            if (hResult == HRes.S_OK)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Works like GetGlobalLEDColorForDravenInternal, but multi-layer and multi-group colours
        /// go to SaveColor_DravenExternal with TotalNumberOfLEDs passed through unchanged. The solo
        /// colour, the callback and the cached pattern fields are handled the same way.
        /// </summary>
        public bool GetGlobalLEDColorForDravenExternal(bool bGlobal, UInt32 TotalNumberOfLEDs)
        {
            UInt32 hResult = HRes.E_FAIL;
            // The caller's LED total is passed unchanged to every SaveColor_DravenExternal call.
            UInt32 nTotLeds = TotalNumberOfLEDs;
            UInt32 dwFlagsForNow = 0;

            CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings getLedSettings = new CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings();

            InitGetSetLedV2Settings(ref getLedSettings);

            getLedSettings.fGlobal = bGlobal; // IMPORTANT
            getLedSettings.fIgnoreMasterLedState = !(bKeyboardOnOffAvailable);// default true

            IntPtr pStruct;
            pStruct = Marshal.AllocHGlobal(Marshal.SizeOf(getLedSettings));
            Marshal.StructureToPtr(getLedSettings, pStruct, false);

            // This result is overwritten by the get call that follows.
            hResult = HIDCtrl.InitialiseLedV2ColourStructure(pStruct + 76, dwFlagsForNow);

            try
            {
                hResult = HIDCtrl.GetGeneralControlParam(CTHIDRpALibrary.GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings,
                                                    pStruct, dwFlagsForNow);
            }
            catch (Exception ex) { Util.PrintDebug(ex.Message); return false; }

            // If the first read fails, the region is released and the buffer freed before
            // returning false, and nothing is cached.
            if (hResult != HRes.S_OK)
            {
                HIDCtrl.ReleaseLedV2ColourStructure(pStruct + 76, dwFlagsForNow);
                Marshal.FreeHGlobal(pStruct);
                return false;
            }

            getLedSettings = (CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(pStruct, typeof(CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings));
            activeKBPattern = getLedSettings.activeGlobalLedPattern;

            // Breath and Spectrum end the method early with true, and no colours are read.
            if ((activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_Pattern_Breath) || (activeKBPattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_Pattern_Spectrum))
            {
                HIDCtrl.ReleaseLedV2ColourStructure(pStruct + 76, dwFlagsForNow);
                Marshal.FreeHGlobal(pStruct);
                return true;
            }

            // The second request asks for the full pattern, timing, direction and colour of the
            // active pattern.
            getLedSettings.fIgnoreProfileID = true;

            getLedSettings.fGlobal = bGlobal; // IMPORTANT

            getLedSettings.fIgnoreMasterLedState = !(bKeyboardOnOffAvailable);// default true
            getLedSettings.fIgnorePattern = false;
            getLedSettings.fIgnorePeriodicTime = false;
            getLedSettings.fIgnorePatternDirection = false;
            getLedSettings.fIgnorePatternDirectionFlag = false;
            getLedSettings.fIgnoreColour = false;
            getLedSettings.patternLed = activeKBPattern;

            // The first buffer is released before a new one is filled from the updated settings.
            HIDCtrl.ReleaseLedV2ColourStructure(pStruct + 76, dwFlagsForNow);
            Marshal.FreeHGlobal(pStruct);

            pStruct = Marshal.AllocHGlobal(Marshal.SizeOf(getLedSettings));
            Marshal.StructureToPtr(getLedSettings, pStruct, false);

            hResult = HIDCtrl.InitialiseLedV2ColourStructure(pStruct + 76, dwFlagsForNow);

            try
            {
                hResult = HIDCtrl.GetGeneralControlParam(CTHIDRpALibrary.GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings,
                                                    pStruct, dwFlagsForNow);

                if (hResult == HRes.S_OK)
                {
                    getLedSettings = (CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(pStruct, typeof(CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings));

                    // Replaces the cached active pattern settings with the values from the second
                    // reply.
                    activeKBPatternDirection = getLedSettings.directionLed;
                    activeKBDirectionFlag = getLedSettings.flagLedPatternDirection;
                    activeKBTimingBPM = getLedSettings.dwPeriodicTimeInCyclesPerMinute;
                    activeKBPattern = getLedSettings.patternLed;

                    UInt32 dwTotalNumLedGroups = 0;
                    // The number of groups reported decides how many groups are walked.
                    hResult = HIDCtrl.RetrieveNumLedV2GroupsFromColourStructure(pStruct + 76, ref dwTotalNumLedGroups, dwFlagsForNow);

                    for (UInt32 ledGrpIndex = 0; ledGrpIndex < dwTotalNumLedGroups; ledGrpIndex++)
                    {
                        CTHIDRpALibrary.CTLED_Pattern ledPattern = (CTHIDRpALibrary.CTLED_Pattern)(0xffffffff);

                        hResult = HIDCtrl.RetrieveLedV2PatternOfGroupFromColourStructure(pStruct + 76, ledGrpIndex, ref ledPattern, dwFlagsForNow);

                        UInt32 dwNumLedInGrp = 0;
                        hResult = HIDCtrl.RetrieveNumLedV2InGroupFromColourStructure(pStruct + 76, ledGrpIndex, ref dwNumLedInGrp, dwFlagsForNow);

                        UInt32 dwNumColourLayers = 0;
                        // The layer count decides which of the storage branches below applies.
                        hResult = HIDCtrl.RetrieveNumLedV2ColourLayersFromColourStructure(pStruct + 76, ledGrpIndex, ref dwNumColourLayers, dwFlagsForNow);

                        Util.PrintDebug("**** GetGlobalLEDColorForKeyboard, dwTotalNumLedGroups = " + dwTotalNumLedGroups.ToString() + ", dwNumColourLayers = " + dwNumColourLayers.ToString());

                        CTHIDRpALibrary.CTColour pColourLayers;

                        pColourLayers = new CTHIDRpALibrary.CTColour();

                        IntPtr pStruct1;

                        // One colour buffer is shared by all layers of this group and freed after
                        // them.
                        pStruct1 = Marshal.AllocHGlobal(Marshal.SizeOf(pColourLayers));
                        Marshal.StructureToPtr(pColourLayers, pStruct1, false);

                        for (UInt32 layerIndex = 0; layerIndex < dwNumColourLayers; layerIndex++)
                        {
                            hResult = HIDCtrl.RetrieveLedV2ColourFromColourStructure(pStruct + 76, ledGrpIndex, layerIndex, pStruct1, dwFlagsForNow);

                            pColourLayers = (CTHIDRpALibrary.CTColour)Marshal.PtrToStructure(pStruct1, typeof(CTHIDRpALibrary.CTColour));

                            // The single-group, single-layer case caches the solo colour and
                            // reports it through CBKeyboardPerKeyInfo, exactly as the internal
                            // variant does.
                            if ((dwTotalNumLedGroups == 1) && (dwNumColourLayers == 1))
                            {
                                KBSoloAlpha0 = pColourLayers.bAlpha;
                                KBSoloRed0 = pColourLayers.bRed;
                                KBSoloGreen0 = pColourLayers.bGreen;
                                KBSoloBlue0 = pColourLayers.bBlue;

                                if (CBKeyboardPerKeyInfo != null)
                                {
                                    CBKeyboardPerKeyInfo(unchecked((CTHIDRpALibrary.CTKEYBOARD_LEDIndex)(-1)), ledPattern, pColourLayers, getLedSettings.dwPeriodicTimeInMilliseconds);
                                }
                            }
                            else if ((dwTotalNumLedGroups == 1) && (dwNumColourLayers > 1))                         // Group-to-group layering
                            {
                                // With one group and several layers, the layer index picks the
                                // slot, alongside the caller's LED total.
                                SaveColor_DravenExternal(nTotLeds, layerIndex, pColourLayers);
                            }
                            else if ((dwTotalNumLedGroups > 1) && (dwNumColourLayers == 1))
                            {
                                // With several single-layer groups, the group index picks the
                                // slot. Several groups with several layers store nothing.
                                SaveColor_DravenExternal(nTotLeds, ledGrpIndex, pColourLayers);
                            }

                        }
                        Marshal.FreeHGlobal(pStruct1);
                    }
                }
                else
                {
                    Util.PrintDebug("GETGENERALCONTROL_Msg_GetLedV2Settings FAILED.");
                }
                // Releases the region and frees the second buffer once reading is done, whether or
                // not the read succeeded.
                HIDCtrl.ReleaseLedV2ColourStructure(pStruct + 76, dwFlagsForNow);
                Marshal.FreeHGlobal(pStruct);

            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }

            // Returns true only if the last native call made returned S_OK.
            if (hResult == HRes.S_OK)
                return true;
            else
                return false;
        }

        #endregion Keyboard LED APIs
    }
}
