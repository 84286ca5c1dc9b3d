/*
 * Page view model for the device list; it passes the device to ProductPageViewModel and adds
 * nothing else.
 */
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.ViewModels;
using log4net;
using System.Windows;

namespace Talrerio.SBConnect2.SBX2Offline.ViewModels
{
    public class MyDevicesPageViewModel : ProductPageViewModel
    {

        public MyDevicesPageViewModel(Device device) : base (device)
        {
        }

    }
}
