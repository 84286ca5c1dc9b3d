/*
 * Adapts a device's aggregated mic boost feature to the IMixerLine interface, so it can be used
 * where a mixer line with a boost control is expected. The constructor looks the feature up once.
 * GetLevel, SetLevel and GetMaxValue read and write the feature's level parameter, and changes to
 * that parameter on the device side are passed on through MixerChangedHandler. All channel and
 * mute members throw NotSupportedException, so callers must treat it as a single level control.
 */
using System;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Mixer;

namespace ZalnoBex.UI.Framework.ViewModels.Mixer
{
    public class MicBoostViewModel : IMixerLine
    {
        private Device device;
        private AggregatedFeature micBoostFeature;

        public event MixerChangedDelegate MixerChangedHandler;

        public MicBoostViewModel(Device device)
        {
            this.device = device;

            AcquireMicBoostFeature();
        }

        public uint GetChannelCount()
        {
            throw new NotSupportedException();
        }

        public float GetChannelLevel(uint channel)
        {
            throw new NotSupportedException();
        }

        public float GetLevel()
        {
            return GetMicBoost();
        }

        public bool GetMute()
        {
            throw new NotSupportedException();
        }

        public void SetChannelLevel(uint channel, float level)
        {
            throw new NotSupportedException();
        }

        public void SetLevel(float level)
        {
            SetMicBoost(level);
        }

        public void SetMute(bool mute)
        {
            throw new NotSupportedException();
        }

        public bool IsAvailable()
        {
            // Returns false when the lookup found no feature; GetLevel, SetLevel and GetMaxValue
            // dereference the feature and need this to be true.
            return micBoostFeature != null;
        }

        private void AcquireMicBoostFeature()
        {
            // Detaching from any earlier feature first means a repeated lookup leaves one
            // subscription rather than two, which would raise MixerChangedHandler twice per
            // change.
            if (micBoostFeature != null)
            {
                micBoostFeature.EffectParameterValueChangedHanlder -= OnMicBoostLevelChanged;
            }

            micBoostFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "MicBoostFeatureId", Talrerio.Platform.CoreAudio.Enumerations.EDataFlow.eRender);
            if (micBoostFeature != null)
            {
                micBoostFeature.EffectParameterValueChangedHanlder += OnMicBoostLevelChanged;
            }
        }

        private void OnMicBoostLevelChanged(object parameters)
        {
            if (MixerChangedHandler != null)
            {
                // Passes the freshly read level; the remaining arguments are always false, 0 and
                // null.
                MixerChangedHandler(GetMicBoost(), false, 0, null);
            }
        }

        private float GetMicBoost()
        {
            return micBoostFeature.GetValue<float>("MicBoostLevelParameterId");
        }

        private void SetMicBoost(float boost)
        {
            micBoostFeature.SetValue(boost, "MicBoostLevelParameterId");
        }

        public float GetMaxValue()
        {
            // The upper bound comes from the level parameter's range config on the device.
            return micBoostFeature.GetRangeConfig<float>("MicBoostLevelParameterId").Max;
        }
    }
}
