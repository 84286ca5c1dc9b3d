/*
 * Model of a version 1.0 profile file, read by FromJson so the current Profile.Upgrade can pull
 * out the old layer-first colors. Unlike the current Profile, FilePath here has no JsonIgnore, so
 * it is an ordinary JSON field; FromJson overwrites it with the path actually loaded.
 */
using System;
using System.Collections.Generic;
using log4net;
using Newtonsoft.Json;
using System.Reflection;

namespace Talrerio.Platform.Profiles.Lighting.V1_0
{
    using Talrerio.Platform.Storage;

    public class Profile
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public const string VERSION = "1.0";
        public const string CUSTOM_PROFILE = "Personal";

        public enum ProfileType
        {
            Factory,
            User
        }

        public ProfileType Type { get; set; }
        /// <summary>
        /// Serialized with the profile, but replaced by FromJson after each load.
        /// </summary>
        public string FilePath { get; set; }

        // Properties are member variables modified by Json at deserialization
        public string Version { get; set; }
        public string Product { get; set; }
        public string Avatar { get; set; }
        public string Name { get; set; }
        public string Id { get; set; }
        public string SubId { get; set; }
        public long Order { get; set; }

        public List<ProfileSettings> Settings { get; set; }

        public static Profile FromJson(String filePath)
        {
            ConfigIO settings = new ConfigIO(filePath);

            var profile = settings.Load<Profile>();
            if (profile != null)
                profile.FilePath = filePath;

            return profile;
        }

        public Profile() { }
        
        /// <summary>
        /// Returns the first settings block of the requested type, or null when none matches.
        /// Settings must not be null for the loop.
        /// </summary>
        public ProfileSettings GetProfileSettings(ProfileSettings.ProfileSettingsType type)
        {
            foreach (ProfileSettings profileSettings in Settings)
            {
                if (profileSettings.Type == type)
                {
                    return profileSettings;
                }
            }

            return null;
        }
    }
}
