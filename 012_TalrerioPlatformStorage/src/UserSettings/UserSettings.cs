/*
 * Keeps per-user application settings through ApplicationSettingsBase, reached through the shared
 * Default instance. A scalar setting reads its stored value, or the DefaultSettingValue given on
 * its property. A keyed setting holds one dictionary under the property's name. The public Get and
 * Set methods go through private helpers that read that dictionary (or a new empty one when none
 * is stored), change one entry and assign the whole dictionary back through the indexer. Two-level
 * settings repeat this for an inner dictionary picked by product id, and custom presets are kept
 * there as JSON text.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Newtonsoft.Json;

namespace Talrerio.Platform.Storage.UserSettings
{
    /// <summary>
    /// The shared per-user settings store behind SettingsBasedOnUserConfig, the registration info,
    /// SuperXFi and Choreographer settings. Values kept per product (or per endpoint or version) are
    /// binary-serialized dictionaries keyed by that id, like those of ProductSettings; a change to
    /// one of them raises PropertyChanged with the dictionary's name.
    /// </summary>
    public sealed class UserSettings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized marks the instance so that SettingsBase serializes access through its
        /// indexer; it returns the same instance, so the cast back to UserSettings holds.
        /// </summary>
        private static UserSettings defaultInstance = (UserSettings)Synchronized(new UserSettings());

        public static UserSettings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Casts the indexer's result to T. For the bool, int, uint, double and DateTime properties
        /// this is an unbox, so it needs a stored or default value of exactly that type, which the
        /// DefaultSettingValue attribute on each of them supplies.
        /// </summary>
        private T Value<T>(string name)
        {
            return (T)this[name];
        }

        /// <summary>
        /// A dictionary never stored reads as a new empty one; Set stores it.
        /// </summary>
        private Dictionary<string, T> Map<T>(string name)
        {
            // The public dictionary properties return this result too, so adding to one of them
            // before anything was stored only changes a throwaway dictionary. Set and SetIn write
            // back through the indexer instead.
            return (Dictionary<string, T>)this[name] ?? new Dictionary<string, T>();
        }

        private T Get<T>(string name, string key, T defaultValue = default(T))
        {
            T value;
            // A missing key gives defaultValue, which is default(T) when the caller passes none:
            // false for bool, 0 for uint, null for lists. For example, GetLastScoutRadarEnabled on
            // a product that was never set returns false.
            return Map<T>(name).TryGetValue(key, out value) ? value : defaultValue;
        }

        private void Set<T>(string name, string key, T value)
        {
            // Reads the map, changes one entry, then assigns it back. The final assignment is what
            // stores a dictionary that came from Map's empty fallback. A key already present is
            // overwritten rather than added, so each key appears once per setting.
            var map = Map<T>(name);
            map[key] = value;
            this[name] = map;
        }

        private Dictionary<string, T> GetAll<T>(string name, string key)
        {
            // For a missing key Get gives null, the default of a dictionary type, and the ?? turns
            // that into a new empty map, so callers can look up a sub-key without a null check.
            return Get<Dictionary<string, T>>(name, key) ?? new Dictionary<string, T>();
        }

        private T GetIn<T>(string name, string key, string subKey, T defaultValue = default(T))
        {
            T value;
            // Two lookups, first the key and then subKey. GetIn(HotKeys, "p", "f", "") returns ""
            // when either "p" or "f" is absent.
            return GetAll<T>(name, key).TryGetValue(subKey, out value) ? value : defaultValue;
        }

        private void SetIn<T>(string name, string key, string subKey, T value)
        {
            // Works on the inner map and stores it with Set, so the first SetIn for a product
            // creates both levels. With nothing stored, SetIn(HotKeys, "p", "f", "x") leaves
            // HotKeys as {"p": {"f": "x"}}, and a later call for "p" with "g" keeps "f" and adds
            // "g".
            var map = GetAll<T>(name, key);
            map[subKey] = value;
            Set(name, key, map);
        }

        /// <summary>
        /// Reads true until the user config holds another value. Like every scalar here, its
        /// default comes from the attribute, not from a field.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool CallUpgrade { get { return Value<bool>(nameof(CallUpgrade)); } set { this[nameof(CallUpgrade)] = value; } }

        /// <summary>
        /// String settings default to the empty string, so they read "" rather than null until
        /// assigned.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string AccessToken { get { return Value<string>(nameof(AccessToken)); } set { this[nameof(AccessToken)] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string FirstName { get { return Value<string>(nameof(FirstName)); } set { this[nameof(FirstName)] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LastName { get { return Value<string>(nameof(LastName)); } set { this[nameof(LastName)] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string Email { get { return Value<string>(nameof(Email)); } set { this[nameof(Email)] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string BirthMonth { get { return Value<string>(nameof(BirthMonth)); } set { this[nameof(BirthMonth)] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string BirthYear { get { return Value<string>(nameof(BirthYear)); } set { this[nameof(BirthYear)] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool LiketoReceiveNews { get { return Value<bool>(nameof(LiketoReceiveNews)); } set { this[nameof(LiketoReceiveNews)] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string UserCountry { get { return Value<string>(nameof(UserCountry)); } set { this[nameof(UserCountry)] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool UserState { get { return Value<bool>(nameof(UserState)); } set { this[nameof(UserState)] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool LoginWay { get { return Value<bool>(nameof(LoginWay)); } set { this[nameof(LoginWay)] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SXFIStoredRRID { get { return Value<string>(nameof(SXFIStoredRRID)); } set { this[nameof(SXFIStoredRRID)] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SXFIStoredHPID { get { return Value<string>(nameof(SXFIStoredHPID)); } set { this[nameof(SXFIStoredHPID)] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SXFiToken { get { return Value<string>(nameof(SXFiToken)); } set { this[nameof(SXFiToken)] = value; } }

        /// <summary>
        /// The window sizes are doubles parsed from "0", so a stored 0 and a size never stored read
        /// the same.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public double ChoreographerWindowHeight { get { return Value<double>(nameof(ChoreographerWindowHeight)); } set { this[nameof(ChoreographerWindowHeight)] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double ChoreographerWindowWidth { get { return Value<double>(nameof(ChoreographerWindowWidth)); } set { this[nameof(ChoreographerWindowWidth)] = value; } }

        /// <summary>
        /// "&lt;ArrayOfString /&gt;" is the XML form of an empty string list, so this reads as an
        /// empty List&lt;string&gt;, not null, before anything is stored.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("<ArrayOfString />")]
        public List<string> ChoreographerColorList { get { return Value<List<string>>(nameof(ChoreographerColorList)); } set { this[nameof(ChoreographerColorList)] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string Language { get { return Value<string>(nameof(Language)); } set { this[nameof(Language)] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int DistanceUnit { get { return Value<int>(nameof(DistanceUnit)); } set { this[nameof(DistanceUnit)] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string Skin { get { return Value<string>(nameof(Skin)); } set { this[nameof(Skin)] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ScoutRadarBroadcastingPreference { get { return Value<bool>(nameof(ScoutRadarBroadcastingPreference)); } set { this[nameof(ScoutRadarBroadcastingPreference)] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double WindowHeight { get { return Value<double>(nameof(WindowHeight)); } set { this[nameof(WindowHeight)] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double WindowWidth { get { return Value<double>(nameof(WindowWidth)); } set { this[nameof(WindowWidth)] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool IsVoiceEnabled { get { return Value<bool>(nameof(IsVoiceEnabled)); } set { this[nameof(IsVoiceEnabled)] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool IsHotKeyEnabled { get { return Value<bool>(nameof(IsHotKeyEnabled)); } set { this[nameof(IsHotKeyEnabled)] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool IsAE9WorkaroundRequired { get { return Value<bool>(nameof(IsAE9WorkaroundRequired)); } set { this[nameof(IsAE9WorkaroundRequired)] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool HasFinishedGetStartedGuide { get { return Value<bool>(nameof(HasFinishedGetStartedGuide)); } set { this[nameof(HasFinishedGetStartedGuide)] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string TrackingId { get { return Value<string>(nameof(TrackingId)); } set { this[nameof(TrackingId)] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool AutoRun { get { return Value<bool>(nameof(AutoRun)); } set { this[nameof(AutoRun)] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public uint ActiveVoicingEQ { get { return Value<uint>(nameof(ActiveVoicingEQ)); } set { this[nameof(ActiveVoicingEQ)] = value; } }

        /// <summary>
        /// The default parses to DateTime.MinValue, so any real check time compares as later than
        /// it.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0001-01-01")]
        public DateTime AppLastCheckDate { get { return Value<DateTime>(nameof(AppLastCheckDate)); } set { this[nameof(AppLastCheckDate)] = value; } }

        /// <summary>
        /// It has no DefaultSettingValue and does not go through Map, so it can read null until
        /// assigned. The caller indexes its three levels directly, not through the Get and Set
        /// helpers.
        /// </summary>
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)]
        public Dictionary<string, Dictionary<string, Dictionary<string, string>>> VoiceCommands { get { return Value<Dictionary<string, Dictionary<string, Dictionary<string, string>>>>(nameof(VoiceCommands)); } set { this[nameof(VoiceCommands)] = value; } }

        // Values kept per product id (or endpoint id, or app version for IsNotShowNewAppDialog).
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, string> SelectedSpeakerType { get { return Map<string>(nameof(SelectedSpeakerType)); } }
        /// <summary>
        /// Each keyed getter goes through Map, so it never returns null; with nothing stored, each
        /// call returns a different new empty dictionary.
        /// </summary>
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, string> SelectedProfile { get { return Map<string>(nameof(SelectedProfile)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, string> SelectedEQPreset { get { return Map<string>(nameof(SelectedEQPreset)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, bool> LastScoutRadarEnabled { get { return Map<bool>(nameof(LastScoutRadarEnabled)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, bool> LastScoutModeEnabled { get { return Map<bool>(nameof(LastScoutModeEnabled)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, string> LightingPresetId { get { return Map<string>(nameof(LightingPresetId)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, string> LightingSubPresetId { get { return Map<string>(nameof(LightingSubPresetId)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, bool> LightingEnabled { get { return Map<bool>(nameof(LightingEnabled)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, uint> ExternalLEDCount { get { return Map<uint>(nameof(ExternalLEDCount)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, string> AppDetectItemList { get { return Map<string>(nameof(AppDetectItemList)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, bool> LastNoiseReductionEnabled { get { return Map<bool>(nameof(LastNoiseReductionEnabled)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, bool> LastEchoCancellationEnabled { get { return Map<bool>(nameof(LastEchoCancellationEnabled)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, bool> LastSmartVolumeEnabled { get { return Map<bool>(nameof(LastSmartVolumeEnabled)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, bool> LastMicEqEnabled { get { return Map<bool>(nameof(LastMicEqEnabled)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, List<float>> LastEqBandsValue { get { return Map<List<float>>(nameof(LastEqBandsValue)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, string> DefaultProfile { get { return Map<string>(nameof(DefaultProfile)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, uint> SelectedSpeakerChannelMask { get { return Map<uint>(nameof(SelectedSpeakerChannelMask)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, uint> SelectedDirectSpeakerChannelMask { get { return Map<uint>(nameof(SelectedDirectSpeakerChannelMask)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, uint> SelectedHeadphoneChannelMask { get { return Map<uint>(nameof(SelectedHeadphoneChannelMask)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, string> SelectedHpEq { get { return Map<string>(nameof(SelectedHpEq)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, string> SelectedMicEq { get { return Map<string>(nameof(SelectedMicEq)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, List<string>> ColorSwatches { get { return Map<List<string>>(nameof(ColorSwatches)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, bool> EndpointMonitoringEnabled { get { return Map<bool>(nameof(EndpointMonitoringEnabled)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, bool> IsUnSynSPHPProfile { get { return Map<bool>(nameof(IsUnSynSPHPProfile)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, string> HPSelectedProfileId { get { return Map<string>(nameof(HPSelectedProfileId)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, string> SPSelectedProfileId { get { return Map<string>(nameof(SPSelectedProfileId)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, bool> IsUnSynSPHPEQPreset { get { return Map<bool>(nameof(IsUnSynSPHPEQPreset)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, string> HPSelectedPresetId { get { return Map<string>(nameof(HPSelectedPresetId)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, string> SPSelectedPresetId { get { return Map<string>(nameof(SPSelectedPresetId)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, bool> IsPopupTurnOffEQInfo { get { return Map<bool>(nameof(IsPopupTurnOffEQInfo)); } }
        /// <summary>
        /// Read with a new empty list as its fallback (see GetEndpointAsDefaultDevice), unlike
        /// ColorSwatches, whose getter gives null.
        /// </summary>
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, List<string>> EndpointAsDefaultDevice { get { return Map<List<string>>(nameof(EndpointAsDefaultDevice)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, bool> IsNotShowNewAppDialog { get { return Map<bool>(nameof(IsNotShowNewAppDialog)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, bool> EditButtonState { get { return Map<bool>(nameof(EditButtonState)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, bool> FirstPopNoiseCleanin { get { return Map<bool>(nameof(FirstPopNoiseCleanin)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, bool> LastCommsKitEnabled { get { return Map<bool>(nameof(LastCommsKitEnabled)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, bool> LastCommsKitIsAdvanced { get { return Map<bool>(nameof(LastCommsKitIsAdvanced)); } }

        // Values kept per product id and then per feature, section, config type or version.
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, Dictionary<string, string>> HotKeys { get { return Map<Dictionary<string, string>>(nameof(HotKeys)); } }
        /// <summary>
        /// The inner values are JSON text written by SetCustomPresets, keyed first by product and
        /// then by section.
        /// </summary>
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, Dictionary<string, string>> CustomPresets { get { return Map<Dictionary<string, string>>(nameof(CustomPresets)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, Dictionary<string, bool>> LastAEStates { get { return Map<Dictionary<string, bool>>(nameof(LastAEStates)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, Dictionary<string, string>> EQSlot0SelectedPresetId { get { return Map<Dictionary<string, string>>(nameof(EQSlot0SelectedPresetId)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, Dictionary<string, string>> EQSlot1SelectedPresetId { get { return Map<Dictionary<string, string>>(nameof(EQSlot1SelectedPresetId)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, Dictionary<string, string>> EQSlot2SelectedPresetId { get { return Map<Dictionary<string, string>>(nameof(EQSlot2SelectedPresetId)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, Dictionary<string, string>> EQSlot3SelectedPresetId { get { return Map<Dictionary<string, string>>(nameof(EQSlot3SelectedPresetId)); } }
        /// <summary>
        /// Keyed first by product, then by firmware version.
        /// </summary>
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, Dictionary<string, bool>> IsNotShowNewFirmwareDialog { get { return Map<Dictionary<string, bool>>(nameof(IsNotShowNewFirmwareDialog)); } }
        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)] public Dictionary<string, Dictionary<string, bool>> EnabledButton_AvailableFeatureToAdd { get { return Map<Dictionary<string, bool>>(nameof(EnabledButton_AvailableFeatureToAdd)); } }

        /// <summary>
        /// Presets are kept as JSON text, so any preset settings type can be stored. Null when none
        /// were stored for the product and section.
        /// </summary>
        public Preset.PresetsConfig<T> GetCustomPresets<T>(string productId, string sectionId) where T : class
        {
            // A section never stored gives null from GetIn, since default(string) is null, and
            // that null is returned without calling JsonConvert.
            var json = GetIn<string>(nameof(CustomPresets), productId, sectionId);
            // The text is deserialized as PresetsConfig<T> for whichever T the caller asks for.
            // JSON members with no match in T are skipped, and members of T missing from the JSON
            // keep their defaults.
            return json == null ? null : JsonConvert.DeserializeObject<Preset.PresetsConfig<T>>(json);
        }
        /// <summary>
        /// Stores the whole config as one string and replaces what the section held. A null config
        /// serializes to the text "null", which GetCustomPresets reads back as null.
        /// </summary>
        public void SetCustomPresets<T>(string productId, string sectionId, Preset.PresetsConfig<T> value) where T : class { SetIn(nameof(CustomPresets), productId, sectionId, JsonConvert.SerializeObject(value)); }

        /// <summary>
        /// Gives the product's map, or a new empty one; when none is stored, adding to that result
        /// stores nothing. SetHotKeys replaces the product's whole map at once.
        /// </summary>
        public Dictionary<string, string> GetHotKeys(string productId) { return GetAll<string>(nameof(HotKeys), productId); }
        public void SetHotKeys(string productId, Dictionary<string, string> value) { Set(nameof(HotKeys), productId, value); }
        /// <summary>
        /// Returns "" for a product or feature without a hot key.
        /// </summary>
        public string GetHotKey(string productId, string featureId) { return GetIn(nameof(HotKeys), productId, featureId, ""); }
        public void SetHotKey(string productId, string featureId, string value) { SetIn(nameof(HotKeys), productId, featureId, value); }

        /// <summary>
        /// String getters pass "" as the default, so an unknown product reads "" rather than null.
        /// </summary>
        public string GetSelectedSpeakerType(string productId) { return Get(nameof(SelectedSpeakerType), productId, ""); }
        /// <summary>
        /// Setters add or overwrite only this product's entry and leave the other products' entries
        /// as they are.
        /// </summary>
        public void SetSelectedSpeakerType(string productId, string value) { Set(nameof(SelectedSpeakerType), productId, value); }
        public string GetSelectedProfile(string productId) { return Get(nameof(SelectedProfile), productId, ""); }
        public void SetSelectedProfile(string productId, string value) { Set(nameof(SelectedProfile), productId, value); }
        public string GetSelectedEQPreset(string productId) { return Get(nameof(SelectedEQPreset), productId, ""); }
        public void SetSelectedEQPreset(string productId, string value) { Set(nameof(SelectedEQPreset), productId, value); }
        /// <summary>
        /// Bool getters pass no default, so an unknown product reads false, the same as a stored
        /// false.
        /// </summary>
        public bool GetLastScoutRadarEnabled(string productId) { return Get<bool>(nameof(LastScoutRadarEnabled), productId); }
        public void SetLastScoutRadarEnabled(string productId, bool value) { Set(nameof(LastScoutRadarEnabled), productId, value); }
        public bool GetLastScoutModeEnabled(string productId) { return Get<bool>(nameof(LastScoutModeEnabled), productId); }
        public void SetLastScoutModeEnabled(string productId, bool value) { Set(nameof(LastScoutModeEnabled), productId, value); }
        public string GetLightingPresetId(string productId) { return Get(nameof(LightingPresetId), productId, ""); }
        public void SetLightingPresetId(string productId, string value) { Set(nameof(LightingPresetId), productId, value); }
        public string GetLightingSubPresetId(string productId) { return Get(nameof(LightingSubPresetId), productId, ""); }
        public void SetLightingSubPresetId(string productId, string value) { Set(nameof(LightingSubPresetId), productId, value); }
        public bool GetLightingEnabled(string productId) { return Get<bool>(nameof(LightingEnabled), productId); }
        public void SetLightingEnabled(string productId, bool value) { Set(nameof(LightingEnabled), productId, value); }
        /// <summary>
        /// An unknown product reads 0.
        /// </summary>
        public uint GetExternalLEDCount(string productId) { return Get<uint>(nameof(ExternalLEDCount), productId); }
        public void SetExternalLEDCount(string productId, uint value) { Set(nameof(ExternalLEDCount), productId, value); }
        public string GetAppDetectItemList(string productId) { return Get(nameof(AppDetectItemList), productId, ""); }
        public void SetAppDetectItemList(string productId, string value) { Set(nameof(AppDetectItemList), productId, value); }
        public bool GetLastNoiseReductionEnabled(string productId) { return Get<bool>(nameof(LastNoiseReductionEnabled), productId); }
        public void SetLastNoiseReductionEnabled(string productId, bool value) { Set(nameof(LastNoiseReductionEnabled), productId, value); }
        public bool GetLastEchoCancellationEnabled(string productId) { return Get<bool>(nameof(LastEchoCancellationEnabled), productId); }
        public void SetLastEchoCancellationEnabled(string productId, bool value) { Set(nameof(LastEchoCancellationEnabled), productId, value); }
        public bool GetLastSmartVolumeEnabled(string productId) { return Get<bool>(nameof(LastSmartVolumeEnabled), productId); }
        public void SetLastSmartVolumeEnabled(string productId, bool value) { Set(nameof(LastSmartVolumeEnabled), productId, value); }
        public bool GetLastMicEqEnabled(string productId) { return Get<bool>(nameof(LastMicEqEnabled), productId); }
        public void SetLastMicEqEnabled(string productId, bool value) { Set(nameof(LastMicEqEnabled), productId, value); }
        /// <summary>
        /// No default is passed, so an unknown product gives null, not an empty list.
        /// </summary>
        public List<float> GetLastEqBandsValue(string productId) { return Get<List<float>>(nameof(LastEqBandsValue), productId); }
        public void SetLastEqBandsValue(string productId, List<float> value) { Set(nameof(LastEqBandsValue), productId, value); }
        public string GetDefaultProfile(string productId) { return Get(nameof(DefaultProfile), productId, ""); }
        public void SetDefaultProfile(string productId, string value) { Set(nameof(DefaultProfile), productId, value); }
        /// <summary>
        /// The channel-mask getters return 0 for a product never set.
        /// </summary>
        public uint GetSelectedSpeakerChannelMask(string productId) { return Get<uint>(nameof(SelectedSpeakerChannelMask), productId); }
        public void SetSelectedSpeakerChannelMask(string productId, uint value) { Set(nameof(SelectedSpeakerChannelMask), productId, value); }
        public uint GetSelectedDirectSpeakerChannelMask(string productId) { return Get<uint>(nameof(SelectedDirectSpeakerChannelMask), productId); }
        public void SetSelectedDirectSpeakerChannelMask(string productId, uint value) { Set(nameof(SelectedDirectSpeakerChannelMask), productId, value); }
        public uint GetSelectedHeadphoneChannelMask(string productId) { return Get<uint>(nameof(SelectedHeadphoneChannelMask), productId); }
        public void SetSelectedHeadphoneChannelMask(string productId, uint value) { Set(nameof(SelectedHeadphoneChannelMask), productId, value); }
        public string GetSelectedHpEq(string productId) { return Get(nameof(SelectedHpEq), productId, ""); }
        public void SetSelectedHpEq(string productId, string value) { Set(nameof(SelectedHpEq), productId, value); }
        public string GetSelectedMicEq(string productId) { return Get(nameof(SelectedMicEq), productId, ""); }
        public void SetSelectedMicEq(string productId, string value) { Set(nameof(SelectedMicEq), productId, value); }
        /// <summary>
        /// Like GetLastEqBandsValue, this gives null for an unknown product.
        /// </summary>
        public List<string> GetColorSwatches(string productId) { return Get<List<string>>(nameof(ColorSwatches), productId); }
        public void SetColorSwatches(string productId, List<string> value) { Set(nameof(ColorSwatches), productId, value); }
        /// <summary>
        /// Keyed by endpoint id rather than product id.
        /// </summary>
        public bool GetEndpointMonitoringEnabled(string endpointId) { return Get<bool>(nameof(EndpointMonitoringEnabled), endpointId); }
        public void SetEndpointMonitoringEnabled(string endpointId, bool value) { Set(nameof(EndpointMonitoringEnabled), endpointId, value); }
        public bool GetIsUnSynSPHPProfile(string productId) { return Get<bool>(nameof(IsUnSynSPHPProfile), productId); }
        public void SetIsUnSynSPHPProfile(string productId, bool value) { Set(nameof(IsUnSynSPHPProfile), productId, value); }
        /// <summary>
        /// The HP and SP ids are kept in separate maps, so setting one leaves the other unchanged.
        /// </summary>
        public string GetHPSelectedProfileId(string productId) { return Get(nameof(HPSelectedProfileId), productId, ""); }
        public void SetHPSelectedProfileId(string productId, string value) { Set(nameof(HPSelectedProfileId), productId, value); }
        public string GetSPSelectedProfileId(string productId) { return Get(nameof(SPSelectedProfileId), productId, ""); }
        public void SetSPSelectedProfileId(string productId, string value) { Set(nameof(SPSelectedProfileId), productId, value); }
        public bool GetIsUnSynSPHPEQPreset(string productId) { return Get<bool>(nameof(IsUnSynSPHPEQPreset), productId); }
        public void SetIsUnSynSPHPEQPreset(string productId, bool value) { Set(nameof(IsUnSynSPHPEQPreset), productId, value); }
        public string GetHPSelectedPresetId(string productId) { return Get(nameof(HPSelectedPresetId), productId, ""); }
        public void SetHPSelectedPresetId(string productId, string value) { Set(nameof(HPSelectedPresetId), productId, value); }
        public string GetSPSelectedPresetId(string productId) { return Get(nameof(SPSelectedPresetId), productId, ""); }
        public void SetSPSelectedPresetId(string productId, string value) { Set(nameof(SPSelectedPresetId), productId, value); }
        /// <summary>
        /// Keyed by endpoint id; false until set.
        /// </summary>
        public bool GetIsPopupTurnOffEQInfo(string endpointId) { return Get<bool>(nameof(IsPopupTurnOffEQInfo), endpointId); }
        public void SetIsPopupTurnOffEQInfo(string endpointId, bool value) { Set(nameof(IsPopupTurnOffEQInfo), endpointId, value); }
        /// <summary>
        /// A new empty list is built on every call, even when the product has an entry, because the
        /// argument is evaluated before Get runs; when an entry exists, the stored list is returned
        /// instead.
        /// </summary>
        public List<string> GetEndpointAsDefaultDevice(string productId) { return Get(nameof(EndpointAsDefaultDevice), productId, new List<string>()); }
        public void SetEndpointAsDefaultDevice(string productId, List<string> value) { Set(nameof(EndpointAsDefaultDevice), productId, value); }
        /// <summary>
        /// Keyed by the app version string; a version never set reads false.
        /// </summary>
        public bool GetIsNotShowNewAppDialog(string appVersion) { return Get<bool>(nameof(IsNotShowNewAppDialog), appVersion); }
        public void SetIsNotShowNewAppDialog(string appVersion, bool value) { Set(nameof(IsNotShowNewAppDialog), appVersion, value); }
        public bool GetEditButtonState(string productId) { return Get<bool>(nameof(EditButtonState), productId); }
        /// <summary>
        /// True until SetFirstPopNoiseCleanin records that the first pop has been shown.
        /// </summary>
        public bool GetFirstPopNoiseCleanin(string productId) { return Get(nameof(FirstPopNoiseCleanin), productId, true); }
        /// <summary>
        /// Takes no value and always stores false, so after one call GetFirstPopNoiseCleanin
        /// returns false for that product; no method here sets it back to true.
        /// </summary>
        public void SetFirstPopNoiseCleanin(string productId) { Set(nameof(FirstPopNoiseCleanin), productId, false); }
        public bool GetLastCommsKitEnabled(string productId) { return Get<bool>(nameof(LastCommsKitEnabled), productId); }
        public void SetLastCommsKitEnabled(string productId, bool value) { Set(nameof(LastCommsKitEnabled), productId, value); }
        public bool GetLastCommsKitIsAdvanced(string productId) { return Get<bool>(nameof(LastCommsKitIsAdvanced), productId); }
        public void SetLastCommsKitIsAdvanced(string productId, bool value) { Set(nameof(LastCommsKitIsAdvanced), productId, value); }

        /// <summary>
        /// Gives the product's feature-to-state map, or a new empty one.
        /// </summary>
        public Dictionary<string, bool> GetLastAEStates(string productId) { return GetAll<bool>(nameof(LastAEStates), productId); }
        /// <summary>
        /// Reads false both for a stored false and for a feature never stored; IsLastAEStateExist
        /// tells the two apart.
        /// </summary>
        public bool GetLastAEEnabled(string productId, string featureId) { return GetIn<bool>(nameof(LastAEStates), productId, featureId); }
        public void SetLastAEEnabled(string productId, string featureId, bool value) { SetIn(nameof(LastAEStates), productId, featureId, value); }
        /// <summary>
        /// True only when featureId has an entry for the product, whatever its value.
        /// </summary>
        public bool IsLastAEStateExist(string productId, string featureId) { return GetLastAEStates(productId).ContainsKey(featureId); }

        /// <summary>
        /// The four slot settings work alike: per product, then per config-type string.
        /// GetEQSlot0SelectedPresetId("p", "hp") returns "" until SetEQSlot0SelectedPresetId("p",
        /// "hp", value) has stored a value. Each slot keeps its own map, so a value set for slot 0
        /// does not appear in slot 1.
        /// </summary>
        public Dictionary<string, string> GetEQSlot0SelectedPresetIds(string productId) { return GetAll<string>(nameof(EQSlot0SelectedPresetId), productId); }
        public string GetEQSlot0SelectedPresetId(string productId, string configType) { return GetIn(nameof(EQSlot0SelectedPresetId), productId, configType, ""); }
        public void SetEQSlot0SelectedPresetId(string productId, string configType, string value) { SetIn(nameof(EQSlot0SelectedPresetId), productId, configType, value); }
        public Dictionary<string, string> GetEQSlot1SelectedPresetIds(string productId) { return GetAll<string>(nameof(EQSlot1SelectedPresetId), productId); }
        public string GetEQSlot1SelectedPresetId(string productId, string configType) { return GetIn(nameof(EQSlot1SelectedPresetId), productId, configType, ""); }
        public void SetEQSlot1SelectedPresetId(string productId, string configType, string value) { SetIn(nameof(EQSlot1SelectedPresetId), productId, configType, value); }
        public Dictionary<string, string> GetEQSlot2SelectedPresetIds(string productId) { return GetAll<string>(nameof(EQSlot2SelectedPresetId), productId); }
        public string GetEQSlot2SelectedPresetId(string productId, string configType) { return GetIn(nameof(EQSlot2SelectedPresetId), productId, configType, ""); }
        public void SetEQSlot2SelectedPresetId(string productId, string configType, string value) { SetIn(nameof(EQSlot2SelectedPresetId), productId, configType, value); }
        public Dictionary<string, string> GetEQSlot3SelectedPresetIds(string productId) { return GetAll<string>(nameof(EQSlot3SelectedPresetId), productId); }
        public string GetEQSlot3SelectedPresetId(string productId, string configType) { return GetIn(nameof(EQSlot3SelectedPresetId), productId, configType, ""); }
        public void SetEQSlot3SelectedPresetId(string productId, string configType, string value) { SetIn(nameof(EQSlot3SelectedPresetId), productId, configType, value); }

        /// <summary>
        /// Per product, then per firmware version; a version never set reads false.
        /// </summary>
        public Dictionary<string, bool> GetIsNotShowNewFirmwareDialogs(string productId) { return GetAll<bool>(nameof(IsNotShowNewFirmwareDialog), productId); }
        public bool GetIsNotShowNewFirmwareDialog(string productId, string firmwareVersion) { return GetIn<bool>(nameof(IsNotShowNewFirmwareDialog), productId, firmwareVersion); }
        public void SetIsNotShowNewFirmwareDialog(string productId, string firmwareVersion, bool value) { SetIn(nameof(IsNotShowNewFirmwareDialog), productId, firmwareVersion, value); }

        /// <summary>
        /// Per product, then per feature id; false until set.
        /// </summary>
        public bool GetEnabledButton_AvailableFeatureToAdd(string productId, string featureId) { return GetIn<bool>(nameof(EnabledButton_AvailableFeatureToAdd), productId, featureId); }
        public void SetEnabledButton_AvailableFeatureToAdd(string productId, string featureId, bool value) { SetIn(nameof(EnabledButton_AvailableFeatureToAdd), productId, featureId, value); }
    }
}
