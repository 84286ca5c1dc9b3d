/*
 * Hosts the settings page of an SBConV1 device as a CommonTabPage opened on the Settings group at
 * sub-tab index 1. The feature page list is kept in fpl so that a UI language change can rebuild
 * the page with the same arguments and select the same tab again.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.HIDMgr;
using ZalnoBex.UI.Framework.ViewModels;
using System.Windows;
using System.Windows.Media.Effects;
using Talrerio.Platform.Storage;
using Talrerio.Platform.Profiles;
using Talrerio.Platform.Profiles.FirmwareProfile;
using GalaSoft.MvvmLight.Threading;
using GalaSoft.MvvmLight.Messaging;

namespace ZalnoBex.SBConV1.ViewModels.SubPage
{
    public class SettingsPageViewModel : SBConV1ProductPageViewModel
    {
        private FEATURE_PAGE_LIST fpl;

        public SettingsPageViewModel(Device device, HIDControl AhidCtrl, FEATURE_PAGE_LIST AFeaturePageList, SBConV1ViewModel AParentViewModel)
            : base(device, AhidCtrl, AParentViewModel)
        {
            // Kept for OnUILanguageChanged, which passes the same list to the new page.
            fpl = AFeaturePageList;
            parentViewModel = AParentViewModel;
            if (device != null)
            {
                Content = new CommonTabPage(device, AFeaturePageList, null, null, AhidCtrl, parentViewModel);
                (Content as CommonTabPage).SelectGroupOrSubTab(SubTabGroupIndex.Settings, 1);
            }
        }

        protected override void OnUILanguageChanged()
        {
            if (device != null)
            {
                Content = null;
                Content = new CommonTabPage(device, fpl, null, null, hidCtrl, parentViewModel);
                (Content as CommonTabPage).SelectGroupOrSubTab(SubTabGroupIndex.Settings, 1);
            }
        }
    }
}
