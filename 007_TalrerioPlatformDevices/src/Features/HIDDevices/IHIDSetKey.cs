/*
 * Typed key that writes a T over an HID connection; unlike the CDC set key, it has no async form.
 */
using Talrerio.Platform.Devices.Models.HIDDevices;

namespace Talrerio.Platform.Devices.Features.HIDDevices
{
    public interface IHIDSetKey<T>
    {
        bool FireImmediateResponse { get; }

        IHIDSetKey<T> GenerateIndexedKey(int index);
        void SetValue(HIDConnection hidConnection, T value);
    }
}
