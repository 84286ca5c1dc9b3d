/*
 * Finds, orders, creates, deletes and activates the JSON profiles of one device, and keeps the
 * device in step with the active one. Profiles are read from the product's application folder and
 * then from the user's folder, then sorted. One of them is made current from the stored selection,
 * from the factory default in Profile.ini, or as the first in the list. Switching unhooks the old
 * profile, binds and optionally commits the new one, stores its Id as the selected profile and
 * then listens to it. Feature changes on the current profile are captured into the "Personal"
 * profile, and ProfileManagerPool hands out one manager per device name.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using Talrerio.Platform.Storage;
using Talrerio.Platform.Devices.Models;

using log4net;

namespace Talrerio.Platform.Profiles.FirmwareProfile
{
    /// <summary>
    /// profile manager for FW devies. it enumerates all available profiles for one device.
    /// </summary>
    public class ProfileManager
    {
        /// <summary>
        /// Folder name appended to both the product folder and the user folder.
        /// </summary>
        private const string PROFILES_FOLDER = "Profiles";

        private IProductFolderLocator productFolderLocator = null;

        protected Device device;
        /// <summary>
        /// Stays null for "Katana", where the constructor returns before creating it.
        /// </summary>
        protected List<Profile> ProfileList;
        /// <summary>
        /// Profile whose settings are live on the device and which the manager listens to; null
        /// before InitCurrentProfile, with an empty list, or after the current profile is deleted.
        /// </summary>
        protected Profile mCurrentProfile = null;

        public event ActiveProfileChangedDelegate ActiveProfileChangedHandler;
        public event ProfileListChangedDelegate ProfileListChangedHandler;

        /// <summary>
        /// Throws on a null device. For "Katana" only the locator is kept, leaving device and
        /// ProfileList unset; for other names the profiles are loaded and the current one is
        /// applied to the device.
        /// </summary>
        public ProfileManager(Device device, IProductFolderLocator locator)
        {
            if(device == null)
            {
                throw new ArgumentNullException("ProfileManager cannot accept null Device!");
            }

            productFolderLocator = locator;

            if (device.DeviceName == "Katana")
            {
                return;
            }

            this.device = device;
            ProfileList = new List<Profile>();
            EnumProfileList();
            InitCurrentProfile();
        }

        /// <summary>
        /// Loads every top-level *.json file, application folder first and user folder second,
        /// skipping files that do not load. A user-type "Personal" profile found when one is
        /// already listed is deleted from disk, so the first one found is kept. The list is sorted
        /// after each folder.
        /// </summary>
        public virtual void EnumProfileList()
        {
            List<string> paths = new List<string>(2);

            paths.Add(GetAppProfilePath());
            paths.Add(GetUserProfilePath());

            foreach (var p in paths)
            {
                if (Directory.Exists(p) == false)
                {
                    continue;
                }

                var profiles = Directory.EnumerateFiles(p, "*.json", SearchOption.TopDirectoryOnly);

                foreach (var l in profiles)
                {
                    Profile profile = Profile.FromJson(device, l);

                    if (profile == null)
                    {
                        continue;
                    }

                    bool bAddToList = true;
                    // Only type User is checked here; a "Personal" file of another type is kept.
                    if (profile.Type == Profile.ProfileType.User && profile.Id == Profile.CUSTOM_PROFILE)
                    {
                        if (ProfileList.FirstOrDefault(pp => pp.Id == Profile.CUSTOM_PROFILE) != null)
                        {
                            bAddToList = false;
                            if (File.Exists(profile.FilePath))
                            {
                                // delete duplicated custom profile
                                File.Delete(profile.FilePath);
                            }
                        }
                    }

                    if (bAddToList)
                    {
                        addToList(profile);
                    }
                }

                SortProfileList();
            }
        }

        /// <summary>
        /// Subscribes the manager to the profile's feature events; removeFromList undoes this, so
        /// profiles should enter and leave the list only through these two methods.
        /// </summary>
        private void addToList(Profile profile)
        {
            profile.ProfileFeatureChangedHandler += new ProfileFeatureChangedDelegate(ProfileFeatureChangedHandler);
            ProfileList.Add(profile);
        }

        private void removeFromList(Profile profile)
        {
            if (ProfileList.Contains(profile) == true)
            {
                profile.ProfileFeatureChangedHandler -= new ProfileFeatureChangedDelegate(ProfileFeatureChangedHandler);
                ProfileList.Remove(profile);
            }
        }

        /// <summary>
        /// Puts "Personal" after the others. Pairs where both Orders are up to 100 go by ascending
        /// Order then Id, and all other pairs by descending Order then Id. Example: Orders 5 and 10
        /// put 5 first; Order 7 against a save timestamp in the trillions falls into the second
        /// branch, so the saved profile comes before the factory one.
        /// </summary>
        protected void SortProfileList()
        {
            // Sort method: Order, ID

            ProfileList.Sort((a, b) =>
            {
                if (a.Id == Profile.CUSTOM_PROFILE)
                {
                    return 1;
                }
                if (b.Id == Profile.CUSTOM_PROFILE)
                {
                    return -1;
                }
         
                // for a and b which order is between 0 & 100
                if (a.Order <= 100 && b.Order <= 100)
                {
                    int resultTemp = a.Order.CompareTo(b.Order);

                    if (resultTemp != 0)
                    {
                        return resultTemp;
                    }
                    return a.Id.CompareTo(b.Id);
                }

                // for a and b which order is over 100
                int result = b.Order.CompareTo(a.Order);

                // Has order difference
                if (result != 0)
                {
                    return result;
                }

                return a.Id.CompareTo(b.Id);
            });
        }

        /// <summary>
        /// Runs when any feature of the listened profile changes. Without a "Personal" profile, and
        /// unless the device is "Katana", one is created from the current state and becomes active.
        /// If "Personal" exists but another profile is active, it is replaced by a fresh copy of
        /// the active one. If "Personal" is already active, its values are re-read from the device
        /// and saved.
        /// </summary>
        protected virtual void ProfileFeatureChangedHandler()
        {
            var customProfile = ProfileList.FirstOrDefault(p => p.Id == Profile.CUSTOM_PROFILE);
            
            if (customProfile == null)
            {
                if(device.DeviceName != "Katana")
                {
                    customProfile = SaveNewCustomProfile();
                    return;
                }
            }
            else
            {
                if (GetActiveProfileId() != customProfile.Id)
                {
                    customProfile = SaveNewCustomProfile();
                    return;
                }

                customProfile.Retrieve();
                SaveProfile(customProfile);
                // Passing false avoids committing values that were just read back from the device;
                // the switch still rebinds the profile and listens again.
                SwitchCurrentProfile(customProfile, false);

                ActiveProfileChangedHandler?.Invoke(customProfile.Id);
            }
        }

        /// <summary>
        /// Returns the manager's own list rather than a copy, so changes made by callers affect the
        /// manager.
        /// </summary>
        public List<Profile> GetProfileList()
        {
            return ProfileList;
        }

        public string GetActiveProfileId()
        {
            return mCurrentProfile?.Id;
        }

        /// <summary>
        /// Unknown Ids are ignored; a known Id is switched to with a commit and then announced.
        /// </summary>
        public void SetActiveProfileId(string Id)
        {
            Profile p = ProfileList.FirstOrDefault(a => a.Id == Id);

            if (p == null)
                return;

            SwitchCurrentProfile(p);

            ActiveProfileChangedHandler?.Invoke(Id);
        }

        public void SetActiveProfileIdWithCallback(string Id)
        {
            SetActiveProfileId(Id);
        }

        public Profile GetActiveProfile()
        {
            return mCurrentProfile;
        }

        /// <summary>
        /// The public overload always saves a UserManuallySaved profile.
        /// </summary>
        public virtual Profile SaveNewProfile( string filename, 
                                       string id, 
                                       string name, 
                                       string descriptionShort, 
                                       string descriptionLong, 
                                       string imageSmall, 
                                       string imageLarge,
                                       uint nLEDProfileIndex = uint.MaxValue)
        {
            return SaveNewProfile( filename,
                       id,
                       name,
                       descriptionShort,
                       descriptionLong,
                       imageSmall,
                       imageLarge,
                       nLEDProfileIndex,
                       Profile.ProfileType.UserManuallySaved);
        }


        /// <summary>
        /// Replaces any profile with the same Id without raising the list event, then writes a new
        /// file in the user folder. The new profile either copies the current profile's file and
        /// re-reads the live values, or, with no current profile, starts from defaults and reads
        /// both settings sets. It then becomes current, and both events fire.
        /// </summary>
        private Profile SaveNewProfile(string filename, 
                                       string id, 
                                       string name, 
                                       string descriptionShort, 
                                       string descriptionLong, 
                                       string imageSmall, 
                                       string imageLarge,
                                       uint nLEDProfileIndex,
                                       Profile.ProfileType profileType)
        {
            bool isDelete = false;
            // Deleting first clears the current profile when it has this Id, and the new profile
            // then starts from defaults instead of a copy.
            DeleteProfile(id, false, ref isDelete);

            // The name gets .json appended after FWProfileUtil.GenerateProperProfileFileName
            // adjusts it.
            filename = FWProfileUtil.GenerateProperProfileFileName(filename) + ".json";
            string filePath = GetUserProfilePath() + Path.DirectorySeparatorChar + filename;

            Profile newProfile;

            if(mCurrentProfile != null)
            {
                // Overwrites any file already at the target path.
                File.Copy(mCurrentProfile.FilePath, filePath, true);
                newProfile = Profile.FromJson(device, filePath);
            }
            else
            {
                newProfile = new Profile(device, filePath);
            }

            newProfile.Version = Profile.VERSION;
            newProfile.Type = profileType;
            newProfile.Id = id;
            newProfile.Name = name;
            newProfile.DescriptionShort = descriptionShort;
            newProfile.DescriptionLong = descriptionLong;
            newProfile.ImageSmall = imageSmall;
            newProfile.ImageLarge = imageLarge;
            newProfile.Product = device?.DeviceName;
            newProfile.CreatorName = "";
            newProfile.CreatorProfession = "";
            // Milliseconds since DateTime.MinValue, far above 100, so saved profiles sort by
            // descending save time: a later save gets a larger Order and comes first.
            newProfile.Order = (long)(DateTime.UtcNow - DateTime.MinValue).TotalMilliseconds;

            if (mCurrentProfile != null)
            {
                // Replaces the values from the copied file with what is live on the device.
                newProfile.Retrieve();
            }
            else
            {
                newProfile.RetrieveForNewProfile();
            }

            // Makes sure the file exists before ConfigIO saves into it.
            if (File.Exists(newProfile.FilePath) == false)
            {
                File.Create(newProfile.FilePath).Close();
            }

            ConfigIO _configStorage = new ConfigIO(newProfile.FilePath);
            _configStorage.Save(newProfile);

            addToList(newProfile);

            // The list is sorted before the switch, so handlers of the list event see the new
            // profile in its place.
            SortProfileList();

            //switch to new profile
            SwitchCurrentProfile(newProfile);

            ProfileListChangedHandler?.Invoke();

            ActiveProfileChangedHandler?.Invoke(newProfile.Id);

            return newProfile;
        }

        /// <summary>
        /// Activates the Profile.ini default, or the first profile in sorted order when none is
        /// configured.
        /// </summary>
        public void Restore()
        {
            string factoryDefaultProfileId = GetFactoryDefaultProfileId();

            if (string.IsNullOrEmpty(factoryDefaultProfileId))
            {
                factoryDefaultProfileId = ProfileList[0].Id;
            }

            SetActiveProfileId(factoryDefaultProfileId);
            ActiveProfileChangedHandler?.Invoke(factoryDefaultProfileId);
        }

        /// <summary>
        /// Reads key DefaultProfile of section Settings from Profile.ini in the application profile
        /// folder; returns an empty string if the file is absent.
        /// </summary>
        public string GetFactoryDefaultProfileId()
        {
            const string SECTION_SETTINGS = "Settings";
            const string SETTINGS_DEFAULT_PROFILE = "DefaultProfile";

            var path = Path.Combine(GetAppProfilePath(), "Profile.ini");
            string profileName = "";

            if (File.Exists(path) == true)
            {
                profileName = Util.GetIniFileString(path, SECTION_SETTINGS, SETTINGS_DEFAULT_PROFILE, profileName);
            }

            return profileName;
        }


        public void SaveProfile(Profile profile)
        {
            ConfigIO configStorage = new ConfigIO(profile.FilePath);
            configStorage.Save(profile);
        }

        /// <summary>
        /// The public delete raises the list changed event.
        /// </summary>
        public virtual void DeleteProfile(string Id)
        {
            bool isDelete = false;
            DeleteProfile(Id, true, ref isDelete);
        }

        /// <summary>
        /// Removes the profile from the list and unsubscribes from it; its file is deleted unless
        /// it is a Factory profile. bProfileExisted reports whether the Id was found. If the
        /// profile was current, listening stops and no profile is current afterwards; nothing else
        /// is activated.
        /// </summary>
        protected void DeleteProfile(string Id, bool bSendCallback, ref bool bProfileExisted)
        {
            bProfileExisted = false;

            var profile = ProfileList.FirstOrDefault(p => p.Id == Id);

            if (profile != null)
            {
                bool bResetCurrentManager = false;

                if(mCurrentProfile != null && mCurrentProfile.Id == profile.Id)
                {
                    bResetCurrentManager = true;
                }

                bProfileExisted = true;

                removeFromList(profile);

                // Factory (System, Default) files stay on disk, so those profiles reappear at the
                // next enumeration.
                if (profile.Type != Profile.ProfileType.Factory && File.Exists(profile.FilePath))
                {
                    File.Delete(profile.FilePath);
                }

                if (bSendCallback)
                {
                    ProfileListChangedHandler?.Invoke();
                }

                if (bResetCurrentManager)
                {
                    mCurrentProfile?.Listen(false);
                    mCurrentProfile = null;
                }
            }
        }

        /// <summary>
        /// Only the current profile is rebound; other listed profiles keep the device they were
        /// loaded with. Listening stops around the rebind so the hooks move to the new device's
        /// features.
        /// </summary>
        public void SetDevice(Device device)
        {
            mCurrentProfile?.Listen(false);

            this.device = device;

            mCurrentProfile?.SetDevice(device);

            mCurrentProfile?.Listen(true);
        }

        /// <summary>
        /// Without a device, the Profiles folder beside the running application is used; with one,
        /// the locator's product folder.
        /// </summary>
        protected string GetAppProfilePath()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PROFILES_FOLDER);

            if (device == null)
            {
                return path;
            }

            return Path.Combine(productFolderLocator.GetProductFolder(device.DeviceName), PROFILES_FOLDER);
        }

        /// <summary>
        /// Uses the per-device user folder when a device is set and the shared user products folder
        /// otherwise, creating it if missing so saves can write into it.
        /// </summary>
        protected string GetUserProfilePath()
        {
            string path = Path.Combine(productFolderLocator.GetUserProductsFolder(), PROFILES_FOLDER);
            if (device != null)
            {
                path = Path.Combine(productFolderLocator.GetUserProductFolder(device.DeviceName), PROFILES_FOLDER);
            }

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        /// <summary>
        /// Creates "Personal" as type User, the type that EnumProfileList checks when it removes
        /// duplicate "Personal" files.
        /// </summary>
        private Profile SaveNewCustomProfile()
        {
            return SaveNewProfile( Profile.CUSTOM_PROFILE + ".json", 
                                   Profile.CUSTOM_PROFILE, 
                                   Profile.CUSTOM_PROFILE, 
                                   "", 
                                   "", 
                                   "", 
                                   "",
                                   (uint)etLEDProfileIDs.LEDProfileID_NotAssigned,
                                   Profile.ProfileType.User);
        }

        /// <summary>
        /// Picks the current profile in this order: the Id stored by UserManager for this device
        /// name, then the Profile.ini default, then the first in sorted order; it is then committed
        /// to the device. An empty list leaves no current profile.
        /// </summary>
        protected virtual void InitCurrentProfile()
        {
            if (ProfileList.Any() == false)
            {
                return;
            }
            
            mCurrentProfile = ProfileList.Find(p => p.Id == UserManager.Instance.UserSettingsIO.GetSelectedProfile(device.DeviceName));

            if (mCurrentProfile == null)
            {
                mCurrentProfile = ProfileList.Find(p => p.Id == GetFactoryDefaultProfileId());
                if (mCurrentProfile == null)
                {
                    mCurrentProfile = ProfileList[0];
                }
            }

            SwitchCurrentProfile(mCurrentProfile, true);
        }

        /// <summary>
        /// Stops listening to the old profile before replacing it, then binds the new one so its
        /// settings set matches the speaker mode, optionally commits, and stores the selection.
        /// Listening starts only after the commit.
        /// </summary>
        protected virtual void SwitchCurrentProfile(Profile profile, bool bSetValue = true)
        {
            mCurrentProfile?.Listen(false);

            mCurrentProfile = profile;

            mCurrentProfile?.SetDevice(device);
            if (bSetValue)
            {
                mCurrentProfile?.Commit();
            }

            // A null profile stores a null selection.
            UserManager.Instance.UserSettingsIO.SetSelectedProfile(device.DeviceName, mCurrentProfile?.Id);

            mCurrentProfile?.Listen(true);
        }
    }

    /// <summary>
    /// Keeps one manager per device name for the life of the pool; the first request for a name
    /// decides the locator used.
    /// </summary>
    public class ProfileManagerPool
    {
        private static ProfileManagerPool instance = null;

        public static ProfileManagerPool Instance
        {
            get
            {
                // Created lazily on first access.
                return instance ?? (instance = new ProfileManagerPool());
            }
        }

        private Dictionary<string, ProfileManager> productCodeToProfileManagerDict;
        private Dictionary<string, AvengerFWProfileManager> productCodeToFWProfileManagerDict;

        private ProfileManagerPool()
        {
            productCodeToProfileManagerDict = new Dictionary<string, ProfileManager>();
            productCodeToFWProfileManagerDict = new Dictionary<string, AvengerFWProfileManager>();
        }
        
        public ProfileManager GetProfileManager(Device device, IProductFolderLocator folderLocator = null)
        {
            if (device == null)
            {
                return null;
            }

            // Cached by DeviceName, so a later device with the same name gets the existing
            // manager, still bound to the earlier device object.
            if (productCodeToProfileManagerDict.ContainsKey(device.DeviceName))
            {
                return productCodeToProfileManagerDict[device.DeviceName];
            }

            ProfileManager manager = null;
            if (folderLocator == null)
            {
                folderLocator = ProductFolderLocatorFactory.GetFolderLocator();
            }

            // For "Katana" an AvengerSWProfileManager is created and cached; other names get this
            // class.
            if (device.DeviceName == "Katana")
            {
                //SW Avenger products use software profile manager
                manager = new AvengerSWProfileManager(device, folderLocator);
                productCodeToProfileManagerDict[device.DeviceName] = manager;
            }
            else
            {
                manager = new ProfileManager(device, folderLocator);
                productCodeToProfileManagerDict[device.DeviceName] = manager;
            }

            return manager;
        }

        /// <summary>
        /// Only "Katana" gets a firmware manager, and any other name yields null; it is cached per
        /// name like GetProfileManager.
        /// </summary>
        public AvengerFWProfileManager GetFWProfileManager(Device device, IProductFolderLocator folderLocator = null)
        {
            if (device == null)
            {
                return null;
            }

            if (device.DeviceName == "Katana")
            {
                if (productCodeToFWProfileManagerDict.ContainsKey(device.DeviceName))
                {
                    return productCodeToFWProfileManagerDict[device.DeviceName];
                }

                if (folderLocator == null)
                {
                    folderLocator = ProductFolderLocatorFactory.GetFolderLocator();
                }

                AvengerFWProfileManager manager = new AvengerFWProfileManager(device, folderLocator);
                productCodeToFWProfileManagerDict[device.DeviceName] = manager;

                return manager;
            }

            return null;
        }

        /// <summary>
        /// Clears both caches, so the next request for any name builds a new manager.
        /// </summary>
        public void ResetAll()
        {
            productCodeToProfileManagerDict.Clear();
            productCodeToFWProfileManagerDict.Clear();
        }

        /// <summary>
        /// Drops both cached managers for the name; the firmware one is uninitialized first.
        /// </summary>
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

            if (productCodeToFWProfileManagerDict.ContainsKey(device.DeviceName))
            {
                productCodeToFWProfileManagerDict[device.DeviceName].Uninitialize();
                productCodeToFWProfileManagerDict.Remove(device.DeviceName);
            }
        }
    }
}
