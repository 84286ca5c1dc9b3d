/*
 * Wraps one audio mixer line for data binding. Setting Volume, Mute or BoostVolume pushes the
 * value to the line or the mic boost control, and callbacks from those controls write back into
 * the fields and raise PropertyChanged, so the view and the device stay in step. Attaching a line
 * goes through the private Line setter into UpdateMasterVolume. That method moves the change
 * subscription from the old line to the new one, reads the level and mute state, and rebuilds the
 * per-channel balance items when ShowBalance is set. Monitoring state is read from and written to
 * a shared pool, keyed by the device given to SetDevice and by the line's endpoint id.
 * UnregisterCallback detaches the handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using Talrerio.Platform.Mixer;
using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.Services;

namespace ZalnoBex.UI.Framework.ViewModels.Mixer
{
    public class MixerItemViewModel : ViewModelBase
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private bool isMonitoringEnabled = false;
        private bool isMonitoringAvailable = false;
        private IMixerLine line;
        private IMixerLine micboost;
        private Boolean mute;
        private Boolean showBalance;
        private Boolean showMute;
        private String mixerTitle;
        private Single volume;
        private Single boostVolume;
        /// <summary>
        /// This stays null until SetDevice is called. While it is null, IsMonitoringEnabled only
        /// reads and writes the local field.
        /// </summary>
        internal Device device;

        public bool IsBoostAvailable { get; set; }

        public Single Volume
        {
            get
            {
                return volume;
            }
            set
            {
                // Assigning an equal value neither calls SetLevel nor raises PropertyChanged.
                if (volume != value)
                {
                    volume = value;
                    line?.SetLevel(value);
                    RaisePropertyChanged(() => Volume);
                }
            }
        }

        public Boolean Mute
        {
            get
            {
                return mute;
            }
            set
            {
                if (mute != value)
                {
                    mute = value;
                    line?.SetMute(value);
                    RaisePropertyChanged(() => Mute);
                }
            }
        }

        public Boolean ShowBalance
        {
            get
            {
                return showBalance;
            }
            set
            {
                showBalance = value;
                RaisePropertyChanged(() => ShowBalance);
            }
        }

        public Boolean ShowMute
        {
            get
            {
                return showMute;
            }
            set
            {
                showMute = value;
                RaisePropertyChanged(() => ShowMute);
            }
        }

        public String MixerTitle
        {
            get
            {
                return mixerTitle;
            }
            set
            {
                // Null or empty titles are ignored and the previous title is kept. The constructor
                // assigns the field directly and bypasses this filter.
                if ((String.IsNullOrEmpty(value) == false) && (mixerTitle != value))
                {
                    mixerTitle = value;
                    RaisePropertyChanged(() => MixerTitle);
                }
            }
        }

        public IMixerLine Line
        {
            get
            {
                return line;
            }
            private set
            {
                // Only a different instance triggers the rewiring. Assigning the same line again
                // leaves the subscriptions and balance items unchanged.
                if (line != value)
                {
                    UpdateMasterVolume(value);
                    RaisePropertyChanged(() => Line);
                }
            }
        }

        public Single BoostVolume
        {
            get
            {
                return boostVolume;
            }
            set
            {
                if (boostVolume != value)
                {
                    boostVolume = value;
                    micboost?.SetLevel(value);
                    RaisePropertyChanged(() => BoostVolume);
                }
            }
        }

        public Boolean IsMonitoringEnabled
        {
            get
            {
                if (device != null)
                {
                    // When a device is set, each read overwrites the cached field with the pool's
                    // state. The cast requires the attached line to be a MixerLine.
                    isMonitoringEnabled = MonitoringServicePool.Instance.GetMonitoringEnabled(device, ((MixerLine)line).EndpointId);
                }
                return isMonitoringEnabled;
            }
            set
            {
                if (isMonitoringEnabled != value)
                {
                    isMonitoringEnabled = value;

                    if (device != null)
                    {
                        // The choice is saved per endpoint in user settings and is also applied to
                        // the live pool.
                        UserManager.Instance.UserSettingsIO.SetEndpointMonitoringEnabled(((MixerLine)line).EndpointId, isMonitoringEnabled);
                        MonitoringServicePool.Instance.SetMonitoringEnabled(device, ((MixerLine)line).EndpointId, isMonitoringEnabled);
                    }

                    RaisePropertyChanged(() => IsMonitoringEnabled);
                }
            }
        }

        public Boolean IsMonitoringAvailable
        {
            get
            {
                return isMonitoringAvailable;
            }
            set
            {
                if (isMonitoringAvailable != value)
                {
                    isMonitoringAvailable = value;
                    RaisePropertyChanged(() => IsMonitoringAvailable);
                }
            }
        }

        public void SetMixerLine(IMixerLine line, Boolean showBalance)
        {
            // ShowBalance is changed before the line is attached, so balance items are built using
            // the new ShowBalance value.
            ShowBalance = showBalance;
            Line = line;
        }

        /// <summary>
        /// Unsubscribing first keeps the old line from calling MixerChangedHandler and overwriting
        /// the values read from the new line.
        /// </summary>
        private void UpdateMasterVolume(IMixerLine newline)
        {
            if (line != null)
            {
                line.MixerChangedHandler -= MixerChangedHandler;
            }

            line = newline;

            if(line != null)
            {
                // The fields are written directly rather than through the setters, so the values
                // just read are not pushed back to the line. The two notifications below then
                // update the view.
                volume = line.GetLevel();

                // When ShowMute is false the item reports muted whatever the line's state. For
                // example, showMute false gives mute true. The constructor sets ShowMute before
                // Line, so the flag is already in effect here.
                mute = showMute ? line.GetMute() : true;

                // When ShowBalance is false the list is not touched.
                if (showBalance == true)
                {
                    // Items from a previously attached line are cleared before the new set is added.
                    BalanceViewModels.Clear();
                    // The loop creates one item per channel position. For example, a two-channel
                    // line yields items for positions 0 and 1.
                    for (uint position = 0; position < line.GetChannelCount(); position++)
                    {
                        var item = new MixerBalanceItemViewModel(line, position);
                        BalanceViewModels.Add(item);
                    }
                }

                RaisePropertyChanged(() => Volume);
                RaisePropertyChanged(() => Mute);

                line.MixerChangedHandler += new MixerChangedDelegate(this.MixerChangedHandler);
            }

        }

        public Talrerio.Platform.CoreAudio.Enumerations.EndpointFormFactor FormFactor { get; private set; }

        public float MicBoostMaximum
        {
            get
            {
                // With no boost control the maximum is 0. Otherwise the maximum is read according
                // to the control's concrete type, and any other type also yields 0.
                if (micboost == null)
                    return 0.0f;
                else
                {
                    if( micboost is Talrerio.Platform.Mixer.MicBoost )
                    {
                        var boost = micboost as Talrerio.Platform.Mixer.MicBoost;
                        return boost.GetRange().Maximum;
                    }
                    else if( micboost is MicBoostViewModel )
                    {
                        return (micboost as MicBoostViewModel).GetMaxValue();
                    }
                    else
                        return 0.0f;
                }
            }
        }

        public bool IsAGCAvailable { get; set; }

        private bool isMicAGCOn;

        public bool IsMicAGCOn
        {
            get
            {
                return isMicAGCOn;
            }
            set
            {
                if (isMicAGCOn != value)
                {
                    isMicAGCOn = value;
                    micAGC?.SetState(value);

                    RaisePropertyChanged(() => IsMicAGCOn);
                }
            }
        }

        private Talrerio.Platform.Mixer.IAGC micAGC;

        /// <summary>
        /// Chains to the full constructor with showMute true and no boost or AGC control.
        /// </summary>
        public MixerItemViewModel(IMixerLine line, String name, bool showBalance, Talrerio.Platform.CoreAudio.Enumerations.EndpointFormFactor endPointFormFactor)
            : this(line, name, showBalance, endPointFormFactor, true, null, null)
        {

        }

        /// <summary>
        /// Chains to the full constructor with no boost or AGC control.
        /// </summary>
        public MixerItemViewModel(IMixerLine line, String name, bool showBalance, Talrerio.Platform.CoreAudio.Enumerations.EndpointFormFactor endPointFormFactor, bool showMute)
            : this(line, name, showBalance, endPointFormFactor, showMute, null, null)
        {

        }

        /// <summary>
        /// The list is initialized inline, so it exists before the constructor attaches a line and
        /// UpdateMasterVolume adds items to it.
        /// </summary>
        public List<MixerBalanceItemViewModel> BalanceViewModels { get; set; } = new List<MixerBalanceItemViewModel>();

        /// <summary>
        /// A null line returns at once and leaves all other state at its defaults, including the
        /// title. The boost and AGC controls are wired before the line. ShowBalance and ShowMute
        /// are set before Line because UpdateMasterVolume reads them.
        /// </summary>
        public MixerItemViewModel(IMixerLine line, String name, bool showBalance, Talrerio.Platform.CoreAudio.Enumerations.EndpointFormFactor endPointFormFactor, bool showMute, IMixerLine micboost, IAGC micAGC)
        {

            if (line == null)
            {
                return;
            }

            IsBoostAvailable = micboost != null;

            if (IsBoostAvailable)
            {
                this.micboost = micboost;
                this.micboost.MixerChangedHandler += new MixerChangedDelegate(OnMicBoostChanged);
                // This goes through the setter, so the level just read is written back to the
                // boost control unless it equals the initial 0.
                BoostVolume = (Single)micboost.GetLevel();
            }

            IsAGCAvailable = micAGC != null;

            if (IsAGCAvailable)
            {
                this.micAGC = micAGC;
                this.micAGC.AGCChangedHandler += OnMicAGCChanged;
                // The field is set directly, so SetState is not sent back to the control.
                isMicAGCOn = micAGC.GetState();
                RaisePropertyChanged(() => IsMicAGCOn);
            }

            // The field is assigned directly, which bypasses the setter's empty check. The
            // notification is raised after the line is attached.
            mixerTitle = name;
            ShowBalance = showBalance;
            ShowMute = showMute;
            this.Line = line;
            RaisePropertyChanged(() => MixerTitle);
            this.FormFactor = endPointFormFactor;

        }

        /// <summary>
        /// The callback arguments are ignored and the level is re-read from the boost control. The
        /// setter stores the field before calling SetLevel, so a callback caused by that SetLevel
        /// finds an equal value and stops.
        /// </summary>
        void OnMicBoostChanged(float volume, bool mute, uint channels, float[] channelVolumes)
        {
            BoostVolume = (Single)micboost.GetLevel();
        }

        /// <summary>
        /// The line is taken as a parameter rather than the attached one. The boost and AGC
        /// handlers are removed from the stored controls.
        /// </summary>
        public void UnregisterCallback(IMixerLine line)
        {

            Logger.Debug("MixerItemVM UnregisterCallback start.");

            if (line != null)
            {
                line.MixerChangedHandler -= MixerChangedHandler;
            }

            if(micboost != null)
            {
                micboost.MixerChangedHandler -= OnMicBoostChanged;
            }

            if(micAGC != null)
            {
                micAGC.AGCChangedHandler -= OnMicAGCChanged;
            }

            Logger.Debug("MixerItemVM UnregisterCallback done.");
        }


        /// <summary>
        /// The fields are written directly, so the reported values are not sent back to the line.
        /// Unlike UpdateMasterVolume, mute is taken as reported whatever ShowMute is.
        /// </summary>
        private void MixerChangedHandler(float volume, bool mute, uint channels, float[] channelVolumes)
        {
            this.volume = volume;
            this.mute = mute;

            // The loop is bounded by the smaller of the channel count and the item count. For
            // example, two channels with no balance items update nothing.
            for (int position = 0; position < Math.Min(channels, BalanceViewModels.Count); position++)
            {
                BalanceViewModels[position].UpdateBalanceVolume(channelVolumes[position]);
            }

            RaisePropertyChanged(() => Volume);
            RaisePropertyChanged(() => Mute);
        }

        public void SetDevice( Device device )
        {
            this.device = device;
        }

        /// <summary>
        /// This goes through the setter, which calls SetState on the control. The setter's equality
        /// check stops the loop once the value matches.
        /// </summary>
        void OnMicAGCChanged(bool isOn)
        {
            IsMicAGCOn = isOn;
        }
    }


}
