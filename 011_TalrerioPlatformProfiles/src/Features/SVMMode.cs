/*
 * Keeps a smart-volume level and, when the device feature is an AggregatedSvmFeature, an
 * SVMPlusMode in step with the device. SetDevice must run first, because it decides whether the
 * plus mode is handled at all. Commit writes the mode before the level, and only the values that
 * differ. The handler forwards a device event when the level differs, or when the mode differs on
 * a device that supports it.
 */
using System;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Devices.Models;
using log4net;

namespace Talrerio.Platform.Profiles.Features
{
    public class SVMMode : ProfileFeature
    {
        // Models

        public float Level { get; set; }
        public SVMPlusMode PlusMode { get; set; }

        AggregatedSvmFeature aggregatedSvmFeature = null;
        // CTOR
        public SVMMode() : base("SVMFeatureId", EDataFlow.eRender)
        {
            bypassOnOff = true;
        }

        public override void SetDevice(Device device)
        {
            base.SetDevice(device);
            aggregatedSvmFeature = feature as AggregatedSvmFeature;
        }

        // Commit
        public override void Commit()
        {
            // Without the aggregated feature, PlusMode is ignored here, left unchanged by
            // Retrieve, and skipped by the handler.
            if (aggregatedSvmFeature != null)
            {
                SVMPlusMode plusModeData = aggregatedSvmFeature.GetSvmPlusMode();
                Logger.Debug(String.Format("Profile.SVMMode Commit Mode Get {0} Set {1}", plusModeData, PlusMode));
                if (PlusMode != aggregatedSvmFeature.GetSvmPlusMode())
                {
                    aggregatedSvmFeature.SetSvmPlusMode(PlusMode);
                }
            }

            float levelData = feature.GetValue<float>("SmartVolumeEffectParameterId");
            Logger.Debug(String.Format("Profile.SVMMode Commit Get {0} Set {1}", levelData, Level));
            if (Level != feature.GetValue<float>("SmartVolumeEffectParameterId"))
            {
                feature.SetValue(Level, "SmartVolumeEffectParameterId");
            }
        }

        // Retrieve
        public override void Retrieve()
        {
            if (aggregatedSvmFeature != null)
            {
                PlusMode = aggregatedSvmFeature.GetSvmPlusMode();
                Logger.Debug(String.Format("Profile.SVMMode Retrieve Mode Get {0}", PlusMode));
            }            
            Level = feature.GetValue<float>("SmartVolumeEffectParameterId");
            Logger.Debug(String.Format("Profile.SVMMode Retrieve Get {0}", Level));
        }

        public override void EffectParameterValueChangedHandler(Object parameters)
        {
            // The null check comes before the mode comparison, so a device without plus-mode
            // support is judged on its level alone.
            if (Level.Equals(feature.GetValue<float>("SmartVolumeEffectParameterId")) != true || 
                (aggregatedSvmFeature != null && PlusMode.Equals(aggregatedSvmFeature.GetSvmPlusMode()) != true))
            {
                base.EffectParameterValueChangedHandler(parameters);
            }
        }
    }
}
