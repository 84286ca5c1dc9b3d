/*
 * Hosts the performance page of an SBConV1 device: a keyboard page for the Appo variants or a
 * mouse page for Cody, chosen by device name when the view model is constructed. When Content is
 * set, Cleanup calls the page's CleanUp after base cleanup. A UI language change does the same
 * cleanup and then creates a new page of the same kind.
 */
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.Platform.HIDMgr;
using Talrerio.Platform.Profiles;

namespace ZalnoBex.SBConV1.ViewModels.SubPage
{
    public class PerformancePageViewModel : SBConV1ProductPageViewModel
    {
        public PerformancePageViewModel(Device device, HIDControl AhidCtrl, SBConV1ViewModel AParentViewModel)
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
                        Content = new KeyboardPerformanceMenuPage(AhidCtrl);
                        break;
                    case "Cody":
                        Content = new MousePerformanceMenuPage(AhidCtrl);
                        break;
                }
            }
        }

        public override void Cleanup()
        {
            // Base cleanup runs before the CleanUp of the device page.
            base.Cleanup();
            if (Content != null)
            {
                switch (device.DeviceName)
                {
                    case "Appo":
                    case "AppoGer":
                    case "AppoNor":
                        (Content as KeyboardPerformanceMenuPage).CleanUp();
                        break;
                    case "Cody":
                        (Content as MousePerformanceMenuPage).CleanUp();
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
                        (Content as KeyboardPerformanceMenuPage).CleanUp();
                        break;
                    case "Cody":
                        (Content as MousePerformanceMenuPage).CleanUp();
                        break;
                }
                // The new page is built with the base class's hidCtrl so that its text uses the
                // new language.
                switch (device.DeviceName)
                {
                    case "Appo":
                    case "AppoGer":
                    case "AppoNor":
                        Content = new KeyboardPerformanceMenuPage(hidCtrl);
                        break;
                    case "Cody":
                        Content = new MousePerformanceMenuPage(hidCtrl);
                        break;
                }
            }
        }
    }
}
