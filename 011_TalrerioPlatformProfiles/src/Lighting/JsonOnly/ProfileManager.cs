/*
 * Keeps one device's list of lighting profiles in memory and mirrors it to JSON files in a
 * per-user folder. On construction, it copies into the user folder any application-folder profile
 * missing there, then loads, upgrades and sorts every user file. Saving, deleting and resetting
 * change both the list and the files, re-sort by Order and then Id, and raise
 * ProfileListChangedHandler. When IsProfileAutoSave is true, saving a profile drops the factory
 * entry with the same name from the list, and deleting it puts the factory file's contents back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Lighting;
using Talrerio.Platform.Storage;
using log4net;

namespace Talrerio.Platform.Profiles.Lighting.JsonOnly
{
    public class ProfileManager
    {   
        private IProductFolderLocator productFolderLocator;

        private const string PROFILES_FOLDER = "Profiles";
        private const string LIGHTING_FOLDER = "Lighting";
        private const string PROFILE_EXTENSION = ".json";

        public event ProfileListChangedDelegate ProfileListChangedHandler;

        private Device device;
        private List< Profile > ProfileList;
        /// <summary>
        /// Set once in the constructor from IsProfileAutoSave, which is true only for one
        /// hard-coded device name.
        /// </summary>
        private bool bProfileAutoSave;

        public static bool IsProfileAutoSave(Device device)
        {
            return (device.DeviceName == "Katana") ? true : false;
        }

        public ProfileManager( Device device, IProductFolderLocator locator )
        {
            if( device == null )
            {
                throw new ArgumentNullException("ProfileManager cannot accept null Device!");
            }

            this.device = device;
            this.productFolderLocator = locator;
            bProfileAutoSave = ProfileManager.IsProfileAutoSave(device);
            ProfileList = new List<Profile>();
            // Profiles load inside the constructor, so file system or JSON errors come out of new
            // ProfileManager.
            EnumProfileList();
        }

        public void EnumProfileList()
        {
            string appProfilePath = GetAppProfilePath();
            string userProfilePath = GetUserProfilePath();


            // Copies an application profile only when no user file has the same file name.
            // Existing user files, edited or not, are kept. String.Equals here is ordinal, so the
            // name match is case-sensitive.
            if (Directory.Exists(appProfilePath))
            {
                IEnumerable<string> appProfileFiles = Directory.EnumerateFiles(appProfilePath, "*" + PROFILE_EXTENSION, SearchOption.TopDirectoryOnly);
                // GetUserProfilePath has already created the user folder, so this enumeration does
                // not fail on a missing directory.
                IEnumerable<string> userProfileFiles = Directory.EnumerateFiles(userProfilePath, "*" + PROFILE_EXTENSION, SearchOption.TopDirectoryOnly);

                foreach (string appProfileFile in appProfileFiles)
                {
                    if (!userProfileFiles.Any(file => Path.GetFileName(file).Equals(Path.GetFileName(appProfileFile))))
                    {
                        //User profile not found, copy from system profiles
                        File.Copy(appProfileFile, Path.Combine(userProfilePath, Path.GetFileName(appProfileFile)), true); 
                    }
                }
            }
            if (Directory.Exists(userProfilePath))
            {
                IEnumerable<string> fileEntries = Directory.EnumerateFiles(userProfilePath, "*" + PROFILE_EXTENSION, SearchOption.TopDirectoryOnly);

                foreach (string fileName in fileEntries)
                {
                    Profile profile = Profile.FromJson(device, fileName);
                    if (profile != null)
                    {
                        // True means the file was older than Profile.VERSION and was converted in
                        // memory. Writing it back lets the next load skip the conversion.
                        if (profile.Upgrade(device, fileName))
                        {
                            // upgraded profiles, need to save to drive and re-init.
                            profile.FilePath = fileName;
                            profile.Version = Profile.VERSION;
                            new ConfigIO(fileName).Save(profile, false);
                        }
                        ProfileList.Add(profile);
                    }
                }

                SortProfileList();
            }
        }

        private void SortProfileList()
        {
            // Equal Order values fall back to Id, compared with string.CompareTo, which is
            // culture-sensitive.
            ProfileList.Sort((Profile a, Profile b) =>
            {
                int order = a.Order.CompareTo(b.Order);
                if (order != 0)
                {
                    return order;
                }
                return a.Id.CompareTo(b.Id);
            });
        }

        public List< Profile > GetProfileList()
        {
            // Returns the live list rather than a copy, so callers see later changes and their own
            // edits change the manager's state.
            return ProfileList;
        }

        public void SaveNewCustomProfile(Profile profile)
        {
            SaveNewProfile(profile, Profile.CUSTOM_PROFILE);
        }

        /// <summary>
        /// An empty name becomes a new GUID, so those files never clash with existing ones. If a
        /// user entry with the same case-insensitive name exists, it is replaced in the same list
        /// position and keeps its old file path, and the requested file name is ignored. Otherwise
        /// an empty file is created at the new path and the profile is appended.
        /// </summary>
        public void SaveNewProfile(Profile profile, string filenameWithoutExtension = "" )
        {
            if( string.IsNullOrEmpty(filenameWithoutExtension) )
            {
                filenameWithoutExtension = System.Guid.NewGuid().ToString();
            }

            string userProfilePath = GetUserProfilePath();
            var filePath = userProfilePath + Path.DirectorySeparatorChar + filenameWithoutExtension + PROFILE_EXTENSION;
            if (bProfileAutoSave)
            {
                // In autosave mode, a factory entry with the same case-insensitive name is removed
                // from the list only; its file stays on disk for DeleteProfile and
                // ResetAllFactoryProfiles to load again.
                Profile existingProfile = ProfileList.FirstOrDefault(p => (p.Type == Profile.ProfileType.Factory && string.Equals(p.Name, profile.Name, StringComparison.OrdinalIgnoreCase)));
                if (existingProfile != null)
                {
                    ProfileList.Remove(existingProfile);
                }
            }
            //For New profiles, don't overwrite profiles in profile list 
            Profile existingUserProfile = ProfileList.FirstOrDefault(p => p.Type == Profile.ProfileType.User && string.Equals(p.Name, profile.Name, StringComparison.OrdinalIgnoreCase));
            if (existingUserProfile == null)
            {
                //Creating file here and not within ConfigIO to avoid double load of jsonConfig
                profile.FilePath = filePath;
                File.Create(profile.FilePath).Close();
                ProfileList.Add(profile);
            }
            else
            {
                profile.FilePath = existingUserProfile.FilePath;
                ProfileList[ProfileList.IndexOf(existingUserProfile)] = profile;
            }

            //Set profile version to 1.1
            profile.Version = Profile.VERSION;
            profile.Product = device.DeviceName;
            // Order is milliseconds from DateTime.MinValue to now in UTC, so the newest save sorts
            // last. For example, a save made one second after another gets an Order 1000 higher.
            profile.Order = (long)(DateTime.UtcNow - DateTime.MinValue).TotalMilliseconds;
            new ConfigIO(profile.FilePath).Save(profile, false);
            SortProfileList();
            if (ProfileListChangedHandler != null)
                ProfileListChangedHandler();
        }

        /// <summary>
        /// Id and SubId are compared case-sensitively, and factory entries are never matched, so
        /// asking to delete one does nothing.
        /// </summary>
        public void DeleteProfile(string id, string subId)
        {
            Profile profile = ProfileList.FirstOrDefault(p => (p.Id.Equals(id) && p.SubId.Equals(subId) && p.Type != Profile.ProfileType.Factory));
            DeleteProfile(profile);
        }

        public void DeleteProfile(string ProfileName)
        {
            Profile profile = ProfileList.FirstOrDefault(p => (string.Equals(p.Name, ProfileName, StringComparison.OrdinalIgnoreCase) && p.Type != Profile.ProfileType.Factory));
            DeleteProfile(profile);
        }

        /// <summary>
        /// If the profile's file is already missing, nothing changes: the entry stays in the list
        /// and no event fires.
        /// </summary>
        private void DeleteProfile(Profile profile)
        {
            if (profile == null)
            {
                return;
            }
            if (File.Exists(profile.FilePath))
            {
                bool bUpdateCurrent = false;

                if (bProfileAutoSave)
                {
                    string profileName = profile.Name;

                    // get the base path
                    string sysPath = GetAppProfilePath();

                    // search if profile exists and restore the original contents
                    if (Directory.Exists(sysPath))
                    {
                        IEnumerable<string> fileEntries = Directory.EnumerateFiles(sysPath, "*" + PROFILE_EXTENSION, SearchOption.TopDirectoryOnly);

                        // Every application file whose name matches is added back, so several
                        // matching files would add several entries. A file that throws while
                        // loading is skipped.
                        foreach (string fileName in fileEntries)
                        {
                            try
                            {
                                // restore the contents
                                Profile profileFactory = Profile.FromJson(device, fileName);
                                if (profileFactory != null && string.Equals(profileFactory.Name, profileName, StringComparison.OrdinalIgnoreCase))
                                {
                                    ProfileList.Add(profileFactory);
                                    bUpdateCurrent = true;
                                }
                            }
                            catch
                            {
                                // ignore bad file and continue
                            }
                        }
                    }
                }

                ProfileList.Remove(profile);
                File.Delete(profile.FilePath);
                // A re-sort is only needed when a factory entry was appended to the end of the
                // list; removing an entry keeps the rest in order.
                if (bUpdateCurrent)
                {
                    SortProfileList();
                }
                if (ProfileListChangedHandler != null)
                    ProfileListChangedHandler();
            }
        }

        /// <summary>
        /// For each application-folder profile, a non-factory list entry with the same
        /// case-insensitive name and an existing file is deleted from disk and replaced by the
        /// factory profile freshly loaded from that file. User profiles with no factory counterpart
        /// are kept, and the event fires only if something was replaced.
        /// </summary>
        public void ResetAllFactoryProfiles()
        {
            bool bUpdateCurrent = false;
            string sysPath = GetAppProfilePath();
            if (Directory.Exists(sysPath))
            {
                //Reset all factory profile (based on list) to default
                IEnumerable<string> systemFileEntries = Directory.EnumerateFiles(sysPath, "*" + PROFILE_EXTENSION, SearchOption.TopDirectoryOnly);
                foreach (string fileName in systemFileEntries)
                {
                    try
                    {
                        Profile profileFactory = Profile.FromJson(device, fileName);
                        if (profileFactory != null)
                        {
                            //Find matching user profile
                            Profile profile = ProfileList.FirstOrDefault(p => (string.Equals(p.Name, profileFactory.Name, StringComparison.OrdinalIgnoreCase) && p.Type != Profile.ProfileType.Factory));
                            if (profile != null && File.Exists(profile.FilePath))
                            {
                                //Remove user profile from list
                                ProfileList.Remove(profile);
                                File.Delete(profile.FilePath);
                                // restore the contents
                                ProfileList.Add(profileFactory);
                                bUpdateCurrent = true;
                            }
                        }
                    }
                    catch
                    {
                        // ignore bad file and continue
                    }
                }
            }
            if (bUpdateCurrent)
            {
                SortProfileList();
                if (ProfileListChangedHandler != null)
                    ProfileListChangedHandler();
            }
        }

        private string GetAppProfilePath()
        {
            // Uses the application base directory when device is null; otherwise it returns the
            // product folder plus Profiles and then Lighting.
            string asioProfilePath = AppDomain.CurrentDomain.BaseDirectory;

            if (device == null)
            {
                return asioProfilePath;
            }

            return Path.Combine(productFolderLocator.GetProductFolder(device.DeviceName), PROFILES_FOLDER, LIGHTING_FOLDER);
        }

        private string GetUserProfilePath()
        {
            // Creates the folder if it does not exist, so every caller gets an existing directory.
            string userPath = productFolderLocator.GetUserProductFolder(device.DeviceName);
            if (device != null)
            {
                userPath = Path.Combine(userPath, PROFILES_FOLDER, LIGHTING_FOLDER);
            }

            if (!Directory.Exists(userPath))
            {
                Directory.CreateDirectory(userPath);
            }
            return userPath;
        }
    }
}
