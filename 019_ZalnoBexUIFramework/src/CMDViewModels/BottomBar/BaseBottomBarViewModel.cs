/*
 * Drives a device's bottom bar: master volume, microphone level and mute, the headphone/speaker
 * output switch, direct and scout modes, and the active audio profile name. Init fetches each
 * device feature from the selection service and the profile pool, subscribes to its change events
 * and seeds cached fields. Later events refresh those fields and raise property changes so bound
 * controls update. Output mode works in both directions: GetOutputMode reads the device speaker
 * config into isHeadphone and isDirect, and the IsHeadphone setter calls SetOutputMode to choose a
 * config, write it and save the user's speaker channel mask.
 */
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Mixer;
using Talrerio.Platform.Profiles;
using Talrerio.Platform.Profiles.Audio;
using Talrerio.Platform.Profiles.Eq;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.CMDViewModels.Cinematic;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.Localization;
using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;
using System.Windows.Media;
using System.Linq;
using CHDevices = Talrerio.Platform.Devices;
using System;

namespace ZalnoBex.UI.Framework.CMDViewModels.BottomBar
{
    public class BaseBottomBarViewModel : BottomBarViewModel
    {
        #region Properties
        // Mixer
        bool micMute = false;
        /// <summary>
        /// Cached microphone level, kept in step by InitMic and MicMixerChangedHandler and pushed
        /// to micLine by the MicVolume setter.
        /// </summary>
        float micVolume = 0;
        /// <summary>
        /// Resource keys that UpdateBottomBar chooses between for the output button image,
        /// depending on isHeadphone.
        /// </summary>
        const string RES_HEADPHONE = "BottomBar_HeadphoneImage";
        const string RES_SPEAKER = "BottomBar_SpeakerImage";
        /// <summary>
        /// Microphone line shared through MixerLinePool by endpoint id; it stays null when the
        /// device has no microphone endpoint, which is why the setters use ?. on it.
        /// </summary>
        Talrerio.Platform.Mixer.MixerLine micLine;
        /// <summary>
        /// The master on/off feature and its cached state feed IsSBX and are refreshed by
        /// OnMasterOnOffChanged.
        /// </summary>
        AggregatedFeature masterOnOffFeature;
        private bool isMasterOnOffEnabled = false;
        AggregatedFeature scoutFeature;
        private bool isScoutOnOffEnabled = false;

        public bool IsMasterVolumeAvailable { get; set; }
        public bool IsMicAvailable { get; set; }

        //Output mode

        public bool IsScoutEnabled
        {
            get
            {
                // Scout is reported as off whenever direct mode is on, whatever the cached feature
                // state is.
                return (IsDirect == true) ? false : isScoutOnOffEnabled;
            }
            set
            {
                // The scout feature is written only on a real change of value.
                if (isScoutOnOffEnabled != value)
                {
                    isScoutOnOffEnabled = value;
                    scoutFeature.SetEnabled(value);
                }
            }
        }
        /// <summary>
        /// Set by GetOutputMode and InitDirectFeature to true when the speaker mode is
        /// HeadphoneVirtualist, MultiFactor or SpatialVirtualist.
        /// </summary>
        protected bool isDirect = false;
        protected AggregatedSpeakerConfigFeature aggregatedSpeakerConfigFeature;
        /// <summary>
        /// Non-headphone configs sorted by ascending channel mask; InitOutputMode fills this list
        /// and SetOutputMode searches it.
        /// </summary>
        protected List<SpeakerConfig> supportedSpeakerConfigs = new List<SpeakerConfig>();
        /// <summary>
        /// Headphone configs sorted the same way; an empty list makes IsHPAvailable false and hides
        /// the output button.
        /// </summary>
        protected List<SpeakerConfig> supportedHeadphoneConfigs = new List<SpeakerConfig>();
        protected bool isHeadphone = false;

