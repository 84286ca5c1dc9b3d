/*
 * Feature offering a typed list of enumerable entries and a selected index held as a uint.
 */
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Features
{
    public interface IFeatureEnumerable : IFeature
    {
        List<EnumerableData<T>> EnumerateList<T>();

        void SetIndex(uint index);
        uint GetIndex();
    }
}
