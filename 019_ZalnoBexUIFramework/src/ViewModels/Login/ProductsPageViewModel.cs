/*
 * A WPF view model for the products page that merges products registered to the signed-in account
 * with devices currently discovered on the machine into one bindable list. UpdatePage drives a
 * fixed sequence: it loads the server catalogue into AllProducts, then the registered products,
 * then the connected devices, and finally merges the lists. The registered and connected loaders
 * both enrich entries by matching against the catalogue, resolve icon and image resource names,
 * and cache product images on disk. A small sign-in option view model also forwards two navigation
 * requests through a delegate.
 */
using Talrerio.Platform.Cloud;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.UI.Framework.Utils;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalnoBex.UI.Framework.Services.Products;
using log4net;

namespace ZalnoBex.UI.Framework.ViewModels.Login
{
    public class ProductsPageViewModel : ProductPageViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Replaced wholesale by GetProductList rather than edited in place, so views must rebind
        /// through the Products change notification.
        /// </summary>
        protected ObservableCollection<IProduct> products;
        protected IProduct selectedProduct;
        protected List<IProduct> registeredProducts;
        private List<IProduct> connectedProducts;
        private const string iconName = "Icon";
        private const string imageName = "Image";
        /// <summary>
        /// Unused here; the brand prefix used for product names is written literally in
        /// GetConnectedProducts.
        /// </summary>
        private const string brandName = "Sound BlasterX";
        protected List<IProduct> AllProducts;
        private const string siegeModelNo = "GP0070";
        private const string vanguardModelNo = "GP0060";
        private const string SHORTBRANDNAME = "SBX";

        /// <summary>
        /// Device names whose first endpoint name must not replace the mapped product name in
        /// GetConnectedProducts.
        /// </summary>
        private List<string> SWProductsName = new List<string>()
        {
            "SBX360",
            "SBX720"
        };

        /// <summary>
        /// Model numbers for which registered products hide the model and serial number fields; it
        /// includes one entry that SWProductsName does not.
        /// </summary>
        private static List<string> SWProductsModel = new List<string>()
        {
            "SBX360",
            "SBX720",
            "SBCinema5"
        };


        /// <summary>
        /// URL template in which GetFilePath's download step replaces the PRODUCTID token with a
        /// product's ID.
        /// </summary>
        protected const string PRODUCTSIMGURL = "https://img.vendor.example/images/products/large/pdt_PRODUCTID.png?quality=80&height=1000";
        protected const string PRODUCTID = "PRODUCTID";        
        private const string productImagePrefix = "pdt_";
        private const string productImageExtension = ".png";
        protected IAggregatedFeatureAsync firmwareFeature;
        protected string folderPath = "";
        protected string productsImageFolderName = "ProductImage";

        public ProductsPageViewModel(Device device)
            : base(device)
        {
            RegisterProductCommand = new RelayCommand(RegisterProduct);
            ViewProductInfoCommand = new RelayCommand(ViewProductInfo);
            products = new ObservableCollection<IProduct>();
            registeredProducts = new List<IProduct>();
            connectedProducts = new List<IProduct>();
            // Runs in the constructor so that folderPath is set before any image lookup in
            // GetFilePath.
            CreateImageFoloder();
        }

        public RelayCommand RegisterProductCommand { get; private set; }

        public RelayCommand ViewProductInfoCommand { get; private set; }

        public ObservableCollection<IProduct> Products
        {
            get { return products; }
            // Raises no change notification, so views are not told when this setter runs.
            set { products = value; }
        }

        public IProduct SelectedProduct
        {
            get
            {
                return selectedProduct;
            }
            set
            {
                selectedProduct = value;
                RaisePropertyChanged(() => SelectedProduct);
            }
        }

        /// <summary>
        /// Order matters: both loaders call IsInAllProducts, so AllProducts must be loaded first,
        /// and the merge needs both lists. Products is raised explicitly because GetProductList
        /// assigns a new collection to the field and bypasses the setter.
        /// </summary>
        public virtual async void UpdatePage()
        {
           await GetAllProductsFromServer();
            await GetRegisteredProducts();
            await GetConnectedProducts();
            GetProductList();
            RaisePropertyChanged(() => Products);
        }

        private void RegisterProduct(object obj)
        {
            // Sets the field directly, so no SelectedProduct change notification is raised.
            selectedProduct = obj as IProduct;
            var foo = new ZalnoBex.UI.Framework.Views.Login.ProductRegisterDialog(selectedProduct, AllProducts);
            foo.Owner = Application.Current.MainWindow;
            bool? result = foo.ShowDialog();
            if (result == true)
            {
                // Removing and reinserting at the same index raises CollectionChanged, so bound
                // views redraw the item the dialog may have edited without changing its position.
                int index = products.IndexOf(selectedProduct);
                products.Remove(selectedProduct);
                products.Insert(index, selectedProduct);
            }
        }

