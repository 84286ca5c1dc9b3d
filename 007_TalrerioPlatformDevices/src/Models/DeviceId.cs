/*
 * Identifies a device by its vendor id and product id, where the product id is the SubsystemId of
 * the first endpoint, so equal pairs compare and hash as equal.
 */
using Talrerio.Platform.Devices.Models;
using System.Linq;

namespace Talrerio.Platform.Devices.Models
{
    public class DeviceId
    {
        public uint VendorId { get; }
        public uint ProductId { get; }

        /// <summary>
        /// First() throws when the device has no endpoints.
        /// </summary>
        public DeviceId(Device device) : this((uint)device.DeviceEndpoints.First().HardwareInfo.VendorId, (uint)device.DeviceEndpoints.First().HardwareInfo.SubsystemId)
        { }

        public DeviceId(DeviceEndpoint deviceEndpoint) : this((uint)deviceEndpoint.HardwareInfo.VendorId, (uint)deviceEndpoint.HardwareInfo.SubsystemId)
        { }

        public DeviceId(uint vid, uint pid)
        {
            VendorId = vid;
            ProductId = pid;
        }

        public override bool Equals(object obj)
        {
            if (obj is DeviceId)
            {
                DeviceId deviceID = (DeviceId)obj;
                return VendorId == deviceID.VendorId && ProductId == deviceID.ProductId;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // For example, VendorId 0x1102 (4354) and ProductId 0x12 (18) give 4354 * 17 + 18 =
            // 74036.
            return VendorId.GetHashCode() * 17 + ProductId.GetHashCode();
        }

        public override string ToString()
        {
            return Util.GetDeviceID(VendorId, ProductId);
        }
    }
}
