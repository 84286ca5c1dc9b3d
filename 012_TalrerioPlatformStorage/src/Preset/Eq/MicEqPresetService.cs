/*
 * Adapts EqPresetService to the mic EQ: it drives the mic EQ band parameter and keeps the selected
 * preset in the mic EQ user setting, keyed by device name.
 */
using System.Collections.Generic;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;

namespace Talrerio.Platform.Storage.Preset.Eq
{
    public class MicEqPresetService : EqPresetService
    {
        public MicEqPresetService(Device device, string sectionId, IAggregatedFeature feature) :
            base(device, sectionId, feature)
        {
            // This is assigned after the base constructor has finished, so anything that
            // constructor does with EqEffectId sees the earlier value.
            EqEffectId = "MicEqBandLevelEffectParameterId";
        }

        public MicEqPresetService(Device device, string sectionId) : 
            base(device, sectionId)
        {
            EqEffectId = "MicEqBandLevelEffectParameterId";
        }

        protected override string GetSelectedPreset()
        {
            return UserManager.Instance.UserSettingsIO.GetSelectedMicEq(device.DeviceName);
        }

        protected override void SetSelectedPreset(List<float> tempValues = null)
        {
            // tempValues is not used; the stored id is lastPresetSetByUser.
            UserManager.Instance.UserSettingsIO.SetSelectedMicEq(device.DeviceName, lastPresetSetByUser);
        }
    }
}
