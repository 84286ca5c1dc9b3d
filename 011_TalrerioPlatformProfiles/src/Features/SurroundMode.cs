/*
 * Tracks the surround effect's level and reports it as 0 whenever the feature's mode attribute
 * reads Off. GetLevel produces this adjusted value, and Commit, Retrieve and the change handler
 * all compare against it. SetDevice must run first so that the mode can be read. The bypassOnOff
 * flag is set, and this class never touches the feature's enable state.
 */
using System;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.CoreAudio.Enumerations;
using log4net;

namespace Talrerio.Platform.Profiles.Features
{ 
    public class SurroundMode : ProfileFeature
    {
        // Models        
        public float Level { get; set; }

        IMode featureMode = null;

        // CTOR
        public SurroundMode() : base("CMSSSurroundFeatureId", EDataFlow.ERender)
        {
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
            Logger.Debug(String.Format("Profile.SurroundMode Commit Get {0} Set {1}", levelData, Level));
            // Level
            if (Level != levelData)
            {
                feature.SetValue(Level, "CmssSurroundEffectParameterId");
            }
        }

        // Retrieve
        public override void Retrieve()
        {
            Level = GetLevel();
            Logger.Debug(String.Format("Profile.SurroundMode Retrieve Get {0}", Level));
        }

        public override void EffectParameterValueChangedHandler(object parameters)
        {
            float newLevel = GetLevel();
            Logger.Debug(String.Format("Profile.SurroundMode EffectParameterValueChangedHandler {0} vs {1}", Level, newLevel));
            if (Level.Equals(newLevel) != true)
            {
                base.EffectParameterValueChangedHandler(parameters);
            }
        }
        float GetLevel()
        {
            float level = feature.GetValue<float>("CmssSurroundEffectParameterId");
            // The default is Dsp, so when the feature exposes no IMode the raw level is used.
            // Example: the device holds 0.8 with mode Off, so GetLevel returns 0, and a stored
            // Level of 0.8 then differs and is written back.
            CMSSMode mode = CMSSMode.Dsp;
            if(featureMode != null)
            {
                mode = (CMSSMode)featureMode.GetMode("CMSSModeAttributeId");
            }            
            if (mode == CMSSMode.Off)
            {
                level = 0;
            }
            return level;
        }
    }
}
