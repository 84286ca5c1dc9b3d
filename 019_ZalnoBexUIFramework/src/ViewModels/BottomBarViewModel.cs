/*
 * Shows and controls the master volume and mute of a device's first endpoint. A mixer line is
 * bound through MasterVolume, and writes from the UI go to that line through the Volume and Mute
 * setters. Changes made elsewhere come back through MixerChangedHandler. When the device reports
 * an endpoint change, Init runs again on the captured dispatcher and binds a new line.
 */
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Mixer;
using log4net;
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Threading;

namespace ZalnoBex.UI.Framework.ViewModels
{
    public class BottomBarViewModel : ProductPageViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        // Save the main thread (firstly UI thread) the dispatcher object at creation time.
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;
        private IMixerLine masterVolume;
        private float volume = 0.0f;
        private bool mute = false;

        public BottomBarViewModel(Device device)
            : base(device)
        {
            // Init is virtual and called from the constructor, so an override runs before the
            // derived constructor's body.
            Init();
        }

        protected virtual void Init()
        {
            Logger.Debug(string.Format("BottomBarViewModel device.DeviceEndpoints.count is {0}", device.DeviceEndpoints.Count));
            // Only the first endpoint is used. With no endpoints MasterVolume becomes null, and
            // the Volume and Mute setters then only update the fields.
            if (device.DeviceEndpoints.Count > 0)
            {
                this.MasterVolume = new MixerLine(device.DeviceEndpoints[0].DeviceEndpointId);
            }
            else
            {
                // no endpoint available
                this.MasterVolume = null;
            }

            Logger.Debug("BottomBarViewModel Init done");
        }

        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            // Device events may arrive on another thread. BeginInvoke queues Init on the captured
            // dispatcher at DataBind priority and returns without waiting.
            mainThreadDispatcher.BeginInvoke(new Action(() =>
            {
                Logger.Debug("BottomBarViewModel OnSelectedEndpointsChanged start");
                Init();
                Logger.Debug("BottomBarViewModel OnSelectedEndpointsChanged done");
            }), DispatcherPriority.DataBind);
        }

        public float Volume
        {
            get { return volume; }
            set
            {
                // Only a real change is pushed to the mixer line and announced. Setting the same
                // value twice writes to the device once.
                if (volume != value)
                {
                    volume = value;
                    masterVolume?.SetLevel(volume);
                    RaisePropertyChanged(() => Volume);
                }
            }
        }

        public bool Mute
        {
            get { return mute; }
            set
            {
                if (mute != value)
                {
                    mute = value;
                    masterVolume?.SetMute(mute);
                    RaisePropertyChanged(() => Mute);
                }
            }
        }

        public IMixerLine MasterVolume
        {
            get { return masterVolume; }
            set
            {
                if (masterVolume != value)
                {
                    UpdateMasterVolume(value);
                    RaisePropertyChanged(() => MasterVolume);
                }
            }
        }

        /// <summary>
        /// The old line's handler is removed before the swap, so a replaced line stops updating
        /// this view model.
        /// </summary>
        private void UpdateMasterVolume(IMixerLine newMasterVolume)
        {
            // if already had value, unregister before change
            if (masterVolume != null)
            {
                masterVolume.MixerChangedHandler -= this.MixerChangedHandler;
            }

            masterVolume = newMasterVolume;

            if (masterVolume != null)
            {
                // sync with new master volume
                this.volume = masterVolume.GetLevel();
                this.mute = masterVolume.GetMute();
                RaisePropertyChanged(() => Volume);
                RaisePropertyChanged(() => Mute);

                // register for master volume changed event
                masterVolume.MixerChangedHandler += this.MixerChangedHandler;
            }
        }

        /// <summary>
        /// The backing fields are set directly for the same reason: a change reported by the device
        /// is not echoed back to it. The channel count and per-channel volumes are not used.
        /// </summary>
        private void MixerChangedHandler(float volume, bool mute, uint channels, float[] channelVolumes)
        {
            this.volume = volume;
            this.mute = mute;
            RaisePropertyChanged(() => Volume);
            RaisePropertyChanged(() => Mute);
        }

    }
}
