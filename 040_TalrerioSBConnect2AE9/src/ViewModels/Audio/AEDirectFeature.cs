/*
 * Tracks whether the device's current speaker configuration is one of the direct modes, and
 * exposes that as an enable flag behind IAggregatedFeature. The constructor fetches the aggregated
 * speaker-config feature for the device, subscribes to its change event and sets the initial flag
 * from the driver state. Each later driver change recomputes the flag and raises
 * FeatureToggledHandler only when it flips. SetEnabled lets a caller overwrite the flag and always
 * raises the event. Only the enabled state is supported: every value, range, index and toggle
 * member throws NotSupportedException, and each _FCFE variant forwards to or matches its plain
 * counterpart.
 */
#region

using System;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;

#endregion

namespace Talrerio.SBConnect2.AE9.ViewModels.Audio
{
    public class AEDirectFeature : IAggregatedFeature
    {
        #region Non-Public Properties

        /// <summary>
        /// Returned by IsEnabled. It can differ from isDirectMode after SetEnabled until the next
        /// driver change brings the two back together.
        /// </summary>
        private bool Enabled;

        #endregion

        #region Member Fields

        private readonly AggregatedSpeakerConfigFeature aggregatedSpeakerConfigFeature;
        /// <summary>
        /// Last value derived from the driver by UpdateDirectModeState; it stays false until a
        /// configuration has been read.
        /// </summary>
        private bool isDirectMode;

        #endregion

        public event EffectParameterValueChangedDelegate EffectParameterValueChangedHanlder;
        public event FeatureToggledDelegate FeatureToggledHandler;

        #region Public Properties

        public string FeatureId => "StereoDirectFeatureId";

        #endregion

        #region Constructors

        public AEDirectFeature(Device device)
        {
            if (aggregatedSpeakerConfigFeature != null)
            {
                aggregatedSpeakerConfigFeature.SpeakerConfigChangedHandler -= OnSpeakerConfigFeatureChange;
            }

            // If the service returns null, no subscription is made and the flag stays false,
            // because UpdateDirectModeState then has nothing to read.
            aggregatedSpeakerConfigFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device);
            if (aggregatedSpeakerConfigFeature != null)
            {
                aggregatedSpeakerConfigFeature.SpeakerConfigChangedHandler += OnSpeakerConfigFeatureChange;
            }

            UpdateDirectModeState();
            Enabled = isDirectMode;
        }

        #endregion

        #region Non-Public Methods

        /// <summary>
        /// Recomputes from the driver and notifies only on a real change. For example, switching
        /// from DIRECT_SPEAKER to a normal speaker mode sets the flag false and raises
        /// FeatureToggledHandler once, while a switch between two direct modes raises nothing.
        /// </summary>
        private void OnSpeakerConfigFeatureChange(object parameters)
        {
            UpdateDirectModeState();
            if (isDirectMode != Enabled)
            {
                Enabled = isDirectMode;
                FeatureToggledHandler?.Invoke(null);
            }
        }

        private void UpdateDirectModeState()
        {
            // A null feature or null config returns early and keeps the previous isDirectMode
            // instead of resetting it.
            var spkConfig = aggregatedSpeakerConfigFeature?.GetSpeakerConfig();
            if (spkConfig == null)
                return;

            // DIRECT_HP counts as direct, along with both direct speaker modes.
            if ((spkConfig.SpeakerMode == SpeakerMode.DEVICE_SPEAKER_MODE_DIRECT_HP)
                || (spkConfig.SpeakerMode == SpeakerMode.DEVICE_SPEAKER_MODE_DIRECT_SPEAKER_HDR)
                || (spkConfig.SpeakerMode == SpeakerMode.DEVICE_SPEAKER_MODE_DIRECT_SPEAKER))
            {
                isDirectMode = true;
            }
            else
            {
                isDirectMode = false;
            }
        }

        #endregion

        #region Public Methods

        public int GetNumOfIndices(string effectId)
        {
            throw new NotSupportedException();
        }

        public EffectParameterRangeConfig<T> GetRangeConfig<T>(string effectId)
        {
            throw new NotSupportedException();
        }

        public EffectParameterRangeConfig<T> GetRangeConfig<T>(string effectId, int index)
        {
            throw new NotSupportedException();
        }

        public T GetValue<T>(string effectId)
        {
            throw new NotSupportedException();
        }

        public T GetValue_FCFE<T>(string effectId)
        {
            throw new NotSupportedException();
        }

        public T GetValue<T>(string effectId, int index)
        {
            throw new NotSupportedException();
        }

        public T GetValue_FCFE<T>(string effectId, int index)
        {
            throw new NotSupportedException();
        }

        public bool IsEnabled()
        {
            return Enabled;
        }

        public bool IsEnabled_FCFE()
        {
            return IsEnabled();
        }

        /// <summary>
        /// Stores the flag and notifies even when the value is unchanged; nothing is written to the
        /// device here.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            Enabled = enabled;
            FeatureToggledHandler?.Invoke(null);
        }

        public void SetEnabled_FCFE(bool enabled)
        {
            SetEnabled(enabled);
        }

        public void SetValue<T>(T newValue, string effectId)
        {
            throw new NotSupportedException();
        }

        public void SetValue_FCFE<T>(T newValue, string effectId)
        {
            throw new NotSupportedException();
        }

        public void SetValue<T>(T newValue, string effectId, int index)
        {
            throw new NotSupportedException();
        }

        public void SetValue_FCFE<T>(T newValue, string effectId, int index)
        {
            throw new NotSupportedException();
        }

        public void Toggle()
        {
            throw new NotSupportedException();
        }

        public void Toggle_FCFE()
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
