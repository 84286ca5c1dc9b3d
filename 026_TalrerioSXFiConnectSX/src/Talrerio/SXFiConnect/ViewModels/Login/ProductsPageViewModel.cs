/*
 * Builds the product list for the login products page by merging the user's registered products
 * with devices found on this machine. UpdatePage first loads the list returned by
 * Product.GetProductFromMapping into AllProducts. It then fetches the registered products, builds
 * entries for the discovered devices and merges both into the bound Products collection. Both
 * kinds of entry take details from AllProducts through IsInAllProducts. Each entry also gets icon
 * and image resource keys derived from its name, falling back to defaults when no matching
 * resource exists. The register and view commands open a dialog for the chosen product.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Cloud;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.Views.Login;

namespace Talrerio.SXFiConnect.ViewModels.Login
{
    /// <summary>
    /// ViewModel for Products Page
    /// </summary>
    public class ProductsPageViewModel : ProductPageViewModel
    {

        #region Variable

        /// <summary>
        /// The prefixes are joined to the product name with its spaces removed, so a product named
        /// "Foo Bar" looks up the resources "IconFooBar" and "ImageFooBar".
        /// </summary>
        private const string iconName = "Icon";
        private const string imageName = "Image";
        private const string brandName = "Sound BlasterX";

        private ObservableCollection<Product> products;
        private Product selectedProduct;
        private List<Product> registeredProducts;
        private List<Product> connectedProducts;
        /// <summary>
        /// Filled by GetAllProductsFromServer; IsInAllProducts treats a null or empty list as
        /// having no matches.
        /// </summary>
        private List<Product> AllProducts;

        /// <summary>
        /// Assigned to discovered devices named "Siege" and "Vanguard" after the catalogue lookup,
        /// so these numbers win over any catalogue match.
        /// </summary>
        private const string siegeModelNo = "GP0070";
        private const string vanguardModelNo = "GP0060";
        /// <summary>
        /// Stripped from a device name to build its display name, so "SBX720" becomes "Sound
        /// BlasterX 720".
        /// </summary>
        private const string SHORTBRANDNAME = "SBX";

        /// <summary>
        /// Registered products whose model number is in this list hide their model and serial
        /// number fields.
        /// </summary>
        private static List<string> SWProductsModel = new List<string> { "SBX360", "SBX720", "SBCinema5"};
        /// <summary>
        /// Discovered devices named in this list keep their mapped name; any other device with
        /// endpoints is renamed after its first endpoint.
        /// </summary>
        private List<string> SWProductsName = new List<string> { "SBX360", "SBX720" };

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Constructor <see cref="ProductsPageViewModel"/> 
        /// </summary>
        /// <param name="device">Device</param>
        public ProductsPageViewModel(Device device) : base(device)
        {

            // Both commands receive the product as the command parameter.
            RegisterProductCommand = new RelayCommand(RegisterProduct);
            ViewProductInfoCommand = new RelayCommand(ViewProductInfo);

            products = new ObservableCollection<Product>();
            registeredProducts = new List<Product>();
            connectedProducts = new List<Product>();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Command for register product
        /// </summary>
        public RelayCommand RegisterProductCommand { get; private set; }

        /// <summary>
        /// Command for view product information
        /// </summary>
        public RelayCommand ViewProductInfoCommand { get; private set; }

        #endregion

        #region Public Method

        /// <summary>
        /// Update Product Page
        /// </summary>
        public void UpdatePage()
        {
            //All products -> Registered -> Connected -> Product list
            GetAllProductsFromServer().ContinueWith(async task =>
            {
                // The order matters: registered products are matched against AllProducts, and
                // GetProductList needs both lists. The continuation runs on the synchronization
                // context current when UpdatePage is called, so UpdatePage must be called from the
                // UI thread. The continuation still runs if loading AllProducts failed, and
                // lookups then find nothing.
                await GetRegisteredProducts();
                GetConnectedProducts();
                GetProductList();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }//End of UpdatePage()

        #endregion

        #region Private Method

        /// <summary>
        /// Register Product Command
        /// </summary>
        /// <param name="obj"><see cref="Product"/> </param>
        private void RegisterProduct(object obj)
        {
            selectedProduct = obj as Product;

            ProductRegisterDialog dialog = new ProductRegisterDialog(selectedProduct)
            {
                Owner = Application.Current.MainWindow
            };

            // ShowDialog returns a nullable bool, and a null result counts as not confirmed.
            if (dialog.ShowDialog() ?? false)
            {
                // Removing and reinserting the product at the same index makes the
                // ObservableCollection raise change events so the bound page redraws the item.
                // This relies on the product being in the collection.
                int index = products.IndexOf(selectedProduct);
                products.Remove(selectedProduct);
                products.Insert(index, selectedProduct);
            }
        }//End of RegisterProduct()

        /// <summary>
        /// View Product Info
        /// </summary>
        /// <param name="obj">obj</param>
        private void ViewProductInfo(object obj)
        {
            selectedProduct = obj as Product;

            ProductRegisterDialog dialog = new ProductRegisterDialog(selectedProduct)
            {
                Owner = Application.Current.MainWindow
            };

            // The dialog result is ignored because this command only shows information.
            dialog.ShowDialog();
        }//End of ViewProductInfo()

        /// <summary>
        /// Get Registered Products
        /// </summary>
        private async Task GetRegisteredProducts()
        {
            // If the call returns null, the previous registeredProducts list is kept and
            // User.Instance.ProductList is not updated.
            List<Product> productList = await Product.GetProducts();
            if(productList != null)
            {
                registeredProducts = productList;
                foreach (Product item in registeredProducts)
                {
                    item.IsModelNoDisplay = true;
                    item.IsSerialNoDisplay = true;
                    item.IconName = "DefaultProductIcon";
                    item.ImageName = "DefaultProductImage";

                    // An empty name makes IsInAllProducts match on ID, comparing this ProductID
                    // with each catalogue MasterProductID.
                    int index = IsInAllProducts("", item.ProductID);

                    if (index != -1)
                    {
                        Product pp = AllProducts.ElementAt(index);
                        item.ModelNumber = pp.ModelNumber;
                        item.SKU = pp.SKU;
                    }

                    // This check runs after the catalogue may have replaced ModelNumber, so the
                    // catalogue's model number decides.
                    if (SWProductsModel.Contains(item.ModelNumber))
                    {
                        item.IsModelNoDisplay = false;
                        item.IsSerialNoDisplay = false;
                    }

                    string productName = item.ProductName.Replace(" ", string.Empty);

                    item.IconName = iconName + productName;
                    item.ImageName = imageName + productName;

                    // Only the icon key is checked, and both keys fall back together when it is
                    // missing.
                    if (Application.Current.TryFindResource(item.IconName) == null)
                    {
                        item.IconName = "DefaultProductIcon";
                        item.ImageName = "DefaultProductImage";
                    }

                    // A DateTime whose Kind is Unspecified is treated as UTC by ToLocalTime, while
                    // one already marked Local is returned unchanged.
                    item.DateOfPurchase = item.DateOfPurchase.ToLocalTime();
                    item.WarrantyUntil = item.WarrantyUntil.ToLocalTime();
                }

                // The same list instance is shared with User.Instance, so the later sort in
                // GetProductList reorders it there too.
                User.Instance.ProductList = registeredProducts;
            }
        }//End of GetRegisteredProducts()

        /// <summary>
        /// Get Connected Products
        /// </summary>
        private void GetConnectedProducts()
        {
            // Clearing first keeps repeated UpdatePage calls from adding the same devices twice.
            if (connectedProducts.Count != 0)
            {
                connectedProducts.Clear();
            }

            DeviceManager devicesManager = DeviceManager.Instance;
            if (devicesManager.DiscoveredDevices != null && devicesManager.DiscoveredDevices.Count > 0)
            {
                foreach (Device d in devicesManager.DiscoveredDevices)
                {
                    Product product = new Product("", DateTime.MinValue, "", "", "");

                    // When DeviceName is not a key, FirstOrDefault yields a default pair whose
                    // Value is null, so the raw device name is used. When a value is found, the
                    // key exists, so the indexer below finds it.
                    if (ProductNameLogoMapping.ProductCodeFullNames.FirstOrDefault(x => x.Key == d.DeviceName).Value != null)
                    {
                        product.ProductName = ProductNameLogoMapping.ProductCodeFullNames[d.DeviceName];
                    }
                    else
                    {
                        product.ProductName = d.DeviceName;
                    }

                    bool isSupported = SWProductsName.Contains(d.DeviceName);

                    // This expects at least one endpoint whenever DeviceEndpoints is not null.
                    if (d.DeviceEndpoints != null && !isSupported)
                    {
                        product.ProductName = d.DeviceEndpoints[0].DeviceEndpointName;
                    }

                    // For example, "SBX360" gets model number "SBX360" and the name "Sound
                    // BlasterX 360", with model and serial fields hidden.
                    if (d.DeviceName == "SBX720" || d.DeviceName == "SBX360")
                    {
                        product.IsModelNoDisplay = false;
                        product.IsSerialNoDisplay = false;
                        product.ModelNumber = d.DeviceName;
                        product.ProductName = "Sound BlasterX " + d.DeviceName.Replace(SHORTBRANDNAME, string.Empty);
                    }
                    else
                    {
                        product.IsModelNoDisplay = true;
                        product.IsSerialNoDisplay = true;
                    }

                    // The name match is a case-insensitive substring test, so "Foo" matches a
                    // catalogue entry named "Big Foo Pro". The first such entry supplies both the
                    // model number and the final name.
                    int index = IsInAllProducts(product.ProductName, "");

                    if (index != -1)
                    {
                        Product pp = AllProducts.ElementAt(index);
                        product.ModelNumber = pp.ModelNumber;
                        product.ProductName = pp.ProductName;
                    }

                    // These checks come after the catalogue lookup so the fixed model numbers
                    // override it.
                    if(d.DeviceName=="Siege")
                    {
                        product.ModelNumber = siegeModelNo;
                    }

                    if (d.DeviceName == "Vanguard")
                    {
                        product.ModelNumber = vanguardModelNo;
                    }

                    string productName = product.ProductName.Replace(" ", string.Empty);

                    product.IconName = iconName + productName;
                    product.ImageName = imageName + productName;

                    if (Application.Current.TryFindResource(product.IconName) == null)
                    {
                        product.IconName = "DefaultProductIcon";
                        product.ImageName = "DefaultProductImage";
                    }

                    connectedProducts.Add(product);

                }//End of foreach
            }
        }//End of GetConnectedProducts()

        /// <summary>
        /// Get Product List
        /// </summary>
        private void GetProductList()
        {
            List<Product> productList = new List<Product>();
            // Both lists are created in the constructor and are only ever replaced by non-null
            // lists here, so the merge branch is the one taken.
            if (registeredProducts == null && connectedProducts != null)
            {
                connectedProducts.Sort((x, y) => string.Compare(x.ProductName, y.ProductName));
                productList = connectedProducts;
            }
            else if (registeredProducts != null && connectedProducts == null)
            {
                registeredProducts.Sort((x, y) => string.Compare(x.ProductName, y.ProductName));
                productList = registeredProducts;
            }
            else
            {
                //Sort registered list and connected list
                connectedProducts.Sort((x, y) => string.Compare(x.ProductName, y.ProductName));
                registeredProducts.Sort((x, y) => string.Compare(x.ProductName, y.ProductName));

                productList = new List<Product>(registeredProducts);
                // Registered products come first. A connected product is added only if no
                // registered product has exactly the same name, so a registered device is listed
                // once.
                productList.AddRange(connectedProducts.Where(p2 => registeredProducts.All(p1 => p1.ProductName != p2.ProductName)));
                // List.Sort is not stable, so products with equal DateRegistered values may not
                // keep the name order from the earlier sorts.
                productList.Sort((x, y) => DateTime.Compare(x.DateRegistered, y.DateRegistered));


            }

            // The setter raises no change notification, so the existing collection is refilled in
            // place and its change events update the bound page.
            products.Clear();
            foreach (Product p in productList)
            {
                products.Add(p);
            }

        }//End of GetProductList()

        /// <summary>
        /// Get All Products From Server
        /// </summary>
        private async Task GetAllProductsFromServer()
        {
            // Setting an empty list first means a failed server call leaves AllProducts empty
            // rather than holding a list from an earlier update.
            AllProducts = new List<Product>();

            AllProducts = await Product.GetProductFromMapping("");
        }

        /// <summary>
        /// Returns the index of the first catalogue entry that matches, or -1. A non-empty name
        /// takes priority over the ID, and when both are empty the result is -1.
        /// </summary>
        private int IsInAllProducts(string pName, string masterProductID)
        {
            if (AllProducts == null || AllProducts.Count == 0)
            {
                return -1;
            }

            if (!string.IsNullOrEmpty(pName))
            {
                foreach (Product pp in AllProducts)
                {
                    if (pp.ProductName.ToUpper().Contains(pName.ToUpper()))
                    {
                        return AllProducts.IndexOf(pp);
                    }
                }
                return -1;
            }
            else if (!string.IsNullOrEmpty(masterProductID))
            {
                foreach (Product pp in AllProducts)
                {
                    // The ID comparison is exact and case-sensitive, unlike the name match above.
                    if (pp.MasterProductID.Equals(masterProductID))
                    {
                        return AllProducts.IndexOf(pp);
                    }
                }
                return -1;
            }

            return -1;
        }

        #endregion

        #region Properties

        public ObservableCollection<Product> Products
        {
            get { return products; }

            set { products = value; }
        }

        /// <summary>
        /// Both commands set this from their parameter just before opening the dialog.
        /// </summary>
        public Product SelectedProduct
        {
            get { return selectedProduct; }

            set { selectedProduct = value; }
        }

        #endregion
    }//End of class ProductsPageViewModel
}//End of namespace Talrerio.SXFiConnect.ViewModels.Login
