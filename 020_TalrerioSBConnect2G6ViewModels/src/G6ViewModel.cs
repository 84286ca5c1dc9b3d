/*
 * Builds the G6 product view model. Initialize creates one menu item per feature and, when a
 * device is present, the matching pages. Each page is registered in menuItemToPageDict, and its
 * menu item goes into the SBX list or the main list only if the page is available. The settings
 * item always goes to the bottom menu. The start page is taken from the first SBX entry, so the
 * order of the AddPage calls decides what opens first.
 */
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.SBConnect2.G6.ViewModels.AppDeviceSettings;
using Talrerio.SBConnect2.G6.ViewModels.Audio;
using Talrerio.SBConnect2.G6.ViewModels.Decoder;
using Talrerio.SBConnect2.G6.ViewModels.EQ;
using Talrerio.SBConnect2.G6.ViewModels.Lighting;
using Talrerio.SBConnect2.G6.ViewModels.SBX;
using Talrerio.SBConnect2.G6.ViewModels.Voice;

namespace Talrerio.SBConnect2.G6.ViewModels
{
    /// <summary>
    /// The product view model the program loads for G6 by its type name. Built after AE9ViewModel:
    /// it creates the G6 pages, maps each to its menu entry and lists the entries whose page is
    /// available.
    /// </summary>
    public class G6ViewModel : ProductViewModel
    {
        protected G6SBXPageViewModel SBXPage;
        protected EqPageViewModel eqPage;
        protected AudioPageViewModel audioPage;
        protected FentetiaDigitalPageViewModel decoderPage;
        protected VoiceSettingsPageViewModel voicePage;
        protected AvalonLightingViewModel lightingPage;
        protected G6AppDeviceSettingsPageViewModel settingsPage;
        protected ProductMenuItemViewModel SBXMenuItem;
        protected ProductMenuItemViewModel eqMenuItem;
        protected ProductMenuItemViewModel audioMenuItem;
        protected ProductMenuItemViewModel decoderMenuItem;
        protected ProductMenuItemViewModel voiceMenuItem;
        protected ProductMenuItemViewModel lightingMenuItem;
        protected ProductMenuItemViewModel settingMenuItem;

        /// <summary>
        /// Always shows the SBX section title for this product.
        /// </summary>
        public override bool IsSBXTitleShow => true;

        /// <summary>
        /// Initialize runs before ProductName is set. An override of Initialize in a subclass runs
        /// before that subclass's constructor body.
        /// </summary>
        public G6ViewModel(Device device) : base(device, null, null)
        {
            Initialize();
            ProductName = "G6";
        }

        protected virtual void Initialize()
        {
            SBXMenuItem = new ProductMenuItemViewModel("ImageSBX", "resSBXProfile");
            eqMenuItem = new ProductMenuItemViewModel("ImageSBCEQ", "resEQ");
            audioMenuItem = new ProductMenuItemViewModel("ImageSBCAudio", "resPlaybackTitle");
            decoderMenuItem = new ProductMenuItemViewModel("ImageSBCDecoder", "resDecoder");
            voiceMenuItem = new ProductMenuItemViewModel("ImageSBC2Voice", "resStrRecording");
            lightingMenuItem = new ProductMenuItemViewModel("ImageSBCLighting", "resLighting");
            settingMenuItem = new ProductMenuItemViewModel("ImageSBCSettings", "resSettings");
            // Without a device, no feature pages, menu entries or bottom bar are made. Only the
            // settings entry and its page are created.
            if (device != null)
            {
                SBXPage = new G6SBXPageViewModel(device);
                eqPage = new EqPageViewModel(device);
                audioPage = new AudioPageViewModel(device);
                decoderPage = new FentetiaDigitalPageViewModel(device);
                voicePage = new VoiceSettingsPageViewModel(device);
                lightingPage = new AvalonLightingViewModel(device);

                // Every page is mapped, but only an available page gets a menu entry.
                AddPage(true, SBXMenuItem, SBXPage);
                // EQ is placed in the SBX list, after SBX. If the SBX page is unavailable but EQ
                // is available, EQ becomes the start page.
                AddPage(true, eqMenuItem, eqPage);
                // These four pages go to the main menu list instead.
                AddPage(false, audioMenuItem, audioPage);
                AddPage(false, decoderMenuItem, decoderPage);
                AddPage(false, voiceMenuItem, voicePage);
                AddPage(false, lightingMenuItem, lightingPage);

                BottomBar = new G6BottomBarViewModel(device);
            }

            // The settings entry skips AddPage. It is added and mapped regardless of any
            // availability, even with a null device.
            BottomMenuItemViewModels.Add(settingMenuItem);
            settingsPage = new G6AppDeviceSettingsPageViewModel(device);
            menuItemToPageDict[settingMenuItem] = settingsPage;

            // As in AE9, the first SBX entry is the start page; with none, CurrentPage stays unset.
            if (SBXMenuItemViewModels.Count > 0)
            {
                CurrentMenuItemViewModel = SBXMenuItemViewModels[0];
                CurrentPage = menuItemToPageDict[CurrentMenuItemViewModel];
            }
        }

        /// <summary>
        /// Mapping happens before the availability check, so every created item resolves in
        /// menuItemToPageDict. IsPageAvailable is read only once, at this call.
        /// </summary>
        private void AddPage(bool isSBXMenu, ProductMenuItemViewModel menuItem, ProductPageViewModel page)
        {
            menuItemToPageDict[menuItem] = page;
            if (page.IsPageAvailable)
            {
                (isSBXMenu ? SBXMenuItemViewModels : MenuItemViewModels).Add(menuItem);
            }
        }
    }
}
