using System;
using System.Collections.Generic;
using System.Linq;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.HIDMgr;
using CTHIDRpALibrary;

namespace Talrerio.Platform.Storage.Preset.Eq
{
    public class EqPresetService : IPresetService
    {
        private HIDControl hidCtrl = null;
        private const uint ProfileIfoEx_GenreBitwiseMask_Bit0_Reserved = 0x0;
        private const uint ProfileIfoEx_GenreBitwiseMask_Bit1_Speaker = 0x0;
        private const uint ProfileIfoEx_GenreBitwiseMask_Bit1_Headphone = 0x2;

        /// <summary>
        /// Used to differentiate between INVALID_LAST_PRESET and no last preset.
        /// </summary>
        public const string INVALID_LAST_EQ_PRESET = "69AA764C-9DF2-400B-8549-6FE69C84A40A--F9109C38-1FC9-44A7-9441-A116E1843B85";

        public int[] EqBandFrequecies = new int[] { 31, 62, 125, 250, 500, 1000, 2000, 4000, 8000, 16000 };
        
        /// <summary>
        /// Max and min value for EQ bands.
        /// </summary>
        public static float MaxValue = 24;
        public static float MinValue = -24;
        public float[] BandRange = new float[] {MinValue, MaxValue};

        /// <summary>
        /// The name of the EQ effect.
        /// </summary>
        protected string EqEffectId = "GraphicEqBandLevelEffectParameterId";

        /// <summary>
        /// A list holds all presets of the device.
        /// </summary>
        private List<PresetConfig<EqSettings>> eqConfig;

        /// <summary>
        /// The device object.
        /// </summary>
        protected Device device;

        /// <summary>
        /// The preset service support.
        /// </summary>
        private IAggregatedFeature feature;

        /// <summary>
        /// The id of the section for the persisting customized presets in user settings.
        /// </summary>
        private string sectionId;

        /// <summary>
        /// Sets the type of configuration, which is either speaker or headphone config. Only default value of "Common" 
        /// is used for all other devices except AE5
        /// </summary>
        private string configType = "Common";

        //note: Allow the fallback to last user set preset or custom. Previously, this is default to false
        private const bool bFallbackToCustom = false;

       
        protected string lastPresetSetByUser = string.Empty;
        protected string currentPresetId = string.Empty;
        private string strFactoryPresetPath = string.Empty;


        //this is used to hold if the profile is not yet populated with correct data
        private bool bPresetDirty = false;

        /// <summary>
        /// A constructor that takes a feature as a parameter.
        /// </summary>
        public EqPresetService(Device device, string sectionId, IAggregatedFeature feature)
        {
            this.device = device;
            this.sectionId = sectionId;
            this.feature = feature;
        }

        public EqPresetService(Device device, string sectionId)
        {
            this.device = device;
            this.sectionId = sectionId;
            InitializeHIDcontrol();
        }

        public void LoadPresets(string factoryPresetPath)
        {
            // Loading happens only once. A second call with a different path is ignored while
            // presets exist.
            if (eqConfig != null && eqConfig.Count > 0)
            {
                return;
            }

            // The last selection is read before the presets so that FindClosestPresetId can prefer
            // it when matching.
            lastPresetSetByUser = GetSelectedPreset();
            this.strFactoryPresetPath = factoryPresetPath; 

            ReadPresetsFromFile(strFactoryPresetPath);


            // eqConfig is always non-null after ReadPresetsFromFile, so the subscription always
            // happens here.
            if (eqConfig != null)
            {
                SubscribeEffectValueChangeEvent();
            }
        }

        /// <summary>
        /// Init EQ presets from .xml files.
        /// </summary>
        /// <param name="factoryPresetPath">The file path of EQ factory presets.</param>
        private void ReadPresetsFromFile(string factoryPresetPath)
        {
            // The list is rebuilt from scratch: factory presets first, then custom ones. Callers
            // that reread it lose any unsaved in-memory changes, and preset indexes can shift.
            eqConfig = new List<PresetConfig<EqSettings>>();

            //2. Get the factory presets.
            var factoryPresets = LoadPresetsFromFile(factoryPresetPath);
            if (factoryPresets != null && factoryPresets.Presets != null)
            {
                eqConfig.AddRange(factoryPresets.Presets);
            }

            //3. Get the custom presets.
            var customPresets = UserManager.Instance.UserSettingsIO.GetCustomPresets<EqSettings>(this.device.DeviceName, this.sectionId);
            if (customPresets != null && customPresets.Presets != null)
            {
                eqConfig.AddRange(customPresets.Presets);

                //Replace factory presets if any of the customized presets has the CustomOverwriteFactory flag.
                for (int i = 0; i < customPresets.Presets.Count; i++)
                {
                    if (customPresets.Presets[i].Type == PresetType.CustomOverwriteFactory)
                    {
                        ReplaceFactoryPresets(customPresets.Presets[i].Id);
                    }
                }
            }
        }

