/*
 * Product registration dialog view model that passes the product and product list straight to the
 * framework base and adds nothing.
 */
using ZalnoBex.UI.Framework.CMDViewModels.Login;
using Talrerio.Platform.Cloud;
using System.Collections.Generic;

namespace Talrerio.SBConnect2.AE9.ViewModels.Login
{
    public class ProductRegisterDialogViewModel : BaseProductRegisterDialogViewModel
    {
        public ProductRegisterDialogViewModel(IProduct product, List<IProduct> productList)
            : base(product, productList)
        {
        }
    }
}
