/*
 * Backs a device's speaker setup page. It looks up the device's aggregated speaker configuration,
 * bass, headphone EQ, headphone load and headphone output features, builds the observable lists
 * the view binds to, and copies the current device state into backing fields before raising change
 * notifications. When the user picks something in the view, the property setters write it back to
 * the matching feature. Feature events and user-settings changes refresh the backing fields
 * without going through the setters. The supportedSpeakerConfigs and SpeakerConfigViewModels lists
 * are index-aligned, as are the headphone EQ path list and HeadphoneEqViewModels, and the whole
 * setup reruns on the captured dispatcher when the selected endpoints change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Storage;
using ZalnoBex.MB.Utilities;
using GalaSoft.MvvmLight.Messaging;
using log4net;

using ZalnoBex.UI.Framework;
using ZalnoBex.UI.Framework.Converters;
using ZalnoBex.UI.Framework.Views;
using Talrerio.Platform.Analytics;
using ZalnoBex.UI.Framework.ViewModels;
using UserSettingsConstants = ZalnoBex.UI.Framework.Utils.UserSettingsConstants;

namespace ZalnoBex.AE5.ViewModels.Setup
{
    /// <summary>
    /// The base class supplies the device, RaisePropertyChanged, and the user-settings and
    /// endpoint-change hooks that are overridden below.
    /// </summary>
    public class SpeakerConfigViewModel : ProductPageViewModel
    {
        /// <summary>
        /// Captures the dispatcher of the thread that constructs the view model, so
        /// OnSelectedEndpointsChanged can run initialize back on that thread.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;
        private bool isHeadphoneLoadMessageVisible;
        /// <summary>
        /// Created once by InitializeSpkTestFeature and reused when initialize runs again. It stays
        /// null when the constructor returns before initialize.
        /// </summary>
        private GalaSoft.MvvmLight.Command.RelayCommand spkTestButtonCommand;
        private bool isHeadphoneMode;
        private bool isBassEnabled;
        /// <summary>
        /// Index into supportedSpeakerConfigs, or -1 when RefreshSpeakerConfig finds the device's
        /// current config missing from that list.
        /// </summary>
        private int selectedSpeakerConfig;
        /// <summary>
        /// Preset index as the EQ feature reports it. The analytics call in the setter also uses it
        /// as an index into headphoneEqs.
        /// </summary>
        private int selectedHeadphoneEqConfig;
        /// <summary>
        /// Holds one of the SpeakerTypeViewModels items, whose ConfigId is one of the SpeakerType*
        /// constants.
        /// </summary>
        private SpeakerConfigItemViewModel selectedSpeakerType;
        /// <summary>
        /// One of the HeadphoneLoadDisplay strings, or null when the device's load has no entry in
        /// that list.
        /// </summary>
        private string selectedHeadphoneLoad;
        private bool retainHeadphoneLoad;
        private string selectedHeadphoneOutput;

        /// <summary>
        /// Each of these feature fields is replaced on every InitializeFeatures run, and is null
        /// when the device lacks the feature.
        /// </summary>
        private AggregatedSpeakerEqFeature aggregatedSpeakerEqFeature;
        private AggregatedSpeakerConfigFeature aggregatedSpeakerConfigFeature;
        private AggregatedFeature aggregatedBassFeature;
        private AggregatedHeadphoneLoadFeature aggregatedHeadphoneLoadFeature;
        private AggregatedHeadphoneOutputFeature aggregatedHeadphoneOutputFeature;

        private static readonly ILog Logger =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ObservableCollection<SpeakerConfigItemViewModel> HeadphoneEqViewModels { get; set; }
        /// <summary>
        /// Item i describes supportedSpeakerConfigs[i], because InitializeSetupSpeakerConfig
        /// appends to both lists in the same step.
        /// </summary>
        public ObservableCollection<SpeakerConfigItemViewModel> SpeakerConfigViewModels { get; set; }
        public ObservableCollection<SpeakerConfigItemViewModel> SpeakerTypeViewModels { get; set; }
        /// <summary>
        /// Filled in the order EnumHeadphoneLoad returns, with the 330 and 600 ohm loads left out.
        /// </summary>
        public ObservableCollection<string> HeadphoneLoadDisplay { get; set; }
        public ObservableCollection<string> HeadphoneOutputDisplay { get; set; }
        /// <summary>
        /// Assigned only when the headphone load feature exists, so it is null otherwise.
        /// </summary>
        public RelayCommand PopInfoCommand { get; set; }

        /// <summary>
        /// The collections are created before the device check so the view can bind to empty lists
        /// even when the device has no endpoints and no feature is loaded.
        /// </summary>
        public SpeakerConfigViewModel(Device device) : base(device)
        {
            HeadphoneEqViewModels = new ObservableCollection<SpeakerConfigItemViewModel>();
            SpeakerConfigViewModels = new ObservableCollection<SpeakerConfigItemViewModel>();
            SpeakerTypeViewModels = new ObservableCollection<SpeakerConfigItemViewModel>();
            HeadphoneLoadDisplay = new ObservableCollection<string>();
            HeadphoneOutputDisplay = new ObservableCollection<string>();

            if (device == null || device.DeviceEndpoints == null || device.DeviceEndpoints.Count <= 0)
                return;

            initialize();

            // Checked after initialize because initialize is what assigns the load feature.
            if (aggregatedHeadphoneLoadFeature != null)
            {
                PopInfoCommand = new RelayCommand(PopInfoAction);
            }       
        }
         
        /// <summary>
        /// Also becomes false when preset file setup fails, because InitializeSupportedHeadphoneEq
        /// then clears the feature field.
        /// </summary>
        public bool IsHeadphoneEqSupported
        {
            get { return aggregatedSpeakerEqFeature != null; }
        }

        public bool IsHeadphoneVirtualizationAvailable
        {
            get { return IsHeadphoneOutputAvailable || IsHeadphoneLoadAvailable; }
        }

        /// <summary>
        /// Reads the entry at SelectedSpeakerConfig, so it relies on supportedSpeakerConfigs having
        /// at least one entry whenever the output feature exists. Output is offered only in
        /// Headphone mode.
        /// </summary>
        public bool IsHeadphoneOutputAvailable
        {
            get
            {
                return aggregatedHeadphoneOutputFeature != null &&
                       supportedSpeakerConfigs[SelectedSpeakerConfig].SpeakerMode == SpeakerMode.Headphone;
            }
        }

        /// <summary>
        /// Unlike output, load is offered in both Headphone and DirectHeadphone modes.
        /// </summary>
        public bool IsHeadphoneLoadAvailable
        {
            get
            {
                return aggregatedHeadphoneLoadFeature != null &&
                       (supportedSpeakerConfigs[SelectedSpeakerConfig].SpeakerMode == SpeakerMode.Headphone ||
                        supportedSpeakerConfigs[SelectedSpeakerConfig].SpeakerMode == SpeakerMode.DirectHeadphone);
            }
        }

        /// <summary>
        /// Reads the selected supported config, which the getter maps to index 0 when the device's
        /// config is not in the list.
        /// </summary>
        public bool HasSubWoofer
        {
            get { return SpeakerConfig.HasSubwoofer(supportedSpeakerConfigs[SelectedSpeakerConfig]); }
        }
        public bool IsHeadphoneLoadMessageVisible
        {
            get {return isHeadphoneLoadMessageVisible;}
        }

        /// <summary>
        /// Runs at construction and again after every endpoint change, so every step clears and
        /// rebuilds its own list instead of appending.
        /// </summary>
        private void initialize()
        {
            InitializeFeatures();

            // Every later step needs the speaker config feature. Without it, none of the lists or
            // selections are rebuilt.
            if (aggregatedSpeakerConfigFeature == null)
                return;

            InitializeSupportedHeadphoneEq();
            // Calls RefreshBassFeature. On the first run this does nothing, because
            // selectedSpeakerType is still null until the next two steps finish.
            InitializeSetupSpeakerConfig();
            InitializeHeadphoneVirtualization();
            // Sets selectedSpeakerType and then refreshes the bass values, which is why it must
            // come after the speaker config step.
            InitializeSetupSpeakerTypes();
            InitializeSpkTestFeature();
        }

        /// <summary>
        /// For each feature, it detaches the handler from the old instance, fetches the new one and
        /// attaches the handler to it, so repeated runs never leave two subscriptions. If a lookup
        /// throws, the features after it keep their earlier instances.
        /// </summary>
        private void InitializeFeatures()
        {
            try
            {
                if (aggregatedSpeakerConfigFeature != null)
                {
                    aggregatedSpeakerConfigFeature.SpeakerConfigChangedHandler -= OnSpeakerConfigFeatureChange;
                }

                aggregatedSpeakerConfigFeature =
                    DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device);

                if (aggregatedSpeakerConfigFeature != null)
                {
                    aggregatedSpeakerConfigFeature.SpeakerConfigChangedHandler += OnSpeakerConfigFeatureChange;
                }

                if (aggregatedBassFeature != null)
                {
                    aggregatedBassFeature.FeatureToggledHandler -= OnBassFeatureChange;
                }

                // The bass feature is looked up by a string feature id on the render data flow,
                // unlike the others, which have dedicated getters.
                aggregatedBassFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device,
                    "XBassXFi23FeatureId", EDataFlow.eRender);

                if (aggregatedBassFeature != null)
                {
                    aggregatedBassFeature.FeatureToggledHandler += OnBassFeatureChange;
                }

                if (aggregatedSpeakerEqFeature != null)
                {
                    aggregatedSpeakerEqFeature.SpeakerEqChangedHandler -= OnSpeakerEqChanged;
                }

                aggregatedSpeakerEqFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerEqFeature(device);

                if (aggregatedSpeakerEqFeature != null)
                {
                    aggregatedSpeakerEqFeature.SpeakerEqChangedHandler += OnSpeakerEqChanged;
                }

                if (aggregatedHeadphoneLoadFeature != null)
                {
                    aggregatedHeadphoneLoadFeature.FeatureToggledHandler -= OnHeadphoneLoadFeatureChange;
                }

                aggregatedHeadphoneLoadFeature =
                    DeviceEndpointSelectionService.Instance.GetAggregatedHeadphoneLoadFeature(device);

                if (aggregatedHeadphoneLoadFeature != null)
                {
                    aggregatedHeadphoneLoadFeature.FeatureToggledHandler += OnHeadphoneLoadFeatureChange;
                }

                if (aggregatedHeadphoneOutputFeature != null)
                {
                    aggregatedHeadphoneOutputFeature.FeatureToggledHandler -= OnHeadphoneOutputFeatureChange;
                }

                aggregatedHeadphoneOutputFeature =
                    DeviceEndpointSelectionService.Instance.GetAggregatedHeadphoneOutputFeature(device);

                if (aggregatedHeadphoneOutputFeature != null)
                {
                    aggregatedHeadphoneOutputFeature.FeatureToggledHandler += OnHeadphoneOutputFeatureChange;
                }
            }
            catch (Exception e)
            {
                Logger.Warn(
                    string.Format("Exception occurred when trying to InitializeFeatures, exception is {0}",
                        e));
            }
        }

        private void PopInfoAction(object parameters)
        {
            // The command parameter is ignored; each call just flips the info message on or off.
            isHeadphoneLoadMessageVisible = !isHeadphoneLoadMessageVisible;
            RaisePropertyChanged(() => IsHeadphoneLoadMessageVisible);
        }

        
        /// <summary>
        /// Writes the backing field instead of the property, so the device's own change is not sent
        /// back to it and no analytics event is logged.
        /// </summary>
        private void OnSpeakerEqChanged(object parameters)
        {
            selectedHeadphoneEqConfig = aggregatedSpeakerEqFeature.GetSpeakerEqPreset();
            RaisePropertyChanged(() => SelectedHeadphoneEqConfig);
        }   
        
        /// <summary>
        /// Like the EQ handler, this updates backing fields directly so the setters don't write the
        /// value back to the device.
        /// </summary>
        private void OnHeadphoneLoadFeatureChange(object parameters)
        {
            // The device's load value is used directly as a position in HeadphoneLoadDisplay. A
            // load the list doesn't show (330 or 600 ohm) selects nothing.
            int currentHeadphoneLoad = (int) aggregatedHeadphoneLoadFeature.GetHeadphoneLoad();
            selectedHeadphoneLoad = currentHeadphoneLoad < HeadphoneLoadDisplay.Count ? HeadphoneLoadDisplay[currentHeadphoneLoad] : null;
            retainHeadphoneLoad = aggregatedHeadphoneLoadFeature.GetHeadphoneLoadRetain();
            RaisePropertyChanged(() => SelectedHeadphoneLoad);
            RaisePropertyChanged(() => RetainHeadphoneLoad);
        }

        /// <summary>
        /// The output value is used as a position in HeadphoneOutputDisplay, which holds every
        /// enumerated output in order with none skipped.
        /// </summary>
        private void OnHeadphoneOutputFeatureChange(object parameters)
        {
            selectedHeadphoneOutput = HeadphoneOutputDisplay[(int) aggregatedHeadphoneOutputFeature.GetHeadphoneOutput()];
            RaisePropertyChanged(() => SelectedHeadphoneOutput);
        }

        /// <summary>
        /// Builds the preset list from .cfg files in a per-device folder under the application base
        /// directory. For a device named X, the folder is the base directory followed by
        /// Product\X\SpeakerEqConfigs.
        /// </summary>
        private void InitializeSupportedHeadphoneEq()
        {
            if (aggregatedSpeakerEqFeature == null)
            {
                return;
            }

            string headphoneEqConfigsFolder = AppDomain.CurrentDomain.BaseDirectory +
                                              string.Format("Product\\{0}\\SpeakerEqConfigs",
                                                  device.DeviceName);

            // Yields only the names in headphoneEqs that have a matching file, in headphoneEqs
            // order.
            sortedDiscoveredSupportedHeadphoneEq = DiscoverHeadphoneEqs(headphoneEqConfigsFolder, headphoneEqs);

            string folderFullPath = GetFolerFullPath(headphoneEqConfigsFolder);
            HeadphoneEqViewModels.Clear();
            // Both lists are cleared together so the path at position i keeps matching view model
            // i after a rerun.
            sortedSupportedHeadphoneEqConfigPathList.Clear();
            foreach (string headphoneEq in sortedDiscoveredSupportedHeadphoneEq)
            {
                // For example, H3 becomes the folder path plus H3.cfg. This works because
                // GetFolerFullPath ensures a trailing backslash.
                sortedSupportedHeadphoneEqConfigPathList.Add(folderFullPath + headphoneEq + ".cfg");
                // Resource keys are prefix plus preset name, for example HeadphoneEqImageH3 and
                // resHeadphoneEqH3.
                EnrichViewModels(HeadphoneEqViewModels, HeadphoneEqBgColorResourcePrefix + headphoneEq,
                    HeadphoneEqImageResourcePrefix + headphoneEq, HeadphoneEqNamePrefix + headphoneEq);
            }

            try
            {
                // The feature receives the paths in display order, so its preset index refers to a
                // position in this list.
                aggregatedSpeakerEqFeature.InitializePresetFiles(sortedSupportedHeadphoneEqConfigPathList);
            }
            catch (Exception e)
            {
                Logger.Warn($"Exception occurred when initializing headphone eq preset files, exception is {e}");
                // On failure, the feature is detached and dropped, so IsHeadphoneEqSupported turns
                // false. Any view models already added stay in the list.
                aggregatedSpeakerEqFeature.SpeakerEqChangedHandler -= OnSpeakerEqChanged;
                aggregatedSpeakerEqFeature = null;
                return;
            }
            selectedHeadphoneEqConfig = aggregatedSpeakerEqFeature.GetSpeakerEqPreset();
            RaisePropertyChanged(() => SelectedHeadphoneEqConfig);
        }

        /// <summary>
        /// Keeps only the device configs that have an entry in speakerConfigToResourceDict. The
        /// lookup relies on SpeakerConfig comparing equal by value.
        /// </summary>
        private void InitializeSetupSpeakerConfig()
        {
            SpeakerConfigViewModels.Clear();
            supportedSpeakerConfigs.Clear();
            var supportedConfigs = aggregatedSpeakerConfigFeature.GetSupportedSpeakerConfigs();
            for (int i = 0; i < supportedConfigs.Count; i++)
            {
                try
                {
                    // A config with no entry throws here. The catch then skips both adds, which
                    // keeps the two lists aligned.
                    string speakerConfigResourceId = speakerConfigToResourceDict[supportedConfigs[i]];
                    string imageResource = SpeakerConfigImageResourcePrefix + speakerConfigResourceId;
                    // For one device name, headphone mode uses an image key with 71 appended, for
                    // example SpeakerConfigImageHeadphone71.
                    if ("AE5".Equals(device.DeviceName) && supportedConfigs[i].SpeakerMode == SpeakerMode.Headphone)
                        imageResource += "71";

                    EnrichViewModels(SpeakerConfigViewModels, SpeakerConfigBgColorResourcePrefix + speakerConfigResourceId,
                        imageResource, SpeakerConfigNamePrefix + speakerConfigResourceId);
                    supportedSpeakerConfigs.Add(supportedConfigs[i]);
                }
                catch
                {
                    Logger.Warn(String.Format("SpeakerConfig not supported by app {0}", supportedConfigs[i]));
                }
            }

            RefreshSpeakerConfig();
        }

        /// <summary>
        /// Returns the Speaker-mode masks in the order of
        /// SpeakerConfigConstants.AllSupportedChannelMasks, keeping only those with a resource
        /// entry. For example, supported masks 0x3F and 0x3 come back in whatever order that
        /// constant lists them, and a mask missing from channelMaskToResourceDict is dropped.
        /// </summary>
        private List<uint> GetChannelMasks(List<SpeakerConfig> supportedSpeakerConfigs)
        {
            var inputChannelMasks = supportedSpeakerConfigs.Where(c => c.SpeakerMode == SpeakerMode.Speaker)
                .Select(config => config.SpeakerChannelMask).ToList();
            var knownChannelMasks = new List<uint>();

            foreach (uint channelMask in SpeakerConfigConstants.AllSupportedChannelMasks)
            {
                if (channelMaskToResourceDict.ContainsKey(channelMask) &&
                    inputChannelMasks.Contains(channelMask))
                {
                    knownChannelMasks.Add(channelMask);
                }
            }
            return knownChannelMasks;
        }

        /// <summary>
        /// If the device reports no current config, every field keeps its value. isHeadphoneMode is
        /// true only for Headphone, not DirectHeadphone.
        /// </summary>
        private void RefreshSpeakerConfig()
        {
            SpeakerConfig currentConfig = aggregatedSpeakerConfigFeature.GetSpeakerConfig();
            if (currentConfig == null)
                return;

            isHeadphoneMode = currentConfig.SpeakerMode == SpeakerMode.Headphone;
            RaisePropertyChanged(() => IsHeadphoneMode);

            // FindIndex returns -1 when the current config was filtered out. The
            // SelectedSpeakerConfig getter then reports 0.
            selectedSpeakerConfig = supportedSpeakerConfigs.FindIndex(c => c.Equals(currentConfig));

            RaisePropertyChanged(() => SelectedSpeakerConfig);
            RefreshBassFeature();
        }

        private void OnSpeakerConfigFeatureChange(object parameters)
        {
            Logger.Debug(string.Format("OnSpeakerConfigFeatureChange {0}", parameters));
            RefreshSpeakerConfig();
        }

        /// <summary>
        /// Builds the display strings for both headphone lists from string resources and selects
        /// the device's current values. Each list is filled only when its feature exists.
        /// </summary>
        private void InitializeHeadphoneVirtualization()
        {
            if (aggregatedHeadphoneOutputFeature != null)
            {
                HeadphoneOutputDisplay.Clear();
                var headphoneOutputs = aggregatedHeadphoneOutputFeature.EnumHeadphoneOutput();
                foreach (HeadphoneOutput headphoneOutput in headphoneOutputs)
                {
                    // Resource key is prefix plus map value, for example
                    // resHeadphoneOutputHPOLineout.
                    HeadphoneOutputDisplay.Add(Utility.GetResourceString(
                        HeadphoneOutputNamePrefix + headphoneOutputToResDict[headphoneOutput]));
                }

                int currentHeadphoneOutput = (int)aggregatedHeadphoneOutputFeature.GetHeadphoneOutput();
                Logger.Info(string.Format("currentHeadphoneOutput {0}", currentHeadphoneOutput));
                selectedHeadphoneOutput = HeadphoneOutputDisplay[currentHeadphoneOutput];
                RaisePropertyChanged(() => SelectedHeadphoneOutput);
            }
            if (aggregatedHeadphoneLoadFeature != null)
            {
                HeadphoneLoadDisplay.Clear();
                var headphoneLoads = aggregatedHeadphoneLoadFeature.EnumHeadphoneLoad();
                foreach (HeadphoneLoad headphoneLoad in headphoneLoads)
                {
                    // These two loads never appear in the list, so at most the 16, 32 and 150 ohm
                    // entries are shown.
                    if (headphoneLoad.Equals(HeadphoneLoad.O330))
                        continue;
                    if (headphoneLoad.Equals(HeadphoneLoad.O600))
                        continue;

                    HeadphoneLoadDisplay.Add(Utility.GetResourceString(
                        HeadphoneLoadNamePrefix + headphoneLoadToResDict[headphoneLoad]));
                }
                int currentHeadphoneLoad = (int)aggregatedHeadphoneLoadFeature.GetHeadphoneLoad();
                Logger.Info(string.Format("currentHeadphoneLoad {0}", currentHeadphoneLoad));
                // A load the list doesn't show selects nothing.
                selectedHeadphoneLoad = currentHeadphoneLoad < HeadphoneLoadDisplay.Count ? HeadphoneLoadDisplay[currentHeadphoneLoad] : null;
                RaisePropertyChanged(() => SelectedHeadphoneLoad);

                retainHeadphoneLoad = aggregatedHeadphoneLoadFeature.GetHeadphoneLoadRetain();
                RaisePropertyChanged(() => RetainHeadphoneLoad);
            }
        }

        /// <summary>
        /// The position of the chosen string is sent as the load value. For example, picking the
        /// second entry sends 1.
        /// </summary>
        private void SelectedHeadphoneLoadChanged()
        {
            int selectedIndex = HeadphoneLoadDisplay.IndexOf(selectedHeadphoneLoad);
            aggregatedHeadphoneLoadFeature.SetHeadphoneLoad((uint) selectedIndex);
        }

        private void RetainHeadphoneLoadChanged()
        {
            aggregatedHeadphoneLoadFeature.SetHeadphoneLoadRetain(retainHeadphoneLoad);
        }

        private void SelectedHeadphoneOutputChanged()
        {
            // Same position-as-value mapping as the load list, with no outputs skipped.
            int selectedIndex = HeadphoneOutputDisplay.IndexOf(selectedHeadphoneOutput);
            aggregatedHeadphoneOutputFeature.SetHeadphoneOutput((uint) selectedIndex);
        }

        /// <summary>
        /// Lists the speaker types in the fixed speakerTypes order. Each item's ConfigId is set to
        /// the type name, which the selection logic compares against.
        /// </summary>
        private void InitializeSetupSpeakerTypes()
        {
            SpeakerTypeViewModels.Clear();

            bool isBuiltInMode = aggregatedSpeakerConfigFeature.GetSupportedSpeakerModes().Contains(SpeakerMode.BuiltIn);
            for (int i = 0; i < speakerTypes.Length; i++)
            {
                // The built-in type appears only when the config feature reports BuiltIn among its
                // supported modes.
                if (speakerTypes[i] == SpeakerTypeBuiltin && !isBuiltInMode)
                    continue;

                EnrichViewModels(SpeakerTypeViewModels, SpeakerTypeBgColorResourcePrefix + speakerTypes[i],
                    SpeakerTypeImageResourcePrefix + speakerTypes[i], SpeakerTypeNamePrefix + speakerTypes[i],
                    speakerTypes[i]);
            }
            RefreshSelectedSpeakerType();
            Logger.Debug("InitializeSetupSpeakerTypes");
            
            RefreshBassFeature();
        }

        /// <summary>
        /// Restores the type stored in user settings for this device name. If that id has no item,
        /// for example Builtin on a device without built-in mode, it falls back to Desktop and
        /// saves that back.
        /// </summary>
        private void RefreshSelectedSpeakerType()
        {
            String configId = UserManager.Instance.UserSettingsIO.GetSelectedSpeakerType(device.DeviceName);
            // Returns early when the stored type already matches, which also stops the write-back
            // below from causing a second refresh.
            if (selectedSpeakerType != null && selectedSpeakerType.ConfigId == configId)
                return;

            // Assigns the backing field rather than the property, so restoring a saved choice does
            // not change the device's mode, push a crossover, or log analytics.
            selectedSpeakerType = SpeakerTypeViewModels.FirstOrDefault(vm => vm.ConfigId == configId);
            //preset not found in our setting
            if (selectedSpeakerType == null)
            {
                selectedSpeakerType = SpeakerTypeViewModels.FirstOrDefault(vm => vm.ConfigId == SpeakerTypeDesktop);
                UserManager.Instance.UserSettingsIO.UpdateSelectedSpeakerType(device.DeviceName, SpeakerTypeDesktop);
            }           
        }

        #region General Settings
        protected override void OnUserSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to the stored speaker type matters here; all other settings are
            // ignored.
            if (UserSettingsConstants.SelectedSpeakerType == e.PropertyName)
            {
                RefreshSelectedSpeakerType();
            }
        }
        #endregion

        /// <summary>
        /// Reloads the crossover range, current crossover value and enabled flag from the bass
        /// feature. It does nothing before a speaker type is chosen, when the type is Builtin, or
        /// when there is no bass feature.
        /// </summary>
        private void RefreshBassFeature()
        {
            if (selectedSpeakerType == null)
            {
                return;
            }
            try
            {
                if (aggregatedBassFeature != null && selectedSpeakerType.ConfigId != SpeakerTypeBuiltin)
                {
                    Logger.Debug("RefreshBassFeature");
                    EffectParameterRangeConfig<float> config =
                        aggregatedBassFeature.GetRangeConfig<float>("XBassCrossOverFrequencyEffectParameterId");
                    // These overwrite the defaults of 10, 1000 and 80 set in the field
                    // declarations below.
                    crossOverFrequencyMin = config.Min;
                    crossOverFrequencyMax = config.Max;
                    customCrossOverFrequency =
                        aggregatedBassFeature.GetValue<float>("XBassCrossOverFrequencyEffectParameterId");
                    isBassEnabled = aggregatedBassFeature.IsEnabled();

                    RaisePropertyChanged(() => CrossOverFrequencyMax);
                    RaisePropertyChanged(() => CrossOverFrequencyMin);
                    RaisePropertyChanged(() => CustomCrossOverFrequency);
                    RaisePropertyChanged(() => IsBassEnabled);
                    RaisePropertyChanged(() => SelectedSpeakerType);
                }
            }
            catch (EffectParameterNotSupportedException e)
            {
                Logger.Debug("Effect parameter not supported, exception is {0}", e);
            }
        }

        private void OnBassFeatureChange(object parameters)
        {
            Logger.Debug("OnBassFeatureChange");
            RefreshBassFeature();
        }

        /// <summary>
        /// For example, with three supported configs, only indexes 0 to 2 pass; -1 and 3 are
        /// rejected.
        /// </summary>
        private bool ValidateSpeakerConfigChange(int selectedSpeakerConfig)
        {
            if (supportedSpeakerConfigs == null || supportedSpeakerConfigs.Count == 0)
            {
                return false;
            }
            return selectedSpeakerConfig >= 0 && selectedSpeakerConfig < supportedSpeakerConfigs.Count;
        }

        /// <summary>
        /// Sends the selected supported config to the device and logs its name from
        /// speakerConfigToNameDict.
        /// </summary>
        private void SpeakerConfigChanged()
        {
            if (!ValidateSpeakerConfigChange(selectedSpeakerConfig))
            {
                return;
            }

            // Uses the property, which equals the field here because the field has just been
            // checked to be at least 0.
            aggregatedSpeakerConfigFeature.SetSpeakerConfig(supportedSpeakerConfigs[SelectedSpeakerConfig]);
            GoogleAnalyticsTracker.Instance.SendEvent("Speaker", "State Selection", speakerConfigToNameDict[supportedSpeakerConfigs[SelectedSpeakerConfig]], 0);

            //Speaker config changed to non-builtin mode
            if (selectedSpeakerType.ConfigId == SpeakerTypeBuiltin)
            {
                // Goes through the setter, so leaving Builtin also runs BuiltInModeChanged, saves
                // Desktop to user settings and pushes the crossover.
                SelectedSpeakerType =
                    SpeakerTypeViewModels.FirstOrDefault(vm => vm.ConfigId == SpeakerTypeDesktop);
            }
            // These three depend on the selected config's mode, so they must be re-read after
            // every change.
            RaisePropertyChanged(() => IsHeadphoneVirtualizationAvailable);
            RaisePropertyChanged(() => IsHeadphoneOutputAvailable);
            RaisePropertyChanged(() => IsHeadphoneLoadAvailable);
        }

        #region Binding
        public int SelectedSpeakerConfig
        {
            // A missing current config (-1) is shown as index 0, which keeps the index-based
            // properties above in range.
            get { return selectedSpeakerConfig == -1 ? 0 : selectedSpeakerConfig; }
            set
            {
                // WPF selectors report -1 when their selection is cleared; that value is ignored
                // so it never reaches the device.
                if (value == -1)
                    return;
                if (value != selectedSpeakerConfig)
                {
                    selectedSpeakerConfig = value;
                    SpeakerConfigChanged();
                }
            }
        }

        public int SelectedHeadphoneEqConfig
        {
            get { return selectedHeadphoneEqConfig; }
            set
            {
                // Only a changed value is written to the device and logged. For example, index 2
                // logs H5 from headphoneEqs.
                if (value == -1)
                    return;

                if (value != selectedHeadphoneEqConfig)
                {
                    selectedHeadphoneEqConfig = value;
                    SelectedHeadphoneEqConfigChanged();
                    GoogleAnalyticsTracker.Instance.SendEvent("Headphones", "Preset Selection", headphoneEqs[selectedHeadphoneEqConfig], 0);
                }
            }
        }

        public string SelectedHeadphoneLoad
        {
            get { return selectedHeadphoneLoad; }
            set
            {
                // Compares string values, so reselecting the same text sends nothing to the
                // device.
                if (value != selectedHeadphoneLoad)
                {
                    selectedHeadphoneLoad = value;
                    SelectedHeadphoneLoadChanged();
                }
            }
        }

        public bool RetainHeadphoneLoad
        {
            get { return retainHeadphoneLoad; }
            set
            {
                if (value != retainHeadphoneLoad)
                {
                    retainHeadphoneLoad = value;
                    RetainHeadphoneLoadChanged();
                }
            }
        }

        public string SelectedHeadphoneOutput
        {
            get { return selectedHeadphoneOutput; }
            set
            {
                if (value != selectedHeadphoneOutput)
                {
                    selectedHeadphoneOutput = value;
                    SelectedHeadphoneOutputChanged();
                }
            }
        }

        private void SelectedHeadphoneEqConfigChanged()
        {
            aggregatedSpeakerEqFeature.SetSpeakerEqPreset(selectedHeadphoneEqConfig);
        }

        /// <summary>
        /// Null and the current item are ignored. Any other pick saves the type to user settings,
        /// applies the crossover and logs the type id.
        /// </summary>
        public SpeakerConfigItemViewModel SelectedSpeakerType
        {
            get { return selectedSpeakerType; }
            set
            {
                if (value != null && value != selectedSpeakerType)
                {
                    var old = selectedSpeakerType;
                    // Assigned before BuiltInModeChanged because that method reads
                    // selectedSpeakerType to pick the new mode.
                    selectedSpeakerType = value;
                    // Switching into or out of Builtin changes the device's speaker mode. Moving
                    // between the other types only changes the crossover.
                    if (old.ConfigId == SpeakerTypeBuiltin || value.ConfigId == SpeakerTypeBuiltin)
                        BuiltInModeChanged();

                    UserManager.Instance.UserSettingsIO.UpdateSelectedSpeakerType(device.DeviceName, selectedSpeakerType.ConfigId);
                    SelectedSpeakerTypeChanged();
                    GoogleAnalyticsTracker.Instance.SendEvent("BassMgt", "Preset Selection", selectedSpeakerType.ConfigId, 0);
                }
            }
        }

        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            // Invoke blocks until the work has run on the captured thread at DataBind priority.
            // The feature-dependent flags are re-raised after the full rebuild.
            mainThreadDispatcher.Invoke(() =>
            {
                initialize();
                RaisePropertyChanged(() => IsHeadphoneEqSupported);
                RaisePropertyChanged(() => IsHeadphoneLoadAvailable);
                RaisePropertyChanged(() => IsHeadphoneOutputAvailable);
                RaisePropertyChanged(() => IsHeadphoneVirtualizationAvailable);
            },
                DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Keeps the device's current channel mask and changes only the mode: BuiltIn for the
        /// Builtin type, otherwise Headphone or Speaker according to isHeadphoneMode. For example,
        /// leaving Builtin with isHeadphoneMode false and mask 0x3F sends Speaker with mask 0x3F.
        /// </summary>
        private void BuiltInModeChanged()
        {
            var current = aggregatedSpeakerConfigFeature.GetSpeakerConfig();
            SpeakerConfig newConfig = new SpeakerConfig
                ((selectedSpeakerType.ConfigId == SpeakerTypeBuiltin) ? SpeakerMode.BuiltIn :
                    (isHeadphoneMode) ? SpeakerMode.Headphone : SpeakerMode.Speaker,
                current.SpeakerChannelMask);
            aggregatedSpeakerConfigFeature.SetSpeakerConfig(newConfig);
        }

        private void SelectedSpeakerTypeChanged()
        {
            // Builtin gets no crossover update. The custom-panel visibility is refreshed for every
            // type.
            if (selectedSpeakerType.ConfigId != SpeakerTypeBuiltin)
                UpdateBassXOverFreq();
            
            RaisePropertyChanged(() => IsUsingCustomSpeakerType);
        }

        /// <summary>
        /// Custom uses the user's value. Every other type uses the fixed table in
        /// GetPredefinedXOverFreq, based on the device's current config.
        /// </summary>
        private float GetBassXOverFreq()
        {
            if (SelectedSpeakerType.ConfigId == SpeakerTypeCustom)
            {
                return customCrossOverFrequency;
            }
            SpeakerConfig config = aggregatedSpeakerConfigFeature.GetSpeakerConfig();
            return GetPredefinedXOverFreq(config);
        }

        /// <summary>
        /// Called by both the enabled and the custom frequency setters. It sends the enabled flag
        /// first and then the frequency for the current speaker type.
        /// </summary>
        private void UpdateBassXOverFreq()
        {
            if (aggregatedBassFeature == null)
                return;
            aggregatedBassFeature.SetEnabled(isBassEnabled);
            aggregatedBassFeature.SetValue(GetBassXOverFreq(),
                "XBassCrossOverFrequencyEffectParameterId");
        }

        public Visibility SpkTestButtonVisibility { get; private set; }
        public GalaSoft.MvvmLight.Command.RelayCommand SpkTestButtonCommand
        {
            get { return spkTestButtonCommand; }
        }

        /// <summary>
        /// Runs only after initialize has found the speaker config feature, so at that point the
        /// button becomes visible.
        /// </summary>
        private void InitializeSpkTestFeature()
        {
            if (spkTestButtonCommand == null)
            {
                spkTestButtonCommand = new GalaSoft.MvvmLight.Command.RelayCommand(SpkTestButtonClicked);
            }

            SpkTestButtonVisibility = aggregatedSpeakerConfigFeature == null ? Visibility.Hidden : Visibility.Visible;
            RaisePropertyChanged(() => SpkTestButtonVisibility);
        }

        /// <summary>
        /// Opens the channel test as a modal dialog owned by the main window and hidden from the
        /// taskbar. ShowDialog blocks until it closes, and failures are only logged at debug level.
        /// </summary>
        private void SpkTestButtonClicked()
        {
            try
            {
                GeneralPopupDialog spkTest =
                    new GeneralPopupDialog(device, GeneralPopupDialog.GeneralPopupDialogType.GeneralPopupDialogType_SpeakerChannelTest);
                spkTest.Owner = Application.Current.MainWindow;
                spkTest.ShowInTaskbar = false;
                spkTest.ShowDialog();
            }
            catch (Exception e)
            {
                Logger.Debug(e.ToString());
            }
        }

        public bool IsHeadphoneMode
        {
            get { return isHeadphoneMode; }
            // The flag itself is read only by BuiltInModeChanged. The setter re-applies the
            // selected supported config rather than building a new one.
            set
            {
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
                // Visible only for the Custom type, which is the only type whose crossover the
                // user sets directly.
                if (selectedSpeakerType.ConfigId == SpeakerTypeCustom)
                {
                    return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }

        public float CustomCrossOverFrequency
        {
            get { return customCrossOverFrequency; }
            set
            {
                // Stored even when another type is active. UpdateBassXOverFreq sends it only for
                // Custom, so the value is kept for a later switch back to Custom.
                customCrossOverFrequency = value;
                UpdateBassXOverFreq();
                RaisePropertyChanged(() => CustomCrossOverFrequency);
            }
        }

        public float CrossOverFrequencyMin
        {
            get { return crossOverFrequencyMin; }
        }

        public float CrossOverFrequencyMax
        {
            get { return crossOverFrequencyMax; }
        }

        public bool IsBassEnabled
        {
            get { return isBassEnabled; }
            set
            {
                // The new flag is sent together with the crossover value for the current type.
                isBassEnabled = value;

                Logger.Debug("IsBassEnabled property set!! going to UpdateBassXOverFreq");
                UpdateBassXOverFreq();
            }
        }
        #endregion

        #region private functions and definitions

        /// <summary>
        /// Builds one item from three resources: a color, an image and a display name. Speaker
        /// config and EQ items keep the default empty ConfigId; only speaker types pass an id.
        /// </summary>
        private void EnrichViewModels(ObservableCollection<SpeakerConfigItemViewModel> viewModelList,
            string colorResourceName, string imageResourceName, string displayNameResourceName, string viewModelId = "")
        {
            // Unboxing fails when the resource is missing. In InitializeSetupSpeakerConfig, that
            // lands in the catch and the config is left out.
            Color color = (Color) Application.Current.TryFindResource(colorResourceName);
            ImageSource imageSource =
                (DrawingImage) new FindResource().Convert(imageResourceName, null, null, null);
            string displayName = Utility.GetResourceString(displayNameResourceName);

            SpeakerConfigItemViewModel speakerConfigItemViewModel = new SpeakerConfigItemViewModel(color, imageSource,
                displayName);
            speakerConfigItemViewModel.ConfigId = viewModelId;
            viewModelList.Add(speakerConfigItemViewModel);
        }

        /// <summary>
        /// Adds a trailing backslash if absent. For example, a path ending in SpeakerEqConfigs
        /// becomes SpeakerEqConfigs with a backslash, ready for a file name to be appended.
        /// </summary>
        private string GetFolerFullPath(string headphoneEqConfigsFolder)
        {
            string folderFullPath = Path.GetFullPath(headphoneEqConfigsFolder);
            if (!folderFullPath.EndsWith("\\"))
            {
                folderFullPath += "\\";
            }
            return folderFullPath;
        }

        /// <summary>
        /// Matches file names against the ordered list case-insensitively and returns the list's
        /// own spelling. For example, files h5.cfg, Stereo.cfg and extra.cfg give Stereo, H5. A
        /// missing folder is logged and yields an empty list.
        /// </summary>
        private List<string> DiscoverHeadphoneEqs(string headphoneEqConfigsFolder, string[] orderedHeadphoneEqs)
        {
            List<string> sortedDiscoveredHeadphoneEQs = new List<string>();

            try
            {
                var discoveredEQs = Directory.GetFiles(headphoneEqConfigsFolder).Where(path => path.ToLower().EndsWith(".cfg"))
                    .Select(path => Path.GetFullPath(path))
                    .ToList().Select(f => Path.GetFileName(f).Replace(".cfg", "")).ToList();
                for (int i = 0; i < orderedHeadphoneEqs.Length; i++)
                {
                    if (discoveredEQs.Exists(c => c.Equals(orderedHeadphoneEqs[i], StringComparison.CurrentCultureIgnoreCase)))
                    {
                        sortedDiscoveredHeadphoneEQs.Add(orderedHeadphoneEqs[i]);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Warn(string.Format("Exception occurred when loading headphone eq files, exception is {0}", e));
            }

            return sortedDiscoveredHeadphoneEQs;
        }

        /// <summary>
        /// Table of fixed crossovers. With a subwoofer: Desktop 120, any other type 80. Without
        /// one: Tower 50, Bookshelf 80, Desktop 150, anything else 80. A null config gives 80.
        /// </summary>
        private float GetPredefinedXOverFreq(SpeakerConfig speakerConfig)
        {
            float defaultCrossOverFreq = 80;
            if (speakerConfig == null)
            {
                return defaultCrossOverFreq;
            }

            if (SpeakerConfig.HasSubwoofer(speakerConfig))
            {
                defaultCrossOverFreq = SelectedSpeakerType.ConfigId == SpeakerTypeDesktop ? 120 : 80;
            }
            else
            {
                if (SelectedSpeakerType.ConfigId == SpeakerTypeTower) defaultCrossOverFreq = 50;
                else if (SelectedSpeakerType.ConfigId == SpeakerTypeBookshelf) defaultCrossOverFreq = 80;
                else if (SelectedSpeakerType.ConfigId == SpeakerTypeDesktop) defaultCrossOverFreq = 150;
            }

            return defaultCrossOverFreq;
        }

        #region below are constants in UI layer which is specific to product.
        /// <summary>
        /// Defaults used until RefreshBassFeature reads the real range and value from the bass
        /// feature.
        /// </summary>
        private float customCrossOverFrequency = 80;
        private float crossOverFrequencyMin = 10;
        private float crossOverFrequencyMax = 1000;

        

        /// <summary>
        /// Order sets the display and discovery order. Each name is also the .cfg file name, the
        /// resource suffix and the analytics label.
        /// </summary>
        private readonly string[] headphoneEqs = { "Stereo", "H3", "H5", "H7", "P5" };
        /// <summary>
        /// Display order of the speaker type items. Builtin is dropped when the device lacks
        /// built-in mode.
        /// </summary>
        private readonly string[] speakerTypes = { SpeakerTypeBuiltin, SpeakerTypeDesktop, SpeakerTypeBookshelf, SpeakerTypeTower, SpeakerTypeCustom };
        private List<SpeakerConfig> supportedSpeakerConfigs = new List<SpeakerConfig>();
        /// <summary>
        /// Maps each config to a resource suffix. A device config missing from this table is not
        /// offered. Two masks share 51 and two direct modes share DirectStereo, so those pairs show
        /// the same name and image.
        /// </summary>
        private readonly Dictionary<SpeakerConfig, string> speakerConfigToResourceDict = new Dictionary<SpeakerConfig, string>
        {
            { new SpeakerConfig(SpeakerMode.Headphone, 0), "Headphone" },
            { new SpeakerConfig(SpeakerMode.DirectHeadphone, 0), "DirectHeadphone" },
            { new SpeakerConfig(SpeakerMode.Speaker, 0x3), "Stereo" },
            { new SpeakerConfig(SpeakerMode.Speaker, 0x33), "40" },
            { new SpeakerConfig(SpeakerMode.Speaker, 0x3F), "51" },
            { new SpeakerConfig(SpeakerMode.Speaker, 0x60F), "51" },
            { new SpeakerConfig(SpeakerMode.Speaker, 0x63F), "71" },
            { new SpeakerConfig(SpeakerMode.DirectSpeaker, 0x3), "DirectStereo" },
            { new SpeakerConfig(SpeakerMode.DirectSpeakerGen2, 0x3), "DirectStereo" }
        };

        /// <summary>
        /// Same keys as the resource table, so every config kept in supportedSpeakerConfigs has an
        /// analytics name.
        /// </summary>
        private readonly Dictionary<SpeakerConfig, string> speakerConfigToNameDict = new Dictionary<SpeakerConfig, string>
        {
            {new SpeakerConfig(SpeakerMode.Headphone, 0), "Headphone"},
            {new SpeakerConfig(SpeakerMode.DirectHeadphone, 0), "DirectHeadphone"},
            {new SpeakerConfig(SpeakerMode.Speaker, 0x3), "Stereo"},
            {new SpeakerConfig(SpeakerMode.Speaker, 0x33), "4"},
            {new SpeakerConfig(SpeakerMode.Speaker, 0x3F), "5.1"},
            {new SpeakerConfig(SpeakerMode.Speaker, 0x60F), "5.1"},
            {new SpeakerConfig(SpeakerMode.Speaker, 0x63F), "7.1"},
            {new SpeakerConfig(SpeakerMode.DirectSpeaker, 0x3), "DirectStereo"},
            {new SpeakerConfig(SpeakerMode.DirectSpeakerGen2, 0x3), "DirectStereo"}
        };

        /// <summary>
        /// Consulted by GetChannelMasks to keep only masks that have a resource entry.
        /// </summary>
        private readonly Dictionary<UInt32, string> channelMaskToResourceDict = new Dictionary<UInt32, string>
        {
            { 0x3, "Stereo" },
            { 0x33, "40" },
            { 0x3F, "51" },
            { 0x60F, "51" },
            { 0x63F, "71" }
        };
        private readonly Dictionary<UInt32, string> channelMaskToNameDict = new Dictionary<UInt32, string>
        {
            { 0x3, "Stereo" },
            { 0x33, "4" },
            { 0x3F, "5.1" },
            { 0x60F, "5.1" },
            { 0x63F, "7.1" }
        };

        // Headphone load mapping to string resources
        private readonly Dictionary<HeadphoneLoad, string> headphoneLoadToResDict = new Dictionary<HeadphoneLoad, string>
        {
            {HeadphoneLoad.O16, "o16"},
            {HeadphoneLoad.O32, "o32"},
            {HeadphoneLoad.O150, "o150"},
            {HeadphoneLoad.O330, "o330"},
            {HeadphoneLoad.O600, "o600"},
        };

        // Headphone output mapping to string resources
        private readonly Dictionary<HeadphoneOutput, string> headphoneOutputToResDict = new Dictionary<HeadphoneOutput, string>
        {
            {HeadphoneOutput.Default, "HPODef"},
            {HeadphoneOutput.Lineout, "HPOLineout"}
        };

        /// <summary>
        /// These ids serve as ConfigId, as the value stored in user settings, as the resource
        /// suffix and as the analytics label.
        /// </summary>
        const string SpeakerTypeBuiltin = "Builtin";
        const string SpeakerTypeDesktop = "Desktop";
        const string SpeakerTypeBookshelf = "Bookshelf";
        const string SpeakerTypeTower = "Tower";
        const string SpeakerTypeCustom = "Custom";
        #endregion

        /// <summary>
        /// Each prefix is concatenated with an id or name to form a resource key, for example
        /// SpeakerConfigBgColor plus Stereo.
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
        
        private const string HeadphoneLoadNamePrefix = "resHeadphoneLoad";
        private const string HeadphoneOutputNamePrefix = "resHeadphoneOutput";

        /// <summary>
        /// Names of the discovered presets in headphoneEqs order. The list below holds their full
        /// paths at the same positions.
        /// </summary>
        private List<string> sortedDiscoveredSupportedHeadphoneEq = new List<string>();
        private List<string> sortedSupportedHeadphoneEqConfigPathList = new List<string>();

        #endregion
    }
}
