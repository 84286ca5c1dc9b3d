/*
 * Base view models for product pages. ProductPageViewModel keeps the device, subscribes to device,
 * language, settings and exit events, and gives overridable hooks for each.
 * ProductPageContainerViewModel keeps a tab collection and collects the view model behind each
 * added tab, so that destroying the container also destroys them. ProductPageViewModelEvent
 * carries an event type and its parameters.
 */
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.Localization;
using GalaSoft.MvvmLight;
using System.ComponentModel;
using System.Windows;

namespace ZalnoBex.UI.Framework.ViewModels
{
    public abstract class ContentControlProductPageViewModel : ProductPageViewModel
    {
        public System.Windows.Controls.UserControl Content { get; set; }
        public ContentControlProductPageViewModel(Device device)
            : base(device)
        {
        }
    }

    public class ProductPageContainerViewModel : ProductPageViewModel
    {
        protected TabItem selectedTab;

        /// <summary>
        /// Filled from tabs as they are added. Each view model is kept once, even if several tabs
        /// share it.
        /// </summary>
        public System.Collections.Generic.List<ProductPageViewModel> viewModels = new System.Collections.Generic.List<ProductPageViewModel>();
        /// <summary>
        /// The Lazy default constructor creates an empty ObservableCollection the first time Tabs
        /// is read.
        /// </summary>
        protected System.Lazy<System.Collections.ObjectModel.ObservableCollection<TabItem>> tabs = new System.Lazy<System.Collections.ObjectModel.ObservableCollection<TabItem>>();

        public ProductPageContainerViewModel(Device device)
            : base(device)
        {
            // Reading Tabs here forces the collection to be created so its changes can be watched
            // from the start.
            this.Tabs.CollectionChanged += Tabs_CollectionChanged;
        }

        private void Tabs_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only Add actions are handled. A view model stays in viewModels after its tab is
            // removed, so OnDestroy still reaches it.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (TabItem item in e.NewItems)
                {
                    if (!this.viewModels.Contains(item.Content))
                    {
                        this.viewModels.Add(item.Content);
                    }
                }
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<TabItem> Tabs
        {
            get
            {
                return this.tabs.Value;
            }
        }

        /// <summary>
        /// Child view models are destroyed before the container's own handlers are detached in
        /// base.OnDestroy.
        /// </summary>
        public override void OnDestroy()
        {
            foreach (ProductPageViewModel vm in viewModels)
            {
                vm.OnDestroy();
            }

            base.OnDestroy();
        }

        public virtual TabItem SelectedTab
        {
            get
            {
                if (selectedTab != null)
                {
                    // Each read of this getter sends a view to the analytics tracker, named as the
                    // device name, a backslash, then the English text for the tab's key.
                    GoogleAnalyticsTracker.Instance.SendView(device.DeviceName + "\\" + Utils.Utility.GetEnglishString(selectedTab.Key));
                }

                return this.selectedTab;
            }
            set
            {
                if (this.selectedTab != value)
                {
                    this.selectedTab = value;
                    this.RaisePropertyChanged(() => this.SelectedTab);
                }
            }
        }
    }

    public class ProductPageViewModel : ViewModelBase
    {
        protected Device device;
        protected bool isPageAvailable;

        public event ProductPageViewModelDelegate ProductPageViewModelEventHandler;

        public ProductPageViewModel(Device device)
            : this(device, string.Empty)
        {
        }

        /// <summary>
        /// The device must not be null, because its event and name are used right away.
        /// </summary>
        public ProductPageViewModel(Device device, string productName)
        {
            this.device = device;
            device.DeviceEventHandler += OnSelectedEndpointsChanged;
            LanguageSwitcher.Instance.LanguageChanged += OnUILanguageChanged;
            UserManager.Instance.UserSettingsIO.PropertyChanged += OnUserSettingsChanged;

            Application.Current.Exit += OnApplicationExit;

            this.isPageAvailable = true;

            // Product settings are followed only for a device with a name. OnDestroy checks the
            // same condition before detaching.
            if (!string.IsNullOrEmpty(device.DeviceName))
            {
                UserManager.Instance.GetProductSettings(device.DeviceName).PropertyChanged += this.OnProductSettingsChanged;
            }
        }

        protected virtual void OnUserSettingsChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
        }

        protected virtual void OnUILanguageChanged()
        {

        }

        protected virtual void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {

        }

        /// <summary>
        /// Re-raises the event with this view model as the sender, in place of the original sender.
        /// </summary>
        protected virtual void ProductPageViewModelEventOccurred(object sender, ProductPageViewModelEvent eventArgs)
        {
            ProductPageViewModelEventHandler?.Invoke(this, eventArgs);
        }

        public bool IsPageAvailable
        {
            get
            {
                return this.isPageAvailable;
            }

            set
            {
                if (value != this.isPageAvailable)
                {
                    this.isPageAvailable = value;
                    this.RaisePropertyChanged(() => this.IsPageAvailable);
                }
            }
        }

        /// <summary>
        /// Detaches the language and product-settings handlers. Derived classes that override this
        /// should call the base method.
        /// </summary>
        public virtual void OnDestroy()
        {
            LanguageSwitcher.Instance.LanguageChanged -= OnUILanguageChanged;
            if (!string.IsNullOrEmpty(device.DeviceName))
            {
                UserManager.Instance.GetProductSettings(device.DeviceName).PropertyChanged -= this.OnProductSettingsChanged;
            }
        }

        protected virtual void OnApplicationExit(object sender, ExitEventArgs e)
        {
        }

        protected virtual void OnProductSettingsChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
        }
    }

    /// <summary>
    /// Both properties are set once in the constructor and are read-only after that.
    /// </summary>
    public class ProductPageViewModelEvent
    {
        public ProductPageViewModelEventType EventType { get; }
        public object Parameters { get; }

        public ProductPageViewModelEvent(ProductPageViewModelEventType eventType, object parameters)
        {
            this.EventType = eventType;
            this.Parameters = parameters;
        }
    }
}