        // Main Page
        AudioProfileManager audioProfileManager;
        AudioProfile activeProfile;
        IMixerEndpointProvider deviceManager = null;
        protected AggregatedFeature deviceEQFeature;
        EqProfileManager eqProfileManager;
        #endregion

        #region Virtual Properties
        public virtual bool IsHeadphone
        {
            get
            {
                return isHeadphone;
            }
            set
            {
                if (isHeadphone != value)
                {
                    // The field must be assigned before SetOutputMode runs, because SetOutputMode
                    // reads isHeadphone to decide which config to write.
                    isHeadphone = value;
                    SetOutputMode();
                    this.RaisePropertyChanged(() => IsHeadphone);
                    this.RaisePropertyChanged(() => SBXBtnToolTip);
                }
            }
        }

        public bool IsDirect
        {
            get
            {
                return isDirect;
            }
            set
            {
                if (isDirect != value)
                {
                    // IsScoutEnabled and IsSBX are both derived from IsDirect, so their bindings
                    // are refreshed too.
                    isDirect = value;
                    this.RaisePropertyChanged(() => IsDirect);
                    this.RaisePropertyChanged(() => IsScoutEnabled);
                    this.RaisePropertyChanged(() => IsSBX);
                }
            }
        }

        public bool IsSBX
        {
            get
            {
                // Example: not direct, scout off and master on gives true; direct on, scout on or
                // master off each gives false.
                return !IsDirect && !IsScoutEnabled && isMasterOnOffEnabled;
            }
        }

        public string ActiveProfileName
        {
            get
            {
                // Looks up a localized name keyed by the profile id and falls back to the
                // profile's own Name when that lookup gives null or empty.
                string profileName = Utility.GetLocalizedValue<string>(activeProfile.Id);
                if (!String.IsNullOrEmpty(profileName))
                    return profileName;

                return activeProfile.Name;
            }
        }

        public string SBXBtnToolTip
        {
            get
            {
                // Rebuilt on every read as the localized "resOutput" text, ": ", then the
                // headphone or speaker text, so a language switch shows once the property is
                // raised.
                string outputMode = this.isHeadphone ? Utility.GetLocalizedValue<string>("resHeadphoneModeTooltip") : Utility.GetLocalizedValue<string>("resSpeakerModeTooltip");
                outputMode = Utility.GetLocalizedValue<string>("resOutput") +": " + outputMode;

                return outputMode;
            }
        }

        public bool IsHPAvailable { get; set; }

        public ImageSource SBXImage { get; set; }
        public ImageSource OutputButtonImage { get; set; }
        public BaseEncoderPageViewModel EncoderPageViewModel { get; set; }

        /// <summary>
        /// To override if needed
        /// </summary>
        public virtual bool IsShowLED
        {
            get
            {
                return false;
            }
        }

        public DeviceState State { get; set; }

        /// <summary>
        /// InitOutputMode must run before InitDirectFeature, which reads the
        /// aggregatedSpeakerConfigFeature that InitOutputMode fetches. UpdateBottomBar follows the
        /// output-mode steps so the image matches isHeadphone. The last hooks are empty here for
        /// derived classes to fill.
        /// </summary>
        protected override void Init()
        {
            InitVolume();
            InitMic();
            InitMasterOnOff();
            InitScoutMode();
            InitOutputMode();
            InitDirectFeature();
            InitProfileManager();
            UpdateBottomBar();
            InitDeviceEqFeature();
            InitSXFiFeature();
            InitEqFeature();
            InitFentetia();
        }

        public void Update()
        {
            // Re-runs the full Init sequence. The feature and profile-manager steps detach their
            // old handlers first, so repeated updates don't stack subscriptions.
            Init();
            this.RaisePropertyChanged(() => IsSBX);
        }

