/*
 * Holds one sound profile as two sets of feature settings, one for headphones and one for
 * speakers, and decides which set is live from the device's speaker mode. A profile is either
 * loaded from a JSON file by FromJson or built with defaults by the constructor. Both paths bind
 * every settings set to the device, look up the aggregated speaker feature and then pick the
 * current set. Commit, Retrieve and Listen act only on that current set. While listening, a
 * speaker mode change swaps the current set and commits it, and any feature change is passed up
 * through ProfileFeatureChangedHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using Talrerio.Platform.Storage;

using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;

using log4net;
using System.Reflection;


namespace Talrerio.Platform.Profiles.FirmwareProfile
{
    /// <summary>
    /// represent one profile in a profile list. A profile consists of two profile settings : Headphone & Speaker.
    /// </summary>
    public class Profile : IProfile
    {
        /// <summary>
        /// Several names share one value, so a Type read as Custom compares equal to User, and
        /// System, Immutable or Default compare equal to Factory.
        /// </summary>
        public enum ProfileType
        {
            Factory = 0,
            User = 1,
            UserManuallySaved = 2,
            System = Factory, Immutable = Factory, Default = Factory,
            Custom = User, Customized = User
        }
        
        /// <summary>
        /// Stamped into every profile that the manager saves.
        /// </summary>
        public const string VERSION = "1.0.0.0";
        /// <summary>
        /// Id, name and file name base of the profile that the manager fills with the user's live
        /// edits when features change.
        /// </summary>
        public const string CUSTOM_PROFILE = "Personal";

        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Kept out of the JSON; FromJson and the constructor set it from the path the profile was
        /// read from or will be written to.
        /// </summary>
        [JsonIgnore]
        public string FilePath { get; set; }

        public string Version { get; set; }
        public Profile.ProfileType Type { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string DescriptionShort { get; set; }
        public string DescriptionLong { get; set; }
        public string ImageSmall { get; set; }
        public string ImageLarge { get; set; }
        public string Product { get; set; }
        public string CreatorName { get; set; }
        public string CreatorProfession { get; set; }

        /// <summary>
        /// Sort key used by the manager: pairs with values up to 100 sort ascending, and pairs
        /// involving larger values, such as save timestamps, sort descending.
        /// </summary>
        public long Order { get; set; }

        /// <summary>
        /// One entry per ProfileSettingsType; selectCurrentProfileSettings finds entries by Type,
        /// so a missing type leaves no current set for that mode.
        /// </summary>
        public List<ProfileSettings> Settings { get; set; }

        public event ProfileFeatureChangedDelegate ProfileFeatureChangedHandler;

        /// <summary>
        /// Returns null if ConfigIO yields nothing; otherwise each loaded settings set gets its
        /// feature list built against the device, because JSON restores only the feature values and
        /// not the private list.
        /// </summary>
        public static Profile FromJson(Device device, string filePath)
        {
            ConfigIO _configStorage = new ConfigIO(filePath);

            Profile profile = _configStorage.Load<Profile>();

            if (profile != null)
            {
                // set device object after oconstructed from json
                profile.device = device;

                foreach(ProfileSettings settings in profile.Settings)
                {
                    settings.BuildFeatureList(device);
                }

                // filepath is not stored in json, its important that we record this.
                profile.FilePath = filePath;

                // The speaker feature must be looked up before selecting, because
                // selectCurrentProfileSettings clears the current set when it is null; passing
                // false leaves the device untouched while loading.
                profile.initSpeakerFeature(device);
                profile.selectCurrentProfileSettings(false);
            }

            return profile;
        }

        public Profile()
        {
        }

        /// <summary>
        /// Remembers the mode of the last selection; selectCurrentProfileSettings does nothing
        /// while the device keeps reporting this mode. It starts at R5 and is put back to R5 when
        /// no speaker feature exists.
        /// </summary>
        private SpeakerMode lastSpeakerMode = SpeakerMode.R5;

        /// <summary>
        /// Builds a default profile with one ProfileSettings per enum value, Headphones and
        /// Speakers, each holding fresh feature objects bound to the device.
        /// </summary>
        public Profile(Device deviceTemp, string filePath)
        {
            device = deviceTemp;

            if (device == null)
            {
                throw new ArgumentNullException("Profile cannot accept null Device!");
            }

            FilePath = filePath;

            Settings = new List<ProfileSettings>();

            foreach (ProfileSettings.ProfileSettingsType t in Enum.GetValues(typeof(ProfileSettings.ProfileSettingsType)))
            {
                ProfileSettings ps = new ProfileSettings(filePath, t);
                ps.BuildFeatureList(device);
                Settings.Add(ps);
            }

            // For the SWProfileManager, the selectCurrentProfileSettings() won't be called if no valid device when constructed.
            // so we need to call here to init the settings. It will decide which settings to update according to the device speaker mode.
            initSpeakerFeature(device);
            selectCurrentProfileSettings(false);
        }

        /// <summary>
        /// Set by FromJson, the constructor or SetDevice; Commit, Retrieve and
        /// RetrieveForNewProfile read its DeviceName.
        /// </summary>
        protected Device device;
        /// <summary>
        /// Repeats the speaker feature lookup and set selection before rebinding every settings
        /// set, so the current set follows the new device's speaker mode; this selection does not
        /// commit.
        /// </summary>
        public virtual void SetDevice(Device deviceTemp)
        {
            device = deviceTemp;

            initSpeakerFeature(device);
            selectCurrentProfileSettings(false);

            if (Settings != null)
            {
                foreach (ProfileSettings s in Settings)
                {
                    s.SetDevice(device);
                }
            }
        }

        public virtual void Commit()
        {
            // For the device named "Katana" the call returns without reading from or writing to
            // the device.
            if (device.DeviceName == "Katana")
            {
                return;
            }

            currentProfileSettings?.Commit();
        }

        public virtual void Retrieve()
        {
            if (device.DeviceName == "Katana")
            {
                return;
            }

            currentProfileSettings?.Retrieve();
        }

        /// <summary>
        /// Used when a profile is created with no current profile to copy: both sets are filled
        /// from the device, the current one first. If no current set exists, comparing each Type
        /// against null is true for every entry, so the first entry is read.
        /// </summary>
        public void RetrieveForNewProfile()
        {
            if(device.DeviceName == "Katana")
            {
                return;
            }

            currentProfileSettings?.Retrieve();

            // retrieve the other settings

            var other_settings = Settings.Find(p => p.Type != (currentProfileSettings?.Type));
            other_settings?.Retrieve();
        }

        /// <summary>
        /// Settings entry chosen for the device's present speaker mode, or null when no speaker
        /// feature was found.
        /// </summary>
        protected ProfileSettings currentProfileSettings;
        /// <summary>
        /// Lets selectCurrentProfileSettings move the event hooks from the outgoing set to the
        /// incoming one.
        /// </summary>
        private bool isListening = false;

        /// <summary>
        /// Attaches or detaches both event routes together: feature changes in the current set and
        /// speaker configuration changes. Calls with true and false must be paired, since attaching
        /// twice delivers each change twice.
        /// </summary>
        public void Listen(bool bListen)
        {
            isListening = bListen;

            // Hook or un-hook the related device features change events
            if (bListen)
            {
                if (currentProfileSettings != null)
                {
                    currentProfileSettings.ProfileSettingsChangedHandler += ProfileSettingsChangedHandler;
                }

                if (speakerFeature != null)
                {
                    speakerFeature.SpeakerConfigChangedHandler += OnSpeakerConfigFeatureChange;
                }
            }
            else
            {
                if (currentProfileSettings != null)
                {
                    currentProfileSettings.ProfileSettingsChangedHandler -= ProfileSettingsChangedHandler;
                }

                if (speakerFeature != null)
                {
                    speakerFeature.SpeakerConfigChangedHandler -= OnSpeakerConfigFeatureChange;
                }
            }

            currentProfileSettings?.Listen(bListen);
        }

        private AggregatedSpeakerConfigFeature speakerFeature;
        /// <summary>
        /// A null result makes selectCurrentProfileSettings clear the current set.
        /// </summary>
        public void initSpeakerFeature(Device device)
        {
            speakerFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device);
        }

        /// <summary>
        /// Picks the headphone set when the speaker mode is Off and the speaker set otherwise,
        /// moves the listeners over, and optionally pushes the chosen set to the device.
        /// </summary>
        public void selectCurrentProfileSettings(bool bCommit)
        {
            Logger.Debug("Profile.selectCurrentProfileSettings bCommit:" + bCommit);

            if (speakerFeature == null)
            {
                currentProfileSettings = null;
                lastSpeakerMode = SpeakerMode.R5;
                return;
            }

            SpeakerConfig speakerConfig = speakerFeature.GetSpeakerConfig();
            // A missing config is read as mode 0, which counts as a change only if it differs from
            // lastSpeakerMode.
            SpeakerMode speakerMode = speakerConfig != null ? speakerConfig.SpeakerMode : 0;
            Logger.Debug("speakerMode:" + speakerMode + " lastSpeakerMode:" + lastSpeakerMode);

            // Example: with lastSpeakerMode R5 and a reported R5, the method returns at once,
            // keeping the current set and skipping the commit.
            if (speakerMode == lastSpeakerMode)
            {
                return;
            }

            lastSpeakerMode = speakerMode;

            // Unhook the outgoing set first so its feature events no longer reach this profile.
            if (isListening)
            {
                if (currentProfileSettings != null)
                {
                    currentProfileSettings.ProfileSettingsChangedHandler -= ProfileSettingsChangedHandler;
                }
                currentProfileSettings?.Listen(false);
            }

            if (speakerMode == SpeakerMode.Off)
            {
                // User has no speakers selected, we should play the headphone profile then.
                currentProfileSettings = Settings.Find(p => p.Type == ProfileSettings.ProfileSettingsType.Headphones);
            }
            else
            {
                currentProfileSettings = Settings.Find(p => p.Type == ProfileSettings.ProfileSettingsType.Speakers);
            }

            if (isListening)
            {
                if (currentProfileSettings != null)
                {
                    currentProfileSettings.ProfileSettingsChangedHandler += ProfileSettingsChangedHandler;
                }
                currentProfileSettings?.Listen(true);
            }

            // True only when reacting to a live speaker mode change, so the newly chosen set is
            // applied to the device.
            if (bCommit)
            {
                currentProfileSettings?.Commit();
            }
        }

        /// <summary>
        /// Raised by the speaker feature while listening; reselects the set and commits the one
        /// chosen.
        /// </summary>
        private void OnSpeakerConfigFeatureChange(object parameters)
        {
            selectCurrentProfileSettings(true);
        }

        /// <summary>
        /// Forwards a feature change in the current set to the profile's own event, which the
        /// manager uses to update the "Personal" profile.
        /// </summary>
        private void ProfileSettingsChangedHandler()
        {
            ProfileFeatureChangedHandler?.Invoke();
        }
    }
}
