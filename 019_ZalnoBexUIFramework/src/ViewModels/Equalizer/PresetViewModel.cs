/*
 * Lists the factory presets of one device feature by their localized names and applies the one the
 * user selects through a per-device preset service. Names and ids are kept as two parallel lists,
 * matched by position. A selection is saved to user settings and reported as an analytics event,
 * and the id that was active before it is pushed on a stack so Revert can return to it. Changes
 * made by the service come back through OnPresetChanged and OnPresetListChanged, and Cleanup
 * removes those subscriptions.
 */
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Storage;
using Talrerio.Platform.Storage.Preset;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ZalnoBex.UI.Framework.Utils;

namespace ZalnoBex.UI.Framework.ViewModels.Equalizer
{
    using GalaSoft.MvvmLight.Command;
    public class PresetViewModel : ProductPageViewModel
    {
        private const string EQ_FLAT_ID = "Flat";

        protected List<string> presetIds;
        protected List<string> presetNames;
        private List<IdNamePair> presetIdNamePair;
        protected string selectedEqPreset;
        private IPresetService presetService;
        private Stack<string> previousSelectedPresets = new Stack<string>();
        /// <summary>
        /// The constructor replaces this default with the feature id passed in.
        /// </summary>
        private string sectionId = "VoiceEq";

        public RelayCommand RevertCommand { get; set; }
        public string SelectedEqPreset
        {
            get
            {
                return selectedEqPreset;
            }
            set
            {
                if (selectedEqPreset != value)
                {
                    // Finds the id at the same position as the chosen name; a name not in the list
                    // is ignored and changes nothing.
                    int index = presetNames.IndexOf(value);
                    if(index < 0)
                    {
                        return;
                    }
                    Talrerio.Platform.Storage.UserManager.Instance.UserSettingsIO.SetSelectedMicEq(device.DeviceName, presetIds[index]);
                    // Read before SetPreset so the stack holds the preset being left, not the new
                    // one.
                    string previousPresetId = presetService?.CurrentPresetId;
                    presetService?.SetPreset(presetIds[index]);
                    selectedEqPreset = value;

                    GoogleAnalyticsTracker.Instance.SendEvent("MicEQ",
                       "Preset Selection",
                       selectedEqPreset, 0L);

                    // Add to previous selectcted preset queue for rversion
                    previousSelectedPresets.Push(previousPresetId);

                    RaisePropertyChanged(() => SelectedEqPreset);
                    RevertCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public List<string> PresetNames
        {
            get
            {
                return presetNames;
            }
        }


        public PresetViewModel(Device device, string featureId, IAggregatedFeature feature) : base(device)
        {
            sectionId = featureId;
            // With no device, no service or command is created and the lists stay unset.
            if (device != null)
            {
                RevertCommand = new RelayCommand(Revert, CanRevert);

                presetService = PresetServicePool.Instance.GetPresetService(device,
                    sectionId,
                    null);
                presetService.ConfigType = Constants.DefaultPresetConfigType;
                presetService.Feature = feature;
                // Presets must be loaded before InitializePresetList asks for them, and the list
                // must exist before InitializeCurrentPreset looks up an index in it.
                presetService.LoadPresets(Path.Combine(DeploymentUtils.GetProductFolder(device.DeviceName), Constants.DefaultPresetFileName));

                InitializePresetList();
                InitializeCurrentPreset();

                // Subscribed only after the initial preset is set.
                presetService.PresetChangedEventHandler += OnPresetChanged;
                presetService.PresetListChangedEventHandler += OnPresetListChanged;
            }
        }
        private void OnPresetListChanged()
        {
            InitializePresetList();
        }

        public override void Cleanup()
        {

            presetService.PresetChangedEventHandler -= OnPresetChanged;
            presetService.PresetListChangedEventHandler -= OnPresetListChanged;
        }

        protected virtual void OnPresetChanged(object sender, PresetEventArgs e)
        {
            // Every preset except the one with id "Flat" enables the feature; Flat turns it off.
            presetService.Feature.SetEnabled(!EQ_FLAT_ID.Equals(e.PresetId));

            int index = presetIds.IndexOf(e.PresetId);
            if (index >= 0)
            {
                // Writes the field, not the property, so a change made by the service is not
                // saved, reported or pushed onto the revert stack again.
                selectedEqPreset = presetNames[index];
                RaisePropertyChanged(() => SelectedEqPreset);
            }
        }

        private void InitializePresetList()
        {
            presetIdNamePair = presetService?.GetPresets(PresetType.Factory);
            // Ids keep the service's order, which GetPresetNames follows so that positions match.
            presetIds = presetIdNamePair?.Select((c) => c.Id).ToList();
            GetPresetNames();
        }

        private void InitializeCurrentPreset()
        {
            string presetId = Talrerio.Platform.Storage.UserManager.Instance.UserSettingsIO.GetSelectedMicEq(device.DeviceName);
            // With no saved choice the first factory preset is used.
            presetService?.SetPreset(presetId ?? presetIds[0]);
            int index = presetIds.IndexOf(presetService.CurrentPresetId);
            // Clamps the index into the list, e.g. an id not found gives -1, which becomes 0, the
            // first name.
            index = Math.Min(Math.Max(index, 0), presetNames.Count - 1);
            selectedEqPreset = presetNames[index];
        }

        protected override void OnUILanguageChanged()
        {
            // Names are rebuilt in the new language before the selection is looked up again by id.
            GetPresetNames();

            InitializeCurrentPreset();
            RaisePropertyChanged(() => SelectedEqPreset);
        }

        private void GetPresetNames()
        {
            presetNames = new List<string>();
            foreach (var presetId in presetIds)
            {
                // Each id is also the localization key for its display name.
                presetNames.Add(Utility.GetLocalizedValue<string>(presetId));
            }
        }

        // Action for revert
        private void Revert()
        {
            if (previousSelectedPresets.Count != 0)
            {
                // select previous one
                string preset = previousSelectedPresets.Pop();
                // Goes to the service directly rather than through SelectedEqPreset, so a revert
                // pushes nothing new and saves nothing to user settings.
                presetService?.SetPreset(preset);
            }
            RevertCommand.RaiseCanExecuteChanged();
        }

        private bool CanRevert()
        {
            return previousSelectedPresets.Count > 0;
        }
    
    }
}