        protected void UpdateBottomBar()
        {
            // Chooses the headphone or speaker image brush and raises both bound properties that
            // depend on the output mode.
            OutputButtonImage = Utility.GetResourceImageBrush(isHeadphone ? RES_HEADPHONE : RES_SPEAKER);
            this.RaisePropertyChanged(() => OutputButtonImage);
            this.RaisePropertyChanged(() => SBXBtnToolTip);
        }

        public virtual bool IsShowOutputButton
        {
            // The output switch is shown only when the device supports at least one headphone
            // config.
            get { return IsHPAvailable; }
        }

        public virtual bool IsSPDIFDirect { get; set; }

        public virtual bool IsFentetiaStreaming { get; set; }
        #endregion

        /// <summary>
        /// ##In derived class, please order Init sequence: (Mandatory)
        /// InitDirectFeature()
        /// InitOutputMode()
        /// InitProfileManager()
        /// InitDeviceEqFeature()
        /// </summary>
        /// <param name="device"></param>
        #region Override
        public BaseBottomBarViewModel(CHDevices.Models.Device device)
            : base(device)
        {
            // The tooltip and profile name are localized, so they are re-raised through
            // OnUILanguageChanged when the UI language changes.
            LanguageSwitcher.Instance.LanguageChanged += OnUILanguageChanged;
        }
        #endregion

        #region Override & Virtual Methods
        protected override void OnUILanguageChanged()
        {
            this.RaisePropertyChanged(() => SBXBtnToolTip);
            this.RaisePropertyChanged(() => ActiveProfileName);
        }
        protected virtual void InitSpeakerConfigFeature()
        {
            // Detaches from the previous feature so that a repeated Init does not call
            // OnOutputModeChanged twice per change.
            if (aggregatedSpeakerConfigFeature != null)
            {
                aggregatedSpeakerConfigFeature.SpeakerConfigChangedHandler -= OnOutputModeChanged;
            }

            // A null result leaves output mode at its defaults and makes InitOutputMode skip
            // building the lists.
            aggregatedSpeakerConfigFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device);
            if (aggregatedSpeakerConfigFeature != null)
            {
                aggregatedSpeakerConfigFeature.SpeakerConfigChangedHandler += OnOutputModeChanged;            
            }
        }

        protected virtual void InitOutputMode()
        {
            InitSpeakerConfigFeature();
            if (aggregatedSpeakerConfigFeature != null)
            {
                // Reads the device's current mode first so that isHeadphone and isDirect are valid
                // before the lists are built.
                GetOutputMode();

                //Get all supported configs with the order by default channel value for convenience of usage in function SetOutputMode
                supportedSpeakerConfigs = aggregatedSpeakerConfigFeature.GetSupportedSpeakerConfigs()
                                           .Where(c => c.SpeakerMode != SpeakerMode.Headphone && c.SpeakerMode != SpeakerMode.HeadphoneVirtualist)
                                           .OrderBy(p => p.SpeakerChannelMask)
                                           .ToList();

                // Uses the same two modes as the speaker filter but inverted, so each supported
                // config goes into exactly one of the two lists.
                supportedHeadphoneConfigs = aggregatedSpeakerConfigFeature.GetSupportedSpeakerConfigs()
                                           .Where(c => c.SpeakerMode == SpeakerMode.Headphone || c.SpeakerMode == SpeakerMode.HeadphoneVirtualist)
                                           .OrderBy(p => p.SpeakerChannelMask)
                                           .ToList();
                // Example: a device that reports a single Headphone config gives Count 1, so this
                // is true.
                IsHPAvailable = (supportedHeadphoneConfigs.Count == 0) ? false : true;
                this.RaisePropertyChanged(() => IsHPAvailable);
            }
        }

