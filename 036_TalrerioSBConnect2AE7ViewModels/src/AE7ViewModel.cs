/*
 * Adapts the inherited view model to one device model: the title flag is always true and the
 * product name is set when constructed.
 */
using Talrerio.Platform.Devices.Models;

using Talrerio.SBConnect2.AE9.ViewModels;
using System.Windows;

namespace Talrerio.SBConnect2.AE7.ViewModels
{
    public class AE7ViewModel : AE9ViewModel
    {
        public override bool IsSBXTitleShow
        {
            get
            {
                return true;
            }
        }

        public AE7ViewModel(Device device) : base(device)
        {
            // Runs after the base constructor, so it replaces any name the base set.
            ProductName = "AE-7";
        }
    }
}
