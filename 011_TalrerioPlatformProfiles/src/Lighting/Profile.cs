/*
 * Deserialized lighting profile. FromJson loads it through ConfigIO and records where it came
 * from. SetDevice picks the settings block that matches the device's connection type, and Commit
 * then pushes that block along with the profile's Id and SubId. Upgrade brings older user files up
 * to VERSION in memory by reading the same file again as a version 1.0 profile and rebuilding the
 * color nesting; the caller decides whether to save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talrerio.Platform.Lighting;
using Talrerio.Platform.Storage;
using log4net;
using Newtonsoft.Json;
using static Talrerio.Platform.Lighting.Library.CTLEDCommon;

namespace Talrerio.Platform.Profiles.Lighting
{
    using System.Reflection;

    public class Profile
    {
        /// <summary>
        /// Used only by IsVersionLower to log parse failures.
        /// </summary>
        protected static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Current format version; a user profile whose Version is lower, or missing, is converted
        /// by Upgrade.
        /// </summary>
        public const string VERSION = "1.1";
        public const string CUSTOM_PROFILE = "Personal";

        /// <summary>
        /// DEFAULT and CUSTOM are aliases sharing Factory's and User's values, so comparisons
        /// against either name give the same result.
        /// </summary>
        public enum ProfileType
        {
            Factory,
            User,
            DEFAULT = Factory,
            CUSTOM = User
        }

        public ProfileType Type { get; set; }

        /// <summary>
        /// Set by FromJson and by ProfileManager; never written to or read from the file.
        /// </summary>
        [JsonIgnore]
        public string FilePath { get; set; }

        // Properties are member variables modified by Json at deserialization
        public string Version { get; set; }
        public string Product { get; set; }
        public string Avatar { get; set; }
        public string Name { get; set; }
        public string Id { get; set; }      // Used to catgorize groups of profiles by name/type/subId
        public string SubId { get; set; }   // Used to catgorize members inside the group by name/type. A group of profiles will share the same id. The person who defines it is what it means. Lighting does not have rules on what each subId means.

        public string SlotId { get; set; }   // An id to store the document in device, mostly for internal use

        /// <summary>
        /// Sort key for ProfileManager, which stamps milliseconds since DateTime.MinValue on each
        /// save.
        /// </summary>
        public long Order { get; set; }

        /// <summary>
        /// Stays null until SetDevice finds a block of the matching type; Commit and Retrieve do
        /// nothing while it is null.
        /// </summary>
        private ProfileSettings activeProfileSettings;
        public List<ProfileSettings> Settings { get; set; }

        /// <summary>
        /// Returns whatever ConfigIO.Load yields, and fills FilePath only when a profile came back.
        /// </summary>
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
        /// Example: a device whose ConnType is CTLED_LIB_BOTH selects the External block; any other
        /// connection type selects Internal.
        /// </summary>
        public void SetDevice(LightingDevice lightingDevice)
        {
            ProfileSettings.ProfileSettingsType type =
                lightingDevice.ConnType == CTLED_ConnectionType.CTLED_LIB_BOTH
                    ? ProfileSettings.ProfileSettingsType.External
                    : ProfileSettings.ProfileSettingsType.Internal;

            // Settings must not be null, because FirstOrDefault throws ArgumentNullException on a
            // null source.
            this.activeProfileSettings = this.Settings.FirstOrDefault(p => p.Type == type);
            this.activeProfileSettings?.SetDevice(lightingDevice);
        }

        public void Commit()
        {
            this.activeProfileSettings?.Commit(this.Id, this.SubId);
        }

        public void Retrieve()
        {
            this.activeProfileSettings?.Retrieve();
        }

        public void Listen(bool bListen)
        {
        }

        /// <summary>
        /// Returns true only when the conversion ran. Factory profiles return false without their
        /// version being checked.
        /// </summary>
        public bool Upgrade(string filePath, string deviceName)
        {
            if (Type == ProfileType.Factory)
            {
                return false;
            }

            bool ret = false;
            if (IsVersionLower(VERSION)) // Any profiles older than the current version should be upgraded
            {
                // The same file is read again because the current model has no ColorLayers list;
                // prevProfile.Settings must line up index by index with Settings and have at least
                // as many entries.
                V1_0.Profile prevProfile = V1_0.Profile.FromJson(filePath);

                Version = VERSION;
                Product = deviceName;

                for (int i = 0; i < Settings.Count; i++)
                {
                    V1_0.ProfileSettings prevProfileSetting = prevProfile.Settings[i];
                    ProfileSettings newProfilesetting = Settings[i];
                    bool internalMaster = true;

                    // Replaces any groups that were deserialized, so the result holds only
                    // converted colors.
                    newProfilesetting.ColorGroups = new List<ColorGroup>();

                    // Swaps the nesting. Version 1.0 stores layers of groups; the current model
                    // stores groups of layers. Example: layers L0=[a,b] and L1=[c,d] become groups
                    // G0=[a,c] and G1=[b,d].
                    foreach (var colorLayer in prevProfileSetting.ColorLayers)
                    {
                        int srcIndex = 0;

                        foreach (var srcGroup in colorLayer.ColorGroups)
                        {
                            // True only while the first layer is processed, so only that layer
                            // creates groups; each later layer must have no more groups than the
                            // first.
                            if (internalMaster)
                            {
                                ColorGroup dstGroup = new ColorGroup();
                                dstGroup.ColorLayers = new List<ColorLayer>();

                                newProfilesetting.ColorGroups.Add(dstGroup);
                            }

                            ColorLayer dstLayer = new ColorLayer();
                            dstLayer.Color = srcGroup.Color;
                            // srcIndex restarts at 0 for each layer, so the nth color of every
                            // layer lands in the nth group.
                            newProfilesetting.ColorGroups[srcIndex++].ColorLayers.Add(dstLayer);
                        }

                        internalMaster = false;
                    }
                }

                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// True when this profile's Version is older than the argument. Example: Version "1.0"
        /// against "1.1" has equal major parts and minor 0 &lt; 1, so it returns true. A null
        /// Version counts as older. A version without a dot, or with a non-numeric part, is logged
        /// and reported as not older.
        /// </summary>
        private bool IsVersionLower(string version)
        {
            if (this.Version == null)
            {
                return true;
            }

            try
            {
                string[] targetNumbers = this.Version.Split('.');
                uint merge = uint.Parse(targetNumbers[0]);
                uint minor = uint.Parse(targetNumbers[1]);

                string[] myNumbers = version.Split('.');
                uint myMerge = uint.Parse(myNumbers[0]);
                uint myMinor = uint.Parse(myNumbers[1]);

                if (merge < myMerge || (merge == myMerge && minor < myMinor))
                    return true;
                else
                    return false;
            }
            catch (Exception e)
            {
                Logger.Error(String.Format("IsVersionLower exception is {0}", e));
                return false;
            }
        }
    }
}
