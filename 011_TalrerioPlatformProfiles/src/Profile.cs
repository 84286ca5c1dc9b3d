/*
 * Chooses and drives one of the profile's ProfileSettings entries by reading the device's speaker
 * mode from either a multiplex-output feature or a speaker-config feature. SpeakerMethod picks
 * which feature is used, so it has to be set before SetDevice. The constructor and SetDevice
 * resolve those features and then select the entry whose type matches the mode's category. While
 * listening, a feature change reselects, carries live SBXMaster and Scout state into the chosen
 * entry and commits it. Changes raised by the current entry are forwarded through
 * ProfileFeatureChangedHandler, and the Patch methods upgrade loaded data in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Storage;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Profiles.Features;
using Talrerio.Platform.Storage.Preset;
using System.Reflection;
using Talrerio.Platform.CoreAudio.Enumerations;

namespace Talrerio.Platform.Profiles
{
    public class Profile : IProfile
    {
        public const string VERSION = "1.0.0.0";
        public const string CUSTOM_PROFILE = "Personal";

        /// <summary>
        /// ProfileTypeNormal is an alias with the same value as Factory, so the two compare equal.
        /// </summary>
        public enum ProfileType { Factory, User, ProfileTypeNormal = Factory };
        /// <summary>
        /// MultiplexOutput reads the speaker mode from an output-mode parameter, while Default
        /// reads it from the aggregated speaker config.
        /// </summary>
        public enum SpeakerAcquireMethod { Default, MultiplexOutput };

        public string FilePath { get; set; }
        public string Version { get; set; }
        public ProfileType Type { get; set; }

        public string Id { get; set; }
        public string Name { get; set; }
        public string DescriptionShort { get; set; }
        public string DescriptionLong { get; set; }
        public string ImageSmall { get; set; }
        public string ImageLarge { get; set; }
        public string Product { get; set; }
        public string CreatorName { get; set; }
        public string CreatorProfession { get; set; }
        public long Order { get; set; }
        public SpeakerAcquireMethod SpeakerMethod { get; set; }

        public List<ProfileSettings> Settings { get; set; }

        /// <summary>
        /// When true, switching entries does not reapply the second preset service's current preset
        /// to an entry that lacks GraphicEQ2.
        /// </summary>
        public bool SkipSetEQPresetValue { get; set; }

        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private AggregatedSpeakerConfigFeature speakerFeature;
        /// <summary>
        /// The entry of Settings in use for the present speaker-mode category. Commit, Retrieve and
        /// Listen act only on it, and it stays null until a selection gets past the availability
        /// check.
        /// </summary>
        internal ProfileSettings currentProfileSettings;
        private AggregatedFeature outputModeFeature;
        /// <summary>
        /// Set by Listen and read by selectCurrentProfileSettings, so a reselection knows whether
        /// to move the subscriptions to the newly chosen entry.
        /// </summary>
        private bool isListening = false;
        private IPresetService EQPresetService;
        private IPresetService EQPresetService2;
        private Device device;


        #region Device Handling

        #region Speaker Selection
        private AggregatedFeature sbxMasterFeature;

        /// <summary>
        /// Mode and config recorded at the last selection; Retrieve and
        /// selectCurrentProfileSettings compare the live values against them. The config starts
        /// equal to the fallback that GetSpeakerConfig returns when speakerFeature is null.
        /// </summary>
        SpeakerMode lastSpeakerMode = SpeakerMode.Stereo;
        SpeakerConfig lastSpeakerConfig = new SpeakerConfig(SpeakerMode.Stereo, 0xffffffff);

        /// <summary>
        /// Only the feature matching SpeakerMethod is fetched, and IsSpeakerAvailable checks just
        /// that one.
        /// </summary>
        private void initSpeakerFeature(Device device)
        {
            if (SpeakerMethod == SpeakerAcquireMethod.MultiplexOutput)
            {
                outputModeFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "MultiplexOutputFeatureId", EDataFlow.eRender);
            }
            else
            {
                speakerFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device);
            }
            this.device = device;
        }

        private void InitSBXFeature(Device device)
        {
            sbxMasterFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "MasterOnOffFeatureId", EDataFlow.eRender);
        }
        #endregion

        #endregion

        #region IProfile implementation

        /// <summary>
        /// Features are resolved before selection because selectCurrentProfileSettings returns
        /// early when no speaker feature exists, and no commit is made here. Every entry then
        /// receives the device, not only the current one.
        /// </summary>
        public void SetDevice(Device device)
        {
            initSpeakerFeature(device);
            InitSBXFeature(device);
            selectCurrentProfileSettings(false);

            foreach (ProfileSettings setting in Settings)
            {
                setting.SetDevice(device);
            }
        }

        public void SetEQPresetService(IPresetService eqPresetService, IPresetService eqPresetService2)
        {
            EQPresetService = eqPresetService;
            EQPresetService2 = eqPresetService2;
            if (currentProfileSettings != null)
            {
                // Only the Headphones type maps to "Headphone"; any other entry type maps to
                // "Speaker".
                string configType = (currentProfileSettings.Type == ProfileSettings.ProfileSettingsType.Headphones) ? "Headphone" : "Speaker";
                // The first service gets a config type only when the current entry carries the
                // older GraphicEQ, while the second gets one whenever it is present.
                if ((currentProfileSettings.GraphicEQ != null) && (eqPresetService != null))
                    eqPresetService.ConfigType = configType;
                if (eqPresetService2 != null)
                    eqPresetService2.ConfigType = configType;
            }
            foreach (ProfileSettings setting in Settings)
            {
                setting.SetEQPresetService(eqPresetService, eqPresetService2);
            }
        }

        public void RevertEQPreset()
        {
            foreach (ProfileSettings setting in Settings)
            {
                setting.RevertEQPreset();
            }
        }

        public void Commit()
        {
            currentProfileSettings?.Commit();
        }

        public void Retrieve()
        {
            var speaker = GetSpeakerMode();
            Logger.Debug("speakerMode:" + speaker.ToString() + " lastSpeakerMode:"+lastSpeakerMode.ToString());
            // Skips reading from the device while the live mode differs in category from
            // lastSpeakerMode, or while it stays a speaker mode whose channel mask differs from
            // lastSpeakerConfig. Both stored values change only in selectCurrentProfileSettings,
            // so values are pulled only once a selection has caught up. For example, a last mode
            // in the headphone category and a live mode in the speaker category returns here
            // without touching currentProfileSettings.
            if (SpeakerConfig.GetSpeakerModeCategory(speaker) != SpeakerConfig.GetSpeakerModeCategory(lastSpeakerMode) ||
               (SpeakerConfig.GetSpeakerModeCategory(speaker) == SpeakerConfig.GetSpeakerModeCategory(lastSpeakerMode) &&
             (GetSpeakerConfig().SpeakerChannelMask != lastSpeakerConfig.SpeakerChannelMask) &&
             SpeakerConfig.GetSpeakerModeCategory(speaker) == SpeakerModeCat.Speaker) )  
            {
                return;
            }
            currentProfileSettings?.Retrieve();
        }

        public void Listen(bool bListen)
        {
            // Stored first so that selectCurrentProfileSettings, run from the feature callbacks,
            // knows whether to hook the new entry.
            isListening = bListen;

            if (bListen)
            {
                if (currentProfileSettings != null)
                {
                    currentProfileSettings.ProfileSettingsChangedHandler += ProfileSettingsChangedHandler;
                }
                // Only the feature matching SpeakerMethod is hooked. Both callbacks end in
                // selectCurrentProfileSettings(true), which commits the newly chosen entry.
                if (SpeakerMethod == SpeakerAcquireMethod.MultiplexOutput)
                {
                    if (outputModeFeature != null)
                    {
                        outputModeFeature.EffectParameterValueChangedHanlder += OnOutputModeChanged;
                    }
                }
                else
                {
                    if (speakerFeature != null)
                    {
                        speakerFeature.SpeakerConfigChangedHandler += OnSpeakerConfigFeatureChange;
                    }
                }
            }
            else
            {
                if (currentProfileSettings != null)
                {
                    currentProfileSettings.ProfileSettingsChangedHandler -= ProfileSettingsChangedHandler;
                }
                if (SpeakerMethod == SpeakerAcquireMethod.MultiplexOutput)
                {
                    if (outputModeFeature != null)
                    {
                        outputModeFeature.EffectParameterValueChangedHanlder -= OnOutputModeChanged;
                    }
                }
                else
                {
                    if (speakerFeature != null)
                    {
                        speakerFeature.SpeakerConfigChangedHandler -= OnSpeakerConfigFeatureChange;
                    }
                }
            }
            currentProfileSettings?.Listen(bListen);
        }

        #region Patch
        public virtual string GetPresetId()
        {
            // Reads only the first entry and returns null when that entry or its GraphicEQ is
            // null.
            GraphicEQ eq = Settings?[0]?.GraphicEQ;
            if (eq == null)
            {
                return null;
            }
            return eq.PresetId;
        }

        /// <summary>
        /// Sets the id on every entry that has a GraphicEQ and reports whether any did. Entries
        /// that have only GraphicEQ2 are left alone.
        /// </summary>
        public virtual bool PatchPresetId(string presetId)
        {
            bool patched = false;
            foreach (ProfileSettings setting in Settings)
            {
                GraphicEQ eq = setting.GraphicEQ;
                if (eq != null)
                {
                    eq.PresetId = presetId;
                    patched = true;
                }
            }
            return patched;
        }

        /// <summary>
        /// Adds a disabled Scout to each entry that lacks one. It returns false when every entry
        /// already has one, so a second run reports nothing to do.
        /// </summary>
        public virtual bool PatchScoutMode()
        {
            bool patched = false;
            foreach (ProfileSettings setting in Settings)
            {
                if (setting.Scout == null)
                {
                    setting.Scout = new Scout()
                    {
                        Enable = false    // default value for all profiles
                    };
                    patched = true;
                }
            }
            return patched;
        }

        /// <summary>
        /// Converts SurroundMode, SVMMode and DialogPlusMode into Surround, SVM and DialogPlus,
        /// nulling each source so the next run skips it and returns false. Any Surround, SVM or
        /// DialogPlus already on that entry is replaced.
        /// </summary>
        public virtual bool PatchG6ModeToLevel()
        {
            bool patched = false;
            foreach (ProfileSettings setting in Settings)
            {                
                if (setting.SurroundMode != null)
                {
                    setting.Surround = new Surround();
                    setting.Surround.Level = setting.SurroundMode.Level;
                    // Enable follows the level: a level of 0 or below leaves Surround disabled,
                    // and any positive level enables it.
                    setting.Surround.Enable = (setting.Surround.Level > 0) ? true : false;                    
                    setting.SurroundMode = null;
                    patched = true;
                }

                if (setting.SVMMode != null)
                {
                    setting.SVM = new SVM();
                    // None gives a disabled wide SVM at level 0.74, Wide keeps the stored level,
                    // and Narrow is enabled at 0.74. Any other PlusMode value matches no case and
                    // leaves the new SVM as constructed.
                    switch (setting.SVMMode.PlusMode)
                    {
                        case SVMPlusMode.None:
                            setting.SVM.Enable = false;
                            setting.SVM.Level = 0.74f;
                            setting.SVM.Mode = Devices.Features.SVMMode.Wide;
                            break;
                        case SVMPlusMode.Wide:
                            setting.SVM.Enable = true;
                            setting.SVM.Level = setting.SVMMode.Level;
                            setting.SVM.Mode = Devices.Features.SVMMode.Wide;
                            break;
                        case SVMPlusMode.Narrow:
                            setting.SVM.Enable = true;
                            setting.SVM.Level = 0.74f;
                            setting.SVM.Mode = Devices.Features.SVMMode.Narrow;
                            break;
                    }
                    
                    setting.SVMMode = null;
                    patched = true;
                }

                if (setting.DialogPlusMode != null)
                {
                    setting.DialogPlus = new DialogPlus();
                    setting.DialogPlus.Level = setting.DialogPlusMode.Level;
                    setting.DialogPlus.Enable = (setting.DialogPlus.Level > 0) ? true : false;                   
                    setting.DialogPlusMode = null;
                    patched = true;
                }
            }
            return patched;
        }

        /// <summary>
        /// Moves each entry's GraphicEQ values into a new GraphicEQ2 and nulls GraphicEQ, so after
        /// conversion IsEQ1 gives false and IsEQ2 gives true.
        /// </summary>
        public virtual bool PatchEQ1ToEQ2()
        {
            bool patched = false;
            foreach (ProfileSettings setting in Settings)
            {
                if (setting.GraphicEQ != null)
                {
                    setting.GraphicEQ2 = new GraphicEQ();
                    setting.GraphicEQ2.Enable = setting.GraphicEQ.Enable;
                    setting.GraphicEQ2.PreAmp = setting.GraphicEQ.PreAmp;
                    setting.GraphicEQ2.Bands = setting.GraphicEQ.Bands;
                    setting.GraphicEQ2.PresetId = setting.GraphicEQ.PresetId;
                    setting.GraphicEQ = null;
                    patched = true;
                }
            }
            return patched;
        }

        /// <summary>
        /// Both this check and IsEQ2 look only at the first entry of Settings.
        /// </summary>
        public virtual bool IsEQ1()
        {
            return Settings?[0]?.GraphicEQ != null;
        }

        public virtual bool IsEQ2()
        {
            return Settings?[0]?.GraphicEQ2 != null;
        }

        #endregion

        #endregion


        #region Private Methodss

        /// <summary>
        /// Default is returned when the feature in use is missing. On the multiplex path, only a
        /// parameter value of 4 gives Headphone, and every other value stays Default.
        /// </summary>
        private SpeakerMode GetSpeakerMode()
        {
            SpeakerMode mode = SpeakerMode.Default;

            if (SpeakerMethod == SpeakerAcquireMethod.MultiplexOutput)
            {
                if (outputModeFeature != null)
                {
                    if (outputModeFeature.GetValue<uint>("MultiplexOutputParameterId") == 4)
                    {
                        mode = SpeakerMode.Headphone;
                    }
                }
            }
            else
            {
                if (speakerFeature != null)
                {
                    SpeakerConfig config = speakerFeature.GetSpeakerConfig();
                    mode = (config == null) ? SpeakerMode.Default : config.SpeakerMode;
                }
            }
            return mode;
        }

        private bool IsSpeakerAvailable()
        {
            if (SpeakerMethod == SpeakerAcquireMethod.MultiplexOutput)
            {
                return (outputModeFeature != null);
            }
            else
            {
                return (speakerFeature != null);
            }
        }

        /// <summary>
        /// When speakerFeature is null, the Stereo fallback returned here has the same mask as
        /// lastSpeakerConfig's starting value, so no mask change is detected.
        /// </summary>
        private SpeakerConfig GetSpeakerConfig()
        {
            if (speakerFeature != null)
            {
                return speakerFeature.GetSpeakerConfig();
            }
            return new SpeakerConfig(SpeakerMode.Stereo, 0xffffffff);
        }

        private void selectCurrentProfileSettings(bool bCommit)
        {
            Logger.Debug("Profile.selectCurrentProfileSettings bCommit:" + bCommit.ToString());

            // Nothing is selected, and currentProfileSettings keeps its value, until the feature
            // for SpeakerMethod has been resolved.
            if (!IsSpeakerAvailable())
            {
                return;
            }

            var speakerMode = GetSpeakerMode();
            var config = GetSpeakerConfig();
            Logger.Debug("speakerMode:" + speakerMode.ToString() + " lastSpeakerMode:" + lastSpeakerMode.ToString());

            // Losing a subwoofer within the speaker category recommits the current Bass settings
            // even though no switch follows. This check must run before lastSpeakerConfig is
            // overwritten below, because IsHasSubwooferChanged compares against it.
            if ( SpeakerConfig.GetSpeakerModeCategory(speakerMode) == SpeakerModeCat.Speaker && IsHasSubwooferChanged() &&
                 SpeakerConfig.GetSpeakerModeCategory(speakerMode) == SpeakerConfig.GetSpeakerModeCategory(lastSpeakerMode)) 
            {
                currentProfileSettings?.Bass?.Commit();
            }
            if (lastSpeakerConfig != config)
                lastSpeakerConfig = config;


            // A category equal to last time keeps the current entry. On the first call
            // currentProfileSettings is null, so selection continues even when the category
            // matches the initial Stereo one.
            if (currentProfileSettings != null && SpeakerConfig.GetSpeakerModeCategory(speakerMode) == SpeakerConfig.GetSpeakerModeCategory(lastSpeakerMode))
            {
                return;
            }
            lastSpeakerMode = speakerMode;

            // The outgoing entry stops listening and loses the forwarding hook before it is
            // replaced, so its later changes no longer reach ProfileFeatureChangedHandler.
            if (isListening)
            {
                currentProfileSettings?.Listen(false);
            }

            bool? currentSBXMasterValue = null;
            bool? currentScoutValue = null;

            if (currentProfileSettings != null)
            {
                currentProfileSettings.ProfileSettingsChangedHandler -= ProfileSettingsChangedHandler;

                // The live SBXMaster state comes from the device feature, while the Scout state
                // comes from the outgoing entry. Both stay null when there was no previous entry.
                currentSBXMasterValue = sbxMasterFeature?.IsEnabled();
                currentScoutValue = currentProfileSettings.Scout?.Enable;
            }
            else
            {
                Logger.Debug("currentProfileSettings is null");
            }
            
            if (SpeakerConfig.GetSpeakerModeCategory(speakerMode) == SpeakerModeCat.Headphone)
            {
                currentProfileSettings = Settings.Find(p => p.Type == ProfileSettings.ProfileSettingsType.Headphones);
                if ((currentProfileSettings.GraphicEQ != null) && (EQPresetService != null))
                {
                    EQPresetService.ConfigType = "Headphone";
                }
                if (EQPresetService2 != null)
                    EQPresetService2.ConfigType = "Headphone";

                // When the chosen entry has no GraphicEQ2, the second service's current preset is
                // reapplied unless SkipSetEQPresetValue is set.
                if ((currentProfileSettings.GraphicEQ2 == null) && (!SkipSetEQPresetValue) && (EQPresetService2 != null))
                {
                    EQPresetService2.SetPreset(EQPresetService2.CurrentPresetId);
                }
            }
            else
            {
                currentProfileSettings = Settings.Find(p => p.Type == ProfileSettings.ProfileSettingsType.Speakers);
                if ((currentProfileSettings.GraphicEQ != null) && (EQPresetService != null))
                {
                    EQPresetService.ConfigType = "Speaker";
                }
                if (EQPresetService2 != null)
                    EQPresetService2.ConfigType = "Speaker";

                if ((currentProfileSettings.GraphicEQ2 == null) && (!SkipSetEQPresetValue) && (EQPresetService2 != null))
                {
                    EQPresetService2.SetPreset(EQPresetService2.CurrentPresetId);
                }
            }

            if (currentProfileSettings != null && isListening)
            {
                currentProfileSettings.ProfileSettingsChangedHandler += ProfileSettingsChangedHandler;
            }

            // State is carried into the new entry only when it has SBXMaster and the outgoing
            // entry supplied a Scout value.
            if (currentProfileSettings != null && currentProfileSettings.SBXMaster != null && currentScoutValue != null)
            {
                if (currentSBXMasterValue != null && currentProfileSettings.SBXMaster.Enable != currentSBXMasterValue)
                {
                    // Example: the new entry stores SBXMaster on but the device has it off. The
                    // effect flags in SBXMaster are first refreshed from the entry's own effects,
                    // and then, if Scout was off, SBXMaster.Enable is set off to match the device.
                    if (currentProfileSettings.SBXMaster.Enable && !(bool)currentSBXMasterValue)      // only re-update profile SBXMaster effect when need to switch from Scout OFF -> ON.
                    {
                        currentProfileSettings.SBXMaster.CrystalizerEnable = currentProfileSettings.Crystalizer.Enable;
                        currentProfileSettings.SBXMaster.DialogPlusEnable = currentProfileSettings.DialogPlus.Enable;
                        currentProfileSettings.SBXMaster.SurroundEnable = currentProfileSettings.Surround.Enable;
                        currentProfileSettings.SBXMaster.SVMEnable = currentProfileSettings.SVM.Enable;
                        currentProfileSettings.SBXMaster.XBassEnable = currentProfileSettings.Bass.Enable;
                    }
                    if (!(bool)currentScoutValue)                             // SBX command can't be trigger when Scout is turn On, otherwise it'll crash DSP
                        currentProfileSettings.SBXMaster.Enable = (bool)currentSBXMasterValue;
                }

                // Scout follows the outgoing entry. If Scout was on there and is off here, the new
                // entry's effect flags are copied into Scout before Scout is turned on.
                if (currentProfileSettings.Scout.Enable != currentScoutValue)
                {
                    if (!currentProfileSettings.Scout.Enable && (bool)currentScoutValue)        // only re-update profile Scout effect when need to switch from Scout OFF -> ON.
                    {
                        currentProfileSettings.Scout.CrystalizerEnable = currentProfileSettings.Crystalizer.Enable;
                        currentProfileSettings.Scout.DialogPlusEnable = currentProfileSettings.DialogPlus.Enable;
                        currentProfileSettings.Scout.SurroundEnable = currentProfileSettings.Surround.Enable;
                        currentProfileSettings.Scout.SVMEnable = currentProfileSettings.SVM.Enable;
                        currentProfileSettings.Scout.XBassEnable = currentProfileSettings.Bass.Enable;
                    }
                    currentProfileSettings.Scout.Enable = (bool)currentScoutValue;
                }
            }

            // Listening resumes on the new entry. A commit happens only for calls from the
            // feature-change callbacks, which pass true.
            if (isListening)
            {
                currentProfileSettings?.Listen(true);
            }
            if (bCommit)
            {
                currentProfileSettings?.Commit();
            }
        }

        /// <summary>
        /// True only for a change from having a subwoofer to having none, comparing the live config
        /// with lastSpeakerConfig. Adding a subwoofer, or a missing speakerFeature, gives false.
        /// </summary>
        private bool IsHasSubwooferChanged()
        {
            if (speakerFeature != null)
            {
                var newValue = SpeakerConfig.HasSubwoofer( speakerFeature.GetSpeakerConfig());
                var oldValue = SpeakerConfig.HasSubwoofer(lastSpeakerConfig);
                if (!newValue && oldValue)
                    return true;
                return false;
            }
            return false;
        }
        #endregion

        #region Event Handling
        void OnSpeakerConfigFeatureChange(Object parameters)
        {
            selectCurrentProfileSettings(true);
        }

        private void OnOutputModeChanged(Object parameters)
        {
            selectCurrentProfileSettings(true);
        }

        /// <summary>
        /// Relays a change in the current entry to the profile's subscribers, and is hooked and
        /// unhooked as the current entry changes.
        /// </summary>
        private void ProfileSettingsChangedHandler()
        {
            ProfileFeatureChangedHandler?.Invoke();
        }

        public event ProfileFeatureChangedDelegate ProfileFeatureChangedHandler;
        #endregion

        //For scan profiles data.
        public Profile() { }
        //For load profiles data.
        public Profile(Device device, string filePath)
        {
            if (device == null)
            {
                throw new ArgumentNullException("Profile cannot accept null Device!");
            }

            // One ProfileSettings is built for each ProfileSettingsType value, each with features
            // taken from the device, before any entry is selected.
            FilePath = filePath;
            Settings = new List<ProfileSettings>();
            foreach (ProfileSettings.ProfileSettingsType type in Enum.GetValues(typeof(ProfileSettings.ProfileSettingsType)))
            {
                var settings = new ProfileSettings(type);
                settings.BuildFeatureList(device);
                Settings.Add(settings);
            }

            // SpeakerMethod still holds its default value, Default, at this point, so the
            // speaker-config feature is used. Selection then runs without a commit.
            initSpeakerFeature(device);
            InitSBXFeature(device);

            selectCurrentProfileSettings(false);
        }

        /// <summary>
        /// Loads the profile through ConfigIO and, unless valuesOnly is true, builds each entry's
        /// features. Speaker features, SBXMaster and the current entry are not resolved here;
        /// SetDevice does that. Returns null when the load gives null.
        /// </summary>
        public static Profile FromJson(Device device, string filePath,bool valuesOnly = false)
        {
            Profile profile = new ConfigIO(filePath).Load<Profile>();
            if (profile != null)
            {
                if (!valuesOnly)
                {
                    foreach (ProfileSettings settings in profile.Settings)
                    {
                        settings.BuildFeatureList(device);
                    }
                }

                profile.FilePath = filePath;
            }
            return profile;
        }

        #region Validation

        /// <summary>
        /// The list is swapped without running validation; a listening profile moves its
        /// listeners to the new currentProfileSettings. Selection here uses the exact Headphone
        /// mode instead of the category.
        /// </summary>
        public void ImportProfileSettings(List<ProfileSettings> newSettings)
        {
            // A null list, or one whose entry count differs, is ignored without any signal.
            if ((newSettings == null) || (newSettings.Count != Settings.Count))
                return;

            // The new entries get the same preset services as the old ones before the swap.
            foreach (ProfileSettings settings in newSettings)
            {
                settings.SetEQPresetService(EQPresetService, EQPresetService2);
            }

            bool wasListening = isListening;
            // Listen(false) has to run while the old entry is still current, since it unhooks from
            // currentProfileSettings; otherwise the old entry would keep forwarding changes.
            if (wasListening)
                Listen(false);
            Settings = newSettings;

            // Neither lastSpeakerMode nor any preset ConfigType is updated by this selection.
            if (GetSpeakerMode() == SpeakerMode.Headphone)
            {
                currentProfileSettings = Settings.Find(p => p.Type == ProfileSettings.ProfileSettingsType.Headphones);
            }
            else
            {
                currentProfileSettings = Settings.Find(p => p.Type == ProfileSettings.ProfileSettingsType.Speakers);
            }
            if (wasListening)
                Listen(true);
        }

        /// <summary>
        /// Compares each public property of ProfileSettings between the current and new Speakers
        /// and Headphones entries. A value present now but null in the new list fails validation,
        /// and a value absent now is stripped from the new list. The new list is changed in place,
        /// even when a later property makes the result false.
        /// </summary>
        public bool ValidateProfileSettings(List<ProfileSettings> newSettings)
        {
            if ((newSettings == null) || (newSettings.Count != Settings.Count))
                return false;

            var properties = typeof(ProfileSettings).GetProperties();        // add new feature here -> ProfileSettings
            var profileSpeakers = Settings.Find(p => p.Type == ProfileSettings.ProfileSettingsType.Speakers);
            var profileHeadphones = Settings.Find(p => p.Type == ProfileSettings.ProfileSettingsType.Headphones);
            var newSpeakers = newSettings.Find(p => p.Type == ProfileSettings.ProfileSettingsType.Speakers);
            var newHeadphones = newSettings.Find(p => p.Type == ProfileSettings.ProfileSettingsType.Headphones);

            if ((profileSpeakers == null) || (newSpeakers == null) ||
                (profileHeadphones == null) || (newHeadphones == null))
                return false;

            foreach (var property in properties)
            {
                // Example: the current Speakers entry has a Bass but the new Speakers entry's Bass
                // is null, so false is returned.
                if ((property.GetValue(profileSpeakers) != null) && (property.GetValue(newSpeakers) == null))
                    return false;
                if ((property.GetValue(profileHeadphones) != null) && (property.GetValue(newHeadphones) == null))
                    return false;

                if ((property.GetValue(profileSpeakers) == null) && (property.GetValue(newSpeakers) != null))
                    property.SetValue(newSpeakers, null);
                if ((property.GetValue(profileHeadphones) == null) && (property.GetValue(newHeadphones) != null))
                    property.SetValue(newHeadphones, null);
            }
            return true;
        }

        #endregion
    }
}
