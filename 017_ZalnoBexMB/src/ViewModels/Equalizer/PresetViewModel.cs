/*
 * Drives an equalizer preset picker for one device section. It gets a preset service from a
 * service pool, loads the device's preset file, and keeps parallel lists of system preset ids and
 * their localized names. A name picked in the UI is mapped back to its id and applied, and each
 * pick goes on a history stack for the revert command. Service events update the selection and the
 * list. The constructor must load presets before building the lists, and build the lists before
 * resolving the current preset.
 */
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Storage.Preset;
using ZalnoBex.MB.Utilities;
using ZalnoBex.UI.Framework.ViewModels;
using GalaSoft.MvvmLight.Command;
using RelayCommand = GalaSoft.MvvmLight.Command.RelayCommand;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalnoBex.MB.ViewModels.Equalizer
{
    public class PresetViewModel : ProductPageViewModel
    {
        /// <summary>
        /// Parallel to presetNames: the same index identifies the same preset.
        /// </summary>
        private List<string> presetIds;

        private List<string> presetNames;

        private List<IdNamePair> presetIdNamePair;

        /// <summary>
        /// Holds the names picked through the setter; the top is the latest pick.
        /// </summary>
        private Stack<string> previousSelectedPresets = new Stack<string>();

        private string selectedEqPreset;

        private IPresetService presetService;

        private string sectionId = "VoiceEq";

        private const string EQ_FLAT_ID = "Flat";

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
                    // Names map to ids by position; with names [A, B], picking B applies
                    // presetIds[1]. An unknown name is ignored.
                    int index = presetNames.IndexOf(value);
                    if (index < 0)
                    {
                        return;
                    }

                    presetService?.SetPreset(presetIds[index]);

                    selectedEqPreset = value;
                    GoogleAnalyticsTracker.Instance.SendEvent("MicEQ", "Preset Selection", selectedEqPreset, 0);
                    // Stores the name rather than the id, so Revert has to look the name up again.
                    previousSelectedPresets.Push(selectedEqPreset);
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
            // With a null device nothing is loaded, and the command and service stay null.
            if (device != null)
            {
                RevertCommand = new RelayCommand(Revert, CanRevert);

                presetService = PresetServicePool.Instance.GetPresetService(device, sectionId);
                presetService.ConfigType = Constants.DefaultPresetConfigType;
                presetService.Feature = feature;
                presetService.LoadPresets(Utility.GetAppDomainPath(Constants.DefaultPresetFilePathPrefix + "\\" + device.DeviceName + "\\" + Constants.DefaultPresetFileName));
                InitializePresetList();
                InitializeCurrentPreset();

                presetService.PresetChangedEventHandler += OnPresetChanged;
                // Rebuilds ids and names only; the current selection is not resolved again here.
                presetService.PresetListChangedEventHandler += new PresetListChangedEvent(delegate ()
                {
                    InitializePresetList();
                });
            }
        }

        private void OnPresetChanged(object sender, PresetEventArgs e)
        {
            // Any preset except Flat enables the feature; Flat disables it.
            presetService.Feature.SetEnabled(!EQ_FLAT_ID.Equals(e.PresetId));
            int index = presetIds.IndexOf(e.PresetId);
            if (index >= 0)
            {
                // Sets the field directly, so a change from the service is neither applied again
                // nor added to the revert history.
                selectedEqPreset = presetNames[index];
                RaisePropertyChanged(() => SelectedEqPreset);
            }
        }

        private void InitializePresetList()
        {
            presetIdNamePair = presetService?.GetPresets(PresetType.SystemPreset, 0, 0);
            // Stays null if the service returns no list.
            presetIds = presetIdNamePair?.Select(c => c.Id)?.ToList();
            GetPresetNames();
        }

        private void InitializeCurrentPreset()
        {
            int index = presetIds.IndexOf(presetService.CurrentPresetId);
            if (index >= 0)
            {
                selectedEqPreset = presetNames[index];
            }
        }

        protected override void OnUILanguageChanged()
        {
            // Lists are only built when a device was given.
            if (presetIds == null)
            {
                return;
            }
            GetPresetNames();
            InitializeCurrentPreset();

            RaisePropertyChanged(() => SelectedEqPreset);
        }

        private void GetPresetNames()
        {
            presetNames = new List<string>();
            foreach (var id in presetIds)
            {
                // Falls back to an empty name, so several missing resources give equal names, and
                // IndexOf then finds the first.
                string presetName = Utility.GetResourceString(id, string.Empty);
                presetNames.Add(presetName);
            }
        }

        private void Revert()
        {
            // With history [A, B, C], this drops C and applies B; the service's change event then
            // updates the selection without a new push. With one entry, the stack just empties.
            if (previousSelectedPresets.Count != 0)
            {
                previousSelectedPresets.Pop();
                if (previousSelectedPresets.Count != 0)
                {
                    int index = presetNames.IndexOf(previousSelectedPresets.Peek());
                    if (index >= 0)
                    {
                        presetService?.SetPreset(presetIds[index]);
                    }
                }
            }
            RevertCommand.RaiseCanExecuteChanged();
        }

        private bool CanRevert()
        {
            // A single entry still counts, so revert can run when there is nothing earlier to go
            // back to.
            return previousSelectedPresets.Count > 0;
        }
    }
}
