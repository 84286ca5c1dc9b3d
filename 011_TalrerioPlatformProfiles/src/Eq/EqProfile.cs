/*
 * Holds an equalizer preset as a pair of settings entries, one of Type "Speaker" and one of Type
 * "Headphone", and keeps at most one of them current according to the device's output state.
 * SetDevice picks the current entry, and Listen subscribes to the output features so that any
 * output change re-runs the selection and commits the newly chosen entry. Edits reported by the
 * current entry are re-raised through ProfileFeatureChangedHandler, which the manager uses to save
 * the file. The listening flag, the selected entry and the cached line-out flag are shared by
 * every handler. Listen subscribes only to features that are non-null at the moment it runs.
 */
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Talrerio.Platform.Storage;
using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Talrerio.Platform.Profiles.Eq
{
    // ---------------------------------------------------
    // EQProfile
    // ---------------------------------------------------
    public class EqProfile : BaseProfile
    {
        /// <summary>
        /// Raised, with no arguments, when the current settings entry reports that a stored value
        /// changed.
        /// </summary>
        public override event ProfileChangedDelegate ProfileFeatureChangedHandler;

        public override string Version { get; set; }
        public override string Product { get; set; }
        public override string Id { get; set; }
        public override string Name { get; set; }
        public override string FilePath { get; set; }
        public override ProfileType Type { get; set; }
        public override long Order { get; set; }
        public override BaseProfile.SpeakerAcquireMethod SpeakerMethod { get; set; }

        /// <summary>
        /// The entry that Commit writes and whose change events are relayed; null until a selection
        /// succeeds. Replacing it must follow the detach, reassign and attach steps used below, or
        /// handlers stay on the old entry.
        /// </summary>
        internal EqProfileSettings currentProfileSettings = null;
        /// <summary>
        /// Expected to hold one entry per Type, "Speaker" and "Headphone"; lookups use List.Find,
        /// so with duplicate Types the first match wins.
        /// </summary>
        public List<EqProfileSettings> Settings { get; set; }

        public EqProfile()
        {
        }

        /// <summary>
        /// Deserializes a profile from filePath and, unless valuesOnly is set, gives each entry its
        /// feature getter through BuildFeatureList, which SetDevice on the entry later
        /// dereferences. Returns null when ConfigIO.Load yields null; FilePath is taken from the
        /// argument, not from the file contents.
        /// </summary>
        public static EqProfile FromJson(Talrerio.Platform.Devices.Models.Device device, string filePath, bool valuesOnly)
        {
            ConfigIO configIO = new ConfigIO(filePath);
            EqProfile profile = configIO.Load<EqProfile>();
            if (profile != null)
            {
                if (!valuesOnly)
                {
                    foreach (EqProfileSettings setting in profile.Settings)
                    {
                        setting.BuildFeatureList(device);
                    }
                }

                profile.FilePath = filePath;
            }

            return profile;
        }

        public static EqProfile CreateEmptyFile(string deviceName)
        {
            EqProfile profile = new EqProfile
            {
                Settings = new List<EqProfileSettings>(),
                Version = "1.0.0.0",
                Product = string.Empty,
                Id = string.Empty,
                Name = string.Empty,
                FilePath = string.Empty
            };

            if (deviceName == "G6")
            {
                profile.SpeakerMethod = BaseProfile.SpeakerAcquireMethod.MultiplexOutput;
            }

            EqProfileSettings eqSpeakerSettings = EqProfileSettings.CreateNewSetting();
            eqSpeakerSettings.Type = "Speaker";

            EqProfileSettings eqHeadphoneSettings = EqProfileSettings.CreateNewSetting();
            eqHeadphoneSettings.Type = "Headphone";

            profile.Settings.Add(eqSpeakerSettings);
            profile.Settings.Add(eqHeadphoneSettings);

            return profile;
        }

        /// <summary>
        /// Checks that newSettings can replace this profile's settings, and trims it to match. The
        /// counts must be equal, both lists need a Speaker and a Headphone entry, no property set
        /// here may be null there, and bands must agree in count and in frequency at each index.
        /// Properties that are null here are nulled in newSettings as a side effect, even when
        /// false is returned later.
        /// </summary>
        public bool ValidateProfileSettings(List<EqProfileSettings> newSettings)
        {
            if (newSettings == null || newSettings.Count != this.Settings.Count)
            {
                return false;
            }

            // GetProperties lists public properties only, so the Bands field is not covered by the
            // loop and is checked on its own below; value-type properties such as PreAmp box to
            // non-null and never fail the null tests.
            PropertyInfo[] properties = typeof(EqProfileSettings).GetProperties();

            EqProfileSettings speakerSetting = Settings.Find(p => p.Type == "Speaker");
            EqProfileSettings headphoneSetting = Settings.Find(p => p.Type == "Headphone");

            EqProfileSettings newSpeakerSetting = newSettings.Find(p => p.Type == "Speaker");
            EqProfileSettings newHeadphoneSetting = newSettings.Find(p => p.Type == "Headphone");

            if (speakerSetting == null || newSpeakerSetting == null || headphoneSetting == null || newHeadphoneSetting == null)
            {
                return false;
            }

            foreach (var prop in properties)
            {
                if (prop.GetValue(speakerSetting) != null && prop.GetValue(newSpeakerSetting) == null)
                    return false;

                if (prop.GetValue(headphoneSetting) != null && prop.GetValue(newHeadphoneSetting) == null)
                    return false;

                // Properties this profile leaves null are cleared in the incoming entry, so
                // accepted settings cannot carry values the template lacks.
                if (prop.GetValue(speakerSetting) == null && prop.GetValue(newSpeakerSetting) != null)
                    prop.SetValue(newSpeakerSetting, null);

                if (prop.GetValue(headphoneSetting) == null && prop.GetValue(newHeadphoneSetting) != null)
                    prop.SetValue(newHeadphoneSetting, null);
            }

            if (newSpeakerSetting.Bands == null || newHeadphoneSetting.Bands == null)
            {
                return false;
            }

            if (newSpeakerSetting.Bands.Count != speakerSetting.Bands.Count || newHeadphoneSetting.Bands.Count != headphoneSetting.Bands.Count)
            {
                return false;
            }

            // Frequencies are compared position by position, so the same frequencies in a
            // different order fail: for example, 62 at index 0 where this profile has 31 at index
            // 0.
            for (int i = 0; i < speakerSetting.Bands.Count; i++)
            {
                if (newSpeakerSetting.Bands[i].Frequency != speakerSetting.Bands[i].Frequency ||
                    newHeadphoneSetting.Bands[i].Frequency != headphoneSetting.Bands[i].Frequency)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Replaces Settings wholesale when the entry count matches, and silently ignores the call
        /// otherwise. The old current entry is detached first, then the new current entry is chosen
        /// from the replacement list and reattached, so no handler stays on an entry that has left
        /// Settings.
        /// </summary>
        public void ImportProfileSettings(List<EqProfileSettings> newSettings)
        {
            if (newSettings == null || newSettings.Count != this.Settings.Count)
            {
                return;
            }

            ListenCurrentSettings(false);
            this.Settings = newSettings;

            // Unlike SelectCurrentProfileSettings, which compares mode categories, this tests for
            // SpeakerMode.HEADPHONE exactly, and every other mode selects the Speaker entry;
            // lastSpeakerMode is not updated here.
            if (GetSpeakerMode() == SpeakerMode.HEADPHONE)
            {
                currentProfileSettings = Settings.Find(p => p.Type == "Headphone");
                ListenCurrentSettings(true);
                return;
            }

            currentProfileSettings = Settings.Find(p => p.Type == "Speaker");
            ListenCurrentSettings(true);
        }

        /// <summary>
        /// Attaches or detaches both the relay and the entry's own device listener for the current
        /// entry. It does nothing while the profile is not listening, so an import never starts
        /// listening on an idle profile.
        /// </summary>
        private void ListenCurrentSettings(bool bListen)
        {
            if (!isListening || currentProfileSettings == null) { return; }

            if (bListen)
            {
                currentProfileSettings.ProfileSettingsChangedHandler += ProfileSettingsChangedHandler;
            }
            else
            {
                currentProfileSettings.ProfileSettingsChangedHandler -= ProfileSettingsChangedHandler;
            }

            currentProfileSettings.Listen(bListen);
        }

        public override void Listen(bool bListen)
        {
            // Recorded first because SelectCurrentProfileSettings and ListenCurrentSettings
            // consult it to decide whether a newly selected entry gets attached. Each Listen(true)
            // adds the handlers again, since C# events keep duplicates, so calls need to alternate
            // with Listen(false).
            isListening = bListen;

            if (bListen)
            {
                if (currentProfileSettings != null)
                {
                    currentProfileSettings.ProfileSettingsChangedHandler += ProfileSettingsChangedHandler;
                }

                // NOTE: need to listern speaker configuration(hardware configure) and output mode feature(software configure)
                if (this.SpeakerMethod == SpeakerAcquireMethod.MultiplexOutput)
                {
                    // if output fmt HRTF is ON, change to speaker 
                    if (this.outputModeFeature != null)
                    {
                        outputModeFeature.EffectParameterValueChangedHanlder += OnOutputModeChanged;
                    }

                    // callback if speaker hrtf on or off 
                    if(aggregatedSpeakerHRTFFeature != null)
                    {
                        aggregatedSpeakerHRTFFeature.EffectParameterValueChangedHanlder += OnSpeakerHRTFFeatureChanged;
                    }
                }
                else
                {
                    // Non-multiplex devices are watched through the speaker configuration feature
                    // and, when the output-mode feature is also present, through the headphone
                    // output toggle; GetSpeakerMode gates its line-out check on the same pair.
                    if (this.speakerFeature != null)
                    {
                        this.speakerFeature.SpeakerConfigChangedHandler += OnSpeakerConfigFeatureChange;
                    }

                    if (this.outputModeFeature != null && this.headphoneOutputFeature != null)
                    {
                        this.headphoneOutputFeature.FeatureToggledHandler += OnHeadphoneOutputFeatureChange;
                    }
                }
            }
            else
            {
                if (currentProfileSettings != null)
                {
                    currentProfileSettings.ProfileSettingsChangedHandler -= ProfileSettingsChangedHandler;
                }

                if (this.SpeakerMethod == SpeakerAcquireMethod.MultiplexOutput)
                {
                    if (this.outputModeFeature != null)
                    {
                        outputModeFeature.EffectParameterValueChangedHanlder -= OnOutputModeChanged;
                    }

                    // callback if speaker hrtf on or off 
                    if (aggregatedSpeakerHRTFFeature != null)
                    {
                        aggregatedSpeakerHRTFFeature.EffectParameterValueChangedHanlder -= OnSpeakerHRTFFeatureChanged;
                    }
                }
                else
                {

                    if (this.speakerFeature != null)
                    {
                        this.speakerFeature.SpeakerConfigChangedHandler -= OnSpeakerConfigFeatureChange;
                    }

                    if (this.outputModeFeature != null && this.headphoneOutputFeature != null)
                    {
                        this.headphoneOutputFeature.FeatureToggledHandler -= OnHeadphoneOutputFeatureChange;
                    }
                }
            }

            // Forwarded last, so the entry's device listener follows the profile's state in both
            // directions.
            if (currentProfileSettings != null)
            {
                currentProfileSettings.Listen(bListen);
            }
        }

        public override void SetDevice(Device device)
        {
            base.SetDevice(device);

            // Selects the entry for the current output mode without committing; the entries
            // receive the device only afterwards, in the loop below.
            this.SelectCurrentProfileSettings(false);

            // Every entry, not only the current one, gets the device and its equalizer feature, so
            // a later mode switch can listen on and commit the newly selected entry directly.
            foreach (EqProfileSettings setting in Settings)
            {
                setting.SetDevice(device);
            }
        }

        /// <summary>
        /// Only the current entry is written to the device; the other entry stays stored until a
        /// mode switch selects it. Nothing happens when no entry is selected.
        /// </summary>
        public override void Commit()
        {
            if (currentProfileSettings != null)
            {
                currentProfileSettings.Commit();
            }
        }

        /// <summary>
        /// Resolves the output features that GetSpeakerMode reads and seeds isHPLineOut from them.
        /// In MultiplexOutput mode the output-mode feature is fetched on every call but the speaker
        /// HRTF feature only when none is held yet. Otherwise the speaker config feature is always
        /// refetched, and the output-mode and headphone-output pair is fetched when either one is
        /// missing.
        /// </summary>
        protected override void InitSpeakerFeature(Device device)
        {
            if (this.SpeakerMethod == SpeakerAcquireMethod.MultiplexOutput)
            {

                this.outputModeFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "MultiplexOutputFeatureId", EDataFlow.eRender);

                if (this.aggregatedSpeakerHRTFFeature == null)
                {
                    this.aggregatedSpeakerHRTFFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "SpeakerHRTFFeatureId", EDataFlow.eRender);
                }

                if (this.aggregatedSpeakerHRTFFeature != null)
                {
                    this.isHPLineOut = GetSpeakerHRTF();
                }
            }
            else
            {

                speakerFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device);
                if (this.outputModeFeature == null || this.headphoneOutputFeature == null)
                {
                    outputModeFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "MultiplexOutputFeatureId", EDataFlow.eRender);
                    headphoneOutputFeature = DeviceEndpointSelectionService.Instance.GetAggregatedHeadphoneOutputFeature(device);
                }

                if (this.outputModeFeature != null && this.headphoneOutputFeature != null)
                {
                    // isHPLineOut is refreshed only when both features exist; otherwise it keeps
                    // its earlier value.
                    this.isHPLineOut = this.headphoneOutputFeature.IsEnabled();
                }
            }
        }

        /// <summary>
        /// Relays an entry-level change to the profile's own subscribers.
        /// </summary>
        private void ProfileSettingsChangedHandler()
        {
            ProfileFeatureChangedHandler?.Invoke();
        }

        /// <summary>
        /// Re-evaluates which entry should be current after an output change. It returns early when
        /// no speaker is available, or when an entry is already selected and the mode category is
        /// unchanged, so a change between two modes of one category neither switches nor commits.
        /// Otherwise it detaches the old entry, selects the new one by category, calls
        /// WaitG6DeviceUpdate and reattaches if listening. When bCommit is set and the device is
        /// not in the USB name list, it also commits the new entry.
        /// </summary>
        private void SelectCurrentProfileSettings(bool bCommit)
        {
            if (!IsSpeakerAvailable()) { return; }

            SpeakerMode curSpeakerMode = GetSpeakerMode();
            SpeakerConfig curSpeakerConfig = GetSpeakerConfig();
            // lastSpeakerConfig is updated whenever a non-null config is read, even if the early
            // return below then leaves the entry unchanged.
            if (curSpeakerConfig != null && lastSpeakerConfig != curSpeakerConfig)
            {
                this.lastSpeakerConfig = curSpeakerConfig;
            }

            SpeakerModeCat currCat = SpeakerConfig.GetSpeakerModeCategory(curSpeakerMode);
            SpeakerModeCat lastCat = SpeakerConfig.GetSpeakerModeCategory(lastSpeakerMode);

            // With no current entry the selection always proceeds, whatever lastSpeakerMode holds.
            if (currentProfileSettings != null && currCat == lastCat) return;

            // lastSpeakerMode moves only when this method actually switches entries, so it records
            // the mode behind the last switch made here.
            lastSpeakerMode = curSpeakerMode;

            if (isListening)
            {
                currentProfileSettings?.Listen(false);
            }

            // Detached before reassignment; otherwise the old entry would keep relaying its
            // changes through this profile.
            if (currentProfileSettings != null)
            {
                currentProfileSettings.ProfileSettingsChangedHandler -= ProfileSettingsChangedHandler;
            }

            // Only the HEADPHONE category selects the Headphone entry, and every other category
            // maps to Speaker. Find returns null if the list lacks that Type, and the null checks
            // below then skip listening and committing.
            if (SpeakerConfig.GetSpeakerModeCategory(curSpeakerMode) == SpeakerModeCat.HEADPHONE)
            {
                currentProfileSettings = Settings.Find(p => p.Type == "Headphone");
            }
            else
            {
                currentProfileSettings = Settings.Find(p => p.Type == "Speaker");
            }

            WaitG6DeviceUpdate();

            if (isListening && currentProfileSettings != null)
            {
                currentProfileSettings.ProfileSettingsChangedHandler += ProfileSettingsChangedHandler;
            }

            if (isListening)
            {
                currentProfileSettings?.Listen(true);
            }

            if (bCommit && !SkipSetEQPresetValue())
            {
                if (currentProfileSettings != null)
                {
                    currentProfileSettings.Commit();
                }
            }
        }

        /// <summary>
        /// True for device names listed in ProfileConstants.USBDeviceNames; the manager uses the
        /// same list to skip its initial commit.
        /// </summary>
        private bool SkipSetEQPresetValue()
        {
            return ProfileConstants.USBDeviceNames.Exists(n => n == device.DeviceName);
        }

        private void OnSpeakerConfigFeatureChange(object parameters)
        {
            SelectCurrentProfileSettings(true);
        }

        /// <summary>
        /// Updates isHPLineOut before re-selection because GetSpeakerMode reads it. A uint event
        /// value of 1 sets it, and any other uint clears it. When the event has no usable value,
        /// including a null parameters object, the headphone output feature is queried directly.
        /// </summary>
        private void OnHeadphoneOutputFeatureChange(object parameters)
        {
            var propertyChangedEvent = (IPropertyChangedEvent)parameters;
            object param = propertyChangedEvent?.GetValue();

            if (param != null && param is uint)
            {
                uint uParam = (uint)param;
                isHPLineOut = (uParam == 1);
            }
            else
            {
                isHPLineOut = (this.headphoneOutputFeature.GetHeadphoneOutput() == 1);
            }

            SelectCurrentProfileSettings(true);
        }

        private void OnOutputModeChanged(object parameters)
        {
            SelectCurrentProfileSettings(true);
        }

        /// <summary>
        /// Derives the mode that decides the current entry, starting from STEREO. The line-out flag
        /// promotes only STEREO to HEADPHONE; any other mode reported by the speaker config is
        /// returned as is. Example: a non-multiplex device whose config reports STEREO, with both
        /// output features present and isHPLineOut true, yields HEADPHONE.
        /// </summary>
        protected override SpeakerMode GetSpeakerMode()
        {
            var speakerMode = SpeakerMode.STEREO;

            if (this.SpeakerMethod == SpeakerAcquireMethod.MultiplexOutput)
            {
                if (this.outputModeFeature != null)
                {
                    var outputMode = this.outputModeFeature.GetValue<uint>("MultiplexOutputParameterId");
                    if (outputMode == /*OutputMode.HRTF_SPEAKER*/4)
                    {
                        speakerMode = SpeakerMode.HEADPHONE;
                    }

                    // The flag applies only when the output-mode value has not already chosen
                    // HEADPHONE and the HRTF feature exists. Without the output-mode feature, the
                    // result stays STEREO whatever the flag says.
                    if (this.aggregatedSpeakerHRTFFeature != null && speakerMode == SpeakerMode.STEREO && isHPLineOut)
                    {
                        speakerMode = SpeakerMode.HEADPHONE;
                    }
                }
            }
            else
            {
                if (this.speakerFeature != null)
                {
                    var speakerConfig = this.speakerFeature.GetSpeakerConfig();

                    // A missing speaker config reads as STEREO.
                    speakerMode = (speakerConfig == null) ? SpeakerMode.STEREO : speakerConfig.SpeakerMode;

                    if (this.outputModeFeature != null && this.headphoneOutputFeature != null)
                    {
                        if (speakerMode == SpeakerMode.STEREO && isHPLineOut)
                        {
                            speakerMode = SpeakerMode.HEADPHONE;
                        }
                    }
                }
            }

            return speakerMode;
        }

        /*MultiplexOutputIsChanged because of user modified hardware output (switch Headphone, adjust volume))
         * 1.SpeakerHRTFFeatureId -> SpeakerFeature -> Sync (GetSpeakerMode)
         * 2.MultiplexOutPutId -> OutputMode
        */
        private void OnSpeakerHRTFFeatureChanged(object parameters)
        {
            // Refreshed first because GetSpeakerMode, called during the selection, reads
            // isHPLineOut.
            this.isHPLineOut = GetSpeakerHRTF();
            SelectCurrentProfileSettings(true);
        }

        /// <summary>
        /// Returns true only when the HRTF feature exists and its parameter reads 1; a missing
        /// feature reads as false.
        /// </summary>
        private bool GetSpeakerHRTF()
        {
            AggregatedFeature speakerHRTFFeature = this.aggregatedSpeakerHRTFFeature;
            if (speakerHRTFFeature == null) { return false; }

            var hrtfValue = speakerHRTFFeature.GetValue<uint>("SpeakerHRTFParameterId");
            return hrtfValue == 1;
        }
    }
}
