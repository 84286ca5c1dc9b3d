/*
 * Extends BasicByValueFeature with awaitable reads and writes. Async effect parameters are
 * awaited, synchronous by-value parameters are used directly, and other effects go to the
 * synchronous base. Indexed reads and writes go to a separate BasicFeatureAsync built over the
 * same endpoint, repository and feature id.
 */
using System.Threading.Tasks;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    public class BasicByValueFeatureAsync : BasicByValueFeature, IFeatureAsync, IValueFeature
    {
        /// <summary>
        /// Receives every indexed GetValue and SetValue call; the non-indexed calls never use it.
        /// </summary>
        private BasicFeatureAsync basicFeatureAsync;

        public BasicByValueFeatureAsync(DeviceEndpoint deviceEndpoint,
                                    IDeviceRepository deviceRepository,
                                    string featureId) :
                                    base(deviceEndpoint,
                                         deviceRepository,
                                         featureId)
        {
            basicFeatureAsync = new BasicFeatureAsync(deviceEndpoint,
                                         deviceRepository,
                                         featureId);
        }

        /// <summary>
        /// This Task-returning GetValue hides the base method of the same name, so a caller holding
        /// a BasicByValueFeature reference gets the synchronous version. Checks run in order: async
        /// parameter, then synchronous parameter, then base.
        /// </summary>
        public virtual async Task<T> GetValue<T>(string effectId)
        {
            if (GetEffectParameter(effectId) is ByValueEffectParameterAsync<T>)
            {
                var effectParam = GetEffectParameter(effectId) as ByValueEffectParameterAsync<T>;
                return await effectParam.GetValue();
            }
            else if (GetEffectParameter(effectId) is ByValueEffectParameter<T>)
            {
                var effectParam = GetEffectParameter(effectId) as ByValueEffectParameter<T>;
                return effectParam.GetValue();
            }
            return base.GetValue<T>(effectId);
        }

        /// <summary>
        /// The same three-way order as GetValue; exactly one branch writes the value.
        /// </summary>
        public virtual async Task SetValue<T>(T newValue, string effectId)
        {
            var effect = GetEffectParameter(effectId);
            if (effect is ByValueEffectParameterAsync<T>)
            {
                var effectParam = effect as ByValueEffectParameterAsync<T>;
                await effectParam.SetValue(newValue);
            }
            else if (effect is ByValueEffectParameter<T>)
            {
                var effectParam = effect as ByValueEffectParameter<T>;
                effectParam.SetValue(newValue);
            }
            else
            {
                base.SetValue(newValue, effectId);
            }
        }


        public async Task<T> GetValue<T>(string effectId, int index)
        {
            return await basicFeatureAsync.GetValue<T>(effectId, index);
        }

        public async Task SetValue<T>(T newValue, string effectId, int index)
        {
            await basicFeatureAsync.SetValue(newValue, effectId, index);
        }

        /// <summary>
        /// IValueFeature forms of the async GetValue and SetValue above.
        /// </summary>
        public virtual Task<T> GetValueAsync<T>(string effectId, bool isDryRun = false) => GetValue<T>(effectId);

        /// <summary>
        /// isDryRun is accepted for IValueFeature and not forwarded, so the call behaves the same
        /// whatever its value.
        /// </summary>
        public virtual Task SetValueAsync<T>(T value, string effectId, bool isDryRun = false) => SetValue(value, effectId);

        /// <summary>
        /// The endpoint owns this feature and releases it with itself; a viewer's Dispose leaves
        /// it in place.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
