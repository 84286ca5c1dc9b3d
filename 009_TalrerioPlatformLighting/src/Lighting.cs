/*
 * Builds lighting units for discovered devices and keeps them in step with native LED manager
 * notifications. LightingDeviceManager, a lazily created singleton, maps a DeviceId to a
 * discovered Device, creates one or two LightingDevice units based on the device name, and opens
 * each one through its own LEDManager; units that fail to open are dropped. A native callback
 * registered in RegisterEvents reopens or closes the units whose DevicePath matches an arrival or
 * removal. Pattern turns a pattern type into the native pattern value and flags for which of
 * direction, speed and colour apply, and LightingDevice.Set turns a LightingCommand into LED
 * settings, attaching a colour layer when the command carries colours.
 */
using log4net;
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Lighting.Library;
using Talrerio.Platform.Devices.Units;
using Talrerio.Platform.Lighting;
using Color = System.Windows.Media.Color;
using System.Windows.Media;

namespace Talrerio.Platform.Lighting
{
    /// <summary>
    /// Units live in the base class's deviceUnits list; the LEDManager held here is used in this
    /// class only to acquire notifications, register the callback and close on exit, while each
    /// unit opens its channel through its own LEDManager.
    /// </summary>
    public class LightingDeviceManager : DeviceUnitManager<LightingDevice>
    {
        private static LightingDeviceManager instance;
        private LEDManager ledManager;
        /// <summary>
        /// Kept in a field so the delegate handed to native code stays reachable as long as the
        /// manager does; a delegate referenced only from unmanaged code can be garbage-collected
        /// while native code still calls it.
        /// </summary>
        private CTLEDMgr.PFNCTLEDMGRNOTIFYPROC pFnCTLEDMgrNotifyProc;

        public static LightingDeviceManager Instance
        {
            get
            {
                // The manager is created on first access, and every later get returns that same
                // object.
                return instance ?? (instance = new LightingDeviceManager());
            }
        }

        /// <summary>
        /// Private, so Instance is the only way to obtain a manager.
        /// </summary>
        private LightingDeviceManager() { }

        #region IDeviceManager
        protected override void RegisterEvents()
        {
            base.RegisterEvents();

			pFnCTLEDMgrNotifyProc = new CTLEDMgr.PFNCTLEDMGRNOTIFYPROC(onLEDMgrNotify);

			// The manager is acquired before the callback is registered on it; the field set here
			// is the one ProcessExit later closes.
			ledManager = new LEDManager();
            ledManager.AcquireLEDManager();
            ledManager.RegisterNotification(pFnCTLEDMgrNotifyProc);
        }

        protected override void ProcessExit(object sender, EventArgs e)
        {
            base.ProcessExit(sender, e);
            // Runs the base shutdown first and then closes the notification LEDManager created in
            // RegisterEvents.
            ledManager.Close();
        }

        /// <summary>
        /// Every unit is logged before matching, to help trace notifications that match nothing.
        /// </summary>
        private List<LightingDevice> FindLightingDeviceWithDevicePath(string devicePath)
        {
            Logger.Debug("FindLightingDeviceWithDevicePath");
            foreach (var deviceUnit in deviceUnits)
            {
                Logger.Debug(String.Format("deviceUnit [{0}] [{1}]", deviceUnit.DevicePath, deviceUnit.DeviceId));
            }
            // The match is ordinal and ignores case, and it can return several units, because both
            // AE5 channels come from one device; a null devicePath matches units whose DevicePath
            // is still null, meaning Open never succeeded on them.
            return deviceUnits.FindAll(p => String.Equals(p.DevicePath, devicePath, StringComparison.OrdinalIgnoreCase));
        }
        #endregion

        #region DeviceUnitManager

