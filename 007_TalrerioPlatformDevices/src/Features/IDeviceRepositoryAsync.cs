/*
 * Async repository whose GetValue and SetValue hide the synchronous ones with task-returning
 * versions. They keep the same parameters and the same Talrerio location default.
 */
using System.Threading.Tasks;

namespace Talrerio.Platform.Devices.Features
{
    public interface IDeviceRepositoryAsync : IDeviceRepository
    {
        Task<T> GetValue<T>(IDeviceRepositoryKey key, DeviceRepositoryLocation location = DeviceRepositoryLocation.Talrerio);
        Task SetValue<T>(IDeviceRepositoryKey key, T val, DeviceRepositoryLocation location = DeviceRepositoryLocation.Talrerio);
    }
}
