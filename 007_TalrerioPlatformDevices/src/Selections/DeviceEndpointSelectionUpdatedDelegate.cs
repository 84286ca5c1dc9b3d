/*
 * Parameterless callback signature; handlers get no arguments and must query the current selection
 * themselves.
 */
namespace Talrerio.Platform.Devices.Selections
{
    public delegate void DeviceEndpointSelectionUpdatedDelegate();
}