        private void ViewProductInfo(object obj)
        {
            selectedProduct = obj as IProduct;
            var foo = new ZalnoBex.UI.Framework.Views.Login.ProductRegisterDialog(selectedProduct, AllProducts);
            foo.Owner = Application.Current.MainWindow;
            // The dialog result is ignored and the list is not refreshed.
            bool? result = foo.ShowDialog();
        }

        protected async Task GetRegisteredProducts()
        {
            var productList = await TalrerioAccount.Instance.GetProducts();
            // On a null response, registeredProducts keeps whatever it held from the previous
            // update.
            if (productList != null)
            {
                registeredProducts = productList;
                foreach (var product in registeredProducts)
                {
                    product.IsModelNoDisplay = true;
                    product.IsSerialNoDisplay = true;
                    product.IconName = "DefaultProductIcon";
                    product.ImageName = "DefaultProductImage";
                    // Matches the registered item's ProductID against catalogue MasterProductID
                    // values; the empty name argument makes IsInAllProducts skip the name search.
                    int i = IsInAllProducts("", product.ProductID);
                    if (i != -1)
                    {
                        IProduct aProduct = AllProducts.ElementAt(i);
                        product.ModelNumber = aProduct.ModelNumber;
                        product.SKU = aProduct.SKU;
                    }

                    // Runs after the catalogue match, so a model number copied from the catalogue
                    // can also hide the fields.
                    bool foundOneProduct = SWProductsModel.Contains(product.ModelNumber);
                    if (foundOneProduct)
                    {
                        product.IsModelNoDisplay = false;
                        product.IsSerialNoDisplay = false;
                    }

                    // Spaces are removed to form resource keys, e.g. ProductName "Foo Bar" gives
                    // "IconFooBar" and "ImageFooBar".
                    var productName = product.ProductName.Replace(" ", string.Empty);
                    product.IconName = iconName + productName;
                    product.ImageName = imageName + productName;
                    // Only the icon key is checked; if it is missing, both names fall back to the
                    // defaults together.
                    object findResult = Application.Current.TryFindResource(product.IconName);
                    if (findResult == null)
                    {
                        product.IconName = "DefaultProductIcon";
                        product.ImageName = "DefaultProductImage";
                    }

                    product.DateOfPurchase = product.DateOfPurchase.ToLocalTime();
                    product.WarrantyUntil = product.WarrantyUntil.ToLocalTime();

                    string filePath = GetFilePath(product.ProductID);
                    // A cached or downloaded image file path takes precedence over the resource
                    // name; an empty path keeps the resource name.
                    product.ImageName = string.IsNullOrEmpty(filePath) ? product.ImageName : filePath;
                }
            }
        }

        protected async Task GetConnectedProducts()
        {
            if (connectedProducts.Count != 0)
            {
                connectedProducts.Clear();
            }

            var deviceManager = DeviceManager.Instance;
            if (deviceManager.DiscoveredDevices != null && deviceManager.DiscoveredDevices.Count > 0)
            {
                foreach (Device device in deviceManager.DiscoveredDevices)
                {
                    // Devices without a product config or without a DeviceAssemblyVersion are
                    // skipped entirely.
                    var productConfig = await ProductConfigService.Instance.GetProductConfigAsync(device.DeviceName, false);
                    if (productConfig != null && productConfig.DeviceAssemblyVersion != null)
                    {
                        IProduct product = new Product();
                        // FirstOrDefault on a dictionary yields a default pair with a null Value
                        // when the key is absent, which triggers the fallback to the raw device
                        // name.
                        var fullName = ProductNameLogoMapping.ProductCodeFullNames.FirstOrDefault(x => x.Key == device.DeviceName).Value;
                        if (fullName != null)
                        {
                            product.ProductName = ProductNameLogoMapping.ProductCodeFullNames[device.DeviceName];
                        }
                        else
                        {
                            product.ProductName = device.DeviceName;
                        }
                       
                        // For devices not in SWProductsName the first endpoint's name replaces the
                        // mapped full name; an empty endpoint list keeps the mapped name.
                        var result = SWProductsName.Contains(device.DeviceName);
                        if (device.DeviceEndpoints != null && device.DeviceEndpoints.Any() && !result)
                        {
                            product.ProductName = device.DeviceEndpoints[0].DeviceEndpointName;
                        }

                        if (device.DeviceName == "SBX720" || device.DeviceName == "SBX360")
                        {
                            product.IsModelNoDisplay = false;
                            product.IsSerialNoDisplay = false;
                            product.ModelNumber = device.DeviceName;
                            // Strips the short brand prefix from the device name, e.g. "SBX720"
                            // becomes the brand name followed by "720".
                            product.ProductName = "Sound BlasterX " + device.DeviceName.Replace(SHORTBRANDNAME, string.Empty);
                        }
                        else
                        {
                            product.IsModelNoDisplay = true;
                            product.IsSerialNoDisplay = true;
                        }

                        // The catalogue match is a case-insensitive substring test, so the first
                        // catalogue entry whose name contains this name replaces both the name and
                        // the model number.
                        int i = IsInAllProducts(product.ProductName, "");
                        if (i != -1)
                        {
                            IProduct matchedProduct = AllProducts.ElementAt(i);
                            product.ModelNumber = matchedProduct.ModelNumber;
                            product.ProductName = matchedProduct.ProductName;
                        }

                        // These fixed model numbers are applied after the catalogue match and
                        // override any model number taken from it.
                        if (device.DeviceName == "Siege")
                        {
                            product.ModelNumber = siegeModelNo;
                        }

                        if (device.DeviceName == "Vanguard")
                        {
                            product.ModelNumber = vanguardModelNo;
                        }

                        var productName = product.ProductName.Replace(" ", string.Empty);
                        product.IconName = iconName + productName;
                        product.ImageName = imageName + productName;
                        object findResult = Application.Current.TryFindResource(product.IconName);
                        if (findResult == null)
                        {
                            product.IconName = "DefaultProductIcon";
                            product.ImageName = "DefaultProductImage";
                        }

                        // Blocks on a feature read for each device inside this loop.
                        product.SerialNumber = GetSerialNumber(device);

                        connectedProducts.Add(product);
                    }
                }
            }
        }

