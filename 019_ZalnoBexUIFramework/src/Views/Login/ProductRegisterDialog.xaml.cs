using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Talrerio.Platform.Cloud;
using ZalnoBex.UI.Framework.CMDViewModels.Login;
using ZalnoBex.UI.Framework.ViewModels.Login;

namespace ZalnoBex.UI.Framework.Views.Login
{
    /// <summary>
    /// Interaction logic for ProductRegisterDialog.xaml
    /// </summary>
    public partial class ProductRegisterDialog : Window
    {
        /// <summary>
        /// How the registration ended; the dialog's view model sets it before closing.
        /// </summary>
        public ProductRegistrationResult ProductRegistrationState { get; set; } = ProductRegistrationResult.Cancel;

        /// <summary>
        /// The caller sets DataContext itself.
        /// </summary>
        public ProductRegisterDialog(IProduct product)
        {
            InitializeComponent();
        }

        public ProductRegisterDialog(IProduct product, List<IProduct> productList)
        {
            InitializeComponent();

            // Receives both the single product and the whole list; assigned after
            // InitializeComponent, so bindings refresh once it is set.
            DataContext = new ProductRegisterDialogViewModel(product, productList);
        }
        private void gridTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragWindow(sender, e);
        }


        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
