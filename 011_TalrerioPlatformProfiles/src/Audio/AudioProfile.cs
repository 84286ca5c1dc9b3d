/*
 * Holds one audio profile read from JSON, with its settings split into per-output blocks (speakers
 * and headphones), and keeps one block active in currentProfileSettings according to the device's
 * speaker mode category. SetDevice must run before Commit, Retrieve or Listen: it looks up the
 * speaker, output-mode and SBX master features, picks the active block without committing, and
 * passes the device to every block. Listen subscribes to feature-change events, whose handlers
 * call SelectCurrentProfileSettings to possibly swap the active block, carry master and Scout
 * switch states across, and commit. Changes raised by the active block are forwarded through
 * ProfileFeatureChangedHandler.
 */
using System.Collections.Generic;
using System.Linq;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Storage;

namespace Talrerio.Platform.Profiles.Audio
{
    public class AudioProfile : BaseProfile
    {
        /// <summary>
        /// Aggregated master on/off feature found in InitSBXFeature; SelectCurrentProfileSettings
        /// reads its enabled state before swapping blocks.
        /// </summary>
        private AggregatedFeature sbxMasterFeature;
        /// <summary>
        /// The block currently applied to the device; it stays null until
        /// SelectCurrentProfileSettings finds a matching block, and Commit, Retrieve and Listen
        /// skip their block work while it is null.
        /// </summary>
        internal AudioProfileSettings currentProfileSettings;
        /// <summary>
        /// Raised by ProfileSettingsChangedHandler whenever the active block reports a change.
        /// </summary>
        public override event ProfileChangedDelegate ProfileFeatureChangedHandler;

        #region property
        /// <summary>
        /// Serialized and deserialized MUST!
        /// </summary>
        #region Common Tag in OEM profile

        public override string FilePath { get; set; }
        public override string Version { get; set; }
        public override ProfileType Type { get; set; }
        public override string Id { get; set; }
        public override string Name { get; set; }
        public override string DescriptionShort { get; set; }
        public override string DescriptionLong { get; set; }
        public override string ImageSmall { get; set; }
        public override string ImageLarge { get; set; }
        public override string Product { get; set; }
        public override string CreatorName { get; set; }
        public override string CreatorProfession { get; set; }
        public override long Order { get; set; }
        public override SpeakerAcquireMethod SpeakerMethod { get; set; }

        #endregion

        /// <summary>
        /// Blocks are told apart by Type, and every lookup in this class takes the first Speakers
        /// or Headphones block, so a profile is expected to hold one of each.
        /// </summary>
        public List<AudioProfileSettings> Settings { get; set; }
        #endregion

        #region static function

        public AudioProfile()
            : base() { }
        /// <summary>
        /// Loads through ConfigIO and, unless valuesOnly is true, asks each block to build its
        /// feature list for the device. Returns null when loading yields nothing.
        /// </summary>
        public static AudioProfile FromJson(Device device, string filePath, bool valuesOnly)
        {
            var result = new ConfigIO(filePath).Load<AudioProfile>();
            if (result != null)
            {
                if (!valuesOnly)
                {
                    foreach (var ps in result.Settings)
                    {
                        ps.BuildFeatureList(device);
                    }
                }

                // FilePath always takes the argument, whatever the file contents say.
                result.FilePath = filePath;
            }

            return result;
        }

        public static AudioProfile CreateEmptyFile(string deviceName)
        {
            var profile = new AudioProfile()
            {
                Settings = new List<AudioProfileSettings>(),
                FilePath = string.Empty,
                Version = "1.0.0.0",
                Id = string.Empty,
                Name = string.Empty,
                DescriptionLong = string.Empty,
                DescriptionShort = string.Empty,
                ImageLarge = string.Empty,
                ImageSmall = string.Empty,
                Product = string.Empty,
                CreatorName = string.Empty,
                CreatorProfession = string.Empty
            };

            //G6 use multiplex output to adjust speaker
            if (deviceName == "G6")
            {
                // Any other device name leaves SpeakerMethod at its default value.
                profile.SpeakerMethod = SpeakerAcquireMethod.MultiplexOutput;
            }

            var speakersSetting = new AudioProfileSettings() { Type = AudioProfileSettings.OutputType.Speakers };
            var headphonesSetting = new AudioProfileSettings() { Type = AudioProfileSettings.OutputType.Headphones };
            // Headphones is added before speakers; every lookup goes by Type, not by position.
            profile.Settings.Add(headphonesSetting);
            profile.Settings.Add(speakersSetting);

            return profile;
        }