        protected void GetProductList()
        {
            List<IProduct> list = new List<IProduct>();

            // A single non-null list is sorted in place by name and used directly; the list object
            // itself is shared, not copied.
            if (registeredProducts == null && connectedProducts != null)
            {                
                connectedProducts.Sort((x,y)=> string.Compare(x.ProductName, y.ProductName));
                list = connectedProducts;
            }
            else if(registeredProducts != null && connectedProducts == null)
            {
                registeredProducts.Sort((x, y) => string.Compare(x.ProductName, y.ProductName));
                list = registeredProducts;
            }
            else
            {
                connectedProducts.Sort((x, y) => string.Compare(x.ProductName, y.ProductName));
                registeredProducts.Sort((x, y) => string.Compare(x.ProductName, y.ProductName));

                // Registered products come first; a connected product is appended only when no
                // registered product has the same name. The merged list is then reordered by
                // DateRegistered, oldest first, replacing the name order.
                list = new List<IProduct>(registeredProducts);
                list.AddRange(connectedProducts.Where(p2 => registeredProducts.All(p1 => p1.ProductName != p2.ProductName)));
                list.Sort((x, y) => DateTime.Compare(x.DateRegistered, y.DateRegistered));               
            }

            products = new ObservableCollection<IProduct>(list);
        }

        protected async Task GetAllProductsFromServer()
        {
            AllProducts = new List<IProduct>();
            // The awaited result replaces the empty list and may be null; IsInAllProducts treats
            // null and empty alike.
            AllProducts = await TalrerioAccount.Instance.GetProductsFromMapping("");
        }

