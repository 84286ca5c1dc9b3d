using System.Windows;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.PrivateProtocols;
using Talrerio.SBConnect2.AE9.ViewModels;
using ZalnoBex.UI.Framework.Extensions.EventArgs;
using ZalnoBex.UI.Framework.Extensions.Models;
using ZalnoBex.UI.Framework.UIDevices.Commands;
using ZalnoBex.UI.Framework.UIDevices.Models;
using ZalnoBex.UI.Framework.Windows.ViewModels;


namespace Talrerio.SBConnect2.Z.ViewModels
{
    /// <summary>
    /// Presents the Z device by reusing all AE9 settings logic; only the title header and product
    /// name differ.
    /// </summary>
    public class ZViewModel : AE9ViewModel
    {
        /// <summary>
        /// Always true, so the branded title header shows for this device regardless of base logic.
        /// </summary>
        public override bool IsSBXTitleShow
        {
            get
            {
                return true;
            }
        }

        public ZViewModel(Device device)
            : base(device)
        {
            // Set after the base constructor, so this value replaces whatever name the AE9 setup
            // assigned.
            ProductName = "Z";
        }
    }
}
