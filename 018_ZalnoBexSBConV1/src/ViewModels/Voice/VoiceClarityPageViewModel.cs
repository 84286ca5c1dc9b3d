/*
 * Backs the voice clarity page: it looks up noise reduction, echo cancellation and other voice
 * effects on the device's selected capture endpoint, mirrors their on/off state into bindable
 * properties, and exposes commands that push or invert those states on the device. QueryFeatures
 * runs at construction and again, on the captured dispatcher, whenever the selected endpoints
 * change; it swaps the feature objects, re-hooks their toggle callbacks and reports whether any
 * feature exists. A master IsEnabled switch spans noise reduction, echo cancellation and smart
 * volume. Switching it off saves and persists, per device name, the three states before forcing
 * them off, and switching it on restores the saved states. SyncEnableState, hooked to each toggle
 * of those three features, keeps the master switch in line with their state, using the isForceOff
 * flag to ignore the toggles caused by a forced shutdown.
 */
using System.Windows.Input;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.MB.Utilities;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Storage;
using GalaSoft.MvvmLight;
using System.Windows.Threading;

namespace ZalnoBex.SBConV1.ViewModels.Voice
{
    [ViewModel("ZalnoBex.SBConV1.Views.Voice.VoiceClarityPage")]
    public class VoiceClarityPageViewModel : ProductPageViewModel
    {
        /// <summary>
        /// Hold last clariy states before master state is set as disabled
        /// To make sure re-enable has the same state as before
        /// </summary>
        private bool lastNoiseReductionEnabled = false;
        private bool lastEchoCancellationEnabled = false;
        private bool lastSmartVolumeEnabled = false;

        #region Properties

        public ICommand MuteCommand { get; set; }

        /// <summary>
        /// Backing field of the master switch, also written directly by QueryFeatures and
        /// SyncEnableState without change notification, so it can differ from what the view last
        /// received until IsEnabled is raised.
        /// </summary>
        private bool isEnabled = false;

        /// <summary>
        /// Set when the master switch is turned off and cleared by SyncEnableState once all three
        /// features read off. While it is set, intermediate toggle callbacks neither save states
        /// nor notify IsEnabled, so a partly disabled set is not stored as the last state.
        /// </summary>
        private bool isForceOff = false;

        public bool HasNoiseReductionFeature { get; protected set; }
        public bool HasEchoCancellationFeature { get; private set; }
        public bool HasSmartVolumeFeature { get; private set; }
        public bool HasMicEqFeature { get; private set; }
        public bool HasVoiceFocusFeature { get; private set; }

        /// <summary>
        /// Each feature field is null when the selected capture endpoint does not offer that
        /// feature; the Get, Set and Toggle methods dereference them without a check.
        /// </summary>
        protected AggregatedFeature noiseFeature;
        protected AggregatedFeature echoFeature;
        protected AggregatedFeature svmFeature;
        protected AggregatedFeature micEqFeature;
        protected AggregatedFeature voiceFocusFeature;

        protected AggregatedFeature masterOnOffFeature;
       
        private bool isNoiseReductionEnabled = false;
        private bool isEchoCancellationEnabled = false;
        private bool isSmartVolumeEnabled = false;
        private bool isMicEqEnabled = false;
        private bool isVoiceFocusEnabled = false;
        private float voiceFocusWedgeAngle = default(float);
        /// <summary>
        /// Slider bounds for the wedge angle, taken from the feature's range config for the wedge
        /// angle parameter.
        /// </summary>
        public float MinVoiceFocusWedgeAngle { get; private set; }
        public float MaxVoiceFocusWedgeAngle { get; private set; }

        /// <summary>
        /// Set commands send the current property value to the device, so the bound property must
        /// already hold the new value when the command runs.
        /// </summary>
        public virtual RelayCommand NoiseReductionCommand { get; set; }
        public virtual RelayCommand EchoCancelCommand { get; set; }
        public virtual RelayCommand SmartVolumeCommand { get; set; }
        public virtual RelayCommand VoiceFocusCommand { get; set; }

        /// <summary>
        /// Toggle commands send the inverse of the current property without changing it; the
        /// property follows only when the feature's toggle callback calls the matching Get method.
        /// </summary>
        public virtual RelayCommand NoiseReductionToggleCommand { get; set; }
        public virtual RelayCommand EchoCancelToggleCommand { get; set; }
        public virtual RelayCommand SmartVolumeToggleCommand { get; set; }
        public virtual RelayCommand VoiceFocusToggleCommand { get; set; }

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

