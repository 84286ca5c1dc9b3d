/*
 * Drives the voice page for a device's capture endpoint. QueryFeatures looks up noise reduction,
 * echo cancellation, smart volume, mic EQ, voice focus and master on/off, records which of them
 * exist in the Has* flags, seeds state from the device and subscribes to change events. Each
 * switch has a Set command that writes the current property to the device and a Toggle command
 * that writes its inverse. The device's toggled events flow back through the Get* handlers into
 * the properties. The page is available when at least one of the five voice features exists.
 * Endpoint changes rerun the query on the dispatcher thread, and an event is raised only if
 * availability changes.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.MB.ViewModels.Equalizer;
using ZalnoBex.UI.Framework.ViewModels;
using GalaSoft.MvvmLight;
using System.Windows.Input;
using System.Windows.Threading;

namespace ZalnoBex.MB.ViewModels.Voice
{
    public class VoiceClarityPageViewModel : ProductPageViewModel
    {
        /// <summary>
        /// Backing fields written by the Get* handlers through their properties, which notify on
        /// every assignment, whether the value changed or not.
        /// </summary>
        private bool isNoiseReductionEnabled;
        private bool isEchoCancellationEnabled;
        private bool isSmartVolumeEnabled;
        private bool isMicEqEnabled;
        private bool isVoiceFocusEnabled;
        /// <summary>
        /// Backing field for VoiceFocusWedgeAngle. It is written directly when a value is read from
        /// the device, so that value is not sent back.
        /// </summary>
        private float voiceFocusWedgeAngle;
        protected bool isMasterOnOffEnabled;
        /// <summary>
        /// Created again in QueryFeatures each time a mic EQ feature is found.
        /// </summary>
        private PresetViewModel micEqViewModel;

        public PresetViewModel MicEqViewModel { get { return micEqViewModel; } }
        public ICommand MuteCommand { get; set; }

        /// <summary>
        /// These private setters raise no change notification; OnSelectedEndpointsChanged raises
        /// them after each requery.
        /// </summary>
        public bool HasNoiseReductionFeature { get; private set; }
        public bool HasEchoCancellationFeature { get; private set; }
        public bool HasSmartVolumeFeature { get; private set; }
        public bool HasMicEqFeature { get; private set; }
        public bool HasVoiceFocusFeature { get; private set; }
        /// <summary>
        /// Set from the wedge-angle parameter's range config when voice focus is found.
        /// </summary>
        public float MinVoiceFocusWedgeAngle { get; private set; }
        public float MaxVoiceFocusWedgeAngle { get; private set; }
        /// <summary>
        /// Each command pair is created in QueryFeatures only for a feature that exists. The plain
        /// command pushes the property's value, and the Toggle command pushes its inverse.
        /// </summary>
        public virtual RelayCommand NoiseReductionCommand { get; set; }
        public virtual RelayCommand EchoCancelCommand { get; set; }
        public virtual RelayCommand SmartVolumeCommand { get; set; }
        public virtual RelayCommand VoiceFocusCommand { get; set; }
        public virtual RelayCommand NoiseReductionToggleCommand { get; set; }
        public virtual RelayCommand EchoCancelToggleCommand { get; set; }
        public virtual RelayCommand SmartVolumeToggleCommand { get; set; }
        public virtual RelayCommand VoiceFocusToggleCommand { get; set; }

        /// <summary>
        /// The current feature instances, kept so their handlers can be detached before a requery
        /// replaces them.
        /// </summary>
        protected AggregatedFeature noiseFeature;
        protected AggregatedFeature echoFeature;
        protected AggregatedFeature svmFeature;
        protected AggregatedFeature micEqFeature;
        protected AggregatedFeature voiceFocusFeature;

        protected AggregatedFeature masterOnOffFeature;

        /// <summary>
        /// Dispatcher of the constructing thread, used to run the requeries triggered by endpoint
        /// changes.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;

        /// <summary>
        /// True if NoiseReduction is enabled otherwise false
        /// </summary>
        public bool IsNoiseReductionEnabled
        {
            get
            {
                return isNoiseReductionEnabled;
            }
            set
            {
                isNoiseReductionEnabled = value;
                RaisePropertyChanged(() => IsNoiseReductionEnabled);
            }
        }

        /// <summary>
        /// True if EchoCancellation is enabled otherwise false
        /// </summary>
        public bool IsEchoCancellationEnabled
        {
            get
            {
                return isEchoCancellationEnabled;
            }
            set
            {
                isEchoCancellationEnabled = value;
                RaisePropertyChanged(() => IsEchoCancellationEnabled);
            }
        }

        /// <summary>
        /// True if SmartVolume is enabled otherwise false
        /// </summary>
        public bool IsSmartVolumeEnabled
        {
            get
            {
                return isSmartVolumeEnabled;
            }
            set
            {
                isSmartVolumeEnabled = value;
                RaisePropertyChanged(() => IsSmartVolumeEnabled);
            }
        }

        /// <summary>
        /// True is MicEq enabled otherwise false
        /// </summary>
        public bool IsMicEqEnabled
        {
            get
            {
                return isMicEqEnabled;
            }
            set
            {
                isMicEqEnabled = value;
                RaisePropertyChanged(() => IsMicEqEnabled);
            }
        }

        /// <summary>
        /// True is VoiceFocus enabled otherwise false
        /// </summary>
        public bool IsVoiceFocusEnabled
        {
            get
            {
                return isVoiceFocusEnabled;
            }
            set
            {
                isVoiceFocusEnabled = value;
                RaisePropertyChanged(() => IsVoiceFocusEnabled);
            }
        }

        /// <summary>
        /// Get or set value of VoiceFocusWedgeAngle
        /// </summary>
        public float VoiceFocusWedgeAngle
        {
            get
            {
                return voiceFocusWedgeAngle;
            }
            // Assigning the property sends the angle to the device before notifying; device-side
            // changes write the field instead and bypass this setter.
            set
            {
                voiceFocusWedgeAngle = value;
                SetVoiceFocusWedgeAngle();
                RaisePropertyChanged(() => VoiceFocusWedgeAngle);
            }
        }

        public bool IsEnabled
        {
            get
            {
                return isMasterOnOffEnabled;
            }
            // Unlike GetMasterOnOffState, this setter calls SetEnabled on every assignment, even
            // when the value is unchanged.
            set
            {
                isMasterOnOffEnabled = value;
                masterOnOffFeature.SetEnabled(value);
                RaisePropertyChanged(() => IsEnabled);
            }
        }

        public VoiceClarityPageViewModel(Device device) : base(device)
        {
            // The page is available only if at least one of the five voice features exists; master
            // on/off does not count.
            IsPageAvailable = QueryFeatures();
        }

        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            // Invoke runs the requery synchronously on the captured dispatcher at DataBind
            // priority.
            mainThreadDispatcher.Invoke(() =>
            {
                bool enableState = QueryFeatures();
                // The enable or disable event fires only when availability flips.
                if(IsPageAvailable != enableState)
                {
                    IsPageAvailable = enableState;
                    ProductPageViewModelEventType type = enableState
                    ? ProductPageViewModelEventType.ProductPageViewModelEnableEvent
                    : ProductPageViewModelEventType.ProductPageViewModelDisableEvent;
                    ProductPageViewModelEventOccurred(
                        this, new ProductPageViewModelEvent(type, "resClarityUpperCase"));
                }
                // The Has* flags are raised after every requery because their setters do not
                // notify.
                RaisePropertyChanged(() => HasNoiseReductionFeature);
                RaisePropertyChanged(() => HasEchoCancellationFeature);
                RaisePropertyChanged(() => HasSmartVolumeFeature);
                RaisePropertyChanged(() => HasMicEqFeature);
                RaisePropertyChanged(() => HasVoiceFocusFeature);
            }, DispatcherPriority.DataBind);
        }

        protected bool QueryFeatures()
        {
            EDataFlow dataFlow = EDataFlow.eCapture;
            DeviceEndpointSelectionService service = DeviceEndpointSelectionService.Instance;

            // Clears every Has* flag first, so any feature absent from the new endpoint reads
            // false.
            SetAllFeaturesInvalid();
            bool firstEnabled = false;

            if (noiseFeature != null)
            {
                // Detaches from the previous instance before it is replaced. The old feature then
                // no longer calls GetNoiseReductionState, and the handler is not added twice if
                // the service returns the same instance.
                noiseFeature.FeatureToggledHandler -= GetNoiseReductionState;
            }
            noiseFeature = service.GetAggregatedFeature(device, "NoiseReductionFeatureId", dataFlow);
            if (noiseFeature != null)
            {
                firstEnabled = true;
                HasNoiseReductionFeature = true;
                // Reads the current state once before subscribing, so the property is correct even
                // if no toggle event ever arrives.
                GetNoiseReductionState(null);
                noiseFeature.FeatureToggledHandler += GetNoiseReductionState;
                NoiseReductionCommand = new RelayCommand(SetNoiseReductionState);
                NoiseReductionToggleCommand = new RelayCommand(ToggleNoiseReductionState);
            }

            if (echoFeature != null)
            {
                echoFeature.FeatureToggledHandler -= GetEchoCancelState;
            }
            echoFeature = service.GetAggregatedFeature(device, "AECFeatureId", dataFlow);
            if (echoFeature != null)
            {
                firstEnabled = true;
                HasEchoCancellationFeature = true;
                GetEchoCancelState(null);
                echoFeature.FeatureToggledHandler += GetEchoCancelState;
                EchoCancelCommand = new RelayCommand(SetEchoCancelState);
                EchoCancelToggleCommand = new RelayCommand(ToggleEchoCancelState);
            }

            if (svmFeature != null)
            {
                svmFeature.FeatureToggledHandler -= GetSmartVolumetate;
            }
            svmFeature = service.GetAggregatedFeature(device, "MicSVMFeatureId", dataFlow);
            if (svmFeature != null)
            {
                firstEnabled = true;
                HasSmartVolumeFeature = true;
                GetSmartVolumetate(null);
                svmFeature.FeatureToggledHandler += GetSmartVolumetate;
                SmartVolumeCommand = new RelayCommand(SetSmartVolumetate);
                SmartVolumeToggleCommand = new RelayCommand(ToggleSmartVolumeState);
            }

            // Mic EQ only gets a PresetViewModel; no handler is attached here and none is detached
            // beforehand.
            micEqFeature = service.GetAggregatedFeature(device, "MicEqFeatureId", dataFlow);
            if (micEqFeature != null)
            {
                firstEnabled = true;
                micEqViewModel = new PresetViewModel(device, "VoiceEq", micEqFeature);
                HasMicEqFeature = true;
            }
 
            if (voiceFocusFeature != null)
            {
                voiceFocusFeature.FeatureToggledHandler -= GetVoiceFocusState;
                voiceFocusFeature.EffectParameterValueChangedHanlder -= OnVoiceFocusWedgeAngleChanged;
            }
            voiceFocusFeature = service.GetAggregatedFeature(device, "VoiceFocusFeatureId", dataFlow);
            if (voiceFocusFeature != null)
            {
                firstEnabled = true;
                HasVoiceFocusFeature = true;
                GetVoiceFocusState(null);
                voiceFocusFeature.FeatureToggledHandler += GetVoiceFocusState;
                VoiceFocusCommand = new RelayCommand(SetVoiceFocusState);
                VoiceFocusToggleCommand = new RelayCommand(ToggleVoiceFocusState);
                // Min and Max come from the wedge-angle parameter's range config and are read
                // before the current value.
                EffectParameterRangeConfig<float> rangeConfig = voiceFocusFeature.GetRangeConfig<float>("VoiceFocusWedgeAngleParameterId");
                MaxVoiceFocusWedgeAngle = rangeConfig.Max;
                MinVoiceFocusWedgeAngle = rangeConfig.Min;
                // Assigned to the field rather than the property, so the value just read is not
                // written straight back to the device; the change is raised explicitly below.
                voiceFocusWedgeAngle = GetVoiceFocusWedgeAngle();
                voiceFocusFeature.EffectParameterValueChangedHanlder += OnVoiceFocusWedgeAngleChanged;
                RaisePropertyChanged(() => VoiceFocusWedgeAngle);
            }

            // Master on/off is looked up again like the others, but it does not affect the return
            // value.
            if (masterOnOffFeature != null)
            {
                masterOnOffFeature.FeatureToggledHandler -= GetMasterOnOffState;
            }
            masterOnOffFeature = service.GetAggregatedFeature(device, "MasterOnOffFeatureId", dataFlow);
            if (masterOnOffFeature != null)
            {
                // Seeded through the field, so no SetEnabled call goes back to the device.
                this.isMasterOnOffEnabled = masterOnOffFeature.IsEnabled();
                masterOnOffFeature.FeatureToggledHandler += GetMasterOnOffState;
            }

            return firstEnabled;
        }

        private void SetAllFeaturesInvalid()
        {
            HasNoiseReductionFeature = false;
            HasEchoCancellationFeature = false;
            HasSmartVolumeFeature = false;
            HasMicEqFeature = false;
            HasVoiceFocusFeature = false;
        }

        /// <summary>
        /// Updates the field and notifies without going through IsEnabled, so a device toggle is
        /// not echoed back through SetEnabled.
        /// </summary>
        protected void GetMasterOnOffState(object paras)
        {
            this.isMasterOnOffEnabled = masterOnOffFeature.IsEnabled();
            RaisePropertyChanged(() => IsEnabled);
        }

        /// <summary>
        /// Device-to-view handlers: each copies its feature's enabled state into the matching
        /// property, which raises the change for the UI.
        /// </summary>
        private void GetNoiseReductionState(object paras)
        {
            IsNoiseReductionEnabled = noiseFeature.IsEnabled();
        }

        private void GetEchoCancelState(object paras)
        {
            IsEchoCancellationEnabled = echoFeature.IsEnabled();
        }

        private void GetSmartVolumetate(object paras)
        {
            IsSmartVolumeEnabled = svmFeature.IsEnabled();
        }

        private void GetVoiceFocusState(object paras)
        {
            IsVoiceFocusEnabled = voiceFocusFeature.IsEnabled();
        }

        /// <summary>
        /// View-to-device commands send the property's current value to the feature; the command
        /// itself does not change the property.
        /// </summary>
        private void SetNoiseReductionState(object paras)
        {
            noiseFeature.SetEnabled(IsNoiseReductionEnabled);
        }
        private void SetEchoCancelState(object paras)
        {
            echoFeature.SetEnabled(IsEchoCancellationEnabled);
        }
        private void SetSmartVolumetate(object paras)
        {
            svmFeature.SetEnabled(IsSmartVolumeEnabled);
        }
        private void SetVoiceFocusState(object paras)
        {
            voiceFocusFeature.SetEnabled(IsVoiceFocusEnabled);
        }

        /// <summary>
        /// Sends the inverse of the property without setting it. For example, with noise reduction
        /// shown as true this calls SetEnabled(false), and IsNoiseReductionEnabled becomes false
        /// only when the feature's toggled event reaches GetNoiseReductionState.
        /// </summary>
        private void ToggleNoiseReductionState(object paras)
        {
            noiseFeature.SetEnabled(!IsNoiseReductionEnabled);
        }
        private void ToggleEchoCancelState(object paras)
        {
            echoFeature.SetEnabled(!IsEchoCancellationEnabled);
        }
        private void ToggleSmartVolumeState(object paras)
        {
            svmFeature.SetEnabled(!IsSmartVolumeEnabled);
        }
        private void ToggleVoiceFocusState(object paras)
        {
            voiceFocusFeature.SetEnabled(!IsVoiceFocusEnabled);
        }

        /// <summary>
        /// Handles a device-side parameter change: refreshes the field from the device and
        /// notifies, bypassing the setter so nothing is written back.
        /// </summary>
        private void OnVoiceFocusWedgeAngleChanged(object paras)
        {
            voiceFocusWedgeAngle = GetVoiceFocusWedgeAngle();
            RaisePropertyChanged(() => VoiceFocusWedgeAngle);
        }

        /// <summary>
        /// Both wedge-angle accessors use the VoiceFocusWedgeAngleParameterId parameter and need
        /// voiceFocusFeature to be set.
        /// </summary>
        private float GetVoiceFocusWedgeAngle()
        {
            return voiceFocusFeature.GetValue<float>("VoiceFocusWedgeAngleParameterId");
        }
        private void SetVoiceFocusWedgeAngle()
        {
            voiceFocusFeature.SetValue(voiceFocusWedgeAngle, "VoiceFocusWedgeAngleParameterId");
        }
    }
}
