/*
 * Hosts one group of sub-tabs (Sound, Voice or Settings) inside a WPF user control, shows the
 * matching sub-tab buttons and navigates a frame to the page for the selected sub-tab. The first
 * call to SelectGroupOrSubTab fixes the group, runs InitializeGroupControls to set the title,
 * button text and visibility, and sizes SubPageList. Each sub-tab button's Checked handler and any
 * outside caller go through SelectGroupOrSubTab, which resolves the requested index with
 * GetUpdatedTabIndex and hands it to SelectSubTabPageByGroup. That method creates pages lazily
 * through GetSettingsPage, navigates SettingsFrame and syncs the radio buttons. Created pages stay
 * cached in SubPageList, which UpdateFeature, AdjustWrapPanel and UnloadPage walk.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ZalnoBex.SBConV1.Library;
using ZalnoBex.SBConV1.ViewModels;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.HIDMgr;


namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// Interaction logic for CommonTabPage.xaml
    /// </summary>
    public partial class CommonTabPage : UserControl
    {
        // local variable
        MalcolmControl MalcolmCtrl;
        /// <summary>
        /// Audio library handle whose HardwareID decides the caption of the SBX sub-tab button, and
        /// which is passed on to the device settings page.
        /// </summary>
        CTAudioLibrary AudioLibrary;
        /// <summary>
        /// HID control queried once in the constructor for the firmware-update bubble and handed to
        /// the device settings page.
        /// </summary>
        HIDControl hidCtrl = null;

        /// <summary>
        /// Stays None until the first successful SelectGroupOrSubTab call, after which it never
        /// changes, so one instance serves exactly one group.
        /// </summary>
        private SubTabGroupIndex CurrentGroupIndex;
        /// <summary>
        /// Feature flags that decide which sub-tab buttons are shown in InitializeGroupControls.
        /// </summary>
        private FEATURE_PAGE_LIST featurePageList;
        Device device;
        private SBConV1ViewModel parentViewModel = null;
        /// <summary>
        /// Starts at the uint default of 0 and holds the sub-tab index last navigated to;
        /// SelectSubTabPageByGroup compares against it to skip repeated navigation.
        /// </summary>
        private uint CurrentSubTabIndex;
        /// <summary>
        /// Cache of created pages indexed by sub-tab enum value; it is null until
        /// InitializeGroupControls allocates it for the chosen group, so UpdateFeature,
        /// AdjustWrapPanel and UnloadPage need the group set first.
        /// </summary>
        public Page[] SubPageList;
        /// <summary>
        /// Page most recently passed to SettingsFrame.Navigate.
        /// </summary>
        private Page CurrentTabPage = null;

        /// <summary>
        /// Stores the shared device, control and view-model objects for later page creation; the
        /// group is not chosen here but on the first SelectGroupOrSubTab call.
        /// </summary>
        public CommonTabPage(Device deviceTemp, FEATURE_PAGE_LIST AFeaturePageList, MalcolmControl malCtrl, CTAudioLibrary TempAudioLibrary, HIDControl hidCtrlTemp, SBConV1ViewModel AParentViewModel)
        {
            this.InitializeComponent();
            parentViewModel = AParentViewModel;
            featurePageList = AFeaturePageList;
            device = deviceTemp;
            MalcolmCtrl = malCtrl;
            AudioLibrary = TempAudioLibrary;
            hidCtrl = hidCtrlTemp;

            // firmware update bubble
            // only device tab has bubble, so we set it directly
            if (hidCtrl.NeedFWUpdate())
            {
                // Tag "1" together with the bubble style marks the Device sub-tab button as having
                // a pending firmware update; no other button is handled because only the Device
                // tab has the bubble.
                btnSubTabDevice.Tag = "1";
                btnSubTabDevice.Style = MalcolmUtil.GetSBConV1ThemeResourceStyle("MainWindowMenuRadioButtonWithBubbleStyle");
            }
        }

        /// <summary>
        /// Called once from SelectGroupOrSubTab right after CurrentGroupIndex is first set, so it
        /// configures only the controls of that one group and leaves the others hidden.
        /// </summary>
        private void InitializeGroupControls()
        {
            // we load group control for each page/tab
            if (CurrentGroupIndex == SubTabGroupIndex.None)
                return;

            switch (CurrentGroupIndex)
            {
                case SubTabGroupIndex.Sound:
                    lblTitle.Content = MalcolmUtil.GetResourceString("resStrSound");

                    // The hardware ID chooses between two captions for the same button; the page
                    // that button opens is unchanged.
                    if (ProductInfo.UseModeSliderForSBX(AudioLibrary.HardwareID))
                        btnSubTabSBXPro.Content = MalcolmUtil.GetResourceString("resStrAcousticEngine").ToUpper();
                    else
                        btnSubTabSBXPro.Content = MalcolmUtil.GetResourceString("resStrFtSBXSoundEffects").ToUpper();


                    btnSubTabSBXPro.Visibility = featurePageList.PageTHXTruStudioPro == true ? Visibility.Visible : Visibility.Collapsed;

                    // Defaults to no equalizer when MalcolmCtrl is null, which collapses the EQ
                    // button below.
                    etEQType type = etEQType.eEQType_None;
                    if (MalcolmCtrl != null)
                    {
                        type = MalcolmCtrl.GetEqualizerType();
                    }

                    // Graphic and custom equalizers both show the EQ button and differ only in
                    // caption; any other type hides it, which also removes it from the fallback
                    // order in GetLastSelectedSoundTab.
                    if (type == etEQType.eEQType_GraphicEQ)
                    {
                        btnSubTabEQ.Content = MalcolmUtil.GetResourceString("resStrFtTitleEQ");
                        btnSubTabEQ.Content = btnSubTabEQ.Content.ToString().ToUpper();
                        btnSubTabEQ.Visibility = Visibility.Visible;
                    }
                    else if (type == etEQType.eEQType_CustomEQ)
                    {
                        btnSubTabEQ.Content = MalcolmUtil.GetResourceString("resStrFtEqualizer");
                        btnSubTabEQ.Content = btnSubTabEQ.Content.ToString().ToUpper();
                        btnSubTabEQ.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        btnSubTabEQ.Visibility = Visibility.Collapsed;
                    }

                    btnSubTabScout.Content = btnSubTabScout.Content.ToString().ToUpper();
                    btnSubTabScout.Visibility = featurePageList.PageScout == true ? Visibility.Visible : Visibility.Collapsed;

                    btnSubTabFentetia.Content = btnSubTabFentetia.Content.ToString().ToUpper();
                    btnSubTabFentetia.Visibility = featurePageList.PageFentetia == true ? Visibility.Visible : Visibility.Collapsed;

                    // The array gets one slot per name in SoundSubTabIndex, so every sound sub-tab
                    // enum value can be used directly as an index as long as the values stay below
                    // that count.
                    SubPageList = new Page[Enum.GetNames(typeof(SoundSubTabIndex)).Length];
                    break;

                case SubTabGroupIndex.Voice:
                    lblTitle.Content = MalcolmUtil.GetResourceString("resStrVoice");

                    btnSubTabClarity.Content = btnSubTabClarity.Content.ToString().ToUpper();
                    btnSubTabClarity.Visibility = featurePageList.PageClarity == true ? Visibility.Visible : Visibility.Collapsed;

                    btnSubTabVoiceFx.Content = btnSubTabVoiceFx.Content.ToString().ToUpper();
                    btnSubTabVoiceFx.Visibility = featurePageList.PageVoiceFx == true ? Visibility.Visible : Visibility.Collapsed;

                    SubPageList = new Page[Enum.GetNames(typeof(VoiceSubTabIndex)).Length];
                    break;

                case SubTabGroupIndex.Settings:
                    lblTitle.Content = MalcolmUtil.GetResourceString("resSettings");

                    btnSubTabGeneral.Content = btnSubTabGeneral.Content.ToString().ToUpper();
                    btnSubTabGeneral.Visibility = featurePageList.PageGeneral == true ? Visibility.Visible : Visibility.Collapsed;

                    btnSubTabDevice.Content = btnSubTabDevice.Content.ToString().ToUpper();
                    btnSubTabDevice.Visibility = featurePageList.PageDevice == true ? Visibility.Visible : Visibility.Collapsed;

                    btnSubTabAccess.Content = btnSubTabAccess.Content.ToString().ToUpper();
                    btnSubTabAccess.Visibility = featurePageList.PageAccess == true ? Visibility.Visible : Visibility.Collapsed;

                    SubPageList = new Page[Enum.GetNames(typeof(SettingsSubTabIndex)).Length];
                    break;
            }

            // The title is uppercased after the switch so every group's title gets the same
            // treatment.
            lblTitle.Content = lblTitle.Content.ToString().ToUpper();

            // Only the stack panel of the current group is visible; the other two panels stay
            // collapsed for the life of the control.
            stackpanelTabSound.Visibility = (CurrentGroupIndex == SubTabGroupIndex.Sound) ? Visibility.Visible : Visibility.Collapsed;
            stackpanelTabVoice.Visibility = (CurrentGroupIndex == SubTabGroupIndex.Voice) ? Visibility.Visible : Visibility.Collapsed;
            stackpanelTabSettings.Visibility = (CurrentGroupIndex == SubTabGroupIndex.Settings) ? Visibility.Visible : Visibility.Collapsed;
            UpdateCurrentProfileDisplayName();
        }

        /// <summary>
        /// Entry point for both outside callers and the button Checked handlers; AGroupIndex None
        /// on later calls means "keep the current group", and ASubTabIndex equal to the group's
        /// None value means "restore the last or first available sub-tab".
        /// </summary>
        public void SelectGroupOrSubTab(SubTabGroupIndex AGroupIndex, uint ASubTabIndex)
        {
            // Without a group on the first call there is nothing to initialize, so the request is
            // dropped.
            if ((CurrentGroupIndex == SubTabGroupIndex.None) && (AGroupIndex == SubTabGroupIndex.None))
            {
                Util.PrintDebug("SelectGroupOrSubTab: Error: First call must have proper group index! Return!");
                return;
            }

            // we need to initialize group controls when group index != none and when the first call has value
            if (CurrentGroupIndex == SubTabGroupIndex.None)
            {
                Util.PrintDebug("SelectGroupOrSubTab: First call");
                // The group is stored before InitializeGroupControls runs, because that method
                // switches on CurrentGroupIndex.
                CurrentGroupIndex = AGroupIndex;
                InitializeGroupControls();
            }

            // error check
            if (AGroupIndex != SubTabGroupIndex.None)
            {
                // A request for a different group than the one fixed at first call is rejected,
                // since this instance only holds controls and pages for its own group.
                if (CurrentGroupIndex != AGroupIndex)
                {
                    Util.PrintDebug("SelectGroupOrSubTab: Error: Not the same group! Return!");
                    return;
                }
            }

            // Get UpdatedTabIndex
            uint updatedIndex = GetUpdatedTabIndex(ASubTabIndex);

            // A result of 0 means the index was not recognized for the group, and no navigation
            // happens.
            if (updatedIndex != 0)
            {
                SelectSubTabPageByGroup(updatedIndex);
            }
        }

        // Returns 0 if the index is incorrect
        private uint GetUpdatedTabIndex(uint ASubTabIndex)
        {
            // Set Updated index
            uint updatedIndex = 0;

            // Before any group is set there is no enum to interpret the index against, so 0 is
            // returned.
            if (CurrentGroupIndex == SubTabGroupIndex.None)
            {
                return updatedIndex;
            }


            switch (CurrentGroupIndex)
            {
                case SubTabGroupIndex.Sound:
                    // The raw uint is cast to the group's own sub-tab enum; the None value is
                    // replaced by the remembered or first visible tab, listed tabs pass through
                    // unchanged, and anything else leaves updatedIndex at 0.
                    switch ((SoundSubTabIndex)ASubTabIndex)
                    {
                        case SoundSubTabIndex.None:
                            updatedIndex = GetLastSelectedSoundTab();
                            break;

                        case SoundSubTabIndex.EQ:
                        case SoundSubTabIndex.THXTruStudioPro:
                        case SoundSubTabIndex.Scout:
                        case SoundSubTabIndex.Fentetia:
                            updatedIndex = ASubTabIndex;
                            break;
                    }
                    break;

                case SubTabGroupIndex.Voice:
                    switch ((VoiceSubTabIndex)ASubTabIndex)
                    {
                        case VoiceSubTabIndex.None:
                            updatedIndex = GetLastSelectedVoiceTab();
                            break;

                        case VoiceSubTabIndex.Clarity:
                        case VoiceSubTabIndex.VoiceFx:
                            updatedIndex = ASubTabIndex;
                            break;
                    }
                    break;

                case SubTabGroupIndex.Settings:
                    switch ((SettingsSubTabIndex)ASubTabIndex)
                    {
                        case SettingsSubTabIndex.None:
                            updatedIndex = GetLastSelectedSettingsTab();
                            break;

                        case SettingsSubTabIndex.General:
                        case SettingsSubTabIndex.Device:
                        case SettingsSubTabIndex.Access:
                            updatedIndex = ASubTabIndex;
                            break;
                    }
                    break;
            }

            return updatedIndex;
        }

        /// <summary>
        /// Prefers the currently checked button, then the first visible button in the fixed order
        /// EQ, SBX, Scout, Fentetia; for example, with no button checked and the EQ button
        /// collapsed because the equalizer type is none, the SBX entry (THXTruStudioPro) is
        /// returned.
        /// </summary>
        private uint GetLastSelectedSoundTab()
        {
            if (btnSubTabEQ.IsChecked == true)
            {
                return (uint)SoundSubTabIndex.EQ;
            }
            else if (btnSubTabSBXPro.IsChecked == true)
            {
                return (uint)SoundSubTabIndex.THXTruStudioPro;
            }
            else if (btnSubTabScout.IsChecked == true)
            {
                return (uint)SoundSubTabIndex.Scout;
            }
            else if (btnSubTabFentetia.IsChecked == true)
            {
                return (uint)SoundSubTabIndex.Fentetia;
            }

            if (btnSubTabEQ.Visibility == Visibility.Visible)
            {
                return (uint)SoundSubTabIndex.EQ;
            }
            else if (btnSubTabSBXPro.Visibility == Visibility.Visible)
            {
                return (uint)SoundSubTabIndex.THXTruStudioPro;
            }
            else if (btnSubTabScout.Visibility == Visibility.Visible)
            {
                return (uint)SoundSubTabIndex.Scout;
            }
            else if (btnSubTabFentetia.Visibility == Visibility.Visible)
            {
                return (uint)SoundSubTabIndex.Fentetia;
            }

            // Reached only when no sound button is checked or visible.
            return (uint)SoundSubTabIndex.None;
        }
        /// <summary>
        /// Same rule as the sound version: the checked button wins, otherwise Clarity before
        /// VoiceFx by visibility.
        /// </summary>
        private uint GetLastSelectedVoiceTab()
        {
            if (btnSubTabClarity.IsChecked == true)
            {
                return (uint)VoiceSubTabIndex.Clarity;
            }
            else if (btnSubTabVoiceFx.IsChecked == true)
            {
                return (uint)VoiceSubTabIndex.VoiceFx;
            }

            if (btnSubTabClarity.Visibility == Visibility.Visible)
            {
                return (uint)VoiceSubTabIndex.Clarity;
            }
            else if (btnSubTabVoiceFx.Visibility == Visibility.Visible)
            {
                return (uint)VoiceSubTabIndex.VoiceFx;
            }

            return (uint)VoiceSubTabIndex.None;
        }
        /// <summary>
        /// Same rule as the sound version: the checked button wins, otherwise General, Device,
        /// Access in that order by visibility.
        /// </summary>
        private uint GetLastSelectedSettingsTab()
        {
            if (btnSubTabGeneral.IsChecked == true)
            {
                return (uint)SettingsSubTabIndex.General;
            }
            else if (btnSubTabDevice.IsChecked == true)
            {
                return (uint)SettingsSubTabIndex.Device;
            }
            else if (btnSubTabAccess.IsChecked == true)
            {
                return (uint)SettingsSubTabIndex.Access;
            }

            if (btnSubTabGeneral.Visibility == Visibility.Visible)
            {
                return (uint)SettingsSubTabIndex.General;
            }
            else if (btnSubTabDevice.Visibility == Visibility.Visible)
            {
                return (uint)SettingsSubTabIndex.Device;
            }
            else if (btnSubTabAccess.Visibility == Visibility.Visible)
            {
                return (uint)SettingsSubTabIndex.Access;
            }

            return (uint)SettingsSubTabIndex.None;

        }
        private void CommonTabPage_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Forwards a feature change to every sub-page created so far; slots never opened are
        /// skipped, so a page built later starts from the state it reads when created.
        /// </summary>
        public void UpdateFeature(MalcolmGroupID AGroupID, MalcolmControlID AID, bool AUpdateNow)
        {
            int index;

            for (index = 0; index < SubPageList.Length; index++)
            {
                if (SubPageList[index] != null)
                {
                    (SubPageList[index] as MalcolmPage).UpdateFeature(AGroupID, AID, true);
                }
            }
        }

        /// <summary>
        /// The early return on an equal index matters because UpdateTabButtonCheck sets IsChecked,
        /// which raises the button's Checked event and calls back into SelectGroupOrSubTab with the
        /// same index; CurrentSubTabIndex is therefore stored before navigation so that re-entry
        /// stops here.
        /// </summary>
        private void SelectSubTabPageByGroup(uint ASubTabIndex)
        {
            Page targetPage;

            // Check if same index, do not need to update
            if (CurrentSubTabIndex == ASubTabIndex)
            {
                return;
            }

            CurrentSubTabIndex = ASubTabIndex;
            Util.PrintDebug("CommonTabPage: SelectSubTabPage, CurrentSubTabIndex = " + CurrentSubTabIndex.ToString());
            // The page comes from the lazy cache in SubPageList, so going back to a sub-tab reuses
            // the same page object instead of building a new one.
            targetPage = GetSettingsPage(ASubTabIndex);

            SettingsFrame.Navigate(targetPage);
            CurrentTabPage = targetPage;
            // Syncs the radio buttons after navigation so a selection made in code, such as
            // restoring the last tab, also shows as checked.
            UpdateTabButtonCheck();
        }

        /// <summary>
        /// Returns the cached page for the index, creating it on first use; indexes at or beyond
        /// the array length return null with a debug message.
        /// </summary>
        private Page GetSettingsPage(uint APageIndex)
        {
            if (APageIndex >= SubPageList.Length)
            {
                Util.PrintDebug("Error! APageIndex >= SubPageList.Length! Return!");
                return null;
            }

            // Only empty slots are filled, so each page is constructed once per slot until
            // UnloadPage clears the cache.
            if (SubPageList[APageIndex] == null)
            {
                switch (CurrentGroupIndex)
                {
                    case SubTabGroupIndex.Sound:
                        switch ((SoundSubTabIndex)APageIndex)
                        {
                            case SoundSubTabIndex.THXTruStudioPro:
                                ProductInfo.UseModeSliderForSBX(AudioLibrary.HardwareID);
                                break;

                            case SoundSubTabIndex.EQ:
                                MalcolmCtrl.GetEqualizerType();
                                break;
                        }
                        break;

                    case SubTabGroupIndex.Settings:
                        switch ((SettingsSubTabIndex)APageIndex)
                        {
                            // The Device page receives every shared object, including the HID
                            // control and the parent view model.
                            case SettingsSubTabIndex.Device: // 2nd
                                {
                                    SubPageList[APageIndex] = new SettingsDevicePage(device, MalcolmCtrl, AudioLibrary, hidCtrl, parentViewModel);

                                    break;
                                }


                            // The General page is built from the device alone, using the
                            // general-settings page identifier.
                            case SettingsSubTabIndex.General: // 1st
                                {
                                    SubPageList[APageIndex] = new GeneralVMPage(device, GeneralVMPage.ViewModelPageID.GeneralSettingsPage);

                                    break;
                                }
                        }
                        break;
                }
            }

            // For slots this switch does not fill, the slot stays null and null is returned.
            return SubPageList[APageIndex];
        }

        /// <summary>
        /// Checks the radio button that matches CurrentSubTabIndex for the current group; because
        /// the buttons behave as radio buttons, checking one unchecks the previously checked one in
        /// the same group.
        /// </summary>
        private void UpdateTabButtonCheck()
        {
            switch (CurrentGroupIndex)
            {
                case SubTabGroupIndex.Sound:
                    switch ((SoundSubTabIndex)CurrentSubTabIndex)
                    {
                        case SoundSubTabIndex.THXTruStudioPro:
                            btnSubTabSBXPro.IsChecked = true;
                            break;

                        case SoundSubTabIndex.EQ:
                            btnSubTabEQ.IsChecked = true;
                            break;

                        case SoundSubTabIndex.Scout:
                            btnSubTabScout.IsChecked = true;
                            break;

                        case SoundSubTabIndex.Fentetia:
                            btnSubTabFentetia.IsChecked = true;
                            break;
                    }
                    break;

                case SubTabGroupIndex.Voice:
                    switch ((VoiceSubTabIndex)CurrentSubTabIndex)
                    {
                        case VoiceSubTabIndex.Clarity:
                            btnSubTabClarity.IsChecked = true;
                            break;
                        case VoiceSubTabIndex.VoiceFx:
                            btnSubTabVoiceFx.IsChecked = true;
                            break;
                    }
                    break;

                case SubTabGroupIndex.Settings:
                    switch ((SettingsSubTabIndex)CurrentSubTabIndex)
                    {
                        case SettingsSubTabIndex.Device:
                            btnSubTabDevice.IsChecked = true;
                            break;

                        case SettingsSubTabIndex.General:
                            btnSubTabGeneral.IsChecked = true;
                            break;

                        case SettingsSubTabIndex.Access:
                            btnSubTabAccess.IsChecked = true;
                            break;
                    }
                    break;

                // Macros has no sub-tab buttons here, so nothing is checked.
                case SubTabGroupIndex.Macros:
                    break;
            }
        }

        public void StopVoiceFxTest()
        {
        }

        private void CommonTabPage_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Always reports sub-tabs for this control.
        /// </summary>
        public bool HasSubTabs()
        {
            return true;
        }

        /// <summary>
        /// Each Checked handler passes its own group and sub-tab so the request is checked against
        /// the group fixed at first call.
        /// </summary>
        private void btnSubTabSBXPro_Checked(object sender, RoutedEventArgs e)
        {
            SelectGroupOrSubTab(SubTabGroupIndex.Sound, (uint)SoundSubTabIndex.THXTruStudioPro);
        }

        private void btnSubTabEQ_Checked(object sender, RoutedEventArgs e)
        {
            SelectGroupOrSubTab(SubTabGroupIndex.Sound, (uint)SoundSubTabIndex.EQ);
        }

        private void btnSubTabScout_Checked(object sender, RoutedEventArgs e)
        {
            SelectGroupOrSubTab(SubTabGroupIndex.Sound, (uint)SoundSubTabIndex.Scout);
        }

        private void btnSubTabFentetia_Checked(object sender, RoutedEventArgs e)
        {
            SelectGroupOrSubTab(SubTabGroupIndex.Sound, (uint)SoundSubTabIndex.Fentetia);
        }

        private void btnSubTabVoiceFx_Checked(object sender, RoutedEventArgs e)
        {
            SelectGroupOrSubTab(SubTabGroupIndex.Voice, (uint)VoiceSubTabIndex.VoiceFx);
        }

        private void btnSubTabClarity_Checked(object sender, RoutedEventArgs e)
        {
            SelectGroupOrSubTab(SubTabGroupIndex.Voice, (uint)VoiceSubTabIndex.Clarity);
        }

        private void btnSubTabGeneral_Checked(object sender, RoutedEventArgs e)
        {
            SelectGroupOrSubTab(SubTabGroupIndex.Settings, (uint)SettingsSubTabIndex.General);
        }

        private void btnSubTabDevice_Checked(object sender, RoutedEventArgs e)
        {
            SelectGroupOrSubTab(SubTabGroupIndex.Settings, (uint)SettingsSubTabIndex.Device);
        }

        private void btnSubTabAccess_Checked(object sender, RoutedEventArgs e)
        {
            SelectGroupOrSubTab(SubTabGroupIndex.Settings, (uint)SettingsSubTabIndex.Access);
        }

        /// <summary>
        /// Unloads every created sub-page and clears its slot, so the next selection of that
        /// sub-tab builds a fresh page through GetSettingsPage.
        /// </summary>
        public void UnloadPage()
        {
            int i;
            Util.PrintDebug("******** CommonTab Unload Page");
            for (i = 0; i < SubPageList.Length; i++)
            {
                if (SubPageList[i] != null)
                {
                    (SubPageList[i] as MalcolmPage).UnloadPage();
                    SubPageList[i] = null;
                }
            }
        }

        // Display the current Profile Display Name
        public void UpdateCurrentProfileDisplayName()
        {
            string ADisplayName = "";

            if (string.IsNullOrEmpty(ADisplayName))
            {
                lblProfileName.Visibility = Visibility.Collapsed;
            }
            else
            {
                lblProfileName.Content = " | " + ADisplayName;
                lblProfileName.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Passes the wrap-panel layout request to every sub-page that has been created; empty
        /// slots are skipped.
        /// </summary>
        public void AdjustWrapPanel()
        {
            int i;
            Util.PrintDebug("******** CommonTab AdjustWrapPanel");
            for (i = 0; i < SubPageList.Length; i++)
            {
                if (SubPageList[i] != null)
                {
                    (SubPageList[i] as MalcolmPage).AdjustWrapPanel();
                }
            }
        }
    }
}
