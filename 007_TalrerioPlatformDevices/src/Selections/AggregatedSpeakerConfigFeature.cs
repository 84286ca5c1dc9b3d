/*
 * Aggregates speaker-configuration access for selected endpoints by forwarding every call to the
 * object registered as "SpeakerConfigFeatureId" on the first endpoint. That object is cast per
 * call to ISpeakerConfigFeature, IApoCDCSpeakerConfigFeature or ISoundCoreSpeakerConfigFeature, so
 * each call works only if the object implements the interface involved. Missing features produce
 * empty lists, null, uint.MaxValue, FullRangeSpeakerMask.None or no-ops. Change notifications from
 * the feature are relayed through SpeakerConfigChangedHandler.
 */
using System.Collections.Generic;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Selections
{
    public class AggregatedSpeakerConfigFeature : IAggregatedSpeakerConfigFeature, 
        IApoCDCSpeakerConfigFeature, ISoundCoreSpeakerConfigFeature
    {
        /// <summary>
        /// Assigned only by the list constructor. The parameterless constructor leaves it null.
        /// </summary>
        public List<DeviceEndpoint> SelectedDeviceEndpoints { get; }

        public AggregatedSpeakerConfigFeature()
        { }

        public AggregatedSpeakerConfigFeature(List<DeviceEndpoint> selectedDeviceEndpoints)
        {
            SelectedDeviceEndpoints = selectedDeviceEndpoints;
            // Subscribes once, to the feature present at construction. A feature added later is
            // not observed. The lambda keeps this object referenced from the feature's event for
            // as long as the subscription exists.
            var feature = SelectedDeviceEndpoints[0].GetFeature("SpeakerConfigFeatureId") as ISpeakerConfigFeature;
            if (feature != null)
                feature.DevicePropertyChangedEventHandler += (e) => SpeakerConfigChanged(e);
        }

        /// <summary>
        /// Re-raises the feature's property-change event to this object's own subscribers, if any.
        /// </summary>
        private void SpeakerConfigChanged(DevicePropertyChangedEvent devicePropertyChangedEvent) {
			SpeakerConfigChangedHandler?.Invoke(devicePropertyChangedEvent);
		}

        public virtual List<SpeakerConfig> GetSupportedSpeakerConfigs()
        {
            var feature = SelectedDeviceEndpoints[0].GetFeature("SpeakerConfigFeatureId") as ISpeakerConfigFeature;
            // Returns a fresh empty list, not null, when no speaker-config feature is registered;
            // GetSupportedSpeakerModes does the same.
            return feature != null ? feature.GetSupportedSpeakerConfigs() : new List<SpeakerConfig>();
        }

		public List<SpeakerMode> GetSupportedSpeakerModes()
		{
			var feature = SelectedDeviceEndpoints[0].GetFeature("SpeakerConfigFeatureId") as ISpeakerConfigFeature;
			return feature != null ? feature.GetSupportedSpeakerModes() : new List<SpeakerMode>();
		}

		public virtual SpeakerConfig GetSpeakerConfig()
        {
            var feature = SelectedDeviceEndpoints[0].GetFeature("SpeakerConfigFeatureId") as ISpeakerConfigFeature;
            // Unlike the list getters, this returns null when the feature is missing.
            return feature?.GetSpeakerConfig();
        }

        public virtual void SetSpeakerConfig(SpeakerConfig config)
        {
            var feature = SelectedDeviceEndpoints[0].GetFeature("SpeakerConfigFeatureId") as ISpeakerConfigFeature;
            // Always passes true as the second argument; callers cannot change it through this
            // method.
            feature?.SetSpeakerConfig(config, true);
        }

		public void Restore()
		{
			var feature = SelectedDeviceEndpoints[0].GetFeature("SpeakerConfigFeatureId") as ISpeakerConfigFeature;
			feature?.Restore();
		}

		public event SpeakerConfigChangedDelegate SpeakerConfigChangedHandler;

        public void SyncAPODeviceOutput(uint speakerChannelMask)
        {
            // This method and the ones below reuse the same feature id with a different interface
            // cast. A feature that lacks that interface makes the call silently do nothing.
            var feature = SelectedDeviceEndpoints[0].GetFeature("SpeakerConfigFeatureId") as IApoCDCSpeakerConfigFeature;
            feature?.SyncAPODeviceOutput(speakerChannelMask);
        }

        public uint GetPhysicalSpeakerConfig()
        {
            var feature = SelectedDeviceEndpoints[0].GetFeature("SpeakerConfigFeatureId") as ISoundCoreSpeakerConfigFeature;
            // uint.MaxValue is the "unknown" value when no sound-core feature is present.
            return feature?.GetPhysicalSpeakerConfig() ?? uint.MaxValue;
        }

        public void SetPhysicalSpeakerConfig(uint speakerChannelMask)
        {
            var feature = SelectedDeviceEndpoints[0].GetFeature("SpeakerConfigFeatureId") as ISoundCoreSpeakerConfigFeature;
            feature?.SetPhysicalSpeakerConfig(speakerChannelMask);
        }

        public List<SpeakerConfig> GetAdditionalPhysicalSpeakerConfigs()
        {
            var feature = SelectedDeviceEndpoints[0].GetFeature("SpeakerConfigFeatureId") as ISoundCoreSpeakerConfigFeature;
            // The ?? fallback also covers a feature that itself returns null, giving an empty list
            // either way.
            return feature?.GetAdditionalPhysicalSpeakerConfigs() ?? new List<SpeakerConfig>();
        }

        public FullRangeSpeakerMask GetFullRangeSpeakerMask()
        {
            var feature = SelectedDeviceEndpoints[0].GetFeature("SpeakerConfigFeatureId") as ISoundCoreSpeakerConfigFeature;
            return feature?.GetFullRangeSpeakerMask() ?? FullRangeSpeakerMask.None;
        }

        public void SetFullRangeSpeakerMask(FullRangeSpeakerMask fullRangeSpeakerMask)
        {
            var feature = SelectedDeviceEndpoints[0].GetFeature("SpeakerConfigFeatureId") as ISoundCoreSpeakerConfigFeature;
            feature?.SetFullRangeSpeakerMask(fullRangeSpeakerMask);
        }
    }
}
