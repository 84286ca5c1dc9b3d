/*
 * Effect parameters without an index, with generic get, set and range-config lookup. The Async
 * variant adds task-returning get and set alongside the synchronous ones.
 */
using System.Threading.Tasks;

namespace Talrerio.Platform.Devices.Features.Effects
{
    public interface INonIndexedEffectParameter : IEffectParameter
    {
        T GetValue<T>();
        void SetValue<T>(T value);

        EffectParameterRangeConfig<T> GetEffectScaleConfig<T>();
    }

    public interface INonIndexedEffectParameterAsync : INonIndexedEffectParameter
    {
        Task<T> GetValueAsync<T>();
        Task SetValueAsync<T>(T value);
    }
}
