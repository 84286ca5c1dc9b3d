/*
 * Preset origin: factory presets are 0 and custom presets are 1.
 */
using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Storage;
using System.Windows;
using System.Xml.Serialization;

namespace ZalnoBex.UI.Framework.Utils.Lighting
{
    public enum LEDPresetType
    {
        PresetTypeFactory,
        PresetTypeCustom,
    };
}
