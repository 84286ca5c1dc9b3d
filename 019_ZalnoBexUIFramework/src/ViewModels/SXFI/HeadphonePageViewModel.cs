using Talrerio.Platform.Devices.Models;

namespace ZalnoBex.UI.Framework.ViewModels.SXFI
{
    /// <summary>
    /// Headphone page shown inside the Super X-Fi page of a product.
    /// </summary>
    public class HeadphonePageViewModel : ProductPageViewModel
    {
        public HeadphonePageViewModel(Device device) : base(device)
        {
        }
    }
}
