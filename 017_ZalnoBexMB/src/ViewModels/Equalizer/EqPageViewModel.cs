/*
 * View model for an equalizer page. It looks up the device's aggregated graphic EQ feature for
 * render endpoints, builds up to ten band view models from it, and binds a pooled preset service
 * whose config type follows the speaker config feature (speaker or headphone). The selected preset
 * is held as a display name. It is mapped to an id through the parallel presetNames and presetIds
 * lists, and each earlier id is pushed onto a stack that Revert pops. Preset service events and
 * endpoint or language changes rebuild the state, always in the order feature, bands, speaker
 * config, preset service, preset list, current preset. Add, delete and more-options commands
 * manage custom presets through dialogs and a context menu.
 */
using SpeakerConfigType = ZalnoBex.UI.Framework.CMDViewModels.Equalizer.SpeakerConfigType;
using ZalnoBex.UI.Framework.ViewModels.Equalizer;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using Talrerio.Platform.Analytics;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Storage;
using Talrerio.Platform.Storage.Preset;
using Talrerio.Platform.Storage.Preset.Eq;
using ZalnoBex.MB.Utilities;
using ZalnoBex.UI.Framework.ViewModels;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using RelayCommand = GalaSoft.MvvmLight.Command.RelayCommand;

namespace ZalnoBex.MB.ViewModels.Equalizer
{
    /// <summary>
    /// View Model class used to present and perform the operations on device EQ settings
    /// </summary>
    public class EqPageViewModel : ProductPageViewModel
    {
        /// <summary>
        /// Mirrors feature.IsEnabled(). It is written in InitializeFeature and again by the
        /// feature's toggle handler, both through the IsEnabled property.
        /// </summary>
        private bool isEnabled;

        /// <summary>
        /// presetIds and presetNames are parallel lists in the order of presetIdNamePair, so an
        /// index found in one is used to read the other.
        /// </summary>
        private List<string> presetIds;
        private List<string> presetNames;
        private List<IdNamePair> presetIdNamePair;

        /// <summary>
        /// Holds the display name of the selected preset, not its id.
        /// </summary>
        private string selectedEqPreset;

        /// <summary>
        /// Stays null when the device has no endpoints or no graphic EQ feature, and the page is
        /// then marked unavailable.
        /// </summary>
        private AggregatedFeature feature;
        /// <summary>
        /// Ids of presets that were replaced through SelectedEqPreset, newest on top. Revert pops
        /// from it and CanRevert checks its count.
        /// </summary>
        private Stack<string> previousSelectedPresets = new Stack<string>();

        /// <summary>
        /// View Model of this page.
        /// </summary>
        /// <value> Eq Control View Model class is a view model to handle the communication between EqControl.xaml </value>
        public EqControlViewModel ControlViewModel { get; set; }

        /// <summary>
        /// View Model of Bass Eq Band.
        /// </summary>
        /// <value> Eq Band View Model class is a view model to handle the communication between EqBand.xaml </value>
        public EqBandViewModel BassBandViewModel { get; set; }

        /// <summary>
        /// View Model of Treble Eq Band.
        /// </summary>
        /// <value> Eq Band View Model class is a view model to handle the communication between EqBand.xaml </value>
        public EqBandViewModel TrebleBandViewModel { get; set; }

        /// <summary>
        /// Gets or sets ClickToEnableCommand
        /// </summary>
        /// <value> Relay Command of ClickToEnableCommand </value>
        public ZalnoBex.UI.Framework.ViewModels.RelayCommand ClickToEnableCommand { get; set; }

        /// <summary>
        /// Gets or sets ClickToToggleCommand
        /// </summary>
        /// <value> Relay Command of ClickToToggleCommand </value>
        public ZalnoBex.UI.Framework.ViewModels.RelayCommand ClickToToggleCommand { get; set; }

        /// <summary>
        /// Gets or sets RevertCommand
        /// </summary>
        /// <value> Relay Command of RevertCommand </value>
        public RelayCommand RevertCommand { get; set; }