        protected override List<LightingDevice> CreateDeviceUnits(DeviceId deviceId)
        {
            var lightingDevices = new List<LightingDevice>();

            // First throws InvalidOperationException if no discovered device has an endpoint with
            // VendorId equal to deviceId.VendorId and SubsystemId equal to deviceId.ProductId;
            // null endpoints or missing HardwareInfo compare as null, and a null DeviceEndpoints
            // gives null, which "== true" treats as no match.
            Device device = DeviceManager.Instance.DiscoveredDevices.First(d => d.DeviceEndpoints?.Any(e => ((e != null) ? e.HardwareInfo?.VendorId : null) == deviceId.VendorId && ((e != null) ? e.HardwareInfo?.SubsystemId : null) == deviceId.ProductId) == true);
            var deviceName = device.DeviceName;
            // The device name decides the layout: each listed name gets one built-in channel, AE5
            // gets a built-in and an external channel, and any other name returns an empty list.
            switch (deviceName)
            {
                case "G6":
                case "H6":
                case "SX3":
                case "SXGame":
                case "SXAirGamer":
                case "SX2":
                case "SX1":
                    // The ids come from the device's first endpoint, which may not be the endpoint
                    // that matched deviceId.
                    LightingDevice lightingDevice = new LightingDevice(device.DeviceName, GetVendorId(device), GetProductId(device), CTLEDCommon.CTLED_ConnectionType.CTLED_ConnectionType_BuiltIn);
                    // The arguments are hardware type, LED count, maximum groups and maximum
                    // layers, here one LED in one group with one layer; a unit whose Open fails is
                    // left out of the result.
                    if (lightingDevice.Open(
                        CTLEDCommon.CTLED_HardwareType.CTLED_HardwareType_SeparateClockAndData,
                        1,
                        1,
                        1))
                    {
                        lightingDevices.Add(lightingDevice);
                    }
                    break;
                case "AE5":
                    LightingDevice lightingDeviceA = new LightingDevice(device.DeviceName, GetVendorId(device), GetProductId(device), CTLEDCommon.CTLED_ConnectionType.CTLED_ConnectionType_BuiltIn);
                    // The AE5 built-in channel is opened with 5 LEDs and 5 groups.
                    if (lightingDeviceA.Open(
                        CTLEDCommon.CTLED_HardwareType.CTLED_HardwareType_SeparateClockAndData,
                        5,
                        5,
                        1))
                    {
                        lightingDevices.Add(lightingDeviceA);
                    }

                    // This second unit has the same ids but the External connection type, and it
                    // is opened and added whether or not the built-in one opened.
                    LightingDevice lightingDeviceB = new LightingDevice(device.DeviceName, GetVendorId(device), GetProductId(device), CTLEDCommon.CTLED_ConnectionType.CTLED_ConnectionType_External);
                    if (lightingDeviceB.Open(
                        CTLEDCommon.CTLED_HardwareType.CTLED_HardwareType_SeparateClockAndData,
                        10, //For Local Preview, we need matximum LEDs.
                        7,
                        1))
                    {
                        lightingDevices.Add(lightingDeviceB);
                    }
                    break;
                default:
                    break;
            }
            return lightingDevices;
        }

        /// <summary>
        /// Returns 0 when there are no endpoints; otherwise Convert.ToUInt16 throws
        /// OverflowException for a first-endpoint VendorId outside 0 to 65535.
        /// </summary>
        private UInt16 GetVendorId(Device device)
        {
            if (!device.DeviceEndpoints.Any())
            {
                return 0x0000;
            }
            else
            {
                return Convert.ToUInt16(device.DeviceEndpoints[0].HardwareInfo.VendorId);
            }
        }

        private UInt16 GetProductId(Device device)
        {
            if (!device.DeviceEndpoints.Any())
            {
                return 0x0000;
            }
            else
            {
                // Unlike GetVendorId this never overflows: it keeps the first two bytes of
                // SubsystemId, which are the low 16 bits on a little-endian machine, so a 32-bit
                // 0x00011234 becomes 0x1234.
                return BitConverter.ToUInt16(BitConverter.GetBytes(device.DeviceEndpoints[0].HardwareInfo.SubsystemId), 0);
            }
        }

        #endregion

        #region LEDManager

