/*
 * Reuses the AE9 view model for a device, changing only the product name it sets and forcing the
 * SBX title flag to true.
 */
using Talrerio.Platform.Devices.Models;

using ZalnoBex.UI.Framework;

using System.Windows;
using Talrerio.SBConnect2.AE9.ViewModels;
using Talrerio.SBConnect2.AE9;
using Newtonsoft.Json;

namespace Talrerio.SBConnect2.AE5Plus.ViewModels
{
    public class AE5PlusViewModel : AE9ViewModel
    {
        /// <summary>
        /// Returns true for every device, whatever the base class would return.
        /// </summary>
        public override bool IsSBXTitleShow
        {
            get
            {
                return true;
            }
        }

        public AE5PlusViewModel(Device device) : base(device)
        {
            // Runs after the base constructor, so it replaces any product name the base assigned.
            ProductName = "AE-5 Plus";
        }
    }
}
