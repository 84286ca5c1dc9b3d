/*
 * Manages one device's equalizer presets, stored as EqProfile JSON files under the Presets\EQ
 * folder. Construction loads every top-level .json file, then picks the current preset from the
 * user's product settings, falling back to the Flat preset. Switching presets detaches the old
 * one, binds the new one to the device, optionally commits it, stores its id as the selected
 * preset and starts listening. Any value change the active preset reports is saved back to its
 * file. Incoming settings are checked against the shape of the first factory preset.
 */
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Talrerio.Platform.Storage;
using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Models;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace Talrerio.Platform.Profiles.Eq
{
    public class EqProfileManager : BaseProfileManager
    {
        protected override String FolderName { get { return "Presets\\EQ"; } }

        public EqProfileManager()
        {
        }

        /// <summary>
        /// The list is filled before InitCurrentProfile, which looks up the selected and Flat
        /// presets in it.
        /// </summary>
        public EqProfileManager(Device device, IProductFolderLocator locator, IFileIO fileIO) : base(device, locator, fileIO)
        {
            EnumProfileList();
            InitCurrentProfile();
        }

        /// <summary>
        /// Overwrites the settings of the custom preset whose name matches newProfile, saves it and
        /// makes it active. ImportProfileSettings ignores a settings list with a different entry
        /// count, in which case the old values are saved unchanged.
        /// </summary>
        public override void ReplaceExistProfile(IBaseProfile newProfile)
        {
            EqProfile tmpProfile = (EqProfile)ProfileList.Find(p => p.Name == newProfile.Name && p.Type == ProfileType.Custom);
            tmpProfile.ImportProfileSettings(((EqProfile)newProfile).Settings);
            this.SaveProfile(tmpProfile);

            // make replaced preset to be preset
            this.SetActiveProfileId(tmpProfile.Id, false);
        }

        protected override void InitProfileList(string userPath)
        {
            // Cleared first, so repeated calls rebuild the list rather than append to it.
            ProfileList.Clear();

            List<string> profileJsons = fileIO.DirectoryEnumerateFiles(userPath, "*.json", SearchOption.TopDirectoryOnly).ToList();

            foreach (string profileJson in profileJsons)
            {
                // Files that load as null are skipped rather than aborting the scan.
                EqProfile profile = EqProfile.FromJson(device, profileJson, false);
                if (profile != null)
                {
                    this.AddToList(profile);
                }
            }
            
            this.SortProfileList();
        }

        /// <summary>
        /// Looks up the preset by id, or the Flat preset when no id is given; returns null if none
        /// matches.
        /// </summary>
        protected override IBaseProfile GetDefaultActvieProfile(string defaultProfileId)
        {
            EqProfile defaultProfile;
            if (!string.IsNullOrEmpty(defaultProfileId))
            {
                defaultProfile = (EqProfile)ProfileList.FirstOrDefault(p => p.Id == defaultProfileId);
            }
            else
            {
                // use Flat preset to configure the setting
                defaultProfile = (EqProfile)ProfileList.FirstOrDefault(p => StorageConstants.FlatPresetId.Equals(p.Id));
            }

            return defaultProfile;
        }

        protected override void InitCurrentProfile()
        {
            base.InitCurrentProfile();

            // The id stored in product settings takes priority. When GetProductSettings returns
            // null, the id compared is null and no preset with an id matches.
            currentProfile = (EqProfile)ProfileList.Find(p => p.Id == UserManager.Instance.GetProductSettings(device.DeviceName)?.GetSelectedEQPreset());
            // If there is no selected preset, use the Flat preset.
            if (currentProfile == null)
            {
                currentProfile = (EqProfile)ProfileList.Find(p => StorageConstants.FlatPresetId.Equals(p.Id));
            }

            // Devices in the USB name list are switched without committing, so their stored preset
            // is not pushed to the device at start-up.
            if (ProfileConstants.USBDeviceNames.Exists(n => n == device.DeviceName))
            {
                SwitchCurrentProfile(currentProfile, false);
                return;
            }

            SwitchCurrentProfile(currentProfile);
        }

        /// <summary>
        /// The outgoing preset stops listening before the field changes, so its handlers are
        /// released. The new preset listens only after it is bound, optionally committed and
        /// recorded as selected.
        /// </summary>
        protected override void SwitchCurrentProfile(IBaseProfile profile, bool bCommit = true)
        {
            currentProfile.Listen(false);

            currentProfile = (EqProfile)profile;

            currentProfile.SetDevice(device);

            if (bCommit)
            {
                WaitG6DeviceUpdate();
                currentProfile.Commit();
            }

            UserManager.Instance.GetProductSettings(device.DeviceName)?.SetSelectedEQPreset(currentProfile.Id);
            currentProfile.Listen(true);
        }

        protected override IBaseProfile NewProfile(String filePath)
        {
            EqProfile profile = null;
            if (!string.IsNullOrEmpty(filePath))
            {
                profile = EqProfile.FromJson(device, filePath, false);
            }

            return profile;
        }

        protected override bool ValidateProfileSettings(IBaseProfile newProfile)
        {
            // The first factory preset serves as the template, and First throws when the list
            // holds none. The template's own settings are left unchanged, but the incoming list
            // may be trimmed.
            var factoryEQ = (EqProfile)ProfileList.First(p => p.Type == ProfileType.Factory);
            return factoryEQ.ValidateProfileSettings(((EqProfile)newProfile).Settings.Cast<EqProfileSettings>().ToList());
        }

        protected override void UnRegisterCallback(IBaseProfile profile)
        {
            profile.ProfileFeatureChangedHandler -= ProfileFeatureChangedHandler;
        }

        protected override void RegisterCallback(IBaseProfile profile)
        {
            profile.ProfileFeatureChangedHandler += ProfileFeatureChangedHandler;
        }

        protected override String GetDefaultProfileFromUserSetting()
        {
            return StorageConstants.FlatPresetId;
        }

        /// <summary>
        /// Saves the active preset each time it reports a device-side change, keeping its file in
        /// step with the hardware.
        /// </summary>
        private void ProfileFeatureChangedHandler()
        {
            SaveProfile(currentProfile);
        }

        /// <summary>
        /// Stores newProfile as a new custom preset. The source file is copied to the temp name in
        /// the same directory and loaded from that copy. It is then given newProfile's settings,
        /// the source file name as Name, a fresh GUID id and Custom type before saving. Example: a
        /// source path ending in Bass.json yields a preset named Bass.
        /// </summary>
        protected override void SaveNewProfileSettings(IBaseProfile newProfile)
        {
            TmpProfile = new EqProfile();

            string tmpProfileName = Path.GetFileNameWithoutExtension(newProfile.FilePath);
            string curExePath = Path.GetDirectoryName(newProfile.FilePath);
            string tmpProfileFilePath = (!string.IsNullOrWhiteSpace(curExePath)) ? $"{curExePath}{Path.DirectorySeparatorChar}{ProfileConstants.TempProfilName}" : ProfileConstants.TempProfilName;

            // Any earlier temp copy is deleted first, and FileCopy is also called with overwrite
            // set.
            if (fileIO.FileExists(tmpProfileFilePath))
            {
                fileIO.FileDelete(tmpProfileFilePath);
            }
            fileIO.FileCopy(newProfile.FilePath, tmpProfileFilePath, true);

            TmpProfile = EqProfile.FromJson(device, tmpProfileFilePath, false);

            ((EqProfile)TmpProfile).Settings = ((EqProfile)newProfile).Settings;
            TmpProfile.Name = tmpProfileName;
            TmpProfile.Id = Guid.NewGuid().ToString();
            TmpProfile.Type = ProfileType.Custom;
            this.SaveProfile(TmpProfile);
        }
    }
}
