/*
 * Stores one product's per-user preferences in .NET application settings, with one ProductSettings
 * instance per settings key so that several products keep separate values in the same user.config.
 * Each property reads a named slot through the ApplicationSettingsBase indexer. When that slot is
 * still null, the getter fills it lazily with a default. For most properties it then replaces the
 * default with a value from UserManager.Instance.UserSettingsIO, but only if the constructor
 * decided that an earlier install's settings should be migrated. The constructor makes that
 * decision once: it finds the second-newest version directory beside the current user.config and
 * compares it against a fixed version string with CheckVersion. The public Get/Set method pairs
 * wrap the properties, and every Set method writes its value and then calls Save.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using Talrerio.Platform.Devices.Utils;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using System.Reflection;

namespace Talrerio.Platform.Storage
{
    /// <summary>
    /// Inheriting ApplicationSettingsBase makes each property marked UserScopedSetting a per-user
    /// value, read and written through the string indexer. DefaultSettingValue(null) gives no
    /// default, so each slot starts out null. That null is the signal every getter tests to apply
    /// its lazy default and, where present, the migration. Property setters only change the
    /// in-memory value; nothing reaches disk until Save runs, which the Set methods do.
    /// </summary>
    public class ProductSettings : ApplicationSettingsBase
    {
        /// <summary>
        /// Logger named after this class via reflection; in this class it only records a failed
        /// version probe in the constructor.
        /// </summary>
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set by the constructor and read by the getters. When true, a getter that finds its slot
        /// null copies the value for this SettingsKey from UserManager.Instance.UserSettingsIO. It
        /// stays false when the constructor throws, finds no directory, or finds fewer than two
        /// version directories.
        /// </summary>
        bool migrateFromUserSettings = false;
        /// <summary>
        /// SettingsKey is set first so that this instance's values are kept apart from those of
        /// other instances in the same settings file. The same key is what the getters pass to the
        /// migration calls.
        /// </summary>
        public ProductSettings(string settingsKey)
        {
            SettingsKey = settingsKey;
            // Everything after SettingsKey is a best-effort probe. Any exception is logged and
            // swallowed, so construction never fails here; at worst migration stays off.
            try
            {
                // PerUserRoamingAndLocal gives the path of the local per-user user.config. Its
                // directory is the one for the running version, so its parent is expected to hold
                // one directory per installed version.
                var dir1 = new FileInfo(ConfigurationManager.OpenExeConfiguration
                    (ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath).Directory;
                // Without a directory there are no sibling versions to inspect, so the instance
                // keeps migration off and returns early.
                if (dir1 == null)
                    return;
                var dirs = dir1.Parent.GetDirectories().Select(dir => new { dir, dirVer = new { dir, Ver = new Version(dir.Name) } }).OrderByDescending(a => a.dirVer.Ver).Select(a => a.dir).ToList();
                // A single directory means no earlier install exists beside the current one, so
                // nothing is migrated.
                if (dirs != null && dirs.Count() > 1)
                {
                    // Index 1 is the second-newest version directory, which the code takes to be
                    // the previous install.
                    var prevVerDir = dirs[1];
                    if (prevVerDir != null)
                    {
                        // Migration is switched on when CheckVersion finds this directory's string
                        // form no newer than the fixed version string. A segment that cannot be
                        // parsed as an integer throws into the catch below and leaves the flag
                        // false.
                        migrateFromUserSettings = CheckVersion(prevVerDir.ToString(), "3.4.58.0");
                    }
                }
            }
            catch(Exception ex)
            {
                // Failure is not fatal: the instance still works, serving lazy defaults with no
                // migrated values.
                Logger.Info(string.Format("{0} verify version fail, {1}", settingsKey, ex));
            }
        }
        private bool CheckVersion(string previousVersion, string currentVersion)
        {
            string[] previousVersionArray = previousVersion.Split('.');
            string[] currentVersionArray = currentVersion.Split('.');


            // Only the segments present in both strings are compared in the loop; any extra
            // trailing segments are settled by the length check after it.
            int maxLen = Math.Min(previousVersionArray.Length, currentVersionArray.Length);

            for (int i = 0; i < maxLen; i++)
            {
                // int.Parse throws FormatException for a non-numeric segment and OverflowException
                // beyond int range. Neither is caught in this method; they propagate to the
                // caller.
                int subPreviousVersion = int.Parse(previousVersionArray[i]);
                int subCurrentversion = int.Parse(currentVersionArray[i]);

                // The first differing segment decides the result; later segments are never
                // examined.
                if (subPreviousVersion != subCurrentversion)
                {
                    if (subPreviousVersion > subCurrentversion)
                        return false;
                    else
                        return true;
                }
            }

            if (previousVersionArray.Length == currentVersionArray.Length)
                return true;
            else
            {
                if (previousVersionArray.Length < currentVersionArray.Length)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Unlike the other migrated strings, the migrated speaker type replaces the empty default
        /// only when it is non-null and non-empty. As a result this getter always returns a string
        /// and never null, even after null was assigned through the setter.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        public string SelectedSpeakerType
        {
            get
            {
                // The block runs whenever the slot is null, which covers a first read on a fresh
                // settings file and a read after null was assigned. The empty string goes in
                // before migration so that a failed or empty migration still leaves a usable
                // value.
                if (this["SelectedSpeakerType"] == null)
                {
                    this["SelectedSpeakerType"] = "";

                    if (migrateFromUserSettings)
                    {
                        // The SettingsKey chosen in the constructor selects which product's legacy
                        // value is read.
                        var selectedSpeakerType = UserManager.Instance.UserSettingsIO.GetSelectedSpeakerType(this.SettingsKey);
                        if (!string.IsNullOrEmpty(selectedSpeakerType))
                            this["SelectedSpeakerType"] = selectedSpeakerType;
                    }
                }
                
                return (string)this["SelectedSpeakerType"];
            }
            set
            {
                this["SelectedSpeakerType"] = value;
            }
        }
        /// <summary>
        /// Thin wrappers: the getter path is the property itself, while SetSelectedSpeakerType also
        /// persists the new value by calling Save.
        /// </summary>
        public string GetSelectedSpeakerType()
        {
            return this.SelectedSpeakerType;
        }
        public void SetSelectedSpeakerType(string type)
        {
            this.SelectedSpeakerType = type;
            // Save writes the settings through the provider; without this call the change would
            // live only in memory.
            this.Save();
        }

        /// <summary>
        /// Map from feature id to hot-key string, stored in binary form. With migration on,
        /// whatever the legacy call returns replaces the fresh empty map unconditionally. So a null
        /// result leaves the slot null, this getter returns null, and the next read tries the
        /// migration again.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        [System.Configuration.SettingsSerializeAs(System.Configuration.SettingsSerializeAs.Binary)]
        public Dictionary<string, string> HotKeys
        {
            get
            {
                if (this["HotKeys"] == null )
                {
                    this["HotKeys"] = new Dictionary<string, string>();

                    if(migrateFromUserSettings)
                        this["HotKeys"] = UserManager.Instance.UserSettingsIO.GetHotkeys(this.SettingsKey);
                }
                return (Dictionary<string, string>)this["HotKeys"];
            }
            set
            {
                this["HotKeys"] = value;
            }
        }
        /// <summary>
        /// Returns the empty string for an unknown feature id or a null map. Each mention of
        /// HotKeys goes back through the getter, so the first call may be the one that triggers
        /// migration.
        /// </summary>
        public string GetHotKey(string featureId)
        {
            string state = "";
            if (HotKeys != null && HotKeys.ContainsKey(featureId))
            {
                state = HotKeys[featureId];
            }
            return state;
        }
        /// <summary>
        /// Upsert. If the getter yields null, a new map is assigned; otherwise an existing key is
        /// overwritten or a new key is added. The map is then saved. The dictionary is changed in
        /// place through the reference the getter returns from the settings slot.
        /// </summary>
        public void SetHotKey(string featureId, string value)
        {
            if (HotKeys == null)
            {
                HotKeys = new Dictionary<string, string>();
                // Reading HotKeys here goes through the getter again, which now returns the
                // dictionary just assigned, so the add lands in the stored map.
                HotKeys.Add(featureId, value);
            }
            else
            {
                if (!HotKeys.ContainsKey(featureId))
                {
                    HotKeys.Add(featureId, value);
                }
                else
                {
                    HotKeys[featureId] = value;
                }
            }

            this.Save();
        }


        /// <summary>
        /// The selected profile starts as the empty string. With migration on, the legacy value
        /// replaces it as is, so a null result leaves the slot null and the next read repeats the
        /// lookup.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        public string SelectedProfile
        {
            get
            {
                if (this["SelectedProfile"] == null)
                {
                    this["SelectedProfile"] = "";
                  
                    if (migrateFromUserSettings)
                        this["SelectedProfile"] = UserManager.Instance.UserSettingsIO.GetSelectedProfile(this.SettingsKey);
                }
               
                return (string)this["SelectedProfile"];
            }
            set
            {
                this["SelectedProfile"] = value;
            }
        }
        public string GetSelectedProfile()
        {
            return this.SelectedProfile;
        }
        /// <summary>
        /// Assigns and saves in one call; assigning the property alone does not persist.
        /// </summary>
        public void SetSelectedProfile(string value)
        {
            this.SelectedProfile = value;
            this.Save();
        }

        /// <summary>
        /// The selected EQ preset uses the same lazy pattern: an empty string first, then the
        /// migrated value when migration is on.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        public string SelectedEQPreset
        {
            get
            {
                if (this["SelectedEQPreset"] == null)
                {
                    this["SelectedEQPreset"] = "";
                    if (migrateFromUserSettings)
                        this["SelectedEQPreset"] = UserManager.Instance.UserSettingsIO.GetSelectedEQPreset(this.SettingsKey);
                }     
                return (string)this["SelectedEQPreset"];
            }
            set
            {
                this["SelectedEQPreset"] = value;
            }
        }
        public string GetSelectedEQPreset()
        {
            return this.SelectedEQPreset;
        }
        public void SetSelectedEQPreset(string value)
        {
            this.SelectedEQPreset = value;
            this.Save();
        }

        /// <summary>
        /// Nullable, so callers can tell "never recorded" (null) from a stored false. There is no
        /// lazy default: without migration the getter keeps returning null until a value is set.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        public bool ? LastNoiseReductionEnabled 
        {
            get
            {
                if (this["LastNoiseReductionEnabled"] == null)
                {
                    if (migrateFromUserSettings)
                        this["LastNoiseReductionEnabled"] = UserManager.Instance.UserSettingsIO.GetLastNoiseReductionEnabled(this.SettingsKey);
                }
                return (bool?)this["LastNoiseReductionEnabled"];
            }
            set
            {
                this["LastNoiseReductionEnabled"] = value;
            }
        }
        /// <summary>
        /// Passes through the nullable value, including null when nothing has been stored or
        /// migrated.
        /// </summary>
        public bool ? GetLastNoiseReductionEnabled()
        {
            return this.LastNoiseReductionEnabled;
        }
        /// <summary>
        /// Accepts a plain bool, so this method can record on or off but can never clear the
        /// setting back to null.
        /// </summary>
        public void SetLastNoiseReductionEnabled(bool value)
        {
            this.LastNoiseReductionEnabled = value;
            this.Save();
        }

        /// <summary>
        /// Same nullable, no-default pattern as noise reduction, migrated from its own legacy
        /// getter.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        public bool? LastEchoCancellationEnabled
        {
            get
            {
                if (this["LastEchoCancellationEnabled"] == null)
                {
                    if (migrateFromUserSettings)
                        this["LastEchoCancellationEnabled"] = UserManager.Instance.UserSettingsIO.GetLastEchoCancellationEnabled(this.SettingsKey);
                }
                return (bool?)this["LastEchoCancellationEnabled"];
            }
            set
            {
                this["LastEchoCancellationEnabled"] = value;
            }
        }
        public bool? GetLastEchoCancellationEnabled()
        {
            return this.LastEchoCancellationEnabled;
        }
        /// <summary>
        /// Records a definite state and saves; afterwards the getter no longer returns null.
        /// </summary>
        public void SetLastEchoCancellationEnabled(bool value)
        {
            this.LastEchoCancellationEnabled = value;
            this.Save();
        }

        /// <summary>
        /// Nullable smart-volume state; null until migrated or set.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        public bool? LastSmartVolumeEnabled
        {
            get
            {
                if (this["LastSmartVolumeEnabled"] == null)
                {
                    if (migrateFromUserSettings)
                        this["LastSmartVolumeEnabled"] = UserManager.Instance.UserSettingsIO.GetLastSmartVolumeEnabled(this.SettingsKey);
                }
                return (bool?)this["LastSmartVolumeEnabled"];
            }
            set
            {
                this["LastSmartVolumeEnabled"] = value;
            }
        }
        public bool? GetLastSmartVolumeEnabled()
        {
            return this.LastSmartVolumeEnabled;
        }
        public void SetLastSmartVolumeEnabled(bool value)
        {
            this.LastSmartVolumeEnabled = value;
            this.Save();
        }

        /// <summary>
        /// Nullable mic EQ state; null until migrated or set.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        public bool? LastMicEqEnabled
        {
            get
            {
                if (this["LastMicEqEnabled"] == null)
                {
                    if (migrateFromUserSettings)
                        this["LastMicEqEnabled"] = UserManager.Instance.UserSettingsIO.GetLastMicEqEnabled(this.SettingsKey);
                }
                return (bool?)this["LastMicEqEnabled"];
            }
            set
            {
                this["LastMicEqEnabled"] = value;
            }
        }
        public bool? GetLastMicEqEnabled()
        {
            return this.LastMicEqEnabled;
        }
        public void SetLastMicEqEnabled(bool value)
        {
            this.LastMicEqEnabled = value;
            this.Save();
        }

        /// <summary>
        /// Default profile: an empty string first, replaced by the migrated value when migration is
        /// on.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        public string DefaultProfile
        {
            get
            {
                if (this["DefaultProfile"] == null)
                {
                    this["DefaultProfile"] = "";

                    if (migrateFromUserSettings)
                        this["DefaultProfile"] = UserManager.Instance.UserSettingsIO.GetDefaultProfile(this.SettingsKey);
                }
                return (string)this["DefaultProfile"];
            }
            set
            {
                this["DefaultProfile"] = value;
            }
        }
        public string GetDefaultProfile()
        {
            return this.DefaultProfile;
        }
        public void SetDefaultProfile(string value)
        {
            this.DefaultProfile = value;
            this.Save();
        }

        /// <summary>
        /// Channel mask stored as a boxed uint, defaulting to 0. The getter unboxes with a (uint)
        /// cast, so the slot must hold a uint and not an int.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        public uint SelectedSpeakerChannelMask
        {
            get
            {
                if (this["SelectedSpeakerChannelMask"] == null)
                {
                    // 0U rather than 0, because a boxed int cannot be unboxed as uint and the cast
                    // below would throw InvalidCastException.
                    this["SelectedSpeakerChannelMask"] = 0U;
                    if (migrateFromUserSettings)
                        this["SelectedSpeakerChannelMask"] = UserManager.Instance.UserSettingsIO.GetSelectedSpeakerChannelMask(this.SettingsKey);
                }

                return (uint)this["SelectedSpeakerChannelMask"];
            }
            set
            {
                this["SelectedSpeakerChannelMask"] = value;
            }
        }
        public uint GetSelectedSpeakerChannelMask()
        {
            return this.SelectedSpeakerChannelMask;
        }
        /// <summary>
        /// Stores the mask and saves; the value is kept as given, without any validation of its
        /// bits.
        /// </summary>
        public void SetSelectedSpeakerChannelMask(uint value)
        {
            this.SelectedSpeakerChannelMask = value;
            this.Save();
        }

        /// <summary>
        /// Separate mask for the direct speaker path, with the same 0U default and the same
        /// migration pattern as SelectedSpeakerChannelMask.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        public uint SelectedDirectSpeakerChannelMask
        {
            get
            {
                if (this["SelectedDirectSpeakerChannelMask"] == null)
                {
                    this["SelectedDirectSpeakerChannelMask"] = 0U;
                    if (migrateFromUserSettings)
                        this["SelectedDirectSpeakerChannelMask"] = UserManager.Instance.UserSettingsIO.GetSelectedDirectSpeakerChannelMask(this.SettingsKey);
                }
                return (uint)this["SelectedDirectSpeakerChannelMask"];
            }
            set
            {
                this["SelectedDirectSpeakerChannelMask"] = value;
            }
        }
        public uint GetSelectedDirectSpeakerChannelMask()
        {
            return this.SelectedDirectSpeakerChannelMask;
        }
        public void SetSelectedDirectSpeakerChannelMask(uint value)
        {
            this.SelectedDirectSpeakerChannelMask = value;
            this.Save();
        }

        /// <summary>
        /// Selected headphone EQ: an empty string first, then the migrated value if migration is
        /// on.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        public string SelectedHpEq
        {
            get
            {
                if (this["SelectedHpEq"] == null)
                {
                    this["SelectedHpEq"] = "";
                    if (migrateFromUserSettings)
                        this["SelectedHpEq"] = UserManager.Instance.UserSettingsIO.GetSelectedHpEq(this.SettingsKey);
                }
                return (string)this["SelectedHpEq"];
            }
            set
            {
                this["SelectedHpEq"] = value;
            }
        }
        public string GetSelectedHpEq()
        {
            return this.SelectedHpEq;
        }
        public void SetSelectedHpEq(string value)
        {
            this.SelectedHpEq = value;
            this.Save();
        }

        /// <summary>
        /// Map from feature id to the last on/off state, stored in binary form. It is created empty
        /// on the first null read and replaced wholesale by the migrated map when migration is on.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        [System.Configuration.SettingsSerializeAs(System.Configuration.SettingsSerializeAs.Binary)]
        public Dictionary<string,bool> LastAEStates
        {
            get
            {
                if (this["LastAEStates"] == null)
                {
                    this["LastAEStates"] = new Dictionary<string, bool>();
                    if (migrateFromUserSettings)
                        this["LastAEStates"] = UserManager.Instance.UserSettingsIO.GetLastAEStates(this.SettingsKey);
                }

                return (Dictionary<string, bool> )this["LastAEStates"];
            }
            set
            {
                this["LastAEStates"] = value;
            }
        }
        /// <summary>
        /// Returns false both for a stored false and for a feature with no entry.
        /// IsLastAEStateExist tells these two cases apart.
        /// </summary>
        public bool GetLastAEEnabled(string featureId)
        {
            bool state = false;
            if (LastAEStates != null&& LastAEStates.ContainsKey(featureId))
            {
                state = LastAEStates[featureId];
            }
            return state;
        }
        /// <summary>
        /// Upsert of one feature's state followed by Save. The null branch covers a getter that
        /// returned null because migration yielded no map.
        /// </summary>
        public void SetLastAEEnabled(string featureId,bool value)
        {
            if (LastAEStates == null)
            {
                LastAEStates = new Dictionary<string, bool>();
                LastAEStates.Add(featureId, value);
            }
            else
            {
                if (!LastAEStates.ContainsKey(featureId))
                {
                    LastAEStates.Add(featureId, value);
                }
                else
                {
                    LastAEStates[featureId] = value;
                }
            }
            this.Save();
        }
        /// <summary>
        /// True only when an entry exists for featureId, whatever its value. This lets callers
        /// distinguish "never set" from "set to false".
        /// </summary>
        public bool IsLastAEStateExist(string featureId)
        {
            bool state = false;
            if (LastAEStates != null && LastAEStates.ContainsKey(featureId))
            {
                state = true;
            }
            return state;
        }

        /// <summary>
        /// Defaults to false. When migration is on, the legacy flag overwrites that default on the
        /// first read.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        public bool IsUnSynSPHPProfile
        {
            get
            {
                if (this["IsUnSynSPHPProfile"] == null)
                {
                    this["IsUnSynSPHPProfile"] = false;
                    if (migrateFromUserSettings)
                        this["IsUnSynSPHPProfile"] = UserManager.Instance.UserSettingsIO.GetIsUnSynSPHPProfile(this.SettingsKey);
                }
                return (bool)this["IsUnSynSPHPProfile"];
            }
            set
            {
                this["IsUnSynSPHPProfile"] = value;
            }
        }
        public bool GetIsUnSynSPHPProfile()
        {
            return this.IsUnSynSPHPProfile;
        }
        public void SetIsUnSynSPHPProfile(bool value)
        {
            this.IsUnSynSPHPProfile = value;
            this.Save();
        }

        /// <summary>
        /// Headphone-side selected profile id: an empty string first, then the migrated value.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        public string HPSelectedProfileId
        {
            get
            {
                if (this["HPSelectedProfileId"] == null)
                {
                    this["HPSelectedProfileId"] = "";
                    if (migrateFromUserSettings)
                        this["HPSelectedProfileId"] = UserManager.Instance.UserSettingsIO.GetHPSelectedProfileId(this.SettingsKey);
                }
                return (string)this["HPSelectedProfileId"];
            }
            set
            {
                this["HPSelectedProfileId"] = value;
            }
        }
        public string GetHPSelectedProfileId()
        {
            return this.HPSelectedProfileId;
        }
        public void SetHPSelectedProfileId(string value)
        {
            this.HPSelectedProfileId = value;
            this.Save();
        }

        /// <summary>
        /// Speaker-side counterpart of HPSelectedProfileId, with the same empty-string default and
        /// migration.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        public string SPSelectedProfileId
        {
            get
            {
                if (this["SPSelectedProfileId"] == null)
                {
                    this["SPSelectedProfileId"] = "";
                    if (migrateFromUserSettings)
                        this["SPSelectedProfileId"] = UserManager.Instance.UserSettingsIO.GetSPSelectedProfileId(this.SettingsKey);
                }
                return (string)this["SPSelectedProfileId"];
            }
            set
            {
                this["SPSelectedProfileId"] = value;
            }
        }
        public string GetSPSelectedProfileId()
        {
            return this.SPSelectedProfileId;
        }
        public void SetSPSelectedProfileId(string value)
        {
            this.SPSelectedProfileId = value;
            this.Save();
        }

        /// <summary>
        /// Defaults to false; overwritten by the migrated flag when migration is on.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        public bool IsUnSynSPHPEQPreset
        {
            get
            {
                if (this["IsUnSynSPHPEQPreset"] == null)
                {
                    this["IsUnSynSPHPEQPreset"] = false;
                    if (migrateFromUserSettings)
                        this["IsUnSynSPHPEQPreset"] = UserManager.Instance.UserSettingsIO.GetIsUnSynSPHPEQPreset(this.SettingsKey);
                }
                return (bool)this["IsUnSynSPHPEQPreset"];
            }
            set
            {
                this["IsUnSynSPHPEQPreset"] = value;
            }
        }
        public bool GetIsUnSynSPHPEQPreset()
        {
            return this.IsUnSynSPHPEQPreset;
        }
        public void SetIsUnSynSPHPEQPreset(bool value)
        {
            this.IsUnSynSPHPEQPreset = value;
            this.Save();
        }

        /// <summary>
        /// Headphone-side selected preset id, with an empty-string default and migration.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        public string HPSelectedPresetId
        {
            get
            {
                if (this["HPSelectedPresetId"] == null)
                {
                    this["HPSelectedPresetId"] = "";
                    if (migrateFromUserSettings)
                        this["HPSelectedPresetId"] = UserManager.Instance.UserSettingsIO.GetHPSelectedPresetId(this.SettingsKey);
                }
                return (string)this["HPSelectedPresetId"];
            }
            set
            {
                this["HPSelectedPresetId"] = value;
            }
        }
        public string GetHPSelectedPresetId()
        {
            return this.HPSelectedPresetId;
        }
        public void SetHPSelectedPresetId(string value)
        {
            this.HPSelectedPresetId = value;
            this.Save();
        }

        /// <summary>
        /// Speaker-side selected preset id, with the same pattern as the headphone one.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        public string SPSelectedPresetId
        {
            get
            {
                if (this["SPSelectedPresetId"] == null)
                {
                    this["SPSelectedPresetId"] = "";
                    if (migrateFromUserSettings)
                        this["SPSelectedPresetId"] = UserManager.Instance.UserSettingsIO.GetSPSelectedPresetId(this.SettingsKey);
                }
                return (string)this["SPSelectedPresetId"];
            }
            set
            {
                this["SPSelectedPresetId"] = value;
            }
        }
        public string GetSPSelectedPresetId()
        {
            return this.SPSelectedPresetId;
        }
        public void SetSPSelectedPresetId(string value)
        {
            this.SPSelectedPresetId = value;
            this.Save();
        }

    /// <summary>
    /// Map from config type to the preset id chosen for slot 1, stored in binary form. Slots 0, 2
    /// and 3 below have the same shape, and each migrates from its own legacy method.
    /// </summary>
    [UserScopedSetting()]
    [DefaultSettingValue(null)]
        [System.Configuration.SettingsSerializeAs(System.Configuration.SettingsSerializeAs.Binary)]
    public Dictionary<string, string> EQSlot1SelectedPresetId
    {
        get
        {
            if (this["EQSlot1SelectedPresetId"] == null)
            {
                this["EQSlot1SelectedPresetId"] = new Dictionary<string, string>();
                if (migrateFromUserSettings)
                    this["EQSlot1SelectedPresetId"] = UserManager.Instance.UserSettingsIO.GetEQSlot1SelectedPresetIds(this.SettingsKey);
            }
            return (Dictionary<string, string>)this["EQSlot1SelectedPresetId"];
        }
        set
        {
            this["EQSlot1SelectedPresetId"] = value;
        }
    }
    /// <summary>
    /// Returns the empty string when the config type has no entry or the map is null.
    /// </summary>
    public string GetEQSlot1SelectedPresetId(string configType)
    {
        string presetId = "";
        if (EQSlot1SelectedPresetId != null && EQSlot1SelectedPresetId.ContainsKey(configType))
        {
            presetId = EQSlot1SelectedPresetId[configType];
        }
        return presetId;
    }
    /// <summary>
    /// Upsert for one config type in slot 1, then Save. It only touches this slot's map; the other
    /// slots are unchanged.
    /// </summary>
    public void SetEQSlot1SelectedPresetId(string configType, string value)
    {
        if (EQSlot1SelectedPresetId == null)
        {
            EQSlot1SelectedPresetId = new Dictionary<string, string>();
            EQSlot1SelectedPresetId.Add(configType, value);
        }
        else
        {
            if (!EQSlot1SelectedPresetId.ContainsKey(configType))
            {
                EQSlot1SelectedPresetId.Add(configType, value);
            }
            else
            {
                EQSlot1SelectedPresetId[configType] = value;
            }
        }
        this.Save();
    }

    /// <summary>
    /// Slot 2 map from config type to preset id, with the same lazy creation and migration as slot
    /// 1.
    /// </summary>
    [UserScopedSetting()]
    [DefaultSettingValue(null)]
        [System.Configuration.SettingsSerializeAs(System.Configuration.SettingsSerializeAs.Binary)]
    public Dictionary<string, string> EQSlot2SelectedPresetId
    {
        get
        {
            if (this["EQSlot2SelectedPresetId"] == null)
            {
                this["EQSlot2SelectedPresetId"] = new Dictionary<string, string>();
                if (migrateFromUserSettings)
                    this["EQSlot2SelectedPresetId"] = UserManager.Instance.UserSettingsIO.GetEQSlot2SelectedPresetIds(this.SettingsKey);
            }
            return (Dictionary<string, string>)this["EQSlot2SelectedPresetId"];
        }
        set
        {
            this["EQSlot2SelectedPresetId"] = value;
        }
    }
    /// <summary>
    /// Empty string when slot 2 has no entry for configType.
    /// </summary>
    public string GetEQSlot2SelectedPresetId(string configType)
    {
        string presetId = "";
        if (EQSlot2SelectedPresetId != null && EQSlot2SelectedPresetId.ContainsKey(configType))
        {
            presetId = EQSlot2SelectedPresetId[configType];
        }
        return presetId;
    }
    /// <summary>
    /// Adds or overwrites the slot 2 entry for configType, then saves.
    /// </summary>
    public void SetEQSlot2SelectedPresetId(string configType, string value)
    {
        if (EQSlot2SelectedPresetId == null)
        {
            EQSlot2SelectedPresetId = new Dictionary<string, string>();
            EQSlot2SelectedPresetId.Add(configType, value);
        }
        else
        {
            if (!EQSlot2SelectedPresetId.ContainsKey(configType))
            {
                EQSlot2SelectedPresetId.Add(configType, value);
            }
            else
            {
                EQSlot2SelectedPresetId[configType] = value;
            }
        }
        this.Save();
    }

    /// <summary>
    /// Slot 3 map from config type to preset id.
    /// </summary>
    [UserScopedSetting()]
    [DefaultSettingValue(null)]
        [System.Configuration.SettingsSerializeAs(System.Configuration.SettingsSerializeAs.Binary)]
    public Dictionary<string, string> EQSlot3SelectedPresetId
    {
        get
        {
            if (this["EQSlot3SelectedPresetId"] == null)
            {
                this["EQSlot3SelectedPresetId"] = new Dictionary<string, string>();
                if (migrateFromUserSettings)
                    this["EQSlot3SelectedPresetId"] = UserManager.Instance.UserSettingsIO.GetEQSlot3SelectedPresetIds(this.SettingsKey);
            }
            return (Dictionary<string, string>)this["EQSlot3SelectedPresetId"];
        }
        set
        {
            this["EQSlot3SelectedPresetId"] = value;
        }
    }
    /// <summary>
    /// Empty string when slot 3 has no entry for configType.
    /// </summary>
    public string GetEQSlot3SelectedPresetId(string configType)
    {
        string presetId = "";
        if (EQSlot3SelectedPresetId != null && EQSlot3SelectedPresetId.ContainsKey(configType))
        {
            presetId = EQSlot3SelectedPresetId[configType];
        }
        return presetId;
    }
    /// <summary>
    /// Adds or overwrites the slot 3 entry for configType, then saves.
    /// </summary>
    public void SetEQSlot3SelectedPresetId(string configType, string value)
    {
        if (EQSlot3SelectedPresetId == null)
        {
            EQSlot3SelectedPresetId = new Dictionary<string, string>();
            EQSlot3SelectedPresetId.Add(configType, value);
        }
        else
        {
            if (!EQSlot3SelectedPresetId.ContainsKey(configType))
            {
                EQSlot3SelectedPresetId.Add(configType, value);
            }
            else
            {
                EQSlot3SelectedPresetId[configType] = value;
            }
        }
        this.Save();
    }

    /// <summary>
    /// Slot 0 map from config type to preset id, declared after the other slots but following the
    /// identical pattern.
    /// </summary>
    [UserScopedSetting()]
    [DefaultSettingValue(null)]
        [System.Configuration.SettingsSerializeAs(System.Configuration.SettingsSerializeAs.Binary)]
    public Dictionary<string, string> EQSlot0SelectedPresetId
    {
        get
        {
            if (this["EQSlot0SelectedPresetId"] == null)
            {
                this["EQSlot0SelectedPresetId"] = new Dictionary<string, string>();
                if (migrateFromUserSettings)
                    this["EQSlot0SelectedPresetId"] = UserManager.Instance.UserSettingsIO.GetEQSlot0SelectedPresetIds(this.SettingsKey);
            }
            return (Dictionary<string, string>)this["EQSlot0SelectedPresetId"];
        }
        set
        {
            this["EQSlot0SelectedPresetId"] = value;
        }
    }
    /// <summary>
    /// Empty string when slot 0 has no entry for configType.
    /// </summary>
    public string GetEQSlot0SelectedPresetId(string configType)
    {
        string presetId = "";
        if (EQSlot0SelectedPresetId != null && EQSlot0SelectedPresetId.ContainsKey(configType))
        {
            presetId = EQSlot0SelectedPresetId[configType];
        }
        return presetId;
    }
    /// <summary>
    /// Adds or overwrites the slot 0 entry for configType, then saves.
    /// </summary>
    public void SetEQSlot0SelectedPresetId(string configType, string value)
    {
        if (EQSlot0SelectedPresetId == null)
        {
            EQSlot0SelectedPresetId = new Dictionary<string, string>();
            EQSlot0SelectedPresetId.Add(configType, value);
        }
        else
        {
            if (!EQSlot0SelectedPresetId.ContainsKey(configType))
            {
                EQSlot0SelectedPresetId.Add(configType, value);
            }
            else
            {
                EQSlot0SelectedPresetId[configType] = value;
            }
        }
        this.Save();
    }        

    /// <summary>
    /// Map from firmware version string to a flag, stored in binary form and migrated like the
    /// other maps. A separate entry per version means a flag set for one version does not carry
    /// over to the next.
    /// </summary>
    [UserScopedSetting()]
        [DefaultSettingValue(null)]
        [System.Configuration.SettingsSerializeAs(System.Configuration.SettingsSerializeAs.Binary)]
        public Dictionary<string, bool> IsNotShowNewFirmwareDialog
        {
            get
            {
                if (this["IsNotShowNewFirmwareDialog"] == null)
                {
                    this["IsNotShowNewFirmwareDialog"] = new Dictionary<string, bool>();
                    if (migrateFromUserSettings)
                        this["IsNotShowNewFirmwareDialog"] = UserManager.Instance.UserSettingsIO.GetIsNotShowNewFirmwareDialogs(this.SettingsKey);
                }

                return (Dictionary<string, bool>)this["IsNotShowNewFirmwareDialog"];
            }
            set
            {
                this["IsNotShowNewFirmwareDialog"] = value;
            }
        }
        /// <summary>
        /// Returns false for any firmware version that has no entry.
        /// </summary>
        public bool GetIsNotShowNewFirmwareDialog(string firmwareVersion)
        {
            bool state = false;
            if (IsNotShowNewFirmwareDialog != null && IsNotShowNewFirmwareDialog.ContainsKey(firmwareVersion))
            {
                state = IsNotShowNewFirmwareDialog[firmwareVersion];
            }
            return state;
        }
        /// <summary>
        /// Upsert of the flag for one firmware version, then Save.
        /// </summary>
        public void SetIsNotShowNewFirmwareDialog(string firmwareVersion, bool value)
        {
            if (IsNotShowNewFirmwareDialog == null)
            {
                IsNotShowNewFirmwareDialog = new Dictionary<string, bool>();
                IsNotShowNewFirmwareDialog.Add(firmwareVersion, value);
            }
            else
            {
                if (!IsNotShowNewFirmwareDialog.ContainsKey(firmwareVersion))
                {
                    IsNotShowNewFirmwareDialog.Add(firmwareVersion, value);
                }
                else
                {
                    IsNotShowNewFirmwareDialog[firmwareVersion] = value;
                }
            }

            this.Save();
        }

        /// <summary>
        /// Map from component name to the time it was last checked. It is not migrated: the first
        /// null read simply creates an empty map.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        [System.Configuration.SettingsSerializeAs(System.Configuration.SettingsSerializeAs.Binary)]
        public Dictionary<string, DateTime> ComponentLastCheckDate
        {
            get
            {
                if (this["ComponentLastCheckDate"] == null)
                {
                    this["ComponentLastCheckDate"] = new Dictionary<string, DateTime>();
                }
                return (Dictionary<string, DateTime>)this["ComponentLastCheckDate"];
            }
            set
            {
                this["ComponentLastCheckDate"] = value;
            }
        }

        /// <summary>
        /// DateTime.MinValue marks a component that was never checked, so any real timestamp
        /// compares as later than it.
        /// </summary>
        public DateTime GetComponentLastCheckDate(string component)
        {
            DateTime lastCheckDate = DateTime.MinValue;

            if (ComponentLastCheckDate != null && ComponentLastCheckDate.ContainsKey(component))
            {
                lastCheckDate = ComponentLastCheckDate[component];
            }
            return lastCheckDate;
        }

        /// <summary>
        /// Records the check time for one component, adding or overwriting the entry, then saves.
        /// </summary>
        public void SetComponentLastCheckDate(string component, DateTime value)
        {
            if (ComponentLastCheckDate == null)
            {
                ComponentLastCheckDate = new Dictionary<string, DateTime>();
                ComponentLastCheckDate.Add(component, value);
            }
            else
            {
                if (!ComponentLastCheckDate.ContainsKey(component))
                {
                    ComponentLastCheckDate.Add(component, value);
                }
                else
                {
                    ComponentLastCheckDate[component] = value;
                }
            }

            this.Save();
        }

        /// <summary>
        /// Headphone channel mask: a boxed uint defaulting to 0U and migrated when migration is on.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        public uint SelectedHeadphoneChannelMask
        {
            get
            {
                if (this["SelectedHeadphoneChannelMask"] == null)
                {
                    this["SelectedHeadphoneChannelMask"] = 0U;
                    if (migrateFromUserSettings)
                        this["SelectedHeadphoneChannelMask"] = UserManager.Instance.UserSettingsIO.GetSelectedHeadphoneChannelMask(this.SettingsKey);
                }
                return (uint)this["SelectedHeadphoneChannelMask"];
            }
            set
            {
                this["SelectedHeadphoneChannelMask"] = value;
            }
        }
        public uint GetSelectedHeadphoneChannelMask()
        {
            return this.SelectedHeadphoneChannelMask;
        }
        /// <summary>
        /// Stores the headphone mask and saves.
        /// </summary>
        public void SetSelectedHeadphoneChannelMask(uint value)
        {
            this.SelectedHeadphoneChannelMask = value;
            this.Save();
        }

        /// <summary>
        /// List of endpoint ids, stored in binary form. It is created empty on the first null read
        /// and replaced by the migrated list when migration is on.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        [System.Configuration.SettingsSerializeAs(System.Configuration.SettingsSerializeAs.Binary)]
        public List<string> ProductEndpointSetAsDefault
        {
            get
            {
                if (this["ProductEndpointSetAsDefault"] == null)
                {
                    this["ProductEndpointSetAsDefault"] = new List<string>();
                    if (migrateFromUserSettings)
                        this["ProductEndpointSetAsDefault"] = UserManager.Instance.UserSettingsIO.GetEndpointAsDefaultDevice(this.SettingsKey);
                }
 
                return (List<string>)this["ProductEndpointSetAsDefault"];
            }
            set
            {
                this["ProductEndpointSetAsDefault"] = value;
            }
        }
        /// <summary>
        /// Returns the stored list object itself, so adding to or removing from it changes the
        /// setting in memory without saving.
        /// </summary>
        public List<string> GetEndpointAsDefaultDevice()
        {
            return this.ProductEndpointSetAsDefault;
        }
        /// <summary>
        /// Replaces the whole list with the caller's list rather than merging the two, then saves.
        /// </summary>
        public void SetEndpointAsDefaultDevice(List<string> endpointIds)
        {
            this.ProductEndpointSetAsDefault = endpointIds;
            this.Save();
        }

        /// <summary>
        /// Hot-key on/off flag, defaulting to false. Its migration call takes no SettingsKey,
        /// unlike every other migrated property, so the same legacy value is read for every
        /// instance.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        public bool IsHotKeyEnabled
        {
            get
            {
                if (this["IsHotKeyEnabled"] == null)
                {
                    this["IsHotKeyEnabled"] = false;

                    if(migrateFromUserSettings)
                        this["IsHotKeyEnabled"] = UserManager.Instance.UserSettingsIO.GetHotkeyAccessState();
                }
                return (bool)this["IsHotKeyEnabled"];
            }
            set
            {
                this["IsHotKeyEnabled"] = value;
            }
        }

        /// <summary>
        /// Read accessor for IsHotKeyEnabled; UpdateHotkeyAccessState is its saving counterpart.
        /// </summary>
        public bool GetHotkeyAccessState()
        {
            return IsHotKeyEnabled;
        }

        /// <summary>
        /// Sets the flag and saves immediately.
        /// </summary>
        public void UpdateHotkeyAccessState(bool state)
        {
            this.IsHotKeyEnabled = state;
            this.Save();
        }

        /// <summary>
        /// Map from driver version to a flag. It is not migrated; the first null read creates an
        /// empty map.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        [System.Configuration.SettingsSerializeAs(System.Configuration.SettingsSerializeAs.Binary)]
        public Dictionary<string, bool> IsNotShowNewDriverDialog
        {
            get
            {
                if (this["IsNotShowNewDriverDialog"] == null)
                {
                    this["IsNotShowNewDriverDialog"] = new Dictionary<string, bool>();
                }
                return (Dictionary<string, bool>)this["IsNotShowNewDriverDialog"];
            }
            set
            {
                this["IsNotShowNewDriverDialog"] = value;
            }
        }

        /// <summary>
        /// Returns false for driver versions with no entry.
        /// </summary>
        public bool GetIsNotShowNewDriverDialog(string driverVersion)
        {
            bool state = false;
            if (IsNotShowNewDriverDialog != null && IsNotShowNewDriverDialog.ContainsKey(driverVersion))
            {
                state = IsNotShowNewDriverDialog[driverVersion];
            }
            return state;
        }

        /// <summary>
        /// Adds or overwrites the flag for one driver version, then saves.
        /// </summary>
        public void SetIsNotShowNewDriverDialog(string driverVersion, bool value)
        {
            if (IsNotShowNewDriverDialog == null)
            {
                IsNotShowNewDriverDialog = new Dictionary<string, bool>();
                IsNotShowNewDriverDialog.Add(driverVersion, value);
            }
            else
            {
                if (!IsNotShowNewDriverDialog.ContainsKey(driverVersion))
                {
                    IsNotShowNewDriverDialog.Add(driverVersion, value);
                }
                else
                {
                    IsNotShowNewDriverDialog[driverVersion] = value;
                }
            }

            this.Save();
        }

        /// <summary>
        /// No lazy default and no migration: reads return null until a value is stored through the
        /// setter or SetLastVoiceFocusEnabled.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        public bool? LastVoiceFocusEnabled
        {
            get { return (bool?)this["LastVoiceFocusEnabled"]; }
            set { this["LastVoiceFocusEnabled"] = value; }
        }

        public bool? GetLastVoiceFocusEnabled()
        { return this.LastVoiceFocusEnabled; }

        /// <summary>
        /// Records a definite state and saves.
        /// </summary>
        public void SetLastVoiceFocusEnabled(bool value)
        {
            this.LastVoiceFocusEnabled = value;
            this.Save();
        }

        /// <summary>
        /// Map from a channel mask to its FullRangeSpeakerMask, stored in binary form. It is not
        /// migrated and is created empty on the first null read.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        [System.Configuration.SettingsSerializeAs(System.Configuration.SettingsSerializeAs.Binary)]
        public Dictionary<uint, FullRangeSpeakerMask> ChannelMaskAndFullRangeSpkMask
        {
            get
            {
                if (this["ChannelMaskAndFullRangeSpkMask"] == null)
                {
                    this["ChannelMaskAndFullRangeSpkMask"] = new Dictionary<uint, FullRangeSpeakerMask>();
                }
                return (Dictionary<uint, FullRangeSpeakerMask>)this["ChannelMaskAndFullRangeSpkMask"];
            }
            set
            {
                this["ChannelMaskAndFullRangeSpkMask"] = value;
            }
        }
        /// <summary>
        /// Returns default(FullRangeSpeakerMask) when no entry exists for channelMask.
        /// </summary>
        public FullRangeSpeakerMask GetChannelMaskAndFullRangeSpkMask(uint channelMask)
        {
            FullRangeSpeakerMask mask = default(FullRangeSpeakerMask);
            if (ChannelMaskAndFullRangeSpkMask != null && ChannelMaskAndFullRangeSpkMask.ContainsKey(channelMask))
            {
                mask = ChannelMaskAndFullRangeSpkMask[channelMask];
            }
            return mask;
        }
        /// <summary>
        /// Adds or overwrites the entry for channelMask, then saves.
        /// </summary>
        public void SetChannelMaskAndFullRangeSpkMask(uint channelMask, FullRangeSpeakerMask fullRangeSpeakerMask)
        {
            if (ChannelMaskAndFullRangeSpkMask == null)
            {
                ChannelMaskAndFullRangeSpkMask = new Dictionary<uint, FullRangeSpeakerMask>();
                ChannelMaskAndFullRangeSpkMask.Add(channelMask, fullRangeSpeakerMask);
            }
            else
            {
                if (!ChannelMaskAndFullRangeSpkMask.ContainsKey(channelMask))
                {
                    ChannelMaskAndFullRangeSpkMask.Add(channelMask, fullRangeSpeakerMask);
                }
                else
                {
                    ChannelMaskAndFullRangeSpkMask[channelMask] = fullRangeSpeakerMask;
                }
            }
            this.Save();
        }


        /// <summary>
        /// Two-level map: the outer key is the isDirect flag, the inner key is the channel mask,
        /// and the value is the format as a string from AudioFormatStringConverter. Unlike the
        /// other map properties, this getter does not create an empty map, so it returns null until
        /// the first Set call.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        [System.Configuration.SettingsSerializeAs(System.Configuration.SettingsSerializeAs.Binary)]
        public Dictionary<bool, Dictionary<uint, string>> HpLastSelectedAudioFormat
        {
            get
            {
                if (this["HpLastSelectedAudioFormat"] == null)
                    return null;

                return (Dictionary<bool, Dictionary<uint, string>>)this["HpLastSelectedAudioFormat"];
            }
            set
            {
                this["HpLastSelectedAudioFormat"] = value;
            }
        }

        /// <summary>
        /// When either level lacks an entry, falls back to an AudioFormat built from zeros and
        /// Guid.Empty. Only a stored string is converted back into an AudioFormat.
        /// </summary>
        public AudioFormat GetHpLastSelectedAudioFormat(bool isDirect, uint channelMask)
        {
            AudioFormat audioFormat = new AudioFormat(0, 0, 0, 0U, Guid.Empty);
            if (HpLastSelectedAudioFormat != null && HpLastSelectedAudioFormat.ContainsKey(isDirect) && HpLastSelectedAudioFormat[isDirect].ContainsKey(channelMask))
            {
                string formatStr = HpLastSelectedAudioFormat[isDirect][channelMask];
                audioFormat = AudioFormatStringConverter.StringToAudioFormat(formatStr);
            }
            return audioFormat;
        }

        /// <summary>
        /// Converts the format to its string form first, then creates whichever level is missing.
        /// Example, starting from a null map: Set(true, 3, f) gives {true: {3: f}}; Set(false, 3,
        /// g) adds {false: {3: g}}; Set(true, 3, h) overwrites the inner entry, giving {true: {3:
        /// h}}.
        /// </summary>
        public void SetHpLastSelectedAudioFormat(bool isDirect, uint channelMask, AudioFormat audioFormat)
        {
            string formatStr = AudioFormatStringConverter.AudioFormatToString(audioFormat);

            if (HpLastSelectedAudioFormat == null)
            {
                // Assigning through the property stores the new outer map in the slot, so the Add
                // below goes into the stored map.
                HpLastSelectedAudioFormat = new Dictionary<bool, Dictionary<uint, string>>();

                Dictionary<uint, string> channelMasksToAudioFormats = new Dictionary<uint, string>() { { channelMask, formatStr } };
                HpLastSelectedAudioFormat.Add(isDirect, channelMasksToAudioFormats);
            }
            else
            {
                if (!HpLastSelectedAudioFormat.ContainsKey(isDirect))
                {
                    Dictionary<uint, string> channelMasksToAudioFormats = new Dictionary<uint, string>() { { channelMask, formatStr } };
                    HpLastSelectedAudioFormat.Add(isDirect, channelMasksToAudioFormats);
                }
                else
                {
                    // The outer key exists, so only the inner entry for this mask is added or
                    // replaced; masks stored earlier under the same flag are kept.
                    if (!HpLastSelectedAudioFormat[isDirect].ContainsKey(channelMask))
                    {
                        HpLastSelectedAudioFormat[isDirect].Add(channelMask, formatStr);
                    }
                    else
                    {
                        HpLastSelectedAudioFormat[isDirect][channelMask] = formatStr;
                    }
                }
            }
            this.Save();
        }



        /// <summary>
        /// Same layout and rules as HpLastSelectedAudioFormat, held in a separate slot. It also
        /// returns null until the first Set call.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        [System.Configuration.SettingsSerializeAs(System.Configuration.SettingsSerializeAs.Binary)]
        public Dictionary<bool, Dictionary<uint, string>> SpLastSelectedAudioFormat
        {
            get
            {
                if (this["SpLastSelectedAudioFormat"] == null)
                    return null;

                return (Dictionary<bool, Dictionary<uint, string>>)this["SpLastSelectedAudioFormat"];
            }
            set
            {
                this["SpLastSelectedAudioFormat"] = value;
            }
        }

        /// <summary>
        /// Falls back to the all-zero AudioFormat with Guid.Empty when no entry exists for isDirect
        /// and channelMask.
        /// </summary>
        public AudioFormat GetSpLastSelectedAudioFormat(bool isDirect, uint channelMask)
        {
            AudioFormat audioFormat = new AudioFormat(0, 0, 0, 0U, Guid.Empty);
            if (SpLastSelectedAudioFormat != null && SpLastSelectedAudioFormat.ContainsKey(isDirect) && SpLastSelectedAudioFormat[isDirect].ContainsKey(channelMask))
            {
                string formatStr = SpLastSelectedAudioFormat[isDirect][channelMask];
                audioFormat = AudioFormatStringConverter.StringToAudioFormat(formatStr);
            }
            return audioFormat;
        }

        /// <summary>
        /// Converts the format to a string and upserts it under isDirect and channelMask, creating
        /// any missing level, then saves.
        /// </summary>
        public void SetSpLastSelectedAudioFormat(bool isDirect, uint channelMask, AudioFormat audioFormat)
        {
            string formatStr = AudioFormatStringConverter.AudioFormatToString(audioFormat);

            if (SpLastSelectedAudioFormat == null)
            {
                SpLastSelectedAudioFormat = new Dictionary<bool, Dictionary<uint, string>>();

                Dictionary<uint, string> channelMasksToAudioFormats = new Dictionary<uint, string>() { { channelMask, formatStr } };
                SpLastSelectedAudioFormat.Add(isDirect, channelMasksToAudioFormats);
            }
            else
            {
                if (!SpLastSelectedAudioFormat.ContainsKey(isDirect))
                {
                    Dictionary<uint, string> channelMasksToAudioFormats = new Dictionary<uint, string>() { { channelMask, formatStr } };
                    SpLastSelectedAudioFormat.Add(isDirect, channelMasksToAudioFormats);
                }
                else
                {
                    if (!SpLastSelectedAudioFormat[isDirect].ContainsKey(channelMask))
                    {
                        SpLastSelectedAudioFormat[isDirect].Add(channelMask, formatStr);
                    }
                    else
                    {
                        SpLastSelectedAudioFormat[isDirect][channelMask] = formatStr;
                    }
                }
            }
            this.Save();
        }

        /// <summary>
        /// Direct headphone channel mask: a boxed uint defaulting to 0U, with no migration.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        public uint SelectedDirectHeadphoneChannelMask
        {
            get
            {
                if (this["SelectedDirectHeadphoneChannelMask"] == null)
                {
                    this["SelectedDirectHeadphoneChannelMask"] = 0U;
                }
                return (uint)this["SelectedDirectHeadphoneChannelMask"];
            }
            set
            {
                this["SelectedDirectHeadphoneChannelMask"] = value;
            }
        }
        public uint GetSelectedDirectHeadphoneChannelMask()
        {
            return this.SelectedDirectHeadphoneChannelMask;
        }
        /// <summary>
        /// Stores the direct headphone mask and saves.
        /// </summary>
        public void SetSelectedDirectHeadphoneChannelMask(uint value)
        {
            this.SelectedDirectHeadphoneChannelMask = value;
            this.Save();
        }

        /// <summary>
        /// Defaults to false on the first null read, with no migration.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        public bool ZLastSpDirectOn
        {
            get
            {
                if (this["ZLastSpDirectOn"] == null)
                {
                    this["ZLastSpDirectOn"] = false;
                }
                return (bool)this["ZLastSpDirectOn"];
            }
            set
            {
                this["ZLastSpDirectOn"] = value;
            }
        }
        public bool GetZLastSpDirectOn()
        {
            return this.ZLastSpDirectOn;
        }
        /// <summary>
        /// Stores the flag and saves.
        /// </summary>
        public void SetZLastSpDirectOn(bool state)
        {
            this.ZLastSpDirectOn = state;
            this.Save();
        }

        /// <summary>
        /// Defaults to false on the first null read, with no migration.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue(null)]
        public bool IsSPDIFSourceSelected
        {
            get
            {
                if (this["IsSPDIFSourceSelected"] == null)
                {
                    this["IsSPDIFSourceSelected"] = false;
                }
                return (bool)this["IsSPDIFSourceSelected"];
            }
            set
            {
                this["IsSPDIFSourceSelected"] = value;
            }
        }
        public bool GetIsSPDIFSourceSelected()
        {
            return this.IsSPDIFSourceSelected;
        }
        /// <summary>
        /// Stores the selection and saves.
        /// </summary>
        public void SetIsSPDIFSourceSelected(bool isEnabled)
        {
            this.IsSPDIFSourceSelected = isEnabled;
            this.Save();
        }        
    }
}
