using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Profiles.FirmwareProfile;
using ZalnoBex.MB.Utilities;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.ViewModels;
using GalaSoft.MvvmLight;
using System;
using System.Windows.Threading;

namespace ZalnoBex.SBConV1.ViewModels.Voice
{
    /// <summary>
    /// View model for the voice tab in SBConV1
    /// Customize the voice tab with specific UI here.
    /// Note: 
    ///-To enable/disable clarity,create page in InitializePages(), add to tabs.
    ///-To enable/disable morph,create page in InitializePages(),add to tabs.
    /// </summary>
    [ViewModel(typeof(SBConV1.Views.Voice.VoicePage))]
    public class VoicePageViewModel : MB.ViewModels.Voice.VoicePageViewModel
    {
        protected VoiceClarityPageViewModel clarityPage;
        protected VoiceMorphPageViewModel morphPage;
        protected ProfileManager profileManager;
        protected AvengerFWProfileManager FWProfileManager;

        public VoicePageViewModel(Device device) : base(device)
        {

        }

        /// <summary>
        /// Profile-change subscriptions are made before the first refresh so the shown name follows
        /// later switches. For "Avenger" the software-profile and firmware-profile changes are also
        /// followed. Other devices keep FWProfileManager null, which RefreshCurrentProfileName
        /// reads only on the "Avenger" path.
        /// </summary>
        protected override void InitProfileManager(Device device)
        {
            profileManager = ProfileManagerPool.Instance.GetProfileManager(device);
            profileManager.ActiveProfileChangedHandler += ActiveProfileChangedHandler;

            if (device.DeviceName == "Avenger")
            {

                if (profileManager != null)
                {
                    var avengerManager = profileManager as AvengerSWProfileManager;
                    avengerManager.ActiveSWProfileChangedHandler += ActiveProfileChangedHandler;
                }

                FWProfileManager = ProfileManagerPool.Instance.GetFWProfileManager(device);
                FWProfileManager.ActiveFWProfileChangedHandler += ActiveFWProfileChangedHandler;

            }
            else
            {
                FWProfileManager = null;
            }

            //Init UI
            RefreshCurrentProfileName();
        }

        /// <summary>
        /// Tabs are rebuilt from scratch. Clarity is always added before morph, so when both exist
        /// the clarity tab is selected first. The page counts as available only when at least one
        /// tab was added.
        /// </summary>
        public override void InitializePages()
        {
            Tabs.Clear();

            clarityPage = new VoiceClarityPageViewModel(device);
            morphPage = new VoiceMorphPageViewModel(device);

            // Either child page reporting an availability change rebuilds the tabs through this
            // handler.
            clarityPage.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;
            morphPage.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;

            if (clarityPage.IsPageAvailable)
            {
                Tabs.Add(new TabItem("resClarityUpperCase", clarityPage));
            }

            if (morphPage.IsPageAvailable)
            {
                Tabs.Add(new TabItem("resVoiceMorphUpperCase", morphPage));
            }

            if (Tabs.Count > 0)
            {
                SelectedTab = Tabs[0];
            }

            IsPageAvailable = (Tabs.Count > 0) ? true : false;
        }

        /// <summary>
        /// This runs through the dispatcher at DataBind priority because Tabs is bound to the view.
        /// Tabs are rebuilt in the same order as InitializePages. The parent is notified only when
        /// this page's overall availability flips: TalrerioProduct when it gains a first tab,
        /// ThirdpartyProduct when it loses the last one.
        /// </summary>
        protected void OnProductPageViewModelEventArrived(object sender, ProductPageViewModelEvent args)
        {
            mainThreadDispatcher.Invoke(() =>
            {
                Tabs.Clear();

                if (clarityPage.IsPageAvailable)
                {
                    Tabs.Add(new TabItem("resClarityUpperCase", clarityPage));
                }

                if (morphPage.IsPageAvailable)
                {
                    Tabs.Add(new TabItem("resVoiceMorphUpperCase", morphPage));
                }

                if (Tabs.Count > 0)
                {
                    SelectedTab = Tabs[0];
                }

                bool isPageAvailable = (Tabs.Count > 0) ? true : false;

                if (IsPageAvailable != isPageAvailable)
                {
                    this.IsPageAvailable = isPageAvailable;
                    ProductPageViewModelEventType eventType = isPageAvailable ? ProductPageViewModelEventType.TalrerioProduct : ProductPageViewModelEventType.ThirdpartyProduct;
                    ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(eventType, "resVoice"));
                }

                RaisePropertyChanged(() => Tabs);
            }, DispatcherPriority.DataBind);
        }

        /// <summary>
        /// For "Avenger" the firmware profile id is shown as its resource string, or as the raw id
        /// when that lookup is empty. The id "Talrerio_OtherSlotProfileName" shows the software
        /// profile instead. Other devices show the localized active profile id, falling back to the
        /// profile's Name.
        /// </summary>
        private void RefreshCurrentProfileName()
        {
            if (device.DeviceName == "Avenger")
            {
                string activeKxFwProfileKeyName = FWProfileManager?.GetActiveProfileId();
                if (activeKxFwProfileKeyName != "Talrerio_OtherSlotProfileName")
                {
                    CurrentProfile = activeKxFwProfileKeyName.GetResourceString();
                    if(String.IsNullOrEmpty(CurrentProfile))
                    {
                        CurrentProfile = activeKxFwProfileKeyName;
                    }
                }
                else
                {
                    //Get current profile name
                    CurrentProfile = profileManager?.GetActiveProfileId().GetResourceString();

                }

                // If both lookups gave no text, firmware slot index 0 is shown as "Neutral" and
                // any other slot as the active profile's Name.
                if (String.IsNullOrEmpty(CurrentProfile))
                {
                    //Current slot is neutral
                    if (FWProfileManager.GetCurrentActiveProfileIndex() == 0)
                    {
                        CurrentProfile = "Neutral".GetResourceString();
                    }
                    else
                    {
                        var activeProfile = profileManager?.GetActiveProfile();
                        if(activeProfile != null)
                        {
                            CurrentProfile = activeProfile.Name;
                        }
                    }
                }
            }
            else
            {
                //Get current profile name               
                CurrentProfile = profileManager?.GetActiveProfileId().GetResourceString();

                if(String.IsNullOrEmpty(CurrentProfile))
                {
                    var activeProfile = profileManager?.GetActiveProfile();
                    if (activeProfile != null)
                    {
                        CurrentProfile = activeProfile.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Both handlers ignore their argument and re-read every source, so the name stays
        /// consistent whichever manager raised the change.
        /// </summary>
        protected void ActiveProfileChangedHandler(string Id)
        {
            RefreshCurrentProfileName();
        }

        protected void ActiveFWProfileChangedHandler(uint AProfileIndex)
        {
            RefreshCurrentProfileName();
        }
    }
}
