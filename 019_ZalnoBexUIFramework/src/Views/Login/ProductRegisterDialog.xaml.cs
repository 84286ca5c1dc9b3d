using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Talrerio.Platform.Cloud;
using ZalnoBex.UI.Framework.Services;
using ZalnoBex.UI.Framework.ViewModels.Login;

namespace ZalnoBex.UI.Framework.Views.Login
{
    /// <summary>
    /// Interaction logic for ProductRegisterDialog.xaml
    /// </summary>
    public partial class ProductRegisterDialog : Window
    {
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
