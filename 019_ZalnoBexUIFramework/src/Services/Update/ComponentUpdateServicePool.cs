/*
 * Hands out one firmware and one driver update service per device name, creating each on first
 * request and returning the same instance afterwards. Per-device state, such as the latest version
 * and checksum data, therefore persists between calls.
 */
using System.Collections.Generic;

namespace ZalnoBex.UI.Framework.Services.Update
{
    public class ComponentUpdateServicePool
    {
        private ComponentUpdateServicePool()
        {
        }

        public static ComponentUpdateServicePool Instance { get; } = new ComponentUpdateServicePool();

        /// <summary>
        /// Keys are the device names as passed in; lookups are exact, so names that differ in case
        /// get separate services.
        /// </summary>
        private Dictionary<string, FirmwareUpdateService> productCodeToFirmwareUpdateServiceDict = new Dictionary<string, FirmwareUpdateService>();
        private Dictionary<string, DriverUpdateService> productCodeToDriverUpdateServiceDict = new Dictionary<string, DriverUpdateService>();
        public FirmwareUpdateService GetFirmwareUpdateService(string deviceName)
        {
            if (productCodeToFirmwareUpdateServiceDict.ContainsKey(deviceName))
            {
                return productCodeToFirmwareUpdateServiceDict[deviceName];
            }

            FirmwareUpdateService firmwareUpdateService = new FirmwareUpdateService(deviceName);
            productCodeToFirmwareUpdateServiceDict[deviceName] = firmwareUpdateService;
            return firmwareUpdateService;

        }

        public DriverUpdateService GetDriverUpdateService(string deviceName)
        {
            if (productCodeToDriverUpdateServiceDict.ContainsKey(deviceName))
            {
                return productCodeToDriverUpdateServiceDict[deviceName];
            }

            DriverUpdateService driverUpdateService = new DriverUpdateService(deviceName);
            productCodeToDriverUpdateServiceDict[deviceName] = driverUpdateService;
            return driverUpdateService;
        }
    }
}
