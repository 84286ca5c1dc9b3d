/*
 * Manages the profiles of one device. On construction it wires the speaker EQ preset services,
 * copies app-bundled profile JSON files into a per-user folder, patches and re-saves the user
 * copies, loads them into a sorted list, and activates the stored selection. Every activation goes
 * through SwitchCurrentProfile, which stops listening on the old profile, binds the new one to the
 * device, commits it, records the choice in user settings and starts listening again. A change
 * event from a listened profile makes the manager read the current profile's settings back from
 * the device and save them. Factory profiles can be reverted from the app folder but not edited or
 * deleted, while user profiles are made by copying a profile file under a new GUID name. Imports
 * go through a temporary copy that is checked against the first factory profile.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;
using Talrerio.Platform.Storage.Preset;
using System.Reflection;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Storage;

using log4net;

namespace Talrerio.Platform.Profiles
{
    public class ProfileManager
    {

        private const string PROFILES_FOLDER = "Profiles";
        private const string PROFILE_FILE_EXTENSION = ".json";
        private IProductFolderLocator productFolderLocator;
        internal Device device;

        /// <summary>
        /// In-memory profiles, kept sorted by Order then Id; every entry is added through addToList
        /// so it carries the preset services and the change subscription.
        /// </summary>
        internal List<Profile> ProfileList;
        /// <summary>
        /// Static, so it is shared by every ProfileManager instance; maps the Id of each app-folder
        /// profile to its preset id so user copies lacking one can be patched.
        /// </summary>
        internal static readonly Dictionary<string, string> profilePresetIdDict = new Dictionary<string, string>();

        public event ActiveProfileChangedDelegate ActiveProfileChangedHandler;
        public event ProfileListChangedDelegate ProfileListChangedHandler;
        public string DefaultProfileId = "";
        /// <summary>
        /// Stays null until InitCurrentProfile finds a profile; most public members dereference it.
        /// </summary>
        internal Profile mCurrentProfile;

        /// <summary>
        /// Service for GraphicEQ; EQPresetService2 serves GraphicEQ2, and both are pointed at the
        /// same aggregated speaker EQ feature.
        /// </summary>
        IPresetService EQPresetService;
        IPresetService EQPresetService2;

        private static readonly string DefaultPresetFileName = "PresetConfig.json";
        private static readonly string DefaultPresetFilePathPrefix = "Product";

        /// <summary>
        /// Import candidate built by SaveNewProfileSettings and read right after by
        /// CheckImportProfile.
        /// </summary>
        private Profile TmpProfile;

        /// <summary>
        /// Leaves device, locator, ProfileList and the preset services unset.
        /// </summary>
        public ProfileManager()
        {
        }

        /// <summary>
        /// The order matters: preset services must exist before EnumProfileList, because addToList
        /// hands them to each loaded profile, and the list must be filled before InitCurrentProfile
        /// picks from it.
        /// </summary>
        public ProfileManager(Device device, IProductFolderLocator locator)
        {
            if (device == null)
                throw new System.ArgumentNullException("ProfileManager cannot accept null Device!");

            productFolderLocator = locator;
            this.device = device;
            ProfileList = new List<Profile>();

            InitEQPresetService(locator);
            EnumProfileList();
            InitCurrentProfile();

        }

        private void InitEQPresetService(IProductFolderLocator folderLocator)
        {
            // The aggregated feature is looked up before the locator check, so it is fetched even
            // when no presets are loaded.
            AggregatedFeature speakerEqAggregatedFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "GraphicEqFeatureId", EDataFlow.eRender);

            // Without a locator both preset services stay null.
            if (folderLocator == null)
            {
                return;
            }

            // A service that already has a Feature is left as it is and its presets are not
            // reloaded. Only the first service loads presets, from PresetConfig.json in the
            // device's product folder; the second only receives the feature.
            EQPresetService = PresetServicePool.Instance.GetPresetService(device, "SpeakerEq", null);
            if (EQPresetService != null && EQPresetService.Feature == null)
            {
                EQPresetService.Feature = speakerEqAggregatedFeature;
                EQPresetService.LoadPresets(folderLocator.GetProductFolder(device.DeviceName) + Path.DirectorySeparatorChar + DefaultPresetFileName);
            }

            EQPresetService2 = PresetServicePool.Instance.GetPresetService(device, "SpeakerEq2", null);
            if (EQPresetService2 != null && EQPresetService2.Feature == null)
            {
                EQPresetService2.Feature = speakerEqAggregatedFeature;
            }
        }


        /// <summary>
        /// Falls back to "Profiles" under the application base directory when the device or locator
        /// is missing; otherwise uses "Profiles" in the device's product folder.
        /// </summary>
        private string GetAppProfilePath()
        {
            string appRootProfilePath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, PROFILES_FOLDER);
            if (device == null || productFolderLocator == null)
            {
                return appRootProfilePath;
            }

            return Path.Combine(productFolderLocator.GetProductFolder(device.DeviceName), PROFILES_FOLDER);
        }

        /// <summary>
        /// Returns null without a locator. With a device it uses that device's user product folder,
        /// else the folder shared by all products, and creates the directory if needed.
        /// </summary>
        private string GetUserProfilePath()
        {
            if (productFolderLocator == null)
            {
                return null;
            }

            string userRootProfilePath = Path.Combine(productFolderLocator.GetUserProductsFolder(), PROFILES_FOLDER);
            if (device != null)
            {
                userRootProfilePath = Path.Combine(productFolderLocator.GetUserProductFolder(device.DeviceName), PROFILES_FOLDER);
            }
            if (!Directory.Exists(userRootProfilePath))
                Directory.CreateDirectory(userRootProfilePath);
            return userRootProfilePath;
        }

        /// <summary>
        /// Runs three passes: copy missing app profiles to the user folder, patch and save the user
        /// copies, then reload them into the list. Nothing happens unless both folders exist, so a
        /// null user path loads no profiles.
        /// </summary>
        public void EnumProfileList()
        {
            string appProfilePath = GetAppProfilePath();
            string userProfilePath = GetUserProfilePath();
            bool isEQ2 = false;
            if (Directory.Exists(appProfilePath) && Directory.Exists(userProfilePath))
            {
                profilePresetIdDict.Clear();
                foreach (var profileFileName in Directory.EnumerateFiles(appProfilePath, "*" + PROFILE_FILE_EXTENSION, SearchOption.TopDirectoryOnly))
                {
                    Profile profile = Profile.FromJson(device, profileFileName, true);
                    // Overwritten on each app file, so after the loop it holds the value from the
                    // last file enumerated, or false if there were none. Settings[0] requires at
                    // least one settings entry.
                    isEQ2 = profile.Settings[0].GraphicEQ2 != null;
                    var presetId = profile.GetPresetId();
                    if (presetId != null)
                    {
                        profilePresetIdDict[profile.Id] = presetId;
                    }
                    bool isSameFile = false;
                    // The user folder is rescanned for every app file, and files are matched by
                    // name only.
                    foreach (var userProfileFileName in Directory.EnumerateFiles(userProfilePath, "*" + PROFILE_FILE_EXTENSION, SearchOption.TopDirectoryOnly))
                    {
                        if (Path.GetFileName(userProfileFileName).Equals(Path.GetFileName(profileFileName)))
                        {
                            isSameFile = true;
                            break;
                        }
                    }

                    // Only app files missing from the user folder are copied, so user copies that
                    // already exist keep their edits.
                    if (!isSameFile)
                    {
                        File.Copy(profileFileName, userProfilePath + Path.DirectorySeparatorChar + Path.GetFileName(profileFileName), true);
                    }
                }

                // Saving only the profiles whose patches changed something avoids rewriting
                // unchanged files.
                foreach (var profileFileName in Directory.EnumerateFiles(userProfilePath, "*" + PROFILE_FILE_EXTENSION, SearchOption.TopDirectoryOnly))
                {
                    Profile profile = Profile.FromJson(device, profileFileName, true);
                    if (profile != null && PatchProfile(profile, isEQ2))
                    {
                        SaveProfile(profile);
                    }
                }

                foreach (var profileFileName in Directory.EnumerateFiles(userProfilePath, "*" + PROFILE_FILE_EXTENSION, SearchOption.TopDirectoryOnly))
                {
                    // Loaded again from disk so the list holds the patched contents.
                    Profile profile = Profile.FromJson(device, profileFileName);
                    if (profile != null)
                    {
                        addToList(profile);
                    }
                }
                SortProfileList();
            }
        }

        /// <summary>
        /// Each patch is called before `|| changed`, so every patch runs even after an earlier one
        /// reported a change. For example, if PatchPresetId returns true and PatchScoutMode false,
        /// changed ends as true and both have run.
        /// </summary>
        internal bool PatchProfile(Profile profile, bool isEQ2)
        {
            bool changed = false;
            string presetId;
            // Fills the preset id only when the profile has none and an app-folder profile with
            // the same Id supplied one.
            if (profile.GetPresetId() == null && profilePresetIdDict.TryGetValue(profile.Id, out presetId))
            {
                changed = profile.PatchPresetId(presetId);
            }
            changed = profile.PatchScoutMode() || changed;
            if (this.device.DeviceName == "G6")
            {
                changed = profile.PatchG6ModeToLevel() || changed;
            }
            // EQ1 settings are converted only when the app profiles carry GraphicEQ2.
            if (profile.IsEQ1() && isEQ2) {
                changed = profile.PatchEQ1ToEQ2() || changed;
            }
            return changed;
        }

        /// <summary>
        /// Pairs with removeFromList: the subscription added here must be removed there before a
        /// profile is dropped.
        /// </summary>
        private void addToList(Profile profile)
        {
            profile.SetEQPresetService(EQPresetService, EQPresetService2);
            profile.ProfileFeatureChangedHandler += ProfileFeatureChangedHandler;
            ProfileList.Add(profile);
        }

        /// <summary>
        /// Does nothing for a profile that is not in the list.
        /// </summary>
        private void removeFromList(Profile profile)
        {
            if (ProfileList.Contains(profile))
            {
                profile.ProfileFeatureChangedHandler -= ProfileFeatureChangedHandler;
                ProfileList.Remove(profile);
            }
        }

        /// <summary>
        /// Example: profiles with (Order, Id) of (5,"b"), (5,"a") and (3,"c") end up ordered c, a,
        /// b.
        /// </summary>
        private void SortProfileList()
        {
            ProfileList.Sort((a, b) =>
            {
                var cmp = a.Order.CompareTo(b.Order);
                if (cmp != 0)
                {
                    return cmp;
                }
                return a.Id.CompareTo(b.Id);
            });
        }

        /// <summary>
        /// Runs on a change from any subscribed profile, but always reads back and saves the
        /// current profile. Retrieve pulls the live device values before the file is written.
        /// </summary>
        private void ProfileFeatureChangedHandler()
        {
            mCurrentProfile.Retrieve();
            SaveProfile(mCurrentProfile);
        }

        public virtual List<Profile> GetProfileList()
        {
            return ProfileList;
        }

        /// <summary>
        /// Requires a current profile to have been set.
        /// </summary>
        public string GetActiveProfileId()
        {
            return mCurrentProfile.Id;
        }

        /// <summary>
        /// An unknown Id is ignored and raises no event.
        /// </summary>
        public virtual void SetActiveProfileId(string Id)
        {
            Profile profile = ProfileList.FirstOrDefault(p => p.Id == Id);
            if (profile == null)
            {
                return;
            }
            SwitchCurrentProfile(profile);

            ActiveProfileChangedHandler?.Invoke(Id);
        }

        public virtual Profile GetActiveProfile()
        {
            return mCurrentProfile;
        }

        /// <summary>
        /// Copies the file of the given profile, or of the current one when null, to a new
        /// GUID-named file in the user folder, reloads it, and then overwrites its metadata.
        /// Requires a non-null user profile path.
        /// </summary>
        public Profile SaveNewProfile(string name, string imageSmall, string imageLarge, Profile profile = null)
        {
            string id = Guid.NewGuid().ToString();
            string newFilePath = GetUserProfilePath() + Path.DirectorySeparatorChar + id + PROFILE_FILE_EXTENSION;

            if (profile == null)
            {
                File.Copy(mCurrentProfile.FilePath, newFilePath, true);
            }
            else
            {
                File.Copy(profile.FilePath, newFilePath, true);
            }

            Profile newProfile = Profile.FromJson(device, newFilePath);

            newProfile.Version = "1.0.0.0";
            newProfile.Type = Profile.ProfileType.User;
            newProfile.Id = id;
            newProfile.Name = name;
            newProfile.DescriptionShort = "";
            newProfile.DescriptionLong = "";
            newProfile.ImageSmall = imageSmall;
            newProfile.ImageLarge = imageLarge;
            newProfile.Product = device?.DeviceName;
            newProfile.CreatorName = "";
            newProfile.CreatorProfession = "";
            // Milliseconds since DateTime.MinValue in UTC grows over time, so a profile created
            // later gets a larger Order and sorts after earlier ones made this way.
            newProfile.Order = (long)(DateTime.UtcNow - DateTime.MinValue).TotalMilliseconds;

            // Update the settings from device
            newProfile.Retrieve();
            SaveProfile(newProfile);
            addToList(newProfile);

            // Settings were just read from the device, so the commit inside the switch writes back
            // the same values.
            SwitchCurrentProfile(newProfile);

            ProfileListChangedHandler?.Invoke();

            ActiveProfileChangedHandler?.Invoke(newProfile.Id);

            return newProfile;
        }

        /// <summary>
        /// Only user profiles can be changed; an unknown id or a factory profile throws before
        /// anything is modified.
        /// </summary>
        public void UpdateProfileInfo(string id, string imageSmall, string imageLarge, string name, string descriptionShort, string descriptionLong)
        {
            Profile profile = ProfileList.FirstOrDefault(p => p.Id == id);
            if (profile == null)
            {
                throw new ArgumentOutOfRangeException("Profile to be updated is not in the list.");
            }
            if (profile.Type == Profile.ProfileType.Factory)
            {
                throw new InvalidOperationException("Factory profile cannot be updated.");
            }
            profile.ImageSmall = imageSmall;
            profile.ImageLarge = imageLarge;
            profile.Name = name;
            profile.DescriptionShort = descriptionShort;
            profile.DescriptionLong = descriptionLong;

            SaveProfile(profile);
            ProfileListChangedHandler?.Invoke();
        }

        /// <summary>
        /// After the revert, the stored default profile is activated, or the first listed profile
        /// when no default is stored.
        /// </summary>
        public void Restore()
        {
            this.revertAllProfiles();

            DefaultProfileId = UserManager.Instance.UserSettingsIO.GetDefaultProfile(device.DeviceName);
            string profileId = string.IsNullOrEmpty(DefaultProfileId)? ProfileList.FirstOrDefault()?.Id: DefaultProfileId;
            SetActiveProfileId(profileId);
            ActiveProfileChangedHandler?.Invoke(profileId);
        }

        /// <summary>
        /// Overwrites every user copy that has a matching app file; GUID-named user profiles have
        /// no counterpart and are kept. The list is then unsubscribed, cleared and rebuilt, and
        /// factory entries get their EQ preset reverted. mCurrentProfile still points to the old
        /// instance until Restore activates one from the new list. Skipped entirely when the app
        /// folder does not exist.
        /// </summary>
        private void revertAllProfiles()
        {

            string appProfilePath = GetAppProfilePath();
            string userProfilePath = GetUserProfilePath();
            if (Directory.Exists(appProfilePath))
            {
                foreach (var profileFileName in Directory.EnumerateFiles(appProfilePath, "*" + PROFILE_FILE_EXTENSION, SearchOption.TopDirectoryOnly))
                {
                    File.Copy(profileFileName, Path.Combine(userProfilePath, Path.GetFileName(profileFileName)), true);
                }
                foreach (var profile in ProfileList)
                {
                    profile.ProfileFeatureChangedHandler -= ProfileFeatureChangedHandler;
                }
                ProfileList.Clear();
                foreach (var profileFileName in Directory.EnumerateFiles(userProfilePath, "*" + PROFILE_FILE_EXTENSION, SearchOption.TopDirectoryOnly))
                {
                    Profile profile = Profile.FromJson(device, profileFileName);
                    if (profile != null)
                    {
                        addToList(profile);
                        if (profile.Type == Profile.ProfileType.Factory)
                        {
                            profile.RevertEQPreset();
                        }
                    }
                }
                SortProfileList();
                ProfileListChangedHandler?.Invoke();
            }
        }

        /// <summary>
        /// Writes the profile to its own FilePath, whether that is a user profile file or the
        /// import temp file.
        /// </summary>
        public void SaveProfile(Profile profile)
        {
            ConfigIO configIO = new ConfigIO(profile.FilePath);
            configIO.Save(profile, false);
        }

        /// <summary>
        /// If the deleted profile is active, the list head is activated first. The file is deleted
        /// last, after list listeners have been notified.
        /// </summary>
        public void DeleteProfile(string Id)
        {
            Profile profile = ProfileList.FirstOrDefault(p => p.Id == Id);
            if (profile == null)
            {
                throw new ArgumentOutOfRangeException("Profile to be deleted is not in the list.");
            }
            if (profile.Type == Profile.ProfileType.Factory)
            {
                throw new InvalidOperationException("Factory profile cannot be deleted.");
            }
            if (profile.Id == mCurrentProfile.Id && ProfileList != null && ProfileList.Count > 0)
            {
                SetActiveProfileId(ProfileList[0].Id);
                ActiveProfileChangedHandler?.Invoke(ProfileList[0].Id);
            }
            removeFromList(profile);
            ProfileListChangedHandler?.Invoke();
            File.Delete(profile.FilePath);
        }

        /// <summary>
        /// Copies the same-named app file over the user copy and replaces the old instance with a
        /// freshly loaded one. If it was active, it switches to the new instance so that the
        /// listened profile is the one in the list.
        /// </summary>
        public void RevertProfile(string Id)
        {
            Profile profile = ProfileList.FirstOrDefault(p => p.Id == Id);
            if (profile == null)
            {
                throw new ArgumentOutOfRangeException("Profile to be reverted is not in the list.");
            }
            if (profile.Type != Profile.ProfileType.Factory)
            {
                throw new InvalidOperationException("Only factory profile can be reverted.");
            }
            string appProfilePath = GetAppProfilePath();
            File.Copy(appProfilePath + Path.DirectorySeparatorChar + Path.GetFileName(profile.FilePath), profile.FilePath, true);
            Profile revertedProfile = Profile.FromJson(device, profile.FilePath);

            removeFromList(profile);
            addToList(revertedProfile);
            revertedProfile.RevertEQPreset();
            SortProfileList();
            ProfileListChangedHandler?.Invoke();
            if (profile.Id == mCurrentProfile.Id)
            {
                SwitchCurrentProfile(revertedProfile);
            }
        }

        /// <summary>
        /// Listening is stopped before the device changes and restarted after the profile is
        /// rebound. Only the current profile gets the new device now; other profiles are rebound
        /// when SwitchCurrentProfile activates them.
        /// </summary>
        public void SetDevice(Device device)
        {
            mCurrentProfile.Listen(false);
            this.device = device;

            AggregatedFeature speakerEqAggregatedFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "GraphicEqFeatureId", EDataFlow.eRender);
            EQPresetService.Feature = speakerEqAggregatedFeature;
            EQPresetService2.Feature = speakerEqAggregatedFeature;

            mCurrentProfile.SetDevice(device);
            mCurrentProfile.Listen(true);
        }

        /// <summary>
        /// The stored selection is used when its Id is in the list, otherwise the first profile.
        /// mCurrentProfile is assigned before the switch because SwitchCurrentProfile calls
        /// Listen(false) on it.
        /// </summary>
        private void InitCurrentProfile()
        {
            if (!ProfileList.Any())
            {
                return;
            }
            mCurrentProfile = ProfileList.Find(p => p.Id == UserManager.Instance.UserSettingsIO.GetSelectedProfile(device.DeviceName));
            if (mCurrentProfile == null)
            {
                mCurrentProfile = ProfileList[0];
            }
            SwitchCurrentProfile(mCurrentProfile);
        }

        /// <summary>
        /// Listen(true) comes after Commit and after the selection is stored, so the new profile is
        /// not subscribed while its settings are pushed to the device.
        /// </summary>
        private void SwitchCurrentProfile(Profile profile)
        {
            mCurrentProfile.Listen(false);
            mCurrentProfile = profile;
            mCurrentProfile.SetDevice(device);
            mCurrentProfile.Commit();

            UserManager.Instance.UserSettingsIO.SetSelectedProfile(device.DeviceName, mCurrentProfile.Id);
            mCurrentProfile.Listen(true);
        }

        /// <summary>
        /// The id is stored even when no such profile exists. When it does exist, the profile is
        /// activated and saved as the device's default without raising ActiveProfileChangedHandler.
        /// </summary>
        public void SetDefaultProfile(string defaultProfileId)
        {
            DefaultProfileId = defaultProfileId;
            Profile newProfile = ProfileList.Find(p => p.Id == defaultProfileId);
            if (newProfile != null)
            {
                mCurrentProfile?.Listen(false);
                mCurrentProfile = newProfile;
                SwitchCurrentProfile(mCurrentProfile);
                UserManager.Instance.UserSettingsIO.SetDefaultProfile(device.DeviceName, mCurrentProfile.Id);
            }
        }

        /// <summary>
        /// Expects a user profile with the same name to exist, which is the case CheckImportProfile
        /// reports as SameName.
        /// </summary>
        public void ReplaceExistProfile(Profile newProfile)
        {
            Profile targetProfile = ProfileList.Find(p => p.Name == newProfile.Name && p.Type == Profile.ProfileType.User);
            targetProfile.ImportProfileSettings(newProfile.Settings);
            SaveProfile(targetProfile);
            SetActiveProfileId(targetProfile.Id);
        }

        /// <summary>
        /// The first factory profile is the reference, and First throws if there is none. Every
        /// public Profile property must be null in both profiles or in neither before the settings
        /// themselves are compared.
        /// </summary>
        public bool ValidateProfile(Profile newProfile)
        {
            Profile DefaultProfile = ProfileList.First(val => val.Type == Profile.ProfileType.Factory);
            foreach (PropertyInfo prop in typeof(Profile).GetProperties())
            {

                // fail if only one of the two values is null
                object value = prop.GetValue(DefaultProfile);
                object value2 = prop.GetValue(newProfile);
                if ((value == null && value2 != null) || ((value != null) && (value2 == null)))
                {
                    return false;
                }
            }

            return DefaultProfile.ValidateProfileSettings(newProfile.Settings);

        }

        /// <summary>
        /// The temp copy is built and saved before the product check, so a product mismatch still
        /// leaves the temp file on disk. Names are compared with TmpProfile.Name, which is the
        /// imported file name without extension. For example, importing MyProfile.json when a user
        /// profile named MyProfile exists and validation passes returns SameNameValid.
        /// </summary>
        public ImportProfileStatusCode CheckImportProfile(Profile newProfile)
        {
            List<Profile> userProfileList = ProfileList.FindAll(p => p.Type == Profile.ProfileType.User);

            SaveNewProfileSettings(newProfile);
            int existProfileIndex = -1;
            if (userProfileList != null)
            {
                existProfileIndex = userProfileList.FindIndex(p => p.Name == TmpProfile.Name);
            }


            if (TmpProfile.Product != device.DeviceName)
            {
                return ImportProfileStatusCode.ProductNotMatch;

            }

            if (existProfileIndex < 0)
            {
                //profile doesnt exist
                if (ValidateProfile(TmpProfile))
                {
                    SaveProfile(TmpProfile);
                    return ImportProfileStatusCode.NewNameValid;

                }
                else
                {
                    return ImportProfileStatusCode.NewNameInvalid;
                }


            }
            else
            {
                //profile exist
                if (ValidateProfile(TmpProfile))
                {
                    SaveProfile(TmpProfile);
                    return ImportProfileStatusCode.SameNameValid;

                }
                else
                {
                    return ImportProfileStatusCode.SameNameInvalid;
                }
            }

        }

        /// <summary>
        /// Places the temp file next to the source, or uses the bare temp name when the source path
        /// has no directory, and deletes any earlier temp file first. The copy gets the source's
        /// in-memory Settings rather than those read from disk, a fresh GUID and the User type.
        /// </summary>
        private void SaveNewProfileSettings(Profile newProfile)
        {
            TmpProfile = new Profile();
            string newProfileName = Path.GetFileNameWithoutExtension(newProfile.FilePath);
            string directory = Path.GetDirectoryName(newProfile.FilePath);
            string tmpProfileNameWithPath = !string.IsNullOrWhiteSpace(directory) ? (directory + Path.DirectorySeparatorChar + ProfileConstants.TempProfilName) : ProfileConstants.TempProfilName;

            if (File.Exists(tmpProfileNameWithPath))
            {
                File.Delete(tmpProfileNameWithPath);
            }


            File.Copy(newProfile.FilePath, tmpProfileNameWithPath, true);
            TmpProfile = Profile.FromJson(device, tmpProfileNameWithPath);
            TmpProfile.Settings = newProfile.Settings;
            TmpProfile.Name = newProfileName;
            TmpProfile.Id = Guid.NewGuid().ToString();
            TmpProfile.Type = Profile.ProfileType.User;

            SaveProfile(TmpProfile);
        }
    }
}
