/*
 * Tracks only the level of the dialog feature, and reports that level as 0 whenever the feature's
 * mode attribute reads Off. GetLevel produces this adjusted value, and Retrieve, Commit and the
 * change handler all compare against it rather than against the raw device parameter. SetDevice
 * must run before the other methods, because it decides whether the mode can be read at all.
 */
using System;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.CoreAudio.Enumerations;
using log4net;

namespace Talrerio.Platform.Profiles.Features
{
    public class DialogPlusMode : ProfileFeature
    {
        // Models        
        public float Level { get; set; }

        IMode featureMode = null;

        //CTOR
        public DialogPlusMode() : base("DialogAdvantageFeatureId", EDataFlow.ERender)
        { 
            // This class never reads or sets the feature's enable state; it sets only this base
            // flag.
            bypassOnOff = true; 
        }

        public override void SetDevice(Device device)
        {
            base.SetDevice(device);
            featureMode = feature as IMode;
        }
        // Commit
        public override void Commit()
        {
            float levelData = GetLevel();
            Logger.Debug(String.Format("Profile.DialogPlusMode Commit Get {0} Set {1}", levelData, Level));
            // Level
            if (Level != levelData)
            {
                feature.SetValue(Level, "DialogAdvantageEffectParameterId");
            }
        }

        // Retrieve
        public override void Retrieve()
        {
            Level = GetLevel();
            Logger.Debug(String.Format("Profile.DialogPlusMode Retrieve Get {0}", Level));
        }

        public override void EffectParameterValueChangedHandler(Object parameters)
        {
            float newLevel = GetLevel();
            Logger.Debug(String.Format("Profile.DialogPlusMode EffectParameterValueChangedHandler {0} vs {1}", Level, newLevel));
            if (Level.Equals(newLevel) != true)
            {
                base.EffectParameterValueChangedHandler(parameters);
            }
        }

        float GetLevel()
        {
            float level = feature.GetValue<float>("DialogAdvantageEffectParameterId");
            DialogAdvantageMode mode = DialogAdvantageMode.Unknown;
            if (featureMode != null)
            {
                mode = (DialogAdvantageMode)featureMode.GetMode("DialogAdvantageModeAttributeId");
            }
            // Example: the device holds 0.6 with mode Off, so GetLevel returns 0. A stored Level
            // of 0 then matches and Commit writes nothing, while a stored 0.6 differs and Commit
            // writes 0.6. When featureMode is null, the mode stays Unknown and the raw level is
            // kept.
            if (mode == DialogAdvantageMode.Off)
            {
                level = 0;
            }
            return level;
        }
    }
}
