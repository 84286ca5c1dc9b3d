/*
 * Backs a page for a render-side 3D sound feature of one device. It looks the aggregated feature
 * up through the endpoint selection service, mirrors its on/off state and mode in bindable
 * properties, and writes user changes back to the feature. Toggles made on the device and changes
 * to the endpoint selection refresh the cached values, and the page's availability follows whether
 * the lookup finds a feature.
 */
using System;
using Talrerio.Platform.Devices.Features;
using ZalnoBex.MB.Utilities;
using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.Platform.Storage;
using Talrerio.Platform.Analytics;

namespace ZalnoBex.MB.ViewModels.Sound
{
    public class Reality3DPageViewModel : ProductPageViewModel
    {
        /// <summary>
        /// Cached copies of the feature's state. The constructor, the toggle handler and endpoint
        /// changes assign them directly, so a refresh from the device neither writes back nor sends
        /// analytics.
        /// </summary>
        private Boolean isEnabled;
        private Reality3DMode mode;
        private AggregatedReality3DFeature reality3DFeature;
        public Boolean IsEnabled
        {
            get
            {
                return this.isEnabled;
            }
            set
            {
                // The equality guard means a binding that sets the same value again neither writes
                // to the feature nor sends a duplicate On/Off event.
                if (isEnabled != value)
                {
                    this.isEnabled = value;
                    this.reality3DFeature.SetEnabled(this.isEnabled);
                    this.RaisePropertyChanged(() => this.IsEnabled);
                    
                    if (this.isEnabled)
                    {
                        GoogleAnalyticsTracker.Instance.SendEvent("Reality3D", "State", "On", 0);
                    }							
                    else
                    {
                        GoogleAnalyticsTracker.Instance.SendEvent("Reality3D", "State", "Off", 0);
                    }
                }
            }
        }
        public Reality3DMode Mode
        {
            get
            {
                return this.mode;
            }
            set
            {
                if (this.mode != value)
                {
                    this.mode = value;
                    this.reality3DFeature.SetMode(this.mode);
                    this.RaisePropertyChanged(() => this.Mode);
                }
            }
        }

        public Reality3DPageViewModel(Device device)
            : base(device)
        {
            this.device = device;
            // Starts unavailable and turns true only when the lookup below yields an
            // AggregatedReality3DFeature; a null result or another type leaves the cast null.
            this.IsPageAvailable = false;
            this.reality3DFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "Reality3DFeatureId", Talrerio.Platform.CoreAudio.Enumerations.EDataFlow.Render) as AggregatedReality3DFeature;
            if (this.reality3DFeature != null)
            {
                this.isEnabled = this.reality3DFeature.IsEnabled();
                // The callback does not say what changed, so it re-reads both state and mode. It
                // assigns fields directly to skip the setters' write-back.
                this.reality3DFeature.FeatureToggledHandler += new FeatureToggledDelegate((paras) =>
                {
                    this.isEnabled = this.reality3DFeature.IsEnabled();
                    this.RaisePropertyChanged(() => this.IsEnabled);
                    this.mode = this.reality3DFeature.GetMode();
                    this.RaisePropertyChanged(() => this.Mode);
                });
                this.mode = this.reality3DFeature.GetMode();
                this.IsPageAvailable = true;
            }
        }

        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            // Runs synchronously on the UI thread at DataBind priority, so the notifications and
            // the page event are raised there.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var r3d = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "Reality3DFeatureId", Talrerio.Platform.CoreAudio.Enumerations.EDataFlow.Render);
                // Availability depends on any feature being returned, while the cached feature is
                // replaced only by an AggregatedReality3DFeature.
                Boolean isPageAvailable = r3d != null;
                AggregatedReality3DFeature newFeature = r3d as AggregatedReality3DFeature;
                if (newFeature != null)
                {
                    this.reality3DFeature = newFeature;
                    this.isEnabled = newFeature.IsEnabled();
                    this.RaisePropertyChanged(() => this.IsEnabled);
                    this.mode = newFeature.GetMode();
                    this.RaisePropertyChanged(() => this.Mode);
                }
                // Only a change raises an event: unavailable to available sends PageEnabled, the
                // reverse sends PageDisabled, and an unchanged outcome sends nothing.
                if (this.IsPageAvailable == isPageAvailable)
                {
                    return;
                }
                this.IsPageAvailable = isPageAvailable;
                ProductPageViewModelEventType eventType = isPageAvailable ? ProductPageViewModelEventType.PageEnabled : ProductPageViewModelEventType.PageDisabled;
                base.ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(eventType, "resAcEngineUpperCase"));
                return;
            }), System.Windows.Threading.DispatcherPriority.DataBind);

        }
    }
}
