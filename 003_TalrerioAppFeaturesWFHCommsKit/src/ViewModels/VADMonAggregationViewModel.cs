/*
 * Combines voice-activity detection across device endpoints into one microphone state for the UI.
 * StartVADMonitoringAsync and UpdateVADMonitoringAsync fill a dictionary keyed by endpoint id with
 * endpoints whose VoiceActivityDetectionV2 feature reports NotSupported. For each one they open a
 * CTVADMon slave and record its VAD status and its mute state, read from the mixer feature. Mute
 * toggles and CTVADMon status events then update those entries, and each change recomputes
 * VADMonState through UpdateVADMonState. A WMI registry watcher, started by Initialize, re-reads
 * the VADV2 flag on change and then stops or restarts monitoring using the device list stored by
 * the last start or update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Management;
using Talrerio.App.UI.Framework.Services;
using Talrerio.App.UI.Framework.Enums;
using Talrerio.App.Features.WFHCommsKit.Library;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using GalaSoft.MvvmLight;
using log4net;

namespace Talrerio.App.Features.WFHCommsKit.ViewModels
{
    public class VADMonAggregationViewModel : ViewModelBase, IVADMonAggregation
    {
        /// <summary>
        /// Registry value name used in two places: GetVADState reads it, and the WMI queries filter
        /// change events on it.
        /// </summary>
        private const string VADV2KEY = "VADV2_Enable";
        internal IRegistryUtil registryUtil = new RegistryUtil();

        private readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Initial and maximum count of 1, so only one caller at a time changes the dictionary; it
        /// stays held across the awaited IsEnabledAsync calls.
        /// </summary>
        private SemaphoreSlim mutex = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Keyed by DeviceEndpointId; each entry keeps the last VAD status, the mute flag and the
        /// mixer feature, so the mute handler can be detached when the entry is dropped.
        /// </summary>
        private Dictionary<string, VADMonInfo> VADMonInfoList = new Dictionary<string, VADMonInfo>();
        
        private EVADMicMode _VADMonState;
        public EVADMicMode VADMonState
        {
            get => _VADMonState;
            set
            {
                if (_VADMonState != value)
                {
                    _VADMonState = value;
                    RaisePropertyChanged(() => VADMonState);
                }
            }
        }

        /// <summary>
        /// Last device list passed to start or update; RegistryKeyValueChange reuses it to restart
        /// monitoring, and it is null until the first such call.
        /// </summary>
        private List<IDevice> devices;

        public VADMonAggregationViewModel()
        {
        }

        /// <summary>
        /// Assigned by SubscribeRegistryKeyValueChange; stays null if Initialize was never called.
        /// </summary>
        private ManagementEventWatcher watcher;
        /// <summary>
        /// Only detaches and disposes the registry watcher; monitored endpoints, mute handlers and
        /// the CTVADMon subscription are left as they are.
        /// </summary>
        public override void Cleanup()
        {
            if (watcher != null)
            {
                watcher.EventArrived -= RegistryKeyValueChange;
                watcher.Dispose();
            }
        }

        /// <summary>
        /// Must run before registry flag changes are noticed; without it monitoring follows the
        /// flag only when start or update is called.
        /// </summary>
        public void Initialize()
        {
            SubscribeRegistryKeyValueChange();
        }

        /// <summary>
        /// Devices are stored before the flag check, so if the flag is off now, a later registry
        /// change can still start monitoring with this list.
        /// </summary>
        public async Task StartVADMonitoringAsync(List<IDevice> devices)
        {
            this.devices = devices;
            if (!GetVADState())
            {
                return;
            }

            await mutex.WaitAsync();
            try
            {
                Logger.Info($"StartVADMonitoringAsync");
                // Endpoints that support V2 detection, or report any state other than
                // NotSupported, are left out.
                var applicableEndpoints = devices.SelectMany(d => d.DeviceEndpoints.Where(ep => ep.IsFeatureSupported("VoiceActivityDetectionV2FeatureId") == FeatureSupportState.NotSupported)).ToList();

                foreach (var endpoint in applicableEndpoints)
                {
                    if (VADMonInfoList.ContainsKey(endpoint.DeviceInformation.DeviceEndpointId))
                    {
                        continue;
                    }
                    var mixerFeature = endpoint.GetFeature("MixerFeatureId") as IToggleFeature;
                    bool isMuted = false;
                    if (mixerFeature != null)
                    {
                        // An enabled mixer means the microphone is live, so muted is the negation;
                        // endpoints without a mixer feature count as unmuted.
                        isMuted = !await mixerFeature.IsEnabledAsync();
                        mixerFeature.FeatureToggledHandler += OnMuteChanged;
                    }

                    // The slave is opened before its status is read, so the stored status comes
                    // from the monitor just opened.
                    CTVADMon.Instance.OpenSlave(endpoint.DeviceInformation.DeviceEndpointId);
                    var VADStatus = CTVADMon.Instance.GetVADStatus(endpoint.DeviceInformation.DeviceEndpointId);
                    // Dictionary.Add throws on a repeated endpoint id, so endpoints already in the
                    // dictionary are skipped at the top of this loop.
                    VADMonInfoList.Add(endpoint.DeviceInformation.DeviceEndpointId, new VADMonInfo() { VADStatus = VADStatus, IsMuted = isMuted, MixerFeature = mixerFeature });
                    // State is recomputed once per added endpoint; if nothing new is added,
                    // VADMonState keeps its previous value.
                    UpdateVADMonState();
                }
            }
            finally
            {
                mutex.Release();
            }

            // Removing before adding means repeated start calls through this path do not stack the
            // handler.
            CTVADMon.Instance.VADStatusChanged -= OnVADStatusChanged;
            CTVADMon.Instance.VADStatusChanged += OnVADStatusChanged;
        }

        /// <summary>
        /// Detaches every mute handler, empties the dictionary, then unsubscribes from status
        /// events and closes all slaves; VADMonState is not recomputed here.
        /// </summary>
        public async Task StopVADMonitoring()
        {
            await mutex.WaitAsync();
            Logger.Info($"StopVADMonitoring");
            foreach (var VADMonInfo in VADMonInfoList)
            {
                var mixerFeature = VADMonInfo.Value.MixerFeature;
                if (mixerFeature != null)
                {
                    mixerFeature.FeatureToggledHandler -= OnMuteChanged;
                }
            }
            VADMonInfoList.Clear();
            mutex.Release();

            CTVADMon.Instance.VADStatusChanged -= OnVADStatusChanged;
            CTVADMon.Instance.CloseAllSlaves();
        }

        public async Task UpdateVADMonitoringAsync(List<IDevice> devices)
        {
            await mutex.WaitAsync();
            try
            {
                Logger.Info("UpdateVADMonitoring");
            
                this.devices = devices;

                var endpoints = devices.SelectMany(d => d.DeviceEndpoints.Where(ep => ep.IsFeatureSupported("VoiceActivityDetectionV2FeatureId") == FeatureSupportState.NotSupported)).ToList();

                // Example: dictionary holds A and B, current endpoints are B and C, so leftDevice
                // is [A] and joinDevice is [C].
                var leftDevice = VADMonInfoList.Where(p => !endpoints.Any(e => e.DeviceInformation.DeviceEndpointId == p.Key)).Select(p => p.Key).ToList();
                var joinDevice = endpoints.Where(p => !VADMonInfoList.ContainsKey(p.DeviceInformation.DeviceEndpointId)).ToList();

                foreach (var endpoint in leftDevice)
                {
                    if (VADMonInfoList.TryGetValue(endpoint, out VADMonInfo vadinfo))
                    {
                        var mixerFeature = vadinfo.MixerFeature;
                        if (mixerFeature != null)
                        {
                            mixerFeature.FeatureToggledHandler -= OnMuteChanged;
                        }

                        Logger.Info("VADMon removing " + endpoint);
                        // Only the dictionary entry and its mute handler are removed; no CTVADMon
                        // call is made for this endpoint.
                        VADMonInfoList.Remove(endpoint);
                    }
                }

                // Endpoints that left are removed whatever the flag says; new ones are added only
                // while the flag is on.
                if (GetVADState())
                {
                    foreach (var endpoint in joinDevice)
                    {
                        var mixerFeature = endpoint.GetFeature("MixerFeatureId") as IToggleFeature;
                        bool isMuted = false;
                        if (mixerFeature != null)
                        {
                            isMuted = !await mixerFeature.IsEnabledAsync();
                            mixerFeature.FeatureToggledHandler += OnMuteChanged;
                        }


                        CTVADMon.Instance.OpenSlave(endpoint.DeviceInformation.DeviceEndpointId);
                        var VADStatus = CTVADMon.Instance.GetVADStatus(endpoint.DeviceInformation.DeviceEndpointId);
                        Logger.Info("VADMon adding " + endpoint.DeviceInformation.DeviceEndpointId);
                        VADMonInfoList.Add(endpoint.DeviceInformation.DeviceEndpointId, new VADMonInfo() { VADStatus = VADStatus, IsMuted = isMuted, MixerFeature = mixerFeature });
                    }
                }
            }
            finally
            {
                mutex.Release();
            }
            // Recomputed once, after both removals and additions and after the semaphore is
            // released.
            UpdateVADMonState();
        }

        private bool GetVADState()
        {
            return registryUtil.GetVADV2RegistryKey("SOFTWARE\\Talrerio Tech\\Talrerio App",
                                                    VADV2KEY,
                                                    "Talrerio App");
        }

        /// <summary>
        /// Runs as an event handler, so it is async void; on any mixer toggle it re-reads the mute
        /// state of every entry rather than only the endpoint that changed.
        /// </summary>
        private async void OnMuteChanged(object parameters)
        {            
            if (parameters is IPropertyChangedEvent iparameter && iparameter.GetFeatureId() == "MixerFeatureId")
            {
                await mutex.WaitAsync();
                try
                {
                    foreach (var VADMonInfo in VADMonInfoList)
                    {
                        var mixerFeature = VADMonInfo.Value.MixerFeature;
                        if (mixerFeature != null)
                        {
                            VADMonInfo.Value.IsMuted = !(await mixerFeature.IsEnabledAsync());                        
                        }
                        else
                        {
                            VADMonInfo.Value.IsMuted = false;
                        }
                    }
                    UpdateVADMonState();
                }
                finally
                {
                    mutex.Release();
                }
            }            
        }

        /// <summary>
        /// Only capture endpoints already in the dictionary are updated; the render id is only
        /// logged, and state is recomputed even when the id is unknown.
        /// </summary>
        private void OnVADStatusChanged(string captureEndptId, string renderEndptId, VADStatus vadStatus)
        {
            Logger.Info($"OnVADStatusChanged {captureEndptId} {renderEndptId} {vadStatus}");
            if (VADMonInfoList.ContainsKey(captureEndptId))
            {
                VADMonInfoList[captureEndptId].VADStatus = vadStatus;
            }
            UpdateVADMonState();
        }
       
        /// <summary>
        /// Raised on a WMI event thread: flag off stops monitoring; flag on restarts with the
        /// stored devices, and endpoints already monitored are skipped, so repeated events add no
        /// duplicates.
        /// </summary>
        private async void RegistryKeyValueChange(object sender, EventArrivedEventArgs e)
        {
            Logger.Info($"VDAMonitoring state is changed.");

            var VADMonState = GetVADState();

            Logger.Info($"VDAMonitoring state is {VADMonState}.");

            if (VADMonState == false)
            {
                await StopVADMonitoring();
                return;
            }

            // Blocks the calling thread for one second before restarting.
            System.Threading.Thread.Sleep(1000);            
            if (devices == null)
            {
                return;
            }
            await StartVADMonitoringAsync(devices);
        }

        private void SubscribeRegistryKeyValueChange()
        {
            try
            {
                // Backslashes are doubled because WQL string literals escape them, so
                // "SOFTWARE\Talrerio Tech\Talrerio App" is sent as "SOFTWARE\\Talrerio
                // Tech\\Talrerio App".
                WqlEventQuery q = new WqlEventQuery(($"SELECT * FROM RegistryValueChangeEvent WHERE Hive='HKEY_LOCAL_MACHINE' AND KeyPath='{"SOFTWARE\\Talrerio Tech\\Talrerio App".Replace(@"\", @"\\")}' AND ValueName='{VADV2KEY}'"));
                watcher = new ManagementEventWatcher(q);
                if (watcher != null)
                {
                    watcher.EventArrived += RegistryKeyValueChange;
                    watcher.Start();
                }
            }
            catch (ManagementException e)
            {
                Logger.Error($"SubscribeRegistryKeyValueChange exception {e}");
                if (watcher != null)
                {
                    watcher.EventArrived -= RegistryKeyValueChange;
                    watcher.Dispose();
                }

                try
                {
                    // After a ManagementException, the same value is watched under WOW6432Node,
                    // the 32-bit registry view on 64-bit Windows.
                    WqlEventQuery q = new WqlEventQuery(($"SELECT * FROM RegistryValueChangeEvent WHERE Hive='HKEY_LOCAL_MACHINE' AND KeyPath='{"SOFTWARE\\WOW6432Node\\Talrerio Tech\\Talrerio App".Replace(@"\", @"\\")}' AND ValueName='{VADV2KEY}'"));
                    watcher = new ManagementEventWatcher(q);
                    if (watcher != null)
                    {
                        watcher.EventArrived += RegistryKeyValueChange;
                        watcher.Start();
                    }
                }
                catch (ManagementException ex)
                {
                    // If both subscriptions fail, the watcher is disposed, and the flag is checked
                    // only when start or update is called.
                    Logger.Error($"SubscribeRegistryKeyValueChange retry with raw path exception {ex}");
                    if (watcher != null)
                    {
                        watcher.EventArrived -= RegistryKeyValueChange;
                        watcher.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Precedence decides the shown state: all muted gives Mute, then no detector running gives
        /// NotSupport, then any running detector reporting voice (Unmute or Incoming) gives Speaking, else Silence.
        /// All() is true on an empty list, so with no monitored endpoints the state is Mute.
        /// </summary>
        private void UpdateVADMonState()
        {
            if (VADMonInfoList.All(p => p.Value.IsMuted))
            {
                VADMonState = EVADMicMode.Mute;
                return;
            }

            if (VADMonInfoList.All(p => p.Value.VADStatus.IsRunning == false ))
            {
                VADMonState = EVADMicMode.NotSupport;
                return;
            }

            // Muted entries still count here: if A is muted, running and Incoming and B is unmuted
            // and not running, the first two checks fail and the state is Speaking.
            if (VADMonInfoList.Any(p => p.Value.VADStatus.IsRunning == true && p.Value.VADStatus.Status == CTVADMonLibrary.CTVADMonStatus.Incoming))
            {
                VADMonState = EVADMicMode.Speaking;
                return;
            }

            if (VADMonInfoList.Any(p => p.Value.VADStatus.IsRunning == true && p.Value.VADStatus.Status == CTVADMonLibrary.CTVADMonStatus.Unmute))
            {
                VADMonState = EVADMicMode.Speaking;
                return;
            }

            // Reached when at least one detector is running and none of the running ones reports
            // Incoming or Unmute.
            VADMonState = EVADMicMode.Silence;
        }
    }
}
