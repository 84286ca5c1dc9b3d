using Talrerio.Platform.Analytics;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels.SysTray;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace ZalnoBex.UI.Framework.ViewModels
{
    /// <summary>
    /// Product View Model is designed to be the base view model that encapsulates most functionalities related in changing a product page,
    /// specialized view model are suppose to derive and extend from this class.
    /// This is the base view model that most product views are binded to.
    /// </summary>
    public class ProductViewModel : ViewModelBase
    {
        /// <summary>
        /// short product name
        /// </summary>
        protected string productName = "Basic Device";
        /// <summary>
        /// long product name
        /// </summary>
        protected string productLongName = "Basic Device";
        /// <summary>
        /// Featurebased call for all aggregated features
        /// </summary>
        IAggregatedFeatureGetter featureGetter;

        /// <summary>
        /// Lazy&lt;T&gt; with no factory creates an empty collection on first read of
        /// MenuItemViewModels, so derived classes can add items without creating the collection
        /// first.
        /// </summary>
        protected Lazy<ObservableCollection<ProductMenuItemViewModel>> lazyDeviceMenuItems = new Lazy<ObservableCollection<ProductMenuItemViewModel>>();
        protected Lazy<ObservableCollection<ProductMenuItemViewModel>> lazyBottomDeviceMenuItems = new Lazy<ObservableCollection<ProductMenuItemViewModel>>();

        private ImageSource background;

        /// <summary>
        /// The current item is never on either stack. The back stack holds earlier items with the
        /// most recent on top, and the forward stack holds items left by going back.
        /// </summary>
        protected Stack<ProductMenuItemViewModel> backNavigationStack = new Stack<ProductMenuItemViewModel>();
        protected Stack<ProductMenuItemViewModel> forwardNavigationStack = new Stack<ProductMenuItemViewModel>();

        /// <summary>
        /// Represents a transformation between each menu item view model to each page view model.
        /// </summary>
        protected Dictionary<ProductMenuItemViewModel, ProductPageViewModel> menuItemToPageDict = new Dictionary<ProductMenuItemViewModel, ProductPageViewModel>();

        public ILibraryUtil LibraryUtil { get; set; } = new LibraryUtil();

        /// <summary>
        /// Featurebased call for all aggregated features
        /// </summary>
        internal IAggregatedFeatureGetter FeatureGetter
        {
            get
            {
                // A FeatureGetter assigned before the first read replaces the default service
                // instance.
                if (featureGetter == null)
                {
                    featureGetter = GetFeatureGetter();
                }
                return featureGetter;
            }
            set
            {
                featureGetter = value;
            }
        }

        private IAggregatedFeatureGetter GetFeatureGetter()
        {
            return DeviceEndpointSelectionService.Instance;
        }

        protected Device device;
        /// <summary>
        /// Created empty on first read of SBXMenuItemViewModels, the same way as the other menu
        /// collections.
        /// </summary>
        protected Lazy<ObservableCollection<ProductMenuItemViewModel>> lazySBXMenuItems = new Lazy<ObservableCollection<ProductMenuItemViewModel>>();

        /// <summary>
        /// Desired display order used by SortMenuItems. Every entry must already be in
        /// MenuItemViewModels.
        /// </summary>
        protected List<ProductMenuItemViewModel> MenuItemViewModelList = new List<ProductMenuItemViewModel>();
        protected List<ProductMenuItemViewModel> SBXMenuItemViewModelList = new List<ProductMenuItemViewModel>();

        /// <summary>
        /// Get the display name
        /// </summary>
        public virtual string ProductName
        {
            get
            {
                return productName;
            }

            set
            {
                // Null is ignored, so the name keeps its last non-null value.
                if (value != null)
                {
                    productName = value;
                }
            }
        }

        /// <summary>
        /// Get device name suitable to denote the resource location of a particular device
        /// </summary>
        public string DeviceName
        {
            get
            {
                if (device == null)
                {
                    return String.Empty;
                }
                return device.DeviceName;
            }
        }

        /// <summary>
        /// Background Image of the product.
        /// </summary>
        public virtual ImageSource Background
        {
            get
            {
                return background;
            }
            set
            {
                background = value;
                RaisePropertyChanged(() => Background);
            }
        }

        /// <summary>
        /// This is the menu items that are displayed in the top side of product view.
        /// </summary>
        public virtual ObservableCollection<ProductMenuItemViewModel> MenuItemViewModels => lazyDeviceMenuItems.Value;

        public virtual ObservableCollection<ProductMenuItemViewModel> BottomMenuItemViewModels => lazyBottomDeviceMenuItems.Value;

        public virtual ObservableCollection<ProductMenuItemViewModel> SBXMenuItemViewModels => lazySBXMenuItems.Value;

        /// <summary>
        /// Whether the item is still shown in the top, SBX or bottom menu.
        /// </summary>
        protected bool IsInAnyMenu(ProductMenuItemViewModel item) =>
            MenuItemViewModels.Contains(item) || SBXMenuItemViewModels.Contains(item) || BottomMenuItemViewModels.Contains(item);

        /// <summary>
        /// Gets and sets the Current Menu Item.
        /// This property changes according to the selection of NavigationProductMenuItemControl.
        /// </summary>
        public virtual ProductMenuItemViewModel CurrentMenuItemViewModel
        {
            get
            {
                return currentMenuItemViewModel;
            }
            set
            {
                // Null and reselection of the current item are ignored, so neither adds to the
                // back stack.
                if (value != null && value != currentMenuItemViewModel)
                {
                    var previousMenuItem = currentMenuItemViewModel;
                    currentMenuItemViewModel = value;

                    OnChangePage(previousMenuItem, currentMenuItemViewModel, null);
                }
            }
        }

        protected ProductMenuItemViewModel currentMenuItemViewModel;

        public virtual ProductPageViewModel CurrentPage
        {
            get
            {
                return currentPage;
            }
            set
            {
                if (value != null && value != currentPage)
                {
                    currentPage = value;
                    RaisePropertyChanged(() => CurrentPage);

                    // Container pages are not reported to analytics, only the pages they contain.
                    // The view name is the device name and the English menu key joined by a
                    // backslash.
                    if (!(value is ProductPageContainerViewModel))
                    {
                        GoogleAnalyticsTracker.Instance.SendView(device.DeviceName + "\\" + Utility.GetEnglishString(this.currentMenuItemViewModel.Key));
                    }
                }
            }
        }
        protected ProductPageViewModel currentPage;

        public virtual bool IsBottomBarAvailable => bottomBar != null;

        public ProductPageViewModel GettingStartedViewModel { get; set; }
        public virtual ProductPageViewModel BottomBar
        {
            get
            {
                return bottomBar;
            }
            set
            {
                if (value != null && value != bottomBar)
                {
                    bottomBar = value;
                    RaisePropertyChanged(() => BottomBar);
                }
            }
        }
        protected ProductPageViewModel bottomBar;

        /// <summary>
        /// Gets & Sets the Go(to the) Back action for NavigationHistory.
        /// </summary>
        public virtual RelayCommand GoBackCommand { get; set; }

        /// <summary>
        /// Gets & Sets the Go(to the) Forward action for NavigationHistory
        /// </summary>
        public virtual RelayCommand GoForwardCommand { get; set; }

        /// <summary>
        /// Gets & Sets the Reset action for NavigationHistory
        /// </summary>
        public virtual RelayCommand GoHomeCommand { get; set; }

        /// <summary>
        /// Gets the indicator on availability of page to go back
        /// </summary>
        public virtual bool CanGoBack => backNavigationStack.Count > 0;

        /// <summary>
        /// Gets the indicator on availability of page to go forward
        /// </summary>
        public virtual bool CanGoForward => forwardNavigationStack.Count > 0;


        /// <summary>
        /// Shared by every instance of this class and its subclasses.
        /// </summary>
        public static VersionChecker versionChecker = new VersionChecker();

        /// <summary>
        /// Callback event when page has changed
        /// </summary>
        /// <param name="previousMenuItem"></param>
        /// <param name="currentMenuItem"></param>
        protected virtual void OnChangePage(ProductMenuItemViewModel previousMenuItem, ProductMenuItemViewModel currentMenuItem, object parameters)
        {
            // The very first selection has no previous item, so nothing goes on the back stack.
            // Any new selection drops the forward history, as a browser does.
            if (previousMenuItem != null)
            {
                backNavigationStack.Push(previousMenuItem);
                forwardNavigationStack.Clear();
            }

            RaiseNavigationPropertyChanged();
        }

        public virtual bool IsSBXTitleShow => false;

        /// <summary>
        /// Rebuilds the login menu item after a sign-in change; products without one do nothing.
        /// </summary>
        public virtual void RefreshLoginItem()
        {
        }

        public virtual void OnDestroy()
        {
            foreach (var item in menuItemToPageDict.Values)
            {
                item.OnDestroy();
            }
        }

        public virtual void DeviceViewModelEventOccurred(ProductViewModelEvent viewModelEvent)
        {
        }

        /// <summary>
        /// The field is set directly rather than through CurrentMenuItemViewModel, because the
        /// setter would call OnChangePage, push onto the back stack again and clear the forward
        /// stack.
        /// </summary>
        protected virtual void OnGoBack(object parameters)
        {
            if (this.currentMenuItemViewModel != null && backNavigationStack.Count > 0)
            {
                forwardNavigationStack.Push(this.currentMenuItemViewModel);

                this.currentMenuItemViewModel = backNavigationStack.Pop();

                RaiseNavigationPropertyChanged();
            }
        }

        protected virtual void OnGoHome(object parameters)
        {
            // Pops the back stack until it is empty, so the oldest recorded item becomes current.
            if (this.currentMenuItemViewModel != null && backNavigationStack.Count > 0)
            {
                while (backNavigationStack.Count > 0)
                {
                    forwardNavigationStack.Push(this.currentMenuItemViewModel);
                    this.currentMenuItemViewModel = backNavigationStack.Pop();
                }

                RaiseNavigationPropertyChanged();
            }
        }

        protected virtual void OnGoForward(object parameters)
        {
            if (this.currentMenuItemViewModel != null && forwardNavigationStack.Count > 0)
            {
                backNavigationStack.Push(this.currentMenuItemViewModel);

                this.currentMenuItemViewModel = forwardNavigationStack.Pop();

                RaiseNavigationPropertyChanged();
            }
        }

        /// <summary>
        /// Raise these whenever either stack or the current item changes, so the back and forward
        /// buttons and the page stay in step.
        /// </summary>
        protected void RaiseNavigationPropertyChanged()
        {
            RaisePropertyChanged(() => this.CanGoBack);
            RaisePropertyChanged(() => this.CanGoForward);
            RaisePropertyChanged(() => this.CurrentMenuItemViewModel);

            // This must run after currentMenuItemViewModel is set. The page is looked up from the
            // item that is current now.
            if (menuItemToPageDict.ContainsKey(this.CurrentMenuItemViewModel))
            {
                this.CurrentPage = this.menuItemToPageDict[this.CurrentMenuItemViewModel];
            }
        }

        /// <summary>
        /// Constructor of the ProductViewModel
        /// </summary>
        /// <param name="device"></param>
        /// <param name="minVersion"></param>
        /// <param name="minFirmwareVersion"></param>
        public ProductViewModel(Device device, Version minVersion = null, Version minFirmwareVersion = null)
        {
            // device must not be null, because its name is read here.
            this.device = device;
            this.productName = device.DeviceName;

            // This runs before the commands are created. On a version mismatch it throws and the
            // instance is never built. As a virtual call from the constructor, an override runs
            // before the derived constructor body.
            CheckVersionRequirements(minVersion, minFirmwareVersion);

            this.GoBackCommand = new RelayCommand(this.OnGoBack);
            this.GoForwardCommand = new RelayCommand(this.OnGoForward);
            this.GoHomeCommand = new RelayCommand(this.OnGoHome);
        }

        protected virtual void CheckVersionRequirements(Version minVersion, Version minFirmwareVersion)
        {
            //check Product VM Version
            Version actualVersion = LibraryUtil.GetExecutingAssemblyVersion();
            Version expectedVersion = LibraryUtil.GetCurrentAssemblyVersion();
            bool firmwareNeedsUpdate = false;

            // The firmware check is skipped when the device reports no readable firmware version.
            // An unknown version never forces an update.
            if (minFirmwareVersion != null) //for special cases where fw requirements of ProductVM is higher
            {
                Version actualFirmwareVersion = GetFirmwareVersion();

                if (actualFirmwareVersion != null)
                    firmwareNeedsUpdate = versionChecker.CheckVersion(actualFirmwareVersion, minFirmwareVersion) == VersionCheckResult.ExpectedHigher;
            }

            // minVersion replaces the assembly version as the app requirement. It does not add a
            // second check.
            if (minVersion != null) //for special cases where ProductVM version requirements of HWM is higher
                expectedVersion = minVersion;

            bool versionNeedsUpdate = versionChecker.CheckVersion(actualVersion, expectedVersion) == VersionCheckResult.ExpectedHigher;

            // The exception carries only the requirements that failed. The other property is left
            // null.
            if (firmwareNeedsUpdate || versionNeedsUpdate)
                throw new VersionMismatchException("Product requires an update.")
                {
                    RequiredVersion = versionNeedsUpdate ? expectedVersion : null,
                    RequiredFirmwareVersion = firmwareNeedsUpdate ? minFirmwareVersion : null
                };
        }

        protected virtual Version GetFirmwareVersion()
        {
            AggregatedFeature aggregatedFeature =
                FeatureGetter.GetAggregatedFeature(device, "FirmwareFeatureId", Talrerio.Platform.CoreAudio.Enumerations.EDataFlow.eRender);
            Version actualFirmwareVersion = null;

            if (aggregatedFeature != null)
            {
                string fwVersionString = aggregatedFeature.GetValue<string>("FirmwareVersionParameterId");
                actualFirmwareVersion = VersionChecker.ParseVersionString(fwVersionString);
            }
            return actualFirmwareVersion;
        }

        /// <summary>
        /// Function to low-effortly match devices between products and states.
        /// </summary>
        /// <param name="device">Device to match to</param>
        /// <returns>Returns true if this product holds a specific device. Otherwise false.</returns>
        public bool DeviceMatch(Device device)
        {
            // object.Equals also handles nulls. Two null devices match.
            return object.Equals(this.device, device);
        }

        /// <summary>
        /// To be invoked when the ProductViewModel is selected for displaying.
        /// </summary>
        public virtual void OnProductViewModelSelected()
        {
        }

        public virtual void SortMenuItems()
        {
            // Moves each listed item to position i. Items not in the list end up after the listed
            // ones. IndexOf returns -1 for a missing item, so Move would throw.
            for (int i = 0; i < MenuItemViewModelList.Count; i++)
            {
                MenuItemViewModels.Move(MenuItemViewModels.IndexOf(MenuItemViewModelList[i]), i);
            }
        }

        public virtual void SortSBXMenuItems()
        {
            for (int i = 0; i < SBXMenuItemViewModelList.Count; i++)
            {
                // Same rule as SortMenuItems, applied to the SBX list.
                SBXMenuItemViewModels.Move(SBXMenuItemViewModels.IndexOf(SBXMenuItemViewModelList[i]), i);
            }
        }
        protected SysTrayMenuViewModel menuItemsVM;
        public virtual SysTrayMenuViewModel MenuItemsVM
        {
            get { return menuItemsVM; }
            set
            {
                if (value != null && value != menuItemsVM)
                {
                    menuItemsVM = value;
                    RaisePropertyChanged(() => MenuItemsVM);
                }
            }
        }
    }
}
