/*
 * Drives a device's bottom bar from several aggregated render-flow features of one device: stereo
 * direct, device EQ, graphic EQ, SXFi, the multiplex output target and headphone output. Each Init
 * method detaches its handler from any earlier feature instance, fetches the feature again,
 * subscribes and reads an initial value. The change handlers update shared fields such as
 * isDirect, isEqOn, isHeadphone, isHPLineOut and LastSelectedIndex. UpdateDeviceState folds these
 * fields into one State, with direct mode ranked above EQ off and EQ off ranked above the EQ slot.
 * SetOutputMode writes the chosen output and picks a channel layout from saved product settings,
 * searching the lists that InitOutputMode builds.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.UI.Framework.CMDViewModels;
using ZalnoBex.UI.Framework.CMDViewModels.BottomBar;
using ZalnoBex.UI.Framework.Utils;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DeviceState = ZalnoBex.UI.Framework.Utils.DeviceState;

namespace Talrerio.SBConnect2.X3.ViewModels
{
    /// <summary>
    /// Keeps the bar's headphone or speaker choice, its direct mode and its EQ indicator in step
    /// with the device, and pushes the user's output choice back to the device.
    /// </summary>
    public class X3BottomBarViewModel : BaseBottomBarViewModel
    {
        /// <summary>
        /// Mirrors the graphic EQ toggle; it stays false until InitEqFeature finds the feature.
        /// </summary>
        private bool isEqOn = false;
        private AggregatedFeature aggregatedStereoDirectFeature;
        private IAggregatedFeatureAsync SXFiFeature;
        private AggregatedFeature EQFeature;
        private AggregatedFeature outputTargetFeature;
        protected AggregatedHeadphoneOutputFeature aggregatedHeadphoneOutputFeature;

        /// <summary>
        /// True when the headphone output feature is enabled, that is, set to line out;
        /// SetOutputMode also forces it when there is no multiplex feature.
        /// </summary>
        private bool isHPLineOut = false;

        /// <summary>
        /// A value of -1 means no slot is known yet, so UpdateDeviceState reads the current slot
        /// from the device EQ feature instead.
        /// </summary>
        private int LastSelectedIndex = -1;

        /// <summary>
        /// Physical layouts reported by the speaker config feature; each Init pass replaces the
        /// list, and SetSpeaker and SetHeadphone map these masks onto a logical 5.1 config.
        /// </summary>
        protected List<SpeakerConfig> additionalConfigs = new List<SpeakerConfig>();

        /// <summary>
        /// Read from DeviceEQCountParameterId; it stays 0 when the device EQ feature is absent.
        /// </summary>
        private int supportedDeviceEQCount = 0;
        /// <summary>
        /// Whether the multiplex feature last reported headphone; GetOutputMode uses it only when
        /// that feature exists and line out is on.
        /// </summary>
        private bool isOutputHP = false;

        public override bool IsShowLED
        {
            get
            {
                // For example, with a count of 1 the LED stays hidden in every state, and with a
                // count of 2 it shows unless the state is EQ off or Direct.
                if (State != DeviceState.SXFIEQOFF && State != DeviceState.Direct && supportedDeviceEQCount >= 2)
                {
                    return true;
                }
                return false;
            }
        }

        public override bool IsShowOutputButton
        {
            get
            {
                // IsHPAvailable is set in InitOutputMode from whether any headphone layouts exist.
                return IsHPAvailable;
            }
        }

        /// <summary>
        /// Fentetia streaming and SPDIF direct are never offered on this device.
        /// </summary>
        public override bool IsFentetiaStreaming => false;

        public override bool IsSPDIFDirect => false;

        /// <summary>
        /// Field initializers such as additionalConfigs run before the base constructor, so they
        /// are already set when the body below runs.
        /// </summary>
        public X3BottomBarViewModel(Device device) : base(device)
        {
            InitOutputTargetFeature();
            InitializeHeadphoneVirtualization();
        }

        protected override void InitDirectFeature()
        {
            // Detaching first keeps a re-initialisation from leaving the old instance calling back
            // or subscribing the handler twice.
            if (aggregatedStereoDirectFeature != null)
            {
                aggregatedStereoDirectFeature.EffectParameterValueChangedHanlder -= OnStereoDirectFeatureChanged;
            }

            aggregatedStereoDirectFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(
                device, "StereoDirectFeatureId", EDataFlow.eRender);

            if (aggregatedStereoDirectFeature != null)
            {
                aggregatedStereoDirectFeature.EffectParameterValueChangedHanlder +=
                    new EffectParameterValueChangedDelegate(OnStereoDirectFeatureChanged);

                isDirect = GetStereoDirect();
                RaisePropertyChanged(() => IsDirect);
            }
        }

        private void OnStereoDirectFeatureChanged(object parameters)
        {
            // A uint payload is taken as is, and any nonzero value means direct; any other payload
            // falls back to reading the feature.
            object value = ((IPropertyChangedEvent)parameters)?.GetValue();
            if (value != null && value is uint)
            {
                isDirect = (uint)value != 0;
            }
            else
            {
                isDirect = GetStereoDirect();
            }

            RaisePropertyChanged(() => IsDirect);
            RaisePropertyChanged(() => IsScoutEnabled);
            RaisePropertyChanged(() => IsSBX);

            // Reuses the last slot reported by the device EQ event; when none is known (-1), the
            // slot is read from the device.
            UpdateDeviceState(LastSelectedIndex);
        }

        protected bool GetStereoDirect()
        {
            AggregatedFeature aggregatedFeature = aggregatedStereoDirectFeature;
            if (aggregatedFeature == null)
            {
                // With no stereo direct feature, the device is treated as always direct.
                return true;
            }
            // Only bit 32 matters: a value of 33 gives true and 1 gives false.
            return ((aggregatedFeature.GetValue<uint>("StereoDirectParameterId") & 32) != 0);
        }

        protected override void SetOutputMode()
        {
            SpeakerConfig speakerConfig;
            if (isHeadphone)
            {
                // Without a multiplex feature, headphone selection is expressed by turning the
                // headphone output feature to line out.
                if (outputTargetFeature == null)
                {
                    isHPLineOut = true;
                    SelectedHeadphoneOutputChanged();
                }
                outputTargetFeature?.SetValue<uint>((uint)SoundCoreMultiplexOutput.Headphone,
                    "MultiplexOutputParameterId");
                speakerConfig = SetHeadphone();
            }
            else
            {
                if (outputTargetFeature == null)
                {
                    isHPLineOut = false;
                    SelectedHeadphoneOutputChanged();
                }

                outputTargetFeature?.SetValue<uint>((uint)SoundCoreMultiplexOutput.Lineout, "MultiplexOutputParameterId");
                // With a multiplex feature and line out on, a speaker selection still applies a
                // headphone layout.
                if (isHPLineOut && outputTargetFeature != null)
                {
                    speakerConfig = SetHeadphone();
                }
                else
                {
                    speakerConfig = SetSpeaker();
                }
            }

            // When no layout resolves, the bottom bar is not refreshed.
            if (speakerConfig == null)
                return;
            UpdateBottomBar();
        }

        private SpeakerConfig SetSpeaker()
        {
            // A missing product settings object yields 0.
            uint spkChannelMask =
                Talrerio.Platform.Storage.UserManager.Instance.GetProductSettings(device.DeviceName)?.GetSelectedSpeakerChannelMask() ?? 0;
            // Both 0 and 4294967295 fall back to the stereo mask.
            if (spkChannelMask == 4294967295 || spkChannelMask == 0)
            {
                spkChannelMask = SpeakerConfigConstants.SpeakerConfig2ChannelMask;
            }
            // In direct mode the additional physical layouts are not merged into
            // supportedSpeakerConfigs, so a saved additional mask is missing there and is replaced
            // by 5.1.
            var isCustomMode = supportedSpeakerConfigs.FindIndex(c => c.SpeakerChannelMask == spkChannelMask) < 0 && isDirect &&
                               additionalConfigs.FindIndex(c => c.SpeakerChannelMask == spkChannelMask) > -1;
            if (isCustomMode)
            {
                spkChannelMask = SpeakerConfigConstants.SpeakerConfig51ChannelMask;
            }

            var config = supportedSpeakerConfigs.FirstOrDefault(c => c.SpeakerChannelMask == spkChannelMask);
            // A mask not in the supported list returns null without touching the device.
            if (config == null)
                return config;
            uint fullRangeSpkMask = config.SpeakerChannelMask;
            // Additional physical layouts, and 5.1 outside direct mode, are set as a logical 5.1
            // speaker config with the real mask as the physical config, and the full-range mask is
            // computed for 5.1.
            if (additionalConfigs.Exists(s => s.SpeakerChannelMask == config.SpeakerChannelMask) ||
                (config.SpeakerChannelMask == SpeakerConfigConstants.SpeakerConfig51ChannelMask && !isDirect))
            {
                aggregatedSpeakerConfigFeature.SetSpeakerConfig(new SpeakerConfig(SpeakerMode.Speaker, SpeakerConfigConstants.SpeakerConfig51ChannelMask));
                aggregatedSpeakerConfigFeature.SetPhysicalSpeakerConfig(config.SpeakerChannelMask);
                fullRangeSpkMask = SpeakerConfigConstants.SpeakerConfig51ChannelMask;
            }
            else if(isDirect)
            {
                aggregatedSpeakerConfigFeature.SetSpeakerConfig(config);
                aggregatedSpeakerConfigFeature.SetPhysicalSpeakerConfig(config.SpeakerChannelMask);
            }
            else
            {
                aggregatedSpeakerConfigFeature.SetSpeakerConfig(config);
            }
            SetFullRangeSpeakerMask(fullRangeSpkMask);
            return config;
        }

        private SpeakerConfig SetHeadphone()
        {
            // Returns null when there is no speaker config feature or it reports no current
            // config.
            var originSpkConfig = aggregatedSpeakerConfigFeature?.GetSpeakerConfig();
            if (originSpkConfig == null)
            {
                return originSpkConfig;
            }

            uint channelMask;
            // Direct mode always uses the stereo layout and ignores the saved headphone mask.
            if (isDirect)
            {
                channelMask = SpeakerConfigConstants.SpeakerConfig2ChannelMask;
            }
            else
            {
                channelMask = Talrerio.Platform.Storage.UserManager.Instance.GetProductSettings(device.DeviceName).GetSelectedHeadphoneChannelMask();
                if (channelMask == 4294967295 || channelMask == 0)
                {
                    channelMask = SpeakerConfigConstants.SpeakerConfig2ChannelMask;
                }
            }

            var config = supportedHeadphoneConfigs.FirstOrDefault(c => c.SpeakerChannelMask == channelMask);
            // When no supported config matches, the full-range mask falls back to the requested
            // mask.
            uint fullRangeSpkMask = config?.SpeakerChannelMask ?? channelMask;

            // This branch applies even when config is null, so the device is updated while null is
            // returned and SetOutputMode skips UpdateBottomBar.
            if (additionalConfigs.Exists(s => s.SpeakerChannelMask == channelMask) ||
                (channelMask == SpeakerConfigConstants.SpeakerConfig51ChannelMask && !isDirect))
            {
                aggregatedSpeakerConfigFeature.SetSpeakerConfig(new SpeakerConfig(SpeakerMode.Headphone, SpeakerConfigConstants.SpeakerConfig51ChannelMask));
                aggregatedSpeakerConfigFeature.SetPhysicalSpeakerConfig(channelMask);
                fullRangeSpkMask = SpeakerConfigConstants.SpeakerConfig51ChannelMask;
            }
            else if (config == null)
            {
                return config;
            }
            else if (isDirect)
            {
                aggregatedSpeakerConfigFeature.SetSpeakerConfig(config);
                aggregatedSpeakerConfigFeature.SetPhysicalSpeakerConfig(channelMask);
            }
            else
            {
                aggregatedSpeakerConfigFeature.SetSpeakerConfig(config);
            }
            SetFullRangeSpeakerMask(fullRangeSpkMask);
            return config;
        }

        protected override void GetOutputMode()
        {
            SpeakerConfig speakerConfig = aggregatedSpeakerConfigFeature.GetSpeakerConfig();
            if (speakerConfig == null)
                return;

            // CustomOut counts as headphone, the same as Headphone.
            if (speakerConfig.SpeakerMode == SpeakerMode.CustomOut || speakerConfig.SpeakerMode == SpeakerMode.Headphone)
            {
                isHeadphone = true;
            }
            else
            {
                isHeadphone = false;
            }

            // With a multiplex feature and line out on, the hardware output target takes
            // precedence over the speaker mode.
            if (outputTargetFeature != null && isHPLineOut)
            {
                isHeadphone = isOutputHP;
            }

            RaisePropertyChanged(() => IsHeadphone);
            RaisePropertyChanged(() => IsDirect);
            RaisePropertyChanged(() => IsSBX);

            UpdateBottomBar();
        }

        protected override void InitOutputMode()
        {
            InitSpeakerConfigFeature();
            if (aggregatedSpeakerConfigFeature != null)
            {
                // Runs before the lists below are rebuilt; it only reads the current config.
                GetOutputMode();

                // Splits the reported configs by mode, so the speaker list excludes Headphone and
                // CustomOut, and sorts each list by ascending channel mask.
                supportedSpeakerConfigs = aggregatedSpeakerConfigFeature.GetSupportedSpeakerConfigs()
                    .Where(c => c.SpeakerMode != SpeakerMode.Headphone && c.SpeakerMode != SpeakerMode.CustomOut).OrderBy(p => p.SpeakerChannelMask).ToList();

                supportedHeadphoneConfigs = aggregatedSpeakerConfigFeature.GetSupportedSpeakerConfigs().Where(c => c.SpeakerMode == SpeakerMode.Headphone || c.SpeakerMode == SpeakerMode.CustomOut)
                    .OrderBy(p => p.SpeakerChannelMask).ToList();

                // The headphone pass runs first and refetches additionalConfigs; the speaker pass
                // then removes those masks from the speaker list and fetches them again.
                InitAdditionalPhysicalHpeadphoneConfigs();

                InitAdditionalPhysicalSpeakerConfigs();
            }

            IsHPAvailable = (supportedHeadphoneConfigs.Count != 0);
            RaisePropertyChanged(() => IsHPAvailable);
        }

        private void InitAdditionalPhysicalHpeadphoneConfigs()
        {
            // Strips masks merged on an earlier pass; when nothing matches, FirstOrDefault yields
            // null and List.Remove only returns false.
            if (additionalConfigs.Count > 0)
            {
                foreach (var item in additionalConfigs)
                {
                    supportedHeadphoneConfigs.Remove(supportedHeadphoneConfigs.FirstOrDefault(c => c.SpeakerChannelMask == item.SpeakerChannelMask));
                }

                additionalConfigs.Clear();
            }

            additionalConfigs = aggregatedSpeakerConfigFeature.GetAdditionalPhysicalSpeakerConfigs();
            List<SpeakerConfig> targetConfigs = new List<SpeakerConfig>();
            foreach (var config in additionalConfigs)
            {
                // Wraps each physical mask as a headphone-mode config so that SetHeadphone's
                // search can find it.
                SpeakerConfig si = new SpeakerConfig(SpeakerMode.Headphone, config.SpeakerChannelMask);
                targetConfigs.Add(si);
            }

            // The merge happens only outside direct mode; in direct mode SetHeadphone uses stereo
            // anyway.
            if (!isDirect)
            {
                supportedHeadphoneConfigs = supportedHeadphoneConfigs.Concat(targetConfigs).OrderBy(p => p.SpeakerChannelMask).ToList();
            }

        }

        private void InitAdditionalPhysicalSpeakerConfigs()
        {

            if (additionalConfigs.Count > 0)
            {
                foreach (var item in additionalConfigs)
                {
                    supportedSpeakerConfigs.Remove(supportedSpeakerConfigs.FirstOrDefault(c => c.SpeakerChannelMask == item.SpeakerChannelMask));
                }

                additionalConfigs.Clear();
            }

            additionalConfigs = aggregatedSpeakerConfigFeature.GetAdditionalPhysicalSpeakerConfigs();

            if (!isDirect)
            {
                // Merges the raw additional configs and keeps the list sorted by mask.
                supportedSpeakerConfigs = supportedSpeakerConfigs.Concat(additionalConfigs).OrderBy(p => p.SpeakerChannelMask).ToList();
            }

        }

        protected override void InitDeviceEqFeature()
        {
            if (deviceEQFeature != null)
            {
                deviceEQFeature.EffectParameterValueChangedHanlder -= OnValueChanged;
            }

            deviceEQFeature =
                DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "DeviceEQFeatureId",
                    EDataFlow.eRender);

            if (deviceEQFeature != null)
            {
                deviceEQFeature.EffectParameterValueChangedHanlder += OnValueChanged;

                // This count drives the LED rule and the last-slot rule in UpdateDeviceState.
                supportedDeviceEQCount = (int)deviceEQFeature.GetValue<uint>("DeviceEQCountParameterId");
            }
        }

        protected override void InitEqFeature()
        {
            if (EQFeature != null)
            {
                EQFeature.FeatureToggledHandler -= OnEqStateChanged;
            }

            // Without endpoints, nothing is re-subscribed and isEqOn keeps its current value.
            if (device.DeviceEndpoints == null)
                return;

            EQFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device,
                "GraphicEqFeatureId", EDataFlow.eRender);
            if (EQFeature == null)
                return;

            EQFeature.FeatureToggledHandler += OnEqStateChanged;
            // The refresh below uses the stored slot, or reads the slot from the device when it is
            // -1.
            isEqOn = EQFeature.IsEnabled();
            UpdateDeviceState(LastSelectedIndex);
        }

        private void OnValueChanged(object param)
        {
            var changeEvent = (IPropertyChangedEvent) param;
            // Count updates are ignored; any other uint payload is taken as the selected EQ slot.
            if (changeEvent?.GetEffectParameterId() ==
                "DeviceEQCountParameterId")
                return;

            var data = changeEvent?.GetValue();
            if (data != null && data is uint)
            {
                var mode = (uint) data;
                // The slot is stored so that later toggles of the EQ, direct mode or SXFi can
                // recompute State without a device read.
                LastSelectedIndex = (int) mode;
                Logger.Info($"BottomBar OnValueChanged EQ Mode is {LastSelectedIndex}");
                UpdateDeviceState(LastSelectedIndex);
            }
        }

        private void OnEqStateChanged(object param)
        {
            var data = ((IPropertyChangedEvent)param)?.GetValue();
            if (data != null && data is bool)
            {
                isEqOn = (bool)data;
                // Turning the EQ off sets the state directly; turning it on recomputes the state
                // from the last slot.
                if (!isEqOn)
                {
                    State = DeviceState.SXFIEQOFF;
                }
                else
                {
                    Logger.Info($"BottomBar OnEqStateChanged EQ Mode is {LastSelectedIndex}");
                    UpdateDeviceState(LastSelectedIndex);
                }

                RaisePropertyChanged(() => State);
                RaisePropertyChanged(() => IsShowLED);
            }
        }

        private void UpdateDeviceState(int index = -1)
        {
            // Only -1 triggers a read of the current slot, and only when the device EQ feature
            // exists.
            if (index == -1 && deviceEQFeature != null)
            {
                index = (int)deviceEQFeature.GetValue<uint>("DeviceEQParameterId");
                Logger.Info($"BottomBar Selected EQ slot is {index}");
            }

            // EQ off is the default, and it stays when no branch below matches.
            State = DeviceState.SXFIEQOFF;

            // Direct mode wins over every EQ setting.
            if (IsDirect)
            {
                State = DeviceState.Direct;
            }
            else if (!isEqOn)
            {
                State = DeviceState.SXFIEQOFF;
            }

            else if (deviceEQFeature != null)
            {
                // A slot that matches no EQMode case leaves EQ off, unless the last-slot rule
                // below applies.
                switch (index)
                {
                    case (int)EQMode.EQ1:
                        State = DeviceState.EQ1;
                        break;

                    case (int)EQMode.EQ2:
                        State = DeviceState.EQ2;
                        break;

                    case (int)EQMode.EQ3:
                        State = DeviceState.EQ3;
                        break;
                    case (int)EQMode.SXFiEQ:
                        State = DeviceState.SXFIEQON;
                        break;
                }

                // When there are at least two presets, the last slot always shows as the SXFi EQ.
                // For example, with a count of 3, index 2 maps to SXFIEQON.
                if (supportedDeviceEQCount > 1 && index == supportedDeviceEQCount - 1)
                {
                    State = DeviceState.SXFIEQON;
                }
            }

            RaisePropertyChanged(() => State);
            RaisePropertyChanged(() => IsShowLED);
            RaisePropertyChanged(() => IsDirect);
        }

        protected override void InitSXFiFeature()
        {
            try
            {
                if (SXFiFeature != null)
                {
                    SXFiFeature.FeatureToggledHandler -= OnSXFiChanged;
                }

                SXFiFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeatureAsync(
                    device, "SuperXFiFeatureId", EDataFlow.eRender);

                if (SXFiFeature != null)
                {
                    SXFiFeature.FeatureToggledHandler +=
                        new FeatureToggledDelegate(OnSXFiChanged);

                    // Blocks until the asynchronous enabled check finishes; any exception it
                    // throws is caught and logged below.
                    IsSXFiOn = Task.Run(() => SXFiFeature.IsEnabled()).GetAwaiter().GetResult();
                }
            }
            catch (Exception e)
            {
                Logger.Error("Error starting sxfi device.", e);
            }
            // Runs even after a failure, with index -1, so the slot is read from the device.
            UpdateDeviceState();
        }

        /// <summary>
        /// Because the method is async void, exceptions cannot reach the caller, so they are caught
        /// and logged here.
        /// </summary>
        private async void OnSXFiChanged(object parameters)
        {
            try
            {
                var data = ((IPropertyChangedEvent)parameters)?.GetValue();
                if (data != null && data is bool)
                {
                    IsSXFiOn = (bool)data;
                }
                else
                {
                    // Without a bool payload, the state is fetched from the feature again.
                    IsSXFiOn = await SXFiFeature.IsEnabled();
                }

                UpdateDeviceState(LastSelectedIndex);

                RaisePropertyChanged(() => IsSXFiOn);
            }
            catch (Exception e)
            {
                Logger.Info("Failed retrieving enabled state of super xfi feature", e);
            }
        }

        private void InitOutputTargetFeature()
        {
            if (outputTargetFeature != null)
            {
                outputTargetFeature.EffectParameterValueChangedHanlder -=
                    OnOutputTargetChanged;
            }

            outputTargetFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device,
                "MultiplexOutputFeatureId", EDataFlow.eRender);

            if (outputTargetFeature != null)
            {
                outputTargetFeature.EffectParameterValueChangedHanlder += OnOutputTargetChanged;

                uint mode = outputTargetFeature.GetValue<uint>("MultiplexOutputParameterId");

                // Anything other than the headphone value counts as speaker.
                isOutputHP = mode == (uint)SoundCoreMultiplexOutput.Headphone;

                // Brings isHeadphone in line with the hardware at construction, and raises a
                // change only when it differs.
                if (isHeadphone != isOutputHP)
                {
                    isHeadphone = isOutputHP;
                    RaisePropertyChanged(() => IsHeadphone);
                }
            }
        }

        private void OnOutputTargetChanged(object parameters)
        {
            var changeEvent = (IPropertyChangedEvent)parameters;

            var paraId = changeEvent?.GetEffectParameterId();

            Logger.Debug("Bottombar OutputTargetChanged effectId is " + paraId);
            // Firmware speaker config updates share this event, and they are ignored so they do
            // not flip the output choice.
            if (paraId == "SpeakerConfigFirmwareParameterId")
                return;

            var data = changeEvent?.GetValue();
            // A null payload or any non-headphone value is treated as speaker.
            if (data != null && (uint)data == (uint)SoundCoreMultiplexOutput.Headphone)
            {
                isHeadphone = true;
                isOutputHP = true;
                Logger.Debug("Bottombar OutputTargetChanged output is Headphone");
            }
            else
            {
                isHeadphone = false;
                isOutputHP = false;
                Logger.Debug("Bottombar OutputTargetChanged output is Speaker");
            }

            RaisePropertyChanged(() => IsHeadphone);
            UpdateBottomBar();
        }

        protected void InitializeHeadphoneVirtualization()
        {
            if (aggregatedHeadphoneOutputFeature != null)
            {
                aggregatedHeadphoneOutputFeature.FeatureToggledHandler -= OnHeadphoneOutputFeatureChange;
            }
            aggregatedHeadphoneOutputFeature = DeviceEndpointSelectionService.Instance.GetAggregatedHeadphoneOutputFeature(device);
            if (aggregatedHeadphoneOutputFeature != null)
            {
                aggregatedHeadphoneOutputFeature.FeatureToggledHandler += OnHeadphoneOutputFeatureChange;
                // Enabled means line out; SelectedHeadphoneOutputChanged writes the same flag
                // back.
                isHPLineOut = aggregatedHeadphoneOutputFeature.IsEnabled();
            }
        }

        private void OnHeadphoneOutputFeatureChange(object parameters)
        {
            var data = ((IPropertyChangedEvent)parameters)?.GetValue();
            if (data != null && data is uint)
            {
                // A uint payload is compared with the line-out value; any other payload re-reads
                // the feature.
                isHPLineOut = (uint)data == (uint)HeadphoneOutput.Lineout;
            }
            else
            {
                isHPLineOut = aggregatedHeadphoneOutputFeature.GetHeadphoneOutput() == (uint)HeadphoneOutput.Lineout;
            }
        }

        protected void SelectedHeadphoneOutputChanged()
        {
            // Does nothing when the headphone output feature is absent.
            aggregatedHeadphoneOutputFeature?.SetEnabled(isHPLineOut);
        }

        private void SetFullRangeSpeakerMask(uint channelMask)
        {
            // Looks up the full-range pairing for the mask in the saved product settings, then
            // applies it only when the speaker config feature exists.
            FullRangeSpeakerMask channelMaskAndFullRangeSpkMask =
                Talrerio.Platform.Storage.UserManager.Instance.GetProductSettings(this.device.DeviceName).GetChannelMaskAndFullRangeSpkMask(channelMask);
            this.aggregatedSpeakerConfigFeature?.SetFullRangeSpeakerMask(channelMaskAndFullRangeSpkMask);
        }
    }
}
