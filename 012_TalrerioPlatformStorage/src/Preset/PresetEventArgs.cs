/*
 * Event data that pairs a Device with a preset id. Setters are protected, so only this class or a
 * subclass can change them after construction.
 */
using System;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Storage.Preset
{
    public class PresetEventArgs : EventArgs
    {
        public Device DeviceObj   { get; protected set; }
        public String PresetId    { get; protected set; }

        public PresetEventArgs(Device device, string presetId)
        {
            DeviceObj = device;
            PresetId = presetId;
        }
    }
}