        public float VoiceFocusWedgeAngle
        {
            get
            {
                return voiceFocusWedgeAngle;
            }
            set
            {
                // The field is written before SetVoiceFocusWedgeAngle because that method sends
                // the field, not the incoming value.
                voiceFocusWedgeAngle = value;
                SetVoiceFocusWedgeAngle();
                RaisePropertyChanged(() => VoiceFocusWedgeAngle);
            }
        }

        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                // The equality check keeps a repeated write from re-saving states or re-sending
                // them to the device.
                if (isEnabled != value)
                {
                    isEnabled = value;
                    //Push to FW when this changes.
                    if (isEnabled)
                    {
                        // Restores the saved states rather than turning everything on. For
                        // example, after saving (true, false, false), only noise reduction is
                        // re-enabled. The null-conditional calls skip features the endpoint lacks.
                        noiseFeature?.SetEnabled(lastNoiseReductionEnabled);
                        echoFeature?.SetEnabled(lastEchoCancellationEnabled);
                        svmFeature?.SetEnabled(lastSmartVolumeEnabled);
                    }
                    else
                    {
                        //Save states before going off
                        setLastStates();

                        // Set before the SetEnabled calls so that SyncEnableState, run from the
                        // toggle callbacks those calls cause, already sees the forced shutdown.
                        isForceOff = true;

                        noiseFeature?.SetEnabled(false);
                        echoFeature?.SetEnabled(false);
                        svmFeature?.SetEnabled(false);
                    }
                    RaisePropertyChanged(() => IsEnabled);
                }
            }
        }

        #endregion

        /// <summary>
        /// Captures the dispatcher of the constructing thread, so the object must be created on the
        /// thread that owns the bound view.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;

        public VoiceClarityPageViewModel(Device device) : base(device)
        {
            // QueryFeatures also subscribes the state and sync callbacks, so the page is live as
            // soon as it is constructed.
            IsPageAvailable = QueryFeatures();
        }

        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            // Invoke runs synchronously at DataBind priority, so the feature swap and
            // notifications happen on the view's thread before this handler returns.
            mainThreadDispatcher.Invoke(() =>
            {
                // Unhooks SyncEnableState from the current feature objects before QueryFeatures
                // replaces them; afterwards the old references would be gone.
                unregisterCallbacks();

                bool isPageAvailable = QueryFeatures();

                // The event is raised only when availability flips: TalrerioProduct when a feature
                // appears, ThirdpartyProduct when the last one disappears. The parent voice page
                // rebuilds its tabs in response.
                if (IsPageAvailable != isPageAvailable)
                {
                    this.IsPageAvailable = isPageAvailable;
                    ProductPageViewModelEventType eventType = isPageAvailable ? ProductPageViewModelEventType.TalrerioProduct : ProductPageViewModelEventType.ThirdpartyProduct;
                    ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(eventType, "resClarityUpperCase"));

                }
                // The Has properties raise nothing in their setters, so the view is told of the
                // new values here.
                RaisePropertyChanged(() => HasNoiseReductionFeature);
                RaisePropertyChanged(() => HasEchoCancellationFeature);
                RaisePropertyChanged(() => HasSmartVolumeFeature);
                RaisePropertyChanged(() => HasMicEqFeature);
                RaisePropertyChanged(() => HasVoiceFocusFeature);

                registerCallbacks();
            }, DispatcherPriority.DataBind);
        }

        protected bool QueryFeatures()
        {
            EDataFlow captureDataFlow = EDataFlow.eCapture;

            DeviceEndpointSelectionService selectionService = DeviceEndpointSelectionService.Instance;
            // All Has flags start false and each is set true only when its feature is found, so a
            // feature missing from the new endpoint reads as absent.
            SetAllFeaturesInvalid();

            bool endpointAvailable = false;

            if (noiseFeature != null)
            {
                // Detaches the state callback from the previous feature object so it no longer
                // updates this page after the swap.
                noiseFeature.FeatureToggledHandler -= GetNoiseReductionState;
            }

            noiseFeature = selectionService.GetAggregatedFeature(device, "NoiseReductionFeatureId", captureDataFlow);
            if (noiseFeature != null)
            {
                endpointAvailable = true;
                HasNoiseReductionFeature = true;

                // Reads the device state once before subscribing, so the property is correct even
                // if no toggle event ever fires.
                GetNoiseReductionState(null);

                // Attached here, before registerCallbacks attaches SyncEnableState, so when
                // handlers run in the order they were added, the property is refreshed before
                // SyncEnableState reads it.
                noiseFeature.FeatureToggledHandler += GetNoiseReductionState;

                NoiseReductionCommand = new RelayCommand(SetNoiseReductionState);
                NoiseReductionToggleCommand = new RelayCommand(ToggleNoiseReductionState);
            }

            if (echoFeature != null)
            {
                echoFeature.FeatureToggledHandler -= GetEchoCancelState;
            }

            echoFeature = selectionService.GetAggregatedFeature(device, "AECFeatureId", captureDataFlow);
            if (echoFeature != null)
            {
                endpointAvailable = true;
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

            HasSmartVolumeFeature = false;
            svmFeature = null;
            if (svmFeature != null)
            {
                endpointAvailable = true;
                HasSmartVolumeFeature = true;

                GetSmartVolumetate(null);

                svmFeature.FeatureToggledHandler += GetSmartVolumetate;

                SmartVolumeCommand = new RelayCommand(SetSmartVolumetate);
                SmartVolumeToggleCommand = new RelayCommand(ToggleSmartVolumeState);
            }

            if (voiceFocusFeature != null)
            {
                voiceFocusFeature.FeatureToggledHandler -= GetVoiceFocusState;
                voiceFocusFeature.EffectParameterValueChangedHanlder -= OnVoiceFocusWedgeAngleChanged;
            }

            voiceFocusFeature = null;
            if (voiceFocusFeature != null)
            {
                endpointAvailable = true;
                HasVoiceFocusFeature = true;

                GetVoiceFocusState(null);

                voiceFocusFeature.FeatureToggledHandler += GetVoiceFocusState;

                VoiceFocusCommand = new RelayCommand(SetVoiceFocusState);
                VoiceFocusToggleCommand = new RelayCommand(ToggleVoiceFocusState);

                var config = voiceFocusFeature.GetRangeConfig<float>("VoiceFocusWedgeAngleParameterId");
                MaxVoiceFocusWedgeAngle = config.Max;
                MinVoiceFocusWedgeAngle = config.Min;

                voiceFocusWedgeAngle = GetVoiceFocusWedgeAngle();
                voiceFocusFeature.EffectParameterValueChangedHanlder += OnVoiceFocusWedgeAngleChanged;
                RaisePropertyChanged(() => VoiceFocusWedgeAngle);
            }

            // The master switch counts as on when any of noise reduction, echo cancellation or
            // smart volume is on; mic EQ and voice focus are not part of it. The field is set
            // directly, so no notification is raised here.
            isEnabled = (IsNoiseReductionEnabled || IsEchoCancellationEnabled || IsSmartVolumeEnabled);

            // Loads the persisted last states after the live states are read, replacing whatever
            // was held in memory, so a later re-enable uses the stored values for this device
            // name.
            getLastStates();

            registerCallbacks();

            // True when at least one feature was found on the capture endpoint; this becomes
            // IsPageAvailable.
            return endpointAvailable;
        }

        protected void SetAllFeaturesInvalid()
        {
            HasNoiseReductionFeature = false;
            HasEchoCancellationFeature = false;
            HasSmartVolumeFeature = false;
            HasMicEqFeature = false;
            HasVoiceFocusFeature = false;
        }

        protected void GetMasterOnOffState(object paras)
        {
            isEnabled = (IsNoiseReductionEnabled || IsEchoCancellationEnabled || IsSmartVolumeEnabled);
        }

        protected void GetNoiseReductionState(object paras)
        {
            IsNoiseReductionEnabled = noiseFeature.IsEnabled();            
        }

        protected void GetEchoCancelState(object paras)
        {
            IsEchoCancellationEnabled = echoFeature.IsEnabled();
        }

        protected void GetSmartVolumetate(object paras)
        {
            IsSmartVolumeEnabled = svmFeature.IsEnabled();
        }

        private void GetVoiceFocusState(object paras)
        {
            IsVoiceFocusEnabled = voiceFocusFeature.IsEnabled();
        }

        protected void SetNoiseReductionState(object paras)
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

        protected void ToggleNoiseReductionState(object paras)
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

        private void OnVoiceFocusWedgeAngleChanged(object paras)
        {
            // Writes the field, not the property, so a value arriving from the device is not sent
            // back to it through SetVoiceFocusWedgeAngle.
            voiceFocusWedgeAngle = GetVoiceFocusWedgeAngle();
            RaisePropertyChanged(() => VoiceFocusWedgeAngle);
        }

        private float GetVoiceFocusWedgeAngle()
        {
            return voiceFocusFeature.GetValue<float>("VoiceFocusWedgeAngleParameterId");
        }

        private void SetVoiceFocusWedgeAngle()
        {
            voiceFocusFeature.SetValue(voiceFocusWedgeAngle, "VoiceFocusWedgeAngleParameterId");
        }

        // Make sure all clarity feature state aligned to MasterSwitch state
        private void SyncEnableState(object parameters)
        {
            // Recomputed from the three properties, which the Get callbacks have updated from the
            // device.
            isEnabled = (IsNoiseReductionEnabled || IsEchoCancellationEnabled || IsSmartVolumeEnabled);
            if (isForceOff)
            {
                // During a forced shutdown, nothing is done until every feature reads off, and
                // then the flag is cleared. For example, with noise reduction and echo
                // cancellation on, the saved states are (true, true, false); the first toggle
                // still leaves echo on, so it is ignored, and the second clears the flag.
                if (!isEnabled)
                {
                    isForceOff = false;
                    return;
                }
            }
            else
            {
                // Outside a forced shutdown, any change that leaves a feature on is saved as the
                // state to restore, and IsEnabled is raised so the switch follows.
                if (isEnabled)
                {
                    setLastStates();
                }

                RaisePropertyChanged(() => IsEnabled);
            }
        }

        /// <summary>
        /// Adds SyncEnableState to each present feature alongside its Get callback. Each call adds
        /// one more subscription, so calls must be paired with unregisterCallbacks.
        /// </summary>
        private void registerCallbacks()
        {
            if (noiseFeature != null)
            {
                noiseFeature.FeatureToggledHandler += SyncEnableState;
            }

            if (echoFeature != null)
            {
                echoFeature.FeatureToggledHandler += SyncEnableState;
            }

            if (svmFeature != null)
            {
                svmFeature.FeatureToggledHandler += SyncEnableState;
            }
        }

        private void unregisterCallbacks()
        {
            if (noiseFeature != null)
            {
                noiseFeature.FeatureToggledHandler -= SyncEnableState;
            }

            if (echoFeature != null)
            {
                echoFeature.FeatureToggledHandler -= SyncEnableState;
            }

            if (svmFeature != null)
            {
                svmFeature.FeatureToggledHandler -= SyncEnableState;
            }
        }

        /// <summary>
        /// Save those 3 clarity states so that we can replicate 
        /// the state as it was if we re-enable later
        /// </summary>
        private void setLastStates()
        {
            lastNoiseReductionEnabled = IsNoiseReductionEnabled;
            lastEchoCancellationEnabled = IsEchoCancellationEnabled;
            lastSmartVolumeEnabled = IsSmartVolumeEnabled;

            // Persists the three states per device name, so getLastStates can bring them back when
            // the page is rebuilt.
            UserManager.Instance.UserSettingsIO.SetLastNoiseReductionEnabled(device.DeviceName, lastNoiseReductionEnabled);
            UserManager.Instance.UserSettingsIO.SetLastEchoCancellationEnabled(device.DeviceName, lastEchoCancellationEnabled);
            UserManager.Instance.UserSettingsIO.SetLastSmartVolumeEnabled(device.DeviceName, lastSmartVolumeEnabled);
        }

        /// <summary>
        /// Load persistent states;
        /// LastNoiseReductionEnabled，LastEchoCancellationEnabled，LastSmartVolumeEnabled.
        /// </summary>
        private void getLastStates()
        {
            lastNoiseReductionEnabled = UserManager.Instance.UserSettingsIO.GetLastNoiseReductionEnabled(device.DeviceName);
            lastEchoCancellationEnabled = UserManager.Instance.UserSettingsIO.GetLastEchoCancellationEnabled(device.DeviceName);
            lastSmartVolumeEnabled = UserManager.Instance.UserSettingsIO.GetLastSmartVolumeEnabled(device.DeviceName);
        }
    }
}
