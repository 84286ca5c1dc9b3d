/*
 * Sends reads and writes of BassMgmtSubwooferGainId straight to its effect parameter when that
 * parameter is a ByValueEffectParameter of the requested type. Every other id or type is handed to
 * BasicToggleableFeature.
 */
using Talrerio.Platform.Devices.Features.CDCDevices;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models;
using System;

namespace Talrerio.Platform.Devices.Features
{
    /// <summary>
    /// A BassRedirectionFeature feature class which gets or sets BassMgmtSubwooferGainId
    /// through its by-value effect parameter when available
    /// </summary>
    public class BassRedirectionFeature : BasicToggleableFeature
    {
        public BassRedirectionFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId, IDeviceRepositoryKey enableKey, bool isEnabledDefault) : base(deviceEndpoint, deviceRepository, featureId, enableKey, isEnabledDefault)
        {

        }
        public override T GetValue<T>(string effectId)
        {
            if ("BassMgmtSubwooferGainId".Equals(effectId))
            {
                IEffectParameter parameter = GetEffectParameter(effectId);
                // The type test needs an exact T match: a ByValueEffectParameter<uint> read as
                // GetValue<int> fails the test and goes to the base read.
                if (parameter is ByValueEffectParameter<T>)
                {
                    ByValueEffectParameter<T> byValueParameter = GetEffectParameter(effectId) as ByValueEffectParameter<T>;
                    return byValueParameter.GetValue();
                }
            }
            // Reached for every other effect id and for a subwoofer gain parameter of another
            // type.
            return base.GetValue<T>(effectId);
        }

        public override void SetValue<T>(T newValue, string effectId)
        {
            // For the subwoofer gain id with a parameter of another type, the write falls back to
            // the base handling.
            if ("BassMgmtSubwooferGainId".Equals(effectId))
            {
                IEffectParameter parameter = GetEffectParameter(effectId);
                if (parameter is ByValueEffectParameter<T>)
                {
                    ByValueEffectParameter<T> byValueParameter = parameter as ByValueEffectParameter<T>;
                    byValueParameter.SetValue(newValue);
                    // Returning here keeps the write to the parameter alone; the base SetValue is
                    // not also called for this id.
                    return;
                }
                base.SetValue(newValue, effectId);
            }
            else
            {
                // All other effect ids keep the inherited behaviour unchanged.
                base.SetValue(newValue, effectId);
            }
        }
    }
}
