/*
 * Looks up repository keys by name, and HasKey lets callers check a name before calling GetKey.
 */
namespace Talrerio.Platform.Devices.Features
{
    public interface IDeviceConfigCenter
    {
        IDeviceRepositoryKey GetKey(string name);
        bool HasKey(string name);
    }
}
