/*
 * Async counterpart of BasicFeature. Each method finds the effect parameter by id through the
 * inherited GetEffectParameter, casts it to the async indexed or non-indexed interface and awaits
 * it. Gets throw EffectParameterNotSupportedException when the id is unknown or the parameter
 * lacks the needed async interface, while sets then do nothing. GetValueAsync and SetValueAsync
 * forward to the non-indexed forms.
 */
using Talrerio.Platform.Devices.Features.Effects;
using System.Threading.Tasks;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    public class BasicFeatureAsync : BasicFeature, IFeatureAsync, IValueFeature
    {
        public BasicFeatureAsync(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId) : base(deviceEndpoint, deviceRepository, featureId)
        {
        }


        /// <summary>
        /// These hide BasicFeature's synchronous GetValue with the same parameters, so a
        /// BasicFeature-typed reference still runs the synchronous versions. A parameter that
        /// implements only the synchronous interface fails here.
        /// </summary>
        public virtual async Task<T> GetValue<T>(string effectId)
        {
            INonIndexedEffectParameterAsync NonIndexEffectParameterAsync = GetEffectParameter(effectId) as INonIndexedEffectParameterAsync;
            if (NonIndexEffectParameterAsync != null)
            {
                T returnValue = await NonIndexEffectParameterAsync.GetValueAsync<T>();
                return returnValue;
            }
            else
            {
                throw new EffectParameterNotSupportedException();
            }
        }

        public virtual async Task<T> GetValue<T>(string effectId, int index)
        {
            IIndexedEffectParameterAsync IndexedEffectParameterAsync = GetEffectParameter(effectId) as IIndexedEffectParameterAsync;

            if (IndexedEffectParameterAsync != null)
            {
                T returnValue = await IndexedEffectParameterAsync.GetValueAsync<T>(index);
                return returnValue;
            }
            else
            {
                throw new EffectParameterNotSupportedException();
            }
        }

        /// <summary>
        /// Returns a completed task without writing when no async non-indexed parameter has the id.
        /// </summary>
        public virtual async Task SetValue<T>(T newValue, string effectId)
        {
            INonIndexedEffectParameterAsync NonIndexEffectParameterAsync = GetEffectParameter(effectId) as INonIndexedEffectParameterAsync;
            if (NonIndexEffectParameterAsync != null)
            {
                await NonIndexEffectParameterAsync.SetValueAsync(newValue);
            }
        }

        /// <summary>
        /// Passes the index first and the value second to the parameter, the reverse of this
        /// method's own argument order.
        /// </summary>
        public virtual async Task SetValue<T>(T newValue, string effectId, int index)
        {
            IIndexedEffectParameterAsync IndexedEffectParameterAsync = GetEffectParameter(effectId) as IIndexedEffectParameterAsync;

            if (IndexedEffectParameterAsync != null)
            {
                await IndexedEffectParameterAsync.SetValueAsync(index, newValue);
            }
        }

        /// <summary>
        /// IValueFeature forms of the async GetValue and SetValue above.
        /// </summary>
        public virtual Task<T> GetValueAsync<T>(string effectId, bool isDryRun = false) => GetValue<T>(effectId);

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
