/*
 * Presents one device's noise reduction as an on/off toggle with a float level, plus an
 * auto-adjust flag stored on the same feature. It reports the enabled state, auto flag and level
 * in the smartcomms analytics event under the noiseclean_out fields.
 */
using System.Threading.Tasks;
using Talrerio.App.UI.Framework.Services;
using Talrerio.App.UI.Framework.ViewModels;
using Talrerio.Platform.Analytics.AnalyticsLibrary;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using GalaSoft.MvvmLight;

namespace Talrerio.App.Features.WFHCommsKit.ViewModels
{
    public class NoiseReductionCommsKitFeatureViewModel : SingleValueToggleFeatureViewModel<float>,
                                                          IWFHEnvironmentAdvancedFeatureViewModel,
                                                          IAnalyticsData<Event_smartcomms_kit_adv>
    {
        private SingleValueFeatureViewModel<bool> _AutoAdjust;
        public SingleValueFeatureViewModel<bool> AutoAdjust
        {
            get { return _AutoAdjust; }
            set { if (_AutoAdjust != value) { _AutoAdjust = value; RaisePropertyChanged(() => AutoAdjust); } }
        }

        public NoiseReductionCommsKitFeatureViewModel(IDevice device, IValueToggleFeature feature)
            : base(device, feature, "NoiseReductionEffectParameterId", "/Talrerio.App.Features.WFHCommsKit;component/Views/NoiseReductionCommsKitFeatureResources.xaml", true)
        {
            // Binds to the auto-enabled parameter of the same feature object that carries the
            // level.
            AutoAdjust = new SingleValueFeatureViewModel<bool>(device, feature, "NoiseReductionAutoEnabledEffectParameterId", null, false);
        }

        public async Task<Event_smartcomms_kit_adv> GetAnalyticsData()
        {
            // Syncs the toggle, the value delegate when it logs analytics values, and AutoAdjust
            // before reading, so the event reflects current device values.
            await SyncSettings();
            await ((SingleValueViewModelDelegate as IAnalyticsValueLogger<float>)?.SyncSettings());
            await (AutoAdjust?.SyncSettings());
            var result = new Event_smartcomms_kit_adv
            {
                noiseclean_out = IsEnabled,
                noiseclean_out_auto = AutoAdjust?.Value,
                noiseclean_out_level = Value,
            };
            return result;
        }

        public override void OnDispose(bool isDisposing)
        {
            if (isDisposing)
            {
                AutoAdjust?.Dispose();
            }
            base.OnDispose(isDisposing);
        }
        
        public override async Task OnViewInitialized()
        {
            // The base toggle initializes before AutoAdjust.
            await base.OnViewInitialized();
            await AutoAdjust.OnViewInitialized();
        }

        public async Task SetAdvancedModeAsync(bool isAdvancedMode)
        {
            // Written inverted: advanced mode true writes false to the auto-enabled parameter,
            // directly on the feature rather than through AutoAdjust.
            await valueFeature.SetValueAsync(!isAdvancedMode, "NoiseReductionAutoEnabledEffectParameterId");
        }
    }
}
