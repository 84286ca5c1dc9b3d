/*
 * Callback signature that passes a handler the new AudioFormat value.
 */
using Talrerio.Platform.Devices.Features;

namespace Talrerio.Platform.Devices.Models
{
    public delegate void DeviceEndpointFormatChangedDelegate(AudioFormat newFormat);
}
