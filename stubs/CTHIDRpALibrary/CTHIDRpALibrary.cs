// Stand-in for the HID device library (CTHIDRpA): the interface the program drives HID devices
// through, its messages and structures, and CTHIDRpA, a device that keeps the control parameters
// set on it and returns them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace CTHIDRpALibrary
{
    /// <summary>
    /// Emulates one HID device in memory: Initialize, then an Open whose vendor, product and (if
    /// given) serial match, must come before the control-parameter, string and SCP calls, which
    /// otherwise return E_FAIL. A Set block is found through the pairs table and stored whole,
    /// keyed by its Get message's enum type, value and the table's key fields. The matching Get
    /// copies same-named or sourceOf-mapped fields back. LED colour structures are tracked by
    /// address and tied to a slot, or to LED V2 settings when they sit just after the settings
    /// block. Copy, swap, restore and factory reset re-key or drop stored entries, and
    /// RaiseDeviceChange notifies the registered callback.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate int PFNCTHIDRPANOTIFYPROC(CTHIDRPANOTIFYPROCMSG msgCTHIDRpANotifyProc, IntPtr lparamCTHIDRpANotifyProcData, IntPtr lparamUserData);

    public interface ICTHIDRpA
    {
        uint Initialize(uint dwInterfaceVersion, uint dwFlag);
        uint Open(ushort usVendorID, ushort usProductID, string lpcwszSerialNumber, ushort sOpenDeviceIndex, ushort sOpenInstanceID, string lpcwszDevicePath, out int pdwDetailErrorCode, uint dwFlag);
        uint Close(uint dwFlag);
        uint Shutdown(uint dwFlag);
        uint RegisterDeviceChangeNotificationCallback(PFNCTHIDRPANOTIFYPROC pfnNotifyProc, IntPtr lparamUserData, uint dwFlag, IntPtr reserved, out ushort psRegisterNotificationCallbackInstanceID);
        uint UnregisterDeviceChangeNotificationCallback(uint dwFlag);
        uint RegisterNotificationCallback(PFNCTHIDRPANOTIFYPROC pfnNotifyProc, IntPtr lparamUserData, uint dwFlag, IntPtr reserved, ref ushort pwNotificationCookie);
        uint UnregisterNotificationCallback(uint dwFlag);
        uint GetProductString(StringBuilder buffer, ulong bufferLength, uint dwFlag);
        uint GetSerialNumberString(StringBuilder buffer, ulong bufferLength, uint dwFlag);
        uint GetDeviceControlParam(GETDEVICECONTROL_Msg msg, IntPtr lparam, uint dwFlag);
        uint SetDeviceControlParam(SETDEVICECONTROL_Msg msg, IntPtr lparam, uint dwFlag);
        uint GetGeneralControlParam(GETGENERALCONTROL_Msg msg, IntPtr lparam, uint dwFlag);
        uint SetGeneralControlParam(SETGENERALCONTROL_Msg msg, IntPtr lparam, uint dwFlag);
        uint GetVT1728MalcolmSCPQueryRange(ref VT1728MALCOLMSCPQUERYRANGE range, uint dwFlag);
        uint GetVT1728MalcolmSCPQueryParam(ref VT1728MALCOLMSCPQUERYPARAM param, uint dwFlag);
        uint SetVT1728I2CPassthroughSCPCommandParam(out VT1728I2CPASSTHROUGHSCPCOMMANDPARAM param, uint dwFlag);

        // LED colour structures: a block (at p) of LED groups, each with a pattern, LED ids and
        // colour layers (one CTColour each).
        uint InitialiseLedColourStructure(IntPtr p, uint dwGetLedGroupIndex, uint dwSetLedGroupIndex, CTLED_Pattern pattern, uint dwFlag);
        uint AllocateLedGroupingPatternAndColour(IntPtr p, uint dwGetLedGroupIndex, uint dwSetLedGroupIndex, CTLED_Pattern pattern, uint dwNumLedGroups, uint dwFlag);
        uint FillupLedGroupingPatternAndColour(IntPtr p, uint dwGroup, uint dwNumLeds, IntPtr pLedIds, CTLED_Pattern pattern, uint dwNumLayers, IntPtr pColourLayers, uint dwFlag);
        uint RetrieveNumLedGroupsFromColourStructure(IntPtr p, ref uint pdwNumLedGroups, uint dwFlag);
        uint RetrieveLedColourFromColourStructure(IntPtr p, uint dwGroup, uint dwLayer, IntPtr pColour, uint dwFlag);
        uint DeallocateLedGroupingPatternAndColour(IntPtr p, uint dwFlag);
        uint ReleaseLedColourStructure(IntPtr p, uint dwFlag);
        uint InitialiseLedV2ColourStructure(IntPtr p, uint dwFlag);
        uint AllocateLedV2GroupingPatternAndColour(IntPtr p, uint dwNumLedGroups, uint dwFlag);
        uint FillupLedV2GroupingPatternAndColour(IntPtr p, uint dwGroup, uint dwNumLeds, IntPtr pLedIds, CTLED_Pattern pattern, uint dwNumLayers, IntPtr pColourLayers, uint dwFlag);
        uint RetrieveNumLedV2GroupsFromColourStructure(IntPtr p, ref uint pdwNumLedGroups, uint dwFlag);
        uint RetrieveLedV2PatternOfGroupFromColourStructure(IntPtr p, uint dwGroup, ref CTLED_Pattern pPattern, uint dwFlag);
        uint RetrieveNumLedV2InGroupFromColourStructure(IntPtr p, uint dwGroup, ref uint pdwNumLeds, uint dwFlag);
        uint RetrieveNumLedV2ColourLayersFromColourStructure(IntPtr p, uint dwGroup, ref uint pdwNumLayers, uint dwFlag);
        uint RetrieveLedV2IDFromColourStructure(IntPtr p, uint dwGroup, uint dwLedIndex, ref uint pdwLedId, uint dwFlag);
        uint RetrieveLedV2ColourFromColourStructure(IntPtr p, uint dwGroup, uint dwLayer, IntPtr pColour, uint dwFlag);
        uint ReleaseLedV2ColourStructure(IntPtr p, uint dwFlag);
    }

    /// <summary>
    /// One attached device (vendor, product, names). A Set*ControlParam keeps the parameter block
    /// of its message; the paired Get fills its own block with the same-named fields, per slot
    /// (dwIndexSlotProfile) or key (dwMacroIndex) where the block has one. LED colour blocks are kept per slot.
    /// Copy and swap messages copy or exchange what is kept for two LED slots or profiles; restoring a
    /// profile forgets what was set for it, as a factory reset does for the whole device.
    /// </summary>
    public class CTHIDRpA : ICTHIDRpA
    {
        private const uint S_OK = 0, E_FAIL = 0x80004005;

        // Set message and block, the Get message and block that read it back, and the fields both blocks
        // name that pick the slot, key or profile the value is kept for.
        private static readonly (Enum set, Type setBlock, Enum get, Type getBlock, string keys)[] pairs =
        {
            (SETDEVICECONTROL_Msg.CT_HIDControl_SetTalrerioLedActiveSlot, typeof(SETDEVICECONTROLPARAM_SetTalrerioLedActiveSlot), GETDEVICECONTROL_Msg.CT_HIDControl_GetTalrerioLedActiveSlot, typeof(GETDEVICECONTROLPARAM_GetTalrerioLedActiveSlot), ""),
            (SETDEVICECONTROL_Msg.SETDEVICECONTROL_Msg_TalrerioLedPattern, typeof(SETDEVICECONTROLPARAM_SetTalrerioLedPattern), GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_GetTalrerioLedPattern, typeof(GETDEVICECONTROLPARAM_GetTalrerioLedPattern), "dwIndexSlotProfile"),
            (SETDEVICECONTROL_Msg.CT_HIDControl_SetTalrerioLedState, typeof(SETDEVICECONTROLPARAM_SetTalrerioLedState), GETDEVICECONTROL_Msg.CT_HIDControl_GetTalrerioLedState, typeof(GETDEVICECONTROLPARAM_GetTalrerioLedState), ""),
            (SETDEVICECONTROL_Msg.CT_HIDControl_SetAutoSleepMode, typeof(SETDEVICECONTROLPARAM_SetAutoSleepMode), GETDEVICECONTROL_Msg.CT_HIDControl_GetAutoSleepMode, typeof(GETDEVICECONTROLPARAM_GetAutoSleepMode), ""),
            (SETDEVICECONTROL_Msg.CT_HIDControl_SetAudioPromptControl, typeof(SETDEVICECONTROLPARAM_SetAudioPromptControl), GETDEVICECONTROL_Msg.CT_HIDControl_GetAudioPromptControl, typeof(GETDEVICECONTROLPARAM_GetAudioPromptControl), ""),
            (SETDEVICECONTROL_Msg.SETDEVICECONTROL_TALRERIOLEDSLOTPROFILENAME, typeof(CTHIDDEVICECONTROL_TalrerioLedSlotProfileName), GETDEVICECONTROL_Msg.GETDEVICECONTROL_TALRERIOLEDSLOTPROFILENAME, typeof(CTHIDDEVICECONTROL_TalrerioLedSlotProfileName), "dwIndex"),
            (SETDEVICECONTROL_Msg.SETDEVICECONTROL_PROFILENAME, typeof(CTHIDDEVICECONTROL_ProfileName), GETDEVICECONTROL_Msg.CT_HIDControl_GetProfileIDMainName, typeof(CTHIDDEVICECONTROL_ProfileName), "dwIndex"),
            (SETDEVICECONTROL_Msg.SETDEVICECONTROL_Msg_SetProfileInfo, typeof(SETDEVICECONTROLPARAM_SetProfileInfo), GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_GetProfileInfo, typeof(GETDEVICECONTROLPARAM_GetProfileInfo), "paramProfileTypeID,bIndex"),
            (SETDEVICECONTROL_Msg.SETDEVICECONTROL_Msg_SetActiveProfile, typeof(SETDEVICECONTROLPARAM_SetActiveProfile), GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_GetActiveProfile, typeof(GETDEVICECONTROLPARAM_GetActiveProfile), "paramProfileTypeID"),
            (SETDEVICECONTROL_Msg.SETDEVICECONTROL_Msg_SetProfileVisibility, typeof(GETDEVICECONTROLPARAM_GetProfileVisibility), GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_GetProfileVisibility, typeof(GETDEVICECONTROLPARAM_GetProfileVisibility), "paramProfileTypeID,bIndex"),
            (SETDEVICECONTROL_Msg.SETDEVICECONTROL_Msg_LedPatternPeriodTiming, typeof(CTHIDDEVICECONTROL_TalrerioLedPatternTiming), GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_LedPatternPeriodTiming, typeof(CTHIDDEVICECONTROL_TalrerioLedPatternTiming), "patternLed_,dwIndexSlotProfile"),
            (SETDEVICECONTROL_Msg.SETDEVICECONTROL_Msg_LedPatternDirection, typeof(CTHIDDEVICECONTROL_TalrerioLedPatternDirection), GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_LedPatternDirection, typeof(CTHIDDEVICECONTROL_TalrerioLedPatternDirection), "patternLed_,dwIndexSlotProfile"),
            (SETGENERALCONTROL_Msg.SETGENERALCONTROL_Msg_SetLedV2Settings, typeof(SETGENERALCONTROLPARAM_SetLedV2Settings), GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), ""),
            (SETGENERALCONTROL_Msg.CT_DEVICECONTROL_SetLedsV2, typeof(SETGENERALCONTROLPARAM_SetLedV2Settings), GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), ""),
            (SETGENERALCONTROL_Msg.CTHIDRPA_SETGENERALCONTROLMSG_LED_V2GROUP_RGBSETTINGS, typeof(SETGENERALCONTROLPARAM_SetLedV2Settings), GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), ""),
            // 040 sends its LED V2 settings as message 12.
            ((SETGENERALCONTROL_Msg)12u, typeof(SETGENERALCONTROLPARAM_SetLedV2Settings), GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), ""),
            (SETGENERALCONTROL_Msg.SETGENERALCONTROL_SetMacroKeyAssignment, typeof(SETGENERALCONTROLPARAM_SetMacroKeyAssignment), GETGENERALCONTROL_Msg.GETGENERALCONTROL_GetMacroKeyAssignment, typeof(GETGENERALCONTROLPARAM_GetMacroKeyAssignment), "dwMacroIndex"),
            (SETGENERALCONTROL_Msg.SETGENERALCONTROL_Msg_MacroKeyMap, typeof(CTHIDGENERALCONTROL_MacroKeyMap), GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_MacroKeyMap, typeof(CTHIDGENERALCONTROL_MacroKeyMap), "dwMacroIndex"),
            (SETGENERALCONTROL_Msg.SETGENERALCONTROL_Msg_MacroOnOff, typeof(CTHIDGENERALCONTROL_Data), GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_MacroOnOff, typeof(CTHIDGENERALCONTROL_Data), ""),
            (SETGENERALCONTROL_Msg.STND_SetControl_AudioProfile, typeof(CTHIDGENERALCONTROL_Data), GETGENERALCONTROL_Msg.STND_GetControl_AudioProfile, typeof(CTHIDGENERALCONTROL_Data), ""),
            (SETGENERALCONTROL_Msg.SetKeyboard_PollingRate, typeof(CTHIDGENERALCONTROL_SetData), GETGENERALCONTROL_Msg.GetKeyboard_PollingRate, typeof(CTHIDGENERALCONTROL_GetData), ""),
        };

        // Get fields filled from a Set field of another name.
        private static readonly Dictionary<string, string> sourceOf = new Dictionary<string, string>
        {
            { "activeGlobalLedPattern", "patternLed" },
            { "bDefaultCustom1Category7", "bCategory" },
            { "bCustomization1Subcategory7", "bSubCategory" },
        };

        // The LED V2 fields a Set leaves as they were when its fIgnore flag is on.
        private static readonly Dictionary<string, string[]> ignoredBy = new Dictionary<string, string[]>
        {
            { "fIgnoreProfileID", new[] { "dwProfileIDMain", "dwProfileIDSub" } },
            { "fIgnoreMasterLedState", new[] { "dwMasterLedState" } },
            { "fIgnorePattern", new[] { "patternLed" } },
            { "fIgnorePatternDirection", new[] { "directionLed" } },
            { "fIgnorePatternDirectionFlag", new[] { "flagLedPatternDirection" } },
            { "fIgnorePeriodicTime", new[] { "dwPeriodicTimeInMilliseconds", "dwPeriodicTimeInCyclesPerMinute" } },
        };

        /// <summary>Profile slots the device reports per profile type.</summary>
        public byte NumProfiles { get; set; }

        private readonly Dictionary<string, List<LedGroup>> v2Colours = new Dictionary<string, List<LedGroup>>();
        private readonly Dictionary<DEFINITION_PassThroughDataType, byte[]> passthroughData = new Dictionary<DEFINITION_PassThroughDataType, byte[]>();
        private uint buttons;
        private readonly Dictionary<string, object> stored = new Dictionary<string, object>();
        private bool initialized, open;
        private PFNCTHIDRPANOTIFYPROC notifyProc;

        public ushort VendorID { get; set; }
        public ushort ProductID { get; set; }
        public string ProductString { get; set; } = "";
        public string SerialNumberString { get; set; } = "";

        public uint Initialize(uint dwInterfaceVersion, uint dwFlag) { initialized = true; return S_OK; }

        public uint Open(ushort usVendorID, ushort usProductID, string lpcwszSerialNumber, ushort sOpenDeviceIndex, ushort sOpenInstanceID, string lpcwszDevicePath, out int pdwDetailErrorCode, uint dwFlag)
        {
            pdwDetailErrorCode = 0;
            open = initialized && usVendorID == VendorID && usProductID == ProductID
                && (string.IsNullOrEmpty(lpcwszSerialNumber) || lpcwszSerialNumber == SerialNumberString);
            return open ? S_OK : E_FAIL;
        }

        public uint Close(uint dwFlag) { open = false; return S_OK; }
        public uint Shutdown(uint dwFlag) { initialized = open = false; notifyProc = null; return S_OK; }

        public uint RegisterDeviceChangeNotificationCallback(PFNCTHIDRPANOTIFYPROC pfnNotifyProc, IntPtr lparamUserData, uint dwFlag, IntPtr reserved, out ushort psRegisterNotificationCallbackInstanceID)
        {
            psRegisterNotificationCallbackInstanceID = 1;
            notifyProc = pfnNotifyProc;
            return S_OK;
        }

        public uint UnregisterDeviceChangeNotificationCallback(uint dwFlag) { notifyProc = null; return S_OK; }
        public uint RegisterNotificationCallback(PFNCTHIDRPANOTIFYPROC pfnNotifyProc, IntPtr lparamUserData, uint dwFlag, IntPtr reserved, ref ushort pwNotificationCookie)
        {
            notifyProc = pfnNotifyProc;
            pwNotificationCookie = 1;
            return S_OK;
        }
        public uint UnregisterNotificationCallback(uint dwFlag) { notifyProc = null; return S_OK; }

        /// <summary>Reports this device arriving (true) or leaving to the registered callback.</summary>
        public void RaiseDeviceChange(bool arrival)
        {
            var info = new CTHIDDEVICECHANGESTATUS_DeviceInfo { usVendorID = VendorID, usProductID = ProductID };
            IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(info));
            Marshal.StructureToPtr(info, p, false);
            notifyProc?.Invoke(arrival ? CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_DeviceArrival : CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_DeviceRemoveComplete, p, IntPtr.Zero);
            Marshal.FreeHGlobal(p);
        }

        public uint GetProductString(StringBuilder buffer, ulong bufferLength, uint dwFlag) => CopyString(ProductString, buffer, bufferLength);
        public uint GetSerialNumberString(StringBuilder buffer, ulong bufferLength, uint dwFlag) => CopyString(SerialNumberString, buffer, bufferLength);

        private uint CopyString(string s, StringBuilder buffer, ulong bufferLength)
        {
            if (!open) return E_FAIL;
            buffer.Clear().Append(s.Length > (int)bufferLength ? s.Substring(0, (int)bufferLength) : s);
            return S_OK;
        }

        public uint GetDeviceControlParam(GETDEVICECONTROL_Msg msg, IntPtr lparam, uint dwFlag)
        {
            if (!open) return E_FAIL;
            if (msg == GETDEVICECONTROL_Msg.GET_TALRERIO_LED_COLOUR || msg == GETDEVICECONTROL_Msg.CT_GET_TALRERIO_LED_COLOUR || msg == GETDEVICECONTROL_Msg.GETDEVICECONTROL_TALRERIOLEDSLOTCOLOUR)
            {
                ColourBlock block;
                object groups;
                if (!colourStructures.TryGetValue(lparam, out block) || !stored.TryGetValue(Key(GETDEVICECONTROL_Msg.GETDEVICECONTROL_TALRERIOLEDSLOTCOLOUR, block.Slot), out groups)) return E_FAIL;
                block.Groups = new List<LedGroup>((List<LedGroup>)groups);
                return S_OK;
            }
            switch (msg)
            {
                case GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_GetNumProfile:
                    Write(lparam, new GETDEVICECONTROLPARAM_GetNumProfile { paramProfileTypeID = Read<GETDEVICECONTROLPARAM_GetNumProfile>(lparam).paramProfileTypeID, bNum = NumProfiles });
                    return S_OK;
                case GETDEVICECONTROL_Msg.STND_GetControl_Button:
                    Write(lparam, new GETDEVICECONTROLPARAM_GetButton { dwButtonBitwiseMask = buttons });
                    return S_OK;
                case GETDEVICECONTROL_Msg.STND_GetControl_PassThroughData:
                    {
                        var p = Read<GETDEVICECONTROLPARAM_GetPassthroughData>(lparam);
                        byte[] data;
                        if (!passthroughData.TryGetValue(p.dwDataType, out data) || data.Length > p.dwTotalBufferSize) return E_FAIL;
                        Marshal.Copy(data, 0, p.pbBuffer, data.Length);
                        p.dwDataSize = (uint)data.Length;
                        Write(lparam, p);
                        return S_OK;
                    }
                case GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_GetProfileDataEx:
                    {
                        var p = Read<GETDEVICECONTROLPARAM_GetProfileDataEx>(lparam);
                        object kept;
                        if (!stored.TryGetValue(Key(msg, p.paramProfileTypeID, p.bIndex), out kept)) return E_FAIL;
                        var commands = (VT1728I2CPASSTHROUGHSCPCOMMANDPARAM[])kept;
                        p.dwCount = (uint)commands.Length;
                        p.arrayVT1728I2CPassthroughSCPCommandParam = new VT1728I2CPASSTHROUGHSCPCOMMANDPARAM[256];
                        Array.Copy(commands, p.arrayVT1728I2CPassthroughSCPCommandParam, commands.Length);
                        Write(lparam, p);
                        return S_OK;
                    }
            }
            return ReadBack(msg, lparam);
        }

        public uint SetDeviceControlParam(SETDEVICECONTROL_Msg msg, IntPtr lparam, uint dwFlag)
        {
            if (!open) return E_FAIL;
            ColourBlock block;
            if ((msg == SETDEVICECONTROL_Msg.SET_TALRERIO_LED_COLOUR || msg == SETDEVICECONTROL_Msg.CT_SET_TALRERIO_LED_COLOUR) && colourStructures.TryGetValue(lparam, out block))
                stored[Key(GETDEVICECONTROL_Msg.GETDEVICECONTROL_TALRERIOLEDSLOTCOLOUR, block.Slot)] = block.Groups;
            switch (msg)
            {
                case SETDEVICECONTROL_Msg.STND_SetControl_Button:
                    {
                        var p = Read<SETDEVICECONTROLPARAM_SetButton>(lparam);
                        buttons = p.bButtonState != 0 ? buttons | (1u << p.bButtonID) : buttons & ~(1u << p.bButtonID);
                        break;
                    }
                case SETDEVICECONTROL_Msg.STND_SetControl_PassThroughData:
                    {
                        var p = Read<SETDEVICECONTROLPARAM_SetPassthroughData>(lparam);
                        var data = new byte[p.dwDataSize];
                        Marshal.Copy(p.pbBuffer, data, 0, data.Length);
                        passthroughData[p.dwDataType] = data;
                        break;
                    }
                case SETDEVICECONTROL_Msg.SETDEVICECONTROL_Msg_SetProfileDataEx:
                    {
                        var p = Read<SETDEVICECONTROLPARAM_SetProfileDataEx>(lparam);
                        var c = p.collectionVT1728I2CPassthroughSCPCommandParam;
                        var commands = new VT1728I2CPASSTHROUGHSCPCOMMANDPARAM[c.dwCount];
                        int size = Marshal.SizeOf(typeof(VT1728I2CPASSTHROUGHSCPCOMMANDPARAM));
                        for (int i = 0; i < commands.Length; i++) commands[i] = Read<VT1728I2CPASSTHROUGHSCPCOMMANDPARAM>(c.pVT1728I2CPassthroughSCPCommandParamArray + i * size);
                        stored[Key(GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_GetProfileDataEx, p.paramProfileTypeID, p.bIndex)] = commands;
                        break;
                    }
                case SETDEVICECONTROL_Msg.SETDEVICECONTROL_TALRERIOLEDSLOTPROFILECOPY:
                    {
                        var p = Read<CTHIDDEVICECONTROL_TalrerioLedSlotProfileCopy>(lparam);
                        Move(ledSlotMessages, null, p.dwIndexSource, p.dwIndexDestination, false);
                        break;
                    }
                case SETDEVICECONTROL_Msg.SETDEVICECONTROL_TALRERIOLEDSLOTPROFILESWAP:
                    {
                        var p = Read<CTHIDDEVICECONTROL_TalrerioLedSlotProfileSwap>(lparam);
                        Move(ledSlotMessages, null, p.dwIndexA, p.dwIndexB, true);
                        break;
                    }
                case SETDEVICECONTROL_Msg.SETDEVICECONTROL_Msg_CopyProfile:
                    {
                        var p = Read<SETDEVICECONTROLPARAM_CopyProfile>(lparam);
                        Move(profileMessages, p.paramProfileTypeID, p.bIndexSource, p.bIndexDestination, false);
                        break;
                    }
                case SETDEVICECONTROL_Msg.SETDEVICECONTROL_Msg_SwapProfile:
                    {
                        var p = Read<SETDEVICECONTROLPARAM_SwapProfile>(lparam);
                        Move(profileMessages, p.paramProfileTypeID, p.bIndexA, p.bIndexB, true);
                        break;
                    }
                case SETDEVICECONTROL_Msg.SETDEVICECONTROL_Msg_RestoreProfile:
                    {
                        var p = Read<SETDEVICECONTROLPARAM_RestoreProfile>(lparam);
                        Take(profileMessages, p.paramProfileTypeID, p.bIndex);
                        break;
                    }
                case SETDEVICECONTROL_Msg.CT_DEVICECONTROL_FactoryReset:
                    stored.Clear(); v2Colours.Clear(); passthroughData.Clear(); buttons = 0;
                    break;
            }
            return Keep(msg, lparam);
        }

        private static T Read<T>(IntPtr p) => (T)Marshal.PtrToStructure(p, typeof(T));
        private static void Write(IntPtr p, object value) => Marshal.StructureToPtr(value, p, false);

        public uint GetGeneralControlParam(GETGENERALCONTROL_Msg msg, IntPtr lparam, uint dwFlag) => open ? ReadBack(msg, lparam) : E_FAIL;
        public uint SetGeneralControlParam(SETGENERALCONTROL_Msg msg, IntPtr lparam, uint dwFlag) => open ? Keep(msg, lparam) : E_FAIL;

        private uint Keep(Enum msg, IntPtr lparam)
        {
            foreach (var pair in pairs)
            {
                if (!pair.set.Equals(msg)) continue;
                object param = Marshal.PtrToStructure(lparam, pair.setBlock), before;
                string key = KeyOf(pair.get, pair.keys, param);
                bool hasBefore = stored.TryGetValue(key, out before);
                foreach (var flag in ignoredBy)
                {
                    var ignore = pair.setBlock.GetField(flag.Key);
                    if (ignore == null || !(bool)ignore.GetValue(param)) continue;
                    foreach (string name in flag.Value)
                    {
                        var field = pair.setBlock.GetField(name);
                        field.SetValue(param, hasBefore ? field.GetValue(before) : Activator.CreateInstance(field.FieldType));
                    }
                }
                stored[key] = param;
                // LED V2 colour groups: in the colour structure that follows the settings block.
                ColourBlock block;
                var ignoreColour = pair.setBlock.GetField("fIgnoreColour");
                if (ignoreColour != null && !(bool)ignoreColour.GetValue(param) && colourStructures.TryGetValue(lparam + Marshal.SizeOf(pair.setBlock), out block))
                    v2Colours[key] = new List<LedGroup>(block.Groups);
            }
            return S_OK;
        }

        private uint ReadBack(Enum msg, IntPtr lparam)
        {
            foreach (var pair in pairs)
            {
                if (!pair.get.Equals(msg)) continue;
                object param = Marshal.PtrToStructure(lparam, pair.getBlock), from;
                string key = KeyOf(msg, pair.keys, param);
                if (!stored.TryGetValue(key, out from)) continue;
                foreach (var field in pair.getBlock.GetFields())
                {
                    string name;
                    var source = pair.setBlock.GetField(sourceOf.TryGetValue(field.Name, out name) ? name : field.Name);
                    // Key fields stay as asked: a block copied from another slot names that slot.
                    if (source == null || field.Name.StartsWith("fIgnore") || pair.keys.Split(',').Contains(field.Name)) continue;
                    object value = source.GetValue(from);
                    field.SetValue(param, source.FieldType == field.FieldType ? value : Convert.ChangeType(value, field.FieldType));
                }
                Marshal.StructureToPtr(param, lparam, false);
                ColourBlock block;
                List<LedGroup> groups;
                if (v2Colours.TryGetValue(key, out groups) && colourStructures.TryGetValue(lparam + Marshal.SizeOf(pair.getBlock), out block))
                    block.Groups = new List<LedGroup>(groups);
                return S_OK;
            }
            return E_FAIL;
        }

        // The Get message (by value, as one message may have several names) and the values it is kept for.
        private static string Key(Enum msg, params object[] values) => msg.GetType().Name + "." + Convert.ToUInt32(msg) + "/" + string.Join(",", values);
        private static string KeyOf(Enum msg, string keys, object param)
            => Key(msg, keys.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(k => param.GetType().GetField(k).GetValue(param)).ToArray());

        // What is kept for an LED slot, and for a profile: the last value of each key is the slot or
        // profile index, and a profile's type is the first where the key names one.
        private static readonly Enum[] ledSlotMessages =
        {
            GETDEVICECONTROL_Msg.GETDEVICECONTROL_TALRERIOLEDSLOTCOLOUR, GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_GetTalrerioLedPattern,
            GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_LedPatternPeriodTiming, GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_LedPatternDirection,
            GETDEVICECONTROL_Msg.GETDEVICECONTROL_TALRERIOLEDSLOTPROFILENAME,
        };
        private static readonly Enum[] profileMessages =
        {
            GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_GetProfileInfo, GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_GetProfileDataEx,
            GETDEVICECONTROL_Msg.CT_HIDControl_GetProfileIDMainName,
        };

        // Takes away what is kept for one slot or profile, by key without its index.
        private Dictionary<string, object> Take(Enum[] messages, object type, uint index)
        {
            var taken = new Dictionary<string, object>();
            foreach (var entry in stored.ToList())
            {
                int cut = entry.Key.LastIndexOfAny(new[] { '/', ',' });
                string head = entry.Key.Substring(0, cut + 1);
                if (entry.Key.Substring(cut + 1) != index.ToString() || !messages.Any(m => head.StartsWith(Key(m)))
                    || (type != null && head.EndsWith(",") && !head.EndsWith("/" + type + ","))) continue;
                stored.Remove(entry.Key);
                taken[head] = entry.Value;
            }
            return taken;
        }

        // Copies (or swaps) what is kept for slot or profile a to b.
        private void Move(Enum[] messages, object type, uint a, uint b, bool swap)
        {
            var fromA = Take(messages, type, a);
            var fromB = Take(messages, type, b);
            foreach (var entry in fromA) stored[entry.Key + b] = entry.Value;
            foreach (var entry in swap ? fromB : fromA) stored[entry.Key + a] = entry.Value;
        }

        /// <summary>Values the device reports for SCP queries and passthrough commands.</summary>
        public VT1728MALCOLMSCPQUERYRANGE ScpQueryRange { get; set; }
        public VT1728MALCOLMSCPQUERYPARAM ScpQueryParam { get; set; }
        public VT1728I2CPASSTHROUGHSCPCOMMANDPARAM PassthroughCommand { get; set; }

        public uint GetVT1728MalcolmSCPQueryRange(ref VT1728MALCOLMSCPQUERYRANGE range, uint dwFlag) { range = ScpQueryRange; return open ? S_OK : E_FAIL; }
        public uint GetVT1728MalcolmSCPQueryParam(ref VT1728MALCOLMSCPQUERYPARAM param, uint dwFlag) { param = ScpQueryParam; return open ? S_OK : E_FAIL; }
        public uint SetVT1728I2CPassthroughSCPCommandParam(out VT1728I2CPASSTHROUGHSCPCOMMANDPARAM param, uint dwFlag) { param = PassthroughCommand; return open ? S_OK : E_FAIL; }

        private class LedGroup
        {
            public CTLED_Pattern Pattern;
            public uint[] LedIds = new uint[0];
            public CTColour[] Layers = new CTColour[0];
        }

        // The LED groups of a colour block and the slot it was opened for.
        private class ColourBlock
        {
            public uint Slot;
            public List<LedGroup> Groups = new List<LedGroup>();
        }

        private readonly Dictionary<IntPtr, ColourBlock> colourStructures = new Dictionary<IntPtr, ColourBlock>();

        private uint Allocate(IntPtr p, uint slot, uint numGroups, CTLED_Pattern pattern)
        {
            var block = colourStructures[p] = new ColourBlock { Slot = slot };
            for (int i = 0; i < numGroups; i++) block.Groups.Add(new LedGroup { Pattern = pattern });
            return S_OK;
        }

        private LedGroup Group(IntPtr p, uint group)
        {
            ColourBlock block;
            return colourStructures.TryGetValue(p, out block) && group < block.Groups.Count ? block.Groups[(int)group] : null;
        }

        private uint Fillup(IntPtr p, uint group, uint numLeds, IntPtr leds, CTLED_Pattern pattern, uint numLayers, IntPtr layers)
        {
            var g = Group(p, group);
            if (g == null) return E_FAIL;
            var ids = new int[numLeds];
            if (numLeds > 0) Marshal.Copy(leds, ids, 0, (int)numLeds);
            g.LedIds = Array.ConvertAll(ids, i => (uint)i);
            g.Pattern = pattern;
            g.Layers = new CTColour[numLayers];
            int size = Marshal.SizeOf(typeof(CTColour));
            for (int i = 0; i < numLayers; i++) g.Layers[i] = (CTColour)Marshal.PtrToStructure(layers + i * size, typeof(CTColour));
            return S_OK;
        }

        private uint Colour(IntPtr p, uint group, uint layer, IntPtr colour)
        {
            var g = Group(p, group);
            if (g == null || layer >= g.Layers.Length) return E_FAIL;
            Marshal.StructureToPtr(g.Layers[layer], colour, false);
            return S_OK;
        }

        private uint Count(IntPtr p, ref uint count)
        {
            ColourBlock block;
            if (!colourStructures.TryGetValue(p, out block)) return E_FAIL;
            count = (uint)block.Groups.Count;
            return S_OK;
        }

        private uint Release(IntPtr p) => colourStructures.Remove(p) ? S_OK : E_FAIL;

        /// <summary>Opens an empty block for slot dwSetLedGroupIndex; a colour Get fills it with what that slot keeps.</summary>
        public uint InitialiseLedColourStructure(IntPtr p, uint dwGetLedGroupIndex, uint dwSetLedGroupIndex, CTLED_Pattern pattern, uint dwFlag) => Allocate(p, dwSetLedGroupIndex, 0, pattern);
        public uint AllocateLedGroupingPatternAndColour(IntPtr p, uint dwGetLedGroupIndex, uint dwSetLedGroupIndex, CTLED_Pattern pattern, uint dwNumLedGroups, uint dwFlag) => Allocate(p, dwSetLedGroupIndex, dwNumLedGroups, pattern);
        public uint FillupLedGroupingPatternAndColour(IntPtr p, uint dwGroup, uint dwNumLeds, IntPtr pLedIds, CTLED_Pattern pattern, uint dwNumLayers, IntPtr pColourLayers, uint dwFlag) => Fillup(p, dwGroup, dwNumLeds, pLedIds, pattern, dwNumLayers, pColourLayers);
        public uint RetrieveNumLedGroupsFromColourStructure(IntPtr p, ref uint pdwNumLedGroups, uint dwFlag) => Count(p, ref pdwNumLedGroups);
        public uint RetrieveLedColourFromColourStructure(IntPtr p, uint dwGroup, uint dwLayer, IntPtr pColour, uint dwFlag) => Colour(p, dwGroup, dwLayer, pColour);
        public uint DeallocateLedGroupingPatternAndColour(IntPtr p, uint dwFlag) => Release(p);
        public uint ReleaseLedColourStructure(IntPtr p, uint dwFlag) => Release(p);
        public uint InitialiseLedV2ColourStructure(IntPtr p, uint dwFlag) => colourStructures.ContainsKey(p) ? S_OK : Allocate(p, 0, 0, default(CTLED_Pattern));
        public uint AllocateLedV2GroupingPatternAndColour(IntPtr p, uint dwNumLedGroups, uint dwFlag) => Allocate(p, 0, dwNumLedGroups, default(CTLED_Pattern));
        public uint FillupLedV2GroupingPatternAndColour(IntPtr p, uint dwGroup, uint dwNumLeds, IntPtr pLedIds, CTLED_Pattern pattern, uint dwNumLayers, IntPtr pColourLayers, uint dwFlag) => Fillup(p, dwGroup, dwNumLeds, pLedIds, pattern, dwNumLayers, pColourLayers);
        public uint RetrieveNumLedV2GroupsFromColourStructure(IntPtr p, ref uint pdwNumLedGroups, uint dwFlag) => Count(p, ref pdwNumLedGroups);

        public uint RetrieveLedV2PatternOfGroupFromColourStructure(IntPtr p, uint dwGroup, ref CTLED_Pattern pPattern, uint dwFlag)
        {
            var g = Group(p, dwGroup);
            if (g == null) return E_FAIL;
            pPattern = g.Pattern;
            return S_OK;
        }

        public uint RetrieveNumLedV2InGroupFromColourStructure(IntPtr p, uint dwGroup, ref uint pdwNumLeds, uint dwFlag)
        {
            var g = Group(p, dwGroup);
            if (g == null) return E_FAIL;
            pdwNumLeds = (uint)g.LedIds.Length;
            return S_OK;
        }

        public uint RetrieveNumLedV2ColourLayersFromColourStructure(IntPtr p, uint dwGroup, ref uint pdwNumLayers, uint dwFlag)
        {
            var g = Group(p, dwGroup);
            if (g == null) return E_FAIL;
            pdwNumLayers = (uint)g.Layers.Length;
            return S_OK;
        }

        public uint RetrieveLedV2IDFromColourStructure(IntPtr p, uint dwGroup, uint dwLedIndex, ref uint pdwLedId, uint dwFlag)
        {
            var g = Group(p, dwGroup);
            if (g == null || dwLedIndex >= g.LedIds.Length) return E_FAIL;
            pdwLedId = g.LedIds[dwLedIndex];
            return S_OK;
        }

        public uint RetrieveLedV2ColourFromColourStructure(IntPtr p, uint dwGroup, uint dwLayer, IntPtr pColour, uint dwFlag) => Colour(p, dwGroup, dwLayer, pColour);
        public uint ReleaseLedV2ColourStructure(IntPtr p, uint dwFlag) => Release(p);
    }
}
