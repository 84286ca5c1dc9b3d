/*
 * Async counterpart of BasicValueToggleableFeature. Effect parameters of type
 * ByValueEffectParameterAsync with the requested T are awaited directly, and all other effects are
 * awaited through the async toggleable base.
 */
using System.Threading.Tasks;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    public class BasicValueToggleableFeatureAsync : BasicToggleableFeatureAsync
    {
        public BasicValueToggleableFeatureAsync(DeviceEndpoint deviceEndpoint,
                                    IDeviceRepository deviceRepository,
                                        string featureId,
                                            IDeviceRepositoryKey enableKey,
                                                bool isEnabledDefault) :
                                                base(deviceEndpoint,
                                                        deviceRepository,
                                                            featureId,
                                                                enableKey,
                                                                    isEnabledDefault)
        {
        }

        public override async Task<T> GetValue<T>(string effectId)
        {
            // Only the async parameter type is checked here. A synchronous
            // ByValueEffectParameter<T> is left to base.GetValue, unlike BasicByValueFeatureAsync,
            // which reads it directly.
            if (GetEffectParameter(effectId) is ByValueEffectParameterAsync<T>)
            {
                var effectParam = GetEffectParameter(effectId) as ByValueEffectParameterAsync<T>;
                return await effectParam.GetValue();
            }
            return await base.GetValue<T>(effectId);
        }

        public override async Task SetValue<T>(T newValue, string effectId)
        {
            // The same rule applies to writes: a matching async parameter takes the value and the
            // base SetValue is not awaited.
            if (GetEffectParameter(effectId) is ByValueEffectParameterAsync<T>)
            {
                var effectParam = GetEffectParameter(effectId) as ByValueEffectParameterAsync<T>;
                await effectParam.SetValue(newValue);
            }
            else
            {
                await base.SetValue(newValue, effectId);
            }
        }
    }
}
