/*
 * Hosts the lighting page of an SBConV1 device and, by device name, creates a keyboard, mouse or
 * general lighting page. Only the LightingMenuPage used for Kratos2 and Avenger is also kept in
 * lightingMenuPage. For that page, the view model subscribes to its preset and on/off events and
 * copies the on/off state, preset name and preset image into bindable properties, and it builds a
 * toggle command. ReloadPage and a language change rebuild the page and run the registration
 * again. Cleanup passes on to the page's own CleanUp.
 */
using System;
using System.Windows.Controls;

using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight;

using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.HIDMgr;
using ZalnoBex.UI.Framework.ViewModels;

namespace ZalnoBex.SBConV1.ViewModels.Lighting
{
    public class LightingPageViewModel:SBConV1ProductPageViewModel
    {
        /// <summary>
        /// Set only for Kratos2 and Avenger; for other devices it stays null, and
        /// RegisterHashboardLightingInfo then does nothing.
        /// </summary>
        private LightingMenuPage lightingMenuPage = null;
        private bool isEnabled;
        private string selectedProfileName;
        private string selectedProfileImage;

        public LightingPageViewModel(Device device, HIDControl AhidCtrl, SBConV1ViewModel AParentViewModel)
            : base(device, AhidCtrl, AParentViewModel)
        {
        }

        public override void CreatePage(uint dwSubPageID)
        {
            // Reset first, so that registration acts only on a page created by this call.
            lightingMenuPage = null;
            if (device != null)
            {
                // Device names not listed here leave Content as it was.
                switch (device.DeviceName)
                {
                    case "Appo":
                    case "AppoGer":
                    case "AppoNor":
                        Content = new KeyboardLightingMenuPage(device, hidCtrl);
                        break;
                    case "Cody":
                        Content = new MouseLightingMenuPage(device, hidCtrl);
                        break;
                    case "Kratos2":
                    case "Avenger":
                        Content = new LightingMenuPage(hidCtrl, device.DeviceName, device);
                        lightingMenuPage = Content as LightingMenuPage; // used to register notification
                        break;
                }
            }
            RegisterHashboardLightingInfo();
        }

        /// <summary>
        /// This is used for hashboard lighting page only
        /// </summary>
        void RegisterHashboardLightingInfo()
        {
            if (lightingMenuPage != null)
            {
                // These events keep the three properties below in step with the page after this
                // first read.
                lightingMenuPage.LightingProfileChangedHandler += onProfileChanged;
                lightingMenuPage.LightOnOffChangedHandler += onOnOffChanged;

                IsEnabled = lightingMenuPage.GetLEDOnOff();
                SelectedProfileName = lightingMenuPage.CurrentPresetNameForDisplay;
                SelectedProfileImage = lightingMenuPage.CurrentPresetImage;
                ClickToToggleCommand = new RelayCommand((k) =>
                {
                    // Passes the current isEnabled value as both arguments.
                    lightingMenuPage.SetLEDOnOFF(isEnabled, isEnabled);
                });
            }
        }


        public RelayCommand ClickToToggleCommand
        {
            get;
            set;
        }
        public bool IsEnabled 
        {
            get
            {
                return isEnabled;
            }
            set
            {
                isEnabled = value;
                RaisePropertyChanged(() => IsEnabled);
            }
        }

        public string SelectedProfileName
        {
            get
            {
                return selectedProfileName;
            }
            set
            {
                // The comparison ignores case, so a change from Wave to WAVE raises no
                // notification; IsEnabled and SelectedProfileImage notify on every set.
                if (!string.Equals(selectedProfileName, value, StringComparison.OrdinalIgnoreCase))
                {
                    selectedProfileName = value;
                    RaisePropertyChanged(() => SelectedProfileName);
                }
            }
        }
        public string SelectedProfileImage
        {
            get
            {
                return selectedProfileImage;
            }
            set
            {
                selectedProfileImage = value;
                RaisePropertyChanged(() => SelectedProfileImage);
            }
        }

        public override void ReloadPage(FEATURE_PAGE_LIST pageID)
        {
            // Cleanup runs whatever the flag is, so the current page is cleaned up even when it is
            // not rebuilt.
            Cleanup();
            if (pageID.PageLighting)
            {
                if (Content != null)
                {
                    Content = null;
                }
                // Rebuilds the page and, for Kratos2 and Avenger, registers the events and reads
                // the state again.
                CreatePage(0);
            }
        }

        public override void Cleanup()
        {
            // Base cleanup runs before the device page's own CleanUp.
            base.Cleanup();
            if (Content != null)
            {
                switch (device.DeviceName)
                {
                    case "Appo":
                    case "AppoGer":
                    case "AppoNor":
                        (Content as KeyboardLightingMenuPage).CleanUp();
                        break;
                    case "Cody":
                        (Content as MouseLightingMenuPage).CleanUp();
                        break;
                    case "Kratos2":
                    case "Avenger":
                        (Content as LightingMenuPage).CleanUp();
                        break;
                }
            }
        }

        public override void UnloadPage(FEATURE_PAGE_LIST pageID)
        {
            if (pageID.PageLighting)
            {
                if (Content != null)
                {
                    Content = null;
                }
            }
        }

        public LightingMenuPage GetLightingMenuPage()
        {
            // Returns the page only for the two devices that use LightingMenuPage; other devices
            // get null.
            switch (device.DeviceName)
            {
                case "Kratos2":
                case "Avenger":
                    return Content as LightingMenuPage;
                default:
                    return null;
            }
        }

        private void onProfileChanged()
        {
            SelectedProfileName = lightingMenuPage.CurrentPresetNameForDisplay;
            SelectedProfileImage = lightingMenuPage.CurrentPresetImage;
        }

        private void onOnOffChanged()
        {
            IsEnabled = lightingMenuPage.GetLEDOnOff();
        }

        protected override void OnUILanguageChanged()
        {
            // Only keyboard and mouse pages are cleaned up before they are replaced here; the
            // LightingMenuPage is replaced without a CleanUp call.
            if (Content != null)
            {
                switch (device.DeviceName)
                {
                    case "Appo":
                    case "AppoGer":
                    case "AppoNor":
                        (Content as KeyboardLightingMenuPage).CleanUp();
                        break;
                    case "Cody":
                        (Content as MouseLightingMenuPage).CleanUp();
                        break;
                }
                // New pages are created so their text is built in the new language. For Kratos2
                // and Avenger, the registration below then binds to the new lightingMenuPage.
                switch (device.DeviceName)
                {
                    case "Appo":
                    case "AppoGer":
                    case "AppoNor":
                        Content = new KeyboardLightingMenuPage(device, hidCtrl);
                        break;
                    case "Cody":
                        Content = new MouseLightingMenuPage(device, hidCtrl);
                        break;
                    case "Kratos2":
                    case "Avenger":
                        Content = new LightingMenuPage(hidCtrl, device.DeviceName, device);
                        lightingMenuPage = Content as LightingMenuPage; // used to register notification
                        break;
                }
                RegisterHashboardLightingInfo();
            }
        }
    }
}
