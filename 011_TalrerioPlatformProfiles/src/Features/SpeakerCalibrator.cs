/*
 * Keeps eight per-channel level and delay values in step with a render-flow profile feature's
 * indexed effect parameters. Retrieve copies every channel's values in from the feature, and
 * Commit writes back only those that differ. The change handler passes a notification on to the
 * base only when the feature's values no longer match the local copies.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Models;
using System.Collections.Generic;

namespace Talrerio.Platform.Profiles.Features
{
    public class SpeakerCalibrator : ProfileFeature
    {
        /// <summary>
        /// Fixed channel count; the constructor always creates exactly this many channel objects.
        /// </summary>
        private const int NUM_CHANNELS = 8;
        public List<SpeakerCalibratorChannel> Channels;

        public SpeakerCalibrator(Device device)
            : base("CalibrationFeatureId", EDataFlow.eRender)
        {
            this.device = device;
            // List position i is also the parameter index i used in every GetValue and SetValue
            // call.
            Channels = new List<SpeakerCalibratorChannel>(NUM_CHANNELS);

            for (int i = 0; i < NUM_CHANNELS; i++)
            {
                SpeakerCalibratorChannel channel = new SpeakerCalibratorChannel();
                Channels.Add(channel);
            }
        }

        public override void Commit()
        {
            for (int i = 0; i < Channels.Count; i++)
            {
                // Writes only on mismatch, so a channel whose level already equals the feature's
                // value causes no SetValue call; the comparison is exact float equality.
                if (Channels[i].Level != feature.GetValue<float>("CalibrationLevelEffectParameterId", i))
                {
                    feature.SetValue<float>(Channels[i].Level, "CalibrationLevelEffectParameterId", i);
                }

                if (Channels[i].Delay != feature.GetValue<float>("CalibrationDelayEffectParameterId", i))
                {
                    feature.SetValue<float>(Channels[i].Delay, "CalibrationDelayEffectParameterId", i);
                }
            }
        }

        public override void Retrieve()
        {
            for (int i = 0; i < Channels.Count; i++)
            {
                Channels[i].Level = feature.GetValue<float>("CalibrationLevelEffectParameterId", i);
                Channels[i].Delay = feature.GetValue<float>("CalibrationDelayEffectParameterId", i);
            }
        }

        /// <summary>
        /// Stops at the first level or delay mismatch, so a notification arriving while every
        /// channel already matches is not forwarded.
        /// </summary>
        public override void EffectParameterValueChangedHandler(object parameters)
        {
            bool changed = false;
            for (int i = 0; i < Channels.Count; i++)
            {
                if (!Channels[i].Level.Equals(feature.GetValue<float>("CalibrationLevelEffectParameterId", i)))
                {
                    changed = true;
                    break;
                }

                if (!Channels[i].Delay.Equals(feature.GetValue<float>("CalibrationDelayEffectParameterId", i)))
                {
                    changed = true;
                    break;
                }
            }

            if (changed)
            {
                base.EffectParameterValueChangedHandler(parameters);
            }
        }
    }

    /// <summary>
    /// Level and Delay default to zero until Retrieve fills them from the feature.
    /// </summary>
    public class SpeakerCalibratorChannel
    {
        public int Mask
        {
            get; set;
        }

        public float Level
        {
            get; set;
        }

        public float Delay
        {
            get; set;
        }
    }
}