        /// <summary>
        /// Checks newSettings against this profile's blocks and trims it at the same time. It
        /// returns false if the counts differ, if a speakers or headphones block is missing on
        /// either side, or if a property set in the original is null in the new block. A property
        /// that is null in the original but set in the new block is cleared in newSettings. The
        /// caller's list can therefore change even when the result is false. Example: original
        /// Scout null, new Scout set → new Scout becomes null.
        /// </summary>
        public bool ValidateProfileSettings(List<AudioProfileSettings> newSettings)
        {
            if (newSettings == null || newSettings.Count != Settings.Count)
                return false;

            // Covers every public property of AudioProfileSettings, including Type. Values are
            // compared only for null, never for equality.
            var propInfos = typeof(AudioProfileSettings).GetProperties();

            var originalSpeakerSetting = Settings.Find((p) => p.Type == AudioProfileSettings.OutputType.Speakers);
            var originalHeadphoneSetting = Settings.Find((p) => p.Type == AudioProfileSettings.OutputType.Headphones);
            var newSpeakerSetting = newSettings.Find((p) => p.Type == AudioProfileSettings.OutputType.Speakers);
            var newHeadphoneSetting = newSettings.Find((p) => p.Type == AudioProfileSettings.OutputType.Headphones);

            if (originalSpeakerSetting == null || newSpeakerSetting == null ||
                originalHeadphoneSetting == null || newHeadphoneSetting == null)
                return false;

            foreach (var prop in propInfos)
            {
                if (prop.GetValue(originalSpeakerSetting) != null && prop.GetValue(newSpeakerSetting) == null)
                    return false;

                if (prop.GetValue(originalHeadphoneSetting) != null && prop.GetValue(newHeadphoneSetting) == null)
                    return false;

                if (prop.GetValue(originalSpeakerSetting) == null && prop.GetValue(newSpeakerSetting) != null)
                {
                    prop.SetValue(newSpeakerSetting, null);
                }

                if (prop.GetValue(originalHeadphoneSetting) == null && prop.GetValue(newHeadphoneSetting) != null)
                {
                    prop.SetValue(newHeadphoneSetting, null);
                }
            }

            return true;
        }

        /// <summary>
        /// Replaces Settings wholesale when counts match; a null list or a count mismatch is
        /// ignored silently. Listening is paused around the swap so the event handlers leave the
        /// old active block and attach to the new one.
        /// </summary>
        public void ImportProfileSettings(List<AudioProfileSettings> newSettings)
        {
            if (newSettings == null || newSettings.Count != Settings.Count)
                return;

            bool wasListening = isListening;
            if (wasListening)
                Listen(false);
            // Settings now refers to the caller's list itself, not a copy.
            Settings = newSettings;

            // The block is chosen by category, as in SelectCurrentProfileSettings.
            if (SpeakerConfig.GetSpeakerModeCategory(GetSpeakerMode()) == SpeakerModeCat.Multi)
            {
                // Unlike SelectCurrentProfileSettings, this leaves lastSpeakerMode and
                // lastSpeakerConfig untouched and carries no master or Scout state across.
                currentProfileSettings = Settings.Find((p) => p.Type == AudioProfileSettings.OutputType.Headphones);
            }
            else
            {
                currentProfileSettings = Settings.Find((p) => p.Type == AudioProfileSettings.OutputType.Speakers);
            }
            if (wasListening)
                Listen(true);
        }
        #endregion

        #region api
        /// <summary>
        /// Only the active block is written; the other output's block is not committed.
        /// </summary>
        public override void Commit()
        {
            if (currentProfileSettings != null)
                currentProfileSettings.Commit();
        }

