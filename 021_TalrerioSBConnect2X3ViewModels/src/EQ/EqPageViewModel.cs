/*
 * Runs an equalizer page for a device with one or more hardware EQ slots, keeping the slot view
 * models, the selected preset and the band data stored on the device in step. The constructor and
 * OnSelectedEndpointsChanged fetch the aggregated features (device EQ, SXFi, headphone output,
 * output target) and subscribe to their events; InitEQSlots then reads each slot's speaker and
 * headphone band data from the device and maps it to a saved preset, saving a new one when nothing
 * matches. A slot checked in the UI flows through OnEQSlotCheckedChanged to SetSelectedSlot, which
 * writes the slot index to the device, while device notifications come back through OnValueChanged
 * and UpdateSelectedSlot. Output changes recompute speakerConfigType and rerun MatchPreset when it
 * differs from lastConfigType. Per-slot preset choices persist in user product settings, keyed by
 * slot and by speaker or headphone type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ZalnoBex.UI.Framework;
using ZalnoBex.UI.Framework.CMDViewModels;
using ZalnoBex.UI.Framework.CMDViewModels.Equalizer;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.ViewModels.Equalizer;
using ZalnoBex.UI.Framework.ViewModels.FeatureGroup;
using FeatureGroup = ZalnoBex.UI.Framework.ViewModels.FeatureGroup;
using ZalnoBex.UI.Framework.Utils;
using CoreAudio = Talrerio.Platform.CoreAudio;
using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Devices.Models;
using Device = Talrerio.Platform.Devices.Models.Device;
using Talrerio.Platform.Devices.Models.CDCDevices.CDCRawLibrary;
using Talrerio.Platform.Profiles;
using Talrerio.Platform.Profiles.Audio;
using Talrerio.Platform.Profiles.Eq;
using Talrerio.Platform.Profiles.Lighting;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.Events;
using Talrerio.Platform.Analytics;
using ZalnoBex.UI.Framework.Utils.Lighting;

namespace Talrerio.SBConnect2.X3.ViewModels.EQ
{
    public class EqPageViewModel : BaseEqPageViewModel
    {
        #region Data members
        /// <summary>
        /// Built on first read of EqSlotViewModels; InitEQSlots clears and refills this one
        /// instance, so its order (SXFi slot first) is the order the view shows.
        /// </summary>
        private readonly Lazy<ObservableCollection<EQSlotViewModel>> lazyEQSlotViewModels = new Lazy<ObservableCollection<EQSlotViewModel>>();
        private FeatureGroup.Feature eqMasterFeature;
        private bool isSXFiOn;
        /// <summary>
        /// Hardware EQ slot feature. If it is null after InitDeviceEqFeature, the constructor skips
        /// every other initialization and OnSelectedEndpointsChanged reports the page as
        /// unavailable.
        /// </summary>
        private AggregatedFeature deviceEQFeature;
        private IAggregatedFeatureAsync SXFiFeature;
        private const string SpeakerType = "Speaker";
        private const string HeadphoneType = "Headphone";
        /// <summary>
        /// Number of hardware EQ slots read from the device. With more than one slot, the last
        /// position is the SXFi slot (see IsSXFiMode); with one slot, IsEQSlotVisible hides the
        /// slot picker.
        /// </summary>
        private int supportedDeviceEQCount;
        private AggregatedHeadphoneOutputFeature aggregatedHeadphoneOutputFeature;
        private bool isHPLineOut;
        private AggregatedFeature outputTargetFeature;
        private bool isOutputHP;
        /// <summary>
        /// -1 means no slot index has been received yet; UpdateSelectedSlot then reads the index
        /// from the device when the page is enabled.
        /// </summary>
        private int LastSelectedIndex = -1;

        /// <summary>
        /// Gets the available EQ settings.
        /// </summary>
        public ObservableCollection<EQSlotViewModel> EqSlotViewModels
        {
            get { return lazyEQSlotViewModels.Value; }
        }

        public override string EQDisabledInfo
        {
            get
            {
                // Inserts the localized EQ name into the generic feature-disabled template.
                return string.Format(
                    Utility.GetLocalizedValue<string>("resFeatureDisabledInfo"),
                    Utility.GetLocalizedValue<string>("resEQ")
                    );
            }
        }

        /// <summary>
        /// Gets or sets the selected preset.
        /// </summary>
        /// <value>
        /// The selected preset.
        /// </value>
        public override IdNamePair SelectedPreset
        {
            get
            {
                return selectedPreset;
            }
            set
            {
                // Only a non-null value that differs from the current preset has any effect;
                // assigning null leaves the selection untouched.
                if (selectedPreset != value)
                {
                    if (null == value) { return; }

                    // Read before selectedPreset changes. When IsNotBySyncDevice is true,
                    // SetActiveProfileId receives false as its second argument; otherwise it
                    // receives true.
                    var isSyncSPHP = IsNotBySyncDevice;
                    selectedPreset = value;
                    Logger.Info(string.Format("eqProfileManager {0} setPreset {1}", eqProfileManager, selectedPreset.Id));
                    if (isSyncSPHP)
                    {
                        eqProfileManager?.SetActiveProfileId(selectedPreset.Id, false);
                    }
                    else
                    {
                        eqProfileManager?.SetActiveProfileId(selectedPreset.Id, true);
                    }

                    // Both IsSyncSPHP and the captured IsNotBySyncDevice must be true before the
                    // same preset is written into the other output type's data on the checked
                    // device slot.
                    if (IsSyncSPHP & isSyncSPHP)
                    {
                        SetNonActivePresetValue(selectedPreset.Id);
                    }

                    // Factory presets are reported under their English name; every other preset
                    // type is reported as "Personal", so user preset names are not sent.
                    GoogleAnalyticsTracker.Instance.SendEvent("EQ", "Preset Selection", selectedPreset.Type == ProfileType.Factory ? Utility.GetEnglishString(selectedPreset.Id) : "Personal", 0);
                    RaisePropertyChanged(() => ControlViewModel);
                    RaisePropertyChanged(() => DefaultEQPresetInfo);
                    RaisePropertyChanged(() => SelectedPreset);

                    // Runs last so the speaker/headphone selections in the base class follow the
                    // preset that was just applied.
                    UpdateHpSpSelectedPreset();
                }
            }
        }

        public override FeatureGroup.Feature EqMasterFeature
        {
            get { return eqMasterFeature; }
            set
            {
                // The old feature's handler is detached first so a replaced feature can no longer
                // call UpdateFeatureAvailability on this page.
                if (eqMasterFeature != null)
                {
                    eqMasterFeature.UpdateFeatureAvailabilityHandler -= UpdateFeatureAvailability;
                }

                eqMasterFeature = value;

                if (eqMasterFeature != null)
                {
                    eqMasterFeature.UpdateFeatureAvailabilityHandler += UpdateFeatureAvailability;
                    // The change notification is raised only when the new value is non-null;
                    // clearing the feature raises nothing.
                    RaisePropertyChanged(() => EqMasterFeature);
                }
            }
        }

        public override string DefaultEQPresetInfo
        {
            get
            {
                // Explanatory text exists only for device-type presets with the ids Movie, Music
                // or FootstepEnhancer; any other device preset, and every non-device preset,
                // yields an empty string.
                if (selectedPreset.Type == ProfileType.Device)
                {
                    var info = string.Empty;
                    switch (selectedPreset.Id)
                    {
                        case "Movie":
                            info = Utility.GetLocalizedValue<string>("resMovieInfo");
                            break;
                        case "Music":
                            info = Utility.GetLocalizedValue<string>("resMusicInfo");
                            break;
                        case "FootstepEnhancer":
                            info = Utility.GetLocalizedValue<string>("resFootstepEnhancerInfo");
                            break;
                        default:
                            break;
                    }
                    return info;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public override bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                // Reapplies the slot checks before the notifications go out. When disabling,
                // UpdateSelectedSlot passes LastSelectedIndex to SyncDeviceEQ, which picks that
                // slot's preset without reading the device.
                if (isEnabled != value)
                {
                    isEnabled = value;
                    UpdateSelectedSlot(LastSelectedIndex);
                    RaisePropertyChanged(() => IsEnabled);
                    RaisePropertyChanged(() => IsEqPageEditable);
                }
            }
        }

        public bool IsEqPageEditable
        {
            // Raised together with IsEnabled and with UpdateFeatureAvailability, because it
            // depends on both flags.
            get { return IsEnabled && IsEqAvailable; }
        }

        public bool IsEQSlotVisible
        {
            // A single-slot device has no choice of slot, so the slot list is shown only from two
            // slots upward.
            get { return supportedDeviceEQCount > 1; }
        }

        protected override bool NeedResetEqBandMaxValue
        {
            // Always true for this page, so the base class resets the band maximum value.
            get { return true; }
        }

        public override bool IsSXFiOn
        {
            get { return isSXFiOn; }
            set
            {
                if (isSXFiOn != value)
                {
                    isSXFiOn = value;
                    RaisePropertyChanged(() => IsSXFiOn);
                }
            }
        }

        public override bool IsX3HPLineOut
        {
            get { return isHPLineOut; }
            set
            {
                // Only the backing field and its notification change here;
                // OnHeadphoneOutputFeatureChange performs the config-type switching.
                if (value != isHPLineOut)
                {
                    isHPLineOut = value;
                    RaisePropertyChanged(() => IsX3HPLineOut);
                }
            }
        }

        /// <summary>
        /// Keyed by device.DeviceName, with each list indexed by slot position, so slot i's default
        /// preset is list[i]; for example, X3 position 2 gives "FootstepEnhancer". InitEQSlots
        /// reads list[index] for every slot, so a product needs at least supportedDeviceEQCount
        /// entries, and an absent DeviceName makes the dictionary lookup throw
        /// KeyNotFoundException.
        /// </summary>
        protected readonly Dictionary<string, List<string>> ProductDefautlEQPresetsId = new Dictionary<string, List<string>>
        {
            {"X3", new List<string> { "Music", "Movie", "FootstepEnhancer","Flat"}},
            {"G3", new List<string> { "FootstepEnhancer"}},
            {"G4", new List<string> { "FootstepEnhancer","Flat"}},
        };
        #endregion
        /// <summary>
        /// Initializes a new instance of the <see cref="EqPageViewModel"/> class.
        /// </summary>
        /// <param name="device">The device.</param>
        public EqPageViewModel(Device device) :
            base(device)
        {
            // Runs first because supportedDeviceEQCount, which InitEQSlots and IsSXFiMode depend
            // on, is read here. The other features and the reset-event subscription are set up
            // only when the device has an EQ slot feature.
            InitDeviceEqFeature();
            if (deviceEQFeature != null)
            {
                InitSXFiFeature();
                // Must follow InitSXFiFeature and precede the output features; speakerConfigType
                // at this point decides which side each slot's preset is matched on.
                InitEQSlots();
                InitHeadphoneVirtualization();
                InitOutputTargetFeature();

                SimpleEventDispatcher.Handler += OnSimpleEvent;
            }
        }

        private void InitDeviceEqFeature()
        {
            // The handler on any earlier feature is removed so that re-running this method from
            // OnSelectedEndpointsChanged never leaves two subscriptions.
            if (deviceEQFeature != null)
            {
                deviceEQFeature.EffectParameterValueChangedHanlder -= OnValueChanged;
            }

            deviceEQFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "DeviceEQFeatureId");
            if (deviceEQFeature != null)
            {
                deviceEQFeature.EffectParameterValueChangedHanlder += OnValueChanged;
                // The device reports the slot count as uint; it is cast to int for loop bounds and
                // index comparisons.
                supportedDeviceEQCount = (int)deviceEQFeature.GetValue<uint>("DeviceEQCountParameterId");
            }
        }
        private void InitSXFiFeature()
        {
            // Any exception is logged and swallowed. The old handler has already been detached by
            // then, and SXFiFeature keeps its previous reference.
            try
            {
                if (SXFiFeature != null)
                {
                    SXFiFeature.FeatureToggledHandler -= OnSXFiChanged;
                }

                SXFiFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeatureAsync(device, "SuperXFiFeatureId");
                if (SXFiFeature != null)
                {
                    SXFiFeature.FeatureToggledHandler += OnSXFiChanged;
                }
            }
            catch (Exception e)
            {
                Logger.Error(@"Error starting sxfi device.", e);
            }
        }
        private void InitEQSlots()
        {
            // -1 when there is no device EQ feature, so no slot starts checked in that case.
            var checkedIndex = GetSelectedSlotIndexFromDevice();
            var eqSlots = new List<EQSlotViewModel>();
            var defaultPresetId = ProductDefautlEQPresetsId[device.DeviceName];
            for (int index = 0; index < supportedDeviceEQCount; index++)
            {
                // Resolves the preset that the slot's current device band data corresponds to; for
                // the checked slot it also sets the speaker and headphone selections.
                var selectedPreset = SyncSlotSelectedPreset(index, index == checkedIndex);
                var vm = new EQSlotViewModel();
                var isEnabled = GetSlotIsEnabled(checkedIndex, index);

                // On a multi-slot device the last position is tagged EQMode.SXFiEQ instead of its
                // position number, and every other slot's mode is its position. With four slots,
                // positions 0 to 2 keep their index and position 3 becomes the SXFi slot.
                var i = IsSXFiMode(index) ? (int)EQMode.SXFiEQ : index;
                // The default preset comes from the product table by position, not by mode, so the
                // SXFi slot gets the last entry of the list.
                vm.Init(index == checkedIndex, selectedPreset, i, defaultPresetId[index], isEnabled);
                vm.UpdateEQSlotCheckedChangedHandler += OnEQSlotCheckedChanged;
                vm.UpdateEQSlotSelectedPresetChangedHandler += OnEQSlotSelectedPresetChanged;
                eqSlots.Add(vm);
            }

            // The SXFi slot is moved to the front so it appears first in the view, whatever its
            // position on the device.
            var _sfxiSlot = eqSlots.FirstOrDefault(v => v.Mode == EQMode.SXFiEQ);
            if (_sfxiSlot != null)
            {
                eqSlots.Remove(_sfxiSlot);
                eqSlots.Insert(0, _sfxiSlot);
            }
            // EqSlotViewModels has no setter, so the same collection is cleared and refilled
            // instead of replaced.
            EqSlotViewModels.Clear();
            foreach (var slot in eqSlots)
            {
                EqSlotViewModels.Add(slot);
            }

            // Sets SelectedPreset from whichever slot ended up checked.
            SyncSelectedPreset();
            InitHPSPSelectedPreset();
        }
        private void InitHeadphoneVirtualization()
        {
            if (aggregatedHeadphoneOutputFeature != null)
            {
                aggregatedHeadphoneOutputFeature.FeatureToggledHandler -= OnHeadphoneOutputFeatureChange;
            }

            aggregatedHeadphoneOutputFeature = DeviceEndpointSelectionService.Instance.GetAggregatedHeadphoneOutputFeature(device);

            if (aggregatedHeadphoneOutputFeature != null)
            {
                aggregatedHeadphoneOutputFeature.FeatureToggledHandler += OnHeadphoneOutputFeatureChange;
                // Seeds the line-out flag from the feature's current state; later changes arrive
                // through OnHeadphoneOutputFeatureChange.
                isHPLineOut = aggregatedHeadphoneOutputFeature.IsEnabled();
                RaisePropertyChanged(() => IsX3HPLineOut);
            }
        }
        private void InitOutputTargetFeature()
        {
            if (outputTargetFeature != null)
            {
                outputTargetFeature.EffectParameterValueChangedHanlder -= OnOutputTargetChanged;
            }

            outputTargetFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "MultiplexOutputFeatureId");

            if (outputTargetFeature != null)
            {
                outputTargetFeature.EffectParameterValueChangedHanlder += OnOutputTargetChanged;
                uint multiplexOutput = outputTargetFeature.GetValue<uint>("MultiplexOutputParameterId");
                // The multiplex output parameter is a uint; only the Headphone value counts as
                // headphone output, and every other value is treated as speaker output.
                isOutputHP = multiplexOutput == (uint)SoundCoreMultiplexOutput.Headphone;
                // IsHeadphone is raised only when the device state differs from the current flag.
                if (isHeadphone != isOutputHP)
                {
                    isHeadphone = isOutputHP;
                    RaisePropertyChanged(() => IsHeadphone);
                }
            }
        }
        private int GetSelectedSlotIndexFromDevice()
        {
            int index = -1;
            if (deviceEQFeature != null)
            {
                // The device stores the active slot as uint, and it is returned here as an int.
                index = (int)deviceEQFeature.GetValue<uint>("DeviceEQParameterId");
            }
            return index;
        }
        private bool GetSlotIsEnabled(int checkedIndex, int index)
        {
            // While the SXFi slot is active, only that slot is enabled; otherwise every slot
            // except the SXFi one is enabled. With four slots: checked 3 (SXFi) enables only slot
            // 3, and checked 1 enables slots 0, 1 and 2 and disables slot 3.
            return IsSXFiMode(checkedIndex) ? index == checkedIndex : !IsSXFiMode(index);
        }
        private void OnValueChanged(object param)
        {
            var propertyChangedEvent = (IPropertyChangedEvent)param;
            // Slot-count changes are ignored; the count is read only during initialization.
            if (propertyChangedEvent?.GetEffectParameterId() == "DeviceEQCountParameterId")
            {
                return;
            }

            var value = propertyChangedEvent?.GetValue();
            if (value != null)
            {
                // Any other event whose value is a uint is taken as the newly selected slot index
                // and stored in LastSelectedIndex; values of other types, and null events, change
                // nothing.
                switch (value)
                {
                    case uint index:
                        LastSelectedIndex = (int)index;
                        Logger.Info(string.Format("EQ page OnValueChanged EQ Mode is {0}", LastSelectedIndex));
                        UpdateSelectedSlot(LastSelectedIndex);
                        break;
                }
            }
        }
        private async void OnSXFiChanged(object parameters)
        {
            try
            {
                // The SXFi slot is looked up by mode, not by position, because InitEQSlots moved
                // it to the front.
                var vm = EqSlotViewModels.FirstOrDefault(v => v.Mode == EQMode.SXFiEQ);

                var value = ((IPropertyChangedEvent)parameters)?.GetValue();
                // A bool payload is used directly; any other payload triggers an asynchronous
                // query of the feature's current state.
                switch (value)
                {
                    case bool isEnabled:
                        vm.IsChecked = isEnabled;
                        break;
                    default:
                        vm.IsChecked = await SXFiFeature.IsEnabled();
                        break;
                }
                RaisePropertyChanged(() => PresetIdNamePair);
                // Turning SXFi on enables its slot and makes it the remembered selection; turning
                // it off disables it without changing LastSelectedIndex.
                if (vm.IsChecked)
                {
                    vm.IsEnabled = true;
                    LastSelectedIndex = (int)EQMode.SXFiEQ;
                }
                else
                {
                    vm.IsEnabled = false;
                }
                // Disables every non-SXFi slot while SXFi is on and enables them again when it is
                // off.
                SyncSlotIsEnabled(vm.IsEnabled);
                UpdateSelectedSlot(LastSelectedIndex);
                // Mirrors the SXFi slot's enabled state instead of the raw payload, so IsSXFiOn
                // always agrees with the slot's enabled state.
                isSXFiOn = vm.IsEnabled;
                RaisePropertyChanged(() => IsSXFiOn);
            }
            catch (Exception exception)
            {
                Logger.Info("Failed retrieving enabled state of super xfi feature", exception);
            }
        }

        protected override void OnSpeakerConfigFeatureChange(object paras)
        {
            // While a headphone line-out is active on a device that has an output target feature,
            // the speaker config event is ignored; the line-out and output handlers choose the
            // config type instead.
            if (outputTargetFeature != null && isHPLineOut)
            {
                return;
            }

            speakerConfigType = GetSpeakerConfigType();

            GetOutputMode();

            // The preset is rematched only when the config type actually changed, because
            // MatchPreset can save a new profile when nothing matches.
            if (speakerConfigType != lastConfigType)
            {
                lastConfigType = speakerConfigType;
                MatchPreset();
            }
            // Refreshes the inactive output type's EQ settings after every accepted config event.
            GetNonActiveEqSettings();
        }

        /// <summary>
        /// Called when [EQ slot selected preset changed].
        /// </summary>
        /// <param name="selectedPreset">The selected preset.</param>
        /// <param name="mode">The mode.</param>
        private void OnEQSlotSelectedPresetChanged(IdNamePair selectedPreset, EQMode mode)
        {
            // Persisted under the slot's mode value, so the SXFi slot is stored in its own SXFi
            // entry.
            SaveSlotSelectedPresetIdToUserSetting(selectedPreset.Id, (int)mode);
        }

        /// <summary>
        /// Called when [EQ slot checked changed].
        /// </summary>
        /// <param name="selectedPreset">The selected preset.</param>
        /// <param name="mode">The mode.</param>
        private void OnEQSlotCheckedChanged(IdNamePair selectedPreset, EQMode mode)
        {
            // The slot index is written to the device first, the local check marks are updated
            // next, and only then is the slot's preset made current.
            SetSelectedSlot((int)mode);
            UpdateSelectedSlot((int)mode);
            var vm = EqSlotViewModels.FirstOrDefault(v => v.Mode == mode);
            // If the slot's preset is no longer in presetIdNamePair, Find returns null and the
            // SelectedPreset setter ignores it.
            SelectedPreset = presetIdNamePair.Find(p => p.Id == vm.SelectedPreset.Id);

            RaisePropertyChanged(() => ControlViewModel);
            RaisePropertyChanged(() => DefaultEQPresetInfo);
        }

        private void UpdateFeatureAvailability()
        {
            RaisePropertyChanged(() => IsEqAvailable);
            RaisePropertyChanged(() => IsEqPageEditable);
        }
        protected override void UpdateSelectedPreset(int index)
        {
            // Assigns the backing field directly, so the setter's profile manager call and
            // analytics event are skipped; index is a position in presetIdNamePair.
            selectedPreset = presetIdNamePair[index];
            RaisePropertyChanged(() => SelectedPreset);
            RaisePropertyChanged(() => ControlViewModel);
            RaisePropertyChanged(() => DefaultEQPresetInfo);
            // Pushes the new preset into the checked slot so the slot list matches the page.
            UpdateSlotSelectedPreset();

            UpdateHpSpSelectedPreset();
        }
        private IdNamePair SyncSlotSelectedPreset(int index, bool isChecked)
        {
            // Before the preset list is loaded, nothing can be matched, so the current selection
            // is reused.
            if (presetIdNamePair == null) { return selectedPreset; }

            var spDataFormat = deviceEQFeature.GetValue<DeviceProfileDataFormat>("DeviceEQInfoSpeakerParameterId", index);
            var hpDataFormat = deviceEQFeature.GetValue<DeviceProfileDataFormat>("DeviceEQInfoHeadphoneParameterId", index);

            IdNamePair idNamePair = null;
            // The unsynced mode matches speaker and headphone data separately; the synced mode
            // requires a single preset whose two settings both match.
            if (UserManager.Instance.GetProductSettings(device.DeviceName).GetIsUnSynSPHPEQPreset())
            {
                string spPresetId = MatchPresetUnlock(spDataFormat, SpeakerType, index);
                string hpPresetId = MatchPresetUnlock(hpDataFormat, HeadphoneType, index);
                // When both sides match, the current config type picks which match the slot shows.
                if (!String.IsNullOrEmpty(spPresetId) && !String.IsNullOrEmpty(hpPresetId))
                {
                    idNamePair = speakerConfigType == SpeakerType
                        ? presetIdNamePair.Find(p => p.Id == spPresetId)
                        : presetIdNamePair.Find(p => p.Id == hpPresetId);
                }
                else
                {
                    // If either side failed to match, a new profile is saved from the device data
                    // and used for the side that had no match.
                    var preset = CreateNewPreset(spDataFormat, hpDataFormat);

                    if (speakerConfigType == SpeakerType)
                    {
                        idNamePair = String.IsNullOrEmpty(spPresetId)
                        ? presetIdNamePair.Find(p => p.Id == preset.Id)
                        : presetIdNamePair.Find(p => p.Id == spPresetId);
                    }
                    else if (speakerConfigType == HeadphoneType)
                    {
                        idNamePair = String.IsNullOrEmpty(hpPresetId)
                        ? presetIdNamePair.Find(p => p.Id == preset.Id)
                        : presetIdNamePair.Find(p => p.Id == hpPresetId);
                    }
                }
                // For the checked slot, the speaker and headphone selections come from the
                // per-side ids; a side whose id is empty gets null.
                if (isChecked)
                {
                    SelectedHPPreset = PresetIdNamePair.FirstOrDefault(p => p.Id == hpPresetId);
                    SelectedSPPreset = PresetIdNamePair.FirstOrDefault(p => p.Id == spPresetId);
                }
            }
            else
            {
                string presetId = MatchPresetLock(spDataFormat, hpDataFormat, index);
                if (!String.IsNullOrEmpty(presetId))
                {
                    idNamePair = presetIdNamePair.Find(p => p.Id == presetId);
                }
                else
                {
                    idNamePair = CreateNewPreset(spDataFormat, hpDataFormat);
                }
            }

            return idNamePair;
        }

        private string MatchPresetUnlock(DeviceProfileDataFormat dataFormat, string configType, int index)
        {
            // Reloads presetList every call, so GetDefaultPresetId and later lookups see the
            // current profiles.
            presetList = eqProfileManager.GetProfileList().Cast<EqProfile>().ToList();
            if (presetList.Count < 1) { return string.Empty; }

            var id = string.Empty;
            // If the device holds no band data for this slot, the slot's stored or product default
            // preset id is returned without comparing values.
            if (dataFormat.Parameters == null)
            {
                id = GetDefaultPresetId(index);
                return id;
            }

            // The stored preset for this slot and config type is tried first, so when several
            // presets hold the same values the one already chosen wins.
            switch (index)
            {
                case (int)EQMode.SXFiEQ:
                    id = UserManager.Instance.GetProductSettings(device.DeviceName).GetEQSlot0SelectedPresetId(configType);
                    break;
                case (int)EQMode.EQ1:
                    id = UserManager.Instance.GetProductSettings(device.DeviceName).GetEQSlot1SelectedPresetId(configType);
                    break;
                case (int)EQMode.EQ2:
                    id = UserManager.Instance.GetProductSettings(device.DeviceName).GetEQSlot2SelectedPresetId(configType);
                    break;
                case (int)EQMode.EQ3:
                    id = UserManager.Instance.GetProductSettings(device.DeviceName).GetEQSlot3SelectedPresetId(configType);
                    break;
            }

            var prevPreset = presetList.Find(p => p.Id == id);
            bool isMatched = false;
            if (prevPreset != null)
            {
                var prevDataFormat = prevPreset.Settings.FirstOrDefault(s => s.Type.Equals(configType));
                // Parameters holds two leading entries before the bands (GetEqSettingsFromDevice
                // reads the second as the preamp), so band count is Number - 2; for example,
                // Number 12 means 10 bands. On a count mismatch, the method returns empty without
                // searching the other presets.
                if (prevDataFormat.Bands.Count != dataFormat.Number - 2)
                {
                    isMatched = false;
                    return string.Empty;
                }
                for (int i = 0; i < prevDataFormat.Bands.Count; i++)
                {
                    // Device band i sits at Parameters[i + 2]. Values within 1e-6 count as equal,
                    // and the preamp is not compared.
                    float deviceBand = dataFormat.Parameters[i + 2].Value;
                    float presetBand = prevDataFormat.Bands[i].Value;

                    if (Math.Abs(deviceBand - presetBand) <= 1e-6)
                        isMatched = true;
                    else
                    {
                        isMatched = false;
                        break;
                    }
                }

                if (isMatched)
                {
                    return prevPreset.Id;
                }
            }

            //search for matched presets
            foreach (var m in presetList)
            {
                var s = m.Settings.FirstOrDefault(ss => ss.Type.Equals(configType));
                if (s != null && s.Bands.Count == dataFormat.Number - 2)
                {
                    for (int i = 0; i < s.Bands.Count; i++)
                    {
                        float deviceBand = dataFormat.Parameters[i + 2].Value;
                        float presetBand = s.Bands[i].Value;
                        if (Math.Abs(deviceBand - presetBand) <= 1e-6)
                            isMatched = true;
                        else
                        {
                            isMatched = false;
                            break;
                        }
                    }
                }

                if (isMatched)
                {
                    return m.Id;
                }
            }

            return string.Empty;
        }
        private string MatchPresetLock(DeviceProfileDataFormat spDataFormat, DeviceProfileDataFormat hpDataFormat, int index)
        {
            var dataFormats = new List<DeviceProfileDataFormat>()
            {
                spDataFormat,
                hpDataFormat
            };

            // Reloads presetList every call, as MatchPresetUnlock does.
            presetList = eqProfileManager.GetProfileList().Cast<EqProfile>().ToList();
            if (presetList.Count < 1) { return string.Empty; }

            var id = string.Empty;
            // If either side has no device data, the slot's default id is used instead of
            // comparing.
            if (spDataFormat.Parameters == null || hpDataFormat.Parameters == null)
            {
                id = GetDefaultPresetId(index);
                return id;
            }

            switch (index)
            {
                case (int)EQMode.SXFiEQ:
                    // In the synced mode the stored id is looked up under the current
                    // speakerConfigType.
                    id = UserManager.Instance.GetProductSettings(device.DeviceName).GetEQSlot0SelectedPresetId(speakerConfigType);
                    break;
                case (int)EQMode.EQ1:
                    id = UserManager.Instance.GetProductSettings(device.DeviceName).GetEQSlot1SelectedPresetId(speakerConfigType);
                    break;
                case (int)EQMode.EQ2:
                    id = UserManager.Instance.GetProductSettings(device.DeviceName).GetEQSlot2SelectedPresetId(speakerConfigType);
                    break;
                case (int)EQMode.EQ3:
                    id = UserManager.Instance.GetProductSettings(device.DeviceName).GetEQSlot3SelectedPresetId(speakerConfigType);
                    break;
            }

            var prevPreset = presetList.Find(p => p.Id == id);
            bool isMatched = false;
            if (prevPreset != null)
            {
                for (int i = 0; i < dataFormats.Count; i++)
                {
                    var format = dataFormats[i];
                    // Settings are compared by position: Settings[0] against the speaker data and
                    // Settings[1] against the headphone data, the same layout that CreateNewPreset
                    // writes.
                    if (prevPreset.Settings[i].Bands.Count != format.Number - 2)
                    {
                        isMatched = false;
                        return string.Empty;
                    }
                    for (int j = 0; j < prevPreset.Settings[i].Bands.Count; j++)
                    {
                        float deviceBand = format.Parameters[j + 2].Value;
                        float presetBand = prevPreset.Settings[i].Bands[j].Value;

                        if (Math.Abs(deviceBand - presetBand) <= 1e-6)
                            isMatched = true;
                        else
                        {
                            isMatched = false;
                            break;
                        }
                    }
                    // The preset matches only if both sides match; the first side that fails stops
                    // the comparison.
                    if (!isMatched)
                    {
                        break;
                    }
                }
                if (isMatched)
                {
                    return prevPreset.Id;
                }
            }

            //search for matched presets
            foreach (var preset in presetList)
            {
                for (int i = 0; i < dataFormats.Count; i++)
                {
                    var format = dataFormats[i];
                    if (preset.Settings[i].Bands.Count != format.Number - 2)
                    {
                        isMatched = false;
                        break;
                    }
                    for (int j = 0; j < preset.Settings[i].Bands.Count; j++)
                    {
                        float deviceBand = format.Parameters[j + 2].Value;
                        float presetBand = preset.Settings[i].Bands[j].Value;
                        if (Math.Abs(deviceBand - presetBand) <= 1e-6)
                            isMatched = true;
                        else
                        {
                            isMatched = false;
                            break;
                        }
                    }
                    if (!isMatched)
                    {
                        break;
                    }
                }

                if (isMatched)
                {
                    return preset.Id;
                }
            }

            return string.Empty;
        }
        private void MatchPreset()
        {
            if (deviceEQFeature == null)
            {
                return;
            }
            // The device's active slot index; values outside 0 to 3 leave the current selection
            // unchanged.
            int index = (int)deviceEQFeature.GetValue<uint>(EffectParameterIds.DeviceEQParameterId);
            if (index < 0 || index > 3)
            {
                return;
            }
            IdNamePair idNamePair = null;
            DeviceProfileDataFormat spDataFormat = deviceEQFeature.GetValue<DeviceProfileDataFormat>(EffectParameterIds.DeviceEQInfoSpeakerParameterId, index);
            DeviceProfileDataFormat hpDataFormat = deviceEQFeature.GetValue<DeviceProfileDataFormat>(EffectParameterIds.DeviceEQInfoHeadphoneParameterId, index);

            string id = string.Empty;
            // Synced mode compares both sides; unsynced mode compares only the data of the current
            // config type.
            if (IsSyncSPHP)
            {
                if (spDataFormat.Parameters == null || hpDataFormat.Parameters == null)
                {
                    id = GetDefaultPresetId(index);
                }
                else
                {
                    id = MatchPresetLock(spDataFormat, hpDataFormat, index);
                }
            }
            else
            {
                DeviceProfileDataFormat dataFormat = speakerConfigType == SpeakerType ? spDataFormat : hpDataFormat;
                if (dataFormat.Parameters == null)
                {
                    id = GetDefaultPresetId(index);
                }
                else
                {
                    id = MatchPresetUnlock(dataFormat, speakerConfigType, index);
                }
            }

            if (!string.IsNullOrEmpty(id))
            {
                idNamePair = presetIdNamePair.Find(p => p.Id == id);
            }
            else
            {
                // If no preset matches, the device's current values are saved as a new profile, so
                // the page always shows a preset that reflects the hardware.
                idNamePair = CreateNewPreset(spDataFormat, hpDataFormat);
            }

            // The slot is looked up by mode equal to the device index, and the matched preset is
            // shown there.
            var model = EqSlotViewModels.FirstOrDefault(v => (int)v.Mode == index);
            if (model != null)
            {
                model.SelectedPreset = idNamePair;
            }

            // Only the selection for the active config type is replaced; the other side keeps its
            // previous preset.
            SelectedHPPreset = speakerConfigType != SpeakerType ? idNamePair : selectedHPPreset;
            SelectedSPPreset = speakerConfigType != SpeakerType ? selectedSPPreset : idNamePair;
            // Assigned through the setter, so the profile manager is updated and change
            // notifications are raised.
            SelectedPreset = idNamePair;
        }

        private IdNamePair CreateNewPreset(DeviceProfileDataFormat spDataFormat, DeviceProfileDataFormat hpDataFormat)
        {

            var presetName = GetNewPresetName();

            // Starts from an empty profile template whose first setting is assumed to be the
            // speaker setting and whose second is assumed to be the headphone setting (see the
            // assignments to Settings[0] and Settings[1]).
            EqProfile newEProfile = EqProfile.CreateEmptyFile("");
            var spSetting = newEProfile.Settings.FirstOrDefault(s => s.Type.Equals(SpeakerType));
            // GetEqSettingsFromDevice fills the template's setting object in place and returns
            // null when the band counts differ; in that case the template values stay.
            spSetting = GetEqSettingsFromDevice(spSetting, spDataFormat);
            if (spSetting != null)
            {
                newEProfile.Settings[0] = spSetting;
            }

            var hpSetting = newEProfile.Settings.FirstOrDefault(s => s.Type.Equals(HeadphoneType));
            hpSetting = GetEqSettingsFromDevice(hpSetting, hpDataFormat);
            if (hpSetting != null)
            {
                newEProfile.Settings[1] = hpSetting;

            }

            // The profile manager stores the profile under the generated name and returns the
            // saved copy, or null.
            newEProfile = (EqProfile)eqProfileManager.SaveNewProfile(presetName, "", "", newEProfile);

            if (newEProfile != null)
            {
                return new IdNamePair
                {
                    Id = newEProfile.Id,
                    Name = newEProfile.Name,
                    Type = newEProfile.Type
                };
            }
            else
            {
                // If saving returns null, the current selection is returned so callers still
                // receive a preset.
                return selectedPreset;
            }
        }
        private string GetDefaultPresetId(int index)
        {
            string id = string.Empty;
            switch (index)
            {
                case (int)EQMode.EQ1:
                    id = UserManager.Instance.GetProductSettings(device.DeviceName).GetEQSlot1SelectedPresetId(speakerConfigType);
                    break;
                case (int)EQMode.EQ2:
                    id = UserManager.Instance.GetProductSettings(device.DeviceName).GetEQSlot2SelectedPresetId(speakerConfigType);
                    break;
                case (int)EQMode.EQ3:
                    id = UserManager.Instance.GetProductSettings(device.DeviceName).GetEQSlot3SelectedPresetId(speakerConfigType);
                    break;
                case (int)EQMode.SXFiEQ:
                    id = UserManager.Instance.GetProductSettings(device.DeviceName).GetEQSlot0SelectedPresetId(speakerConfigType);
                    break;
            }
            // Falls back to the product default when nothing is stored or the stored id is no
            // longer in presetList. For example, an X3 at index 1 with no stored id gets "Movie",
            // which is passed on to be saved. presetList must already be loaded; MatchPresetUnlock
            // and MatchPresetLock reload it before calling here.
            if (string.IsNullOrEmpty(id) || presetList.Find(p => p.Id == id) == null)
            {
                id = ProductDefautlEQPresetsId[device.DeviceName][index];
                SaveSlotSelectedPresetIdToUserSetting(id, index);
            }
            return id;
        }
        private void SaveSlotSelectedPresetIdToUserSetting(string id, int index)
        {
            switch (index)
            {
                case (int)EQMode.EQ1:
                    // In synced mode the same id is stored for both speaker and headphone, so
                    // switching output later keeps the same preset.
                    if (IsSyncSPHP)
                    {
                        UserManager.Instance.GetProductSettings(device.DeviceName).SetEQSlot1SelectedPresetId(SpeakerType, id);
                        UserManager.Instance.GetProductSettings(device.DeviceName).SetEQSlot1SelectedPresetId(HeadphoneType, id);
                    }
                    else
                    {
                        UserManager.Instance.GetProductSettings(device.DeviceName).SetEQSlot1SelectedPresetId(speakerConfigType, id);
                    }
                    break;
                case (int)EQMode.EQ2:
                    if (IsSyncSPHP)
                    {
                        UserManager.Instance.GetProductSettings(device.DeviceName).SetEQSlot2SelectedPresetId(SpeakerType, id);
                        UserManager.Instance.GetProductSettings(device.DeviceName).SetEQSlot2SelectedPresetId(HeadphoneType, id);
                    }
                    else
                    {
                        UserManager.Instance.GetProductSettings(device.DeviceName).SetEQSlot2SelectedPresetId(speakerConfigType, id);
                    }
                    break;
                case (int)EQMode.EQ3:
                    if (IsSyncSPHP)
                    {
                        UserManager.Instance.GetProductSettings(device.DeviceName).SetEQSlot3SelectedPresetId(SpeakerType, id);
                        UserManager.Instance.GetProductSettings(device.DeviceName).SetEQSlot3SelectedPresetId(HeadphoneType, id);
                    }
                    else
                    {
                        UserManager.Instance.GetProductSettings(device.DeviceName).SetEQSlot3SelectedPresetId(speakerConfigType, id);
                    }
                    break;
                case (int)EQMode.SXFiEQ:
                    if (IsSyncSPHP)
                    {
                        UserManager.Instance.GetProductSettings(device.DeviceName).SetEQSlot0SelectedPresetId(SpeakerType, id);
                        UserManager.Instance.GetProductSettings(device.DeviceName).SetEQSlot0SelectedPresetId(HeadphoneType, id);
                    }
                    else
                    {
                        UserManager.Instance.GetProductSettings(device.DeviceName).SetEQSlot0SelectedPresetId(speakerConfigType, id);
                    }
                    break;
                // Index values that match no EQMode case are not stored.
                default:
                    break;
            }
        }

        protected override void SetNonActivePresetValue(string presetId)
        {
            if (deviceEQFeature == null)
            {
                return;
            }
            var preset = presetList.Find(p => p.Id == presetId);

            // The other output type is the one not currently active; its data on the checked slot
            // is written from the same preset.
            var type = speakerConfigType == SpeakerType ? HeadphoneType : SpeakerType;
            var dataFormat = EqProfileSettings.ToDeviceProfileDataFormat(preset.Settings.FirstOrDefault(s => s.Type.Equals(type)));

            var vm = EqSlotViewModels.FirstOrDefault(v => v.IsChecked);
            var index = (int)vm.Mode;
            // On a two-slot device the SXFi slot's mode value is replaced by position 1 before the
            // device is written.
            if (supportedDeviceEQCount == 2 && vm.Mode == EQMode.SXFiEQ)
            {
                index = 1;
            }
            string dataId = type == SpeakerType ? "DeviceEQInfoSpeakerParameterId" : "DeviceEQInfoHeadphoneParameterId";

            // Only indices within the device's slot range are written; any other value is skipped.
            if (index > -1 && index < supportedDeviceEQCount)
            {
                deviceEQFeature.SetValue(dataFormat, dataId, index);
            }
        }

        private void UpdateSelectedSlot(int index = -1)
        {
            // With -1 and the page enabled, the active slot index is read from the device.
            if (index == -1 && deviceEQFeature != null && isEnabled)
            {
                index = (int)deviceEQFeature.GetValue<uint>("DeviceEQParameterId");
                Logger.Info(string.Format("Selected EQ slot is {0}", index));
            }
            // While disabled, the preset comes from the slot's own selection via SyncDeviceEQ,
            // without reading the device.
            if (!isEnabled)
            {
                SyncDeviceEQ(index);
            }

            foreach (EQSlotViewModel vm in EqSlotViewModels)
            {
                // The device reports the SXFi slot by its position (count - 1) while its view
                // model carries EQMode.SXFiEQ, so both forms check it. With four slots, index 3
                // checks the SXFi slot and unchecks every other slot.
                if ((int)vm.Mode == index)
                {
                    vm.IsChecked = true;
                }
                else if (IsSXFiMode(index) && vm.Mode == EQMode.SXFiEQ)
                {
                    vm.IsChecked = true;
                }
                else
                {
                    vm.IsChecked = false;
                }
            }

            // When enabled, the page preset follows the slot that is now checked.
            if (isEnabled)
            {
                SyncSelectedPreset();
            }
        }

        private void SetSelectedSlot(int index)
        {
            if (deviceEQFeature != null)
            {
                // The slot index is written as uint; callers pass a Mode value, which for SXFi is
                // the EQMode.SXFiEQ value.
                deviceEQFeature.SetValue((uint)index, "DeviceEQParameterId");
            }
        }

        private void SyncSelectedPreset()
        {
            foreach (EQSlotViewModel vm in EqSlotViewModels)
            {
                // If more than one slot is checked, the last one in list order sets the preset.
                if (vm != null && vm.IsChecked && vm.SelectedPreset != null)
                {
                    SelectedPreset = presetIdNamePair.Find(p => p.Id == vm.SelectedPreset.Id);
                }
            }
        }
        private void SyncDeviceEQ(int index)
        {
            if (index > -1)
            {
                // A direct mode match is tried first; if there is none and the index is the last
                // position, the SXFi slot is used.
                var vm = EqSlotViewModels.FirstOrDefault(v => (int)v.Mode == index);
                if (vm == null && IsSXFiMode(index))
                {
                    vm = EqSlotViewModels.FirstOrDefault(v => v.Mode == EQMode.SXFiEQ);
                }
                if (vm != null)
                {
                    SelectedPreset = presetIdNamePair.Find(p => p.Id == vm.SelectedPreset.Id);
                }
            }
        }
        private void UpdateSlotSelectedPreset()
        {
            foreach (EQSlotViewModel vm in EqSlotViewModels)
            {
                // Only the checked slot takes the page's current preset; the other slots keep
                // their own selections.
                if (vm != null && vm.IsChecked)
                {
                    vm.SelectedPreset = presetIdNamePair.Find(p => p.Id == selectedPreset.Id);
                }
            }
        }
        private void SyncSlotIsEnabled(bool isEnabled)
        {
            foreach (EQSlotViewModel vm in EqSlotViewModels)
            {
                // The SXFi slot's own enabled state is left as is; OnSXFiChanged sets it.
                if (vm.Mode != EQMode.SXFiEQ)
                {
                    vm.IsEnabled = !isEnabled;
                }
            }
        }
        protected override void GetEnableState(object param)
        {
            var value = ((IPropertyChangedEvent)param)?.GetValue();
            if (value != null)
            {
                switch (value)
                {
                    case bool isEnabled:
                        // Routed through the IsEnabled setter so that the slot checks and the
                        // notifications are refreshed.
                        IsEnabled = isEnabled;
                        break;
                }
            }
        }

        protected override void DeleteEQPreset()
        {
            if (eqProfileManager == null)
            {
                return;
            }

            // Stops if the user cancels the confirmation dialog.
            if (Utility.ShowMessageBoxWithSpecificBtn(Utility.GetLocalizedValue<string>("resDeletPresetWarning"),
                Utility.GetLocalizedValue<string>("resStrDelete"),
                Utility.GetLocalizedValue<string>("resStrDelete"),
                System.Windows.MessageBoxButton.OKCancel) == System.Windows.MessageBoxResult.Cancel)
            {
                return;
            }

            // Only user presets can be deleted; factory and device presets are kept.
            if (selectedPreset.Type != ProfileType.Factory
                && selectedPreset.Type != ProfileType.Device)
            {
                // The id is kept because the loops below compare against it after the profile
                // manager has processed the deletion.
                string deletePresetId = selectedPreset.Id;
                var vm = EqSlotViewModels.FirstOrDefault(v => v.IsChecked);
                var defaultPresetId = vm?.DefaultPresetId;
                // The replacement is the checked slot's default preset, or the product's first
                // default when there is no such default or only one slot.
                if (string.IsNullOrEmpty(defaultPresetId) || EqSlotViewModels.Count == 1)
                {
                    defaultPresetId = ProductDefautlEQPresetsId[device.DeviceName][0];
                }

                eqProfileManager.DeleteProfile(selectedPreset.Id, defaultPresetId);

                if (IsSyncSPHP)
                {
                    SetNonActivePresetValue(defaultPresetId);
                }

                if (deviceEQFeature == null)
                {
                    return;
                }
                // Unchecked slots that still pointed at the deleted preset are reset to their own
                // default, both in the view and in the device slot data.
                foreach (EQSlotViewModel vm2 in EqSlotViewModels)
                {
                    if (vm2 != null && vm2.IsChecked == false && vm2.SelectedPreset != null && vm2.SelectedPreset.Id == deletePresetId)
                    {
                        vm2.SelectedPreset = presetIdNamePair.Find(p => p.Id == vm2.DefaultPresetId);
                        var index = (int)vm2.Mode;
                        // An SXFi mode value beyond the slot count is replaced by the last
                        // position before the device is written.
                        if (index > supportedDeviceEQCount && vm2.Mode == EQMode.SXFiEQ)
                        {
                            index = supportedDeviceEQCount - 1;
                        }
                        SetPresetToNonCheckedSlot(vm2.DefaultPresetId, index);
                    }
                }

                // The speaker and headphone selections fall back to the current page preset when
                // they were empty or pointed at the deleted preset.
                if (null == selectedSPPreset || selectedSPPreset.Id == deletePresetId)
                {
                    selectedSPPreset = selectedPreset;
                    RaisePropertyChanged(() => SelectedSPPreset);
                }

                if (null == selectedHPPreset || selectedHPPreset.Id == deletePresetId)
                {
                    selectedHPPreset = selectedPreset;
                    RaisePropertyChanged(() => SelectedHPPreset);
                }
            }
        }

        protected override void AddEQPreset()
        {
            base.AddEQPreset();
            // In synced mode, the base operation is followed by copying the preset into the other
            // output type's data on the checked slot, so both sides stay equal.
            if (IsSyncSPHP)
            {
                SetNonActivePresetValue(selectedPreset.Id);
            }
        }
        protected override void PresetDuplicate()
        {
            base.PresetDuplicate();
            if (IsSyncSPHP)
            {
                SetNonActivePresetValue(selectedPreset.Id);
            }
        }
        protected override void MatchOutputProcessing()
        {
            base.MatchOutputProcessing();
            // Synced mode writes the page preset; unsynced mode writes the inactive side's own
            // preset: with headphone output the speaker preset, otherwise the headphone preset.
            if (IsSyncSPHP)
            {
                SetNonActivePresetValue(selectedPreset.Id);
            }
            else
            {
                if (isHeadphone)
                {
                    SetNonActivePresetValue(spSelectedPreset.Id);
                }
                else
                {
                    SetNonActivePresetValue(hpSelectedPreset.Id);
                }

            }

            // Refreshes the inactive side's settings after the device has been written.
            GetNonActiveEqSettings();
        }

        private void SetPresetToNonCheckedSlot(string presetId, int index)
        {
            // Both the headphone and the speaker data of the preset are written, since the slot is
            // not the active one and neither side is in use.
            var preset = presetList.Find(p => p.Id == presetId);
            var dataFormatHP = EqProfileSettings.ToDeviceProfileDataFormat(preset.Settings.FirstOrDefault(s => s.Type.Equals(HeadphoneType)));
            var dataFormatSP = EqProfileSettings.ToDeviceProfileDataFormat(preset.Settings.FirstOrDefault(s => s.Type.Equals(SpeakerType)));
            if (index > -1 && index < supportedDeviceEQCount)
            {
                deviceEQFeature.SetValue(dataFormatHP, "DeviceEQInfoHeadphoneParameterId", index);
                deviceEQFeature.SetValue(dataFormatSP, "DeviceEQInfoSpeakerParameterId", index);
            }
        }

        protected override void RenamePreset()
        {
            if (eqProfileManager == null)
            {
                return;
            }

            string strPresetName = selectedPreset.Name;
            // Stops if the rename dialog returns false.
            if (!Utility.CreateRenameProfilePreset(false, ResourceIds.RenameTitle, "resRenamePreset", ref strPresetName, null, presetIdNamePair, null, null))
            {
                return;
            }

            // The profile is updated only for a non-empty name that differs from the current one.
            if (!string.IsNullOrEmpty(strPresetName) && !strPresetName.Equals(selectedPreset.Name))
            {
                selectedPreset.Name = strPresetName;
                eqProfileManager.UpdateProfileInfo(selectedPreset.Id, string.Empty, string.Empty, strPresetName, string.Empty, string.Empty);
                InitializeCurrentPresetAndIcon();
            }

            // Slots that reference the renamed preset are given the page's preset object so that
            // they show the new name.
            foreach (EQSlotViewModel vm in EqSlotViewModels)
            {
                if (vm != null && vm.SelectedPreset != null && vm.SelectedPreset.Id == selectedPreset.Id)
                {
                    vm.SelectedPreset = selectedPreset;
                }
            }
        }
        protected override void RevertPreset()
        {
            base.RevertPreset();
            if (IsSyncSPHP)
            {
                SetNonActivePresetValue(selectedPreset.Id);
            }
        }
        private void CleanUp()
        {
            // Detaches the handlers from the old slot view models before InitEQSlots replaces
            // them, so discarded slots cannot write to the device or to the settings.
            foreach (var vm in EqSlotViewModels)
            {
                if (vm != null)
                {
                    vm.UpdateEQSlotCheckedChangedHandler -= OnEQSlotCheckedChanged;
                    vm.UpdateEQSlotSelectedPresetChangedHandler -= OnEQSlotSelectedPresetChanged;
                }
            }
        }

        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            // Runs on the UI dispatcher at DataBind priority, because it rebuilds collections that
            // the view is bound to.
            mainThreadDispatcher.BeginInvoke(new Action(() =>
            {
                CleanUp();
                InitializeFeature();

                if (feature != null)
                {
                    eqProfileManager?.SetDevice(device);
                    InitializeBands();
                    InitializeSpeakerConfigFeature();
                    InitializeEqProfileManager();
                    // The device EQ feature is reloaded before InitEQSlots so the slot count
                    // belongs to the new endpoint.
                    InitDeviceEqFeature();
                    InitSXFiFeature();
                    InitializeAddDeleteButtons();
                    InitializePresetList();
                    if (deviceEQFeature != null)
                    {
                        InitEQSlots();
                    }
                }

                // The page is available only when both the base EQ feature and the device EQ slot
                // feature exist, and the event is raised only when this state changes.
                var newAvail = (feature != null) && (deviceEQFeature != null);
                if (IsPageAvailable != newAvail)
                {
                    IsPageAvailable = newAvail;
                    ProductPageViewModelEventType eventType = newAvail ?
                        ProductPageViewModelEventType.PageAvailable :
                        ProductPageViewModelEventType.PageUnavailable;
                    ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(eventType, "resEQUpperCase"));
                }

                RaisePropertyChanged(() => ControlViewModel);
                RaisePropertyChanged(() => BassBandViewModel);
                RaisePropertyChanged(() => TrebleBandViewModel);
            }), System.Windows.Threading.DispatcherPriority.DataBind);
        }

        private EqProfileSettings GetEqSettingsFromDevice(EqProfileSettings setting, DeviceProfileDataFormat dataFormat)
        {
            // Returns null when the device's band count (Number - 2) differs from the setting's
            // count, so the caller keeps its template values.
            if (dataFormat.Number - 2 != setting.Bands.Count)
            {
                return null;
            }

            // The passed setting object itself is modified. With Number 12, Parameters[2] to
            // Parameters[11] go to bands 0 to 9, and Parameters[1] becomes the preamp.
            var newSettings = setting;
            for (int i = 0; i < newSettings.Bands.Count; i++)
            {
                newSettings.Bands[i].Value = dataFormat.Parameters[i + 2].Value;
            }

            newSettings.PreAmp = dataFormat.Parameters[1].Value;
            return newSettings;
        }

        private void OnSimpleEvent(SimpleEventType simpleEventType, object parameters)
        {
            if (simpleEventType == SimpleEventType.ResetToDefaultEvent)
            {
                // A reset restores the profiles with ids Music and Movie and reloads the preset
                // ids, names and profile list.
                if (eqProfileManager != null)
                {
                    eqProfileManager.RevertProfile("Music", true);
                    eqProfileManager.RevertProfile("Movie", true);
                    presetIdNamePair = eqProfileManager.GetAllProfiles();
                    presetList = eqProfileManager.GetProfileList()?.Cast<EqProfile>().ToList();
                    if (presetIdNamePair != null)
                    {
                        presetIds = presetIdNamePair.Select(c => c.Id).ToList();
                        GetPresetNames();
                    }
                }
            }
        }

        private void OnHeadphoneOutputFeatureChange(object parameters)
        {
            var value = ((IPropertyChangedEvent)parameters)?.GetValue();
            // A uint payload is compared with the Lineout value; any other payload triggers a
            // direct query of the feature's current output.
            switch (value)
            {
                case uint index:
                    isHPLineOut = index == (uint)HeadphoneOutput.Lineout;
                    break;
                default:
                    isHPLineOut = aggregatedHeadphoneOutputFeature.GetHeadphoneOutput() == (uint)HeadphoneOutput.Lineout;
                    break;
            }
            RaisePropertyChanged(() => IsX3HPLineOut);

            // Line-out with a non-headphone output uses the headphone EQ data; without line-out,
            // the speaker data is used. With headphone output, the config type is left as is.
            if (isHPLineOut && !isHeadphone)
            {
                speakerConfigType = HeadphoneType;
            }
            else if (!isHPLineOut && !isHeadphone)
            {
                speakerConfigType = SpeakerType;
            }

            // Without an output target feature, the line-out state alone decides both the config
            // type and isHeadphone.
            if (outputTargetFeature == null)
            {
                speakerConfigType = isHPLineOut ? HeadphoneType : SpeakerType;
                isHeadphone = isHPLineOut;
            }

            // A preset is matched only on a real config type change, because matching can save a
            // new profile.
            if (speakerConfigType != lastConfigType)
            {
                lastConfigType = speakerConfigType;
                MatchPreset();
            }
        }

        private bool IsSXFiMode(int index)
        {
            // With four slots, only index 3 is SXFi; with one slot, no index is.
            return supportedDeviceEQCount > 1 && index == supportedDeviceEQCount - 1;//sxfi is always at index [SelectedDeviceEqCount - 1]
        }

        private void OnOutputTargetChanged(object parameters)
        {
            var effectParameterId = ((IPropertyChangedEvent)parameters)?.GetEffectParameterId();
            Logger.Debug("Bottombar OutputTargetChanged effectId is " + effectParameterId);
            // Events for the speaker config firmware parameter are ignored here.
            if (effectParameterId == "SpeakerConfigFirmwareParameterId")
            {
                return;
            }
            var output = ((IPropertyChangedEvent)parameters)?.GetValue();
            // Only a value equal to the Headphone output counts as headphone output; null and
            // every other value are treated as speaker output.
            if (output != null && (uint)output == (uint)SoundCoreMultiplexOutput.Headphone)
            {
                isHeadphone = true;
                isOutputHP = true;
                Logger.Debug("Bottombar OutputTargetChanged output is Headphone");
            }
            else
            {
                isHeadphone = false;
                isOutputHP = false;
                Logger.Debug("Bottombar OutputTargetChanged output is Speaker");
            }
            RaisePropertyChanged(() => IsHeadphone);
            RaisePropertyChanged(() => IsSpeakerMode);

            // The same rule as in OnHeadphoneOutputFeatureChange: with a non-headphone output,
            // line-out picks the headphone data and its absence picks the speaker data.
            if (isHPLineOut && !isHeadphone)
            {
                speakerConfigType = HeadphoneType;
            }
            else if (!isHPLineOut && !isHeadphone)
            {
                speakerConfigType = SpeakerType;
            }

            // A changed config type triggers MatchPreset, which shows the preset matching that
            // side's device data.
            if (speakerConfigType != lastConfigType)
            {
                lastConfigType = speakerConfigType;
                MatchPreset();
            }
        }
    }
}
