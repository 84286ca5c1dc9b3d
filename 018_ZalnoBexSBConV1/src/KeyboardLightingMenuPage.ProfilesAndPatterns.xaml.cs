/*
 * Manages the keyboard lighting page's preset list and pattern buttons. Saving takes the current
 * keyboard lighting from hidCtrl with GetCurrentPresetInfo and stores it as a "Personal" preset,
 * replacing any earlier one; deleting removes presets from the profile manager and the list.
 * listLEDProfiles and the rows in profileRows/listBox1 are kept in the same order, so an index in
 * one names the same preset in the other. Each pattern button sends an all-key pattern to hidCtrl,
 * reads the colours back, sets bNeedToSavePersonal and calls SavePersonalProfileIfNecessary.
 * Callers save bUpdateUI, force it true during programmatic list and slider changes, then put the
 * saved value back.
 */
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Talrerio.Platform.HIDMgr;
using CTHIDRpALibrary;
using Talrerio.Platform.Profiles.Lighting;
using Talrerio.Platform.Profiles.Lighting.JsonOnly;
using Profile = Talrerio.Platform.Profiles.Lighting.JsonOnly.Profile;
using System.Windows.Media;
using System.ComponentModel;
using ZalnoBex.MB.Utilities;
using System.Runtime.CompilerServices;
using Talrerio.Platform.Analytics;
namespace ZalnoBex.SBConV1
{
///Lighting-Keyboard
public partial class KeyboardLightingMenuPage : UserControl, System.ComponentModel.INotifyPropertyChanged, System.Windows.Markup.IComponentConnector
{
    /// <summary>
    /// Replaces the "Personal" preset with a snapshot of the current keyboard lighting and stores
    /// it through the profile manager as a custom profile. The new entry is added at the end of
    /// listLEDProfiles, the list is rebuilt, and the new row is selected and scrolled into view.
    /// Unlike SavingPersonalXMl, it sets no FileName, writes no XML file and does not call
    /// SetKeyboardProfileIDs.
    /// </summary>
    public void SavingPersonalJson()
    {
        Util.PrintDebug("SavingPersonalXMl()");

        String pFileName = "Personal";
        bool bProfileExist = false;

        // The name check ignores case, so "personal" also counts as a match. The loop only records
        // that a match exists and scans every entry. DeleteProfile then does its own matching with
        // IsProfileMatched and leaves Default presets in place.
        for (int i = 0; i < listLEDProfiles.Count; i++)
        {
            if (listLEDProfiles[i].DisplayName.ToLower() == pFileName.ToLower())
            {
                bProfileExist = true;
            }
        }
        
        if (bProfileExist)
        {
            DeleteProfile(pFileName);
        }
        // The caller's bUpdateUI value is kept here and put back just before returning. The flag
        // stays true while the list is rebuilt and the selection changes.
        bool bUpdateUILedState = bUpdateUI;
        bUpdateUI = true;
        Util.GetSaveGuidFullName(UserPresetsPath, ".xml");
        
        // PresetID and SubPresetID are stored as decimal strings, here "126" and "63".
        // ProfileIDComparisonFunction orders any preset whose PresetID is "126" after the others.
        LEDPresetInfo toSavePresetInfo = new LEDPresetInfo(1, (uint)LEDDevice.kbd);
        uint generalLedProfileId = 63;
        const uint UserDefinedKeyboardLedProfileID = 126;
        toSavePresetInfo.DisplayName = pFileName;
        toSavePresetInfo.PresetID = UserDefinedKeyboardLedProfileID.ToString();
        toSavePresetInfo.SubPresetID = generalLedProfileId.ToString();
        toSavePresetInfo.AvatarFileName = CurrentImageJPGName;
        toSavePresetInfo.PresetType = LEDPresetType.User;
        // Fills on/off state, global colours and per-key data from the device into the preset.
        // This has to happen before LEDPresetInfosToProfile converts the preset, or the saved
        // profile would hold only the name and IDs.
        GetCurrentPresetInfo(ref toSavePresetInfo);
        Profile toSaveProfile = LEDPresetInfosToProfile(toSavePresetInfo, Profile.ProfileType.Custom);
        profileManager.SaveNewCustomProfile(toSaveProfile);
            // Inserting at Count appends the preset. RefreshListBox1 builds one row per entry in
            // list order, so the new row's index equals currentToInsertIndex, and
            // listBox1.Items[currentToInsertIndex] exists.
            int currentToInsertIndex = listLEDProfiles.Count;
            listLEDProfiles.Insert(currentToInsertIndex, toSavePresetInfo);

            Util.PrintDebug("SavingPersonalXMl(), bUpdateUI = " + bUpdateUI.ToString());

            RefreshListBox1();
            listBox1.SelectedIndex = currentToInsertIndex;
            listBox1.ScrollIntoView(listBox1.Items[currentToInsertIndex]);
            // The title shows the translated display name in upper case, for example "PERSONAL" if
            // the translation leaves the name unchanged.
            lblAudioTitle.Content = MalcolmUtil.GetTranslatedUIString(toSavePresetInfo.DisplayName).ToUpper();
        bUpdateUI = bUpdateUILedState;
        // Clears the pending-save flag that the pattern and on/off handlers set.
        bNeedToSavePersonal = false;
    }

