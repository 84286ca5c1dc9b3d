/*
 * Reads the multiplex input list from the SoundCore repository. It converts between a position in
 * that list and the input value stored under MultiplexInputPropKey.
 */
using Talrerio.Platform.Devices.Features.SoundCore;
using Talrerio.Platform.Devices.Models;
using System;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Features
{
    public class SoundCoreMultiplexInputFeature : BasicFeature
    {
        private SoundCoreRepository soundCoreRepository;
        /// <summary>
        /// This stays null until EnumMultiplexInput runs, so that call must come before
        /// GetMultiplexInput or SetMultiplexInput.
        /// </summary>
        private List<etMultiplexInputs> multiplexInputs;

        public IDeviceRepositoryKey MultiplexInputPropKey { get; set; }

        public SoundCoreMultiplexInputFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId) : base(deviceEndpoint, deviceRepository, featureId)
        {
            this.soundCoreRepository = (SoundCoreRepository)deviceRepository;
        }

        public List<etMultiplexInputs> EnumMultiplexInput()
        {
            var datas = soundCoreRepository.GetMultiplexInputList();
            // Each call builds a fresh list that replaces the cached one, so indices follow the
            // latest enumeration.
            multiplexInputs = new List<etMultiplexInputs>();
            foreach (var data in datas)
            {
                multiplexInputs.Add((etMultiplexInputs)data.dwItem);
            }
            return multiplexInputs;
        }

        public virtual int GetMultiplexInput()
        {
            var modeInt = DeviceRepository.GetValue<uint>(MultiplexInputPropKey);
            // Example: with inputs listed as [5, 7] and 7 stored, the result is 1. A stored value
            // that is not in the list returns 0.
            var idx = multiplexInputs.IndexOf((etMultiplexInputs)modeInt);
            if (idx != -1)
            {
                return idx;
            }
            return 0;
        }

        public virtual void SetMultiplexInput(int idx)
        {
            DeviceRepository.SetValue<uint>(MultiplexInputPropKey, (uint)multiplexInputs[idx]);
        }
    }
}
