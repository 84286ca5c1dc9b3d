// Stand-in for the native LED manager (CTLEDMgr.dll, coclass CCTLEDMgr): no LED hardware is driven.
// It opens only the devices it was given, and keeps the LED layout, patterns, colours and settings
// sent to it so they can be read back. Handed to LEDManager.Open as its ICTLEDMgr.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using static Talrerio.Platform.Lighting.Library.CTLEDCommon;
using static Talrerio.Platform.Lighting.Library.CTLEDMgr;

namespace CTLEDMgr
{
    public class CCTLEDMgr : ICTLEDMgr
    {
        public const int E_FAIL = unchecked((int)0x80004005);
        public const int E_NOTIMPL = unchecked((int)0x80004001);
        public const int E_INVALIDARG = unchecked((int)0x80070057);
        public const int CTERROR_DeviceNotFound = 2;

        private readonly List<(ushort VendorId, ushort ProductId, string DevicePath)> devices;
        private IntPtr devicePath, groupColours;

        public (ushort VendorId, ushort ProductId, string DevicePath)? OpenedDevice { get; private set; }
        public ushort LedInfoFlag { get; private set; }
        public ushort TotalNumLeds { get; private set; }
        public PFNCTLEDMGRNOTIFYPROC NotifyProc { get; private set; }
        public bool IsShutdown { get; private set; }

        // Kept from the last FillupAll: one pattern per group, the grouping rows, the colours [group, layer].
        public CTLED_Pattern[] GroupPatterns { get; private set; }
        public uint[,] LedGrouping { get; private set; }
        public CTColour[,] GroupColours { get; private set; }

        // Kept from the last SetLedSettings (null after RestoreDefaultLedSettings), with the colours it pointed at.
        public CTLEDMGRCMDPARAM_SetLedSettings? LedSettings { get; private set; }
        public CTColour[] LedSettingsColours { get; private set; }

        public CCTLEDMgr(params (ushort VendorId, ushort ProductId, string DevicePath)[] devices)
        {
            this.devices = devices.ToList();
        }

        public int Initialize(uint dwInterfaceVersion, uint dwFlag) => 0;

        public int RegisterNotificationCallback(PFNCTLEDMGRNOTIFYPROC pfnCTLEDMgrNotifyProc, nint lparamUserData, uint dwFlag)
        {
            NotifyProc = pfnCTLEDMgrNotifyProc;
            return 0;
        }

        public int UnregisterNotificationCallback(uint dwFlag)
        {
            NotifyProc = null;
            return 0;
        }

        public int Open(ushort usVendorID, ushort usProductID, string lpcwszSerialNumber, string lpcszDeviceInstance,
            ushort usLedInfoFlag, ushort usTotalNumLeds, bool fPhysicalLedOrderingIsReversed, nint pdwDetailErrorCode, uint dwFlag)
        {
            var found = devices.Where(d => d.VendorId == usVendorID && d.ProductId == usProductID
                && (string.IsNullOrEmpty(lpcszDeviceInstance) || d.DevicePath == lpcszDeviceInstance)).ToList();
            if (!found.Any())
            {
                Marshal.WriteInt32(pdwDetailErrorCode, CTERROR_DeviceNotFound);
                return E_FAIL;
            }
            OpenedDevice = found[0];
            LedInfoFlag = usLedInfoFlag;
            TotalNumLeds = usTotalNumLeds;
            return 0;
        }

        public int PrepareLedGrouping(CTLEDGROUPINGCMD cmd, nint lparam, uint dwFlag) => E_NOTIMPL;

