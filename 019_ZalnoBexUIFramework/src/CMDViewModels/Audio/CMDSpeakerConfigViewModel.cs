/*
 * Drives an audio settings page for one device. It reads the device's aggregated speaker-config,
 * bass, headphone-output, headphone-load and speaker-EQ features, turns them into bindable
 * properties, and writes user changes back to those features and to per-product user settings.
 * Initialize runs at construction and again on the captured dispatcher whenever the selected
 * endpoints change. Each run rebinds feature handlers, picks the first render endpoint, builds the
 * config, speaker-type, headphone and audio-format lists in a fixed order, and marks the page
 * available or not. Most setters push to the device, while most feature callbacks write backing
 * fields and only raise notifications. Several virtual hooks are empty here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

using Talrerio.Platform.Analytics;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Profiles;
using Talrerio.Platform.Profiles.Audio;
using Talrerio.Platform.Profiles.Eq;
using Talrerio.Platform.Storage;

using ZalnoBex.UI.Framework.CMDDialogs;
using ZalnoBex.UI.Framework.Converters;
using ZalnoBex.UI.Framework.Events;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;

using GalaSoft.MvvmLight;

using log4net;

namespace ZalnoBex.UI.Framework.CMDViewModels.Audio
{
    /// <summary>
    /// Page view model whose state is rebuilt from the device each time Initialize runs; derived
    /// pages fill in the empty virtual hooks such as GetIsDirectMode, SetOutput and
    /// RefreshSpkConfigNames.
    /// </summary>
    public class CMDSpeakerConfigViewModel : ProductPageViewModel
    {
        #region Consts

        /// <summary>
        /// Starting crossover value and slider bounds; RefreshBassFeature replaces all three with
        /// the bass feature's current value and parameter range when that feature exists and the
        /// speaker type is not Builtin.
        /// </summary>
        protected float customCrossOverFrequency = 80f;
        protected float crossOverFrequencyMin = 10f;
        protected float crossOverFrequencyMax = 1000f;

        #endregion Consts

        #region Variables

        /// <summary>
        /// Field read by SaveSelectedSpkChannelMask, GetSpeakerConfig, RefreshSpeakerConfig and the
        /// audio-format cache keys. It is never assigned in this class and is separate from the
        /// IsDirectMode auto-property, so only a derived GetIsDirectMode override can set it.
        /// </summary>
        protected bool isDirectMode;
        protected bool isHeadphoneMode;
        protected bool isSpeakerMode;
        private int selectedAudioQuality;
        private int selectedDeviceRole;
        protected bool isFrontLRChecked;
        protected bool isSurroundChecked;
        protected bool isSubwooferGainOn;
        protected bool isBassEnabled;
        /// <summary>
        /// Currently chosen speaker-type card; null until RefreshSelectedSpeakerType runs, and
        /// RefreshBassFeature returns early while it is null.
        /// </summary>
        protected BaseSpeakerConfigItemViewModel selectedSpeakerType;
        protected bool isHPLineOut;
        /// <summary>
        /// Central feature object: the speaker config lists, current config, full-range mask and
        /// built-in mode changes are all read from and written to it, and Initialize marks the page
        /// unavailable when it is null.
        /// </summary>
        protected AggregatedSpeakerConfigFeature aggregatedSpeakerConfigFeature;
        protected int selectedHeadphoneConfig;
        private AggregatedSpeakerEqFeature aggregatedSpeakerEqFeature;

        #endregion Variables

        #region Properties

        public CMDSpeakerTestPageViewModel SpkTestPageViewModel { get; set; }
        public BaseFiltersPageViewModel FiltersVM { get; set; }
        public RelayCommand PopUpInfoCommand { get; set; }
        public RelayCommand OpenSpkConfigDialogCommand { get; set; }
        public RelayCommand OpenHPConfigDialogCommand { get; set; }
        public RelayCommand OpenCalibrationDialogCommand { get; set; }
        public RelayCommand SetAsDefaultCommand { get; set; }
        public List<string> SpeakerConfigName { get; set; } = new List<string>();
        public List<string> HpSpeakerConfigName { get; set; } = new List<string>();
        public ObservableCollection<BaseSpeakerConfigItemViewModel> SpeakerTypeViewModels { get; set; } = new ObservableCollection<BaseSpeakerConfigItemViewModel>();
        /// <summary>
        /// Captures the dispatcher of the thread that constructs the view model;
        /// OnSelectedEndpointsChanged uses it to move re-initialization back onto that thread.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;
        public AggregatedSpeakerEqFeatureViewModel SpeakerEqFeatureViewModel { get; private set; }
        public bool IsPlaybackDefaultEnabled { get; private set; }
        public ObservableCollection<string> HeadphoneLoadDisplay { get; set; } = new ObservableCollection<string>();

        #endregion Properties

        #region Variables

        // Logger object to do log.
        protected static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Speaker (non-headphone) configs the app has resources for, plus any extra physical
        /// configs, sorted by channel mask; SelectedSpeakerConfig is an index into this list.
        /// </summary>
        protected List<SpeakerConfig> supportedSpeakerConfigs = new List<SpeakerConfig>();
        /// <summary>
        /// Only configs whose mode is exactly SpeakerMode.Headphone, sorted by channel mask;
        /// selectedHeadphoneConfig indexes into it and IsHPAvailable is true when it is non-empty.
        /// </summary>
        protected List<SpeakerConfig> supportedHeadphoneConfigs = new List<SpeakerConfig>();
        /// <summary>
        /// Every config the feature reports, speaker and headphone alike, sorted by channel mask;
        /// InitializeSetupSpeakerConfig filters it down to supportedSpeakerConfigs.
        /// </summary>
        protected List<SpeakerConfig> allSupportedSpkHpConfigs = new List<SpeakerConfig>();
        /// <summary>
        /// Extra physical configs merged into supportedSpeakerConfigs by the last
        /// InitAdditionalPhysicalSpeakerConfigs call, kept so the next call can remove them by mask
        /// before merging again.
        /// </summary>
        protected List<SpeakerConfig> additionalConfigs = new List<SpeakerConfig>();
        /// <summary>
        /// Formats the playback endpoint reports as supported; SelectedAudioQuality and
        /// AudioQualityNames both index this list in the same order.
        /// </summary>
        private List<AudioFormat> audioFormats = new List<AudioFormat>();

        #endregion Variables

        /// <summary>
        /// The base constructor runs first; Initialize is skipped when the device has no endpoints,
        /// but the commands are created either way so bindings never see null commands.
        /// </summary>
        public CMDSpeakerConfigViewModel(Device device) : base(device)
        {
            // An empty endpoint list would leave Initialize with no render endpoint to pick, so
            // the whole setup is deferred until OnSelectedEndpointsChanged runs it.
            if (device != null && device.DeviceEndpoints != null && device.DeviceEndpoints.Count > 0)
            {
                Initialize();
            }

            // RelayCommands
            PopUpInfoCommand = new RelayCommand(PopUpInfoAction);
            OpenSpkConfigDialogCommand = new RelayCommand(OpenSpkConfigDialog);
            OpenHPConfigDialogCommand = new RelayCommand(OpenHPConfigDialog);
            OpenCalibrationDialogCommand = new RelayCommand(OpenCalibrationDialog);
            SetAsDefaultCommand = new RelayCommand(SetAsDefault);
            AudioProfileManager audioProfileManager = ProfileManagerPool.Instance.GetAudioProfileManager(device);
            EqProfileManager eqProfileManager = ProfileManagerPool.Instance.GetEqProfileManager(device);
        }

        #region Properties

        /// <summary>
        /// Changing the type persists its id to product settings, recomputes the bass crossover
        /// and, when moving into or out of Builtin, rewrites the device speaker mode; null or the
        /// same instance is ignored.
        /// </summary>
        public BaseSpeakerConfigItemViewModel SelectedSpeakerType
        {
            get { return selectedSpeakerType; }
            set
            {
                if (value != null && value != selectedSpeakerType)
                {
                    BaseSpeakerConfigItemViewModel oldSpeakerType = selectedSpeakerType;
                    selectedSpeakerType = value;
                    // Only a transition that involves Builtin changes the speaker mode, e.g. Tower
                    // to Bookshelf leaves the device config alone, while Tower to Builtin switches
                    // the mode to Built_In_Speaker with the same channel mask.
                    if (oldSpeakerType.ConfigId == "Builtin" || value.ConfigId == "Builtin")
                    {
                        BuiltInModeChanged();
                    }

                    // Save this as the previous selected speaker type
                    UserManager.Instance.GetProductSettings(device.DeviceName).SetSelectedSpeakerType(selectedSpeakerType.ConfigId);

                    // Runs after the field is set so GetBassXOverFreq sees the new type when it
                    // picks the crossover frequency.
                    SelectedSpeakerTypeChanged();
                    GoogleAnalyticsTracker.Instance.SendEvent("BassMgt", "Preset Selection", selectedSpeakerType.ConfigId, 0);
                }
            }
        }

        /// <summary>
        /// Headphone output selector where true stands for output value 1; a user change is written
        /// to the device, and SetOutput then runs.
        /// </summary>
        public virtual bool IsHPLineOut
        {
            get
            {
                return isHPLineOut;
            }
            set
            {
                if (value != isHPLineOut)
                {
                    isHPLineOut = value;
                    RaisePropertyChanged(() => IsHPLineOut);
                    // Writes 1 for line out and 0 otherwise to the headphone output feature; the
                    // device callback OnHeadphoneOutputFeatureChange sets the field directly, so
                    // it does not re-enter this setter.
                    SelectedHeadphoneOutputChanged();
                    RaisePropertyChanged(() => IsShowHPLineOut);
                    SetOutput();
                }
            }
        }

        /// <summary>
        /// Index into supportedSpeakerConfigs; a stored -1 (current mask not found in the list)
        /// reads back as 0 so list bindings always receive a valid position.
        /// </summary>
        public int SelectedSpeakerConfig
        {
            get
            {
                // -1 comes from FindIndex in UpdateSelectedSpConfig or RefreshSpeakerConfig when
                // no supported config has the current or saved channel mask.
                if (selectedSpeakerConfig == -1)
                    return 0;
                return selectedSpeakerConfig;
            }
            set
            {
                if (value != selectedSpeakerConfig)
                {
                    selectedSpeakerConfig = value;
                    SpeakerConfigChanged();
                }
            }
        }

        public bool IsEnabled { get; set; }
        /// <summary>
        /// Backing field written directly by refresh code (without calling SpeakerConfigChanged);
        /// only the public setter triggers the hook.
        /// </summary>
        protected int selectedSpeakerConfig;

        /// <summary>
        /// True when the Custom card is chosen; GetBassXOverFreq then uses the user's slider value
        /// instead of a predefined frequency.
        /// </summary>
        public bool IsUsingCustomSpeakerType => this.selectedSpeakerType.ConfigId == "Custom";

        /// <summary>
        /// Looks up the config at the selected index and asks SpeakerConfig whether it contains a
        /// subwoofer; an empty list gives false.
        /// </summary>
        public virtual bool HasSubWoofer
        {
            get
            {
                return SelectedSpeakerConfig != -1 && supportedSpeakerConfigs.Count != 0 && SpeakerConfig.HasSubwoofer(supportedSpeakerConfigs[SelectedSpeakerConfig]);
            }
        }

        /// <summary>
        /// Each assignment, even of the same value, writes both the bass enable state and the
        /// crossover to the device through UpdateBassXOverFreq before notifying the view.
        /// </summary>
        public virtual float CustomCrossOverFrequency
        {
            get { return customCrossOverFrequency; }
            set
            {
                customCrossOverFrequency = value;
                UpdateBassXOverFreq();
                RaisePropertyChanged(() => CustomCrossOverFrequency);
            }
        }

        public float CrossOverFrequencyMin => this.crossOverFrequencyMin;

        public float CrossOverFrequencyMax => this.crossOverFrequencyMax;

        /// <summary>
        /// No equality check: every assignment pushes the enable state and the current crossover
        /// frequency to the bass feature.
        /// </summary>
        public virtual bool IsBassEnabled
        {
            get
            {
                return isBassEnabled;
            }
            set
            {
                isBassEnabled = value;
                Logger.Debug("IsBassEnabled property set!! going to UpdateBassXOverFreq");
                UpdateBassXOverFreq();
                RaisePropertyChanged(() => IsBassSliderEnabled);
            }
        }

        /// <summary>
        /// The slider follows the bass enable switch; derived pages may override this to add
        /// further conditions.
        /// </summary>
        public virtual bool IsBassSliderEnabled
        {
            get
            {
                return IsBassEnabled;
            }
        }

        /// <summary>
        /// Plain auto-property that is independent of the isDirectMode field; the mode-dependent
        /// bindings (IsShowNormalSpkMode, IsSurroundEnabled, IsShowHPSelection,
        /// IsSPConfigBtnAvailable) read this property, not the field.
        /// </summary>
        public virtual bool IsDirectMode { get; set; }

        /// <summary>
        /// Picks the message key from the isDirectMode field and raises a dialog event;
        /// OnSpeakerConfigFeatureChange later closes the matching switch-mode dialog for the
        /// AE-series direct-mode case.
        /// </summary>
        protected void PopUpWaitingDialog()
        {
            string waitingMessageKey = isDirectMode ? "Switch To Direct Mode" : "Switch Out Direct Mode";
            SimpleEventDispatcher.Fire(SimpleEventType.PopUpDialogEvent, waitingMessageKey);
        }

        /// <summary>
        /// Headphone and speaker mode are kept as exact opposites: setting one assigns the other's
        /// field directly so the paired setter does not recurse, then SetOutput applies the result
        /// once.
        /// </summary>
        public virtual bool IsHeadphoneMode
        {
            get
            {
                return isHeadphoneMode;
            }
            set
            {
                if (isHeadphoneMode != value)
                {
                    isHeadphoneMode = value;
                    RaisePropertyChanged(() => this.IsHeadphoneMode);

                    // Writing the field rather than IsSpeakerMode avoids a second SetOutput call
                    // and infinite back-and-forth between the two setters.
                    isSpeakerMode = !isHeadphoneMode;
                    RaisePropertyChanged(() => this.IsSpeakerMode);

                    SetOutput();
                }
            }
        }

        /// <summary>
        /// Mirror of IsHeadphoneMode; both paths end in a single SetOutput call.
        /// </summary>
        public virtual bool IsSpeakerMode
        {
            get
            {
                return isSpeakerMode;
            }
            set
            {
                if (isSpeakerMode != value)
                {
                    isSpeakerMode = value;
                    RaisePropertyChanged(() => this.IsSpeakerMode);

                    isHeadphoneMode = !isSpeakerMode;
                    RaisePropertyChanged(() => this.IsHeadphoneMode);

                    SetOutput();
                }
            }
        }

        public string SelectedSpeakerConfigName { get; set; }

        /// <summary>
        /// Kept as its own property so derived pages can override visibility separately from the
        /// IsHPLineOut value.
        /// </summary>
        public virtual bool IsShowHPLineOut =>
            IsHPLineOut;

        public bool IsShowNormalSpkMode =>
            !IsDirectMode;

        /// <summary>
        /// Index into audioFormats. Negative values are ignored, so a FindIndex miss (-1) from
        /// UpdateAudioFormats leaves the previous selection in place; a new index is applied to the
        /// endpoint and cached in product settings.
        /// </summary>
        public int SelectedAudioQuality
        {
            get { return selectedAudioQuality; }
            set
            {
                // Because of the equality check, re-selecting the current index does not write the
                // format to the endpoint again.
                if (value > -1 && selectedAudioQuality != value)
                {
                    selectedAudioQuality = value;

                    // With an empty format list only the index is stored and notified; nothing is
                    // sent to the endpoint.
                    if (audioFormats.Count != 0)
                    {
                        AudioFormat selectedAudioFormat = audioFormats[selectedAudioQuality];
                        if (playbackEndpoint != null)
                        {
                            playbackEndpoint.SetAudioFormat(selectedAudioFormat);

                            // Save to disk
                            SaveSelectedAudioFormat(selectedAudioFormat);
                        }
                    }

                    RaisePropertyChanged(() => SelectedAudioQuality);
                }
            }
        }

        /// <summary>
        /// Reads the live format from the endpoint; when there is no endpoint the null from ?. is
        /// returned, and only an exception falls through to the default format.
        /// </summary>
        public AudioFormat SelectedAudioFormat
        {
            get
            {
                try
                {
                    return playbackEndpoint?.GetAudioFormat();
                }
                catch (Exception exception)
                {
                    Logger.Info(string.Format("playbackEndpoint.GetAudioFormat got exception, {0}", exception));
                }
                return Constants.DefaultAudioFormat;
            }
        }

        public ObservableCollection<string> AudioQualityNames { get; private set; }
        /// <summary>
        /// 0 makes the endpoint the default console device, 1 the default communications device;
        /// other values, including -1 for neither, are just stored. UpdateDeviceRole writes the
        /// field directly, so refreshing from the system does not call SetAsDefault.
        /// </summary>
        public int SelectedDeviceRole
        {
            get { return selectedDeviceRole; }
            set
            {
                if (selectedDeviceRole != value)
                {
                    selectedDeviceRole = value;
                    if (playbackEndpoint != null)
                    {
                        switch (selectedDeviceRole)
                        {
                            case 0:
                                playbackEndpoint.SetAsDefault(ERole.eConsole);
                                break;
                            case 1:
                                playbackEndpoint.SetAsDefault(ERole.eCommunications);
                                break;
                            default:
                                break;
                        }
                    }

                    RaisePropertyChanged(() => SelectedDeviceRole);
                }
            }
        }

        /// <summary>
        /// Empty string when no render endpoint was found, so the bound text never receives null.
        /// </summary>
        public string AudioEndpointName => playbackEndpoint != null ? playbackEndpoint.DeviceEndpointFriendlyNameShort : string.Empty;

        public bool IsDefaultDevice { get; set; }
        public bool IsDefaultCommunicationDevice { get; set; }

        /// <summary>
        /// Headphone controls depend on at least one config with mode Headphone being reported by
        /// the speaker config feature.
        /// </summary>
        public virtual bool IsHPAvailable
        {
            get
            {
                return supportedHeadphoneConfigs.Count != 0;
            }
        }

        /// <summary>
        /// Set by InitializeFeatures, which raises this property after the headphone load feature
        /// is fetched.
        /// </summary>
        public virtual bool IsHPLoadAvailable
        {
            get
            {
                return aggregatedHeadphoneLoadFeature != null;
            }
        }

        /// <summary>
        /// Holds a localized display string from HeadphoneLoadDisplay; SelectedHeadphoneLoadChanged
        /// converts it back to a list index and sends that index as the load value.
        /// </summary>
        public string SelectedHeadphoneLoad
        {
            get
            {
                return selectedHeadphoneLoad;
            }
            set
            {
                if (value != selectedHeadphoneLoad)
                {
                    selectedHeadphoneLoad = value;
                    SelectedHeadphoneLoadChanged();
                }
            }
        }

        /// <summary>
        /// A user change is written to the device via RetainHeadphoneLoadChanged; device callbacks
        /// set the field directly and only notify.
        /// </summary>
        public bool RetainHeadphoneLoad
        {
            get
            {
                return retainHeadphoneLoad;
            }
            set
            {
                if (value != retainHeadphoneLoad)
                {
                    retainHeadphoneLoad = value;
                    RetainHeadphoneLoadChanged();

                    RaisePropertyChanged(() => RetainHeadphoneLoad);
                }
            }
        }

        /// <summary>
        /// True only when a speaker EQ view model exists and its list has at least one entry.
        /// </summary>
        public bool IsHPSelectionAvailable
        {
            get
            {
                return !(SpeakerEqFeatureViewModel == null || SpeakerEqFeatureViewModel.SpeakerEQList == null || SpeakerEqFeatureViewModel.SpeakerEQList.Count == 0);
            }
        }

        /// <summary>
        /// Hidden in direct mode even when EQ entries exist.
        /// </summary>
        public bool IsShowHPSelection =>
            IsHPSelectionAvailable && !IsDirectMode;

        public virtual bool IsDirectModeAvailable { get; set; }

        public virtual bool IsAEHpVirtualizationAvailable { get; set; }

        public virtual bool IsUSBHpVirtualizationAvailable { get; set; }

        public virtual bool IsFilterAvailable { get; set; }

        public virtual bool IsShowHpConfigBtn { get; set; }

        /// <summary>
        /// The speaker config button needs both normal (non-direct) mode and speaker output.
        /// </summary>
        public virtual bool IsSPConfigBtnAvailable => !IsDirectMode && IsSpeakerMode;

        public virtual int SelectedHeadphoneConfig { get; set; }

        public virtual bool IsShowHpConfigSelection { get; set; }

        public virtual bool IsEnableHPConfigBtn { get; set; }

        /// <summary>
        /// Checking sets the FrontLR mask; unchecking clears surround too and sets mask None. Each
        /// change is applied to the device and passed to SaveFullRangeSpeakerMask.
        /// </summary>
        public bool IsFrontLRChecked
        {
            get
            {
                return isFrontLRChecked;
            }
            set
            {
                if (isFrontLRChecked != value)
                {
                    isFrontLRChecked = value;
                    RaisePropertyChanged(() => IsFrontLRChecked);

                    // Starts at None so the unchecked path sends None without an extra branch.
                    FullRangeSpeakerMask mask = FullRangeSpeakerMask.None;
                    if (!isFrontLRChecked)
                    {
                        // The field is already false here, so the surround setter's else branch
                        // skips writing FrontLR and only None is sent below.
                        IsSurroundChecked = false;
                        RaisePropertyChanged(() => IsSurroundEnabled);
                    }
                    else
                    {
                        mask = FullRangeSpeakerMask.FrontLR;
                    }
                    aggregatedSpeakerConfigFeature.SetFullRangeSpeakerMask(mask);
                    SaveFullRangeSpeakerMask(mask);
                }
            }
        }

        /// <summary>
        /// Checking sends FrontLRCenterRearLR; unchecking falls back to FrontLR only while front
        /// L/R is still checked. Surround cannot be enabled alone.
        /// </summary>
        public bool IsSurroundChecked
        {
            get
            {
                return isSurroundChecked;
            }
            set
            {
                if (isSurroundChecked != value)
                {
                    isSurroundChecked = value;
                    RaisePropertyChanged(() => IsSurroundChecked);

                    // Example: FrontLR on and surround turned on sends FrontLRCenterRearLR;
                    // turning surround off again sends FrontLR.
                    if (isSurroundChecked)
                    {
                        aggregatedSpeakerConfigFeature.SetFullRangeSpeakerMask(FullRangeSpeakerMask.FrontLRCenterRearLR);
                        SaveFullRangeSpeakerMask(FullRangeSpeakerMask.FrontLRCenterRearLR);
                    }
                    else
                    {
                        // When front L/R is unchecked, the IsFrontLRChecked setter sends None
                        // itself, so nothing is sent here.
                        if (isFrontLRChecked)
                        {
                            aggregatedSpeakerConfigFeature.SetFullRangeSpeakerMask(FullRangeSpeakerMask.FrontLR);
                            SaveFullRangeSpeakerMask(FullRangeSpeakerMask.FrontLR);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the raw field, so a config index of 0 (the lowest channel mask in the sorted list)
        /// or -1 keeps surround only disabled at 0; -1 passes this check.
        /// </summary>
        public bool IsSurroundEnabled
        {
            get { return isFrontLRChecked && selectedSpeakerConfig != 0 && !IsDirectMode; }
        }

        /// <summary>
        /// Devices whose name appears in the Z-series constant list do not offer direct headphone
        /// output.
        /// </summary>
        public bool IsDirectHpAvailable
        {
            get
            {
                return !(Constants.ZSeriesProducts.Contains(device.DeviceName));
            }
        }

        public virtual bool IsFullRangeSpeakerAvailable => true;

        /// <summary>
        /// The device is updated only when a bass feature exists; the property still changes and
        /// notifies without one. RefreshBassFeature assigns through this setter, so a device value
        /// that differs from the field is written back unchanged.
        /// </summary>
        public bool IsSubwooferGainOn
        {
            get { return isSubwooferGainOn; }
            set
            {
                if (isSubwooferGainOn != value)
                {
                    isSubwooferGainOn = value;
                    if (aggregatedBassFeature != null)
                    {
                        aggregatedBassFeature.SetValue<bool>(isSubwooferGainOn, "BassMgmtSubwooferGainId");
                    }
                    RaisePropertyChanged(() => IsSubwooferGainOn);
                }
            }
        }

        #endregion Properties

        /// <summary>
        /// Rebuilds all page state for the current device endpoints. It is called at construction
        /// and from OnSelectedEndpointsChanged, so every step detaches old handlers before
        /// attaching new ones.
        /// </summary>
        private void Initialize()
        {
            InitializeFeatures();
            if (aggregatedSpeakerConfigFeature != null)
            {
                // Sorting by channel mask fixes the order that all later index-based lists
                // inherit.
                this.allSupportedSpkHpConfigs = aggregatedSpeakerConfigFeature.GetSupportedSpeakerConfigs().OrderBy(p => p.SpeakerChannelMask).ToList();

                UpdateSpeakerTestPageViewModel();

                // Handlers are removed from the previous endpoint before it is replaced, so a
                // repeated Initialize never leaves two subscriptions on the same endpoint.
                if (playbackEndpoint != null)
                {
                    playbackEndpoint.DeviceEndpointFormatChangedHandler -= OnAudioFormatChanged;
                    playbackEndpoint.DeviceEndpointDefaultEndpointChangedHandler -= OnDefaultEndpointChanged;
                }
                // The first render-direction endpoint is the playback target for format,
                // default-role and name queries.
                playbackEndpoint = device.DeviceEndpoints.FirstOrDefault(p => p.DataFlow == EDataFlow.eRender);
                UpdateDeviceRole();
                InitOutputTargetFeature();
                InitializeSetupSpeakerConfig();

                // When no speaker config survives filtering the page is hidden, and the early
                // return leaves the endpoint handlers detached.
                if (this.supportedSpeakerConfigs.Count == 0)
                {
                    this.IsPageAvailable = false;
                    Logger.Info("supportedSpeakerConfigs list is empty");
                    return;
                }

                // Runs after InitializeSetupSpeakerConfig so that RefreshSpeakerConfig has already
                // set speaker mode and direct mode, which GetSelectedAudioFormat (via
                // InitAudioQualities) later uses to pick the cached format.
                InitializeHeadphoneVirtualization();
                InitializeSetupSpeakerTypes();
                InitializeSetupHeadphoneConfig();
                InitializeCalibrationPage();
                InitAudioQualities();

                // Attached only after the format list and role are loaded, so callbacks never see
                // a half-built page.
                playbackEndpoint.DeviceEndpointFormatChangedHandler += OnAudioFormatChanged;
                playbackEndpoint.DeviceEndpointDefaultEndpointChangedHandler += OnDefaultEndpointChanged;
                Logger.Debug("playbackEndpoint register DeviceEndpointDefaultEndpointChangedHandler");
                RaisePropertyChanged(() => AudioEndpointName);
                InitFilterVM();
                UpdateFullRangeSpeakerMask();

                // Reached only when a speaker config feature exists and at least one speaker
                // config is supported.
                IsPageAvailable = true;
            }
            else
            {
                this.IsPageAvailable = false;
            }
        }

        protected AggregatedFeature aggregatedBassFeature;
        protected AggregatedHeadphoneOutputFeature aggregatedHeadphoneOutputFeature;
        private AggregatedHeadphoneLoadFeature aggregatedHeadphoneLoadFeature;
        private CMDCalibrationPageViewModel calibrationViewModel;

        private const string HeadphoneLoadNamePrefix = "resHeadphoneLoad";
        private const string ZxRHeadphoneLoadNamePrefix = "resHeadphoneLoadZxR";

        protected string selectedHeadphoneLoad;
        protected bool retainHeadphoneLoad;
        protected DeviceEndpoint playbackEndpoint = null;

        #region Init

        /// <summary>
        /// Empty here; derived pages hook an output-target feature in at this point in Initialize.
        /// </summary>
        protected virtual void InitOutputTargetFeature()
        {
        }

        /// <summary>
        /// Creates a fresh filters view model on every Initialize; the Filter info popup binds to
        /// it.
        /// </summary>
        protected virtual void InitFilterVM()
        {
            FiltersVM = new BaseFiltersPageViewModel(device);
        }

        /// <summary>
        /// Moves the config-changed handler from the old feature instance to the new one; a null
        /// result leaves the page without a speaker config feature.
        /// </summary>
        protected virtual void InitSpeakerConfigFeature()
        {
            if (aggregatedSpeakerConfigFeature != null)
            {
                aggregatedSpeakerConfigFeature.SpeakerConfigChangedHandler -= OnSpeakerConfigFeatureChange;
            }

            aggregatedSpeakerConfigFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device);
            if (aggregatedSpeakerConfigFeature != null)
            {
                aggregatedSpeakerConfigFeature.SpeakerConfigChangedHandler += OnSpeakerConfigFeatureChange;
            }
        }

        /// <summary>
        /// Fetches each aggregated feature for the device and rewires its change handler. Any
        /// exception is logged and swallowed, so Initialize then continues with whatever features
        /// were set before the failure.
        /// </summary>
        private void InitializeFeatures()
        {
            try
            {
                InitSpeakerConfigFeature();
                InitBassFeature();
                InitHeadphoneLoadFeature();
                if (aggregatedHeadphoneOutputFeature != null)
                {
                    aggregatedHeadphoneOutputFeature.FeatureToggledHandler -= OnHeadphoneOutputFeatureChange;
                }

                aggregatedHeadphoneOutputFeature = DeviceEndpointSelectionService.Instance.GetAggregatedHeadphoneOutputFeature(device);
                if (aggregatedHeadphoneOutputFeature != null)
                {
                    aggregatedHeadphoneOutputFeature.FeatureToggledHandler += OnHeadphoneOutputFeatureChange;
                }

                // The previous EQ view model is cleaned up before a new one is built for the
                // freshly fetched EQ feature.
                SpeakerEqFeatureViewModel?.Cleanup();

                this.aggregatedSpeakerEqFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerEqFeature(device);
                this.SpeakerEqFeatureViewModel = new AggregatedSpeakerEqFeatureViewModel(aggregatedSpeakerEqFeature, device.DeviceName);

                RaisePropertyChanged(() => IsHPLoadAvailable);

                InitStereoDirectFeature();
            }
            catch (Exception exception)
            {
                Logger.Warn(string.Format("Exception occurred when trying to InitializeSpeakerFeatures, exception is {0}", exception));
            }
        }

        /// <summary>
        /// The bass feature is looked up by a fixed feature id on the render direction; its toggled
        /// event triggers RefreshBassFeature.
        /// </summary>
        protected virtual void InitBassFeature()
        {
            if (aggregatedBassFeature != null)
            {
                aggregatedBassFeature.FeatureToggledHandler -= OnBassFeatureChange;
            }
            // Bass Feature
            aggregatedBassFeature =
                DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "XBassXFi23FeatureId", EDataFlow.eRender);
            if (aggregatedBassFeature != null)
            {
                aggregatedBassFeature.FeatureToggledHandler += OnBassFeatureChange;
            }
        }

        protected virtual void InitStereoDirectFeature()
        {
        }

        /// <summary>
        /// Null when the device has no headphone load feature, which hides the load controls
        /// through IsHPLoadAvailable.
        /// </summary>
        protected virtual void InitHeadphoneLoadFeature()
        {
            if (aggregatedHeadphoneLoadFeature != null)
            {
                aggregatedHeadphoneLoadFeature.FeatureToggledHandler -= OnHeadphoneLoadFeatureChange;
            }
            // Headphone Load Feature
            aggregatedHeadphoneLoadFeature =
                DeviceEndpointSelectionService.Instance.GetAggregatedHeadphoneLoadFeature(device);
            if (aggregatedHeadphoneLoadFeature != null)
            {
                aggregatedHeadphoneLoadFeature.FeatureToggledHandler += OnHeadphoneLoadFeatureChange;
            }
        }

        /// <summary>
        /// Builds one card per entry in AudioConstants.speakerTypes, skipping Builtin when the
        /// device lacks a built-in speaker mode, then restores the saved type and reads bass
        /// settings now that a type is selected.
        /// </summary>
        private void InitializeSetupSpeakerTypes()
        {
            SpeakerTypeViewModels.Clear();
            // Resource names for each card are formed by appending the type id to fixed prefixes,
            // e.g. type Tower uses resSpeakerTypeTower for its display name.
            bool supportsBuiltIn = aggregatedSpeakerConfigFeature.GetSupportedSpeakerModes().Contains(SpeakerMode.Built_In_Speaker);
            for (int i = 0; i < AudioConstants.speakerTypes.Length; i++)
            {
                if (AudioConstants.speakerTypes[i] == "Builtin" && !supportsBuiltIn)
                {
                    continue;
                }
                EnrichViewModels(SpeakerTypeViewModels, "SpeakerTypeBgColor" + AudioConstants.speakerTypes[i], "SpeakerTypeImage" + AudioConstants.speakerTypes[i], "resSpeakerType" + AudioConstants.speakerTypes[i], AudioConstants.speakerTypes[i]);
            }

            // Must run before RefreshBassFeature, which returns early while selectedSpeakerType is
            // null.
            RefreshSelectedSpeakerType();
            Logger.Debug("InitializeSetupSpeakerTypes");
            RefreshBassFeature();
        }

        /// <summary>
        /// Fills supportedSpeakerConfigs with non-headphone configs the app can name, merges extra
        /// physical configs, then syncs the selection and names from the device.
        /// </summary>
        protected virtual void InitializeSetupSpeakerConfig()
        {
            supportedSpeakerConfigs.Clear();

            // Excludes the four headphone-related modes, leaving speaker, desktop and built-in
            // style configs.
            var listOfValidSpeakerConfig = allSupportedSpkHpConfigs
                .Where(c => c.SpeakerMode != SpeakerMode.Headphone &&
                c.SpeakerMode != SpeakerMode.HeadphoneLineOut &&
                    c.SpeakerMode != SpeakerMode.HeadphoneSwitchesOnly &&
                    c.SpeakerMode != SpeakerMode.HeadphoneLineOutSwitchesOnly).OrderBy(p => p.SpeakerChannelMask).ToList();
            for (int i = 0; i < listOfValidSpeakerConfig.Count; i++)
            {
                try
                {
                    // The dictionary lookup serves only as a membership test: a config without a
                    // resource entry throws here, is logged and left out of the list.
                    string resource = AudioConstants.speakerConfigToResourceDict[listOfValidSpeakerConfig[i]];
                    supportedSpeakerConfigs.Add(listOfValidSpeakerConfig[i]);
                }
                catch
                {
                    Logger.Warn(string.Format("SpeakerConfig not supported by app {0}", listOfValidSpeakerConfig[i]));
                }
            }
            GetIsDirectMode();

            // Must follow GetIsDirectMode because extra physical configs are merged only outside
            // direct mode.
            InitAdditionalPhysicalSpeakerConfigs();

            RefreshSpeakerConfig();
            RefreshSpkConfigNames();
        }

        /// <summary>
        /// Keeps supportedSpeakerConfigs in step with the feature's extra physical configs without
        /// duplicating them across repeated calls.
        /// </summary>
        protected virtual void InitAdditionalPhysicalSpeakerConfigs()
        {
            if (supportedSpeakerConfigs.Count == 0)
            {
                return;
            }
            // Removes entries added last time by matching channel mask, so re-running Initialize
            // starts from the filtered list again.
            if (additionalConfigs.Count > 0)
            {
                foreach (var additionalConfig in this.additionalConfigs)
                {
                    this.supportedSpeakerConfigs.Remove(this.supportedSpeakerConfigs.FirstOrDefault(c => c.SpeakerChannelMask == additionalConfig.SpeakerChannelMask));
                }
                this.additionalConfigs.Clear();
            }
            // Replaces the remembered extras with the feature's current list; this is kept even in
            // direct mode so the next call can remove them.
            this.additionalConfigs = this.aggregatedSpeakerConfigFeature.GetAdditionalPhysicalSpeakerConfigs();
            if (!this.isDirectMode)
            {
                List<SpeakerConfig> AdditionalPhycialSpeakerConfigs = AddPhycialSpeakerConfigs(supportedSpeakerConfigs, additionalConfigs);
                this.supportedSpeakerConfigs = supportedSpeakerConfigs.Concat(AdditionalPhycialSpeakerConfigs).OrderBy(p => p.SpeakerChannelMask).ToList();
            }
        }

        /// <summary>
        /// Returns entries from physicalSpConfigs to add, and only when speakerConfigs already
        /// contains mask 63; for each of masks 11, 51 and 59 that is absent, the matching physical
        /// entry is added. Example: a list holding masks 3 and 63 gets 11, 51 and 59 added.
        /// </summary>
        protected List<SpeakerConfig> AddPhycialSpeakerConfigs(List<SpeakerConfig> speakerConfigs, List<SpeakerConfig> physicalSpConfigs)
        {
            List<SpeakerConfig> additionalConfigs = new List<SpeakerConfig>();
            // Without a mask-63 config nothing is added and an empty list is returned.
            if (speakerConfigs.Find(p => p.SpeakerChannelMask == 63u) != null)
            {
                if (speakerConfigs.Find(p => p.SpeakerChannelMask == 11u) == null)
                {
                    additionalConfigs.Add(physicalSpConfigs.Find(p => p.SpeakerChannelMask == 11u));
                }
                if (speakerConfigs.Find(p => p.SpeakerChannelMask == 51u) == null)
                {
                    additionalConfigs.Add(physicalSpConfigs.Find(p => p.SpeakerChannelMask == 51u));
                }
                if (speakerConfigs.Find(p => p.SpeakerChannelMask == 59u) == null)
                {
                    additionalConfigs.Add(physicalSpConfigs.Find(p => p.SpeakerChannelMask == 59u));
                }
            }

            return additionalConfigs;
        }

        /// <summary>
        /// Reads the current headphone output and sets the field directly, so loading state does
        /// not write the output back to the device.
        /// </summary>
        protected virtual void InitializeHeadphoneVirtualization()
        {
            if (aggregatedHeadphoneOutputFeature != null)
            {
                var headPhoneOutputList = aggregatedHeadphoneOutputFeature.EnumHeadphoneOutput();
                var headphoneOutput = (int)aggregatedHeadphoneOutputFeature.GetHeadphoneOutput();
                // Output value 1 means line out throughout this class; any other value is treated
                // as normal headphone output.
                this.isHPLineOut = (headphoneOutput == 1);
                RaisePropertyChanged(() => IsHPLineOut);
            }
            InitializeHeadphoneLoad();
        }

        /// <summary>
        /// Rebuilds the localized load list and reads the current load and retain flag from the
        /// device; also called on UI language change.
        /// </summary>
        protected virtual void InitializeHeadphoneLoad()
        {
            if (aggregatedHeadphoneLoadFeature != null)
            {
                HeadphoneLoadDisplay.Clear();
                var headphoneLoadList = aggregatedHeadphoneLoadFeature.EnumHeadphoneLoad();
                // One device name uses its own resource prefix; all other devices use the common
                // one.
                string prefix = device.DeviceName == "ZxR" ? ZxRHeadphoneLoadNamePrefix : HeadphoneLoadNamePrefix;
                foreach (HeadphoneLoad headphoneLoad in headphoneLoadList)
                {
                    // High impedance and line out are never offered as choices, and Custom is
                    // dropped for the device with its own prefix.
                    if (HeadphoneLoad.HighImpedance.Equals(headphoneLoad) || HeadphoneLoad.LineOut.Equals(headphoneLoad))
                    {
                        continue;
                    }
                    if (device.DeviceName == "ZxR" && HeadphoneLoad.Custom.Equals(headphoneLoad))
                    {
                        continue;
                    }

                    HeadphoneLoadDisplay.Add(Utility.GetLocalizedValue<string>(prefix + AudioConstants.headphoneLoadToResDict[headphoneLoad]));
                }
                // The device's load value is used directly as an index into the display list, and
                // SelectedHeadphoneLoadChanged writes the list index back as the load value, so
                // both mappings depend on the same order.
                var selectedIndex = (int)aggregatedHeadphoneLoadFeature.GetHeadphoneLoad();
                this.selectedHeadphoneLoad = HeadphoneLoadDisplay[selectedIndex];
                RaisePropertyChanged(() => this.SelectedHeadphoneLoad);
                retainHeadphoneLoad = aggregatedHeadphoneLoadFeature.GetHeadphoneLoadRetain();
                RaisePropertyChanged(() => this.RetainHeadphoneLoad);
            }
        }

        /// <summary>
        /// Headphone configs are taken straight from the feature rather than from
        /// allSupportedSpkHpConfigs, then the current selection is synced.
        /// </summary>
        protected virtual void InitializeSetupHeadphoneConfig()
        {
            supportedHeadphoneConfigs = aggregatedSpeakerConfigFeature.GetSupportedSpeakerConfigs().Where(c => c.SpeakerMode == SpeakerMode.Headphone).OrderBy(p => p.SpeakerChannelMask).ToList();
            RefreshHeadphoneConfig();
        }

        /// <summary>
        /// The calibration view model exists only when the device has a calibration feature;
        /// OpenCalibrationDialog does nothing otherwise.
        /// </summary>
        protected virtual void InitializeCalibrationPage()
        {
            AggregatedFeature feature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "CalibrationFeatureId", EDataFlow.eRender);
            if (feature != null)
            {
                calibrationViewModel = new CMDCalibrationPageViewModel(device);
            }
        }

        /// <summary>
        /// Loads the cached or live audio format and rebuilds the quality list; skipped when there
        /// is no render endpoint.
        /// </summary>
        protected void InitAudioQualities()
        {
            if (playbackEndpoint == null)
            {
                return;
            }
            GetSelectedAudioFormat();
        }

        /// <summary>
        /// Reads the device's full-range mask into both checkbox fields without going through their
        /// setters, so nothing is written back; unknown mask values leave the checkboxes unchanged.
        /// </summary>
        protected void UpdateFullRangeSpeakerMask()
        {
            FullRangeSpeakerMask mask = aggregatedSpeakerConfigFeature.GetFullRangeSpeakerMask();
            switch (mask)
            {
                case FullRangeSpeakerMask.None:
                    isFrontLRChecked = false;
                    isSurroundChecked = false;
                    break;
                case FullRangeSpeakerMask.FrontLR:
                    isFrontLRChecked = true;
                    isSurroundChecked = false;
                    break;
                case FullRangeSpeakerMask.FrontLRCenterRearLR:
                    isFrontLRChecked = true;
                    isSurroundChecked = true;
                    break;
                default:
                    break;
            }
            RaisePropertyChanged(() => IsFrontLRChecked);
            RaisePropertyChanged(() => IsSurroundChecked);
            RaisePropertyChanged(() => IsSurroundEnabled);
        }

        private void OnAudioFormatChanged(AudioFormat newFormat)
        {
            UpdateAudioFormats(newFormat);
        }

        /// <summary>
        /// Reloads the supported formats from the endpoint, rebuilds their display names and
        /// selects newFormat by equality. On an exception the previous list is kept.
        /// </summary>
        private void UpdateAudioFormats(AudioFormat newFormat)
        {
            try
            {
                audioFormats = playbackEndpoint.GetSupportedAudioFormats();
             }
            catch (Exception exception)
            {
                Logger.Info(string.Format("playbackEndpoint.GetSupportedAudioFormats got exception, {0}", exception));
            }
            // An empty list leaves names and selection untouched.
            if (audioFormats.Count == 0)
            {
                return;
            }
            GetAudioQualityNames();
            // Goes through the setter, so a different index is applied to the endpoint and cached;
            // a format not in the list gives -1, which the setter ignores.
            SelectedAudioQuality = audioFormats.FindIndex(a => a.Equals(newFormat));
        }

        private void OnDefaultEndpointChanged(EDataFlow dataFlow, ERole deviceRole, string defaultDeviceId)
        {
            UpdateDeviceRole();
        }

        /// <summary>
        /// Recomputes default-role flags from the endpoint. selectedDeviceRole becomes 0 when it is
        /// the console default (even if also communications default), 1 when it is only the
        /// communications default, and -1 when it is neither.
        /// </summary>
        private void UpdateDeviceRole()
        {
            // The set-as-default action stays enabled until the endpoint is default for both
            // console and communications roles.
            IsPlaybackDefaultEnabled = !playbackEndpoint.IsDefault(ERole.eConsole) || !playbackEndpoint.IsDefault(ERole.eCommunications);
            RaisePropertyChanged(() => IsPlaybackDefaultEnabled);
            IsDefaultDevice = playbackEndpoint.IsDefault(ERole.eConsole);
            RaisePropertyChanged(() => IsDefaultDevice);
            IsDefaultCommunicationDevice = playbackEndpoint.IsDefault(ERole.eCommunications);
            RaisePropertyChanged(() => IsDefaultCommunicationDevice);
            // Assigned to the field, not the property, so reflecting the system state never calls
            // SetAsDefault.
            if (!IsDefaultDevice && !IsDefaultCommunicationDevice)
            {
                selectedDeviceRole = -1;
            }
            else
            {
                selectedDeviceRole = IsDefaultDevice ? 0 : 1;
            }
            RaisePropertyChanged(() => SelectedDeviceRole);
            SetEndpointAsDefault();
        }

        /// <summary>
        /// Detaches the endpoint handlers attached by Initialize so the endpoint no longer calls
        /// into this view model.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            if (playbackEndpoint != null)
            {
                playbackEndpoint.DeviceEndpointFormatChangedHandler -= OnAudioFormatChanged;
                playbackEndpoint.DeviceEndpointDefaultEndpointChangedHandler -= OnDefaultEndpointChanged;
            }
            Logger.Debug("playbackEndpoint Unregister DeviceEndpointDefaultEndpointChangedHandler");
        }

        /// <summary>
        /// Builds one localized label per supported format, in list order, so label indices match
        /// SelectedAudioQuality.
        /// </summary>
        private void GetAudioQualityNames()
        {
            List<string> displayNames = new List<string>();
            foreach (var audioFormat in audioFormats)
            {
                // Example: a 24-bit, 48000 Hz format shows as 24, the localized bit label, 48 and
                // the localized kHz label, because the sampling rate is divided by 1000.
                string displayName = string.Format("{0} {1}, {2} {3}",
                    audioFormat.ValidBitRate,
                    Utility.GetLocalizedValue<string>("resAudioFormatbit"),
                    audioFormat.SamplingRate / 1000,// Need to translate 48000 to 48KHz
                    Utility.GetLocalizedValue<string>("resAudioFormatkHz"));
                displayNames.Add(displayName);
            }

            AudioQualityNames = new ObservableCollection<string>(displayNames);
            RaisePropertyChanged(() => AudioQualityNames);
        }

        /// <summary>
        /// Applies the speaker type saved in product settings. An unknown saved id falls back to
        /// Desktop and saves that id; fields are set directly, so no bass or mode update is sent.
        /// </summary>
        private void RefreshSelectedSpeakerType()
        {
            string speakerType = UserManager.Instance.GetProductSettings(device.DeviceName)
                .GetSelectedSpeakerType();
            if (selectedSpeakerType != null && selectedSpeakerType.ConfigId == speakerType)
            {
                return;
            }

            if (SpeakerTypeViewModels.Count == 0)
            {
                return;
            }

            // FirstOrDefault returns null when the saved id belongs to a card that was skipped,
            // such as Builtin on a device without that mode.
            selectedSpeakerType = SpeakerTypeViewModels.FirstOrDefault(vm => vm.ConfigId == speakerType);

            // Error condition, the selected speaker type is no longer supported by this device
            if (selectedSpeakerType == null)
            {
                selectedSpeakerType = SpeakerTypeViewModels.FirstOrDefault(vm => vm.ConfigId == "Desktop");
                UserManager.Instance.GetProductSettings(device.DeviceName).SetSelectedSpeakerType("Desktop");
            }
        }

        /// <summary>
        /// Syncs the headphone selection and mode from the device's current config; a null config
        /// leaves both unchanged.
        /// </summary>
        protected virtual void RefreshHeadphoneConfig()
        {
            SpeakerConfig currentConfig = aggregatedSpeakerConfigFeature.GetSpeakerConfig();
            if (currentConfig == null)
            {
                return;
            }
            // Update headphone config
            selectedHeadphoneConfig = supportedHeadphoneConfigs.FindIndex(c => c.Equals(currentConfig));
            // Both Headphone and HeadphoneLineOut count as headphone mode; the isSpeakerMode field
            // is updated separately by RefreshSpeakerConfig.
            isHeadphoneMode = (currentConfig.SpeakerMode == SpeakerMode.HeadphoneLineOut ||
                currentConfig.SpeakerMode == SpeakerMode.Headphone);

            RaisePropertyChanged(() => IsHeadphoneMode);
        }

        /// <summary>
        /// Re-reads each card's localized name from its stored resource key after a UI language
        /// change.
        /// </summary>
        private void RefreshSpeakerTypeNames()
        {
            foreach (var viewModel in SpeakerTypeViewModels)
            {
                viewModel.Name = Utility.GetLocalizedValue<string>(viewModel.NameResource);
            }

            RaisePropertyChanged(() => SpeakerTypeViewModels);
            RaisePropertyChanged(() => SelectedSpeakerType);
        }

        /// <summary>
        /// Reacts only to the saved speaker type changing; other product setting changes are
        /// ignored here.
        /// </summary>
        protected override void OnProductSettingsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (UserSettingsConstants.SelectedSpeakerType == e.PropertyName)
            {
                RefreshSelectedSpeakerType();
            }
        }

        #endregion Init

        /// <summary>
        /// Builtin skips the crossover write because the bass feature is not refreshed for that
        /// type.
        /// </summary>
        private void SelectedSpeakerTypeChanged()
        {
            if (selectedSpeakerType.ConfigId != "Builtin")
            {
                UpdateBassXOverFreq();
            }

            RaisePropertyChanged(() => IsUsingCustomSpeakerType);
        }

        /// <summary>
        /// Custom uses the user's slider value; every other type takes a predefined frequency
        /// derived from the current device config.
        /// </summary>
        protected float GetBassXOverFreq()
        {
            if (SelectedSpeakerType.ConfigId == "Custom")
            {
                return customCrossOverFrequency;
            }
            SpeakerConfig speakerConfig = aggregatedSpeakerConfigFeature.GetSpeakerConfig();
            return GetPredefinedXOverFreq(speakerConfig);
        }

        protected virtual void UpdateBassXOverFreq()
        {
            // Enable state and crossover are always written together. Nothing is written when the
            // device has no bass feature.
            if (aggregatedBassFeature == null)
            {
                return;
            }
            aggregatedBassFeature.SetEnabled(isBassEnabled);
            aggregatedBassFeature.SetValue<float>(GetBassXOverFreq(), "XBassCrossOverFrequencyEffectParameterId");
        }

        /// <summary>
        /// Rewrites the device speaker mode after a Builtin transition while keeping the current
        /// channel mask; does nothing when the device reports no config.
        /// </summary>
        private void BuiltInModeChanged()
        {
            SpeakerConfig currentCfg = aggregatedSpeakerConfigFeature.GetSpeakerConfig();
            if (currentCfg == null)
                return;

            bool isHeadPhoneMode = currentCfg.SpeakerMode == SpeakerMode.Headphone;

            // Builtin selects Built_In_Speaker; leaving Builtin keeps Headphone if that is the
            // current mode, otherwise uses Desktop.
            SpeakerConfig newCfg = new SpeakerConfig(
                selectedSpeakerType.ConfigId == "Builtin" ?
                    SpeakerMode.Built_In_Speaker : (isHeadPhoneMode) ? SpeakerMode.Headphone : SpeakerMode.Desktop,
                currentCfg.SpeakerChannelMask);

            aggregatedSpeakerConfigFeature.SetSpeakerConfig(newCfg);
        }

        /// <summary>
        /// Empty here; called by the SelectedSpeakerConfig setter so derived pages can apply the
        /// chosen config.
        /// </summary>
        public virtual void SpeakerConfigChanged()
        {
        }

        /// <summary>
        /// Accepts an index only inside 0..Count-1 of a non-empty supportedSpeakerConfigs.
        /// </summary>
        protected virtual bool ValidateSpeakerConfigChange(int selectedSpeakerConfig)
        {
            if (supportedSpeakerConfigs == null || supportedSpeakerConfigs.Count == 0)
            {
                return false;
            }
            return selectedSpeakerConfig >= 0 && selectedSpeakerConfig < supportedSpeakerConfigs.Count;
        }

        /// <summary>
        /// Device-side config change: refreshes speaker and headphone state, rebuilds the speaker
        /// test page, reloads audio formats and the full-range mask.
        /// </summary>
        protected virtual void OnSpeakerConfigFeatureChange(object parameters)
        {
            Logger.Debug(string.Format("OnSpeakerConfigFeatureChange {0}", parameters));
            RefreshSpeakerConfig();
            RefreshHeadphoneConfig();
            UpdateSpeakerTestPageViewModel();
            RaisePropertyChanged(() => SpkTestPageViewModel);
            RaisePropertyChanged(() => IsSPConfigBtnAvailable);
            RaisePropertyChanged(() => IsEnableHPConfigBtn);
            // For an AE-series device in direct mode type 1, an open switch-mode dialog is closed
            // only after the endpoint's format list is refreshed.
            bool isAEDirectMode = Constants.AESeriesProducts.Contains(device.DeviceName) && Utility.GetAEDirectModeType() == 1;
            if (isAEDirectMode && FindPopUpDialog())
            {
                playbackEndpoint.RefreshSupportedAudioFormats();
                SimpleEventDispatcher.Fire(SimpleEventType.CloseDialogEvent);
            }
            InitAudioQualities();
            UpdateFullRangeSpeakerMask();
        }

        /// <summary>
        /// The old test page is destroyed before a new one is built, so only one test page is
        /// attached to the device at a time.
        /// </summary>
        protected virtual void UpdateSpeakerTestPageViewModel()
        {
            if (SpkTestPageViewModel != null)
            {
                SpkTestPageViewModel.OnDestroy();
            }
            SpkTestPageViewModel = new CMDSpeakerTestPageViewModel(device);
        }

        private void OnBassFeatureChange(object parameters)
        {
            Logger.Debug("OnBassFeatureChange");
            RefreshBassFeature();
        }

        /// <summary>
        /// Takes the new output value from the event when it is a uint, otherwise queries the
        /// feature; the field is updated directly so the device is not written again.
        /// </summary>
        private void OnHeadphoneOutputFeatureChange(object parameters)
        {
            Talrerio.Platform.Devices.Features.IPropertyChangedEvent propertyChangedEvent = (Talrerio.Platform.Devices.Features.IPropertyChangedEvent)parameters;
            var tmpValue = propertyChangedEvent?.GetValue();
            bool tmpLineOut = false;
            // A null event or a value of another type falls through to the device query.
            if (tmpValue != null && tmpValue is uint)
            {
                uint headPhoneOutput = (uint)tmpValue;
                tmpLineOut = (headPhoneOutput == 1);
            }
            else
            {
                tmpLineOut = (aggregatedHeadphoneOutputFeature.GetHeadphoneOutput() == 1);
            }
            // Notifies only on an actual change, avoiding redundant view updates.
            if (isHPLineOut != tmpLineOut)
            {
                isHPLineOut = tmpLineOut;
                RaisePropertyChanged(() => this.IsHPLineOut);
                RaisePropertyChanged(() => IsShowHPLineOut);
            }
        }

        /// <summary>
        /// Matches by channel mask only, so a config with the same channels but a different mode
        /// still selects that entry; no match gives -1.
        /// </summary>
        protected virtual void UpdateSelectedSpConfig(SpeakerConfig speakerConfig)
        {
            selectedSpeakerConfig = supportedSpeakerConfigs.FindIndex(c => c.SpeakerChannelMask == speakerConfig.SpeakerChannelMask);
        }

        /// <summary>
        /// Syncs speaker mode, direct mode and the selected config index from the device, falling
        /// back to the saved channel mask when the current one is not in the list or headphone
        /// output is active.
        /// </summary>
        protected virtual void RefreshSpeakerConfig()
        {
            SpeakerConfig currentConfig = aggregatedSpeakerConfigFeature.GetSpeakerConfig();
            if (currentConfig == null)
            {
                return;
            }
            // Any mode other than Headphone or HeadphoneLineOut counts as speaker mode.
            isSpeakerMode = !(currentConfig.SpeakerMode == SpeakerMode.HeadphoneLineOut ||
                currentConfig.SpeakerMode == SpeakerMode.Headphone);
            RaisePropertyChanged(() => IsSpeakerMode);

            GetIsDirectMode();

            UpdateSelectedSpConfig(currentConfig);

            // Direct and normal modes keep separate saved channel masks, so each mode restores its
            // own last choice.
            if (!isDirectMode)
            {
                if (selectedSpeakerConfig < 0 || !isSpeakerMode)
                {
                    // A missing settings object yields mask 0, while uint.MaxValue is skipped and
                    // leaves the FindIndex result in place; an unmatched saved mask gives -1.
                    uint speakerChannelMask = UserManager.Instance.GetProductSettings(device.DeviceName)?.GetSelectedSpeakerChannelMask() ?? 0u;
                    if (speakerChannelMask != uint.MaxValue)
                    {
                        selectedSpeakerConfig = supportedSpeakerConfigs.FindIndex(c => c.SpeakerChannelMask == speakerChannelMask);
                    }
                }
            }
            else
            {
                if (selectedSpeakerConfig < 0 || !isSpeakerMode)
                {
                    uint speakerChannelMask = UserManager.Instance.GetProductSettings(device.DeviceName)?.GetSelectedDirectSpeakerChannelMask() ?? 0u;
                    if (speakerChannelMask != uint.MaxValue)
                    {
                        selectedSpeakerConfig = supportedSpeakerConfigs.FindIndex(c => c.SpeakerChannelMask == speakerChannelMask);
                    }
                }
            }
            RaisePropertyChanged(() => SelectedSpeakerConfig);

            // Stores the device's current channel mask; in headphone mode
            // SaveSelectedSpkChannelMask does nothing, so the speaker choice survives.
            SaveSelectedSpkChannelMask();

            IsEnabled = !isDirectMode;

            RaisePropertyChanged(() => IsDirectMode);
            RaisePropertyChanged(() => IsEnabled);
            RaisePropertyChanged(() => IsBassSliderEnabled);

            RefreshBassFeature();

            RefreshSpkConfigNames();
        }

        /// <summary>
        /// Empty here; derived pages set the isDirectMode field from the device.
        /// </summary>
        protected virtual void GetIsDirectMode()
        {
        }

        /// <summary>
        /// Reads bass range, crossover, enable state and subwoofer gain from the device into
        /// fields. Skipped for Builtin, without a bass feature, before a speaker type is chosen or
        /// when no config is reported.
        /// </summary>
        protected virtual void RefreshBassFeature()
        {
            if (selectedSpeakerType == null || aggregatedSpeakerConfigFeature == null)
            {
                return;
            }
            // Refresh bass feature
            SpeakerConfig speakerConfig = aggregatedSpeakerConfigFeature.GetSpeakerConfig();
            if (speakerConfig == null)
            {
                return;
            }

            try
            {
                // Bass Feature
                if (aggregatedBassFeature != null && selectedSpeakerType.ConfigId != "Builtin")
                {
                    Logger.Debug("RefreshBassFeature");
                    string crossOverFrequencyParamId = SpeakerConfig.HasSubwoofer(speakerConfig) ? "XBassCrossOverFrequencyEffectParameterId" : "XBassCrossOverFrequencyEffectParameterId";
                    EffectParameterRangeConfig<float> rangeConfig = aggregatedBassFeature.GetRangeConfig<float>(crossOverFrequencyParamId);
                    crossOverFrequencyMin = rangeConfig.Min;
                    crossOverFrequencyMax = rangeConfig.Max;
                    customCrossOverFrequency = aggregatedBassFeature.GetValue<float>(crossOverFrequencyParamId);
                    isBassEnabled = aggregatedBassFeature.IsEnabled();
                    if (SpeakerConfig.HasSubwoofer(speakerConfig))
                    {
                        // Subwoofer gain is read only when the current config has a subwoofer;
                        // otherwise it is forced off, which the setter sends to the device if it
                        // was on.
                        IsSubwooferGainOn = aggregatedBassFeature.GetValue<bool>("BassMgmtSubwooferGainId");
                    }
                    else
                    {
                        IsSubwooferGainOn = false;
                    }
                    RaisePropertyChanged(() => CrossOverFrequencyMax);
                    RaisePropertyChanged(() => CrossOverFrequencyMin);
                    RaisePropertyChanged(() => CustomCrossOverFrequency);
                    RaisePropertyChanged(() => IsBassEnabled);
                    RaisePropertyChanged(() => SelectedSpeakerType);
                    RaisePropertyChanged(() => IsBassSliderEnabled);
                }
            }
            catch (EffectParameterNotSupportedException exception)
            {
                Logger.Debug("Effect parameter not supported, exception is {0}", exception);
            }
        }

        /// <summary>
        /// Maps the line-out flag to output 1 and normal headphone output to 0.
        /// </summary>
        protected virtual void SelectedHeadphoneOutputChanged()
        {
            int selectedHeadphoneOutput = this.isHPLineOut ? 1 : 0;
            this.aggregatedHeadphoneOutputFeature.SetHeadphoneOutput((uint)selectedHeadphoneOutput);
        }

        #region Device listeners handling

        /// <summary>
        /// This event hanlder is fired when connected / disconnected device events are fired from AppMgr
        /// </summary>
        /// <param name="deviceEvent"></param>
        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            // Device events may arrive on another thread, so Initialize and the availability event
            // run on the captured dispatcher at data-binding priority.
            mainThreadDispatcher.BeginInvoke(new Action(() =>
            {
                Logger.Debug("SpeakerConfigPageViewModel OnSelectedEndpointsChanged start");
                this.Initialize();
                ProductPageViewModelEventType eventType = this.IsPageAvailable ? ProductPageViewModelEventType.PageAvailable : ProductPageViewModelEventType.PageUnavailable;
                this.ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(eventType, "resSpeakerConfigTitle"));
                Logger.Debug("SpeakerConfigPageViewModel OnSelectedEndpointsChanged done");
            }), DispatcherPriority.DataBind);
        }

        #endregion Device listeners handling

        #region Commands

        /// <summary>
        /// Shows information for the Direct, SPDIFDirect and Filter keys; any other parameter does
        /// nothing.
        /// </summary>
        private void PopUpInfoAction(object parameters)
        {
            string key = parameters as string;
            switch (key)
            {
                case "Direct":
                    {
                        Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resDirectModeEX") + "\n", Utility.GetLocalizedValue<string>("resStrDirectModeInfoTitle"), MessageBoxButton.OK);
                        break;
                    }
                case "SPDIFDirect":
                    {
                        Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resStrSPDIFOutPassThroughInfoText") + "\n", Utility.GetLocalizedValue<string>("resStrSPDIFOutPassThroughInfoTitle"), MessageBoxButton.OK);
                        break;
                    }
                case "Filter":
                    {
                        FiltersMessageBox filtersMessageBox = new FiltersMessageBox();
                        filtersMessageBox.DataContext = FiltersVM;
                        filtersMessageBox.InitializeComponent();
                        filtersMessageBox.Owner = Application.Current.MainWindow;
                        filtersMessageBox.ShowDialog();
                        break;
                    }
            }
        }

        /// <summary>
        /// Empty here; called after headphone/speaker mode or line-out changes so derived pages can
        /// apply the output.
        /// </summary>
        protected virtual void SetOutput()
        {
        }

        #endregion Commands

        /// <summary>
        /// Applies the headphone config at selectedHeadphoneConfig after validating the index and
        /// saving the speaker channel mask, then sends an analytics event.
        /// </summary>
        public virtual void HeadphoneConfigChanged()
        {
            if (!ValidateHeadphoneConfigChange(selectedHeadphoneConfig))
            {
                return;
            }
            // Saved before the config switch while the device still reports the speaker config;
            // once headphone mode is active SaveSelectedSpkChannelMask would do nothing.
            SaveSelectedSpkChannelMask();
            aggregatedSpeakerConfigFeature.SetSpeakerConfig(supportedHeadphoneConfigs[selectedHeadphoneConfig]);
            GoogleAnalyticsTracker.Instance.SendEvent("Speaker", "State Selection", AudioConstants.speakerConfigToNameDict[supportedHeadphoneConfigs[selectedHeadphoneConfig]], 0);
        }

        /// <summary>
        /// Same range rule as ValidateSpeakerConfigChange, applied to supportedHeadphoneConfigs.
        /// </summary>
        protected bool ValidateHeadphoneConfigChange(int selectedHeadphoneConfig)
        {
            if (supportedHeadphoneConfigs == null || supportedHeadphoneConfigs.Count == 0)
            {
                return false;
            }
            return selectedHeadphoneConfig >= 0 && selectedHeadphoneConfig < supportedHeadphoneConfigs.Count;
        }

        #region Commands

        /// <summary>
        /// The dialog binds to this view model, so choices made in it go through the same property
        /// setters as the page.
        /// </summary>
        private void OpenSpkConfigDialog(object obj)
        {
            SpeakerConfigDialog dialog = new SpeakerConfigDialog();
            dialog.DataContext = this;
            dialog.InitializeComponent();
            dialog.Owner = Application.Current.MainWindow;
            dialog.ShowDialog();
        }

        /// <summary>
        /// Opens the headphone dialog modally on this view model, then re-notifies the load
        /// selection once it closes.
        /// </summary>
        protected virtual void OpenHPConfigDialog(object obj)
        {
            HeadphoneConfigDialog dialog = new HeadphoneConfigDialog();
            dialog.DataContext = this;
            dialog.InitializeComponent();
            dialog.Owner = Application.Current.MainWindow;
            dialog.ShowDialog();
            // Refreshes the load binding on the page after the modal dialog returns.
            RaisePropertyChanged(() => SelectedHeadphoneLoad);
        }

        /// <summary>
        /// Does nothing unless a calibration view model was created and reports its page as
        /// available.
        /// </summary>
        private void OpenCalibrationDialog(object obj)
        {
            if (calibrationViewModel == null || !calibrationViewModel.IsPageAvailable)
            {
                return;
            }
            CalibrationDialog dialog = new CalibrationDialog();
            dialog.DataContext = calibrationViewModel;
            dialog.InitializeComponent();
            dialog.Owner = Application.Current.MainWindow;
            dialog.ShowDialog();
        }

        /// <summary>
        /// Command handler that asks the endpoint to become default with no role argument; the
        /// resulting default-endpoint event updates the role flags through
        /// OnDefaultEndpointChanged.
        /// </summary>
        private void SetAsDefault(object obj)
        {
            if (playbackEndpoint != null)
            {
                playbackEndpoint.SetAsDefault();
            }
        }

        #endregion Commands

        #region Data Save

        /// <summary>
        /// Saves the current channel mask under the direct or normal key; skipped in headphone mode
        /// so the speaker choice is not overwritten.
        /// </summary>
        protected virtual void SaveSelectedSpkChannelMask()
        {
            SpeakerConfig speakerConfig = GetSpeakerConfig();
            if (speakerConfig == null || !isSpeakerMode)
            {
                return;
            }
            if (isDirectMode)
            {
                UserManager.Instance.GetProductSettings(device.DeviceName)?.SetSelectedDirectSpeakerChannelMask(speakerConfig.SpeakerChannelMask);
            }
            else
            {
                UserManager.Instance.GetProductSettings(device.DeviceName)?.SetSelectedSpeakerChannelMask(speakerConfig.SpeakerChannelMask);
            }
        }

        /// <summary>
        /// Outside direct mode the saved config combines the current mode with the physical channel
        /// mask; in direct mode it is the device's current config as reported.
        /// </summary>
        protected virtual SpeakerConfig GetSpeakerConfig()
        {
            if (!isDirectMode)
            {
                return new SpeakerConfig(aggregatedSpeakerConfigFeature.GetSpeakerConfig().SpeakerMode, aggregatedSpeakerConfigFeature.GetPhysicalSpeakerConfig());
            }
            return aggregatedSpeakerConfigFeature.GetSpeakerConfig();
        }

        #endregion Data Save

        /// <summary>
        /// Updates selected speaker config name.
        /// </summary>
        protected virtual void RefreshSelectedSpkConfigName()
        {
            // SelectedSpeakerConfig maps -1 to 0, so the lookup uses the first entry when no match
            // was found.
            SpeakerConfig speakerConfig = supportedSpeakerConfigs[SelectedSpeakerConfig];
            if (speakerConfig == null)
            {
                return;
            }
            // With a single name the index is forced to 0 so that name is always shown.
            if (SpeakerConfigName.Count == 1)
            {
                selectedSpeakerConfig = 0;
            }
            if (SpeakerConfigName.Count != 0 && SpeakerConfigName.Count > SelectedSpeakerConfig)
            {
                SelectedSpeakerConfigName = SpeakerConfigName[SelectedSpeakerConfig];
            }
            RaisePropertyChanged(() => SelectedSpeakerConfigName);
        }

        protected virtual void RefreshSpkConfigNames()
        {
        }

        /// <summary>
        /// Rebuilds every localized list after a UI language change; InitializeHeadphoneLoad also
        /// re-reads the current load from the device.
        /// </summary>
        protected override void OnUILanguageChanged()
        {
            RefreshSpkConfigNames();
            RefreshSpeakerTypeNames();
            GetAudioQualityNames();
            InitializeHeadphoneLoad();
        }

        /// <summary>
        /// Updates load and retain from the device by writing fields directly, so the change is not
        /// sent back; the load value indexes HeadphoneLoadDisplay.
        /// </summary>
        private void OnHeadphoneLoadFeatureChange(object parameters)
        {
            this.selectedHeadphoneLoad = HeadphoneLoadDisplay[(int)aggregatedHeadphoneLoadFeature.GetHeadphoneLoad()];
            retainHeadphoneLoad = aggregatedHeadphoneLoadFeature.GetHeadphoneLoadRetain();
            RaisePropertyChanged(() => SelectedHeadphoneLoad);
            RaisePropertyChanged(() => RetainHeadphoneLoad);
        }

        /// <summary>
        /// Sends the display-list index of the chosen string as the load value; a string not in the
        /// list gives -1.
        /// </summary>
        protected virtual void SelectedHeadphoneLoadChanged()
        {
            int selectedIndex = HeadphoneLoadDisplay.IndexOf(selectedHeadphoneLoad);
            aggregatedHeadphoneLoadFeature.SetHeadphoneLoad((uint)selectedIndex);
        }

        /// <summary>
        /// Sends the retain flag straight to the headphone load feature.
        /// </summary>
        protected virtual void RetainHeadphoneLoadChanged()
        {
            aggregatedHeadphoneLoadFeature.SetHeadphoneLoadRetain(retainHeadphoneLoad);
        }

        /// <summary>
        /// Empty here; called at the end of UpdateDeviceRole for derived pages.
        /// </summary>
        protected virtual void SetEndpointAsDefault()
        {
        }

        /// <summary>
        /// Empty here; receives every full-range mask the checkboxes send to the device.
        /// </summary>
        protected virtual void SaveFullRangeSpeakerMask(FullRangeSpeakerMask fullRangeSpeakerMask)
        {
        }

        /// <summary>
        /// Caches the chosen format per output type, direct flag and channel mask, so each
        /// combination restores its own format.
        /// </summary>
        protected virtual void SaveSelectedAudioFormat(AudioFormat newFormat)
        {
            SpeakerConfig speakerConfig = GetSpeakerConfig();
            if (speakerConfig == null)
            {
                return;
            }
            // Speaker mode or headphone mode, cache them
            if (!isSpeakerMode)
            {
                // Headphone mode
                UserManager.Instance.GetProductSettings(device.DeviceName)?.SetHpLastSelectedAudioFormat(isDirectMode, speakerConfig.SpeakerChannelMask, newFormat);
            }
            else
            {
                // Speaker mode
                UserManager.Instance.GetProductSettings(device.DeviceName)?.SetSpLastSelectedAudioFormat(isDirectMode, speakerConfig.SpeakerChannelMask, newFormat);
            }
        }

        /// <summary>
        /// Restores the cached format for the current output type, direct flag and channel mask,
        /// reading the endpoint's live format when the cached one equals the zero-filled default
        /// below, then reloads the format list selecting it.
        /// </summary>
        protected virtual void GetSelectedAudioFormat()
        {
            SpeakerConfig speakerConfig = GetSpeakerConfig();
            if (speakerConfig == null)
            {
                return;
            }
            // The zero-filled value serves only as the comparison value for an empty cache entry.
            AudioFormat audioFormat = new AudioFormat(0, 0, 0, 0, Guid.Empty);
            // Speaker mode or headphone mode, cache them
            if (!isSpeakerMode)
            {
                audioFormat = UserManager.Instance.GetProductSettings(device.DeviceName)?.GetHpLastSelectedAudioFormat(isDirectMode, speakerConfig.SpeakerChannelMask);
            }
            else
            {
                audioFormat = UserManager.Instance.GetProductSettings(device.DeviceName)?.GetSpLastSelectedAudioFormat(isDirectMode, speakerConfig.SpeakerChannelMask);
            }
            // Only an endpoint exception leaves the cached value in place; it is logged.
            if (audioFormat.Equals(new AudioFormat(0, 0, 0, 0, Guid.Empty)) && playbackEndpoint != null)
            {
                try
                {
                    audioFormat = playbackEndpoint.GetAudioFormat();
                }
                catch (Exception exception)
                {
                    Logger.Info(string.Format("playbackEndpoint.GetAudioFormat got exception, {0}", exception));
                }
            }
            // Also populates audioFormats and AudioQualityNames, since those are loaded only
            // through UpdateAudioFormats.
            UpdateAudioFormats(audioFormat);
        }

        /// <summary>
        /// Looks for an open window owned by the main window with Uid SwitchModeDialog; stops at
        /// the first match.
        /// </summary>
        private bool FindPopUpDialog()
        {
            bool isFinded = false;
            foreach (Window wnd in Application.Current.Windows)
            {
                if (wnd.Owner == Application.Current.MainWindow)
                {
                    if (wnd.Uid == "SwitchModeDialog")
                    {
                        isFinded = true;
                        break;
                    }
                }
            }
            return isFinded;
        }

        #region Card TD Method

        /// <summary>
        /// Builds one speaker-type card from resource names and appends it; the display name
        /// resource key is kept so the name can be re-localized later.
        /// </summary>
        private void EnrichViewModels(ObservableCollection<BaseSpeakerConfigItemViewModel> viewModelList,
            string colorResourceName, string imageResourceName, string displayNameResourceName, string viewModelId = "")
        {
            var findResource = new FindResource();
            // The resource converter result is cast to DrawingImage, so the image resource must be
            // a drawing image.
            ImageSource image = (DrawingImage)findResource.Convert(imageResourceName, null, null, null);
            string name = Utility.GetLocalizedValue<string>(displayNameResourceName);
            BaseSpeakerConfigItemViewModel viewModel = new BaseSpeakerConfigItemViewModel(image, name, displayNameResourceName);
            viewModel.ConfigId = viewModelId;
            viewModelList.Add(viewModel);
        }

        /// <summary>
        /// Gets the predefined crossover frequency depending on current speaker type and speaker config.
        /// </summary>
        /// <param name="speakerConfig">Current (selected) speaker config.</param>
        /// <returns>The predefined crossover frequency in float.</returns>
        private float GetPredefinedXOverFreq(SpeakerConfig speakerConfig)
        {
            // 80 Hz is returned for a null config and for any case not listed below.
            float crossOverFrequency = 80f;
            if (speakerConfig == null)
            {
                return crossOverFrequency;
            }
            // With a subwoofer, Desktop uses 120 Hz and every other type 80 Hz.
            if (SpeakerConfig.HasSubwoofer(speakerConfig))
            {
                if (SelectedSpeakerType.ConfigId == "Desktop")
                {
                    crossOverFrequency = 120f;
                }
                else
                {
                    crossOverFrequency = 80f;
                }
            }
            else
            {
                // Without a subwoofer: Tower 50 Hz, Bookshelf 80 Hz, Desktop 150 Hz; any other
                // type keeps 80 Hz.
                if (SelectedSpeakerType.ConfigId == "Tower")
                {
                    crossOverFrequency = 50f;
                }
                else if (SelectedSpeakerType.ConfigId == "Bookshelf")
                {
                    crossOverFrequency = 80f;
                }
                else if (SelectedSpeakerType.ConfigId == "Desktop")
                {
                    crossOverFrequency = 150f;
                }
            }

            return crossOverFrequency;
        }

        #endregion Card TD Method
    }
}