        /// <summary>
        /// This is the callback native code invokes through pFnCTLEDMgrNotifyProc; it runs on
        /// whatever thread the native side calls from.
        /// </summary>
        Int32 onLEDMgrNotify(CTLEDMgr.CTLEDMGRNOTIFYPROCMSG msgCTLEDMgrNotifyProc, IntPtr lparamCTLEDMgrNotifyProcData, IntPtr lparamUserData)
        {
            switch (msgCTLEDMgrNotifyProc)
            {
                case CTLEDMgr.CTLEDMGRNOTIFYPROCMSG.CTLEDMGRNOTIFYPROCMSG_DeviceArrival:
                    {
                        Logger.Debug("Arrival");
                        // For these two messages the data pointer is read as a CTDEVICEINFO, and
                        // its device instance string is compared with each unit's DevicePath.
                        string devicePath = ((CTLEDMgr.CTDEVICEINFO)Marshal.PtrToStructure(lparamCTLEDMgrNotifyProcData, typeof(CTLEDMgr.CTDEVICEINFO))).szDeviceInstance;
                        Logger.Debug(devicePath ?? "");
                        foreach (var lightingDevice in FindLightingDeviceWithDevicePath(devicePath))
                        {
                            Logger.Debug(String.Format("lightingDevice {0} Reopen", lightingDevice.DeviceId));
                            // Reopen repeats the native open using the limits cached by the unit's
                            // first Open and raises DeviceUnitAdded on success.
                            lightingDevice.Reopen();
                        }

                        break;
                    }

                case CTLEDMgr.CTLEDMGRNOTIFYPROCMSG.CTLEDMGRNOTIFYPROCMSG_DeviceRemoveComplete:
                    {
                        Logger.Debug("RemoveComplete");
                        string devicePath = ((CTLEDMgr.CTDEVICEINFO)Marshal.PtrToStructure(lparamCTLEDMgrNotifyProcData, typeof(CTLEDMgr.CTDEVICEINFO))).szDeviceInstance;
                        Logger.Debug(devicePath ?? "");
                        foreach (var lightingDevice in FindLightingDeviceWithDevicePath(devicePath))
                        {
                            Logger.Debug(String.Format("lightingDevice {0} Close", lightingDevice.DeviceId));
                            // Close raises DeviceUnitRemoved for each unit on the removed device.
                            lightingDevice.Close();
                        }
                        break;
                    }
            }
            // Every message returns 0, whether it is handled or not.
            return 0;
        }

        #endregion
    }

    public class Pattern
    {
        /// <summary>
        /// The numeric values matter: None is -1, and the named patterns run from 0 to 6.
        /// </summary>
        public enum Type
        {
            None = -1,

            Solo = 0,
            Aurora = 1,
            Wave = 2,
            Pulsate = 3,
            Mood = 4,
            Cycle = 5,
            PeakMeter = 6,

            // Another name callers use for the same value.
            SOLID = Solo,
        }

        public bool IgnoreGlobalPatternMode { get; private set; }
        public bool GlobalPatternMode { get; private set; }
        public bool IgnorePattern { get; private set; }
        public CTLEDCommon.CTLED_Pattern PatternLED { get; private set; }
        public bool DirectionAvailable { get; private set; }
        public bool SpeedAvailable { get; private set; }
        public bool ColorAvailable { get; private set; }
        public Type PatternType { get; private set; }

