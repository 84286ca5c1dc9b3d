/*
 * Manages one device's EQ presets as JSON files. At construction it seeds a per-user preset folder
 * from the app or product folder, loads every file into presetList, sorts it, and selects and
 * applies a current preset. Applying pushes each band value of the settings block matching
 * ConfigType to the feature by band index, and stores the choice in user settings under the device
 * name. While a feature is attached, its value-change events come back through
 * OnEffectValueChanged, which copies changed band values into the current preset and saves its
 * file. Add, remove, rename and revert keep the files, the list, the current preset and the change
 * events in step.
 */
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Models.CDCDevices.CDCRawLibrary;
using Talrerio.Platform.Devices.Selections;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Talrerio.Platform.Storage.Preset.Eq
{
    public class EqPresetService2 : IPresetService
    {
        protected static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Relative folder appended to both the app or product folder and the user folder, written
        /// with a backslash separator.
        /// </summary>
        private const string EQPRESETS_FOLDER = @"Presets\EQ";
        private const string PRESET_FILE_EXTENSION = @".json";

        private Device device;
        private IAggregatedFeature feature;
        private IProductFolderLocator productFolderLocator;
        
        /// <summary>
        /// Preset whose settings were last pushed to the device; it stays null until
        /// InitCurrentPreset finds at least one preset. Methods that copy from it or compare
        /// against it expect it to be set.
        /// </summary>
        public EqPreset currentPreset;
        public event EventHandler<PresetEventArgs> PresetChangedEventHandler;
        public event PresetListChangedEvent PresetListChangedEventHandler;
        public string CurrentPresetId
        {
            // Returns "" before any preset has been selected.
            get { return currentPreset == null ? "" : currentPreset.Id; }
        }

        public int TotalPresetCount
        {
            get { return presetList.Count; }
        }

        public IAggregatedFeature Feature
        {
            get { return feature; }
            // Detaching from the old feature before the swap stops it calling
            // OnEffectValueChanged. The new feature is attached only when presets exist. Setting
            // this does not reapply the current preset to the new feature.
            set
            {
                UnsubscribeEffectValueChangeEvent();
                feature = value;
                SubscribeEffectValueChangeEvent();
            }
        }

        public string ConfigType { get; set; }
        //default 10 eq bands
        public int[] EqBandFrequecies = { 31, 62, 125, 250, 500, 1000, 2000, 4000, 8000, 16000};
        /// <summary>
        /// Static initializers run before instance initializers, so this array is built as {-12,
        /// 12}. Later changes to MinValue or MaxValue do not update it.
        /// </summary>
        public float[] BandRange = { MinValue, MaxValue };
        /// <summary>
        /// MaxValue is also the threshold MapTo12dB uses to decide whether to halve a block.
        /// </summary>
        public static float MaxValue = 12f;
        public static float MinValue = -12f;
        /// <summary>
        /// Kept in the order SortPresetList produces. GetAllEQPresets hands out this same list
        /// object.
        /// </summary>
        internal List<EqPreset> presetList = new List<EqPreset>();
        
        /// <summary>
        /// The feature is assigned to the field, not through Feature, so no event is attached until
        /// SwitchCurrentPreset subscribes at the end of InitCurrentPreset. ConfigType has not been
        /// set yet, so the settings lookup during that first switch compares against null.
        /// </summary>
        public EqPresetService2(Device device, IProductFolderLocator locator, IAggregatedFeature feature)
        {
            this.device = device;
            this.feature = feature;
            this.productFolderLocator = locator;
            this.EnumPresetList();
            this.InitCurrentPreset();
        }

        /// <summary>
        /// With no feature, the band pushes in SwitchCurrentPreset hit a null feature. That
        /// NullReferenceException is caught there and logged, and the selection is still stored and
        /// announced.
        /// </summary>
        public EqPresetService2(Device device, IProductFolderLocator locator)
        {
            this.device = device;
            this.productFolderLocator = locator;
            this.EnumPresetList();
            this.InitCurrentPreset();
        }

        /// <summary>
        /// Returns null for an unknown id. Ids are compared with string.Equals, which is exact and
        /// case-sensitive.
        /// </summary>
        public EqPreset GetPreset(string presetId)
        {
            return presetList.FirstOrDefault(p => p.Id.Equals(presetId));
        }

        /// <summary>
        /// An unknown id is ignored and the current preset stays as it was.
        /// </summary>
        public void SetPreset(string presetId)
        {
            EqPreset preset = presetList.FirstOrDefault(p => p.Id.Equals(presetId));
            if (preset != null)
            {
                this.SwitchCurrentPreset(preset);
            }
        }

        /// <summary>
        /// Paging applies only when either argument is non-zero. With (0, 0) every preset of the
        /// type is returned, but (5, 0) takes zero items and returns an empty list. Indices count
        /// within the presets of that type, not the whole list.
        /// </summary>
        public List<IdNamePair> GetPresets(PresetType type, int startIndex = 0, int size = 0)
        {
            if (!presetList.Any())
            {
                return new List<IdNamePair>();
            }

            var presetsByType = presetList.Where(p => p.Type == type);
            if (startIndex != 0 || size != 0)
            {
                presetsByType = presetsByType.Skip(startIndex).Take(size);
            }
                
            return presetsByType.Select(c => new IdNamePair() { Id = c.Id, Name = c.Name, Type = c.Type }).ToList();
        }

        /// <summary>
        /// Clones the current preset's file under a fresh GUID name in the user folder, so the new
        /// preset starts with the same band values as the current one.
        /// </summary>
        public void AddCustomPreset(string name)
        {
            string guid = System.Guid.NewGuid().ToString();
            string path = GetUserPresetPath();
            // copy current preset to custom folder
            string newPresetFilePath = path + Path.DirectorySeparatorChar + guid + PRESET_FILE_EXTENSION;
            File.Copy(currentPreset.FilePath, newPresetFilePath, true);
            // create new preset object with config from file
            EqPreset newPreset = EqPreset.FromJson(newPresetFilePath);
            // update new preset object info
            newPreset.Version = EqPreset.VERSION;
            newPreset.Type = PresetType.Custom;
            newPreset.Id = guid;
            newPreset.Name = name;
            // Milliseconds since DateTime.MinValue, a number that grows with creation time.
            // SortPresetList orders custom presets by Name, not by this value.
            newPreset.Order = (long)(DateTime.UtcNow - DateTime.MinValue).TotalMilliseconds;
            // update info in file
            this.Save(newPreset);
            // update new preset in list

            this.addToList(newPreset);
            // Sorting runs before the switch, so listeners of both events find the new preset
            // already in its sorted place.
            this.SortPresetList();
            this.SwitchCurrentPreset(newPreset);
            PresetListChangedEventHandler?.Invoke();
            // This raises PresetChanged again for the same id, after the one SwitchCurrentPreset
            // raised.
            this.PresetChangedEventHandler?.Invoke(this, new PresetEventArgs(device, this.currentPreset.Id));
        }

        /// <summary>
        /// Order matters: a new current preset is chosen while the preset to remove is still
        /// listed, then it is removed, listeners are notified, and only then is its file deleted.
        /// The flat preset is the preferred fallback, otherwise the first other preset. If it is
        /// the only preset, no switch happens.
        /// </summary>
        public void RemoveCustomPreset(string presetId)
        {
            EqPreset preset = presetList.FirstOrDefault(p => p.Id.Equals(presetId));
            if (preset == null)
            {
                throw new ArgumentOutOfRangeException("Preset to be deleted is not in the list.");
            }
            if (preset.Type == PresetType.Factory)
            {
                throw new InvalidOperationException("Factory preset cannot be deleted.");
            }
            //check current preset to be removed, 
            if (preset.Id.Equals(currentPreset.Id) && presetList != null && presetList.Any())
            {
                EqPreset flatPreset = presetList.FirstOrDefault(p => StorageConstants.FlatPresetId.Equals(p.Id));
                if (flatPreset != null)
                {
                    this.SwitchCurrentPreset(flatPreset);
                }
                else
                {
                    // The reference comparison skips the preset being removed, so the first other
                    // entry in sorted order is chosen.
                    EqPreset firstPreset = presetList.FirstOrDefault(p => p != preset);
                    if (firstPreset != null)
                    {
                        this.SwitchCurrentPreset(firstPreset);//set first preset as current
                    }
                }
            }
            this.removeFromList(preset);
            PresetListChangedEventHandler?.Invoke();
            File.Delete(preset.FilePath);
        }

        /// <summary>
        /// The list is not re-sorted after a rename. Custom presets keep the name order of the last
        /// SortPresetList call until the next one runs.
        /// </summary>
        public void UpdatePresetInfo(string presetId, string name)
        {
            EqPreset preset = presetList.FirstOrDefault(p => p.Id == presetId);
            if (preset == null)
            {
                throw new ArgumentOutOfRangeException("Preset to be updated is not in the list.");
            }
            if(preset.Type == PresetType.Factory)
            {
                throw new InvalidOperationException("Factory preset cannot be updated.");
            }
            preset.Name = name;
            this.Save(preset);
            PresetListChangedEventHandler?.Invoke();
        }

        /// <summary>
        /// Returns all the preset list by pages
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public List<IdNamePair> GetAllPresets(int startIndex = 0, int size = 0)
        {
            if (!presetList.Any())
            {
                return new List<IdNamePair>();
            }
            // ToList takes a snapshot, so paging never runs on the live list. The same rule as
            // GetPresets applies: (0, 0) returns all, and (0, 3) returns the first three presets.
            IEnumerable<EqPreset> result = presetList.ToList();
            if (startIndex != 0 || size != 0)
            {
                result = result.Skip(startIndex).Take(size);
            }
            return result.Select(c => new IdNamePair() { Id = c.Id, Name = c.Name, Type = c.Type }).ToList();
        }

        public List<EqPreset> GetAllEQPresets()
        {
            if (presetList.Any())
            {
                // Returns the internal list itself, so a caller that adds or removes items changes
                // the service's list. Only the empty case gets a fresh list.
                return presetList;
            }
            else
            {
                return new List<EqPreset>();
            }
        }

        /// <summary>
        /// Writes the current preset back to the file it was loaded from, including band values
        /// updated by OnEffectValueChanged.
        /// </summary>
        public void Save()
        {
            var ioConfig = new ConfigIO(currentPreset.FilePath);
            ioConfig.Save(currentPreset, false);
        }

        private void Save(EqPreset preset)
        {
            var ioConfig = new ConfigIO(preset.FilePath);
            ioConfig.Save(preset, false);
        }

        /// <summary>
        /// Counts presets of the given type across the whole list, whatever ConfigType is.
        /// </summary>
        public int GetPresetCountOfCurrentConfigType(PresetType type)
        {
            return this.presetList.Count(p => p.Type == type);
        }
        
        public void LoadPresets(string factoryPresetPath)
        {
           
        }

        public void SetEqBandFrequecies(int[] eqBandFreqs)
        {
            // Replaces the index-to-frequency table by reference. This changes which device band
            // index each frequency maps to in later switches and change events, but the current
            // preset is not reapplied.
            this.EqBandFrequecies = eqBandFreqs;
        }

        /// <summary>
        /// Clears presetList and rebuilds it from disk. An app preset file is copied into the user
        /// folder only when no file of the same name is there, so edited shipped presets survive.
        /// Then every JSON file in the user folder is loaded. If the app folder does not exist,
        /// nothing is copied or loaded and the list stays empty.
        /// </summary>
        private void EnumPresetList()
        {
            //Even empty list, we need to call this function
            this.presetList.Clear();
            string appPresetPath = this.GetAppPresetPath();
            string presetPath = this.GetUserPresetPath();

            if(Directory.Exists(appPresetPath))
            {
                var exsitFiles = Directory.EnumerateFiles(appPresetPath, "*" + PRESET_FILE_EXTENSION, SearchOption.TopDirectoryOnly);
                foreach (string file in exsitFiles)
                {
                    bool exist = false;

                    // The user folder is listed again for each app file, and the check compares
                    // file names only, not contents.
                    var userFolderfiles = Directory.EnumerateFiles(presetPath, "*" + PRESET_FILE_EXTENSION, SearchOption.TopDirectoryOnly);
                    foreach (string userFile in userFolderfiles)
                    {
                        if (Path.GetFileName(userFile).Equals(Path.GetFileName(file)))
                        {
                            exist = true;
                            break;
                        }
                    }

                    if(exist == false)
                       File.Copy(file, presetPath + Path.DirectorySeparatorChar + Path.GetFileName(file), true);
                }

                //list all json files to get presets
                var files = Directory.EnumerateFiles(presetPath, "*" + PRESET_FILE_EXTENSION, SearchOption.TopDirectoryOnly);
                foreach (string file in files)
                {
                    // A file that fails to load comes back null and is skipped.
                    EqPreset preset = EqPreset.FromJson(file);

                    //to fix bug: sw5 have 12db, need to remap 6db to 12db
                    if (preset != null && this.MapTo12dB(preset))
                    {
                        // A remapped preset is saved at once, so its file holds the halved values
                        // from now on.
                        this.Save(preset);
                    }
                    if (preset != null)
                    {
                        this.addToList(preset);
                    }
                }

                this.SortPresetList();
            }
            
            
        }

        //Old platform WE6 has 6dB, it has some products is 12dB
        private bool MapTo12dB(EqPreset preset)
        {
            // Works per settings block. If any band's magnitude is above MaxValue, every band in
            // that block is halved, not only the large ones. Example: bands {18, -4, 6} become {9,
            // -2, 3}, while a block {12, -12} is left alone because the test is strictly greater.
            // Returns true if any block changed.
            bool result = false;
            foreach (var eqSettings in preset.Settings)
            {
                bool isMap = false;
                foreach (var eqBandConfig in eqSettings.Bands)
                {
                    if(Math.Abs(eqBandConfig.Value) > MaxValue)
                    {
                        isMap = true;
                        break;
                    }
                }

                if(isMap)
                {
                    foreach (var eqBandConfig in eqSettings.Bands)
                    {
                        Logger.Debug($"Remap {eqBandConfig.Frequency} {eqBandConfig.Value} ");
                        eqBandConfig.Value = eqBandConfig.Value / 2;
                        Logger.Debug($"To {eqBandConfig.Value} ");

                    }
                    result = true;
                }
            }          
            return result;
        }

        private void InitCurrentPreset()
        {
            // With no presets loaded, nothing is selected or subscribed and currentPreset stays
            // null.
            if (!presetList.Any())
            {
                return;
            }
            // The saved selection for this device wins. Flat is the fallback. If neither exists,
            // the first preset in the list is used.
            this.currentPreset = this.presetList.Find(p => p.Id == UserManager.Instance.UserSettingsIO.GetSelectedEQPreset(device.DeviceName));      
            if (this.currentPreset == null)
            {
                this.currentPreset = this.presetList.Find(p => StorageConstants.FlatPresetId.Equals(p.Id)) ?? this.presetList[0];//set flat as current
            }
           
            // Even a preset restored from user settings goes through the full switch, so its
            // values are pushed to the device and the selection is written back.
            this.SwitchCurrentPreset(this.currentPreset);
        }

        private void SwitchCurrentPreset(EqPreset preset)
        {
            //unsubscribe old preset's event
            UnsubscribeEffectValueChangeEvent();

            currentPreset = preset;
            //get eq settings from current preset
            EqSettings eqSettings = this.currentPreset.Settings.FirstOrDefault(s => s.Type.Equals(this.ConfigType));
            try
            {
                //apply eq settings to physical device if device is connected
                //app.connected is always true now, so we need try catch
                if (eqSettings != null)
                {
                    // Device band index i is tied to EqBandFrequecies[i]. A band whose frequency
                    // is not in the table is never sent, and a table frequency with no band leaves
                    // that device band as it was. Example: with the default table, a 250 Hz band
                    // is sent to index 3.
                    for (int i = 0; i < this.EqBandFrequecies.Length; i++)
                    {
                        EqBandConfig bandConfig = eqSettings.Bands.FirstOrDefault(c => c.Frequency == this.EqBandFrequecies[i]);
                        if (bandConfig != null)
                        {
                            this.feature.SetValue(bandConfig.Value, "GraphicEqBandLevelEffectParameterId", i);
                        }
                    }
                }
            }
            catch (NullReferenceException exception)
            {
                //Just catch excpetion, if device is disconnected, the feature may be null, then throw excpetion  
                Logger.Info("feature is null", exception);
            }
            // The selection is stored under the device name even when pushing values failed, so
            // the next InitCurrentPreset picks this preset.
            UserManager.Instance.UserSettingsIO.SetSelectedEQPreset(device.DeviceName, currentPreset.Id);
            // dispatch preset changed event
            this.PresetChangedEventHandler?.Invoke(this, new PresetEventArgs(device, this.currentPreset.Id));

            //subscribe new preset's event
            SubscribeEffectValueChangeEvent();
        }

        private void addToList(EqPreset preset)
        {
            presetList.Add(preset);
        }

        private void removeFromList(EqPreset preset)
        {
            presetList.Remove(preset);
        }

        /// <summary>
        /// Rebuilds the list as custom presets ordered by Name, then device presets by Order, then
        /// factory presets by Order with Id breaking ties. A preset whose Type is none of these
        /// three is not added back.
        /// </summary>
        private void SortPresetList()
        {
            List<EqPreset> customPresets = presetList.Where(p => p.Type == PresetType.Custom).ToList();
            customPresets.Sort((a, b) => a.Name.CompareTo(b.Name));
            List<EqPreset> devicePresets = presetList.Where(p => p.Type == PresetType.Device).ToList();
            devicePresets.Sort((a, b) =>
            {
                return a.Order.CompareTo(b.Order);
            });
            List<EqPreset> factoryPresets = presetList.Where(p => p.Type == PresetType.Factory).ToList();
            factoryPresets.Sort((a, b) =>
            {
                int result = a.Order.CompareTo(b.Order);
                if (result == 0)
                {
                    return a.Id.CompareTo(b.Id);
                }
                return result;
            });

            presetList.Clear();
            presetList.AddRange(customPresets);
            presetList.AddRange(devicePresets);
            presetList.AddRange(factoryPresets);
        }

        private void UnsubscribeEffectValueChangeEvent()
        {
            // Removing a new delegate built from the same method and target detaches the earlier
            // subscription, because delegate equality compares method and target.
            if (this.Feature != null)
            {
                feature.EffectParameterValueChangedHanlder -=
                    new EffectParameterValueChangedDelegate(OnEffectValueChanged);
            }

        }

        private void SubscribeEffectValueChangeEvent()
        {
            // No subscription is made while the list is empty, matching InitCurrentPreset, which
            // selects nothing in that case.
            if (presetList.Any() && this.Feature != null)
            {
                feature.EffectParameterValueChangedHanlder +=
                    new EffectParameterValueChangedDelegate(OnEffectValueChanged);
            }
        }

        /// <summary>
        /// Mirrors device-side EQ changes into the current preset. A change carrying a band index
        /// and a value updates just that band; any other change rereads every band from the
        /// feature. The file is saved once, and only if some band actually differed.
        /// </summary>
        protected void OnEffectValueChanged(object paramters)
        {
            if (paramters is DevicePropertyChangedEvent devicePropertyChangedEvent)
            {
                IDeviceRepositoryKey repositoryKey = devicePropertyChangedEvent.GetRepositoryKey();

                bool needSave = false;
                // With no current preset, or no block for ConfigType, eqSettings is null and
                // nothing is compared or saved.
                EqSettings eqSettings = currentPreset?.Settings.FirstOrDefault(s => s.Type.Equals(this.ConfigType));
                object param = devicePropertyChangedEvent.GetValue();

                string strEffectParameterId = devicePropertyChangedEvent.GetEffectParameterId();
                //use underlying framework function to fix when mixing the non-graphic EQ, the api may have issues with the concurrent access, 
                // some command returned as not supported or timeout, especially on some legacy device. 

                if (param != null && strEffectParameterId == "GraphicPreAmpEffectParameterId") { return; }// auto correction will trigger the preamp every time
                
                if (eqSettings != null)
                {
                    if (repositoryKey.HasIndex && param != null)
                    {
                        // The repository index is used as a position in EqBandFrequecies; with the
                        // default table, index 0 means the 31 Hz band.
                        needSave = CheckNeedSave(needSave, eqSettings, repositoryKey.Index, param);
                    }
                    else
                    {
                        for (int i = 0; i < this.EqBandFrequecies.Length; i++)
                        {
                            needSave = CheckNeedSave(needSave, eqSettings, i);
                        }
                    }
                }             

                if (needSave)
                {
                    this.Save();
                }
            }
        }

        /// <summary>
        /// Returns needSave unchanged unless this band differs, so calls can be chained over all
        /// bands and any single change makes the result true. A given param must be a boxed float,
        /// since the cast unboxes it; without param the value is read from the feature. A failed
        /// feature call is logged and leaves both the band and the flag as they were.
        /// </summary>
        private bool CheckNeedSave(bool needSave, EqSettings eqSettings, int i, object param=null)
        {
            EqBandConfig bandConfig = eqSettings.Bands.FirstOrDefault(c => c.Frequency == this.EqBandFrequecies[i]);

            if (bandConfig != null)
            {
                try
                {
                    float deviceBandValue;
                    if (param != null)
                    {
                        deviceBandValue = (float)param;
                    }
                    else
                    {
                        deviceBandValue = feature.GetValue<float>("GraphicEqBandLevelEffectParameterId", i);
                    }

                    // Exact float comparison: any difference replaces the stored value. Example:
                    // stored 0 and device 2.5 sets the band to 2.5 and returns true.
                    if (bandConfig.Value != deviceBandValue)
                    {
                        bandConfig.Value = deviceBandValue;
                        needSave = true;
                    }
                }
                catch (FeatureCallFailedException e)
                {
                    Logger.Debug("Failed to call the feature", e);
                }
            }
           
            return needSave;
        }

        /// <summary>
        /// Source of the shipped presets. With no device it is the app's base directory; otherwise
        /// it is the product folder the locator gives for the device name. In both cases the preset
        /// folder is appended.
        /// </summary>
        private string GetAppPresetPath()
        {
            string appPresetPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, EQPRESETS_FOLDER);
            if (device == null)
            {
                return appPresetPath;
            }

            return Path.Combine(productFolderLocator.GetProductFolder(device.DeviceName), EQPRESETS_FOLDER);
        }
        
        /// <summary>
        /// Per-user copy location: per device when one is set, otherwise the shared user products
        /// folder. The folder is created on demand, so callers can enumerate or copy into it
        /// straight away.
        /// </summary>
        private string GetUserPresetPath()
        {
            string userPresetPath = Path.Combine(productFolderLocator.GetUserProductsFolder(), EQPRESETS_FOLDER);
            if (device != null)
            {
                userPresetPath = Path.Combine(productFolderLocator.GetUserProductFolder(device.DeviceName), EQPRESETS_FOLDER);
            }
            if (!Directory.Exists(userPresetPath))
            {
                Directory.CreateDirectory(userPresetPath);
            }

            return userPresetPath;
        }

        /// <summary>
        /// Overwrites the user copy with the shipped file of the same name, reloads it as a new
        /// object and replaces the old one in the list. Only a preset that is current is reapplied.
        /// Callers holding the old EqPreset object keep its old values.
        /// </summary>
        public void RevertFactoryPreset(string presetId)
        {
            EqPreset preset = presetList.FirstOrDefault(p => p.Id.Equals(presetId));
            if (preset == null) { throw new ArgumentOutOfRangeException("Preset to be reverted is not in the list."); }
            if (preset.Type != PresetType.Factory) { throw new InvalidOperationException("Only factory preset can be reverted."); }

            string appPresetPath = this.GetAppPresetPath();
            File.Copy(appPresetPath + Path.DirectorySeparatorChar + Path.GetFileName(preset.FilePath), preset.FilePath, true);

            EqPreset revertedPreset = EqPreset.FromJson(preset.FilePath);
            this.removeFromList(preset);
            this.addToList(revertedPreset);
            this.SortPresetList();
            PresetListChangedEventHandler?.Invoke();
            if (preset.Id == currentPreset.Id)
            {
                // reset current preset
                this.SwitchCurrentPreset(revertedPreset);
            }
        }

        /// <summary>
        /// Overwrites all shipped presets in the user folder and reloads the list, then makes the
        /// flat preset current and pushes it to the device.
        /// </summary>
        public void Restore()
        {
            this.RevertAllPresets();
            this.currentPreset = this.presetList.Find(p => StorageConstants.FlatPresetId.Equals(p.Id));//set flat as current
            this.SwitchCurrentPreset(this.currentPreset);
        }

        /// <summary>
        /// Unlike EnumPresetList, every shipped file is copied over its user copy unconditionally,
        /// and loaded presets are not passed through MapTo12dB. User files with no shipped
        /// counterpart, such as GUID-named custom presets, stay on disk and are reloaded.
        /// </summary>
        private void RevertAllPresets()
        {
            string appPresetPath = this.GetAppPresetPath();
            string presetPath = this.GetUserPresetPath();

            if (Directory.Exists(appPresetPath))
            {
                var files = Directory.EnumerateFiles(appPresetPath, "*" + PRESET_FILE_EXTENSION, SearchOption.TopDirectoryOnly);
                foreach (string file in files)
                {
                    File.Copy(file, presetPath + Path.DirectorySeparatorChar + Path.GetFileName(file), true);
                }

                //Clear list before reloading
                this.presetList.Clear();

                //list all json files to get presets
                var jsonFiles = Directory.EnumerateFiles(presetPath, "*" + PRESET_FILE_EXTENSION, SearchOption.TopDirectoryOnly);
                foreach (string file in jsonFiles)
                {
                    EqPreset preset = EqPreset.FromJson(file);
                    if (preset != null)
                    {
                        this.addToList(preset);
                    }
                }

                this.SortPresetList();
                PresetListChangedEventHandler?.Invoke();
            }
        }
        public float[] GetBandRange()
        {
            return this.BandRange;
        }

        /// <summary>
        /// Like AddCustomPreset, it clones the current preset's file under a GUID name. It then
        /// overwrites the Speaker and Headphone band values with those read from the two device
        /// profiles. It does not switch the current preset or raise PresetChanged, and it returns
        /// the new preset's id, name and type.
        /// </summary>
        public IdNamePair CreateCustomPresetFromDevice(string name, DeviceProfileDataFormat spDataFormat, DeviceProfileDataFormat hpDataFormat)
        {
            string guid = System.Guid.NewGuid().ToString();
            string path = GetUserPresetPath();
            // copy current preset to custom folder
            string newPresetFilePath = path + Path.DirectorySeparatorChar + guid + PRESET_FILE_EXTENSION;
            File.Copy(currentPreset.FilePath, newPresetFilePath, true);
            // create new preset object with config from file
            EqPreset newPreset = EqPreset.FromJson(newPresetFilePath);
            // update new preset object info
            newPreset.Version = EqPreset.VERSION;
            newPreset.Type = PresetType.Custom;
            newPreset.Id = guid;
            newPreset.Name = name;
            newPreset.Order = (long)(DateTime.UtcNow - DateTime.MinValue).TotalMilliseconds;

            // Speaker and headphone settings are found by type and written back at their own
            // positions in Settings. A missing type is skipped.
            EqSettings spSetting = newPreset.Settings.FirstOrDefault(s => s.Type.Equals("Speaker"));
            spSetting = spSetting == null ? null : GetEqSettingsFromDevice(spSetting, spDataFormat);
            if (spSetting != null)
            {
                newPreset.Settings[newPreset.Settings.ToList().IndexOf(spSetting)] = spSetting;
            }
            
            EqSettings hpSetting = newPreset.Settings.FirstOrDefault(s => s.Type.Equals("Headphone"));
            hpSetting = hpSetting == null ? null : GetEqSettingsFromDevice(hpSetting, hpDataFormat);
            if (hpSetting != null)
            {
                newPreset.Settings[newPreset.Settings.ToList().IndexOf(hpSetting)] = hpSetting;
            }
            

            // update info in file
            this.Save(newPreset);
            // update new preset in list
            this.addToList(newPreset);
            this.SortPresetList();
            PresetListChangedEventHandler?.Invoke();
            return new IdNamePair() { Id = newPreset.Id, Name = newPreset.Name, Type = newPreset.Type };
        }

        /// <summary>
        /// The first two profile parameters are skipped: band i takes Parameters[i + 2]. The
        /// profile must hold exactly two more entries than there are bands, otherwise null is
        /// returned and the caller keeps that block as copied. Example: Number 12 with 10 bands
        /// maps Parameters[2] through [11] to bands 0 through 9. The passed settings object is
        /// changed in place and returned.
        /// </summary>
        private EqSettings GetEqSettingsFromDevice(EqSettings setting, DeviceProfileDataFormat dataFormat)
        {
            if (dataFormat.Number - 2 != setting.Bands.Count)
            {
                return null;
            }
            EqSettings result = setting;
            for(int i=0; i < result.Bands.Count; i++)
            {
                result.Bands[i].Value = dataFormat.Parameters[i + 2].Value;
            }

            return result;
        }
        /// <summary>
        /// Same flow as RemoveCustomPreset, except that the fallback for a removed current preset
        /// is the caller's defaultPresetId instead of the flat preset.
        /// </summary>
        public void RemoveSlotPreset(string presetId, string defaultPresetId)
        {
            EqPreset preset = presetList.FirstOrDefault(p => p.Id.Equals(presetId));
            if (preset == null)
            {
                throw new ArgumentOutOfRangeException("Preset to be deleted is not in the list.");
            }
            if (preset.Type == PresetType.Factory)
            {
                throw new InvalidOperationException("Factory preset cannot be deleted.");
            }
            //check current preset to be removed, 
            if (preset.Id.Equals(currentPreset.Id) && presetList != null && presetList.Any())
            {
                EqPreset flatPreset = presetList.FirstOrDefault(p => defaultPresetId.Equals(p.Id));
                if (flatPreset != null)
                {
                    this.SwitchCurrentPreset(flatPreset);
                }
                else
                {
                    EqPreset firstPreset = presetList.FirstOrDefault(p => p != preset);
                    if (firstPreset != null)
                    {
                        this.SwitchCurrentPreset(firstPreset);//set first preset as current
                    }
                }
            }
            this.removeFromList(preset);
            PresetListChangedEventHandler?.Invoke();
            File.Delete(preset.FilePath);
        }
    }
}
