/*
 * Mutable struct pairing a uint index with a value of type T.
 */
namespace Talrerio.Platform.Devices.Features
{
    public struct EnumerableData<T>
    {
        public uint Index { get; set; }

        public T Data { get; set; }
    }
}
