/*
 * Exposes a device's DAC filter choice as a position in a list. The constructor reads the
 * supported UInt16 codes from the repository once. SetIndex and GetIndex then translate between a
 * position in that list and the code stored under the effect key.
 */
using Talrerio.Platform.Devices.Features.CDCDevices;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Talrerio.Platform.Devices.Features
{
    public class CDCDACFilterEnumerableFeature : CDCEnumerableFeature
    {
        public enum DACFilter
        {
            DACFilter_None = 0,
            DACFilter_FastRolloffMinimumPhase = 1,
            DACFilter_SlowRolloffMinimumPhase = 2,
            DACFilter_NonOverSampling = 3,
            DACFilter_FastRolloffLinearPhase = 4,
            DACFilter_SlowRolloffLinearPhase = 5,
            DACFilter_SuperSlowRolloff = 6
        }
        private List<EnumerableData<System.UInt16>> supports;

        public CDCDACFilterEnumerableFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId, IDeviceRepositoryKey enumKey, IDeviceRepositoryKey effectKey) : base(deviceEndpoint, deviceRepository, featureId, enumKey, effectKey)
        {
            this.supports = EnumerateList<System.UInt16>();
            // The parameter's range is built from the count read just above, so it matches the
            // list as it was enumerated at construction.
            this.AddEffectParameter(new BasicNonIndexedEffectParameter(deviceEndpoint, deviceRepository, typeof(UInt32), "DACFilterEnumerableParameterId", effectKey, new EffectParameterRangeConfig<uint>(0, (uint)supports.Count, 1, 0)));
        }

        /// <summary>
        /// An index past the end of the list makes the List indexer throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override void SetIndex(uint index)
        {
            ((IDeviceRepository)this.cdcRepository).SetValue<uint>(EffectKey, this.supports[(int)index].Data);
        }

        public override uint GetIndex()
        {
            // Convert.ToUInt16 throws OverflowException if the stored value is above 65535.
            var value = System.Convert.ToUInt16(((IDeviceRepository)this.cdcRepository).GetValue<UInt32>(EffectKey));
            // FindIndex yields -1 when no code matches, and the uint cast turns that into
            // 4294967295.
            return (uint)this.supports.FindIndex(s => s.Data.Equals(value));
        }
    }
}
