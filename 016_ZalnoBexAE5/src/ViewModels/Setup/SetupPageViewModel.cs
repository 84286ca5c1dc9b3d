/*
 * Builds the Setup section as a tab container over up to three child pages: speaker configuration,
 * calibration and mixer. The speaker configuration and calibration pages are created only when the
 * endpoint selection service reports their aggregated feature; the mixer page is always created.
 * Every page event from a child triggers a full rebuild of the tab list on the dispatcher captured
 * at construction. The container reports its own availability changes upward as a "resSetup"
 * event.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.MB.ViewModels.Calibration;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.ViewModels;
using GalaSoft.MvvmLight;

using System.Windows.Threading;

namespace ZalnoBex.AE5.ViewModels.Setup
{
    public class SetupPageViewModel : ProductPageContainerViewModel
    {
        private SpeakerConfigViewModel speakerConfigViewModel;
        private CalibrationPageViewModel calibrationViewModel;
        private MixerPageViewModel mixerPageViewModel;
        /// <summary>
        /// Captured on the thread that constructs the view model, so child events raised elsewhere
        /// still change Tabs on that thread.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;


        public SetupPageViewModel(Device device) : base(device)
        {

            if (DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device) != null)
            {
                speakerConfigViewModel = new SpeakerConfigViewModel(device);
                // Subscribes before checking availability, so a child that starts out unavailable
                // can add its tab later through the rebuild.
                speakerConfigViewModel.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;
                if (speakerConfigViewModel.IsPageAvailable)
                {
                    Tabs.Add(new TabItem("resSpeakerConfigTitle", speakerConfigViewModel));
                }
            }

            if (DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "CalibrationFeatureId", EDataFlow.eRender) != null)
            {
                calibrationViewModel = new CalibrationPageViewModel(device);
                calibrationViewModel.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;
                if (calibrationViewModel.IsPageAvailable)
                {
                    Tabs.Add(new TabItem("resCalibrationTitle", calibrationViewModel));
                }
            }

            mixerPageViewModel = new MixerPageViewModel(device);
            mixerPageViewModel.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;
            if (mixerPageViewModel.IsPageAvailable)
            {
                Tabs.Add(new TabItem("resMixerTitle", mixerPageViewModel));
            }

            // Picks the first tab; with no tabs, SelectedTab is left as it was.
            if (Tabs.Count > 0)
            {
                SelectedTab = Tabs[0];
            }
        }

        /// <summary>
        /// Rebuilds instead of patching: it clears and re-adds in the same order as the
        /// constructor, so tab order never depends on which child fired. Invoke blocks the caller
        /// until the rebuild is done, and the selection is reset to the first tab.
        /// </summary>
        protected void OnProductPageViewModelEventArrived(object sender, ProductPageViewModelEvent args)
        {
            mainThreadDispatcher.Invoke(() =>
            {
                Tabs.Clear();
                // These two pages may never have been created, hence the null checks; the mixer
                // page always exists.
                if (speakerConfigViewModel != null && speakerConfigViewModel.IsPageAvailable)
                {
                    Tabs.Add(new TabItem("resSpeakerConfigTitle", speakerConfigViewModel));
                }
                if (calibrationViewModel != null && calibrationViewModel.IsPageAvailable)
                {
                    Tabs.Add(new TabItem("resCalibrationTitle", calibrationViewModel));
                }
                if (mixerPageViewModel.IsPageAvailable)
                {
                    Tabs.Add(new TabItem("resMixerTitle", mixerPageViewModel));
                }

                if (Tabs.Count > 0)
                {
                    SelectedTab = Tabs[0];
                }
                var pageAvailable = Tabs.Count > 0;
                // The parent is notified only when availability flips. Repeated child events that
                // leave the tab count above zero raise no "resSetup" event.
                if (IsPageAvailable != pageAvailable)
                {
                    IsPageAvailable = pageAvailable;
                    var eventType = pageAvailable
                        ? ProductPageViewModelEventType.PageAvailable
                        : ProductPageViewModelEventType.PageUnavailable;

                    ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(eventType, "resSetup"));
                }

                RaisePropertyChanged(() => Tabs);
            }, DispatcherPriority.DataBind);
        }
    }
}
