/*
 * Drives a WPF lighting page for the keyboard device held in Global.Instance. The constructor
 * reads the device's live LED config and turns it into a short list of LEDPresetInfo entries, each
 * with per-effect frequency colours. It selects the row that matches the device, then fills the
 * keyzone list, the colour labels and the layout images. Radio-button and list-box handlers later
 * change device.IndividualLED flags, the highlighted labels and the cover rectangles, and picking
 * a profile row pushes its preset and individual-LED state to the device. The methods share
 * device, listDeviceLEDProfiles, keyZoneListBox, selecteditem and Global.Instance.CurrentKeyzone,
 * so keyzone and profile setup must run before the handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.HIDMgr;
using ZalnoBex.UI.Framework.Defaults;
using Talrerio.Platform.Devices.Models.Lighting;
using ZalnoBex.SBConV1.Library;
using Talrerio.Platform.Profiles.Lighting.JsonOnly;
using LEDPresetInfo = Talrerio.Platform.Devices.Models.Lighting.LEDPresetInfo;


namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// Interaction logic for KeyboardLightingMenuPage.xaml
    /// </summary>
    public partial class KeyboardLightingMenuPage : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Order matters here. Named elements exist only after InitializeComponent, the profile
        /// list must be empty before UpdateDeviceProfiles appends to it, and device must be set
        /// before any method that reads it. The steps after the Global.Instance.isfalse check are
        /// skipped when that flag is set: keyzones, item sources, DataContext, colour labels and
        /// keyboard layout. On that path the page keeps its XAML defaults for all of them.
        /// </summary>
        public KeyboardLightingMenuPage()
        {
            // Creates the XAML elements; fields such as btnAddProfile, listBox and tbSoloColor are
            // null until this call has run.
            this.InitializeComponent();

            // Emptied so the entries that createCurrentProfile appends during UpdateDeviceProfiles
            // are the only ones searched and matched.
            this.listDeviceLEDProfiles.Clear();
            // These two calls run before device and profileManager are assigned below.
            this.unselectmotion();
            this.unselectMProfile();

            // profileManager comes from the shared ProfileManagerPool, keyed by the same current
            // device that the next line caches in device.
            profileManager = ProfileManagerPool.Instance.GetProfileManager(Global.Instance.CurrentDevice);
            device = Global.Instance.CurrentDevice;
            // Holds the PID of the device that was current at construction; nothing in this page
            // refreshes it if Global.Instance.CurrentDevice changes later.
            this.uPID = device.Data.PID;
            // Builds listDeviceLEDProfiles from the device's live LED config and selects the matching
            // row. It runs before the early return, so it happens on both paths.
            UpdateDeviceProfiles();
            // Every new page starts with isDocumentSaved false.
            isDocumentSaved = false;
            // The add-profile tooltip text comes from xmlMgr. It uses key "aMsg12" when the device
            // supports shared commands or is an SC device, and "tk_add" otherwise.
            if (device.DeviceOption.IsSupportSharedCommands || device.IsSCDevice)
            {
                this.btnAddProfile.ToolTip = xmlMgr.GetString("aMsg12");
            }
            else
            {
                this.btnAddProfile.ToolTip = xmlMgr.GetString("tk_add");
            }

            // Runs on both paths, before the isfalse check.
            ChangeTextFromCSVFile();
            // When Global.Instance.isfalse is set the constructor stops here. listBox and
            // listBoxKeyZone then get no ItemsSource, and DataContext stays unset.
            if (Global.Instance.isfalse)
            {
                return;
            }
            // SC devices never get the add button made visible here; it keeps whatever visibility
            // the XAML gives it.
            if (!device.IsSCDevice)
            {
                this.btnAddProfile.Visibility = Visibility.Visible;
            }
            // Must run before the colour loop below, which reads the static LEDPresetInfo.RGB for
            // the no-colour label.
            LEDPresetInfo.InitAll(Global.Instance.CurrentDevice);
            #region "Different Keyzone model is here"

            // Both branches run the same two steps. LEDEffectsBasedOnKeyzone makes keyzone 0 the
            // current keyzone and fills keyZoneListBox. EffectsBasedOn then rebuilds the same list
            // for CurrentKeyzone's id, which is 0 when the first call succeeded. If the device has
            // no keyzone 0, CurrentKeyzone keeps whatever value Global held before.
            if (Global.Instance.CurrentDevice.DevTypeName == "sbaxxon")
            {
                LEDEffectsBasedOnKeyzone();
                if (Global.Instance.CurrentKeyzone != null)
                {
                    EffectsBasedOn(Global.Instance.CurrentKeyzone.Tag.id);
                }
            }
            else
            {

                LEDEffectsBasedOnKeyzone();
                if (Global.Instance.CurrentKeyzone != null)
                {
                    EffectsBasedOn(Global.Instance.CurrentKeyzone.Tag.id);
                }
            }
            #endregion
            // listBox shows the tasks collection and listBoxKeyZone the keyZoneListBox rows.
            // DataContext is this page, so XAML bindings resolve against its properties and its
            // PropertyChanged event.
            this.listBox.ItemsSource = this.tasks;
            this.listBoxKeyZone.ItemsSource = this.keyZoneListBox;
            this.DataContext = this;
            #region Color
            // Walks every entry of Constants.ColorlList and sets the two colour labels.
            // tbSoloColor takes its localized text and colour from the entry chosen by device
            // type: ids "1" and "7" for "blaster ssk", "1001" for "blasterxssk", "1011" for
            // "sbaxxon". When more than one matching entry is present, the one later in the list
            // decides the label.
            foreach (var item in Constants.ColorlList)
            {
                if (item["id"].ToString() == "0")
                {
                    // The label's text is the id itself, "0", not a localized string; tbSoloColor
                    // below shows xmlMgr.GetString of its id instead.
                    tbNoDefColor.Text = item["id"].ToString();
                    // ConvertToColorFromHex turns hex text into a Color for the brush; the page
                    // uses the same helper for every swatch and label colour.
                    tbNoDefColor.Foreground = new SolidColorBrush((ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(LEDPresetInfo.RGB)));
                    continue;
                }
                // For "blaster ssk", both id "1" and id "7" write tbSoloColor, so whichever of the
                // two comes later in ColorlList sets the final text and colour.
                if (Global.Instance.CurrentDevice.DevTypeName == "blaster ssk")
                {
                    if (item["id"].ToString() == "1")
                    {
                        tbSoloColor.Text = xmlMgr.GetString(item["id"].ToString());

                        tbSoloColor.Foreground =
                             new SolidColorBrush((ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(item["color"].ToString())));

                        // continue skips the remaining type checks for this entry. Id "7" has no
                        // continue, but the later checks cannot match a "blaster ssk" device.
                        continue;
                    }
                    if (item["id"].ToString() == "7")
                    {
                        tbSoloColor.Text = xmlMgr.GetString(item["id"].ToString());
                        tbSoloColor.Foreground =
                             new SolidColorBrush((ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(item["color"].ToString())));

                    }
                }
                // "blasterxssk" uses only id "1001"; once it is set, continue moves on to the next
                // entry.
                if (Global.Instance.CurrentDevice.DevTypeName == "blasterxssk")
                {
                    if (item["id"].ToString() == "1001")
                    {
                        tbSoloColor.Text = xmlMgr.GetString(item["id"].ToString());
                        tbSoloColor.Foreground =
                             new SolidColorBrush((ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(item["color"].ToString())));

                        continue;
                    }

                }
                // Type and id are checked together, so for any device type other than the three
                // named here tbSoloColor keeps its XAML text and colour.
                if (item["id"].ToString() == "1011" && Global.Instance.CurrentDevice.DevTypeName == "sbaxxon")
                {
                    tbSoloColor.Text = xmlMgr.GetString(item["id"].ToString());
                    tbSoloColor.Foreground =
                         new SolidColorBrush((ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(item["color"].ToString())));
                }

            }
            #endregion
            // The country mapping runs first, and the device-type blocks below override it. For
            // "blasterxssk", every DE_ and ND_ element is collapsed and
            // DN_CTKEYBOARD_LEDIndex_Logo_Frame is shown, whatever CountryCode is.
            // L_DE_CTKEYBOARD_LEDIndex_Logo_Frame keeps the value the mapping gave it.
            countryspecificKeyboardLayoutMapping();
            if (device.DevTypeName == "blasterxssk")
            {
                DE_Keyboard.Visibility = Visibility.Collapsed;
                DE_KeyFace.Visibility = Visibility.Collapsed;
                DE_KeyBack.Visibility = Visibility.Collapsed;
                DE_KeyboardImage.Visibility = Visibility.Collapsed;
                DN_CTKEYBOARD_LEDIndex_Logo_Frame.Visibility = Visibility.Visible;
                EN_Keyboard.Visibility = Visibility.Collapsed;
                KeyBack.Visibility = Visibility.Collapsed;
                KeyFace.Visibility = Visibility.Collapsed;
                ProfileImgae2.Visibility = Visibility.Collapsed;
                ND_Keyboard.Visibility = Visibility.Collapsed;
                ND_KeyBack.Visibility = Visibility.Collapsed;
                ND_KeyFace.Visibility = Visibility.Collapsed;
                ND_KeyboardImage.Visibility = Visibility.Collapsed;
                L_CTKEYBOARD_LEDIndex_Logo_Frame.Visibility = Visibility.Collapsed;
                L_DN_CTKEYBOARD_LEDIndex_Logo_Frame.Visibility = Visibility.Collapsed;
            }
            else
            {
                // For every other device type this makes L_CTKEYBOARD_LEDIndex_Logo_Frame visible,
                // even where the country case left it collapsed, as case 1003 does.
                L_CTKEYBOARD_LEDIndex_Logo_Frame.Visibility = Visibility.Visible;
            }
            // "blaster ssk" also hides the four ND_ elements, so country 1003's ND_ layout never
            // stays visible for that type.
            if ((device.DevTypeName == "blaster ssk"))
            {
                ND_Keyboard.Visibility = Visibility.Collapsed;
                ND_KeyBack.Visibility = Visibility.Collapsed;
                ND_KeyFace.Visibility = Visibility.Collapsed;
                ND_KeyboardImage.Visibility = Visibility.Collapsed;
            }
        }

        //Connect with the three parts of UserControl."Profiles","Keyzone" and "Reset to default"

        #region "LEDEffectsBasedOnKeyzone"
        private void LEDEffectsBasedOnKeyzone()
        {
            // Without keyzones the method logs, calls switchEffect(0) and returns, leaving
            // CurrentKeyzone, Mode and keyZoneListBox untouched. Otherwise it looks for a zone
            // whose Tag.id is 0, and the first such zone in KeyzoneInfo is used.
            if (device.KeyzoneInfo.Count > 0)
            {
                Keyzone keyzone = null;
                //1.Get LED effect from keyzone0 as default LED effect
                foreach (var kz in device.KeyzoneInfo)
                {
                    if (kz.Tag.id == 0)
                    {
                        keyzone = kz;
                        break;
                    }
                }
                // No zone has id 0, so the method logs and stops before any shared state changes.
                if (keyzone == null)
                {
                    Talrerio.Diagnostics.Log.Error("Keyzone is not found. Just end the operation for an exception.");
                    return;
                }
                // CurrentKeyzone and Mode live on the Global singleton, so every later reader sees
                // keyzone 0 after this call. Readers include the constructor, InitColor and
                // listBox_OnSelectionChanged.
                Global.Instance.CurrentKeyzone = keyzone;
                Global.Instance.Mode = keyzone.Tag.type;
                // Cleared before refilling, so calling this again gives one row per zone instead
                // of duplicates.
                keyZoneListBox.Clear();
                // On "MacOSX", zones named "logo", "Logo" or "2/3" get no row; on any other osName
                // every zone is listed. Example: zones with ids 0, 1 and 2, where zone 1 is named
                // "logo", give rows for 0 and 2 on MacOSX and all three rows elsewhere.
                if (device.PlatformInfo.osName == "MacOSX")
                {
                    foreach (var kz in device.KeyzoneInfo)
                    {
                        if (kz.Tag.name == "logo" || kz.Tag.name == "Logo" || kz.Tag.name == "2/3")
                        {
                            continue;
                        }

                        //2.Get key zone list for presentation of key mapping. (setting button on later part)  
                        String kzName = kz.Tag.name;
                        // The attributes always come from keyzone 0 and the current preset's
                        // Effect, and are indexed by each zone's Tag.id, so the array needs an
                        // entry for every id. Example: ids 0, 1 and 2 read attributes[0], [1] and
                        // [2], and a row is enabled when its entry's enabled field is 1. This
                        // needs device.CurrentLEDPreset to hold a preset.
                        LedPointAttributes[] attributes = keyzone.EffectToAttributes(device.CurrentLEDPreset.Value.Effect);
                        keyZoneListBox.Add(new Task1() { id = kz.Tag.id, name = kzName, enabled = (attributes[kz.Tag.id].enabled == 1) ? true : false });
                        // Scrolls only when listBoxKeyZone already has a selected item, keeping
                        // that item in view while rows are added.
                        if (listBoxKeyZone.SelectedItem != null)
                            listBoxKeyZone.ScrollIntoView(listBoxKeyZone.SelectedItem);

                    }
                }
                else
                {
                    foreach (var kz in device.KeyzoneInfo)
                    {
                        String kzName = kz.Tag.name;
                        LedPointAttributes[] attributes = keyzone.EffectToAttributes(device.CurrentLEDPreset.Value.Effect);
                        // Same row building as the MacOSX branch, but no zone name is skipped.
                        keyZoneListBox.Add(new Task1() { id = kz.Tag.id, name = kzName, enabled = (attributes[kz.Tag.id].enabled == 1) ? true : false });
                        if (listBoxKeyZone.SelectedItem != null)
                            listBoxKeyZone.ScrollIntoView(listBoxKeyZone.SelectedItem);

                    }
                }

            }
            else
            {
                Talrerio.Diagnostics.Log.Error("No Keyzone information is formulated. Just return for an exception");
                // switchEffect(0) collapses the speed grid and EN_Keyboard and shows every cover
                // rectangle.
                this.switchEffect(0);
                return;
            }


        }
        #endregion
        #region Keyboard Layout
        /// <summary>
        /// Picks which keyboard images are visible from device.CountryCode. Only codes 1000, 1001
        /// and 1003 change anything; any other code leaves every DE_ and ND_ element as it was.
        /// </summary>
        private void countryspecificKeyboardLayoutMapping()
        {

            // Collapsed first, so it ends visible only where a case below turns it back on. With a
            // null device or an unlisted code it stays collapsed.
            L_CTKEYBOARD_LEDIndex_Logo_Frame.Visibility = Visibility.Collapsed;
            if (device == null)
                return;
            // FindName returns null when no element carries that name, so each of these names must
            // exist in the XAML. Otherwise setting Visibility below throws NullReferenceException.
            UIElement uiromanDESKB = (UIElement)this.FindName("DE_Keyboard");
            UIElement uiromanXXDESKB = (UIElement)this.FindName("DE_KeyBack");

            UIElement uiromanEschfarbe = (UIElement)this.FindName("DE_KeyFace");
            UIElement uiromanKeyboardDE = (UIElement)this.FindName("DE_KeyboardImage");
            UIElement uiromanAdditionalDE = (UIElement)this.FindName("DN_CTKEYBOARD_LEDIndex_Logo_Frame");

            UIElement uiromanDNKeyboard = (UIElement)this.FindName("ND_Keyboard");
            UIElement uiromanDNKeyBack = (UIElement)this.FindName("ND_KeyBack");
            UIElement uiromanDNKeyFace = (UIElement)this.FindName("ND_KeyFace");
            UIElement uiromanDNKeyboardImage = (UIElement)this.FindName("ND_KeyboardImage");

            switch (device.CountryCode)
            {
                case 1000:
                    // 1000 shows DE_KeyFace and DE_KeyboardImage. It hides DE_KeyBack,
                    // DE_Keyboard, DN_CTKEYBOARD_LEDIndex_Logo_Frame and all four ND_ elements.
                    uiromanEschfarbe.Visibility = Visibility.Visible;
                    uiromanKeyboardDE.Visibility = Visibility.Visible;
                    uiromanXXDESKB.Visibility = Visibility.Collapsed;
                    uiromanDESKB.Visibility = Visibility.Collapsed;
                    uiromanAdditionalDE.Visibility = Visibility.Collapsed;

                    uiromanDNKeyboard.Visibility = Visibility.Collapsed;
                    uiromanDNKeyBack.Visibility = Visibility.Collapsed;
                    uiromanDNKeyFace.Visibility = Visibility.Collapsed;
                    uiromanDNKeyboardImage.Visibility = Visibility.Collapsed;
                    # region "Danish Language Keymap"
                    // For "blasterxssk" the DE logo frame is shown and the DN one hidden; any
                    // other type gets L_CTKEYBOARD_LEDIndex_Logo_Frame instead. Case 1001 repeats
                    // the same split.
                    if (device.DevTypeName == "blasterxssk")
                    {
                        L_DN_CTKEYBOARD_LEDIndex_Logo_Frame.Visibility = Visibility.Collapsed;
                        L_DE_CTKEYBOARD_LEDIndex_Logo_Frame.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        L_CTKEYBOARD_LEDIndex_Logo_Frame.Visibility = Visibility.Visible;
                    }
                    #endregion
                    break;
                case 1001:
                    // 1001 is the mirror of 1000 within the DE_ set. DE_KeyBack, DE_Keyboard and
                    // the DN logo frame are shown, while DE_KeyFace and DE_KeyboardImage are
                    // hidden.
                    uiromanEschfarbe.Visibility = Visibility.Collapsed;
                    uiromanKeyboardDE.Visibility = Visibility.Collapsed;
                    uiromanXXDESKB.Visibility = Visibility.Visible;
                    uiromanDESKB.Visibility = Visibility.Visible;
                    uiromanAdditionalDE.Visibility = Visibility.Visible;

                    uiromanDNKeyboard.Visibility = Visibility.Collapsed;
                    uiromanDNKeyBack.Visibility = Visibility.Collapsed;
                    uiromanDNKeyFace.Visibility = Visibility.Collapsed;
                    uiromanDNKeyboardImage.Visibility = Visibility.Collapsed;
                    #region "German Language Keymap"
                    if (device.DevTypeName == "blasterxssk")
                    {
                        L_DN_CTKEYBOARD_LEDIndex_Logo_Frame.Visibility = Visibility.Collapsed;
                        L_DE_CTKEYBOARD_LEDIndex_Logo_Frame.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        L_CTKEYBOARD_LEDIndex_Logo_Frame.Visibility = Visibility.Visible;
                    }
                    #endregion
                    break;
                case 1003:

                    // 1003 hides every DE_ element, including the DN logo frame, and shows the
                    // four ND_ elements.
                    uiromanEschfarbe.Visibility = Visibility.Collapsed;
                    uiromanKeyboardDE.Visibility = Visibility.Collapsed;
                    uiromanXXDESKB.Visibility = Visibility.Collapsed;
                    uiromanDESKB.Visibility = Visibility.Collapsed;
                    uiromanAdditionalDE.Visibility = Visibility.Collapsed;
                    uiromanDNKeyboard.Visibility = Visibility.Visible;
                    uiromanDNKeyBack.Visibility = Visibility.Visible;
                    uiromanDNKeyFace.Visibility = Visibility.Visible;
                    uiromanDNKeyboardImage.Visibility = Visibility.Visible;
                    #region "Nordic Language Keymap"
                    // Already collapsed at the top of the method; set again here, so this case
                    // leaves it hidden for every device type.
                    L_CTKEYBOARD_LEDIndex_Logo_Frame.Visibility = Visibility.Collapsed;
                    #endregion
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Highlight motions Globel
        //Function is for slecting Motions
        public void selectmotion()
        {
            // Mirrors the device's current motion on the global pattern radios. MotionIndex 0 to 4
            // checks Solo, Wave, Cycle, Pulsate or Aurora and paints that label white
            // (255,255,255) and the other four dark grey (49,49,49). Any other index changes no
            // check and no colour, but the Tags below are still reset.
            int motionIndex = device.CurrentLEDPreset.Value.MotionIndex;
            // Each Tag is set to the pattern's position, the same numbers MotionIndex uses in the
            // switch.
            SoloPattern.Tag = 0;
            WavePattern.Tag = 1;
            CyclePattern.Tag = 2;
            PulsatePattern.Tag = 3;
            AuroraPattern.Tag = 4;

            switch (motionIndex)
            {
                case 0:
                    SoloPattern.IsChecked = true;
                    // Only the Solo case records the current preset's id in the "SOLO"
                    // individual-LED entry, so device.IndividualLED must contain that key whenever
                    // MotionIndex is 0.
                    device.IndividualLED["SOLO"].Tag = device.CurrentLEDPreset.Value.id;
                    tbGlobalSolo.Foreground =
                        new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                    tbGlobalWave.Foreground =
                        new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalCycle.Foreground =
                       new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalPulsate.Foreground =
                      new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalAurora.Foreground =
                      new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    break;
                case 1:
                    WavePattern.IsChecked = true;
                    tbGlobalWave.Foreground =
                        new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                    tbGlobalSolo.Foreground =
                        new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalCycle.Foreground =
                       new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalPulsate.Foreground =
                      new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalAurora.Foreground =
                      new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    break;
                case 2:
                    CyclePattern.IsChecked = true;
                    tbGlobalCycle.Foreground =
                        new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                    tbGlobalSolo.Foreground =
                        new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalWave.Foreground =
                       new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalPulsate.Foreground =
                      new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalAurora.Foreground =
                      new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    break;
                case 3:
                    PulsatePattern.IsChecked = true;
                    tbGlobalPulsate.Foreground =
                        new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                    tbGlobalSolo.Foreground =
                        new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalWave.Foreground =
                       new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalCycle.Foreground =
                      new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalAurora.Foreground =
                      new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    break;
                case 4:
                    AuroraPattern.IsChecked = true;
                    tbGlobalAurora.Foreground =
                        new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                    tbGlobalSolo.Foreground =
                        new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalWave.Foreground =
                       new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalCycle.Foreground =
                      new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalPulsate.Foreground =
                      new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    break;
            }

        }
        #endregion
        #region To Select Profiles
        //Highlight details of profiles
        public void selectmotion1(string motionIndex)
        {
            //for check background color
            foreach (var personalLed in device.IndividualLED)
            {
                // Only the matching key is enabled and every other entry is cleared. If no key
                // matches, every entry is cleared. An unknown motionIndex changes no UI below, but
                // still updates the flags.
                if (personalLed.Key == motionIndex)
                {
                    personalLed.Value.Enabled = true;
                    continue;
                }
                else
                {
                    if (device.IndividualLED != null)
                        personalLed.Value.Enabled = false;
                }
            }

            // Each case checks one individual-motion radio and sets the labels and cover
            // rectangles. PULSATE and DEFAULT hide all eight covers, linPath and gridDirection.
            // SOLO shows the covers and linPath and hides gridDirection.
            switch (motionIndex)
            {
                case "SOLO":

                    // Checking IndivSoloPattern changes only the radio; the flags were already set
                    // by the loop above.
                    IndivSoloPattern.IsChecked = true;
                    // selecteditem is the profile row saved by listBox_OnSelectionChanged. On row
                    // 0 the three individual labels are dimmed to dark grey; on any other row they
                    // are white. Both branches set the same covers.
                    if (selecteditem.ToString() == "0" && motionIndex == "SOLO")
                    {
                        tbIndivPulsate.Foreground =
                            new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                        IndivSoloPatternTxt.Foreground =
                         new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                        tbIndivFollowGlobal.Foreground =
                           new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                        rectCoverMultiband.Visibility = Visibility.Visible;
                        rectCoverMultibandkey1.Visibility = Visibility.Visible;
                        rectCoverMultibandkey2.Visibility = Visibility.Visible;
                        rectCoverMultibandSL4.Visibility = Visibility.Visible;
                        rectCoverIndivMotion.Visibility = Visibility.Visible;
                        rectCoverMultibandSL3.Visibility = Visibility.Visible;
                        rectCoverMultibandSL1.Visibility = Visibility.Visible;
                        rectCoverKBProfileList.Visibility = Visibility.Visible;
                        // linPath is looked up by name on every call. If no element has that name,
                        // FindName gives null and setting Visibility throws.
                        System.Windows.Shapes.Path linePath = (System.Windows.Shapes.Path)this.FindName("linPath");
                        linePath.Visibility = Visibility.Visible;
                        gridDirection.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        tbIndivPulsate.Foreground =
                            new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));

                        IndivSoloPatternTxt.Foreground =
                          new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                        tbIndivFollowGlobal.Foreground =
                          new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                        rectCoverMultiband.Visibility = Visibility.Visible;
                        rectCoverMultibandkey1.Visibility = Visibility.Visible;
                        rectCoverMultibandkey2.Visibility = Visibility.Visible;
                        rectCoverMultibandSL4.Visibility = Visibility.Visible;
                        rectCoverIndivMotion.Visibility = Visibility.Visible;
                        rectCoverMultibandSL3.Visibility = Visibility.Visible;
                        rectCoverMultibandSL1.Visibility = Visibility.Visible;
                        rectCoverKBProfileList.Visibility = Visibility.Visible;
                        System.Windows.Shapes.Path linePath = (System.Windows.Shapes.Path)this.FindName("linPath");
                        linePath.Visibility = Visibility.Visible;
                        gridDirection.Visibility = Visibility.Collapsed;
                    }
                    // Tag is overwritten with the string "SOLO" here, and PulsatePattern's Tag with
                    // "PULSATE" below. selectmotion puts integers back.
                    SoloPattern.Tag = motionIndex;
                    break;
                case "PULSATE":
                    // Pulsate is the only lit label; every cover rectangle and linPath is hidden.
                    IndivPulsatePattern.IsChecked = true;
                    tbIndivPulsate.Foreground =
                        new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                    IndivSoloPatternTxt.Foreground =
                          new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbIndivFollowGlobal.Foreground =
                       new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    rectCoverMultiband.Visibility = Visibility.Collapsed;
                    rectCoverMultibandkey1.Visibility = Visibility.Collapsed;
                    rectCoverMultibandkey2.Visibility = Visibility.Collapsed;
                    rectCoverMultibandSL4.Visibility = Visibility.Collapsed;
                    rectCoverIndivMotion.Visibility = Visibility.Collapsed;
                    rectCoverMultibandSL3.Visibility = Visibility.Collapsed;
                    rectCoverMultibandSL1.Visibility = Visibility.Collapsed;
                    rectCoverKBProfileList.Visibility = Visibility.Collapsed;
                    System.Windows.Shapes.Path linePath1 = (System.Windows.Shapes.Path)this.FindName("linPath");
                    linePath1.Visibility = Visibility.Collapsed;
                    gridDirection.Visibility = Visibility.Collapsed;
                    // PulsatePattern.Tag becomes "PULSATE", the string that
                    // RadioButton_MotionChanged matches in its own PULSATE case.
                    PulsatePattern.Tag = motionIndex;
                    break;
                // DEFAULT lights the follow-global label and hides the covers like PULSATE, but
                // leaves every Tag unchanged.
                case "DEFAULT":
                    IndivFollowGlobalPattern.IsChecked = true;
                    tbIndivFollowGlobal.Foreground =
                     new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                    tbIndivPulsate.Foreground =
                      new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    IndivSoloPatternTxt.Foreground =
                        new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    rectCoverMultiband.Visibility = Visibility.Collapsed;
                    rectCoverMultibandkey1.Visibility = Visibility.Collapsed;
                    rectCoverMultibandkey2.Visibility = Visibility.Collapsed;
                    rectCoverMultibandSL4.Visibility = Visibility.Collapsed;
                    rectCoverIndivMotion.Visibility = Visibility.Collapsed;
                    rectCoverMultibandSL3.Visibility = Visibility.Collapsed;
                    rectCoverMultibandSL1.Visibility = Visibility.Collapsed;
                    rectCoverKBProfileList.Visibility = Visibility.Collapsed;
                    System.Windows.Shapes.Path linePath2 = (System.Windows.Shapes.Path)this.FindName("linPath");
                    linePath2.Visibility = Visibility.Collapsed;
                    gridDirection.Visibility = Visibility.Collapsed;
                    break;
            }
        }
        #endregion
        #region TO Change RadioButton Selector
        // Change the selection 
        private void RadioButton_IndividualMotionChanged(object sender, RoutedEventArgs e)
        {
            // sender must be a RadioButton whose Tag is set; with any other sender radioButton is
            // null and the Tag read throws. The Tag text picks SOLO, PULSATE or DEFAULT.
            RadioButton radioButton = sender as RadioButton;
            foreach (var personalLed in device.IndividualLED)
            {
                // The return sits inside the loop, so for "SOLO" the flags are all set on the
                // first pass: SOLO is enabled and the rest are cleared. With an empty IndividualLED
                // the loop body never runs. "SOLO" then falls to the switch, which has no case for
                // it, so only UpdateDeviceUI runs.
                if (radioButton.Tag.ToString() == "SOLO")
                {
                    // Enables only the "SOLO" entry; every other key is switched off, including
                    // any beyond the three named ones.
                    foreach (var led in device.IndividualLED)
                        led.Value.Enabled = led.Key == "SOLO";
                    // The SOLO path lights all three labels white and shows every cover and
                    // linPath. selectmotion1's SOLO case differs: it dims the labels when profile
                    // row 0 is selected.
                    tbIndivPulsate.Foreground =
                        new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                    IndivSoloPatternTxt.Foreground =
                         new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                    tbIndivFollowGlobal.Foreground =
                         new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                    rectCoverMultiband.Visibility = Visibility.Visible;
                    rectCoverMultibandkey1.Visibility = Visibility.Visible;
                    rectCoverMultibandkey2.Visibility = Visibility.Visible;
                    rectCoverMultibandSL4.Visibility = Visibility.Visible;
                    rectCoverIndivMotion.Visibility = Visibility.Visible;
                    rectCoverMultibandSL3.Visibility = Visibility.Visible;
                    rectCoverMultibandSL1.Visibility = Visibility.Visible;
                    rectCoverKBProfileList.Visibility = Visibility.Visible;
                    System.Windows.Shapes.Path linePath = (System.Windows.Shapes.Path)this.FindName("linPath");
                    linePath.Visibility = Visibility.Visible;
                    gridDirection.Visibility = Visibility.Collapsed;
                    // Brushes.White is the same colour as the brush set a few lines earlier for
                    // this label.
                    IndivSoloPatternTxt.Foreground = Brushes.White;
                    // UpdateDeviceUI runs before the early return, so the SOLO path refreshes too.
                    UpdateDeviceUI();
                    return;
                }
                else if (radioButton.Tag.ToString() == "PULSATE")
                {
                    // Every entry is switched on here, but selectmotion1("PULSATE") below sets the
                    // flags again. It enables PULSATE and clears the other entries.
                    personalLed.Value.Enabled = true;
                }
                else if (radioButton.Tag.ToString() == "DEFAULT")
                {
                    // DEFAULT clears every entry, and selectmotion1("DEFAULT") below then enables
                    // only the "DEFAULT" entry. Example with SOLO, PULSATE and DEFAULT entries:
                    // the loop leaves all three false, and selectmotion1 ends with DEFAULT true
                    // and the other two false.
                    personalLed.Value.Enabled = false;
                }

            }
            // The PULSATE and DEFAULT cases set the same labels and covers that selectmotion1
            // sets, then call it to check the matching radio and settle the flags. Any Tag other
            // than the three names reaches only UpdateDeviceUI.
            switch (radioButton.Tag.ToString())
            {
                case "PULSATE":
                    tbIndivPulsate.Foreground =
                        new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                    IndivSoloPatternTxt.Foreground =
                         new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbIndivFollowGlobal.Foreground =
                       new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    rectCoverMultiband.Visibility = Visibility.Collapsed;
                    rectCoverMultibandkey1.Visibility = Visibility.Collapsed;
                    rectCoverMultibandkey2.Visibility = Visibility.Collapsed;
                    rectCoverMultibandSL4.Visibility = Visibility.Collapsed;
                    rectCoverIndivMotion.Visibility = Visibility.Collapsed;
                    rectCoverMultibandSL3.Visibility = Visibility.Collapsed;
                    rectCoverMultibandSL1.Visibility = Visibility.Collapsed;
                    rectCoverKBProfileList.Visibility = Visibility.Collapsed;
                    System.Windows.Shapes.Path linePath1 = (System.Windows.Shapes.Path)this.FindName("linPath");
                    linePath1.Visibility = Visibility.Collapsed;
                    gridDirection.Visibility = Visibility.Collapsed;
                    // selectmotion1 runs after the visuals here, so it also checks
                    // IndivPulsatePattern and sets PulsatePattern.Tag to "PULSATE".
                    selectmotion1("PULSATE");
                    break;
                case "DEFAULT":

                    tbIndivFollowGlobal.Foreground =
                      new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                    tbIndivPulsate.Foreground =
                      new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    IndivSoloPatternTxt.Foreground =
                      new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    rectCoverMultiband.Visibility = Visibility.Collapsed;
                    rectCoverMultibandkey1.Visibility = Visibility.Collapsed;
                    rectCoverMultibandkey2.Visibility = Visibility.Collapsed;
                    rectCoverMultibandSL4.Visibility = Visibility.Collapsed;
                    rectCoverIndivMotion.Visibility = Visibility.Collapsed;
                    rectCoverMultibandSL3.Visibility = Visibility.Collapsed;
                    rectCoverMultibandSL1.Visibility = Visibility.Collapsed;
                    rectCoverKBProfileList.Visibility = Visibility.Collapsed;
                    System.Windows.Shapes.Path linePath2 = (System.Windows.Shapes.Path)this.FindName("linPath");
                    linePath2.Visibility = Visibility.Collapsed;
                    gridDirection.Visibility = Visibility.Collapsed;
                    // selectmotion1("DEFAULT") checks IndivFollowGlobalPattern and leaves every
                    // Tag as it is.
                    selectmotion1("DEFAULT");
                    break;

            }
            // Reached for PULSATE, for DEFAULT, for unknown tags, and for SOLO when IndividualLED
            // is empty.
            UpdateDeviceUI();
        }
        /// <summary>
        /// Handles the global pattern radios. It selects profile row 0, resets the individual-LED
        /// entries to SOLO and lights the label matching the sender's Tag. Only the strings SOLO,
        /// WAVE, CYCLE, PULSATE and AURORA match. A numeric Tag, such as the 0 to 4 that
        /// selectmotion stores, matches no case and leaves the labels unchanged.
        /// </summary>
        private void RadioButton_MotionChanged(object sender, RoutedEventArgs e)
        {

            // ContainerFromIndex gives null when row 0 has no generated container, for example in
            // an empty listBox, and IsSelected then throws NullReferenceException.
            ListBoxItem listboxItem = (ListBoxItem)(listBox.ItemContainerGenerator.ContainerFromIndex(0));
            // listBox's selection moves to the first profile row before the individual-LED entries
            // are reset below.
            listboxItem.IsSelected = true;
            // Only index 0 does anything, so this acts on listDeviceLEDProfiles[0] when the list is not
            // empty. With an empty list the SOLO, PULSATE and DEFAULT flags are left as they are.
            for (int i = 0; i < listDeviceLEDProfiles.Count; ++i)
            {
                if (i == 0)
                {
                    // The null check covers only the Tag line. The three Enabled lines after it
                    // run in any case and need the "SOLO", "PULSATE" and "DEFAULT" keys.
                    if (this.device.IndividualLED != null)
                        device.IndividualLED["SOLO"].Tag = listDeviceLEDProfiles[i];
                    device.IndividualLED["SOLO"].Enabled = true;
                    device.IndividualLED["PULSATE"].Enabled = false;
                    device.IndividualLED["DEFAULT"].Enabled = false;
                }
            }
            // sender must be a RadioButton with a non-null Tag, as in the individual handler.
            RadioButton radio = sender as RadioButton;
            switch (radio.Tag.ToString())
            {
                case "SOLO":
                    // Each case checks its own radio, paints its label white and paints the other
                    // four dark grey, the same scheme selectmotion uses for MotionIndex.
                    SoloPattern.IsChecked = true;
                    tbGlobalSolo.Foreground =
                        new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                    tbGlobalWave.Foreground =
                        new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalCycle.Foreground =
                       new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalPulsate.Foreground =
                      new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalAurora.Foreground =
                      new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    break;
                case "WAVE":
                    WavePattern.IsChecked = true;
                    tbGlobalWave.Foreground =
                        new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                    tbGlobalSolo.Foreground =
                        new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalCycle.Foreground =
                       new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalPulsate.Foreground =
                      new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalAurora.Foreground =
                      new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    break;
                case "CYCLE":
                    CyclePattern.IsChecked = true;
                    tbGlobalCycle.Foreground =
                        new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                    tbGlobalSolo.Foreground =
                        new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalWave.Foreground =
                       new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalPulsate.Foreground =
                      new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalAurora.Foreground =
                      new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    break;
                case "PULSATE":
                    PulsatePattern.IsChecked = true;
                    tbGlobalPulsate.Foreground =
                        new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                    tbGlobalSolo.Foreground =
                        new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalWave.Foreground =
                       new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalCycle.Foreground =
                      new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalAurora.Foreground =
                      new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    break;
                case "AURORA":
                    AuroraPattern.IsChecked = true;
                    tbGlobalAurora.Foreground =
                        new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                    tbGlobalSolo.Foreground =
                        new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalWave.Foreground =
                       new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalCycle.Foreground =
                      new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    tbGlobalPulsate.Foreground =
                      new SolidColorBrush(Color.FromArgb(255, 49, 49, 49));
                    break;
            }
        }
        #endregion
        #region Effect SWiching
        //SWitch Effect Types
        private void switchEffect(uint value)
        {
            // Sets the effect-dependent panels. Value 0 hides EN_Keyboard and gridSpeed and shows
            // all eight cover rectangles. testingSpeed, gridCustom and AuroraSpeed keep their
            // state on that path. Every caller in this page passes 0.
            if (value == 0)
            {
                EN_Keyboard.Visibility = Visibility.Collapsed;
                gridSpeed.Visibility = Visibility.Collapsed;
                rectCoverMultiband.Visibility = Visibility.Visible;
                rectCoverIndivMotion.Visibility = Visibility.Visible;
                rectCoverMultibandkey1.Visibility = Visibility.Visible;
                rectCoverMultibandkey2.Visibility = Visibility.Visible;
                rectCoverMultibandSL1.Visibility = Visibility.Visible;
                rectCoverMultibandSL3.Visibility = Visibility.Visible;
                rectCoverMultibandSL4.Visibility = Visibility.Visible;
                rectCoverKBProfileList.Visibility = Visibility.Visible;

                // The timer is restarted through NotifyCosmicTimerStart only when
                // NotifyCosmicTimer already exists; this method never creates it.
                if (NotifyCosmicTimer != null)
                {
                    NotifyCosmicTimerStart();
                }

            }
            else if (value == 4)
            {
                // 4 shows gridSpeed with AuroraSpeed, hides testingSpeed, gridCustom and every
                // cover, and stops NotifyCosmicTimer when it exists.
                gridSpeed.Visibility = Visibility.Visible;
                testingSpeed.Visibility = Visibility.Collapsed;
                gridCustom.Visibility = Visibility.Collapsed;
                AuroraSpeed.Visibility = Visibility.Visible;
                rectCoverMultiband.Visibility = Visibility.Collapsed;
                rectCoverIndivMotion.Visibility = Visibility.Collapsed;
                rectCoverMultibandkey1.Visibility = Visibility.Collapsed;
                rectCoverMultibandkey2.Visibility = Visibility.Collapsed;
                rectCoverMultibandSL1.Visibility = Visibility.Collapsed;
                rectCoverMultibandSL3.Visibility = Visibility.Collapsed;
                rectCoverMultibandSL4.Visibility = Visibility.Collapsed;
                rectCoverKBProfileList.Visibility = Visibility.Collapsed;

                if (NotifyCosmicTimer != null)
                {
                    NotifyCosmicTimer.Stop();
                }

            }
            else
            {
                // Every other non-zero value shows gridSpeed with AuroraSpeed hidden. Like 4, it
                // hides testingSpeed, gridCustom and every cover and stops the timer.
                gridSpeed.Visibility = Visibility.Visible;
                testingSpeed.Visibility = Visibility.Collapsed;
                gridCustom.Visibility = Visibility.Collapsed;
                AuroraSpeed.Visibility = Visibility.Collapsed;
                rectCoverMultiband.Visibility = Visibility.Collapsed;
                rectCoverIndivMotion.Visibility = Visibility.Collapsed;
                rectCoverMultibandkey1.Visibility = Visibility.Collapsed;
                rectCoverMultibandkey2.Visibility = Visibility.Collapsed;
                rectCoverMultibandSL1.Visibility = Visibility.Collapsed;
                rectCoverMultibandSL3.Visibility = Visibility.Collapsed;
                rectCoverMultibandSL4.Visibility = Visibility.Collapsed;
                rectCoverKBProfileList.Visibility = Visibility.Collapsed;

                if (NotifyCosmicTimer != null)
                {
                    NotifyCosmicTimer.Stop();
                }

            }
        }
        #endregion

        #region "Select direction Globel and InDividual"
        // this function is fore selecting direction. 
        private void Changedirection(int selecteddirection, Grid selectdirecton)
        {
            // Shows the child of the chosen container whose Tag text equals selecteddirection and
            // collapses its other tagged children; children without a Tag keep their visibility.
            // Both loops run, but the container test inside each condition means only the loop
            // over the passed grid changes anything. Every child must be a Grid, or the foreach
            // cast throws InvalidCastException.
            foreach (Grid item in WaveDirection.Children)
            {
                // Tags are compared as text, so a Tag of the int 2 and one of the string "2" both
                // match selecteddirection 2. If two children share the tag, both are shown and the
                // reset below runs twice.
                if (item.Tag != null && item.Tag.ToString() == selecteddirection.ToString() && selectdirecton == WaveDirection)
                {
                    item.Visibility = Visibility.Visible;
                    // A match resets the speed preview. Left positions are fractions of
                    // TestSpeed.ActualWidth: at 300 wide, Left1 and Left4 are 120, Left2 is about
                    // 230.8 and Left3 about 66.7. Before layout ActualWidth is 0, so all four are
                    // 0. ResetDots and ValueToAngle run after the new values are set.
                    TestSpeed.Left1 = (TestSpeed.ActualWidth / 2.5);
                    TestSpeed.Left2 = (TestSpeed.ActualWidth / 1.3);
                    TestSpeed.Left3 = (TestSpeed.ActualWidth / 4.5);
                    TestSpeed.Left4 = (TestSpeed.ActualWidth / 2.5);
                    TestSpeed.Angle1 = "871,20,818";
                    TestSpeed.Angle2 = "17,17,60";
                    TestSpeed.Angle3 = "420.434,299.226,430.085";
                    TestSpeed.Angle4 = "604.671,605.106,605";
                    TestSpeed.width = 20;
                    TestSpeed.Dots = "871,60,60,20";
                    TestSpeed.ResetDots();
                    SldtestingSpeed.ValueToAngle();
                    continue;
                }
                if (item.Tag != null && selectdirecton == WaveDirection && item.Tag.ToString() != selecteddirection.ToString())
                {
                    item.Visibility = Visibility.Collapsed;
                    continue;
                }

            }
            // Same steps for DefaultDirection; when selectdirecton is WaveDirection this loop
            // changes nothing.
            foreach (Grid item in DefaultDirection.Children)
            {
                if (item.Tag != null && item.Tag.ToString() == selecteddirection.ToString() && selectdirecton == DefaultDirection)
                {
                    item.Visibility = Visibility.Visible;
                    TestSpeed.Left1 = (TestSpeed.ActualWidth / 2.5);
                    TestSpeed.Left2 = (TestSpeed.ActualWidth / 1.3);
                    TestSpeed.Left3 = (TestSpeed.ActualWidth / 4.5);
                    TestSpeed.Left4 = (TestSpeed.ActualWidth / 2.5);
                    TestSpeed.Angle1 = "871,20,818";
                    TestSpeed.Angle2 = "17,17,60";
                    TestSpeed.Angle3 = "420.434,299.226,430.085";
                    TestSpeed.Angle4 = "604.671,605.106,605";
                    TestSpeed.width = 20;
                    TestSpeed.Dots = "871,60,60,20";
                    TestSpeed.ResetDots();
                    SldtestingSpeed.ValueToAngle();
                    continue;
                }
                if (item.Tag != null && selectdirecton == DefaultDirection && item.Tag.ToString() != selecteddirection.ToString())
                {
                    item.Visibility = Visibility.Collapsed;
                    continue;
                }

            }
        }

        #endregion

        #region "Attach keyzone with Effects"
        // Change Effects with keyzone
        private void EffectsBasedOn(uint keyzoneid)
        {
            // Rebuilds the keyzone list for the zone whose Tag.id is keyzoneid, like
            // LEDEffectsBasedOnKeyzone but for any id. It runs only when the device has keyzones
            // and a current preset. When the id is not found it logs and returns, leaving
            // CurrentKeyzone, Mode and the list unchanged.
            if (device.KeyzoneInfo.Count > 0 && device.CurrentLEDPreset != null)
            {
                Keyzone keyzone = null;
                //1.Get LED effect from keyzone0 as default LED effect
                foreach (var kz in device.KeyzoneInfo)
                {
                    if (kz.Tag.id == keyzoneid)
                    {
                        keyzone = kz;
                        break;
                    }
                }

                if (keyzone == null)
                {
                    Talrerio.Diagnostics.Log.Error("Keyzone is not found. Just end the operation for an exception.");
                    return;
                }
                // The chosen zone becomes the shared current keyzone, and its type becomes the
                // shared Mode, before the list is rebuilt.
                Global.Instance.CurrentKeyzone = keyzone;
                Global.Instance.Mode = keyzone.Tag.type;
                // Cleared before refilling, as in LEDEffectsBasedOnKeyzone, so each zone appears
                // once.
                keyZoneListBox.Clear();
                if (device.PlatformInfo.osName == "MacOSX")
                {
                    foreach (var kz in device.KeyzoneInfo)
                    {
                        if (kz.Tag.name == "logo" || kz.Tag.name == "Logo" || kz.Tag.name == "2/3")
                        {
                            continue;
                        }
                        //2.Get key zone list for presentation of key mapping. (setting button on later part)  
                        String kzName = kz.Tag.name;
                        // Attributes come from the selected zone, not from zone 0, and are indexed
                        // by each listed zone's Tag.id. Example: keyzoneid 2 with zones 0, 1 and 2
                        // computes zone 2's attributes for the preset's Effect. Each row is marked
                        // enabled when attributes[id].enabled is 1.
                        LedPointAttributes[] attributes = keyzone.EffectToAttributes(device.CurrentLEDPreset.Value.Effect);
                        keyZoneListBox.Add(new Task1() { id = kz.Tag.id, name = kzName, enabled = (attributes[kz.Tag.id].enabled == 1) ? true : false });
                        if (listBoxKeyZone.SelectedItem != null)
                            listBoxKeyZone.ScrollIntoView(listBoxKeyZone.SelectedItem);
                    }

                }
                else
                {
                    foreach (var kz in device.KeyzoneInfo)
                    {
                        String kzName = kz.Tag.name;
                        LedPointAttributes[] attributes = keyzone.EffectToAttributes(device.CurrentLEDPreset.Value.Effect);
                        keyZoneListBox.Add(new Task1() { id = kz.Tag.id, name = kzName, enabled = (attributes[kz.Tag.id].enabled == 1) ? true : false });
                        if (listBoxKeyZone.SelectedItem != null)
                            listBoxKeyZone.ScrollIntoView(listBoxKeyZone.SelectedItem);
                    }

                }
            }
            else
            {
                // Each missing part is logged separately, so both messages appear when there are
                // no keyzones and no preset. The panels are then reset by switchEffect(0).
                if (device.KeyzoneInfo.Count <= 0)
                {
                    Talrerio.Diagnostics.Log.Error("No Keyzone information is formulated. Just return for an exception");
                }
                if (device.CurrentLEDPreset == null)
                {
                    Talrerio.Diagnostics.Log.Error("Current LED Prefrence not found. so returning");
                }
                this.switchEffect(0);
                return;
            }
        }
        #endregion

        #region "Direcion and color Selection in plus button"
        //Selecting direction in Plus button.
        private void BootShowDirection(LEDPresetInfo preset)
        {
            // Direction and Effect are read from device.CurrentLEDPreset. Among WaveDirection's
            // tagged children, only the one whose Tag text equals MotionDirection.Value stays
            // visible, and each match calls ValueToAngle. Every child must be a Grid.
            LEDPresetInfo Ledgloble = device.CurrentLEDPreset.Value;

            foreach (Grid items in WaveDirection.Children)
            {
                // NeedToHalt is cleared once per child; with no children it is not touched.
                CircularSliderControlSPeed.NeedToHalt = false;

                // MotionDirection.Value is compared with each child's Tag as text.
                if (items.Tag != null && items.Tag.ToString() == Ledgloble.MotionDirection.Value)
                {
                    items.Visibility = Visibility.Visible;
                    SldtestingSpeed.ValueToAngle();
                    continue;
                }
                if (items.Tag != null && items.Tag.ToString() != Ledgloble.MotionDirection.Value)
                    items.Visibility = Visibility.Collapsed;
            }
            // gridDirection is shown only for Effect 221; any other effect leaves it as it was.
            if (Ledgloble.Effect == 221)
            {
                gridDirection.Visibility = Visibility.Visible;
            }
        }
        // setting direction in plus button.
        private void BootShowDefDirection(LEDPresetInfo Ledgloble)
        {
            // Same steps as BootShowDirection, but over DefaultDirection and using the passed
            // preset's MotionDirection and Effect.
            foreach (Grid items in DefaultDirection.Children)
            {
                CircularSliderControlSPeed.NeedToHalt = false;
                if (items.Tag != null && items.Tag.ToString() == Ledgloble.MotionDirection.Value)
                {
                    items.Visibility = Visibility.Visible;
                    SldtestingSpeed.ValueToAngle();
                    continue;
                }
                if (items.Tag != null && items.Tag.ToString() != Ledgloble.MotionDirection.Value)
                    items.Visibility = Visibility.Collapsed;
            }
            if (Ledgloble.Effect == 221)
            {
                gridDirection.Visibility = Visibility.Visible;
            }
        }
        //Highlight default color in plus button.
        private void Bootshownocolor(LEDPresetInfo Ledgloble)
        {
            // Both branches set the same state, so DeviceType does not change the outcome. Of the
            // eighteen rtlfill and rtlfillGrey swatches, only rtlfillGrey is left visible.
            if (Ledgloble.DeviceType != EffectDevice.Keyboard)
            {
                rtlfillGrey.Visibility = Visibility.Visible;
                rtlfill.Visibility = Visibility.Collapsed;
                rtlfillGrey1.Visibility = Visibility.Collapsed;
                rtlfill1.Visibility = Visibility.Collapsed;
                rtlfillGrey2.Visibility = Visibility.Collapsed;
                rtlfill2.Visibility = Visibility.Collapsed;
                rtlfillGrey3.Visibility = Visibility.Collapsed;
                rtlfill3.Visibility = Visibility.Collapsed;
                rtlfillGrey4.Visibility = Visibility.Collapsed;
                rtlfill4.Visibility = Visibility.Collapsed;
                rtlfillGrey5.Visibility = Visibility.Collapsed;
                rtlfill5.Visibility = Visibility.Collapsed;
                rtlfillGrey6.Visibility = Visibility.Collapsed;
                rtlfill6.Visibility = Visibility.Collapsed;
                rtlfillGrey7.Visibility = Visibility.Collapsed;
                rtlfill7.Visibility = Visibility.Collapsed;
                rtlfillGrey8.Visibility = Visibility.Collapsed;
                rtlfill8.Visibility = Visibility.Collapsed;
            }
            else
            {
                rtlfillGrey.Visibility = Visibility.Visible;
                rtlfill.Visibility = Visibility.Collapsed;
                rtlfillGrey1.Visibility = Visibility.Collapsed;
                rtlfill1.Visibility = Visibility.Collapsed;
                rtlfillGrey2.Visibility = Visibility.Collapsed;
                rtlfill2.Visibility = Visibility.Collapsed;
                rtlfillGrey3.Visibility = Visibility.Collapsed;
                rtlfill3.Visibility = Visibility.Collapsed;
                rtlfillGrey4.Visibility = Visibility.Collapsed;
                rtlfill4.Visibility = Visibility.Collapsed;
                rtlfillGrey5.Visibility = Visibility.Collapsed;
                rtlfill5.Visibility = Visibility.Collapsed;
                rtlfillGrey6.Visibility = Visibility.Collapsed;
                rtlfill6.Visibility = Visibility.Collapsed;
                rtlfillGrey7.Visibility = Visibility.Collapsed;
                rtlfill7.Visibility = Visibility.Collapsed;
                rtlfillGrey8.Visibility = Visibility.Collapsed;
                rtlfill8.Visibility = Visibility.Collapsed;
            }
        }
        // Selecting  colors here in plus button
        private void Bootshowloopcolor(LEDPresetInfo Ledgloble)
        {

            // Shows the swatch for the preset's colour chart value by looking it up in
            // Constants.ColorlList; non-keyboard presets take the first branch and keyboard
            // presets the second. Only entries whose id equals ColorChart.Value are used. With no
            // match, only rtlfillGrey is collapsed. Entries sharing an id are each processed, and
            // the later one wins.
            if (Ledgloble.DeviceType != EffectDevice.Keyboard)
            {
                rtlfillGrey.Visibility = Visibility.Collapsed;
                foreach (var item in Constants.ColorlList)
                {
                    // ColorChart.Value is compared as text with each entry's id.
                    if (item["id"].ToString() == Ledgloble.ColorChart.Value)
                    {
                        // rtlfill always shows the matched colour first, and the numbered cases
                        // then add one more swatch. Swatches not named in a case keep their
                        // earlier visibility, except in cases "0" and default, which reset all
                        // eighteen.
                        rtlfill.Visibility = Visibility.Visible;
                        rtlfill.Fill =
                             new SolidColorBrush(
                                 (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(item["color"].ToString())));
                        // Default.FillColorswx keeps the matched hex string for use beyond this
                        // method, and Console.WriteLine echoes it to standard output.
                        Default.FillColorswx = item["color"];
                        Console.WriteLine(item["color"]);
                        switch (item["id"].ToString())
                        {
                            // "0" brings back the grey swatch alone and shows colorBlasterX and
                            // rtlfillBlasterX in the entry's colour. On "blasterxssk" with a logo
                            // colour chart, ToggleSwitchLOGO is set to device.LogoDefValue without
                            // raising its click.
                            case "0":
                                rtlfillGrey.Visibility = Visibility.Visible;
                                rtlfill.Visibility = Visibility.Collapsed;
                                rtlfillGrey1.Visibility = Visibility.Collapsed;
                                rtlfill1.Visibility = Visibility.Collapsed;
                                rtlfillGrey2.Visibility = Visibility.Collapsed;
                                rtlfill2.Visibility = Visibility.Collapsed;
                                rtlfillGrey3.Visibility = Visibility.Collapsed;
                                rtlfill3.Visibility = Visibility.Collapsed;
                                rtlfillGrey4.Visibility = Visibility.Collapsed;
                                rtlfill4.Visibility = Visibility.Collapsed;
                                rtlfillGrey5.Visibility = Visibility.Collapsed;
                                rtlfill5.Visibility = Visibility.Collapsed;
                                rtlfillGrey6.Visibility = Visibility.Collapsed;
                                rtlfill6.Visibility = Visibility.Collapsed;
                                rtlfillGrey7.Visibility = Visibility.Collapsed;
                                rtlfill7.Visibility = Visibility.Collapsed;
                                rtlfillGrey8.Visibility = Visibility.Collapsed;
                                rtlfill8.Visibility = Visibility.Collapsed;
                                colorBlasterX.Visibility = Visibility.Visible;
                                rtlfillBlasterX.Visibility = Visibility.Visible;
                                rtlfillBlasterX.Fill =
                           new SolidColorBrush(
                               (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(item["color"].ToString())));
                                if (Global.Instance.CurrentDevice.DevTypeName == "blasterxssk")
                                {
                                    if (device.LogoColorChart != null)
                                    {
                                        ToggleSwitchLOGO.SelectionWithoutRaisingClick(device.LogoDefValue, true);
                                    }

                                }

                                break;
                            case "1":
                                // Cases "1" to "6" each show one numbered swatch, in the entry's
                                // colour, on top of rtlfill.
                                rtlfillGrey1.Visibility = Visibility.Collapsed;
                                rtlfill1.Visibility = Visibility.Visible;
                                rtlfill1.Fill =
                             new SolidColorBrush(
                                 (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(item["color"].ToString())));
                                break;
                            case "2":
                                rtlfillGrey2.Visibility = Visibility.Collapsed;
                                rtlfill2.Visibility = Visibility.Visible;
                                rtlfill2.Fill =
                             new SolidColorBrush(
                                 (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(item["color"].ToString())));
                                break;
                            case "3":
                                rtlfillGrey3.Visibility = Visibility.Collapsed;
                                rtlfill3.Visibility = Visibility.Visible;
                                rtlfill3.Fill =
                             new SolidColorBrush(
                                 (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(item["color"].ToString())));
                                break;
                            case "4":
                                rtlfillGrey4.Visibility = Visibility.Collapsed;
                                rtlfill4.Visibility = Visibility.Visible;
                                rtlfill4.Fill =
                             new SolidColorBrush(
                                 (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(item["color"].ToString())));
                                break;
                            case "5":
                                rtlfillGrey5.Visibility = Visibility.Collapsed;
                                rtlfill5.Visibility = Visibility.Visible;
                                rtlfill5.Fill =
                             new SolidColorBrush(
                                 (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(item["color"].ToString())));
                                break;
                            case "6":
                                rtlfillGrey6.Visibility = Visibility.Collapsed;
                                rtlfill6.Visibility = Visibility.Visible;
                                rtlfill6.Fill =
                            new SolidColorBrush(
                                (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(item["color"].ToString())));
                                break;
                            // Case "7" depends on device type. "blaster ssk" shows swatch 7,
                            // "sbaxxon" shows swatch 8 in this colour, and any other type hides
                            // both 7 and 8.
                            case "7":
                                {
                                    if (Global.Instance.CurrentDevice.DevTypeName == "blaster ssk")
                                    {
                                        rtlfillGrey7.Visibility = Visibility.Collapsed;
                                        rtlfill7.Visibility = Visibility.Visible;
                                        rtlfill7.Fill =
                                     new SolidColorBrush(
                                         (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(item["color"].ToString())));

                                    }
                                    else if (Global.Instance.CurrentDevice.DevTypeName == "sbaxxon")
                                    {
                                        rtlfillGrey8.Visibility = Visibility.Collapsed;
                                        rtlfill8.Visibility = Visibility.Visible;
                                        rtlfill8.Fill =
                                    new SolidColorBrush(
                                    (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(item["color"].ToString())));

                                    }
                                    else
                                    {
                                        rtlfillGrey7.Visibility = Visibility.Collapsed;
                                        rtlfill7.Visibility = Visibility.Collapsed;
                                        rtlfillGrey8.Visibility = Visibility.Collapsed;
                                        rtlfill8.Visibility = Visibility.Collapsed;
                                    }
                                }
                                break;
                            case "8":
                                {
                                    rtlfillGrey8.Visibility = Visibility.Collapsed;
                                    rtlfill8.Visibility = Visibility.Visible;
                                    rtlfill8.Fill =
                                new SolidColorBrush(
                                (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(item["color"].ToString())));
                                    // On "blasterxssk" with a logo colour chart, ToggleSwitchLOGO
                                    // is set to LogoDefValue without raising its click, as in case
                                    // "0".
                                    if (Global.Instance.CurrentDevice.DevTypeName == "blasterxssk")
                                    {
                                        if (Ledgloble.DeviceType != EffectDevice.Keyboard)
                                        {
                                            if (device.LogoColorChart != null)
                                            {
                                                ToggleSwitchLOGO.SelectionWithoutRaisingClick(device.LogoDefValue, true);
                                            }

                                        }

                                    }

                                    break;
                                }
                            // An id with no case, such as one of the four-digit ids, collapses
                            // every swatch, including the rtlfill just shown, so none stays
                            // visible.
                            default:
                                rtlfillGrey.Visibility = Visibility.Collapsed;
                                rtlfill.Visibility = Visibility.Collapsed;
                                rtlfillGrey1.Visibility = Visibility.Collapsed;
                                rtlfill1.Visibility = Visibility.Collapsed;
                                rtlfillGrey2.Visibility = Visibility.Collapsed;
                                rtlfill2.Visibility = Visibility.Collapsed;
                                rtlfillGrey3.Visibility = Visibility.Collapsed;
                                rtlfill3.Visibility = Visibility.Collapsed;
                                rtlfillGrey4.Visibility = Visibility.Collapsed;
                                rtlfill4.Visibility = Visibility.Collapsed;
                                rtlfillGrey5.Visibility = Visibility.Collapsed;
                                rtlfill5.Visibility = Visibility.Collapsed;
                                rtlfillGrey6.Visibility = Visibility.Collapsed;
                                rtlfill6.Visibility = Visibility.Collapsed;
                                rtlfillGrey7.Visibility = Visibility.Collapsed;
                                rtlfill7.Visibility = Visibility.Collapsed;
                                rtlfillGrey8.Visibility = Visibility.Collapsed;
                                rtlfill8.Visibility = Visibility.Collapsed;
                                break;
                        }
                    }
                }
            }
            else
            {
                rtlfillGrey.Visibility = Visibility.Collapsed;
                foreach (var item in Constants.ColorlList)
                {
                    if (item["id"].ToString() == Ledgloble.ColorChart.Value)
                    {
                        // On "blasterxssk", ToggleSwitch is set silently to IndividualLEDs in two
                        // situations. The first is any colour except "0" when the preset has
                        // individual LEDs; the second is colour "1" when it has none. Example:
                        // colour "0" with individual LEDs makes no toggle call.
                        if (Global.Instance.CurrentDevice.DevTypeName == "blasterxssk")
                        {
                            //for color except Black
                            if (item["id"].ToString() != "0" && Ledgloble.HasIndividualLEDs != false)
                            {
                                ToggleSwitch.SelectionWithoutRaising((Ledgloble.IndividualLEDs ? true : false), true);
                            }
                            //for 'individual Led is off'
                            if (Ledgloble.HasIndividualLEDs == false && Ledgloble.ColorChart.Value == "1")
                            {
                                ToggleSwitch.SelectionWithoutRaising((Ledgloble.IndividualLEDs ? true : false), true);
                            }
                        }
                        // Colour "1" always ends the method in one of the two blocks here, split
                        // on HasIndividualLEDs. With individual LEDs only rtlfill1 shows; without
                        // them only the BlasterX swatch shows. The return also stops the loop, so
                        // later entries with id "1" are not processed.
                        if (item["id"].ToString() == "1" && Ledgloble.HasIndividualLEDs != false)
                        {
                            colorBlasterX.Visibility = Visibility.Collapsed;
                            rtlfillBlasterX.Visibility = Visibility.Collapsed;
                            rtlfill1.Visibility = Visibility.Visible;
                            rtlfill1.Fill =
                         new SolidColorBrush(
                             (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(item["color"].ToString())));
                            Default.FillColorswx = item["color"];
                            rtlfillGrey1.Visibility = Visibility.Collapsed;
                            rtlfill.Visibility = Visibility.Collapsed;
                            rtlfillGrey.Visibility = Visibility.Collapsed;
                            rtlfillGrey2.Visibility = Visibility.Collapsed;
                            rtlfill2.Visibility = Visibility.Collapsed;
                            rtlfillGrey3.Visibility = Visibility.Collapsed;
                            rtlfill3.Visibility = Visibility.Collapsed;
                            rtlfillGrey4.Visibility = Visibility.Collapsed;
                            rtlfill4.Visibility = Visibility.Collapsed;
                            rtlfillGrey5.Visibility = Visibility.Collapsed;
                            rtlfill5.Visibility = Visibility.Collapsed;
                            rtlfillGrey6.Visibility = Visibility.Collapsed;
                            rtlfill6.Visibility = Visibility.Collapsed;
                            rtlfillGrey7.Visibility = Visibility.Collapsed;
                            rtlfill7.Visibility = Visibility.Collapsed;
                            rtlfillGrey8.Visibility = Visibility.Collapsed;
                            rtlfill8.Visibility = Visibility.Collapsed;
                            return;
                        }

                        // Reached only for colour "1" on a preset without individual LEDs.
                        if (Ledgloble.HasIndividualLEDs == false && Ledgloble.ColorChart.Value == "1")
                        {
                            colorBlasterX.Visibility = Visibility.Visible;
                            rtlfillBlasterX.Visibility = Visibility.Visible;
                            rtlfillBlasterX.Fill =
                         new SolidColorBrush(
                             (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(item["color"].ToString())));
                            Default.FillColorswx = item["color"];
                            rtlfillGrey1.Visibility = Visibility.Collapsed;
                            rtlfill1.Visibility = Visibility.Collapsed;
                            rtlfillGrey.Visibility = Visibility.Collapsed;
                            rtlfill.Visibility = Visibility.Collapsed;
                            rtlfillGrey2.Visibility = Visibility.Collapsed;
                            rtlfill2.Visibility = Visibility.Collapsed;
                            rtlfillGrey3.Visibility = Visibility.Collapsed;
                            rtlfill3.Visibility = Visibility.Collapsed;
                            rtlfillGrey4.Visibility = Visibility.Collapsed;
                            rtlfill4.Visibility = Visibility.Collapsed;
                            rtlfillGrey5.Visibility = Visibility.Collapsed;
                            rtlfill5.Visibility = Visibility.Collapsed;
                            rtlfillGrey6.Visibility = Visibility.Collapsed;
                            rtlfill6.Visibility = Visibility.Collapsed;
                            rtlfillGrey7.Visibility = Visibility.Collapsed;
                            rtlfill7.Visibility = Visibility.Collapsed;
                            rtlfillGrey8.Visibility = Visibility.Collapsed;
                            rtlfill8.Visibility = Visibility.Collapsed;
                            return;
                        }
                        // Any other colour shows rtlfill and resets the numbered swatches before
                        // the switch adds one. Example: colour "3" leaves rtlfill and rtlfill3
                        // visible, both filled with that entry's colour.
                        rtlfill.Visibility = Visibility.Visible;
                        rtlfill.Fill =
                         new SolidColorBrush(
                             (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(item["color"].ToString())));
                        Default.FillColorswx = item["color"];
                        rtlfillGrey.Visibility = Visibility.Collapsed;
                        rtlfillGrey1.Visibility = Visibility.Collapsed;
                        rtlfill1.Visibility = Visibility.Collapsed;
                        rtlfillGrey2.Visibility = Visibility.Collapsed;
                        rtlfill2.Visibility = Visibility.Collapsed;
                        rtlfillGrey3.Visibility = Visibility.Collapsed;
                        rtlfill3.Visibility = Visibility.Collapsed;
                        rtlfillGrey4.Visibility = Visibility.Collapsed;
                        rtlfill4.Visibility = Visibility.Collapsed;
                        rtlfillGrey5.Visibility = Visibility.Collapsed;
                        rtlfill5.Visibility = Visibility.Collapsed;
                        rtlfillGrey6.Visibility = Visibility.Collapsed;
                        rtlfill6.Visibility = Visibility.Collapsed;
                        rtlfillGrey7.Visibility = Visibility.Collapsed;
                        rtlfill7.Visibility = Visibility.Collapsed;
                        rtlfillGrey8.Visibility = Visibility.Collapsed;
                        rtlfill8.Visibility = Visibility.Collapsed;
                        switch (item["id"].ToString())
                        {
                            case "0":
                                // "0" hides rtlfill again and shows only the grey swatch.
                                rtlfillGrey.Visibility = Visibility.Visible;
                                rtlfill.Visibility = Visibility.Collapsed;
                                rtlfillGrey1.Visibility = Visibility.Collapsed;
                                rtlfill1.Visibility = Visibility.Collapsed;
                                rtlfillGrey2.Visibility = Visibility.Collapsed;
                                rtlfill2.Visibility = Visibility.Collapsed;
                                rtlfillGrey3.Visibility = Visibility.Collapsed;
                                rtlfill3.Visibility = Visibility.Collapsed;
                                rtlfillGrey4.Visibility = Visibility.Collapsed;
                                rtlfill4.Visibility = Visibility.Collapsed;
                                rtlfillGrey5.Visibility = Visibility.Collapsed;
                                rtlfill5.Visibility = Visibility.Collapsed;
                                rtlfillGrey6.Visibility = Visibility.Collapsed;
                                rtlfill6.Visibility = Visibility.Collapsed;
                                rtlfillGrey7.Visibility = Visibility.Collapsed;
                                rtlfill7.Visibility = Visibility.Collapsed;
                                rtlfillGrey8.Visibility = Visibility.Collapsed;
                                rtlfill8.Visibility = Visibility.Collapsed;
                                break;

                            case "2":
                                rtlfillGrey2.Visibility = Visibility.Collapsed;
                                rtlfill2.Visibility = Visibility.Visible;
                                rtlfill2.Fill =
                             new SolidColorBrush(
                                 (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(item["color"].ToString())));
                                break;
                            case "3":
                                rtlfillGrey3.Visibility = Visibility.Collapsed;
                                rtlfill3.Visibility = Visibility.Visible;
                                rtlfill3.Fill =
                             new SolidColorBrush(
                                 (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(item["color"].ToString())));
                                break;
                            case "4":
                                rtlfillGrey4.Visibility = Visibility.Collapsed;
                                rtlfill4.Visibility = Visibility.Visible;
                                rtlfill4.Fill =
                             new SolidColorBrush(
                                 (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(item["color"].ToString())));
                                break;
                            case "5":
                                rtlfillGrey5.Visibility = Visibility.Collapsed;
                                rtlfill5.Visibility = Visibility.Visible;
                                rtlfill5.Fill =
                             new SolidColorBrush(
                                 (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(item["color"].ToString())));
                                break;
                            case "6":
                                rtlfillGrey6.Visibility = Visibility.Collapsed;
                                rtlfill6.Visibility = Visibility.Visible;
                                rtlfill6.Fill =
                            new SolidColorBrush(
                                (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(item["color"].ToString())));
                                break;
                            // Same device-type split for "7" as in the non-keyboard branch.
                            case "7":
                                {
                                    if (Global.Instance.CurrentDevice.DevTypeName == "blaster ssk")
                                    {
                                        rtlfillGrey7.Visibility = Visibility.Collapsed;
                                        rtlfill7.Visibility = Visibility.Visible;
                                        rtlfill7.Fill =
                                     new SolidColorBrush(
                                         (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(item["color"].ToString())));

                                    }
                                    else if (Global.Instance.CurrentDevice.DevTypeName == "sbaxxon")
                                    {
                                        rtlfillGrey8.Visibility = Visibility.Collapsed;
                                        rtlfill8.Visibility = Visibility.Visible;
                                        rtlfill8.Fill =
                                    new SolidColorBrush(
                                    (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(item["color"].ToString())));

                                    }
                                    else
                                    {
                                        rtlfillGrey7.Visibility = Visibility.Collapsed;
                                        rtlfill7.Visibility = Visibility.Collapsed;
                                        rtlfillGrey8.Visibility = Visibility.Collapsed;
                                        rtlfill8.Visibility = Visibility.Collapsed;
                                    }

                                }
                                break;
                            case "8":
                                {
                                    rtlfillGrey8.Visibility = Visibility.Collapsed;
                                    rtlfill8.Visibility = Visibility.Visible;
                                    rtlfill8.Fill =
                                new SolidColorBrush(
                                (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(item["color"].ToString())));
                                    break;
                                }
                            default:
                                break;
                        }
                    }
                }

            }
        }
        //Color Selection Bootshow
        private void InitColor()
        {

            // Sets the swatches straight from device.CurrentLEDPreset without consulting
            // Constants.ColorlList, taking colours from ColorChart.Color. A non-keyboard preset
            // gets the grey swatch only.
            if (device.CurrentLEDPreset.Value.DeviceType != EffectDevice.Keyboard)
            {
                rtlfillGrey.Visibility = Visibility.Visible;
                rtlfill.Visibility = Visibility.Collapsed;
                rtlfillGrey1.Visibility = Visibility.Collapsed;
                rtlfill1.Visibility = Visibility.Collapsed;
                rtlfillGrey2.Visibility = Visibility.Collapsed;
                rtlfill2.Visibility = Visibility.Collapsed;
                rtlfillGrey3.Visibility = Visibility.Collapsed;
                rtlfill3.Visibility = Visibility.Collapsed;
                rtlfillGrey4.Visibility = Visibility.Collapsed;
                rtlfill4.Visibility = Visibility.Collapsed;
                rtlfillGrey5.Visibility = Visibility.Collapsed;
                rtlfill5.Visibility = Visibility.Collapsed;
                rtlfillGrey6.Visibility = Visibility.Collapsed;
                rtlfill6.Visibility = Visibility.Collapsed;
                rtlfillGrey7.Visibility = Visibility.Collapsed;
                rtlfill7.Visibility = Visibility.Collapsed;
                rtlfillGrey8.Visibility = Visibility.Collapsed;
                rtlfill8.Visibility = Visibility.Collapsed;
            }
            else
            {

                // Grey is hidden first, so a chart value with no case, such as "1", ends with grey
                // hidden and every other swatch as it was.
                rtlfillGrey.Visibility = Visibility.Collapsed;
                switch (device.CurrentLEDPreset.Value.ColorChart.Value)
                {
                    case "0":
                        rtlfillGrey.Visibility = Visibility.Visible;
                        rtlfill.Visibility = Visibility.Collapsed;
                        rtlfillGrey1.Visibility = Visibility.Collapsed;
                        rtlfill1.Visibility = Visibility.Collapsed;
                        rtlfillGrey2.Visibility = Visibility.Collapsed;
                        rtlfill2.Visibility = Visibility.Collapsed;
                        rtlfillGrey3.Visibility = Visibility.Collapsed;
                        rtlfill3.Visibility = Visibility.Collapsed;
                        rtlfillGrey4.Visibility = Visibility.Collapsed;
                        rtlfill4.Visibility = Visibility.Collapsed;
                        rtlfillGrey5.Visibility = Visibility.Collapsed;
                        rtlfill5.Visibility = Visibility.Collapsed;
                        rtlfillGrey6.Visibility = Visibility.Collapsed;
                        rtlfill6.Visibility = Visibility.Collapsed;
                        rtlfillGrey7.Visibility = Visibility.Collapsed;
                        rtlfill7.Visibility = Visibility.Collapsed;
                        rtlfillGrey8.Visibility = Visibility.Collapsed;
                        rtlfill8.Visibility = Visibility.Collapsed;
                        break;

                    // Values "2" to "6" show their numbered swatch and rtlfill. rtlfill's Fill is
                    // not set here, so it keeps whatever colour it had.
                    case "2":
                        rtlfillGrey2.Visibility = Visibility.Collapsed;
                        rtlfill2.Visibility = Visibility.Visible;
                        rtlfill2.Fill =
                     new SolidColorBrush(
                         (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(device.CurrentLEDPreset.Value.ColorChart.Color.ToString())));
                        rtlfillGrey.Visibility = Visibility.Collapsed;
                        rtlfill.Visibility = Visibility.Visible;
                        rtlfillGrey1.Visibility = Visibility.Collapsed;
                        rtlfill1.Visibility = Visibility.Collapsed;
                        rtlfillGrey3.Visibility = Visibility.Collapsed;
                        rtlfill3.Visibility = Visibility.Collapsed;
                        rtlfillGrey4.Visibility = Visibility.Collapsed;
                        rtlfill4.Visibility = Visibility.Collapsed;
                        rtlfillGrey5.Visibility = Visibility.Collapsed;
                        rtlfill5.Visibility = Visibility.Collapsed;
                        rtlfillGrey6.Visibility = Visibility.Collapsed;
                        rtlfill6.Visibility = Visibility.Collapsed;
                        rtlfillGrey7.Visibility = Visibility.Collapsed;
                        rtlfill7.Visibility = Visibility.Collapsed;
                        rtlfillGrey8.Visibility = Visibility.Collapsed;
                        rtlfill8.Visibility = Visibility.Collapsed;
                        break;
                    case "3":
                        rtlfillGrey3.Visibility = Visibility.Collapsed;
                        rtlfill3.Visibility = Visibility.Visible;
                        rtlfill3.Fill =
                     new SolidColorBrush(
                         (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(device.CurrentLEDPreset.Value.ColorChart.Color.ToString())));
                        rtlfillGrey.Visibility = Visibility.Collapsed;
                        rtlfill.Visibility = Visibility.Visible;
                        rtlfillGrey1.Visibility = Visibility.Collapsed;
                        rtlfill1.Visibility = Visibility.Collapsed;
                        rtlfillGrey2.Visibility = Visibility.Collapsed;
                        rtlfill2.Visibility = Visibility.Collapsed;
                        rtlfillGrey4.Visibility = Visibility.Collapsed;
                        rtlfill4.Visibility = Visibility.Collapsed;
                        rtlfillGrey5.Visibility = Visibility.Collapsed;
                        rtlfill5.Visibility = Visibility.Collapsed;
                        rtlfillGrey6.Visibility = Visibility.Collapsed;
                        rtlfill6.Visibility = Visibility.Collapsed;
                        rtlfillGrey7.Visibility = Visibility.Collapsed;
                        rtlfill7.Visibility = Visibility.Collapsed;
                        rtlfillGrey8.Visibility = Visibility.Collapsed;
                        rtlfill8.Visibility = Visibility.Collapsed;
                        break;
                    case "4":
                        rtlfillGrey4.Visibility = Visibility.Collapsed;
                        rtlfill4.Visibility = Visibility.Visible;
                        rtlfill4.Fill =
                     new SolidColorBrush(
                         (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(device.CurrentLEDPreset.Value.ColorChart.Color.ToString())));
                        rtlfillGrey.Visibility = Visibility.Collapsed;
                        rtlfill.Visibility = Visibility.Visible;
                        rtlfillGrey1.Visibility = Visibility.Collapsed;
                        rtlfill1.Visibility = Visibility.Collapsed;
                        rtlfillGrey2.Visibility = Visibility.Collapsed;
                        rtlfill2.Visibility = Visibility.Collapsed;
                        rtlfillGrey3.Visibility = Visibility.Collapsed;
                        rtlfill3.Visibility = Visibility.Collapsed;
                        rtlfillGrey5.Visibility = Visibility.Collapsed;
                        rtlfill5.Visibility = Visibility.Collapsed;
                        rtlfillGrey6.Visibility = Visibility.Collapsed;
                        rtlfill6.Visibility = Visibility.Collapsed;
                        rtlfillGrey7.Visibility = Visibility.Collapsed;
                        rtlfill7.Visibility = Visibility.Collapsed;
                        rtlfillGrey8.Visibility = Visibility.Collapsed;
                        rtlfill8.Visibility = Visibility.Collapsed;
                        break;
                    case "5":
                        rtlfillGrey5.Visibility = Visibility.Collapsed;
                        rtlfill5.Visibility = Visibility.Visible;
                        rtlfill5.Fill =
                     new SolidColorBrush(
                         (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(device.CurrentLEDPreset.Value.ColorChart.Color.ToString())));
                        rtlfillGrey.Visibility = Visibility.Collapsed;
                        rtlfill.Visibility = Visibility.Visible;
                        rtlfillGrey1.Visibility = Visibility.Collapsed;
                        rtlfill1.Visibility = Visibility.Collapsed;
                        rtlfillGrey2.Visibility = Visibility.Collapsed;
                        rtlfill2.Visibility = Visibility.Collapsed;
                        rtlfillGrey3.Visibility = Visibility.Collapsed;
                        rtlfill3.Visibility = Visibility.Collapsed;
                        rtlfillGrey4.Visibility = Visibility.Collapsed;
                        rtlfill4.Visibility = Visibility.Collapsed;
                        rtlfillGrey6.Visibility = Visibility.Collapsed;
                        rtlfill6.Visibility = Visibility.Collapsed;
                        rtlfillGrey7.Visibility = Visibility.Collapsed;
                        rtlfill7.Visibility = Visibility.Collapsed;
                        rtlfillGrey8.Visibility = Visibility.Collapsed;
                        rtlfill8.Visibility = Visibility.Collapsed;
                        break;
                    case "6":
                        rtlfillGrey6.Visibility = Visibility.Collapsed;
                        rtlfill6.Visibility = Visibility.Visible;
                        rtlfill6.Fill =
                    new SolidColorBrush(
                        (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(device.CurrentLEDPreset.Value.ColorChart.Color.ToString())));
                        rtlfillGrey.Visibility = Visibility.Collapsed;
                        rtlfill.Visibility = Visibility.Visible;
                        rtlfillGrey1.Visibility = Visibility.Collapsed;
                        rtlfill1.Visibility = Visibility.Collapsed;
                        rtlfillGrey2.Visibility = Visibility.Collapsed;
                        rtlfill2.Visibility = Visibility.Collapsed;
                        rtlfillGrey3.Visibility = Visibility.Collapsed;
                        rtlfill3.Visibility = Visibility.Collapsed;
                        rtlfillGrey4.Visibility = Visibility.Collapsed;
                        rtlfill4.Visibility = Visibility.Collapsed;
                        rtlfillGrey5.Visibility = Visibility.Collapsed;
                        rtlfill5.Visibility = Visibility.Collapsed;
                        rtlfillGrey7.Visibility = Visibility.Collapsed;
                        rtlfill7.Visibility = Visibility.Collapsed;
                        rtlfillGrey8.Visibility = Visibility.Collapsed;
                        rtlfill8.Visibility = Visibility.Collapsed;
                        break;
                    case "7":
                        // On "blaster ssk", colour "7" also changes shared state:
                        // Singleton.SwitchValueColor becomes "7" and the current keyzone's type is
                        // set to SBKeyboardType. Global.Instance.CurrentKeyzone must therefore not
                        // be null.
                        if (Global.Instance.CurrentDevice.DevTypeName == "blaster ssk")
                        {
                            Singleton.SwitchValueColor = "7";
                            Global.Instance.CurrentKeyzone.Tag.type = (uint)KeyzoneEffectDevice.SBKeyboardType;
                            // Bootshownocolor shows grey and hides the rest. The lines after it
                            // must follow this call, because they hide grey again and show swatch
                            // 7.
                            Bootshownocolor(Global.Instance.CurrentDevice.CurrentLEDPreset.Value);
                            rtlfillGrey7.Visibility = Visibility.Collapsed;
                            rtlfill7.Visibility = Visibility.Visible;
                            rtlfill7.Fill =
                         new SolidColorBrush(
                             (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(device.CurrentLEDPreset.Value.ColorChart.Color.ToString())));
                            rtlfill.Visibility = Visibility.Collapsed;
                            rtlfillGrey.Visibility = Visibility.Collapsed;
                            rtlfillGrey1.Visibility = Visibility.Collapsed;
                            rtlfill1.Visibility = Visibility.Collapsed;
                            rtlfillGrey2.Visibility = Visibility.Collapsed;
                            rtlfill2.Visibility = Visibility.Collapsed;
                            rtlfillGrey3.Visibility = Visibility.Collapsed;
                            rtlfill3.Visibility = Visibility.Collapsed;
                            rtlfillGrey4.Visibility = Visibility.Collapsed;
                            rtlfill4.Visibility = Visibility.Collapsed;
                            rtlfillGrey5.Visibility = Visibility.Collapsed;
                            rtlfill5.Visibility = Visibility.Collapsed;
                            rtlfillGrey6.Visibility = Visibility.Collapsed;
                            rtlfill6.Visibility = Visibility.Collapsed;
                            rtlfillGrey8.Visibility = Visibility.Collapsed;
                            rtlfill8.Visibility = Visibility.Collapsed;

                        }
                        else if (Global.Instance.CurrentDevice.DevTypeName == "sbaxxon")
                        {
                            // On "sbaxxon", colour "7" shows swatch 8, as in Bootshowloopcolor;
                            // grey and every other swatch are hidden.
                            rtlfillGrey8.Visibility = Visibility.Collapsed;
                            rtlfill8.Visibility = Visibility.Visible;
                            rtlfill8.Fill =
                        new SolidColorBrush(
                             (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(device.CurrentLEDPreset.Value.ColorChart.Color.ToString())));
                            rtlfill.Visibility = Visibility.Collapsed;
                            rtlfillGrey.Visibility = Visibility.Collapsed;
                            rtlfillGrey1.Visibility = Visibility.Collapsed;
                            rtlfill1.Visibility = Visibility.Collapsed;
                            rtlfillGrey2.Visibility = Visibility.Collapsed;
                            rtlfill2.Visibility = Visibility.Collapsed;
                            rtlfillGrey3.Visibility = Visibility.Collapsed;
                            rtlfill3.Visibility = Visibility.Collapsed;
                            rtlfillGrey4.Visibility = Visibility.Collapsed;
                            rtlfill4.Visibility = Visibility.Collapsed;
                            rtlfillGrey5.Visibility = Visibility.Collapsed;
                            rtlfill5.Visibility = Visibility.Collapsed;
                            rtlfillGrey6.Visibility = Visibility.Collapsed;
                            rtlfill6.Visibility = Visibility.Collapsed;
                            rtlfillGrey7.Visibility = Visibility.Collapsed;
                            rtlfill7.Visibility = Visibility.Collapsed;

                        }
                        else
                        {
                            // Other device types hide swatches 7 and 8 and leave the rest as they
                            // were.
                            rtlfillGrey7.Visibility = Visibility.Collapsed;
                            rtlfill7.Visibility = Visibility.Collapsed;
                            rtlfillGrey8.Visibility = Visibility.Collapsed;
                            rtlfill8.Visibility = Visibility.Collapsed;
                        }
                        break;
                    case "8":
                        {
                            // "8" shows swatch 8 alone, in the preset's colour.
                            rtlfillGrey8.Visibility = Visibility.Collapsed;
                            rtlfill8.Visibility = Visibility.Visible;
                            rtlfill8.Fill =
                        new SolidColorBrush(
                         (ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(device.CurrentLEDPreset.Value.ColorChart.Color.ToString())));
                            rtlfill.Visibility = Visibility.Collapsed;
                            rtlfillGrey.Visibility = Visibility.Collapsed;
                            rtlfillGrey1.Visibility = Visibility.Collapsed;
                            rtlfill1.Visibility = Visibility.Collapsed;
                            rtlfillGrey2.Visibility = Visibility.Collapsed;
                            rtlfill2.Visibility = Visibility.Collapsed;
                            rtlfillGrey3.Visibility = Visibility.Collapsed;
                            rtlfill3.Visibility = Visibility.Collapsed;
                            rtlfillGrey4.Visibility = Visibility.Collapsed;
                            rtlfill4.Visibility = Visibility.Collapsed;
                            rtlfillGrey5.Visibility = Visibility.Collapsed;
                            rtlfill5.Visibility = Visibility.Collapsed;
                            rtlfillGrey6.Visibility = Visibility.Collapsed;
                            rtlfill6.Visibility = Visibility.Collapsed;
                            rtlfillGrey7.Visibility = Visibility.Collapsed;
                            rtlfill7.Visibility = Visibility.Collapsed;
                            break;
                        }
                    default:
                        break;
                }
            }
        }
        #endregion
        #region Profile Selection
        /// <summary>
        /// Runs when a profile row is picked. Only the first added item is used. An event that only
        /// removes items does nothing, and so does any event while the device has no current
        /// preset.
        /// </summary>
        private void listBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Boolean IsSelected;

            if (e.AddedItems.Count > 0)
            {
                // Items must be Task objects with IsSelected and Position; any other item gives
                // null here and the next reads throw.
                IsSelected = (e.AddedItems[0] as Task).IsSelected;
                Task item = e.AddedItems[0] as Task;

                string position = item.Position;
                if (device.CurrentLEDPreset.HasValue)
                {
                    // The Where is deferred, so Convert.ToUInt32 on the row's Position runs only
                    // when matchingProfiles is enumerated below. Because of that, a "Test" row is never
                    // converted. Any other Position that is not a plain unsigned number throws at
                    // that enumeration (FormatException, or OverflowException for a negative
                    // number). A null Position converts to 0.
                    IEnumerable<LEDPresetInfo> matchingProfiles = listDeviceLEDProfiles.Where(profile => profile.Key == Convert.ToUInt32((position)));
                    if (position != "Test")
                    {
                        // Every profile with a matching Key is applied in list order, so with
                        // duplicate keys the last one decides the final preset.
                        foreach (var profile in matchingProfiles)
                        {
                            Ledsetup(profile);
                        }
                    }
                    // The row-0 reset applies only when the event comes from a ListBox.
                    if (sender is ListBox && device.CurrentLEDPreset != null)
                    {
                        // Row 0 also resets the individual-LED entries to SOLO and sends them to
                        // the device.
                        if ((sender as ListBox).SelectedIndex == 0)
                        {
                            // Tag holds device.CurrentLEDPreset as it is after Ledsetup, which is
                            // the selected row's preset.
                            device.IndividualLED["SOLO"].Tag = device.CurrentLEDPreset;
                            device.IndividualLED["SOLO"].Enabled = true;
                            device.IndividualLED["PULSATE"].Enabled = false;
                            device.IndividualLED["DEFAULT"].Enabled = false;
                            // SendIndividualLED is bracketed by StartUDSession and StopUDSession;
                            // keep the three calls together and in this order.
                            Global.Instance.CurrentDevice.StartUDSession();
                            Global.Instance.CurrentDevice.SendIndividualLED(device.IndividualLED);
                            Global.Instance.CurrentDevice.StopUDSession();
                            // The logo colour is copied only for "blasterxssk" with a non-keyboard
                            // preset.
                            if (Global.Instance.CurrentDevice.DevTypeName == "blasterxssk")
                            {
                                if (device.CurrentLEDPreset.Value.DeviceType != EffectDevice.Keyboard)
                                {
                                    // Skipped when device.LogoColorChart is not set. A null
                                    // colour leaves the logo frames with their previous fill.
                                    if (device.LogoColorChart != null)
                                    {
                                        // The logo colour goes into Default.LogoValuewx and, when
                                        // it is set, fills both logo frames.
                                        Default.LogoValuewx = device.LogoColorChart.Color;
                                        if (Default.LogoValuewx != null)
                                            L_DN_CTKEYBOARD_LEDIndex_Logo_Frame.Fill = new SolidColorBrush(ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(Default.LogoValuewx));
                                        if (Default.LogoValuewx != null)
                                            DN_CTKEYBOARD_LEDIndex_Logo_Frame.Fill = new SolidColorBrush(ZalnoBex.SBConV1.KeyboardLightingMenuPage.ConvertToColorFromHex(Default.LogoValuewx));
                                    }


                                }

                            }
                        }
                    }
                    // These lines cast sender to ListBox with no type check, so the handler
                    // expects a ListBox sender. The row index goes into
                    // Singleton.SelectedIndexvalue and selecteditem, which selectmotion1 compares
                    // with "0". The row's Position goes into selectedPosition.
                    Singleton.SelectedIndexvalue = (sender as ListBox).SelectedIndex;
                    selecteditem = (sender as ListBox).SelectedIndex;
                    selectedPosition = item.Position;
                    if (device.DevTypeName == "blasterxssk")
                    {
                        // For "blasterxssk", ProfileImgae is hidden unless Singleton.SourceA is
                        // 248; at 248 it keeps its visibility.
                        if (Singleton.SourceA != 248)
                        {
                            System.Windows.Controls.Image Img = (System.Windows.Controls.Image)this.FindName("ProfileImgae");
                            Img.Visibility = Visibility.Collapsed;
                        }
                    }
                    // Refreshes the page for the current keyzone after the row-0 and logo updates.
                    // Ledsetup has already called BootOnLoad once for each applied profile.
                    this.BootOnLoad(Global.Instance.CurrentKeyzone);
                }
            }
        }
        /// <summary>
        /// Applies a profile row but keeps the brightness and colour chart value that were current
        /// before. Example: with Brightness 0.8 and chart "3" beforehand, the preset made current
        /// by SetLEDPreset ends with 0.8 and "3" whatever its own values were. BootOnLoad runs
        /// between SetLEDPreset and the restore, so it sees the applied preset's own brightness and
        /// colour.
        /// </summary>
        private void Ledsetup(LEDPresetInfo profile)
        {
            double Brightness = device.CurrentLEDPreset.Value.Brightness;
            String ColorChart = device.CurrentLEDPreset.Value.ColorChart.Value;
            device.SetLEDPreset(profile.Key, true);
            BootOnLoad(Global.Instance.CurrentKeyzone);
            // Writes the kept values into whatever preset SetLEDPreset made current.
            device.CurrentLEDPreset.Value.Brightness = Brightness;
            device.CurrentLEDPreset.Value.ColorChart.Value = ColorChart;
        }
        #endregion
        #region "update profile to sb based in click"
        //For updating profile to sb while clicking a new profile
        public void UpdateDeviceProfiles()
        {
            // A new HIDControl is created on each call; only its UpdateLEDStatus and ReportIndex
            // are read, to decide the fallback below.
            HIDControl hidCtrl = new HIDControl();
            // ledTask is used only in the fallback below, to add profiles to tasks.
            Tasks ledTask = new Tasks();
            // listDeviceLEDProfiles must be filled before the search below; its entries are built from
            // the device's live LED config.
            createCurrentProfile();
            bool isFound = false;
            #region "SoundkoreUpdate"
            for (int i = 0; i < listDeviceLEDProfiles.Count; i++)
            {
                // Match on effect, motion index and direction only; colour, brightness and speed
                // are ignored. createCurrentProfile clamped the list entries to effect 4, so a
                // device effect of 5 or more never matches and isFound stays false. The first
                // match wins, and i is used as the list box row, so the rows must be in
                // listDeviceLEDProfiles order.
                if (listDeviceLEDProfiles[i].Effect == device.CurrentLEDPreset.Value.Effect &&
                    listDeviceLEDProfiles[i].MotionIndex == device.CurrentLEDPreset.Value.MotionIndex &&
                    listDeviceLEDProfiles[i].MotionDirection == device.CurrentLEDPreset.Value.MotionDirection)
                {
                    // The matched entry's Key is copied into the current preset and applied with
                    // SetLEDPreset, and the row with the same index is selected. When called from
                    // the constructor, this runs before listBox.ItemsSource is assigned.
                    device.CurrentLEDPreset.Value.Key = listDeviceLEDProfiles[i].Key;
                    device.SetLEDPreset(device.CurrentLEDPreset.Value.Key, true);
                    listBox.SelectedIndex = i;
                    isFound = true;
                    break;
                }
            }
            #region "'KeySound implemation is here"
            // Fallback when no entry matched and HIDControl reports UpdateLEDStatus with a
            // non-zero ReportIndex. LED profiles are added to tasks, and the device's current LED
            // config is updated through Global.Instance.KbdManager. If either HID condition fails,
            // no row is selected.
            if (hidCtrl.UpdateLEDStatus && isFound == false && hidCtrl.ReportIndex != 0)
            {
                ledTask.AddLedProfiles(tasks);
                // Row 0 is selected after the profiles are added to tasks.
                listBox.SelectedIndex = 0;
                device.UpdateCurrentLedConfig(Global.Instance.KbdManager);
            }
            #endregion
            #endregion

        }
        #endregion
        #region "To get sound values fro selected profile and udpate to UI"
        /// <summary>
        /// Turns the device's live LED config into list entries, all read from one GetLedConfig
        /// call. The entries are keyed by LedConfig.Sound1, by 6 on "blaster ssk" only, by 7
        /// always, and by 8 on "sbaxxon" only, in that order. "blaster ssk" and "sbaxxon" therefore
        /// get three entries and other types two. Each copies motion, direction, brightness, colour
        /// chart and speed from the config and sets IndividualLEDs to false.
        /// </summary>
        private void createCurrentProfile()
        {
            FpConfigurationManager fpMgr = new FpConfigurationManager();
            // Must run first: every field read below comes from device.LedConfig as this call
            // leaves it.
            device.GetLedConfig();

            LEDPresetInfo presetInfo = new LEDPresetInfo("test", device.LedConfig.Sound1, device.LedConfig.Effect);
            // Name0 is formatted from presetInfo.Effect before the clamp below. Example: if Effect
            // is 9 and Sound1 is 2, Name0 is "9_2", while the stored Effect becomes 4.
            presetInfo.Name0 = string.Format("{0}_{1}", presetInfo.Effect, device.LedConfig.Sound1);
            if (presetInfo.MotionIndex != device.LedConfig.MotionIndex)
            {
                presetInfo.MotionIndex = device.LedConfig.MotionIndex;
            }
            presetInfo.MotionDirection = device.LedConfig.MotionDirection;
            presetInfo.Brightness = device.LedConfig.Brightness;
            presetInfo.ColorChart.Value = device.LedConfig.ColorChart;

            presetInfo.TimeSpeedIndex = device.LedConfig.TimeSpeedIndex;
            presetInfo.IndividualLEDs = false;

            // Frequencies are computed before the clamp, so they follow the full effect number.
            // Example: effect 9 fills CSoundReactiveEx with high-band colours and is then stored
            // as 4. Effects 0 to 3 are kept as they are.
            createFrequencies(presetInfo);
            presetInfo.Effect = (presetInfo.Effect >= 4) ? 4 : presetInfo.Effect;
            listDeviceLEDProfiles.Add(presetInfo);

            // The 6 entry is built on every device, but only added to the list for "blaster ssk".
            LEDPresetInfo presetInfoCustom = new LEDPresetInfo("test", 6, device.LedConfig.Effect);
            presetInfoCustom.Name0 = string.Format("{0}_{1}", presetInfoCustom.Effect, 6);
            presetInfoCustom.MotionIndex = device.LedConfig.MotionIndex;
            presetInfoCustom.MotionDirection = device.LedConfig.MotionDirection;
            presetInfoCustom.Brightness = device.LedConfig.Brightness;
            presetInfoCustom.ColorChart.Value = device.LedConfig.ColorChart;

            presetInfoCustom.TimeSpeedIndex = device.LedConfig.TimeSpeedIndex;
            presetInfoCustom.IndividualLEDs = false;
            if (device.DevTypeName == "blaster ssk")
            {
                createFrequencies(presetInfoCustom);
                presetInfoCustom.Effect = (presetInfoCustom.Effect >= 4) ? 4 : presetInfoCustom.Effect;
                listDeviceLEDProfiles.Add(presetInfoCustom);
            }
            LEDPresetInfo presetInfoDynm = new LEDPresetInfo("test", 7, device.LedConfig.Effect);
            presetInfoDynm.Name0 = string.Format("{0}_{1}", presetInfoDynm.Effect, 7);
            // Only the 7 and 8 entries set ColorChart.Id; the other two keep whatever Id their
            // constructor gives them.
            presetInfoDynm.ColorChart.Id = 7;
            presetInfoDynm.MotionIndex = device.LedConfig.MotionIndex;
            presetInfoDynm.MotionDirection = device.LedConfig.MotionDirection;
            presetInfoDynm.Brightness = device.LedConfig.Brightness;
            presetInfoDynm.ColorChart.Value = device.LedConfig.ColorChart;

            presetInfoDynm.TimeSpeedIndex = device.LedConfig.TimeSpeedIndex;
            presetInfoDynm.IndividualLEDs = false;
            // The 7 entry, and the 8 entry below, get frequency colours only when ConnectionInfo
            // has the STORAGE bit; otherwise their Frequencies stay as constructed.
            if ((device.Data.ConnectionInfo & (uint)Global.ConnectionType.STORAGE) != 0)
                createFrequencies(presetInfoDynm);
            presetInfoDynm.Effect = (presetInfoDynm.Effect >= 4) ? 4 : presetInfoDynm.Effect;
            listDeviceLEDProfiles.Add(presetInfoDynm);
            // Only "sbaxxon" gets the 8 entry, which is placed last.
            if (device.DevTypeName == "sbaxxon")
            {
                LEDPresetInfo presetInfoLow = new LEDPresetInfo("test", 8, device.LedConfig.Effect);
                presetInfoLow.Name0 = string.Format("{0}_{1}", presetInfoLow.Effect, 8);
                presetInfoLow.ColorChart.Id = 8;
                presetInfoLow.MotionIndex = device.LedConfig.MotionIndex;
                presetInfoLow.MotionDirection = device.LedConfig.MotionDirection;
                presetInfoLow.Brightness = device.LedConfig.Brightness;
                presetInfoLow.ColorChart.Value = device.LedConfig.ColorChart;

                presetInfoLow.TimeSpeedIndex = device.LedConfig.TimeSpeedIndex;
                presetInfoLow.IndividualLEDs = false;
                if ((device.Data.ConnectionInfo & (uint)Global.ConnectionType.STORAGE) != 0)
                    createFrequencies(presetInfoLow);
                presetInfoLow.Effect = (presetInfoLow.Effect >= 4) ? 4 : presetInfoLow.Effect;
                listDeviceLEDProfiles.Add(presetInfoLow);
            }
        }
        #endregion
        #region "Frequency"
        /// <summary>
        /// Builds sound-reactive colour lists from the current LED colours and stores them on
        /// presetInfo. The red, green and blue of each LedList entry go into three arrays of 2304
        /// floats, and unused slots stay 0. Example: 104 LEDs fill slots 0 to 103. A LedList longer
        /// than 2304 throws IndexOutOfRangeException.
        /// </summary>
        private void createFrequencies(LEDPresetInfo presetInfo)
        {
            float[] xValues = new float[2304];
            float[] yValues = new float[2304];
            float[] zValues = new float[2304];
            for (int x = 0; x < device.LedConfig.LedList.Length; x++)
            {
                xValues[x] = device.LedConfig.LedList[x].Red;
                yValues[x] = device.LedConfig.LedList[x].Green;
                zValues[x] = device.LedConfig.LedList[x].Blue;
            }
            SoundReactiveRGBStruct srgb;
            FpConfigurationManager fpMgr = new FpConfigurationManager();
            FFTSignalDataStruct fft = new FFTSignalDataStruct(xValues, yValues, zValues);
            // All three gains use the same Sensitivity value.
            GainsStruct gains = new GainsStruct(device.LedConfig.Sensitivity, device.LedConfig.Sensitivity, device.LedConfig.Sensitivity);
            // SoundReactiveRGB runs once for each band: Sub, Low, Mid, High, Full and Overall.
            // Every call uses the same signal, gains, RGBMixer meter and FinalGain. The returned
            // lists are passed on in that order, with index 0.
            this.SetFrequenciesForProfile(presetInfo, fpMgr.SoundReactiveRGB(fft, BandType.Sub, gains, ColorMeter.RGBMixer, device.LedConfig.FinalGain, out srgb), fpMgr.SoundReactiveRGB(fft, BandType.Low, gains, ColorMeter.RGBMixer, device.LedConfig.FinalGain, out srgb),
                                                           fpMgr.SoundReactiveRGB(fft, BandType.Mid, gains, ColorMeter.RGBMixer, device.LedConfig.FinalGain, out srgb), fpMgr.SoundReactiveRGB(fft, BandType.High, gains, ColorMeter.RGBMixer, device.LedConfig.FinalGain, out srgb),
                                                           fpMgr.SoundReactiveRGB(fft, BandType.Full, gains, ColorMeter.RGBMixer, device.LedConfig.FinalGain, out srgb), fpMgr.SoundReactiveRGB(fft, BandType.Overall, gains, ColorMeter.RGBMixer, device.LedConfig.FinalGain, out srgb), 0);
        }
        //for updating frequencies.
        private void SetFrequenciesForProfile(LEDPresetInfo presetInfo, List<System.Drawing.Color> subColors,
            List<System.Drawing.Color> lowColors, List<System.Drawing.Color> midColors,
            List<System.Drawing.Color> highColors, List<System.Drawing.Color> fullColors, List<System.Drawing.Color> overallColors, int index = 0)
        {
            // A null preset is ignored and keeps its Frequencies.
            if (presetInfo != null)
            {
                EffectFrequency eFreq = new EffectFrequency();
                // hindex uses the parameterless constructor. The others take the first 16 colours
                // of one band: findex low, mindex mid, lindex high, jindex full and kindex
                // overall. All five are built before the switch, so each of those lists needs at
                // least 16 entries, even for effects that use hindex. Otherwise the List indexer
                // throws ArgumentOutOfRangeException.
                ULEDFrequency hindex = new ULEDFrequency();
                ULEDFrequency findex = new ULEDFrequency(lowColors[0], lowColors[1], lowColors[2], lowColors[3], lowColors[4], lowColors[5], lowColors[6], lowColors[7],
                                            lowColors[8], lowColors[9], lowColors[10], lowColors[11], lowColors[12], lowColors[13], lowColors[14], lowColors[15]);
                ULEDFrequency mindex = new ULEDFrequency(midColors[0], midColors[1], midColors[2], midColors[3], midColors[4], midColors[5], midColors[6], midColors[7],
                                           midColors[8], midColors[9], midColors[10], midColors[11], midColors[12], midColors[13], midColors[14], midColors[15]);
                ULEDFrequency lindex = new ULEDFrequency(highColors[0], highColors[1], highColors[2], highColors[3], highColors[4], highColors[5], highColors[6], highColors[7],
                                           highColors[8], highColors[9], highColors[10], highColors[11], highColors[12], highColors[13], highColors[14], highColors[15]);
                ULEDFrequency jindex = new ULEDFrequency(fullColors[0], fullColors[1], fullColors[2], fullColors[3], fullColors[4], fullColors[5], fullColors[6], fullColors[7],
                                            fullColors[8], fullColors[9], fullColors[10], fullColors[11], fullColors[12], fullColors[13], fullColors[14], fullColors[15]);
                ULEDFrequency kindex = new ULEDFrequency(overallColors[0], overallColors[1], overallColors[2], overallColors[3], overallColors[4], overallColors[5], overallColors[6], overallColors[7],
                                            overallColors[8], overallColors[9], overallColors[10], overallColors[11], overallColors[12], overallColors[13], overallColors[14], overallColors[15]);

                // Effect picks the single slot that is filled: 3 gets the low colours, 9 high, 11
                // mid, 12 full and 13 overall. Effects 0 to 2, 4 to 8, 10 and 14 get hindex, and
                // any other effect fills no slot. Example: effect 11 sets CSoundReactiveAdvanced
                // from midColors.
                switch (presetInfo.Effect)
                {
                    case 0:
                        eFreq.CSolid = hindex;
                        break;
                    case 1:
                        eFreq.CBreathing = hindex;
                        break;
                    case 2:
                        eFreq.CSpectrum = hindex;
                        break;
                    case 3:
                        eFreq.CSoundReactive = findex;
                        break;
                    case 4:
                        eFreq.CCustom = hindex;
                        break;
                    case 5:
                        eFreq.CIndividual = hindex;
                        break;
                    case 6:
                        eFreq.CCosmic = hindex;
                        break;
                    case 7:
                        eFreq.CCustomEx = hindex;
                        break;
                    case 8:
                        eFreq.CTeam = hindex;
                        break;
                    case 9:
                        eFreq.CSoundReactiveEx = lindex;
                        break;
                    case 10:
                        eFreq.CSoundReactiveFull = hindex;
                        break;
                    case 11:
                        eFreq.CSoundReactiveAdvanced = mindex;
                        break;
                    case 12:
                        eFreq.CSoundReactiveFullComplete = jindex;
                        break;
                    case 13:
                        eFreq.CSoundReactiveAdvancedComplete = kindex;
                        break;
                    case 14:
                        eFreq.CHueBreathing = hindex;
                        break;
                }
                // The new EffectFrequency replaces any earlier one, so slots set before this call
                // are dropped, even when the effect matched no case.
                presetInfo.Frequencies = eFreq;
            }
        }
        #endregion


    }
}
