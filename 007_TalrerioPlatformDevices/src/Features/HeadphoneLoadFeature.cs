/*
 * Offers a fixed list of five headphone load choices and reads or writes the selected value as a
 * raw uint under HeadphoneLoadPropKey. A separate bool is kept under HeadphoneLoadRetainPropKey.
 * Both keys must be assigned before their accessors are called.
 */
using Talrerio.Platform.Devices.Models;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Features
{
    public class HeadphoneLoadFeature : BasicFeature
    {
        /// <summary>
        /// The list is static and EnumHeadphoneLoad returns it as-is, so every instance and every
        /// caller shares the one list.
        /// </summary>
        private static readonly List<HeadphoneLoad> headphoneLoads = new List<HeadphoneLoad>
        {
            { HeadphoneLoad.Load_default },
            { HeadphoneLoad.Load_32_ohms },
            { HeadphoneLoad.Load_150_ohms },
            { HeadphoneLoad.Load_330_ohms },
            { HeadphoneLoad.Load_600_ohms },
        };

        public IDeviceRepositoryKey HeadphoneLoadPropKey { get; set; }

        public IDeviceRepositoryKey HeadphoneLoadRetainPropKey { get; set; }

        public HeadphoneLoadFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId) : base(deviceEndpoint, deviceRepository, featureId)
        {
        }

        public List<HeadphoneLoad> EnumHeadphoneLoad()
        {
            return headphoneLoads;
        }

        public virtual uint GetHeadphoneLoad()
        {
            var hpLoad = DeviceRepository.GetValue<uint>(HeadphoneLoadPropKey);
            return hpLoad;
        }

        public virtual void SetHeadphoneLoad(uint idx)
        {
            // The value goes to the repository unchecked; nothing here ties it to a position in
            // headphoneLoads.
            DeviceRepository.SetValue<uint>(HeadphoneLoadPropKey, idx);
        }

        public virtual bool GetHeadphoneLoadRetain()
        {
            var retain = DeviceRepository.GetValue<bool>(HeadphoneLoadRetainPropKey);
            return retain;
        }

        public virtual void SetHeadphoneLoadRetain(bool retain)
        {
            DeviceRepository.SetValue<bool>(HeadphoneLoadRetainPropKey, retain);
        }
    }
}
