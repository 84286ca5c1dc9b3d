/*
 * Base class for enumerable CDC features. It keeps the repository as a CDCDeviceRepository and
 * reads the option list from EnumKey. Index handling is left to subclasses; the defaults here do
 * nothing and return 0.
 */
using Talrerio.Platform.Devices.Features.CDCDevices;
using Talrerio.Platform.Devices.Models;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Features
{
    public class CDCEnumerableFeature : BasicFeature, IFeatureEnumerable
    {
        protected CDCDeviceRepository cdcRepository;

        public IDeviceRepositoryKey EnumKey { get; set; }
        public IDeviceRepositoryKey EffectKey { get; set; }

        public CDCEnumerableFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId, IDeviceRepositoryKey enumKey, IDeviceRepositoryKey effectKey) : base(deviceEndpoint, deviceRepository, featureId)
        {
            // The cast throws InvalidCastException unless the repository passed in is a
            // CDCDeviceRepository.
            this.cdcRepository = (CDCDeviceRepository)deviceRepository;
            this.EnumKey = enumKey;
            this.EffectKey = effectKey;
            // Only the effect key is added to the base class's InterestedKeys; the enum key is
            // not.
            InterestedKeys.Add(effectKey);
        }

        public List<EnumerableData<T>> EnumerateList<T>()
        {
            return this.cdcRepository.EnumerateList<T>(EnumKey);
        }

        public virtual void SetIndex(uint index)
        {
        }

        public virtual uint GetIndex()
        {
            return 0;
        }
    }
}