        /// <summary>
        /// Replace factory presets with the given preset.
        /// </summary>
        private void ReplaceFactoryPresets(string presetId)
        {
            // Only the first factory entry with this id is removed, compared case-insensitively.
            // Custom entries with the same id are kept. Iterating backwards keeps the indexes
            // valid during removal.
            for (int i = eqConfig.Count - 1; i >= 0; i--)
            {
                if (string.Equals(eqConfig[i].Id, presetId, StringComparison.OrdinalIgnoreCase) && eqConfig[i].Type == PresetType.Factory)
                {
                    eqConfig.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Restore the factory preset with the given preset id.
        /// </summary>
        private void RestoreFactoryPresets(string presetId)
        {
            if (string.IsNullOrEmpty(this.strFactoryPresetPath))
            { 
                return;
            }

            // The factory file is reread. A matching preset is appended at the end of eqConfig,
            // not at its original position.
            var factoryPresets = LoadPresetsFromFile(this.strFactoryPresetPath);

            for (int i = 0; i < factoryPresets.Presets.Count; i++)
            {
                if (string.Equals(factoryPresets.Presets[i].Id, presetId, StringComparison.OrdinalIgnoreCase))
                {
                    eqConfig.Add(factoryPresets.Presets[i]);
                    break;
                }
            }
        }

        private string GetOtherConfigType()
        {
            // Any config type other than "Speaker", including the default "Common", maps to
            // "Speaker".
            return (this.configType == "Speaker") ? "Headphone" : "Speaker";
        }

        /// <summary>
        /// Set the preset by specified preset id.
        /// </summary>
        /// <param name="name">The id of a preset.</param>
        public void SetPreset(string presetId)
        {

            //check to see if the last preset needs to be saved
            if (bPresetDirty && !string.IsNullOrEmpty(this.lastPresetSetByUser))
            {
                this.OverwritePreset(this.lastPresetSetByUser);
            }

            if (this.eqConfig == null)
            {
                return;
            }

            //find the preset that the user requests
            PresetConfig<EqSettings> thePreset = this.eqConfig.FirstOrDefault(p => p.Id == presetId);

            //if user request a preset that does not exist, switch to default
            if (thePreset == null)
            {
                presetId = StorageConstants.FlatPresetId;
                thePreset = this.eqConfig.FirstOrDefault(p => p.Id == presetId);
            }

            //save the current preset id
            this.CurrentPresetId = presetId;

            //select the preset if we found it
            if (this.feature != null)
            {
                // When the preset has no entry for the active config type, the other type's bands
                // are copied and stored under the active type. The result is saved, so the
                // fallback is built only once per preset.
                EqSettings eqPresetSetting = thePreset.Settings.ContainsKey(this.configType) ? thePreset.Settings[this.configType] : null;
                if (eqPresetSetting == null)
                {
                    EqSettings otherEqPresetSetting = thePreset.Settings.ContainsKey(this.GetOtherConfigType()) ? thePreset.Settings[this.GetOtherConfigType()] : null;
                    if (otherEqPresetSetting == null)
                    {
                        return;
                    }

                    //cache the preset
                    eqPresetSetting = new EqSettings();
                    // If the other config type has fewer bands than EqBandFrequecies, SetPreset
                    // returns without applying anything. By then CurrentPresetId has already been
                    // updated.
                    for (int i = 0; i < this.EqBandFrequecies.Length; i++)
                    {
                        if (i >= otherEqPresetSetting.Bands.Count)
                        {
                            return;
                        }

                        var eqBand = new EqBandConfig()
                        {
                            Value = otherEqPresetSetting.Bands[i].Value,
                            Frequency = EqBandFrequecies[i]
                        };

                        eqPresetSetting.Bands.Add(eqBand);
                    }

                    eqPresetSetting.Unit = StorageConstants.DefaultUnit;
                    thePreset.Settings.Add(this.configType, eqPresetSetting);
                    this.Save();
                }


                //invalidate so if the next op does not finish, then we know something went wrong
                this.lastPresetSetByUser = INVALID_LAST_EQ_PRESET;

               
                List<float> tempValues = new List<float>();

                for (int i = 0; i < this.EqBandFrequecies.Length; i++)
                {
                    Console.WriteLine("set preset");
                    // Bands are looked up by frequency. A frequency missing from the preset leaves
                    // that device band untouched and is not added to tempValues, so tempValues can
                    // be shorter than the band count.
                    var eqBand = eqPresetSetting.Bands.FirstOrDefault(c => c.Frequency == EqBandFrequecies[i]);

                    if (eqBand != null)
                    {
                        // The band index passed to SetValue is the position in EqBandFrequecies,
                        // not the position in the preset's band list.
                        this.feature.SetValue(eqBand.Value, EqEffectId, i);
                        tempValues.Add(eqBand.Value);
                    }
                }

                // Only for the Katana device, the other config type's bands are also pushed to
                // firmware. The active type is written through the feature and the inactive one
                // through HID.
                if (this.device.DeviceName == "Katana")
                {
                    string otherConfigType = this.GetOtherConfigType();
                    if (thePreset.Settings.ContainsKey(otherConfigType))
                    {
                        SetAvengerEQ(thePreset.Settings[otherConfigType], otherConfigType);
                    }
                }

                //we have no changes
                this.lastPresetSetByUser = presetId;

                //lastly mark that this preset is the one that the user currently is using. 
                SetSelectedPreset(tempValues);
            }
        }

        protected virtual string GetSelectedPreset()
        {
            return UserManager.Instance.UserSettingsIO.GetSelectedEQPreset(this.device.DeviceName);
        }

        protected virtual void SetSelectedPreset(List<float> tempValues = null)
        {
                UserManager.Instance.UserSettingsIO.SetSelectedEQPreset(this.device.DeviceName, this.lastPresetSetByUser);

                if (tempValues != null)
                {
                    UserManager.Instance.UserSettingsIO.SetLastEqBandsValue(device.DeviceName, tempValues);
                }
        }

        /// <summary>
        /// ADD for AE7,Katana, Avenger. This hidControl object is used for calling SPI commands.
        /// </summary>
        private void InitializeHIDcontrol()
        {
            // The HID control and the active-profile callback exist only for the Katana device.
            // For every other device, hidCtrl stays null and firmware writes return false.
            if (this.device.DeviceName == "Katana")
            {
                if (this.hidCtrl == null)
                {
                    uint vendorID = 0x041E;
                    uint productID = 0x3247;
                    this.hidCtrl = HIDDeviceManager.Instance.GetHIDControl(vendorID, productID, false);
                }

                if (this.hidCtrl != null)
                {
                    this.hidCtrl.SetCBFnActiveProfile(this.cbActiveProfile);
                }
            }
        }

        /// <summary>
        /// A profile switch on the hardware makes the remembered selection stale. The sentinel is
        /// stored so the next lookup re-matches against the live values.
        /// </summary>
        public void cbActiveProfile(uint nActiveProfileIndex)
        {
            Util.PrintDebug("EQService cbActiveProfile, SlotIndex=" + nActiveProfileIndex.ToString());
            this.ClearLastPresetOption(INVALID_LAST_EQ_PRESET);
        }

        /// <summary>
        /// Katana Implementation only: This api sets eq settings to firmware.
        /// </summary>
        /// <param name="setting"></param>
        private void SetAvengerEQ(EqSettings setting, string strConfigType)
        {
            if (setting == null)
            {
                return;
            }

            var miscellaneousCommandList = new List<VT1728I2CPASSTHROUGHSCPCOMMANDPARAM>();

            // One command is built per band. Band i maps to param type 98 + i, so with 10 bands
            // the param types run 98..107. setting.Bands must hold at least as many entries as
            // EqBandFrequecies.
            for (int i = 0; i < this.EqBandFrequecies.Length; i++)
            {
                var paramType = (VT1728MALCOLMSCPQUERY_ParamType)(98 + i);

                this.AddMiscellaneousSingleCommandToList(paramType, VT1728MALCOLMSCPQUERY_SourceID.SPEAKEREQ_BAND2_GAIN, setting.Bands[i].Value, ref miscellaneousCommandList);
            }

            // Anything other than "Headphone" gets the speaker mask.
            uint dwGenreBitwiseMask = (strConfigType == "Headphone") ? ProfileIfoEx_GenreBitwiseMask_Bit1_Headphone : ProfileIfoEx_GenreBitwiseMask_Bit1_Speaker;

            this.SaveProfileDetailToFirmwareEx(dwGenreBitwiseMask, ref miscellaneousCommandList);
        }

        private void AddMiscellaneousSingleCommandToList(VT1728MALCOLMSCPQUERY_ParamType paramType, VT1728MALCOLMSCPQUERY_SourceID sourceID, float AFloat, ref List<VT1728I2CPASSTHROUGHSCPCOMMANDPARAM> AMiscellaneousCommandList)
        {
            VT1728I2CPASSTHROUGHSCPCOMMANDPARAM strMiscellaneousSCPcommandParam = new VT1728I2CPASSTHROUGHSCPCOMMANDPARAM();
            strMiscellaneousSCPcommandParam.paramType = paramType;
            strMiscellaneousSCPcommandParam.paramSrcID = sourceID;
            strMiscellaneousSCPcommandParam.flValue = AFloat;

            AMiscellaneousCommandList.Add(strMiscellaneousSCPcommandParam);
        }


        /// <summary>
        /// Returns false when no HID control exists or the active profile could not be read.
        /// Otherwise it returns the result of SetProfileDataEx.
        /// </summary>
        private bool SaveProfileDetailToFirmwareEx(uint dwGenreBitwiseMask, ref List<VT1728I2CPASSTHROUGHSCPCOMMANDPARAM> miscellaneousCommandList)
        {
            bool bSaveSuccessful = false;

            if (hidCtrl == null)
            {
                return bSaveSuccessful;
            }

            uint slotId = 0x0;
            bool withUserConfirm = false;
            //Get currently Active Profile SlotID
            if (hidCtrl.GetActiveProfile(ref slotId, ref withUserConfirm))
            {
                //if no active profile, send to Slot5 to store as hidden slot.
                if (slotId == 0x0)
                {
                    slotId = 0x5;
                }

                //update EQsettings to the slot
                bSaveSuccessful = hidCtrl.SetProfileDataEx(slotId, dwGenreBitwiseMask, ref miscellaneousCommandList);
            }

            return bSaveSuccessful;
        }

        /// <summary>
        /// Get the list of presets of the specified type.
        /// </summary>
        /// <param name="type">The type of the preset.</param>
        /// <param name="startIndex">The list starts with index number.</param>
        /// <param name="size">The count of the list.</param>
        /// <returns>The list of preset names in a string type.</returns>
        public List<IdNamePair> GetPresets(PresetType type, int startIndex = 0, int size = 0)
        {
            if (eqConfig == null)
            {
                return new List<IdNamePair>();
            }

            var presets = eqConfig.Where(p => p.Type == type && p.Settings.ContainsKey(configType));

            //Paging
            if (startIndex != 0 || size != 0) 
            {
                presets = presets.Skip(startIndex).Take(size);
            }

            return presets.Select(c => new IdNamePair()
            {
                Id = c.Id,
                Name = c.Name,
                Type = c.Type
            }).ToList();
        }


        public void AddCustomPreset(string name)
        {
            AddCustomPreset(name, Guid.NewGuid().ToString(), PresetType.Custom);
        }

        public void AddCustomPreset(string name, string presetId, PresetType presetType)
        {
            if (eqConfig == null)
            {
                return;
            }

            //1. Remove the existed custom presets that has the same id.
            var existed = eqConfig.FirstOrDefault(c => c.Type == PresetType.Custom && string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
            if (existed != null)
            {
                eqConfig.Remove(existed);
            }

            existed = eqConfig.FirstOrDefault(c => c.Type == PresetType.CustomOverwriteFactory && string.Equals(c.Id, presetId, StringComparison.OrdinalIgnoreCase));
            if (existed != null)
            {
                eqConfig.Remove(existed);
            }

            string theOtherConfigType = this.GetOtherConfigType();

            //2. Copy existed settings if it is a default preset with specified preset id.
            PresetConfig<EqSettings> existedPreset = eqConfig.FirstOrDefault(c => string.Equals(c.Id, currentPresetId, StringComparison.OrdinalIgnoreCase) && c.Settings.ContainsKey(this.configType) && c.Settings.ContainsKey(theOtherConfigType));
            if (existedPreset != null)
            {
                PresetConfig<EqSettings> newPreset = new PresetConfig<EqSettings>();
                newPreset.Settings = new Dictionary<string, EqSettings>();

                EqSettings eqSetting = existedPreset.Settings[this.configType];
                // Deep copies keep later edits to the new preset from changing the source preset's
                // band lists.
                EqSettings deepCopyEqSetting = new EqSettings(eqSetting);
                newPreset.Settings.Add(this.configType, deepCopyEqSetting);

                eqSetting = existedPreset.Settings[theOtherConfigType];
                deepCopyEqSetting = new EqSettings(eqSetting);
                newPreset.Settings.Add(theOtherConfigType, deepCopyEqSetting);

                newPreset.Name = name;
                newPreset.Id = presetId;
                newPreset.Type = presetType;
                eqConfig.Add(newPreset);
                this.bPresetDirty = false;
            }
            else
            {
                //3. Create a new custom preset.
                var settings = GeneratePresetConfig(feature);

                PresetConfig<EqSettings> newPreset = new PresetConfig<EqSettings>();
                newPreset.Settings = new Dictionary<string, EqSettings>();

                EqSettings deepCopySettings = new EqSettings(settings);
                newPreset.Settings.Add(this.configType, deepCopySettings);

                // A separate copy is made so the two config types do not share one band list.
                deepCopySettings = new EqSettings(settings);
                newPreset.Settings.Add(theOtherConfigType, deepCopySettings);

                newPreset.Name = name;
                newPreset.Id = presetId;
                newPreset.Type = presetType;
                eqConfig.Add(newPreset);
                this.bPresetDirty = false;
            }

            // Replace factory presets if any of the preset has the specified preset id.
            if (presetType == PresetType.CustomOverwriteFactory)
            {
                ReplaceFactoryPresets(presetId);
            }

            if (PresetListChangedEventHandler != null)
            {
                PresetListChangedEventHandler();
            }

            Save();

            //in either case, we save the new eq settings to be default

            //apply the preset
            CurrentPresetId = presetId;

            if (PresetChangedEventHandler != null)
            {
                PresetChangedEventHandler(this, new PresetEventArgs(device, CurrentPresetId));
            }

            this.lastPresetSetByUser = presetId;
            SetSelectedPreset();
        }

        /// <summary>
        /// save the current eq setting to user preset, which overwrites the previous data
        /// </summary>
        /// <param name="presetId"></param>
        public void OverwritePreset(string presetId)
        {
            if (this.eqConfig == null)
            {
                return;
            }

            // The sentinel is not a real preset, and writing to it would create nothing useful.
            if (presetId == INVALID_LAST_EQ_PRESET)
            {
                return;
            }

            PresetConfig<EqSettings> thePreset = this.eqConfig.FirstOrDefault(c => string.Equals(c.Id, presetId, StringComparison.OrdinalIgnoreCase));
            if (thePreset != null)
            {
                Util.PrintDebug("OverwritePreset: " + presetId);
                var settings = GeneratePresetConfig(this.feature);
                string name = thePreset.Name;
                // A factory preset is never edited in place. A CustomOverwriteFactory copy is
                // created so that Save, which skips Factory entries, persists it.
                bool bFactoryType = thePreset.Type == PresetType.Factory;
                var overrideType = bFactoryType ? PresetType.CustomOverwriteFactory : thePreset.Type;

                if (overrideType == thePreset.Type)
                {
                    if (thePreset.Settings.ContainsKey(this.configType))
                    {
                        // An existing custom preset gets the live settings object directly,
                        // without a copy.
                        thePreset.Settings[this.configType] = settings;
                    }
                    else
                    {
                        thePreset.Settings.Add(this.configType, settings);
                    }
                    

                    this.Save();

                    // Fire list changed event handler to notify the callback that the preset list is changed. (ex. masking preset default values)
                    if (PresetListChangedEventHandler != null)
                    {
                        PresetListChangedEventHandler();
                    }
                }
                else
                {
                    PresetConfig<EqSettings> newPreset = new PresetConfig<EqSettings>();
                    newPreset.Settings = new Dictionary<string, EqSettings>();

                    var deepCopySettings = new EqSettings(settings);
                    newPreset.Settings.Add(this.configType, deepCopySettings);

                    newPreset.Name = name;
                    newPreset.Id = presetId;
                    newPreset.Type = overrideType;
                    eqConfig.Add(newPreset);
                    this.bPresetDirty = false;

                    if (bFactoryType)
                    {
                        string otherConfigType = this.GetOtherConfigType();

                        if (thePreset.Settings.ContainsKey(otherConfigType))
                        {
                            EqSettings otherEqPresetSetting = new EqSettings();
                            // Only the active type comes from the device. The other config type is
                            // copied from the factory preset so both setups stay available. A
                            // short band list returns early, skipping the save.
                            for (int i = 0; i < this.EqBandFrequecies.Length; i++)
                            {
                                if (i >= thePreset.Settings[otherConfigType].Bands.Count)
                                {
                                    return;
                                }

                                 var eqBand = new EqBandConfig()
                                 {
                                     Value = thePreset.Settings[otherConfigType].Bands[i].Value,
                                     Frequency = EqBandFrequecies[i]
                                 };
                                 otherEqPresetSetting.Bands.Add(eqBand);
                            }

                            otherEqPresetSetting.Unit = StorageConstants.DefaultUnit;
                            newPreset.Settings.Add(otherConfigType, otherEqPresetSetting);
                        }
                        

                        //NB: Remove the existed factory preset from GetFeaturePresetConfig() 
                        eqConfig.Remove(thePreset);
                        ReplaceFactoryPresets(presetId);
                    }

                    this.Save();

                    // Fire list changed event handler to notify the callback that the preset list is changed. (ex. masking preset default values)
                    if (PresetListChangedEventHandler != null)
                    {
                        PresetListChangedEventHandler();
                    }
                }
            }
        }

        /// <summary>
        /// Get all of the presets, including factory presets, custom presets and last used presets(not show in UI).
        /// </summary>
        /// <returns></returns>
        public List<IdNamePair> GetAllPresets(int startIndex = 0, int size = 0)
        {
            if (eqConfig != null)
            {
                IEnumerable<PresetConfig<EqSettings>> presets;

                // Zero for both arguments means no paging. Unlike GetPresets, this includes every
                // type and every config type.
                if (startIndex == 0 && size == 0)
                {
                    presets = eqConfig;
                }
                else
                {
                    presets = eqConfig.Skip(startIndex).Take(size);
                }
                return presets.Select(c => new IdNamePair
                {
                    Id = c.Id,
                    Name = c.Name,
                    Type = c.Type
                }).ToList();
            }

            return new List<IdNamePair>();

        }

        /// <summary>
        /// Save all of the preset as a list of PresetsConfig.
        /// </summary>
        public void Save()
        {
            //Only save custom eq presets.
            PresetsConfig<EqSettings> configFile = new PresetsConfig<EqSettings>();
            // Factory presets come from the factory file on every load, so only the custom and
            // overwrite entries are stored in user settings.
            configFile.Presets = eqConfig.Where(c => c.Type != PresetType.Factory).ToList();
            UserManager.Instance.UserSettingsIO.UpdateCustomPresets(this.device.DeviceName, this.sectionId, configFile);
        }

        public void RemoveCustomPreset(string presetId)
        {
            if (this.eqConfig == null)
            {
                return;
            }

            // Only non-factory presets can be removed, and the id match here is case-sensitive.
            if (eqConfig.Any(c => c.Type != PresetType.Factory && c.Id == presetId))
            {
                string presetToSwitchTo = "";
                //remove the custom preset
                PresetConfig<EqSettings> tobeDeleted = eqConfig.First(c => c.Type != PresetType.Factory && c.Id == presetId);
                if (tobeDeleted != null)
                {
                    //find which preset to switch to after deleting the custom preset   
                    int idx = eqConfig.IndexOf(tobeDeleted);
                    // The next preset in the list is selected, wrapping to the first when the last
                    // entry is removed. The target is chosen before removal, so it is never the
                    // deleted preset itself.
                    if (idx >= (eqConfig.Count - 1))
                    {
                        presetToSwitchTo = eqConfig[0].Id;
                    }
                    else
                    {
                        presetToSwitchTo = eqConfig[idx + 1].Id;
                    }

                    //delete preset
                    PresetType deletedType = tobeDeleted.Type;
                    eqConfig.Remove(tobeDeleted);
                    ClearLastPresetOption(INVALID_LAST_EQ_PRESET);

                    //save the custom preset list
                    Save();

                    // Rereading brings back the factory preset that this overwrite had hidden.
                    if (deletedType == PresetType.CustomOverwriteFactory)
                    {
                        //note: rereading causes the preset idx to be shifted
                        this.ReadPresetsFromFile(this.strFactoryPresetPath);
                    }
                }

                //fire call back to update the presets list
                if (PresetListChangedEventHandler != null)
                {
                    PresetListChangedEventHandler();
                }

                // Switching to a preset also persists it as the last user selection.
                if (!string.IsNullOrEmpty(presetToSwitchTo))
                {
                    //set the preset
                    SetPreset(presetToSwitchTo);
                }
            }
        }

        /// <summary>
        /// Revert factory presets by the specified preset id.
        /// </summary>
        /// <param name="presetId">A preset id.</param>
        public void RevertFactoryPreset(string presetId, bool bSetValue = true)
        {
            if (this.eqConfig == null)
            {
                return;
            }

            // Reverting applies only when a non-factory preset with this id exists. Otherwise
            // nothing happens, not even a SetPreset.
            if (eqConfig.Any(c => c.Type != PresetType.Factory && c.Id == presetId))
            {
                //remove the custom preset
                PresetConfig<EqSettings> tobeDeleted = eqConfig.First(c => c.Type != PresetType.Factory && c.Id == presetId);
                if (tobeDeleted != null)
                {
                    //delete preset
                    PresetType deletedType = tobeDeleted.Type;
                    eqConfig.Remove(tobeDeleted);

                    //save the custom preset list
                    Save();

                    if (deletedType == PresetType.CustomOverwriteFactory)
                    {
                        //note: rereading causes the preset idx to be shifted
                        this.ReadPresetsFromFile(this.strFactoryPresetPath);
                    }
                }

                if (bSetValue)
                {
                    // The dirty flag is cleared so SetPreset does not write the live values back
                    // into the preset being reverted.
                    bPresetDirty=false;
                    SetPreset(presetId);
                }

                //fire call back to update the presets list
                if (PresetListChangedEventHandler != null)
                {
                    PresetListChangedEventHandler();
                }
            }
        }

        public void RevertAllFactoryPresets()
        {
            bool dirty = false;
            this.ClearLastPresetOption(INVALID_LAST_EQ_PRESET);

            // Removal runs from the back so the indexes stay valid. Saving before rereading keeps
            // the removed overwrites from being loaded again.
            for (int i = eqConfig.Count - 1; i >= 0; i--)
            {
                if (eqConfig[i].Type == PresetType.CustomOverwriteFactory)
                {
                    eqConfig.RemoveAt(i);
                    dirty = true;
                }
            }

            if (dirty)
            {
                Save();
                this.ReadPresetsFromFile(this.strFactoryPresetPath);

                if (PresetListChangedEventHandler != null)
                {
                    PresetListChangedEventHandler();
                }
            }

        }

        /// <summary>
        /// Stores the given id as the last user selection in memory and in user settings. The
        /// default is the sentinel, which marks the selection as needing a re-match.
        /// </summary>
        public void ClearLastPresetOption(string strFallbackPreset = INVALID_LAST_EQ_PRESET)
        {
            this.lastPresetSetByUser = strFallbackPreset;
            SetSelectedPreset();
        }

        /// <summary>
        /// Get total preset count
        /// </summary>
        public int TotalPresetCount
        {
            get
            {
                return eqConfig.Count;
            }
        }


        /// <summary>
        /// Get total preset count
        /// </summary>
        public int GetPresetCountOfCurrentConfigType(PresetType type)
        {
            // Any type other than Factory counts only Custom presets, so CustomOverwriteFactory
            // entries are never counted here.
            if (type == PresetType.Factory)
            {
                return eqConfig.Count(c => c.Type == PresetType.Factory && c.Settings.ContainsKey(this.configType));
            }
            else
            {
                return eqConfig.Count(c => c.Type == PresetType.Custom && c.Settings.ContainsKey(this.configType));
            }
        }

        /// <summary>
        /// Get current preset id.
        /// </summary>
        public string CurrentPresetId
        {
            get
            {
                // An empty id triggers a match against the live device values. That match can
                // apply or overwrite a preset as a side effect.
                if (string.IsNullOrEmpty(this.currentPresetId))
                {
                    this.currentPresetId = FindClosestPresetId(); //Find current preset only when device is first loaded.
                }

                return this.currentPresetId;
            }
            protected set
            {
                this.currentPresetId = value;
            }
        }

        /// <summary>
        /// Config type parameter that denotes if it is speaker or headphone EQ config.
        /// </summary>
        public string ConfigType
        {
            set
            {
                // Setting the same type again does nothing. A change clears the stored selection
                // first, so the lookup below re-matches under the new type.
                if (this.configType != value)
                {
                    //1. clear the last user selected preset
                    ClearLastPresetOption(INVALID_LAST_EQ_PRESET);
  
                    //2. perform the switch
                    this.configType = value;

                    if (this.eqConfig == null)
                    {
                        return;
                    }

                    if (PresetListChangedEventHandler != null)
                    {
                        PresetListChangedEventHandler();
                    }

                    CurrentPresetId = FindClosestPresetId();

                    // The sentinel never leaves through the event; an empty id is published
                    // instead.
                    if (CurrentPresetId == INVALID_LAST_EQ_PRESET)
                    {
                        CurrentPresetId = "";
                    }

                    if (PresetChangedEventHandler != null)
                    {
                        PresetChangedEventHandler(this, new PresetEventArgs(device, CurrentPresetId));
                    }
                }
            }
            get
            {
                return this.configType;
            }
        }

        /// <summary>
        /// Get or set the feature that provides EQ service..
        /// </summary>
        public IAggregatedFeature Feature
        {
            set
            {
                // The handler is moved from the old feature to the new one, so events are never
                // received from both. The change is then announced immediately.
                UnsubscribeEffectValueChangeEvent();
                feature = value;
                SubscribeEffectValueChangeEvent();
                OnEffectValueChanged(null);
            }
            get
            {
                return feature;
            }
        }

        /// <summary>
        /// Handle event, fires when the preset has been changed. 
        /// </summary>
        public event EventHandler<PresetEventArgs> PresetChangedEventHandler;
        public event PresetListChangedEvent PresetListChangedEventHandler;


        /// <summary>
        /// If the device doesn't have 10 bands, set its own EQ Band Frequencise before initialization.
        /// </summary>
        public void SetEqBandFrequecies(int[] eqBandFreqs)
        {
            // The band list must be set before presets are loaded or matched, since every loop is
            // bounded by its length.
            this.EqBandFrequecies = eqBandFreqs;
        }

        /// <summary>
        /// Save default custom preset.
        /// </summary>
        private void SaveDefaultCustomPreset()
        {
            string presetId = StorageConstants.DefaultCustomId;

            // Generate new EQ settings.
            var newPreset = GeneratePresetConfig(feature);

            // Update an existed custom preset.
            if (eqConfig.Any(c => c.Type == PresetType.Custom && c.Id == presetId))
            {
                var existedCustom = eqConfig.First(c => c.Type == PresetType.Custom && c.Id == presetId);

                if (existedCustom.Settings.ContainsKey(this.configType))
                {
                    existedCustom.Settings[this.configType] = newPreset;
                }
                else
                {
                    existedCustom.Settings.Add(this.configType, newPreset);

                    if (PresetListChangedEventHandler != null)
                    {
                        PresetListChangedEventHandler();
                    }
                }
            }
            else
            {
                //Create a custom preset.
                PresetConfig<EqSettings> configuration = new PresetConfig<EqSettings>()
                {
                    Settings = new Dictionary<string, EqSettings>() {{this.configType, newPreset}},
                    Type = PresetType.Custom,
                    Id = presetId,
                    Name = presetId
                };

                eqConfig.Add(configuration);
                this.bPresetDirty = false;

                if (PresetListChangedEventHandler != null)
                {
                    PresetListChangedEventHandler();
                }
            }

            Save();
        }

        /// <summary>
        /// When effect value updated, set the preset information in the preset service.
        /// </summary>
        /// <param name="paramters"></param>
        protected void OnEffectValueChanged(object paramters)
        {
            if (feature == null)
            {
                return;
            }

            // The preset is re-matched against the live values on every change, and the sentinel
            // is hidden from listeners.
            CurrentPresetId = FindClosestPresetId();

            if (CurrentPresetId == INVALID_LAST_EQ_PRESET)
            {
                CurrentPresetId = "";
            }

            if (PresetChangedEventHandler != null)
            {
                PresetChangedEventHandler(this, new PresetEventArgs(device, CurrentPresetId));
            }
        }

        protected string FindClosestPresetId()
        {
            if (eqConfig == null || eqConfig.Count == 0 || feature == null)
            {
                return string.Empty;
            }

            string presetId = string.Empty;

            List<float> effectValues = new List<float>();

            // Every band is read from the feature, and only values within MinValue..MaxValue are
            // kept. If any band is out of range, effectValues ends up shorter than
            // EqBandFrequecies, and the preset is then taken from lastPresetSetByUser without any
            // matching.
            for (int i = 0; i < this.EqBandFrequecies.Length; i++)
            {
                float bandVal = feature.GetValue<float>(EqEffectId, i);

                if (IsBandValueValid(bandVal))
                {
                    effectValues.Add(feature.GetValue<float>(EqEffectId, i));
                }
            }

            // A partial read cannot be compared band by band, because MatchPreset indexes
            // effectValues by band position. For example, with 10 bands and one value at 30, only
            // 9 values are collected and the last user preset is kept as is.
            if (effectValues.Count == 0 || effectValues.Count < this.EqBandFrequecies.Length)
            {
                presetId = this.lastPresetSetByUser;
            }
            else if (MatchPreset(effectValues, eqConfig.FirstOrDefault(c => c.Id == this.lastPresetSetByUser), true))
            {
                //first try to see if the last user selected preset matches
                presetId = this.lastPresetSetByUser;
            }
            else
            {
                //else find other matching preset
                presetId = MatchPreset(effectValues, eqConfig);
            }

            // An empty id here means nothing matched, or the last user preset was empty while the
            // read was partial. The current device levels are then treated as unsaved edits to the
            // last user preset.
            if (string.IsNullOrEmpty(presetId))
            {
                //if no matching preset then save the value into the last user selected preset
                //if no previous preset then use flat preset
                this.bPresetDirty = true;

                // With no last user preset, the first entry in eqConfig becomes the selection and
                // is applied to the device. The dirty flag is cleared before SetPreset so that
                // SetPreset does not first try to overwrite anything.
                if (string.IsNullOrEmpty(this.lastPresetSetByUser))
                {
                    this.lastPresetSetByUser = eqConfig[0].Id;
                    SetSelectedPreset();

                    //usually cant be in bPresetDirty state and this preset is no longer existing
                    this.bPresetDirty = false;
                    this.SetPreset(this.lastPresetSetByUser);
                }
                else
                {
                    //only case is that this preset is no longer exisiting, but for validation sake we allow custom eq dirty state
                    this.OverwritePreset(this.lastPresetSetByUser);
                }

                presetId = this.lastPresetSetByUser;
            }
            else
            {
                // A matched preset becomes the persisted selection and clears the dirty state, so
                // the next SetPreset will not overwrite it.
                this.lastPresetSetByUser = presetId;
                SetSelectedPreset();
                this.bPresetDirty = false;
            }

            return presetId;
        }

        /// <summary>
        /// Find out the first matched preset that has the same effect value with the feature.
        /// </summary>
        private string MatchPreset(List<float> effectValues, List<PresetConfig<EqSettings>> deviceConfig)
        {
            if (deviceConfig == null || deviceConfig.Count == 0)
                return string.Empty;

            // Only presets that hold settings for the active config type take part. The first
            // match in list order wins, so factory presets, which are loaded first, win over
            // custom ones with identical bands.
            var configList = deviceConfig.Where(c => c.Settings.ContainsKey(this.configType));

            foreach (var eqPreset in configList)
            {
                if (MatchPreset(effectValues, eqPreset, false))
                {
                    return eqPreset.Id;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Compare config with effect values.
        /// </summary>
        /// <param name="effectValues">The value of effect.</param>
        /// <param name="presetCompareTo">The preset to comapre with.</param>
        /// <param name="bPrint">print debug output</param>
        /// <returns></returns>
        private bool MatchPreset(List<float> effectValues, PresetConfig<EqSettings> presetCompareTo, bool bPrint = false)
        {
            if (presetCompareTo == null)
            {
                return false; 
            }

            if (!presetCompareTo.Settings.ContainsKey(this.configType))
            {
                return false;
            }

            // Bands are matched by frequency, not by list position. A preset band with no matching
            // frequency is skipped and does not count against the match, so a preset with fewer
            // bands can still match.
            for (int i = 0; i < this.EqBandFrequecies.Length; i++)
            {
                var eqBand = presetCompareTo.Settings[this.configType].Bands.FirstOrDefault(c => c.Frequency == this.EqBandFrequecies[i]);

                // The tolerance of 0.000001 absorbs float round-trip error. For example, a stored
                // 3.0 read back as 3.0000002 still matches, while 3.01 does not.
                if (eqBand != null && Math.Abs(effectValues[i] - eqBand.Value) > 0.000001)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Generate a preset by using the feature.
        /// </summary>
        private EqSettings GeneratePresetConfig(IAggregatedFeature feature)
        {
            // Values are read in EqBandFrequecies order and tagged with the frequency at the same
            // index, so the result matches the layout that SetPreset expects.
            EqSettings settings = new EqSettings();

            for (int i = 0; i < this.EqBandFrequecies.Length; i++)
            {
                var value = feature.GetValue<float>(EqEffectId, i);

                EqBandConfig d = new EqBandConfig()
                {
                    Value = value,
                    Frequency = EqBandFrequecies[i]
                };
                settings.Bands.Add(d);
            }

            settings.Unit = StorageConstants.DefaultUnit;
            return settings;
        }

        private void UnsubscribeEffectValueChangeEvent()
        {
            if (feature != null)
            {
                feature.EffectParameterValueChangedHanlder -= OnEffectValueChanged;
            }
        }

        private void SubscribeEffectValueChangeEvent()
        {
            if (feature != null)
            {
                feature.EffectParameterValueChangedHanlder += OnEffectValueChanged;
            }
        }

        private PresetsConfig<EqSettings> LoadPresetsFromFile(string configurationFilePath)
        {
            // The file section with this service's sectionId is read. The preset list may be null
            // if the section is absent.
            ConfigIO cIO = new ConfigIO(configurationFilePath);
            PresetsConfig<EqSettings> presetsConfig = new PresetsConfig<EqSettings>();
            presetsConfig = cIO.LoadSection<PresetsConfig<EqSettings>>(this.sectionId);

            return presetsConfig;
        }

        /// <summary>
        /// The range check includes both ends, so values exactly equal to MinValue or MaxValue are
        /// valid.
        /// </summary>
        private bool IsBandValueValid(double value)
        {
            return (value <= MaxValue && value >= MinValue);
        }

        /// <summary>
        /// These fields are static, so the range is shared by every instance.
        /// </summary>
        public void SetMaxMinValue(float maxValue, float minValue)
        {
            MaxValue = maxValue;
            MinValue = minValue;
        }

        #region Obsoleted

        /// <summary>
        /// (Obsoleted) Revert factory preset in the list with specified preset id.
        /// </summary>
        /// <param name="presetId"></param>
        public void RevertFactoryPreset(string presetId)
        {
            this.RevertFactoryPreset(presetId, true);
        }

        /// <summary>
        /// (Obsoleted) Get the max and min EQ band value.
        /// </summary>
        public float[] GetBandRange()
        {
            return BandRange;
        }

        #endregion

    }
}
