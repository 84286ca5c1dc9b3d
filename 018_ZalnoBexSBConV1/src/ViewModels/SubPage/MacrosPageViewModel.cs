/*
 * Hosts the macro page of an SBConV1 device: a keyboard macro page for the Appo variants or a
 * mouse macro page for Cody, chosen by device name in the constructor. Other device names and a
 * null device create no page. Cleanup and a UI language change both call the page's CleanUp when
 * Content is set, and the language change then builds a new page of the same kind.
 */
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.Platform.HIDMgr;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace ZalnoBex.SBConV1.ViewModels.SubPage
{
    public class MacrosPageViewModel : SBConV1ProductPageViewModel
    {
        public MacrosPageViewModel(Device device, HIDControl AhidCtrl, SBConV1ViewModel AParentViewModel)
            : base(device, AhidCtrl, AParentViewModel)
        {

            // Device names not listed here create no page.
            if (device != null)
            {
                switch (device.DeviceName)
                {
                    case "Appo":
                    case "AppoGer":
                    case "AppoNor":
                        Content = new MacroKeyboardPage(device, AhidCtrl);
                        break;
                    case "Cody":
                        Content = new MacroMousePage(AhidCtrl);
                        break;
                }
            }
        }

        public override void Cleanup()
        {
            // Base cleanup runs first, then the CleanUp of the device page.
            base.Cleanup();
            if (Content != null)
            {
                switch (device.DeviceName)
                {
                    case "Appo":
                    case "AppoGer":
                    case "AppoNor":
                        (Content as MacroKeyboardPage).CleanUp();
                        break;
                    case "Cody":
                        (Content as MacroMousePage).CleanUp();
                        break;
                }
            }
        }

        protected override void OnUILanguageChanged()
        {
            if (Content != null)
            {
                switch (device.DeviceName)
                {
                    case "Appo":
                    case "AppoGer":
                    case "AppoNor":
                        (Content as MacroKeyboardPage).CleanUp();
                        break;
                    case "Cody":
                        (Content as MacroMousePage).CleanUp();
                        break;
                }
                // The replacement page is built with the hidCtrl held by the base class, not with
                // the constructor argument.
                switch (device.DeviceName)
                {
                    case "Appo":
                    case "AppoGer":
                    case "AppoNor":
                        Content = new MacroKeyboardPage(device, hidCtrl);
                        break;
                    case "Cody":
                        Content = new MacroMousePage(hidCtrl);
                        break;
                }
            }

        }

    }
}
