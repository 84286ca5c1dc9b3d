/*
 * Keeps one JSON file per profile of settings T in a folder of its own per settings type, and
 * applies and saves only the current profile. The constructor loads the file list and then picks a
 * starting profile. SwitchCurrentProfile moves listening from the old profile to the new one. A
 * feature change from a profile then reaches OnProfileFeatureChanged, which reads the device into
 * the current profile and writes it to disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Storage;

namespace Talrerio.Platform.Profiles
{
    /// <summary>
    /// Keeps CustomProfile files in Profiles/&lt;T name&gt; of the product and user folders. Only
    /// the current profile is applied to the device and listened to; its changes are saved.
    /// </summary>
    public class CustomProfileManager<T> : BaseProfileManager, ICustomProfileManager<T> where T : IProfileSettings, new()
    {
        private readonly Action<List<IBaseProfile>> sortingAlgo;

        /// <summary>
        /// Adding typeof(T).Name keeps managers for different settings types from reading each
        /// other's files.
        /// </summary>
        protected override string FolderName => Path.Combine(base.FolderName, typeof(T).Name);

        public CustomProfileManager(Device device, IProductFolderLocator locator, IFileIO fileIO, Action<List<IBaseProfile>> sortingAlgo = null)
            : base(device, locator, fileIO)
        {
            this.sortingAlgo = sortingAlgo;
            // The list must exist before InitCurrentProfile runs, since the starting profile is
            // picked from it.
            EnumProfileList();
            InitCurrentProfile();
        }

        public string GetSelectedProfileId()
        {
            return CurrentProfileId;
        }

        /// <summary>
        /// The working profile (the first factory one, which the manager starts on) chosen after
        /// another takes over the settings that one put in force instead of applying its own.
        /// Listeners hear of an applied choice on the device dispatcher, after the caller's run of
        /// selects, and read the selection then.
        /// </summary>
        public Task SelectProfileAsync(string id, bool apply = true)
        {
            var profile = ProfileList.FirstOrDefault(p => p.Id == id);
            if (profile != null)
            {
                // Example: the current profile is a user one and the first factory profile is
                // selected. It becomes current without being committed, then
                // OnProfileFeatureChanged saves the device's present settings into it. Selecting
                // the factory profile while it is already current gives takeOver false, so it is
                // committed normally.
                bool takeOver = profile != currentProfile && profile == ProfileList.FirstOrDefault(p => p.Type == ProfileType.Factory);
                SwitchCurrentProfile(profile, apply && !takeOver);
                if (takeOver)
                {
                    OnProfileFeatureChanged();
                }
                if (apply)
                {
                    // Queued rather than raised inline, so listeners run after the caller's
                    // synchronous code has finished.
                    DeviceContext.Instance.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<string>(RaiseActiveProfileChanged), id);
                }
            }
            // All work above is synchronous, so the returned task is already complete.
            return Task.CompletedTask;
        }

        public Task DeleteProfileAsync(string id)
        {
            DeleteProfile(id);
            return Task.CompletedTask;
        }

        public Task SaveAsNewProfileAsync(string name)
        {
            SaveNewProfile(name, null, null, currentProfile);
            return Task.CompletedTask;
        }

        public override void SortProfileList()
        {
            base.SortProfileList();
            // The custom order, such as reversal, is applied on top of the base sort.
            sortingAlgo?.Invoke(ProfileList);
        }

        protected override void InitProfileList(string userPath)
        {
            ProfileList.Clear();
            // Only top-level .json files are read; a file for which NewProfile gives null is
            // skipped.
            foreach (string file in fileIO.DirectoryEnumerateFiles(userPath, "*.json", SearchOption.TopDirectoryOnly))
            {
                var profile = NewProfile(file);
                if (profile != null)
                {
                    AddToList(profile);
                }
            }
            SortProfileList();
        }

        protected override void InitCurrentProfile()
        {
            // Falls back to the first profile when there is no factory profile; an empty list
            // leaves no current profile.
            var profile = ProfileList.FirstOrDefault(p => p.Type == ProfileType.Factory) ?? ProfileList.FirstOrDefault();
            if (profile != null)
            {
                SwitchCurrentProfile(profile);
            }
        }

        protected override void SwitchCurrentProfile(IBaseProfile profile, bool bCommit = true)
        {
            // The null check covers the first switch. The old profile stops listening before the
            // new one starts, so only the current profile's changes get saved.
            currentProfile?.Listen(false);
            currentProfile = profile;
            currentProfile.SetDevice(device);
            if (bCommit)
            {
                currentProfile.Commit();
            }
            currentProfile.Listen(true);
        }

        protected override IBaseProfile NewProfile(string filePath)
        {
            // A null or empty path gives null, which callers skip.
            return string.IsNullOrEmpty(filePath) ? null : CustomProfile<T>.FromJson(device, filePath);
        }

        /// <summary>
        /// A new profile takes its settings from the device before it is saved.
        /// </summary>
        protected override IBaseProfile UpdateNewProfile(IBaseProfile newProfile, string name, string imageSmall, string imageLarge, string filePath, string id)
        {
            newProfile.SetDevice(device);
            newProfile.Retrieve();
            return base.UpdateNewProfile(newProfile, name, imageSmall, imageLarge, filePath, id);
        }

        protected override IBaseProfile GetDefaultActvieProfile(string defaultProfileId)
        {
            // Returns null when the id is not found and there is no factory profile.
            return ProfileList.FirstOrDefault(p => p.Id == defaultProfileId) ?? ProfileList.FirstOrDefault(p => p.Type == ProfileType.Factory);
        }

        protected override void RegisterCallback(IBaseProfile profile)
        {
            profile.ProfileFeatureChangedHandler += OnProfileFeatureChanged;
        }

        protected override void UnRegisterCallback(IBaseProfile profile)
        {
            profile.ProfileFeatureChangedHandler -= OnProfileFeatureChanged;
        }

        private void OnProfileFeatureChanged()
        {
            // The device's current state is copied into the profile before saving, so the file
            // reflects what is actually applied.
            currentProfile.Retrieve();
            SaveProfile(currentProfile);
        }
    }
}
