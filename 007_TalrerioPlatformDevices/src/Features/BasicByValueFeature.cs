/*
 * Adds by-value effect parameters to a basic feature. GetValue and SetValue use the effect's own
 * value when it is a ByValueEffectParameter of the requested type, and fall back to the base
 * feature otherwise.
 */
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    public class BasicByValueFeature : BasicFeature
    {
        public BasicByValueFeature(DeviceEndpoint deviceEndpoint,
                                    IDeviceRepository deviceRepository,
                                        string featureId) :
                                        base(deviceEndpoint,
                                                deviceRepository,
                                                    featureId)
        {
        }

        public override T GetValue<T>(string effectId)
        {
            // The type argument must match exactly: an effect held as ByValueEffectParameter<uint>
            // and read with GetValue<int> falls through to the base.
            if (GetEffectParameter(effectId) is ByValueEffectParameter<T>)
            {
                var effectParam = GetEffectParameter(effectId) as ByValueEffectParameter<T>;
                return effectParam.GetValue();
            }

            return base.GetValue<T>(effectId);
        }

        public override void SetValue<T>(T newValue, string effectId)
        {
            var effect = GetEffectParameter(effectId);
            if (effect is ByValueEffectParameter<T>)
            {
                var effectParam = effect as ByValueEffectParameter<T>;
                effectParam.SetValue(newValue);
                return;
            }

            base.SetValue(newValue, effectId);
        }
    }
}
