/*
 * Uint-backed profile values 0 to 3, plus Default at 0xFF.
 */
namespace Talrerio.Platform.Devices.Features.HIDDevices
{
    public enum AudioProfile : uint
    {
        Off = 0,
        Game = 1,
        Movie = 2,
        Music = 3,
        Default = 0xFF,
    }
}
