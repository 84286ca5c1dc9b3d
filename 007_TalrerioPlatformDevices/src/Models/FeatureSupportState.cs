/*
 * Implicit values: Supported is 0, so an uninitialized field reads as Supported; NotSupported is 1
 * and Undetermined is 2.
 */
namespace Talrerio.Platform.Devices.Models
{
    public enum FeatureSupportState
    {
        Supported,
        NotSupported,
        Undetermined
    }
}
