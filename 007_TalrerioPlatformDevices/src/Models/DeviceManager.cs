/*
 * Tracks the machine's audio endpoints and a fixed set of HID peripherals, groups them into Device
 * objects, and raises DeviceEventHandler as they come and go. The singleton Instance builds the
 * manager, which registers with the Core Audio enumerator and probes for HID devices. Refresh then
 * enumerates active and disabled endpoints into the discovered, mixer, without-driver and disabled
 * collections. Core Audio notifications arrive through the IMMNotificationClient methods and are
 * marshaled with BeginInvoke onto the dispatcher captured at construction. An arrival may first
 * wait on a per-device timer whose delay comes from the endpoint's hardware info. HandleAdding and
 * HandleRemoval then update the collections under one SemaphoreSlim and raise the matching events.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Timers;
using Talrerio.Platform.CoreAudio.Classes;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.CoreAudio.Externals;
using Talrerio.Platform.CoreAudio.Interfaces;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models.Demo;
using Talrerio.Platform.Devices.PropStore;
using System.Windows.Threading;
using CTHIDRpALibrary;
using HIDModules;

using log4net;

namespace Talrerio.Platform.Devices.Models
{
    /// <summary>
    /// Serves as the endpoint source for the mixer and as the Core Audio notification sink. Most
    /// state lives in plain Lists that are mutated from dispatcher-queued handlers, so changes to
    /// those lists belong on the dispatcher thread.
    /// </summary>
    public class DeviceManager : IMixerEndpointProvider, IMMNotificationClient
	{
		/// <summary>
		/// Signature used with Dispatcher.BeginInvoke to queue HandleAdding and HandleRemoval with
		/// the affected endpoint id as their only argument.
		/// </summary>
		public delegate void deviceChangedCallbackFunction(string deviceId);
        /// <summary>
        /// Pairs a pending one-shot arrival timer with the endpoint id it will add. The timer is
        /// set to null once it has been stopped and disposed.
        /// </summary>
        public class TimerDeviceIdPair
        {
			public System.Timers.Timer timer { get; set; }
			public string deviceId { get; set; }
		}

        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Long-lived HID monitor that delivers change notifications to CBHIDDeviceChange. It is
        /// created once in InitializeHIDDevice and released by UninitializeHIDDevice.
        /// </summary>
        HIDMonitorControl hidMonCtrl = null;
        /// <summary>
        /// Core Audio enumerator used for every endpoint query and for the notification
        /// registration made in the constructor.
        /// </summary>
        IMMDeviceEnumerator deviceEnumerator;
        /// <summary>
        /// Backing field for Instance; the getter assigns it on first access.
        /// </summary>
        private static DeviceManager deviceManager;

		/// <summary>
		/// One-slot semaphore that serializes HandleAdding and HandleRemoval, so an add and a
		/// remove for endpoints never interleave their list updates.
		/// </summary>
		private static readonly SemaphoreSlim deviceLock = new SemaphoreSlim(1, 1);

		/// <summary>
		/// Timeout in milliseconds passed to deviceLock.Wait, which is 10 seconds.
		/// </summary>
		private static readonly int DEVICE_LOCK_TIMEOUT = 10000; 

        /// <summary>
        /// Receives add, remove, discovered, mixer-endpoint and invalid-driver events. Refresh sets
        /// it to null, so every subscriber is dropped and must subscribe again after each Refresh.
        /// </summary>
        public event DeviceEventDelegate DeviceEventHandler;

        /// <summary>
        /// Builds DeviceEndpoint objects from real IMMDevice instances and builds the targets
        /// passed to the feature enricher.
        /// </summary>
        public IDeviceEndpointFactory DeviceEndpointFactory { get; } = new DefaultDeviceEndpointFactory();

        /// <summary>
        /// Factory for the offline demo endpoints, used only by InitializeDemoDevice.
        /// </summary>
        private IDeviceEndpointFactory DemoDeviceEndpointFactory { get; } = new DemoDeviceEndpointFactory();

        /// <summary>
        /// Lazily creates the manager on first access and runs Refresh once, so callers always get
        /// populated collections. Later accesses return the same object without refreshing it.
        /// </summary>
        public static DeviceManager Instance
        {
            get
            {
                if (deviceManager != null)
                    return deviceManager;
                deviceManager = new DeviceManager();
                deviceManager.Refresh();
                return deviceManager;
            }
        }

        /// <summary>
        /// Applied to each supported endpoint by PatchIfDualEndpoint before the endpoint is stored,
        /// so the stored object may differ from the one the factory returned.
        /// </summary>
        private IDualEndpoint DualEndpoint { get; } = new DefaultDualEndpoint();

		/// <summary>
		/// Groups discovered endpoints into Devices and finds which existing Device an added
		/// endpoint belongs to.
		/// </summary>
		private IDeviceEndpointGrouper DeviceEndpointGrouper { get; } = new DefaultDeviceEndpointGrouper();

        /// <summary>
        /// Endpoints whose hardware info key appears in SupportedModels.HWInfoToProductCodeName,
        /// whether or not the endpoint is supported. These feed DevicesWithoutDriver.
        /// </summary>
        private List<DeviceEndpoint> EndpointsWithoutDriver = new List<DeviceEndpoint>();

        /// <summary>
        /// Groups the without-driver and disabled endpoints into Devices by hardware info.
        /// </summary>
        private DeviceEndpointHardwareInfoGrouper EndpointHardwareInfoGrouper { get; } = new DeviceEndpointHardwareInfoGrouper();

        /// <summary>
        /// Extra notification clients that get state and property changes forwarded after the
        /// manager's own endpoints and devices.
        /// </summary>
        private List<IMMNotificationClient> mmNotificationClients = new List<IMMNotificationClient>();

        /// <summary>
        /// Pending delayed arrivals keyed by endpoint id. An entry exists only between
        /// StartDeviceArrivalTimer and either the timer firing or RemovePendingDevice.
        /// </summary>
        private ConcurrentDictionary<string, TimerDeviceIdPair> DeviceTimerDict = new ConcurrentDictionary<string, TimerDeviceIdPair>();

        /// <summary>
        /// The order matters: the dispatcher is captured first because every later notification is
        /// queued on it, and the HID probe fills HIDDevices before Instance calls Refresh, which
        /// re-adds those HID devices.
        /// </summary>
        private DeviceManager()
        {
            // The thread that first touches Instance becomes the dispatcher thread, so it needs a
            // running message loop for the queued handlers to run.
            DeviceContext.Instance.Dispatcher = Dispatcher.CurrentDispatcher;
            InitializeDemoDevice();
            deviceEnumerator = new MMDeviceEnumerator();
			// From here on, Core Audio calls the IMMNotificationClient methods of this object.
			deviceEnumerator.RegisterEndpointNotificationCallback(this);
			InitializeHIDDevice();
        }

		/// <summary>
		/// Builds one offline Device from a demo capture endpoint and a demo render endpoint and
		/// stores it in DemoDevice. Each endpoint has some features marked unsupported before
		/// enrichment.
		/// </summary>
		private void InitializeDemoDevice()
		{
			var demoRenderEndpoint = DemoDeviceEndpointFactory.CreateDeviceEndPoint(DemoMmDevice.GetDemoMmDevice(EDataFlow.eRender));
			// The unsupported flags are set before Enrich so that enrichment sees them already
			// marked.
			demoRenderEndpoint.SetFeatureSupported("Reality3DFeatureId", FeatureSupportState.NotSupported);
			demoRenderEndpoint.SetFeatureSupported("AudioPositionFeatureId", FeatureSupportState.NotSupported);
            DeviceEndpointFeatureEnricher.Instance.Enrich(DemoDeviceEndpointFactory.CreateFeatureEnrichTarget(demoRenderEndpoint));

            var demoCaptureEndpoint = DemoDeviceEndpointFactory.CreateDeviceEndPoint(DemoMmDevice.GetDemoMmDevice(EDataFlow.eCapture));
            demoCaptureEndpoint.SetFeatureSupported("Reality3DFeatureId", FeatureSupportState.NotSupported);
			demoCaptureEndpoint.SetFeatureSupported("MicEqFeatureId", FeatureSupportState.NotSupported);
			DeviceEndpointFeatureEnricher.Instance.Enrich(DemoDeviceEndpointFactory.CreateFeatureEnrichTarget(demoCaptureEndpoint));

			// The demo Device is grouped with the same grouper used for real devices, with the
			// capture endpoint listed first.
			var demoDevice = new Device(new List<DeviceEndpoint>() { demoCaptureEndpoint, demoRenderEndpoint },
				                        DeviceEndpointGrouper);
			demoDevice.DeviceName = "SBXOffline";
            DemoDevice = demoDevice;
		}

        /// <summary>
        /// Rebuilds every collection from a fresh enumeration. The steps run in this order: collect
        /// endpoints, fill the mixer dictionary, group into devices, set the headphone-only flags,
        /// enrich, then re-append the HID devices.
        /// </summary>
        public void Refresh()
        {
			// Dropping all subscribers here also means the HID re-adds below raise no events.
			DeviceEventHandler = null;
			EndpointsWithoutDriver.Clear();
			// New list objects replace the old ones, so any reference a caller held to a previous
			// list keeps the old contents.
			DiscoveredDeviceEndpoints = new List<DeviceEndpoint>();
            mixerDiscoveredDeviceEndpoints = new List<DeviceEndpoint>();
			DisabledDeviceEndpoints = new List<DeviceEndpoint>();
			// Fills the supported list and the mixer list in one pass over the active endpoints,
			// and adds entries to EndpointsWithoutDriver along the way.
			CreateDeviceEndPoints(DiscoveredDeviceEndpoints, deviceEnumerator, mixerDiscoveredDeviceEndpoints);
			CreateDisabledDeviceEndPoints(DisabledDeviceEndpoints, deviceEnumerator);
            // The dictionary is keyed by DeviceEndpointId. If the list held two endpoints with the
            // same id, the later one would replace the earlier.
            MixerDiscoveredDeviceEndpoints = new ConcurrentDictionary<string, DeviceEndpoint>();
            foreach (var deviceEndpoint in mixerDiscoveredDeviceEndpoints)
            {
                MixerDiscoveredDeviceEndpoints[deviceEndpoint.DeviceEndpointId] =  deviceEndpoint;
            }
			// DiscoveredDevices holds only groups of supported endpoints. The HID devices are
			// appended at the end of Refresh.
			DiscoveredDevices = DeviceEndpointGrouper.Group(DiscoveredDeviceEndpoints);
			DevicesWithoutDriver = EndpointHardwareInfoGrouper.GroupEndpoints(EndpointsWithoutDriver);
			DevicesWDisabledEndpoints = EndpointHardwareInfoGrouper.GroupDisabledEndpoints(DisabledDeviceEndpoints);
			// Each endpoint takes its headphone-only flag from the name of the Device it was
			// grouped into.
			DiscoveredDevices.ForEach(device => device.DeviceEndpoints.ForEach(devEndpoint => 
				{
					devEndpoint.IsHeadphoneOnly = SupportedModels.IsHeadphoneOnlyProduct(device.DeviceName);
				}
			));

            DiscoveredDeviceEndpoints.ForEach(endpoint => DeviceEndpointFeatureEnricher.Instance.Enrich(DeviceEndpointFactory.CreateFeatureEnrichTarget(endpoint)));

			// Re-adds each HID device found by the probe without notification. The handler is
			// already null at this point anyway.
			if(HIDDevices != null && HIDDevices.Count > 0)
			{
				foreach(string strHIDDevice in HIDDevices)
				{
					AddHIDDevice(strHIDDevice, false);
				}
			}
		}

		/// <summary>
		/// Names of the HID peripherals currently known to be attached, kept in step with the HID
		/// Devices in DiscoveredDevices.
		/// </summary>
		public List<string> HIDDevices { get; private set; }
		/// <summary>
		/// Probes once with a temporary monitor for the four HID product ids and records which ones
		/// are present. It then creates the persistent monitor that reports later changes.
		/// </summary>
		private void InitializeHIDDevice()
		{
			if(HIDDevices == null)	HIDDevices = new List<string>();
			HIDDevices.Clear();
			// This temporary monitor is used only for the availability checks and is uninitialized
			// before the method ends.
			HIDMonitorControl tHidmonCtrl = new HIDMonitorControl(false, false);

			if(tHidmonCtrl != null)
			{
				string tstrVanguardDevPath = "";
				string strDeviceType = "";
				bool bBBDevice = false;
				// Each check looks for the shared vendor id plus one product id. A success appends
				// the matching fixed name to HIDDevices.
				if(tHidmonCtrl.IsDeviceAvailable((uint)HIDMonitorControl.ct_HID_eVendorId.TALRERIO,
					(uint)HIDMonitorControl.ct_HID_eProductId_Remote.VanguardHIDDevId, tstrVanguardDevPath,
					ref strDeviceType, ref bBBDevice))
				{
					HIDDevices.Add("Vanguard");
				}
				if(tHidmonCtrl.IsDeviceAvailable((uint)HIDMonitorControl.ct_HID_eVendorId.TALRERIO,
					(uint)HIDMonitorControl.ct_HID_eProductId_Remote.VanguardGerHIDDevId, tstrVanguardDevPath,
					ref strDeviceType, ref bBBDevice))
				{
					HIDDevices.Add("VanguardGer");
				}
				if (tHidmonCtrl.IsDeviceAvailable((uint)HIDMonitorControl.ct_HID_eVendorId.TALRERIO,
				                                 (uint)HIDMonitorControl.ct_HID_eProductId_Remote.VanguardNorHIDDevId, tstrVanguardDevPath,
				                                 ref strDeviceType, ref bBBDevice))
				{
					HIDDevices.Add("VanguardNor");
				}
				// The last check uses its own flag and resets strDeviceType, so earlier checks do
				// not leave values in its ref arguments.
				bool bHIDMouse = false;
				strDeviceType = "";
				if(tHidmonCtrl.IsDeviceAvailable((uint)HIDMonitorControl.ct_HID_eVendorId.TALRERIO,
					(uint)HIDMonitorControl.ct_HID_eProductId_Remote.SiegeHIDDevId, tstrVanguardDevPath,
					ref strDeviceType, ref bHIDMouse))
				{
					HIDDevices.Add("Siege");
				}
				tHidmonCtrl.Uninitialize();
				tHidmonCtrl = null;
			}

			// Guards against creating a second persistent monitor and a second callback
			// registration.
			if(hidMonCtrl == null)
			{
				hidMonCtrl = new HIDMonitorControl(false, true);
				hidMonCtrl.SetCBFnDeviceChange(CBHIDDeviceChange);
			}
		}

		/// <summary>
		/// Handles HID hot-plug: iDeviceState 1 means arrival, 0 means removal, and other values
		/// change nothing. For example, state 1 for a product id not yet in HIDDevices adds the
		/// name and raises DeviceAdded. A repeated state 1 for the same id is ignored.
		/// </summary>
		public void CBHIDDeviceChange(int iDeviceState, CTHIDRpALibrary.CTHIDDEVICECHANGESTATUS_DeviceInfo AData)
		{
			Util.PrintDebug("CBHIDDeviceChange, iDeviceState = " + iDeviceState + ", AData.usProductID = " + AData.usProductID);
			bool bRefresh = false;
			bool bFoundVanguard = false;
			bool bFoundVanguardGer = false;
			bool bFoundVanguardNor = false;
			bool bFoundSiege = false;
			// Events from any other vendor leave all found flags false and fall through to the
			// not-interested log.
			if(AData.usVendorID == (uint)HIDMonitorControl.ct_HID_eVendorId.TALRERIO)
			{
				if(AData.usProductID == (uint)HIDMonitorControl.ct_HID_eProductId_Remote.VanguardHIDDevId)
				{
					bFoundVanguard = true;
				}
				else if (AData.usProductID == (uint)HIDMonitorControl.ct_HID_eProductId_Remote.VanguardGerHIDDevId)
				{
					bFoundVanguardGer = true;
				}
				else if (AData.usProductID == (uint)HIDMonitorControl.ct_HID_eProductId_Remote.VanguardNorHIDDevId)
				{
					bFoundVanguardNor = true;
				}
				else if(AData.usProductID == (uint)HIDMonitorControl.ct_HID_eProductId_Remote.SiegeHIDDevId)
				{
					bFoundSiege = true;
				}
			}

			// The else-if chain above sets at most one flag, so exactly one of the branches below
			// runs.
			if(bFoundVanguard | bFoundSiege | bFoundVanguardGer| bFoundVanguardNor)
			{
				bool bCurHasVanguardKeyboard = false; bool bCurHasVanguardKeyboardGer = false;
				bool bCurHasVanguardKeyboardNor = false;
				bool bCurHasSiegeMouse = false;
				// Reads current membership from HIDDevices, which makes duplicate arrival and
				// removal events harmless.
				HasKeyboardOrMouse(ref bCurHasVanguardKeyboard, ref bCurHasSiegeMouse,
				                   ref bCurHasVanguardKeyboardGer, ref bCurHasVanguardKeyboardNor);
				
				if(bFoundVanguard)
				{
					string strDevice = "Vanguard";
					// The name is added to HIDDevices before AddHIDDevice, so HIDDevices and
					// DiscoveredDevices stay in step.
					if(iDeviceState == 1 && !bCurHasVanguardKeyboard)
					{
						bRefresh = true;
						this.HIDDevices.Add(strDevice);
						AddHIDDevice(strDevice, true);
					}
					else if(iDeviceState == 0 && bCurHasVanguardKeyboard)
					{
						// On removal the name leaves HIDDevices, and RemoveHIDDevice raises
						// DeviceRemoved for the matching Device.
						bRefresh = true;
						this.HIDDevices.Remove(strDevice);
						RemoveHIDDevice(strDevice);
					}
				}
				else if(bFoundVanguardGer)
				{
					string strDevice = "VanguardGer";
					if(iDeviceState == 1 && !bCurHasVanguardKeyboardGer)
					{
						bRefresh = true;
						this.HIDDevices.Add(strDevice);
						AddHIDDevice(strDevice, true);
					}
					else if(iDeviceState == 0 && bCurHasVanguardKeyboardGer)
					{
						bRefresh = true;
						this.HIDDevices.Remove(strDevice);
						RemoveHIDDevice(strDevice);
					}
				}
				else if (bFoundVanguardNor)
				{
					string strDevice = "VanguardNor";
					if(iDeviceState == 1 && !bCurHasVanguardKeyboardNor)
					{
						bRefresh = true;
						this.HIDDevices.Add(strDevice);
						AddHIDDevice(strDevice, true);
					}
					else if(iDeviceState == 0 && bCurHasVanguardKeyboardNor)
					{
						bRefresh = true;
						this.HIDDevices.Remove(strDevice);
						RemoveHIDDevice(strDevice);
					}
				}
				else if(bFoundSiege)
				{
					string strDevice = "Siege";
					if(iDeviceState == 1 && !bCurHasSiegeMouse)
					{
						bRefresh = true;
						this.HIDDevices.Add(strDevice);
						AddHIDDevice(strDevice, true);
					}
					else if(iDeviceState == 0 && bCurHasSiegeMouse)
					{
						bRefresh = true;
						this.HIDDevices.Remove(strDevice);
						RemoveHIDDevice(strDevice);
					}
				}
			}

			// bRefresh only decides which debug message is printed; no re-enumeration happens
			// here.
			if(!bRefresh)
			{
				Util.PrintDebug("CBHIDDeviceChange, Not interested!!!");
				return;
			}
			Util.PrintDebug("CBHIDDeviceChange, Re-enum!!!");
		}

		/// <summary>
		/// Appends a HID Device with no endpoints to DiscoveredDevices. The removal first keeps
		/// only one Device per name, but it raises DeviceRemoved for a replaced entry whenever a
		/// handler is attached, even when bNotify is false.
		/// </summary>
		private void AddHIDDevice(string strHIDDevice, bool bNotify)
		{
			// Remove previous HIDDevice if any...
			RemoveHIDDevice(strHIDDevice);

			// HID Devices carry null DeviceEndpoints, which is why HandleRemoval,
			// GetMixerDeviceEndpoints and FindDeviceOfCurMixerDeviceEndpoint check for null.
			Device dev = new Device(null, null);
			dev.DeviceName = strHIDDevice;
			DiscoveredDevices.Add(dev);

			if(bNotify && DeviceEventHandler != null)
			{
				DeviceEvent deviceEvent = new DeviceEvent(dev, DeviceEventType.DeviceAdded, null);
				DeviceEventHandler(deviceEvent);
			}
		}
		/// <summary>
		/// Removes the first Device whose name matches exactly and reports it as DeviceRemoved. If
		/// no name matches, nothing happens.
		/// </summary>
		private void RemoveHIDDevice(string strHIDDevice)
		{
			Device devRemove = DiscoveredDevices.FirstOrDefault(device => device.DeviceName == strHIDDevice);
			if (devRemove != null)
			{
				DiscoveredDevices.Remove(devRemove);
				DeviceEvent deviceEvent = new DeviceEvent(devRemove, DeviceEventType.DeviceRemoved, null);
				if(DeviceEventHandler != null)
				{
					DeviceEventHandler(deviceEvent);
				}
			}
		}

		/// <summary>
		/// Sets each ref flag to whether HIDDevices holds the matching name. The comparison ignores
		/// case.
		/// </summary>
		private void HasKeyboardOrMouse(ref bool bHasKeyboard, ref bool bHasMouse,
		                                ref bool bHasKeyboardGer, ref bool bHasKeyboardNor)
		{
			// All flags are cleared first, so a null or empty HIDDevices reports that nothing is
			// present.
			bHasKeyboard = false; bHasKeyboardGer = false; bHasKeyboardNor = false; bHasMouse = false;
			if(this.HIDDevices == null || HIDDevices.Count() == 0)
				return;
			for(int i = 0; i < HIDDevices.Count(); i++)
			{
				string strCheckDev = HIDDevices[i];
				if(String.Equals("Vanguard", strCheckDev, StringComparison.OrdinalIgnoreCase))
				{
					bHasKeyboard = true;
				}
				if(String.Equals("VanguardGer", strCheckDev, StringComparison.OrdinalIgnoreCase))
				{
					bHasKeyboardGer = true;
				}
				if(String.Equals("VanguardNor", strCheckDev, StringComparison.OrdinalIgnoreCase))
				{
					bHasKeyboardNor = true;
				}
				if(String.Equals("Siege", strCheckDev, StringComparison.OrdinalIgnoreCase))
				{
					bHasMouse = true;
				}
			}
		}

		/// <summary>
		/// Stops HID change callbacks. It is safe to call more than once because the field is
		/// nulled.
		/// </summary>
		public void UninitializeHIDDevice()
		{
			if(hidMonCtrl != null)
			{
				Util.PrintDebug("UninitializeHIDDevice");
				hidMonCtrl.Uninitialize();
				hidMonCtrl = null;
			}
		}

		/// <summary>
		/// Supported-endpoint Devices plus the endpoint-less HID Devices.
		/// </summary>
		public List<Device> DiscoveredDevices { get; private set; }

        /// <summary>
        /// Active endpoints that reported IsSupported, each possibly replaced by its dual-endpoint
        /// patch.
        /// </summary>
        public List<DeviceEndpoint> DiscoveredDeviceEndpoints { get; private set; }

        public Device DemoDevice { get; private set; }

        /// <summary>
        /// Every active endpoint the factory could create, supported or not, keyed by
        /// DeviceEndpointId. It is the lookup used by GetActualDefaultEndpoint and the mixer
        /// helpers.
        /// </summary>
        public ConcurrentDictionary<string, DeviceEndpoint> MixerDiscoveredDeviceEndpoints { get; private set; }

        /// <summary>
        /// Scratch list filled during Refresh and copied into MixerDiscoveredDeviceEndpoints.
        /// </summary>
        private List<DeviceEndpoint> mixerDiscoveredDeviceEndpoints;

        /// <summary>
        /// Groups of EndpointsWithoutDriver, named from HWInfoToProductCodeName when added at
        /// runtime.
        /// </summary>
        public List<Device> DevicesWithoutDriver { get; private set; }

		/// <summary>
		/// Endpoints seen in the disabled state, or added by UpdateDisabledDeviceEndpoints after
		/// removal.
		/// </summary>
		public List<DeviceEndpoint> DisabledDeviceEndpoints { get; private set; }

		public List<Device> DevicesWDisabledEndpoints { get; private set; }

        /// <summary>
        /// Does nothing; setup happens in the constructor and in Refresh through Instance.
        /// </summary>
        public void Initialize() { }

		/// <summary>
		/// Skips this object, any discovered endpoint or device, and clients already registered.
		/// Those endpoints and devices get the forwards directly, so registering them would deliver
		/// each notification twice.
		/// </summary>
		public void RegisterMMNotificationClient(IMMNotificationClient mmNotificationClient)
		{
			if (this != mmNotificationClient && !DiscoveredDeviceEndpoints.Contains(mmNotificationClient) &&
			    !DiscoveredDevices.Contains(mmNotificationClient) && !mmNotificationClients.Contains(mmNotificationClient))
			{
				mmNotificationClients.Add(mmNotificationClient);
			}
		}

		public void UnregisterMMNotificationClient(IMMNotificationClient mmNotificationClient)
		{
			mmNotificationClients.Remove(mmNotificationClient);
		}

		/// <summary>
		/// Uses the multimedia role.
		/// </summary>
		public DeviceEndpoint GetDefaultEndpoint(EDataFlow flow)
		{
			return GetDefaultEndpoint(flow, ERole.eMultimedia);
		}

		/// <summary>
		/// Returns the system default endpoint for the flow and role if it is among the supported
		/// discovered endpoints. Otherwise it falls back, and returns null when no endpoint has
		/// that flow.
		/// </summary>
		public DeviceEndpoint GetDefaultEndpoint(EDataFlow flow, ERole role)
		{
			IMMDevice defaultMmDevice;
			int hresult = deviceEnumerator.GetDefaultAudioEndpoint(flow, role, out defaultMmDevice);
			if (MMDeviceUtils.IsSuccess(hresult))
			{
				string defaultMmDeviceId;
				// The id from GetId is matched against DeviceEndpointId. A default that is active
				// but unsupported is not in this list, so the fallback applies.
				if (MMDeviceUtils.IsSuccess(defaultMmDevice.GetId(out defaultMmDeviceId)))
				{
					DeviceEndpoint defaultDeviceEndpoint = DiscoveredDeviceEndpoints
						.FirstOrDefault(endpoint => endpoint.DeviceEndpointId.Equals(defaultMmDeviceId));
					if (defaultDeviceEndpoint != null)
					{
						return defaultDeviceEndpoint;
					}
				}
			}
			// Use first device as default for now
			return DiscoveredDeviceEndpoints.FirstOrDefault(ep => ep.DataFlow == flow);
		}

        /// <summary>
        /// Like GetDefaultEndpoint but searches the mixer dictionary, so unsupported endpoints can
        /// be returned. It has no fallback and returns null when the lookup fails.
        /// </summary>
        public DeviceEndpoint GetActualDefaultEndpoint(EDataFlow flow, ERole role)
        {
            Logger.Debug("GetActualDefaultEndpoint start");
            IMMDevice defaultMmDevice;
            int hresult = deviceEnumerator.GetDefaultAudioEndpoint(flow, role, out defaultMmDevice);
            if (MMDeviceUtils.IsSuccess(hresult))
            {
                string defaultMmDeviceId;
                if (MMDeviceUtils.IsSuccess(defaultMmDevice.GetId(out defaultMmDeviceId)))
                {
                    DeviceEndpoint defaultDeviceEndpoint = null;
                    MixerDiscoveredDeviceEndpoints.TryGetValue(defaultMmDeviceId, out defaultDeviceEndpoint);
                    if (defaultDeviceEndpoint != null)
                    {
                        return defaultDeviceEndpoint;
                    }
                }
            }

            Logger.Debug("GetActualDefaultEndpoint done");
            return null;
        }

        public DeviceEndpoint GetDefaultRenderEndpoint()
		{
			return GetDefaultEndpoint(EDataFlow.eRender);
		}

		public DeviceEndpoint GetDefaultCaptureEndpoint()
		{
			return GetDefaultEndpoint(EDataFlow.eCapture);
		}

		/// <summary>
		/// Enumerates active endpoints of every flow. Supported ones are patched and added to
		/// deviceEndpoints. Ones with a mapped hardware info also go to EndpointsWithoutDriver.
		/// Every endpoint the factory creates is added to mixerDeviceEndpoints. Enumeration
		/// failures log and leave the lists as they were.
		/// </summary>
		private void CreateDeviceEndPoints(List<DeviceEndpoint> deviceEndpoints, IMMDeviceEnumerator deviceEnumerator, List<DeviceEndpoint> mixerDeviceEndpoints)
		{
			IMMDeviceCollection mmDeviceCollection;
			int hresult = deviceEnumerator.EnumAudioEndpoints(EDataFlow.eAll, DEVICE_STATE.DEVICE_STATE_ACTIVE, out mmDeviceCollection);
			if (!MMDeviceUtils.IsSuccess(hresult))
			{
				Logger.Error(string.Format("Not able to enumerate endpoints, hresult is {0}", hresult));
				return;
			}
			uint deviceCount;
			// hresult is reassigned inside the condition so the error log shows the GetCount
			// result, not the enumeration result.
			if (!MMDeviceUtils.IsSuccess(hresult = mmDeviceCollection.GetCount(out deviceCount)))
			{
				Logger.Error(string.Format("Not able to get number of endpoints, hresult is {0}", hresult));
				return;
			}
			for (uint index = 0; index < deviceCount; index++)
			{
				IMMDevice mmDevice;
				// A single unreadable item is logged and skipped; the loop goes on with the next
				// index.
				if (!MMDeviceUtils.IsSuccess(hresult = mmDeviceCollection.Item(index, out mmDevice)))
				{
					Logger.Error(string.Format("Not able to get device {0}, hresult is {1}", index, hresult));
					continue;
				}
				var deviceEndpoint = DeviceEndpointFactory.CreateDeviceEndPoint(mmDevice);
				if (deviceEndpoint == null)
					continue;
				if (deviceEndpoint.IsSupported)
				{
					// The patched endpoint replaces the local, so the mixer list below also
					// receives the patched object.
					deviceEndpoint = DualEndpoint.PatchIfDualEndpoint(deviceEnumerator, DeviceEndpointFactory, deviceEndpoint);
					deviceEndpoints.Add(deviceEndpoint);
					Logger.Info(string.Format("Added device end point: {0}", deviceEndpoint));
				}
				// This test runs for unsupported endpoints too, which is how endpoints without
				// their driver are still collected.
				if (SupportedModels.HWInfoToProductCodeName.ContainsKey(deviceEndpoint.HardwareInfo.Info))
				{
					EndpointsWithoutDriver.Add(deviceEndpoint);
				}
				mixerDeviceEndpoints.Add(deviceEndpoint);
			}
		}

		/// <summary>
		/// Same enumeration as CreateDeviceEndPoints but for disabled endpoints, with no support
		/// filter, no dual patch and no mixer list.
		/// </summary>
		private void CreateDisabledDeviceEndPoints(List<DeviceEndpoint> deviceEndpoints, IMMDeviceEnumerator deviceEnumerator)
		{
			IMMDeviceCollection mmDeviceCollection;
			int hresult = deviceEnumerator.EnumAudioEndpoints(EDataFlow.eAll, DEVICE_STATE.DEVICE_STATE_DISABLED, out mmDeviceCollection);
			if (!MMDeviceUtils.IsSuccess(hresult))
			{
				Logger.Error(string.Format("Not able to enumerate endpoints, hresult is {0}", hresult));
				return;
			}

			uint deviceCount;
			if (!MMDeviceUtils.IsSuccess(hresult = mmDeviceCollection.GetCount(out deviceCount)))
			{
				Logger.Error(string.Format("Not able to get number of endpoints, hresult is {0}", hresult));
				return;
			}

			for (uint index = 0; index < deviceCount; index++)
			{
				IMMDevice mmDevice;
				if (!MMDeviceUtils.IsSuccess(hresult = mmDeviceCollection.Item(index, out mmDevice)))
				{
                    Logger.Error(string.Format("Not able to get device {0}, hresult is {1}", index, hresult));
                    continue;
				}
                var deviceEndpoint = DeviceEndpointFactory.CreateDeviceEndPoint(mmDevice);
				if (deviceEndpoint != null)
				{
					deviceEndpoints.Add(deviceEndpoint);
				}
			}
		}

	    /// <summary>
	    /// Routes a state change to either an addition or a removal. For example, an active state
	    /// with a 2000 ms delay raises DeviceDiscovered with a null device now, then calls
	    /// HandleAdding when the timer fires. A delay of 0 queues HandleAdding at once. Any
	    /// non-active state cancels a pending arrival and queues HandleRemoval.
	    /// </summary>
	    public void HandleOnDeviceStateChanged(string deviceId, uint newState)
        {
            Logger.Info(string.Format("OnDeviceStateChanged: {0}, {1}", deviceId, newState));
            if (!string.IsNullOrEmpty(deviceId))
            {
                if (newState == DEVICE_STATE.DEVICE_STATE_ACTIVE)
                {
	                // Queries the device's hardware info synchronously, on the notifying thread,
	                // to pick the delay.
	                uint delay = DelayHandleArrival(deviceId);
                    if (delay > 0)
                    {
                        if(DeviceEventHandler != null)
                        {
                            // The null device tells listeners an arrival is pending before the
                            // endpoint is ready to be added.
                            DeviceEvent deviceEvent = new DeviceEvent(null, DeviceEventType.DeviceDiscovered, null);
                            DeviceEventHandler(deviceEvent);
                        }
                       
                        StartDeviceArrivalTimer(deviceId, delay);
                    }
                    else
                    {
                        DeviceContext.Instance.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                         new deviceChangedCallbackFunction(HandleAdding), deviceId);
                    }

                }
                else
                {
                    // Cancelling first means an endpoint unplugged during its delay is not added
                    // after it is gone.
                    RemovePendingDevice(deviceId);
                    DeviceContext.Instance.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                     new deviceChangedCallbackFunction(HandleRemoval), deviceId);
                }
            }

            // These forwards are queued on the dispatcher ahead of the handlers queued above, and
            // run even when deviceId is null or empty.
            DeviceContext.Instance.Dispatcher.BeginInvoke(new Action(() =>
            {
                DiscoveredDeviceEndpoints.ForEach(endpoint => endpoint.OnDeviceStateChanged(deviceId, newState));
                DiscoveredDevices.ForEach(device => device.OnDeviceStateChanged(deviceId, newState));
                mmNotificationClients.ForEach(client => client.OnDeviceStateChanged(deviceId, newState));
            }), DispatcherPriority.Send);
        }

		/// <summary>
		/// Core Audio entry point; all the work is in HandleOnDeviceStateChanged.
		/// </summary>
		public void OnDeviceStateChanged(string deviceId, uint newState)
        {
            HandleOnDeviceStateChanged(deviceId, newState);
        }

		/// <summary>
		/// Does nothing; arrivals are handled through OnDeviceStateChanged with the active state.
		/// </summary>
		public void OnDeviceAdded(string deviceId)
		{
		}

        /// <summary>
        /// Creates at most one one-shot timer per endpoint id and starts it. A second arrival for
        /// an id that already has a pending timer reuses that entry instead of creating another
        /// timer.
        /// </summary>
        void StartDeviceArrivalTimer(string deviceId, uint delay)
        {
            Logger.Debug("StartDeviceArrivalTimer Start");
            if (!DeviceTimerDict.ContainsKey(deviceId))
			{
                Logger.Debug("Create new timer Start");
				TimerDeviceIdPair tcTimerdeviceId = new TimerDeviceIdPair();
				// The interval is in milliseconds. With AutoReset false the timer fires once.
				tcTimerdeviceId.timer = new System.Timers.Timer(delay);
				// The lambda captures deviceId so the tick knows which endpoint to add.
				tcTimerdeviceId.timer.Elapsed += (sender, e) => DeviceTimer_Tick(sender, e, deviceId);
				tcTimerdeviceId.timer.AutoReset = false;
				tcTimerdeviceId.deviceId = deviceId;
				DeviceTimerDict[deviceId] = tcTimerdeviceId;
                Logger.Debug("Create new timer End");
			}
			TimerDeviceIdPair tcTimerDeviceId = DeviceTimerDict[deviceId];
			tcTimerDeviceId.timer?.Start();
            Logger.Debug("StartDeviceArrivalTimer End");
		}

        /// <summary>
        /// Elapsed runs on a thread-pool thread, so the addition is queued onto the dispatcher.
        /// TryRemove lets only the first of the tick and RemovePendingDevice act on an entry, so a
        /// cancelled arrival does nothing here.
        /// </summary>
        void DeviceTimer_Tick(object sender, ElapsedEventArgs e, string deviceId)
        {
            Logger.Debug("DeviceTimer_Tick: " + deviceId);
			if (DeviceTimerDict.TryRemove(deviceId, out TimerDeviceIdPair tcTimerdeviceId))
			{
                Logger.Debug("Try remove true: " + deviceId);
				if (tcTimerdeviceId.timer != null)
				{
                    Logger.Debug("StopTimer: " + deviceId);
					tcTimerdeviceId.timer.Stop();
                    tcTimerdeviceId.timer.Dispose();
                    tcTimerdeviceId.timer = null;
				}
                Logger.Debug("Device Timer Execute HandleAdding: " + deviceId);
                DeviceContext.Instance.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                 new deviceChangedCallbackFunction(HandleAdding), deviceId);
			}
        }

        /// <summary>
        /// Stops, disposes and forgets the pending timer for this id, if any. Without one, nothing
        /// happens.
        /// </summary>
        void RemovePendingDevice(string deviceId)
        {
            Logger.Debug("RemovePendingDevice: " + deviceId);
			if (DeviceTimerDict.TryRemove(deviceId, out TimerDeviceIdPair tcTimerdeviceId))
			{
                Logger.Debug("Try remove true: " + deviceId);
				if (tcTimerdeviceId.timer != null)
				{
                    Logger.Debug("StopTimer: " + deviceId);
					tcTimerdeviceId.timer.Stop();
                    tcTimerdeviceId.timer.Dispose();
                    tcTimerdeviceId.timer = null;
				}
			}
        }

		/// <summary>
		/// Maps the endpoint's hardware info to a product code name and then to a delay in
		/// milliseconds. Three code names get 2000, four get 1000, and one is set to 0 explicitly.
		/// Unknown names, unmapped hardware info, failed queries and a missing property all give 0.
		/// </summary>
		uint DelayHandleArrival(string deviceId)
        {
			Logger.Debug("DelayHandleArrival Start " + deviceId);

			uint timerDelay = 0;

			IMMDevice mmDevice;
			int hresult;
			if (MMDeviceUtils.IsSuccess(hresult = deviceEnumerator.GetDevice(deviceId, out mmDevice)))
			{
				IPropertyStore propertyStore;
				// Opens the store with mode 0, which is STGM_READ.
				if (MMDeviceUtils.IsSuccess(hresult = mmDevice.OpenPropertyStore(0, out propertyStore)))
				{
					try
					{
						IDeviceEndpointHardwareInfoParser hwInfoParser = new DeviceEndpointHardwareInfoParser();
						String rawHardwareInfo = (string)PropStoreHelper.GetPropertyValue(propertyStore, PropStoreHelper.HardwareInfoPropKey);
						DeviceEndpointHardwareInfo hardwareInfo = hwInfoParser.Parse(rawHardwareInfo);

						// A null parse result skips the mapping and keeps the delay at 0.
						if (hardwareInfo != null)
						{
							string productCodeName = "";
							if (SupportedModels.HWInfoToProductCodeName.ContainsKey(hardwareInfo.Info))
							{
								productCodeName = SupportedModels.HWInfoToProductCodeName[hardwareInfo.Info];
							}
                            if (productCodeName == "Kratos2" || productCodeName == "Katana" || productCodeName == "SXFiAmp")
							{
								timerDelay = 2000;
							}
							else if (productCodeName == "G6")
							{
								timerDelay = 0;
							}
							else if (productCodeName == "X3" || productCodeName == "G3"
							                                 || productCodeName == "G4" || productCodeName == "X4")
							{
								timerDelay = 1000;
							}
						}
					}
					catch (PropertyNotFoundException ex)
					{
                        Logger.Debug(String.Format("Not able to get hardware info, exception is {0}", ex));
                    }
					// The store is released after the try/catch, so it is released on success and
					// after a caught PropertyNotFoundException.
					MMDeviceUtils.ReleaseComObject(propertyStore);
				}
			}

			Logger.Debug("DelayHandleArrival End timerDelay? " + timerDelay);

			return timerDelay;
        }

		/// <summary>
		/// Runs on the dispatcher under deviceLock. It adds a supported endpoint to its existing
		/// Device or to a new one. An unsupported endpoint goes only into the mixer dictionary. In
		/// either case a hardware-info match also records the endpoint as without-driver.
		/// </summary>
		private void HandleAdding(string deviceId)
        {
            Logger.Info("HandleAdding " + deviceId);

            try
			{
				// The finally block releases the semaphore on every path, including the early
				// duplicate return.
				deviceLock.Wait(DEVICE_LOCK_TIMEOUT);
                Logger.Info("HandleAdding Enter");

                // An id already in the supported list means this arrival was already handled, for
                // example by Refresh.
                var duplicatedDeviceEndpoint = DiscoveredDeviceEndpoints.FirstOrDefault(endpoint => endpoint.DeviceEndpointId.Equals(deviceId));
                if (duplicatedDeviceEndpoint != null)
                    return;
                // An endpoint coming back to active is no longer kept as disabled.
                RemoveFromDisabledDeviceEndpoints(deviceId);

				bool isMixerDeviceEndpointAdded = false;
                IMMDevice addedMmDevice;
                int hresult;
                if (!MMDeviceUtils.IsSuccess(hresult = deviceEnumerator.GetDevice(deviceId, out addedMmDevice)))
                {
                    Logger.Debug("OnDeviceAdded: " + deviceId + ", not able to query the MMDevice");
                }
                else
                {
                    var addedDeviceEndpoint = DeviceEndpointFactory.CreateDeviceEndPoint(addedMmDevice);
                    if (addedDeviceEndpoint == null)
                    {
                        Logger.Debug("OnDeviceAdded: " + deviceId + ", not able to create the DeviceEndpoint");
                    }
                    else if (!addedDeviceEndpoint.IsSupported)
                    {
                        MixerDiscoveredDeviceEndpoints[addedDeviceEndpoint.DeviceEndpointId] = addedDeviceEndpoint;
                        Device device = FindDeviceOfCurMixerDeviceEndpoint(addedDeviceEndpoint);
                        if (device != null && DeviceEventHandler != null)
					    {
                            DeviceEvent deviceEvent = new DeviceEvent(device, DeviceEventType.DeviceMixerEndpointAdded, null);
                            DeviceEventHandler(deviceEvent);
					    }

                        Logger.Debug("OnDeviceAdded: " + deviceId + ", is not supported " + addedDeviceEndpoint.DeviceEndpointFriendlyName);
                    }
                    else
                    {
				        Logger.Info(string.Format("new device end point detected: {0}", addedDeviceEndpoint));
				        addedDeviceEndpoint = DualEndpoint.PatchIfDualEndpoint(deviceEnumerator, DeviceEndpointFactory, addedDeviceEndpoint);
                        DiscoveredDeviceEndpoints.Add(addedDeviceEndpoint);
                        MixerDiscoveredDeviceEndpoints[addedDeviceEndpoint.DeviceEndpointId] = addedDeviceEndpoint;
				        // A null result means no existing Device matches this endpoint, so the
				        // branch below creates one.
				        var addedDevice = DeviceEndpointGrouper.Find(DiscoveredDevices, addedDeviceEndpoint);
				        // New device found
				        if (addedDevice == null)
				        {
					        addedDevice = new Device(new List<DeviceEndpoint>() { addedDeviceEndpoint },
					                                 DeviceEndpointGrouper);
					        DiscoveredDevices.Add(addedDevice);
					        // The name is generated only after the Device is built, and
					        // IsHeadphoneOnly reads that name on the next line.
					        addedDevice.DeviceName = new ProductCodeNameAPOGenerator().GenerateName(addedDevice);
					        Logger.Info("new Device: " + addedDevice.DeviceName);

                            addedDeviceEndpoint.IsHeadphoneOnly = SupportedModels.IsHeadphoneOnlyProduct(addedDevice.DeviceName);

					        Logger.Info(string.Format("Start to enrich addedDeviceEndPoint"));
                            DeviceEndpointFeatureEnricher.Instance.Enrich(DeviceEndpointFactory.CreateFeatureEnrichTarget(addedDeviceEndpoint));
                            Logger.Info(string.Format("addedDeviceEndPoint has been enriched"));
					        if(DeviceEventHandler != null)
					        {
                                DeviceEvent deviceEvent = new DeviceEvent(addedDevice, DeviceEventType.DeviceAdded, null);
						        DeviceEventHandler(deviceEvent);
					        }
                            Logger.Info(string.Format("DeviceAdded event has been fired"));
					        // Marks that DeviceAdded fired, so the same arrival does not also
					        // raise InvalidDriverDeviceAdded below. Endpoints joining an existing
					        // Device leave it false.
					        isMixerDeviceEndpointAdded = true;
				        }
				        // Existing device
				        else
				        {
					        Logger.Info("existing Device: " + addedDevice.DeviceName);

					        addedDeviceEndpoint.IsHeadphoneOnly = SupportedModels.IsHeadphoneOnlyProduct(addedDevice.DeviceName);
                            DeviceEndpointFeatureEnricher.Instance.Enrich(DeviceEndpointFactory.CreateFeatureEnrichTarget(addedDeviceEndpoint));
					        addedDevice.OnDeviceEndpointAdded(addedDeviceEndpoint);
				        }
                    }
				    // The Contains check keeps an endpoint that Refresh already recorded from
				    // being added twice.
				    if (addedDeviceEndpoint != null && SupportedModels.HWInfoToProductCodeName.ContainsKey(addedDeviceEndpoint.HardwareInfo.Info)
				        && !EndpointsWithoutDriver.Contains(addedDeviceEndpoint))
				    {
					    EndpointsWithoutDriver.Add(addedDeviceEndpoint);
					    // A hardware-info group that already exists just gains the endpoint in
					    // EndpointsWithoutDriver; only a new group gets a Device and an event.
					    var addInvalidDriverDevice = EndpointHardwareInfoGrouper.Find(DevicesWithoutDriver, addedDeviceEndpoint);
					    if (addInvalidDriverDevice == null)
					    {
						    var newInvalidDriverDevice = new Device(new List<DeviceEndpoint>() { addedDeviceEndpoint },EndpointHardwareInfoGrouper);
						    DevicesWithoutDriver.Add(newInvalidDriverDevice);
						    newInvalidDriverDevice.DeviceName = SupportedModels.HWInfoToProductCodeName[addedDeviceEndpoint.HardwareInfo.Info];

						    if(!isMixerDeviceEndpointAdded)
						    {
							    if(DeviceEventHandler != null)
							    {
                                    DeviceEvent DeviceEvent = new DeviceEvent(newInvalidDriverDevice, DeviceEventType.InvalidDriverDeviceAdded, null);
								    DeviceEventHandler(DeviceEvent);
							    }
						    }
					    }
				    }
                }

                Logger.Debug("HandleAdding End " + deviceId);
            }
			finally
			{
				deviceLock.Release();
                Logger.Info("HandleAdding Exit");
            }
        }

		/// <summary>
		/// Runs on the dispatcher under deviceLock and undoes HandleAdding for either a supported
		/// endpoint or a mixer-only endpoint. Afterwards it also clears the endpoint from the
		/// without-driver state and disposes the removed objects.
		/// </summary>
		private void HandleRemoval(string deviceId)
        {
            Logger.Info("HandleRemoval " + deviceId);

            try
			{
				deviceLock.Wait(DEVICE_LOCK_TIMEOUT);
                Logger.Info("HandleRemoval Enter");

				Logger.Debug("Remove device from list");
				// Both collections are searched because an unsupported endpoint lives only in the
				// mixer dictionary.
				var removedDeviceEndpoint = DiscoveredDeviceEndpoints.FirstOrDefault(endpoint => endpoint.DeviceEndpointId.Equals(deviceId));
				MixerDiscoveredDeviceEndpoints.TryGetValue(deviceId, out var removedMixerDeviceEndpoint);
				Logger.Debug(string.Format("removedDeviceEndpoint [{0}] removedMixerDeviceEndpoint [{1}]", removedDeviceEndpoint, removedMixerDeviceEndpoint));
				if (removedDeviceEndpoint == null && removedMixerDeviceEndpoint == null)
				{
					return;
				}

				// Passed to RemoveInvalidDriverDevice so a Device that already got DeviceRemoved
				// does not also get InvalidDriverDeviceRemoved.
				bool isDeviceRemovedEventFired = false;
				if (removedDeviceEndpoint != null)
				{
					DiscoveredDeviceEndpoints.Remove(removedDeviceEndpoint);
                    MixerDiscoveredDeviceEndpoints.TryRemove(removedMixerDeviceEndpoint.DeviceEndpointId, out removedMixerDeviceEndpoint);
                    // Re-queries the endpoint so it can be listed as disabled after leaving the
                    // active state.
                    UpdateDisabledDeviceEndpoints(removedDeviceEndpoint);
					Logger.Debug("Remove device by OnDeviceEndpointRemoved");
					// Iterates a copy so DiscoveredDevices can change during the per-device calls.
					foreach (Device discoveredDevice in DiscoveredDevices.ToList())
					{
						discoveredDevice.OnDeviceEndpointRemoved(removedDeviceEndpoint);
					}
					Logger.Debug("Remove device done");

					// Walks backwards so RemoveAt does not shift unvisited items; endpoint-less
					// HID Devices are skipped.
					for (int i = DiscoveredDevices.Count - 1; i >= 0; i--)
					{
						Device discoveredDevice = DiscoveredDevices[i];
						if (discoveredDevice.DeviceEndpoints == null)
						{
							continue;
						}

						Logger.Info(string.Format("end point count: {0}", discoveredDevice.DeviceEndpoints.Count));
						// A Device left with no endpoints is removed and reported, with a DeviceId
						// built from the endpoint that emptied it.
						if (discoveredDevice.DeviceEndpoints.Count == 0)
						{
							DiscoveredDevices.RemoveAt(i);
							DeviceId deviceIdInfo = new DeviceId(removedDeviceEndpoint);
							if (DeviceEventHandler != null)
							{
								var deviceEvent = new DeviceEvent(discoveredDevice, DeviceEventType.DeviceRemoved, deviceIdInfo);
								DeviceEventHandler(deviceEvent);
							}
							isDeviceRemovedEventFired = true;
						}
					}
				}
				else if(removedMixerDeviceEndpoint != null)
				{
                    MixerDiscoveredDeviceEndpoints.TryRemove(removedMixerDeviceEndpoint.DeviceEndpointId, out removedMixerDeviceEndpoint);
                    UpdateDisabledDeviceEndpoints(removedMixerDeviceEndpoint);
					Device device = FindDeviceOfCurMixerDeviceEndpoint(removedMixerDeviceEndpoint);
					if (device != null && DeviceEventHandler != null)
					{
						DeviceEvent deviceEvent = new DeviceEvent(device, DeviceEventType.DeviceMixerEndpointRemoved, null);
						DeviceEventHandler(deviceEvent);
					}
				}
				RemoveInvalidDriverDevice(deviceId, isDeviceRemovedEventFired);

                // Dispose failures are logged as warnings so the semaphore release and exit
                // logging still run.
                try
                {
                    removedDeviceEndpoint?.Dispose();
                    removedMixerDeviceEndpoint?.Dispose();
                }
                catch (Exception ex)
                {
                    Logger.Warn(string.Format("Exception occurred when releasing MMDevice, exception is {0}", ex));
                }

                Logger.Debug("HandleRemoval End " + deviceId);
            }
			finally
			{
				deviceLock.Release();
                Logger.Info("HandleRemoval Exit");
            }
        }

		/// <summary>
		/// Drops the endpoint from EndpointsWithoutDriver and from each without-driver Device that
		/// holds it, then removes and reports Devices left empty. Any exception is logged and
		/// swallowed.
		/// </summary>
		private void RemoveInvalidDriverDevice(string deviceId, bool isDeviceRemovedEventFired)
		{
			try
			{
				DeviceEndpoint removedDeviceEndpoint =
					EndpointsWithoutDriver.FirstOrDefault(p => p.DeviceEndpointId.Equals(deviceId));
				if (removedDeviceEndpoint == null)
				{
					return;
				}

				EndpointsWithoutDriver.Remove(removedDeviceEndpoint);
				// Iterates a copy while removing from each Device's own endpoint list.
				foreach (Device device in DevicesWithoutDriver.ToList())
				{
					if (device.DeviceEndpoints != null && device.DeviceEndpoints.Contains(removedDeviceEndpoint))
					{
						device.DeviceEndpoints.Remove(removedDeviceEndpoint);
					}
				}

				for (int i = DevicesWithoutDriver.Count - 1; i >= 0; i--)
				{
					Device device = DevicesWithoutDriver[i];
					if (device.DeviceEndpoints == null)
					{
						continue;
					}

					Logger.Info(string.Format("end point count: {0}", device.DeviceEndpoints.Count));
					if (device.DeviceEndpoints.Count == 0)
					{
						DevicesWithoutDriver.RemoveAt(i);
						DeviceId deviceIdInfo = new DeviceId(removedDeviceEndpoint);
						// Skips the event when HandleRemoval already reported DeviceRemoved for
						// this removal.
						if (!isDeviceRemovedEventFired)
						{
							if (DeviceEventHandler != null)
							{
								var deviceEvent = new DeviceEvent(device, DeviceEventType.InvalidDriverDeviceRemoved, deviceIdInfo);
								DeviceEventHandler(deviceEvent);
							}
						}
					}
				}

				try
				{
					removedDeviceEndpoint?.Dispose();
				}
				catch (Exception ex)
				{
					Logger.Warn(string.Format("Exception occurred when releasing MMDevice, exception is {0}", ex));
				}

			}
			catch (Exception ex)
			{
				Logger.Info(string.Format("RemoveInvalidDriverDevice error: {0}", ex));
			}
		}

        /// <summary>
        /// Does nothing; removals are handled through OnDeviceStateChanged with a non-active state.
        /// </summary>
        public void OnDeviceRemoved(string deviceId)
		{
		}

		/// <summary>
		/// Forwards default-device changes to every mixer endpoint, then to every discovered
		/// Device, on the dispatcher.
		/// </summary>
		public void OnDefaultDeviceChanged(EDataFlow dataFlow, ERole deviceRole, string defaultDeviceId)
		{
			Logger.Debug(string.Format("OnDefaultDeviceChanged: {0}, {1}, {2}", dataFlow, deviceRole, defaultDeviceId));

            // Forwarding is queued on the dispatcher, so mixer endpoints and devices see the change
            // after this method returns.
            DeviceContext.Instance.Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (KeyValuePair<string, DeviceEndpoint> mixerDeviceEndpoint in MixerDiscoveredDeviceEndpoints)
                {
                    mixerDeviceEndpoint.Value.OnDefaultDeviceChanged(dataFlow, deviceRole, defaultDeviceId);
                }
                DiscoveredDevices.ForEach(device => device.OnDefaultDeviceChanged(dataFlow, deviceRole, defaultDeviceId));
            }), DispatcherPriority.Normal);

			Logger.Debug("OnDefaultDeviceChanged done.");
		}

		/// <summary>
		/// Queued at normal priority. The matching supported endpoint and every registered client
		/// see every property change, but only device format changes fan out to all mixer
		/// endpoints, each receiving the source deviceId.
		/// </summary>
		public void OnPropertyValueChanged(string deviceId, PROPERTYKEY propertykey)
		{
			DeviceContext.Instance.Dispatcher.BeginInvoke(new Action(() =>
				{
                    var endpoint = DiscoveredDeviceEndpoints.FirstOrDefault(item => item.DeviceEndpointId.Equals(deviceId));
                    endpoint?.OnPropertyValueChanged(deviceId, propertykey);

                    mmNotificationClients.ForEach(client => client.OnPropertyValueChanged(deviceId, propertykey));
                    if (Equals(propertykey, PropStoreHelper.DeviceFormatPropKey))
                    {
                        foreach (var e in MixerDiscoveredDeviceEndpoints)
                        {
                            e.Value.OnPropertyValueChanged(deviceId, propertykey);
                        }
                    }
                }));
		}

        /// <summary>
        /// For each distinct hardware info among the device's endpoints, collects every mixer
        /// endpoint with the same info. For three specific device names, it also collects those
        /// whose info equals the group's info with one fixed substring replaced. A null device, or
        /// a device with no endpoints, gives an empty list.
        /// </summary>
        public List<DeviceEndpoint> GetMixerDeviceEndpoints(Device device)
        {
            var mixerDevices = new List<DeviceEndpoint>();
            if (device != null && device.DeviceEndpoints != null)
            {
                var devices = device.DeviceEndpoints?.GroupBy(d => d.HardwareInfo.Info).Select(grp => grp.ToList()).ToList();
                if (devices != null)
                {
                    for (var i = 0; i < devices.Count; i++)
                    {
                        // Each group holds endpoints that share one hardware info string, so its
                        // first element stands for the whole group.
                        var hwinfo = devices[i][0].HardwareInfo.Info;
                        foreach (var de in MixerDiscoveredDeviceEndpoints)
                        {
                            if (de.Value.HardwareInfo.Info == hwinfo)
                            {
                                mixerDevices.Add(de.Value);
                            }

                            if (device.DeviceName == "AE9")
                            {
                                // When the substring is absent, the replaced string equals the
                                // original and the extra match is skipped, so an endpoint is not
                                // added twice for that reason.
                                var hwinfo_modified = hwinfo.Replace("11020071", "11020072");
                                if (hwinfo_modified != hwinfo && de.Value.HardwareInfo.Info == hwinfo_modified)
                                {
                                    mixerDevices.Add(de.Value);
                                }
                            }
                            if (device.DeviceName == "AE9PE")
                            {
                                var hwinfo_modified = hwinfo.Replace("11020073", "11020074");
                                if (hwinfo_modified != hwinfo && de.Value.HardwareInfo.Info == hwinfo_modified)
                                {
                                    mixerDevices.Add(de.Value);
                                }
                            }

                            if (device.DeviceName == "ZxR")
                            {
                                var hwinfo_modified = hwinfo.Replace("11020033", "1102003F");
                                if (hwinfo_modified != hwinfo && de.Value.HardwareInfo.Info == hwinfo_modified)
                                {
                                    mixerDevices.Add(de.Value);
                                }
                            }
                        }
                    }
                }
            }
            return mixerDevices;
        }

        /// <summary>
        /// Returns the first discovered Device that has an endpoint whose hardware info equals the
        /// given endpoint's info, directly or after the same name-specific substring replacement
        /// used by GetMixerDeviceEndpoints. It returns null when none matches.
        /// </summary>
        private Device FindDeviceOfCurMixerDeviceEndpoint(DeviceEndpoint Endpoint)
        {
            Device MixerDevice = null;
            foreach (var d in DiscoveredDevices.ToList())
            {
                var devices = d.DeviceEndpoints?.GroupBy(te => te.HardwareInfo.Info).Select(grp => grp.ToList()).ToList();
                if (devices != null)
                {
                    for (var i = 0; i < devices.Count; i++)
                    {
                        var hwinfo = devices[i][0].HardwareInfo.Info;
                        if (hwinfo == Endpoint.HardwareInfo.Info)
                        {
                            MixerDevice = d;
                            break;
                        }

                        if (d.DeviceName == "AE9")
                        {
                            var hwinfo_modified = hwinfo.Replace("11020071", "11020072");
                            if (hwinfo_modified == Endpoint.HardwareInfo.Info)
                            {
                                MixerDevice = d;
                                break;
                            }
                        }
                        if (d.DeviceName == "AE9PE")
                        {
                            var hwinfo_modified = hwinfo.Replace("11020073", "11020074");
                            if (hwinfo_modified == Endpoint.HardwareInfo.Info)
                            {
                                MixerDevice = d;
                                break;
                            }
                        }

                        if (d.DeviceName == "ZxR")
                        {
                            var hwinfo_modified = hwinfo.Replace("11020033", "1102003F");
                            if (hwinfo_modified == Endpoint.HardwareInfo.Info)
                            {
                                MixerDevice = d;
                                break;
                            }
                        }
                    }
                    // The inner break only leaves the group loop; this one stops the device scan
                    // at the first match.
                    if (MixerDevice != null) break;
                }
            }
            return MixerDevice;
        }

		/// <summary>
		/// If the endpoint is not already listed as disabled, re-creates it from a fresh GetDevice
		/// and adds it, then rebuilds DevicesWDisabledEndpoints. Failed lookups leave both
		/// unchanged.
		/// </summary>
		private void UpdateDisabledDeviceEndpoints(DeviceEndpoint deviceEndpoint)
		{
			if (DisabledDeviceEndpoints.Find(ep => ep.DeviceEndpointId == deviceEndpoint.DeviceEndpointId) == null)
			{
				IMMDevice mmDevice;
				if (!MMDeviceUtils.IsSuccess(deviceEnumerator.GetDevice(deviceEndpoint.DeviceEndpointId, out mmDevice)))
				{
					return;
				}
				var disabledEndpoint = DeviceEndpointFactory.CreateDeviceEndPoint(mmDevice);
				if (disabledEndpoint == null)
				{
					return;
				}
				DisabledDeviceEndpoints.Add(disabledEndpoint);
				DevicesWDisabledEndpoints = EndpointHardwareInfoGrouper.GroupDisabledEndpoints(DisabledDeviceEndpoints);
			}
		}

		/// <summary>
		/// Removes, regroups and disposes the disabled entry for this id. A missing entry or a null
		/// list does nothing.
		/// </summary>
		private void RemoveFromDisabledDeviceEndpoints(string deviceId)
		{
			var disabledEndpoint = DisabledDeviceEndpoints?.Find(ep => ep.DeviceEndpointId == deviceId);
			if (disabledEndpoint == null)
			{
				return;
			}
			DisabledDeviceEndpoints.Remove(disabledEndpoint);
			// The grouping is rebuilt before disposal so it never refers to the disposed endpoint.
			DevicesWDisabledEndpoints = EndpointHardwareInfoGrouper.GroupDisabledEndpoints(DisabledDeviceEndpoints);
			try
			{
				disabledEndpoint.Dispose();
			}
			catch (Exception ex)
			{
				Logger.Warn(string.Format("Exception occurred when releasing MMDevice, exception is {0}", ex));
			}
		}

	}
}
