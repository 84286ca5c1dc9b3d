/*
 * Offers a fixed list of three DAC filter choices and reads or writes the selected value as a raw
 * uint under DACFilterPropKey. That key must be assigned before Get or Set is called.
 */
using Talrerio.Platform.Devices.Models;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Features
{
    public class DACFilterFeature : BasicFeature
    {
        /// <summary>
        /// The list is static, so all instances share it. EnumDACFilter hands out this same list
        /// object, so a change a caller makes to it is seen everywhere.
        /// </summary>
        private static readonly List<DACFilter> dacFilters = new List<DACFilter>
        {
            { DACFilter.DACFilter_FastRolloff },
            { DACFilter.DACFilter_SlowRolloff },
            { DACFilter.DACFilter_MinimumPhase },
        };

        public IDeviceRepositoryKey DACFilterPropKey { get; set; }

        public DACFilterFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId) : base(deviceEndpoint, deviceRepository, featureId)
        {
        }

        public List<DACFilter> EnumDACFilter()
        {
            return dacFilters;
        }

        public virtual uint GetDACFilter()
        {
            var dacFilter = DeviceRepository.GetValue<uint>(DACFilterPropKey);
            return dacFilter;
        }

        public virtual void SetDACFilter(uint idx)
        {
            DeviceRepository.SetValue<uint>(DACFilterPropKey, idx);
        }
    }
}
