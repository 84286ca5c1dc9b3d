/*
 * Drives the products page: it loads the full catalogue and the user's registered and connected
 * products, keeps a selected product, and opens a modal registration dialog either for the
 * selected product or for a blank new one. A successful dialog updates the shared products list,
 * the selection and the image name, then raises change notifications for the bindings. A Fail
 * result reopens the same dialog, so a user stays in the flow until success or another outcome.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;
using ZalnoBex.UI.Framework.ViewModels.Login;
using System.Windows;
using ZalnoBex.UI.Framework.Views.Login;
using Talrerio.Platform.Cloud;
using Talrerio.Platform.Cloud.Utils;
using ZalnoBex.UI.Framework.Utils;
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Devices.Features;
using System.Windows.Controls;

namespace ZalnoBex.UI.Framework.CMDViewModels.Login
{
    public class BaseProductsPageViewModel : ProductsPageViewModel
    {
        public RelayCommand RegisterCommand { get; set; }

        public RelayCommand RegisterNewDeviceCommand { get; set; }

        public BaseProductsPageViewModel(Talrerio.Platform.Devices.Models.Device device) : base(device)
        {
            RegisterCommand = new RelayCommand(Register);
            RegisterNewDeviceCommand = new RelayCommand(RegisterNewDevice);
        }

        /// <summary>
        /// Lists are fetched only when empty, so a populated Products list survives repeated calls.
        /// GetProductList runs only after both the registered and the connected fetches have
        /// finished.
        /// </summary>
        public override async void UpdatePage()
        {
            // refreh all products list
            if (AllProducts == null || AllProducts.Count == 0)
            {
                await GetAllProductsFromServer();
            }

            if (Products == null || Products.Count == 0)
            {
                await GetRegisteredProducts();
                await GetConnectedProducts();

                GetProductList();
                RaisePropertyChanged(() => Products);
            }

            // Selection is reset to the first product on every call, even when the list was not
            // reloaded.
            if (Products != null && Products.Count > 0)
            {
                selectedProduct = Products[0];
                RaisePropertyChanged(() => SelectedProduct);
            }

            // IsProductListEmpty is computed, so it has to be raised by hand once Products may
            // have changed.
            RaisePropertyChanged(() => IsProductListEmpty);
        }

        public bool IsProductListEmpty
        {
            get { return (Products == null || Products.Count == 0) ? true : false; }
        }

        private void Register()
        {
            ProductRegisterDialog dlg = new ProductRegisterDialog(selectedProduct)
            {
                DataContext = new BaseProductRegisterDialogViewModel(selectedProduct, AllProducts),
                Owner = System.Windows.Application.Current.MainWindow,
            };
            bool? ret = dlg.ShowDialog();

            if (ret.HasValue && (dlg.ProductRegistrationState == ProductRegistrationResult.Success))
            {
                // Remove and Insert at the saved index leave the order unchanged; tempProduct
                // keeps the reference so selectedProduct points at the same item again after the
                // round trip.
                IProduct tempProduct = selectedProduct;
                int i = products.IndexOf(selectedProduct);
                products.Remove(selectedProduct);
                selectedProduct = tempProduct;
                products.Insert(i, selectedProduct);
                string path = GetFilePath(selectedProduct.ProductID);
                // An empty path from GetFilePath keeps the existing ImageName.
                selectedProduct.ImageName = string.IsNullOrEmpty(path) == true ? selectedProduct.ImageName : path;
                RaisePropertyChanged(() => Products); //Raising binding notify
                RaisePropertyChanged(() => SelectedProduct);
            }
            else if (ret.HasValue && (dlg.ProductRegistrationState == ProductRegistrationResult.Fail))
            {
                // Fail reopens the dialog by recursion; a closed dialog with any other state ends
                // the flow with no changes.
                Register();
            }
        }

        IProduct newProduct = new Product();
        /// <summary>
        /// A fresh Product with the serial number field shown is built on each call, so an
        /// abandoned attempt leaves nothing behind in the next one.
        /// </summary>
        private void RegisterNewDevice()
        {
            newProduct = new Product();
            newProduct.IsSerialNoDisplay = true;
            ProductRegisterDialog dlg = new ProductRegisterDialog(newProduct)
            {
                DataContext = new BaseProductRegisterDialogViewModel(newProduct, AllProducts),
                Owner = System.Windows.Application.Current.MainWindow,
            };
            bool? ret = dlg.ShowDialog();

            if (ret.HasValue && (dlg.ProductRegistrationState == ProductRegistrationResult.Success))
            {
                // A product without a ModelNumber is not added, even after a successful dialog.
                if (newProduct.ModelNumber != null)
                {
                    registeredProducts.Add(newProduct);
                    // GetProductList runs after the Add so the new product appears in Products
                    // before it is selected.
                    GetProductList();
                    selectedProduct = newProduct;
                    string path = GetFilePath(selectedProduct.ProductID);
                    selectedProduct.ImageName = string.IsNullOrEmpty(path) == true ? selectedProduct.ImageName : path;
                    RaisePropertyChanged(() => Products); //Raising binding notify
                    RaisePropertyChanged(() => SelectedProduct);
                }
            }
            else if (ret.HasValue && (dlg.ProductRegistrationState == ProductRegistrationResult.Fail))
            {
                RegisterNewDevice();
            }
        }
    }
}
