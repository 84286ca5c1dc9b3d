/*
 * Exposes a device's separate game and voice levels as a single combined slider value, and decides
 * whether the page is usable from a stereo direct setting. Init finds the speaker and headset
 * render endpoints for the info text. InitFeature then reads both levels and the ranges that
 * define the slider, and InitDirectFeature reads the direct bit. Slider changes reach the device
 * through SetGameVoiceLevel, while device-side changes arrive through the two change handlers,
 * which update the cached levels or the direct flag and raise property changes.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.UI.Framework.Events;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Linq;
using System.Windows.Input;
using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Features;

namespace ZalnoBex.UI.Framework.CMDViewModels.GameVoice
{
    public class BaseGameVoicePageViewModel : ProductPageViewModel
    {
        /// <summary>
        /// True when bit 32 of the stereo direct parameter is set; while it is true and the direct
        /// feature exists, IsAvailable is false.
        /// </summary>
        protected bool isDirect;

        private DeviceEndpoint speakerEndpoint;
        private DeviceEndpoint headsetEndpoint;
        private string speakerName;
        private string headsetName;

        /// <summary>
        /// Cached copies of the two device parameters, from which GetGameVoiceLevel derives
        /// gameVoiceLevel after every read.
        /// </summary>
        private uint gameLevel;
        private uint voiceLevel;
        private uint gameVoiceLevel;

        private AggregatedFeature gameVoiceFeature;
        private EffectParameterRangeConfig<uint> gameRange;
        private EffectParameterRangeConfig<uint> gameVoiceRange;

        private AggregatedFeature aggregatedStereoDirectFeature;

        public uint GameVoiceLevel
        {
            get { return gameVoiceLevel; }
            // A new value writes both device levels through SetGameVoiceLevel before notifying; an
            // equal value writes nothing.
            set
            {
                if (gameVoiceLevel != value)
                {
                    gameVoiceLevel = value;
                    SetGameVoiceLevel();
                    RaisePropertyChanged(() => GameVoiceLevel);
                }
            }
        }

        /// <summary>
        /// Both bounds read gameVoiceRange, which InitFeature fills only when the feature is found.
        /// </summary>
        public uint MinGameVoiceLevel
        {
            get { return gameVoiceRange.Min; }
        }

        public uint MaxGameVoiceLevel
        {
            get { return gameVoiceRange.Max; }
        }

        public string Info
        {
            // If either endpoint was not found, both names stay null and the localized text is
            // formatted with them empty.
            get { return string.Format(Utility.GetLocalizedValue<string>("resGameVoiceInfo3"), speakerName, headsetName); }
        }

        /// <summary>
        /// Without the game voice feature the page is unavailable. With it, only direct mode can
        /// disable the page, and only when the direct feature itself exists.
        /// </summary>
        public virtual bool IsAvailable 
        { 
            get
            {
                if (gameVoiceFeature == null)
                {
                    return false;
                }
                if (aggregatedStereoDirectFeature != null && isDirect)
                {
                    return false;
                }
                return true;
            }
        }

        public string DisabledInfo
        {
            get
            {
                return string.Format(Utility.GetLocalizedValue<string>("resDisabledInfoInDirect"), Utility.GetLocalizedValue<string>("resGameVoiceTitle")); 
            }
        }

        public RelayCommand<MouseButtonEventArgs> ResetLevelCommand { get; set; }

        public BaseGameVoicePageViewModel(Device device)
            : base(device)
        {
            this.Init();
            this.ResetLevelCommand = new RelayCommand<MouseButtonEventArgs>(ResetLevelHandler);
        }

        /// <summary>
        /// 50 is passed through the property, so it reaches the device and raises the change like
        /// any slider move.
        /// </summary>
        private void ResetLevelHandler(MouseButtonEventArgs obj)
        {
            GameVoiceLevel = 50;
        }

        private void Init()
        {
            var endpoints = DeviceManager.Instance.GetMixerDeviceEndpoints(this.device);
            speakerEndpoint = endpoints.FirstOrDefault(p => p.EndpointFormFactor == EndpointFormFactor.Speakers && p.DataFlow == EDataFlow.eRender);
            headsetEndpoint = endpoints.FirstOrDefault(p => p.EndpointFormFactor == EndpointFormFactor.Headset && p.DataFlow == EDataFlow.eRender);
            if (speakerEndpoint != null && headsetEndpoint != null)
            {
                speakerName = speakerEndpoint.DeviceEndpointFriendlyNameShort;
                headsetName = headsetEndpoint.DeviceEndpointFriendlyNameShort;
            }
            this.InitFeature();
            this.InitDirectFeature();
        }

        /// <summary>
        /// The combined range keeps the game minimum and granularity and adds the voice maximum and
        /// default to the game ones, so two 0 to 50 ranges give 0 to 100. The backing field is set
        /// rather than the property, so startup does not write the levels back to the device.
        /// </summary>
        private void InitFeature()
        {
            gameVoiceFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(this.device, "GameVoiceFeatureId", EDataFlow.eRender);
            IsPageAvailable = gameVoiceFeature != null;
            if (gameVoiceFeature != null)
            {
                gameRange = this.gameVoiceFeature.GetRangeConfig<uint>("GameLevelParameterId");
                var voiceValue = this.gameVoiceFeature.GetRangeConfig<uint>("VoiceLevelParameterId");

                gameVoiceRange = new EffectParameterRangeConfig<uint>(gameRange.Min, gameRange.Max + voiceValue.Max, gameRange.Granularity,
                    gameRange.Default + voiceValue.Default);

                this.gameLevel = this.gameVoiceFeature.GetValue<uint>("GameLevelParameterId");
                this.voiceLevel = this.gameVoiceFeature.GetValue<uint>("VoiceLevelParameterId");
                gameVoiceLevel = GetGameVoiceLevel();

                gameVoiceFeature.EffectParameterValueChangedHanlder += GameVoiceFeature_EffectParameterValueChangedHanlder;
            }
        }

        /// <summary>
        /// Moves the handler from any earlier direct feature to the newly found one, and raises
        /// IsAvailable only when a feature is found.
        /// </summary>
        protected virtual void InitDirectFeature()
        {
            if (aggregatedStereoDirectFeature != null)
            {
                aggregatedStereoDirectFeature.EffectParameterValueChangedHanlder -= OnStereoDirectFeatureChanged;
            }
            aggregatedStereoDirectFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(this.device, "StereoDirectFeatureId", EDataFlow.eRender);
            if (aggregatedStereoDirectFeature != null)
            {
                aggregatedStereoDirectFeature.EffectParameterValueChangedHanlder += OnStereoDirectFeatureChanged;
                this.isDirect = this.GetStereoDirect();
                RaisePropertyChanged(() => IsAvailable);
            }
        }

        /// <summary>
        /// Only uint values are used. The value is stored as game or voice by parameter id, but the
        /// combined level is recomputed and raised for any uint change. Writing the field rather
        /// than the property keeps the update from being sent back to the device.
        /// </summary>
        private void GameVoiceFeature_EffectParameterValueChangedHanlder(object parameters)
        {
            var changedEvent = (IPropertyChangedEvent)parameters;
            IDeviceRepositoryKey repositoryKey = changedEvent?.GetRepositoryKey();
            var value = changedEvent?.GetValue();
            if (value != null && value is uint)
            {
                var targetValue = (uint)value;

                var id = changedEvent?.GetEffectParameterId();
                if ("GameLevelParameterId" == id)
                {
                    this.gameLevel = targetValue;
                }
                if ("VoiceLevelParameterId" == id)
                {
                    this.voiceLevel = targetValue;
                }

                this.gameVoiceLevel = GetGameVoiceLevel();
                RaisePropertyChanged(() => GameVoiceLevel);
            }
        }

        protected override void OnUILanguageChanged()
        {
            RaisePropertyChanged(() => Info);
        }

        /// <summary>
        /// The game level counts inversely: with gameRange.Max of 50, game 50 and voice 0 give 0,
        /// game 0 and voice 50 give 100, and game 30 and voice 50 give 70.
        /// </summary>
        uint GetGameVoiceLevel()
        {
            return voiceLevel + (gameRange.Max - gameLevel);
        }

        /// <summary>
        /// Splits the combined level back at 50: level 70 gives game 30 and voice 50, and level 20
        /// gives game 50 and voice 20. A level above 100 wraps the unsigned subtraction to a large
        /// number, so Min yields 50 for game.
        /// </summary>
        void SetGameVoiceLevel()
        {
            var gameValue = Math.Min(100 - gameVoiceLevel, 50u);
            var voiceValue = Math.Min(gameVoiceLevel, 50u);

            gameVoiceFeature.SetValue<uint>(gameValue, "GameLevelParameterId");
            gameVoiceFeature.SetValue<uint>(voiceValue, "VoiceLevelParameterId");
        }

        private void OnStereoDirectFeatureChanged(object parameters)
        {
            var changedEvent = (IPropertyChangedEvent)parameters;
            var value = changedEvent?.GetValue();
            if (value != null && value is uint && "StereoDirectParameterId" == changedEvent.GetEffectParameterId())
            {
                uint param = (uint)value;
                // Only the bit with value 32 counts as direct, and a missing or non-uint value, or
                // a change of another parameter, is re-read from the device.
                isDirect = (param & 32u) != 0;
            }
            else
            {
                isDirect = GetStereoDirect();
            }
            
            // IsAvailable is raised on every event, whichever branch set isDirect.
            RaisePropertyChanged(() => IsAvailable);
        }

        /// <summary>
        /// Returns true when no direct feature is set; IsAvailable ignores isDirect in that case.
        /// </summary>
        protected bool GetStereoDirect()
        {
            var aggregatedFeature = aggregatedStereoDirectFeature;
            if (aggregatedFeature == null)
            {
                return true;
            }
            uint param = aggregatedFeature.GetValue<uint>("StereoDirectParameterId");
            return (param & 32u) != 0;
        }
    }
}
