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
        /// Writes per-button LED colours for a mouse as one group per button, then sends the
        /// settings to the device. Returns true only if every group was filled and the send
        /// succeeded.
        /// </summary>
        public bool SetIndividualLEDMouse(bool bGlobal, List<CTMOUSE_LEDIndex> AButtonIDList, List<CTLED_Pattern> APatternList, List<CTLED_PatternDirection> APatternDirectionList, List<CTLED_PatternDirectionFlag> ADirectionFlagList, List<uint> ATimingBPSList, List<Color> AColorList, int nColourLayer)
        {
            uint num = HRes.E_FAIL;
            uint dwFlags = 0U;
            int[,] array = null;
            int count = AButtonIDList.Count;
            int num2 = 1;
            array = new int[count, num2 + 1];
            // The first row must exist, so an empty AButtonIDList throws here. Each row holds a
            // per-group LED count in column 0 and the button ID in column 1.
            array[0, 0] = count;
            for (int i = 0; i < count; i++)
            {
                array[i, 0] = 1;
                array[i, 1] = (int)AButtonIDList[i];
            }
            // The colour layer count decides where colours come from. Zero sends no colour buffer,
            // 1 uses the solo cached colour, and 2 to 7 use the cached group colours 0 to 6.
            int num3 = nColourLayer;
            SETGENERALCONTROLPARAM_SetLedV2Settings getGeneralControlParam_SetLedV2Settings = default(SETGENERALCONTROLPARAM_SetLedV2Settings);
            this.InitGetSetLedV2Settings(ref getGeneralControlParam_SetLedV2Settings);
            getGeneralControlParam_SetLedV2Settings.fIgnoreProfileID = !this.bSetProfileID;
            getGeneralControlParam_SetLedV2Settings.dwProfileIDMain = this.nProfileMainID;
            getGeneralControlParam_SetLedV2Settings.dwProfileIDSub = this.nProfileSubID;
            getGeneralControlParam_SetLedV2Settings.fPersistent = true;
            // The master on/off state is sent only when an earlier GetIsKeyboardLEDOn call has
            // found the device able to report it. When it is sent, it always switches lighting on.
            getGeneralControlParam_SetLedV2Settings.fIgnoreMasterLedState = !this.bKeyboardOnOffAvailable;
            getGeneralControlParam_SetLedV2Settings.dwMasterLedState = 1U;
            getGeneralControlParam_SetLedV2Settings.dwLedIndex = uint.MaxValue;
            getGeneralControlParam_SetLedV2Settings.fGlobalPatternMode = bGlobal;
            // Pattern, direction and timing are marked as ignored, so only the grouping and
            // colours are written. The all-ones values are placeholders the device does not read.
            getGeneralControlParam_SetLedV2Settings.fIgnorePattern = true;
            getGeneralControlParam_SetLedV2Settings.patternLed = (CTLED_Pattern)uint.MaxValue;
            getGeneralControlParam_SetLedV2Settings.fIgnorePatternDirection = true;
            getGeneralControlParam_SetLedV2Settings.directionLed = unchecked((CTLED_PatternDirection)(-1));
            getGeneralControlParam_SetLedV2Settings.fIgnorePatternDirectionFlag = true;
            getGeneralControlParam_SetLedV2Settings.flagLedPatternDirection = unchecked((CTLED_PatternDirectionFlag)(-1));
            getGeneralControlParam_SetLedV2Settings.fIgnorePeriodicTime = true;
            getGeneralControlParam_SetLedV2Settings.dwPeriodicTimeInMilliseconds = 0U;
            getGeneralControlParam_SetLedV2Settings.dwPeriodicTimeInCyclesPerMinute = 0U;
            getGeneralControlParam_SetLedV2Settings.fIgnoreColour = false;
            // The mode is cached before the write, so SaveColor's mouse remapping uses the mode
            // being set here.
            bGlobalPatternMode = getGeneralControlParam_SetLedV2Settings.fGlobalPatternMode;
            IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(getGeneralControlParam_SetLedV2Settings));
            Marshal.StructureToPtr(getGeneralControlParam_SetLedV2Settings, intPtr, false);
            // The colour structure sits at a fixed 76-byte offset inside the unmanaged settings
            // block, and every grouping, colour and release call below must use that same offset.
            // Changing the structure layout means changing the offset in every call.
            if (this.HIDCtrl.AllocateLedV2GroupingPatternAndColour(intPtr + 76, (uint)count, dwFlags) == HRes.S_OK)
            {
                int num4 = num2;
                CTColour[,] array2 = new CTColour[count, Math.Max(num3, 7)];
                for (int i = 0; i < count; i++)
                {
                    int[] array3 = new int[num4];
                    for (int j = 0; j < num4; j++)
                    {
                        array3[j] = array[i, j + 1];
                    }
                    this.pArray_LedGrouping = Marshal.AllocHGlobal(Marshal.SizeOf(array3[0]) * num4);
                    Marshal.Copy(array3, 0, this.pArray_LedGrouping, num4);
                    // With no caller colours, the cached colours filled by SaveColor and the solo
                    // read are written back to the device.
                    if (AColorList == null)
                    {
                        if (num3 == 1)
                        {
                            array2[i, 0].bAlpha = this.KBSoloAlpha0;
                            array2[i, 0].bRed = this.KBSoloRed0;
                            array2[i, 0].bGreen = this.KBSoloGreen0;
                            array2[i, 0].bBlue = this.KBSoloBlue0;
                        }
                        else if (num3 > 1 && num3 <= 7)
                        {
                            array2[i, 0].bAlpha = this.KBGroup0Alpha0;
                            array2[i, 0].bRed = this.KBGroup0Red0;
                            array2[i, 0].bGreen = this.KBGroup0Green0;
                            array2[i, 0].bBlue = this.KBGroup0Blue0;
                            array2[i, 1].bAlpha = this.KBGroup0Alpha1;
                            array2[i, 1].bRed = this.KBGroup0Red1;
                            array2[i, 1].bGreen = this.KBGroup0Green1;
                            array2[i, 1].bBlue = this.KBGroup0Blue1;
                            array2[i, 2].bAlpha = this.KBGroup0Alpha2;
                            array2[i, 2].bRed = this.KBGroup0Red2;
                            array2[i, 2].bGreen = this.KBGroup0Green2;
                            array2[i, 2].bBlue = this.KBGroup0Blue2;
                            array2[i, 3].bAlpha = this.KBGroup0Alpha3;
                            array2[i, 3].bRed = this.KBGroup0Red3;
                            array2[i, 3].bGreen = this.KBGroup0Green3;
                            array2[i, 3].bBlue = this.KBGroup0Blue3;
                            array2[i, 4].bAlpha = this.KBGroup0Alpha4;
                            array2[i, 4].bRed = this.KBGroup0Red4;
                            array2[i, 4].bGreen = this.KBGroup0Green4;
                            array2[i, 4].bBlue = this.KBGroup0Blue4;
                            array2[i, 5].bAlpha = this.KBGroup0Alpha5;
                            array2[i, 5].bRed = this.KBGroup0Red5;
                            array2[i, 5].bGreen = this.KBGroup0Green5;
                            array2[i, 5].bBlue = this.KBGroup0Blue5;
                            array2[i, 6].bAlpha = this.KBGroup0Alpha6;
                            array2[i, 6].bRed = this.KBGroup0Red6;
                            array2[i, 6].bGreen = this.KBGroup0Green6;
                            array2[i, 6].bBlue = this.KBGroup0Blue6;
                        }
                    }
                    else
                    {
                        // Caller colours fill only layer 0 of each group, with one colour per
                        // button in list order. Any other layers stay zero.
                        array2[i, 0].bAlpha = AColorList[i].A;
                        array2[i, 0].bRed = AColorList[i].R;
                        array2[i, 0].bGreen = AColorList[i].G;
                        array2[i, 0].bBlue = AColorList[i].B;
                    }
                    // A layer count of zero passes a null colour pointer to the fill call.
                    if (num3 == 0)
                    {
                        this.pArray_LedColourLayer = IntPtr.Zero;
                    }
                    else
                    {
                        CTColour[] array4 = new CTColour[num3];
                        for (int k = 0; k < num3; k++)
                        {
                            array4[k] = array2[i, k];
                        }
                        // Layers are copied one by one at stride SizeOf(CTColour), so the device
                        // receives a packed array. For example, three 4-byte colours take 12
                        // bytes.
                        this.pArray_LedColourLayer = Marshal.AllocHGlobal(Marshal.SizeOf(array4[0]) * num3);
                        for (int l = 0; l < num3; l++)
                        {
                            Marshal.StructureToPtr(array4[l], this.pArray_LedColourLayer + Marshal.SizeOf(array4[0]) * l, false);
                        }
                    }
                    // Each call fills group i with one LED (the count in array[i,0]) and the
                    // button ID copied into pLedGrouping, using pattern APatternList[i] and num3
                    // colour layers. APatternList must therefore have at least as many entries as
                    // AButtonIDList.
                    num = this.HIDCtrl.FillupLedV2GroupingPatternAndColour(intPtr + 76, (uint)i, (uint)array[i, 0], this.pArray_LedGrouping, APatternList[i], (uint)num3, this.pArray_LedColourLayer, dwFlags);
                    // The first group that fails stops the loop, and num keeps that failure code,
                    // so the settings are never sent.
                    if (num != HRes.S_OK)
                    {
                        break;
                    }
                }
                Marshal.FreeHGlobal(this.pArray_LedGrouping);
                Marshal.FreeHGlobal(this.pArray_LedColourLayer);
                if (num == HRes.S_OK)
                {
                    // The settings are sent to the device only once every group has been filled. A
                    // partial grouping is never applied.
                    num = this.HIDCtrl.SetGeneralControlParam(SETGENERALCONTROL_Msg.SETGENERALCONTROL_Msg_SetLedV2Settings, intPtr, dwFlags);
                }
                // The grouping storage is released whether or not sending succeeded, because it
                // was allocated at the same offset above.
                this.HIDCtrl.DeallocateLedGroupingPatternAndColour(intPtr + 76, dwFlags);
            }
            if (num == HRes.S_OK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the active profile IDs and caches them for later writes. On failure both outputs
        /// are set to uint.MaxValue and false is returned.
        /// </summary>
        public bool GetCurrentKeyboardProfileID(ref uint nMainID, ref uint nSubID)
        {
            _ = HRes.E_FAIL;
            uint dwFlags_ = 0u;
            GETGENERALCONTROLPARAM_GetLedV2Settings originalColor = default;
            InitGetSetLedV2Settings(ref originalColor);
            // Only the profile ID is requested. Every other field keeps the ignore setting from
            // InitGetSetLedV2Settings.
            originalColor.fIgnoreProfileID = false;
            IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(originalColor));
            Marshal.StructureToPtr(originalColor, intPtr, fDeleteOld: false);
            HIDCtrl.InitialiseLedV2ColourStructure(intPtr + 76, dwFlags_);
            try
            {
                if (HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, intPtr, dwFlags_) != HRes.S_OK)
                {
                    HIDCtrl.ReleaseLedV2ColourStructure(intPtr + 76, dwFlags_);
                    Marshal.FreeHGlobal(intPtr);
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
            originalColor = (GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(intPtr, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings));
            HIDCtrl.ReleaseLedV2ColourStructure(intPtr + 76, dwFlags_);
            Marshal.FreeHGlobal(intPtr);
            nProfileMainID = originalColor.dwProfileIDMain;
            nProfileSubID = originalColor.dwProfileIDSub;
            nMainID = nProfileMainID;
            nSubID = nProfileSubID;
            return true;
        }
        /// <summary>
        /// Reports whether lighting is on, and records whether the device can report its on/off
        /// state at all. Later writes use that flag to decide whether to send the master state.
        /// </summary>
        public bool GetIsKeyboardLEDOn(ref bool ALightingOn)
        {
            // The flag is cleared first so that any failure leaves on/off treated as unsupported.
            // It is set to true only after a successful read.
            bKeyboardOnOffAvailable = false;
            _ = HRes.E_FAIL;
            uint dwFlags_ = 0u;
            GETGENERALCONTROLPARAM_GetLedV2Settings originalColor = default;
            InitGetSetLedV2Settings(ref originalColor);
            originalColor.fIgnoreMasterLedState = false;
            IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(originalColor));
            Marshal.StructureToPtr(originalColor, intPtr, fDeleteOld: false);
            HIDCtrl.InitialiseLedV2ColourStructure(intPtr + 76, dwFlags_);
            try
            {
                if (HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, intPtr, dwFlags_) != HRes.S_OK)
                {
                    HIDCtrl.ReleaseLedV2ColourStructure(intPtr + 76, dwFlags_);
                    Marshal.FreeHGlobal(intPtr);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }
            originalColor = (GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(intPtr, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings));
            HIDCtrl.ReleaseLedV2ColourStructure(intPtr + 76, dwFlags_);
            Marshal.FreeHGlobal(intPtr);
            // Only state 1 counts as on. Any other value is reported as off.
            ALightingOn = (originalColor.dwMasterLedState == 1);
            bKeyboardOnOffAvailable = true;
            return true;
        }

        /// <summary>
        /// Reads whether the device is in global pattern mode and caches it, because SaveColor
        /// depends on that mode.
        /// </summary>
        public bool GetIsLEDPatternModeGlobal(ref bool AIsGlobal)
        {
            _ = HRes.E_FAIL;
            uint dwFlags_ = 0u;
            GETGENERALCONTROLPARAM_GetLedV2Settings originalColor = default;
            InitGetSetLedV2Settings(ref originalColor);
            IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(originalColor));
            Marshal.StructureToPtr(originalColor, intPtr, fDeleteOld: false);
            HIDCtrl.InitialiseLedV2ColourStructure(intPtr + 76, dwFlags_);
            try
            {
                if (HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, intPtr, dwFlags_) != HRes.S_OK)
                {
                    HIDCtrl.ReleaseLedV2ColourStructure(intPtr + 76, dwFlags_);
                    Marshal.FreeHGlobal(intPtr);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }
            originalColor = (GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(intPtr, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings));
            HIDCtrl.ReleaseLedV2ColourStructure(intPtr + 76, dwFlags_);
            Marshal.FreeHGlobal(intPtr);
            bGlobalPatternMode = originalColor.fGlobalPatternMode;
            AIsGlobal = bGlobalPatternMode;
            return true;
        }

        /// <summary>
        /// Reads the active global pattern, then reads its direction, flag, speed and colours into
        /// the cached keyboard fields. Returns true only if the last device call succeeded.
        /// </summary>
        public bool GetGlobalLEDColorForKeyboard(bool bGlobal)
        {
            uint num = HRes.E_FAIL;
            uint dwFlags_ = 0u;
            GETGENERALCONTROLPARAM_GetLedV2Settings originalColor = default;
            InitGetSetLedV2Settings(ref originalColor);
            originalColor.fGlobal = bGlobal;
            originalColor.fIgnoreMasterLedState = !bKeyboardOnOffAvailable;
            IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(originalColor));
            Marshal.StructureToPtr(originalColor, intPtr, fDeleteOld: false);
            num = HIDCtrl.InitialiseLedV2ColourStructure(intPtr + 76, dwFlags_);
            try
            {
                num = HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, intPtr, dwFlags_);
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }
            if (num != HRes.S_OK)
            {
                HIDCtrl.ReleaseLedV2ColourStructure(intPtr + 76, dwFlags_);
                Marshal.FreeHGlobal(intPtr);
                return false;
            }
            originalColor = (GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(intPtr, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings));
            activeKBPattern = originalColor.activeGlobalLedPattern;
            // For these two pattern values the method returns after the first read and caches only
            // activeKBPattern. The simulate timer is not stopped, and no colours are read or
            // saved.
            if (activeKBPattern == (CTLED_Pattern)1000u || activeKBPattern == (CTLED_Pattern)1001u)
            {
                HIDCtrl.ReleaseLedV2ColourStructure(intPtr + 76, dwFlags_);
                Marshal.FreeHGlobal(intPtr);
                return true;
            }
            // Any running simulation is stopped before the cached colours are overwritten.
            if (CBStopSimulateTimer != null)
            {
                CBStopSimulateTimer();
            }
            // The second read requests full details for the pattern just read back. It turns off
            // every ignore flag the first read left on, so direction, timing and colour come back
            // filled.
            originalColor.fIgnoreProfileID = true;
            originalColor.fGlobal = bGlobal;
            originalColor.fIgnoreMasterLedState = !bKeyboardOnOffAvailable;
            originalColor.fIgnorePattern = false;
            originalColor.fIgnorePeriodicTime = false;
            originalColor.fIgnorePatternDirection = false;
            originalColor.fIgnorePatternDirectionFlag = false;
            originalColor.fIgnoreColour = false;
            originalColor.patternLed = activeKBPattern;
            // The second read gets its own block and colour structure, built from the structure
            // returned by the first read.
            HIDCtrl.ReleaseLedV2ColourStructure(intPtr + 76, dwFlags_);
            Marshal.FreeHGlobal(intPtr);
            intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(originalColor));
            Marshal.StructureToPtr(originalColor, intPtr, fDeleteOld: false);
            num = HIDCtrl.InitialiseLedV2ColourStructure(intPtr + 76, dwFlags_);
            try
            {
                num = HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, intPtr, dwFlags_);
                if (num == HRes.S_OK)
                {
                    originalColor = (GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(intPtr, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings));
                    activeKBPatternDirection = originalColor.directionLed;
                    activeKBDirectionFlag = originalColor.flagLedPatternDirection;
                    // Speed is kept in cycles per minute, not milliseconds.
                    activeKBTimingBPM = originalColor.dwPeriodicTimeInCyclesPerMinute;
                    uint pdwNumLedGroup_ = 0u;
                    // The return codes of the retrieve calls are not checked one by one. Only the
                    // last one decides the result through num.
                    num = HIDCtrl.RetrieveNumLedV2GroupsFromColourStructure(intPtr + 76, ref pdwNumLedGroup_, dwFlags_);
                    for (uint num2 = 0u; num2 < pdwNumLedGroup_; num2++)
                    {
                        CTLED_Pattern pLedPattern_ = (CTLED_Pattern)uint.MaxValue;
                        num = HIDCtrl.RetrieveLedV2PatternOfGroupFromColourStructure(intPtr + 76, num2, ref pLedPattern_, dwFlags_);
                        uint pdwNumLedInGroup_ = 0u;
                        num = HIDCtrl.RetrieveNumLedV2InGroupFromColourStructure(intPtr + 76, num2, ref pdwNumLedInGroup_, dwFlags_);
                        uint pdwNumColourLayer_ = 0u;
                        num = HIDCtrl.RetrieveNumLedV2ColourLayersFromColourStructure(intPtr + 76, num2, ref pdwNumColourLayer_, dwFlags_);
                        // Logs the group and layer counts to help when the colour shape is not one
                        // that is cached.
                        Util.PrintDebug("**** GetGlobalLEDColorForKeyboard, dwTotalNumLedGroups = " + pdwNumLedGroup_.ToString() + ", dwNumColourLayers = " + pdwNumColourLayer_.ToString());
                        for (uint num3 = 0u; num3 < pdwNumColourLayer_; num3++)
                        {
                            CTColour originalColor2 = default;
                            IntPtr intPtr2 = Marshal.AllocHGlobal(Marshal.SizeOf(originalColor2));
                            Marshal.StructureToPtr(originalColor2, intPtr2, fDeleteOld: false);
                            num = HIDCtrl.RetrieveLedV2ColourFromColourStructure(intPtr + 76, num2, num3, intPtr2, dwFlags_);
                            originalColor2 = (CTColour)Marshal.PtrToStructure(intPtr2, typeof(CTColour));
                            Marshal.FreeHGlobal(intPtr2);
                            // Colours are cached in three ways. One group with one layer fills the
                            // solo slot and is reported per key. One group with several layers is
                            // saved by layer index, and several groups with one layer are saved by
                            // group index. Any other shape is read but not cached.
                            if (pdwNumLedGroup_ == 1 && pdwNumColourLayer_ == 1)
                            {
                                KBSoloAlpha0 = originalColor2.bAlpha;
                                KBSoloRed0 = originalColor2.bRed;
                                KBSoloGreen0 = originalColor2.bGreen;
                                KBSoloBlue0 = originalColor2.bBlue;
                                if (CBKeyboardPerKeyInfo != null)
                                {
                                    // The invalid index tells the callback that this colour
                                    // applies to the whole keyboard rather than to one key.
                                    CBKeyboardPerKeyInfo(CTKEYBOARD_LEDIndex.CT_KEYBOARD_LEDINVALID_INDEX, pLedPattern_, originalColor2, originalColor.dwPeriodicTimeInMilliseconds);
                                }
                            }
                            else if (pdwNumLedGroup_ == 1 && pdwNumColourLayer_ > 1)
                            {
                                SaveColor(num3, originalColor2);
                            }
                            else if (pdwNumLedGroup_ > 1 && pdwNumColourLayer_ == 1)
                            {
                                SaveColor(num2, originalColor2);
                            }
                        }
                    }
                    HIDCtrl.ReleaseLedV2ColourStructure(intPtr + 76, dwFlags_);
                }
                else
                {
                    Util.PrintDebug("GETGENERALCONTROL_Msg_GetLedV2Settings FAILED.");
                }
            }
            catch (Exception ex2)
            {
                Util.PrintDebug(ex2.Message);
                return false;
            }
            Marshal.FreeHGlobal(intPtr);
            if (num == HRes.S_OK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Works like the other overload but fills the caller's preset rather than the cached
        /// fields. The simulate timer is not stopped and no pattern values are treated specially.
        /// </summary>
        public bool GetGlobalLEDColorForKeyboard(bool bGlobal, ref LEDPresetInfo AnLEDPreset)
        {
            uint num = HRes.E_FAIL;
            uint dwFlags_ = 0u;
            GETGENERALCONTROLPARAM_GetLedV2Settings originalColor = default;
            InitGetSetLedV2Settings(ref originalColor);
            originalColor.fGlobal = bGlobal;
            IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(originalColor));
            Marshal.StructureToPtr(originalColor, intPtr, fDeleteOld: false);
            num = HIDCtrl.InitialiseLedV2ColourStructure(intPtr + 76, dwFlags_);
            try
            {
                num = HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, intPtr, dwFlags_);
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }
            if (num != HRes.S_OK)
            {
                HIDCtrl.ReleaseLedV2ColourStructure(intPtr + 76, dwFlags_);
                Marshal.FreeHGlobal(intPtr);
                return false;
            }
            originalColor = (GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(intPtr, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings));
            // The pattern is recorded from the first read, before the second read asks for its
            // details.
            AnLEDPreset.Pattern = (uint)originalColor.activeGlobalLedPattern;
            originalColor.fIgnoreProfileID = true;
            originalColor.fGlobal = bGlobal;
            originalColor.fIgnoreMasterLedState = !bKeyboardOnOffAvailable;
            originalColor.fIgnorePattern = false;
            originalColor.fIgnorePeriodicTime = false;
            originalColor.fIgnorePatternDirection = false;
            originalColor.fIgnorePatternDirectionFlag = false;
            originalColor.fIgnoreColour = false;
            originalColor.patternLed = originalColor.activeGlobalLedPattern;
            HIDCtrl.ReleaseLedV2ColourStructure(intPtr + 76, dwFlags_);
            Marshal.FreeHGlobal(intPtr);
            intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(originalColor));
            Marshal.StructureToPtr(originalColor, intPtr, fDeleteOld: false);
            num = HIDCtrl.InitialiseLedV2ColourStructure(intPtr + 76, dwFlags_);
            try
            {
                num = HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, intPtr, dwFlags_);
                if (num == HRes.S_OK)
                {
                    originalColor = (GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(intPtr, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings));
                    AnLEDPreset.Direction = (uint)originalColor.directionLed;
                    AnLEDPreset.DirectionFlag = (uint)originalColor.flagLedPatternDirection;
                    AnLEDPreset.Speed = originalColor.dwPeriodicTimeInCyclesPerMinute;
                    uint pdwNumLedGroup_ = 0u;
                    num = HIDCtrl.RetrieveNumLedV2GroupsFromColourStructure(intPtr + 76, ref pdwNumLedGroup_, dwFlags_);
                    for (uint num2 = 0u; num2 < pdwNumLedGroup_; num2++)
                    {
                        CTLED_Pattern pLedPattern_ = (CTLED_Pattern)uint.MaxValue;
                        num = HIDCtrl.RetrieveLedV2PatternOfGroupFromColourStructure(intPtr + 76, num2, ref pLedPattern_, dwFlags_);
                        uint pdwNumLedInGroup_ = 0u;
                        num = HIDCtrl.RetrieveNumLedV2InGroupFromColourStructure(intPtr + 76, num2, ref pdwNumLedInGroup_, dwFlags_);
                        uint pdwNumColourLayer_ = 0u;
                        num = HIDCtrl.RetrieveNumLedV2ColourLayersFromColourStructure(intPtr + 76, num2, ref pdwNumColourLayer_, dwFlags_);
                        for (uint num3 = 0u; num3 < pdwNumColourLayer_; num3++)
                        {
                            CTColour originalColor2 = default;
                            IntPtr intPtr2 = Marshal.AllocHGlobal(Marshal.SizeOf(originalColor2));
                            Marshal.StructureToPtr(originalColor2, intPtr2, fDeleteOld: false);
                            num = HIDCtrl.RetrieveLedV2ColourFromColourStructure(intPtr + 76, num2, num3, intPtr2, dwFlags_);
                            originalColor2 = (CTColour)Marshal.PtrToStructure(intPtr2, typeof(CTColour));
                            Marshal.FreeHGlobal(intPtr2);
                            // The preset's group and layer counts are set here only for the
                            // single-colour shape. SaveColor sets them for the other shapes.
                            if (pdwNumLedGroup_ == 1 && pdwNumColourLayer_ == 1)
                            {
                                AnLEDPreset.ColorGroups = 1u;
                                AnLEDPreset.ColorLayers = 1u;
                                AnLEDPreset.LEDColors[0, 0].A = originalColor2.bAlpha;
                                AnLEDPreset.LEDColors[0, 0].R = originalColor2.bRed;
                                AnLEDPreset.LEDColors[0, 0].G = originalColor2.bGreen;
                                AnLEDPreset.LEDColors[0, 0].B = originalColor2.bBlue;
                            }
                            else if (pdwNumLedGroup_ == 1 && pdwNumColourLayer_ > 1)
                            {
                                SaveColor(num3, originalColor2, ref AnLEDPreset);
                            }
                            else if (pdwNumLedGroup_ > 1 && pdwNumColourLayer_ == 1)
                            {
                                SaveColor(num2, originalColor2, ref AnLEDPreset);
                            }
                        }
                    }
                    HIDCtrl.ReleaseLedV2ColourStructure(intPtr + 76, dwFlags_);
                }
                else
                {
                    Util.PrintDebug("GETGENERALCONTROL_Msg_GetLedV2Settings FAILED.");
                }
            }
            catch (Exception ex2)
            {
                Util.PrintDebug(ex2.Message);
                return false;
            }
            Marshal.FreeHGlobal(intPtr);
            if (num == HRes.S_OK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the timing for a given pattern. Only pulse and ripple write the output, in cycles
        /// per minute. Other patterns return true and leave nTimingForPattern unchanged.
        /// </summary>
        public bool GetGlobalLEDTimeByPatternForKeyboard(bool bGlobal, CTLED_Pattern APattern, ref uint nTimingForPattern)
        {
            uint num = HRes.E_FAIL;
            uint dwFlags_ = 0u;
            GETGENERALCONTROLPARAM_GetLedV2Settings originalColor = default;
            InitGetSetLedV2Settings(ref originalColor);
            originalColor.fGlobal = bGlobal;
            originalColor.fIgnorePattern = false;
            originalColor.fIgnorePeriodicTime = false;
            // The pattern must be set and not ignored, because the device returns the timing for
            // the pattern asked for, not for the active one.
            originalColor.patternLed = APattern;
            IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(originalColor));
            Marshal.StructureToPtr(originalColor, intPtr, fDeleteOld: false);
            try
            {
                num = HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, intPtr, dwFlags_);
                if (num == HRes.S_OK)
                {
                    originalColor = (GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(intPtr, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings));
                    if (APattern == CTLED_Pattern.CT_LED_PULSE)
                    {
                        nTimingForPattern = originalColor.dwPeriodicTimeInCyclesPerMinute;
                    }
                    else if (APattern == CTLED_Pattern.CT_LED_RIPPLE)
                    {
                        nTimingForPattern = originalColor.dwPeriodicTimeInCyclesPerMinute;
                    }
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }
            Marshal.FreeHGlobal(intPtr);
            if (num == HRes.S_OK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same as the keyboard version. The request and the fields read back are identical.
        /// </summary>
        public bool GetGlobalLEDTimeByPatternForMouse(bool bGlobal, CTLED_Pattern APattern, ref uint nTimingForPattern)
        {
            uint num = HRes.E_FAIL;
            uint dwFlags_ = 0u;
            GETGENERALCONTROLPARAM_GetLedV2Settings originalColor = default;
            InitGetSetLedV2Settings(ref originalColor);
            originalColor.fGlobal = bGlobal;
            originalColor.fIgnorePattern = false;
            originalColor.fIgnorePeriodicTime = false;
            originalColor.patternLed = APattern;
            IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(originalColor));
            Marshal.StructureToPtr(originalColor, intPtr, fDeleteOld: false);
            try
            {
                num = HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, intPtr, dwFlags_);
                if (num == HRes.S_OK)
                {
                    originalColor = (GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(intPtr, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings));
                    if (APattern == CTLED_Pattern.CT_LED_PULSE)
                    {
                        nTimingForPattern = originalColor.dwPeriodicTimeInCyclesPerMinute;
                    }
                    else if (APattern == CTLED_Pattern.CT_LED_RIPPLE)
                    {
                        nTimingForPattern = originalColor.dwPeriodicTimeInCyclesPerMinute;
                    }
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }
            Marshal.FreeHGlobal(intPtr);
            if (num == HRes.S_OK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies one device colour into the cached slot for a group or layer index. The index is
        /// first remapped for mouse per-button patterns.
        /// </summary>
        private void SaveColor(uint nColorGroup, CTColour colourLayerHid)
        {
            uint num = nColorGroup;
            // The remapping applies only to a mouse in per-button mode with a colour-cycle, pulse
            // or ripple pattern. In that case the device's group order runs opposite to the cached
            // slot order, and neighbouring groups share a slot. For example, groups 0 and 1 both
            // go to slot 6, and group 11 goes to slot 7.
            if (nDeviceCategory == HIDControl.DeviceCategory.Mouse && 
                (activeKBPattern == CTLED_Pattern.CT_LED_COLOURCYCLE || 
                 activeKBPattern == CTLED_Pattern.CT_LED_PULSE || 
                 activeKBPattern == CTLED_Pattern.CT_LED_RIPPLE) && !bGlobalPatternMode)
            {
                // Groups above 11 are not remapped and fall through to the slot switch unchanged.
                // Any index outside 0–7 is not cached.
                switch (nColorGroup)
                {
                    case 0u:
                    case 1u:
                        num = 6u;
                        break;
                    case 2u:
                    case 3u:
                        num = 5u;
                        break;
                    case 4u:
                        num = 4u;
                        break;
                    case 5u:
                        num = 3u;
                        break;
                    case 6u:
                        num = 2u;
                        break;
                    case 7u:
                    case 8u:
                        num = 1u;
                        break;
                    case 9u:
                    case 10u:
                        num = 0u;
                        break;
                    case 11u:
                        num = 7u;
                        break;
                }
            }
            // Only slots 0 to 7 exist. Any other index is ignored and nothing changes.
            switch (num)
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
