/*
 * Produces a product code name string for a device or an endpoint.
 */
namespace Talrerio.Platform.Devices.Models
{
    public interface IProductCodeNameGenerator
    {
        string GenerateName(Device device);
        string GenerateName(DeviceEndpoint deviceEndpoint);
    }
}
