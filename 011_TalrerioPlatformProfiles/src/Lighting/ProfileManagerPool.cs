/*
 * Process-wide, lazily created pool holding one ProfileManager per device, keyed by vendor id,
 * product id and connection type. Asking again for a matching device rebinds the existing manager
 * to the new device object rather than creating another.
 */
using System.Collections.Generic;
using System.Linq;

using Talrerio.Platform.Lighting;
using Talrerio.Platform.Storage;

namespace Talrerio.Platform.Profiles.Lighting
{
    using System.Reflection;

    using log4net;

    public class ProfileManagerPool
    {
        private static readonly ILog Logger =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static ProfileManagerPool instance;

        private List<ProfileManager> profileManagers;

        public static ProfileManagerPool Instance
        {
            // Created on first access.
            get { return ProfileManagerPool.instance ?? (ProfileManagerPool.instance = new ProfileManagerPool()); }
        }

        private ProfileManagerPool()
        {
            this.profileManagers = new List<ProfileManager>();
        }

        /// <summary>
        /// A newly created manager is returned without Init having run, so the caller must call
        /// Init. The folder locator is used only when a manager is created; an existing manager
        /// keeps the locator it was built with.
        /// </summary>
        public ProfileManager GetProfileManager(LightingDevice lightingDevice, IProductFolderLocator folderLocator = null)
        {
            ProfileManager profileManager = this.profileManagers.FirstOrDefault(
                p => p.LightingDevice.DeviceId.VendorId == lightingDevice.DeviceId.VendorId
                     && p.LightingDevice.DeviceId.ProductId == lightingDevice.DeviceId.ProductId
                     && p.LightingDevice.ConnType == lightingDevice.ConnType);

            if (folderLocator == null)
            {
                folderLocator = ProductFolderLocatorFactory.GetFolderLocator();
            }

            if (profileManager == null)
            {
                profileManager = new ProfileManager(lightingDevice, folderLocator);
                this.profileManagers.Add(profileManager);
            }
            else
            {
                profileManager.SetDevice(lightingDevice);
            }

            return profileManager;
        }
    }
}
