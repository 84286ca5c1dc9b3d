/*
 * Process-wide cache that hands out one lighting ProfileManager per device name. The singleton is
 * created on first access to Instance. The first request for a name builds a manager, which loads
 * profiles from disk at once, and later requests return that same manager even if they pass a
 * different folder locator. ResetAll and ResetProfileManager drop cached managers, so the next
 * request for a name builds a new one.
 */
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Storage;
using log4net;
using System.Collections.Generic;

namespace Talrerio.Platform.Profiles.Lighting.JsonOnly
{
    public class ProfileManagerPool
    {
        private static ProfileManagerPool instance = null;
        public static ProfileManagerPool Instance
        {
            get
            {
                return instance ?? (instance = new ProfileManagerPool());
            }
        }

        /// <summary>
        /// Keyed by DeviceName, so two devices with the same name share one manager, and with it
        /// the device object given first.
        /// </summary>
        private Dictionary<string, ProfileManager> productCodeToProfileManagerDict = new Dictionary<string, ProfileManager>();
        private ProfileManagerPool()
        {
        }
        /// <summary> Get the ProfileManager instance for the device, If the production folder
        /// locator is not specified explicitly, the product folder locator created by the
        /// ProductFolderLocatorFactory will be used.
        /// </summary>
        public ProfileManager GetProfileManager(Device device, IProductFolderLocator folderLocator = null)
        {
            if (device == null)
            {
                return null;
            }
            // A null device returns null before any lookup. A cached manager is returned before
            // the locator defaulting, so the locator argument only matters on the first call for a
            // name.
            if (productCodeToProfileManagerDict.ContainsKey(device.DeviceName))
            {
                return productCodeToProfileManagerDict[device.DeviceName];
            }
            if (folderLocator == null)
            {
                folderLocator = ProductFolderLocatorFactory.GetFolderLocator();
            }
            ProfileManager profileManager = new ProfileManager(device, folderLocator);
            productCodeToProfileManagerDict[device.DeviceName] = profileManager;
            return profileManager;
        }
        public void ResetAll()
        {
            productCodeToProfileManagerDict.Clear();
        }

        public void ResetProfileManager(Device device)
        {
            if (device == null)
            {
                return;
            }
            if (productCodeToProfileManagerDict.ContainsKey(device.DeviceName))
            {
                productCodeToProfileManagerDict.Remove(device.DeviceName);
            }
        }
        static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);  
    }
}