        public int PrepareLedInfo(CTLEDINFOCMD cmd, nint lparam, uint dwFlag)
        {
            switch (cmd)
            {
                case CTLEDINFOCMD.CTLEDINFOCMD_Initialize:
                case CTLEDINFOCMD.CTLEDINFOCMD_Cleanup:
                    FreeGroupColours();
                    return 0;
                case CTLEDINFOCMD.CTLEDINFOCMD_FillupAll:
                    var p = Marshal.PtrToStructure<CTLEDINFOCMDPARAM_FillupAll>(lparam);
                    int groups = (int)p.dwNumLedGroups, cols = (int)p.dwNumColumnsOfLedGroupArray2D, layers = (int)p.dwNumColourLayers;
                    GroupPatterns = new CTLED_Pattern[groups];
                    LedGrouping = new uint[groups, cols];
                    GroupColours = new CTColour[groups, layers];
                    FreeGroupColours();
                    groupColours = Marshal.AllocHGlobal(4 * Math.Max(groups, 1));
                    for (int g = 0; g < groups; g++)
                    {
                        GroupPatterns[g] = (CTLED_Pattern)(uint)Marshal.ReadInt32(p.pPatternIndividualLedGroupArray1D, 4 * g);
                        for (int c = 0; c < cols; c++)
                            LedGrouping[g, c] = (uint)Marshal.ReadInt32(p.pdwLedGroupingArray2D, 4 * (g * cols + c));
                        for (int l = 0; l < layers; l++)
                            GroupColours[g, l] = Marshal.PtrToStructure<CTColour>(p.pColourIndividualLedGroupArray2D + 4 * (g * (int)p.dwNumColumnsOfColourIndividualLedGroupArray2D + l));
                        // The first layer of each group is the layer handed back for SetLedSettings.
                        Marshal.StructureToPtr(GroupColours[g, 0], groupColours + 4 * g, false);
                    }
                    Marshal.StructureToPtr(new CTColourLayerForMultipleLedGroups { dwNumLedGroups = p.dwNumLedGroups, hColourLayerForLedGroupArray = groupColours }, p.pLedInfo, false);
                    return 0;
                default:
                    throw new COMException($"PrepareLedInfo {cmd} not supported", E_INVALIDARG);
            }
        }

        public int ExecuteCommand(CTLEDMGRCMD cmd, nint lparam, uint dwFlag)
        {
            if (OpenedDevice == null)
                throw new COMException("No device open", E_FAIL);
            switch (cmd)
            {
                case CTLEDMGRCMD.CTLEDMGRCMD_SetLedSettings:
                    var s = Marshal.PtrToStructure<CTLEDMGRCMDPARAM_SetLedSettings>(lparam);
                    LedSettingsColours = s.fIgnoreColour ? null : Enumerable.Range(0, (int)s.colourLed.dwNumLedGroups)
                        .Select(i => Marshal.PtrToStructure<CTColour>(s.colourLed.hColourLayerForLedGroupArray + 4 * i)).ToArray();
                    LedSettings = s;
                    return 0;
                case CTLEDMGRCMD.CTLEDMGRCMD_RestoreDefaultLedSettings:
                    LedSettings = null;
                    LedSettingsColours = null;
                    return 0;
                case CTLEDMGRCMD.CTLEDMGRCMD_GetDeviceAttributes:
                    var a = Marshal.PtrToStructure<CTLEDMGRCMDPARAM_DeviceAttributes>(lparam);
                    Marshal.FreeHGlobal(devicePath);
                    devicePath = Marshal.StringToHGlobalUni(OpenedDevice.Value.DevicePath);
                    a.usVendorID = OpenedDevice.Value.VendorId;
                    a.usProductID = OpenedDevice.Value.ProductId;
                    a.pwszDevicePath = devicePath;
                    Marshal.StructureToPtr(a, lparam, false);
                    return 0;
                default:
                    throw new COMException($"ExecuteCommand {cmd} not supported", E_INVALIDARG);
            }
        }

        public int Close(uint dwFlag)
        {
            OpenedDevice = null;
            return 0;
        }

        public int Shutdown(uint dwFlag)
        {
            IsShutdown = true;
            NotifyProc = null;
            return 0;
        }

        private void FreeGroupColours()
        {
            Marshal.FreeHGlobal(groupColours);
            groupColours = IntPtr.Zero;
        }
    }
}
