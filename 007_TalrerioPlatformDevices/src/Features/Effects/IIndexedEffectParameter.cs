/*
 * Effect parameters addressed by an integer index, with generic get, set and range-config lookup
 * for each index. The Async variant adds task-returning get and set on top of the synchronous
 * members.
 */
using System.Threading.Tasks;

namespace Talrerio.Platform.Devices.Features.Effects
{
    public interface IIndexedEffectParameter : IEffectParameter
    {
        T GetValue<T>(int index);
        void SetValue<T>(int index, T value);

        EffectParameterRangeConfig<T> GetEffectScaleConfig<T>(int index);
    }

    public interface IIndexedEffectParameterAsync : IIndexedEffectParameter
    {
        Task<T> GetValueAsync<T>(int index);
        Task SetValueAsync<T>(int index, T value);
    }
}
