/*
 * Keeps a dialog effect's enable flag, float level and, on one device, a DialogAdvantageMode in
 * step between a profile and the device feature. Retrieve reads the device into the properties.
 * Commit writes back only the values that differ. PropertyCopy copies all three properties from
 * another DialogPlus. The change handler forwards a device event only when the enable flag or
 * level on the device differs from what is stored.
 */
using System;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Selections;

namespace Talrerio.Platform.Profiles.Features
{
    public class DialogPlus : ProfileFeature
    {
        // Models
        public bool Enable { get; set; }
        public float Level { get; set; }

        public DialogAdvantageMode Mode { get; set; }

        // CTOR
        public DialogPlus() : base("DialogAdvantageFeatureId", EDataFlow.ERender)
        {
        }

        // Commit
        public override void Commit()
        {
            Logger.Debug("Profile.DialogPlus Get" + feature.IsEnabled().ToString() + " " + feature.GetValue<float>("DialogAdvantageEffectParameterId").ToString());
            Logger.Debug("Profile.DialogPlus Set" + Enable.ToString() + " " + Level.ToString());            
            // Enable
            if (Enable != feature.IsEnabled())
            {
                feature.SetEnabled(Enable);
            }
            // Level
            if (Level != feature.GetValue<float>("DialogAdvantageEffectParameterId"))
            {
                feature.SetValue (Level, "DialogAdvantageEffectParameterId");
            }
            // The mode is read and written only when the device name equals "Katana" exactly, as
            // an ordinal, case-sensitive match. On any other device, Mode keeps whatever value was
            // last set or copied.
            if (device.DeviceName == "Katana")
            {
                if (Mode != (feature as AggregatedDialogAdvantageFeature).GetDialogAdvantageMode())
                {
                    (feature as AggregatedDialogAdvantageFeature).SetDialogAdvantageMode(Mode);
                }
            }
        }
        
        // Retrieve
        public override void Retrieve()
        {
            Enable = feature.IsEnabled();
            Level = feature.GetValue<float>("DialogAdvantageEffectParameterId");
            if (device.DeviceName == "Katana")
            {
                Mode = (feature as AggregatedDialogAdvantageFeature).GetDialogAdvantageMode();
            }
        }

        public override void EffectParameterValueChangedHandler(Object parameters)
        {
            // Mode is not part of this check, so a device event that changes only the dialog mode
            // is not forwarded.
            if (Enable.Equals(feature.IsEnabled()) != true
                || Level.Equals(feature.GetValue<float>("DialogAdvantageEffectParameterId")) != true)
            {
                base.EffectParameterValueChangedHandler(parameters);
            }
        }

        public override void PropertyCopy(IProfileFeature obj)
        {
            DialogPlus result = (DialogPlus)obj;
            Enable = result.Enable;
            Level = result.Level;
            Mode = result.Mode;
        }
    }
}
