/*
 * Drives the EAX environment page. It looks up the device's EAX and environment reverb features,
 * wraps the reverb in a long-value view model, and keeps a localized preset list in step with a
 * pooled preset service. The constructor runs in a fixed order (service, display list, current
 * selection, enable state) because each step reads what the previous one produced. Setting
 * SelectedPreset pushes the id to the service, while service events update the selection without
 * sending it back.
 */
using System.Collections.Generic;
using System.Windows;

using Talrerio.Platform.Analytics;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Storage.Preset;
using ZalnoBex.MB.Utilities;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.ViewModels;
using System.Windows.Threading;
using System.Linq;

namespace ZalnoBex.MB.ViewModels.Sound
{
    public class EnvironmentPageViewModel : ProductPageViewModel
    {
        /// <summary>
        /// Section key given to the preset pool; with the device it picks which preset service
        /// instance this page shares.
        /// </summary>
        private string sectionId = "Eax3";
        private List<IdNamePair> presetIdNamesForDisplay;
        private IdNamePair selectedPreset;
        private IPresetService presetService;

        private AggregatedFeature eaxFeature;
        private AggregatedFeature reverbFeature;

        public AggregatedLongFeatureViewModel ReverbFeatureViewModel { get; protected set; }

        public IdNamePair SelectedPreset
        {
            get { return selectedPreset; }
            set
            {
                if (selectedPreset != value)
                {
                    // A value that isn't in the current display list leaves the selection
                    // unchanged and sends nothing to the service.
                    int index = PresetIdNamesForDisplay.IndexOf(value);
                    if (index < 0)
                    {
                        return;
                    }

                    // When the EAX toggle is off, the reverb feature is switched on before the
                    // preset is applied.
                    if (isEnabled == false)
                    {
                        reverbFeature?.SetEnabled(true);
                    }
                    presetService?.SetPreset(PresetIdNamesForDisplay[index].Id);
                    selectedPreset = value;
                    RaisePropertyChanged(() => SelectedPreset);
                    GoogleAnalyticsTracker.Instance.SendEvent("EAX", "Preset Selection", selectedPreset.Id, 0);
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

        /// <summary>
        /// Captured at construction, so it is the dispatcher of the creating thread;
        /// OnSelectedEndpointsChanged runs its work on it.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;

        bool isEnabled;
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                RaisePropertyChanged(() => IsEnabled);
            }
        }

        public RelayCommand ClickToEnableCommand { get; set; }

        public EnvironmentPageViewModel(Device device) : base(device)
        {
            DeviceEndpointSelectionService deviceEndpointSelectionService = DeviceEndpointSelectionService.Instance;
            eaxFeature = deviceEndpointSelectionService.GetAggregatedFeature(device, "Eax3FeatureId");
            reverbFeature = deviceEndpointSelectionService.GetAggregatedFeature(device, "EAXEnvironmentFeatureId");
            ReverbFeatureViewModel = new AggregatedLongFeatureViewModel(reverbFeature,
                 "EaxEnvironmentEffectParameterId");
            // The page counts as available if either feature exists. The reverb view model is
            // built even when its feature is null.
            IsPageAvailable = eaxFeature != null || reverbFeature != null;

            InitializePresetService(eaxFeature);
            InitializePresetList();
            InitializeCurrentPreset();
            GetFeatureStateAndSubscribeToggleEvent();
        }

        /// <summary>
        /// Reads the EAX toggle into the backing field without raising a notification, then
        /// subscribes to toggle events. With no EAX feature, isEnabled keeps its previous value.
        /// </summary>
        void GetFeatureStateAndSubscribeToggleEvent()
        {
            if (eaxFeature != null)
            {
                isEnabled = eaxFeature.IsEnabled();
                eaxFeature.FeatureToggledHandler += OnEaxFeatureToggled;
            }
        }

        void OnEaxFeatureToggled(object paras)
        {
            IsEnabled = eaxFeature.IsEnabled();
        }

        /// <summary>
        /// Takes the pooled service for this device and section, points it at the EAX feature, and
        /// loads presets from a path built as prefix\DeviceName\file name under the app domain
        /// path. It then subscribes so that the service's selection and list changes reach this
        /// view model.
        /// </summary>
        private void InitializePresetService(IAggregatedFeature feature)
        {
            presetService = PresetServicePool.Instance.GetPresetService(device, sectionId);
            presetService.ConfigType = Constants.DefaultPresetConfigType;
            presetService.Feature = feature;
            presetService.LoadPresets(Utility.GetAppDomainPath(
                Constants.DefaultPresetFilePathPrefix + "\\" +
                device.DeviceName + "\\" +
                Constants.DefaultPresetFileName));
            presetService.PresetChangedEventHandler += OnPresetChanged;
            // A list reload only rebuilds the display names; the selection is not recomputed here.
            presetService.PresetListChangedEventHandler += () =>
            {
                InitializePresetList();
            };
        }

        /// <summary>
        /// Writes the backing field directly, so the preset is neither sent back to the service nor
        /// tracked again. Ids missing from the display list are ignored.
        /// </summary>
        private void OnPresetChanged(object sender, PresetEventArgs e)
        {
            int index = GetPresetIndex(e.PresetId);
            if (index >= 0)
            {
                selectedPreset = PresetIdNamesForDisplay[index];
                RaisePropertyChanged(() => SelectedPreset);
            }
        }

        private void InitializePresetList()
        {
            List<IdNamePair> presets =
                presetService?.GetAllPresets();
            PresetIdNamesForDisplay = GetPresetNames(presets);
        }

        /// <summary>
        /// No notification is raised here; callers that need the UI refreshed raise it themselves.
        /// </summary>
        private void InitializeCurrentPreset()
        {
            int index = GetPresetIndex(presetService.CurrentPresetId);
            if (index >= 0)
            {
                selectedPreset = PresetIdNamesForDisplay[index];
            }
        }

        /// <summary>
        /// Matches by id only. For example, ids [A, B, C] with presetId B give 1, and an absent id
        /// gives -1.
        /// </summary>
        private int GetPresetIndex(string presetId)
        {
            List<string> presetIds =
                    PresetIdNamesForDisplay.Select(c => c.Id).ToList();
            return presetIds.IndexOf(presetId);
        }

        /// <summary>
        /// Rebuilding the names produces new pair objects, so the selection is looked up again by
        /// id to point at an entry of the new list.
        /// </summary>
        protected override void OnUILanguageChanged()
        {
            PresetIdNamesForDisplay = GetPresetNames(PresetIdNamesForDisplay);
            InitializeCurrentPreset();
            RaisePropertyChanged(() => SelectedPreset);
        }

        /// <summary>
        /// Builds new pairs instead of editing the input. Each name is the resource string keyed by
        /// the preset id; if that is null or empty, the raw id is shown.
        /// </summary>
        private List<IdNamePair> GetPresetNames(List<IdNamePair> presetIdNamePair)
        {
            List<IdNamePair> presetNames = new List<IdNamePair>();
            foreach (IdNamePair item in presetIdNamePair)
            {
                IdNamePair pair = new IdNamePair();
                pair.Id = item.Id;
                pair.Name = Utility.GetResourceString(item.Id);
                if (string.IsNullOrEmpty(pair.Name))
                {
                    pair.Name = item.Id;
                }
                presetNames.Add(pair);
            }
            return presetNames;
        }

        /// <summary>
        /// Runs synchronously on the UI dispatcher at DataBind priority. It re-fetches the EAX
        /// feature, re-reads and re-subscribes its toggle, points the preset service at it and
        /// replaces the reverb view model. Listeners are told only when page availability flips.
        /// </summary>
        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            mainThreadDispatcher.Invoke(new System.Action(() =>
            {
                DeviceEndpointSelectionService deviceEndpointSelectionService = DeviceEndpointSelectionService.Instance;
                eaxFeature = deviceEndpointSelectionService.GetAggregatedFeature(device, "Eax3FeatureId");
                GetFeatureStateAndSubscribeToggleEvent();
                presetService.Feature = eaxFeature;
                AggregatedFeature selectedReverbFeature =
                    deviceEndpointSelectionService.GetAggregatedFeature(device, "EAXEnvironmentFeatureId");
                reverbFeature = selectedReverbFeature;
                ReverbFeatureViewModel = new AggregatedLongFeatureViewModel(selectedReverbFeature,
                    "EaxEnvironmentEffectParameterId");
                bool isPageAvailable = eaxFeature != null || selectedReverbFeature != null;
                if (IsPageAvailable != isPageAvailable)
                {
                    IsPageAvailable = isPageAvailable;
                    ProductPageViewModelEventType type = isPageAvailable ?
                        ProductPageViewModelEventType.PAGE_AVAILABLE :
                        ProductPageViewModelEventType.PAGE_NOT_AVAILABLE;
                    ProductPageViewModelEventOccurred(
                        this,
                        new ProductPageViewModelEvent(type, "EAXEnvironmentFeatureTitle"));
                }
                RaisePropertyChanged(() => ReverbFeatureViewModel);
            }), DispatcherPriority.DataBind);

        }
    }
}
