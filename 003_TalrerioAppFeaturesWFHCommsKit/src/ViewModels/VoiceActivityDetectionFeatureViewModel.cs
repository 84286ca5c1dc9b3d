/*
 * Exposes a device's voice activity detection settings to the UI as one toggle plus four slider or
 * selector sub-models, each bound to its own effect parameter on the same feature. A separate
 * threshold-mode parameter is read into IsAutoAdjustEnabled: the value 3 means auto adjust, and
 * the toggle command writes 3 or 1 back. That flag is refreshed when the view initializes, when
 * the device reports a threshold-mode change, and when analytics are gathered. The list of
 * selectable microphone types is filtered per device from its package configuration.
 * GetAnalyticsData syncs every sub-model and flattens the results into one analytics event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Talrerio.App.UI.Framework.Services;
using Talrerio.App.UI.Framework.Utils;
using Talrerio.App.UI.Framework.ViewModels;
using Talrerio.Platform.Analytics.AnalyticsCommon;
using Talrerio.Platform.Analytics.AnalyticsLibrary;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace Talrerio.App.Features.WFHCommsKit.ViewModels
{
    /// <summary>
    /// Feature VM for voice activity detection
    /// </summary>
    public class VoiceActivityDetectionFeatureViewModel : ToggleFeatureViewModel, IWFHEnvironmentAdvancedFeatureViewModel, IAnalyticsData<Event_smartcomms_kit_adv>
    {
        /// <summary>
        /// Environment noise effect value
        /// </summary>
        private SingleValueFeatureViewModel<float> _EnvironmentNoise;

        /// <summary>
        /// Environment noise effect value
        /// </summary>
        public SingleValueFeatureViewModel<float> EnvironmentNoise
        {
            get { return _EnvironmentNoise; }
            set
            {
                // The comparison is by reference, so assigning the same sub-model instance again
                // raises no change notification.
                if (_EnvironmentNoise != value)
                {
                    _EnvironmentNoise = value;
                    RaisePropertyChanged(() => EnvironmentNoise);
                }
            }
        }

        private bool _IsAutoAdjustEnabled;

        /// <summary>
        /// True only when the threshold-mode parameter last read from the device equals 3. Any
        /// other value, or a null read, gives false. ToggleAutoAdjust reads this flag to decide
        /// which mode to write.
        /// </summary>
        public bool IsAutoAdjustEnabled
        {
            get { return _IsAutoAdjustEnabled; }
            set
            {
                if (_IsAutoAdjustEnabled != value)
                {
                    _IsAutoAdjustEnabled = value;
                    RaisePropertyChanged(() => IsAutoAdjustEnabled);
                }
            }
        }

        /// <summary>
        /// Mic input effect level
        /// </summary>
        private SingleValueFeatureViewModel<float> _MicInputLevel;

        /// <summary>
        /// Mic input effect level
        /// </summary>
        public SingleValueFeatureViewModel<float> MicInputLevel
        {
            get { return _MicInputLevel; }
            set
            {
                if (_MicInputLevel != value)
                {
                    _MicInputLevel = value;
                    RaisePropertyChanged(() => MicInputLevel);
                }
            }
        }

        /// <summary>
        /// Mic Mute Delay effect value
        /// </summary>
        private SingleValueFeatureViewModel<float> _MicMuteDelay;

        /// <summary>
        /// Mic Mute Delay effect value
        /// </summary>
        public SingleValueFeatureViewModel<float> MicMuteDelay
        {
            get { return _MicMuteDelay; }
            set
            {
                if (_MicMuteDelay != value)
                {
                    _MicMuteDelay = value;
                    RaisePropertyChanged(() => MicMuteDelay);
                }
            }
        }

        /// <summary>
        /// Mic type - near, headphone
        /// </summary>
        private SingleValueFeatureViewModel<float> _MicrophoneType;

        /// <summary>
        /// Mic type - near, headphone
        /// </summary>
        public SingleValueFeatureViewModel<float> MicrophoneType
        {
            get { return _MicrophoneType; }
            set
            {
                if (_MicrophoneType != value)
                {
                    _MicrophoneType = value;
                    RaisePropertyChanged(() => MicrophoneType);
                }
            }
        }

        /// <summary>
        /// Microphone types currently supported by this device
        /// </summary>
        private List<KeyValuePair<string, float>> _MicrophoneTypes;

        /// <summary>
        /// Microphone types currently supported by this device
        /// </summary>
        public List<KeyValuePair<string, float>> MicrophoneTypes
        {
            get { return _MicrophoneTypes; }
            set
            {
                // The comparison is by list reference, so every call of InitMicrophoneTypes that
                // finds configuration data raises a notification, because Where/ToList builds a
                // new list.
                if (_MicrophoneTypes != value)
                {
                    _MicrophoneTypes = value;
                    RaisePropertyChanged(() => MicrophoneTypes);
                }
            }
        }

        /// <summary>
        /// The master list of microphone types. Each float is the parameter value for that type and
        /// is also matched, cast to int, against the integers in the device's package
        /// configuration.
        /// </summary>
        private readonly List<KeyValuePair<string, float>> availableMicTypes =
            new List<KeyValuePair<string, float>>
            {
                new KeyValuePair<string, float>("Headphones", 0f),
                new KeyValuePair<string, float>("Near", 2f),
            };

        /// <summary>
        /// Whether to use manual setting
        /// </summary>
        private const float PARAM_VAD_THRESHOLD_MODE_CAL_MANUAL_PRESET = 1f;

        /// <summary>
        /// Whether to use auto adjust
        /// </summary>
        private const float PARAM_VAD_THRESHOLD_MODE_AUTO_ADJ = 3f;

        /// <summary>
        /// Command to toggle auto adjust
        /// </summary>
        public GalaSoft.MvvmLight.Command.RelayCommand ToggleAutoAdjustCommand { get; set; }

        /// <summary>
        /// Value feature
        /// </summary>
        private readonly IValueToggleFeature valueFeature;

        public VoiceActivityDetectionFeatureViewModel(
            IDevice device, IValueToggleFeature feature) 
            : base(device, feature, "/Talrerio.App.Features.WFHCommsKit;component/Views/VoiceActivityDetectionFeatureResources.xaml")
        {
            valueFeature = feature;
            // The command takes no argument, so ToggleAutoAdjust acts on whatever
            // IsAutoAdjustEnabled holds when the command runs.
            ToggleAutoAdjustCommand = new RelayCommand(ToggleAutoAdjust);
            // Initialize mic input level
            MicInputLevel = new SingleValueFeatureViewModel<float>(
                device,
                feature,
                "VoiceActivityDetectionPresetVoiceEffectParameterId",
                null,
                true);
            // Initialize environment noise
            EnvironmentNoise = new SingleValueFeatureViewModel<float>(
                device,
                feature,
                "VoiceActivityDetectionPresetEnvironmentEffectParameterId",
                null,
                true);
            // Initialize mic mute delay slider
            MicMuteDelay = new SingleValueFeatureViewModel<float>(
                    device,
                    feature,
                    "VoiceActivityDetectionMuteDelayEffectParameterId",
                    null,
                    true);
            // Initialize mic type config
            MicrophoneType = new SingleValueFeatureViewModel<float>(
                device,
                feature,
                "VoiceActivityDetectionPresetMicrophoneEffectParameterId",
                null,
                false);
            // The handler keeps the local auto-adjust flag in step with changes that the device
            // pushes. OnDispose detaches it.
            feature.EffectParameterValueChangedHandler += OnEffectParameterValueChanged;
        }

        public async Task<Event_smartcomms_kit_adv> GetAnalyticsData()
        {
            // The toggle's own state is synced first, so IsEnabled below reflects the device and
            // not a stale UI value.
            await SyncSettings();

            float? get = await valueFeature.GetValueAsync<float>("VoiceActivityDetectionThresholdModeEffectParameterId", false);
            // A null read compares unequal to 3, so auto adjust is reported as off.
            IsAutoAdjustEnabled = get == PARAM_VAD_THRESHOLD_MODE_AUTO_ADJ;

            await MicInputLevel?.SyncSettings();
            // If the sub-model has no value, the analytics field stays null instead of being
            // converted to an audio-level string.
            string voiceLevel = MicInputLevel?.Value != null ? AnalyticsUtility.ToAudioLevel(MicInputLevel.Value) : null;
            await EnvironmentNoise?.SyncSettings();
            string environmentalNoise = EnvironmentNoise?.Value != null ? AnalyticsUtility.ToAudioLevel(EnvironmentNoise.Value) : null;
            // The microphone list is rebuilt here as well, so the count check below uses the
            // current package configuration even if the view was never initialized.
            await InitMicrophoneTypes();
            string micType = null;
            // The microphone type is only reported when there is a real choice. For example, a
            // configuration listing only 2 leaves just "Near", so Count is 1 and mic_type stays
            // null.
            if (MicrophoneType != null && MicrophoneTypes?.Count > 1)
            {
                await MicrophoneType?.SyncSettings();
                if (MicrophoneType?.Value != null)
                {
                    micType = AnalyticsUtility.ToMicType(MicrophoneTypes, MicrophoneType.Value);
                }
            }
            // The mute delay is reported as the raw synced float, with no level conversion.
            await MicMuteDelay?.SyncSettings();

            var settings = new Event_smartcomms_kit_adv
            {
                voice_detect = this.IsEnabled,
                voice_detect_auto = IsAutoAdjustEnabled,
                voice_level = voiceLevel,
                environmental_noise = environmentalNoise,
                mic_type = micType,
                mute_delay = MicMuteDelay?.Value,
            };

            return settings;
        }

        public override void OnDispose(bool isDisposing)
        {
            if (feature != null)
            {
                // Detaching here stops change events from reaching a disposed instance.
                valueFeature.EffectParameterValueChangedHandler -= OnEffectParameterValueChanged;
            }
            // The sub-models are disposed only on an explicit dispose, not on the finalizer path.
            if (isDisposing)
            {
                MicInputLevel?.Dispose();
                EnvironmentNoise?.Dispose();
                MicMuteDelay?.Dispose();
                MicrophoneType?.Dispose();
            }
            base.OnDispose(isDisposing);
        }

        public override async Task OnViewInitialized()
        {
            await base.OnViewInitialized();

            // The microphone list is filled before the sub-models initialize, so the type selector
            // has its choices when it first shows.
            await InitMicrophoneTypes();

            // These calls have no null guard. They rely on the constructor having created all four
            // sub-models.
            await MicInputLevel.OnViewInitialized();
            await EnvironmentNoise.OnViewInitialized();
            await MicMuteDelay.OnViewInitialized();
            await MicrophoneType.OnViewInitialized();

            // The threshold mode is read after the sub-models so the auto-adjust toggle shows the
            // device's current mode. A value of 3 sets it on, and anything else sets it off.
            float? value = await valueFeature.GetValueAsync<float>("VoiceActivityDetectionThresholdModeEffectParameterId", false);
            IsAutoAdjustEnabled = value == PARAM_VAD_THRESHOLD_MODE_AUTO_ADJ;
        }

        public async Task SetAdvancedModeAsync(bool isAdvancedMode)
        {
            // Entering advanced mode forces the manual preset (1). Leaving it writes nothing, so
            // the device keeps whatever mode it had.
            if (isAdvancedMode)
            {
                await valueFeature.SetValueAsync(PARAM_VAD_THRESHOLD_MODE_CAL_MANUAL_PRESET, "VoiceActivityDetectionThresholdModeEffectParameterId", false);
            }
        }

        private async Task InitMicrophoneTypes()
        {
            // Initialize mic type list
            PackageConfig currentModel = null;
            // The package configuration is requested by device name on every call. Nothing is
            // cached in this class.
            currentModel = await PackageConfigService.Instance.GetPackageConfigAsync(device.DeviceName, false, null, false);

            int[] intTypes = null;
            // GetAdditionalPackageInformationAs fills intTypes through the ref argument. If it
            // returns false, MicrophoneTypes keeps its previous value, which is null before the
            // first success.
            if (currentModel.GetAdditionalPackageInformationAs(
                "MicrophoneTypes",
                ref intTypes))
            {
                // Example: configured types [0, 2] keep both "Headphones" and "Near". Types [0]
                // keep only "Headphones". Integers with no matching entry are ignored.
                MicrophoneTypes = availableMicTypes.Where(e => intTypes.Contains((int)e.Value)).ToList();
            }
        }

        /// <summary>
        /// This is an async void event handler, so the event source does not wait for the device
        /// read below to finish.
        /// </summary>
        private async void OnEffectParameterValueChanged(object parameters)
        {
            // Handle event
            if (parameters is IPropertyChangedEvent eventData)
            {
                string id = eventData.GetEffectParameterId();
                switch (id)
                {
                    // Only threshold-mode changes are handled. Changes to the other parameters go
                    // to their own sub-models, and any other id falls through with no effect.
                    case "VoiceActivityDetectionThresholdModeEffectParameterId":
                        // Update local value
                        float? current = await valueFeature.GetValueAsync<float>(
                            "VoiceActivityDetectionThresholdModeEffectParameterId",
                            false);
                        // The new mode is re-read from the device rather than taken from the event
                        // payload, and then compared against 3.
                        IsAutoAdjustEnabled = current == PARAM_VAD_THRESHOLD_MODE_AUTO_ADJ;
                        break;
                }
            }
        }

        private async void ToggleAutoAdjust()
        {
            // A true flag writes auto adjust (3) and a false flag writes the manual preset (1).
            // The device's change event then reloads the flag through
            // OnEffectParameterValueChanged.
            if (IsAutoAdjustEnabled)
            {
                await valueFeature.SetValueAsync(PARAM_VAD_THRESHOLD_MODE_AUTO_ADJ, "VoiceActivityDetectionThresholdModeEffectParameterId", false);
            }
            else
            {
                await valueFeature.SetValueAsync(PARAM_VAD_THRESHOLD_MODE_CAL_MANUAL_PRESET, "VoiceActivityDetectionThresholdModeEffectParameterId", false);
            }
        }
    }
}
