/*
 * Base page view model that keeps the HID control and parent view model and builds its content
 * through the overridable CreatePage. The base versions of CreatePage and the page-list ReloadPage
 * and UnloadPage overloads do nothing.
 */
using System.Linq.Expressions;
using System.Windows.Controls;
using System.Windows;
using ZalnoBex.SBConV1;
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.HIDMgr;
using GalaSoft.MvvmLight;

namespace ZalnoBex.SBConV1.ViewModels
{
    public class SBConV1ProductPageViewModel : ContentControlProductPageViewModel
    {
        public HIDControl hidCtrl;
        public SBConV1ViewModel parentViewModel;

        public SBConV1ProductPageViewModel(Device device, HIDControl AhidCtrl, SBConV1ViewModel AParentViewModel)
            : base(device)
        {
            hidCtrl = AhidCtrl;
            parentViewModel = AParentViewModel;
            // The references are assigned before this call because a derived CreatePage runs here,
            // before the derived constructor body.
            CreatePage(0);
        }

        /// <summary>
        /// Builds the content for the given sub-page; the constructor calls it with 0.
        /// </summary>
        public virtual void CreatePage(uint dwSubPageID)
        {
        }

        /// <summary>
        /// Content is cleared before the rebuild, which creates the given sub-page.
        /// </summary>
        public virtual void ReloadPage(uint dwSubPageID)
        {
            if (this.Content != null) this.Content = null;
            CreatePage(dwSubPageID);
        }

        public virtual void ReloadPage(FEATURE_PAGE_LIST pageID) { }
        public virtual void UnloadPage(FEATURE_PAGE_LIST pageID) { }
    }
}
