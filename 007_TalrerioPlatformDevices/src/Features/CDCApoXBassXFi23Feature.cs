/*
 * Routes reads and writes for the subwoofer gain effect through its own typed parameter; every
 * other effect id goes to the base toggleable feature.
 */
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    public class CDCApoXBassXFi23Feature : BasicToggleableFeature
    {
        public CDCApoXBassXFi23Feature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId,
            IDeviceRepositoryKey enableKey, bool isEnabledDefault)
            : base(deviceEndpoint, deviceRepository, featureId, enableKey, isEnabledDefault)
        {
        }

        /// <summary>
        /// For the subwoofer gain id, the value comes from the parameter only when it is a
        /// ByValueEffectParameter of the requested T. A different T or parameter type falls back to
        /// the base lookup.
        /// </summary>
        public override T GetValue<T>(string effectId)
        {
            if ("BassMgmtSubwooferGainId".Equals(effectId))
            {
                var parameter = GetEffectParameter(effectId) as ByValueEffectParameter<T>;
                if (parameter != null)
                {
                    return parameter.GetValue();
                }
            }
            return base.GetValue<T>(effectId);
        }

        /// <summary>
        /// Unlike GetValue, a type mismatch for the subwoofer gain id writes nothing and does not
        /// fall back to the base class.
        /// </summary>
        public override void SetValue<T>(T newValue, string effectId)
        {
            if ("BassMgmtSubwooferGainId".Equals(effectId))
            {
                var parameter = GetEffectParameter(effectId) as ByValueEffectParameter<T>;
                if (parameter != null)
                {
                    parameter.SetValue(newValue);
                }
            }
            else
            {
                base.SetValue<T>(newValue, effectId);
            }
        }
    }
}
