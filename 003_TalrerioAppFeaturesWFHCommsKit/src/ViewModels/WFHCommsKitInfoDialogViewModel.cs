/*
 * Dialog view model that passes a fixed XAML resource path to its base and exposes a string list
 * for callers to fill.
 */
namespace Talrerio.App.Features.WFHCommsKit.ViewModels
{
    using System.Collections.Generic;
    using Talrerio.App.UI.Framework.Dialogs;

    public class WFHCommsKitInfoDialogViewModel : DialogViewModel
    {
        /// <summary>
        /// Starts as null because nothing here initializes it.
        /// </summary>
        public List<string> SubFeatureIds { get; set; }

        public WFHCommsKitInfoDialogViewModel() : base("/Talrerio.App.Features.WFHCommsKit;component/Views/WFHCommsKitInfoResources.xaml")
        {
        }
    }
}