        /// <summary>
        /// Returns the catalogue index of the first match, or -1. A non-empty name is searched
        /// first and then returns immediately, so the ID is only tried when the name is empty. For
        /// example, name "air" matches the entry "Foo Air Pro".
        /// </summary>
        private int IsInAllProducts(string pName, string masterProductID)
        {
            if (AllProducts == null || AllProducts.Count == 0)
            {
                return -1;
            }

            if (!string.IsNullOrEmpty(pName))
            {
                foreach (var Pm in AllProducts)
                {
                    if (Pm.ProductName.ToUpper().Contains(pName.ToUpper()))
                    {
                        return AllProducts.IndexOf(Pm);
                    }
                }

                return -1;
            }

            if (!string.IsNullOrEmpty(masterProductID))
            {
                foreach (var Pm in AllProducts)
                {
                    // An exception for one entry is logged and the search moves on to the next
                    // entry.
                    try
                    {
                        if (Pm.MasterProductID == masterProductID)
                        {
                            return AllProducts.IndexOf(Pm);
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Error(string.Format("Exception when finding matched registered product by MasterProductId, {0}", e));
                        Logger.Info(string.Format("Current item in AllProducts is, {0}", Pm));
                        Logger.Info("Current item.MasterProductID in AllProducts is, " + Pm.MasterProductID);
                    }
                }

                return -1;
            }

            return -1;
        }

        protected void CreateImageFoloder()
        {
            // The folder is per device name under the user's product folder; CreateDirectory does
            // nothing if the folder already exists.
            folderPath = Path.Combine(DeploymentUtils.GetUserProductFolder(device.DeviceName), productsImageFolderName);
            Directory.CreateDirectory(folderPath);
        }

        protected string GetFilePath(string productId)
        {           
            if (string.IsNullOrEmpty(productId))
            {
                return string.Empty;
            }

            // For example, productId "123" gives "pdt_123.png" in folderPath.
            string fileName = productImagePrefix + productId + productImageExtension;
            string filePath = folderPath + System.IO.Path.DirectorySeparatorChar + fileName;
            // An existing file is reused without a download, so an image cached on disk is not
            // fetched again.
            if (!File.Exists(filePath))
            {
                 filePath = DownLoadImage(productId, filePath);
            }

            return filePath;
        }

        /// <summary>
        /// Only WebException is caught; in that case the method returns an empty string, and
        /// GetRegisteredProducts then keeps the resource image name.
        /// </summary>
        protected string DownLoadImage(string productId, string filePath)
        {            
            try
            {
                WebClient wc = new WebClient();

                string url = PRODUCTSIMGURL.Replace(PRODUCTID, productId);
                wc.DownloadFile(url, filePath);

                return filePath;
            }
            catch (System.Net.WebException ex)
            {
                Logger.Debug("Load product images fail: " + ex.Message);
                return string.Empty;
            }
        }

        protected string GetSerialNumber(Device dev)
        {
            if(dev.DeviceEndpoints != null && dev.DeviceEndpoints.Any()) {
                try
                {
                    // The aggregated feature is looked up on the render data flow and kept in the
                    // firmwareFeature field.
                    firmwareFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeatureAsync(dev, "FirmwareFeatureId", Talrerio.Platform.CoreAudio.Enumerations.EDataFlow.eRender);

                    if (firmwareFeature != null)
                    {
                        // The asynchronous read runs on the thread pool and is waited on
                        // synchronously; a null value becomes an empty string.
                        string strSerialNumber = Task.Run(() => firmwareFeature?.GetValue<String>("FirmwareSerialParameterId")).GetAwaiter().GetResult() ?? "";
                        // Adds a space after every four characters, e.g. "ABCDEFGHIJ" becomes
                        // "ABCD EFGH IJ", and "ABCDEFGH" becomes "ABCD EFGH " with a trailing
                        // space.
                        strSerialNumber = System.Text.RegularExpressions.Regex.Replace(strSerialNumber, @".{4}", "$0 ");

                        return strSerialNumber;
                    }
                }
                catch (Talrerio.Platform.Devices.Features.EffectParameterNotSupportedException efex)
                {
                    Logger.Debug("Unable to get serial number", efex);
                }
                catch (Exception ex)
                {
                    Logger.Info("Failed retrieve serial number from feature", ex);
                }
            }
            // Reached when there are no endpoints, when the feature is null, or after a logged
            // exception.
            return string.Empty;
        }
    }
    
    /// <summary>
    /// A sign-in choice page whose two commands only report the chosen destination through
    /// LoginPageNavigatingEventHandler.
    /// </summary>
    public class SignInOptionPageViewModel : ProductPageViewModel
    {
        public RelayCommand<MouseButtonEventArgs> NavigatToLoginwEmailCommand { get; set; }

        public RelayCommand<MouseButtonEventArgs> NavigatToRegisterwEmailCommand { get; set; }

        /// <summary>
        /// Receives a resource key naming the target page; if nothing is subscribed, the commands
        /// do nothing.
        /// </summary>
        public ProductPageNavigatingDelegate LoginPageNavigatingEventHandler;

        public SignInOptionPageViewModel(Device device)
            : base(device)
        {
            // The false argument is MvvmLight's keepTargetAlive flag, so the commands hold their
            // handler target weakly.
            NavigatToRegisterwEmailCommand = new RelayCommand<MouseButtonEventArgs>(NavigatToRegisterwEmail, false);
            NavigatToLoginwEmailCommand = new RelayCommand<MouseButtonEventArgs>(NavigatToLoginwEmail, false);
        }

        protected void NavigatToLoginwEmail(MouseButtonEventArgs e)
        {
            // The mouse event arguments are not used; only the fixed key "resLogin" is passed on.
            LoginPageNavigatingEventHandler?.Invoke("resLogin");
        }


        protected void NavigatToRegisterwEmail(MouseButtonEventArgs e)
        {
            // Passes the fixed key "resSignUpButton" to the subscribed handler, if any.
            LoginPageNavigatingEventHandler?.Invoke("resSignUpButton");
        }

    }
}
