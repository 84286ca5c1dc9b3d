/*
 * Keeps an in-memory list of profiles, each backed by a JSON file in a per-user folder that is
 * seeded from the application's folder for the current device. Public methods find profiles by Id
 * and enforce type rules: only Custom profiles can be deleted or edited, and only Factory or
 * Device profiles can be reverted. Files are written through IFileIO and ConfigIO. Loading,
 * switching, callbacks and default-profile storage are virtual hooks that are empty or return null
 * here, so a subclass supplies them. The usual order is to construct with a device, locator and
 * fileIO, call EnumProfileList, and then set an active profile. Changes are reported through
 * ProfileListChangedHandler and ActiveProfileChangedHandler.
 */
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Storage;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Talrerio.Platform.Profiles
{
    public class BaseProfileManager : IProfileManager
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        internal IProductFolderLocator productFolderLocator;
        internal Device device;
        /// <summary>
        /// Stays null until a subclass or DeleteProfile/SetDefaultProfile assigns it.
        /// CurrentProfileId then reports an empty string.
        /// </summary>
        internal IBaseProfile currentProfile;
        internal IFileIO fileIO;
        /// <summary>
        /// Set by SaveNewProfileSettings and read straight afterwards by CheckImportProfile, so the
        /// two calls must stay in that order.
        /// </summary>
        protected IBaseProfile TmpProfile;

        public string CurrentProfileId
        {
            get
            {
                if (this.currentProfile == null)
                {
                    return String.Empty;
                }
                return this.currentProfile.Id;
            }
        }
        protected virtual string FolderName
        {
            get
            {
                // Used as the last part of both the app and the user profile path, so an override
                // moves both folders together.
                return "Profiles";
            }
        }

        public string DefaultProfileId = String.Empty;
        /// <summary>
        /// SortProfileList reorders this list in place, and GetProfileList hands out this same
        /// instance.
        /// </summary>
        internal List<IBaseProfile> ProfileList = new List<IBaseProfile>();
        
        public event ProfileListChangedDelegate ProfileListChangedHandler;
        public event ActiveProfileChangedDelegate ActiveProfileChangedHandler;

        /// <summary>
        /// Leaves device, productFolderLocator and fileIO null, so any path or file method throws
        /// NullReferenceException until they are assigned.
        /// </summary>
        public BaseProfileManager()
        {
        }

        public BaseProfileManager(Device device, IProductFolderLocator locator, IFileIO fileIO)
        {
            this.device = device ?? throw new ArgumentNullException("BaseProfileManager cannot accept null Device!");
            productFolderLocator = locator ?? throw new ArgumentNullException("BaseProfileManager cannot accept null ProductFolderLocator!");
            this.fileIO = fileIO ?? throw new ArgumentNullException("BaseProfileManager cannot accept null FileIO!");
        }

        //Init profile, copy app profiles to user folder and add to list
        public void EnumProfileList()
        {
            // Only the app folder's absence can skip the work, because GetUserProfilePath creates
            // the user folder when it is missing.
            var appProfilePath = GetAppProfilePath();
            var userProfilePath = GetUserProfilePath();
            if (fileIO.DirectoryExists(appProfilePath) && fileIO.DirectoryExists(userProfilePath))
            {
                // This is a lazy enumeration, so the Any call below walks the user folder again
                // for each app file.
                var userProfileFiles = fileIO.DirectoryEnumerateFiles(userProfilePath, "*.json", SearchOption.TopDirectoryOnly);
                foreach (var appProfileFile in fileIO.DirectoryEnumerateFiles(appProfilePath, "*.json", SearchOption.TopDirectoryOnly))
                {
                    // Matching is by file name only, which keeps user-edited copies. For example,
                    // with A.json and B.json in the app folder and A.json already in the user
                    // folder, only B.json is copied.
                    if (!userProfileFiles.Any(f => fileIO.PathGetFileName(f) == fileIO.PathGetFileName(appProfileFile)))
                    {
                        var destFile = userProfilePath + Path.DirectorySeparatorChar + fileIO.PathGetFileName(appProfileFile);
                        // Copy them
                        fileIO.FileCopy(appProfileFile, destFile, true);
                    }
                }
                // Runs after the copies so the subclass loader sees the newly seeded files.
                InitProfileList(userProfilePath);
            }
        }

        //list is grouped by custom/factory/device profile and sorted by name
        public virtual void SortProfileList()
        {
            // Custom profiles are sorted by Name, Device profiles by Id, and Factory profiles by
            // Order with Id as a tiebreak. A profile whose Type is none of these three is not
            // added back. A null Name or Id in a compared pair throws.
            List<IBaseProfile> customProfileList = ProfileList.Where(p => p.Type == ProfileType.Custom).ToList();
            customProfileList.Sort((a, b) => a.Name.CompareTo(b.Name));
            List<IBaseProfile> devicePfileList = ProfileList.Where(p => p.Type == ProfileType.Device).ToList();
            devicePfileList.Sort((a, b) => a.Id.CompareTo(b.Id));
            List<IBaseProfile> factoryProfileList = ProfileList.Where(p => p.Type == ProfileType.Factory).ToList();
            factoryProfileList.Sort((a, b) =>
            {
                var comp = a.Order.CompareTo(b.Order);
                if (comp != 0)
                {
                    return comp;
                }
                return a.Id.CompareTo(b.Id);
            });
            // Rebuilt in place rather than replaced, so references to ProfileList held elsewhere
            // see the new order.
            ProfileList.Clear();
            ProfileList.AddRange(customProfileList);
            ProfileList.AddRange(devicePfileList);
            ProfileList.AddRange(factoryProfileList);
        }

        public List<IBaseProfile> GetProfileList()
        {

            // A non-empty result is the live list, so callers who change it change the manager's
            // list. An empty result is a fresh list.
            if (ProfileList.Any())
            {
                return ProfileList;
            }
            else
            {
                return new List<IBaseProfile>();
            }
        }

        public List<IdNamePair> GetAllProfiles()
        {
            if (!ProfileList.Any())
            {
                return new List<IdNamePair>();
            }
            // Builds a detached snapshot, so later list changes do not show up in the result.
            var result = ProfileList.Select(c => new IdNamePair
            {
                Id = c.Id,
                Name = c.Name,
                Type = c.Type
            }).ToList();
            return result;
        }

        /// <summary>
        /// Save errors are logged and rethrown, so callers can tell whether the write failed.
        /// </summary>
        public void SaveProfile(IBaseProfile profile)
        {
            try
            {
                // The false flag here contrasts with the true flag that SaveNewProfile passes for
                // saving without the ignore list. A bare throw keeps the original stack trace.
                new ConfigIO(profile.FilePath).Save(profile, false);
            }
            catch (Exception ex)
            {
                Logger.Error("Exception occurred when trying to save profile", ex);
                throw;
            }
        }

        public virtual void DeleteProfile(string Id, string defaultProfileId = null)
        {
            // Only Custom profiles pass these checks. Unknown Ids and Factory or Device profiles
            // throw before anything changes.
            var profile = ProfileList.FirstOrDefault(p => p.Id == Id);
            if (profile == null)
            {
                throw new ArgumentOutOfRangeException("Profile to be deleted is not in the list.");
            }
            else if (profile.Type == ProfileType.Factory)
            {
                throw new InvalidOperationException("Factory profile cannot be deleted.");
            }
            else if (profile.Type == ProfileType.Device)
            {
                throw new InvalidOperationException("Device profile cannot be deleted.");
            }

            if (this.currentProfile != null && profile.Id == currentProfile.Id)
            {
                this.currentProfile.Listen(false);
                // When the deleted profile is the only one, nothing is switched and currentProfile
                // keeps pointing at the deleted profile after Listen(false).
                if (this.ProfileList != null && this.ProfileList.Count > 1)
                {
                    int index = this.ProfileList.IndexOf(profile);
                    // The subclass default wins. Otherwise a neighbour is chosen: deleting the
                    // current profile at index 0 picks index 1, and deleting it at index 3 picks
                    // index 0. The profile is still in the list at this point, so those indexes
                    // are valid.
                    var defaultProfile = this.GetDefaultActvieProfile(defaultProfileId);
                    if (defaultProfile != null)
                    {
                        this.currentProfile = defaultProfile;
                    }
                    else if (index == 0)
                    {
                        this.currentProfile = this.ProfileList[1];
                    }
                    else
                    {
                        this.currentProfile = this.ProfileList[0];
                    }
                    this.SwitchCurrentProfile(this.currentProfile);
                }
            }
            // The list is updated and listeners are told before the file is removed, so a
            // FileDelete failure leaves the profile gone from memory but still on disk.
            RemoveFromList(profile);
            if (ProfileListChangedHandler != null)
            {
                ProfileListChangedHandler();
            }
            fileIO.FileDelete(profile.FilePath);
        }

        public virtual void RevertProfile(string Id, bool isOnlyRevert = false)
        {
            // Only Factory and Device profiles can be reverted. Unknown Ids and Custom profiles
            // throw.
            var profile = ProfileList.FirstOrDefault(p => p.Id == Id);
            if (profile == null)
            {
                throw new ArgumentOutOfRangeException("Profile to be reverted is not in the list.");
            }
            else if (profile.Type != ProfileType.Factory && profile.Type != ProfileType.Device)
            {
                throw new InvalidOperationException("Only factory or Device profile can be reverted.");
            }

            var appProfilePath = GetAppProfilePath();
            // Overwrites the user file with the app file of the same name. FileCopy throws if the
            // app folder no longer has that file.
            fileIO.FileCopy(appProfilePath + Path.DirectorySeparatorChar + fileIO.PathGetFileName(profile.FilePath),
                profile.FilePath, true);
            IBaseProfile newProfile = null;
            #region JsonConvert causes performance issue, replaced by native C# class
            newProfile = NewProfile(profile.FilePath);
            if (newProfile == null)
            {
                // On the base class this gives an empty BaseProfile, so reverting depends on a
                // subclass NewProfile or FromJson.
                newProfile = profile.FromJson(device, profile.FilePath, false);
            }
            #endregion
            // The reloaded object replaces the old one, so callbacks move to the new instance and
            // the list is re-sorted.
            RemoveFromList(profile);
            AddToList(newProfile);
            SortProfileList();
            
            //only update UI when the removed profile is current profile
            if (!isOnlyRevert)
            {
                if (ProfileListChangedHandler != null)
                {
                    ProfileListChangedHandler();
                }
                // The list-changed event fires for any reverted profile. The switch happens only
                // when the reverted profile is the active one. With isOnlyRevert true, neither
                // happens, but the file and the list have still been replaced.
                if (profile.Id == this.CurrentProfileId)
                {
                    SwitchCurrentProfile(newProfile);
                }
            }
        }

        public virtual void RevertAllProfiles()
        {
            var appProfilePath = GetAppProfilePath();
            var userProfilePath = GetUserProfilePath();
            // If the app folder is missing, nothing is copied and the list is left as it was.
            if (fileIO.DirectoryExists(appProfilePath) && fileIO.DirectoryExists(userProfilePath))
            {
                var appProfileFiles = fileIO.DirectoryEnumerateFiles(appProfilePath, "*.json", SearchOption.TopDirectoryOnly);
                // Copy the files and overwrite destination files if they already exist
                foreach (var appProfileFile in appProfileFiles)
                {
                    // Every app file overwrites its user copy. User-only files, such as Custom
                    // profiles named by GUID, are not touched.
                    fileIO.FileCopy(appProfileFile, Path.Combine(userProfilePath,
                        fileIO.PathGetFileName(appProfileFile)), true);
                }
                // Callbacks are removed from every old profile object before InitProfileList
                // builds new ones.
                foreach (var p in ProfileList)
                {
                    UnRegisterCallback(p);
                }
                InitProfileList(userProfilePath);
                SortProfileList();
                if (ProfileListChangedHandler != null)
                {
                    ProfileListChangedHandler();
                }
            }
        }

        public virtual void Restore()
        {
            RevertAllProfiles();
            // The base hook returns an empty string, so Restore falls back to the first Factory
            // profile in sorted order, which has the lowest Order. If no Factory profile exists,
            // the Id passed on is null.
            this.DefaultProfileId = GetDefaultProfileFromUserSetting();
            var defaultProfileId = string.IsNullOrEmpty(DefaultProfileId) ? ProfileList.FirstOrDefault(p => p.Type == ProfileType.Factory)?.Id : DefaultProfileId;
            Logger.Info("Restore to default profile, " + defaultProfileId);
            SetActiveProfileId(defaultProfileId, false);
        }

        public virtual void SetActiveProfileId(string Id, bool onlySetCurrentProfile = false)
        {
            // An Id with no match is ignored without error. onlySetCurrentProfile true switches
            // without commit and raises no event.
            var profile = ProfileList.FirstOrDefault(p => p.Id == Id);
            if (profile != null)
            {
                if (onlySetCurrentProfile)
                {
                    SwitchCurrentProfile(profile, false);
                }
                else
                {
                    SwitchCurrentProfile(profile);
                    if (ActiveProfileChangedHandler != null)
                    {
                        ActiveProfileChangedHandler(Id);
                    }
                }
            }
        }

        public virtual void UpdateProfileInfo(string id, string imageSmall, string imageLarge, string name, string descriptionShort, string descriptionLong)
        {
            // Same type rules as DeleteProfile: only Custom profiles can be edited.
            var profile = ProfileList.FirstOrDefault(p => p.Id == id);
            if (profile == null)
            {
                throw new ArgumentOutOfRangeException("Profile to be updated is not in the list.");
            }
            else if (profile.Type == ProfileType.Factory)
            {
                throw new InvalidOperationException("Factory profile cannot be updated.");
            }
            else if (profile.Type == ProfileType.Device)
            {
                throw new InvalidOperationException("Device profile cannot be updated.");
            }

            // Null or empty arguments leave the field unchanged, so this method cannot clear a
            // field.
            if (!string.IsNullOrEmpty(imageSmall))
            {
                profile.ImageSmall = imageSmall;
            }
            if (!string.IsNullOrEmpty(imageLarge))
            {
                profile.ImageLarge = imageLarge;
            }
            if (!string.IsNullOrEmpty(name))
            {
                profile.Name = name;
            }
            if (!string.IsNullOrEmpty(descriptionShort))
            {
                profile.DescriptionShort = descriptionShort;
            }
            if (!string.IsNullOrEmpty(descriptionLong))
            {
                profile.DescriptionLong = descriptionLong;
            }
            // If saving throws, the in-memory edits stay applied and no list-changed event is
            // raised.
            SaveProfile(profile);
            if (ProfileListChangedHandler != null)
            {
                ProfileListChangedHandler();
            }
        }

        //create a new profile file in the user's profile dir, add it to list, set it to current profile object and update ui list
        public virtual IBaseProfile SaveNewProfile(string name, string imageSmall, string imageLarge, IBaseProfile profile)
        {
            // The new file is named after a fresh GUID, so it cannot collide with an existing file
            // name in the user folder.
            var id = Guid.NewGuid().ToString();
            var userProfilePath = GetUserProfilePath();
            var newFilePath = userProfilePath + Path.DirectorySeparatorChar + id + ".json";
            IBaseProfile newProfile = null;
            {
                if (profile == null)
                {
                    // The base NewProfile returns null, so without a subclass override a null
                    // template makes this method return null.
                    newProfile = NewProfile(null);
                }
                else
                {
                    if (!String.IsNullOrEmpty(profile.FilePath))
                    {
                        fileIO.FileCopy(profile.FilePath, newFilePath, true); //next step will update the Id and ImageSmall in the file, so we just copy
                    }
                    else
                    {
                        //this is for SetupView CustomizeFeature
                        profile.FilePath = newFilePath;
                        new ConfigIO(profile.FilePath).Save(profile, true); // Save Config without ignore
                    }
                    #region JsonConvert causes performance issue, replaced by native C# class
                    // The profile is reloaded from the new file instead of reusing the caller's
                    // object. UpdateNewProfile then overwrites its identity fields and saves it
                    // again.
                    newProfile = NewProfile(newFilePath);
                    #endregion
                }
            }
            if (newProfile != null)
            {
                return UpdateNewProfile(newProfile, name, imageSmall, imageLarge, newFilePath, id);
            }
            return newProfile;
        }

        public string GetActiveProfileId()
        {
            return CurrentProfileId;
        }

        public virtual IBaseProfile GetActiveProfile()
        {
            return currentProfile;
        }

        protected void RaiseActiveProfileChanged(string id)
        {
            // Lets subclasses raise the event, which C# allows only inside the declaring class.
            ActiveProfileChangedHandler?.Invoke(id);
        }

        public virtual void SetDefaultProfile(string defaultProfileId)
        {
            // The Id is stored even when it matches no profile. Switching and persisting happen
            // only on a match.
            this.DefaultProfileId = defaultProfileId;
            var p = ProfileList.Find(profile => profile.Id == defaultProfileId);
            if (p != null)
            {
                this.currentProfile = p;
                this.SwitchCurrentProfile(this.currentProfile);
                this.SetDefaultProfileToUserSetting();
            }
        }

        //switch device for current profile
        public virtual void SetDevice(Device device)
        {
            // Listening stops before the device swap and resumes afterwards, so callbacks are not
            // left attached to the old device. This throws NullReferenceException if no profile is
            // current.
            currentProfile.Listen(false);
            this.device = device;
            currentProfile.SetDevice(device);
            currentProfile.Listen(true);
        }

        public virtual void ReplaceExistProfile(IBaseProfile newProfile)
        {
        }

        public virtual ImportProfileStatusCode CheckImportProfile(IBaseProfile newProfile)
        {
            // FindAll never returns null, so the null check always passes and index is always
            // computed.
            var customProfileList = ProfileList.FindAll(p => p.Type == ProfileType.Custom);
            SaveNewProfileSettings(newProfile);
            int index = -1;
            if (customProfileList != null)
            {
                index = customProfileList.FindIndex(p => p.Name == TmpProfile.Name);
            }
            // A product mismatch is checked before name or validity, so such files are never
            // saved. Otherwise a name clash with a Custom profile selects the Same or New result,
            // and validity selects Valid or Invalid. For example, a valid import named like an
            // existing Custom profile is saved to its own FilePath and gives SameNameValid.
            if (TmpProfile.Product != device.DeviceName)
            {
                return ImportProfileStatusCode.ProductNotMatch;
            }
            if (index < 0)
            {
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

        protected virtual void InitProfileList(string userPath)
        {
        }

        protected virtual void SwitchCurrentProfile(IBaseProfile profile, bool bCommit = true)
        {
        }

        // Register the callback and add it to the list
        protected virtual void AddToList(IBaseProfile profile)
        {
            // The callback is registered before the profile enters the list.
            RegisterCallback(profile);
            ProfileList.Add(profile);
        }

        // Remove from the list and un-register the callback
        protected virtual void RemoveFromList(IBaseProfile profile)
        {
            // Does nothing for a profile not in the list, so callbacks are never unregistered
            // twice through this path.
            if (ProfileList.Contains(profile))
            {
                UnRegisterCallback(profile);
                ProfileList.Remove(profile);
            }
        }

        protected virtual void InitCurrentProfile()
        {
            bool isEmptyList = !ProfileList.Any();
        }

        protected virtual IBaseProfile GetDefaultActvieProfile(string defaultProfileId)
        {
            // Returning null makes DeleteProfile use its neighbour rule.
            return null; //concrete class should implement
        }

        protected virtual void UnRegisterCallback(IBaseProfile profile)
        {
        }

        protected virtual void RegisterCallback(IBaseProfile profile)
        {
        }

        protected virtual IBaseProfile NewProfile(string filePath)
        {
            return null; //concrete class should implement
        }

        protected virtual IBaseProfile UpdateNewProfile(IBaseProfile newProfile, string name, string imageSmall, string imageLarge, string filePath, string id)
        {
            // Every new profile is forced to Custom and given the device name as Product, which is
            // null when device is null.
            newProfile.Version = "1.0.0.0";
            newProfile.Type = ProfileType.Custom;
            newProfile.FilePath = filePath;
            newProfile.Id = id;
            newProfile.Name = name;
            newProfile.ImageSmall = imageSmall;
            newProfile.ImageLarge = imageLarge;
            newProfile.Product = device?.DeviceName;
            // Milliseconds since DateTime.MinValue, a value in the tens of trillions that fits
            // easily in a long, so later profiles get larger Orders. SortProfileList orders Custom
            // profiles by Name, so this Order does not affect their place in the list.
            newProfile.Order = (long)(DateTime.UtcNow - DateTime.MinValue).TotalMilliseconds;

            // The profile is saved, added, sorted and switched before both events fire, so
            // handlers see the final list and the final active profile.
            SaveProfile(newProfile);
            AddToList(newProfile);
            SortProfileList();
            SwitchCurrentProfile(newProfile);
            if (ProfileListChangedHandler != null)
            {
                ProfileListChangedHandler();
            }
            if (ActiveProfileChangedHandler != null)
            {
                ActiveProfileChangedHandler(newProfile.Id);
            }
            
            return newProfile;
        }

        protected virtual bool ValidateProfile(IBaseProfile newProfile)
        {
            // validate the profile against Factory but ignore whatever in the ignore list
            // hardcoded because this never change since the Json file is deserialised to this

            var factory = ProfileList.First(p => p.Type == ProfileType.Factory);

            // Reflection on an interface type returns only the properties that interface declares
            // itself, not those from interfaces it inherits.
            foreach (PropertyInfo info in typeof(IBaseProfile).GetProperties())
            {
                if (!ProfileConstants.PropertyNamesIgnore.Contains(info.Name))
                {
                    var objFactory = info.GetValue(factory);
                    var objNew = info.GetValue(newProfile);
                    // Only whether each value is null is compared, not the value itself. For
                    // example, a non-null factory ImageLarge against a null imported ImageLarge
                    // fails, but two different non-null names pass.
                    if ((objFactory == null && objNew != null) || (objFactory != null && objNew == null))
                    {
                        return false;
                    }
                }
            }

            // do more checking for each feature (the settings list)
            return ValidateProfileSettings(newProfile);
        }

        protected virtual bool ValidateProfileSettings(IBaseProfile newProfile)
        {
            return true;
        }

        protected virtual void SaveNewProfileSettings(IBaseProfile newProfile)
        {
            this.TmpProfile = newProfile;
        }

        protected virtual string GetDefaultProfileFromUserSetting()
        {
            // An empty result makes Restore fall back to the first Factory profile.
            return string.Empty;
        }

        protected virtual void SetDefaultProfileToUserSetting()
        {
        }

        protected string GetAppProfilePath()
        {
            // Unlike the user path, this folder is not created if it is missing.
            return Path.Combine(productFolderLocator.GetProductFolder(device.DeviceName), this.FolderName);
        }
        //create profile folder under user folder, if it does not exist
        private string GetUserProfilePath()
        {
            // Called by EnumProfileList, RevertAllProfiles and SaveNewProfile, so their
            // DirectoryExists check on this path normally passes.
            var userFolderPath = Path.Combine(productFolderLocator.GetUserProductFolder(device.DeviceName), this.FolderName);
            if (!fileIO.DirectoryExists(userFolderPath))
            {
                fileIO.DirectoryCreate(userFolderPath);
            }
            return userFolderPath;
        }

        protected void WaitG6DeviceUpdate()
        {
            // Same 100 ms pause as in BaseProfile, keyed on the device name literal. It throws
            // NullReferenceException when device is null.
            if (this.device.DeviceName == "G6")
            {
                Thread.Sleep(100);
            }
        }
    }
}
