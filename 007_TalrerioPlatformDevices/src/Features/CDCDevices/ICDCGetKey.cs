/*
 * Typed key that reads a value of type T over a CDC connection, either synchronously or
 * asynchronously, and can derive indexed copies of itself.
 */
using System.Threading.Tasks;
using Talrerio.Platform.Devices.Models.CDCDevices;

namespace Talrerio.Platform.Devices.Features.CDCDevices
{
    public interface ICDCGetKey<T>
    {
        ICDCGetKey<T> GenerateIndexedKey(int index);

        T GetValue(CDCConnection cdcConnection);

        Task<T> GetValueAsync(CDCConnection cdcConnection);
    }
}
