/*
 * Hands out one FirmwareVersionHistoryService per device name through a single static instance. A
 * service is created on the first request for a name and the cached one is returned afterwards.
 * Cached entries are never removed.
 */
using System.Collections.Generic;
using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Models;

namespace ZalnoBex.UI.Framework.Services.Products
{
    public class FirmwareVersionHistoryServicePool
    {
        #region singleton
        private static FirmwareVersionHistoryServicePool mInstance = new FirmwareVersionHistoryServicePool
            ();
        public static FirmwareVersionHistoryServicePool Instance
        {
            get { return mInstance; }
        }
        #endregion

        #region variables
        /// <summary>
        /// Keyed by DeviceName despite the field name, so two devices with the same name share one
        /// service.
        /// </summary>
        private Dictionary<string, FirmwareVersionHistoryService> productCodeToFmwVersionHistoryServiceDict
            = new Dictionary<string, FirmwareVersionHistoryService>();
        #endregion

        #region constructors
        private FirmwareVersionHistoryServicePool()
        {
        }
        #endregion

        #region public methods
        public FirmwareVersionHistoryService GetFirmwareVersionHistoryService(Device device)
        {
            // A null device yields null, so callers must check the result.
            if (device == null)
            {
                return null;
            }

            //If already existed, return
            if (productCodeToFmwVersionHistoryServiceDict.ContainsKey(device.DeviceName))
            {
                return productCodeToFmwVersionHistoryServiceDict[device.DeviceName];
            }
            //Else, create new object.
            else
            {
                // Built from the first device seen with this name; later devices with that name
                // receive this same object.
                var service = new FirmwareVersionHistoryService(device);
                //Cache it.
                productCodeToFmwVersionHistoryServiceDict[device.DeviceName] = service;
                return service;
            }
        }
        #endregion
    }
}