    /// <summary>
    /// Same flow as SavingPersonalJson, but the preset is written as XML to the path returned by
    /// GetSaveGuidFullName for UserPresetsPath with extension ".xml". That path is also recorded in
    /// FileName. After the row is selected, the device is told the preset and sub-preset IDs.
    /// </summary>
    public void SavingPersonalXMl()
    {
        String pFileName = "Personal";
        bool bProfileExist = false;

        for (int i = 0; i < listLEDProfiles.Count; i++)
        {
            if (listLEDProfiles[i].DisplayName.ToLower() == pFileName.ToLower())
            {
                bProfileExist = true;
            }
        }

        if (bProfileExist)
        {
            DeleteProfile(pFileName);
        }
        bool bUpdateUILedState = bUpdateUI;
        bUpdateUI = true;
        
        String FullName = Util.GetSaveGuidFullName(UserPresetsPath, ".xml");
        
        LEDPresetInfo toSavePresetInfo = new LEDPresetInfo(1, (uint)LEDDevice.kbd);
        toSavePresetInfo.FileName = FullName;
        uint generalLedProfileId = 63;
        const uint UserDefinedKeyboardLedProfileID = 126;
        toSavePresetInfo.DisplayName = pFileName;
        toSavePresetInfo.PresetID = UserDefinedKeyboardLedProfileID.ToString();
        toSavePresetInfo.SubPresetID = generalLedProfileId.ToString();
        toSavePresetInfo.AvatarFileName = CurrentImageJPGName;
        toSavePresetInfo.PresetType = LEDPresetType.User;
        GetCurrentPresetInfo(ref toSavePresetInfo);
            SaveLEDPresetXML(toSavePresetInfo, FullName);
            int currentToInsertIndex = listLEDProfiles.Count;
            listLEDProfiles.Insert(currentToInsertIndex, toSavePresetInfo);

            Util.PrintDebug("SavingPersonalXMl(), bUpdateUI = " + bUpdateUI.ToString());

            RefreshListBox1();
            listBox1.SelectedIndex = currentToInsertIndex;
            listBox1.ScrollIntoView(listBox1.Items[currentToInsertIndex]);
            // The IDs go to the device only after the list has been refreshed and the new row
            // selected.
            hidCtrl.SetKeyboardProfileIDs(UserDefinedKeyboardLedProfileID, generalLedProfileId);
            lblAudioTitle.Content = MalcolmUtil.GetTranslatedUIString(toSavePresetInfo.DisplayName).ToUpper();
        bUpdateUI = bUpdateUILedState;
        bNeedToSavePersonal = false;
    }

    /// <summary>
    /// Reads the device's current keyboard lighting into APresetInfo. In the All zone it stores a
    /// global pattern with no per-key data. In the Custom zone it also stores one entry per key
    /// whose pattern is not eCTLPIndividual, plus pulsate and blink speeds when such keys exist.
    /// </summary>
    private void GetCurrentPresetInfo(ref LEDPresetInfo APresetInfo)
    {
        // When the on/off checkbox is hidden, the preset is always saved as on. Otherwise the
        // checkbox state is used.
        APresetInfo.OnOff = (Visibility.Visible == cbLEDONOFF.Visibility) ? cbLEDONOFF.IsChecked == true : true;
        if (GetKeyZoneOptionFromUI() == KeyZoneOptions.All) // all
        {
            APresetInfo.GlobalPattern = true;
            hidCtrl.GetGlobalLEDColorForKeyboard(true, ref APresetInfo);

            // A global preset carries zero per-key entries and a null array, so data from an
            // earlier Custom read is not kept.
            APresetInfo.nNumIndividualKeys = 0;
            APresetInfo.individualKeyInfo = null;
        }
        else // custom
        {
            APresetInfo.GlobalPattern = false;
            hidCtrl.GetGlobalLEDColorForKeyboard(true, ref APresetInfo);

            // Key IDs run from KeyboardLEDIndexMin inclusive to KeyboardLEDIndexMax exclusive. For
            // example, Min 0 and Max 5 give IDs 0 to 4. Colour and pattern lists returned by the
            // device are indexed by the same position i.
            List<CTKEYBOARD_LEDIndex> listButtonID = new List<CTKEYBOARD_LEDIndex>();
            for (int i = CommonConfig.KeyboardLEDIndexMin; i < CommonConfig.KeyboardLEDIndexMax; i++)
            {
                listButtonID.Add((CTKEYBOARD_LEDIndex)i);
            }
            List<System.Windows.Media.Color> listLEDColor = new List<System.Windows.Media.Color>();
            List<CTLED_Pattern> listPattern = new List<CTLED_Pattern>();
            hidCtrl.GetIndividualLEDColorForKeyboard(listButtonID, ref listLEDColor, ref listPattern, false);
            // The count comes from the pattern list the device returned. listButtonID[i] and
            // listLEDColor[i] are read for i below this count, so the returned lists are taken to
            // line up with listButtonID from its start.
            UInt32 NumOfKeyAfterShink = (UInt32)listPattern.Count;
            UInt32 ActualNumOfKeys = 0;
            bool bHasPulsate = false;
            bool bHasBlink = false;

            if (NumOfKeyAfterShink > 0)
            {
                // The first pass counts the keys to store. For example, patterns [Individual,
                // Pulsate, Blink, Individual] give ActualNumOfKeys = 2.
                for (int i = 0; i < NumOfKeyAfterShink; i++)
                {
                    if (listPattern[i] != CTLED_Pattern.eCTLPIndividual)
                        ActualNumOfKeys++;
                }
            
                if (ActualNumOfKeys > 0)
                {

                    // The array is sized to exactly the counted keys. The second pass fills it in
                    // the same order, and the nActualIndex check stops the loop before it writes
                    // past the end.
                    APresetInfo.CreateIndividualKeyInfo(ActualNumOfKeys);
                    int nActualIndex = 0;
            
                    for (int i = 0; i < NumOfKeyAfterShink; i++)
                    {
                        if (listPattern[i] != CTLED_Pattern.eCTLPIndividual)
                        {
                            if (nActualIndex >= ActualNumOfKeys)
                            {
                                Util.PrintDebug("Error! Excceed index range!");
                                break;
                            }

                            if (listPattern[i] == CTLED_Pattern.eCTLPPulsate)
                                bHasPulsate = true;
                            else if (listPattern[i] == CTLED_Pattern.eCTLPBlink)
                                bHasBlink = true;

                            // Each stored key has one colour layer and one colour group, so its
                            // colour sits at LEDColors[0, 0].
                            APresetInfo.individualKeyInfo[nActualIndex] = new LEDIndividualKeyInfo(1, 1);
                            APresetInfo.individualKeyInfo[nActualIndex].ButtonID = (UInt32)listButtonID[i];
                            APresetInfo.individualKeyInfo[nActualIndex].Pattern = (UInt32)listPattern[i];
                            APresetInfo.individualKeyInfo[nActualIndex].ColorLayers = 1;
                            APresetInfo.individualKeyInfo[nActualIndex].ColorGroups = 1;
                            APresetInfo.individualKeyInfo[nActualIndex].LEDColors[0, 0] = listLEDColor[i];
                            nActualIndex++;
                        }
                    }

                    // Speeds are read from the global timing only when some stored key uses that
                    // pattern. If the read fails, SpeedPulsate or SpeedBlink keep the value
                    // already in the preset.
                    if (bHasPulsate)
                    {
                        UInt32 timingPulsate = 0;
                        if (hidCtrl.GetGlobalLEDTimeByPatternForKeyboard(true, CTLED_Pattern.eCTLPPulsate, ref timingPulsate))
                        {
                            APresetInfo.SpeedPulsate = timingPulsate;
                        }
                    }
                    if (bHasBlink)
                    {
                        UInt32 timingBlink = 0;
                        if (hidCtrl.GetGlobalLEDTimeByPatternForKeyboard(true, CTLED_Pattern.eCTLPBlink, ref timingBlink))
                        {
                            APresetInfo.SpeedBlink = timingBlink;

                        }
                    }
                }
            }
            // Set even when it is zero, which happens when no patterns came back or all were
            // eCTLPIndividual. In that case no per-key array is created in this call.
            APresetInfo.nNumIndividualKeys = ActualNumOfKeys;
        }
    }

