/*
 * Wraps the application's per-user settings object so the rest of the program reads and writes
 * preferences through the IUserSettingsIO interface instead of touching
 * UserSettings.UserSettings.Default directly. The constructor loads the user configuration, runs a
 * one-time Upgrade when the CallUpgrade flag asks for it, and rebuilds the settings from scratch
 * if the config file cannot be parsed. Nearly every getter reads one value from the shared Default
 * instance, and nearly every setter writes it and then calls Save, so a change reaches disk as
 * soon as it is made. Voice commands are kept as a three-level dictionary that this class reads
 * and fills in itself. App-detect lists and colour swatches are stored as strings and converted
 * with Json.NET and the WPF ColorConverter on the way in and out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows.Media;

using Talrerio.Platform.Storage.Preset;
using Talrerio.Platform.Storage.UserSettings;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Talrerio.Platform.Storage
{
    /// <summary>
    /// Holds no settings of its own: every value lives on the static UserSettings.Default instance,
    /// so all instances of this class share and change the same state.
    /// </summary>
    public class SettingsBasedOnUserConfig : IUserSettingsIO
    {
        public string UserId { get; set; }

        /// <summary>
        /// Raised for every property change on UserSettings.Default once the constructor has
        /// subscribed, including changes made through another instance of this class.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Must finish before any other member is used, because it is what loads and, if needed,
        /// repairs or upgrades the settings file.
        /// </summary>
        public SettingsBasedOnUserConfig()
        {
            try
            {
                // Opening the per-user roaming-and-local configuration forces the user.config file
                // to be parsed now, so a corrupt file throws ConfigurationErrorsException here and
                // is handled below instead of surfacing on a later property access.
                System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
                // CallUpgrade is a stored flag; while it is true, Upgrade copies values kept by an
                // earlier application version into the current settings.
                if (Talrerio.Platform.Storage.UserSettings.UserSettings.Default.CallUpgrade)
                {
                    Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Upgrade();
                    // Cleared on the in-memory Default instance so later checks in this process
                    // skip Upgrade; it reaches disk with the next Save made by any setter.
                    Talrerio.Platform.Storage.UserSettings.UserSettings.Default.CallUpgrade = false;
                }
            }
            catch (ConfigurationErrorsException e)
            {
                // The exception reports the path of the config file that failed to load; deleting
                // it lets the settings start again from their defaults, after which Upgrade brings
                // back any values from an earlier version.
                string filename = e.Filename;
                File.Delete(filename);
                UserSettings.UserSettings.Default.Upgrade();
                double data = UserSettings.UserSettings.Default.WindowWidth;
            }
            finally
            {
                // Subscribed in finally so that both the normal path and the recovery path forward
                // settings changes; a second instance subscribes again, and each instance then
                // raises its own event.
                Talrerio.Platform.Storage.UserSettings.UserSettings.Default.PropertyChanged += OnPropertyChanged;
            }
        }

        /// <summary>
        /// Passes the original sender on, so listeners receive UserSettings.Default as the sender,
        /// not this wrapper.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Reads preset data stored for one product and section; T is the preset item type, and it
        /// must be a reference type.
        /// </summary>
        public PresetsConfig<T> GetCustomPresets<T>(string productId, string sectionId) where T: class
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetCustomPresets<T>(productId, sectionId);
        }

        /// <summary>
        /// Stores the presets for the product and section, then saves at once. Every Update and Set
        /// method below follows this same write-then-Save order, so each change is written to disk
        /// before the call returns.
        /// </summary>
        public void UpdateCustomPresets<T>(string productId, string sectionId, PresetsConfig<T> value) where T : class
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetCustomPresets<T>(productId, sectionId, value);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public string GetSelectedLanguage()
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Language;
        }

        public void UpdateSelectedLanguage(string language)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Language = language;
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public int GetDistanceUnit()
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.DistanceUnit;
        }

        public void UpdateDistanceUnit(int distanceUnit)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.DistanceUnit = distanceUnit;
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public string GetSkin()
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Skin;
        }

        public void UpdateSkin(string skin)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Skin = skin;
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public bool GetScoutRadarBroadcastingPreference()
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.ScoutRadarBroadcastingPreference;
        }

        public void UpdateScoutRadarBroadcastingPreference(bool shouldBroadcast)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.ScoutRadarBroadcastingPreference = shouldBroadcast;
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        /// <summary>
        /// Writes all pending values; callers use it after changes that are not saved on their own,
        /// such as SetTrackingId.
        /// </summary>
        public void Save()
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        /// <summary>
        /// Reset returns every setting on Default to its default value.
        /// </summary>
        public void Reset()
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Reset();
            // CallUpgrade is set false again after the reset, so a later constructor in this
            // process does not run Upgrade over the freshly reset values.
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.CallUpgrade = false;
        }

        public double GetWindowHeight()
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.WindowHeight;
        }

        public void UpdateWindowHeight(double height)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.WindowHeight = height;
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public double GetWindowWidth()
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.WindowWidth;
        }

        public void UpdateWindowWidth(double width)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.WindowWidth = width;
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public bool GetVoiceAccessState()
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.IsVoiceEnabled;
        }
        public void UpdateVoiceAccessState(bool state)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.IsVoiceEnabled = state;
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }
        public bool GetHotkeyAccessState()
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.IsHotKeyEnabled;
        }
        public void UpdateHotkeyAccessState(bool state)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.IsHotKeyEnabled = state;
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        /// <summary>
        /// Hotkeys are kept per product as a map keyed by feature id; GetHotkey and UpdateHotkey
        /// reach a single entry of the same map.
        /// </summary>
        public Dictionary<string, string> GetHotkeys(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetHotKeys(productId);
        }
        public void UpdateHotkeys(string productId, Dictionary<string, string> value)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetHotKeys(productId, value);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public void UpdateHotkey(string productId, string featureId, string value)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetHotKey(productId, featureId, value);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public string GetHotkey(string productId, string featureId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetHotKey(productId, featureId);
        }

        /// <summary>
        /// Stores one feature's command map in the nested structure productId → featureId →
        /// (commandId → command text), creating any missing level. Example: with nothing stored,
        /// product "p1" and feature "f1" produce {"p1": {"f1": value}}; a later call for "p1"/"f2"
        /// adds "f2" beside "f1"; a second call for "p1"/"f1" replaces the old map.
        /// </summary>
        public void UpdateVoiceCommands(string productId, string featureId, Dictionary<string, string> value)
        {
            var voiceCommands = Talrerio.Platform.Storage.UserSettings.UserSettings.Default.VoiceCommands;
            // No voice commands have been stored yet, so both outer levels are built new around
            // the single entry.
            if (voiceCommands == null)
            {
                voiceCommands = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
                var productCommands = new Dictionary<string, Dictionary<string, string>>();
                productCommands.Add(featureId, value);
                voiceCommands.Add(productId, productCommands);
            }
            else
            {
                // The product is new: it gets its own feature map holding only this feature.
                if (!voiceCommands.ContainsKey(productId))
                {
                    var productCommands = new Dictionary<string, Dictionary<string, string>>();
                    productCommands.Add(featureId, value);
                    voiceCommands.Add(productId, productCommands);
                }
                else if (!voiceCommands[productId].ContainsKey(featureId))
                {
                    // The product exists but this feature does not, so it is added beside the
                    // product's other features.
                    voiceCommands[productId].Add(featureId, value);
                }
                else
                {
                    // The feature already exists; its whole command map is replaced, not merged,
                    // so commands missing from value are dropped.
                    voiceCommands[productId][featureId] = value;
                }
            }

            // Written back through the property so that the newly built dictionary in the null
            // case, and the edited one otherwise, end up on Default before Save.
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.VoiceCommands = voiceCommands;
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        /// <summary>
        /// Returns null when the whole structure, the product or the feature is missing, so callers
        /// must test for null before reading commands.
        /// </summary>
        public Dictionary<string, string> GetVoiceCommands(string productId, string featureId)
        {
            Dictionary<string, string> commands = null;
            var voiceCommands = Talrerio.Platform.Storage.UserSettings.UserSettings.Default.VoiceCommands;
            // Each level is checked before indexing because Dictionary indexing throws
            // KeyNotFoundException on a missing key.
            if (voiceCommands != null && voiceCommands.ContainsKey(productId) && voiceCommands[productId].ContainsKey(featureId))
            {
                commands = voiceCommands[productId][featureId];
            }
            return commands;
        }

        public string GetSelectedSpeakerType(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetSelectedSpeakerType(productId);
        }

        public void UpdateSelectedSpeakerType(string productId, string type)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetSelectedSpeakerType(productId, type);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        /// <summary>
        /// Changes one command of a feature while keeping its other commands. Example: stored
        /// {"c1": "a"}, then commandId "c2" with value "b" gives {"c1": "a", "c2": "b"}, and
        /// commandId "c1" with value "z" gives {"c1": "z", "c2": "b"}.
        /// </summary>
        public void UpdateVoiceCommand(string productId, string featureId, string commandId, string value)
        {
            // Reads the feature's current map, or null when the product or feature has none yet.
            var voiceCommands = GetVoiceCommands(productId, featureId);
            if (voiceCommands == null)
            {
                voiceCommands = new Dictionary<string, string>()
                {
                    { commandId, value }
                };
            }
            else
            {
                // Checked so an existing command is overwritten and a new one is added; calling
                // Add with a key that is already present would throw.
                if (voiceCommands.ContainsKey(commandId))
                {
                    voiceCommands[commandId] = value;
                }
                else
                {
                    voiceCommands.Add(commandId, value);
                }
            }

            // Hands the edited map to UpdateVoiceCommands, which stores it under the product and
            // feature and saves.
            UpdateVoiceCommands(productId, featureId, voiceCommands);
        }

        /// <summary>
        /// Gives null when the product, the feature or the command is missing, the same as for a
        /// stored null value.
        /// </summary>
        public string GetVoiceCommand(string productId, string featureId, string commandId)
        {
            var voiceCommands = GetVoiceCommands(productId, featureId);
            if (voiceCommands != null && voiceCommands.ContainsKey(commandId))
            {
                return voiceCommands[commandId];
            }
            return null;
        }

        public string GetSelectedProfile(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetSelectedProfile(productId);
        }

        public void SetSelectedProfile(string productId, string profileId)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetSelectedProfile(productId, profileId);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public string GetSelectedEQPreset(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetSelectedEQPreset(productId);
        }

        public void SetSelectedEQPreset(string productId, string profileId)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetSelectedEQPreset(productId, profileId);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public bool GetLastScoutRadarEnabled(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetLastScoutRadarEnabled(productId);
        }

        public void SetLastScoutRadarEnabled(string productId, bool bScoutRadarEnabled)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetLastScoutRadarEnabled(productId, bScoutRadarEnabled);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public bool GetLastScoutModeEnabled(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetLastScoutModeEnabled(productId);
        }

        public void SetLastScoutModeEnabled(string productId, bool bScoutModeEnabled)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetLastScoutModeEnabled(productId, bScoutModeEnabled);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public string GetLightingPresetId(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetLightingPresetId(productId);
        }

        public void SetLightingPresetId(string productId, string presetId)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetLightingPresetId(productId, presetId);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public string GetLightingSubPresetId(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetLightingSubPresetId(productId);
        }

        public void SetLightingSubPresetId(string productId, string presetId)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetLightingSubPresetId(productId, presetId);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public bool GetLightingEnabled(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetLightingEnabled(productId);
        }
        public void SetLightingEnabled(string productId, bool enabled)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetLightingEnabled(productId, enabled);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public uint GetExternalLEDCount(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetExternalLEDCount(productId);
        }

        public void SetExternalLEDCount(string productId, uint count)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetExternalLEDCount(productId, count);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        /// <summary>
        /// Applies only when reading the app-detect list: the contract resolver reaches non-public
        /// properties and fields, private parameterless constructors may be used to create objects,
        /// and reference loops are skipped instead of raising an error.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings()
        {
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            ContractResolver = new SettingsReaderContractResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        /// <summary>
        /// The caller supplies the target Type and must cast the returned object to it, because the
        /// list is stored only as a JSON string.
        /// </summary>
        public object GetAppDetectItemList(string productId, Type type)
        {
            var appDetectItemListJsonStr = Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetAppDetectItemList(productId);
            // Deserializes with the shared settings above, so members with private setters or
            // private fields are filled from the JSON as well.
            return JsonConvert.DeserializeObject(appDetectItemListJsonStr, type, JsonSerializerSettings);
        }

        /// <summary>
        /// The list is serialized with Json.NET's default settings, not with the custom ones used
        /// for reading, so only members those defaults write are stored.
        /// </summary>
        public void SetAppDetectItemList(string productId, object appDetectItemList)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetAppDetectItemList(productId, JsonConvert.SerializeObject(appDetectItemList));
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public bool GetLastNoiseReductionEnabled(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetLastNoiseReductionEnabled(productId);
        }

        public void SetLastNoiseReductionEnabled(string productId, bool bNoiseReductionEnabled)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetLastNoiseReductionEnabled(productId, bNoiseReductionEnabled);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public bool GetLastEchoCancellationEnabled(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetLastEchoCancellationEnabled(productId);
        }

        public void SetLastEchoCancellationEnabled(string productId, bool bEchoCancellationEnabled)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetLastEchoCancellationEnabled(productId, bEchoCancellationEnabled);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public bool GetLastSmartVolumeEnabled(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetLastSmartVolumeEnabled(productId);
        }

        public void SetLastSmartVolumeEnabled(string productId, bool bSmartVolumeEnabled)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetLastSmartVolumeEnabled(productId, bSmartVolumeEnabled);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public bool GetLastMicEqEnabled(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetLastMicEqEnabled(productId);
        }

        public void SetLastMicEqEnabled(string productId, bool bMicEqEnabled)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetLastMicEqEnabled(productId, bMicEqEnabled);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public bool GetAutoRun()
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.AutoRun;
        }

        public void SetAutoRun(bool autoRun)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.AutoRun = autoRun;
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        /// <summary>
        /// This value is held once for the whole application, not per product.
        /// </summary>
        public void SetSelectedVoicingEQPreset(uint presetId)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.ActiveVoicingEQ = presetId;
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public uint GetSelectedVoicingEQPreset()
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.ActiveVoicingEQ;
        }

        /// <summary>
        /// Stores the list of band values per product as given; the count of bands is not checked
        /// here.
        /// </summary>
        public void SetLastEqBandsValue(string productId, List<float> value)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetLastEqBandsValue(productId, value);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public List<float> GetLastEqBandsValue(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetLastEqBandsValue(productId);
        }

        public void SetDefaultProfile(string productId, string value)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetDefaultProfile(productId, value);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public string GetDefaultProfile(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetDefaultProfile(productId);
        }

        public void SetSelectedSpeakerChannelMask(string productId, uint channelMask)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetSelectedSpeakerChannelMask(productId, channelMask);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public uint GetSelectedSpeakerChannelMask(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetSelectedSpeakerChannelMask(productId);
        }

        public void SetSelectedDirectSpeakerChannelMask(string productId, uint channelMask)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetSelectedDirectSpeakerChannelMask(productId, channelMask);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public uint GetSelectedDirectSpeakerChannelMask(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetSelectedDirectSpeakerChannelMask(productId);
        }

        public string GetSelectedHpEq(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetSelectedHpEq(productId);
        }

        public void SetSelectedHpEq(string productId, string hpeq)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetSelectedHpEq(productId, hpeq);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public string GetSelectedMicEq(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetSelectedMicEq(productId);
        }

        public void SetSelectedMicEq(string productId, string value)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetSelectedMicEq(productId, value);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public bool GetAE9WorkAroundRequired()
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.IsAE9WorkaroundRequired;
        }

        public void SetAE9WorkAroundRequired(bool value)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.IsAE9WorkaroundRequired = value;
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public bool HasFinishedGetStartedGuide()
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.HasFinishedGetStartedGuide;
        }

        public void SetHasFinishedGetStartedGuide(bool value)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.HasFinishedGetStartedGuide = value;
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        /// <summary>
        /// Turns each stored colour string back into a WPF Color; if no list is stored for the
        /// product, the ?. operator makes the result null instead of an empty list.
        /// </summary>
        public List<Color> GetColorSwatches(string productId)
        {
            List<string> colorStrs = Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetColorSwatches(productId);

            // ConvertFromString parses forms such as "#FF0080FF", which becomes A=255, R=0, G=128,
            // B=255; a string it cannot parse makes it throw, and the whole call fails.
            return colorStrs?.Select(colorStr => (Color)ColorConverter.ConvertFromString(colorStr)).ToList();
        }

        /// <summary>
        /// Colors are stored as strings; a null list makes Enumerable.Select throw
        /// ArgumentNullException before anything is written.
        /// </summary>
        public void SetColorSwatches(string productId, List<Color> colors)
        {
            // Color.ToString writes the "#AARRGGBB" form, which GetColorSwatches parses back to
            // the same colour.
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetColorSwatches(productId, colors.Select(color => color.ToString()).ToList());
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public string GetTrackingId()
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.TrackingId;
        }

        /// <summary>
        /// Unlike the other setters, this one does not call Save; the id is written to disk only
        /// when Save or another setter runs later.
        /// </summary>
        public void SetTrackingId(string clientId)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.TrackingId = clientId;
        }

        public bool GetEndpointMonitoringEnabled(string endpointId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetEndpointMonitoringEnabled(endpointId);
        }

        public void SetEndpointMonitoringEnabled(string endpointId, bool isEnabled)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetEndpointMonitoringEnabled(endpointId, isEnabled);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public void SetLastAEEnabled(string productId, string featureId, bool value)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetLastAEEnabled(productId, featureId, value);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public bool GetLastAEEnabled(string productId, string featureId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetLastAEEnabled(productId, featureId);
        }

        /// <summary>
        /// Returns all stored on/off states for the product in one map, as UserSettings keeps them.
        /// </summary>
        public Dictionary<string, bool> GetLastAEStates(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetLastAEStates(productId);
        }

        /// <summary>
        /// Lets a caller tell whether an entry is stored for this product and feature before
        /// reading it with GetLastAEEnabled.
        /// </summary>
        public bool IsLastAEStateExist(string productId, string featureId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.IsLastAEStateExist(productId, featureId);
        }

        public void SetIsUnSynSPHPProfile(string productId, bool value)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetIsUnSynSPHPProfile(productId, value);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public bool GetIsUnSynSPHPProfile(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetIsUnSynSPHPProfile(productId);
        }

        public void SetHPSelectedProfileId(string productId, string profileId)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetHPSelectedProfileId(productId, profileId);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public string GetHPSelectedProfileId(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetHPSelectedProfileId(productId);
        }

        public void SetSPSelectedProfileId(string productId, string profileId)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetSPSelectedProfileId(productId, profileId);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public string GetSPSelectedProfileId(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetSPSelectedProfileId(productId);
        }

        public void SetIsUnSynSPHPEQPreset(string productId, bool value)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetIsUnSynSPHPEQPreset(productId, value);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public bool GetIsUnSynSPHPEQPreset(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetIsUnSynSPHPEQPreset(productId);
        }

        public void SetHPSelectedPresetId(string productId, string presetId)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetHPSelectedPresetId(productId, presetId);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public string GetHPSelectedPresetId(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetHPSelectedPresetId(productId);
        }

        public void SetSPSelectedPresetId(string productId, string presetId)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetSPSelectedPresetId(productId, presetId);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public string GetSPSelectedPresetId(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetSPSelectedPresetId(productId);
        }

        public bool GetIsPopupTurnOffEQInfo(string endpointId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetIsPopupTurnOffEQInfo(endpointId);
        }

        public void SetIsPopupTurnOffEQInfo(string endpointId, bool isEnabled)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetIsPopupTurnOffEQInfo(endpointId, isEnabled);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        /// <summary>
        /// EQ slot selections are kept per product and per configType; there are four separate
        /// slots (0 to 3), and each has the same get, set and get-all trio.
        /// </summary>
        public string GetEQSlot1SelectedPresetId(string productId, string configType)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetEQSlot1SelectedPresetId(productId, configType);
        }

        public void SetEQSlot1SelectedPresetId(string productId, string configType, string presetId)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetEQSlot1SelectedPresetId(productId, configType, presetId);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        /// <summary>
        /// Returns every stored selection for slot 1 of the product at once, as UserSettings keeps
        /// them.
        /// </summary>
        public Dictionary<string, string> GetEQSlot1SelectedPresetIds(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetEQSlot1SelectedPresetIds(productId);
        }

        public string GetEQSlot2SelectedPresetId(string productId, string configType)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetEQSlot2SelectedPresetId(productId, configType);
        }

        public void SetEQSlot2SelectedPresetId(string productId, string configType, string presetId)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetEQSlot2SelectedPresetId(productId, configType, presetId);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public Dictionary<string, string> GetEQSlot2SelectedPresetIds(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetEQSlot2SelectedPresetIds(productId);
        }

        public string GetEQSlot3SelectedPresetId(string productId, string configType)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetEQSlot3SelectedPresetId(productId, configType);
        }

        public void SetEQSlot3SelectedPresetId(string productId, string configType, string presetId)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetEQSlot3SelectedPresetId(productId, configType, presetId);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public Dictionary<string, string> GetEQSlot3SelectedPresetIds(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetEQSlot3SelectedPresetIds(productId);
        }

        public string GetEQSlot0SelectedPresetId(string productId, string configType)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetEQSlot0SelectedPresetId(productId, configType);
        }

        public void SetEQSlot0SelectedPresetId(string productId, string configType, string presetId)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetEQSlot0SelectedPresetId(productId, configType, presetId);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public Dictionary<string, string> GetEQSlot0SelectedPresetIds(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetEQSlot0SelectedPresetIds(productId);
        }

        /// <summary>
        /// Stored per product and per firmware version string, so a choice made for one version
        /// does not carry over to another.
        /// </summary>
        public bool GetIsNotShowNewFirmwareDialog(string productId, string firmwareVersion)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetIsNotShowNewFirmwareDialog(productId, firmwareVersion);
        }

        public void SetIsNotShowNewFirmwareDialog(string productId, string firmwareVersion, bool value)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetIsNotShowNewFirmwareDialog(productId, firmwareVersion, value);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public Dictionary<string, bool> GetIsNotShowNewFirmwareDialogs(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetIsNotShowNewFirmwareDialogs(productId);
        }

        public void SetSelectedHeadphoneChannelMask(string productId, uint channelMask)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetSelectedHeadphoneChannelMask(productId, channelMask);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public uint GetSelectedHeadphoneChannelMask(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetSelectedHeadphoneChannelMask(productId);
        }

        /// <summary>
        /// The stored value is a list of endpoint ids; the setter replaces the whole list for the
        /// product.
        /// </summary>
        public List<string> GetEndpointAsDefaultDevice(string productId)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetEndpointAsDefaultDevice(productId);
        }

        public void SetEndpointAsDefaultDevice(string productId, List<string> endpointIds)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetEndpointAsDefaultDevice(productId, endpointIds);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        /// <summary>
        /// AppLastCheckDate is one value for the whole application, held as a DateTime on the
        /// settings.
        /// </summary>
        public DateTime GetAppLastCheckDate()
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.AppLastCheckDate;
        }

        public void SetAppLastCheckDate(DateTime date)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.AppLastCheckDate = date;
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        public bool GetIsNotShowNewAppDialog(string appVersion)
        {
            return Talrerio.Platform.Storage.UserSettings.UserSettings.Default.GetIsNotShowNewAppDialog(appVersion);
        }

        public void SetIsNotShowNewAppDialog(string appVersion, bool value)
        {
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.SetIsNotShowNewAppDialog(appVersion, value);
            Talrerio.Platform.Storage.UserSettings.UserSettings.Default.Save();
        }

        /// <summary>
        /// Makes Json.NET treat every instance property and field of a type, public or not, as
        /// readable and writable, so objects can be rebuilt from JSON even when their members are
        /// private or have no public setter.
        /// </summary>
        private class SettingsReaderContractResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                // Collects instance properties and fields of both visibilities; inherited private
                // members of base types are not returned by these reflection calls, so those are
                // left out of the contract.
                var props = type.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Select(p => this.CreateProperty(p, memberSerialization))
                  .Union(type.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Select(f => this.CreateProperty(f, memberSerialization))).ToList();
                // Forcing Writable and Readable makes Json.NET set and get members it would
                // otherwise skip, such as read-only properties and private fields.
                props.ForEach(p => { p.Writable = true; p.Readable = true; });
                return props;
            }
        }
    }

}
