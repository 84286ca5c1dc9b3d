/*
 * Device event kinds numbered 0 to 21, followed by three alias names that reuse existing values. A
 * switch over this enum can name each value only once, so an alias and its target cannot both be
 * case labels.
 */
namespace Talrerio.Platform.Devices.Models
{
    public enum DeviceEventType
    {
        DeviceAdded = 0,
        DeviceRemoved = 1,
        DeviceActiveStateChanged = 2,
        DeviceEndpointAdded = 3,
        DeviceEndpointRemoved = 4,
        DeviceMixerEndpointAdded = 5,
        DeviceMixerEndpointRemoved = 6,
        DeviceDiscovered = 7,
        InvalidDriverDeviceAdded = 8,
        InvalidDriverDeviceRemoved = 9,
        DefaultDeviceChanged = 10,
        SpeakerConfigurationChanged = 11,
        OptionConfigurationChanged = 12,
        OutputDeviceChanged = 13,
        PlaybackDeviceIconChanged = 14,
        CalibrationFeatureAdded = 15,
        CalibrationFeatureRemoved = 16,
        DevicePatternChangedEvent = 17,
        AudioProcessingModeChangedEvent = 18,
        OutEndpointChangedEvent = 19,
        InEndpointChangedEvent = 20,
        SelectedEndpointsChanged = 21,
        /// <summary>
        /// USABILITY_CHANGED_REMOVED is 1, USABILITY_CHANGED_READY is 0, and
        /// DeviceEndpointDisconnected below is 4.
        /// </summary>
        USABILITY_CHANGED_REMOVED = DeviceRemoved,
        USABILITY_CHANGED_READY = DeviceAdded,
        DeviceEndpointDisconnected = DeviceEndpointRemoved
    }
}
