/*
 * Reads per-key and whole-device LED state through the native HIDCtrl object and returns it as
 * callbacks, caller lists, class fields or an LEDPresetInfo. Every public method follows the same
 * sequence. It fills a GETGENERALCONTROLPARAM_GetLedV2Settings block, copies it to unmanaged
 * memory and initialises the colour structure at the address 76 bytes into that copy. It then
 * sends the GetLedV2Settings request and walks groups, LED IDs and colour layers with the Retrieve
 * helpers before releasing the structure and freeing the block. The timing read and both global
 * mouse reads send the request twice: the first answer supplies the active pattern, and the second
 * request names that pattern and asks for more fields. The parameterless global mouse read stores
 * the active pattern in activeKBPattern, which SaveColor's group remapping later reads. Apart from
 * early exits, each method reports success by whether the last native call it made returned S_OK.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CTHIDRpALibrary;
using log4net;
using log4net.Layout;
using log4net.Appender;
using log4net.Config;

using Talrerio.Platform.Devices;
using System.Windows.Media;

namespace Talrerio.Platform.HIDMgr
{
    #region HIDMgr
    public partial class HIDControl
    {
        #region Private Functions
        /// <summary>
        /// Writes one colour into layer 0 of the preset at a group index, remapping the index first
        /// for a mouse running a cycle, triangle or circle pattern outside global mode. The pattern
        /// and mode come from class fields, so the result depends on what an earlier read stored in
        /// activeKBPattern and bGlobalPatternMode.
        /// </summary>
        private void SaveColor(
            uint nColorGroup,
            CTColour colourLayerHid,
            ref LEDPresetInfo AnLEDPreset
        )
        {
            // These counts are set on every call, even when the index is rejected below and no
            // colour is written. After any call the preset therefore reports eight groups of one
            // layer.
            AnLEDPreset.ColorGroups = 8;
            AnLEDPreset.ColorLayers = 1;

            // Without the remap condition, the incoming index is used as it is, so 3 writes slot
            // 3.
            UInt32 nActualColorGroup = nColorGroup;
            // All three conditions must hold: device category Mouse, one of the three listed
            // patterns, and global pattern mode off. Otherwise no remapping happens.
            if (           
               nDeviceCategory == DeviceCategory.Mouse &&
               (activeKBPattern == CTLED_Pattern.CTLED_Pattern_ColourCycle || 
                        activeKBPattern == CTLED_Pattern.CTLED_Pattern_Triangle ||
                        activeKBPattern == CTLED_Pattern.CTLED_Pattern_Circle) &&
               bGlobalPatternMode == false
            )
            {
                // The table folds twelve incoming indices onto the eight preset slots in reverse
                // order. For example, 2 and 3 both land on slot 5, 9 and 10 on slot 0, and 11
                // wraps to slot 7, so two inputs can overwrite the same slot.
                switch ( nColorGroup ) {
                    case 0:
                    case 1:
                        nActualColorGroup = 6;
                        break;
                    case 2:
                    case 3:
                        nActualColorGroup = 5;
                        break;
                    case 4:
                        nActualColorGroup = 4;
                        break;
                    case 5:
                        nActualColorGroup = 3;
                        break;
                    case 6:
                        nActualColorGroup = 2;
                        break;
                    case 7:
                    case 8:
                        nActualColorGroup = 1;
                        break;
                    case 9:
                    case 10:
                        nActualColorGroup = 0;
                        break;
                    case 11:
                        nActualColorGroup = 7;
                        break;
                    // Indices above 11 keep their value and are then dropped by the range check
                    // below.
                    default:
                        break;
                }
            }

            // Only slots 0 through 7 of layer 0 are written, so an unmapped index such as 12
            // leaves the preset's colours untouched.
            if ( nActualColorGroup >=0 && nActualColorGroup < 8 ) {
                AnLEDPreset.LEDColors[0,nActualColorGroup].A = colourLayerHid.bAlpha;
                AnLEDPreset.LEDColors[0,nActualColorGroup].R = colourLayerHid.bRed;
                AnLEDPreset.LEDColors[0,nActualColorGroup].G = colourLayerHid.bGreen;
                AnLEDPreset.LEDColors[0,nActualColorGroup].B = colourLayerHid.bBlue;
            }
        }
        #endregion Private Functions


        /// <summary>
        /// Reports every LED of the keyboard to CBKeyboardPerKeyInfo. For each group it sends the
        /// group's pattern, one colour layer at a time, and the periodic time in milliseconds from
        /// the device's answer.
        /// </summary>
        public bool GetAllIndividualLEDColorForKeyboard()
        {
            // Starts as failure, so the result stays false unless a native call later returns
            // S_OK.
            UInt32 nRet = HRes.E_FAIL;


            UInt32 dwFlags = 0;
            GETGENERALCONTROLPARAM_GetLedV2Settings settingGet = new GETGENERALCONTROLPARAM_GetLedV2Settings();
            // InitGetSetLedV2Settings sets the defaults first; the three flags after it then ask
            // for per-LED data with colours included.
            InitGetSetLedV2Settings(ref settingGet);
            settingGet.fGlobal = false;
            // The master LED state is ignored exactly when the keyboard has no on/off control
            // available.
            settingGet.fIgnoreMasterLedState = !this.bKeyboardOnOffAvailable;
            settingGet.fIgnoreColour = false;

            // The native request works on an unmanaged copy, so the block is sized from the
            // managed struct and marshalled in. The false argument means no earlier contents at
            // that address are released.
            IntPtr ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(settingGet));
            Marshal.StructureToPtr(settingGet, ptrParam, false);

            // Every colour-structure helper in this method receives this same address, 76 bytes
            // into the unmanaged block, so the structure lives inside the block that the request
            // fills. The return value here is overwritten by the request below.
            nRet = HIDCtrl.InitialiseLedV2ColourStructure((IntPtr)((Int64)ptrParam + 76), dwFlags);

            try
            {
                nRet = HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, ptrParam, dwFlags);
            }
            catch (System.Exception ex)
            {
                // An exception from the request is logged and the method reports false straight
                // away.
                Util.PrintDebug(ex.Message);
                return false;
            }

            // On a failed request nothing is reported, and the method falls through to free the
            // block and return false.
            if (nRet != HRes.S_OK)
            {
                Util.PrintDebug("GETGENERALCONTROL_Msg_GetLedV2Settings FAILED.");
            }
            else
            {
                // Reads the block back so settingGet carries the device's answer, including
                // dwPeriodicTimeInMilliseconds passed to each callback.
                settingGet = (GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(ptrParam, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings));
                UInt32 dwTotalNumLedGroupsFromColourStructure = 0;
                // With zero groups the loop below does nothing, and the result comes from this
                // call alone.
                nRet = HIDCtrl.RetrieveNumLedV2GroupsFromColourStructure((IntPtr)((Int64)ptrParam + 76), ref dwTotalNumLedGroupsFromColourStructure, dwFlags);

                for (UInt32 dwLedGroupIndex = 0; dwLedGroupIndex < dwTotalNumLedGroupsFromColourStructure; dwLedGroupIndex++)
                {
                    // UInt32.MaxValue is cast in as a placeholder pattern. The callback receives
                    // it unless the retrieval writes a real pattern for this group.
                    CTHIDRpALibrary.CTLED_Pattern patternLed = (CTHIDRpALibrary.CTLED_Pattern)UInt32.MaxValue;

                    nRet = HIDCtrl.RetrieveLedV2PatternOfGroupFromColourStructure((IntPtr)((Int64)ptrParam + 76), dwLedGroupIndex, ref patternLed, dwFlags);

                    UInt32 dwTotalLedsInLedGroup = 0;
                    nRet = HIDCtrl.RetrieveNumLedV2InGroupFromColourStructure((IntPtr)((Int64)ptrParam + 76), dwLedGroupIndex, ref dwTotalLedsInLedGroup, dwFlags);
                    // Every LED's ID is kept, so each colour layer is reported for every LED of
                    // the group.
                    UInt32[] dwLEDIDsFromColourStructure = new UInt32[dwTotalLedsInLedGroup];
                    for (UInt32 dwLedIndexInLedGroup = 0; dwLedIndexInLedGroup < dwTotalLedsInLedGroup; dwLedIndexInLedGroup++)
                    {
                        nRet = HIDCtrl.RetrieveLedV2IDFromColourStructure((IntPtr)((Int64)ptrParam + 76), dwLedGroupIndex, dwLedIndexInLedGroup, ref dwLEDIDsFromColourStructure[dwLedIndexInLedGroup], dwFlags);
                    }
                    UInt32 dwNumColourLayers = 0;
                    nRet = HIDCtrl.RetrieveNumLedV2ColourLayersFromColourStructure((IntPtr)((Int64)ptrParam + 76), dwLedGroupIndex, ref dwNumColourLayers, dwFlags);
                    // Callbacks run layer by layer, and each layer is sent to every LED ID. A
                    // group of 3 LEDs with 2 layers produces 6 calls: the first layer for all
                    // three IDs, then the second.
                    for (UInt32 dwNumColourLayerIndex = 0; dwNumColourLayerIndex < dwNumColourLayers; dwNumColourLayerIndex++)
                    {
                        CTHIDRpALibrary.CTColour ledColourInLedGroup = new CTHIDRpALibrary.CTColour();
                        // Each layer gets its own unmanaged CTColour buffer. It is filled by the
                        // helper, copied back into the managed struct and freed before the next
                        // layer.
                        IntPtr ptrColour = Marshal.AllocHGlobal(Marshal.SizeOf(ledColourInLedGroup));
                        Marshal.StructureToPtr(ledColourInLedGroup, ptrColour, false);

                        nRet = HIDCtrl.RetrieveLedV2ColourFromColourStructure((IntPtr)((Int64)ptrParam + 76), dwLedGroupIndex, dwNumColourLayerIndex, ptrColour, dwFlags);
                        
                        ledColourInLedGroup = (CTHIDRpALibrary.CTColour)Marshal.PtrToStructure(ptrColour, typeof(CTHIDRpALibrary.CTColour));
                        Marshal.FreeHGlobal(ptrColour);
                         // Without a registered callback the colours are still read, but nobody
                         // receives them.
                         if (this.CBKeyboardPerKeyInfo != null)
                         {
                             foreach (UInt32 dwLEDIDFromColourStructure in dwLEDIDsFromColourStructure)
                             {
                                 this.CBKeyboardPerKeyInfo((CTHIDRpALibrary.CTKEYBOARD_LEDIndex)dwLEDIDFromColourStructure, patternLed, ledColourInLedGroup, settingGet.dwPeriodicTimeInMilliseconds);
                             }
                         }
                    }
                }
                // The colour structure is released only on the success path, after every group has
                // been walked.
                HIDCtrl.ReleaseLedV2ColourStructure((IntPtr)((Int64)ptrParam + 76), dwFlags);
            }

            Marshal.FreeHGlobal(ptrParam);
            // The result reflects only the last native call made. With groups present this is the
            // last colour retrieval, so earlier per-group failures do not affect the return value.
            return (nRet == HRes.S_OK) ? true : false;
        }

        /// <summary>
        /// Reports the LEDs of chosen keys to CBKeyboardPerKeyInfo. Each key's enum value is used
        /// directly as a group index into the device's colour structure.
        /// </summary>
        public bool GetIndividualLEDColorForKeyboard(List<CTKEYBOARD_LEDIndex> AButtonIDList)
        {
            int nCount = AButtonIDList.Count;
            // An empty list returns false before any memory is allocated or any native call is
            // made.
            if (nCount <= 0)
                return false;

            UInt32 nRet = HRes.E_FAIL;		    
            UInt32 dwFlags = 0;
            GETGENERALCONTROLPARAM_GetLedV2Settings settingGet = new GETGENERALCONTROLPARAM_GetLedV2Settings();
            InitGetSetLedV2Settings(ref settingGet);
            settingGet.fGlobal = false;
            // The master LED state is ignored when the keyboard has no on/off control available.
            settingGet.fIgnoreMasterLedState = !this.bKeyboardOnOffAvailable;
            settingGet.fIgnoreColour = false;

            IntPtr ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(settingGet));
            Marshal.StructureToPtr(settingGet, ptrParam, false);

            // Initialises the colour structure at the fixed offset 76 inside the unmanaged block,
            // the address used by every helper below.
            nRet = HIDCtrl.InitialiseLedV2ColourStructure((IntPtr)((Int64)ptrParam + 76), dwFlags);

            try
            {
                nRet = HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, ptrParam, dwFlags);
            }
            catch (System.Exception ex)
            {
                // An exception from the request is logged and reported as false.
                Util.PrintDebug(ex.Message);
                return false;
            }

            if (nRet != HRes.S_OK)
            {
                // A failed request skips the lookups, and the method returns false after freeing
                // the block.
                Util.PrintDebug("GETGENERALCONTROL_Msg_GetLedV2Settings FAILED.");
            }
            else
            {
                // Copies the device's answer back so the callback can pass on
                // dwPeriodicTimeInMilliseconds.
                settingGet = (GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(ptrParam, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings));
                UInt32 dwTotalNumLedGroupsFromColourStructure = 0;
                nRet = HIDCtrl.RetrieveNumLedV2GroupsFromColourStructure((IntPtr)((Int64)ptrParam + 76), ref dwTotalNumLedGroupsFromColourStructure, dwFlags);
                // Walks the caller's keys in list order, not the device's group count.
                for (int nIndex = 0; nIndex < nCount; nIndex++)
                {
                    // The key's numeric value becomes the group index. A key whose value is 5
                    // therefore reads group 5 of the structure.
                    UInt32 dwLedGroupIndex = (UInt32)AButtonIDList[nIndex];


                    CTHIDRpALibrary.CTLED_Pattern patternLed = (CTHIDRpALibrary.CTLED_Pattern)UInt32.MaxValue;
                    // The try covers each key. An exception on any key logs it and returns false
                    // at once, and later keys are not read.
                    try
                    {
                        nRet = HIDCtrl.RetrieveLedV2PatternOfGroupFromColourStructure((IntPtr)((Int64)ptrParam + 76), dwLedGroupIndex, ref patternLed, dwFlags);
                        UInt32 dwTotalLedsInLedGroup = 0;
                        nRet = HIDCtrl.RetrieveNumLedV2InGroupFromColourStructure((IntPtr)((Int64)ptrParam + 76), dwLedGroupIndex, ref dwTotalLedsInLedGroup, dwFlags);
                        UInt32 dwLEDIDFromColourStructure = 0;
                        // Each pass overwrites the same variable, so only the last LED ID of the
                        // group remains. For a group holding IDs 40 and 41, every callback for
                        // that group receives 41.
                        for (UInt32 dwLedIndexInLedGroup = 0; dwLedIndexInLedGroup < dwTotalLedsInLedGroup; dwLedIndexInLedGroup++)
                        {
                            nRet = HIDCtrl.RetrieveLedV2IDFromColourStructure((IntPtr)((Int64)ptrParam + 76), dwLedGroupIndex, dwLedIndexInLedGroup, ref dwLEDIDFromColourStructure, dwFlags);
                        }
                        UInt32 dwNumColourLayers = 0;
                        nRet = HIDCtrl.RetrieveNumLedV2ColourLayersFromColourStructure((IntPtr)((Int64)ptrParam + 76), dwLedGroupIndex, ref dwNumColourLayers, dwFlags);
                        // One callback per colour layer, so a key whose group has 3 layers is
                        // reported three times with the same ID and pattern.
                        for (UInt32 dwNumColourLayerIndex = 0; dwNumColourLayerIndex < dwNumColourLayers; dwNumColourLayerIndex++)
                        {
                            CTHIDRpALibrary.CTColour ledColourInLedGroup = new CTHIDRpALibrary.CTColour();
                            // A temporary unmanaged buffer receives the layer colour; it is copied
                            // into managed memory and freed right away.
                            IntPtr ptrColour = Marshal.AllocHGlobal(Marshal.SizeOf(ledColourInLedGroup));
                            Marshal.StructureToPtr(ledColourInLedGroup, ptrColour, false);

                            nRet = HIDCtrl.RetrieveLedV2ColourFromColourStructure((IntPtr)((Int64)ptrParam + 76), dwLedGroupIndex, dwNumColourLayerIndex, ptrColour, dwFlags);

                            ledColourInLedGroup = (CTHIDRpALibrary.CTColour)Marshal.PtrToStructure(ptrColour, typeof(CTHIDRpALibrary.CTColour));
                            Marshal.FreeHGlobal(ptrColour);
                            if (this.CBKeyboardPerKeyInfo != null)
                            {
                                this.CBKeyboardPerKeyInfo((CTHIDRpALibrary.CTKEYBOARD_LEDIndex)dwLEDIDFromColourStructure, patternLed, ledColourInLedGroup, settingGet.dwPeriodicTimeInMilliseconds);
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Util.PrintDebug(ex.Message);
                        return false;
                    }
                }
                // Releases the colour structure after all requested keys have been read.
                HIDCtrl.ReleaseLedV2ColourStructure((IntPtr)((Int64)ptrParam + 76), dwFlags);
            }

            Marshal.FreeHGlobal(ptrParam);
            // Success depends only on the last native call made for the last key.
            return (nRet == HRes.S_OK) ? true : false;
        }


        /// <summary>
        /// Reads the chosen keys' patterns and first-layer colours into the caller's lists, one
        /// entry per key. It also reports every layer to CBKeyboardPerKeyInfo when bSimulateOnUI is
        /// true.
        /// </summary>
        public bool GetIndividualLEDColorForKeyboard(
            List<CTKEYBOARD_LEDIndex> AButtonIDList, 
            ref List<System.Windows.Media.Color> AColorList, 
            ref List<CTLED_Pattern> APatternList,
            bool bSimulateOnUI = false
        )
        {
            int nCount = AButtonIDList.Count;
            // An empty key list returns false without touching the device.
            if (nCount <= 0)
                return false;

            UInt32 nRet = HRes.E_FAIL;		    
            UInt32 dwFlags = 0;
            GETGENERALCONTROLPARAM_GetLedV2Settings settingGet = new GETGENERALCONTROLPARAM_GetLedV2Settings();
            InitGetSetLedV2Settings(ref settingGet);
            settingGet.fGlobal = false;
            // The master LED state is ignored when the keyboard has no on/off control available.
            settingGet.fIgnoreMasterLedState = !this.bKeyboardOnOffAvailable;
            settingGet.fIgnoreColour = false;

            IntPtr ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(settingGet));
            Marshal.StructureToPtr(settingGet, ptrParam, false);

            // The colour structure sits 76 bytes into the unmanaged block, and the same address is
            // used by all helpers below.
            nRet = HIDCtrl.InitialiseLedV2ColourStructure((IntPtr)((Int64)ptrParam + 76), dwFlags);

            try
            {
                nRet = HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, ptrParam, dwFlags);
            }
            catch (System.Exception ex)
            {
                // An exception from the request is logged and the method reports false.
                Util.PrintDebug(ex.Message);
                return false;
            }

            if (nRet != HRes.S_OK)
            {
                // A failed request leaves both lists unchanged and the method returns false.
                Util.PrintDebug("GETGENERALCONTROL_Msg_GetLedV2Settings FAILED.");
            }
            else
            {
                // Reads the answered block back so the callback has the periodic time from the
                // device.
                settingGet = (GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(ptrParam, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings));
                UInt32 dwTotalNumLedGroupsFromColourStructure = 0;
                nRet = HIDCtrl.RetrieveNumLedV2GroupsFromColourStructure((IntPtr)((Int64)ptrParam + 76), ref dwTotalNumLedGroupsFromColourStructure, dwFlags);
                for (int nIndex = 0; nIndex < nCount; nIndex++)
                {
                    // The key's enum value is taken as the group index to read.
                    UInt32 dwLedGroupIndex = (UInt32)AButtonIDList[nIndex];


                    CTHIDRpALibrary.CTLED_Pattern patternLed = (CTHIDRpALibrary.CTLED_Pattern)UInt32.MaxValue;
                    // An exception for any key returns false immediately. Entries already added
                    // for earlier keys stay in the lists.
                    try
                    {
                        nRet = HIDCtrl.RetrieveLedV2PatternOfGroupFromColourStructure((IntPtr)((Int64)ptrParam + 76), dwLedGroupIndex, ref patternLed, dwFlags);
                        // The pattern list gains one entry per key even when no colour list was
                        // given. The list is appended to, never cleared.
                        if ( APatternList != null )
                            APatternList.Add(patternLed);

                        // The group's LEDs and colours are only read when a colour list is
                        // supplied. Without one, no callback happens either, even if bSimulateOnUI
                        // is set.
                        if (AColorList != null)
                        {
                            // Starts with all four channels at zero. A group with no colour layers
                            // therefore adds a fully transparent black entry.
                            System.Windows.Media.Color aColor = new System.Windows.Media.Color();

                            UInt32 dwTotalLedsInLedGroup = 0;
                            nRet = HIDCtrl.RetrieveNumLedV2InGroupFromColourStructure((IntPtr)((Int64)ptrParam + 76), dwLedGroupIndex, ref dwTotalLedsInLedGroup, dwFlags);
                            UInt32 dwLEDIDFromColourStructure = 0;
                            // Only the last LED ID of the group survives this loop, and that ID is
                            // the one sent to the callback.
                            for (UInt32 dwLedIndexInLedGroup = 0; dwLedIndexInLedGroup < dwTotalLedsInLedGroup; dwLedIndexInLedGroup++)
                            {
                                nRet = HIDCtrl.RetrieveLedV2IDFromColourStructure((IntPtr)((Int64)ptrParam + 76), dwLedGroupIndex, dwLedIndexInLedGroup, ref dwLEDIDFromColourStructure, dwFlags);
                            }
                            UInt32 dwNumColourLayers = 0;
                            nRet = HIDCtrl.RetrieveNumLedV2ColourLayersFromColourStructure((IntPtr)((Int64)ptrParam + 76), dwLedGroupIndex, ref dwNumColourLayers, dwFlags);
                            for (UInt32 dwNumColourLayerIndex = 0; dwNumColourLayerIndex < dwNumColourLayers; dwNumColourLayerIndex++)
                            {
                                CTHIDRpALibrary.CTColour ledColourInLedGroup = new CTHIDRpALibrary.CTColour();
                                IntPtr ptrColour = Marshal.AllocHGlobal(Marshal.SizeOf(ledColourInLedGroup));
                                Marshal.StructureToPtr(ledColourInLedGroup, ptrColour, false);

                                nRet = HIDCtrl.RetrieveLedV2ColourFromColourStructure((IntPtr)((Int64)ptrParam + 76), dwLedGroupIndex, dwNumColourLayerIndex, ptrColour, dwFlags);

                                ledColourInLedGroup = (CTHIDRpALibrary.CTColour)Marshal.PtrToStructure(ptrColour, typeof(CTHIDRpALibrary.CTColour));
                                Marshal.FreeHGlobal(ptrColour);
                                // The callback runs only when the caller asks to simulate on the
                                // UI and a callback is registered.
                                if (bSimulateOnUI && this.CBKeyboardPerKeyInfo != null)
                                {
                                    CTKEYBOARD_LEDIndex aLEDColor = (CTHIDRpALibrary.CTKEYBOARD_LEDIndex)dwLEDIDFromColourStructure;
                                    this.CBKeyboardPerKeyInfo(aLEDColor, patternLed, ledColourInLedGroup, settingGet.dwPeriodicTimeInMilliseconds);
                                }

                                // Only layer 0 fills the returned colour. With layers red then
                                // blue, the list gets red, while the callback, if enabled, sees
                                // both.
                                if (dwNumColourLayerIndex == 0)
                                {
                                    aColor.A = ledColourInLedGroup.bAlpha;
                                    aColor.R = ledColourInLedGroup.bRed;
                                    aColor.G = ledColourInLedGroup.bGreen;
                                    aColor.B = ledColourInLedGroup.bBlue;
                                }
                            }
                            // Exactly one colour is added per key that completes, so with both
                            // lists given they stay aligned with AButtonIDList.
                            AColorList.Add(aColor);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Util.PrintDebug(ex.Message);
                        return false;
                    }

                        
                }
                // The colour structure is released once every key has been processed.
                HIDCtrl.ReleaseLedV2ColourStructure((IntPtr)((Int64)ptrParam + 76), dwFlags);
            }

            Marshal.FreeHGlobal(ptrParam);
            // The result follows the last native call made, not every lookup.
            return (nRet == HRes.S_OK) ? true : false;
        }


        /// <summary>
        /// Reads one key's pattern and then its periodic time in cycles per minute. This takes two
        /// requests: the second names the pattern just found so the device returns timing for it.
        /// </summary>
        public bool GetIndividualLEDPatternTimingForKeyboard(
            CTKEYBOARD_LEDIndex nButtonID, 
            ref CTLED_Pattern APattern, 
            ref uint nTimingBPS
        )
        {
            // The loop below runs exactly once, for the single key passed in.
            int nCount = 1;
            UInt32 nRet = HRes.E_FAIL;
            UInt32 dwFlags = 0;
            GETGENERALCONTROLPARAM_GetLedV2Settings settingGet = new GETGENERALCONTROLPARAM_GetLedV2Settings();
            InitGetSetLedV2Settings(ref settingGet);
            settingGet.fGlobal = false;
            // Only pattern and timing matter here, so colour handling is left as
            // InitGetSetLedV2Settings set it.
            settingGet.fIgnoreMasterLedState = !this.bKeyboardOnOffAvailable;

            IntPtr ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(settingGet));
            Marshal.StructureToPtr(settingGet, ptrParam, false);

            // The colour structure at offset 76 is initialised before the request fills the block.
            nRet = HIDCtrl.InitialiseLedV2ColourStructure((IntPtr)((Int64)ptrParam + 76), dwFlags);

            try
            {
                nRet = HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, ptrParam, dwFlags);
            }
            catch (System.Exception ex)
            {
                // An exception from the first request is logged and reported as false.
                Util.PrintDebug(ex.Message);
                return false;
            }

            if (nRet != HRes.S_OK)
            {
                // When the first request fails, APattern and nTimingBPS are left as the caller
                // passed them.
                Util.PrintDebug("GETGENERALCONTROL_Msg_GetLedV2Settings FAILED.");
            }
            else
            {
                UInt32 dwTotalNumLedGroupsFromColourStructure = 0;
                nRet = HIDCtrl.RetrieveNumLedV2GroupsFromColourStructure((IntPtr)((Int64)ptrParam + 76), ref dwTotalNumLedGroupsFromColourStructure, dwFlags);
                for (int nIndex = 0; nIndex < nCount; nIndex++)
                {
                    // The key's enum value is used as the group index.
                    UInt32 dwLedGroupIndex = (UInt32)nButtonID;


                    CTHIDRpALibrary.CTLED_Pattern patternLed = (CTHIDRpALibrary.CTLED_Pattern)UInt32.MaxValue;
                    nRet = HIDCtrl.RetrieveLedV2PatternOfGroupFromColourStructure((IntPtr)((Int64)ptrParam + 76), dwLedGroupIndex, ref patternLed, dwFlags);
                    // The pattern is handed back before the timing request. A later failure still
                    // leaves APattern set.
                    APattern = patternLed;
                    // The first answer is read back so the second request starts from the device's
                    // values rather than the defaults.
                    settingGet = (CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(ptrParam, typeof(CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings));


                    // The second request asks only for pattern and periodic time, and ignores
                    // profile ID, direction, direction flag and colour.
                    settingGet.fIgnoreProfileID = true;
                    settingGet.fGlobal = false;
    

                    settingGet.fIgnorePattern = false;
                    settingGet.fIgnorePeriodicTime = false;
                    settingGet.fIgnorePatternDirection = true;
                    settingGet.fIgnorePatternDirectionFlag = true;
                    settingGet.fIgnoreColour = true;
                

                    // Naming the pattern found for this key makes the returned timing belong to
                    // that pattern.
                    settingGet.patternLed = APattern;

                    // The first colour structure is released and its block freed, then a new block
                    // is built from the edited settings. Every later helper uses this new
                    // ptrParam.
                    HIDCtrl.ReleaseLedV2ColourStructure((IntPtr)((Int64)ptrParam + 76), dwFlags);
                    Marshal.FreeHGlobal(ptrParam);
                    ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(settingGet));
                    Marshal.StructureToPtr(settingGet, ptrParam, false);

                    // The new block needs its own colour structure initialised at the same offset
                    // before the request.
                    nRet = HIDCtrl.InitialiseLedV2ColourStructure((IntPtr)((Int64)ptrParam + 76), dwFlags);

                    // The second request's result is not checked before the block is read back. It
                    // still decides the return value unless the release below changes nRet, which
                    // it does not.
                    nRet = HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, ptrParam, dwFlags);
                    settingGet = (CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(ptrParam, typeof(CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings));
                    // nTimingBPS receives dwPeriodicTimeInCyclesPerMinute from the second answer.
                    nTimingBPS = settingGet.dwPeriodicTimeInCyclesPerMinute;
                }
                // Releases the colour structure belonging to the second block.
                HIDCtrl.ReleaseLedV2ColourStructure((IntPtr)((Int64)ptrParam + 76), dwFlags);
            }

            Marshal.FreeHGlobal(ptrParam);
            // True only when the second request returned S_OK.
            return (nRet == HRes.S_OK) ? true : false;
        }


        /// <summary>
        /// Mouse version of the full per-LED read. Each group's pattern and each colour layer are
        /// sent to CBMousePerKeyInfo once for every LED ID in the group.
        /// </summary>
        public bool GetAllIndividualLEDColorForMouse()
        {
            UInt32 nRet = HRes.E_FAIL;
            UInt32 dwFlags = 0;
            GETGENERALCONTROLPARAM_GetLedV2Settings settingGet = new GETGENERALCONTROLPARAM_GetLedV2Settings();
            InitGetSetLedV2Settings(ref settingGet);
            settingGet.fGlobal = false;
            // The mouse read also uses the keyboard on/off availability flag to decide whether the
            // master LED state is ignored.
            settingGet.fIgnoreMasterLedState = !this.bKeyboardOnOffAvailable;
            settingGet.fIgnoreColour = false;

            IntPtr ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(settingGet));
            Marshal.StructureToPtr(settingGet, ptrParam, false);
            
            // The colour structure is initialised at offset 76 inside the unmanaged block.
            nRet = HIDCtrl.InitialiseLedV2ColourStructure((IntPtr)((Int64)ptrParam + 76), dwFlags);
            try
            {
                nRet = HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, ptrParam, dwFlags);
            }
            catch (System.Exception ex)
            {
                // An exception from the request is logged and reported as false.
                Util.PrintDebug(ex.Message);
                return false;
            }

            if (nRet == HRes.S_OK)
            {
                // The device's answer is read back so the callback can pass its periodic time in
                // milliseconds.
                settingGet = (GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(ptrParam, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings));
                UInt32 dwTotalNumLedGroupsFromColourStructure = 0;
                nRet = HIDCtrl.RetrieveNumLedV2GroupsFromColourStructure((IntPtr)((Int64)ptrParam + 76), ref dwTotalNumLedGroupsFromColourStructure, dwFlags);

                // Every group the device reports is walked; a count of zero reports nothing.
                for (UInt32 dwLedGroupIndex = 0; dwLedGroupIndex < dwTotalNumLedGroupsFromColourStructure; dwLedGroupIndex++)
                {
                    // The placeholder pattern reaches the callback unless the retrieval writes one
                    // for this group.
                    CTHIDRpALibrary.CTLED_Pattern patternLed = (CTHIDRpALibrary.CTLED_Pattern)UInt32.MaxValue;
                    nRet = HIDCtrl.RetrieveLedV2PatternOfGroupFromColourStructure((IntPtr)((Int64)ptrParam + 76), dwLedGroupIndex, ref patternLed, dwFlags);


                    UInt32 dwTotalLedsInLedGroup = 0;
                    nRet = HIDCtrl.RetrieveNumLedV2InGroupFromColourStructure((IntPtr)((Int64)ptrParam + 76), dwLedGroupIndex, ref dwTotalLedsInLedGroup, dwFlags);
                    // All IDs of the group are kept so that each layer can be sent to every LED.
                    UInt32[] dwLEDIDsFromColourStructure = new UInt32[dwTotalLedsInLedGroup];
                    for (UInt32 dwLedIndexInLedGroup = 0; dwLedIndexInLedGroup < dwTotalLedsInLedGroup; dwLedIndexInLedGroup++)
                    {
                        nRet = HIDCtrl.RetrieveLedV2IDFromColourStructure((IntPtr)((Int64)ptrParam + 76), dwLedGroupIndex, dwLedIndexInLedGroup, ref dwLEDIDsFromColourStructure[dwLedIndexInLedGroup], dwFlags);
                    }

                    UInt32 dwNumColourLayers = 0;
                    nRet = HIDCtrl.RetrieveNumLedV2ColourLayersFromColourStructure((IntPtr)((Int64)ptrParam + 76), dwLedGroupIndex, ref dwNumColourLayers, dwFlags);
                    // Calls are made layer by layer. A group of 2 LEDs with 3 layers yields 6
                    // callbacks, each with the mouse LED index cast from the stored ID.
                    for (UInt32 dwNumColourLayerIndex = 0; dwNumColourLayerIndex < dwNumColourLayers; dwNumColourLayerIndex++)
                    {
                        CTHIDRpALibrary.CTColour ledColourInLedGroup = new CTHIDRpALibrary.CTColour();
                        // Each layer uses a short-lived unmanaged buffer that is freed once copied
                        // back.
                        IntPtr ptrColour = Marshal.AllocHGlobal(Marshal.SizeOf(ledColourInLedGroup));
                        Marshal.StructureToPtr(ledColourInLedGroup, ptrColour, false);

                        nRet = HIDCtrl.RetrieveLedV2ColourFromColourStructure((IntPtr)((Int64)ptrParam + 76), dwLedGroupIndex, dwNumColourLayerIndex, ptrColour, dwFlags);

                        ledColourInLedGroup = (CTHIDRpALibrary.CTColour)Marshal.PtrToStructure(ptrColour, typeof(CTHIDRpALibrary.CTColour));
                        Marshal.FreeHGlobal(ptrColour);
                        if (this.CBMousePerKeyInfo != null)
                        {
                            foreach (UInt32 dwLEDIDFromColourStructure in dwLEDIDsFromColourStructure)
                            {
                                this.CBMousePerKeyInfo((CTMOUSE_LEDIndex)dwLEDIDFromColourStructure, patternLed, ledColourInLedGroup, settingGet.dwPeriodicTimeInMilliseconds);
                            }
                        }
                    }
                }
                // The colour structure is released after all groups are walked, on the success
                // path only.
                HIDCtrl.ReleaseLedV2ColourStructure((IntPtr)((Int64)ptrParam + 76), dwFlags);
            }
            else
            {
                // A failed request reports nothing and the method returns false.
                Util.PrintDebug("GETGENERALCONTROL_Msg_GetLedV2Settings FAILED.");
            }

            Marshal.FreeHGlobal(ptrParam);
            // The result reflects the last native call made.
            return (nRet == HRes.S_OK) ? true : false;
        }


        /// <summary>
        /// Reads the mouse's active pattern into activeKBPattern and, for most patterns, its
        /// direction, flag, timing and colours. A single-colour device gets its colour in the
        /// KBSolo fields and a callback; multi-colour devices go through the two-argument
        /// SaveColor.
        /// </summary>
        public bool GetGlobalLEDColorForMouse(bool bGlobal)
        {
            UInt32 nRet = HRes.E_FAIL;
            UInt32 dwFlags = 0;
            GETGENERALCONTROLPARAM_GetLedV2Settings settingGet = new GETGENERALCONTROLPARAM_GetLedV2Settings();
            InitGetSetLedV2Settings(ref settingGet);
            // bGlobal chooses whether the global or the per-LED settings are requested.
            settingGet.fGlobal = bGlobal;
            settingGet.fIgnoreMasterLedState = !this.bKeyboardOnOffAvailable;

            IntPtr ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(settingGet));
            Marshal.StructureToPtr(settingGet, ptrParam, false);
 
            // The colour structure is initialised 76 bytes into the unmanaged block.
            nRet = HIDCtrl.InitialiseLedV2ColourStructure((IntPtr)((Int64)ptrParam + 76), dwFlags);

            try
            {
                nRet = HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, ptrParam, dwFlags);
            }
            catch (System.Exception ex)
            {
                // An exception from the first request is logged and reported as false.
                Util.PrintDebug(ex.Message);
                return false;
            }

            if (nRet != HRes.S_OK)
            {
                // On failure the structure and block are both freed before returning false, and no
                // fields change.
                HIDCtrl.ReleaseLedV2ColourStructure((IntPtr)((Int64)ptrParam + 76), dwFlags);
                Marshal.FreeHGlobal(ptrParam);
                return false;
            }

            settingGet = (CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(ptrParam, typeof(CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings));
            // activeKBPattern is updated before the checks below, so even the early exit leaves it
            // holding the device's active pattern.
            this.activeKBPattern = settingGet.activeGlobalLedPattern;
            // With an UNKNOWN or CustomInitAll pattern the method returns true without a second
            // request, and direction, timing and colour fields keep their previous values.
            if ( this.activeKBPattern == CTLED_Pattern.UNKNOWN ||
                this.activeKBPattern == CTLED_Pattern.CTLED_Pattern_CustomInitAll )
            {
                HIDCtrl.ReleaseLedV2ColourStructure((IntPtr)((Int64)ptrParam + 76), dwFlags);
                Marshal.FreeHGlobal(ptrParam);
                return true;
            }
            else
            {
                // For any other pattern, a registered stop-simulation callback runs before the
                // colours are read.
                if (CBStopSimulateTimer != null)
                {
                    CBStopSimulateTimer();
                }
            }


            // The second request asks for everything: profile ID is ignored, but pattern, timing,
            // direction, direction flag and colour are all requested.
            settingGet.fIgnoreProfileID = true;
            settingGet.fGlobal = bGlobal;
            settingGet.fIgnoreMasterLedState = !this.bKeyboardOnOffAvailable;

            settingGet.fIgnorePattern = false;
            settingGet.fIgnorePeriodicTime = false;
            settingGet.fIgnorePatternDirection = false;
            settingGet.fIgnorePatternDirectionFlag = false;
            settingGet.fIgnoreColour = false;
            // Naming the active pattern makes the second answer's direction, timing and colours
            // belong to that pattern.
            settingGet.patternLed = this.activeKBPattern;

            // The first block is released and freed, and a new one is built from the edited
            // settings. All helpers below use the new address.
            HIDCtrl.ReleaseLedV2ColourStructure((IntPtr)((Int64)ptrParam + 76), dwFlags);
            Marshal.FreeHGlobal(ptrParam);
            ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(settingGet));
            Marshal.StructureToPtr(settingGet, ptrParam, false); 

            // The new block's colour structure is initialised before the second request.
            nRet = HIDCtrl.InitialiseLedV2ColourStructure((IntPtr)((Int64)ptrParam + 76), dwFlags);
            try
            {
                nRet = HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, ptrParam, dwFlags);
                if (nRet == HRes.S_OK)
                {
                    settingGet = (CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(ptrParam, typeof(CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings));
                    // These three fields are updated only when the second request succeeds.
                    this.activeKBPatternDirection = settingGet.directionLed;
                    this.activeKBDirectionFlag = settingGet.flagLedPatternDirection;
                    this.activeKBTimingBPM = settingGet.dwPeriodicTimeInCyclesPerMinute;

                    UInt32 dwTotalNumLedGroupsFromColourStructure = 0;
                    // The number of groups, together with each group's layer count, picks which
                    // branch below stores the colours.
                    nRet = HIDCtrl.RetrieveNumLedV2GroupsFromColourStructure((IntPtr)((Int64)ptrParam + 76), ref dwTotalNumLedGroupsFromColourStructure, dwFlags);

                    for (UInt32 dwLedGroupIndex = 0; dwLedGroupIndex < dwTotalNumLedGroupsFromColourStructure; dwLedGroupIndex++)
                    {
                        CTHIDRpALibrary.CTLED_Pattern patternLed = (CTHIDRpALibrary.CTLED_Pattern)UInt32.MaxValue;
                        nRet = HIDCtrl.RetrieveLedV2PatternOfGroupFromColourStructure((IntPtr)((Int64)ptrParam + 76), dwLedGroupIndex, ref patternLed, dwFlags);


                        UInt32 dwTotalLedsInLedGroup = 0;
                        nRet = HIDCtrl.RetrieveNumLedV2InGroupFromColourStructure((IntPtr)((Int64)ptrParam + 76), dwLedGroupIndex, ref dwTotalLedsInLedGroup, dwFlags);

                        UInt32 dwNumColourLayers = 0;
                        nRet = HIDCtrl.RetrieveNumLedV2ColourLayersFromColourStructure((IntPtr)((Int64)ptrParam + 76), dwLedGroupIndex, ref dwNumColourLayers, dwFlags);

                        // Logs the group and layer counts once per group, which shows which
                        // storage branch was taken.
                        Util.PrintDebug("**** GetGlobalLEDColorForMouse, dwTotalNumLedGroups = " + dwTotalNumLedGroupsFromColourStructure.ToString() + 
                            ", dwNumColourLayers = " + dwNumColourLayers.ToString());

                        for (UInt32 dwNumColourLayerIndex = 0; dwNumColourLayerIndex < dwNumColourLayers; dwNumColourLayerIndex++)
                        {
                            CTHIDRpALibrary.CTColour ledColourInLedGroup = new CTHIDRpALibrary.CTColour();
                            IntPtr ptrColour = Marshal.AllocHGlobal(Marshal.SizeOf(ledColourInLedGroup));
                            Marshal.StructureToPtr(ledColourInLedGroup, ptrColour, false);

                            nRet = HIDCtrl.RetrieveLedV2ColourFromColourStructure((IntPtr)((Int64)ptrParam + 76), dwLedGroupIndex, dwNumColourLayerIndex, ptrColour, dwFlags);
                            ledColourInLedGroup = (CTHIDRpALibrary.CTColour)Marshal.PtrToStructure(ptrColour, typeof(CTHIDRpALibrary.CTColour));
                            Marshal.FreeHGlobal(ptrColour);
                            // One group with one layer is a single-colour device. Its colour goes
                            // into the KBSolo fields, overwriting them on each such read.
                            if (dwTotalNumLedGroupsFromColourStructure == 1 && dwNumColourLayers == 1) // Mouse or Catch'n'Go Solo
                            {
                                this.KBSoloAlpha0 = ledColourInLedGroup.bAlpha;
                                this.KBSoloRed0 = ledColourInLedGroup.bRed;
                                this.KBSoloGreen0 = ledColourInLedGroup.bGreen;
                                this.KBSoloBlue0 = ledColourInLedGroup.bBlue;

                                if (this.CBMousePerKeyInfo != null)
                                {
                                    // The single-colour callback uses UNKNOWN as the LED index
                                    // because the whole device shares one colour.
                                    this.CBMousePerKeyInfo(CTMOUSE_LEDIndex.UNKNOWN, patternLed, ledColourInLedGroup, settingGet.dwPeriodicTimeInMilliseconds);
                                }
                            }
                            else if (dwTotalNumLedGroupsFromColourStructure == 1 && dwNumColourLayers > 1)   // Klick, KingSnake j02/j04 x87 version
                            {
                                // With one group of several layers, the layer index selects the
                                // colour slot. Four layers store into slots 0 to 3.
                                SaveColor(dwNumColourLayerIndex, ledColourInLedGroup);
                            }
                            else if (dwTotalNumLedGroupsFromColourStructure > 1 && dwNumColourLayers == 1)   // Tornado, x78
                            {
                                // With several single-layer groups, the group index selects the
                                // slot. A device with groups and layers both above one matches no
                                // branch and stores nothing.
                                SaveColor(dwLedGroupIndex, ledColourInLedGroup);
                            }
                        }
                    }
                    // The second colour structure is released after the group walk.
                    HIDCtrl.ReleaseLedV2ColourStructure((IntPtr)((Int64)ptrParam + 76), dwFlags);
                }
                else
                {
                    // A failed second request skips the colour walk and makes the method return
                    // false.
                    Util.PrintDebug("GETGENERALCONTROL_Msg_GetLedV2Settings FAILED.");
                }

            }
            catch (System.Exception ex)
            {
                // An exception during the second pass is logged and reported as false.
                Util.PrintDebug(ex.Message);
                return false;
            }


            Marshal.FreeHGlobal(ptrParam);
            // The outcome follows the last native call of the second pass.
            if (nRet != HRes.S_OK)
            {
               return false;
            }

            return true;
        }

        /// <summary>
        /// Fills the caller's preset with the active pattern, direction, flag, speed and colours,
        /// using the same two-request sequence. This overload does not update activeKBPattern, so
        /// the SaveColor remapping uses whatever pattern an earlier read stored there.
        /// </summary>
        public bool GetGlobalLEDColorForMouse(bool bGlobal, ref LEDPresetInfo AnLEDPreset)
        {
            UInt32 nRet = HRes.E_FAIL;
            UInt32 dwFlags = 0;
            GETGENERALCONTROLPARAM_GetLedV2Settings settingGet = new GETGENERALCONTROLPARAM_GetLedV2Settings();
            InitGetSetLedV2Settings(ref settingGet);
            // The first request sets only the global flag; the master LED state flag is added for
            // the second request.
            settingGet.fGlobal = bGlobal;

            IntPtr ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(settingGet));
            Marshal.StructureToPtr(settingGet, ptrParam, false);

            // The colour structure is initialised 76 bytes into the unmanaged block.
            nRet = HIDCtrl.InitialiseLedV2ColourStructure((IntPtr)((Int64)ptrParam + 76), dwFlags);

            try
            {
                nRet = HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, ptrParam, dwFlags);
            }
            catch (System.Exception ex)
            {
                // An exception from the first request is logged and reported as false, and the
                // preset is untouched.
                Util.PrintDebug(ex.Message);
                return false;
            }

            if (nRet != HRes.S_OK)
            {
                // On failure the structure and block are freed and the method returns false before
                // changing the preset.
                HIDCtrl.ReleaseLedV2ColourStructure((IntPtr)((Int64)ptrParam + 76), dwFlags);
                Marshal.FreeHGlobal(ptrParam);
                return false;
            }

            settingGet = (CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(ptrParam, typeof(CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings));
            // The preset's pattern is stored as a number from the first answer, before the second
            // request is sent.
            AnLEDPreset.Pattern = (UInt32) settingGet.activeGlobalLedPattern;

            // The second request asks for pattern, timing, direction, direction flag and colour,
            // while ignoring the profile ID.
            settingGet.fIgnoreProfileID = true;
            settingGet.fGlobal = bGlobal;
            settingGet.fIgnoreMasterLedState = !this.bKeyboardOnOffAvailable;

            settingGet.fIgnorePattern = false;
            settingGet.fIgnorePeriodicTime = false;
            settingGet.fIgnorePatternDirection = false;
            settingGet.fIgnorePatternDirectionFlag = false;
            settingGet.fIgnoreColour = false;
            // The active pattern from the first answer is named so the second answer describes
            // that pattern.
            settingGet.patternLed = settingGet.activeGlobalLedPattern;

            // The first block is released and freed, and a fresh block carries the edited settings
            // into the second request.
            HIDCtrl.ReleaseLedV2ColourStructure((IntPtr)((Int64)ptrParam + 76), dwFlags);
            Marshal.FreeHGlobal(ptrParam);
            ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(settingGet));
            Marshal.StructureToPtr(settingGet, ptrParam, false);

            // The new block's colour structure must be initialised before the request fills it.
            nRet = HIDCtrl.InitialiseLedV2ColourStructure((IntPtr)((Int64)ptrParam + 76), dwFlags);
            try
            {
                nRet = HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, ptrParam, dwFlags);
                if (nRet == HRes.S_OK)
                {
                    settingGet = (CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(ptrParam, typeof(CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings));
                    // Direction, direction flag and speed are written to the preset only when the
                    // second request succeeds.
                    AnLEDPreset.Direction = (UInt32) settingGet.directionLed;
                    AnLEDPreset.DirectionFlag = (UInt32) settingGet.flagLedPatternDirection;
                    AnLEDPreset.Speed = settingGet.dwPeriodicTimeInCyclesPerMinute;

                    UInt32 dwTotalNumLedGroupsFromColourStructure = 0;
                    // The group count and each group's layer count decide how colours are laid out
                    // in the preset.
                    nRet = HIDCtrl.RetrieveNumLedV2GroupsFromColourStructure((IntPtr)((Int64)ptrParam + 76), ref dwTotalNumLedGroupsFromColourStructure, dwFlags);

                    for (UInt32 dwLedGroupIndex = 0; dwLedGroupIndex < dwTotalNumLedGroupsFromColourStructure; dwLedGroupIndex++)
                    {
                        CTHIDRpALibrary.CTLED_Pattern patternLed = (CTHIDRpALibrary.CTLED_Pattern)UInt32.MaxValue;
                        nRet = HIDCtrl.RetrieveLedV2PatternOfGroupFromColourStructure((IntPtr)((Int64)ptrParam + 76), dwLedGroupIndex, ref patternLed, dwFlags);


                        UInt32 dwTotalLedsInLedGroup = 0;
                        nRet = HIDCtrl.RetrieveNumLedV2InGroupFromColourStructure((IntPtr)((Int64)ptrParam + 76), dwLedGroupIndex, ref dwTotalLedsInLedGroup, dwFlags);

                        UInt32 dwNumColourLayers = 0;
                        nRet = HIDCtrl.RetrieveNumLedV2ColourLayersFromColourStructure((IntPtr)((Int64)ptrParam + 76), dwLedGroupIndex, ref dwNumColourLayers, dwFlags);

                        for (UInt32 dwNumColourLayerIndex = 0; dwNumColourLayerIndex < dwNumColourLayers; dwNumColourLayerIndex++)
                        {
                            CTHIDRpALibrary.CTColour ledColourInLedGroup = new CTHIDRpALibrary.CTColour();
                            IntPtr ptrColour = Marshal.AllocHGlobal(Marshal.SizeOf(ledColourInLedGroup));
                            Marshal.StructureToPtr(ledColourInLedGroup, ptrColour, false);

                            nRet = HIDCtrl.RetrieveLedV2ColourFromColourStructure((IntPtr)((Int64)ptrParam + 76), dwLedGroupIndex, dwNumColourLayerIndex, ptrColour, dwFlags);
                            ledColourInLedGroup = (CTHIDRpALibrary.CTColour)Marshal.PtrToStructure(ptrColour, typeof(CTHIDRpALibrary.CTColour));
                            Marshal.FreeHGlobal(ptrColour);

                            // For one group with one layer, the preset is marked as one group of
                            // one layer and the colour goes into slot [0,0].
                            if (dwTotalNumLedGroupsFromColourStructure == 1 && dwNumColourLayers == 1) // Mouse or Catch'n'Go Solo
                            {
                                AnLEDPreset.ColorGroups = 1;
                                AnLEDPreset.ColorLayers = 1;
                                AnLEDPreset.LEDColors[0,0].A = ledColourInLedGroup.bAlpha;
                                AnLEDPreset.LEDColors[0,0].R = ledColourInLedGroup.bRed;
                                AnLEDPreset.LEDColors[0,0].G = ledColourInLedGroup.bGreen;
                                AnLEDPreset.LEDColors[0,0].B = ledColourInLedGroup.bBlue;
                            }
                            else if (dwTotalNumLedGroupsFromColourStructure == 1 && dwNumColourLayers > 1)   // Native USB/2.4 Audio Cards, Klick
                            {
                                // For one group with several layers, the layer index is the slot.
                                // SaveColor also marks the preset as eight groups of one layer.
                                SaveColor(dwNumColourLayerIndex, ledColourInLedGroup, ref AnLEDPreset);
                            }
                            else if (dwTotalNumLedGroupsFromColourStructure > 1 && dwNumColourLayers == 1)   // Tornado, x78
                            {
                                // For several single-layer groups, the group index is the slot.
                                // Groups beyond slot 7, unless remapped, are dropped inside
                                // SaveColor.
                                SaveColor(dwLedGroupIndex, ledColourInLedGroup, ref AnLEDPreset);
                            }
                        }
                    }
                    // Releases the second colour structure after all groups are stored.
                    HIDCtrl.ReleaseLedV2ColourStructure((IntPtr)((Int64)ptrParam + 76), dwFlags);
                }
                else
                {
                    // A failed second request leaves the preset holding only its pattern, and the
                    // method returns false.
                    Util.PrintDebug("GETGENERALCONTROL_Msg_GetLedV2Settings FAILED.");
                }

            }
            catch (System.Exception ex)
            {
                // An exception in the second pass is logged and reported as false, leaving the
                // preset partly filled.
                Util.PrintDebug(ex.Message);
                return false;
            }


            Marshal.FreeHGlobal(ptrParam);
            // False when the last native call of the second pass did not return S_OK.
            if (nRet != HRes.S_OK)
            {
                return false;
            }

            return true;
        }



    }
    #endregion HIDMgr
}
