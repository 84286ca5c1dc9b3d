/*
 * Drives a voice-activity indicator view. It picks a capture endpoint on the device, then combines
 * that endpoint's mixer mute state with status from the CTVADMon singleton to set MicText.
 * Monitoring is gated by IsEnableVADMonitoring, which is read from and written to the registry.
 * OnViewLoaded chooses the endpoint and its mixer feature before StartVADMonitoring subscribes,
 * and OnViewUnloaded stops the timer, any running voice test and the subscriptions. Device events
 * choose the endpoint again and move the mute subscription to the new one, and peak-meter readings
 * recolour a ten-segment volume bar.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using System.Windows.Media;
using Talrerio.App.UI.Framework.Dialogs;
using Talrerio.App.UI.Framework.Enums;
using Talrerio.App.UI.Framework.Services;
using Talrerio.App.Features.WFHCommsKit.Library;
using Talrerio.App.UI.Framework.ViewModels;
using Talrerio.Platform.CoreAudio.Classes;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.CoreAudio.Interfaces;
using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using log4net;
using EEndpointFormFactor = Talrerio.Platform.CoreAudio.Enumerations.EndpointFormFactor;

namespace Talrerio.App.Features.WFHCommsKit.ViewModels
{
    public class VoiceActivityDetectionV2FeatureViewModel : ToggleFeatureViewModel
    {
        private const int maxCustomColors = 10; // Defaults to 10 colors
        private Color _AccentColor; // volume color when gain
        private Color _GreyColor; // default color for mic volume bar
        private bool _IsEnableVADMonitoring;
        private bool _IsTesting;
        /// <summary>
        /// Indicator state shown to the user; UpdateVADMonState is the only method here that
        /// computes it.
        /// </summary>
        private EVADMicMode _MicText;
        private ObservableCollection<Color> _VolumeColors;
        /// <summary>
        /// Core Audio peak meter, activated on first use in GetPeakValue and reused after that.
        /// </summary>
        private Talrerio.Platform.CoreAudio.Interfaces.IAudioMeterInformation meter;
        private IDeviceInformation activeMicEndpoint;
        private IToggleFeature mixerFeature;
        /// <summary>
        /// True when the endpoint's mixer feature reports disabled; this takes precedence over any
        /// VAD status in UpdateVADMonState.
        /// </summary>
        private bool endpointMute = false;
        private IValueToggleFeature VADFeatureV1;
        private VADStatus vadStatus;
        private IVoiceTest voiceTest;
        private Timer aTimer;
        internal IRegistryUtil registryUtil = new RegistryUtil();
        protected readonly System.Windows.Threading.Dispatcher mainThreadDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
        private readonly ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public bool IsEnableVADMonitoring
        {
            get => _IsEnableVADMonitoring;
            set
            {
                if (_IsEnableVADMonitoring != value)
                {
                    _IsEnableVADMonitoring = value;
                }
                // Raised even when the value is unchanged, so every set notifies bindings.
                RaisePropertyChanged(() => IsEnableVADMonitoring);
            }
        }

        public bool IsTesting
        {
            get => _IsTesting;
            set
            {
                if (_IsTesting != value)
                {
                    _IsTesting = value;
                    RaisePropertyChanged(() => IsTesting);
                }
            }
        }

        public EVADMicMode MicText
        {
            get => _MicText;
            set
            {
                if (_MicText != value)
                {
                    _MicText = value;
                    RaisePropertyChanged(() => MicText);
                }
            }
        }

        public RelayCommand SetIsEnableVADMonitoringCommand { get; set; }
        public RelayCommand ShowInfoDialogCommand { get; set; }


        public ICommand TestCommand { get; }

        public ObservableCollection<Color> VolumeColors
        {
            get => _VolumeColors;
            set
            {
                if (!ReferenceEquals(_VolumeColors, value))
                {
                    _VolumeColors = value;
                    RaisePropertyChanged(() => VolumeColors);
                }
            }
        }

        public VoiceActivityDetectionV2FeatureViewModel(IDevice device, IValueToggleFeature feature, IValueToggleFeature VADFeatureV1) 
            : base(device, feature, "/Talrerio.App.Features.WFHCommsKit;component/Views/VoiceActivityDetectionFeatureResources.xaml")
        {
            this.VADFeatureV1 = VADFeatureV1;

            ShowInfoDialogCommand = new RelayCommand(ShowInfoDialog);

            InitializeVolumeColors();

            // Only loads the persisted flag; monitoring itself is not started until OnViewLoaded
            // calls StartVADMonitoring.
            IsEnableVADMonitoring = GetVADState();

            SetIsEnableVADMonitoringCommand = new RelayCommand(SetIsEnableVADMonitoring);
            voiceTest = new VoiceTest();

            TestCommand = new RelayCommand(Test);

            if (VADFeatureV1 != null)
            {
                VADFeatureV1.FeatureToggledHandler += VADFeatureV1_FeatureToggledHandler;
            }

            if (device != null)
            {
                device.DeviceEventHandler += OnDeviceEvent;
            }
        }

        /// <summary>
        /// Detaches the device and V1 handlers attached in the constructor and disposes the peak
        /// timer if one was created.
        /// </summary>
        public override void OnDispose(bool isDisposing)
        {
            base.OnDispose(isDisposing);
            if (device != null)
            {
                device.DeviceEventHandler -= OnDeviceEvent;
            }

            if (VADFeatureV1 != null)
            {
                VADFeatureV1.FeatureToggledHandler -= VADFeatureV1_FeatureToggledHandler;
            }

            if (aTimer != null)
            {
                aTimer.Dispose();
            }
        }

        public override async Task OnViewInitialized()
        {
            await base.OnViewInitialized();
        }

        public override async Task OnViewLoaded(ViewModelMode mode)
        {
            await base.OnViewLoaded(mode);

            // The endpoint and its mixer feature must be set before StartVADMonitoring, which
            // reads mute state and VAD status from them; with no matching endpoint both stay null.
            var defaultCaptureEndpoint = GetBestCaptureEndpoint();

            activeMicEndpoint = defaultCaptureEndpoint?.DeviceInformation;
            mixerFeature = defaultCaptureEndpoint?.GetFeature("MixerFeatureId") as IToggleFeature;

            await StartVADMonitoring();
        }

        public override async Task OnViewUnloaded(ViewModelMode mode)
        {
            await base.OnViewUnloaded(mode);
            if (aTimer != null)
                aTimer.Stop();

            // A running voice test is stopped so it does not outlive the view.
            if (IsTesting)
            {
                IsTesting = false;
                voiceTest.StopTest();
            }

            StopVADMonitoring();
        }

        /// <summary>
        /// Prefers a default endpoint that is a microphone or headset with capture data flow; if
        /// none is default, it takes the first such endpoint. It returns null when the device, its
        /// endpoint list or any match is missing.
        /// </summary>
        private IDeviceEndpoint GetBestCaptureEndpoint()
        {
            var defaultCaptureEndpoint = device?.DeviceEndpoints?.FirstOrDefault(e =>
                e.DeviceInformation.IsDefaultEndpoint() &&
                (e.DeviceInformation.EndpointFormFactor == EEndpointFormFactor.Microphone || e.DeviceInformation.EndpointFormFactor == EEndpointFormFactor.Headset) &&
                e.DeviceInformation.DataFlow == EDataFlow.eCapture
            );

            if (defaultCaptureEndpoint == null)
            {
                defaultCaptureEndpoint = device?.DeviceEndpoints?.FirstOrDefault(e =>
                    (e.DeviceInformation.EndpointFormFactor == EEndpointFormFactor.Microphone || e.DeviceInformation.EndpointFormFactor == EEndpointFormFactor.Headset) &&
                    e.DeviceInformation.DataFlow == EDataFlow.eCapture
                );
            }

            return defaultCaptureEndpoint;
        }

        /// <summary>
        /// Activates the IAudioMeterInformation interface on the Core Audio device with the active
        /// endpoint's id, then reads the current peak and passes it to the volume bar.
        /// </summary>
        private void GetPeakValue()
        {
            float peakValue;

            if (meter == null && activeMicEndpoint != null)
            {
                var deviceId = activeMicEndpoint?.DeviceEndpointId;

                if (!string.IsNullOrEmpty(deviceId))
                {

                    var deviceEnumerator = (IMMDeviceEnumerator)new MMDeviceEnumerator();
                    deviceEnumerator.GetDevice(deviceId, out var device);

                    if (device != null)
                    {
                        device.Activate(typeof(Talrerio.Platform.CoreAudio.Interfaces.IAudioMeterInformation).GUID, 0, IntPtr.Zero, out var aObj);
                        meter = (Talrerio.Platform.CoreAudio.Interfaces.IAudioMeterInformation)aObj;
                    }
                }
            }

            // Core Audio peak values range from 0.0 to 1.0, which UpdateVolumColors scales to ten
            // segments.
            meter.GetPeakValue(out peakValue);
            UpdateVolumColors(peakValue);
        }

        /// <summary>
        /// Reads the persisted VADV2_Enable flag; SetVADState writes the same key and value name.
        /// </summary>
        private bool GetVADState()
        {
            return registryUtil.GetVADV2RegistryKey("SOFTWARE\\Talrerio Tech\\Talrerio App", "VADV2_Enable", "Talrerio App");
        }
        private void InitializeVolumeColors()
        {
            _GreyColor = Color.FromArgb(255, 187, 187, 187);
            _AccentColor = Color.FromArgb(255, 234, 112, 0);

            VolumeColors = new ObservableCollection<Color>();

            // Create and attach colors that will be displayed onto the inner. Will always create 'maximum' number of colors
            for (int count = 0; count < maxCustomColors; count++)
            {
                VolumeColors.Add(_GreyColor);
            }
        }

        /// <summary>
        /// The first call creates an auto-resetting timer that calls GetPeakValue every interval
        /// milliseconds. Later calls only restart it, so a new interval is ignored.
        /// </summary>
        private void LoopPeakValue(string endpointId, double interval)
        {
            if (aTimer == null)
            {
                aTimer = new Timer(interval);
                // System.Timers.Timer raises Elapsed on a thread-pool thread, so GetPeakValue runs
                // off the UI thread.
                aTimer.Elapsed += (sender, e) => GetPeakValue();
                aTimer.AutoReset = true;
                aTimer.Enabled = true;
            }
            else
            {
                aTimer.Start();
            }
        }

        /// <summary>
        /// Runs on every device event but acts only when the chosen endpoint id differs from the
        /// active one. Null to null counts as unchanged.
        /// </summary>
        private async void OnDeviceEvent(DeviceEvent deviceEvent)
        {
            var selectedEndpoint = GetBestCaptureEndpoint();
            Logger.Info("OnDeviceEvent Select " + selectedEndpoint?.DeviceInformation?.DeviceEndpointName);

            if (activeMicEndpoint?.DeviceEndpointId != selectedEndpoint?.DeviceInformation?.DeviceEndpointId)
            {
                if (mixerFeature != null)
                {
                    // Unhooks the old endpoint's mute handler before the new endpoint replaces it.
                    mixerFeature.FeatureToggledHandler -= OnMuteChanged;
                    mixerFeature = null;
                }

                activeMicEndpoint = selectedEndpoint?.DeviceInformation;
                // Reset so a mute reading from the old endpoint does not carry over; it is re-read
                // below when the new endpoint has a mixer feature.
                endpointMute = false;

                if (selectedEndpoint != null)
                {
                    mixerFeature = selectedEndpoint.GetFeature("MixerFeatureId") as IToggleFeature;

                    if (mixerFeature != null)
                    {
                        var isEnabled = await mixerFeature.IsEnabledAsync();
                        // Mixer enabled means audible, so mute is its negation.
                        endpointMute = !isEnabled;
                        mixerFeature.FeatureToggledHandler += OnMuteChanged;
                    }
                }

                if (activeMicEndpoint != null && IsEnableVADMonitoring)
                {
                    // Only when monitoring is on does the new endpoint get a CTVADMon slave opened
                    // and its status fetched.
                    CTVADMon.Instance.OpenSlave(activeMicEndpoint.DeviceEndpointId);
                    vadStatus = CTVADMon.Instance.GetVADStatus(activeMicEndpoint.DeviceEndpointId);
                }
                else
                {
                    // A not-running status makes UpdateVADMonState show Off unless the endpoint is
                    // muted.
                    vadStatus = new VADStatus() { Status = CTVADMonLibrary.CTVADMonStatus.Unknown, IsRunning = false };
                }

                UpdateVADMonState();
            }
        }

        private void OnMuteChanged(object parameters)
        {
            // Reacts only to mixer-feature events with a bool value; other payloads are ignored.
            if (parameters is IPropertyChangedEvent propEvent && propEvent.GetFeatureId() == "MixerFeatureId")
            {
                if (propEvent.GetValue() is bool enabled)
                {
                    endpointMute = !enabled;
                    UpdateVADMonState();
                }
            }
        }

        private void OnVADStatusChanged(string captureEndptId, string renderEndptId, VADStatus vadStatus)
        {
            Logger.Info(string.Format("OnVADStatusChanged {0} {1} {2}", captureEndptId, renderEndptId, vadStatus));
            // Status for other capture endpoints is ignored, and the render endpoint id is only
            // logged.
            if (captureEndptId == activeMicEndpoint?.DeviceEndpointId)
            {
                this.vadStatus = vadStatus;
                UpdateVADMonState();
            }
        }

        /// <summary>
        /// Acts on IsEnableVADMonitoring's current value: it starts or stops monitoring, then
        /// persists the flag to the registry.
        /// </summary>
        private async void SetIsEnableVADMonitoring()
        {
            if (IsEnableVADMonitoring)
            {
                await StartVADMonitoring();
            }
            else
            {
                StopVADMonitoring();
            }

            SetVADState(IsEnableVADMonitoring);
        }

        private void SetVADState(bool isEnabled)
        {
            registryUtil.SetVADV2RegistryKey("SOFTWARE\\Talrerio Tech\\Talrerio App", "VADV2_Enable", isEnabled);
        }

        private void ShowInfoDialog()
        {
            var dlg = new DialogWindow(new VoiceDetectIndicatorInfoDialogViewModel(device), "")
            {
                Width = 640
            };
            dlg.ShowDialog();
        }

        private async Task StartVADMonitoring()
        {
            // Returns without subscribing when monitoring is off, so no status or mute handlers
            // are attached.
            if (!IsEnableVADMonitoring)
            {
                return;
            }

            Logger.Info("StartVADMonitoring");

            if (mixerFeature != null)
            {
                // Reads the mute state once before subscribing, so MicText is correct before the
                // first toggle event.
                var isEnabled = await mixerFeature.IsEnabledAsync();
                endpointMute = !isEnabled;
                mixerFeature.FeatureToggledHandler += OnMuteChanged;
            }

            if (activeMicEndpoint != null)
            {
                vadStatus = CTVADMon.Instance.GetVADStatus(activeMicEndpoint.DeviceEndpointId);
            }

            // Handlers from StopVADMonitoring's removal pair with this one; OnVADStatusChanged
            // filters events by the active endpoint.
            CTVADMon.Instance.VADStatusChanged += OnVADStatusChanged;
            UpdateVADMonState();
        }

        /// <summary>
        /// Removes the mute and CTVADMon handlers but leaves vadStatus and MicText at their last
        /// values.
        /// </summary>
        private void StopVADMonitoring()
        {
            Logger.Info("StopVADMonitoring");

            if (mixerFeature != null)
            {
                mixerFeature.FeatureToggledHandler -= OnMuteChanged;
            }

            CTVADMon.Instance.VADStatusChanged -= OnVADStatusChanged;
        }

        /// <summary>
        /// Toggles a voice test on the active microphone endpoint. With no endpoint it logs an
        /// error and stays not testing. If StartTest throws, IsTesting is set back to false.
        /// </summary>
        private void Test()
        {
            if (!IsTesting)
            {
                var micInput = activeMicEndpoint;
                if (micInput == null)
                {
                    IsTesting = false;
                    Logger.Error($"Error during VADV2 voice test");
                    return;
                }

                try
                {
                    IsTesting = true;
                    voiceTest.StartTest(micInput);
                }
                catch (Exception e)
                {
                    IsTesting = false;
                    Logger.Error($"Error during VAD V2 voice test", e);
                }
            }
            else
            {
                IsTesting = false;
                voiceTest.StopTest();
            }
        }

        /// <summary>
        /// Mute wins, then VAD status. For example, not muted, running, with status Mute gives On.
        /// While running, a status other than Unmute, Mute or Incoming leaves MicText unchanged.
        /// </summary>
        private void UpdateVADMonState()
        {
            if (endpointMute)
            {
                MicText = EVADMicMode.Mute;
            }
            else if (vadStatus.IsRunning)
            {
                if (vadStatus.Status == CTVADMonLibrary.CTVADMonStatus.Unmute)
                {
                    MicText = EVADMicMode.VoiceDetected;
                }
                else if (vadStatus.Status == CTVADMonLibrary.CTVADMonStatus.Mute)
                {
                    MicText = EVADMicMode.On;
                }
                else if (vadStatus.Status == CTVADMonLibrary.CTVADMonStatus.Incoming)
                {
                    // Incoming is shown as VoiceDetected, the same as Unmute.
                    MicText = EVADMicMode.VoiceDetected;
                }
            }
            else
            {
                MicText = EVADMicMode.Off;
            }
        }

        /// <summary>
        /// Lights segments whose index plus 0.5 is below vol times ten. For example, vol 0.37 gives
        /// 3.7, which lights segments 0 to 3; vol 1.0 lights all ten. A vol of 0 changes nothing,
        /// so the bar keeps its previous colours.
        /// </summary>
        private void UpdateVolumColors(float vol)
        {
            if (vol > 0)
            {
                var value = vol * 10;

                // The collection is bound to the view, so it is updated on the dispatcher captured
                // at construction rather than on the timer thread.
                mainThreadDispatcher.InvokeAsync(() =>
                {
                    for (var count = 0; count < maxCustomColors; count++)
                    {
                        if (value > count + 0.5)
                            VolumeColors[count] = _AccentColor;
                        else
                            VolumeColors[count] = _GreyColor;
                    }
                });
            }
        }

        /// <summary>
        /// Stops a running voice test when the V1 voice activity detection feature reports that it
        /// has been disabled.
        /// </summary>
        private void VADFeatureV1_FeatureToggledHandler(object parameters)
        {
            if (parameters is IPropertyChangedEvent propEvent && propEvent.GetFeatureId() == "VoiceActivityDetectionFeatureId")
            {
                if (propEvent.GetValue() is bool enabled)
                {
                    if (!enabled && IsTesting)
                    {
                        IsTesting = false;
                        voiceTest.StopTest();
                    }
                }
            }
        }
    }
}
