/*
 * Typed key that reads a T over an HID connection, synchronously only, and can derive indexed
 * copies of itself.
 */
using Talrerio.Platform.Devices.Models.HIDDevices;

namespace Talrerio.Platform.Devices.Features.HIDDevices
{
    public interface IHIDGetKey<T>
    {
        IHIDGetKey<T> GenerateIndexedKey(int index);
        T GetValue(HIDConnection hidConnection);
    }
}
