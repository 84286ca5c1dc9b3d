/*
 * Keeps the lighting profiles of one device. Factory JSON files in the application's product
 * folder are mirrored into a per-user folder, and every user file is loaded, upgraded in memory
 * when needed, and kept in a list sorted by Order and Id. One profile is current: it is bound to
 * the device, committed to it, and its Id and SubId are stored per device name through UserManager
 * so the next session can pick it again. Init must run after construction before anything else
 * reads or switches profiles. List changes are announced through ProfileListChangedHandler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Talrerio.Platform.Lighting;
using Talrerio.Platform.Storage;

namespace Talrerio.Platform.Profiles.Lighting
{
    public class ProfileManager
    {
        /// <summary>
        /// Supplies the application and user base folders; it is not null-checked, and
        /// GetUserProfilePath dereferences it on every call.
        /// </summary>
        private IProductFolderLocator productFolderLocator;

        /// <summary>
        /// Used to filter folder enumeration; PROFILE_EXTENSION below names new user files, and
        /// both hold the same value.
        /// </summary>
        private const string PROFILE_FILE_EXTENSION = ".json";
        private const string PROFILES_FOLDER = "Profiles";
        private const string LIGHTING_FOLDER = "Lighting";
        private const string PROFILE_EXTENSION = ".json";

        /// <summary>
        /// The live list handed out by GetProfileList; it is re-sorted after each load, update or
        /// revert.
        /// </summary>
        private List<Profile> ProfileList;
        /// <summary>
        /// ProfileManagerPool matches managers on this device's ids and connection type.
        /// </summary>
        internal LightingDevice LightingDevice { get; private set; }

        // this is the Lighting profile id for custom/user set
        public uint Uint_UserCreatedProfileID = 127;
        /// <summary>
        /// Highest subId GenerateNewUserSubId may hand out under the user-created Id, allowing
        /// subIds 0 to 255.
        /// </summary>
        public uint Max_UserCreatedProfileID = 255;

        /// <summary>
        /// Null until InitCurrentProfile finds a profile; SaveNewProfile and RevertProfile
        /// dereference it.
        /// </summary>
        private Profile currentProfile;

        /// <summary>
        /// Only stores its inputs; no files are read until Init.
        /// </summary>
        internal ProfileManager(LightingDevice lightingDevice, IProductFolderLocator locator)
        {
            if (lightingDevice == null)
            {
                throw new ArgumentNullException("ProfileManager cannot accept null Device!");
            }

            this.productFolderLocator = locator;

            this.LightingDevice = lightingDevice;
            this.ProfileList = new List<Profile>();
        }

        /// <summary>
        /// The list has to be filled before the current profile can be chosen from it.
        /// </summary>
        public void Init()
        {
            EnumProfileList();
            InitCurrentProfile();
        }

        public List<Profile> GetProfileList()
        {
            return ProfileList;
        }

        /// <summary>
        /// Returns a new id object on each call, or null before any profile has been selected.
        /// </summary>
        public LightingProfileId GetActiveProfileId()
        {
            if (currentProfile != null)
            {
                return new LightingProfileId(this.currentProfile.Id, this.currentProfile.SubId);
            }

            return null;
        }

        /// <summary>
        /// An id with no matching profile is ignored silently. The argument must not be null, and
        /// each listed profile needs a non-null Id and SubId for Equals.
        /// </summary>
        public void SetActiveProfileId(LightingProfileId lightingProfileId)
        {
            var profile = this.ProfileList.FirstOrDefault(
                p => p.Id.Equals(lightingProfileId.Id) && p.SubId.Equals(lightingProfileId.SubId));

            if (profile != null)
            {
                SwitchCurrentProfile(profile);
            }
        }

        /// <summary>
        /// Clones the current profile's file into the user folder under a new GUID name, then
        /// stamps the copy as a User profile with the user-created Id and the first free subId,
        /// saves it, and makes it current. Returns null once every subId up to
        /// Max_UserCreatedProfileID is taken.
        /// </summary>
        public Profile SaveNewProfile(string name)
        {
            Guid newFileId = Guid.NewGuid();
            string id = Uint_UserCreatedProfileID.ToString();
            try
            {
                // The subId is generated before any file is copied, so a full set of user profiles
                // leaves no stray file behind.
                string subId = GenerateNewUserSubId().ToString();

                string userPath = GetUserProfilePath();
                string newUserProfilePath = userPath + Path.DirectorySeparatorChar + newFileId + PROFILE_EXTENSION;

                // Copy current profile to user profile path
                File.Copy(this.currentProfile.FilePath, newUserProfilePath, true);

                // Reloading from the copy gives the new profile its own FilePath and settings
                // objects instead of sharing the current profile's.
                var userProfile = Profile.FromJson(newUserProfilePath);
                userProfile.Version = Profile.VERSION;
                userProfile.Type = Profile.ProfileType.User;
                userProfile.Id = id;
                userProfile.SubId = subId;    // the file will not be overwritten
                userProfile.Name = name;
                userProfile.Product = this.LightingDevice?.DeviceName;
                // Milliseconds since DateTime.MinValue grow over time, so newer saves sort after
                // older ones.
                userProfile.Order = (long)(DateTime.UtcNow - DateTime.MinValue).TotalMilliseconds;

                // Added before UpdateProfile because UpdateProfile only writes profiles already in
                // the list.
                this.ProfileList.Add(userProfile);

                UpdateProfile(userProfile);

                // Binds the new profile to the device, commits it, and records it for the next
                // session.
                SwitchCurrentProfile(userProfile);

                this.ProfileListChangedHandler?.Invoke();

                return userProfile;
            }
            catch (InsufficientMemoryException)
            {
                // Device can only preserve configurations for Max_UserCreatedProfileID number of profiles
                // Should not happen because ui should disable this function
                return null;
            }
        }

        /// <summary>
        /// Only acts on a profile already in the list, compared by reference because Profile does
        /// not override Equals. FilePath is moved into the user folder and keeps its file name, so
        /// a profile loaded from elsewhere is written beside the other user files.
        /// </summary>
        public void UpdateProfile(Profile profile)
        {
            if (ProfileList.Contains(profile))
            {
                FileInfo fileInfo = new FileInfo(profile.FilePath);
                string outputPath = Path.Combine(GetUserProfilePath(), fileInfo.Name);

                profile.FilePath = outputPath;

                if (!File.Exists(outputPath))
                {
                    // An empty file is created first so the path exists before ConfigIO writes to
                    // it.
                    File.Create(outputPath).Close();
                }

                profile.Version = Profile.VERSION;
                profile.Product = this.LightingDevice.DeviceName;
                // Refreshing Order moves the saved profile to the end of the sorted list.
                profile.Order = (long)(DateTime.UtcNow - DateTime.MinValue).TotalMilliseconds;
                new ConfigIO(outputPath).Save(profile, false);

                // Sort the list
                SortProfileList();

                this.ProfileListChangedHandler?.Invoke();
            }
        }

        public delegate void ProfileListChangedDelegate();

        public event ProfileListChangedDelegate ProfileListChangedHandler;

        /// <summary>
        /// Acts only when the profile is listed and its file still exists. Any profile type may be
        /// removed, and currentProfile is left unchanged.
        /// </summary>
        public void DeleteProfile(string id, string subId)
        {
            var profile = this.ProfileList.FirstOrDefault(p => p.Id.Equals(id) && p.SubId.Equals(subId));

            if (profile != null && File.Exists(profile.FilePath))
            {
                this.ProfileList.Remove(profile);
                File.Delete(profile.FilePath);

                this.ProfileListChangedHandler?.Invoke();
            }
        }

        /// <summary>
        /// Needs at least one Factory profile after the revert, since factoryProfile is
        /// dereferenced; the first one in sort order becomes current.
        /// </summary>
        public void Restore()
        {
            RevertAllProfiles();

            var factoryProfile = GetProfileList().FirstOrDefault(p => p.Type == Profile.ProfileType.Factory);
            SetActiveProfileId(new LightingProfileId(factoryProfile.Id, factoryProfile.SubId));
        }

        /// <summary>
        /// Unlike EnumProfileList, every factory file is copied with overwrite, so edits to factory
        /// profiles are lost. User-created files stay because their names are not in the
        /// application folder. Nothing happens if the application folder is missing.
        /// </summary>
        private void RevertAllProfiles()
        {
            // re-copy the factory ones in Product to User, and then enum again
            string appPath = GetAppProfilePath();
            string userPath = GetUserProfilePath();

            if (Directory.Exists(appPath))
            {
                foreach (string appProfileFile in Directory.EnumerateFiles(appPath, "*" + PROFILE_FILE_EXTENSION, SearchOption.TopDirectoryOnly))
                {
                    File.Copy(appProfileFile, Path.Combine(userPath, Path.GetFileName(appProfileFile)), true);
                }

                // The list is cleared only after the copies succeed, then rebuilt from the user
                // folder.
                this.ProfileList.Clear();

                foreach (string userProfileFile in Directory.EnumerateFiles(userPath, "*" + PROFILE_FILE_EXTENSION, SearchOption.TopDirectoryOnly))
                {
                    Profile profile = Profile.FromJson(userProfileFile);

                    // If updating from an older software version, upgrade profile
                    if (profile != null)
                    {
                        if (profile.Upgrade(userProfileFile, this.LightingDevice.DeviceName))
                        {
                            UpdateProfile(profile);
                        }

                        ProfileList.Add(profile);
                    }
                }

                // Sort the list
                SortProfileList();

                this.ProfileListChangedHandler?.Invoke();
            }
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when no profile has this Id and SubId, and
        /// InvalidOperationException for non-Factory profiles.
        /// </summary>
        public void RevertProfile(string Id, string SubId)
        {
            var profile = this.ProfileList.FirstOrDefault(p => p.Id == Id && p.SubId == SubId);

            if (profile == null)
                throw new ArgumentOutOfRangeException("Profile to be reverted is not in the list.");

            if (profile.Type != Profile.ProfileType.Factory)
                throw new InvalidOperationException("Only factory profile can be reverted.");

            // re-copy the factory ones in Product to User, and then enum again
            string appPath = GetAppProfilePath();

            // The application copy is found by the user file's name, which EnumProfileList keeps
            // the same when mirroring.
            File.Copy(appPath + Path.DirectorySeparatorChar + Path.GetFileName(profile.FilePath), profile.FilePath, true);

            // The reloaded object replaces the old one in the list, so references held elsewhere
            // still point at the old settings.
            Profile reverted = Profile.FromJson(profile.FilePath);

            this.ProfileList.Remove(profile);
            this.ProfileList.Add(reverted);

            // Sort the list
            SortProfileList();

            this.ProfileListChangedHandler?.Invoke();

            // Matching is by Id alone, ignoring SubId; currentProfile must not be null here.
            if (profile.Id == currentProfile.Id)
            {
                SwitchCurrentProfile(reverted);
            }
        }

        /// <summary>
        /// Builds the factory folder for the current device. Two device names map to fixed nested
        /// folders; any other name maps to productsFolder/Name/Profiles/Lighting. Without a device
        /// it returns the products folder itself.
        /// </summary>
        private string GetAppProfilePath()
        {
            string basePath = AppDomain.CurrentDomain.BaseDirectory;

            if (this.LightingDevice == null)
            {
                return productFolderLocator.GetProductsFolder();
            }

            if ("Siege".Equals(this.LightingDevice.DeviceName))
            {
                return Path.Combine(this.productFolderLocator.GetProductsFolder(),
                    @"SBConV1\Profiles\" + @"USB_VID_041E_PID_3127" + Path.DirectorySeparatorChar + LIGHTING_FOLDER);
            }
            else if ("Vanguard".Equals(this.LightingDevice.DeviceName))
            {
                return Path.Combine(this.productFolderLocator.GetProductsFolder(),
                    @"SBConV1\Profiles\" + @"USB_VID_041E_PID_3126" + Path.DirectorySeparatorChar + LIGHTING_FOLDER);
            }
            else
            {
                return Path.Combine(this.productFolderLocator.GetProductsFolder(),
                    this.LightingDevice.DeviceName + Path.DirectorySeparatorChar + PROFILES_FOLDER + Path.DirectorySeparatorChar + LIGHTING_FOLDER);
            }
        }

        /// <summary>
        /// Same layout as GetAppProfilePath but under the user products folder. The directory is
        /// created if missing, so callers can write to it straight away.
        /// </summary>
        private string GetUserProfilePath()
        {
            string outputPath = this.productFolderLocator.GetUserProductsFolder();

            if (this.LightingDevice != null)
            {
                if ("Siege".Equals(this.LightingDevice.DeviceName))
                {
                    outputPath = Path.Combine(outputPath,
                        @"SBConV1\Profiles\" + @"USB_VID_041E_PID_3127" + Path.DirectorySeparatorChar + LIGHTING_FOLDER);
                }
                else if ("Vanguard".Equals(this.LightingDevice.DeviceName))
                {
                    outputPath = Path.Combine(outputPath,
                        @"SBConV1\Profiles\" + @"USB_VID_041E_PID_3126" + Path.DirectorySeparatorChar + LIGHTING_FOLDER);
                }
                else
                {
                    outputPath = Path.Combine(outputPath,
                        this.LightingDevice.DeviceName + Path.DirectorySeparatorChar + PROFILES_FOLDER + Path.DirectorySeparatorChar + LIGHTING_FOLDER);
                }
            }

            if (!Directory.Exists(outputPath))
            {
                Directory.CreateDirectory(outputPath);
            }

            return outputPath;
        }

        /// <summary>
        /// Copies only those factory files whose names are not yet in the user folder, so a user's
        /// changes to a factory profile survive a restart. Then every user JSON file is loaded, and
        /// files that ConfigIO returns as null are skipped.
        /// </summary>
        private void EnumProfileList()
        {
            ProfileList.Clear();

            string appPath = GetAppProfilePath();
            string userPath = GetUserProfilePath();

            if (Directory.Exists(appPath))
            {
                var appProfileFiles = Directory.EnumerateFiles(appPath, "*" + PROFILE_FILE_EXTENSION, SearchOption.TopDirectoryOnly);
                // Lazy enumeration: each Any call below scans the folder again, and name
                // comparisons are case-sensitive ordinal.
                var userProfileFiles = Directory.EnumerateFiles(userPath, "*" + PROFILE_FILE_EXTENSION, SearchOption.TopDirectoryOnly);

                foreach (string appProfileFile in appProfileFiles)
                {
                    if (!userProfileFiles.Any(file => Path.GetFileName(file).Equals(Path.GetFileName(appProfileFile))))
                    {
                        File.Copy(appProfileFile, Path.Combine(userPath, Path.GetFileName(appProfileFile)), true);
                    }
                }
            }

            // The user folder always exists here, since GetUserProfilePath creates it.
            if (Directory.Exists(userPath))
            {
                foreach (string userProfileFile in Directory.EnumerateFiles(userPath, "*" + PROFILE_FILE_EXTENSION, SearchOption.TopDirectoryOnly))
                {
                    Profile profile = Profile.FromJson(userProfileFile);

                    // If updating from an older software version, upgrade profile
                    if (profile != null)
                    {
                        if (profile.Upgrade(userProfileFile, this.LightingDevice.DeviceName))
                        {
                            UpdateProfile(profile);
                        }

                        this.ProfileList.Add(profile);
                    }
                }

                // Sort the list
                SortProfileList();
            }
        }

        /// <summary>
        /// Rebinds the current profile's settings to the new device without committing, so the
        /// device is not updated until the next Commit. Works with no current profile.
        /// </summary>
        public void SetDevice(LightingDevice lightingDevice)
        {
            this.currentProfile?.Listen(false);
            this.LightingDevice = lightingDevice;
            this.currentProfile?.SetDevice(this.LightingDevice);
            this.currentProfile?.Listen(true);
        }

        /// <summary>
        /// Ascending by Order, and by Id on ties using string comparison, so Id "10" sorts before
        /// "2". List.Sort is not stable.
        /// </summary>
        private void SortProfileList()
        {
            ProfileList.Sort((a, b) =>
            {
                int ret = a.Order.CompareTo(b.Order);
                if (ret == 0)
                {
                    return a.Id.CompareTo(b.Id);
                }
                else
                {
                    return ret;
                }
            });
        }

        /// <summary>
        /// An empty list leaves currentProfile null. Otherwise the Id and SubId stored for this
        /// device name are looked up, falling back to the first profile in sort order.
        /// </summary>
        private void InitCurrentProfile()
        {
            if (!this.ProfileList.Any())
            {
                return;
            }

            // From last session
            Profile profile = this.ProfileList.Find(p => p.Id.Equals(UserManager.Instance.UserSettingsIO.GetLightingPresetId(this.LightingDevice.DeviceName)) && p.SubId.Equals(UserManager.Instance.UserSettingsIO.GetLightingSubPresetId(this.LightingDevice.DeviceName)));

            if (profile == null)
            {
                profile = this.ProfileList[0];
            }

            SwitchCurrentProfile(profile);
        }

        /// <summary>
        /// The profile must not be null, because the stored-id calls dereference it. The order is:
        /// stop listening on the old profile, bind the new one to the device, push it, persist its
        /// ids, then listen.
        /// </summary>
        private void SwitchCurrentProfile(Profile profile)
        {
            this.currentProfile?.Listen(false);
            this.currentProfile = profile;
            this.currentProfile?.SetDevice(this.LightingDevice);
            this.currentProfile?.Commit();

            // Remember for next session
            UserManager.Instance.UserSettingsIO.SetLightingPresetId(this.LightingDevice.DeviceName, this.currentProfile.Id);
            UserManager.Instance.UserSettingsIO.SetLightingSubPresetId(this.LightingDevice.DeviceName, this.currentProfile.SubId);

            this.currentProfile?.Listen(true);
        }

        /// <summary>
        /// Returns the smallest unused subId among user-created profiles, counting from 0. Example:
        /// subIds {0,1,3} give 1 after 0, 2 after 1, and 2 is missing, so 2 is returned. {0,1,2}
        /// gives 3, and an empty set gives 0. A non-numeric SubId throws FormatException, which
        /// SaveNewProfile does not catch.
        /// </summary>
        private uint GenerateNewUserSubId()
        {
            var subIDs = this.ProfileList
                .Where(p => p.Id == this.Uint_UserCreatedProfileID.ToString())
                .Select(p => uint.Parse(p.SubId)).ToList();
            subIDs.Sort();

            uint subIdCounter = 0;

            foreach (uint subId in subIDs)
            {
                if (!subIDs.Contains(subIdCounter))
                {
                    break;
                }

                subIdCounter++;
            }

            // The counter never exceeds the number of user profiles, so this throws only when 256
            // or more already hold subIds 0 to 255.
            if (subIdCounter > this.Max_UserCreatedProfileID)
            {
                throw new InsufficientMemoryException("There is not enough space to create any more user profiles");
            }

            return subIdCounter;
        }
    }
}
