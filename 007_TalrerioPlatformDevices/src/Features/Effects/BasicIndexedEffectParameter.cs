/*
 * Exposes one effect parameter spread over several repository keys, one per index, each with its
 * own range config at the same array position. Either constructor fills the key and config arrays
 * and registers every key in InterestedKeys; reads and writes then pick the key by index after
 * checking the generic type. Restore writes each index's default back through the shared restore
 * table.
 */
using System;
using System.Linq;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features.Effects
{
    public class BasicIndexedEffectParameter : BasicEffectParameter, IIndexedEffectParameter
    {
        public IDeviceRepositoryKey[] IndexedPropertykeys { get; }
        public object[] EffectParameterRangeConfigs { get; private set; }
        public int NumIndexes { get; }

        public BasicIndexedEffectParameter(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository,
            Type scalableType, string effectParameterId, IDeviceRepositoryKey[] indexedPropertykeys, object[] effectParameterRangeConfigs) : base(deviceEndpoint, deviceRepository, scalableType, effectParameterId)
        {
            // The key array is kept as passed; Restore walks the config array instead, so both
            // arrays need matching lengths.
            this.IndexedPropertykeys = indexedPropertykeys;
            this.NumIndexes = this.IndexedPropertykeys.Length;
            this.EffectParameterRangeConfigs = effectParameterRangeConfigs;
            this.NumIndexes = this.IndexedPropertykeys.Length;
            this.InterestedKeys.AddRange(IndexedPropertykeys);

        }

        /// <summary>
        /// Builds numIndexes keys from the first key via GenerateIndexedKey(i) for i from 0 to
        /// numIndexes-1 and shares one range config among them; numIndexes 3 yields keys for
        /// indexes 0, 1 and 2.
        /// </summary>
        public BasicIndexedEffectParameter(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository,
            Type scalableType, string effectParameterId, IDeviceRepositoryKey firstIndexPropertykey, object effectParameterRangeConfig, int numIndexes) : base(deviceEndpoint, deviceRepository, scalableType, effectParameterId)
        {
            this.NumIndexes = numIndexes;
            this.IndexedPropertykeys = new IDeviceRepositoryKey[numIndexes];
            EffectParameterRangeConfigs = new object[numIndexes];

            for (int i = 0; i < numIndexes; i++)
            {
                this.IndexedPropertykeys[i] = firstIndexPropertykey.GenerateIndexedKey(i);

                EffectParameterRangeConfigs[i] = effectParameterRangeConfig;
                InterestedKeys.Add(IndexedPropertykeys[i]);
            }
        }

        public virtual T GetValue<T>(int index)
        {
            MatchConfiguredType(typeof(T));
            return DeviceRepository.GetValue<T>(this.IndexedPropertykeys[index], DeviceRepositoryLocation.Talrerio);
        }

        public virtual void SetValue<T>(int index, T value)
        {
            
            MatchConfiguredType(typeof(T));
            // An out-of-range value is dropped silently, leaving the stored value as it was. The
            // table lookup has no ContainsKey guard here, so the configured type needs a boundary
            // entry.
            if (!EffectParamBoundaryCheckFuncDict[typeof(T)].Invoke(value, EffectParameterRangeConfigs[index]))
            {
                return;
            }
            DeviceRepository.SetValue(this.IndexedPropertykeys[index], value, DeviceRepositoryLocation.Talrerio);
        }

        public virtual EffectParameterRangeConfig<T> GetEffectScaleConfig<T>(int index)
        {
            MatchConfiguredType(typeof(T));
            return ((EffectParameterRangeConfig<T>)EffectParameterRangeConfigs[index]);
        }

        public override void Restore()
        {
            foreach (var index in Enumerable.Range(0, EffectParameterRangeConfigs.Length))
            {
                EffectParamRestoreActionDict[ScalableType].Invoke(DeviceRepository, IndexedPropertykeys[index],
                    EffectParameterRangeConfigs[index]);
            }
        }
    }
}
