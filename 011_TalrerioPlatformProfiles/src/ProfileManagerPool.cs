/*
 * Process-wide cache that holds at most one ProfileManager, AudioProfileManager and
 * EqProfileManager per device name. Each getter returns the cached manager when the name is
 * present; otherwise it fills in a default folder locator (and file IO) and builds the manager.
 * Keys are DeviceName values, so Device objects with the same name share one manager, and a
 * locator or file IO passed after the first call is ignored. The reset methods only drop entries,
 * so the next request builds a fresh manager that reads its folders again.
 */
using System.Collections.Generic;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Profiles.Audio;
using Talrerio.Platform.Profiles.Eq;
using Talrerio.Platform.Storage;

namespace Talrerio.Platform.Profiles
{
    public class ProfileManagerPool
    {
        private static ProfileManagerPool instance;

        public static  ProfileManagerPool Instance
        {
            // Created on first access.
            get { return instance ?? (instance = new ProfileManagerPool()); }
        }

       private Dictionary<string, ProfileManager> productCodeToProfileManagerDict = new Dictionary<string, ProfileManager>();
       private Dictionary<string, AudioProfileManager> productCodeToAudioProfileManagerDict = new Dictionary<string, AudioProfileManager>();
       private Dictionary<string, EqProfileManager> productCodeToEqProfileManagerDict = new Dictionary<string, EqProfileManager>();

       private ProfileManagerPool()
       {
       }

        /// <summary>
        /// A null device gives null rather than an exception.
        /// </summary>
        public ProfileManager GetProfileManager(Device device, IProductFolderLocator folderLocator = null)
        {
            if (device == null)
            {
                return null;
            }

            if (productCodeToProfileManagerDict.ContainsKey(device.DeviceName))
            {
                return productCodeToProfileManagerDict[device.DeviceName];
            }

            // The factory locator is only used when the caller passes none.
            if (folderLocator == null)
            {
                folderLocator = ProductFolderLocatorFactory.GetFolderLocator();
            }
        
            // The constructor enumerates, patches and activates profiles, so the first request for
            // a device touches the file system and the device.
            ProfileManager profileManager = new ProfileManager(device, folderLocator);
            productCodeToProfileManagerDict[device.DeviceName] = profileManager;
            return profileManager;
        }

        public AudioProfileManager GetAudioProfileManager(Device device, IProductFolderLocator folderLocator = null,IFileIO fileIO = null)
        {
            if (device == null)
            {
                return null;
            }

            if (productCodeToAudioProfileManagerDict.ContainsKey(device.DeviceName))
            {
                return productCodeToAudioProfileManagerDict[device.DeviceName];
            }

            if (folderLocator == null)
            {
                folderLocator = ProductFolderLocatorFactory.GetFolderLocator();
            }

            if (fileIO == null)
            {
                fileIO = new FileIO();
            }

            AudioProfileManager audioProfileManager = new AudioProfileManager(device, folderLocator, fileIO);
            productCodeToAudioProfileManagerDict[device.DeviceName] = audioProfileManager;
            return audioProfileManager;
        }

        public EqProfileManager GetEqProfileManager(Device device, IProductFolderLocator folderLocator = null, IFileIO fileIO = null)
        {
            if (device == null)
            {
                return null;
            }

            if (productCodeToEqProfileManagerDict.ContainsKey(device.DeviceName))
            {
                return productCodeToEqProfileManagerDict[device.DeviceName];
            }

            if (folderLocator == null)
            {
                folderLocator = ProductFolderLocatorFactory.GetFolderLocator();
            }

            if (fileIO == null)
            {
                fileIO = new FileIO();
            }

            EqProfileManager eqProfileManager = new EqProfileManager(device, folderLocator, fileIO);
            productCodeToEqProfileManagerDict[device.DeviceName] = eqProfileManager;
            return eqProfileManager;
        }

        /// <summary>
        /// Removes the cached managers without unsubscribing or detaching them.
        /// </summary>
        public void ResetAll()
        {
            productCodeToProfileManagerDict.Clear();
            productCodeToAudioProfileManagerDict.Clear();
            productCodeToEqProfileManagerDict.Clear();
        }

        /// <summary>
        /// Removes only this device name's entries from the three caches; a null device does
        /// nothing.
        /// </summary>
        public void ResetProfileManager(Device device)
        {
            if (device == null)
            {
                return;
            }

            if(productCodeToProfileManagerDict.ContainsKey(device.DeviceName))
            {
                productCodeToProfileManagerDict.Remove(device.DeviceName);
            }

            if (productCodeToAudioProfileManagerDict.ContainsKey(device.DeviceName))
            {
                productCodeToAudioProfileManagerDict.Remove(device.DeviceName);
            }

            if (productCodeToEqProfileManagerDict.ContainsKey(device.DeviceName))
            {
                productCodeToEqProfileManagerDict.Remove(device.DeviceName);
            }
        }
    }
}
