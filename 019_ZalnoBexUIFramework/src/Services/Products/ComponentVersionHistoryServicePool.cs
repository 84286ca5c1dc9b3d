/*
 * Keeps one firmware and one driver version-history service per device name in a single static
 * instance. The first request for a name creates and stores the service, and every later request
 * returns the same object, so that object's cached history is kept for later use.
 */
using Talrerio.Platform.Devices.Models;
using System.Collections.Generic;

namespace ZalnoBex.UI.Framework.Services.Products
{
    public class ComponentVersionHistoryServicePool
    {
        public static ComponentVersionHistoryServicePool Instance { get;  } = new ComponentVersionHistoryServicePool();

        /// <summary>
        /// Keyed by DeviceName, so two Device objects with the same name share one service, and
        /// that service keeps the device it was first built with.
        /// </summary>
        private Dictionary<string, FirmwareVersionHistoryService> productCodeToFmwVersionHistoryServiceDict = new Dictionary<string, FirmwareVersionHistoryService>();
        private Dictionary<string, DriverVersionHistoryService> productCodeToDriverVersionHistoryServiceDict = new Dictionary<string, DriverVersionHistoryService>();

        private ComponentVersionHistoryServicePool() { }

        public FirmwareVersionHistoryService GetFirmwareVersionHistoryService(Device device)
        {
            // A null device gives null instead of a lookup on its name.
            if (device == null) 
            {
                return null;
            }
            if (productCodeToFmwVersionHistoryServiceDict.ContainsKey(device.DeviceName))
            {
                return productCodeToFmwVersionHistoryServiceDict[device.DeviceName];
            }

            var fmwService = new FirmwareVersionHistoryService(device);
            productCodeToFmwVersionHistoryServiceDict[device.DeviceName] = fmwService;
            return fmwService;
        }

        public DriverVersionHistoryService GetDriverVersionHistoryService(Device device)
        {
            if (device == null)
            {
                return null;
            }
            if (productCodeToDriverVersionHistoryServiceDict.ContainsKey(device.DeviceName))
            {
                return productCodeToDriverVersionHistoryServiceDict[device.DeviceName];
            }

            var driverService = new DriverVersionHistoryService(device);
            productCodeToDriverVersionHistoryServiceDict[device.DeviceName] = driverService;
            return driverService;
        }
    }
}
