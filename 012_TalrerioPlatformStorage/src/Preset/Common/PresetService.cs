using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Talrerio.Platform.Storage.Preset.Common
{
    /// <summary>
    /// PresetService to support Preset of SBX Pro Studio
    /// </summary>
    public class PresetService : IPresetService
    {
        private List<PresetConfig<BandsSettings>> presetConfig;
        private Device device;
        private IAggregatedFeature feature;
        private string sectionId;
        private string effectId;
        private string configType;
        protected string lastPresetSetByUser = string.Empty;
        protected string currentPresetId = string.Empty; 

        /// <summary>
        /// Initialize preset service
        /// </summary>
        /// <param name="device"></param>
        /// <param name="sectionId"></param>
        /// <param name="feature"></param>
        /// <param name="effectId"></param>
        public PresetService(Device device, string sectionId, IAggregatedFeature feature, string effectId)
        {
            this.device = device;
            this.sectionId = sectionId;
            this.feature = feature;
            this.effectId = effectId;
        }

        /// <summary>
        /// Initialize preset service
        /// </summary>
        /// <param name="device"></param>
        /// <param name="sectionId"></param>
        /// <param name="effectId"></param>
        public PresetService(Device device, string sectionId, string effectId)
        {
            this.device = device;
            this.sectionId = sectionId;
            this.effectId = effectId;
        }

        /// <summary>
        /// Load preset 
        /// </summary>
        /// <param name="factoryPresetPath"></param>
        public void LoadPresets(string factoryPresetPath)
        {
            // The list is rebuilt on every call, so factory and custom presets are reloaded
            // together; factory presets always come first.
            presetConfig = new List<PresetConfig<BandsSettings>>();
            PresetsConfig<BandsSettings> factoryPresetConfigs = LoadPresetsFromFile(factoryPresetPath);
            if ((factoryPresetConfigs != null) && (factoryPresetConfigs.Presets != null))
            {
                presetConfig.AddRange(factoryPresetConfigs.Presets);
            }

            PresetsConfig<BandsSettings> customPresetConfigs = UserManager.Instance.UserSettingsIO.GetCustomPresets<BandsSettings>(device.DeviceName, sectionId);
            if((customPresetConfigs != null) && (customPresetConfigs.Presets != null))
            {
                presetConfig.AddRange(customPresetConfigs.Presets);
            }

            // presetConfig was just assigned, so this always subscribes when a feature is set;
            // calling LoadPresets again subscribes the handler once more.
            if(presetConfig != null)
            {
                SubscribeEffectValueChangeEvent();
            }
        }

        /// <summary>
        /// Set preset with preset type id
        /// </summary>
        /// <param name="presetId"></param>
        public void SetPreset(string presetId)
        {
            if (presetConfig == null)
            {
                return;
            }

            // The lookup is by id only, so a preset without settings for the current config type
            // is caught by the check below and nothing is applied.
            PresetConfig<BandsSettings> removePreset = presetConfig.Where(p => p.Id == presetId).FirstOrDefault();
            if(removePreset == null)
            {
                return;
            }

            if (feature != null)
            {
                // Without a feature nothing is applied and lastPresetSetByUser stays as it was.
                BandsSettings bandsSetting = (removePreset.Settings.ContainsKey(configType) ? removePreset.Settings[configType] : null);
                if (bandsSetting == null)
                {
                    return;
                }

                // Remembered before the bands are written so that FindClosestPresetId, run from
                // the value-change events each SetValue may raise, tests this preset first and
                // reports it even when another preset has the same values.
                lastPresetSetByUser = presetId;
                foreach (BandConfig band in removePreset.Settings[configType].Bands)
                {
                    feature.SetValue(band.Value, effectId, band.Index);
                }
            }
        }

        /// <summary>
        /// Get preset
        /// </summary>
        /// <param name="type"></param>
        /// <param name="startIndex"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public List<IdNamePair> GetPresets(PresetType type, int startIndex = 0, int size = 0)
        {
            if (presetConfig != null)
            {
                IEnumerable<PresetConfig<BandsSettings>> presets = presetConfig.Where(p => p.Type == type && p.Settings.ContainsKey(configType));
                // Paging applies only when either value is non-zero; startIndex 2 with size 0
                // gives an empty list because Take(0) returns nothing.
                if ((startIndex != 0) || (size != 0))
                {
                    presets = presets.Skip(startIndex).Take(size);
                }

                return presets.Select(c => new IdNamePair { Id = c.Id, Name = c.Name, Type = c.Type }).ToList();
            }
            return new List<IdNamePair>();
        }

        /// <summary>
        /// Add custom preset name
        /// </summary>
        /// <param name="name"></param>
        public void AddCustomPreset(string name)
        {
            if (presetConfig == null)
            {
                return;
            }

            // Names are compared exactly, so names that differ only in case are allowed.
            if(presetConfig.Any(c => c.Type == PresetType.Custom && c.Name == name))
            {
                throw new PresetExistsException("There is a existing preset with the same name.");
            }

            // A new custom preset is a copy of the default custom preset's bands for the current
            // config type; if none exists for it, nothing is added and no exception is raised.
            if (presetConfig.Any(c => c.Id == StorageConstants.DefaultCustomId && c.Settings.ContainsKey(configType)))
            {
                var defaultCustomPreset = presetConfig.First(c => c.Id == StorageConstants.DefaultCustomId && c.Settings.ContainsKey(configType));
                PresetConfig<BandsSettings> newPreset = new PresetConfig<BandsSettings>();

                // Bands are deep-copied so later edits to the default preset do not change the new
                // one.
                BandsSettings newBandsSetting = new BandsSettings(defaultCustomPreset.Settings[configType]);
                newPreset.Settings = new Dictionary<string, BandsSettings> { { configType, newBandsSetting } };
                newPreset.Name = name;
                // A fresh GUID id keeps custom presets apart even though names are the only thing
                // checked for duplicates.
                newPreset.Id = Guid.NewGuid().ToString();
                newPreset.Type = PresetType.Custom;
                presetConfig.Add(newPreset);

                PresetListChangedEventHandler?.Invoke();
                Save();
            }

        }

        /// <summary>
        /// Get all presets
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public List<IdNamePair> GetAllPresets(int startIndex = 0, int size = 0)
        {
            if (presetConfig != null)
            {
                IEnumerable<PresetConfig<BandsSettings>> presets;
                if ((startIndex == 0) && (size == 0))
                {
                    presets = presetConfig;
                }
                else
                {
                    presets = presetConfig.Skip(startIndex).Take(size);
                }

                return presets.Select(c => new IdNamePair { Id = c.Id, Name = c.Name, Type = c.Type }).ToList();
            }
            return new List<IdNamePair>();
        }

        /// <summary>
        /// Save preset config to config file
        /// </summary>
        public void Save()
        {
            PresetsConfig<BandsSettings> presetsConfig = new PresetsConfig<BandsSettings>();
            // Only custom presets, including the default custom one, are written; factory presets
            // come from the file on each load.
            presetsConfig.Presets = presetConfig.Where<PresetConfig<BandsSettings>>(c => c.Type == PresetType.Custom).ToList();
            UserManager.Instance.UserSettingsIO.UpdateCustomPresets(device.DeviceName, sectionId, presetsConfig);
        }

        /// <summary>
        /// Remove custom preset
        /// </summary>
        /// <param name="presetId"></param>
        public void RemoveCustomPreset(string presetId)
        {
            if (presetConfig != null && presetConfig.Any(c => c.Type == PresetType.Custom && c.Id == presetId && c.Settings.ContainsKey(configType)))
            {
                PresetConfig<BandsSettings> config = presetConfig.First(c => (c.Type == PresetType.Custom) && (c.Id == presetId && c.Settings.ContainsKey(configType)));
                // A preset can hold settings for several config types; only the current type's
                // entry is removed, and the whole preset goes only when that was its last entry.
                if (config.Settings.Count == 1)
                {
                    presetConfig.Remove(config);
                }
                else
                {
                    config.Settings.Remove(configType);
                }
                PresetListChangedEventHandler?.Invoke();
                Save();
            }
        }

        /// <summary>
        /// Get total preset count of current config type
        /// </summary>
        public int TotalPresetCount
        {
            // Counts presets of all config types, not only the current one, and throws if
            // LoadPresets has not run.
            get { return presetConfig.Count; }
        }

        /// <summary>
        /// Get preset count of current config type
        /// </summary>
        public int GetPresetCountOfCurrentConfigType(PresetType type)
        {
            if (type == PresetType.Factory)
            {
                return presetConfig.Count(c => c.Type == PresetType.Factory && c.Settings.ContainsKey(configType));
            }
            // Any type other than Factory is counted as Custom; only presets of the current config
            // type are included.
            return presetConfig.Count(c => c.Type == PresetType.Custom && c.Settings.ContainsKey(configType));
        }

        /// <summary>
        /// Get current preset id
        /// </summary>
        public string CurrentPresetId
        {
            get
            {
                // The id is worked out lazily on first read and then cached until an effect
                // change, a config type change or a feature change resets it.
                if (string.IsNullOrEmpty(currentPresetId))
                {
                    currentPresetId = FindClosestPresetId();
                }

                return currentPresetId;
            }

            protected set
            {
                currentPresetId = value;
            }
        }

        /// <summary>
        /// Get or Set the Config type like Speaker, Headphone, Headset
        /// </summary>
        public string ConfigType
        {
            get 
            { 
               return configType; 
            }
            set
            {
                configType = value;
                if(presetConfig == null)
                {
                    return;
                }

                // Listeners are told first that the list changed, since GetPresets filters by
                // config type, then the matching preset is recomputed for the new type.
                PresetListChangedEventHandler?.Invoke();
                CurrentPresetId = FindClosestPresetId();
                PresetChangedEventHandler?.Invoke(this, new PresetEventArgs(device, CurrentPresetId));
            }
        }

        /// <summary>
        /// Get Device feature Object
        /// </summary>
        public IAggregatedFeature Feature
        {
            get { return feature; }
            set 
            { 
                if (feature != null)
                {
                    feature.EffectParameterValueChangedHanlder -= OnEffectValueChanged;
                }

                feature = value;
                if (presetConfig != null)
                {
                    SubscribeEffectValueChangeEvent();
                }

                // Setting the feature recomputes the current preset at once; a null feature leaves
                // the cached id unchanged and raises no event.
                OnEffectValueChanged(null);
            }
        }
        /// <summary>
        /// Preset changed event
        /// </summary>
        public event EventHandler<PresetEventArgs> PresetChangedEventHandler;

        /// <summary>
        /// Preset list changed event
        /// </summary>
        public event PresetListChangedEvent PresetListChangedEventHandler;

        /// <summary>
        /// Set Eq Band frequency array (not supported by this service)
        /// </summary>
        /// <param name="eqBandFreqs"></param>
        public void SetEqBandFrequecies(int[] eqBandFreqs)
        {

        }

        /// <summary>
        /// Save Default preset(Custom Preset) to config file
        /// </summary>
        private void SaveDefaultCustomPreset()
        {
            string presetId = StorageConstants.DefaultCustomId;
            BandsSettings bandsSettings = GeneratePresetConfig(feature);
            // The default custom preset is shared across config types, holding one BandsSettings
            // per type.
            if (presetConfig.Any(c => c.Id == StorageConstants.DefaultCustomId))
            {
                PresetConfig<BandsSettings> existConfig = presetConfig.First(c => c.Id == StorageConstants.DefaultCustomId);
                if (existConfig.Settings.ContainsKey(configType))
                {
                    // Update existing default config
                    existConfig.Settings[configType] = bandsSettings;
                }
                else
                {
                    // Add setting of current config type to existing default config
                    existConfig.Settings.Add(configType, bandsSettings);
                    PresetListChangedEventHandler?.Invoke();
                }
            }
            else
            {
                // Create Default config
                PresetConfig<BandsSettings> newconfig = new PresetConfig<BandsSettings>
                {
                    Settings = new Dictionary<string, BandsSettings> { { configType, bandsSettings } },
                    Type = PresetType.Custom,
                    Id = presetId
                };
                presetConfig.Add(newconfig);
                PresetListChangedEventHandler?.Invoke();
            }
            Save();
        }

        /// <summary>
        /// Handler when value of an effect of device changed
        /// It will do: 1. Find current preset id, 2. Raise preset changed event
        /// </summary>
        /// <param name="paramters"></param>
        protected void OnEffectValueChanged(object paramters)
        {
            if (feature != null)
            {
                // Every effect value change recomputes the match, which may save the default
                // custom preset on each change that matches nothing.
                CurrentPresetId = FindClosestPresetId();
                PresetChangedEventHandler?.Invoke(this, new PresetEventArgs(device, CurrentPresetId));
            }
        }

        /// <summary>
        /// Find current most closely preset
        /// </summary>
        private string FindClosestPresetId()
        {
            if ((presetConfig == null) || (presetConfig.Count == 0) || (feature == null))
            {
                return string.Empty;
            }

            string presetId = string.Empty;

            // The preset the user last chose wins over an earlier preset in the list with
            // identical band values, so the reported id stays the one picked.
            if (MatchPreset(presetConfig.FirstOrDefault(c => c.Id == lastPresetSetByUser)))
            {
                presetId = lastPresetSetByUser;
            }  
            else
            {
                presetId = MatchPreset(presetConfig);
            }

            // When no preset matches, the current band values are stored as the default custom
            // preset and that id is reported, so the result is never empty once a feature and
            // presets exist.
            if(string.IsNullOrEmpty(presetId))
            {
                // This persists to user settings and may raise PresetListChangedEventHandler, so
                // merely reading CurrentPresetId can write the user's custom presets.
                SaveDefaultCustomPreset();
                presetId = StorageConstants.DefaultCustomId;
            }

            return presetId;
        }

        /// <summary>
        /// Match preset for a given config
        /// </summary>
        /// <param name="deviceConfig"></param>
        /// <returns></returns>
        private string MatchPreset(List<PresetConfig<BandsSettings>> deviceConfig)
        {
            if ((deviceConfig == null) || (deviceConfig.Count == 0))
            {
                return string.Empty;
            }

            // Presets are tried in list order, factory presets first, since LoadPresets adds them
            // before the custom ones.
            foreach (var presetConfig in deviceConfig.Where(c => c.Settings.ContainsKey(configType)))
            {
                if (MatchPreset(presetConfig))
                {
                    return presetConfig.Id;
                }
            }

            return string.Empty;

        }

        /// <summary>
        /// Check if preset is a match
        /// </summary>
        /// <param name="presetCompareTo"></param>
        /// <returns></returns>
        private bool MatchPreset(PresetConfig<BandsSettings> presetCompareTo)
        {
            if (presetCompareTo == null || !presetCompareTo.Settings.ContainsKey(configType))
            {
                return false;
            }

            // Band count comes from the device, so the device's current values decide which preset
            // bands are compared.
            int bandCount = feature.GetNumOfIndices(effectId);
            foreach (BandConfig config in presetCompareTo.Settings[configType].Bands)
            {
                // Bands at or beyond the device's band count are skipped, so a preset with extra
                // bands can still match; a preset with no bands for this config type always
                // matches.
                if (config.Index < bandCount)
                {
                    float deviceValue = feature.GetValue<float>(effectId, config.Index);
                    // Values are compared with a tolerance of 1e-06 rather than exact float
                    // equality.
                    if (Math.Abs(deviceValue - config.Value) > 1e-06)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Generate preset
        /// </summary>
        /// <param name="feature"></param>
        /// <returns></returns>
        private BandsSettings GeneratePresetConfig(IAggregatedFeature feature)
        {
            BandsSettings bandSetting = new BandsSettings();
            int bandCount = feature.GetNumOfIndices(effectId);
            // Captures every band index from 0 up to the device's count, giving a full snapshot of
            // the current values.
            for (int i = 0; i < bandCount; i++)
            {
                 BandConfig currentConfig = new BandConfig
                {
                    Value = feature.GetValue<float>(effectId, i),
                    Index = i
                 };
                 bandSetting.Bands.Add(currentConfig);
            }

            return bandSetting;
        }

        /// <summary>
        /// Subscribe effect vaule change event
        /// </summary>
        private void SubscribeEffectValueChangeEvent()
        {
            if (feature != null)
            {
                feature.EffectParameterValueChangedHanlder += OnEffectValueChanged;
            }
        }

        /// <summary>
        /// Load presets from config file
        /// </summary>
        /// <param name="configurationFilePath"></param>
        private PresetsConfig<BandsSettings> LoadPresetsFromFile(string configurationFilePath)
        {
            ConfigIO configIO = new ConfigIO(configurationFilePath);
            PresetsConfig<BandsSettings> presetList = new PresetsConfig<BandsSettings>();
            // The result replaces the empty instance above and may be null; LoadPresets checks for
            // that.
            presetList = configIO.LoadSection<PresetsConfig<BandsSettings>>(sectionId);
            return presetList;
        }

        /// <summary>
        /// Revert preset to factory default (not supported by this service)
        /// </summary>
        /// <param name="presetId"></param>
        public void RevertFactoryPreset(string presetId)
        {

        }

        /// <summary>
        /// Get sub band range (not supported by this service)
        /// </summary>
        /// <returns></returns>
        public float[] GetBandRange()
        {
            return null;
        }
    }

    /// <summary>
    /// The eq settings
    /// </summary>
    public class BandsSettings
    {
        /// <summary>
        /// The eq bands
        /// </summary>
        public List<BandConfig> Bands = new List<BandConfig>();

        /// <summary>
        /// Constructor
        /// </summary>
        public BandsSettings() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="obj"></param>
        public BandsSettings(BandsSettings obj)
        {
            // Each band is copied into a new BandConfig so the two settings share no band objects.
            foreach (BandConfig bandConfig in obj.Bands)
            {
                Bands.Add(new BandConfig(bandConfig));
            }
        }
    }

    /// <summary>
    /// Band config
    /// </summary>
    public class BandConfig
    {
        /// <summary>
        /// Band index
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Band value
        /// </summary>
        public float Value { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public BandConfig() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        public BandConfig(int index, float value)
        {
            Index = index;
            Value = value;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="obj"></param>
        public BandConfig(BandConfig obj)
        {
            Index = obj.Index;
            Value = obj.Value;
        }
    }
}
