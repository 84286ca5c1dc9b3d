/*
 * Builds the Setup page as a set of tabs, one per sub-page the device supports: speaker
 * configuration and calibration only when the device exposes those features, plus mixer and
 * application detection. The constructor fills Tabs once; whenever a subscribed child page raises
 * an event, OnProductPageViewModelEventArrived rebuilds Tabs in the same fixed order, resets the
 * selection to the first tab and tells its own listeners when the page as a whole becomes
 * available or unavailable.
 */
using ZalnoBex.AE5.ViewModels.Setup;
using ZalnoBex.MB.ViewModels.Calibration;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;

namespace ZalnoBex.SBXProStudio.ViewModels.Setup
{
    /// <summary>
    /// A <see cref="ProductPageContainerViewModel"/> contains several pages, one page for one tab.
    /// </summary>
    public class SetupPageViewModel : ProductPageContainerViewModel
    {
        /// <summary>
        /// The first two stay null when the device lacks the matching feature, so later code must
        /// check them before use.
        /// </summary>
        private SpeakerConfigViewModel speakerConfigViewModel;
        private CalibrationPageViewModel calibrationViewModel;
        private MixerPageViewModel mixerPageViewModel;
        private AppDetectPageViewModel appDetectPageViewModel;

        /// <summary>
        /// Captures the dispatcher of the constructing thread; SBXProStudioViewModel creates this
        /// page inside its dispatcher call, so tab changes run on that thread.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;

        public SetupPageViewModel(Device device) : base(device)
        {
            if (DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device) != null)
            {
                speakerConfigViewModel = new SpeakerConfigViewModel(device);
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

            // Unlike the other three, this page is not subscribed to, so its availability is read
            // only here and when another child's event triggers a rebuild.
            appDetectPageViewModel = new AppDetectPageViewModel(device);
            appDetectPageViewModel.Init();
            if (appDetectPageViewModel.IsPageAvailable)
            {
                Tabs.Add(new TabItem("resAppDetectTitle", appDetectPageViewModel));
            }

            // With no available tab nothing is selected, and a Tabs.Count of zero is what later
            // marks the whole page unavailable.
            if (Tabs.Count > 0)
            {
                SelectedTab = Tabs[0];
            }
        }

        /// <summary>
        /// Any child event triggers a full rebuild rather than a targeted update, e.g. if
        /// calibration becomes unavailable while speaker config, mixer and app detect stay
        /// available, Tabs goes from four entries to three and speaker config is selected.
        /// </summary>
        protected void OnProductPageViewModelEventArrived(object sender, ProductPageViewModelEvent args)
        {
            //如果一个ViewModel发生某个属性变化，其所关联的前台控件都会自动更新同步。这种自动同步的机制，是有
            // “线程约束”的。
            //
            //根据Microsoft的“约定”： “ObservableCollection”或“INotifyPropertyChanged”对集合或属性的变化
            // 都必须发生在“主线程”（即GUI线程）。
            // 
            //否则，变化会绕过GUI，使控件无法更新或引发异常。所以，只要你记得以后要“统一在GUI直接调用ViewModel”这个大原
            // 则就天下无忧。
            //
            //对于后台线程，WPF提供了两种机制来使ViewModel的数据从后台线程向主线程（GUI）转移：
            // 1). Dispatcher.Invoke
            // 2). Dispatcher.BeginInvoke
            //
            //如果你想从“后台线程”修改ViewModel的属性或集合让界面自动变化，就要用它们（在DataBinding前面加）
            //

            mainThreadDispatcher.Invoke(() =>
            {
                // Clear all tab items.
                //
                Tabs.Clear();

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

                if (appDetectPageViewModel.IsPageAvailable)
                {
                    Tabs.Add(new TabItem("resAppDetectTitle", appDetectPageViewModel));
                }

                if (Tabs.Count > 0)
                {
                    // The selection moves to the first tab on every rebuild, even if another tab
                    // was selected before.
                    SelectedTab = Tabs[0];
                }

                // Compute the availability of the page.
                //
                var isPageAvailable = Tabs.Count > 0;

                // Check whether the availability changes or not
                //
                if (IsPageAvailable != isPageAvailable)
                {
                    // The event is raised only on a change, so a parent hears one event per
                    // transition, not one per rebuild.
                    IsPageAvailable = isPageAvailable;

                    // Event type shows the availability
                    //
                    var eventType = (isPageAvailable) ?
                                    ProductPageViewModelEventType.PageAvailable :
                                    ProductPageViewModelEventType.PageUnavailable;

                    // pageName is only for future use
                    //
                    this.ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(eventType, "resSetup"));
                }

                // Notifies bindings that the Tabs property changed once the rebuild is complete.
                RaisePropertyChanged(() => Tabs);

            }, DispatcherPriority.DataBind);
        }
    }
}
