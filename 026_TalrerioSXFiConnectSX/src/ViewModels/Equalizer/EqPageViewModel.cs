/*
 * Runs an equalizer page for one device. It binds to the device's graphic EQ feature, builds band
 * view models with bass and treble picks, and mirrors a pooled preset service's list and current
 * preset into names, an icon and button states. Picking a preset by name maps the name to an id
 * through the parallel presetNames and presetIds lists, tells the service, and records the
 * replaced id for Revert. Service events flow back in: a preset change updates the selection
 * without recording history, and a list change rebuilds ids and names. Endpoint changes re-run the
 * feature, band, speaker-config and button setup on a captured dispatcher, then push the new
 * feature and config type into the existing service.
 */
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Storage;
using Talrerio.Platform.Storage.Preset;
using Talrerio.Platform.Storage.Preset.Eq;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using GalaSoft.MvvmLight;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Talrerio.SXFiConnect.SX.ViewModels.Equalizer
{
    public class EqPageViewModel : ProductPageViewModel
    {
        /// <summary>
        /// True while the preset name is being edited; RenameProfile and AddEQPreset set it.
        /// </summary>
        protected bool editingProfileName;
        /// <summary>
        /// Entry for the selected preset. The SelectedEqPreset setter, RefreshDeleteButtonStatus
        /// and MoreOptions reassign it by lookup, and RenameProfile renames it in place.
        /// </summary>
        private IdNamePair presetInfo = null;
        /// <summary>
        /// Static, so Dispatcher.CurrentDispatcher is read once when the type initializes and
        /// belongs to whichever thread first touches the class; OnSelectedEndpointsChanged queues
        /// its work here.
        /// </summary>
        protected static readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;
        private bool isEnabled;
        /// <summary>
        /// presetIds, presetNames and presetIdNamePair share an order, so index i means the same
        /// preset in all three; names become ids through IndexOf.
        /// </summary>
        private List<string> presetIds;
        private List<string> presetNames;
        private List<IdNamePair> presetIdNamePair = null;
        private string selectedEqPreset;

        /// <summary>
        /// Ids of presets that were replaced by a selection, newest on top; Revert pops from it and
        /// CanRevert checks that it is not empty.
        /// </summary>
        private readonly Stack<string> previousSelectedPresets = new Stack<string>();

        protected AggregatedFeature feature;
        private readonly string sectionId = "SpeakerEq";
        protected IPresetService presetService;

        private AggregatedSpeakerConfigFeature speakerConfigFeature;
        /// <summary>
        /// Stays "Speaker" until a speaker config feature reports WHP mode; the preset service
        /// receives this value as its ConfigType.
        /// </summary>
        protected string speakerConfigType = SpeakerConfigType.Speaker.ToString();

        private static readonly ILog Logger =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public EqControlViewModel ControlViewModel { get; set; }

        public EqBandViewModel BassBandViewModel { get; set; }

        public EqBandViewModel TrebleBandViewModel { get; set; }

        public RelayCommand ClickToEnableCommand { get; set; }

        public RelayCommand ClickToToggleCommand { get; set; }

        public GalaSoft.MvvmLight.Command.RelayCommand RevertCommand { get; set; }

        public RelayCommand RenameProfileCommand { get; set; }

        public RelayCommand FocusGridCommand { get; set; }

        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                isEnabled = value;
                RaisePropertyChanged(() => IsEnabled);
            }
        }

        public IdNamePair PresetInfo
        {
            get => presetInfo;
            set
            {
                presetInfo = value;
                RaisePropertyChanged(() => PresetInfo);
            }
        }

        public IconType Icon { get; set; }
        public string SelectedEqPreset
        {
            get => selectedEqPreset;
            set
            {
                if (selectedEqPreset != value)
                {
                    // IndexOf returns the first match, so if two presets share a name, the earlier
                    // one is chosen; a name not in the list is ignored and raises no notification.
                    int index = presetNames.IndexOf(value);
                    Logger.Info($"set eq preset value {value} index {index}");
                    if (index < 0)
                        return;
                    // Selecting a preset while the feature is off turns the feature on first.
                    if (!IsEnabled)
                    {
                        feature?.SetEnabled(true);
                    }

                    Logger.Info($"presetService {presetService} setPreset {presetIds[index]}");
                    string pid = presetIds[index];
                    // Example: with names ["A","B"], ids ["a","b"] and "A" selected, setting "B"
                    // gives index 1, pid "b" and previousIndex 0, so "a" is pushed and Revert
                    // becomes available.
                    int previousIndex = presetNames.IndexOf(selectedEqPreset);
                    presetService?.SetPreset(pid);
                    // Assigns the backing field; the PresetInfo notification is raised below with
                    // the others. It is null when no entry has that id.
                    presetInfo = presetIdNamePair.Find(e => e.Id.Equals(pid));
                    // A missing entry counts as a factory preset for the analytics label.
                    PresetType presetType = presetInfo?.Type ?? PresetType.Factory;
                    selectedEqPreset = value;
                    // Each accepted selection pushes the id of the preset it replaced, and Revert
                    // pops the newest entry.
                    if (previousIndex >= 0)
                    {
                        previousSelectedPresets.Push(presetIds[previousIndex]);
                    }

                    Icon = FindIcon(pid);

                    RaisePropertyChanged(() => Icon);
                    RaisePropertyChanged(() => SelectedEqPreset);
                    RaisePropertyChanged(() => PresetInfo);
                    RevertCommand.RaiseCanExecuteChanged();
                    // Factory presets are reported by the English string for their id; every other
                    // type is reported as "Personal".
                    GoogleAnalyticsTracker.Instance.SendEvent("EQ", "Preset Selection", presetType == PresetType.Factory ? Utility.GetEnglishString(pid) : "Personal", 0L);
                }
            }
        }

        public List<string> PresetNames => presetNames;

        public bool EditingProfileName
        {
            get => editingProfileName;
            set
            {
                editingProfileName = value;
                RaisePropertyChanged(() => EditingProfileName);
            }
        }

        /// <summary>
        /// A parameter that is this view model starts name editing; any other value ends it and is
        /// treated as the new name. Empty, non-string or unchanged text only ends editing.
        /// </summary>
        private void RenameProfile(object param)
        {
            if (param is EqPageViewModel)
            {
                EditingProfileName = true;
            }
            else
            {
                EditingProfileName = false;
                var content = param as string;

                if (!string.IsNullOrEmpty(content) && !content.Equals(selectedEqPreset))
                {
                    PresetInfo.Name = content;
                    (presetService as EqPresetService2)?.UpdatePresetInfo(presetInfo.Id, content);
                    RaisePropertyChanged(() => PresetInfo);
                    // Re-derives selectedEqPreset from presetNames at the index of the service's
                    // current preset id.
                    InitializeCurrentPresetAndIcon();
                    RaisePropertyChanged(() => SelectedEqPreset);
                }
            }
        }

        /// <summary>
        /// Moves focus to the Grid passed as the command parameter; other parameter types are
        /// ignored and any exception from Focus is swallowed.
        /// </summary>
        private void MouseDown(object e)
        {
            try
            {
                if (e is Grid)
                {
                    (e as Grid).Focus();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Order matters: the feature comes first because the bands and the preset service use it;
        /// the speaker config comes before the preset service so ConfigType starts from the current
        /// speaker type; the preset list must exist before the current preset is looked up by
        /// index; the buttons come last because they look up the selected name.
        /// </summary>
        public EqPageViewModel(Device device) : base(device)
        {
            InitializeFeature();
            if (feature == null)
            {
                // Construction continues when the feature is missing, and the preset service then
                // receives a null feature.
                IsPageAvailable = false;
            }

            InitializeBands();

            // Only turns the feature on; it never turns it off.
            ClickToEnableCommand = new RelayCommand(k =>
            {
                if (!isEnabled)
                {
                    feature?.SetEnabled(true);
                }
            });

            // Acts only on a bool parameter. IsEnabled is not set here; it follows later through
            // FeatureToggledHandler and GetEnableState.
            ClickToToggleCommand = new RelayCommand(k =>
            {
                if (k is bool)
                {
                    feature?.SetEnabled((bool)k);
                }
            });

            // CanRevert gates the command, and every change to the history stack is followed by
            // RaiseCanExecuteChanged so the view re-queries it.
            RevertCommand = new GalaSoft.MvvmLight.Command.RelayCommand(Revert, CanRevert, false);
            InitializeSpeakerConfigFeature();

            InitializePresetService(feature);
            InitializePresetList();
            InitializeCurrentPresetAndIcon();
            InitializeAddDeleteButtons();
            RenameProfileCommand = new RelayCommand(RenameProfile);
            FocusGridCommand = new RelayCommand(MouseDown);
        }

        protected virtual void InitializeSpeakerConfigFeature()
        {
            // Detaches from the previous feature before replacing it, so repeated calls from
            // endpoint changes do not stack handlers.
            if (speakerConfigFeature != null)
            {
                speakerConfigFeature.SpeakerConfigChangedHandler -= OnSpeakerConfigFeatureChange;
            }

            speakerConfigFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device);
            if (speakerConfigFeature == null)
            {
                // With no speaker config feature, speakerConfigType keeps its previous value.
                return;
            }

            // Keep the speakerConfigType being used in eq page in sync with current available value.
            speakerConfigType = GetSpeakerConfigType();

            speakerConfigFeature.SpeakerConfigChangedHandler += OnSpeakerConfigFeatureChange;
        }

        protected virtual void InitializePresetService(IAggregatedFeature feature)
        {
            // Every page for the same device receives the service pooled under "SpeakerEq2", so
            // presets selected elsewhere arrive here through OnPresetChanged.
            presetService =
                    PresetServicePool.Instance.GetPresetService(device, "SpeakerEq2");
            presetService.ConfigType = speakerConfigType;
            presetService.Feature = feature;
            presetService.PresetChangedEventHandler += OnPresetChanged;
            presetService.PresetListChangedEventHandler += OnPresetListChanged;
        }

        /// <summary>
        /// presetIdNamePair and presetIds are replaced together so their indexes line up;
        /// GetPresetNames then rebuilds the names in the same order.
        /// </summary>
        private void InitializePresetList()
        {
            presetIdNamePair = presetService?.GetAllPresets();
            if (presetIdNamePair != null)
                presetIds = presetIdNamePair.Select(c => c.Id).ToList();
            GetPresetNames();
        }

        /// <summary>
        /// When the service's current id is not in the list, the selection and icon are left as
        /// they were. No notifications are raised here; callers raise them.
        /// </summary>
        private void InitializeCurrentPresetAndIcon()
        {
            int i = presetIds.IndexOf(presetService.CurrentPresetId);
            if (i >= 0)
            {
                selectedEqPreset = presetNames[i];
                Icon = FindIcon(presetService.CurrentPresetId);
            }
        }

        /// <summary>
        /// Only the flat preset id gets the Flat icon; every other id gets Curve.
        /// </summary>
        private IconType FindIcon(string presetId)
        {
            if (presetId == StorageConstants.FlatPresetId)
            {
                return IconType.Flat;
            }

            return IconType.Curve;
        }

        /// <summary>
        /// Events for other devices are ignored by comparing DeviceName. The backing field is
        /// written instead of the property, so no history is pushed, no analytics event is sent,
        /// and SetPreset is not called back on the service.
        /// </summary>
        private void OnPresetChanged(object sender, PresetEventArgs e)
        {
            if (e.DeviceObj.DeviceName != device.DeviceName)
            {
                return;
            }

            int i = presetIds.IndexOf(e.PresetId);
            if (i >= 0)
            {
                selectedEqPreset = presetNames[i];
                Icon = FindIcon(e.PresetId);
                RaisePropertyChanged(() => Icon);
                RaisePropertyChanged(() => SelectedEqPreset);
                RefreshDeleteButtonStatus();
            }
        }

        /// <summary>
        /// Rebuilds ids and names only; the selected name is not re-derived here.
        /// </summary>
        private void OnPresetListChanged()
        {
            InitializePresetList();
        }
        //Initialize sections when Endpoints Selection Service state changed.
        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            mainThreadDispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
            {
                InitializeFeature();
                InitializeBands();
                InitializeSpeakerConfigFeature();
                InitializeAddDeleteButtons();
                presetService.Feature = feature;
                presetService.ConfigType = speakerConfigType;
                var isPageAvailable = feature != null;
                if (IsPageAvailable != isPageAvailable)
                {
                    IsPageAvailable = isPageAvailable;
                    var eventType = isPageAvailable
                        ? ProductPageViewModelEventType.PageAvailable
                        : ProductPageViewModelEventType.PageUnavailable;
                    ProductPageViewModelEventOccurred(this,
                        new ProductPageViewModelEvent(eventType, "resEQUpperCase"));
                }

                RaisePropertyChanged(() => ControlViewModel);
                RaisePropertyChanged(() => BassBandViewModel);
                RaisePropertyChanged(() => TrebleBandViewModel);
            }));
        }

        /// <summary>
        /// Factory and default custom names are localized, so a language change renames them; the
        /// selection is then re-derived from the current preset id rather than the old name.
        /// </summary>
        protected override void OnUILanguageChanged()
        {
            GetPresetNames();
            InitializeCurrentPresetAndIcon();
            RaisePropertyChanged(() => SelectedEqPreset);
        }

        /// <summary>
        /// The old feature is unhooked and cleared before the lookup, so any early return leaves
        /// feature null.
        /// </summary>
        private void InitializeFeature()
        {
            if (feature != null)
            {
                feature.FeatureToggledHandler -= GetEnableState;
                feature = null;
            }

            if (device.DeviceEndpoints == null)
            {
                return;
            }

            feature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device,
                "GraphicEqFeatureId");
            if (feature == null)
            {
                return;
            }

            IsEnabled = feature.IsEnabled();
            feature.FeatureToggledHandler += GetEnableState;
        }

        /// <summary>
        /// Called by the feature's toggle handler; reads the state back from the feature and
        /// ignores the argument.
        /// </summary>
        protected virtual void GetEnableState(object paras)
        {
            IsEnabled = feature.IsEnabled();
        }

        /// <summary>
        /// Factory, CustomOverwriteFactory and default custom entries take the localized string
        /// keyed by their id, or the raw id when that string is empty. Name is overwritten on the
        /// shared entries, so later name lookups see the localized text. Other custom presets keep
        /// their stored names.
        /// </summary>
        private void GetPresetNames()
        {
            presetNames = new List<string>();
            foreach (var i in presetIdNamePair)
            {
                if (i.Type==PresetType.Factory
                    || i.Type==PresetType.CustomOverwriteFactory
                    || i.Id == StorageConstants.DefaultCustomId)
                {
                    var getName = Utility.GetLocalizedValue<string>(i.Id);
                    i.Name = String.IsNullOrEmpty(getName) ? i.Id : getName;
                }
                presetNames.Add(i.Name);
            }

            RaisePropertyChanged(() => PresetNames);
        }

        /// <summary>
        /// Creates bands 0 to 9, each ranging from -9 to 9. An exception stops creation but keeps
        /// the bands already added. Bass is band 1 and treble is bandCount - 2, which is 8 for ten
        /// bands. With four or fewer bands, the previous bass and treble view models stay. Without
        /// a feature nothing is replaced.
        /// </summary>
        protected virtual void InitializeBands()
        {
            if (feature != null)
            {
                ControlViewModel = new EqControlViewModel();
                try
                {
                    for (int i = 0; i < 10; i++)
                    {
                        var band = new EqBandViewModel(feature, "GraphicEqBandLevelEffectParameterId", i);
                        band.Maximum = 9.0f;
                        band.Minimum = -9.0f;
                        ControlViewModel.BandViewModels.Add(band);
                    }
                }
                catch
                {
                }

                int bandCount = ControlViewModel.BandViewModels.Count;
                if (bandCount > 4)
                {
                    BassBandViewModel = ControlViewModel.BandViewModels[1];
                    BassBandViewModel.BandType = EqBandType.Bass;
                    TrebleBandViewModel = ControlViewModel.BandViewModels[bandCount - 2];
                    TrebleBandViewModel.BandType = EqBandType.Treble;
                }
            }
        }

        /// <summary>
        /// Pops the newest id and applies it through the service. The result comes back through
        /// OnPresetChanged, which records no history, so repeated reverts walk backwards. Example:
        /// selecting A, then B, then C pushes A and B; Revert applies B, then A.
        /// </summary>
        private void Revert()
        {
            if (previousSelectedPresets.Count != 0)
            {
                var revertPreset = previousSelectedPresets.Pop();
                presetService.SetPreset(revertPreset);
            }

            RevertCommand.RaiseCanExecuteChanged();
        }

        private bool CanRevert()
        {
            return previousSelectedPresets.Count > 0;
        }

        /// <summary>
        /// Keeps the preset service's config type in step with speaker config changes.
        /// </summary>
        private void OnSpeakerConfigFeatureChange(object paras)
        {
            speakerConfigType = this.GetSpeakerConfigType();
            this.presetService.ConfigType = speakerConfigType;
        }

        private string GetSpeakerConfigType()
        {
            string speakerConfigType = SpeakerConfigType.Speaker.ToString();

            // Only USB WHP headphone will switch speaker type to headphone type.
            SpeakerConfig speakerConfig = speakerConfigFeature.GetSpeakerConfig();
            // Any other mode, or a null config, keeps the Speaker type.
            if ((speakerConfig != null) && (speakerConfig.SpeakerMode == SpeakerMode.WHP))
            {
                speakerConfigType = SpeakerConfigType.Headphone.ToString();
            }

            return speakerConfigType;
        }

        public GalaSoft.MvvmLight.Command.RelayCommand AddEQPresetCommand { get; set; }

        public bool IsDeleteButtonEnabled { get; private set; }
        public GalaSoft.MvvmLight.Command.RelayCommand DeleteEQPresetCommand { get; set; }

        public bool IsMoreOptionButtonEnabled { get; private set; }

        public GalaSoft.MvvmLight.Command.RelayCommand MoreOptionsCommand { get; set; }

        /// <summary>
        /// Commands are created only once, so bindings survive endpoint changes; the button state
        /// is refreshed on every call.
        /// </summary>
        private void InitializeAddDeleteButtons()
        {
            if (AddEQPresetCommand == null)
            {
                AddEQPresetCommand = new GalaSoft.MvvmLight.Command.RelayCommand(AddEQPreset, false);
            }

            if (DeleteEQPresetCommand == null)
            {
                DeleteEQPresetCommand = new GalaSoft.MvvmLight.Command.RelayCommand(DeleteEQPreset, false);
            }

            if (MoreOptionsCommand == null)
            {
                MoreOptionsCommand = new GalaSoft.MvvmLight.Command.RelayCommand(MoreOptions, false);
            }

            RefreshDeleteButtonStatus();
        }

        /// <summary>
        /// Picks the first entry whose name matches the selection, ignoring case, and stores it in
        /// presetInfo. Delete is allowed only for non-factory entries; more options is always
        /// enabled.
        /// </summary>
        private void RefreshDeleteButtonStatus()
        {
            var isDeleteEnabled = false;

            if (presetIdNamePair != null)
            {
                presetInfo = presetIdNamePair.FirstOrDefault(p => string.Equals(p.Name, selectedEqPreset, StringComparison.OrdinalIgnoreCase));

                if (presetInfo != null)
                {
                    isDeleteEnabled = presetInfo.Type != PresetType.Factory;
                }
            }

            RaisePropertyChanged(() => PresetInfo);
            IsDeleteButtonEnabled = isDeleteEnabled;
            RaisePropertyChanged(() => IsDeleteButtonEnabled);
            IsMoreOptionButtonEnabled = true;
            RaisePropertyChanged(() => IsMoreOptionButtonEnabled);
        }

        /// <summary>
        /// Tries the localized base name, then the name with 1, 2 and so on appended, until no
        /// non-factory preset has that name, ignoring case. Example: with custom presets "New
        /// Preset" and "New Preset1", i goes 0, 1, 2 and "New Preset2" is used. Factory presets
        /// never block a name.
        /// </summary>
        private void AddEQPreset()
        {
            if (presetService == null)
            {
                return;
            }

            var presetName = Utility.GetLocalizedValue<string>("resNewPreset");
            var nameExist = false;
            var i = 0;
            do
            {
                var tryName = presetName;
                if (i > 0)
                {
                    tryName = presetName + i;
                }

                nameExist = false;
                foreach (var id in presetIdNamePair)
                {
                    if (id.Name.ToLower() == tryName.ToLower() && id.Type != PresetType.Factory)
                    {
                        nameExist = true;
                        i++;
                        break;
                    }
                }

                if (!nameExist)
                {
                    presetName = tryName;
                }
            } while (nameExist);

            if (nameExist)
            {
                if (Utility.ShowMessageBox(
                    Utility.GetLocalizedValue<string>("resStrConfirmOverwriteProfile"),
                    null, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                {
                    return;
                }
            }
            // Name editing starts right after the preset is added, so the new entry can be renamed
            // at once.
            presetService.AddCustomPreset(presetName);
            EditingProfileName = true;
        }

        private void DeleteEQPreset()
        {
            if (presetService == null)
            {
                return;
            }

            // Asks for confirmation, with the selected name formatted into the localized message;
            // anything but Yes leaves the presets unchanged.
            var result = Utility.ShowMessageBox(
          string.Format(Utility.GetLocalizedValue<string>("resStrDeleteThisPresetName"), selectedEqPreset),
   null, MessageBoxButton.YesNo);

            if (result == MessageBoxResult.Yes)
            {
                // Only a non-factory entry whose name matches, ignoring case, is removed, so
                // factory presets are never deleted here.
                IdNamePair p = presetIdNamePair.FirstOrDefault(i => string.Equals(i.Name, selectedEqPreset, StringComparison.OrdinalIgnoreCase) && i.Type != PresetType.Factory);
                if (p != null)
                {
                    presetService.RemoveCustomPreset(p.Id);
                }
            }
        }

        /// <summary>
        /// Builds a context menu each time: Factory and CustomOverwriteFactory presets get a revert
        /// item, Custom presets get a delete item, and any other type opens no menu.
        /// </summary>
        private void MoreOptions()
        {
            if (presetIdNamePair != null)
            {
                presetInfo = presetIdNamePair.FirstOrDefault(p => string.Equals(p.Name, selectedEqPreset, StringComparison.OrdinalIgnoreCase));
                if (PresetInfo != null)
                {
                    ContextMenu MenuEqPreset = new ContextMenu();
                    MenuEqPreset.Style = Utility.GetResource<Style>("SXStyle_ContextMenu");

                    if (PresetInfo.Type.Equals(PresetType.Factory)
                        || PresetInfo.Type.Equals(PresetType.CustomOverwriteFactory))
                    {
                        MenuItem menuItemRestoreFactoryPreset = new MenuItem();
                        menuItemRestoreFactoryPreset.Style = Utility.GetResource<Style>("SXStyle_MenuItem");
                        menuItemRestoreFactoryPreset.Click += (sender, e) =>
                        {
                            menuItemRestoreFactoryPreset_Click(sender, e);
                        };
                        menuItemRestoreFactoryPreset.Header = Utility.GetLocalizedValue<string>("resRevert");
                        menuItemRestoreFactoryPreset.IsEnabled = true;
                        MenuEqPreset.Items.Add(menuItemRestoreFactoryPreset);
                        MenuEqPreset.IsOpen = true;
                    }
                    else if (PresetInfo.Type.Equals(PresetType.Custom))
                    {
                        MenuItem menuItemDeletePreset = new MenuItem();
                        menuItemDeletePreset.Style = Utility.GetResource<Style>("SXStyle_MenuItem");
                        menuItemDeletePreset.Click += (sender, e) =>
                        {
                            menuItemDeletePreset_Click(sender, e);
                        };
                        menuItemDeletePreset.Header = Utility.GetLocalizedValue<string>("resDelete");
                        menuItemDeletePreset.IsEnabled = PresetInfo.Type != PresetType.Factory;
                        MenuEqPreset.Items.Add(menuItemDeletePreset);
                        MenuEqPreset.IsOpen = true;
                    }

                    RaisePropertyChanged(() => PresetInfo);
                }
            }
        }


        private void menuItemDeletePreset_Click(object sender, RoutedEventArgs e)
        {
            DeleteEQPreset();
        }

        /// <summary>
        /// Looks up the factory entry with the selected name, ignoring case, and asks the
        /// EqPresetService2 to restore it; without a match nothing happens.
        /// </summary>
        private void menuItemRestoreFactoryPreset_Click(object sender, RoutedEventArgs e)
        {
            if (presetIdNamePair != null)
            {
                IdNamePair p = presetIdNamePair.FirstOrDefault(i => string.Equals(i.Name, selectedEqPreset, StringComparison.OrdinalIgnoreCase) && i.Type == PresetType.Factory);
                if (p != null)
                {
                    (presetService as EqPresetService2).RevertFactoryPreset(p.Id);
                }
            }
        }

        private string GetFactoryPresetIdByName(string name)
        {
            string id = "";
            for (int index = presetIdNamePair.Count - 1; index >= 0; index--)
            {
                if (string.Equals(presetIdNamePair[index].Name, name, StringComparison.OrdinalIgnoreCase)
                    && presetIdNamePair[index].Type == PresetType.Factory)
                {
                    id = presetIdNamePair[index].Id;
                    break;
                }
            }
            return id;
        }
    }
}