        /// <summary>
        /// Retrieve current setting.
        /// </summary>
        public override void Retrieve()
        {
            // Device values are read into the active block only when the layout matches what
            // SelectCurrentProfileSettings last recorded. It returns early when either speaker
            // config is null.
            var speakerMode = GetSpeakerMode();
            Logger.Debug("speakerMode:" + speakerMode.ToString() + " lastSpeakerMode:" + lastSpeakerMode.ToString());
            var currentConfig = GetSpeakerConfig();
            if (currentConfig == null || lastSpeakerConfig == null)
            {
                Logger.Info(string.Format("SpeakerConfig is null, currentConfig = {0}, lastSpeakerConfig = {1}. ", currentConfig, lastSpeakerConfig));
                return;
            }

            // Reduces to: the categories differ, or both are Stereo and the channel masks differ.
            // Example: last Stereo, now Multi → skip. Both Multi with different masks → the block
            // is still retrieved.
            if (SpeakerConfig.GetSpeakerModeCategory(speakerMode) != SpeakerConfig.GetSpeakerModeCategory(lastSpeakerMode)
                || (SpeakerConfig.GetSpeakerModeCategory(speakerMode) == SpeakerConfig.GetSpeakerModeCategory(lastSpeakerMode) && currentConfig.SpeakerChannelMask != lastSpeakerConfig.SpeakerChannelMask && SpeakerConfig.GetSpeakerModeCategory(speakerMode) == SpeakerModeCat.Stereo))
                return;

            if (currentProfileSettings != null)
            {
                currentProfileSettings.Retrieve();
            }
        }

