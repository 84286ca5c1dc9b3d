/*
 * Manages one device's audio profiles. It loads every top-level JSON file in the user folder into
 * ProfileList, then picks the current profile from the user's stored selection or the first
 * Factory profile. The chosen profile is bound to the device and its change events are relayed.
 * Each feature change from the current profile is read back with Retrieve and saved to its file.
 * Imported settings are checked against the first Factory profile and then either merged into a
 * Custom profile of the same name or saved as a new Custom profile with a fresh id.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Storage;

namespace Talrerio.Platform.Profiles.Audio
{
    public class AudioProfileManager : BaseProfileManager
    {
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string BASEFILE_NAME = "BaseProfile.json";

        #region constructor
        public AudioProfileManager()
            : base() { }
        /// <summary>
        /// Enumerates profiles and selects the current one at construction; the parameterless
        /// constructor does neither.
        /// </summary>
        public AudioProfileManager(Device device, IProductFolderLocator locator, IFileIO fileIO)
            : base(device, locator, fileIO)
        {
            EnumProfileList();
            InitCurrentProfile();
        }
        #endregion

        /// <summary>
        /// Finds the Custom profile with the same name, replaces its settings with the new
        /// profile's, saves it and makes it active.
        /// </summary>
        public override void ReplaceExistProfile(IBaseProfile newProfile)
        {
            var prof = ProfileList.Find((p) => p.Name == newProfile.Name && p.Type == ProfileType.Custom) as AudioProfile;
            prof.ImportProfileSettings(((AudioProfile)newProfile).Settings);
            SaveProfile(prof);
            SetActiveProfileId(prof.Id);
        }

        public AudioProfile GetBaseProfile()
        {
            // Loads BaseProfile.json from the app profile folder with feature lists built; the
            // result is null when loading yields nothing.
            string baseProfileFilePath = GetAppProfilePath() + Path.DirectorySeparatorChar + BASEFILE_NAME;
            return AudioProfile.FromJson(device, baseProfileFilePath, false);
        }

        #region private method
        /// <summary>
        /// Rebuilds ProfileList from top-level JSON files only. Files that load as null are
        /// skipped, and the list is sorted afterwards.
        /// </summary>
        protected override void InitProfileList(string userPath)
        {
            this.ProfileList.Clear();
            var profileEnum = fileIO.DirectoryEnumerateFiles(userPath, "*.json", SearchOption.TopDirectoryOnly);
            foreach (string filePath in profileEnum)
            {
                var profile = AudioProfile.FromJson(device, filePath, false);
                if (profile != null)
                {
                    AddToList(profile);
                }
            }

            SortProfileList();
        }

        protected override void InitCurrentProfile()
        {
            base.InitCurrentProfile();
            currentProfile = this.ProfileList.Find((p) =>
             {
                 // Product settings are looked up again for each profile the search visits.
                 var productSettings = UserManager.Instance.GetProductSettings(device.DeviceName);
                 return p.Id == (productSettings == null ? null : productSettings.GetSelectedProfile()); ;
             }) as AudioProfile;

            if (currentProfile == null)
            {
                currentProfile = this.ProfileList.FirstOrDefault<IBaseProfile>((p) => p.Type == ProfileType.Factory) as AudioProfile;
                Logger.Info("CurrentProfile is null, set first Factory profile as CurrentProfile.");
                if (currentProfile == null)
                {
                    return;
                }
            }

            // An invalid Factory profile is reverted and an invalid Custom profile is deleted.
            // Both paths return before SwitchCurrentProfile. If no Factory profile exists,
            // initialisation stops before this point.
            if (!ValidateCurrentProfile())
            {
                if (currentProfile.Type == ProfileType.Factory)
                {
                    RevertProfile(currentProfile.Id);
                    Logger.Info("CurrentProfile is invalid, revert it.");
                }
                else
                {
                    DeleteProfile(currentProfile.Id);
                    Logger.Info("CurrentProfile is invalid and it is Custom type, set first Factory profile as CurrentProfile.");
                }
                return;
            }

            // Only a valid profile gets here; the switch sets the device, commits and starts
            // listening.
            SwitchCurrentProfile(currentProfile);
        }

        /// <summary>
        /// Valid means exactly two non-null blocks, each with Surround, Crystalizer, Bass, SVM and
        /// DialogPlus set; Scout and SBXMaster are not checked.
        /// </summary>
        internal bool ValidateCurrentProfile()
        {
            List<AudioProfileSettings> originalSettings = ((AudioProfile)currentProfile).Settings;
            bool isValid = true;
            if (originalSettings == null || originalSettings.Count != 2)
            {
                isValid = false;
            }
            else
            {
                foreach (AudioProfileSettings setting in originalSettings)
                {
                    if (setting == null)
                    {
                        isValid = false;
                        break;
                    }
                    if (setting.Surround == null || setting.Crystalizer == null ||
                        setting.Bass == null || setting.SVM == null || setting.DialogPlus == null)
                    {
                        isValid = false;
                        break;
                    }
                }
            }

            return isValid;
        }

        /// <summary>
        /// The old profile stops listening before it is replaced, so its handlers no longer fire.
        /// The new one then gets the device, optionally waits for the G6 update and commits, is
        /// stored as the user's selection, and starts listening.
        /// </summary>
        protected override void SwitchCurrentProfile(IBaseProfile profile, bool bCommit = true)
        {
            currentProfile.Listen(false);
            currentProfile = (AudioProfile)profile;
            currentProfile.SetDevice(device);
            if (bCommit)
            {
                WaitG6DeviceUpdate();
                currentProfile.Commit();
            }

            var productSettings = UserManager.Instance.GetProductSettings(device.DeviceName);
            if (productSettings != null)
            {
                productSettings.SetSelectedProfile(currentProfile.Id);
            }

            currentProfile.Listen(true);
        }

        protected override IBaseProfile NewProfile(string filePath)
        {
            AudioProfile profile = null;
            if (!String.IsNullOrEmpty(filePath))
            {
                profile = AudioProfile.FromJson(device, filePath, false);
            }

            return profile;
        }

        protected override bool ValidateProfileSettings(IBaseProfile newProfile)
        {
            // Compares against the first Factory profile in the list. That call also clears
            // properties in the new settings that the Factory profile lacks.
            var baseProfile = ProfileList.First((p) => p.Type == ProfileType.Factory) as AudioProfile;
            return baseProfile.ValidateProfileSettings(((AudioProfile)newProfile).Settings.Cast<AudioProfileSettings>().ToList());
        }

        protected override void UnRegisterCallback(IBaseProfile profile)
        {
            profile.ProfileFeatureChangedHandler -= ProfileFeatureChangedHandler;
        }
        protected override void RegisterCallback(IBaseProfile profile)
        {
            profile.ProfileFeatureChangedHandler += ProfileFeatureChangedHandler;
        }

        protected override void SetDefaultProfileToUserSetting()
        {
            var productSettings = UserManager.Instance.GetProductSettings(device.DeviceName);
            if (productSettings != null)
            {
                productSettings.SetDefaultProfile(currentProfile.Id);
            }
        }
        protected override string GetDefaultProfileFromUserSetting()
        {
            var productSettings = UserManager.Instance.GetProductSettings(device.DeviceName);
            return productSettings == null ? null : productSettings.GetDefaultProfile();
        }

        /// <summary>
        /// Copies the imported file beside itself under the temp profile name, replacing any
        /// earlier temp file, and loads the copy. It then swaps in the imported settings and
        /// applies the source file's name, a new GUID id and Custom type before saving.
        /// </summary>
        protected override void SaveNewProfileSettings(IBaseProfile newProfile)
        {
            TmpProfile = new AudioProfile();

            string tmpNewProfileFilePath;
            string profileName = Path.GetFileNameWithoutExtension(newProfile.FilePath);
            string directoryName = Path.GetDirectoryName(newProfile.FilePath);
            if (!String.IsNullOrWhiteSpace(directoryName))
            {
                tmpNewProfileFilePath = directoryName + Path.DirectorySeparatorChar + ProfileConstants.TempProfilName;
            }
            else
            {
                tmpNewProfileFilePath = ProfileConstants.TempProfilName;
            }

            if (fileIO.FileExists(tmpNewProfileFilePath))
            {
                fileIO.FileDelete(tmpNewProfileFilePath);
            }

            fileIO.FileCopy(newProfile.FilePath, tmpNewProfileFilePath, true);

            TmpProfile = AudioProfile.FromJson(device, tmpNewProfileFilePath, false);
            ((AudioProfile)TmpProfile).Settings = ((AudioProfile)newProfile).Settings;
            TmpProfile.Name = profileName;
            TmpProfile.Id = Guid.NewGuid().ToString();
            TmpProfile.Type = ProfileType.Custom;

            SaveProfile(TmpProfile);
        }

        /// <summary>
        /// Runs on each feature change from the current profile: it reads device values into the
        /// profile, then saves it.
        /// </summary>
        private void ProfileFeatureChangedHandler()
        {
            Logger.Info("Profile feature changed, retrieve");
            currentProfile.Retrieve();
            SaveProfile(currentProfile);
        }
        #endregion
    }
}