        /// <summary>
        /// Any call with globalPatternMode true returns None; otherwise the first matching check
        /// wins, so CTLED_Pattern_Static yields Solo, and a pattern without a check, such as
        /// Unknown, yields None.
        /// </summary>
        public static Type GetType(bool globalPatternMode, CTLEDCommon.CTLED_Pattern ledPattern)
        {
            if (!globalPatternMode && (ledPattern == CTLEDCommon.CTLED_Pattern.CTLED_Pattern_Static)) return Type.Solo;
            if (!globalPatternMode && (ledPattern == CTLEDCommon.CTLED_Pattern.CTLED_Pattern_Aurora)) return Type.Aurora;
            if (!globalPatternMode && (ledPattern == CTLEDCommon.CTLED_Pattern.CTLED_Pattern_Wave)) return Type.Wave;
            if (!globalPatternMode && (ledPattern == CTLEDCommon.CTLED_Pattern.CTLED_Pattern_Pulsate)) return Type.Pulsate;
            if (!globalPatternMode && (ledPattern == CTLEDCommon.CTLED_Pattern.CTLED_Pattern_Static)) return Type.Mood;
            if (!globalPatternMode && (ledPattern == CTLEDCommon.CTLED_Pattern.CTLED_Pattern_ColourCycle)) return Type.Cycle;
            if (!globalPatternMode && (ledPattern == CTLEDCommon.CTLED_Pattern.CTLED_Pattern_PeakMeterSpectrum)) return Type.PeakMeter;
            return Type.None;
        }

