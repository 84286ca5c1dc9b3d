/*
 * Keeps a bass effect's enable flag, strength and crossover frequency in step with the device, but
 * only when the speaker configuration allows it. SetDevice fetches an aggregated speaker-config
 * feature alongside the base feature. IsXBassAvailable then decides on every call whether Commit
 * writes, whether Retrieve reads, and whether device events are forwarded. Commit writes only the
 * values that differ, and the handler forwards an event only when a value no longer matches.
 */
using System;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using log4net;
using Talrerio.Platform.Devices.Selections;

namespace Talrerio.Platform.Profiles.Features
{
    public class XBass : ProfileFeature
    {
        // Models        
        public bool Enable { get; set; }
        public float Level { get; set; }
        public float XOver { get; set; }

        private AggregatedSpeakerConfigFeature speakerFeature = null;

        // CTOR
        public XBass() : base("XBassXFi23FeatureId", EDataFlow.ERender)
        {
        }

        public override void SetDevice(Device device)
        {
            base.SetDevice(device);
            speakerFeature = featureGetter.GetAggregatedSpeakerConfigFeature(device);
        }
        // Commit
        public override void Commit()
        {
            if (IsXBassAvailable() == false)
            {
                Logger.Debug("Profile.XBass Commit(), not supported.");
                return;
            }
            Logger.Debug("Profile.XBass Get" + feature.IsEnabled().ToString() + " " + feature.GetValue<float>("XBassStrengthEffectParameterId").ToString() + " " + feature.GetValue<float>("XBassCrossOverFrequencyEffectParameterId").ToString());
            Logger.Debug("Profile.XBass Set" + Enable.ToString() + " " + Level.ToString() + " " + XOver.ToString());
            // Enable
            if (Enable != feature.IsEnabled())
            {
                feature.SetEnabled(Enable);
            }
            // Level
            if (Level != feature.GetValue<float>("XBassStrengthEffectParameterId"))
            {
                feature.SetValue(Level, "XBassStrengthEffectParameterId");
            }
            // xOver
            if (XOver != feature.GetValue<float>("XBassCrossOverFrequencyEffectParameterId"))
            {
                feature.SetValue(XOver, "XBassCrossOverFrequencyEffectParameterId");
            }
        }

        // Retrieve
        public override void Retrieve()
        {
            // When the effect is unavailable, the properties are reset to fixed defaults instead
            // of being read, so a stored profile never carries values from an unsupported
            // configuration.
            if (IsXBassAvailable() == false)
            {
                Logger.Debug("Profile.XBass Retrieve(), not supported.");
                Enable = false;
                Level = 0f;
                XOver = 80f;
                return;
            }
            Enable = feature.IsEnabled();
            Level = feature.GetValue<float>("XBassStrengthEffectParameterId");
            XOver = feature.GetValue<float>("XBassCrossOverFrequencyEffectParameterId");
        }

        public override void EffectParameterValueChangedHandler(Object parameters)
        {
            // When the effect is unavailable, no device event is forwarded, whatever changed.
            if (IsXBassAvailable() == false)
            {
                return;
            }
            if (Enable.Equals(feature.IsEnabled()) != true
                || Level.Equals(feature.GetValue<float>("XBassStrengthEffectParameterId")) != true
                || XOver.Equals(feature.GetValue<float>("XBassCrossOverFrequencyEffectParameterId")) != true)
            {
                base.EffectParameterValueChangedHandler(parameters);
            }
        }

        private bool IsXBassAvailable()
        {
            if (speakerFeature == null)
            {
                return false;
            }

            // Returns true for the CONFIG_50 mode, or for any configuration without a subwoofer.
            // Example: a configuration that is not CONFIG_50 and has a subwoofer returns false, so
            // Commit returns early and writes nothing. The speaker config is read fresh on each
            // call.
            return speakerFeature.GetSpeakerConfig().SpeakerMode == SpeakerMode.CONFIG_50 ||
                (SpeakerConfig.HasSubwoofer(speakerFeature.GetSpeakerConfig()) == false);
        }
    }
}
