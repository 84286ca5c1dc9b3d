/*
 * Drives a product registration dialog. On init it fills the selectable product names and the
 * country list; the register command then checks the chosen name, the serial number and the
 * purchase date, sends the product to the cloud account and closes the dialog as Success or Fail.
 * Products with no model number are first filled from the candidate in tempProducts whose name
 * matches the selection. Before the cloud call, the candidate picked by selected name (or the only
 * one) receives the entered serial, date and country. Failed checks leave the dialog open with
 * message flags raised, while lost network, a failed call or an empty candidate list close it with
 * a message box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Cloud;
using Talrerio.Platform.Cloud.Utils;
using ZalnoBex.UI.Framework.Views.Login;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels.Login;
using GalaSoft.MvvmLight.Command;
using log4net;
using System.Windows;
using System.Windows.Input;

namespace ZalnoBex.UI.Framework.CMDViewModels.Login
{
    public class BaseProductRegisterDialogViewModel : ProductRegisterDialogViewModel
    {
        #region Members

        /// <summary>
        /// Names checked by the SelectedPName setter, and only for products whose ModelNumber is
        /// null.
        /// </summary>
        private readonly List<string> SoftwareProducts = new List<string>() { 
            "Sound BlasterX 720",
            "Sound BlasterX 360",
            "Sound Blaster Cinema 5"
        };

        private string emptyCountryMsg;
        private bool isEmptyCountry;
        public RelayCommand<object> RegisterCommand { get; private set; }
        #endregion

        #region Constructor

        public BaseProductRegisterDialogViewModel(IProduct product, List<IProduct> productList) : base(product, productList)
        {
            // The command parameter is passed through unchanged; Register casts it to the dialog
            // it closes.
            RegisterCommand = new RelayCommand<object>((p) => { Register(p); });
        }

        #endregion Constructor

        #region Interfaces

        #endregion Interfaces

        #region Private Methods
        /// <summary>
        /// registerProduct must be set before GetProductNames runs, because that method reads its
        /// ProductName and ModelNumber.
        /// </summary>
        protected override void Init(IProduct product)
        {
            registerProduct = product;
            // A product with no ModelNumber starts with today's date, e.g. the date the dialog
            // opens; otherwise its stored purchase date is shown.
            tempDOP = registerProduct.ModelNumber == null ? DateTime.Today : registerProduct.DateOfPurchase;

            ChangeVisibility(true, false, false);
            GetProductNames();
            InitializeCountryList();
        }


        /// <summary>
        /// Validation runs before any cloud call, and the dialog stays open when it fails. Only the
        /// network check and the account call decide between the Success and Fail states.
        /// </summary>
        private async void Register(object obj)
        {
            var dialog = obj as ProductRegisterDialog;
            // Preset to Cancel so that every early return below leaves the dialog reporting
            // Cancel.
            dialog.ProductRegistrationState = ProductRegistrationResult.Cancel;
            if (string.IsNullOrEmpty(selectedPName))
            {
                return;
            }

            // A product without a model number takes its details from the candidate named by the
            // selection, and the entered serial is copied onto that candidate. With no matching
            // candidate, registration stops silently.
            if (registerProduct.ModelNumber == null)
            {
                var tempProduct = tempProducts.FirstOrDefault(p => p.ProductName.Equals(selectedPName));
                if (tempProduct == null)
                {
                    return;
                }
                tempProduct.SerialNumber = SerialNo;
                tempProduct.IsSerialNoDisplay = IsSerialNoDisplay;
                tempProduct.IsModelNoDisplay = IsSerialNoDisplay;
                registerProduct.Set(tempProduct);
            }

            // The serial is checked only while its field is shown. CheckSerialNo only raises or
            // clears the message flags; it does not stop the flow.
            if (IsSerialNoDisplay)
            {
                CheckSerialNo();
            }

            // DateTime.MinValue stands for a cleared date, so the empty-date message is raised.
            if (tempDOP == DateTime.MinValue)
            {
                emptyDOPMsg = Utility.GetLocalizedValue<string>("resEmptyPdtDOP");
                RaisePropertyChanged(() => EmptyDOPMsg);
                isEmptyDOPMsg = true;
                RaisePropertyChanged(() => IsEmptyDOPMsg);
            }
            else
            {
                isEmptyDOPMsg = false;
                RaisePropertyChanged(() => IsEmptyDOPMsg);
            }

            // The serial and date messages are set before this combined test, so both can show at
            // once before returning.
            if ((IsSerialNoDisplay && (string.IsNullOrEmpty(registerProduct.SerialNumber) || !IsSerialNoValid())) || tempDOP == DateTime.MinValue)
            {
                return;
            }

            // Every closing path below resets the cursor to null before closing the dialog.
            Mouse.OverrideCursor = Cursors.Wait;
            InitailErrorMsgVisibility();

            registerProduct.DateOfPurchase = tempDOP;

            if (!NetWorkConnectivity.IsNetWorkConnected())
            {
                Mouse.OverrideCursor = null;
                dialog.ProductRegistrationState = ProductRegistrationResult.Fail;
                dialog.Close();
                Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resInternetDisconnected"), null, MessageBoxButton.OK);
                return;
            }

            if (tempProducts != null && tempProducts.Count > 0)
            {
                IProduct tempProduct = registerProduct;

                // A single candidate is used whatever its name. With several, the first one
                // matching selectedPName wins, and with no match tempProduct stays registerProduct
                // itself.
                if (tempProducts.Count == 1)
                {
                    tempProduct = tempProducts[0];
                }
                else
                {
                    foreach (var temp in tempProducts)
                    {
                        if (temp.ProductName == selectedPName)
                        {
                            tempProduct = temp;
                            break;
                        }
                    }
                }
                tempProduct.SerialNumber = registerProduct.SerialNumber;
                tempProduct.DateOfPurchase = registerProduct.DateOfPurchase;
                tempProduct.ProductCountry = GetSelectedRegionInfo();
                tempProduct.IsModelNoDisplay = registerProduct.IsModelNoDisplay;
                tempProduct.IsSerialNoDisplay = registerProduct.IsSerialNoDisplay;

                // On success the candidate's values are copied back into registerProduct through
                // Set, and the analytics value is 1. On failure the value is 0 and a message box
                // is shown.
                bool ret = await TalrerioAccount.Instance.RegisterProduct(tempProduct);
                if (ret)
                {
                    registerProduct.Set(tempProduct);

                    Mouse.OverrideCursor = null;
                    dialog.ProductRegistrationState = ProductRegistrationResult.Success;
                    dialog.Close();

                    GoogleAnalyticsTracker.Instance.SendEvent("User", "Register Products", registerProduct.ProductName, 1);
                }
                else
                {
                    Mouse.OverrideCursor = null;
                    dialog.ProductRegistrationState = ProductRegistrationResult.Fail;
                    dialog.Close();
                    Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resSignUpFailMsg2"), null, MessageBoxButton.OK);
                    GoogleAnalyticsTracker.Instance.SendEvent("User", "Register Products", registerProduct.ProductName, 0);
                }
            }
            else
            {
                Mouse.OverrideCursor = null;
                dialog.ProductRegistrationState = ProductRegistrationResult.Fail;
                dialog.Close();
                Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resSignUpFailMsg2"), null, MessageBoxButton.OK);
                GoogleAnalyticsTracker.Instance.SendEvent("User", "Register Products", registerProduct.ProductName, 0);
            }
        }

        private void CheckCountry()
        {
            isEmptyCountry = string.IsNullOrEmpty(SelectedCountry) ? true : false;
            RaisePropertyChanged(() => IsEmptyCountry);
            if (isEmptyCountry)
            {
                emptyCountryMsg = Utility.GetLocalizedValue<string>("resEmptyUserCountry");
                RaisePropertyChanged(() => EmptyCountryMsg);
            }
            else
            {
                emptyCountryMsg = "";
                RaisePropertyChanged(() => EmptyCountryMsg);
            }
        }
        protected override void Cancel(object obj)
        {
            GoogleAnalyticsTracker.Instance.SendEvent("User", "Register Products Cancel", registerProduct.ProductName, 1);
            var dialog = obj as ProductRegisterDialog;
            dialog.ProductRegistrationState = ProductRegistrationResult.Cancel;
            dialog.Close();
        }

        /// <summary>
        /// The invalid-serial message shows when the serial is empty or IsSerialNoValid returns
        /// false, and is hidden otherwise.
        /// </summary>
        protected override void CheckSerialNo()
        {
            if (string.IsNullOrEmpty(registerProduct.SerialNumber) || !IsSerialNoValid())
            {
                invSerialNoMsg = Utility.GetLocalizedValue<string>("resInvPdtSerialNo");
                RaisePropertyChanged(() => InvSerialNoMsg);
                isInvSerialNoMsg = true;
                RaisePropertyChanged(() => IsInvSerialNoMsg);
            }
            else
            {
                isInvSerialNoMsg = false;
                RaisePropertyChanged(() => IsInvSerialNoMsg);
            }
        }


        /// <summary>
        /// Fills productNames from two sources. Names come first from the constant mapping keyed by
        /// the device's product name, and from the candidate list only when the mapping gave none.
        /// </summary>
        private void GetProductNames()
        {
            // With more than one mapped name the name picker is shown; with exactly one, it is
            // preselected and the picker stays hidden.
            if (registerProduct != null && registerProduct.ProductName != null && Constants.SBCDDeviceNameToServerProductName.ContainsKey(registerProduct.ProductName))
            {
                List<string> temps = Constants.SBCDDeviceNameToServerProductName[registerProduct.ProductName];
                foreach (string temp in temps)
                {
                    productNames.Add(temp);
                }
                if (productNames.Count > 1)
                {
                    isDisplayPNames = true;
                    RaisePropertyChanged(() => IsDisplayPNames);
                }
                else if (productNames.Count == 1)
                {
                    selectedPName = productNames[0];
                }
            }

            string SKU = registerProduct.ModelNumber ?? string.Empty;

            if (tempProducts != null && tempProducts.Count > 1)
            {
                // Sorting by SKU makes duplicates adjacent. For each pair with equal SKUs the
                // entry with the shorter ProductName is removed, and on a tie the second one goes.
                // Example: [A:"X", A:"XYZ", B] loses "X"; i is not advanced after a removal, so
                // runs of three or more collapse to one.
                tempProducts.Sort((x, y) => string.Compare(x.SKU, y.SKU));
                for (int i = 0; i < tempProducts.Count - 1;)
                {
                    if (tempProducts[i].SKU == tempProducts[i + 1].SKU)
                    {
                        int index = tempProducts[i].ProductName.Length < tempProducts[i + 1].ProductName.Length ? i : i + 1;
                        tempProducts.RemoveAt(index);
                    }
                    else
                    {
                        ++i;
                    }
                }
                tempProducts.Sort((x, y) => string.Compare(x.ProductName, y.ProductName));
                if (productNames.Count == 0)
                {
                    // GroupBy keeps one candidate per name, so repeated names appear once in the
                    // picker.
                    List<IProduct> result = tempProducts.GroupBy(x => x.ProductName).Select(y => y.FirstOrDefault()).ToList();
                    foreach (var temp in result)
                    {
                        productNames.Add(temp.ProductName);
                    }

                    productNames.Sort();
                    RaisePropertyChanged(() => ProductNames);

                    isDisplayPNames = true;
                    RaisePropertyChanged(() => IsDisplayPNames);
                }
            }
        }
        #endregion Private Methods

        #region Public Methods

        public string EmptyCountryMsg
        {
            get
            {
                return emptyCountryMsg;
            }
            set
            {
                emptyCountryMsg = value;
            }
        }
        public bool IsEmptyCountry
        {
            get
            {
                return isEmptyCountry;
            }
            set
            {
                if (isEmptyCountry != value)
                {
                    isEmptyCountry = value;
                    RaisePropertyChanged(() => IsEmptyCountry);
                }
            }
        }

        /// <summary>
        /// Read anew on each get, so the bound moves with the clock.
        /// </summary>
        public DateTime MaxDate
        {
            get { return DateTime.Now; }
        }

        /// <summary>
        /// The setter stores the value without raising a change notification for SelectedPName
        /// itself.
        /// </summary>
        public override string SelectedPName
        {
            get
            {
                return selectedPName;
            }
            set
            {
                selectedPName = value;

                // Special case for non-SwassDeviceAgent products
                // We cannot set product serial number for these products so we should hide it.
                if (registerProduct.ModelNumber == null && SoftwareProducts.Contains(selectedPName))
                {
                    registerProduct.IsSerialNoDisplay = false;
                    RaisePropertyChanged(() => IsSerialNoDisplay);
                }
            }
        }

        #endregion Public Methods
    }
}