        /// <summary>
        /// True only for Static, Pulsate and PeakMeterSpectrum; for example Wave returns false.
        /// </summary>
        public static bool ShouldProvideLEDCount(CTLEDCommon.CTLED_Pattern ledPattern)
        {
            switch(ledPattern)
            {
                case CTLEDCommon.CTLED_Pattern.CTLED_Pattern_Static:
                case CTLEDCommon.CTLED_Pattern.CTLED_Pattern_Pulsate:
                case CTLEDCommon.CTLED_Pattern.CTLED_Pattern_PeakMeterSpectrum:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// the constructor, pattern set based on the type given.
        /// </summary>
        /// <param name="type">pattern type</param>
        public Pattern(Type type)
        {
            // Every case leaves both global-mode flags false; only the default case sets
            // IgnorePattern.
            PatternType = type;
            
            switch (type)
            {
                // Solo and Mood produce identical settings, including the Static native pattern,
                // so they differ only in PatternType.
                case Type.Solo: {
                        IgnoreGlobalPatternMode = false;
                        GlobalPatternMode = false;
                        IgnorePattern = false;
                        PatternLED = CTLEDCommon.CTLED_Pattern.CTLED_Pattern_Static;
                        DirectionAvailable = false;
                        SpeedAvailable = false;
                        ColorAvailable = true;
                        break;
                    }
                case Type.Aurora: {
                        IgnoreGlobalPatternMode = false;
                        GlobalPatternMode = false;
                        IgnorePattern = false;
                        PatternLED = CTLEDCommon.CTLED_Pattern.CTLED_Pattern_Aurora;
                        DirectionAvailable = false;
                        SpeedAvailable = true;
                        ColorAvailable = false;
                        break;
                    }
                // Wave is the only type with DirectionAvailable set; Aurora and Cycle are the only
                // named types without colour.
                case Type.Wave: {
                        IgnoreGlobalPatternMode = false;
                        GlobalPatternMode = false;
                        IgnorePattern = false;
                        PatternLED = CTLEDCommon.CTLED_Pattern.CTLED_Pattern_Wave;
                        DirectionAvailable = true;
                        SpeedAvailable = true;
                        ColorAvailable = true;
                        break;
                    }
                case Type.Pulsate: {
                        IgnoreGlobalPatternMode = false;
                        GlobalPatternMode = false;
                        IgnorePattern = false;
                        PatternLED = CTLEDCommon.CTLED_Pattern.CTLED_Pattern_Pulsate;
                        DirectionAvailable = false;
                        SpeedAvailable = true;
                        ColorAvailable = true;
                        break;
                    }
                case Type.Mood: {
                        IgnoreGlobalPatternMode = false;
                        GlobalPatternMode = false;
                        IgnorePattern = false;
                        PatternLED = CTLEDCommon.CTLED_Pattern.CTLED_Pattern_Static;
                        DirectionAvailable = false;
                        SpeedAvailable = false;
                        ColorAvailable = true;
                        break;
                    }
                case Type.Cycle: {
                        IgnoreGlobalPatternMode = false;
                        GlobalPatternMode = false;
                        IgnorePattern = false;
                        PatternLED = CTLEDCommon.CTLED_Pattern.CTLED_Pattern_ColourCycle;
                        DirectionAvailable = false;
                        SpeedAvailable = true;
                        ColorAvailable = false;
                        break;
                    }
                case Type.PeakMeter: {
                        IgnoreGlobalPatternMode = false;
                        GlobalPatternMode = false;
                        IgnorePattern = false;
                        PatternLED = CTLEDCommon.CTLED_Pattern.CTLED_Pattern_PeakMeterSpectrum;
                        DirectionAvailable = false;
                        SpeedAvailable = false;
                        ColorAvailable = true;
                        break;
                    }
                // Reached by None or any cast value outside 0 to 6, and it gives the Unknown
                // native pattern with every capability off.
                default: {
                        IgnoreGlobalPatternMode = false;
                        GlobalPatternMode = false;
                        IgnorePattern = true;
                        PatternLED = CTLEDCommon.CTLED_Pattern.CTLED_Pattern_Unknown;
                        DirectionAvailable = false;
                        SpeedAvailable = false;
                        ColorAvailable = false;
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Each unit owns one LEDManager channel identified by vendor id, product id, hardware type and
    /// connection type; state changes reach subscribers through DeviceUnitStateChangedHandler.
    /// </summary>
    public class LightingDevice : IDeviceUnit
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private UInt16 vendorId;
        private UInt16 productId;
        private LEDManager ledManager;
        /// <summary>
        /// Open caches these so that Reopen and SetLedCount can repeat the native open with the
        /// same limits.
        /// </summary>
        private UInt16 ledCount;
        private UInt32 maxGroupCount;
        private UInt32 maxLayerCount;

        public event DeviceUnitStateChangedDelegate DeviceUnitStateChangedHandler;

        public string DeviceName { get; private set; }
        public string DevicePath { get; private set; }
        public CTLEDCommon.CTLED_ConnectionType ConnType { get; private set; }
        public CTLEDCommon.CTLED_HardwareType HwType { get; private set; }
        /// <summary>
        /// This write-only setter replaces the LEDManager created in the constructor; every later
        /// Open, Set, Restore and Close goes through the replacement.
        /// </summary>
        public LEDManager LEDManager { set { ledManager = value; } }
        public DeviceId DeviceId { get; }

        #region Constructor
        internal LightingDevice(string deviceName, DeviceId deviceId, CTLEDCommon.CTLED_ConnectionType connType)
        {
            // Every unit gets its own LEDManager, so the two AE5 units hold separate native
            // channels.
            ledManager = new LEDManager();
            DeviceName = deviceName;
            DeviceId = deviceId;
            vendorId = (UInt16)DeviceId.VendorId;
            productId = (UInt16)DeviceId.ProductId;
            ConnType = connType;
        }

        internal LightingDevice(string deviceName, UInt16 vendorId, UInt16 productId, CTLEDCommon.CTLED_ConnectionType connType) : this(deviceName, new DeviceId(vendorId, productId), connType) { }
        #endregion

        #region Method

        internal bool Open(
            CTLEDCommon.CTLED_HardwareType hwType,
            UInt16 ledCount,
            UInt32 maxGroupCount,
            UInt32 maxLayerCount)
        {
            // Settings are stored before the native call, so Reopen reuses them even when this
            // first open fails.
            HwType = hwType;
            this.ledCount = ledCount;
            this.maxGroupCount = maxGroupCount;
            this.maxLayerCount = maxLayerCount;
            

            bool success = ledManager.Open(vendorId, productId, HwType, ConnType, ledCount, maxGroupCount, maxLayerCount);
            if (success)
            {
                // The device path is fetched only here, after the first successful open; Reopen
                // and SetLedCount keep the existing value.
                DevicePath = GetDevicePath();
                DeviceUnitStateChangedHandler?.Invoke(DeviceUnitState.DeviceUnitAdded);
            }
           
            return success;
        }

        /// <summary>
        /// Reopen has no arguments of its own, so it depends on a prior Open to have set HwType and
        /// the cached limits.
        /// </summary>
        internal bool Reopen()
        {
            bool success = ledManager.Open(vendorId, productId, HwType, ConnType, ledCount, maxGroupCount, maxLayerCount);
            if (success)
            {
                DeviceUnitStateChangedHandler?.Invoke(DeviceUnitState.DeviceUnitAdded);
            }

            return success;
        }

        /// <summary>
        /// The path returned here is the key FindLightingDeviceWithDevicePath matches against
        /// native arrival and removal notifications.
        /// </summary>
        private string GetDevicePath()
        {
            CTLEDCommon.CTLEDMGRCMDPARAM_DeviceAttributes ledDeviceAttributes = new CTLEDCommon.CTLEDMGRCMDPARAM_DeviceAttributes();
            ledDeviceAttributes.usVendorID = vendorId;
            ledDeviceAttributes.usProductID = productId;
            return ledManager.GetDeviceAttributes(ledDeviceAttributes);
        }

        /// <summary>
        /// After Close, the channel can be opened again by Reopen or SetLedCount.
        /// </summary>
        public void Close()
        {
            // DeviceUnitRemoved is raised before the manager is closed, and it is raised even if the
            // channel never opened.
            DeviceUnitStateChangedHandler?.Invoke(DeviceUnitState.DeviceUnitRemoved);
            ledManager.Close();
        }

        public bool SetLedCount(UInt16 ledCount)
        {
            // The channel is closed and reopened with only the LED count changed; no state event
            // is raised, and if the reopen fails the method returns false and the channel stays
            // closed.
            ledManager.Close();
            this.ledCount = ledCount;
            return ledManager.Open(vendorId, productId, HwType, ConnType, ledCount, maxGroupCount, maxLayerCount);
        }

        public bool SetProfile(string id, string subId, Pattern.Type patternType, Direction.Type directionType, uint bpm, List<ColorGroup> colorGroups)
        {
            try
            {
                // uint.Parse throws FormatException for non-numeric ids and OverflowException for
                // values outside uint; both, and any builder exception, are caught below and
                // reported as false.
                LightingCommand lightingCommand = new LightingCommand.Builder()
                    .Pattern(patternType)
                    .Ids(uint.Parse(id), uint.Parse(subId))
                    .Direction(new Direction(directionType))
                    .Speed(bpm)
                    .Color(colorGroups)
                    .Build();

                return Set(lightingCommand);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Exception occurred in SetProfile {0}", ex));
                return false;
            }
        }

        public bool Set(LightingCommand lightingCommand)
        {
            if (lightingCommand == null)
            {

                return false;
            }

            // The command's base settings are sent as they are, unless the command carries colour
            // groups.
            CTLEDCommon.CTLEDMGRCMDPARAM_SetLedSettings ledSettings = lightingCommand.LEDSettings;

            if (lightingCommand.Color != null)
            {
                // If the colour layer cannot be built, nothing is sent to the device.
                if (!AddColourToLEDSettings(ref ledSettings, lightingCommand.Color))
                    return false;
            }

            return ledManager.SetLEDSettings(ledSettings);
        }

        public bool Restore()
        {
            return ledManager.RestoreLEDSettings();
        }


        /// <summary>
        /// Returns false and leaves ledSettings untouched when colorGroups is null or the manager
        /// cannot build a layer for the pattern; on success it clears fIgnoreColour and stores the
        /// layer in colourLed.
        /// </summary>
        private bool AddColourToLEDSettings(ref CTLEDCommon.CTLEDMGRCMDPARAM_SetLedSettings ledSettings, List<ColorGroup> colorGroups)
        {
            if (colorGroups == null)
            {

                return false;
            }

            // The layer depends on the pattern already in ledSettings, so the pattern must be set
            // before colours are added.
            var ctColorLayer = ledManager.GetCTColourLayerForMutlipleLedGroups(ledSettings.patternLed, colorGroups);
            if (ctColorLayer == null)
                return false;

            ledSettings.fIgnoreColour = false;
            ledSettings.colourLed = (CTLEDCommon.CTColourLayerForMultipleLedGroups)ctColorLayer;
            return true;
        }

        #endregion
    }
}