    /// <summary>
    /// The button's Tag holds the profile name. The confirmation text depends on whether the
    /// matching User preset's ID equals the dashboard-created ID. The profile is deleted only on
    /// OK, while SavePersonalProfileIfNecessary runs for both answers.
    /// </summary>
    private void btnProfileItemDelete_Click(object sender, RoutedEventArgs e)
    {
        string pFileName = (string)((System.Windows.Controls.Button)sender).Tag;
        string strOut = "";
        
        if (GetProfileMainID(pFileName, LEDPresetType.User) == MalcolmUtil.String_UserCreatedProfileIDThruDashboard)
            strOut = MalcolmUtil.GetResourceString("resStrDeleteThisAudioLightingPreset");
        else
            strOut = String.Format(MalcolmUtil.GetResourceString("resStrDeleteThisPresetName"), pFileName);

        if (MessageBoxResult.OK == Utility.ShowMessageBox(strOut, "Sound Blaster Connect 2", MessageBoxButton.OKCancel))
        {
            DeleteProfile(pFileName);
        }

        SavePersonalProfileIfNecessary();
    }

    /// <summary>
    /// Returns the PresetID of the first preset matching both name and type, or "" when none
    /// matches. The loop runs to listBox1.Items.Count but reads listLEDProfiles, so it relies on
    /// both having the same count and order.
    /// </summary>
    private string GetProfileMainID(string AProfileName, LEDPresetType APresetType)
    {
        string result = "";
        for (int i = 0; i < listBox1.Items.Count; i++)
        {
            if (MalcolmUtil.IsProfileMatched(listLEDProfiles[i].DisplayName, AProfileName) && listLEDProfiles[i].PresetType == APresetType)
            {
                result = listLEDProfiles[i].PresetID;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Removes every non-Default preset whose name matches, from the profile manager, from
    /// profileRows and from listLEDProfiles. Walking backwards keeps unvisited indices valid. For
    /// example, with matches at 2 and 5, removing 5 first leaves index 2 unchanged. The row is
    /// removed before the list entry, so both are removed at the same index.
    /// </summary>
    public void DeleteProfile(string profileName)
    {
        bool bUpdateUILedState = bUpdateUI;

        bUpdateUI = true;

        Util.PrintDebug("Try to delete " + profileName);

        for (int i = listLEDProfiles.Count - 1; i >= 0; i--)
        {
            if (MalcolmUtil.IsProfileMatched(listLEDProfiles[i].DisplayName, profileName) && listLEDProfiles[i].PresetType != LEDPresetType.Default)
            {
                profileManager.DeleteProfile(listLEDProfiles[i].PresetID, listLEDProfiles[i].SubPresetID);

                profileRows.DeleteMyItemDepentOnNumber(i);
                listLEDProfiles.RemoveAt(i);
            }
        }

        bUpdateUI = bUpdateUILedState;
    }

    /// <summary>
    /// An empty file name is skipped, so presets without a stored file cause no delete.
    /// </summary>
    private void DeleteLEDXMLFile(string profileFileName)
    {
        if (profileFileName != "")
        {
            File.Delete(profileFileName);
        }
    }

    /// <summary>
    /// Rebuilds the profile rows from listLEDProfiles and binds them to listBox1. A null list
    /// returns early and leaves the existing rows untouched. The delete button is shown only for
    /// User presets whose PresetID is one of the two user-created IDs. All other presets get a
    /// collapsed button.
    /// </summary>
    public void uploadingCurrentProfiletoListBox()
    {
        if (listLEDProfiles == null)
        {
            return;
        }

        tasks = null;
        profileRows.DeleteAllMyItemDepentOnNumber();
        for (int i = 0; i < listLEDProfiles.Count; i++)
        {
            if (listLEDProfiles[i].PresetType == LEDPresetType.User)
            {
                if (listLEDProfiles[i].PresetID == MalcolmUtil.String_UserCreatedProfileID || listLEDProfiles[i].PresetID == MalcolmUtil.String_UserCreatedProfileIDThruDashboard)
                {
                    profileRows.LightingDeleteButtonVisibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    profileRows.LightingDeleteButtonVisibility = System.Windows.Visibility.Collapsed;
                }
            }
            else
            {   // all profile is NOT allowed to delete
                profileRows.LightingDeleteButtonVisibility = System.Windows.Visibility.Collapsed;
            }

            // The avatar path is the Lighting images folder in the assembly resources plus
            // AvatarFileName. For example, "Cycle.png" gives ".../Lighting/Cycle.png".
            InsertDatatoListBox(listLEDProfiles[i].DisplayName, "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/" + listLEDProfiles[i].AvatarFileName, profileRows.LightingDeleteButtonVisibility);
        }

        listBox1.ItemsSource = tasks;
    }

    /// <summary>
    /// Does the same rebuild as uploadingCurrentProfiletoListBox, without the null check and
    /// without the final ItemsSource assignment. It relies on InsertDatatoListBox rebinding on each
    /// row, so with an empty listLEDProfiles, listBox1.ItemsSource is not reassigned here.
    /// </summary>
    public void RefreshListBox1()
    {
        tasks = null;
        profileRows.DeleteAllMyItemDepentOnNumber();
        for (int i = 0; i < listLEDProfiles.Count; i++)
        {
            if (listLEDProfiles[i].PresetType == LEDPresetType.User)
            {
                if (listLEDProfiles[i].PresetID == MalcolmUtil.String_UserCreatedProfileID || listLEDProfiles[i].PresetID == MalcolmUtil.String_UserCreatedProfileIDThruDashboard)
                {
                    profileRows.LightingDeleteButtonVisibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    profileRows.LightingDeleteButtonVisibility = System.Windows.Visibility.Collapsed;
                }
            }
            else
            {   // all profile is NOT allowed to delete
                profileRows.LightingDeleteButtonVisibility = System.Windows.Visibility.Collapsed;
            }

            InsertDatatoListBox(listLEDProfiles[i].DisplayName, "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/" + listLEDProfiles[i].AvatarFileName, profileRows.LightingDeleteButtonVisibility);
        }
    }

    /// <summary>
    /// Unregisters the four hidCtrl callbacks. Each call passes a new delegate over the same
    /// handler method, and .NET delegates with the same target and method compare equal.
    /// </summary>
    public void CleanUp()
    {
        hidCtrl.SetCBFnKeyboardPerKeyInfo_Unregister(new HIDControl.PFNKEYBOARD_PERKEYINFO(CBKEYBOARD_PERKEYINFO));
        hidCtrl.SetCBFnLEDV2ProfileParam_Unregister(new HIDControl.PFNLEDV2ProfileParam(UpdateProfileSelection));
		hidCtrl.SetCBFnLEDV2SettingsParamChange_Unregister(new HIDControl.PFNLEDV2SettingsParamChange(OnSettingsParamChange));
        hidCtrl.SetCBFnStopKeyboardSimulateTimer_Unregister(new HIDControl.PFNSTOPKEYBORDMOUSESIMULATIONTIMER(StopKeyboardSimulateTimer));

        Util.PrintDebug("KeyboardLighitng UnloadPage!");
    }

    private void OnListViewDragEnter(object sender, DragEventArgs e)
    {
        // Marks a drag over the list as a move.
        e.Effects = DragDropEffects.Move;
    }

    private void OnListViewDrop(object sender, DragEventArgs e)
    {
    }

    /// <summary>
    /// Runs only once, because bPageReady is set before InitializeHIDControls, so a nested call
    /// returns at once. bUpdateUI is true during initialisation and is then set to false rather
    /// than restored.
    /// </summary>
    public void InitializePage()
    {
        if (bPageReady) { return; }
        Util.PrintDebug("Lighting InitializePage start");

        bUpdateUI = true;
        bPageReady = true;

        InitializeHIDControls();

        bUpdateUI = false;

        Util.PrintDebug("Lighting InitializePage end");
    }

    /// <summary>
    /// Order matters here: the profile rows are filled first. Then the zone list gets Custom before
    /// All, and only then are the global/individual mode and the profile selection decided, after
    /// both lists exist.
    /// </summary>
    private void InitializeHIDControls()
    {
        uploadingCurrentProfiletoListBox();

        String key = string.Empty;

        key = MalcolmUtil.GetResourceString("resStrCustom");
        InsertkeyZoneListBox(key, (uint)KeyZoneOptions.Custom);
        key = MalcolmUtil.GetResourceString("resStrAll");
        InsertkeyZoneListBox(key, (uint)KeyZoneOptions.All);

        DecideGloabalOrIndividual();
        UpdateProfileSelection();
        SldtestingSpeed.IsSnapToTickEnabled = true;
    }

    /// <summary>
    /// Raises PropertyChanged for the given name. Nothing happens when no handler is attached.
    /// </summary>
    protected void OnPropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }


    /// <summary>
    /// Static, so every instance of the page shares the same value.
    /// </summary>
    public static UInt32 SourceB
    {
        get { return KeyboardLightingMenuPage._SourceB; }
        set { KeyboardLightingMenuPage._SourceB = value; }
    }

    public static UInt32 SourceA
    {
        get { return KeyboardLightingMenuPage._SourceA; }
        set { KeyboardLightingMenuPage._SourceA = value; }
    }

    private void UpdateControls()
    {
        bUpdateUI = true;
        
        bUpdateUI = false;
    }

    /// <summary>
    /// The first Loaded event runs the one-time InitializePage, and later loads call
    /// UpdateControls. The page takes focus on every load.
    /// </summary>
    private void LightingPg_Loaded(object sender, RoutedEventArgs e)
    {
        if (bFirstLaunch == true)
        {
            bFirstLaunch = false;
            InitializePage();
        }
        else
        {
            UpdateControls();
        }

        FocusPage();
    }

    public void FocusPage()
    {
        // to avoid conflict with MouseLighting, focus LightningPage when select
        gridLighting.Focus();
        Util.PrintDebug("gridLighting.Focus(), to allow ctrl+A detection.");
    }

    /// <summary>
    /// Sort order for presets. Any preset whose PresetID is "126" goes after the other, and this is
    /// checked before type. For the same type, PresetID is compared as an integer, with null or
    /// empty sorting last, then SubPresetID the same way. Equal IDs fall back to DisplayName. For
    /// different types, User comes first, then Default. Non-numeric IDs make Int32.Parse throw.
    /// </summary>
    private int ProfileIDComparisonFunction( LEDPresetInfo p1, LEDPresetInfo p2 )
    {
        //Profile ID of function profile is 126

        if ( p1.PresetID == "126" )
            return 1;

        if ( p2.PresetID == "126" )
            return -1;


        // Example: User "5"/"2" against User "5"/"10" has equal PresetIDs, and SubPresetID 2 < 10
        // returns -1, so the first one comes first.
        if ( p1.PresetType == p2.PresetType )
        {
            // presetId
            if ( string.IsNullOrEmpty( p1.PresetID ) )
                return 1;
            if ( string.IsNullOrEmpty( p2.PresetID ) )
                return -1;
            if ( Int32.Parse(p1.PresetID.ToString()) > Int32.Parse(p2.PresetID.ToString()) )
                return 1;
            if (Int32.Parse(p1.PresetID.ToString()) < Int32.Parse(p2.PresetID.ToString()) )
                return -1;

            // sub-presetId
            if ( string.IsNullOrEmpty( p1.SubPresetID ) )
                return 1;
            if ( string.IsNullOrEmpty( p2.SubPresetID ) )
                return -1;
            if (Int32.Parse(p1.SubPresetID.ToString()) > Int32.Parse(p2.SubPresetID.ToString()) )
                return 1;
            if (Int32.Parse(p1.SubPresetID.ToString()) < Int32.Parse(p2.SubPresetID.ToString()) )
                return -1;
            if (Int32.Parse(p1.SubPresetID.ToString()) == Int32.Parse(p2.SubPresetID.ToString()) )
            {
                Util.PrintDebug( "Error! Same LED preset ID found!" );
                return p1.DisplayName.CompareTo( p2.DisplayName );
            }
        }
        else
        {
            if ( p1.PresetType == LEDPresetType.User )
                return -1;
            if ( p2.PresetType == LEDPresetType.User )
                return 1;

            if ( p1.PresetType == LEDPresetType.Default )
                return -1;
            if ( p2.PresetType == LEDPresetType.Default )
                return 1;
        }

        return -1;
    }

    /// <summary>
    /// Every branch sets the same range, 10 to 240 with step 1. This matches the range
    /// GetTimeFromUI accepts.
    /// </summary>
    public void GetSliderMinMaxStep(CTLED_Pattern APattern) //For Advanced Lighting Control tune speed
    {
        switch (APattern)
        {
            case CTLED_Pattern.eCTLPwave:
                SldAuroraSpeed.Maximum1 = 240;
                SldAuroraSpeed.Minimum1 = 10;
                SldAuroraSpeed.Step1 = 1;
                break;
            case CTLED_Pattern.eCTLPPulsate:
                SldAuroraSpeed.Maximum1 = 240;
                SldAuroraSpeed.Minimum1 = 10;
                SldAuroraSpeed.Step1 = 1;
                break;

            case CTLED_Pattern.eCTLPIndividual:
                SldAuroraSpeed.Maximum1 = 240;
                SldAuroraSpeed.Minimum1 = 10;
                SldAuroraSpeed.Step1 = 1;
                break;

            case CTLED_Pattern.eCTLPLinear:
                SldAuroraSpeed.Maximum1 = 240;
                SldAuroraSpeed.Minimum1 = 10;
                SldAuroraSpeed.Step1 = 1;
                break;

            default:
                SldAuroraSpeed.Maximum1 = 240;
                SldAuroraSpeed.Minimum1 = 10;
                SldAuroraSpeed.Step1 = 1;
                break;
        }
    }
    /// <summary>
    /// Every pattern gives TimeSpeed 60. The slider is set with bUpdateUI held true, and the
    /// caller's flag is then put back.
    /// </summary>
    public void GetTiming(CTLED_Pattern APattern) //For Advanced Lighting Control tune speed
    {
        TimeSpeed = 60;
        switch (APattern)
        {
            case CTLED_Pattern.eCTLPwave:
                TimeSpeed = 60;
                break;
            case CTLED_Pattern.eCTLPPulsate:
                TimeSpeed = 60;
                break;
            case CTLED_Pattern.eCTLPIndividual:
                TimeSpeed = 60; 
                break;

            case CTLED_Pattern.eCTLPLinear:
                TimeSpeed = 60;
                break;
            default: break;
        }

        bool bUpdateLedUI = bUpdateUI;
        bUpdateUI = true;
        SldAuroraSpeed.Value1 = (int)TimeSpeed;
        bUpdateUI = bUpdateLedUI;
    }

    /// <summary>
    /// Does nothing unless gridLighting is visible. The covers are shown when the lighting is off,
    /// and also when the device reports that firmware needs updating even if the checkbox is on.
    /// They are hidden otherwise.
    /// </summary>
    private void UpdateOnOFFMode()
    {
        if (Visibility.Visible == gridLighting.Visibility)
        {
            CheckLightingMainPic();

            string strOnOff = (cbLEDONOFF.IsChecked == true) ? MalcolmUtil.GetResourceString("resStrOn") : MalcolmUtil.GetResourceString("resStrOff");
            cbLEDONOFF.Content = strOnOff;

            bool bOn = cbLEDONOFF.IsChecked == true;
            if (hidCtrl != null && hidCtrl.NeedFWUpdate())
            {
                // Uncheck cover if FW Update needed
                bOn = false;
            }
            rectCoverMultiband.Visibility = bOn ? Visibility.Collapsed : Visibility.Visible;
            rectCoverMultibandSL1.Visibility = bOn ? Visibility.Collapsed : Visibility.Visible;
            rectCoverKBProfileList.Visibility = bOn ? Visibility.Collapsed : Visibility.Visible;

            rectCoverMultibandSL3.Visibility = bOn ? Visibility.Collapsed : Visibility.Visible;
            rectCoverMultibandSL4.Visibility = bOn ? Visibility.Collapsed : Visibility.Visible;
            rectCoverMultibandkey1.Visibility = bOn ? Visibility.Collapsed : Visibility.Visible;
            rectCoverMultibandkey2.Visibility = bOn ? Visibility.Collapsed : Visibility.Visible;
        }
    }

    /// <summary>
    /// AddMyItem returns the row collection, which becomes tasks and is rebound to listBox1 on
    /// every call.
    /// </summary>
    private void InsertDatatoListBox(string name, string imagepath, System.Windows.Visibility VS)
    {
        profileRows.ImagePath = imagepath;
        tasks = profileRows.AddMyItem(name, profileRows.ImagePath, VS);
        listBox1.ItemsSource = tasks;
    }

    /// <summary>
    /// Adds a zone row carrying nTag as its tag, such as the numeric KeyZoneOptions value, and
    /// rebinds the zone list.
    /// </summary>
    private void InsertkeyZoneListBox(string name, UInt32 nTag)
    {
        tak1.ImagePath = string.Empty;
        keyZoneListBox = tak1.AddMyItemWithTag(name, nTag, tak1.ImagePath);
        listBoxKeyZone.ItemsSource = keyZoneListBox;
    }

    private void ClearKeyZoneListBox()
    {
        tak1.ImagePath = string.Empty;
        keyZoneListBox = tak1.DeleteAllMyItemDepentOnNumber();
        listBoxKeyZone.ItemsSource = keyZoneListBox;
    }

    /// <summary>
    /// Returns the resource path for a pattern's avatar. As a side effect it sets
    /// CurrentImageJPGName, which the save methods store as AvatarFileName. For the wave pattern
    /// the All zone gives Solo and other zones give Mood. Patterns not listed, such as Blink,
    /// return "" and leave CurrentImageJPGName as it was.
    /// </summary>
    private string GetAvatarImageWithPattern(int APattern)
    {
        string avatarimage = string.Empty;

        switch (APattern)
        {
            case (int)CTLED_Pattern.eCTLPLinear:
                avatarimage = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/Cycle.png";
                CurrentImageJPGName = "Cycle.png";
                break;

            case (int)CTLED_Pattern.eCTLPwave:
                if (GetKeyZoneOptionFromUI() == KeyZoneOptions.All)
                {
                    avatarimage = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_solo_off.png";
                    CurrentImageJPGName = "Solo.png";
                }
                else
                {
                    avatarimage = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_mood_off.png";
                    CurrentImageJPGName = "Mood.png";
                }
                break;

            case (int)CTLED_Pattern.eCTLPMorph:
                avatarimage = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_wave_off.png";
                CurrentImageJPGName = "Wave.png";
                break;

            case (int)CTLED_Pattern.eCTLPPulsate:
                avatarimage = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_radial_off.png";
                CurrentImageJPGName = "Pulsate.png";
                break;

            case (int)CTLED_Pattern.eCTLPIndirectC1:
                avatarimage = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_mood_off.png";
                CurrentImageJPGName = "Mood.png";
                break;

            case (int)CTLED_Pattern.eCTLPIndirectC2:
                avatarimage = "/ZalnoBex.SBConV1;component/Resources/Images/Lighting/but30_light_aurora_off.png";
                CurrentImageJPGName = "Aurora.png";
                break;
        }
        return avatarimage;
    }

    public void CheckLightingMainPic()
    {
    }

    /// <summary>
    /// Does nothing when hidCtrl is null. Otherwise it sends the new on/off state, marks the
    /// personal preset for saving, clears the key selection and re-decides the global or individual
    /// mode.
    /// </summary>
    private void btnLEDOnOff_Click(object sender, RoutedEventArgs e)
    {
        if (hidCtrl != null)
        {
            hidCtrl.SetKeyboardOnOff((cbLEDONOFF.IsChecked == true));
            bNeedToSavePersonal = true;
            ClearAllSelectedKeys();
            DecideGloabalOrIndividual();
        }
    }

    /// <summary>
    /// The choice follows the currentPattern field. For the wave pattern, global mode gives the
    /// Solo image and otherwise Mood. Patterns not listed leave CurrentProfileImage unchanged.
    /// </summary>
    public void ChoosingImageForProfileDepfendOnPattern(int LightingPattern)
    {
        switch (currentPattern)
        {
            case (int)CTLED_Pattern.eCTLPLinear:
                CurrentProfileImage = ImageCycle;
                break;
            case (int)CTLED_Pattern.eCTLPwave:
                if (hidCtrl.bGlobalPatternMode == true)
                {
                    CurrentProfileImage = ImageSolo;
                }
                else
                {
                    CurrentProfileImage = ImageMood;
                }
                break;

            case (int)CTLED_Pattern.eCTLPMorph:
                CurrentProfileImage = ImageWave;
                break;

            case (int)CTLED_Pattern.eCTLPPulsate:
                CurrentProfileImage = ImagePulsate;
                break;

            case (int)CTLED_Pattern.eCTLPIndirectC2:
                CurrentProfileImage = ImageAurora;
                break;

        }
    }

    private void btnProfiledelet_Click(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Slider values outside 10 to 240 fall back to 60. For example, 5 gives 60 and 240 stays 240.
    /// </summary>
    private UInt32 GetTimeFromUI()
    {
        int Value = (int)SldAuroraSpeed.Value1;

        if ((Value < 10) || 
            (Value > 240))
        {
            Value = 60;
        }

        return (UInt32)Value;
    }

    /// <summary>
    /// LoopLeft maps to eCTLPDRight and LoopRight to eCTLPDLeft, the same mapping LoopLeft_Click
    /// uses. If no direction button is checked, the result is eCTLPDLeft.
    /// </summary>
    private CTLED_PatternDirection GetWaveDirectionFromUI()
    {
        CTLED_PatternDirection nWaveDirection = CTLED_PatternDirection.eCTLPDLeft;

        if (RadioButton_LoopLeft.IsChecked == true)
        {
            nWaveDirection = CTLED_PatternDirection.eCTLPDRight;
        }
        else if (RadioButton_LoopRight.IsChecked == true)
        {
            nWaveDirection = CTLED_PatternDirection.eCTLPDLeft;
        }
        else if (RadioButton_LoopUp.IsChecked == true)
        {
            nWaveDirection = CTLED_PatternDirection.eCTLPDUp;
        }
        else if (RadioButton_LoopDown.IsChecked == true)
        {
            nWaveDirection = CTLED_PatternDirection.eCTLPDDown;
        }
        else if (RadioButton_Clockwise.IsChecked == true)
        {
            nWaveDirection = CTLED_PatternDirection.eCTLPDClockWise;
        }
        else if (RadioButton_AntiClockwise.IsChecked == true)
        {
            nWaveDirection = CTLED_PatternDirection.eCTLPDUpAntiClockWise;
        }

        return nWaveDirection;
    }

    /// <summary>
    /// Sends the wave pattern with bGlobalPatternMode false, default timing and no direction. It is
    /// the only pattern button that then calls SimulateIndividualKeyOnUI. At the end, the page's
    /// Cursor value taken at the start is assigned to Mouse.OverrideCursor.
    /// </summary>
    private void btnStaticPattern_Click(object sender, RoutedEventArgs e)
    {
        Cursor preCursor = Cursor;
        System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

        bNeedToSavePersonal = true;

        CTLED_Pattern CTLPattern = CTLED_Pattern.eCTLPwave;
        bool bDefaultTiming = true;
        CTLED_PatternDirection Direction = CTLED_PatternDirection.eCTLPDNone;
        hidCtrl.bGlobalPatternMode = false;
        hidCtrl.SetKeyboadPatternAllKey( false, CTLPattern, bDefaultTiming, Direction, /*bGlobalColor:*/true , 0 /*{alpha,r,g,b}*/, /*bUpdateUI:*/true);
        // activePatternindex always ends as Static. NumColorGroup is compared here but not
        // changed, unlike the Solo button, which sets it to 1.
        if (activePatternindex != ActivePatternIndex.Static || NumColorGroup != 7)
        {
            activePatternindex = ActivePatternIndex.Static;
        }

        GetColorFromHID();
        SimulateIndividualKeyOnUI();

        SavePersonalProfileIfNecessary();

        System.Windows.Input.Mouse.OverrideCursor = preCursor;
    }

    private void btnAuroraPattern_Click(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Sends the morph pattern in global mode. It uses the direction from the radio buttons and
    /// bDefaultTiming false, the only pattern button here that does not use default timing.
    /// </summary>
    private void btnWavePattern_Click(object sender, RoutedEventArgs e)
    {
        Cursor preCursor = Cursor;
        System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

        bNeedToSavePersonal = true;

        CTLED_Pattern CTLPattern = CTLED_Pattern.eCTLPMorph;
        CTLED_PatternDirection Direction = GetWaveDirectionFromUI();
        bool bDefaultTiming = false;

        hidCtrl.bGlobalPatternMode = true;
        hidCtrl.SetKeyboadPatternAllKey(false, CTLPattern, bDefaultTiming, Direction, /* bGlobalColor:*/true, /*{alpha,r,g,b}*/0, /*bUpdateUI:*/true);

        if (activePatternindex != ActivePatternIndex.Wave)
        {
            activePatternindex = ActivePatternIndex.Wave;
        }

        GetColorFromHID();

        SavePersonalProfileIfNecessary();

        System.Windows.Input.Mouse.OverrideCursor = preCursor;
    }

    /// <summary>
    /// Pulsate in global mode with default timing and no direction, then reads the colours back and
    /// saves the personal preset if needed.
    /// </summary>
    private void btnPulsatePattern_Click(object sender, RoutedEventArgs e)
    {
        Cursor preCursor = Cursor;
        System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

        bNeedToSavePersonal = true;

        CTLED_Pattern CTLPattern = CTLED_Pattern.eCTLPPulsate;
        bool bDefaultTiming = true;
        CTLED_PatternDirection Direction = CTLED_PatternDirection.eCTLPDNone;

        hidCtrl.bGlobalPatternMode = true;
        hidCtrl.SetKeyboadPatternAllKey(false, CTLPattern, bDefaultTiming, Direction, /* bGlobalColor:*/true, /*{alpha,r,g,b}*/0, /*bUpdateUI:*/true);

        if (activePatternindex != ActivePatternIndex.Pulsate)
        {
            activePatternindex = ActivePatternIndex.Pulsate;
        }

        GetColorFromHID();

        SavePersonalProfileIfNecessary();

        System.Windows.Input.Mouse.OverrideCursor = preCursor;
    }

    /// <summary>
    /// Blink in global mode with default timing and no direction. It follows the same sequence as
    /// the pulsate button.
    /// </summary>
    private void btnBlinkPattern_Click(object sender, RoutedEventArgs e)
    {
        Cursor preCursor = Cursor;
        System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

        bNeedToSavePersonal = true;

        CTLED_Pattern CTLPattern = CTLED_Pattern.eCTLPBlink;
        bool bDefaultTiming = true;
        CTLED_PatternDirection Direction = CTLED_PatternDirection.eCTLPDNone;

        hidCtrl.bGlobalPatternMode = true;
        hidCtrl.SetKeyboadPatternAllKey(false, CTLPattern, bDefaultTiming, Direction, /* bGlobalColor:*/true, /*{alpha,r,g,b}*/0, /*bUpdateUI:*/true);

        if (activePatternindex != ActivePatternIndex.Blink)
        {
            activePatternindex = ActivePatternIndex.Blink;
        }

        GetColorFromHID();

        SavePersonalProfileIfNecessary();

        System.Windows.Input.Mouse.OverrideCursor = preCursor;
    }

    private void btnMorphPattern_Click(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Linear pattern in global mode with default timing. The active pattern becomes ColourCycle.
    /// </summary>
    private void btnCyclePattern_Click(object sender, RoutedEventArgs e)
    {
        Cursor preCursor = Cursor;
        System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

        bNeedToSavePersonal = true;

        CTLED_Pattern CTLPattern = CTLED_Pattern.eCTLPLinear;
        bool bDefaultTiming = true;
        CTLED_PatternDirection Direction = CTLED_PatternDirection.eCTLPDNone;

        hidCtrl.bGlobalPatternMode = true;
        hidCtrl.SetKeyboadPatternAllKey(false, CTLPattern, bDefaultTiming, Direction, /* bGlobalColor:*/true, /*{alpha,r,g,b}*/0, /*bUpdateUI:*/true);
      
        if (activePatternindex != ActivePatternIndex.ColourCycle)
        {
            activePatternindex = ActivePatternIndex.ColourCycle;
        }

        GetColorFromHID();

        SavePersonalProfileIfNecessary();

        System.Windows.Input.Mouse.OverrideCursor = preCursor;
    }
    
    /// <summary>
    /// Sends the wave pattern in global mode and clears bSetIndividualKeys. The solo colour is read
    /// from hidCtrl only after the pattern is sent, then shown in rtlfillSolo and stored in
    /// df.SoloColor. The active pattern becomes Static with one colour group.
    /// </summary>
    private void btnSoloPattern_Click(object sender, RoutedEventArgs e)
    {
        Cursor preCursor = Cursor;
        System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

        bNeedToSavePersonal = true;
        bSetIndividualKeys = false;
        CTLED_Pattern CTLPattern = CTLED_Pattern.eCTLPwave;
        bool bDefaultTiming = true;
        CTLED_PatternDirection Direction = CTLED_PatternDirection.eCTLPDNone;
        hidCtrl.bGlobalPatternMode = true;
        hidCtrl.SetKeyboadPatternAllKey(false, CTLPattern, bDefaultTiming, Direction, /* bGlobalColor:*/true, /*{alpha,r,g,b}*/0, /*bUpdateUI:*/true);

        byte alpha = hidCtrl.KBSoloAlpha0;
        byte red = hidCtrl.KBSoloRed0;
        byte green = hidCtrl.KBSoloGreen0;
        byte blue = hidCtrl.KBSoloBlue0;

        System.Windows.Media.Color displayColor = new System.Windows.Media.Color();
        displayColor = System.Windows.Media.Color.FromArgb(alpha, red, green, blue);

        rtlfillSolo.Fill = new SolidColorBrush(displayColor);
        // Color.ToString gives "#AARRGGBB" and ConvertFromString parses it back, so df.SoloColor
        // gets the same ARGB values as displayColor.
        df.SoloColor = (Color)System.Windows.Media.ColorConverter.ConvertFromString(displayColor.ToString());

        if (activePatternindex != ActivePatternIndex.Static || NumColorGroup != 1)
        {
            activePatternindex = ActivePatternIndex.Static;
            NumColorGroup = 1;
        }

        GetColorFromHID();

        SavePersonalProfileIfNecessary();

        System.Windows.Input.Mouse.OverrideCursor = preCursor;
    }

    private void LoopLeft_Click(object sender, RoutedEventArgs e)
    {
        // Passes eCTLPDRight for the left-loop button, the same mapping GetWaveDirectionFromUI
        // uses for RadioButton_LoopLeft.
        ChangeWaveDirection(CTLED_PatternDirection.eCTLPDRight);
    }
}
}
