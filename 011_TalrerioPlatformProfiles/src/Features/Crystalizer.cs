/*
 * Mirrors one render-side effect's on/off state and float level between a stored profile and the
 * device feature that the base class resolves from "CrystalizerFeatureId". Retrieve copies both
 * device values into Enable and Level. Commit writes back only the values that differ.
 * PropertyCopy takes both values from another instance. The change handler forwards a device event
 * only when the device no longer matches the stored pair, so a change that Commit has just written
 * is not reported again.
 */
using System;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.CoreAudio.Enumerations;

namespace Talrerio.Platform.Profiles.Features
{
    public class Crystalizer : ProfileFeature
    {
        // Models
        public bool Enable { get; set; }
        public float Level { get; set; }

        // CTOR
        public Crystalizer() : base("CrystalizerFeatureId", EDataFlow.ERender)
        {
        }

        // Commit
        public override void Commit()
        {
            Logger.Debug("Profile.Crystalizer Get" + feature.IsEnabled().ToString() + " " + feature.GetValue<float>("CrystalizerLevelEffectParameterId").ToString());
            Logger.Debug("Profile.Crystalizer Set" + Enable.ToString() + " " + Level.ToString());
            // Enable
            if (Enable != feature.IsEnabled())
            {
                feature.SetEnabled(Enable);
            }
            // Level
            if (Level != feature.GetValue<float>("CrystalizerLevelEffectParameterId"))
            {
                feature.SetValue (Level, "CrystalizerLevelEffectParameterId");
            }            
        }
        
        // Retrieve
        public override void Retrieve()
        {
            Enable = feature.IsEnabled();
            Level = feature.GetValue<float>("CrystalizerLevelEffectParameterId");            
        }

        public override void EffectParameterValueChangedHandler(Object parameters)
        {
            if (Enable.Equals(feature.IsEnabled()) != true
                || Level.Equals(feature.GetValue<float>("CrystalizerLevelEffectParameterId")) != true)
            {
                base.EffectParameterValueChangedHandler(parameters);
            }
        }

        public override void PropertyCopy(IProfileFeature obj)
        {
            // The cast throws InvalidCastException if obj is a different feature type, and a null
            // obj makes the next line throw NullReferenceException.
            Crystalizer result = (Crystalizer)obj;
            Enable = result.Enable;
            Level = result.Level;
        }
    }
}
