/*
 * Forwards speaker EQ preset calls to the SpeakerEqFeatureId feature of the first selected
 * endpoint, and re-raises that feature's property-change events as SpeakerEqChangedHandler. Each
 * method looks the feature up again. When it is not an ISpeakerEqFeature, the method does nothing
 * or returns -1.
 */
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.CDCDevices;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Selections
{
    public class AggregatedSpeakerEqFeature : IAggregatedSpeakerEqFeature
    {
        public List<DeviceEndpoint> SelectedDeviceEndpoints { get; }

        /// <summary>
        /// Subscribes once, at construction, to the feature found at that moment. If the first
        /// endpoint's feature is missing or of another type, no subscription is made and the event
        /// never fires. An empty list throws ArgumentOutOfRangeException here.
        /// </summary>
        public AggregatedSpeakerEqFeature(List<DeviceEndpoint> selectedDeviceEndpoints)
        {
            SelectedDeviceEndpoints = selectedDeviceEndpoints;

            var feature = SelectedDeviceEndpoints[0].GetFeature("SpeakerEqFeatureId") as ISpeakerEqFeature;
            if (feature != null)
            {
                feature.DevicePropertyChangedEventHandler += SpeakerEqChanged;
            }
        }

        public void InitializePresetFiles(List<string> presetFilesList)
        {
            var feature = SelectedDeviceEndpoints[0].GetFeature("SpeakerEqFeatureId") as ISpeakerEqFeature;
            feature?.InitializePresetFiles(presetFilesList);
        }

        public int GetSpeakerEqPreset()
        {
            var feature = SelectedDeviceEndpoints[0].GetFeature("SpeakerEqFeatureId") as ISpeakerEqFeature;
            if (feature != null)
            {
                return feature.GetSpeakerEqPreset();
            }
            // -1 means the first endpoint has no ISpeakerEqFeature to report a preset.
            return -1;
        }

        public void SetSpeakerEqPreset(int idx)
        {
            var feature = SelectedDeviceEndpoints[0].GetFeature("SpeakerEqFeatureId") as ISpeakerEqFeature;
            feature?.SetSpeakerEqPreset(idx);
        }

        public void Restore()
        {
            var feature = SelectedDeviceEndpoints[0].GetFeature("SpeakerEqFeatureId") as ISpeakerEqFeature;
            feature?.Restore();
        }

        public event SpeakerEqChangedDelegate SpeakerEqChangedHandler;
        /// <summary>
        /// Relays the feature's event unchanged; the null-conditional call skips the relay when
        /// nothing has subscribed.
        /// </summary>
        private void SpeakerEqChanged(DevicePropertyChangedEvent devicePropertyChangedEvent)
        {
            SpeakerEqChangedHandler?.Invoke(devicePropertyChangedEvent);
        }
    }
}
