/*
 * Backs a lighting product page by hosting a LightingMenuPage as Content and mirroring its LED
 * on/off state and current preset name and image into bindable properties. The page holds the real
 * state, and its profile and on/off events make this view model re-read those values. A UI
 * language change closes and replaces the page, moves both event subscriptions to the new instance
 * and refreshes the profile values. Losing all selected endpoints closes lighting. Without a
 * device, no page or command is created.
 */
using Talrerio.Platform.Devices.Models;
using ZalnoBex.AE5.Views.Lighting;
using ZalnoBex.UI.Framework.ViewModels;
using log4net;
using System.Windows;

namespace ZalnoBex.AE5.ViewModels.Lighting
{
    public class LightingPageViewModel : ContentControlProductPageViewModel
    {
        #region Variables
        /// <summary>
        /// Null when constructed without a device; otherwise replaced on every language change, so
        /// handlers must be detached from the old instance first.
        /// </summary>
        LightingMenuPage lightingMenuPage;
        bool isEnabled;
        string selectedProfileName;
        string selectedProfileImage;
        #endregion

        #region Properties
        /// <summary>
        /// Left null when the device is null.
        /// </summary>
        public RelayCommand ClickToToggleCommand { get; set; }
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                RaisePropertyChanged(() => IsEnabled);
            }
        }
        public string SelectedProfileName
        {
            get { return selectedProfileName; }
            set
            {
                selectedProfileName = value;
                RaisePropertyChanged(() => SelectedProfileName);
            }
        }
        public string SelectedProfileImage
        {
            get { return selectedProfileImage; }
            set
            {
                selectedProfileImage = value;
                RaisePropertyChanged(() => SelectedProfileImage);
            }
        }
        #endregion

        public LightingPageViewModel(Device device) : base(device)
        {
            if (device != null)
            {
                lightingMenuPage = new LightingMenuPage(device);
                Content = lightingMenuPage;

                // Initial values are read once here; later updates arrive only through the two
                // page events.
                IsEnabled = lightingMenuPage.GetLEDOnOff();
                SelectedProfileName = lightingMenuPage.CurrentPresetName;
                SelectedProfileImage = lightingMenuPage.CurrentPresetImage;

                ClickToToggleCommand = new RelayCommand((k) => 
                {
                    // Pushes the current isEnabled value to the page, passing the same value for
                    // both arguments.
                    lightingMenuPage.SetLEDOnOFF(isEnabled, isEnabled);
                });

                lightingMenuPage.LightingProfileChangedHandler += onProfileChanged;
                lightingMenuPage.LightOnOffChangedHandler += onOnOffChanged;
            }
        }

        protected override void OnUILanguageChanged()
        {
            if (lightingMenuPage == null) return;
            lightingMenuPage.CloseLighting();
            // Unsubscribing before dropping the old page stops its events from updating this view
            // model after replacement.
            lightingMenuPage.LightingProfileChangedHandler -= onProfileChanged;
            lightingMenuPage.LightOnOffChangedHandler -= onOnOffChanged;
            lightingMenuPage = null;

            lightingMenuPage = new LightingMenuPage(device);
            Content = lightingMenuPage;

            lightingMenuPage.LightingProfileChangedHandler += onProfileChanged;
            lightingMenuPage.LightOnOffChangedHandler += onOnOffChanged;

            // Only the profile values are refreshed here; IsEnabled keeps its last value.
            onProfileChanged();
        }

        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            if (deviceEvent.EventType == DeviceEventType.SelectedEndpointsChanged)
            {
                // Lighting is closed only when the selection becomes empty; a nonempty selection
                // leaves the page untouched.
                if (deviceEvent.Device.DeviceEndpoints.Count == 0)
                {
                    lightingMenuPage.CloseLighting();
                }
            }
        }

        void onProfileChanged()
        {
            SelectedProfileName = lightingMenuPage.CurrentPresetName;
            SelectedProfileImage = lightingMenuPage.CurrentPresetImage;
        }

        void onOnOffChanged()
        {
            // Reads the state back from the page instead of taking it from event data.
            IsEnabled = lightingMenuPage.GetLEDOnOff();
        }
    }
}
