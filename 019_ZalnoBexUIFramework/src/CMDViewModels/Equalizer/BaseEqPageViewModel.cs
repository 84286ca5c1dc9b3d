/*
 * Backs an equalizer page for one device. It finds the device's graphic EQ feature, builds ten
 * band view models and a pre-amp bound to it, and lists presets from an EQ profile manager for
 * selection. Choosing a preset switches the feature on if needed, makes that profile active and
 * then reconciles separate headphone and speaker preset choices. Those choices are stored per
 * device and, when unsynced, let the inactive output's curve be shown through non-active bands.
 * Speaker-config events, profile-manager events and endpoint changes (marshalled to the UI
 * dispatcher) rerun the Initialize methods in a fixed order to rebuild state. A region at the end
 * drives add, import, duplicate, delete, rename, revert, export and match-output actions through
 * context menus and dialogs.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.CoreAudio.Enumerations;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.ViewModels.Equalizer;
using Talrerio.Platform.Profiles.Eq;
using Talrerio.Platform.Profiles;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels.FeatureGroup;
using System.Windows.Threading;
using log4net;
using System.Reflection;
using System.Windows;
using Microsoft.Win32;
using System.IO;
using System.Windows.Controls;

namespace ZalnoBex.UI.Framework.CMDViewModels.Equalizer
{
    public class BaseEqPageViewModel : ProductPageViewModel
    {
        /// <summary>
        /// Captured when the static initializer runs, so it is the dispatcher of whichever thread
        /// first touches this class; OnSelectedEndpointsChanged posts its whole rebuild onto it.
        /// </summary>
        protected static readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;
        protected static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Holds the ten graphic EQ bands, their non-active mirrors and the pre-amp. Each
        /// InitializeBands call replaces it with a new instance, so bindings see the new one only
        /// after a property-changed notification for it.
        /// </summary>
        public EqControlViewModel ControlViewModel { get; set; }

        /// <summary>
        /// Alias for band index 1 of ControlViewModel, assigned only when more than four bands were
        /// built.
        /// </summary>
        public EqBandViewModel BassBandViewModel { get; set; }

        /// <summary>
        /// Alias for the second-to-last band, e.g. index 8 when all ten bands are built.
        /// </summary>
        public EqBandViewModel TrebleBandViewModel { get; set; }

        // Enable-click command
        public RelayCommand ClickToEnableCommand { get; set; }

        /// <summary>
        /// Pushes whatever IsEnabled currently holds to the feature rather than flipping it, so the
        /// toggle's bound value has to be written into IsEnabled before this command executes.
        /// </summary>
        public RelayCommand ClickToToggleCommand { get; set; }

        /// <summary>
        /// Refreshed from the feature by InitializeFeature and GetEnableState whenever the feature
        /// reports a toggle.
        /// </summary>
        protected bool isEnabled;

        /// <summary>
        /// The setter only records the value and notifies; it never writes to the feature.
        /// ClickToEnableCommand and ClickToToggleCommand carry the state to the device.
        /// </summary>
        public virtual bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    RaisePropertyChanged(() => IsEnabled);
                }
            }
        }

        /// <summary>
        /// The main preset. The SelectedPreset setter changes it from the UI, and
        /// UpdateSelectedPreset changes it from manager events.
        /// </summary>
        protected IdNamePair selectedPreset;
        /// <summary>
        /// A UI selection path. Null is ignored, so the selection can't be cleared. A disabled
        /// feature is switched on first, then the manager makes the id active, and an analytics
        /// event records either the English name of a default preset or the word "Personal".
        /// Manager-driven changes go through UpdateSelectedPreset instead, which skips all of these
        /// side effects.
        /// </summary>
        public virtual IdNamePair SelectedPreset
        {
            get
            {
                return selectedPreset;
            }
            set
            {
                if (selectedPreset != value)
                {
                    if (value == null)
                        return;

                    selectedPreset = value;

                    if (!isEnabled)
                        feature?.SetEnabled(true);

                    Logger.Info($"eqProfileManager {eqProfileManager} setPreset {selectedPreset.Id}");
                    // Null-conditional, so without a manager the selection still changes locally
                    // and only the device-side activation is skipped.
                    eqProfileManager?.SetActiveProfileId(selectedPreset.Id);
                    Talrerio.Platform.Analytics.GoogleAnalyticsTracker.Instance.SendEvent("EQ", "Preset Selection", selectedPreset.Type == ProfileType.Default ? Utility.GetEnglishString(selectedPreset.Id) : "Personal", 0L);
                    RaisePropertyChanged(() => SelectedPreset);
                    // Keeps the headphone and speaker slots in step with the new main preset,
                    // according to the sync mode.
                    UpdateHpSpSelectedPreset();
                }
            }
        }

        public RelayCommand RenameProfileCommand { get; set; }

        /// <summary>
        /// Ids in the same order as presetIdNamePair, so an index found with presetIds.IndexOf is
        /// used directly against presetIdNamePair in UpdateSelectedPreset.
        /// </summary>
        protected List<string> presetIds;

        /// <summary>
        /// Id/name entries from the manager. GetPresetNames overwrites the Name of default,
        /// default-custom and unknown entries in place with localized text.
        /// </summary>
        protected List<IdNamePair> presetIdNamePair;

        public virtual List<IdNamePair> PresetIdNamePair
        {
            get
            {
                return presetIdNamePair;
            }
        }

        public virtual Feature EqMasterFeature { get; set; }

        public bool IsEqAvailable
        {
            get
            {
                // True when no master feature has been assigned; otherwise it follows that
                // feature's Available flag.
                return EqMasterFeature == null || EqMasterFeature.Available;
            }
        }

        /// <summary>
        /// The aggregated graphic EQ feature on render endpoints. Null means the page is
        /// unavailable, and every band and pre-amp view model is built against it.
        /// </summary>
        protected Talrerio.Platform.Devices.Selections.AggregatedFeature feature;

        public RelayCommand FocusGridCommand { get; set; }

        public RelayCommand PopUpInfoCommand { get; set; }

        /// <summary>
        /// Pool-provided manager for this device. It is the source of the preset lists and
        /// active-profile events, and the target of every create, save, revert and delete call.
        /// </summary>
        protected EqProfileManager eqProfileManager;

        protected AggregatedSpeakerConfigFeature speakerConfigFeature;

        /// <summary>
        /// Recorded on each InitializeSpeakerConfigFeature call with the config type read at that
        /// moment.
        /// </summary>
        protected string lastConfigType = null;

        public virtual string EQDisabledInfo
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// True means both output slots follow the main preset. The constructor loads it from
        /// per-device settings, which store the inverse "unsynced" flag.
        /// </summary>
        protected bool isSyncSPHP = true;


        public virtual string DefaultEQPresetInfo
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Stays the Speaker string until GetSpeakerConfigType finds a HeadphoneStereo config.
        /// </summary>
        protected string speakerConfigType = SpeakerConfigType.Speaker.ToString();

        /// <summary>
        /// Full EqProfile objects matching presetIdNamePair, used to read per-output band settings.
        /// It becomes null when no manager exists, because it is assigned through null-conditional
        /// calls.
        /// </summary>
        protected List<EqProfile> presetList = new List<EqProfile>();

        /// <summary>
        /// Cached lookups of the slot presets in presetList, overwritten by GetNonActiveEqSettings,
        /// MatchOutputProcessing and CreateProfileFromUsersettings.
        /// </summary>
        protected EqProfile spSelectedPreset;

        protected EqProfile hpSelectedPreset;

        /// <summary>
        /// Persists the inverted flag under the device name. Turning sync back on calls the
        /// SetNonActivePresetValue hook with the main id and then forces both slots to the main
        /// preset. Turning it off leaves both slots as they were.
        /// </summary>
        public bool IsSyncSPHP
        {
            get
            {
                return isSyncSPHP;
            }
            set
            {
                if (isSyncSPHP != value)
                {
                    isSyncSPHP = value;
                    RaisePropertyChanged(() => IsSyncSPHP);
                    UserManager.Instance.GetProductSettings(device.DeviceName).SetIsUnSynSPHPEQPreset(!isSyncSPHP);

                    if (isSyncSPHP)
                    {
                        SetNonActivePresetValue(selectedPreset.Id);
                        UpdateHpSpSelectedPreset();
                    }
                }
            }
        }

        protected IdNamePair selectedHPPreset;
        /// <summary>
        /// Null falls back to the main preset instead of clearing the slot. The resulting id is
        /// saved in the device's product settings.
        /// </summary>
        public IdNamePair SelectedHPPreset
        {
            get
            {
                return selectedHPPreset;
            }
            set
            {
                if (selectedHPPreset != value)
                {
                    selectedHPPreset = value ?? selectedPreset;
                    RaisePropertyChanged(() => SelectedHPPreset);
                    UserManager.Instance.GetProductSettings(device.DeviceName)?.SetHPSelectedPresetId(selectedHPPreset.Id);
                }
            }
        }

        protected IdNamePair selectedSPPreset;
        /// <summary>
        /// Same fallback and persistence as SelectedHPPreset, for the speaker slot.
        /// </summary>
        public IdNamePair SelectedSPPreset
        {
            get
            {
                return selectedSPPreset;
            }
            set
            {
                if (selectedSPPreset != value)
                {
                    selectedSPPreset = value ?? selectedPreset;
                    RaisePropertyChanged(() => SelectedSPPreset);
                    UserManager.Instance.GetProductSettings(device.DeviceName).SetSPSelectedPresetId(selectedSPPreset.Id);
                }
            }
        }

        protected bool isHeadphone;

        /// <summary>
        /// IsSpeakerMode is derived from this value, so both notifications are raised.
        /// GetOutputMode writes the field directly instead of using this setter.
        /// </summary>
        public virtual bool IsHeadphone
        {
            get
            {
                return isHeadphone;
            }
            set
            {
                if (isHeadphone != value)
                {
                    isHeadphone = value;
                    RaisePropertyChanged(() => IsHeadphone);
                    RaisePropertyChanged(() => IsSpeakerMode);
                }
            }
        }

        public bool IsNotBySyncDevice { get; set; }

        /// <summary>
        /// When a subclass returns true, InitializeEqProfileManager clamps bands and the pre-amp to
        /// ±9 instead of ProfileConstants.BandRange.
        /// </summary>
        protected virtual bool NeedResetEqBandMaxValue
        {
            get
            {
                return false;
            }
        }

        private bool isNonActiveValueChanged;
        /// <summary>
        /// Signals that NonActiveBands hold the other output's curve. GetNonActiveEqSettings first
        /// drops it to false and notifies, then sets it true only after a complete copy, so a bound
        /// view sees a false-to-true change on each successful refresh.
        /// </summary>
        public bool IsNonActiveValueChanged
        {
            get
            {
                return isNonActiveValueChanged;
            }
            set
            {
                if (isNonActiveValueChanged != value)
                {
                    isNonActiveValueChanged = value;
                    RaisePropertyChanged(() => IsNonActiveValueChanged);
                }
            }
        }

        public virtual bool IsSXFiOn
        {
            get;
            set;
        }

        public virtual bool IsX3HPLineOut
        {
            get;
            set;
        }

        public virtual bool IsSpeakerMode
        {
            get
            {
                return !IsHeadphone;
            }
        }

        /// <summary>
        /// The order matters. The feature is resolved first; if it is absent, the page is marked
        /// unavailable and nothing else is built, leaving every command null. Bands come before
        /// InitializeEqProfileManager so it can clamp their ranges. The sync flag and speaker mode
        /// are read before the preset list so UpdateHpSpSelectedPreset and GetNonActiveEqSettings
        /// see them. Buttons come last so RefreshDeleteButtonStatus sees a selected preset.
        /// </summary>
        public BaseEqPageViewModel(Device device) : base(device)
        {
            InitializeFeature();
            if (feature == null)
            {
                IsPageAvailable = false;
                return;
            }

            InitializeBands();

            // Only ever enables; when the feature is already enabled, clicking does nothing.
            ClickToEnableCommand = new RelayCommand(k =>
            {
                if (!isEnabled)
                    feature?.SetEnabled(true);
            });

            ClickToToggleCommand = new RelayCommand(k =>
            {
                feature?.SetEnabled(isEnabled);
            });

            // Settings store the unsynced flag, hence the negation.
            isSyncSPHP = !UserManager.Instance.GetProductSettings(device.DeviceName).GetIsUnSynSPHPEQPreset();
            InitializeSpeakerConfigFeature();
            InitializeEqProfileManager();
            InitializePresetList();
            InitializeAddDeleteButtons();
            PopUpInfoCommand = new RelayCommand(PopUpInfoAction);
        }

        /// <summary>
        /// Unsubscribes from the previous feature before fetching a new one, so repeated calls on
        /// endpoint changes don't stack handlers. If the device has no speaker config feature, the
        /// field becomes null and isHeadphone keeps its last value.
        /// </summary>
        protected virtual void InitializeSpeakerConfigFeature()
        {
            if (speakerConfigFeature != null)
            {
                speakerConfigFeature.SpeakerConfigChangedHandler -= OnSpeakerConfigFeatureChange;
            }

            speakerConfigFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device);
            if (speakerConfigFeature == null)
            {
                return;
            }

            speakerConfigType = GetSpeakerConfigType();
            speakerConfigFeature.SpeakerConfigChangedHandler += OnSpeakerConfigFeatureChange;
            lastConfigType = speakerConfigType;
            GetOutputMode();
        }

        /// <summary>
        /// Rebinds the preset events to this device's pool manager, detaching the old handlers
        /// first. It also narrows each band and the pre-amp by taking the larger of the two
        /// minimums and the smaller of the two maximums. For example, a band at -12..12 with
        /// NeedResetEqBandMaxValue true ends at -9..9. The step is forced to 0.1.
        /// </summary>
        protected virtual void InitializeEqProfileManager()
        {
            if (eqProfileManager != null)
            {
                eqProfileManager.ActiveProfileChangedHandler -= OnPresetChanged;
                eqProfileManager.ProfileListChangedHandler -= OnPresetListChanged;
            }

            eqProfileManager = ProfileManagerPool.Instance.GetEqProfileManager(device);
            if (eqProfileManager == null)
            {
                // A missing manager marks the page unavailable even though the EQ feature itself
                // exists.
                IsPageAvailable = false;
                Logger.Info("eqProfileManager is null");
                return;
            }

            // Index 0 is used as the minimum and index 1 as the maximum.
            float[] BandRange = ProfileConstants.BandRange;
            float max = NeedResetEqBandMaxValue == true ? 9 : BandRange[1];
            float min = NeedResetEqBandMaxValue == true ? -9 : BandRange[0];
            // ControlViewModel is non-null here because both callers run InitializeBands first,
            // and only when the feature exists.
            foreach (var ebvm in ControlViewModel.BandViewModels)
            {
                ebvm.Minimum = Math.Max(ebvm.Minimum, min);
                ebvm.Maximum = Math.Min(ebvm.Maximum, max);
                ebvm.Step = 0.1f;
            }

            // The pre-amp is missing when InitializeBands could not build it.
            if (ControlViewModel.PreAmpViewModel != null)
            {
                ControlViewModel.PreAmpViewModel.Minimum = Math.Max(ControlViewModel.PreAmpViewModel.Minimum, min);
                ControlViewModel.PreAmpViewModel.Maximum = Math.Min(ControlViewModel.PreAmpViewModel.Maximum, max);
                ControlViewModel.PreAmpViewModel.Step = 0.1f;
            }

            eqProfileManager.ActiveProfileChangedHandler += OnPresetChanged;
            eqProfileManager.ProfileListChangedHandler += OnPresetListChanged;
        }

        /// <summary>
        /// Reloads ids and profiles from the manager. GetPresetNames then localizes names and
        /// reselects the manager's current preset, before the stored slot ids are resolved. It also
        /// runs on the manager's list-changed event and after add, duplicate and import.
        /// </summary>
        protected void InitializePresetList()
        {
            presetIdNamePair = eqProfileManager?.GetAllProfiles();
            presetList = eqProfileManager?.GetProfileList()?.Cast<EqProfile>().ToList();
            if (eqProfileManager == null)
            {
                return;
            }

            if (presetIdNamePair != null)
            {
                presetIds = presetIdNamePair.Select(c => c.Id).ToList();
                GetPresetNames();
            }

            // Without a manager nothing more is done. Otherwise the stored HP/SP ids are resolved
            // against the current list.
            InitHPSPSelectedPreset();
        }

        /// <summary>
        /// Maps the manager's current id to an index. An id that isn't in the list leaves the
        /// existing selection untouched.
        /// </summary>
        protected void InitializeCurrentPresetAndIcon()
        {
            var activeIndex = presetIds.IndexOf(eqProfileManager.CurrentProfileId);
            if (activeIndex >= 0)
            {
                UpdateSelectedPreset(activeIndex);
            }
        }

        /// <summary>
        /// Handles the manager's active-profile event and ignores ids not in the list. It refreshes
        /// the delete button because the newly active preset may be a default one.
        /// </summary>
        private void OnPresetChanged(string Id)
        {
            var activeIndex = presetIds.IndexOf(Id);
            if (activeIndex >= 0)
            {
                UpdateSelectedPreset(activeIndex);
                RefreshDeleteButtonStatus();
            }
        }

        /// <summary>
        /// Writes the field rather than the SelectedPreset setter. This keeps a manager-driven
        /// change from calling SetActiveProfileId again, sending analytics or enabling the feature.
        /// </summary>
        protected virtual void UpdateSelectedPreset(int index)
        {
            selectedPreset = presetIdNamePair[index];
            RaisePropertyChanged(() => SelectedPreset);
            UpdateHpSpSelectedPreset();
        }

        private void OnPresetListChanged()
        {
            InitializePresetList();
        }

        /// <summary>
        /// The rebuild is posted to the captured dispatcher at DataBind priority, so it runs after
        /// this handler returns. Here the add/delete buttons are initialized before the preset
        /// list, so RefreshDeleteButtonStatus sees the previous selection. The existing manager is
        /// pointed at the device before InitializeEqProfileManager fetches it from the pool again.
        /// </summary>
        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            mainThreadDispatcher.BeginInvoke(new Action(() =>
            {
                Logger.Debug("EqPageViewModel OnSelectedEndpointsChanged start");

                //get EQ feature
                InitializeFeature();

                if (feature != null)
                {
                    eqProfileManager?.SetDevice(device);
                    InitializeBands();
                    InitializeSpeakerConfigFeature();
                    InitializeEqProfileManager();
                    InitializeAddDeleteButtons();
                    InitializePresetList();
                }

                // The page event fires only when availability actually flips, passing
                // resEQUpperCase with the enabled or disabled type.
                var isAvailable = feature != null;
                if (IsPageAvailable != isAvailable)
                {
                    IsPageAvailable = isAvailable;
                    var eventType = isAvailable ? ProductPageViewModelEventType.PageEnabled : ProductPageViewModelEventType.PageDisabled;
                    ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(eventType, "resEQUpperCase"));
                }

                // Raised because InitializeBands replaced these three instances.
                RaisePropertyChanged(() => ControlViewModel);
                RaisePropertyChanged(() => BassBandViewModel);
                RaisePropertyChanged(() => TrebleBandViewModel);
                Logger.Debug("EqPageViewModel OnSelectedEndpointsChanged done");
            }), DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Re-localizes preset names in place. Through GetPresetNames this also reselects the
        /// current preset and re-raises the list.
        /// </summary>
        protected override void OnUILanguageChanged()
        {
            GetPresetNames();
        }

        /// <summary>
        /// Detaches the toggle handler and clears the field before looking again. If endpoints are
        /// gone, feature stays null and callers treat the page as unavailable. When a feature is
        /// found, IsEnabled is synced and later toggles are followed through GetEnableState.
        /// </summary>
        protected virtual void InitializeFeature()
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
            feature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "GraphicEqFeatureId", EDataFlow.eRender);

            if (feature == null)
            {
                return;
            }

            IsEnabled = feature.IsEnabled();

            feature.FeatureToggledHandler += GetEnableState;
        }

        /// <summary>
        /// The event argument is ignored; the state is simply re-read from the feature.
        /// </summary>
        protected virtual void GetEnableState(object param)
        {
            IsEnabled = feature.IsEnabled();
        }

        /// <summary>
        /// Only default, default-custom and unknown entries are renamed, so personal presets keep
        /// the names users gave them. When no localized text exists, the id itself becomes the
        /// name. It then reselects the current preset and notifies the list.
        /// </summary>
        protected void GetPresetNames()
        {
            if (presetIdNamePair == null)
            {
                return;
            }

            foreach (var pPair in presetIdNamePair)
            {
                if (pPair.Type == ProfileType.Default || pPair.Id == StorageConstants.DefaultCustomId || pPair.Type == ProfileType.Unknown)
                {
                    string localizedPresetName = Utility.GetLocalizedValue<string>(pPair.Id);
                    pPair.Name = string.IsNullOrEmpty(localizedPresetName) ? pPair.Id : localizedPresetName;
                }
            }

            InitializeCurrentPresetAndIcon();
            RaisePropertyChanged(() => PresetIdNamePair);
        }

        /// <summary>
        /// Builds a fresh EqControlViewModel. Band i is bound to parameter index i for i = 0..9,
        /// with an empty non-active twin for each, followed by the pre-amp. An exception stops at
        /// that point and is only logged, leaving fewer bands or no pre-amp. The bass and treble
        /// aliases are reassigned only when more than four bands exist; with ten, bass is index 1
        /// and treble index 8.
        /// </summary>
        protected virtual void InitializeBands()
        {
            if (feature != null)
            {
                ControlViewModel = new EqControlViewModel();

                try
                {
                    for (int idx = 0; idx < 10; ++idx)
                    {
                        ControlViewModel.BandViewModels.Add(new EqBandViewModel(feature, "GraphicEqBandLevelEffectParameterId", idx));
                        ControlViewModel.NonActiveBands.Add(new EqBandViewModel());
                    }

                    ControlViewModel.PreAmpViewModel = new PreAmpViewModel(feature, "GraphicPreAmpEffectParameterId");
                }
                catch (Exception ex)
                {
                    Logger.Error("EqPageViewModel InitializeBands failed", ex);
                }

                int counter = ControlViewModel.BandViewModels.Count;
                if (counter > 4)
                {
                    BassBandViewModel = ControlViewModel.BandViewModels[1];
                    BassBandViewModel.BandType = EqBandType.Bass;

                    TrebleBandViewModel = ControlViewModel.BandViewModels[counter - 2];
                    TrebleBandViewModel.BandType = EqBandType.Treble;
                }
            }
        }

        /// <summary>
        /// Re-reads the output mode and applies that output's remembered preset through the
        /// SelectedPreset setter, so it is also activated on the device. For example, switching to
        /// headphones with the headphone slot holding X leads to SetActiveProfileId(X). The other
        /// output's curve is then reloaded into the non-active bands.
        /// </summary>
        protected virtual void OnSpeakerConfigFeatureChange(object paras)
        {
            GetOutputMode();
            if (isHeadphone && selectedHPPreset != null)
            {
                SelectedPreset = selectedHPPreset;
            }
            else if (!isHeadphone && selectedSPPreset != null)
            {
                SelectedPreset = selectedSPPreset;
            }
            GetNonActiveEqSettings();
        }

        /// <summary>
        /// Only HeadphoneStereo maps to Headphone here; HeadphoneSurround yields Speaker.
        /// GetOutputMode, by contrast, counts both modes as headphone.
        /// </summary>
        protected string GetSpeakerConfigType()
        {
            string configType = SpeakerConfigType.Speaker.ToString();
            var speakerConfig = speakerConfigFeature.GetSpeakerConfig();
            if (speakerConfig != null && speakerConfig.SpeakerMode == Talrerio.Platform.Devices.Features.SpeakerConfigs.SpeakerMode.HeadphoneStereo)
            {
                configType = SpeakerConfigType.Headphone.ToString();
            }

            return configType;
        }

        private void PopUpInfoAction(object parameters)
        {
            Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resEQLockInfo"), Utility.GetLocalizedValue<string>("resLockInfoBoxTitle"), MessageBoxButton.OK);
        }

        /// <summary>
        /// Writes the field and raises both properties directly, so notifications fire even when
        /// the mode is unchanged. A null config returns early and leaves isHeadphone as it was.
        /// </summary>
        protected virtual void GetOutputMode()
        {
            var speakerConfig = speakerConfigFeature.GetSpeakerConfig();
            if (speakerConfig == null)
            {
                return;
            }

            if (speakerConfig.SpeakerMode == Talrerio.Platform.Devices.Features.SpeakerConfigs.SpeakerMode.HeadphoneSurround || speakerConfig.SpeakerMode ==  Talrerio.Platform.Devices.Features.SpeakerConfigs.SpeakerMode.HeadphoneStereo)
            {
                isHeadphone = true;
            }
            else
            {
                isHeadphone = false;
            }

            RaisePropertyChanged(() => IsHeadphone);
            RaisePropertyChanged(() => IsSpeakerMode);
        }

        /// <summary>
        /// Resolves the stored slot ids against the current list. An unknown id resolves to null,
        /// and a null slot falls back to the main preset, which is then written back to settings.
        /// For example, a stored headphone id of a deleted preset gives null, so the main preset's
        /// id is saved in its place. An empty stored id keeps the slot's current value unless that
        /// is null.
        /// </summary>
        protected virtual void InitHPSPSelectedPreset()
        {
            string hpId = UserManager.Instance.GetProductSettings(device.DeviceName).GetHPSelectedPresetId();
            string spId = UserManager.Instance.GetProductSettings(device.DeviceName).GetSPSelectedPresetId();
            if (!string.IsNullOrEmpty(hpId))
            {
                selectedHPPreset = PresetIdNamePair.FirstOrDefault(p => p.Id == hpId);
            }
            if (selectedHPPreset == null)
            {
                selectedHPPreset = selectedPreset;
                UserManager.Instance.GetProductSettings(device.DeviceName).SetHPSelectedPresetId(selectedHPPreset.Id);
            }
            if (!string.IsNullOrEmpty(spId))
            {
                selectedSPPreset = PresetIdNamePair.FirstOrDefault(p => p.Id == spId);
            }
            if (selectedSPPreset == null)
            {
                selectedSPPreset = selectedPreset;
                UserManager.Instance.GetProductSettings(device.DeviceName).SetSPSelectedPresetId(selectedSPPreset.Id);
            }
            RaisePropertyChanged(() => SelectedHPPreset);
            RaisePropertyChanged(() => SelectedSPPreset);
            GetNonActiveEqSettings();
        }

        /// <summary>
        /// In sync mode both slots take the main preset. Unsynced, only the active output's slot
        /// takes it and the other slot keeps its own. For example, with headphones active, HP
        /// becomes main and SP is unchanged. The setters persist whatever ends up in each slot.
        /// </summary>
        protected virtual void UpdateHpSpSelectedPreset()
        {
            if (isSyncSPHP)
            {
                SelectedHPPreset = selectedPreset;
                SelectedSPPreset = selectedPreset;
            }
            else
            {
                SelectedHPPreset = isHeadphone ? selectedPreset : selectedHPPreset;
                SelectedSPPreset = isHeadphone ? selectedSPPreset : selectedPreset;
            }
            GetNonActiveEqSettings();
        }

        /// <summary>
        /// Copies ten band values of the inactive output into NonActiveBands. In headphone mode
        /// they come from the speaker-slot preset's Speaker settings; otherwise from the
        /// headphone-slot preset's Headphone settings. It returns early with the flag left false
        /// when the list is empty, either slot is null, or the slot's profile isn't found by id.
        /// </summary>
        protected virtual void GetNonActiveEqSettings()
        {
            isNonActiveValueChanged = false;
            RaisePropertyChanged(() => IsNonActiveValueChanged);
            if (presetList.Count == 0 || selectedSPPreset == null || selectedHPPreset == null)
            {
                return;
            }

            if (isHeadphone)
            {
                spSelectedPreset = presetList.FirstOrDefault(p => p.Id == selectedSPPreset.Id);
                if (spSelectedPreset == null)
                {
                    return;
                }
                var speakerSettings = spSelectedPreset.Settings.FirstOrDefault(p => p.Type == SpeakerConfigType.Speaker.ToString());
                for (int j = 0; j < 10; j++)
                {
                    ControlViewModel.NonActiveBands[j].Value = speakerSettings.Bands[j].Value;
                }
            }
            else
            {
                hpSelectedPreset = presetList.FirstOrDefault(p => p.Id == selectedHPPreset.Id);
                if (hpSelectedPreset == null)
                {
                    return;
                }
                var headphoneSettings = hpSelectedPreset.Settings.FirstOrDefault(p => p.Type == SpeakerConfigType.Headphone.ToString());
                for (int j = 0; j < 10; j++)
                {
                    ControlViewModel.NonActiveBands[j].Value = headphoneSettings.Bands[j].Value;
                }
            }
            isNonActiveValueChanged = true;
            RaisePropertyChanged(() => ControlViewModel);
            RaisePropertyChanged(() => IsNonActiveValueChanged);
        }

        /// <summary>
        /// Has an empty body in this class. IsSyncSPHP calls it with the main preset id just before
        /// resyncing, and derived classes can override it.
        /// </summary>
        protected virtual void SetNonActivePresetValue(string presetId)
        {
        }

        #region AddDeleteButton
        public GalaSoft.MvvmLight.Command.RelayCommand AddEQPresetCommand { get; set; }
        /// <summary>
        /// Set only by RefreshDeleteButtonStatus, which raises its change notification.
        /// </summary>
        public bool IsDeleteButtonEnabled { get; private set; }
        public GalaSoft.MvvmLight.Command.RelayCommand DeleteEQPresetCommand { get; set; }
        public bool IsMoreOptionButtonEnabled { get; private set; }
        public GalaSoft.MvvmLight.Command.RelayCommand MoreOptionsCommand { get; set; }
        public GalaSoft.MvvmLight.Command.RelayCommand PresetDuplicateButtonCommand { get; set; }
        public GalaSoft.MvvmLight.Command.RelayCommand PresetMatchOutputBtnCommand { get; set; }

        /// <summary>
        /// The add, delete and more-options commands are created once and then reused across
        /// reinitializations. The duplicate and match-output commands are recreated on every call.
        /// </summary>
        protected virtual void InitializeAddDeleteButtons()
        {
            if (AddEQPresetCommand == null)
            {
                AddEQPresetCommand = new GalaSoft.MvvmLight.Command.RelayCommand(PresetAddButton);
            }
            if (DeleteEQPresetCommand == null)
            {
                DeleteEQPresetCommand = new GalaSoft.MvvmLight.Command.RelayCommand(DeleteEQPreset);
            }
            if (MoreOptionsCommand == null)
            {
                MoreOptionsCommand = new GalaSoft.MvvmLight.Command.RelayCommand(MoreOptions);
            }

            PresetDuplicateButtonCommand = new GalaSoft.MvvmLight.Command.RelayCommand(PresetDuplicate); 
            PresetMatchOutputBtnCommand = new GalaSoft.MvvmLight.Command.RelayCommand(PresetMatchOutput);

            RefreshDeleteButtonStatus();
        }

        /// <summary>
        /// Delete is enabled only for presets that are neither Default nor Unknown, and is false
        /// while the list is not loaded. More-options is always enabled.
        /// </summary>
        private void RefreshDeleteButtonStatus()
        {
            bool isDeletable = false;
            if (presetIdNamePair != null)
            {
                isDeletable = selectedPreset.Type != ProfileType.Default && selectedPreset.Type != ProfileType.Unknown;
            }

            IsDeleteButtonEnabled = isDeletable;
            RaisePropertyChanged(() => IsDeleteButtonEnabled);
            IsMoreOptionButtonEnabled = true;
            RaisePropertyChanged(() => IsMoreOptionButtonEnabled);
        }

        /// <summary>
        /// Proposes a unique name and lets the user edit it in the create/rename dialog. On
        /// confirmation it saves an empty profile for the device under that name and reloads the
        /// list. A false dialog result saves nothing.
        /// </summary>
        protected virtual void AddEQPreset()
        {
            string newProfileName = GetNewPresetName();
            bool ret = Utility.CreateRenameProfilePreset(false, "resStrAddNew", "resEnterPresetName", ref newProfileName, null, presetIdNamePair, null, null);

            if (ret == false)
            {
                return;
            }

            var proFileNew = EqProfile.CreateEmptyFile(device.DeviceName);
            eqProfileManager.SaveNewProfile(newProfileName, null, null, proFileNew);

            InitializePresetList();
            RaisePropertyChanged(() => PresetIdNamePair);
        }

        /// <summary>
        /// Appends " 1", " 2" and so on until no non-default preset has the same name, compared
        /// case-insensitively. For example, with personal presets "New Preset" and "new preset 1",
        /// the candidates "New Preset" and "New Preset 1" both collide, so "New Preset 2" is
        /// returned. Default presets never count as collisions. Without a manager it returns an
        /// empty string.
        /// </summary>
        protected string GetNewPresetName(string newName = null)
        {
            if (eqProfileManager == null)
            {
                return string.Empty;
            }

            string strNewProfileName = string.IsNullOrEmpty(newName) ? Utility.GetLocalizedValue<string>("resNewPreset") : newName;

            bool includeName = false;
            int count = 0;
            do
            {
                string candidateName = strNewProfileName;
                if (count > 0)
                {
                    candidateName = strNewProfileName + " " + count;
                }

                includeName = false;
                foreach (var pNamePair in presetIdNamePair)
                {
                    if (pNamePair.Name.ToLower() == candidateName.ToLower() && pNamePair.Type != ProfileType.Default)
                    {
                        includeName = true;
                        count++;
                        break;
                    }
                }

                if (!includeName)
                {
                    strNewProfileName = candidateName;
                }
            }
            while (includeName);
            return strNewProfileName;
        }
        /// <summary>
        /// After confirmation, only non-default, non-unknown presets are deleted. Any slot that was
        /// null or held the deleted id is pointed at selectedPreset by writing the field, bypassing
        /// the setters, so the stored ids are not rewritten here. When nothing was deleted,
        /// deleteItemId stays empty and only null slots change.
        /// </summary>
        protected virtual void DeleteEQPreset()
        {
            if (eqProfileManager == null)
            {
                return;
            }

            // Only Cancel aborts; any other result proceeds.
            if (Utility.ShowMessageBoxWithSpecificBtn(Utility.GetLocalizedValue<string>("resDeletPresetWarning"), Utility.GetLocalizedValue<string>("resStrDelete"), Utility.GetLocalizedValue<string>("resStrDelete")) == MessageBoxResult.Cancel)
            {
                return;
            }

            string deleteItemId = string.Empty;
            if (selectedPreset.Type != ProfileType.Default && selectedPreset.Type != ProfileType.Unknown)
            {
                deleteItemId = selectedPreset.Id;
                eqProfileManager.DeleteProfile(selectedPreset.Id);
            }

            if (selectedSPPreset == null || selectedSPPreset.Id == deleteItemId)
            {
                selectedSPPreset = selectedPreset;
                RaisePropertyChanged(() => SelectedSPPreset);
            }

            if (selectedHPPreset == null || selectedHPPreset.Id == deleteItemId)
            {
                selectedHPPreset = selectedPreset;
                RaisePropertyChanged(() => SelectedHPPreset);
            }

        }

        /// <summary>
        /// Builds the menu on demand. Default and unknown presets get Revert, personal presets get
        /// Delete and Rename, and every preset gets Export. Any other type gets Export only.
        /// Nothing happens before the preset list has loaded.
        /// </summary>
        private void MoreOptions()
        {
            if (presetIdNamePair != null)
            {
                ContextMenu mPopContextMenu = new ContextMenu();
                mPopContextMenu.Style = Utility.GetResource<Style>("SBC2Style_ContextMenu");

                if (selectedPreset.Type == ProfileType.Default || selectedPreset.Type == ProfileType.Unknown)
                {
                    MenuItem pMenuItem = new MenuItem();
                    pMenuItem.Style = Utility.GetResource<Style>("SBC2Style_MenuItem");
                    pMenuItem.Click += new RoutedEventHandler((object sender, RoutedEventArgs e) => { menuItemRestoreFeactoryPreset_Click(sender, e); });
                    pMenuItem.Header = Utility.GetLocalizedValue<string>("resRevert");
                    pMenuItem.IsEnabled = true;
                    mPopContextMenu.Items.Add(pMenuItem);
                }
                else if (selectedPreset.Type == ProfileType.Personal)
                {
                    MenuItem pMenuItem = new MenuItem();
                    pMenuItem.Style = Utility.GetResource<Style>("SBC2Style_MenuItem");
                    pMenuItem.Click += new RoutedEventHandler((object sender, RoutedEventArgs e) => { menuItemDeletePreset_Click(sender, e); });
                    pMenuItem.Header = Utility.GetLocalizedValue<string>("resStrDelete");
                    pMenuItem.IsEnabled = selectedPreset.Type != ProfileType.Default;
                    mPopContextMenu.Items.Add(pMenuItem);

                    pMenuItem = new MenuItem();
                    pMenuItem.Style = Utility.GetResource<Style>("SBC2Style_MenuItem");
                    pMenuItem.Click += new RoutedEventHandler((object sender, RoutedEventArgs e) => { menuItemRenamePreset_Click(sender, e); });
                    pMenuItem.Header = Utility.GetLocalizedValue<string>("resStrRename");
                    pMenuItem.IsEnabled = selectedPreset.Type != ProfileType.Default;
                    mPopContextMenu.Items.Add(pMenuItem);
                }

                MenuItem pMenuItem2 = new MenuItem();
                pMenuItem2.Header = Utility.GetLocalizedValue<string>("resStrExPortProfile");
                pMenuItem2.Style = Utility.GetResource<Style>("SBC2Style_MenuItem");
                pMenuItem2.Click += new RoutedEventHandler((object sender, RoutedEventArgs e) => { ExportPreset(sender, e); });
                mPopContextMenu.Items.Add(pMenuItem2);

                mPopContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Adapters from menu click events to the virtual actions, so derived classes can override
        /// the actions themselves.
        /// </summary>
        private void menuItemDeletePreset_Click(object sender, RoutedEventArgs e)
        {
            DeleteEQPreset();
        }

        private void menuItemRestoreFeactoryPreset_Click(object sender, RoutedEventArgs e)
        {
            RevertPreset();
        }

        private void menuItemRenamePreset_Click(object sender, RoutedEventArgs e)
        {
            RenamePreset();
        }

        /// <summary>
        /// The dialog is seeded with the current name. An empty result or an exactly equal name,
        /// compared case-sensitively, does nothing. Otherwise the local pair is renamed and the
        /// manager gets the new name with empty strings in the other slots. The current preset is
        /// then reselected, which raises SelectedPreset again.
        /// </summary>
        protected virtual void RenamePreset()
        {
            if (eqProfileManager == null)
            {
                return;
            }

            string presetName = selectedPreset.Name;
            bool ret = Utility.CreateRenameProfilePreset(false, "resStrRename", "resRenamePreset", ref presetName, null, presetIdNamePair, null, null);
            if (ret == false)
            {
                return;
            }

            if (!string.IsNullOrEmpty(presetName))
            {
                if (!presetName.Equals(selectedPreset.Name))
                {
                    selectedPreset.Name = presetName;
                    eqProfileManager.UpdateProfileInfo(selectedPreset.Id, string.Empty, string.Empty, presetName, string.Empty, string.Empty);
                    InitializeCurrentPresetAndIcon();
                }
            }
        }

        /// <summary>
        /// After confirmation, asks the manager to revert default or unknown presets. Personal
        /// presets are left alone.
        /// </summary>
        protected virtual void RevertPreset()
        {
            if (Utility.ShowMessageBoxWithSpecificBtn(Utility.GetLocalizedValue<string>("resReverPresetWarning"), Utility.GetLocalizedValue<string>("resConfirm"), Utility.GetLocalizedValue<string>("resRevert")) == MessageBoxResult.Cancel)
            {
                return;
            }

            if (selectedPreset.Type == ProfileType.Default || selectedPreset.Type == ProfileType.Unknown)
            {
                eqProfileManager.RevertProfile(selectedPreset.Id);
            }
        }

        /// <summary>
        /// Unlike AddEQPreset, the new profile combines the speaker-slot preset's Speaker settings
        /// with the headphone-slot preset's Headphone settings. For example, with SP = A and HP =
        /// B, the copy holds A's speaker curve and B's headphone curve.
        /// </summary>
        protected virtual void PresetDuplicate()
        {
            string newProfileName = GetNewPresetName();
            bool ret = Utility.CreateRenameProfilePreset(false, "resDuplicate", "resEnterPresetName", ref newProfileName, null, presetIdNamePair, null, null);

            if (ret == false)
            {
                return;
            }

            var newFile = CreateProfileFromUsersettings();

            eqProfileManager.SaveNewProfile(newProfileName, null, null, newFile);
            InitializePresetList();
            RaisePropertyChanged(() => PresetIdNamePair);
        }

        /// <summary>
        /// Asks for confirmation first; Cancel leaves both presets untouched.
        /// </summary>
        protected virtual void PresetMatchOutput()
        {
            if (Utility.ShowMessageBoxWithSpecificBtn(Utility.GetLocalizedValue<string>("resMatchEqCurveInfo"), Utility.GetLocalizedValue<string>("resConfirm"), Utility.GetLocalizedValue<string>("resMatchEqCurveTitle")) == MessageBoxResult.Cancel)
            {
                return;
            }
            MatchOutputProcessing();
        }

        /// <summary>
        /// In headphone mode, PropertyCopy is called on Settings[0] of the speaker-slot preset with
        /// the headphone-slot preset's Headphone settings. In speaker mode, it is called on
        /// Settings[1] of the headphone-slot preset with the Speaker settings. The edited profile
        /// is saved and, when it is also the main preset, re-activated through SetActiveProfileId.
        /// Index 0 as speaker and 1 as headphone matches CreateProfileFromUsersettings.
        /// </summary>
        protected virtual void MatchOutputProcessing()
        {
            spSelectedPreset = presetList.FirstOrDefault(p => p.Id == selectedSPPreset.Id);
            hpSelectedPreset = presetList.FirstOrDefault(p => p.Id == selectedHPPreset.Id);
            if (isHeadphone)
            {
                var headphonesetting = hpSelectedPreset.Settings.FirstOrDefault(p => p.Type == "Headphone");
                spSelectedPreset.Settings[0].PropertyCopy(headphonesetting);
                eqProfileManager.SaveProfile(spSelectedPreset);
                if (selectedPreset.Id == spSelectedPreset.Id)
                {
                    this.eqProfileManager.SetActiveProfileId(selectedPreset.Id);
                }
            }

            else
            {
                var speakersetting = spSelectedPreset.Settings.FirstOrDefault(p => p.Type == "Speaker");
                hpSelectedPreset.Settings[1].PropertyCopy(speakersetting);
                eqProfileManager.SaveProfile(hpSelectedPreset);
                if (selectedPreset.Id == hpSelectedPreset.Id)
                {
                    this.eqProfileManager.SetActiveProfileId(selectedPreset.Id);
                }
            }
        }

        /// <summary>
        /// Starts from an empty profile for the device, then places the speaker-slot preset's
        /// Speaker settings at index 0 and the headphone-slot preset's Headphone settings at index
        /// 1.
        /// </summary>
        private EqProfile CreateProfileFromUsersettings()
        {
            EqProfile newFile = EqProfile.CreateEmptyFile(device.DeviceName);
            spSelectedPreset = presetList.FirstOrDefault(p => p.Id == selectedSPPreset.Id);
            hpSelectedPreset = presetList.FirstOrDefault(p => p.Id == selectedHPPreset.Id);
            var headphonesetting = hpSelectedPreset.Settings.FirstOrDefault(p => p.Type == "Headphone");
            var speakersetting = spSelectedPreset.Settings.FirstOrDefault(p => p.Type == "Speaker");
            newFile.Settings[1] = headphonesetting;
            newFile.Settings[0] = speakersetting;
            return newFile;
        }

        /// <summary>
        /// Copies the main preset's stored file to the chosen path, overwriting any existing file.
        /// It then reads that copy back, marks it Personal with a new GUID id and the file's base
        /// name, and passes it to SaveProfile. A cancelled dialog or blank file name does nothing.
        /// </summary>
        private void ExportPreset(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.Title = Utility.GetLocalizedValue<string>("resStrExPortProfile");
            saveDialog.DefaultExt = Constants.DEFAULTFILEEXT;
            saveDialog.Filter = Constants.FILEFILTER;
            saveDialog.RestoreDirectory = true;
            saveDialog.FileName = selectedPreset.Name;

            if (saveDialog.ShowDialog() == true && !string.IsNullOrWhiteSpace(saveDialog.FileName))
            {
                var curProfile = this.presetList.FirstOrDefault(p => p.Id == selectedPreset.Id);
                File.Copy(curProfile.FilePath, saveDialog.FileName, true);
                var exportFile = EqProfile.FromJson(device, saveDialog.FileName, true);
                exportFile.Type = ProfileType.Personal;
                exportFile.Id = Guid.NewGuid().ToString();
                exportFile.Name = Path.GetFileNameWithoutExtension(saveDialog.FileName);
                eqProfileManager.SaveProfile(exportFile);
            }
        }

        /// <summary>
        /// Parses the chosen file and lets CheckImportProfile classify it. On SUCCEEDED or
        /// CONFIRM_OVERRIDE, the profile is re-read from a temp-file path beside the imported file
        /// (or the bare temp name when there is no directory), not from the original. The override
        /// case asks before replacing. The temp file is deleted afterwards if it exists.
        /// </summary>
        private void ImportPreset(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openDialog = new OpenFileDialog();
            openDialog.Title = Utility.GetLocalizedValue<string>("resStrImport");
            openDialog.DefaultExt = Constants.DEFAULTFILEEXT;
            openDialog.Filter = Constants.FILEFILTER;
            openDialog.RestoreDirectory = true;
            if (openDialog.ShowDialog() == true)
            {
                string curImportFile = openDialog.FileName;
                string dirPath = Path.GetDirectoryName(curImportFile);
                var tempFile = string.IsNullOrWhiteSpace(dirPath) ? ProfileConstants.TempProfilName : dirPath + Path.DirectorySeparatorChar + ProfileConstants.TempProfilName;
                EqProfile profile = null;
                try
                {
                    profile = EqProfile.FromJson(device, curImportFile, true);
                    var ret = this.eqProfileManager.CheckImportProfile(profile);
                    switch (ret)
                    {
                        case ImportProfileStatusCode.F_MIXER_SERVER:
                            ShowImportFailMsgBox();
                            break;
                        case ImportProfileStatusCode.F_FILE_CONFLICT:
                            ShowImportFailMsgBox();
                            break;
                        case ImportProfileStatusCode.SUCCEEDED:
                            curImportFile = tempFile;
                            profile = EqProfile.FromJson(device, curImportFile, false);
                            SaveAsNewPreset(profile);
                            break;
                        case ImportProfileStatusCode.CONFIRM_OVERRIDE:
                            curImportFile = tempFile;
                            profile = EqProfile.FromJson(device, curImportFile, false);
                            // First throws when no listed profile has that name; the catch below
                            // turns that into the failure message.
                            var oldProfile = presetList.First(p => p.Name == profile.Name);
                            string message = string.Format(Utility.GetLocalizedValue<string>("resReplaceProfileWarning"), oldProfile.Name);
                            if (Utility.ShowMessageBoxWithSpecificBtn(message, Utility.GetLocalizedValue<string>("resReplace"), Utility.GetLocalizedValue<string>("resReplaceProfileTitle")) != MessageBoxResult.Cancel)
                            {
                                eqProfileManager.ReplaceExistProfile(profile);
                            }
                            break;
                        case ImportProfileStatusCode.FAIL:
                            ShowImportFailMsgBox();
                            break;
                    }
                }
                catch (Exception)
                {
                    ShowImportFailMsgBox();
                    if (profile != null)
                    {
                        var profileDeleted = this.eqProfileManager.GetProfileList().Cast<EqProfile>().ToList().Find(p => p.Name == profile.Name);
                        if (profileDeleted != null)
                        {
                            eqProfileManager.DeleteProfile(profileDeleted.Id);
                        }
                    }
                }
                if (File.Exists(tempFile))
                {
                    File.Delete(tempFile);
                }
            }
        }

        /// <summary>
        /// Shared failure dialog for every failing status code and for exceptions during import.
        /// </summary>
        private void ShowImportFailMsgBox()
        {
            Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resImportFailMsg"), Utility.GetLocalizedValue<string>("resImportFailTitle"), MessageBoxButton.OK);
        }

        /// <summary>
        /// Forces the Personal type and falls back to a localized default name when the name is
        /// blank. The name is made unique with GetNewPresetName before saving with the profile's
        /// images, and the list is reloaded.
        /// </summary>
        private void SaveAsNewPreset(EqProfile newProfile)
        {
            newProfile.Type = ProfileType.Personal;
            var newProfileName = string.IsNullOrWhiteSpace(newProfile.Name) ? Utility.GetLocalizedValue<string>("resNewProfile") : newProfile.Name;
            newProfileName = GetNewPresetName(newProfileName);
            newProfile.Name = newProfileName;
            this.eqProfileManager.SaveNewProfile(newProfileName, newProfile.ImageSmall, newProfile.ImageLarge, newProfile);
            InitializePresetList();
            RaisePropertyChanged(() => PresetIdNamePair);
        }

        /// <summary>
        /// Opens a two-item menu: Add New, which creates an empty preset through AddEQPreset, and
        /// Import.
        /// </summary>
        private void PresetAddButton()
        {
            var curPreset = presetList.FirstOrDefault(p => p.Id == selectedPreset.Id);
            ContextMenu mPopContextMenu = new ContextMenu();
            mPopContextMenu.Style = Utility.GetResource<Style>("SBC2Style_ContextMenu");
            MenuItem pMenuItem = new MenuItem();
            pMenuItem.Header = Utility.GetLocalizedValue<string>("resStrAddNew");
            pMenuItem.Style = Utility.GetResource<Style>("SBC2Style_MenuItem");
            pMenuItem.Click += CreatNewPreset;
            mPopContextMenu.Items.Add(pMenuItem);

            MenuItem pMenuItem1 = new MenuItem();
            pMenuItem1.Header = Utility.GetLocalizedValue<string>("resStrImport");
            pMenuItem1.Style = Utility.GetResource<Style>("SBC2Style_MenuItem");
            pMenuItem1.Click += ImportPreset;
            mPopContextMenu.Items.Add(pMenuItem1);

            mPopContextMenu.IsOpen = true;
        }

        private void CreatNewPreset(object sender, RoutedEventArgs e)
        {
            AddEQPreset();
        }
        #endregion
    }
}
