/*
 * Builds the sound-effects page for a device's render endpoint. It looks up each effect feature
 * through DeviceEndpointSelectionService and adds one visibility and one view model per effect
 * slot to two index-aligned collections, with smart volume kept as a separate view model.
 * EffectCount counts the visible slots plus smart volume, and it decides whether the page is
 * available. When the selected endpoints change, the lists are torn down and rebuilt on the
 * dispatcher thread, and an enable or disable event is raised only if availability flipped. A
 * master on/off feature is mirrored into IsEnabled, and speaker-config changes refresh
 * IsXBassActive.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.UI.Framework.ViewModels;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace ZalnoBex.MB.ViewModels.Sound
{
    public class AcousticEnginePageViewModel : ProductPageViewModel
    {
        private bool isMasterOnOffEnabled;
        private AggregatedFeature masterOnOffFeature;

        /// <summary>
        /// Lazy with its default constructor creates an empty collection on the first read of
        /// EffectViewModels. Its entries line up by index with EffectVisibilities because
        /// EnrichViewModels adds to both in the same call.
        /// </summary>
        private Lazy<ObservableCollection<AggregatedFeatureViewModel>> lazyEffectViewModels =
            new Lazy<ObservableCollection<AggregatedFeatureViewModel>>();
        public ObservableCollection<AggregatedFeatureViewModel> EffectViewModels
        {
            get { return lazyEffectViewModels.Value; }
        }

        private AggregatedSvmFeatureViewModel _smartVolumeViewModel;
        public AggregatedSvmFeatureViewModel SmartVolumeViewModel
        {
            get { return _smartVolumeViewModel; }
            set
            {
                _smartVolumeViewModel = value;
                RaisePropertyChanged(() => SmartVolumeViewModel);
            }
        }

        /// <summary>
        /// Has no change notification of its own; EffectCount counts it, and it is reset to
        /// Collapsed on every endpoint change.
        /// </summary>
        public Visibility SmarVolumeVisibility { get; set; }

        Lazy<ObservableCollection<Visibility>> effectVisibilities =
            new Lazy<ObservableCollection<Visibility>>();
        public ObservableCollection<Visibility> EffectVisibilities
        {
            get { return effectVisibilities.Value; }
        }

        /// <summary>
        /// Counts the Visible slots and adds one for smart volume. For example, slots Visible,
        /// Collapsed, Visible, Collapsed with smart volume visible give 2 + 1 = 3. It is computed
        /// on each read, so its change has to be raised explicitly.
        /// </summary>
        public int EffectCount 
        {
            get
            {
                int ret = EffectVisibilities.Count(c => (c == Visibility.Visible));
                ret += (SmarVolumeVisibility == Visibility.Visible) ? 1 : 0;
                return ret;
            }
        }

        /// <summary>
        /// Maps each feature ID to the effect parameter ID handed to its
        /// AggregatedFeatureViewModel; InitializeEffects adds one slot per entry after the surround
        /// slot.
        /// </summary>
        Dictionary<string, string> effectsShowOnPage =
                                        new Dictionary<string, string>()
                                        {
                                            {
                                                "CrystalizerFeatureId",
                                                "CrystalizerLevelEffectParameterId"
                                            },
                                            {
                                                "XBassXFi23FeatureId",
                                                "XBassStrengthEffectParameterId"
                                            },
                                            {
                                                "DialogAdvantageFeatureId",
                                                "DialogAdvantageEffectParameterId"
                                            }
                                        };
        /// <summary>
        /// Captures the dispatcher of the thread that constructs the view model, so endpoint-change
        /// callbacks can marshal collection updates back to it.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;

        public AcousticEnginePageViewModel(Device device) : base(device)
        {
            // Get MasterOnOff property
            masterOnOffFeature = DeviceEndpointSelectionService.Instance.
                GetAggregatedFeature(device, "MasterOnOffFeatureId", EDataFlow.eRender);
            // Without a master on/off feature, IsEnabled keeps its default false and no toggle
            // handler is attached.
            if (masterOnOffFeature != null)
            {
                // Assigning through the property also calls SetEnabled when the device state
                // differs from the initial false.
                this.IsEnabled = masterOnOffFeature.IsEnabled();
                // The handler re-reads the device state; the setter's equality check makes an
                // unchanged value a no-op.
                this.masterOnOffFeature.FeatureToggledHandler += (e) => 
                {
                    this.IsEnabled = masterOnOffFeature.IsEnabled();
                };
            }

            InitializeEffects();
            // With no visible effect slot and no smart volume, the page starts out unavailable.
            if (this.EffectCount == 0)
            {
                IsPageAvailable = false;
            }
        }

        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            // Invoke runs the rebuild synchronously on the captured dispatcher at DataBind
            // priority, because the rebuilt observable collections are bound to the UI.
            mainThreadDispatcher.Invoke(() =>
            {
                // Marks each old view model inactive before both lists are cleared and rebuilt for
                // the new endpoint.
                foreach(var i in EffectViewModels)
                {
                    i.IsActive = false;
                }
                this.EffectViewModels.Clear();
                this.EffectVisibilities.Clear();
                SmartVolumeViewModel = null;
                this.SmarVolumeVisibility = System.Windows.Visibility.Collapsed;
                this.InitializeEffects();
                // EffectCount is computed, so its change is raised by hand after the rebuild.
                RaisePropertyChanged(() => EffectCount);

                bool enableState = EffectCount != 0;
                // The enable or disable event fires only when availability actually flips, not on
                // every endpoint change.
                if(IsPageAvailable != enableState)
                {
                    IsPageAvailable = enableState;
                    ProductPageViewModelEventType type = enableState
                    ? ProductPageViewModelEventType.ProductPageViewModelEnableEvent
                    : ProductPageViewModelEventType.ProductPageViewModelDisableEvent;
                    ProductPageViewModelEventOccurred(
                        this, new ProductPageViewModelEvent(type, "resAcEngineUpperCase"));
                }
            }, DispatcherPriority.DataBind);
        }

        protected override void OnUILanguageChanged()
        {
            foreach (AggregatedFeatureViewModel vm in EffectViewModels)
            {
                // Assigning each FeatureId its own value reruns the property setter, so anything
                // the setter derives is computed again after the language change.
                vm.FeatureId = vm.FeatureId;
            }
        }

        /// <summary>
        /// Adds one slot to both lists. If the render endpoint lacks the feature, the slot gets a
        /// Collapsed visibility and an empty placeholder view model. Otherwise it gets Visible and
        /// a view model bound to the feature and effect parameter. The placeholder keeps the two
        /// lists aligned by index.
        /// </summary>
        private void EnrichViewModels(string featureId, string effectId )
        {
            AggregatedFeature featureCMSS = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, featureId, EDataFlow.eRender);
            if (featureCMSS == null)
            {
                EffectVisibilities.Add(Visibility.Collapsed);
                EffectViewModels.Add(new AggregatedFeatureViewModel());
            }
            else
            {
                EffectVisibilities.Add(Visibility.Visible);
                AggregatedFeatureViewModel viewModelCMSS =
                    new AggregatedFeatureViewModel(featureCMSS, effectId);
                viewModelCMSS.FeatureId = featureId;
                EffectViewModels.Add(viewModelCMSS);
            }
        }

        private void InitializeEffects()
        {
            DeviceEndpointSelectionService service = DeviceEndpointSelectionService.Instance;

            // CMSS-3D 
            if (("SBX720" == device.DeviceName) || ("SBXOffline" == device.DeviceName))
            {
                EnrichViewModels("ImmersionFeatureId", "CmssSurroundEffectParameterId");
            }
            else
            {
                EnrichViewModels("CMSSSurroundFeatureId", "CmssSurroundEffectParameterId");
            }

            foreach (string featureName in effectsShowOnPage.Keys)
            {
                EnrichViewModels(featureName, effectsShowOnPage[featureName]);
            }

            //Svm
            AggregatedFeature aggregatedFeatureSvm =
                                service.GetAggregatedFeature(device, "SVMFeatureId", EDataFlow.eRender);
            // Smart volume stays outside the slot lists; the result of the as cast is passed on as
            // it is.
            if (aggregatedFeatureSvm != null)
            {
                SmartVolumeViewModel =
                    new AggregatedSvmFeatureViewModel(aggregatedFeatureSvm as AggregatedSvmFeature,
                                                      "SmartVolumeEffectParameterId");
                SmarVolumeVisibility = System.Windows.Visibility.Visible;
            }
            else
            {
                SmarVolumeVisibility = System.Windows.Visibility.Collapsed;
                SmartVolumeViewModel = null;
            }
            // This feature is fetched again and subscribed on every call, including each rebuild
            // from OnSelectedEndpointsChanged.
            aggregatedSpeakerConfigFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device);
            if(aggregatedSpeakerConfigFeature != null)
            {
                aggregatedSpeakerConfigFeature.SpeakerConfigChangedHandler += OnSpeakerConfigFeatureChange;
            }
        }

        AggregatedSpeakerConfigFeature aggregatedSpeakerConfigFeature;
        /// <summary>
        /// Only re-raises IsXBassActive, so bindings read the speaker configuration again.
        /// </summary>
        private void OnSpeakerConfigFeatureChange(object parameters)
        {
            RaisePropertyChanged(() => IsXBassActive);
        }

        /// <summary>
        /// False when the current speaker configuration has a subwoofer, otherwise true.
        /// </summary>
        public bool IsXBassActive
        {
            get
            {
                return !SpeakerConfig.HasSubwoofer(aggregatedSpeakerConfigFeature.GetSpeakerConfig());
            }
        }

        /// <summary>
        /// The setter writes to the device and notifies only when the value differs from the stored
        /// one.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return isMasterOnOffEnabled;
            }
            set
            {
                if (isMasterOnOffEnabled != value)
                {
                    isMasterOnOffEnabled = value;
                    masterOnOffFeature.SetEnabled(value);
                    RaisePropertyChanged(() => IsEnabled);
                }
            }
        }
    }
}