        /// <summary>
        /// register callback to listen feature changed event. 
        /// </summary>
        /// <param name="bListen">true to start listen, false to stop listen</param>
        public override void Listen(bool bListen)
        {
            // isListening is stored first so SelectCurrentProfileSettings knows whether to move
            // handlers when it swaps blocks. MultiplexOutput devices watch output-mode and
            // SpeakerHRTF parameters. Other devices watch speaker-config changes, plus
            // headphone-output toggles only when both the output-mode and headphone-output
            // features exist. Calling Listen(true) twice attaches each handler twice.
            isListening = bListen;
            if (bListen)
            {
                if (currentProfileSettings != null)
                {
                    currentProfileSettings.ProfileSettingsChangedHandler += ProfileSettingsChangedHandler;
                }

                if (SpeakerMethod == SpeakerAcquireMethod.MultiplexOutput)
                {
                    if (outputModeFeature != null)
                    {
                        outputModeFeature.EffectParameterValueChangedHanlder += OnOutputModeChanged;
                    }

                    if (aggregatedSpeakerHRTFFeature != null)
                    {
                        //HP Line Out
                        aggregatedSpeakerHRTFFeature.EffectParameterValueChangedHanlder += OnSpeakerHRTFFeatureChanged;
                    }
                }
                else
                {
                    if (speakerFeature != null)
                    {
                        speakerFeature.SpeakerConfigChangedHandler += OnSpeakerConfigFeatureChange;
                    }
                    if (outputModeFeature != null && headphoneOutputFeature != null)
                    {
                        //OutputMode is HP, so listen HP line out
                        headphoneOutputFeature.FeatureToggledHandler += OnHeadphoneOutputFeatureChange;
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
                    if (aggregatedSpeakerHRTFFeature != null)
                    {
                        aggregatedSpeakerHRTFFeature.EffectParameterValueChangedHanlder -= OnSpeakerHRTFFeatureChanged;
                    }
                }
                else
                {
                    if (speakerFeature != null)
                    {
                        speakerFeature.SpeakerConfigChangedHandler -= OnSpeakerConfigFeatureChange;
                    }

                    if (outputModeFeature != null && headphoneOutputFeature != null)
                    {
                        //OutputMode is HP, so listen HP line out
                        headphoneOutputFeature.FeatureToggledHandler -= OnHeadphoneOutputFeatureChange;
                    }
                }
            }

            if (currentProfileSettings != null)
            {
                // The active block's own listening is switched last, after the profile-level
                // handlers.
                currentProfileSettings.Listen(bListen);
            }
        }

        /// <summary>
        /// SetDevice shall be called before Commit, Retrieve, Listen in order to
        /// create associated effect.
        /// </summary>
        /// <param name="device"></param>
        public override void SetDevice(Device device)
        {
            this.device = device;
            InitSpeakerFeature(device);
            InitSBXFeature(device);
            // Passing false means picking the block during setup writes nothing to the device;
            // values are pushed only by a later Commit.
            SelectCurrentProfileSettings(false);
            // Every block gets the device, not only the active one, so a later swap finds the
            // block ready.
            foreach (var profileSettings in Settings)
            {
                profileSettings.SetDevice(device);
            }
        }
        #endregion

        #region private method
        /// <summary>
        /// Looks up features by string id through the selection service singleton. In
        /// MultiplexOutput mode the HRTF feature is fetched only once, and the line-out flag comes
        /// from its parameter. Otherwise the speaker config feature is fetched on every call, and
        /// output-mode and headphone-output are re-fetched when either is missing. The flag then
        /// comes from headphone output being enabled. isHPLineOut keeps its old value when the
        /// needed features are absent.
        /// </summary>
        protected override void InitSpeakerFeature(Device device)
        {
            var selectionService = DeviceEndpointSelectionService.Instance;
            if (SpeakerMethod == SpeakerAcquireMethod.MultiplexOutput)
            {
                outputModeFeature = selectionService.GetAggregatedFeature(device, "MultiplexOutputFeatureId", EDataFlow.eRender);
                if (aggregatedSpeakerHRTFFeature == null)
                {
                    aggregatedSpeakerHRTFFeature = selectionService.GetAggregatedFeature(device, "SpeakerHRTFFeatureId", EDataFlow.eRender);
                }
                if (aggregatedSpeakerHRTFFeature != null)
                {
                    isHPLineOut = GetSpeakerHRTF();
                }
            }
            else
            {
                speakerFeature = selectionService.GetAggregatedSpeakerConfigFeature(device);
                if (outputModeFeature == null || headphoneOutputFeature == null)
                {
                    outputModeFeature = selectionService.GetAggregatedFeature(device, "MultiplexOutputFeatureId", EDataFlow.eRender);
                    headphoneOutputFeature = selectionService.GetAggregatedHeadphoneOutputFeature(device);
                }

                if (outputModeFeature != null && headphoneOutputFeature != null)
                {
                    isHPLineOut = headphoneOutputFeature.IsEnabled();
                }
            }
        }

        /// <summary>
        /// Derives the mode used to pick a block; 0 is returned when nothing can be read. In
        /// MultiplexOutput mode, a MultiplexOutputParameterId of 4 gives Stereo and any other value
        /// leaves 0. Otherwise the mode comes from the speaker config. Example: config 7.1 with
        /// isHPLineOut true and both output features present → Stereo.
        /// </summary>
        protected override SpeakerMode GetSpeakerMode()
        {
            SpeakerMode speakerMode = 0;
            if (SpeakerMethod == SpeakerAcquireMethod.MultiplexOutput)
            {
                if (outputModeFeature != null)
                {
                    if (outputModeFeature.GetValue<uint>("MultiplexOutputParameterId") == 4u)
                    {
                        speakerMode = SpeakerMode.Stereo;
                    }

                    if (aggregatedSpeakerHRTFFeature != null && speakerMode == SpeakerMode.Stereo_7_1 && isHPLineOut)
                    {
                        //HP line-out
                        speakerMode = SpeakerMode.Stereo;
                    }
                }
            }
            else
            {
                if (speakerFeature != null)
                {
                    var config = speakerFeature.GetSpeakerConfig();
                    speakerMode = config == null ? 0 : config.SpeakerMode;

                    if (outputModeFeature != null && headphoneOutputFeature != null && speakerMode == SpeakerMode.Stereo_7_1 && isHPLineOut)
                    {
                        //HP line-out
                        speakerMode = SpeakerMode.Stereo;
                    }
                }
            }
            return speakerMode;
        }

        private void InitSBXFeature(Device device)
        {
            var selectionService = DeviceEndpointSelectionService.Instance;
            // Looked up again on every SetDevice; it may be null, and its readers use
            // null-conditional access.
            sbxMasterFeature = selectionService.GetAggregatedFeature(device, "MasterOnOffFeatureId", EDataFlow.eRender);
        }

        /// <summary>
        /// True when the device name appears in ProfileConstants.USBDeviceNames.
        /// </summary>
        private bool IsAPOCDCDeivce(Device device)
        {
            return ProfileConstants.USBDeviceNames.Contains(device.DeviceName);
        }

        /// <summary>
        /// Runs on setup and on every speaker or output change. It returns early when no speaker is
        /// available, or when a block is active and the mode category is unchanged. Otherwise it
        /// records the mode and detaches the old block. It captures the device's master state and
        /// the old block's Scout state, then picks the block for the new category. Those states are
        /// copied into the new block, the G6 update is awaited, listening is reattached, and the
        /// block is committed when bCommit is true.
        /// </summary>
        private void SelectCurrentProfileSettings(bool bCommit)
        {
            Logger.Debug("Profile.selectCurrentProfileSettings bCommit:" + bCommit.ToString());
            if (!IsSpeakerAvailable())
                return;

            SpeakerMode speakerMode = GetSpeakerMode();
            var currentConfig = GetSpeakerConfig();
            Logger.Debug("speakerMode:" + speakerMode.ToString() + " lastSpeakerMode:" + lastSpeakerMode.ToString());
            //Commit bass setting when speaker config change from 2.0 to 4.2
            if (SpeakerConfig.GetSpeakerModeCategory(speakerMode) == SpeakerModeCat.Stereo
                && IsHasSubwooferChanged()
                && SpeakerConfig.GetSpeakerModeCategory(speakerMode) == SpeakerConfig.GetSpeakerModeCategory(lastSpeakerMode))
            {
                //The speaker config will reset xbass and cry to 0 when change from 2.0 to 4.2. 
                //So when back to 2.0, we need commit Bass feature.
                if (currentProfileSettings.Bass != null)
                    currentProfileSettings.Bass.Commit();
            }

            // Updated on every call with a non-null config, even when no swap follows, so the next
            // subwoofer check compares against this call's config.
            if (currentConfig != null && lastSpeakerConfig != currentConfig)
                lastSpeakerConfig = currentConfig;

            // The same category with an active block means no swap; for example, two Multi modes
            // in a row keep the headphones block.
            if (currentProfileSettings != null && SpeakerConfig.GetSpeakerModeCategory(speakerMode) == SpeakerConfig.GetSpeakerModeCategory(lastSpeakerMode))
                return;

            // lastSpeakerMode changes only here, after the early returns, so it always holds the
            // mode of the last swap.
            lastSpeakerMode = speakerMode;

            if (isListening && currentProfileSettings != null)
                currentProfileSettings.Listen(false);

            // Both stay null when no block was active, and a null scoutEnable skips the carry-over
            // below.
            bool? masterEnable = null, scoutEnable = null;

            if (currentProfileSettings != null)
            {
                currentProfileSettings.ProfileSettingsChangedHandler -= ProfileSettingsChangedHandler;

                // Master state comes from the device feature, while Scout state comes from the
                // outgoing block.
                masterEnable = sbxMasterFeature?.IsEnabled();
                scoutEnable = currentProfileSettings.Scout?.Enable;
            }
            else
            {
                Logger.Debug("currentProfileSettings is null");
            }

            // Multi selects the Headphones block; Stereo and any other category select Speakers.
            if (SpeakerConfig.GetSpeakerModeCategory(speakerMode) == SpeakerModeCat.Multi)
            {
                currentProfileSettings = Settings.Find((p) => p.Type == AudioProfileSettings.OutputType.Headphones);                
            }
            else
            {
                currentProfileSettings = Settings.Find((p) => p.Type == AudioProfileSettings.OutputType.Speakers);
            }

            if (isListening && currentProfileSettings != null)
            {
                currentProfileSettings.ProfileSettingsChangedHandler += ProfileSettingsChangedHandler;
            }

            if (currentProfileSettings != null && currentProfileSettings.SBXMaster != null && scoutEnable != null)
            {
                if (masterEnable != null)
                {
                    if (currentProfileSettings.SBXMaster.Enable != masterEnable.Value)
                    {
                        // The new block has master on while the device reports off, so its effect
                        // switches are saved into SBXMaster before master is turned off.
                        if (currentProfileSettings.SBXMaster.Enable && !masterEnable.Value)
                        {
                            //Save the Crystalizer, Dialog+, Surround, SVM, Bass off as it change from on to off
                            currentProfileSettings.SBXMaster.CrystalizerEnable = currentProfileSettings.Crystalizer.Enable;
                            currentProfileSettings.SBXMaster.DialogPlusEnable = currentProfileSettings.DialogPlus.Enable;
                            currentProfileSettings.SBXMaster.SurroundEnable = currentProfileSettings.Surround.Enable;
                            currentProfileSettings.SBXMaster.SVMEnable = currentProfileSettings.SVM.Enable;
                            currentProfileSettings.SBXMaster.XBassEnable = currentProfileSettings.Bass.Enable;
                        }

                        // Master state is copied only when the old block's Scout was off or the
                        // device name is in USBDeviceNames.
                        if (!scoutEnable.Value || IsAPOCDCDeivce(device))
                        {
                            //master can only be enabled under Scout ON
                            currentProfileSettings.SBXMaster.Enable = masterEnable.Value;
                        }
                    }
                }

                // Scout follows the old block's state; when it turns on in the new block, that
                // block's effect switches are saved into Scout first.
                if (currentProfileSettings.Scout.Enable != scoutEnable.Value)
                {
                    if (!(currentProfileSettings.Scout.Enable) && scoutEnable.Value)
                    {
                        //Save the Crystalizer, Dialog+, Surround, SVM, Bass off as it change from on to off
                        currentProfileSettings.Scout.CrystalizerEnable = currentProfileSettings.Crystalizer.Enable;
                        currentProfileSettings.Scout.DialogPlusEnable = currentProfileSettings.DialogPlus.Enable;
                        currentProfileSettings.Scout.SurroundEnable = currentProfileSettings.Surround.Enable;
                        currentProfileSettings.Scout.SVMEnable = currentProfileSettings.SVM.Enable;
                        currentProfileSettings.Scout.XBassEnable = currentProfileSettings.Bass.Enable;
                    }

                    currentProfileSettings.Scout.Enable = scoutEnable.Value;
                }
            }

            // Runs after the block switch and before listening resumes and the commit.
            WaitG6DeviceUpdate();

            if (isListening && currentProfileSettings != null)
                currentProfileSettings.Listen(true);
            if (bCommit && currentProfileSettings != null)
                currentProfileSettings.Commit();
        }

        /// <summary>
        /// True only when a subwoofer went away: the current config has none and lastSpeakerConfig
        /// had one. Gaining a subwoofer, or a missing speaker feature, gives false.
        /// </summary>
        private bool IsHasSubwooferChanged()
        {
            if (speakerFeature != null)
            {
                var isCurrentHasSubwoofer = SpeakerConfig.HasSubwoofer(speakerFeature.GetSpeakerConfig());
                var isLastHasSubwoofer = SpeakerConfig.HasSubwoofer(lastSpeakerConfig);
                if (!isCurrentHasSubwoofer && isLastHasSubwoofer)
                {
                    return true;
                }
                return false;
            }

            return false;
        }

        /// <summary>
        /// Relays a block-level change to profile subscribers, and does nothing when there are
        /// none.
        /// </summary>
        private void ProfileSettingsChangedHandler()
        {
            if (ProfileFeatureChangedHandler != null)
                ProfileFeatureChangedHandler();
        }

        /// <summary>
        /// Re-selects and commits, so the right block's values are written after a layout change.
        /// </summary>
        private void OnSpeakerConfigFeatureChange(object parameters)
        {
            SelectCurrentProfileSettings(true);
        }

        /// <summary>
        /// Same path as a speaker config change: re-select, then commit.
        /// </summary>
        private void OnOutputModeChanged(object parameters)
        {
            SelectCurrentProfileSettings(true);
        }

        /// <summary>
        /// Takes the new headphone output from the event when it is a uint, with 1 setting the
        /// line-out flag, and otherwise re-reads it from the feature. The flag is set before
        /// re-selection because GetSpeakerMode depends on it.
        /// </summary>
        private void OnHeadphoneOutputFeatureChange(object parameters)
        {
            var propertyChanged = (IPropertyChangedEvent)parameters;
            var value = propertyChanged?.GetValue();
            if (value != null && value is uint)
            {
                var outvalue = (uint)value;
                isHPLineOut = outvalue == 1u;
            }
            else
            {
                isHPLineOut = headphoneOutputFeature.GetHeadphoneOutput() == 1u;
            }

            SelectCurrentProfileSettings(true);
        }

        private void OnSpeakerHRTFFeatureChanged(object parameters)
        {
            // The flag is refreshed before re-selection because GetSpeakerMode reads it.
            isHPLineOut = GetSpeakerHRTF();
            SelectCurrentProfileSettings(true);
        }

        /// <summary>
        /// False when there is no HRTF feature; otherwise a parameter value of 1 sets the line-out
        /// flag.
        /// </summary>
        private bool GetSpeakerHRTF()
        {
            var aggregatedFeature = aggregatedSpeakerHRTFFeature;
            if (aggregatedFeature == null)
                return false;

            return aggregatedFeature.GetValue<uint>("SpeakerHRTFParameterId") == 1u;
        }
        #endregion
    }
}
