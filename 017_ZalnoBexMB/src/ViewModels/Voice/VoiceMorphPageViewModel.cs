/*
 * Runs the voice-effect page for one device. It looks up the device's capture-side voice effect
 * feature and connects a preset service to it, then offers localized preset names, the selected
 * preset and an on/off state for binding. Choosing a preset or starting a voice test switches the
 * feature on when it is off. A voice test records from a WaveIn device and plays the same samples
 * back through a WaveOut device, which share one BufferedWaveProvider. Both device numbers are
 * found by matching capability product names against this device's endpoint names. When the
 * selected endpoints change, the feature is fetched again on the dispatcher thread and any change
 * in availability is reported to the container.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Talrerio.Platform.Storage.Preset;
using ZalnoBex.MB.Utilities;
using ZalnoBex.UI.Framework.ViewModels;
using IdNamePair = Talrerio.Platform.Storage.Preset.IdNamePair;
using NAudio.Wave;
using System.Collections.Generic;
using Talrerio.Platform.CoreAudio.Classes;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.CoreAudio.Externals;
using Talrerio.Platform.CoreAudio.Interfaces;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.PropStore;
using EDataFlow = Talrerio.Platform.CoreAudio.Enumerations.EDataFlow;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Analytics;

namespace ZalnoBex.MB.ViewModels.Voice
{
    public class VoiceMorphPageViewModel : ProductPageViewModel
    {
        /// <summary>
        /// True while the record-and-playback loop is meant to run. It is changed only through
        /// IsVoiceTesting, which starts or stops the audio.
        /// </summary>
        private bool isVoiceTesting = false;
        private List<IdNamePair> presetIdNamesForDisplay;
        private IdNamePair selectedVoiceFxPreset;

        private IPresetService presetService;
        private WaveIn recorder;
        private WaveOut player;
        private BufferedWaveProvider bufferedWaveProvider;
        /// <summary>
        /// Null when the device has no voice effect feature on its selected endpoints. Every use
        /// goes through a null check or a prior availability check.
        /// </summary>
        private AggregatedFeature voiceFxFeature;
        /// <summary>
        /// A local copy of the feature's enabled state. OnFeatureToggled refreshes it, so it
        /// follows changes made outside this page.
        /// </summary>
        private bool isEnabled;

        public bool HasVoiceMorphFeature { get; private set; }

        #region Public Properties

        public IdNamePair SelectedVoiceFxPreset
        {
            get { return selectedVoiceFxPreset; }
            set
            {
                if (selectedVoiceFxPreset != value)
                {
                    // The list holds freshly built IdNamePair objects, so only a value taken from
                    // the current list is found here. Any other value gets index -1 and is dropped
                    // without change or notification.
                    int index = PresetIdNamesForDisplay.IndexOf(value);

                    if (index < 0)
                    {
                        return;
                    }

                    if (!isEnabled)
                    {
                        voiceFxFeature?.SetEnabled(true);
                    }

                    // The preset is applied by the Id of the list entry, after the feature has
                    // been switched on.
                    presetService?.SetPreset(PresetIdNamesForDisplay[index].Id);

                    selectedVoiceFxPreset = value;

                    RaisePropertyChanged(() => SelectedVoiceFxPreset);

                    // Reports the chosen preset Id to analytics with a value of 0, only when the
                    // selection actually changed.
                    Talrerio.Platform.Analytics.GoogleAnalyticsTracker.Instance.SendEvent("Voice Morph", "Preset Selection", SelectedVoiceFxPreset.Id, 0);
                }
            }
        }

        public List<IdNamePair> PresetIdNamesForDisplay
        {
            get { return presetIdNamesForDisplay; }
            set
            {
                presetIdNamesForDisplay = value;
                RaisePropertyChanged(() => PresetIdNamesForDisplay);
            }
        }

        public bool IsVoiceTesting
        {
            get { return isVoiceTesting; }
            // Starting or stopping happens only on a real change, so setting true twice does not
            // restart the audio. The notification is raised in both cases.
            set
            {
                if (isVoiceTesting != value)
                {
                    isVoiceTesting = value;

                    if (isVoiceTesting)
                    {
                        StartTest();
                    }
                    else
                    {
                        StopTest();
                    }
                }
                RaisePropertyChanged(() => IsVoiceTesting);
            }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                // Each set is pushed to the feature, even when the value is unchanged.
                isEnabled = value;
                voiceFxFeature?.SetEnabled(isEnabled);
                RaisePropertyChanged(() => IsEnabled);
            }
        }

        public virtual RelayCommand ClickToEnableCommand { get; set; }

        #endregion Public Properties

        /// <summary>
        /// Captured on the thread that builds the view model. OnSelectedEndpointsChanged uses it to
        /// run its work on that thread. The new modifier hides the base class field of the same
        /// name.
        /// </summary>
        protected new readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;

        public VoiceMorphPageViewModel(Device device) : base(device)
        {
            var service = DeviceEndpointSelectionService.Instance;
            voiceFxFeature = service.GetAggregatedFeature(device, "VoiceFxFeatureId", EDataFlow.eCapture);

            // The page counts as available only when the device exposes the voice effect feature.
            // The container reads this to decide whether to show a tab.
            IsPageAvailable = voiceFxFeature != null;
            HasVoiceMorphFeature = IsPageAvailable;

            // The order matters. The preset list needs presetService to exist, and the current
            // preset is found by searching that list.
            InitializePresetService(voiceFxFeature);
            InitializePresetList();
            InitializeCurrentPreset();
            GetFeatureStateAndSubscribeToggleEvent();
        }

        /// <summary>
        /// Section key used to get this page's preset service from the shared pool.
        /// </summary>
        private string sectionId = "VoiceFx";

        private void GetFeatureStateAndSubscribeToggleEvent()
        {
            if (voiceFxFeature != null)
            {
                isEnabled = voiceFxFeature.IsEnabled();
                // Whoever replaces voiceFxFeature must remove this handler from the old instance
                // first, as OnSelectedEndpointsChanged does. Otherwise the old feature keeps
                // calling in.
                voiceFxFeature.FeatureToggledHandler += OnFeatureToggled;
            }
        }

        private void OnFeatureToggled(object paras)
        {
            // Writes the field rather than the IsEnabled setter, so a toggle that came from the
            // feature is not sent back to it.
            isEnabled = voiceFxFeature.IsEnabled();

            RaisePropertyChanged(() => IsEnabled);
        }

        private void OnLostFocus(RoutedEventArgs e)
        {
            // Only a focus loss from a Grid stops the test. Loss from other elements leaves it
            // running.
            if (e.Source is Grid)
            {
                IsVoiceTesting = false;
            }
        }

        private void InitializePresetService(IAggregatedFeature feature)
        {
            presetService = PresetServicePool.Instance.GetPresetService(device, sectionId);
            presetService.ConfigType = Constants.DefaultPresetConfigType;
            presetService.Feature = feature;

            // The preset file is found under the app domain path as prefix\DeviceName\file name,
            // so each device model reads its own preset set.
            presetService.LoadPresets(Utility.GetAppDomainPath(Constants.DefaultPresetFilePathPrefix + "\\" + device.DeviceName + "\\" + Constants.DefaultPresetFileName));

            presetService.PresetChangedEventHandler += OnPresetChanged;
            presetService.PresetListChangedEventHandler += () =>
            {
                // When the preset list changes, the display list is rebuilt from the service.
                // selectedVoiceFxPreset is not resolved again here.
                InitializePresetList();
            };
        }

        private void OnPresetChanged(object sender, PresetEventArgs e)
        {
            int index = GetPresetIndex(e.PresetId);
            if (index >= 0)
            {
                // Writes the field directly, so a preset change coming from the service does not
                // go through the setter. That means it does not call SetPreset again or send an
                // analytics event.
                selectedVoiceFxPreset = PresetIdNamesForDisplay[index];

                RaisePropertyChanged(() => SelectedVoiceFxPreset);
            }
        }

        private void InitializePresetList()
        {
            var SupportedPresets = presetService?.GetAllPresets();
            PresetIdNamesForDisplay = GetPresetNames(SupportedPresets);
        }

        private void InitializeCurrentPreset()
        {
            // Called once the list is built. An Id that is not in the list leaves the current
            // selection unchanged.
            int index = GetPresetIndex(presetService.CurrentPresetId);
            if (index >= 0)
            {
                selectedVoiceFxPreset = PresetIdNamesForDisplay[index];
            }
        }

        private int GetPresetIndex(string presetId)
        {
            // Matches by Id instead of by object, because display pairs are rebuilt on every
            // refresh. Returns -1 when the Id is absent.
            return PresetIdNamesForDisplay.Select(c => c.Id).ToList().IndexOf(presetId);
        }

        protected override void OnUILanguageChanged()
        {
            // Names are translated again from the Ids of the current list. The pairs are new
            // objects, so the selection is found again by Id afterwards.
            PresetIdNamesForDisplay = GetPresetNames(PresetIdNamesForDisplay);
            InitializeCurrentPreset();
            RaisePropertyChanged(() => SelectedVoiceFxPreset);
        }

        /// <summary>
        /// Builds new pairs whose Name is the resource string keyed by the preset Id, falling back
        /// to the Id itself. For example, Id "Robot" with no resource entry is shown as "Robot".
        /// </summary>
        private List<IdNamePair> GetPresetNames(List<IdNamePair> presetIdNamePair)
        {
            List<IdNamePair> idNamesForDisplay = new List<IdNamePair>();
            foreach (var idName in presetIdNamePair)
            {
                IdNamePair pair = new IdNamePair();
                pair.Id = idName.Id;
                pair.Name = Utility.GetResourceString(idName.Id);

                if (string.IsNullOrEmpty(pair.Name))
                {
                    pair.Name = idName.Id;
                }

                idNamesForDisplay.Add(pair);
            }

            return idNamesForDisplay;
        }

        private void StopTest()
        {
            // The player stops before the recorder. Both references are cleared, so a later
            // StartTest always creates new devices.
            if (player != null)
            {
                player.Stop();
                player = null;
            }

            if (recorder != null)
            {
                recorder.StopRecording();
                recorder = null;
            }
        }

        private void StartTest()
        {
            // Turns the feature on so the test plays the effected voice. IsEnabled is not raised
            // here.
            if (!isEnabled)
            {
                voiceFxFeature?.SetEnabled(true);
            }

            // Tears down any earlier loop, so calling this again never leaves two recorders
            // running.
            StopTest();

            try
            {
                //find endpoint.
                var renderEndpointIndex = FindRenderEndpointIndex();
                var captureEndpointIndex = FindCaptureEndpointIndex();

                // If either device number cannot be found, the test is left off, although
                // IsVoiceTesting stays true.
                if (renderEndpointIndex == -1 || captureEndpointIndex == -1)
                {
                    //can't find endpoint.
                    return;
                }

                recorder = new WaveIn();
                recorder.WaveFormat = new WaveFormat();
                // The buffer uses the recorder's format, so the recorded bytes play back without
                // conversion.
                bufferedWaveProvider = new BufferedWaveProvider(recorder.WaveFormat);
                recorder.DataAvailable += RecorderOnDataAvailable;
                recorder.DeviceNumber = captureEndpointIndex;

                player = new WaveOut();

                player.DesiredLatency = Constants.PlayerbackLatency;
                player.DeviceNumber = renderEndpointIndex;

                // The player is set up on the buffer before recording starts, so the first
                // captured samples already have somewhere to go.
                player.Init(bufferedWaveProvider);

                recorder.StartRecording();
                player.Play();
            }
            catch
            {
                // Any failure while opening or starting the devices removes whatever part had
                // already been created.
                StopTest();
            }
        }

        private void RecorderOnDataAvailable(object sender, WaveInEventArgs waveInEventArgs)
        {
            // Copies only the BytesRecorded part of the buffer. The rest of waveInEventArgs.Buffer
            // may be stale.
            bufferedWaveProvider.AddSamples(waveInEventArgs.Buffer, 0, waveInEventArgs.BytesRecorded);
        }

        private int FindRenderEndpointIndex()
        {
            if (WaveOut.DeviceCount == 0)
            {
                return -1;
            }

            List<WaveOutCapabilities> devices = new List<WaveOutCapabilities>();
            // Capability list positions match WaveOut device numbers, so an index in this list can
            // be used as DeviceNumber.
            for (var i = 0; i < WaveOut.DeviceCount; i++)            
                devices.Add(WaveOut.GetCapabilities(i));

            DeviceEndpoint selectedEndpoint = FindEndpoint(EDataFlow.eRender);
            if (selectedEndpoint == null)
            {
                return -1;
            }

            // A capability matches when its ProductName occurs inside the endpoint's friendly
            // name. For example, the product name "Headset Earphone" matches the friendly name
            // "Headset Earphone (USB)". The first match wins.
            var deviceCapabilities = devices.FirstOrDefault(c => selectedEndpoint.DeviceEndpointFriendlyName.Contains(c.ProductName));

            return devices.IndexOf(deviceCapabilities);
        }

        private int FindCaptureEndpointIndex()
        {
            List<WaveInCapabilities> devices = new List<WaveInCapabilities>();
            for (int i = 0; i < WaveIn.DeviceCount; i++)
            {
                devices.Add(WaveIn.GetCapabilities(i));
            }

            string endpointName = "";
            // With no selected endpoints on the feature, no capture device is chosen and -1 is
            // returned.
            if (voiceFxFeature.SelecteDeviceEndpoints.Count > 0)
            {
                DeviceEndpoint featureEndpoint = voiceFxFeature.SelecteDeviceEndpoints[0];

                // When the feature sits on a render endpoint, the microphone is found by hardware
                // identity instead. This searches active capture endpoints through Core Audio.
                if (featureEndpoint.DataFlow.Equals(EDataFlow.eRender))
                {
                    IMMDeviceEnumerator permanentEnumerator = new MMDeviceEnumerator();

                    IMMDeviceCollection deviceCollection;
                    int hr = permanentEnumerator.EnumAudioEndpoints(EDataFlow.eCapture, (uint)DeviceState.Active, out deviceCollection);
                    uint numberOfMMDeviceOutputs;
                    if (MMDeviceUtils.IsSuccess(hr = deviceCollection.GetCount(out numberOfMMDeviceOutputs)))
                    {
                        for (uint j = 0; j < numberOfMMDeviceOutputs; j++)
                        {
                            IMMDevice mmdevice;
                            if (MMDeviceUtils.IsSuccess(hr = deviceCollection.Item(j, out mmdevice)))
                            {

                                IPropertyStore mmdevicePropertyStore;
                                mmdevice.OpenPropertyStore(0, out mmdevicePropertyStore);

                                EndpointFormFactor mmdeviceEndpointFormFactor = (EndpointFormFactor)(uint)PropStoreHelper.GetPropertyValue(mmdevicePropertyStore, PropStoreHelper.EndpointFormFactorPropKey);
                                // Only endpoints whose form factor is Microphone are considered.
                                if (mmdeviceEndpointFormFactor.Equals(EndpointFormFactor.Microphone))
                                {
                                    string mmDeviceHardwareInfo = (string)PropStoreHelper.GetPropertyValue(mmdevicePropertyStore, PropStoreHelper.HardwareInfoPropKey);
                                    string mmDeviceFriendlyName = (string)PropStoreHelper.GetPropertyValue(mmdevicePropertyStore, PropStoreHelper.FriendlyNamePropKey);

                                    // Takes the last backslash-separated part of the feature
                                    // endpoint's hardware info. A candidate must contain both that
                                    // part and the instance id.
                                    var featureEndpointHardwareInfoType = featureEndpoint.HardwareInfo.Info.Split('\\').Last();
                                    if (mmDeviceHardwareInfo.Contains(featureEndpointHardwareInfoType) &&
                                        mmDeviceHardwareInfo.Contains(featureEndpoint.HardwareInfo.InstanceId))
                                    {
                                        Console.WriteLine(string.Format("Found {0}", mmDeviceFriendlyName));

                                        // The loop does not stop at a match, so when several
                                        // microphones match, the last one found is used.
                                        endpointName = mmDeviceFriendlyName;
                                    }
                                }
                            }
                        }
                    }

                    // The matched friendly name is then mapped to a WaveIn device number by the
                    // same product-name containment rule used for render.
                    var devicecap = devices.FirstOrDefault(c => endpointName.Contains(c.ProductName));
                    if (devicecap.Equals(null))
                    {
                        return -1;
                    }

                    return devices.IndexOf(devicecap);
                }
                else
                {
                    // Otherwise the device's capture endpoint is chosen through FindEndpoint.
                    DeviceEndpoint selectedEndpoint = FindEndpoint(EDataFlow.eCapture);
                    if (selectedEndpoint == null)
                    {
                        return -1;
                    }

                    var deviceCapabilities = devices.FirstOrDefault(c => selectedEndpoint.DeviceEndpointFriendlyName.Contains(c.ProductName));

                    return devices.IndexOf(deviceCapabilities);
                }
            }
            return -1;
        }
        /// <summary>
        /// Picks this device's endpoint for a data flow. It prefers the endpoint that is the system
        /// default for that flow, and otherwise takes the first endpoint of the device with that
        /// flow. It returns null when the device has no endpoints or when there is no system
        /// default at all.
        /// </summary>
        private DeviceEndpoint FindEndpoint(EDataFlow flow)
        {
            if (device.DeviceEndpoints == null || device.DeviceEndpoints.Count == 0)
            {
                return null;
            }

            //default endpoint
            DeviceEndpoint defaultEndpoint = DeviceManager.Instance.GetDefaultEndpoint(flow);
            DeviceEndpoint selectedEndpoint = null;

            if (defaultEndpoint != null)
            {
                if (device.DeviceEndpoints.Any(c => c.DeviceEndpointId == defaultEndpoint.DeviceEndpointId))
                {
                    selectedEndpoint = device.DeviceEndpoints.First(c => c.DeviceEndpointId == defaultEndpoint.DeviceEndpointId);
                }
                else if (device.DeviceEndpoints.Any(c => c.DataFlow == flow))
                {
                    selectedEndpoint = device.DeviceEndpoints.FirstOrDefault(c => c.DataFlow == flow);
                }
            }

            return selectedEndpoint;
        }

        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            // Runs synchronously on the captured dispatcher at DataBind priority, so features and
            // bound properties are changed on the UI thread.
            mainThreadDispatcher.Invoke(() =>
            {
                var service = DeviceEndpointSelectionService.Instance;

                if (voiceFxFeature != null)
                {
                    voiceFxFeature.FeatureToggledHandler -= OnFeatureToggled;
                }
                voiceFxFeature = service.GetAggregatedFeature(device, "VoiceFxFeatureId", EDataFlow.eCapture);
                GetFeatureStateAndSubscribeToggleEvent();
                // The preset service follows the new feature, which may be null when the new
                // endpoints lack the voice effect.
                presetService.Feature = voiceFxFeature;

                var available = voiceFxFeature != null;

                HasVoiceMorphFeature = available;

                // The container is told only when availability actually flips. The resource key
                // names the tab to add or remove.
                if (IsPageAvailable != available)
                {
                    IsPageAvailable = available;
                    ProductPageViewModelEventType eventType = available ? ProductPageViewModelEventType.Available : ProductPageViewModelEventType.UnAvailable;
                    ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(eventType, "resVoiceMorphUpperCase"));
                }
                RaisePropertyChanged(() => HasVoiceMorphFeature);
            }, DispatcherPriority.DataBind);
        }
    }
}
