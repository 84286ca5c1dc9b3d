/*
 * Keeps the selected microphone EQ preset name in step with preset-change events by mapping each
 * event's preset id to its display name.
 */
using Talrerio.Platform.Storage.Preset;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels.Equalizer;
using GalaSoft.MvvmLight.Command;
using Talrerio.Platform.Devices.Selections;
using Device = Talrerio.Platform.Devices.Models.Device;
using System;

namespace ZalnoBex.UI.Framework.CMDViewModels.Voice
{
    public class BaseMicEQPresetViewModel : PresetViewModel
    {
        public BaseMicEQPresetViewModel(Device device, string featureId, IAggregatedFeature feature) : base(device, featureId, feature)
        {
        }
        protected override void OnPresetChanged(object sender, PresetEventArgs e)
        {
            // presetIds and presetNames are parallel lists. An unknown id gives -1 and leaves the
            // selection unchanged, with nothing raised.
            int index = presetIds.IndexOf(e.PresetId);
            if (index >= 0)
            {
                selectedEqPreset = presetNames[index];
                this.RaisePropertyChanged(() => this.SelectedEqPreset);
            }
        }
    }
}