        /// <summary>
        /// Assigns the fields directly instead of going through the setters. The IsHeadphone setter
        /// would call SetOutputMode and write a config back to the device during what is only a
        /// read. A null config leaves the previous state unchanged.
        /// </summary>
        protected virtual void GetOutputMode()
        {
            SpeakerConfig config = aggregatedSpeakerConfigFeature.GetSpeakerConfig();
            if (config == null)
            {
                return;
            }

            if (config.SpeakerMode == SpeakerMode.HeadphoneVirtualist || config.SpeakerMode == SpeakerMode.Headphone)
            {
                isHeadphone = true;
            }
            else
            {
                isHeadphone = false;
            }

            this.RaisePropertyChanged(() => IsHeadphone);

            // HeadphoneVirtualist counts as both headphone and direct; MultiFactor and
            // SpatialVirtualist count as direct speaker modes.
            if (config.SpeakerMode == SpeakerMode.HeadphoneVirtualist || config.SpeakerMode == SpeakerMode.MultiFactor || config.SpeakerMode == SpeakerMode.SpatialVirtualist)
            {
                isDirect = true;
            }
            else
            {
                isDirect = false;
            }

            this.RaisePropertyChanged(() => IsDirect);
            this.RaisePropertyChanged(() => IsSBX);

            UpdateBottomBar();
        }

        /// <summary>
        /// Chooses a config that matches the new isHeadphone value within the current family
        /// (direct or not), writes it to the device and saves a speaker choice for the next switch.
        /// </summary>
        protected virtual void SetOutputMode()
        {
            SpeakerConfig config = aggregatedSpeakerConfigFeature.GetSpeakerConfig();
            if (config == null)
            {
                return;
            }

            // The family is judged from the config in place before the switch; here only
            // HeadphoneVirtualist and MultiFactor count as direct.
            bool isDirectSetting = (config.SpeakerMode == SpeakerMode.HeadphoneVirtualist || config.SpeakerMode == SpeakerMode.MultiFactor);
            SpeakerConfig configtoSet;

            if (isDirectSetting == true)
            {
                //Find config according to isHeadphone
                if (isHeadphone == true)
                {
                    // Gives null when no HeadphoneVirtualist config is supported; the null check
                    // below then ends the method without writing.
                    configtoSet = supportedHeadphoneConfigs.Find(c => c.SpeakerMode == SpeakerMode.HeadphoneVirtualist);
                }
                else //Direct Speaker config workaround, Fix issue when plugin Direct headphone and switch from DSP to Scout on UI
                {
                    //Read config from UserSetting according to device
                    uint spkChannelMask = UserManager.Instance.GetProductSettings(device.DeviceName)?.GetSelectedDirectSpeakerChannelMask() ?? 0;
                    // Missing product settings give 0 here, and this branch does not replace 0. It
                    // goes on to the lookup and, if nothing matches, to the mask-3 fallback.
                    if (spkChannelMask == uint.MaxValue) //Default value if don't read from UserSetting vaild value
                    {
                        spkChannelMask = 3u; //Set default channel mask
                    }
                    if (config.SpeakerMode != SpeakerMode.HeadphoneVirtualist) //Not Headphone, then follow current setting.
                    {
                        // Example: switching from MultiFactor with mask 63 keeps 63. The stored or
                        // default mask is used only when switching away from HeadphoneVirtualist.
                        spkChannelMask = config.SpeakerChannelMask;
                    }
                    // A match needs both MultiFactor mode and the exact channel mask.
                    configtoSet = supportedSpeakerConfigs.FirstOrDefault(c => c.SpeakerMode == SpeakerMode.MultiFactor && c.SpeakerChannelMask == spkChannelMask);
                    if (configtoSet == null) //if configtoSet cannot find in supported list, set to default directly.
                    {
                        configtoSet = supportedSpeakerConfigs.FirstOrDefault(c => c.SpeakerMode == SpeakerMode.MultiFactor && c.SpeakerChannelMask == 3u);
                    }
                }
            }
            else //Not Direct device
            {
                if (isHeadphone == true)
                {
                    // Because of the OrderBy in InitOutputMode, this is the headphone config with
                    // the lowest channel mask.
                    configtoSet = supportedHeadphoneConfigs[0];
                }
                else //Speaker config
                {
                    //Read config from UserSetting according to device
                    uint spkChannelMask = UserManager.Instance.GetProductSettings(device.DeviceName)?.GetSelectedSpeakerChannelMask() ?? 0;
                    // Both a missing setting (0) and the unset marker (uint.MaxValue) become 63.
                    // For example, a product with no saved choice looks for a supported config
                    // with mask 63.
                    if (spkChannelMask == uint.MaxValue || spkChannelMask == 0)
                    {
                        spkChannelMask = 63u; //Set default channel mask
                    }

                    // Matches on channel mask only, whatever the speaker mode of the config.
                    configtoSet = supportedSpeakerConfigs.FirstOrDefault(c => c.SpeakerChannelMask == spkChannelMask);
                    Logger.Debug(string.Format("spkChannelMask in SetOutputMode is: {0}.", spkChannelMask));
                }
            }

            // With no matching config, nothing is written or saved and the bottom bar is not
            // refreshed.
            if (configtoSet == null)
            {
                Logger.Info("config in SetOutputMode is null.");
                return;
            }

            aggregatedSpeakerConfigFeature.SetSpeakerConfig(configtoSet);

            // Only speaker choices are saved, in separate slots for direct and non-direct, so each
            // family restores its own mask on the next switch.
            if (isHeadphone == false)
            {
                if (isDirectSetting == true)
                {
                    UserManager.Instance.GetProductSettings(device.DeviceName)?.SetSelectedDirectSpeakerChannelMask(configtoSet.SpeakerChannelMask);
                }
                else
                {
                    UserManager.Instance.GetProductSettings(device.DeviceName)?.SetSelectedSpeakerChannelMask(configtoSet.SpeakerChannelMask);
                }
            }
            UpdateBottomBar();
        }

