/*
 * Offers a fixed two-entry list of headphone outputs and reads or writes the selected value as a
 * raw uint under HeadphoneOutputPropKey. That key must be assigned before Get or Set is called.
 */
using Talrerio.Platform.Devices.Models;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Features
{
    public class HeadphoneOutputFeature : BasicFeature
    {
        /// <summary>
        /// The list is static and EnumHeadphoneOutput returns it as-is, so all instances share it.
        /// </summary>
        private static readonly List<HeadphoneOutput> headphoneOutputs = new List<HeadphoneOutput>
        {
            { HeadphoneOutput.HPOutput_Default },
            { HeadphoneOutput.HPOutput_Lineout },
        };

        public IDeviceRepositoryKey HeadphoneOutputPropKey { get; set; }

        public HeadphoneOutputFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId) : base(deviceEndpoint, deviceRepository, featureId)
        {
        }

        public List<HeadphoneOutput> EnumHeadphoneOutput()
        {
            return headphoneOutputs;
        }

        public virtual uint GetHeadphoneOutput()
        {
            var hpOut = DeviceRepository.GetValue<uint>(HeadphoneOutputPropKey);
            return hpOut;
        }

        public virtual void SetHeadphoneOutput(uint idx)
        {
            // The uint is stored without being checked against the two listed outputs.
            DeviceRepository.SetValue<uint>(HeadphoneOutputPropKey, idx);
        }
    }
}
