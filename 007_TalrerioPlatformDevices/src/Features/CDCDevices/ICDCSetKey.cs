/*
 * Typed key that writes a T over a CDC connection, either synchronously or asynchronously.
 * FireImmediateResponse is a per-key flag, and GenerateIndexedKey returns an indexed key of the
 * same type.
 */
using System.Threading.Tasks;
using Talrerio.Platform.Devices.Models.CDCDevices;

namespace Talrerio.Platform.Devices.Features.CDCDevices
{
    public interface ICDCSetKey<T>
    {
        bool FireImmediateResponse { get; }

        ICDCSetKey<T> GenerateIndexedKey(int index);
        void SetValue(CDCConnection cDCConnection, T value);

        Task SetValueAsync(CDCConnection cdcConnection, T value);
    }
}
