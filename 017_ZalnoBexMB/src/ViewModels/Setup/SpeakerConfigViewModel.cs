/*
 * Drives a speaker setup page. It builds three lists of tiles (headphone EQ presets, speaker
 * channel layouts and speaker types) and keeps the selected indexes and the bass crossover
 * settings in step with aggregated device features. The constructor looks up the features first
 * and then runs the EQ, layout and type initializers, because the later steps read the features
 * found in the first one. User choices flow through the property setters into the features and
 * into the user settings store. Feature change callbacks flow back through the Refresh methods,
 * which write the fields directly and then raise notifications. The chosen speaker type is saved
 * per device name.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.Converters;
using ZalnoBex.UI.Framework.Events;
using ZalnoBex.UI.Framework.ViewModels;
using GalaSoft.MvvmLight;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace ZalnoBex.MB.ViewModels.Setup
{
    public class SpeakerConfigViewModel : ProductPageViewModel
    {
        /// <summary>
        /// The logger is named after the declaring type, which is found by reflection.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region Presets

        /// <summary>
        /// Each list is filled during initialization. The layout and EQ lists follow the same order
        /// as their parallel lists below, so a tile's position is also the index that the Selected
        /// properties use.
        /// </summary>
        public ObservableCollection<SpeakerConfigItemViewModel> HeadphoneEqViewModels { get; set; } = new ObservableCollection<SpeakerConfigItemViewModel>();
        public ObservableCollection<SpeakerConfigItemViewModel> SpeakerConfigViewModels { get; set; } = new ObservableCollection<SpeakerConfigItemViewModel>();
        public ObservableCollection<SpeakerConfigItemViewModel> SpeakerTypeViewModels { get; set; } = new ObservableCollection<SpeakerConfigItemViewModel>();
        /// <summary>
        /// These defaults hold until RefreshBassFeature reads the real range and crossover value
        /// from the bass feature.
        /// </summary>
        float customCrossOverFrequency = 80;
        float crossOverFrequencyMin = 10.0f;
        float crossOverFrequencyMax = 1000.0f;
        bool isHeadphoneMode = false;
        bool isBassEnabled = false;
        /// <summary>
        /// Indexes into sortedSupportedChannelMasks and sortedDiscoveredSupportedHeadphoneEq. The
        /// setters ignore -1.
        /// </summary>
        int selectedSpeakerConfig = 0;
        int selectedHeadphoneEqConfig = 0;
        SpeakerConfigItemViewModel selectedSpeakerType = null;
        /// <summary>
        /// Holds the channel masks in the order of SpeakerConfigConstants.AllSupportedChannelMasks,
        /// keeping only those the device supports in Normal mode that also have a resource suffix.
        /// </summary>
        List<uint> sortedSupportedChannelMasks = new List<uint>();
        List<string> sortedDiscoveredSupportedHeadphoneEq = new List<string>();
        /// <summary>
        /// Holds one full .cfg path for each entry of sortedDiscoveredSupportedHeadphoneEq, in the
        /// same order. The list goes to InitializePresetFiles, and the same selected index later
        /// goes to SetSpeakerEqPreset.
        /// </summary>
        List<string> sortedSupportedHeadphoneEqConfigPathList = new List<string>();
        /// <summary>
        /// Preset names in display order. Only names that have a matching .cfg file are kept, and
        /// each name also serves as a resource key suffix.
        /// </summary>
        readonly string[] headphoneEqs = new string[] { "Stereo", "H3", "H5", "H7", "P5" };
        /// <summary>
        /// Speaker types in display order. The Builtin entry is skipped unless the device reports
        /// the Builtin mode.
        /// </summary>
        readonly string[] speakerTypes = new string[] { SpeakerTypeBuiltin, SpeakerTypeDesktop, SpeakerTypeBookshelf,
                                                        SpeakerTypeTower, SpeakerTypeCustom};
        /// <summary>
        /// Maps each mask to the suffix used in its color, image and name resource keys. Only masks
        /// listed here can become layout choices. Masks 63 and 1551 share the suffix "51".
        /// </summary>
        readonly Dictionary<uint, string> channelMaskToResourceDict = new Dictionary<uint, string>
        {
            { 3u, "Stereo" }, { 51u, "40" },
            { 63u, "51" }, { 1551u, "51" }, { 1599u, "71" }
        };
        /// <summary>
        /// Gives the label sent with the analytics event when a layout is chosen. It has the same
        /// keys as the resource map, so every offered mask has a label.
        /// </summary>
        readonly Dictionary<uint, string> channelMaskToNameDict = new Dictionary<uint, string>
        {
            { 3u, "Stereo" }, { 51u, "4" },
            { 63u, "5.1" }, { 1551u, "5.1" }, { 1599u, "7.1" }
        };

        const string SpeakerTypeBuiltin = "Builtin";
        const string SpeakerTypeDesktop = "Desktop";
        const string SpeakerTypeBookshelf = "Bookshelf";
        const string SpeakerTypeTower = "Tower";
        const string SpeakerTypeCustom = "Custom";

        /// <summary>
        /// Each prefix is joined with a preset, mask suffix or type name. For example,
        /// HeadphoneEqImage plus "H5" gives the key HeadphoneEqImageH5.
        /// </summary>
        private const string SpeakerConfigBgColorResourcePrefix = "SpeakerConfigBgColor";
        private const string SpeakerConfigImageResourcePrefix = "SpeakerConfigImage";
        private const string SpeakerTypeBgColorResourcePrefix = "SpeakerTypeBgColor";
        private const string SpeakerTypeImageResourcePrefix = "SpeakerTypeImage";
        private const string HeadphoneEqBgColorResourcePrefix = "HeadphoneEqBgColor";
        private const string HeadphoneEqImageResourcePrefix = "HeadphoneEqImage";
        private const string SpeakerConfigNamePrefix = "resSpeakerConfig";
        private const string SpeakerTypeNamePrefix = "resSpeakerType";
        private const string HeadphoneEqNamePrefix = "resHeadphoneEq";

        #endregion Presets

        public SpeakerConfigViewModel(Device device)
            : base(device)
        {
            // When the device has no endpoints, no feature is looked up and all three lists stay
            // empty. The initializers need aggregatedSpeakerConfigFeature to be set.
            if (device != null && device.DeviceEndpoints != null && device.DeviceEndpoints.Count > 0)
            {
                InitializeFeatures();
                InitializeSupportedHeadphoneEq();
                InitializeSetupSpeakerConfig();
                InitializeSetupSpeakerTypes();
            }
        }

        public bool IsHeadphoneEqSupported
        {
            get
            {
                // Returns true only when the EQ feature was found and its preset files loaded,
                // because InitializeSupportedHeadphoneEq clears the field if loading fails.
                return aggregatedSpeakerEqFeature != null;
            }
        }

        void InitializeFeatures()
        {
            try
            {
                // If a lookup throws, the later lookups in this block are skipped and the catch
                // only logs, so the fields assigned after the failing call stay null.
                aggregatedSpeakerConfigFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device);
                aggregatedSpeakerConfigFeature.SpeakerConfigChangedHandler += OnSpeakerConfigFeatureChange;
                aggregatedBassFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "XBassXFi23FeatureId", EDataFlow.Render);
                if (aggregatedBassFeature != null)
                {
                    aggregatedBassFeature.FeatureToggledHandler += OnBassFeatureChange;
                }
                aggregatedSpeakerEqFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerEqFeature(device);
                if (aggregatedSpeakerEqFeature != null)
                {
                    aggregatedSpeakerEqFeature.SpeakerEqChangedHandler += OnSpeakerEqChanged;
                }
            }
            catch (Exception e)
            {
                Logger.Warn($"Exception occurred when trying to InitializeFeatures, exception is {e}");
            }
        }

        void OnSpeakerEqChanged(object parameters)
        {
            // Reads the feature's preset into the field instead of using the setter, so nothing is
            // written back to the feature and no analytics event is sent.
            selectedHeadphoneEqConfig = aggregatedSpeakerEqFeature.GetSpeakerEqPreset();
            RaisePropertyChanged(() => SelectedHeadphoneEqConfig);
        }

        private AggregatedSpeakerEqFeature aggregatedSpeakerEqFeature = null;
        private AggregatedSpeakerConfigFeature aggregatedSpeakerConfigFeature = null;
        private AggregatedFeature aggregatedBassFeature = null;

        void InitializeSupportedHeadphoneEq()
        {
            if (aggregatedSpeakerEqFeature == null)
            {
                return;
            }
            // Preset files are looked for under Product\<device name>\SpeakerEqConfigs inside the
            // application base directory.
            string headphoneEqConfigsFolder = AppDomain.CurrentDomain.BaseDirectory + $"Product\\{device.DeviceName}\\SpeakerEqConfigs";
            sortedDiscoveredSupportedHeadphoneEq = DiscoverHeadphoneEqs(headphoneEqConfigsFolder, headphoneEqs);
            string fullPath = GetFolerFullPath(headphoneEqConfigsFolder);
            HeadphoneEqViewModels.Clear();
            foreach (string headphoneEq in sortedDiscoveredSupportedHeadphoneEq)
            {
                // For example, a discovered "H5" gives
                // <base>\Product\<device>\SpeakerEqConfigs\H5.cfg. GetFolerFullPath supplies the
                // trailing separator.
                sortedSupportedHeadphoneEqConfigPathList.Add(fullPath + headphoneEq + ".cfg");
                EnrichViewModels(HeadphoneEqViewModels, HeadphoneEqBgColorResourcePrefix + headphoneEq,
                    HeadphoneEqImageResourcePrefix + headphoneEq, HeadphoneEqNamePrefix + headphoneEq);
            }
            try
            {
                aggregatedSpeakerEqFeature.InitializePresetFiles(sortedSupportedHeadphoneEqConfigPathList);
            }
            catch (Exception e)
            {
                Logger.Warn($"Exception occurred when initializing headphone eq preset files, exception is {e}");
                aggregatedSpeakerEqFeature.SpeakerEqChangedHandler -= OnSpeakerEqChanged;
                aggregatedSpeakerEqFeature = null;
                return;
            }
            // The initial selection comes from the feature after its preset files are loaded.
            selectedHeadphoneEqConfig = aggregatedSpeakerEqFeature.GetSpeakerEqPreset();
            RaisePropertyChanged(() => SelectedHeadphoneEqConfig);
        }

        void InitializeSetupSpeakerConfig()
        {
            var supportedSpeakerConfigs = aggregatedSpeakerConfigFeature.GetSupportedSpeakerConfigs();
            sortedSupportedChannelMasks = GetChannelMasks(supportedSpeakerConfigs);
            for (int i = 0; i < sortedSupportedChannelMasks.Count; i++)
            {
                // Every mask here has passed through GetChannelMasks, which kept only keys of
                // channelMaskToResourceDict, so the dictionary lookup below finds each one.
                if (sortedSupportedChannelMasks.Contains(sortedSupportedChannelMasks[i]))
                {
                    var channelMaskStr = channelMaskToResourceDict[sortedSupportedChannelMasks[i]];
                    EnrichViewModels(SpeakerConfigViewModels, SpeakerConfigBgColorResourcePrefix + channelMaskStr,
                        SpeakerConfigImageResourcePrefix + channelMaskStr, SpeakerConfigNamePrefix + channelMaskStr);
                }
            }
            // Sets the headphone flag and the selected layout index from the device's current
            // configuration.
            RefreshSpeakerConfig();
        }

        private List<uint> GetChannelMasks(List<SpeakerConfig> supportedSpeakerConfigs)
        {
            // Only configurations in Normal mode count. The output order comes from the constants
            // list, not from the device. For example, if the device reports masks 1599 and 3, they
            // appear in the order they have in AllSupportedChannelMasks.
            var channelMasks = supportedSpeakerConfigs.Where(c => c.SpeakerMode == SpeakerMode.Normal).Select(config => config.SpeakerChannelMask).ToList();
            var sortedChannelMasks = new List<uint>();
            foreach (var sortedChannelMask in SpeakerConfigConstants.AllSupportedChannelMasks)
            {
                if (channelMaskToResourceDict.ContainsKey(sortedChannelMask) && channelMasks.Contains(sortedChannelMask))
                {
                    sortedChannelMasks.Add(sortedChannelMask);
                }
            }
            return sortedChannelMasks;
        }

        void RefreshSpeakerConfig()
        {
            var speakerConfig = aggregatedSpeakerConfigFeature.GetSpeakerConfig();
            // When the feature returns no configuration, the previous mode and selection stay as
            // they were.
            if (speakerConfig == null)
            {
                return;
            }
            // Set IsHeadphoneMode
            isHeadphoneMode = speakerConfig.SpeakerMode == SpeakerMode.Headphone;
            RaisePropertyChanged(() => IsHeadphoneMode);
            // Set SelectedSpeakerConfig
            selectedSpeakerConfig = sortedSupportedChannelMasks.FindIndex(c => c == speakerConfig.SpeakerChannelMask);
            RaisePropertyChanged(() => SelectedSpeakerConfig);
            // Bass values are read again on every configuration change as well as on bass events.
            RefreshBassFeature();
        }

        void OnSpeakerConfigFeatureChange(object parameters)
        {
            Logger.Debug($"OnSpeakerConfigFeatureChange {parameters}");
            RefreshSpeakerConfig();
        }

        void InitializeSetupSpeakerTypes()
        {
            var supportedSpeakerModes = aggregatedSpeakerConfigFeature.GetSupportedSpeakerModes();
            // Decides whether the Builtin tile is offered at all.
            var includeBuiltinMode = supportedSpeakerModes.Contains(SpeakerMode.Builtin);
            for (int i = 0; i < speakerTypes.Length; i++)
            {
                if (speakerTypes[i] == SpeakerTypeBuiltin && !includeBuiltinMode)
                {
                    continue;
                }
                // ConfigId is set to the type name. RefreshSelectedSpeakerType matches this id
                // against the saved setting.
                EnrichViewModels(SpeakerTypeViewModels, SpeakerTypeBgColorResourcePrefix + speakerTypes[i],
                    SpeakerTypeImageResourcePrefix + speakerTypes[i], SpeakerTypeNamePrefix + speakerTypes[i], speakerTypes[i]);
            }
            // The selection must exist before RefreshBassFeature runs, because that method returns
            // early while selectedSpeakerType is null.
            RefreshSelectedSpeakerType();
            Logger.Debug("InitializeSetupSpeakerTypes");
            RefreshBassFeature();
        }

        void RefreshSelectedSpeakerType()
        {
            var configId = UserManager.Instance.UserSettingsIO.GetSelectedSpeakerType(device.DeviceName);
            // When the saved value already matches, as it does right after the SelectedSpeakerType
            // setter saves it, nothing changes.
            if (selectedSpeakerType != null && selectedSpeakerType.ConfigId == configId)
            {
                return;
            }
            selectedSpeakerType = SpeakerTypeViewModels.FirstOrDefault(vm => vm.ConfigId == configId);
            // An unknown id, or an id with no tile (for example Builtin on a device without that
            // mode), falls back to Desktop, and the fallback is saved. The field is set directly,
            // so BuiltInModeChanged does not run and no notification is raised.
            if (selectedSpeakerType == null)
            {
                selectedSpeakerType = SpeakerTypeViewModels.FirstOrDefault(vm => vm.ConfigId == SpeakerTypeDesktop);
                UserManager.Instance.UserSettingsIO.UpdateSelectedSpeakerType(device.DeviceName, SpeakerTypeDesktop);
            }
        }

        protected override void OnUserSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to the saved speaker type is handled. Other user setting changes are
            // ignored.
            if (ZalnoBex.UI.Framework.Utils.UserSettingsConstants.SelectedSpeakerType == e.PropertyName)
            {
                RefreshSelectedSpeakerType();
            }
        }

        void RefreshBassFeature()
        {
            if (selectedSpeakerType == null)
            {
                return;
            }
            try
            {
                // For the Builtin type, no bass values are read and the fields keep their previous
                // values.
                if (aggregatedBassFeature != null && selectedSpeakerType.ConfigId != SpeakerTypeBuiltin)
                {
                    Logger.Debug("RefreshBassFeature");
                    var eb = aggregatedBassFeature.GetRangeConfig<float>("XBassCrossOverFrequencyEffectParameterId");
                    crossOverFrequencyMin = eb.Min;
                    crossOverFrequencyMax = eb.Max;
                    customCrossOverFrequency = aggregatedBassFeature.GetValue<float>("XBassCrossOverFrequencyEffectParameterId");
                    isBassEnabled = aggregatedBassFeature.IsEnabled();
                    RaisePropertyChanged(() => CrossOverFrequencyMax);
                    RaisePropertyChanged(() => CrossOverFrequencyMin);
                    RaisePropertyChanged(() => CustomCrossOverFrequency);
                    RaisePropertyChanged(() => IsBassEnabled);
                    // SelectedSpeakerType is also announced here, and only when the bass values
                    // are read.
                    RaisePropertyChanged(() => SelectedSpeakerType);
                }
            }
            catch(EffectParameterNotSupportedException e)
            {
                Logger.Debug("Effect parameter not supported, exception is {0}", e);
            }
        }

        void OnBassFeatureChange(object parameters)
        {
            Logger.Debug("OnBassFeatureChange");
            RefreshBassFeature();
        }

        bool ValidateSpeakerConfigChange(int selectedSpeakerConfig)
        {
            // An empty list rejects every index.
            if (sortedSupportedChannelMasks == null || sortedSupportedChannelMasks.Count == 0)
            {
                return false;
            }
            // With three offered masks, only the indexes 0 to 2 pass.
            return (selectedSpeakerConfig >= 0 && selectedSpeakerConfig < sortedSupportedChannelMasks.Count);
        }

        void SpeakerConfigChanged()
        {
            if (!ValidateSpeakerConfigChange(selectedSpeakerConfig))
            {
                return;
            }
            var channelMask = sortedSupportedChannelMasks[selectedSpeakerConfig];
            // The mode comes from isHeadphoneMode. For example, headphone mode on with mask 63
            // sends a Headphone configuration with mask 63.
            SpeakerConfig speakerConfig = new SpeakerConfig(isHeadphoneMode ? SpeakerMode.Headphone : SpeakerMode.Normal, channelMask);
            aggregatedSpeakerConfigFeature.SetSpeakerConfig(speakerConfig);
            Talrerio.Platform.Analytics.GoogleAnalyticsTracker.Instance.SendEvent("Speaker", "State Selection", channelMaskToNameDict[channelMask], 0);
            // Make just switching speaker config breaks current selected speaker type if it's builtin
            if ((selectedSpeakerType.ConfigId == SpeakerTypeBuiltin))
            {
                // Assigning through the setter runs BuiltInModeChanged, saves Desktop and updates
                // the bass settings.
                SelectedSpeakerType = SpeakerTypeViewModels.FirstOrDefault(vm => vm.ConfigId == SpeakerTypeDesktop);
            }
        }

        public int SelectedSpeakerConfig
        {
            get
            {
                return selectedSpeakerConfig;
            }
            set
            {
                // -1 is ignored because WPF selectors report -1 when nothing is selected.
                if (value != -1 && value != selectedSpeakerConfig)
                {
                    selectedSpeakerConfig = value;
                    SpeakerConfigChanged();
                }
            }
        }

        public int SelectedHeadphoneEqConfig
        {
            get
            {
                return selectedHeadphoneEqConfig;
            }
            set
            {
                if (value != -1 && value != selectedHeadphoneEqConfig)
                {
                    selectedHeadphoneEqConfig = value;
                    SelectedHeadphoneEqConfigChanged();
                    // Sent after the preset is applied. The index points into
                    // sortedDiscoveredSupportedHeadphoneEq, whose order matches
                    // HeadphoneEqViewModels.
                    Talrerio.Platform.Analytics.GoogleAnalyticsTracker.Instance.SendEvent("Headphones", "Preset Selection", sortedDiscoveredSupportedHeadphoneEq[selectedHeadphoneEqConfig], 0);
                }
            }
        }

        void SelectedHeadphoneEqConfigChanged()
        {
            aggregatedSpeakerEqFeature.SetSpeakerEqPreset(selectedHeadphoneEqConfig);
        }

        public SpeakerConfigItemViewModel SelectedSpeakerType
        {
            get
            {
                return selectedSpeakerType;
            }
            set
            {
                // The previous selection is read below, so this setter needs
                // RefreshSelectedSpeakerType to have set a selection first.
                if (value != null && value != selectedSpeakerType)
                {
                    var oriSelectedSpeakerType = selectedSpeakerType;
                    selectedSpeakerType = value;                    
                    // The device mode changes only when entering or leaving Builtin. Switching
                    // from Desktop to Tower, for example, leaves the speaker configuration
                    // untouched.
                    if (oriSelectedSpeakerType.ConfigId == SpeakerTypeBuiltin || value.ConfigId == SpeakerTypeBuiltin)
                    {
                        BuiltInModeChanged();
                    }
                    // The new type is saved before the bass update. OnUserSettingsChanged then
                    // finds a matching value and returns.
                    UserManager.Instance.UserSettingsIO.UpdateSelectedSpeakerType(device.DeviceName, selectedSpeakerType.ConfigId);
                    SelectedSpeakerTypeChanged();
                    Talrerio.Platform.Analytics.GoogleAnalyticsTracker.Instance.SendEvent("BassMgt", "Preset Selection", selectedSpeakerType.ConfigId, 0);
                }
            }
        }

        void BuiltInModeChanged()
        {
            var speakerConfig = aggregatedSpeakerConfigFeature.GetSpeakerConfig();
            // Keeps the current channel mask and swaps only the mode: Builtin when the new type is
            // Builtin, otherwise Headphone or Normal according to isHeadphoneMode.
            SpeakerConfig sc = new SpeakerConfig(selectedSpeakerType.ConfigId == SpeakerTypeBuiltin? SpeakerMode.Builtin : 
                (isHeadphoneMode ? SpeakerMode.Headphone : SpeakerMode.Normal), speakerConfig.SpeakerChannelMask);
            aggregatedSpeakerConfigFeature.SetSpeakerConfig(sc);
        }

        void SelectedSpeakerTypeChanged()
        {
            // For Builtin, no bass values are written.
            if (selectedSpeakerType.ConfigId != SpeakerTypeBuiltin)
            {
                UpdateBassXOverFreq();
            }
            RaisePropertyChanged(() => IsUsingCustomSpeakerType);
        }

        float GetBassXOverFreq()
        {
            // Custom uses the user's frequency. Every other type uses the preset table in
            // GetPredefinedXOverFreq.
            if (SelectedSpeakerType.ConfigId == SpeakerTypeCustom)
            {
                return customCrossOverFrequency;
            }
            else
            {
                var speakerConfig = aggregatedSpeakerConfigFeature.GetSpeakerConfig();
                return GetPredefinedXOverFreq(speakerConfig);
            }
        }

        void UpdateBassXOverFreq()
        {
            if (aggregatedBassFeature == null)
            {
                return;
            }
            // Both the enabled flag and the crossover frequency are written on each call, even
            // when only one of them changed.
            aggregatedBassFeature.SetEnabled(isBassEnabled);
            aggregatedBassFeature.SetValue(GetBassXOverFreq(), "XBassCrossOverFrequencyEffectParameterId");
        }

        public bool IsHeadphoneMode
        {
            get
            {
                return isHeadphoneMode;
            }
            set
            {
                // Toggling the mode sends the configuration again with the current layout mask.
                if (isHeadphoneMode != value)
                {
                    isHeadphoneMode = value;
                    SpeakerConfigChanged();
                }
            }
        }

        public Visibility IsUsingCustomSpeakerType
        {
            get
            {
                // Only the Custom type shows the frequency control. Hidden, unlike Collapsed,
                // keeps its layout space. This getter needs a selected type to exist.
                if (selectedSpeakerType.ConfigId == SpeakerTypeCustom)
                {
                    return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }

        public float CustomCrossOverFrequency
        {
            get
            {
                return customCrossOverFrequency;
            }
            set
            {
                // Every assignment, even of the same value, is written to the bass feature. The
                // value is not clamped to CrossOverFrequencyMin or CrossOverFrequencyMax here.
                customCrossOverFrequency = value;
                UpdateBassXOverFreq();
                RaisePropertyChanged(() => CustomCrossOverFrequency);
            }
        }

        /// <summary>
        /// Read-only. Only RefreshBassFeature changes the range.
        /// </summary>
        public float CrossOverFrequencyMin
        {
            get
            {
                return crossOverFrequencyMin;
            }
        }

        public float CrossOverFrequencyMax
        {
            get
            {
                return crossOverFrequencyMax;
            }
        }

        public bool IsBassEnabled
        {
            get
            {
                return isBassEnabled;
            }
            set
            {
                // No change notification is raised here. The bass feature is updated right away.
                isBassEnabled = value;
                Logger.Debug("IsBassEnabled property set!! going to UpdateBassXOverFreq");
                UpdateBassXOverFreq();
            }
        }

        private void EnrichViewModels(ObservableCollection<SpeakerConfigItemViewModel> viewModelList, 
            String colorResourceName, string imageResourceName, string displayNameResourceName, string viewModelId = "")
        {
            // TryFindResource returns null for a missing key, and unboxing null to Color throws,
            // so every key built from the prefixes must exist in the application resources.
            var backgroundColor = (Color)Application.Current.TryFindResource(colorResourceName);
            FindResource findResource = new FindResource();
            // The converter resolves the image key, and the result must be a DrawingImage or the
            // cast below throws.
            object backGroundColorObject = findResource.Convert(imageResourceName, null, null, null);
            ImageSource image = (DrawingImage)backGroundColorObject;
            string displayName = Utilities.Utility.GetResourceString(displayNameResourceName);
            SpeakerConfigItemViewModel viewModel = new SpeakerConfigItemViewModel(backgroundColor, image, displayName);
            // Only speaker type tiles pass an id. Layout and EQ tiles are found by their index.
            viewModel.ConfigId = viewModelId;
            viewModelList.Add(viewModel);
        }

        string GetFolerFullPath(string headphoneEqConfigsFolder)
        {
            string fullPath = Path.GetFullPath(headphoneEqConfigsFolder);
            // A trailing separator is added so that names appended later form a path. For example,
            // ...\SpeakerEqConfigs becomes ...\SpeakerEqConfigs\.
            if (!fullPath.EndsWith(@"\"))
            {
                fullPath += @"\";
            }
            return fullPath;
        }

        List<string> DiscoverHeadphoneEqs(string headphoneEqConfigsFolder, string[] orderedHeadphoneEqs)
        {
            List<string> resultHeadphoneEqs = new List<string>();
            try
            {
                var files = Directory.GetFiles(headphoneEqConfigsFolder).Where(path => path.ToLower().EndsWith(".cfg"))
                                        .Select(path => Path.GetFullPath(path)).ToList();
                var discoveredFiles = files.Select(f => Path.GetFileName(f).Replace(".cfg", "")).ToList();
                // The output follows the order of orderedHeadphoneEqs, not the directory order.
                // Names are compared without regard to case, and files not in the list are
                // ignored.
                for (int i = 0; i < orderedHeadphoneEqs.Length; i++)
                {
                    if (discoveredFiles.Exists(c => c.Equals(orderedHeadphoneEqs[i], StringComparison.CurrentCultureIgnoreCase)))
                    {
                        resultHeadphoneEqs.Add(orderedHeadphoneEqs[i]);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Warn($"Exception occurred when loading headphone eq files, exception is {e}");
            }
            return resultHeadphoneEqs;
        }

        float GetPredefinedXOverFreq(SpeakerConfig speakerConfig)
        {
            // With a subwoofer, Desktop gets 120 and other types get 80. Without one, Tower gets
            // 50, Bookshelf 80 and Desktop 150, and any other type keeps 80.
            float xOverFreq = 80;
            if (speakerConfig == null)
            {
                // When there is no configuration, the default of 80 is used.
                return xOverFreq;
            }
            if (SpeakerConfig.HasSubwoofer(speakerConfig))
            {
                if (SelectedSpeakerType.ConfigId == SpeakerTypeDesktop)
                {
                    xOverFreq = 120;
                }
                else
                {
                    xOverFreq = 80;
                }
            }
            else if (SelectedSpeakerType.ConfigId == SpeakerTypeTower)
            {
                xOverFreq = 50;
            }
            else if (SelectedSpeakerType.ConfigId == SpeakerTypeBookshelf)
            {
                xOverFreq = 80;
            }
            else if (SelectedSpeakerType.ConfigId == SpeakerTypeDesktop)
            {
                xOverFreq = 150;
            }
            // Cannot get builtin xover frequency
            return xOverFreq;
        }

    }
}
