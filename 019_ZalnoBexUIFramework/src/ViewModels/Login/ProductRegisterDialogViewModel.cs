/*
 * View model for a product registration dialog. It collects a serial number, a date of purchase, a
 * country and, when several candidate products are passed in, a product name. Register checks the
 * inputs and the network, then sends the chosen product to the cloud account. The outcome decides
 * which of three views is shown: the normal form, success or failure. Most setters only store the
 * value, so state changes that the view must see are announced with explicit RaisePropertyChanged
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

using Talrerio.Platform.Cloud;
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Cloud.Utils;
using System.Globalization;

namespace ZalnoBex.UI.Framework.ViewModels.Login
{
    using GalaSoft.MvvmLight.Command;
    public class ProductRegisterDialogViewModel : ViewModelBase
    {
        /// <summary>
        /// Set together through ChangeVisibility, so in this code exactly one of the three view
        /// flags is true at a time; the dialog starts on the normal form.
        /// </summary>
        private bool isNormalView = true;
        private bool isSuccessfulView;
        private bool isFailedView;
        protected bool isDisplayPNames;
        protected bool isInvSerialNoMsg;
        protected bool isEmptyDOPMsg;
        protected string selectedPName = "";
        private string selectedCountry;
        /// <summary>
        /// Starts as the generic failure text. Register swaps in the no-internet text or resets it
        /// to this text, depending on why an attempt failed.
        /// </summary>
        private string registrationFailMsg = Utils.Utility.GetLocalizedValue<string>("resSignUpFailMsg2");
        protected string invSerialNoMsg = "";
        protected string emptyDOPMsg = "";

        protected List<string> productNames = new List<string>();
        /// <summary>
        /// The constructor replaces this with a copy of the caller's list, so the sorting and
        /// removals in GetProductNames leave the caller's list alone. The IProduct objects
        /// themselves are shared, so fields Register writes into them reach the caller.
        /// </summary>
        protected List<IProduct> tempProducts = new List<IProduct>();
        protected IProduct registerProduct;
        /// <summary>
        /// Date edited in the dialog. It is written to registerProduct only after Register's checks
        /// pass; DateTime.MinValue means no date was chosen.
        /// </summary>
        protected DateTime tempDOP;

        private List<string> countries = new List<string>();
        /// <summary>
        /// Maximum serial length counted after spaces are removed.
        /// </summary>
        private const int serialNoLength = 18;

        /// <summary>
        /// Parallel to countries by index, which is how GetSelectedRegionInfo maps a chosen English
        /// name back to its RegionInfo.
        /// </summary>
        protected List<RegionInfo> RegionInfoList;

        public ProductRegisterDialogViewModel(IProduct product, List<IProduct> productList)
        {
            // Commands typed on Window expect the dialog window as their command parameter,
            // because they close it.
            OKCommand = new RelayCommand<Window>(p => OK(p));
            RegisterCommand = new RelayCommand(Register);
            InfoCommand = new RelayCommand(InfoOfDOP);
            ContinueCommand = new RelayCommand(Continue);
            RegisterSuccessfulCommand = new RelayCommand<Window>(p => RegisterSuccessful(p));

            CancelCommand = new RelayCommand<Window>(p => Cancel(p));
            // The copy must exist before Init, which reads tempProducts to decide whether to offer
            // a product-name picker.
            tempProducts = new List<IProduct>(productList);
            Init(product);
        }

        protected virtual void Init(IProduct product)
        {
            registerProduct = product;
            // A null ModelNumber is treated as a product not yet identified, so the date defaults
            // to today; otherwise the product's stored purchase date is shown.
            tempDOP = registerProduct.ModelNumber != null ? registerProduct.DateOfPurchase : DateTime.Today;
            ChangeVisibility(true, false, false);

            string modelNumber = registerProduct.ModelNumber ?? string.Empty;
            // The name picker is only offered with two or more candidates. It is shown when the
            // model is unknown or the product is not yet registered.
            if ((tempProducts != null) && (tempProducts.Count > 1))
            {
                isDisplayPNames = registerProduct.ModelNumber == null || !registerProduct.IsRegistered;
                GetProductNames();
                RaisePropertyChanged(() => IsDisplayPNames);
            }

            InitializeCountryList();
        }

        protected void InitializeCountryList()
        {
            RegionInfoList = Utils.Utility.GetRegionList();
            countries = new List<string>();
            foreach (RegionInfo element in RegionInfoList)
            {
                countries.Add(element.EnglishName);
            }

            // The default country is the region of the current culture. GetSelectedRegionInfo only
            // finds it if its English name also appears in countries.
            RegionInfo regioninfo = new RegionInfo(CultureInfo.CurrentCulture.Name);

            selectedCountry = regioninfo.EnglishName;
            RaisePropertyChanged(() => SelectedCountry); 
        }

        public RelayCommand<Window> OKCommand { get; set; }
        public RelayCommand RegisterCommand { get; set; }
        public RelayCommand InfoCommand { get; set; }
        public RelayCommand ContinueCommand { get; set; }
        public RelayCommand<Window> RegisterSuccessfulCommand { get; set; }
        public RelayCommand<Window> CancelCommand { get; set; }

        private void OK(object obj)
        {
            Window window = obj as Window;
            window.Close();
        }

        /// <summary>
        /// Validates, commits the date, checks connectivity, picks the target product, copies the
        /// edited fields into it and awaits registration. The view then switches to success or
        /// failure.
        /// </summary>
        private async void Register()
        {
            // The serial number is only checked when the serial field is shown.
            if (IsSerialNoDisplay)
            {
                CheckSerialNo();
            }

            if (tempDOP == DateTime.MinValue)
            {
                emptyDOPMsg = Utils.Utility.CustomMessage(
                               Utils.Utility.GetLocalizedValue<string>("resEmptySerialNo"),
                               Utils.Utility.GetLocalizedValue<string>("resProductTitleDOP"));
                RaisePropertyChanged(() => EmptyDOPMsg);
                isEmptyDOPMsg = true;
                RaisePropertyChanged(() => IsEmptyDOPMsg);
            }
            else
            {
                isEmptyDOPMsg = false;
                RaisePropertyChanged(() => IsEmptyDOPMsg);
            }


            // Both error messages are set before this early return, so the user sees every problem
            // at once. The short-circuit keeps IsSerialNoValid from running on a null or empty
            // serial.
            if (((IsSerialNoDisplay && (string.IsNullOrEmpty(registerProduct.SerialNumber) || !IsSerialNoValid())) || (tempDOP == DateTime.MinValue)))
            {
                return;
            }

            Mouse.OverrideCursor = Cursors.Wait;

            // Validation passed here, so both inline error messages are hidden.
            InitailErrorMsgVisibility();

            // Only now does the edited date reach the product; the earlier returns leave it
            // unchanged.
            registerProduct.DateOfPurchase = tempDOP;

            if (!NetWorkConnectivity.IsNetWorkConnected())
            {
                registrationFailMsg = Utils.Utility.GetLocalizedValue<string>("resInternetDisconnected");
                RaisePropertyChanged(() => RegistrationFailMsg);
                ChangeVisibility(false, false, true);
                Mouse.OverrideCursor = null;
                return;
            }

            // Target choice: a single candidate is used as is. With several, the first whose name
            // equals selectedPName is used; for example, with names "A" and "B" and "B" selected,
            // the "B" product is used. With no match, registerProduct itself is used.
            if ((tempProducts != null) && (tempProducts.Count > 0))
            {
                IProduct tempProduct = registerProduct;

                if (tempProducts.Count == 1)
                {
                    tempProduct = tempProducts[0];
                }
                else
                {
                    foreach (IProduct product in tempProducts)
                    {
                        if (product.ProductName == selectedPName)
                        {
                            tempProduct = product;
                            break;
                        }
                    }
                }

                // The target may be a different object from registerProduct, so the edited fields
                // and the selected country are copied onto it before sending.
                tempProduct.SerialNumber = registerProduct.SerialNumber;
                tempProduct.DateOfPurchase = registerProduct.DateOfPurchase;
                tempProduct.ProductCountry = GetSelectedRegionInfo();
                tempProduct.IsModelNoDisplay = registerProduct.IsModelNoDisplay;
                tempProduct.IsSerialNoDisplay = registerProduct.IsSerialNoDisplay;

                if (await TalrerioAccount.Instance.RegisterProduct(tempProduct))
                {
                    // The registered product is passed back through registerProduct.Set. The
                    // analytics value is 1 for success and 0 for failure.
                    registerProduct.Set(tempProduct);
                    ChangeVisibility(false, true, false);
                    GoogleAnalyticsTracker.Instance.SendEvent("User", "Register Products", registerProduct.ProductName, 1);
                }
                else
                {
                    registrationFailMsg = Utils.Utility.GetLocalizedValue<string>("resSignUpFailMsg2");
                    RaisePropertyChanged(() => RegistrationFailMsg);
                    ChangeVisibility(false, false, true);
                    GoogleAnalyticsTracker.Instance.SendEvent("User", "Register Products", registerProduct.ProductName, 0);
                }
            }
            else
            {
                registrationFailMsg = Utils.Utility.GetLocalizedValue<string>("resSignUpFailMsg2");
                RaisePropertyChanged(() => RegistrationFailMsg);
                ChangeVisibility(false, false, true);
                GoogleAnalyticsTracker.Instance.SendEvent("User", "Register Products", registerProduct.ProductName, 0);
            }

            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Relies on selectedCountry being one of Countries, since that index is used directly on
        /// RegionInfoList.
        /// </summary>
        protected RegionInfo GetSelectedRegionInfo()
        {
            int index = Countries.IndexOf(selectedCountry);

            return RegionInfoList[index];
        }

        /// <summary>
        /// DialogResult true tells the code that opened the dialog that registration succeeded.
        /// </summary>
        private void RegisterSuccessful(object obj)
        {
            Window window = obj as Window;
            window.DialogResult = true;
            window.Close();
        }

        private void InfoOfDOP()
        {
            Utils.Utility.ShowMessageBox(Utils.Utility.GetLocalizedValue<string>("resProductDOPInfo"));
        }

        /// <summary>
        /// Returns from the failure view to the form; the entered values are kept, so the user can
        /// retry.
        /// </summary>
        private void Continue()
        {
            ChangeVisibility(true, false, false);
        }

        protected void ChangeVisibility(bool bNormal, bool bSuccessful, bool bFailed)
        {
            isSuccessfulView = bSuccessful;
            RaisePropertyChanged(() => IsSuccessfulView);

            isNormalView = bNormal;
            RaisePropertyChanged(() => IsNormalView);

            isFailedView = bFailed;
            RaisePropertyChanged(() => IsFailedView);
        }

        /// <summary>
        /// Removes products that share a SKU, keeping the one with the longer name. For example,
        /// SKU "S1" named "Cam" and "Cam Pro" keeps "Cam Pro"; with equal lengths the later entry
        /// is dropped. It then collects the distinct names in sorted order. The trimmed
        /// tempProducts is what Register later searches by name.
        /// </summary>
        private void GetProductNames()
        {
            tempProducts.Sort((x, y) => string.Compare(x.SKU, y.SKU));

            int index = 0;
            // After a removal the index stays put, so three or more equal SKUs in a row are
            // reduced to one.
            while (index < tempProducts.Count - 1)
            {
                if (tempProducts[index].SKU == tempProducts[index + 1].SKU)
                {
                    int removeIndex = tempProducts[index].ProductName.Length < tempProducts[index + 1].ProductName.Length ? index : index + 1;
                    tempProducts.RemoveAt(removeIndex);
                }
                else
                {
                    index++;
                }
            }

            tempProducts.Sort((x, y) => string.Compare(x.ProductName, y.ProductName));

            List<IProduct> distinctProducts = tempProducts.GroupBy(x => x.ProductName)
                                                          .Select(y => y.FirstOrDefault())
                                                          .ToList();
            foreach (IProduct product in distinctProducts)
            {
                productNames.Add(product.ProductName);
            }

            productNames.Sort();
        }

        public string ModelNo
        {
            get { return registerProduct.ModelNumber; }
            set { registerProduct.ModelNumber = value; }
        }

        public string ProductName
        {
            get { return registerProduct.ProductName; }
            set { registerProduct.ProductName = value; }
        }

        /// <summary>
        /// Unlike DateofPurchase, this writes straight into the product, so a typed serial stays on
        /// it even after Cancel.
        /// </summary>
        public string SerialNo
        {
            get { return registerProduct.SerialNumber; }
            set { registerProduct.SerialNumber = value; }
        }

        /// <summary>
        /// Bound to tempDOP rather than the product, so a cancelled dialog leaves the product's
        /// date unchanged.
        /// </summary>
        public DateTime DateofPurchase 
        {
            get { return tempDOP; }
            set { tempDOP = value; }
        }

        public bool IsRegistered
        {
            get { return registerProduct.IsRegistered; }
        }

        public bool IsModelNoDisplay
        {
            get { return registerProduct.IsModelNoDisplay; }
        }

        public bool IsSerialNoDisplay
        {
            get { return registerProduct.IsSerialNoDisplay; }
        }

        /// <summary>
        /// A registered product gets the product-info title; an unregistered one gets the
        /// registration title.
        /// </summary>
        public string DialogTitle
        {
            get
            {
                if (registerProduct.IsRegistered)
                {
                    return Utils.Utility.GetLocalizedValue<string>("resProductInfoDialogTitle");
                }
                else
                {
                    return Utils.Utility.GetLocalizedValue<string>("resProductDialogTitle");
                }
            }
        }

        public bool IsSuccessfulView
        {
            get { return isSuccessfulView; }
            set { isSuccessfulView = value; }
        }

        public bool IsFailedView
        {
            get { return isFailedView; }
            set { isFailedView = value; }
        }

        public bool IsNormalView
        {
            get { return isNormalView; }
            set { isNormalView = value; }
        }

        public string ImageName
        {
            get { return registerProduct.ImageName; }
        }

        public bool IsDisplayPNames
        {
            get { return isDisplayPNames; }
            set { isDisplayPNames = value; }
        }

        public List<string> ProductNames
        {
            get { return productNames; }
        }
        
        /// <summary>
        /// Virtual so derived dialogs can react to the choice. Here it only stores the name that
        /// Register matches against ProductName.
        /// </summary>
        public virtual string SelectedPName
        {
            get { return selectedPName; }
            set
            {
                selectedPName = value;
            }
        }

        public string RegistrationFailMsg
        {
            get { return registrationFailMsg; }
            set { registrationFailMsg = value; }
        }

        public string InvSerialNoMsg
        {
            get { return invSerialNoMsg; }
            set { invSerialNoMsg = value; }
        }
        public bool IsInvSerialNoMsg
        {
            get { return isInvSerialNoMsg; }
            set { isInvSerialNoMsg = value; }
        }

        public string EmptyDOPMsg
        {
            get { return emptyDOPMsg; }
            set { emptyDOPMsg = value; }
        }

        public bool IsEmptyDOPMsg
        {
            get { return isEmptyDOPMsg; }
            set { isEmptyDOPMsg = value; }
        }

        public List<string> Countries
        {
            get { return countries; }
        }

        public string SelectedCountry
        {
            get 
            { 
                return selectedCountry; 
            }
            
            set
            {
                if(value != selectedCountry)
                {
                    selectedCountry = value;
                }
            }
        }

        /// <summary>
        /// The length limit is checked on the serial with spaces removed; for example, "AB 12"
        /// counts as 4 characters. The full check then gets the original string, spaces included.
        /// Callers must ensure SerialNumber is not null, which both call sites do.
        /// </summary>
        protected bool IsSerialNoValid()
        {
            string tmpSerialNoStr = registerProduct.SerialNumber.Replace(" ", "");

            if (tmpSerialNoStr.Length > serialNoLength)
            {
                return false;
            }
            return SerialNumberValidity.IsSerialNoValid(registerProduct.SerialNumber);
        }

        /// <summary>
        /// Called once Register's checks pass, so stale error messages are cleared before the
        /// attempt.
        /// </summary>
        protected void InitailErrorMsgVisibility()
        {
            isInvSerialNoMsg = false;
            RaisePropertyChanged(() => IsInvSerialNoMsg);

            isEmptyDOPMsg = false;
            RaisePropertyChanged(() => IsEmptyDOPMsg);
        }

        /// <summary>
        /// Sends a cancel analytics event and closes with DialogResult false. The date is not
        /// committed, but serial and other fields bound straight to the product keep any edits.
        /// </summary>
        protected virtual void Cancel(object obj)
        {
            GoogleAnalyticsTracker.Instance.SendEvent("User", "Register Products Cancel", registerProduct.ProductName, 1);
            Window window = obj as Window;
            window.DialogResult = false;
            window.Close();
        }

        /// <summary>
        /// Shows one of two messages for an empty or an invalid serial, or hides the message. The
        /// text is set and announced before the flag, so the message is filled in by the time it
        /// becomes visible.
        /// </summary>
        protected virtual void CheckSerialNo()
        {
            if (string.IsNullOrEmpty(registerProduct.SerialNumber))
            {
                invSerialNoMsg = Utils.Utility.CustomMessage(
                                Utils.Utility.GetLocalizedValue<string>("resEmptySerialNo"),
                                Utils.Utility.GetLocalizedValue<string>("resSerialNo"));
                RaisePropertyChanged(() => InvSerialNoMsg);
                isInvSerialNoMsg = true;
                RaisePropertyChanged(() => IsInvSerialNoMsg);
            }
            else if (!IsSerialNoValid())
            {
                invSerialNoMsg = Utils.Utility.CustomMessage(
                                Utils.Utility.GetLocalizedValue<string>("resInvalidSerialNo"),
                                Utils.Utility.GetLocalizedValue<string>("resSerialNo"));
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
    }
}