        /// <summary>
        /// Gets or sets IsEnabled. Indicates whether this EQ Page is enabled 
        /// </summary>
        /// <value> Boolean value indicate whether the EQ enabled </value>
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                // Notifies on every set, even when the value has not changed.
                isEnabled = value;
                RaisePropertyChanged(() => IsEnabled);
            }
        }

        /// <summary>
        /// Gets or sets Icon. Indicate which Icon to show
        /// </summary>
        /// <value> Icon type indicate which Icon to show </value>
        public IconType Icon { get; set; }

        /// <summary>
        /// Gets or sets SelectedEqPreset. Indicate which Eq preset is selected
        /// </summary>
        /// <value> Eq Preset string indicate which preset is selected </value>
        public string SelectedEqPreset
        {
            get
            {
                return selectedEqPreset;
            }
            set
            {
                // Setting the name that is already selected does nothing, so no preset call and no
                // analytics event happen.
                if (selectedEqPreset != value)
                {
                    var index = presetNames.IndexOf(value);
                    Logger.Info(string.Format("set eq preset value {0} index {1}", value, index));

                    // A name that is not in presetNames is ignored before any state changes.
                    if (index < 0)
                    {
                        return;
                    }

                    // Choosing a preset also switches the EQ on if it was off.
                    if (!isEnabled)
                    {
                        feature?.SetEnabled(true);
                    }

                    Logger.Info(string.Format("presetService {0} setPreset {1}", presetService, presetIds[index]));
                    presetService?.SetPreset(presetIds[index]);
                    // The old index is read before selectedEqPreset is overwritten. For example,
                    // moving from the name at index 2 to index 5 pushes presetIds[2]; when there
                    // was no matching previous name, nothing is pushed.
                    var previousIndex = presetNames.IndexOf(selectedEqPreset);
                    selectedEqPreset = value;
                    if (previousIndex >= 0)
                    {
                        previousSelectedPresets.Push(presetIds[previousIndex]);
                    }
                    Icon = FindIcon(value);
                    // Icon is a plain auto-property, so its change has to be announced here.
                    RaisePropertyChanged(() => Icon);
                    RaisePropertyChanged(() => SelectedEqPreset);
                    // The stack may have grown, so the revert command re-evaluates CanRevert.
                    RevertCommand.RaiseCanExecuteChanged();
                    GoogleAnalyticsTracker.Instance.SendEvent("EQ", "Preset Selection", selectedEqPreset, 0);
                }
            }
        }

        /// <summary>
        /// Gets preset name list
        /// </summary>
        /// <value> Preset name list </value>
        public List<string> PresetNames
        {
            get { return presetNames; }
        }

        /// <summary>
        /// Dispatcher.CurrentDispatcher is captured when the type is initialized, so it belongs to
        /// the thread that first uses this class. OnSelectedEndpointsChanged marshals its work onto
        /// it.
        /// </summary>
        protected static readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Together with the device, this is the key used to fetch the preset service from the
        /// pool.
        /// </summary>
        private string sectionId = "SpeakerEq";
        /// <summary>
        /// Stays "Speaker" until the speaker config feature reports headphone mode.
        /// </summary>
        protected string speakerConfigType = SpeakerConfigType.Speaker.ToString();
        protected IPresetService presetService;
        private AggregatedSpeakerConfigFeature speakerConfigFeature;

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="device"> device </param>
        public EqPageViewModel(Device device)
            : base(device)
        {
            // The order matters. Bands and the preset service need the feature, the preset service
            // needs speakerConfigType, and the current preset lookup indexes the lists built by
            // InitializePresetList.
            InitializeFeature();
            if (feature == null)
            {
                // Construction continues when the page is unavailable, and InitializeBands then
                // creates nothing.
                IsPageAvailable = false;
            }
            InitializeBands();
            // Only ever turns the EQ on, never off.
            ClickToEnableCommand = new ZalnoBex.UI.Framework.ViewModels.RelayCommand(k =>
            {
                if (!isEnabled)
                {
                    feature?.SetEnabled(true);
                }
                return;
            });

            ClickToToggleCommand = new ZalnoBex.UI.Framework.ViewModels.RelayCommand(k =>
            {
                // Writes the current isEnabled value to the feature as it is, rather than
                // inverting it.
                feature?.SetEnabled(isEnabled);
                return;
            });
            RevertCommand = new RelayCommand(Revert, CanRevert);
            InitializeSpeakerConfigFeature();
            InitializePresetService(feature);
            InitializePresetList();
            InitializeCurrentPresetAndIcon();

            InitializeAddDeleteButtons();
        }

        protected void InitializeSpeakerConfigFeature()
        {
            // Unhooks the previous feature so repeated calls from OnSelectedEndpointsChanged do
            // not leave handlers on a stale object.
            if (speakerConfigFeature != null)
            {
                speakerConfigFeature.SpeakerConfigChangedHandler -= OnSpeakerConfigFeatureChange;
            }
            speakerConfigFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device);
            if (speakerConfigFeature == null)
            {
                // With no feature, speakerConfigType keeps whatever value it had before.
                return;
            }

            speakerConfigType = GetSpeakerConfigType();
            speakerConfigFeature.SpeakerConfigChangedHandler += OnSpeakerConfigFeatureChange;
        }

        /// <summary>
        /// Initialize the Preset Service for this EQ page
        /// </summary>
        /// <param name="feature"> AggregatedFeature </param>
        private void InitializePresetService(IAggregatedFeature feature)
        {
            // The service is shared through the pool by device and section. Config type and
            // feature are set before the presets are loaded.
            presetService = PresetServicePool.Instance.GetPresetService(device, sectionId);
            presetService.ConfigType = speakerConfigType;
            presetService.Feature = feature;
            // The preset file path is built as the app domain path, then the prefix, then the
            // device name, then the default file name.
            presetService.LoadPresets(Utility.GetAppDomainPath(Constants.DefaultPresetFilePathPrefix + "\\" + device.DeviceName + "\\" + Constants.DefaultPresetFileName));
            presetService.PresetChangedEventHandler += OnPresetChanged;
            presetService.PresetListChangedEventHandler += OnPresetListChanged;
        }

        /// <summary>
        /// Initialize Preset List to get the Preset Name and Preset Value
        /// Preset Name is used to present in UI and Preset Value is used to set to device
        /// </summary>
        private void InitializePresetList()
        {
            // A null result leaves presetIds as it was.
            presetIdNamePair = presetService?.GetAllPresets(0, 0);

            if (presetIdNamePair != null)
            {
                presetIds = presetIdNamePair.Select(c => c.Id).ToList();
            }

            GetPresetNames();
        }

        /// <summary>
        /// Initialize current Preset to show in UI
        /// </summary>
        private void InitializeCurrentPresetAndIcon()
        {
            // Matches by id. An id that is not in the list leaves the selected name and Icon
            // unchanged.
            var index = presetIds.IndexOf(presetService.CurrentPresetId);
            if (index >= 0)
            {
                selectedEqPreset = presetNames[index];
                Icon = FindIcon(presetService.CurrentPresetId);
            }
        }

        /// <summary>
        /// Find the icon based on the preset id
        /// </summary>
        /// <param name="presetId"> preset id </param>
        /// <returns> Icon type </returns>
        private IconType FindIcon(string presetId)
        {
            // Only the flat preset id gives the Flat icon; any other value, including null, gives
            // Curve.
            return (presetId == StorageConstants.FlatPresetId) ? IconType.Flat : IconType.Curve;
        }

        /// <summary>
        /// Event handler when Preset been changed, update the UI
        /// </summary>
        /// <param name="sender"> Sender </param>
        /// <param name="e"> Args </param>
        private void OnPresetChanged(object sender, PresetEventArgs e)
        {
            // The pooled service can raise events for other devices, so events are filtered by
            // device name.
            if (e.DeviceObj.DeviceName != device.DeviceName)
            {
                return;
            }

            // Writes the field directly instead of using the setter, so SetPreset is not called
            // again and nothing is pushed onto the revert stack.
            var index = presetIds.IndexOf(e.PresetId);
            if (index >= 0)
            {
                selectedEqPreset = presetNames[index];
                Icon = FindIcon(e.PresetId);
                RaisePropertyChanged(() => Icon);
                RaisePropertyChanged(() => SelectedEqPreset);
                RefreshDeleteButtonStatus();
            }
        }

        private void OnPresetListChanged()
        {
            // Rebuilds ids and names from the service; the selected name is not recomputed here.
            InitializePresetList();
        }

        /// <summary>
        /// Callback to handle the event that selected endpoints changed. Initiate the page and related services.
        /// </summary>
        /// <param name="deviceEvent"> Device Event </param>
        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            // Invoke runs synchronously on the captured dispatcher at DataBind priority and blocks
            // the caller until the reinitialization is done.
            mainThreadDispatcher.Invoke(() =>
            {
                InitializeFeature();
                InitializeBands();
                InitializeSpeakerConfigFeature();
                InitializeAddDeleteButtons();
                // The service created in the constructor is kept and only retargeted to the new
                // feature and config type.
                presetService.Feature = feature;
                presetService.ConfigType = speakerConfigType;

                bool isPageAvailable = feature != null;

                // The availability event fires only when availability flips, with NewBoundarySet
                // on gain and ServiceNotSupported on loss.
                if (IsPageAvailable != isPageAvailable)
                {
                    IsPageAvailable = isPageAvailable;

                    ProductPageViewModelEventType type = isPageAvailable ? ProductPageViewModelEventType.NewBoundarySet : ProductPageViewModelEventType.ServiceNotSupported;
                    ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(type, "resEQUpperCase"));
                }

                // InitializeBands may have replaced these auto-properties, so bindings are told
                // explicitly.
                RaisePropertyChanged(() => ControlViewModel);
                RaisePropertyChanged(() => BassBandViewModel);
                RaisePropertyChanged(() => TrebleBandViewModel);
            }, DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Callback to handle the event that UI language changed, update the UI.
        /// </summary>
        protected override void OnUILanguageChanged()
        {
            // Names are resolved again from resources, and InitializeCurrentPresetAndIcon then
            // maps the current id to its new localized name.
            GetPresetNames();
            InitializeCurrentPresetAndIcon();
            RaisePropertyChanged(() => SelectedEqPreset);
        }

        /// <summary>
        /// Initialize EQ Feature and related event handler
        /// </summary>
        private void InitializeFeature()
        {
            // Reset first, so a failed lookup leaves the page without a feature instead of keeping
            // the old one.
            feature = null;

            if (device.DeviceEndpoints == null)
            {
                return;
            }

            feature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "GraphicEqFeatureId", EDataFlow.Render);

            if (feature == null)
            {
                return;
            }

            IsEnabled = feature.IsEnabled();
            // Re-reads the state from the feature on every toggle, so IsEnabled follows changes
            // made elsewhere.
            feature.FeatureToggledHandler += e =>
            {
                IsEnabled = feature.IsEnabled();
                return;
            };
        }

        /// <summary>
        /// Get preset name from Preset Id and raise event for preset names change
        /// </summary>
        private void GetPresetNames()
        {
            presetNames = new List<string>();
            foreach (var idNamePair in presetIdNamePair)
            {
                // Factory, duplicated and default custom presets are shown by localized names
                // keyed by their id, falling back to the id itself when the resource is empty. The
                // name is written back into the pair so that later name lookups match the
                // displayed text.
                if (idNamePair.Type == PresetType.Factory || idNamePair.Type == PresetType.Duplicated || idNamePair.Id == StorageConstants.DefaultCustomId)
                {
                    string resStr = Utility.GetResourceString(idNamePair.Id, "");

                    presetNames.Add(string.IsNullOrEmpty(resStr) ? idNamePair.Id : resStr);
                    idNamePair.Name = string.IsNullOrEmpty(resStr) ? idNamePair.Id : resStr;
                }
                else
                {
                    // Custom preset names are shown as stored.
                    presetNames.Add(idNamePair.Name);
                }
            }

            // presetNames is a new list each time, so bindings are refreshed.
            RaisePropertyChanged(() => PresetNames);
        }

        /// <summary>
        /// Initialize EQ Bands and related event handler
        /// </summary>
        private void InitializeBands()
        {
            // Without a feature, ControlViewModel and the band properties keep their previous
            // values.
            if (feature != null)
            {
                ControlViewModel = new EqControlViewModel();
                try
                {
                    // Tries band indices 0 through 9. An exception ends the loop and keeps the
                    // bands already added.
                    for (var i = 0; i < 10; i++)
                    {
                        ControlViewModel.BandViewModels.Add(new EqBandViewModel(feature, "GraphicEqBandLevelEffectParameterId", i));
                    }
                }
                catch
                {
                }

                var length = ControlViewModel.BandViewModels.Count;
                // At least five bands are needed. For example, with ten bands, bass is index 1 and
                // treble is index 8, the second to last.
                if (length > 4)
                {
                    BassBandViewModel = ControlViewModel.BandViewModels[1];
                    BassBandViewModel.BandType = EqBandType.Bass;

                    TrebleBandViewModel = ControlViewModel.BandViewModels[length - 2];
                    TrebleBandViewModel.BandType = EqBandType.Treble;
                }
            }
        }

        private void Revert()
        {
            if (previousSelectedPresets.Count != 0)
            {
                // Calls SetPreset directly rather than the setter, so the preset being left is not
                // pushed back. The UI updates through OnPresetChanged.
                var p = previousSelectedPresets.Pop();
                presetService.SetPreset(p);
            }

            RevertCommand.RaiseCanExecuteChanged();
        }

        private bool CanRevert()
        {
            return previousSelectedPresets.Count > 0;
        }

        /// <summary>
        /// Handle Speaker Config change event
        /// </summary>
        private void OnSpeakerConfigFeatureChange(object paras)
        {
            // Keeps the preset service on the config type that matches the current speaker mode.
            speakerConfigType = GetSpeakerConfigType();
            presetService.ConfigType = speakerConfigType;
        }

        /// <summary>
        /// Get Speaker config type
        /// </summary>
        /// <returns> Speaker config type </returns>
        private string GetSpeakerConfigType()
        {
            var type = SpeakerConfigType.Speaker.ToString();

            // A null config or any mode other than HeadPhone yields Speaker.
            var speakerConfig = speakerConfigFeature.GetSpeakerConfig();
            if (speakerConfig != null && speakerConfig.SpeakerMode == SpeakerMode.HeadPhone)
            {
                type = SpeakerConfigType.Headphone.ToString();
            }

            return type;
        }

        public RelayCommand AddEQPresetCommand { get; set; }

        public bool IsDeleteButtonEnabled { get; private set; }
        public RelayCommand DeleteEQPresetCommand { get; set; }

        public bool IsMoreOptionButtonEnabled { get; private set; }
        public RelayCommand MoreOptionsCommand { get; set; }

        private void InitializeAddDeleteButtons()
        {
            // Commands are created once; later calls from endpoint changes reuse them and only
            // refresh the button state.
            if (AddEQPresetCommand == null)
            {
                AddEQPresetCommand = new RelayCommand(() =>
                {
                    AddEQPreset();
                });
            }

            if (DeleteEQPresetCommand == null)
            {
                DeleteEQPresetCommand = new RelayCommand(() =>
                {
                    DeleteEQPreset();
                });
            }

            if (MoreOptionsCommand == null)
            {
                MoreOptionsCommand = new RelayCommand(() => { MoreOptions(); });
            }

            RefreshDeleteButtonStatus();
        }

        private void RefreshDeleteButtonStatus()
        {
            var isEnable = false;
            if (presetIdNamePair != null)
            {
                // The selected name is matched without regard to case. No match leaves both
                // buttons disabled, and a match enables them unless the preset is Factory.
                IdNamePair idNamePair = presetIdNamePair.FirstOrDefault(p => string.Equals(p.Name, selectedEqPreset, StringComparison.OrdinalIgnoreCase));
                if (idNamePair != null)
                {
                    isEnable = idNamePair.Type != PresetType.Factory;
                }
            }

            IsDeleteButtonEnabled = isEnable;
            RaisePropertyChanged(() => IsDeleteButtonEnabled);
            IsMoreOptionButtonEnabled = isEnable;
            RaisePropertyChanged(() => IsMoreOptionButtonEnabled);
        }

        private void AddEQPreset()
        {
            if (presetService == null)
            {
                return;
            }

            // Becomes true only when the dialog returns a name and either no custom preset has
            // that name or the user agrees to overwrite it.
            bool confirmOverride = false;

            String ANewName = "";
            if (ZalnoBex.UI.Framework.Services.PresetDialogService.GetPresetSaveName(0, 0, ZalnoBex.UI.Framework.Utils.Utility.MaxGeneralProfileChars, ZalnoBex.UI.Framework.Utils.Utility.InvalidProfileNameChars, ref ANewName))
            {
                // Only a Custom preset with the same name triggers the overwrite prompt; a name
                // match on a factory preset is handled below.
                var profile = presetIdNamePair.FirstOrDefault(p => string.Equals(p.Name, ANewName, StringComparison.OrdinalIgnoreCase) && p.Type == PresetType.Custom);
                if (profile != null)
                {
                    if (Utility.ShowMessageBox(Utility.GetResourceString("resStrConfirmOverwriteProfile", ""), "Sound Blaster Connect", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        confirmOverride = true;
                    }
                }
                else
                {
                    confirmOverride = true;
                }
            }

            if (!confirmOverride)
            {
                return;
            }

            // An empty result means the name matches no factory preset.
            var factoryPresetId = GetFactoryPresetIdByName(ANewName);

            if (String.IsNullOrEmpty(factoryPresetId))
            {
                // Plain custom preset when the name is new.
                presetService.AddCustomPreset(ANewName);
            }
            else
            {
                (presetService as EqPresetService).AddCustomPreset(ANewName, factoryPresetId, PresetType.Duplicated);
            }
        }

        private void DeleteEQPreset()
        {
            if (presetService == null)
            {
                return;
            }

            // The confirmation text is a resource format string filled with the selected name.
            string msgText = string.Format(Utility.GetResourceString("resStrDeleteThisPresetName", ""), selectedEqPreset);
            if (Utility.ShowMessageBox(msgText, "Sound Blaster Connect", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                // Only a non-factory preset with the selected name is removed, so confirming on a
                // factory preset removes nothing.
                IdNamePair resultPair = presetIdNamePair.FirstOrDefault(p => string.Equals(p.Name, selectedEqPreset, StringComparison.OrdinalIgnoreCase) && p.Type != PresetType.Factory);
                if (resultPair != null)
                {
                    presetService.RemoveCustomPreset(resultPair.Id);
                }
            }
        }

        private void MoreOptions()
        {
            if (presetIdNamePair != null)
            {
                // Factory and duplicated presets get a revert item, custom presets get a delete
                // item, and any other type gets no menu.
                IdNamePair resultPair = presetIdNamePair.FirstOrDefault(p => string.Equals(p.Name, selectedEqPreset, StringComparison.OrdinalIgnoreCase));

                if (resultPair != null)
                {
                    var contextMenu = new ContextMenu();
                    if (resultPair.Type.Equals(PresetType.Factory) || resultPair.Type.Equals(PresetType.Duplicated))
                    {
                        MenuItem mi = new MenuItem();
                        mi.Click += (sender, e) => { menuItemRestoreFeactoryPreset_Click(sender, e); };
                        mi.Header = Utility.GetResourceString("resRevert", "");
                        // Reverting only makes sense for a duplicated preset, so the item is
                        // disabled for factory ones.
                        mi.IsEnabled = resultPair.Type == PresetType.Duplicated;
                        contextMenu.Items.Add(mi);

                        contextMenu.IsOpen = true;
                    }
                    else if (resultPair.Type.Equals(PresetType.Custom))
                    {
                        MenuItem mi = new MenuItem();
                        mi.Click += (sender, e) => { menuItemDeletePreset_Click(sender, e); };
                        mi.Header = Utility.GetResourceString("resDelete", "");
                        // Within this branch the type is Custom, so the item is always enabled.
                        mi.IsEnabled = resultPair.Type != PresetType.Factory;
                        contextMenu.Items.Add(mi);

                        contextMenu.IsOpen = true;
                    }
                }
            }
        }

        private void menuItemDeletePreset_Click(object sender, RoutedEventArgs e)
        {
            DeleteEQPreset();
        }

        private void menuItemRestoreFeactoryPreset_Click(object sender, RoutedEventArgs e)
        {
            if (presetIdNamePair != null)
            {
                // Requires a non-factory match; with the menu rules above, this means the
                // duplicated preset.
                IdNamePair resultPair = presetIdNamePair.FirstOrDefault(p => string.Equals(p.Name, selectedEqPreset, StringComparison.OrdinalIgnoreCase) && p.Type != PresetType.Factory);
                if (resultPair != null)
                {
                    (presetService as EqPresetService).RevertFactoryPreset(resultPair.Id, true);
                }
            }
        }

        private string GetFactoryPresetIdByName(string name)
        {
            string ret = "";
            // Scans from the end, so the last factory preset with a matching name wins. With no
            // match, an empty string is returned.
            for (int index = presetIdNamePair.Count - 1; index >= 0; --index)
            {
                if (String.Equals(presetIdNamePair[index].Name, name, StringComparison.OrdinalIgnoreCase)
                    && presetIdNamePair[index].Type == PresetType.Factory)
                {
                    ret = presetIdNamePair[index].Id;
                    break;
                }
            }
            return ret;
        }
    }
}
