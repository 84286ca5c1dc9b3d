/*
 * CMSS surround feature that couples the CMSS surround parameter to an EAX environment reverb
 * parameter. Setting "CmssSurroundEffectParameterId" through the synchronous SetValue stores the
 * value first. Then, only when the feature is enabled and both parameters are in EffectParameters,
 * it either writes a reverb level computed by ImmersionReverbAlgo and turns on the EAX environment
 * feature key, or resets the reverb parameter to its scale minimum. The constructor also registers
 * interest in the CMSS surround key.
 */
using System.Linq;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    public class ImmersionFeature : CmssSurroundFeature
    {
        private readonly ImmersionReverbAlgo immersionReverbAlgo;

        /// <summary>
        /// Both percentages are passed unchanged to ImmersionReverbAlgo on each CMSS surround
        /// update.
        /// </summary>
        public float ReverbMaxPercentage { get; set; } = 0.8f;

        public float StartReverbThresholdPct { get; set; } = 0.5f;

        public ImmersionFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId, IDeviceRepositoryKey enableKey, bool isEnabledDefault) : base(deviceEndpoint, deviceRepository, featureId, enableKey, isEnabledDefault)
        {
            this.immersionReverbAlgo = new ImmersionReverbAlgo();
            this.InterestedKeys.Add(DeviceRepository.GetKey("CmssSurroundEffectParameterId", DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature));
        }


        public override void SetValue<T>(T newValue, string effectId)
        {
            // The value is stored first so the GetValue below reads the new value. If the base
            // call found no matching parameter, the lookup below returns null and nothing else
            // happens.
            base.SetValue(newValue, effectId);
            if ("CmssSurroundEffectParameterId" == effectId)
            {
                INonIndexedEffectParameter cmssEffectParam = EffectParameters.FirstOrDefault((ep) => ep.EffectParameterId == "CmssSurroundEffectParameterId") as INonIndexedEffectParameter;
                if (cmssEffectParam == null)
                {
                    return;
                }
                float cmssSurroundEffect = cmssEffectParam.GetValue<float>();

                EffectParameterRangeConfig<float> cmssScaleConfig = cmssEffectParam.GetEffectScaleConfig<float>();
                // Uses the synchronous IsEnabled, which writes and returns IsEnabledDefault when
                // the read fails. When the feature is disabled, the reverb parameter is left
                // untouched.
                bool isSurroundEnabled = IsEnabled();
                if (isSurroundEnabled)
                {
                    INonIndexedEffectParameter eaxEnvironmentEffect = EffectParameters.FirstOrDefault((ep) => ep.EffectParameterId == "EaxEnvironmentEffectParameterId") as INonIndexedEffectParameter;
                    if (eaxEnvironmentEffect != null)
                    {
                        bool shouldSetReverb = immersionReverbAlgo.ShouldSetReverb(cmssScaleConfig, cmssSurroundEffect, StartReverbThresholdPct);

                        EffectParameterRangeConfig<long> eaxEnvironmentScaleConfig = eaxEnvironmentEffect.GetEffectScaleConfig<long>();
                        if (shouldSetReverb)
                        {
                            long reverbValue = immersionReverbAlgo.GetReverbValue(cmssScaleConfig, cmssSurroundEffect, eaxEnvironmentScaleConfig, StartReverbThresholdPct, ReverbMaxPercentage);
                            eaxEnvironmentEffect.SetValue(reverbValue);
                            bool isEAXEnvironmentFeatureEnabled = DeviceRepository.GetValue<bool>(DeviceRepository.GetKey("EAXEnvironmentFeatureId",
                                DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), DeviceRepositoryLocation.Talrerio);
                            // Written only when the key is currently off, so an EAX environment
                            // key that is already on is not rewritten.
                            if (!isEAXEnvironmentFeatureEnabled)
                            {
                                DeviceRepository.SetValue(DeviceRepository.GetKey("EAXEnvironmentFeatureId",
                                    DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), true, DeviceRepositoryLocation.Talrerio);
                            }
                        }
                        else
                        {
                            // When the algorithm declines to set reverb, the reverb is driven to
                            // the minimum of its own scale rather than to zero.
                            eaxEnvironmentEffect.SetValue(eaxEnvironmentScaleConfig.Min);
                        }

                    }

                }
            }
        }
    }
}
