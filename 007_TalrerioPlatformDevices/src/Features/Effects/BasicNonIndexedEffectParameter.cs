/*
 * Exposes an effect parameter stored under a single repository key, with an optional range config
 * passed as a boxed EffectParameterRangeConfig of the configured type. Reads, writes and the
 * config getter each check the generic type against the configured one first; writes are
 * range-checked only when both a boundary entry and a config exist. The struct at the end holds
 * the range values the base class's lambdas cast to.
 */
using System;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features.Effects
{
    public class BasicNonIndexedEffectParameter : BasicEffectParameter, INonIndexedEffectParameter
    {
        public BasicNonIndexedEffectParameter(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository,
            Type scalableType, string effectParameterId, IDeviceRepositoryKey currentValuePropertykey, object effectParameterRangeConfig = null) : base(deviceEndpoint, deviceRepository, scalableType, effectParameterId)
        {
            this.CurrentValuePropertykey = currentValuePropertykey;
            this.InterestedKeys.Add(CurrentValuePropertykey);
            this.EffectParameterRangeConfig = effectParameterRangeConfig;
        }

        public IDeviceRepositoryKey CurrentValuePropertykey { get; set; }
        public object EffectParameterRangeConfig { get; }

        public virtual EffectParameterRangeConfig<T> GetEffectScaleConfig<T>()
        {
            MatchConfiguredType(typeof(T));
            return (EffectParameterRangeConfig<T>)this.EffectParameterRangeConfig;
        }

        public virtual T GetValue<T>()
        {
            MatchConfiguredType(typeof(T));
            return DeviceRepository.GetValue<T>(CurrentValuePropertykey, DeviceRepositoryLocation.Talrerio);
        }

        public virtual void SetValue<T>(T value)
        {
            MatchConfiguredType(typeof(T));

            // With no config, or a type with no boundary entry such as uint, the value is written
            // unchecked; a failing check returns without writing.
            if (EffectParamBoundaryCheckFuncDict.ContainsKey(typeof(T)) && this.EffectParameterRangeConfig != null)
            {
                if (!EffectParamBoundaryCheckFuncDict[typeof(T)].Invoke(value, this.EffectParameterRangeConfig))
                {
                    return;
                }
            }

            DeviceRepository.SetValue<T>(this.CurrentValuePropertykey, value, DeviceRepositoryLocation.Talrerio);

        }

        public override void Restore()
        {
            // Writes the config's Default to the current-value key via the restore table of the
            // configured type.
            EffectParamRestoreActionDict[ScalableType].Invoke(DeviceRepository, this.CurrentValuePropertykey,
                this.EffectParameterRangeConfig);
        }
    }

    /// <summary>
    /// Immutable range description; the boundary checks compare against Min and Max inclusively and
    /// Restore writes Default.
    /// </summary>
    public struct EffectParameterRangeConfig<T>
    {
        public T Min { get; }
        public T Max { get; }
        public T Granularity { get; }
        public T Default { get; }

        public EffectParameterRangeConfig(T min, T max, T granularity, T defaultVal)
        {
            Min = min;
            Max = max;
            Granularity = granularity;
            Default = defaultVal;
        }
    }
}
