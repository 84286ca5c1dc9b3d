/*
 * Handles selecting individual mouse LEDs on the lighting page and previewing their colors. Clicks
 * on LED shapes, or Ctrl+A, build SelectedLEDList. OnKeyAdded then reads the selected LED's color
 * and pattern back through hidCtrl to set the solo swatch, the pattern radio buttons and the
 * motion panel. The zone list switches between the All and Custom modes through
 * EnableGlobalPatterns and EnableIndividualPatterns, which push the mode to the device and redraw
 * the preview. Both raise bUpdateUI while they change the list, so its SelectionChanged handler
 * does not run its own logic a second time. CBMOUSE_PERKEYINFO receives per-LED pattern and color
 * reports and paints or animates the matching "B_" shapes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.ComponentModel;

using Talrerio.Platform.HIDMgr;
using Talrerio.Platform.Analytics;
using System.Windows.Media.Animation;
using log4net;
using System.Runtime.CompilerServices;

namespace ZalnoBex.SBConV1
{
    public partial class MouseLightingMenuPage : UserControl, INotifyPropertyChanged
    {        
        /// <summary>
        /// Toggles the clicked LED in SelectedLEDList and refreshes the panel. The sender must be a
        /// Path whose Name is exactly an LED index member name, because Enum.Parse throws on any
        /// other name.
        /// </summary>
        private void click_LED(object sender, MouseButtonEventArgs e)
        {
            // this shouldn't happen because the popup window should block the user from going to the UI. The disabled logic is just to double-confirm.
            if (hidCtrl != null && hidCtrl.NeedFWUpdate())
            {
                return;
            }

            // Clicking an LED while the zone list shows All first switches the page to Custom
            // mode, and writes that mode to the device because bSetToFW defaults to true.
            if (GetKeyZoneOptionFromUI() == LEDZonesType.All)
            {
                EnableIndividualPatterns();
            }

            if (sender is Path path)
            {
                CTHIDRpALibrary.CTMOUSE_LEDIndex nLedIndex = (CTHIDRpALibrary.CTMOUSE_LEDIndex)Enum.Parse(typeof(CTHIDRpALibrary.CTMOUSE_LEDIndex), path.Name);

                bool bAlreadySelected = false;
                // Removes the clicked LED if it is already selected. The loop breaks straight
                // after Remove, so the foreach never continues over a list that has changed under
                // it.
                foreach (CTHIDRpALibrary.CTMOUSE_LEDIndex idx in SelectedLEDList)
                {
                    if (nLedIndex == idx)
                    {
                        bAlreadySelected = true;
                        UnSelectLED(idx);
                        SelectedLEDList.Remove(idx);
                        // Left logo, left wheel, LED7 and LED9 each carry a partner (right logo,
                        // right wheel, LED8, LED10). The partner is stored in the list but not
                        // highlighted, so it is dropped together with its left LED.
                        if (idx == CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_XLOGO_LEFT)
                        {
                            SelectedLEDList.Remove(CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_XLOGO_RIGHT);
                        }
                        else if (idx == CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_WHEEL_LEFT)
                        {
                            SelectedLEDList.Remove(CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_WHEEL_RIGHT);
                        }
                        else if (idx == CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_LED7)
                        {
                            SelectedLEDList.Remove(CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_LED8);
                        }
                        else if (idx == CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_LED9)
                        {
                            SelectedLEDList.Remove(CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_LED10);
                        }
                        break;
                    }
                }

                // Holding Ctrl leaves the list as it is, so the click adds or toggles. A click on
                // the wheel, or any click while the wheel is in the list, goes through
                // ClearAllSelectedLEDs instead. Example: a Ctrl-click on LED7 with [LED9, LED10]
                // selected gives [LED9, LED10, LED7, LED8].
                if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && !(nLedIndex == CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_CTMOUSE_WHEEL || SelectedLEDList.Contains(CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_CTMOUSE_WHEEL)))
                {

                }
                else
                {
                    ClearAllSelectedLEDs();
                }
                // A plain click on an LED that was already selected removes it and adds nothing
                // back, so it works as a toggle. A new LED is added with its partner placed right
                // after it, which is the order OnKeyAdded's pair check expects. Example: clicking
                // WHEEL_LEFT on an empty list gives [WHEEL_LEFT, WHEEL_RIGHT].
                if (!bAlreadySelected)
                {
                    SelectLED(nLedIndex);
                    SelectedLEDList.Add(nLedIndex);
                    if (nLedIndex == CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_XLOGO_LEFT)
                    {
                        SelectedLEDList.Add(CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_XLOGO_RIGHT);
                    }
                    else if (nLedIndex == CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_WHEEL_LEFT)
                    {
                        SelectedLEDList.Add(CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_WHEEL_RIGHT);
                    }
                    else if (nLedIndex == CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_LED7)
                    {
                        SelectedLEDList.Add(CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_LED8);
                    }
                    else if (nLedIndex == CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_LED9)
                    {
                        SelectedLEDList.Add(CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_LED10);
                    }
                }

                // OnKeyAdded runs on every click, including one that empties the list, so the
                // panel always matches the list after the change.
                OnKeyAdded();
            }
        }


        /// <summary>
        /// Highlights the selection shape named exactly after the index with the theme's
        /// LEDSelected brush. These shapes have no "B_" prefix, unlike the color shapes. Total_LEDs
        /// and indices with no shape are ignored.
        /// </summary>
        private void SelectLED(CTHIDRpALibrary.CTMOUSE_LEDIndex nLedIdx)
        {
            if (nLedIdx == CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_Total_LEDs)
            {
                return;
            }

            string name = nLedIdx.ToString();
            // The cast throws if a non-Path element carries this name; a name with no element
            // gives null, which is skipped.
            Path path = (Path)FindName(name);
            if (path != null)
            {
                path.Fill = MalcolmUtil.GetSBConV1ThemeResourceSolidColorBrush("LEDSelected");
            }
        }

        /// <summary>
        /// Clears the highlight by giving the selection shape a fully transparent fill. Like
        /// SelectLED, it skips Total_LEDs and missing shapes.
        /// </summary>
        private void UnSelectLED(CTHIDRpALibrary.CTMOUSE_LEDIndex nLedIdx)
        {
            if (nLedIdx == CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_Total_LEDs)
            {
                return;
            }

            string name = nLedIdx.ToString();
            Path path = (Path)FindName(name);
            if (path != null)
            {
                path.Fill = new SolidColorBrush(Color.FromScRgb(0f, 0f, 0f, 0f));
            }
        }

        /// <summary>
        /// Rebuilds the individual-motion panel from SelectedLEDList. A single LED, or one of the
        /// four left/right pairs stored in that order, is read back from the device to show its
        /// color and pattern. An empty list or any other selection shows the grey swatch with no
        /// pattern checked.
        /// </summary>
        private void OnKeyAdded()
        {

            // bSetIndividualKeys records whether anything is selected; at the end it decides
            // whether the motion panel is uncovered.
            bSetIndividualKeys = SelectedLEDList.Count > 0;

            gridGlobalMotion.Visibility = System.Windows.Visibility.Hidden;
            gridIndividualMotion.Visibility = System.Windows.Visibility.Visible;

            WaveDirection.Visibility = System.Windows.Visibility.Hidden;
            DefaultDirection.Visibility = System.Windows.Visibility.Visible;
            // DefaultColor starts hidden and is shown again below only when the single selection
            // is the wheel.
            DefaultColor.Visibility = System.Windows.Visibility.Hidden;

            if (SelectedLEDList.Count == 0)
            {
                IndivPulsatePattern.IsChecked = false;
                IndivSoloPattern.IsChecked = false;
                IndivFollowGlobalPattern.IsChecked = false;
            }

            if (SelectedLEDList.Count == 1)
            {
                CTHIDRpALibrary.CTMOUSE_LEDIndex LEDIndEx = SelectedLEDList[0];                

                // The follow-global option is hidden when the single LED is the wheel or the whole
                // logo index, and shown for every other LED.
                IndivFollowGlobalPattern.Visibility = LEDIndEx != CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_CTMOUSE_WHEEL && LEDIndEx != CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_XLOGO ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                IndivFollowGlobalLabel.Visibility = LEDIndEx != CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_CTMOUSE_WHEEL && LEDIndEx != CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_XLOGO ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

                List<CTHIDRpALibrary.CTMOUSE_LEDIndex> queryList = new List<CTHIDRpALibrary.CTMOUSE_LEDIndex>();
                queryList.Add(LEDIndEx);
                List<Color> colorList = new List<Color>();
                List<CTHIDRpALibrary.CTLED_Pattern> patternList = null;
                // Reads the current color of this one LED into colorList. If nothing comes back,
                // the swatch keeps its previous color.
                hidCtrl.GetIndividualLEDColorForMouse(queryList, ref colorList, ref patternList, false);

                if (LEDIndEx == CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_CTMOUSE_WHEEL)
                {
                    SoloColor.Visibility = System.Windows.Visibility.Hidden;
                    DefaultColor.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    DefaultColor.Visibility = System.Windows.Visibility.Hidden;
                    SoloColor.Visibility = System.Windows.Visibility.Visible;
                    if (colorList.Count > 0)
                    {
                        // The read color is copied to three places that must agree: df.SoloColor,
                        // the solo swatch, and the device's "ColorLayerSolo" layer.
                        df.SoloColor = colorList[0];
                        rtlfillSolo.Fill = new SolidColorBrush(Color.FromArgb(colorList[0].A, colorList[0].R, colorList[0].G, colorList[0].B));
                        hidCtrl.FillColorByLayer("ColorLayerSolo", df.SoloColor.A, df.SoloColor.R, df.SoloColor.G, df.SoloColor.B);
                    }
                }

                SelectLED(LEDIndEx);
                // nPatternID starts as Invalid, so if the query leaves it unchanged, none of the
                // three pattern buttons is checked.
                CTHIDRpALibrary.CTLED_Pattern nPatternID = CTHIDRpALibrary.CTLED_Pattern.Invalid;
                UInt32 nPeriodTime = 10;
                hidCtrl.GetIndividualLEDPatternTimingForMouse(LEDIndEx, ref nPatternID, ref nPeriodTime);

                IndivPulsatePattern.IsChecked = nPatternID == CTHIDRpALibrary.CTLED_Pattern.Pulsate;
                IndivSoloPattern.IsChecked = nPatternID == CTHIDRpALibrary.CTLED_Pattern.Solo;
                IndivFollowGlobalPattern.IsChecked = nPatternID == CTHIDRpALibrary.CTLED_Pattern.FollowGlobal;

            }

            else if (SelectedLEDList.Count == 2)
            {
                IndivFollowGlobalPattern.Visibility = System.Windows.Visibility.Visible;
                IndivFollowGlobalLabel.Visibility = System.Windows.Visibility.Visible;
                // A pair is recognised only in [left, right] order, which click_LED ensures by
                // adding the partner right after the left LED. A pair stored the other way round
                // falls to the multi-selection branch.
                if (SelectedLEDList[0] == CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_XLOGO_LEFT && 
                    SelectedLEDList[1] == CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_XLOGO_RIGHT ||
                    SelectedLEDList[0] == CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_WHEEL_LEFT &&
                    SelectedLEDList[1] == CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_WHEEL_RIGHT ||
                    SelectedLEDList[0] == CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_LED7 &&
                    SelectedLEDList[1] == CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_LED8 ||
                    SelectedLEDList[0] == CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_LED9 &&
                    SelectedLEDList[1] == CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_LED10)
                {
                    // Only the left member is queried and highlighted, and its values stand for
                    // the whole pair. Example: [LED9, LED10] shows LED9's color and pattern.
                    CTHIDRpALibrary.CTMOUSE_LEDIndex LEDIndEx = SelectedLEDList[0];
                    
                    List<CTHIDRpALibrary.CTMOUSE_LEDIndex> queryList = new List<CTHIDRpALibrary.CTMOUSE_LEDIndex>();
                    queryList.Add(LEDIndEx);
                    List<Color> colorList = new List<Color>();
                    List<CTHIDRpALibrary.CTLED_Pattern> patternList = null;
                    hidCtrl.GetIndividualLEDColorForMouse(queryList, ref colorList, ref patternList, false);
                    if (colorList.Count > 0)
                    {
                        df.SoloColor = colorList[0];
                        rtlfillSolo.Fill = new SolidColorBrush(Color.FromArgb(colorList[0].A, colorList[0].R, colorList[0].G, colorList[0].B));
                        hidCtrl.FillColorByLayer("ColorLayerSolo", df.SoloColor.A, df.SoloColor.R, df.SoloColor.G, df.SoloColor.B);
                    }

                    SelectLED(LEDIndEx);
                    CTHIDRpALibrary.CTLED_Pattern nPatternID = CTHIDRpALibrary.CTLED_Pattern.Invalid;
                    UInt32 nPeriodTime = 10;
                    hidCtrl.GetIndividualLEDPatternTimingForMouse(LEDIndEx, ref nPatternID, ref nPeriodTime);

                    IndivPulsatePattern.IsChecked = nPatternID == CTHIDRpALibrary.CTLED_Pattern.Pulsate;
                    IndivSoloPattern.IsChecked = nPatternID == CTHIDRpALibrary.CTLED_Pattern.Solo;
                    IndivFollowGlobalPattern.IsChecked = nPatternID == CTHIDRpALibrary.CTLED_Pattern.FollowGlobal;
                }
                else
                {
                    // With no single LED to read from, the solo color is taken from the grey
                    // swatch's brush. If that fill yields no Color, default(Color) is used.
                    df.SoloColor = (rtlfillGrey.Fill).GetValue(SolidColorBrush.ColorProperty) as Color? ?? default(Color);
                    rtlfillSolo.Fill = rtlfillGrey.Fill;

                    IndivPulsatePattern.IsChecked = false;
                    IndivSoloPattern.IsChecked = false;
                    IndivFollowGlobalPattern.IsChecked = false;
                }

            }

            else
            {
                // The empty list also lands here, so zero LEDs and three or more LEDs look the
                // same, apart from bSetIndividualKeys.
                df.SoloColor = (rtlfillGrey.Fill).GetValue(SolidColorBrush.ColorProperty) as Color? ?? default(Color);
                rtlfillSolo.Fill = rtlfillGrey.Fill;

                IndivPulsatePattern.IsChecked = false;
                IndivSoloPattern.IsChecked = false;
                IndivFollowGlobalPattern.IsChecked = false;
            }

            // While the list is empty, the cover rectangle blocks the motion controls and the
            // label turns grey.
            if (bSetIndividualKeys)
            {
                rectCoverIndivMotion.Visibility = System.Windows.Visibility.Hidden;
                txtIndivMotion.Foreground = MalcolmUtil.GetSBConV1ThemeResourceSolidColorBrush("MainFontBrush");
            }
            else
            {
                rectCoverIndivMotion.Visibility = System.Windows.Visibility.Visible;
                txtIndivMotion.Foreground = MalcolmUtil.GetSBConV1ThemeResourceSolidColorBrush("LightingGreyBrush");
            }

            // UpdateIndividualControlUI runs last, after the selection, swatch and radio buttons
            // have all been set.
            UpdateIndividualControlUI();
        }

        /// <summary>
        /// Handles changes to the zone list. Changes made in code while bUpdateUI is true pass the
        /// guards and do nothing.
        /// </summary>
        private void listBoxLEDZone_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // this shouldn't happen because the popup window should block the user from going to the UI. The disabled logic is just to double-confirm.
            if (hidCtrl != null && hidCtrl.NeedFWUpdate())
            {
                // Clearing the selection here raises this event again with index -1. Both that
                // call and this one stop at the next check, so no mode change happens while a
                // firmware update is needed.
                listBoxLEDZone.SelectedIndex = -1;
            }

            if (listBoxLEDZone.SelectedIndex < 0)
            {
                return; // illegal selection
            }

            // bUpdateUI is true while EnableGlobalPatterns, EnableIndividualPatterns or
            // CBMOUSE_PERKEYINFO run, so an index they set does not trigger a second mode switch.
            if (!bUpdateUI)
            {
                //save cursor
                Cursor cursorPrev = this.Cursor;
                // The wait cursor stays up while the mode change talks to the device.
                Mouse.OverrideCursor = Cursors.Wait;

                //We are not trying to update the UI manually, so follow this to set the behaviour
                LEDZonesType keyZoneOption = (listBoxLEDZone.Items[listBoxLEDZone.SelectedIndex] as LEDZones).zoneType;
                switch (keyZoneOption)
                {
                    // Choosing All drops the LED selection and sets bNeedToSavePersonal before
                    // going back to global patterns. Custom switches to individual patterns, and
                    // any other zone type changes nothing.
                    case LEDZonesType.All:
                        ClearAllSelectedLEDs();
                        bNeedToSavePersonal = true;
                        EnableGlobalPatterns();// Main color is selected
                        break;
                    case LEDZonesType.Custom:
                        bNeedToSavePersonal = true;
                        EnableIndividualPatterns();
                        break;
                    default:
                        break;
                }

                //restore cursor
                Mouse.OverrideCursor = cursorPrev;
            }
        }

        // You need to find the specific key zone option in the combo box(static) of key options, since the sequence can change
        private LEDZonesType GetKeyZoneOptionFromUI()
        {
            // Returns Invalid when nothing is selected, which click_LED and
            // MousePage_PreviewKeyDown treat as neither All nor Custom.
            if (listBoxLEDZone.SelectedIndex >= 0)
            {
                return (listBoxLEDZone.Items[listBoxLEDZone.SelectedIndex] as LEDZones).zoneType;
            }
            return LEDZonesType.Invalid;
        }

        // In global mode, we need enforce a row of hid querying to fight a problem (fw couldn't report the key color if custom materialdesign for next mode has not been picked up by user yet)
        private void EnableGlobalPatterns(bool bSetToFW = true)
        {
            // bUpdateUI is saved here and restored at the end, so the SelectedIndex change below
            // passes through listBoxLEDZone_SelectionChanged without calling this method again.
            bool tPrevBUpdate = bUpdateUI;
            bUpdateUI = true;

            ClearAllSelectedLEDs();
            listBoxLEDZone.SelectedIndex = GetKeyZoneIndex(LEDZonesType.All);


            // Only this branch writes to the device. With bSetToFW false, the method just
            // reselects All and refreshes the preview from the device.
            if (bSetToFW)
            {
                CTHIDRpALibrary.CTLED_Pattern nloopingMode = CTHIDRpALibrary.CTLED_Pattern.Invalid; //indicating its an invalid parameter
                CTHIDRpALibrary.CTLED_PatternDirection nDireciton = CTHIDRpALibrary.CTLED_PatternDirection.Invalid;
                bool bSetDefaultForBlackKeys = true;

                hidCtrl.bGlobalPatternMode = true;
                hidCtrl.SetKeyboadPatternAllKey(true, nloopingMode, true, nDireciton, true, 0, bSetDefaultForBlackKeys);
            }

            // After the mode write, colors are read back: first GetColorFromHID, then an explicit
            // query for the logo and the wheel, which is the extra querying the comment above
            // describes.
            GetColorFromHID();
            List<CTHIDRpALibrary.CTMOUSE_LEDIndex> queryList = new List<CTHIDRpALibrary.CTMOUSE_LEDIndex>
            {
                    CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_XLOGO,
                    CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_CTMOUSE_WHEEL
            };

            hidCtrl.GetIndividualLEDColorForMouse(queryList);

            bUpdateUI = tPrevBUpdate;
        }

        /// <summary>
        /// Switches the page to Custom mode. It selects Custom in the zone list, optionally writes
        /// individual mode to the device, then redraws the preview and leaves the motion panel
        /// covered until an LED is picked.
        /// </summary>
        private void EnableIndividualPatterns(bool bSetToFW = true)
        {
            bool tPrevBUpdate = bUpdateUI;
            bUpdateUI = true;

            //Select the individual key zone option
            listBoxLEDZone.SelectedIndex = GetKeyZoneIndex(LEDZonesType.Custom);

            if (bSetToFW)
            {
                CTHIDRpALibrary.CTLED_Pattern nloopingMode = CTHIDRpALibrary.CTLED_Pattern.Invalid; //indicating its an invalid parameter
                CTHIDRpALibrary.CTLED_PatternDirection nDireciton = CTHIDRpALibrary.CTLED_PatternDirection.Invalid;
                bool bSetDefaultForBlackKeys = true;

                hidCtrl.bGlobalPatternMode = false;
                hidCtrl.SetKeyboadPatternAllKey(true, nloopingMode, true, nDireciton, true, 0, bSetDefaultForBlackKeys);
            }

            // The LED on/off state is read from the device only when the on/off checkbox is
            // visible; otherwise the checkbox is left as it is.
            bool bLEDsOn = false;

            if (cbLEDONOFF.Visibility == System.Windows.Visibility.Visible)
            {
                hidCtrl.GetIsKeyboardLEDOn(ref bLEDsOn);
                cbLEDONOFF.IsChecked = bLEDsOn;
            }

            UpdateOnOFFMode();

            // Order matters here: the global simulation is drawn first, and the individual or off
            // state is drawn over it.
            SimulateGlobalPatternOnUI(); // Simulate seems forcefully overwrite the color, so call this first, which is not that desirable

            // When the on/off checkbox is hidden, the LEDs are treated as on.
            if (cbLEDONOFF.Visibility == System.Windows.Visibility.Visible)
            {
                if (cbLEDONOFF.IsChecked == false)
                {
                    SimulateLEDOff();
                }
                else
                {
                    SimulateIndividualKeyOnUI();
                }
            }
            else
            {
                SimulateIndividualKeyOnUI();
            }
            
            // Resetting the radio buttons and covering the motion panel suits an empty selection.
            // When click_LED calls this method, it calls OnKeyAdded afterwards, which uncovers the
            // panel once an LED is in the list.
            IndivPulsatePattern.IsChecked = false;
            IndivSoloPattern.IsChecked = false;
            IndivFollowGlobalPattern.IsChecked = false;
            gridIndividualMotion.Visibility = System.Windows.Visibility.Visible;
            gridGlobalMotion.Visibility = System.Windows.Visibility.Hidden;

            UpdateIndividualControlUI();

            rectCoverIndivMotion.Visibility = System.Windows.Visibility.Visible;
            txtIndivMotion.Foreground = MalcolmUtil.GetSBConV1ThemeResourceSolidColorBrush("LightingGreyBrush");

            bUpdateUI = tPrevBUpdate;
        }

        /// <summary>
        /// Searches the zone list in order for the first item of the given type. Returns -1 when
        /// none matches, and assigning that to SelectedIndex clears the list selection.
        /// </summary>
        private int GetKeyZoneIndex(LEDZonesType AOption)
        {
            int zoneIndex = -1;
            for (int i = 0; i < listBoxLEDZone.Items.Count; ++i)
            {
                if ((listBoxLEDZone.Items[i] as LEDZones).zoneType == AOption)
                {
                    zoneIndex = i;
                    break;
                }
            }
            return zoneIndex;
        }

        /// <summary>
        /// Paints the preview for one per-LED report from the device. Pulsate animates the shape,
        /// Solo fills it, and any other pattern draws nothing.
        /// </summary>
        public void CBMOUSE_PERKEYINFO(CTHIDRpALibrary.CTMOUSE_LEDIndex nButtonID, CTHIDRpALibrary.CTLED_Pattern nPatternID, CTHIDRpALibrary.CTColour color, UInt32 nPeriodTimeMS)
        {
            bUpdateUI = true; // Just want to turn off the control safety. Not a good way but I don't have much resource to play on

            byte alpha = color.bAlpha;
            byte red = color.bRed;
            byte green = color.bGreen;
            byte blue = color.bBlue;

            bool bLEDsOn = true;

            // When the on/off checkbox is visible and unchecked, the reported color is replaced
            // with opaque black and no pulse is started.
            if (cbLEDONOFF.Visibility == System.Windows.Visibility.Visible)
            {
                if (cbLEDONOFF.IsChecked == false)
                {
                    bLEDsOn = false;
                    alpha = 0xff;
                    red = 0x00;
                    green = 0x00;
                    blue = 0x00;
                }
            }

            Color c255 = new Color();
            c255 = Color.FromArgb(alpha, red, green, blue);

            CTHIDRpALibrary.CTMOUSE_LEDIndex keyIndEx = CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_Total_LEDs;
            keyIndEx = nButtonID;

            if (nPatternID == CTHIDRpALibrary.CTLED_Pattern.Pulsate)
            {
                if (bLEDsOn)
                {
                    if (keyIndEx == CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_CTMOUSE_WHEEL)
                    {
                        // The wheel always pulses white, whatever color was reported. The period
                        // comes from the field nPeriodTimePulsateInMS, or 1000 ms when that field
                        // is zero or negative.
                        PulsateWheel(Color.FromArgb(0xff, 0xff, 0xff, 0xff), nPeriodTimePulsateInMS > 0 ? nPeriodTimePulsateInMS : 1000);
                    }
                    else
                    {
                        PulsateOneKeyOneColorLayer(keyIndEx, c255, nPeriodTimePulsateInMS > 0 ? nPeriodTimePulsateInMS : 1000);
                    }
                } 
                else
                {
                    // With the LEDs off, a pulsating LED is drawn as a static black fill.
                    FillStaticColorForKey(keyIndEx, c255);
                }
            }
            // All key selected
            else if (nPatternID == CTHIDRpALibrary.CTLED_Pattern.Solo)
            {
                switch (keyIndEx)
                {
                    // Total_LEDs in a report means every LED. The loop fills each index from
                    // XLOGO_LEFT's numeric value up to, but not including, 11.
                    case CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_Total_LEDs:
                        for (int i = (int)CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_XLOGO_LEFT, total = 11; i < total; ++i)
                        {
                            FillStaticColorForKey((CTHIDRpALibrary.CTMOUSE_LEDIndex)i, c255); // Just use the mono key color, since the base has been drawn during the pattern layer creation
                        }
                        break;

                    case CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_CTMOUSE_WHEEL:
                        // As with pulsing, a solo wheel is filled white regardless of the reported
                        // color or the on/off state.
                        FillStaticColorForWheel(Color.FromArgb(0xff, 0xff, 0xff, 0xff));
                        break;

                    default:
                        FillStaticColorForKey(keyIndEx, c255); // Just use the mono key color, since the base has been drawn during the pattern layer creation
                        break;

                }
            }
            bUpdateUI = false;
        }

        /// <summary>
        /// Color shapes are named "B_" plus the index name, separate from the selection shapes that
        /// SelectLED highlights. Total_LEDs has no single shape, and missing shapes are skipped.
        /// </summary>
        private void FillStaticColorForKey(CTHIDRpALibrary.CTMOUSE_LEDIndex nButtonID, Color c)
        {
            if (nButtonID == CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_Total_LEDs)
            {
                return;
            }
            Path path = (Path)FindName("B_" + nButtonID.ToString());
            if (path != null)
            {
                path.Fill = new SolidColorBrush(c);
            }
        }

        /// <summary>
        /// The wheel is drawn by two shapes, B_Wheel1 and B_Wheel2, and each gets its own brush; a
        /// missing shape is skipped on its own.
        /// </summary>
        private void FillStaticColorForWheel(Color c)
        {
            Path wheel1Path = (Path)FindName("B_Wheel1");
            if (wheel1Path != null)
            {
                wheel1Path.Fill = new SolidColorBrush(c);
            }

            Path wheel2Path = (Path)FindName("B_Wheel2");
            if (wheel2Path != null)
            {
                wheel2Path.Fill = new SolidColorBrush(c);
            }
        }

        /// <summary>
        /// Starts an endless pulse on one LED's color shape. A new brush is animated from
        /// transparent to C over time ms, then jumps back to transparent and repeats.
        /// </summary>
        public void PulsateOneKeyOneColorLayer(CTHIDRpALibrary.CTMOUSE_LEDIndex nButtonID, Color C, int time)
        {
            Path path = (Path)FindName("B_" + nButtonID.ToString());

            if (path != null)
            {
                SolidColorBrush sb = new SolidColorBrush();
                path.Fill = sb;
                // The brush is registered by name so the storyboard can target it. Any existing
                // registration is removed first, because RegisterName throws on a duplicate name,
                // which would happen on the second pulse for the same LED.
                string name = nButtonID.ToString() + "_Brush";
                if (FindName(name) != null)
                {
                    UnregisterName(name);
                }
                RegisterName(name, sb);

                ColorAnimation colorAnimation;
                colorAnimation = new ColorAnimation(Colors.Transparent, C, new Duration(TimeSpan.FromMilliseconds(time)));
                colorAnimation.BeginTime = TimeSpan.FromMilliseconds(0);

                Storyboard storyBoard = new Storyboard();
                storyBoard.RepeatBehavior = RepeatBehavior.Forever;

                storyBoard.Children.Add(colorAnimation);
                Storyboard.SetTargetName(colorAnimation, name);
                Storyboard.SetTargetProperty(colorAnimation, new PropertyPath(SolidColorBrush.ColorProperty));

                // Begin resolves the registered brush name through the path as its containing
                // object; passing true makes the storyboard controllable.
                storyBoard.Begin(path, true);
            }
        }

        /// <summary>
        /// Runs the same pulse as PulsateOneKeyOneColorLayer separately on each wheel shape, with
        /// brushes named B_Wheel1_Brush and B_Wheel2_Brush, so each half has its own storyboard.
        /// </summary>
        public void PulsateWheel(Color C, int time)
        {
            Path wheel1Path = (Path)FindName("B_Wheel1");
            Path wheel2Path = (Path)FindName("B_Wheel2");

            if (wheel1Path != null)
            {
                SolidColorBrush sb = new SolidColorBrush();
                wheel1Path.Fill = sb;
                string name = "B_Wheel1_Brush";
                if (FindName(name) != null)
                {
                    UnregisterName(name);
                }
                RegisterName(name, sb);

                ColorAnimation colorAnimation;
                colorAnimation = new ColorAnimation(Colors.Transparent, C, new Duration(TimeSpan.FromMilliseconds(time)));
                colorAnimation.BeginTime = TimeSpan.FromMilliseconds(0);

                Storyboard storyBoard = new Storyboard();
                storyBoard.RepeatBehavior = RepeatBehavior.Forever;

                storyBoard.Children.Add(colorAnimation);
                Storyboard.SetTargetName(colorAnimation, name);
                Storyboard.SetTargetProperty(colorAnimation, new PropertyPath(SolidColorBrush.ColorProperty));

                storyBoard.Begin(wheel1Path, true);
            }

            if (wheel2Path != null)
            {
                SolidColorBrush sb = new SolidColorBrush();
                wheel2Path.Fill = sb;
                string name = "B_Wheel2_Brush";
                if (FindName(name) != null)
                {
                    UnregisterName(name);
                }
                RegisterName(name, sb);

                ColorAnimation colorAnimation;
                colorAnimation = new ColorAnimation(Colors.Transparent, C, new Duration(TimeSpan.FromMilliseconds(time)));
                colorAnimation.BeginTime = TimeSpan.FromMilliseconds(0);

                Storyboard storyBoard = new Storyboard();
                storyBoard.RepeatBehavior = RepeatBehavior.Forever;

                storyBoard.Children.Add(colorAnimation);
                Storyboard.SetTargetName(colorAnimation, name);
                Storyboard.SetTargetProperty(colorAnimation, new PropertyPath(SolidColorBrush.ColorProperty));

                storyBoard.Begin(wheel2Path, true);
            }
        }

        /// <summary>
        /// Forwards the logo click to click_LED with CTMOUSE_LEDIndex_Logo as the sender. click_LED
        /// acts only if that object is a Path whose Name parses as an LED index.
        /// </summary>
        private void XLogoPressed(object sender, MouseButtonEventArgs e)
        {
            click_LED(CTMOUSE_LEDIndex_Logo, e);
        }

        /// <summary>
        /// Ctrl+A selects every LED, but only in Custom mode and not while a visible on/off
        /// checkbox is unchecked. Keyboard.Modifiers must equal Control exactly, so Ctrl+Shift+A is
        /// ignored.
        /// </summary>
        private void MousePage_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.A && Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (cbLEDONOFF.Visibility == System.Windows.Visibility.Visible)
                {
                    if (cbLEDONOFF.IsChecked == false)
                    {
                        return;
                    }
                }
                if (GetKeyZoneOptionFromUI() == LEDZonesType.Custom)
                {
                    Util.PrintDebug("Select all!");
                    ClearAllSelectedLEDs();

                    // Indices 0 through 12 are added one by one, skipping Total_LEDs if it falls
                    // in that range. Partners are added as ordinary entries here, so the list
                    // holds at least 12 items and OnKeyAdded takes its multi-selection branch with
                    // the grey swatch.
                    for (int i = 0, total = 13; i < total; ++i)
                    {
                        CTHIDRpALibrary.CTMOUSE_LEDIndex mButton = (CTHIDRpALibrary.CTMOUSE_LEDIndex)i;
                        if (mButton != CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDInd_Total_LEDs)
                        {
                            SelectLED(mButton);
                            SelectedLEDList.Add(mButton);
                        }
                    }
                    OnKeyAdded();
                }
            }
        }
    }
}
