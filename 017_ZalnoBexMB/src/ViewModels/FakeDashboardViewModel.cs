/*
 * Product page view model for a device; it adds no behaviour and only passes the device to
 * ProductPageViewModel.
 */
using ZalnoBex.UI.Framework;
using ZalnoBex.UI.Framework.ViewModels;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Talrerio.Platform.Devices.Models;

namespace ZalnoBex.MB.ViewModels
{
    public class FakeDashboardViewModel : ProductPageViewModel
    {
        public FakeDashboardViewModel(Device device) : base(device)
        {

        }
    }
}
