/*
 * Adapts the AE9 device view model by always showing the SBX title and fixing the product name.
 */
using System;

using Talrerio.SBConnect2.AE9.ViewModels;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.SBConnect2.ZSE.ViewModels
{
    public class ZSEViewModel : AE9ViewModel
    {
        public override Boolean IsSBXTitleShow { get { return true; } }

        public ZSEViewModel(Device device)
            : base(device)
        {
            // Runs after the base constructor, so this overrides any product name the base set.
            this.ProductName = "Z SE";
        }
    }
}
