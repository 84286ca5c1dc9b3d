/*
 * Base class for SoundCore enumerable features. The option list is read from EnumKey, and the
 * selection is stored under EffectKey as the list index itself.
 */
using Talrerio.Platform.Devices.Features.SoundCore;
using Talrerio.Platform.Devices.Models;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Features
{
    public class SoundCoreEnumerableFeature : BasicFeature, IFeatureEnumerable
    {
        private SoundCoreRepository soundCoreRepository;
        public IDeviceRepositoryKey EnumKey { get; set; }
        public IDeviceRepositoryKey EffectKey { get; set; }

        public SoundCoreEnumerableFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId, IDeviceRepositoryKey enumKey, IDeviceRepositoryKey effectKey) : base(deviceEndpoint, deviceRepository, featureId)
        {
            // The cast throws InvalidCastException unless the repository is a SoundCoreRepository.
            this.soundCoreRepository = (SoundCoreRepository)deviceRepository;
            this.EnumKey = enumKey;
            this.EffectKey = effectKey;
            InterestedKeys.Add(effectKey);
        }

        public List<EnumerableData<T>> EnumerateList<T>()
        {
            return this.soundCoreRepository.EnumerateList<T>(EnumKey);
        }

        public void SetIndex(uint index)
        {
            // The index is written as-is, with no check against the enumerated list. The CDC
            // variant instead writes the item's data.
            this.soundCoreRepository.SetValue(EffectKey, index);
        }

        public uint GetIndex()
        {
            return this.soundCoreRepository.GetValue<uint>(EffectKey);
        }
    }
}
