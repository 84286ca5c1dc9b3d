/*
 * Holds a lighting profile stored as JSON: version, identity fields, an ordering key and a list of
 * per-type ProfileSettings. FromJson loads a file through ConfigIO and records its path. Upgrade
 * converts profiles whose Version is below VERSION by reading the same file again in the V1_0
 * layout and regrouping its colors, and IsVersionLower makes that comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Storage;

namespace Talrerio.Platform.Profiles.Lighting.JsonOnly
{
    public class Profile
    {
        /// <summary>
        /// ProfileManager stamps this value on every profile it saves or upgrades, and Upgrade
        /// compares against it.
        /// </summary>
        public const string VERSION = "1.1";
        public const string CUSTOM_PROFILE = "Personal";

        public const string PERSONAL_PROFILE_MAIN_ID = "126";
        public const string PERSONAL_PROFILE_SUB_ID = "63";

        /// <summary>
        /// Several names share values: System equals Factory, and Custom and UserDefined equal
        /// User, so a check against any alias matches the same profiles.
        /// </summary>
        public enum ProfileType
        {
            Factory = 0,
            User = 1,
            System = Factory,
            Custom = User, UserDefined = User
        }

        public ProfileType Type { get; set; }

        public string FilePath { get; set; }
        public string Version { get; set; }
        public string Product { get; set; }
        public string Avatar { get; set; }
        public string Name { get; set; }
        public string Id { get; set; }
        public string SubId { get; set; }
        public string SlotId { get; set; }
        /// <summary>
        /// This is ProfileManager's primary sort key, ahead of Id. Saved profiles get milliseconds
        /// since DateTime.MinValue, so later saves sort after earlier ones.
        /// </summary>
        public long Order { get; set; }

        public List<ProfileSettings> Settings { get; set; }

        public static Profile FromJson(Device device, string filePath)
        {
            Profile profile = new ConfigIO(filePath).Load<Profile>();
            if (profile != null)
            {
                profile.FilePath = filePath;
            }
            return profile;
        }

        public Profile() { }

        public ProfileSettings GetProfileSettings(ProfileSettings.ProfileSettingsType type)
        {
            // Returns null when no entry has the given type, and throws ArgumentNullException if
            // Settings is null.
            return Settings.FirstOrDefault(p => p.Type == type);
        }

        /// <summary>
        /// Returns false for factory profiles and for profiles already at VERSION. Otherwise it
        /// changes the in-memory state only, and the caller writes the file.
        /// </summary>
        public bool Upgrade(Device device, string filePath)
        {
            if (Type == ProfileType.Factory)
                return false;  //Upgrading factory profiles is not allowed.
            bool bUpgraded = false;
            if ( IsVersionLower( VERSION ) ) 
            {
                //Perform profile upgrade
                V1_0.Profile originalProfile = V1_0.Profile.FromJson(filePath);

                // The device's name becomes Product, so upgrading with a different device relabels
                // the profile.
                Version  = VERSION ;
                Product  = device.DeviceName;
                for (int i = 0; i < Settings.Count; i++)
                {
                    // Old and new settings are matched by position i, so the V1_0 file needs at
                    // least as many settings entries, in the same order.
                    V1_0.ProfileSettings originalSettings = originalProfile.Settings[i];
                    ProfileSettings profileSettings = Settings[i];


                    profileSettings.ColorGroups = new List<ColorGroup>();

                    bool bInitial = true;
                    // V1_0 holds layers of groups, and this layout holds groups of layers. The
                    // first layer creates one new group per old group, and new group k collects
                    // the k-th color from each old layer, in layer order. For example, layers
                    // [a0,a1] and [b0,b1] become groups [a0,b0] and [a1,b1]. A later layer with
                    // more groups than the first would index past the groups created.
                    foreach (V1_0.ColorLayer colorLayer in originalSettings.ColorLayers)
                    {
                        int index = 0;
                        foreach (V1_0.ColorGroup colorGroup in colorLayer.ColorGroups)
                        {
                            if (bInitial)
                            {
                                ColorGroup newColorGroup = new ColorGroup();
                                newColorGroup.ColorLayers = new List<ColorLayer>();
                                profileSettings.ColorGroups.Add(newColorGroup);
                            }
                            var newColorLayer = new ColorLayer();
                            newColorLayer.Color = colorGroup.Color;
                            profileSettings.ColorGroups[index++].ColorLayers.Add(newColorLayer);
                        }
                        bInitial = false;
                    }
                }

                bUpgraded = true;
            }
            return bUpgraded;
        }

        /// <summary>
        /// Compares major and then minor as unsigned integers. For example, "1.0" against "1.1"
        /// gives true, and "1.10" against "1.2" gives false because 10 &gt; 2. A null Version
        /// counts as lower. A version that cannot be parsed, such as one with no minor part or
        /// non-numeric text, is logged and counts as not lower.
        /// </summary>
        private bool IsVersionLower(string version)
        {
            if (Version == null)
            {
                return true;
            }
            try {
                var currentVersion = Version.Split('.');
                uint currentMajorVersion = uint.Parse( currentVersion[0] );
                uint currentMinorVersion = uint.Parse( currentVersion[1] );

                var otherVersion = version.Split('.');
                uint otherMajorVersion = uint.Parse( otherVersion[0] );
                uint otherMinorVersion = uint.Parse( otherVersion[1] );


                if( currentMajorVersion < otherMajorVersion
                || ( (currentMajorVersion == otherMajorVersion) && (currentMinorVersion < otherMinorVersion) ) )
                {
                  return true;  
                }

                return false;
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("IsVersionLower exception is {0}", ex));

                return false;
            }
        }
        protected static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
