/*
 * Builds an audio-effects page for one device from the aggregated render-endpoint features that
 * the device exposes. The page holds a surround slot, one slot per entry of a feature-to-parameter
 * map, and an optional smart volume entry. A master on/off feature drives IsEnabled. Switching the
 * master off snapshots and persists each effect's enabled state through UserManager product
 * settings, and effect property changes write that state back while the master is on.
 * SetOnOffAvailability locks the on/off control of the single remaining enabled item. An endpoint
 * change rebuilds all of this on the UI dispatcher and reports whether the page should be added or
 * removed.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Profiles;
using Talrerio.Platform.Profiles.Audio;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.ViewModels;
using GalaSoft.MvvmLight;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using System.Linq;

namespace ZalnoBex.UI.Framework.CMDViewModels.SBX
{
    public class BaseAcousticEnginePageViewModel : ProductPageViewModel
    {
        protected static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Lazy&lt;T&gt; with no factory builds the collection with its parameterless constructor
        /// on first access, so EffectViewModels always returns the same instance. That instance is
        /// cleared and refilled rather than replaced.
        /// </summary>
        private readonly Lazy<ObservableCollection<AggregatedFeatureViewModel>> lazyEffectViewModels = new Lazy<ObservableCollection<AggregatedFeatureViewModel>>();
        /// <summary>
        /// Grows in lockstep with lazyEffectViewModels: entry i gives the visibility of
        /// EffectViewModels[i], including padding entries for missing features.
        /// </summary>
        private readonly Lazy<ObservableCollection<Visibility>> effectVisibilities = new Lazy<ObservableCollection<Visibility>>();

        /// <summary>
        /// Maps a feature id to the effect parameter id passed to its view model. These slots
        /// follow the surround slot in EffectViewModels. InitEffetsShowOnPage runs before
        /// InitializeEffects, so a subclass can change this map before any slot is built.
        /// </summary>
        protected Dictionary<string, string> effectsShowOnPage = new Dictionary<string, string>
        {
            {"CrystalizerFeatureId", "CrystalizerLevelEffectParameterId"},
            {"XBassXFi23FeatureId", "XBassStrengthEffectParameterId"},
            { "DialogAdvantageFeatureId", "DialogAdvantageEffectParameterId" }
        };

        public ObservableCollection<AggregatedFeatureViewModel> EffectViewModels
        {
            get
            {
                return lazyEffectViewModels.Value;
            }
        }

        /// <summary>
        /// Captures the dispatcher of the thread that runs the constructor. Endpoint-change
        /// handling is queued on it.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;
        /// <summary>
        /// True only while the master switch is off. SyncEnableState then stops persisting
        /// per-effect states, so the snapshot taken by SetLastStates is kept.
        /// </summary>
        protected bool isForceOff = false;
        protected bool isMasterOnOffEnabled = false;
        protected AggregatedFeature masterOnOffFeature;

        private AggregatedSvmFeatureViewModel _smartVolumeViewModel;
        public AggregatedSvmFeatureViewModel SmartVolumeViewModel
        {
            get { return this._smartVolumeViewModel; }
            set
            {
                this._smartVolumeViewModel = value;
                this.RaisePropertyChanged(() => this.SmartVolumeViewModel);
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification. After a rebuild, binding updates come
        /// from the explicit EffectCount notification.
        /// </summary>
        public Visibility SmarVolumeVisibility { get; set; }

        protected AggregatedSpeakerConfigFeature aggregatedSpeakerConfigFeature;
        protected AudioProfileManager profileManager;

        public ObservableCollection<Visibility> EffectVisibilities
        {
            get
            {
                return effectVisibilities.Value;
            }
        }
        public int EffectCount
        {
            get
            {
                // Counts visible slots plus one for smart volume. Example: surround and
                // Crystalizer found, XBass and Dialog missing, smart volume found gives 2 + 1 = 3.
                return EffectVisibilities.Count(c => c == Visibility.Visible) + ((SmarVolumeVisibility == Visibility.Visible) ? 1 : 0);
            }
        }

        /// <summary>
        /// Get-only auto-property with no initializer, so in this class it is always false unless a
        /// subclass overrides it. While it is false, SetOnOffAvailability ignores XBass slots.
        /// </summary>
        public virtual bool IsXBassActive { get; }

        public BaseAcousticEnginePageViewModel(Device device)
            : base(device)
        {
            // Must run before InitMasterOnOff and InitializeEffects. Those set the master's
            // IsEnabled and can lead to SetLastStates, which persists through device settings.
            profileManager = ProfileManagerPool.Instance.GetAudioProfileManager(device);

            // The master is read before any effect exists. Its IsEnabled setter can reach
            // SetLastStates, which loops over empty collections, and SetOnOffAvailability, which
            // returns early because SmartVolumeViewModel is still null.
            InitMasterOnOff();
            InitEffetsShowOnPage();
            InitializeEffects();

            // Set page availibility
            if (EffectCount == 0)
            {
                // With no visible effect and no smart volume, the page is marked unavailable from
                // the start.
                this.IsPageAvailable = false;
            }
        }

        protected virtual void InitMasterOnOff()
        {
            // A null result leaves IsEnabled at its false default and attaches no toggle handler.
            masterOnOffFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "MasterOnOffFeatureId",
                                                                       EDataFlow.eRender);

            if (masterOnOffFeature != null)
            {
                this.IsEnabled = masterOnOffFeature.IsEnabled();
                masterOnOffFeature.FeatureToggledHandler += OnMasterOnOffToggled;
            }
        }

        protected virtual void OnMasterOnOffToggled(Object parameters)
        {
            // Reassigning through the property setter means the snapshot and persistence logic in
            // IsEnabled also runs when the device toggles the master itself.
            this.IsEnabled = masterOnOffFeature.IsEnabled();
        }

        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            // Run it under main UI thread
            mainThreadDispatcher.BeginInvoke(new Action(() =>
            {
                Logger.Debug("AcousticEnginePageViewModel OnSelectedEndpointsChanged start");
                // Unregister call backs and properties
                if (masterOnOffFeature != null)
                {
                    // The handler is detached before InitMasterOnOff attaches it again, so a
                    // repeated endpoint change does not stack duplicate handlers.
                    masterOnOffFeature.FeatureToggledHandler -= OnMasterOnOffToggled;
                }
                InitMasterOnOff();

                foreach (var effect in EffectViewModels)
                {
                    // Old view models are deactivated before the collections are emptied.
                    effect.IsActive = false;
                }
                EffectViewModels.Clear();
                EffectVisibilities.Clear();
                SmartVolumeViewModel = null;
                SmarVolumeVisibility = System.Windows.Visibility.Collapsed;

                InitializeEffects();

                // EffectCount is computed, so its change has to be announced by hand once the
                // rebuild has finished.
                this.RaisePropertyChanged(() => EffectCount);

                bool pageAvailable = EffectCount != 0;
                // Check availability
                if (IsPageAvailable != pageAvailable)
                {
                    // An event is raised only when availability actually flips. Rebuilds that
                    // leave the page available or unavailable raise nothing.
                    this.IsPageAvailable = pageAvailable;
                    var eventType = pageAvailable ? ProductPageViewModelEventType.Added : ProductPageViewModelEventType.Removed;
                    ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(eventType, "resAcEngineUpperCase"));
                    Logger.Debug("AcousticEnginePageViewModel OnSelectedEndpointsChanged done");
                }
            }), System.Windows.Threading.DispatcherPriority.DataBind);
        }

        protected override void OnUILanguageChanged()
        {
            foreach (AggregatedFeatureViewModel feature in EffectViewModels)
            {
                // Reassigns each slot's FeatureId to its current value. This runs that property's
                // setter again without changing the id.
                feature.FeatureId = feature.FeatureId;
            }
        }

        private void EnrichViewModels(string featureId, string effectId)
        {
            var feature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, featureId, EDataFlow.eRender);

            if (null == feature)
            {
                // A missing feature still takes a slot. It gets a collapsed visibility and an
                // empty view model, so later slots keep their indexes and visibilities stay
                // aligned with view models.
                EffectVisibilities.Add(Visibility.Collapsed);
                // Padding in the middle, otherwise, the list will scroll up
                EffectViewModels.Add(new AggregatedFeatureViewModel());
                return;
            }

            EffectVisibilities.Add(Visibility.Visible);
            AggregatedFeatureViewModel featureViewModel = new AggregatedFeatureViewModel(
                feature,
                effectId);
            featureViewModel.FeatureId = featureId;

            EffectViewModels.Add(featureViewModel);
        }

        private void InitializeEffects()
        {
            // Removes SyncEnableState from whatever entries currently exist. After an endpoint
            // change the collections are already empty, so only the constructor's first call and
            // later rebuilds differ here.
            UnregisterCallbacks();

            var selectionService = DeviceEndpointSelectionService.Instance;

            //set string for cmms on the page based on deviceName
            if ("SBX720" == device.DeviceName || "SBXOffline" == device.DeviceName)
            {
                // Both branches fill slot 0 with the same surround parameter id. Only the feature
                // id depends on the device name.
                EnrichViewModels("ImmersionFeatureId", "CmssSurroundEffectParameterId");
            }
            else
            {
                EnrichViewModels("CMSSSurroundFeatureId", "CmssSurroundEffectParameterId");
            }

            foreach (var key in effectsShowOnPage.Keys)
            {
                EnrichViewModels(key, effectsShowOnPage[key]);
            }

            var svmFeature = selectionService.GetAggregatedFeature(
                    device,
                    "SVMFeatureId",
                    EDataFlow.eRender);
            if (null != svmFeature)
            {
                // Uses an as-cast, so a feature that is not an AggregatedSvmFeature reaches the
                // view model constructor as null.
                this.SmartVolumeViewModel = new AggregatedSvmFeatureViewModel(svmFeature as AggregatedSvmFeature, "SmartVolumeEffectParameterId");
                this.SmarVolumeVisibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.SmarVolumeVisibility = System.Windows.Visibility.Collapsed;
                this.SmartVolumeViewModel = null;
            }

            aggregatedSpeakerConfigFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device);
            if (aggregatedSpeakerConfigFeature != null)
            {
                aggregatedSpeakerConfigFeature.SpeakerConfigChangedHandler += new SpeakerConfigChangedDelegate(OnSpeakerConfigFeatureChange);
            } else
            {
                // Without a speaker-config feature the method stops here. Saved states are not
                // loaded, SyncEnableState is not attached and availability is not computed.
                return;
            }

            // Saved states are loaded before callbacks are attached, so setting LastEnabled here
            // does not reach SyncEnableState.
            GetLastStates();
            RegisterCallbacks();

            SetOnOffAvailability();
        }

        protected virtual void OnSpeakerConfigFeatureChange(Object parameters)
        {
            // IsXBassActive may depend on speaker configuration in subclasses. Availability is
            // recomputed because its count honours that flag.
            this.RaisePropertyChanged(() => IsXBassActive);
            SetOnOffAvailability();
        }

        protected virtual void InitEffetsShowOnPage()
        {
        }

        public virtual bool IsEnabled
        {
            get { return isMasterOnOffEnabled; }
            set
            {
                // Assigning the current value does nothing. No snapshot is taken, the feature is
                // not written and no notification is raised.
                if (isMasterOnOffEnabled != value)
                {
                    isMasterOnOffEnabled = value;

                    if (isMasterOnOffEnabled == false)
                    {
                        // The snapshot is taken before isForceOff is set and before the feature is
                        // disabled. It records states as they stood while the master was still on.
                        SetLastStates();
                        isForceOff = true;
                    }
                    else
                    {
                        isForceOff = false;
                    }

                    masterOnOffFeature.SetEnabled(value);
                    SetOnOffAvailability();
                    this.RaisePropertyChanged(() => IsEnabled);
                }
            }
        }


        public bool IsD3d9on12Active
        {
            get
            {
                // Enumerates the current process's loaded modules on every read and matches the
                // module name exactly. The result is true when a match is found.
                ProcessModule module = Process.GetCurrentProcess().Modules.Cast<ProcessModule>().FirstOrDefault(m => m.ModuleName == "d3d9on12.dll");
                return (module != null);
            }
        }

        private void SyncEnableState(Object sender, PropertyChangedEventArgs e)
        {
            // Any property change on a slot reaches this handler. The state is saved only while
            // the master is on and not forced off.
            if (isMasterOnOffEnabled && !isForceOff)
            {
                if (sender is AggregatedFeatureViewModel)
                {
                    switch ((sender as AggregatedFeatureViewModel).FeatureId)
                    {
                        case "CMSSSurroundFeatureId":
                        case "ImmersionFeatureId":
                            // Indexes follow the order in which InitializeEffects added slots: the
                            // surround or immersion slot first, then the map entries.
                            EffectViewModels[0].LastEnabled = EffectViewModels[0].IsEnabled;
                            UserManager.Instance.GetProductSettings(device.DeviceName)?.SetLastAEEnabled(EffectViewModels[0].FeatureId, EffectViewModels[0].LastEnabled);
                            break;
                        case "CrystalizerFeatureId":
                            EffectViewModels[1].LastEnabled = EffectViewModels[1].IsEnabled;
                            UserManager.Instance.GetProductSettings(device.DeviceName)?.SetLastAEEnabled(EffectViewModels[1].FeatureId, EffectViewModels[1].LastEnabled);
                            break;
                        case "XBassXFi23FeatureId":
                            EffectViewModels[2].LastEnabled = EffectViewModels[2].IsEnabled;
                            UserManager.Instance.GetProductSettings(device.DeviceName)?.SetLastAEEnabled(EffectViewModels[2].FeatureId, EffectViewModels[2].LastEnabled);
                            break;
                        // This id is treated as the XBass slot, index 2, like XBassXFi23FeatureId.
                        case "BassMgmtXBassEnableAttributeId":
                            EffectViewModels[2].LastEnabled = EffectViewModels[2].IsEnabled;
                            UserManager.Instance.GetProductSettings(device.DeviceName)?.SetLastAEEnabled(EffectViewModels[2].FeatureId, EffectViewModels[2].LastEnabled);
                            break;
                        case "DialogAdvantageFeatureId":
                            EffectViewModels[3].LastEnabled = EffectViewModels[3].IsEnabled;
                            UserManager.Instance.GetProductSettings(device.DeviceName)?.SetLastAEEnabled(EffectViewModels[3].FeatureId, EffectViewModels[3].LastEnabled);
                            break;
                        case "SVMFeatureId":
                            SmartVolumeViewModel.LastEnabled = SmartVolumeViewModel.IsEnabled;
                            UserManager.Instance.GetProductSettings(device.DeviceName)?.SetLastAEEnabled(SmartVolumeViewModel.FeatureId, SmartVolumeViewModel.LastEnabled);
                            break;
                        default:
                            break;
                    }
                }
            }

            // Availability is recomputed on every slot change while the master is on, even for ids
            // the switch ignores.
            if (isMasterOnOffEnabled)
            {
                SetOnOffAvailability();
            }
        }

        private void RegisterCallbacks()
        {
            for (var index = 0; index < EffectViewModels.Count; index++)
            {
                // Pairs with UnregisterCallbacks. Each rebuild detaches the handler before slots
                // are replaced and reattaches it afterwards.
                EffectViewModels[index].PropertyChanged += SyncEnableState;
            }

            if (SmartVolumeViewModel != null)
            {
                SmartVolumeViewModel.PropertyChanged += SyncEnableState;
            }
        }

        private void UnregisterCallbacks()
        {
            for (var index = 0; index < EffectViewModels.Count; index++)
            {
                EffectViewModels[index].PropertyChanged -= SyncEnableState;
            }

            if (SmartVolumeViewModel != null)
            {
                SmartVolumeViewModel.PropertyChanged -= SyncEnableState;
            }
        }

        private void GetLastStates()
        {
            for (var index = 0; index < EffectViewModels.Count; index++)
            {
                var effectViewModel = EffectViewModels[index];
                // Entries whose FeatureId is null are neither restored nor logged.
                if (effectViewModel.FeatureId != null)
                {
                    // If there are no product settings, the null-conditional yields null, the
                    // comparison with true fails, and the current IsEnabled becomes the fallback.
                    if (UserManager.Instance.GetProductSettings(device.DeviceName)?.IsLastAEStateExist(effectViewModel.FeatureId) == true)
                    {
                        effectViewModel.LastEnabled = UserManager.Instance.GetProductSettings(device.DeviceName).GetLastAEEnabled(effectViewModel.FeatureId);

                        Logger.Info(string.Format("Feature {0} LastEnabled is {1}", effectViewModel.FeatureId,
                            effectViewModel.LastEnabled));
                    }
                    else
                    {
                        effectViewModel.LastEnabled = effectViewModel.IsEnabled;
                    }
                    Logger.Info(string.Format("Feature {0} IsEnabled is {1}", effectViewModel.FeatureId,
                        effectViewModel.IsEnabled));
                }
            }
            if (SmartVolumeViewModel != null && SmartVolumeViewModel.FeatureId != null)
            {
                if (UserManager.Instance.GetProductSettings(device.DeviceName)?.IsLastAEStateExist(SmartVolumeViewModel.FeatureId) == true)
                {
                    SmartVolumeViewModel.LastEnabled = UserManager.Instance.GetProductSettings(device.DeviceName).GetLastAEEnabled(SmartVolumeViewModel.FeatureId);
                }
                else
                {
                    SmartVolumeViewModel.LastEnabled = SmartVolumeViewModel.IsEnabled;
                }
            }
        }

        protected virtual void SetLastStates()
        {
            // Runs for every slot, including padding entries, and persists each one under its
            // FeatureId.
            for (var index = 0; index < EffectViewModels.Count; index++)
            {
                AggregatedFeatureViewModel effectViewModel = EffectViewModels[index];
                effectViewModel.LastEnabled = effectViewModel.IsEnabled;

                // When no product settings exist, LastEnabled is still updated in memory but
                // nothing is stored.
                UserManager.Instance.GetProductSettings(device.DeviceName)?.SetLastAEEnabled(effectViewModel.FeatureId, effectViewModel.LastEnabled);
            }
            if (SmartVolumeViewModel == null)
            {
                return;
            }
            SmartVolumeViewModel.LastEnabled = SmartVolumeViewModel.IsEnabled;
            UserManager.Instance.GetProductSettings(device.DeviceName)?.SetLastAEEnabled(SmartVolumeViewModel.FeatureId, SmartVolumeViewModel.LastEnabled);
        }

        public virtual void ResetLastStates()
        {
            // The base implementation does nothing. Subclasses may override it.
            return;
        }

        protected virtual void SetOnOffAvailability()
        {
            // The lock rules need smart volume. Without it, no slot's IsOnOffAvailable is changed.
            if (SmartVolumeViewModel == null)
            {
                return;
            }

            var enabledFeatures = 0;
            foreach (var effectViewModel in EffectViewModels)
            {
                // XBass slots are left out of the count while IsXBassActive is false. An enabled
                // but inactive XBass does not count as a remaining effect.
                if ((effectViewModel.FeatureId == "XBassXFi23FeatureId"
                    || effectViewModel.FeatureId == "BassMgmtXBassEnableAttributeId")
                    && !IsXBassActive)
                {
                    continue;
                }
                if (effectViewModel.IsEnabled)
                {
                    enabledFeatures++;
                }
            }

            // Example: only surround on and smart volume off gives a count of 1, so the first
            // enabled slot, surround, gets IsOnOffAvailable false.
            if (enabledFeatures == 1 && !SmartVolumeViewModel.IsEnabled)
            {
                var effectViewModel = EffectViewModels.FirstOrDefault(p => p.IsEnabled);
                effectViewModel.IsOnOffAvailable = false;
            }
            else if (enabledFeatures == 0 && SmartVolumeViewModel.IsEnabled)
            {
                // With no effect counted and only smart volume on, smart volume's switch is the
                // one locked.
                SmartVolumeViewModel.IsOnOffAvailable = false;
            }
            else
            {
                // In every other case all switches are unlocked. Example: two effects on gives a
                // count of 2 and lands here.
                foreach (var effectViewModel in EffectViewModels)
                {
                    effectViewModel.IsOnOffAvailable = true;
                }
                SmartVolumeViewModel.IsOnOffAvailable = true;
            }
        }
    }
}