        /// <summary>
        /// Called by the speaker-config feature when the device changes mode; it re-reads the state
        /// without writing anything back.
        /// </summary>
        protected void OnOutputModeChanged(object parameters)
        {
            GetOutputMode();
        }

        void InitProfileManager()
        {
            // Detaches from the previous manager so that a repeated Init does not register the
            // handlers twice.
            if (audioProfileManager != null)
            {
                audioProfileManager.ActiveProfileChangedHandler -= ActiveProfileChangedHandler;
                audioProfileManager.ProfileListChangedHandler -= ProfileListChanged;
            }

            audioProfileManager = ProfileManagerPool.Instance.GetAudioProfileManager(device);
            if (audioProfileManager != null)
            {
                // Seeds the cached profile so that ActiveProfileName works before any change event
                // arrives.
                activeProfile = (AudioProfile)audioProfileManager.GetActiveProfile();
                audioProfileManager.ActiveProfileChangedHandler += ActiveProfileChangedHandler;
                audioProfileManager.ProfileListChangedHandler += ProfileListChanged;
            }

            eqProfileManager = ProfileManagerPool.Instance.GetEqProfileManager(device);
        }

        /// <summary>
        /// An active-profile change and a list change are handled the same way: the active profile
        /// is fetched again and its name is raised.
        /// </summary>
        private void ActiveProfileChangedHandler(string Id)
        {
            ProfileListChanged();
        }

        private void ProfileListChanged()
        {
            activeProfile = (AudioProfile)audioProfileManager.GetActiveProfile();
            this.RaisePropertyChanged(() => ActiveProfileName);
        }

