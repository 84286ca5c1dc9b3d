/*
 * Adapts the AE9 device view model to one product: it wraps the same device, sets its own product
 * name and always reports the title flag as shown.
 */
namespace Talrerio.SBConnect2.AE5.ViewModels
{
    using log4net;
    using System.Reflection;
    using System.Windows;
    using ZalnoBex.UI.Framework.ViewModels;
    using Talrerio.SBConnect2.AE9.ViewModels;
    using Talrerio.Platform.Devices.Models;

    public class AE5ViewModel : AE9ViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        //! [AE-5]
        public override bool IsSBXTitleShow
        {
            get
            {
                // Constant, independent of the device or any other state.
                return true;
            }
        }
        //! [AE-5]

        public AE5ViewModel(Device device) : base(device)
        {
            // Runs after the base constructor, so this name replaces any the base set.
            ProductName = "AE-5";
        }
    }
}
