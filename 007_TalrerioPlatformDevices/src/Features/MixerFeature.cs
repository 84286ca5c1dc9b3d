using System.Threading.Tasks;
using System.Windows.Threading;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Mixer;

namespace Talrerio.Platform.Devices.Features
{
    /// <summary>
    /// The endpoint's mute as a toggle: enabled while the endpoint is not muted. It works on the
    /// endpoint's pooled mixer line where there is one, else on a line of its own that it keeps
    /// out of the pool: a viewer that finds no pooled line, as 019's bottom bar, creates the
    /// pooled line and watches it. It raises its toggled event on the device dispatcher, as the
    /// endpoint's other change events are, with the new enabled state as the event's value.
    /// </summary>
    public class MixerFeature : BasicFeature, IToggleFeature
    {
        private readonly IMixerLine mixerLine;
        private bool muted;
        private FeatureToggledDelegate featureToggled;

        public MixerFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository) : base(deviceEndpoint, deviceRepository, "MixerFeatureId")
        {
            mixerLine = MixerLinePool.Instance.GetMixerLine(deviceEndpoint.DeviceEndpointId) ?? new MixerLine(deviceEndpoint.DeviceEndpointId);
        }

        /// <summary>
        /// The mixer line is watched from the first listener on, so endpoints nobody listens to
        /// register no mixer callback.
        /// </summary>
        public event FeatureToggledDelegate FeatureToggledHandler
        {
            add
            {
                if (featureToggled == null)
                {
                    muted = mixerLine.GetMute();
                    mixerLine.MixerChangedHandler += OnMixerChanged;
                }
                featureToggled += value;
            }
            remove
            {
                featureToggled -= value;
                if (featureToggled == null)
                {
                    mixerLine.MixerChangedHandler -= OnMixerChanged;
                }
            }
        }

        public Task<bool> IsEnabledAsync(bool isDryRun = false) => Task.FromResult(!mixerLine.GetMute());

        public Task SetEnabledAsync(bool enabled, bool isDryRun = false)
        {
            mixerLine.SetMute(!enabled);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The line reports volume changes too; only a change of the mute is passed on.
        /// </summary>
        private void OnMixerChanged(float volume, bool mute, uint channels, float[] channelVolumes)
        {
            if (mute == muted)
            {
                return;
            }
            muted = mute;
            var toggledEvent = new DevicePropertyChangedEvent(this, null);
            toggledEvent.Parameters.Add(DevicePropertyChangedEvent.EVENT_PARAM_CALLBACKVALUE, !mute);
            DeviceContext.Instance.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new FeatureToggledDelegate(e => featureToggled?.Invoke(e)), toggledEvent);
        }

        /// <summary>
        /// The endpoint owns this feature and releases it with itself; a viewer's Dispose leaves
        /// it in place.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