        private void InitMasterOnOff()
        {
            // Detaches the old handler so that a repeated Init keeps a single subscription.
            if (masterOnOffFeature != null)
            {
                masterOnOffFeature.FeatureToggledHandler -= OnMasterOnOffChanged;
            }

            masterOnOffFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "MasterOnOffFeatureId", Talrerio.Platform.CoreAudio.Enumerations.EDataFlow.RENDER);
            if (masterOnOffFeature != null)
            {
                // Seeds the cached state before subscribing, so IsSBX is valid at once.
                isMasterOnOffEnabled = masterOnOffFeature.IsEnabled();
                masterOnOffFeature.FeatureToggledHandler += OnMasterOnOffChanged;
            }
        }

        private void OnMasterOnOffChanged(object parameters)
        {
            // Reads the state back from the feature and does not use the event argument.
            isMasterOnOffEnabled = masterOnOffFeature.IsEnabled();
            this.RaisePropertyChanged(() => IsSBX);
            UpdateBottomBar();
        }

        private void InitScoutMode()
        {
            if (scoutFeature != null)
            {
                scoutFeature.FeatureToggledHandler -= OnScoutModeChanged;
            }

            scoutFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "ScoutFeatureId", Talrerio.Platform.CoreAudio.Enumerations.EDataFlow.RENDER);
            if (scoutFeature != null)
            {
                // Seeds the cached scout state that backs IsScoutEnabled and IsSBX.
                isScoutOnOffEnabled = scoutFeature.IsEnabled();
                scoutFeature.FeatureToggledHandler += OnScoutModeChanged;
            }
        }

        private void OnScoutModeChanged(object parameters)
        {
            // Re-reads the scout state and raises every property derived from it.
            isScoutOnOffEnabled = scoutFeature.IsEnabled();
            this.RaisePropertyChanged(() => IsScoutEnabled);
            this.RaisePropertyChanged(() => IsDirect);
            this.RaisePropertyChanged(() => IsSBX);
        }

        protected virtual void InitSXFiFeature()
        {
            // Defaults to off; derived classes override this to read a real feature.
            IsSXFiOn = false;
        }

        public bool IsSXFiOn { get; set; }

        public bool MicMute
        {
            get
            {
                return micMute;
            }
            set
            {
                if (micMute != value)
                {
                    micMute = value;
                    // The cached value changes even without a mic line; the device is written only
                    // when a line exists.
                    micLine?.SetMute(micMute);
                    this.RaisePropertyChanged(() => MicMute);
                }
            }
        }

        public float MicVolume
        {
            get
            {
                return micVolume;
            }
            set
            {
                if (micVolume != value)
                {
                    micVolume = value;
                    // Same pattern as MicMute: the cached level is updated and pushed to the line
                    // only if one exists.
                    micLine?.SetLevel(micVolume);
                    this.RaisePropertyChanged(() => MicVolume);
                }
            }
        }

        private void InitMic()
        {
            Logger.Debug("BottomBar Initialize InitMic Start");
            IsMicAvailable = false;
            Logger.Debug(string.Format("BottomBar InitMic device.DeviceEndpoints.Count is {0}", device.DeviceEndpoints.Count));
            // With no endpoints, the microphone stays unavailable and micLine keeps its earlier
            // value.
            if (device.DeviceEndpoints.Count > 0)
            {
                deviceManager = CHDevices.Models.DeviceManager.Instance;
                List<DeviceEndpoint> mixerEndpoints = deviceManager.GetMixerDeviceEndpoints(device);
                // Takes the first mixer endpoint whose form factor is Microphone.
                DeviceEndpoint mixerEndpoint = mixerEndpoints.FirstOrDefault(e => e.EndpointFormFactor == Talrerio.Platform.CoreAudio.Enumerations.EndpointFormFactor.Microphone);

                if (mixerEndpoint != null)
                {
                    // Reuses a pooled line for this endpoint id so that other views share the same
                    // line.
                    micLine = (Talrerio.Platform.Mixer.MixerLine)Talrerio.Platform.Mixer.MixerLinePool.Instance.GetMixerLine(mixerEndpoint.DeviceEndpointId);
                    if (micLine == null)
                    {
                        Logger.Debug("BottomBar Initialize InitMic new MixerLine Start");
                        micLine = new Talrerio.Platform.Mixer.MixerLine(mixerEndpoint.DeviceEndpointId);
                        Talrerio.Platform.Mixer.MixerLinePool.Instance.AddMixerLine(mixerEndpoint.DeviceEndpointId, micLine);
                        Logger.Debug("BottomBar Initialize InitMic new MixerLine done");

                        // The change handler is attached only to a line created here.
                        micLine.MixerChangedHandler += MicMixerChangedHandler;
                    }
                    // Assigns the fields directly so the setters don't write the values back to
                    // the device.
                    micMute = micLine.GetMute();
                    micVolume = micLine.GetLevel();
                    this.RaisePropertyChanged(() => MicVolume);
                    Logger.Debug("BottomBar Initialize InitMic micLine.GetMute() done");
                    IsMicAvailable = true;
                }
            }
            this.RaisePropertyChanged(() => IsMicAvailable);
            Logger.Info("BottomBar Initialize InitMic done");
        }

        /// <summary>
        /// Device-side changes update the fields directly, bypassing the setters so nothing is
        /// echoed back through SetMute or SetLevel. The per-channel arguments are not used.
        /// </summary>
        private void MicMixerChangedHandler(float volume, bool mute, uint channels, float[] channelVolumes)
        {
            micMute = mute;
            micVolume = volume;
            this.RaisePropertyChanged(() => MicMute);
            this.RaisePropertyChanged(() => MicVolume);
        }

        private void InitVolume()
        {
            IsMasterVolumeAvailable = false;
            if (device.DeviceEndpoints != null)
            {
                // Takes the first render endpoint as the master volume source.
                DeviceEndpoint rendorEndoint = device.DeviceEndpoints.FirstOrDefault(p => p.DataFlow == Talrerio.Platform.CoreAudio.Enumerations.EDataFlow.RENDER);
                if (rendorEndoint != null)
                {
                    // Reuses the pooled line for this endpoint id, or creates and pools one if
                    // there is none.
                    MasterVolume = (Talrerio.Platform.Mixer.MixerLine)Talrerio.Platform.Mixer.MixerLinePool.Instance.GetMixerLine(rendorEndoint.DeviceEndpointId);
                    if (MasterVolume == null)
                    {
                        MasterVolume = new Talrerio.Platform.Mixer.MixerLine(rendorEndoint.DeviceEndpointId);
                        Talrerio.Platform.Mixer.MixerLinePool.Instance.AddMixerLine(rendorEndoint.DeviceEndpointId, MasterVolume);
                    }
                    IsMasterVolumeAvailable = true;
                }
                else
                {
                    // A device without a render endpoint has no master volume, and
                    // IsMasterVolumeAvailable stays false.
                    MasterVolume = null;
                }
            }
            this.RaisePropertyChanged(() => IsMasterVolumeAvailable);
        }

        /// <summary>
        /// Returns early when the speaker-config feature has not been fetched yet. This method only
        /// ever sets isDirect to true and never resets it to false.
        /// </summary>
        protected virtual void InitDirectFeature()
        {
            SpeakerConfig config = aggregatedSpeakerConfigFeature?.GetSpeakerConfig();
            if (config == null)
            {
                return;
            }

            if (config.SpeakerMode == SpeakerMode.HeadphoneVirtualist || config.SpeakerMode == SpeakerMode.MultiFactor || config.SpeakerMode == SpeakerMode.SpatialVirtualist)
            {
                isDirect = true;
                this.RaisePropertyChanged(() => IsDirect);
            }
        }

        /// <summary>
        /// Empty hook; derived classes override it to set up device EQ.
        /// </summary>
        protected virtual void InitDeviceEqFeature()
        {

        }

        protected virtual void InitEqFeature()
        {

        }

        protected virtual void InitFentetia()
        {

        }
        #endregion

        /// <summary>
        /// One logger per class, named after the declaring type found through reflection.
        /// </summary>
        protected static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
