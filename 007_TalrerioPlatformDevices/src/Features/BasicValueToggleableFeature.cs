/*
 * Gives a toggleable feature the same by-value access as BasicByValueFeature. Reads and writes use
 * the effect parameter's own value when it is a ByValueEffectParameter of exactly the requested
 * type, and go to the toggleable base otherwise.
 */
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    public class BasicValueToggleableFeature : BasicToggleableFeature
    {
        public BasicValueToggleableFeature
                                (DeviceEndpoint deviceEndpoint,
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

        public override T GetValue<T>(string effectId)
        {
            // Looks up the effect parameter twice, once to test its type and once to cast. Any
            // mismatch, including a different T, falls to base.GetValue.
            if (GetEffectParameter(effectId) is ByValueEffectParameter<T>)
            {
                var effectParam = GetEffectParameter(effectId) as ByValueEffectParameter<T>;
                return effectParam.GetValue();
            }

            return base.GetValue<T>(effectId);
        }

        public override void SetValue<T>(T newValue, string effectId)
        {
            // On a match the value is written and the method returns, so the base SetValue does
            // not also run.
            if (GetEffectParameter(effectId) is ByValueEffectParameter<T>)
            {
                var effectParam = GetEffectParameter(effectId) as ByValueEffectParameter<T>;
                effectParam.SetValue(newValue);
                return;
            }

            base.SetValue(newValue, effectId);
        }
    }
}
