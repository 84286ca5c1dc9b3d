/*
 * Repository key that may carry an index and can derive indexed copies of itself.
 */
namespace Talrerio.Platform.Devices.Features
{
    public interface IDeviceRepositoryKey
    {
        IDeviceRepositoryKey GenerateIndexedKey(int index);

        int Index { get; }

        bool HasIndex { get; }
    }
}
