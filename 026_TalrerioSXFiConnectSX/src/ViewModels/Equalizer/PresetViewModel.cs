/*
 * Keeps one feature section's equalizer presets in step with the device's preset service and
 * offers undo of user choices. Ids come from the service, and display names are their localized
 * strings, held in two parallel lists with matching indexes. Choosing a name sets the matching id
 * on the service and records the id it replaced; changes that the service reports back update the
 * chosen name directly. The constructor builds the lists before reading the current preset,
 * because that lookup indexes into both.
 */
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Storage.Preset;
using ZalnoBex.UI.Framework.Events;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using GalaSoft.MvvmLight.Command;
using RelayCommand = GalaSoft.MvvmLight.Command.RelayCommand;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Talrerio.SXFiConnect.SX.ViewModels.Equalizer
{
    public class PresetViewModel : ProductPageViewModel
    {
        /// <summary>
        /// Parallel to presetNames: a name found at index idx maps to presetIds[idx].
        /// </summary>
        private List<string> presetIds;
        private List<string> presetNames;
        private List<IdNamePair> presetIdNamePair;
        private string selectedEqPreset;
        /// <summary>
        /// Undo history of preset ids that user selections replaced. Revert pops an entry and hands
        /// it to SetPreset.
        /// </summary>
        private Stack<string> previousSelectedPresets = new Stack<string>();
        private IPresetService presetService;
        private const string EQ_FLAT_ID = "Flat";
        private string sectionId = "VoiceEq";

        public RelayCommand RevertCommand { get; set; }


        public string SelectedEqPreset
        {
            get => this.selectedEqPreset;
            set
            {
                if (this.selectedEqPreset != value)
                {
                    // Names not in the list are ignored, so a binding cannot set an unknown
                    // preset.
                    int idx = presetNames.IndexOf(value);
                    if (idx < 0)
                    {
                        return;
                    }


                    // The old index is read before the field changes; it is -1 when nothing was
                    // chosen, and then nothing is pushed.
                    int previousIdx = presetNames.IndexOf(this.selectedEqPreset);

                    this.presetService?.SetPreset(presetIds[idx]);

                    this.selectedEqPreset = value;

                    GoogleAnalyticsTracker.Instance.SendEvent("MicEQ", "Preset Selection", this.selectedEqPreset, 0);
                    // Only user selections push the id they replace. Changes reported by the service go through
                    // OnPresetChanged, which sets the field directly and never grows the stack.
                    if (previousIdx >= 0)
                    {
                        this.previousSelectedPresets.Push(this.presetIds[previousIdx]);
                    }

                    this.RaisePropertyChanged<String>(() => this.SelectedEqPreset);
                    this.RevertCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public List<string> PresetNames => this.presetNames;

        public PresetViewModel(Device device, string featureId, IAggregatedFeature feature) : base(device)
        {
            this.sectionId = featureId;

            if (device != null)
            {
                this.RevertCommand = new RelayCommand(Revert, CanRevert);

                this.presetService = PresetServicePool.Instance.GetPresetService(device, this.sectionId);
                this.presetService.ConfigType = Constants.DefaultPresetConfigType;
                this.presetService.Feature = feature;
                var defaultPresetFilePath = System.IO.Path.Combine(
                    DeploymentUtils.GetProductFolder(device.DeviceName), Constants.DefaultPresetFileName);
                // Lists come first, because InitializeCurrentPreset looks up the current id in
                // presetIds and reads presetNames at the same index.
                this.InitializePresetList();
                this.InitializeCurrentPreset();

                this.presetService.PresetChangedEventHandler += this.OnPresetChanged;
                // A list change rebuilds ids and names but does not reselect the current preset or
                // notify the view.
                this.presetService.PresetListChangedEventHandler += () => { this.InitializePresetList(); };
            }
        }

        private void OnPresetChanged(object sender, PresetEventArgs e)
        {
            // Any preset other than the flat id turns the feature on; the flat preset turns it
            // off.
            this.presetService.Feature.SetEnabled(!PresetViewModel.EQ_FLAT_ID.Equals(e.PresetId));

            // An id outside the current list leaves the chosen name unchanged.
            int idx = presetIds.IndexOf(e.PresetId);
            if (idx >= 0)
            {
                this.selectedEqPreset = presetNames[idx];
                this.RaisePropertyChanged<String>(() => this.SelectedEqPreset);
            }
        }

        private void InitializePresetList()
        {
            this.presetIdNamePair = this.presetService?.GetAllPresets();
            this.presetIds = this.presetIdNamePair?.Select(c => c.Id).ToList();
            this.GetPresetNames();
        }

        private void InitializeCurrentPreset()
        {
            int idx = presetIds.IndexOf(this.presetService.CurrentPresetId);
            if (idx >= 0)
            {
                this.selectedEqPreset = presetNames[idx];
            }
        }

        protected override void OnUILanguageChanged()
        {
            this.GetPresetNames();
            this.InitializeCurrentPreset();
            this.RaisePropertyChanged<string>(() => this.SelectedEqPreset);
        }

        private void GetPresetNames()
        {
            this.presetNames = new List<string>();
            // Names are built in id order, which keeps the two lists aligned.
            foreach (String presetId in presetIds)
            {
                presetNames.Add(Utility.GetLocalizedValue<string>(presetId));
            }
        }

        private void Revert()
        {
            if(previousSelectedPresets.Count !=0)
            { 
                string previousSelectedPreset = previousSelectedPresets.Pop();
                // Revert calls the service rather than the setter, so it pushes nothing new; the
                // shown name changes only if the service reports the change through
                // OnPresetChanged.
                this.presetService?.SetPreset(previousSelectedPreset);
            }
            RevertCommand.RaiseCanExecuteChanged();
        }

        private bool CanRevert()
        {
            // Revert is enabled only while history remains; the RaiseCanExecuteChanged calls after
            // each push and pop make the command check this again.
            return (previousSelectedPresets.Count > 0);
        }


    }
}
