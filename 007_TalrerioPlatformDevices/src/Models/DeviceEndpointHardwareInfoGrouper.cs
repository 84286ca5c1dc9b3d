/*
 * Turns a flat list of device endpoints into Device objects, one per distinct VendorId,
 * SubsystemId and DeviceId triple, and each Device is built with this grouper. Group keeps only
 * supported endpoints. GroupEndpoints and GroupDisabledEndpoints group every endpoint and name
 * each Device from SupportedModels.HWInfoToProductCodeName, keyed by the Info string of its first
 * endpoint. Find and IsSameGroup locate an existing Device by comparing against its first
 * endpoint.
 */
using System.Collections.Generic;
using System.Linq;

namespace Talrerio.Platform.Devices.Models
{
	public class DeviceEndpointHardwareInfoGrouper : IDeviceEndpointGrouper
	{
		public List<Device> Group(List<DeviceEndpoint> deviceEndpoints)
		{
			// InstanceId is not part of the key, so two endpoints that differ only in InstanceId
			// land in one Device.
			return deviceEndpoints
				.Where(deviceEndpoint => deviceEndpoint.IsSupported)
				.GroupBy(deviceEndpoint => new { deviceEndpoint.HardwareInfo.VendorId, deviceEndpoint.HardwareInfo.SubsystemId, deviceEndpoint.HardwareInfo.DeviceId })
				.Select(groupedDeviceEndPoints => new Device(groupedDeviceEndPoints.ToList(), this))
				.ToList();
		}

		public Device Find(List<Device> devices, DeviceEndpoint deviceEndpoint)
		{
			if (devices == null || devices.Count == 0)
			{
				return null;
			}

			foreach (var device in devices)
			{
				if (device.DeviceEndpoints != null && device.DeviceEndpoints.Count > 0)
				{
					// Only the first endpoint is compared, which relies on every endpoint of a
					// Device sharing the group key.
					var ep = device.DeviceEndpoints[0];
					if (IsSameGroup(ep, deviceEndpoint))
					{
						return device;
					}
				}
			}

			return null;
		}

		public bool IsSameGroup(DeviceEndpoint ep1, DeviceEndpoint ep2)
		{
			if (ep1 == null || ep2 == null)
			{
				return false;
			}

			if (ep1.HardwareInfo == null || ep2.HardwareInfo == null)
			{
				return false;
			}

			// InstanceId must match here as well, so endpoints 1102/0012/-1 with instance ids A
			// and B share one Device from Group yet compare false here.
			if (ep1.HardwareInfo.VendorId == ep2.HardwareInfo.VendorId
				&& ep1.HardwareInfo.SubsystemId == ep2.HardwareInfo.SubsystemId
                && ep1.HardwareInfo.InstanceId == ep2.HardwareInfo.InstanceId
                && ep1.HardwareInfo.DeviceId == ep2.HardwareInfo.DeviceId)
			{
				return true;
			}

			return false;
		}
        public List<Device> GroupEndpoints(List<DeviceEndpoint> deviceEndpoints)
        {
            List<Device> devices = deviceEndpoints
            .GroupBy(deviceEndpoint => new { deviceEndpoint.HardwareInfo.VendorId, deviceEndpoint.HardwareInfo.SubsystemId, deviceEndpoint.HardwareInfo.DeviceId })
            .Select(groupedDeviceEndPoints => new Device(groupedDeviceEndPoints.ToList(), this))
            .ToList();

            foreach (Device device in devices)
            {
                device.DeviceName = SupportedModels.HWInfoToProductCodeName[device.DeviceEndpoints[0].HardwareInfo.Info];
            }

            return devices;
        }

        public List<Device> GroupDisabledEndpoints(List<DeviceEndpoint> deviceEndpoints)
        {
            List<Device> devices = deviceEndpoints
            .GroupBy(deviceEndpoint => new { deviceEndpoint.HardwareInfo.VendorId, deviceEndpoint.HardwareInfo.SubsystemId, deviceEndpoint.HardwareInfo.DeviceId })
            .Select(groupedDeviceEndPoints => new Device(groupedDeviceEndPoints.ToList(), this))
            .ToList();

            foreach (Device device in devices)
            {
                // Devices whose Info has no entry keep their existing DeviceName, and the FindAll
                // below drops those whose name is still null.
                if (SupportedModels.HWInfoToProductCodeName.ContainsKey(device.DeviceEndpoints[0].HardwareInfo.Info))
                {
                    device.DeviceName = SupportedModels.HWInfoToProductCodeName[device.DeviceEndpoints[0].HardwareInfo.Info];
                }
            }

            devices = devices.FindAll(d => d.DeviceName != null);

            return devices;
        }
    }
}
