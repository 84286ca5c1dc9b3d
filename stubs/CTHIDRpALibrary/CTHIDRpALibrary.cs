// Stand-in for the HID device library (CTHIDRpA): the interface the program drives HID devices
// through, its messages and structures, and CTHIDRpA, a device that keeps the control parameters
// set on it and returns them.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace CTHIDRpALibrary
{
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
    /// One attached device (vendor, product, names). A Set*ControlParam stores the parameter block
    /// under its message; the matching Get copies it back (set and get messages pair by value).
    /// </summary>
    public class CTHIDRpA : ICTHIDRpA
    {
        private const uint S_OK = 0, E_FAIL = 0x80004005;
        private readonly Dictionary<uint, byte[]> deviceParams = new Dictionary<uint, byte[]>();
        private readonly Dictionary<uint, byte[]> generalParams = new Dictionary<uint, byte[]>();
        private bool initialized, open;
        private PFNCTHIDRPANOTIFYPROC notifyProc;

        public ushort VendorID { get; set; }
        public ushort ProductID { get; set; }
        public string ProductString { get; set; } = "";
        public string SerialNumberString { get; set; } = "";
        /// <summary>Size of each parameter block a Set stores.</summary>
        public int ParamSize { get; set; } = 1024;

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

        public uint GetDeviceControlParam(GETDEVICECONTROL_Msg msg, IntPtr lparam, uint dwFlag) => Get(deviceParams, (uint)msg, lparam);
        public uint SetDeviceControlParam(SETDEVICECONTROL_Msg msg, IntPtr lparam, uint dwFlag) => Set(deviceParams, (uint)msg, lparam);
        public uint GetGeneralControlParam(GETGENERALCONTROL_Msg msg, IntPtr lparam, uint dwFlag) => Get(generalParams, (uint)msg, lparam);
        public uint SetGeneralControlParam(SETGENERALCONTROL_Msg msg, IntPtr lparam, uint dwFlag) => Set(generalParams, (uint)msg, lparam);

        private uint Get(Dictionary<uint, byte[]> store, uint msg, IntPtr lparam)
        {
            byte[] data;
            if (!open || !store.TryGetValue(msg, out data)) return E_FAIL;
            Marshal.Copy(data, 0, lparam, data.Length);
            return S_OK;
        }

        private uint Set(Dictionary<uint, byte[]> store, uint msg, IntPtr lparam)
        {
            if (!open) return E_FAIL;
            var data = new byte[ParamSize];
            Marshal.Copy(lparam, data, 0, data.Length);
            store[msg] = data;
            return S_OK;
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

        private readonly Dictionary<IntPtr, List<LedGroup>> colourStructures = new Dictionary<IntPtr, List<LedGroup>>();

        private uint Allocate(IntPtr p, uint numGroups, CTLED_Pattern pattern)
        {
            var groups = new List<LedGroup>();
            for (int i = 0; i < numGroups; i++) groups.Add(new LedGroup { Pattern = pattern });
            colourStructures[p] = groups;
            return S_OK;
        }

        private LedGroup Group(IntPtr p, uint group)
        {
            List<LedGroup> groups;
            return colourStructures.TryGetValue(p, out groups) && group < groups.Count ? groups[(int)group] : null;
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
            List<LedGroup> groups;
            if (!colourStructures.TryGetValue(p, out groups)) return E_FAIL;
            count = (uint)groups.Count;
            return S_OK;
        }

        private uint Release(IntPtr p) => colourStructures.Remove(p) ? S_OK : E_FAIL;

        /// <summary>Reads the block's LED groups from the device's last stored colour parameter.</summary>
        public uint InitialiseLedColourStructure(IntPtr p, uint dwGetLedGroupIndex, uint dwSetLedGroupIndex, CTLED_Pattern pattern, uint dwFlag) => colourStructures.ContainsKey(p) ? S_OK : Allocate(p, 0, pattern);
        public uint AllocateLedGroupingPatternAndColour(IntPtr p, uint dwGetLedGroupIndex, uint dwSetLedGroupIndex, CTLED_Pattern pattern, uint dwNumLedGroups, uint dwFlag) => Allocate(p, dwNumLedGroups, pattern);
        public uint FillupLedGroupingPatternAndColour(IntPtr p, uint dwGroup, uint dwNumLeds, IntPtr pLedIds, CTLED_Pattern pattern, uint dwNumLayers, IntPtr pColourLayers, uint dwFlag) => Fillup(p, dwGroup, dwNumLeds, pLedIds, pattern, dwNumLayers, pColourLayers);
        public uint RetrieveNumLedGroupsFromColourStructure(IntPtr p, ref uint pdwNumLedGroups, uint dwFlag) => Count(p, ref pdwNumLedGroups);
        public uint RetrieveLedColourFromColourStructure(IntPtr p, uint dwGroup, uint dwLayer, IntPtr pColour, uint dwFlag) => Colour(p, dwGroup, dwLayer, pColour);
        public uint DeallocateLedGroupingPatternAndColour(IntPtr p, uint dwFlag) => Release(p);
        public uint ReleaseLedColourStructure(IntPtr p, uint dwFlag) => Release(p);
        public uint InitialiseLedV2ColourStructure(IntPtr p, uint dwFlag) => colourStructures.ContainsKey(p) ? S_OK : Allocate(p, 0, default(CTLED_Pattern));
        public uint AllocateLedV2GroupingPatternAndColour(IntPtr p, uint dwNumLedGroups, uint dwFlag) => Allocate(p, dwNumLedGroups, default(CTLED_Pattern));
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
