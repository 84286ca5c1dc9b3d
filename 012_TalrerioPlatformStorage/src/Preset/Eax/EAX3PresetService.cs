/*
 * Keeps one device section's EAX3 reverb presets (factory presets read from a config file,
 * followed by the user's custom presets from user settings) and moves values between them and an
 * aggregated feature. Each preset holds one Eax3Settings per config type, and most queries
 * consider only the entry for the current ConfigType. LoadPresets must run first; until then most
 * members return early or return empty results. SetPreset writes a preset's values to the feature
 * parameter by parameter. When the feature reports a parameter change, the service works out which
 * preset matches the live values. If none matches, it snapshots those values into the default
 * custom preset and persists the custom presets.
 */
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Talrerio.Platform.Storage.Preset.Eax
{
    public class Eax3PresetService : IPresetService
    {
        /// <summary>
        /// Null until LoadPresets runs. Factory presets are placed before custom ones, and presets
        /// added later are appended. Because the matching search returns its first hit, a factory
        /// preset is reported ahead of a custom preset with identical values.
        /// </summary>
        List<PresetConfig<Eax3Settings>> presetConfig = null;

        public event EventHandler<PresetEventArgs> PresetChangedEventHandler;
        /// <summary>
        /// Raised with no arguments whenever presets are added or removed, or when the visible list
        /// changes because ConfigType changed.
        /// </summary>
        public event PresetListChangedEvent PresetListChangedEventHandler;

        Device device;
        IAggregatedFeature feature;
        /// <summary>
        /// Names the section to read in the factory file and in the user settings, so factory and
        /// custom presets for this service share one key.
        /// </summary>
        string sectionId;
        /// <summary>
        /// The key into each preset's Settings dictionary. It is set only through the ConfigType
        /// property, and neither constructor assigns it.
        /// </summary>
        string configType;

        /// <summary>
        /// Set by SetPreset and checked first by FindClosestPresetId. When several presets hold
        /// identical values, the one the user picked is therefore reported rather than the first in
        /// list order.
        /// </summary>
        protected string lastPresetSetByUser = string.Empty;
        /// <summary>
        /// A cache for CurrentPresetId. An empty value means it has not been computed yet, or that
        /// the last computation could not run.
        /// </summary>
        protected string currentPresetId = string.Empty;

        /// <summary>
        /// The subscription to the feature's change event is not made here. It waits for
        /// LoadPresets, so no match search runs before presets exist.
        /// </summary>
        public Eax3PresetService(Device device, string sectionId, IAggregatedFeature feature)
        {
            this.device = device;
            this.sectionId = sectionId;
            this.feature = feature;
        }

        //used by batch update 
        public Eax3PresetService(Device device, string sectionId)
        {
            // With no feature, SetPreset and the match search do nothing until the Feature
            // property is assigned.
            this.device = device;
            this.sectionId = sectionId;            
        }

        public void LoadPresets(string factoryPresetPath)
        {
            // The list is rebuilt from scratch on each call, so presets added in memory and not
            // yet saved are dropped.
            presetConfig = new List<PresetConfig<Eax3Settings>>();

            // A missing section or a null Presets list is tolerated; the service then holds only
            // user presets.
            var factoryPreset = LoadPresetsFromFile(factoryPresetPath);
            if (factoryPreset != null && factoryPreset.Presets != null)
            {
                presetConfig.AddRange(factoryPreset.Presets);
            }

            // Custom presets are keyed by device name and section, so two services with the same
            // section on different devices keep separate custom lists.
            var userConfig = UserManager.Instance.UserSettingsIO.GetCustomPresets<Eax3Settings>(device.DeviceName, sectionId);
            if (userConfig != null && userConfig.Presets != null)
            {
                presetConfig.AddRange(userConfig.Presets);
            }

            // presetConfig is never null at this point. Without a feature yet, the Feature setter
            // subscribes later.
            if (presetConfig != null)
            {
                SubscribeEffectValueChangeEvent();
            }
        }

        /// <summary>
        /// Returns silently, with nothing changed, when presets are not loaded, the id is unknown,
        /// no feature is attached, or the preset has no settings for the current config type.
        /// </summary>
        public void SetPreset(string presetId)
        {
            if (presetConfig == null) return;

            var preset = presetConfig.FirstOrDefault(p => p.Id == presetId);
            if (preset == null) return;

            if (feature == null) return;

            
            var eax3 = preset.Settings.ContainsKey(configType) ? preset.Settings[configType] : null;
            if (eax3 == null) return;

            // Recorded before any value is written, so any match search triggered afterwards, such
            // as by a change event from these writes, checks this preset first.
            lastPresetSetByUser = presetId;

            var settings = preset.Settings[configType];
            if (settings == null) return;

            // All 24 parameters are written one by one, with the same ids and types that
            // MatchPreset and GeneratePresetConfig read. A parameter added here needs the same
            // change in both of those methods.
            feature.SetValue<ulong>(settings.Environment, "Eax3EnvironmentEffectParameterId");
            feature.SetValue<float>(settings.Size, "Eax3EnvironmentSizeEffectParameterId");
            feature.SetValue<float>(settings.Diffustion, "Eax3EnvironmentDiffusionEffectParameterId");
            feature.SetValue<long>(settings.Room, "Eax3RoomEffectParameterId");
            feature.SetValue<long>(settings.RoomHf, "Eax3RoomHfEffectParameterId");
            feature.SetValue<long>(settings.RoomLf, "Eax3RoomLfEffectParameterId");
            feature.SetValue<float>(settings.DecayTime, "Eax3DecayTimeEffectParameterId");
            feature.SetValue<float>(settings.DecayHfRatio, "Eax3DecayHfRatioEffectParameterId");
            feature.SetValue<float>(settings.DecayLfRatio, "Eax3DecayLfRatioEffectParameterId");
            feature.SetValue<long>(settings.Reflections, "Eax3ReflectionEffectParameterId");
            feature.SetValue<float>(settings.ReflectionsDelay, "Eax3ReflectionsDelayEffectParameterId");
            feature.SetValue<EaxVector>(settings.ReflectionsPan, "Eax3ReflectionsPanEffectParameterId");
            feature.SetValue<long>(settings.Reverb, "Eax3ReverbEffectParameterId");
            feature.SetValue<float>(settings.ReverbDelay, "Eax3ReverbDelayEffectParameterId");
            feature.SetValue<EaxVector>(settings.ReverbPan, "Eax3ReverbPanEffectParameterId");
            feature.SetValue<float>(settings.EchoTime, "Eax3EchoTimeEffectParameterId");
            feature.SetValue<float>(settings.EchoDepth, "Eax3EchoDepthEffectParameterId");
            feature.SetValue<float>(settings.ModulationTime, "Eax3ModulationTimeEffectParameterId");
            feature.SetValue<float>(settings.ModulationDepth, "Eax3ModulationDepthEffectParameterId");
            feature.SetValue<float>(settings.AirAbsorption, "Eax3AirAbsorptionEffectParameterId");
            feature.SetValue<float>(settings.HfReference, "Eax3HfReferenceEffectParameterId");
            feature.SetValue<float>(settings.LfReference, "Eax3LfReferenceEffectParameterId");
            feature.SetValue<float>(settings.RoomRolloff, "Eax3RoomRolloffFactorParameterId");
            feature.SetValue<ulong>(settings.Flags, "Eax3FlagsParameterId");
        }

        // Preset Controll Methods

        /// <summary>
        /// Get few presets specified by startIndex and size, get all if both startIndex and size are 0
        /// </summary>
        /// <param name="type"></param>
        /// <param name="startIndex">the start index of presets that you want to get</param>
        /// <param name="size">the amount of presets that you want to get</param>
        /// <returns></returns>
        public List<IdNamePair> GetPresets(PresetType type, int startIndex = 0, int size = 0)
        {
            if (presetConfig != null)
            {
                // Only presets of the requested type that also have settings for the current
                // config type are listed, before any paging.
                var presetList = presetConfig.Where(p => p.Type == type && p.Settings.ContainsKey(configType));
                // Paging applies when either argument is non-zero. With 10 matching presets,
                // startIndex 2 and size 3 return items 2 to 4. startIndex 5 with size 0 returns an
                // empty list, not the remainder.
                if (startIndex != 0 || size != 0) //needs batch update
                {
                    presetList = presetList.Skip(startIndex).Take(size);
                }
                return presetList.Select(

                    c => new IdNamePair
                    {
                        Id = c.Id,
                        Name = c.Name,
                        Type = c.Type
                    }).ToList();
            }

            return new List<IdNamePair>();
        }

        public void AddCustomPreset(string name)
        {
            if (presetConfig == null)
            {
                return;
            }

            // Name clashes are checked against every custom preset, whatever config types it
            // covers, and the check throws before anything is added.
            if (presetConfig.Any(c => c.Type == PresetType.Custom && c.Name == name))
            {
                throw new PresetExistsException("There is a existing preset with the same name.");
            }

            // A new custom preset is seeded only from the default custom preset's settings for the
            // current config type. If there is no such entry, the call adds nothing and raises no
            // error.
            if (presetConfig.Any(c => c.Id == StorageConstants.DefaultCustomId && c.Settings.ContainsKey(configType)))
            {
                var factoryPreset = presetConfig.First(c => c.Id == StorageConstants.DefaultCustomId && c.Settings.ContainsKey(configType));

                var newPreset = new PresetConfig<Eax3Settings>();
                // A new Eax3Settings object is built from the source, so the new preset does not
                // hold the same settings reference as the default custom preset. Later snapshots
                // into the default custom preset replace only that preset's own entry.
                var clonedEax3= new Eax3Settings(factoryPreset.Settings[configType]);
                // The new preset covers only the current config type, even when the default custom
                // preset also holds other config types.
                newPreset.Settings = new Dictionary<string, Eax3Settings> { { configType, clonedEax3 } };
                newPreset.Name = name;
                newPreset.Id = Guid.NewGuid().ToString();
                newPreset.Type = PresetType.Custom;

                presetConfig.Add(newPreset);

                if (PresetListChangedEventHandler != null)
                {
                    PresetListChangedEventHandler();
                }

                // Listeners are told before the write to user settings, so they see the new preset
                // even if saving fails.
                Save();
            }
        }

        /// <summary>
        /// Get few presets specified by startIndex and size, get all if both startIndex and size are 0
        /// </summary>
        /// <param name="startIndex">the start index of presets that you want to get</param>
        /// <param name="size">the amount of presets that you want to get</param>
        /// <returns></returns>
        public List<IdNamePair> GetAllPresets(int startIndex = 0, int size = 0)
        {
            // Unlike GetPresets, this applies no filter by type or config type, so presets without
            // settings for the current ConfigType are included. Paging follows the same rule: both
            // arguments zero means everything.
            if (presetConfig != null)
            {
                IEnumerable<PresetConfig<Eax3Settings>> presetList;

                if (startIndex == 0 && size == 0)
                {
                    presetList = presetConfig;
                }
                else
                {
                    presetList = presetConfig.Skip(startIndex).Take(size);
                }

                return presetList.Select(

                    c => new IdNamePair
                    {
                        Id = c.Id,
                        Name = c.Name,
                        Type = c.Type
                    }).ToList();
            }

            return new List<IdNamePair>();
        }

        public void Save()
        {
            var presetConfigToSave = new PresetsConfig<Eax3Settings>();
            // Only custom presets are persisted, including the default custom snapshot, because it
            // is typed Custom. Factory presets always come back from the file on the next
            // LoadPresets.
            presetConfigToSave.Presets = presetConfig.Where(c => c.Type == PresetType.Custom).ToList();
            UserManager.Instance.UserSettingsIO.UpdateCustomPresets<Eax3Settings>(device.DeviceName, sectionId, presetConfigToSave);
        }


        /// <summary>
        /// Acts only on a custom preset that has settings for the current config type. Any other
        /// id, including a factory id, is ignored with no event and no save.
        /// </summary>
        public void RemoveCustomPreset(string presetId)
        {
            if (presetConfig != null && presetConfig.Any(c => c.Type == PresetType.Custom && c.Id == presetId && c.Settings.ContainsKey(configType)))
            {
                var preset = presetConfig.First(c => c.Type == PresetType.Custom && c.Id == presetId && c.Settings.ContainsKey(configType));

                // A preset shared across config types loses only the current entry. For example,
                // with entries "A" and "B" and ConfigType "A", the preset remains and is still
                // listed under "B".
                if (preset.Settings.Count == 1) //has no other settings in other config types, just remove preset
                {
                    presetConfig.Remove(preset);
                }
                else //remove only from current config type
                {
                    preset.Settings.Remove(configType);
                }

                if (PresetListChangedEventHandler != null)
                {
                    PresetListChangedEventHandler();
                }

                Save();
            }
        }

        /// <summary>
        /// Captures the feature's live values as the default custom preset for the current config
        /// type. This is how a state that matches no preset gets an id.
        /// </summary>
        private void SaveDefaultCustomPreset()
        {
            var presetId = StorageConstants.DefaultCustomId;
            // Reads from the feature field. The only caller is FindClosestPresetId, which returns
            // before reaching here when feature is null.
            var config = GeneratePresetConfig(feature);

            if (presetConfig.Any(c => c.Id == presetId))
            {
                var preset = presetConfig.First(c => c.Id == presetId);
                if (preset.Settings.ContainsKey(configType))
                {
                    // Replacing an existing entry leaves the set of listed presets unchanged, so
                    // no list event is raised on this path.
                    preset.Settings[configType] = config;
                }
                else
                {
                    preset.Settings.Add(configType, config);

                    if (PresetListChangedEventHandler != null)
                    {
                        PresetListChangedEventHandler();
                    }
                }
            }
            else
            {
                // A default custom preset created here gets no Name; only Settings, Type and Id
                // are set.
                var preset = new PresetConfig<Eax3Settings>
                {
                    Settings = new Dictionary<string, Eax3Settings> { { configType, config } },
                    Type = PresetType.Custom,
                    Id = presetId
                };

                presetConfig.Add(preset);

                if (PresetListChangedEventHandler != null)
                {
                    PresetListChangedEventHandler();
                }
            }

            // Runs on every snapshot, so each unmatched parameter change writes the custom presets
            // to user settings.
            Save();
        }

        // End Preset Controll Methods

        // Preset Information Properties

        public int TotalPresetCount
        {
            get
            {
                // Counts every preset of every type and config type, so it can differ from the
                // per-config-type counts below. It needs presets to be loaded.
                return presetConfig.Count;
            }
        }

        /// <summary>
        /// Get the count of presets of the given type
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public int GetPresetCountOfCurrentConfigType(PresetType type)
        {
            // Counts only presets that have settings for the current ConfigType.
            if (type == PresetType.Factory)
            {
                return presetConfig.Count(c => c.Type == PresetType.Factory && c.Settings.ContainsKey(configType));
            }

            // Any type other than Factory is counted as Custom.
            return presetConfig.Count(c => c.Type == PresetType.Custom && c.Settings.ContainsKey(configType));
        }

        /// <summary>
        /// Current preset ID
        /// </summary>
        public string CurrentPresetId
        {
            get
            {
                // An empty result is not cached as a valid answer. When presets are not loaded or
                // no feature is attached, the next read tries again.
                if (string.IsNullOrEmpty(currentPresetId))
                {
                    // The search can have side effects: when nothing matches, it creates or
                    // updates and saves the default custom preset, and it may raise the list
                    // event.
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
        /// Get or Set the type of current configuration
        /// </summary>
        public string ConfigType
        {
            get
            {
                return configType;
            }
            set
            {
                // The new type is always stored. Before LoadPresets, nothing else happens and no
                // events fire.
                configType = value;

                //load the preset of new config type if it is loaded
                if (presetConfig == null) return;

                // The list event comes first so listeners refresh the list for the new type. The
                // current id is then recomputed against that type's settings and reported.
                if (PresetListChangedEventHandler != null)
                {
                    PresetListChangedEventHandler();
                }

                CurrentPresetId = FindClosestPresetId();

                if (PresetChangedEventHandler != null)
                {
                    PresetChangedEventHandler(this, new PresetEventArgs(device, CurrentPresetId));
                }
            }
        }


        public IAggregatedFeature Feature
        {
            get
            {
                return feature;
            }
            set
            {
                // The handler is removed from the old feature before replacement. Assigning the
                // same feature again therefore leaves one subscription, not two.
                if (feature != null)
                {
                    feature.EffectParameterValueChangedHanlder -= OnEffectValueChanged;
                }

                feature = value;
                // Subscribes only after presets are loaded. Otherwise LoadPresets subscribes
                // later, using whatever feature is set by then.
                if (presetConfig != null)
                {
                    SubscribeEffectValueChangeEvent();
                }

                // Recomputes and reports the current preset right away for the new feature. When
                // the new value is null, this call does nothing.
                OnEffectValueChanged(null);
            }
        }

        // End Preset Information Properties

        public void SetEqBandFrequecies(int[] eqBandFreqs) { }

        // PrivateMethods
        protected void OnEffectValueChanged(object paramters)
        {
            //keep in sync with the sound card
            if (feature != null)
            {
                // The argument is ignored. Every change triggers a full comparison, and
                // PresetChanged is raised even when the id has not changed.
                CurrentPresetId = FindClosestPresetId();

                if (PresetChangedEventHandler != null)
                {
                    PresetChangedEventHandler(this, new PresetEventArgs(device, CurrentPresetId));
                }
            }
        }

        /// <summary>
        /// Find closest preset
        /// </summary>
        /// <returns></returns>
        private string FindClosestPresetId()
        {
            // Returns empty without touching storage when there is nothing to compare against.
            if (presetConfig == null || presetConfig.Count == 0 || feature == null)
            {
                return string.Empty;
            }

            string closestPreset = string.Empty;

            //preset clicked by user
            var presetClicked = presetConfig.FirstOrDefault(c => c.Id == lastPresetSetByUser);
            // The user's last choice wins whenever it still matches. This is checked before the
            // ordered scan, so an identical factory preset earlier in the list is not reported
            // instead.
            if (MatchPreset(presetClicked))
            {
                closestPreset = lastPresetSetByUser;
            }
            //find most like preset start from factory preset
            else
            {
                // Scans presets in list order, so factory presets are tried before custom ones and
                // the first full match is returned.
                closestPreset = MatchPreset(presetConfig);
            }

            //save this current preset if no preset can match it
            if (string.IsNullOrEmpty(closestPreset))
            {
                // No preset matches the live values. The snapshot gives the current state a stable
                // id and persists it.
                SaveDefaultCustomPreset();
                closestPreset = StorageConstants.DefaultCustomId;
            }

            return closestPreset;
        }

        private string MatchPreset(List<PresetConfig<Eax3Settings>> deviceConfig)
        {
            if (deviceConfig == null || deviceConfig.Count == 0)
            {
                return string.Empty;
            }

            // Only presets with settings for the current config type are considered.
            foreach (var preset in deviceConfig.Where(c => c.Settings.ContainsKey(configType)))
            {
                if (MatchPreset(preset))
                {
                    return preset.Id;
                }
            }
            return string.Empty;
        }

        private bool MatchPreset(PresetConfig<Eax3Settings> presetCompareTo)
        {
            // A null preset, such as when lastPresetSetByUser names no loaded preset, counts as no
            // match.
            if (presetCompareTo == null || !presetCompareTo.Settings.ContainsKey(configType))
            {
                return false;
            }

            //check properties one by one until miss match
            Eax3Settings capabilites = presetCompareTo.Settings[configType];

            // Comparison stops at the first parameter that differs, reading live values from the
            // feature in the same order SetPreset writes them.
            if (!MatchValue(feature.GetValue<ulong>("Eax3EnvironmentEffectParameterId"), capabilites.Environment))
            { return false; }
        
            if (!MatchValue(feature.GetValue<float>("Eax3EnvironmentSizeEffectParameterId"), capabilites.Size))
            { return false; }

            if (!MatchValue(feature.GetValue<float>("Eax3EnvironmentDiffusionEffectParameterId"), capabilites.Diffustion))
            { return false; }

            if (!MatchValue(feature.GetValue<long>("Eax3RoomEffectParameterId"), capabilites.Room))
            { return false; }

            if (!MatchValue(feature.GetValue<long>("Eax3RoomHfEffectParameterId"), capabilites.RoomHf))
            { return false; }

            if (!MatchValue(feature.GetValue<long>("Eax3RoomLfEffectParameterId"), capabilites.RoomLf))
            { return false; }

            if (!MatchValue(feature.GetValue<float>("Eax3DecayTimeEffectParameterId"), capabilites.DecayTime))
            { return false; }

            if (!MatchValue(feature.GetValue<float>("Eax3DecayHfRatioEffectParameterId"), capabilites.DecayHfRatio))
            { return false; }

            if (!MatchValue(feature.GetValue<float>("Eax3DecayLfRatioEffectParameterId"), capabilites.DecayLfRatio))
            { return false; }

            if (!MatchValue(feature.GetValue<long>("Eax3ReflectionEffectParameterId"), capabilites.Reflections))
            { return false; }

            if (!MatchValue(feature.GetValue<float>("Eax3ReflectionsDelayEffectParameterId"), capabilites.ReflectionsDelay))
            { return false; }

            // Pan vectors are compared with Equals, not with the numeric tolerance used for the
            // other parameters.
            if (!feature.GetValue<EaxVector>("Eax3ReflectionsPanEffectParameterId").Equals(capabilites.ReflectionsPan))
            { return false; }

            if (!MatchValue(feature.GetValue<long>("Eax3ReverbEffectParameterId"), capabilites.Reverb))
            { return false; }

            if (!MatchValue(feature.GetValue<float>("Eax3ReverbDelayEffectParameterId"), capabilites.ReverbDelay))
            { return false; }

            if(!feature.GetValue<EaxVector>("Eax3ReverbPanEffectParameterId").Equals(capabilites.ReverbPan))
            {return false;}

            if (!MatchValue(feature.GetValue<float>("Eax3EchoTimeEffectParameterId"), capabilites.EchoTime))
            { return false; }

            if (!MatchValue(feature.GetValue<float>("Eax3EchoDepthEffectParameterId"), capabilites.EchoDepth))
            { return false; }

            if (!MatchValue(feature.GetValue<float>("Eax3ModulationTimeEffectParameterId"), capabilites.ModulationTime))
            { return false; }

            if (!MatchValue(feature.GetValue<float>("Eax3ModulationDepthEffectParameterId"), capabilites.ModulationDepth))
            { return false; }

            if (!MatchValue(feature.GetValue<float>("Eax3AirAbsorptionEffectParameterId"), capabilites.AirAbsorption))
            { return false; }

            if (!MatchValue(feature.GetValue<float>("Eax3HfReferenceEffectParameterId"), capabilites.HfReference))
            { return false; }

            if (!MatchValue(feature.GetValue<float>("Eax3LfReferenceEffectParameterId"), capabilites.LfReference))
            { return false; }

            if (!MatchValue(feature.GetValue<float>("Eax3RoomRolloffFactorParameterId"), capabilites.RoomRolloff))
            { return false; }

            if (!MatchValue(feature.GetValue<ulong>("Eax3FlagsParameterId"), capabilites.Flags))
            { return false; }

            return true;
        }

        private bool MatchValue(double value1, double value2)
        {
            // Integer and float values are widened to double and compared with an absolute
            // tolerance of 1e-6. For example, 0.5 against 0.5000005 differs by 5e-7 and matches,
            // 1.0 against 1.000002 differs by 2e-6 and does not, and integer parameters match only
            // when equal.
            return Math.Abs(value1 - value2) <= 0.000001; //some precision problem, need to use very small threshold
        }

        private Eax3Settings GeneratePresetConfig(IAggregatedFeature featureObj)
        {
            // Reads the same 24 parameters that SetPreset writes, so the snapshot matches itself
            // on the next search.
            Eax3Settings preset = new Eax3Settings
            {
                Environment = featureObj.GetValue<ulong>("Eax3EnvironmentEffectParameterId"),
                Size = featureObj.GetValue<float>("Eax3EnvironmentSizeEffectParameterId"),
                Diffustion = featureObj.GetValue<float>("Eax3EnvironmentDiffusionEffectParameterId"),
                Room = featureObj.GetValue<long>("Eax3RoomEffectParameterId"),
                RoomHf = featureObj.GetValue<long>("Eax3RoomHfEffectParameterId"),
                RoomLf = featureObj.GetValue<long>("Eax3RoomLfEffectParameterId"),
                DecayTime = featureObj.GetValue<float>("Eax3DecayTimeEffectParameterId"),
                DecayHfRatio = featureObj.GetValue<float>("Eax3DecayHfRatioEffectParameterId"),
                DecayLfRatio = featureObj.GetValue<float>("Eax3DecayLfRatioEffectParameterId"),
                Reflections = featureObj.GetValue<long>("Eax3ReflectionEffectParameterId"),
                ReflectionsDelay = featureObj.GetValue<float>("Eax3ReflectionsDelayEffectParameterId"),
                ReflectionsPan = featureObj.GetValue<EaxVector>("Eax3ReflectionsPanEffectParameterId"),
                Reverb = featureObj.GetValue<long>("Eax3ReverbEffectParameterId"),
                ReverbDelay = featureObj.GetValue<float>("Eax3ReverbDelayEffectParameterId"),
                ReverbPan = featureObj.GetValue<EaxVector>("Eax3ReverbPanEffectParameterId"),
                EchoTime = featureObj.GetValue<float>("Eax3EchoTimeEffectParameterId"),
                EchoDepth = featureObj.GetValue<float>("Eax3EchoDepthEffectParameterId"),
                ModulationTime = featureObj.GetValue<float>("Eax3ModulationTimeEffectParameterId"),
                ModulationDepth = featureObj.GetValue<float>("Eax3ModulationDepthEffectParameterId"),
                AirAbsorption = featureObj.GetValue<float>("Eax3AirAbsorptionEffectParameterId"),
                HfReference = featureObj.GetValue<float>("Eax3HfReferenceEffectParameterId"),
                LfReference = featureObj.GetValue<float>("Eax3LfReferenceEffectParameterId"),
                RoomRolloff = featureObj.GetValue<float>("Eax3RoomRolloffFactorParameterId"),
                Flags = featureObj.GetValue<ulong>("Eax3FlagsParameterId")
            };

            return preset;
        }

        // End Private Methods

        private void SubscribeEffectValueChangeEvent()
        {
            if (feature != null)
            {
                // Adds the handler without removing an earlier one. The Feature setter performs
                // the removal before calling this.
                feature.EffectParameterValueChangedHanlder += OnEffectValueChanged;
            }
        }

        private PresetsConfig<Eax3Settings> LoadPresetsFromFile(string configurationFilePath)
        {
            // Reads the section named by sectionId from the given file. The result may be null,
            // which LoadPresets handles.
            ConfigIO configIO = new ConfigIO(configurationFilePath);
            PresetsConfig<Eax3Settings> config = new PresetsConfig<Eax3Settings>();
            config = configIO.LoadSection<PresetsConfig<Eax3Settings>>(sectionId);
            return config;
        }

        public void RevertFactoryPreset(string presetId)
        {
            
        }

        #region IPresetService 
        public float[] GetBandRange()
        {
            return null;
        }
        #endregion
    }
}
