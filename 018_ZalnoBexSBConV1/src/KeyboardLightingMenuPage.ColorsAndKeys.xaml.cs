/*
 * Reads the keyboard lighting state from the HID controller (hidCtrl) and mirrors it onto the
 * page, and handles clicks on the key shapes of the keyboard picture. GetColorFromHID queries
 * on/off, pattern, speed, direction and layer colors, then sets radio buttons, panel visibility,
 * the color swatches and the df color properties, and starts the matching preview through
 * SimulatePatternsOnUI. A key click toggles a key ID in SelectedButtonIDList, with Ctrl keeping
 * earlier keys. OnKeyAdded then switches the page to the individual-key panel and loads the
 * selected key's color and pattern. ApplyPatternToIndividualKeys writes one pattern to every
 * selected key and reads the resulting color back into the solo swatch. activeDirection, the
 * timing BPM and the KBGroup0 layer colors cached on hidCtrl are shared with SimulateWaveOnUI,
 * which turns them into an animated preview.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using Talrerio.Platform.HIDMgr;
using CTHIDRpALibrary;
using System.ComponentModel;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Media.Effects;
using System.Windows.Controls.Primitives;
using ZalnoBex.MB;

namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// The menu page of Keyboard lighting
    /// </summary>
    public partial class KeyboardLightingMenuPage : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Rebuilds the whole lighting panel from the controller: on/off first, then the global
        /// pattern and its direction, then which speed, direction and color panels are visible, and
        /// last the swatch colors and preview. bUpdateUI is held true while the controls are
        /// written.
        /// </summary>
        private void GetColorFromHID()
        {
            // The previous value is saved and restored at the end, rather than reset to false, so
            // a call made while the flag is already set leaves it set.
            bool oldBUpdateUI = bUpdateUI;
            bUpdateUI = true;

            // On/off
            if (cbLEDONOFF.Visibility == Visibility.Visible)
            {
                // The controller is only asked for on/off when the checkbox is shown, but
                // UpdateOnOFFMode below runs in either case.
                bool isOn = false;
                hidCtrl.GetIsKeyboardLEDOn(ref isOn);
                cbLEDONOFF.IsChecked = isOn;
            }
            UpdateOnOFFMode();

            // Check if Global Mode
            bool bGlobalPatternMode = false;
            // The return value only gates the debug print; the local bGlobalPatternMode drives the
            // speed and direction panels below, while the Solo radio and the motion grids read
            // hidCtrl.bGlobalPatternMode instead.
            if (hidCtrl.GetIsLEDPatternModeGlobal(ref bGlobalPatternMode))
            {
                Util.PrintDebug("bGlobalPatternMode =" + bGlobalPatternMode.ToString());
            }

            // If the global query fails, the pattern stays Off and activeDirection and
            // activeDirectionFlag keep whatever they held from earlier calls.
            CTLED_Pattern activePattern = CTLED_Pattern.APattern_Off;
            bool global = true;
            if (hidCtrl.GetGlobalLEDColorForKeyboard(global))
            {
                activePattern = hidCtrl.activeKBPattern;
                activeDirection = hidCtrl.activeKBPatternDirection;
                activeDirectionFlag = hidCtrl.activeKBDirectionFlag;
                // The cast maps the controller pattern onto ActivePatternIndex by numeric value,
                // so the two enums must share values.
                activePatternindex = (ActivePatternIndex)activePattern;
            }

            // The avatar image is chosen by the pattern's integer value.
            CurrentPersonalImage = GetAvatarImageWithPattern((int)activePattern);

            // Color
            AuroraPattern.IsChecked = (activePattern == CTLED_Pattern.APattern_Aurora);
            WavePattern.IsChecked = (activePattern == CTLED_Pattern.APattern_Wave);
            PulsatePattern.IsChecked = (activePattern == CTLED_Pattern.APattern_Pulsate);
            CyclePattern.IsChecked = (activePattern == CTLED_Pattern.APattern_Cycle);
            // Solo counts as checked only when the controller reports global pattern mode; this
            // result is read again by the color switch below.
            SoloPattern.IsChecked = (activePattern == CTLED_Pattern.APattern_Solo && hidCtrl.bGlobalPatternMode);
            // Repeats the assignment outside the success branch, so the index is set even when the
            // query failed, to the value of Off.
            activePatternindex = (ActivePatternIndex)activePattern;

            if (bGlobalPatternMode)
            {
                // In global mode Solo shows the static speed and the six animated patterns show
                // the BPM slider; any other pattern, Random or Off for example, hides both.
                // Outside global mode only the static speed is shown.
                StaticSpeed.Visibility = (activePattern == CTLED_Pattern.APattern_Solo) ? Visibility.Visible : Visibility.Collapsed;
                AuroraSpeed.Visibility =
                    (activePattern == CTLED_Pattern.APattern_Cycle ||
                    activePattern == CTLED_Pattern.APattern_Wave ||
                    activePattern == CTLED_Pattern.APattern_Pulsate ||
                    activePattern == CTLED_Pattern.APattern_BreathingCycle ||
                    activePattern == CTLED_Pattern.APattern_BreathingWave ||
                    activePattern == CTLED_Pattern.APattern_Aurora) ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                StaticSpeed.Visibility = Visibility.Visible;
                AuroraSpeed.Visibility = Visibility.Collapsed;
            }
            // The slider is loaded only while visible; Value1 gets the BPM as an int and ValueText
            // shows the same number as text.
            if (AuroraSpeed.Visibility == Visibility.Visible)
            {
                SldAuroraSpeed.Value1 = (int)hidCtrl.activeKBTimingBPM;
                SldAuroraSpeed.ValueText = hidCtrl.activeKBTimingBPM.ToString();
            }

            if (bGlobalPatternMode)
            {
                // Direction
                WaveDirection.Visibility = (activePattern == CTLED_Pattern.APattern_Wave) ? Visibility.Visible : Visibility.Collapsed;
                // Exactly one of the two direction panels is visible at a time.
                DefaultDirection.Visibility = (WaveDirection.Visibility == Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible;
            }
            else
            {
                WaveDirection.Visibility = Visibility.Collapsed;
                DefaultDirection.Visibility = Visibility.Visible;
            }

            // Each direction radio needs the Loop flag plus its matching direction, so with any
            // other flag all six stay unchecked.
            if (WaveDirection.Visibility == Visibility.Visible)
            {
                RadioButton_LoopLeft.IsChecked = (activeDirectionFlag == CTLED_PatternDirectionFlag.Loop && activeDirection == CTLED_PatternDirection.LeftToRight);
                RadioButton_LoopRight.IsChecked = (activeDirectionFlag == CTLED_PatternDirectionFlag.Loop && activeDirection == CTLED_PatternDirection.RightToLeft);
                RadioButton_LoopUp.IsChecked = (activeDirectionFlag == CTLED_PatternDirectionFlag.Loop && activeDirection == CTLED_PatternDirection.DownToUp);
                RadioButton_LoopDown.IsChecked = (activeDirectionFlag == CTLED_PatternDirectionFlag.Loop && activeDirection == CTLED_PatternDirection.UpToDown);
                RadioButton_Clockwise.IsChecked = (activeDirectionFlag == CTLED_PatternDirectionFlag.Loop && activeDirection == CTLED_PatternDirection.Clockwise);
                RadioButton_AntiClockwise.IsChecked = (activeDirectionFlag == CTLED_PatternDirectionFlag.Loop && activeDirection == CTLED_PatternDirection.AntiClockwise);
            }

            // The global motion grid and the individual motion grid are complementary, chosen by
            // the controller's mode field.
            gridMotion.Visibility = (!hidCtrl.bGlobalPatternMode) ? Visibility.Collapsed : Visibility.Visible;
            gridIndividualMotion.Visibility = (!hidCtrl.bGlobalPatternMode) ? Visibility.Visible : Visibility.Collapsed;
            // The BlasterX color area is always hidden here, whatever the pattern.
            colorBlasterX.Visibility = Visibility.Collapsed;

            // Color
            switch (activePattern)
            {
                // These three patterns have no user colors, so both color panels are hidden and
                // NoDefaultColor is shown before the preview starts.
                case CTLED_Pattern.APattern_Aurora:
                case CTLED_Pattern.APattern_BreathingPulsate:
                case CTLED_Pattern.APattern_Random:
                    DefaultColor.Visibility = Visibility.Collapsed;
                    SoloColor.Visibility = Visibility.Collapsed;
                    NoDefaultColor.Visibility = Visibility.Visible;

                    SimulatePatternsOnUI(activePattern);
                    break;
                // Every other pattern, including Off, goes through this branch and reads colors
                // from the controller cache.
                default:
                    NoDefaultColor.Visibility = Visibility.Collapsed;
                    byte alpha = 0x00;
                    byte red = 0x00;
                    byte green = 0x00;
                    byte blue = 0x00;

                    // True only for Solo in global mode, as set above; otherwise the eight group
                    // layers are read.
                    if (SoloPattern.IsChecked == true)
                    {
                        alpha = hidCtrl.KBSoloAlpha0;
                        red = hidCtrl.KBSoloRed0;
                        green = hidCtrl.KBSoloGreen0;
                        blue = hidCtrl.KBSoloBlue0;
                        Color newColor = Color.FromArgb(alpha, red, green, blue);
                        rtlfillSolo.Fill = new SolidColorBrush(newColor);
                        // Color.ToString gives an #AARRGGBB string and ColorConverter parses it
                        // back, so df.SoloColor ends up with the same ARGB as the swatch.
                        df.SoloColor = (Color)ColorConverter.ConvertFromString(newColor.ToString());

                        DefaultColor.Visibility = Visibility.Collapsed;
                        SoloColor.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // Layer0
                        alpha = hidCtrl.KBGroup0Alpha0;
                        red = hidCtrl.KBGroup0Red0;
                        green = hidCtrl.KBGroup0Green0;
                        blue = hidCtrl.KBGroup0Blue0;

                        Color newColor = Color.FromArgb(alpha, red, green, blue);
                        // Layers 0 to 6 fill rtlfill to rtlfill6 and the matching df.ChooseColor
                        // properties, one layer per step in the same order.
                        rtlfill.Fill = new SolidColorBrush(newColor);
                        df.ChooseColor = (Color)ColorConverter.ConvertFromString(newColor.ToString());

                        // Layer1
                        alpha = hidCtrl.KBGroup0Alpha1;
                        red = hidCtrl.KBGroup0Red1;
                        green = hidCtrl.KBGroup0Green1;
                        blue = hidCtrl.KBGroup0Blue1;
                        Color newColor1 = Color.FromArgb(alpha, red, green, blue);
                        rtlfill1.Fill = new SolidColorBrush(newColor1);
                        df.ChooseColor1 = (Color)ColorConverter.ConvertFromString(newColor1.ToString());

                        // Layer2
                        alpha = hidCtrl.KBGroup0Alpha2;
                        red = hidCtrl.KBGroup0Red2;
                        green = hidCtrl.KBGroup0Green2;
                        blue = hidCtrl.KBGroup0Blue2;

                        Color newColor2 = Color.FromArgb(alpha, red, green, blue);
                        rtlfill2.Fill = new SolidColorBrush(newColor2);
                        df.ChooseColor2 = (Color)ColorConverter.ConvertFromString(newColor2.ToString());

                        // Layer3
                        alpha = hidCtrl.KBGroup0Alpha3;
                        red = hidCtrl.KBGroup0Red3;
                        green = hidCtrl.KBGroup0Green3;
                        blue = hidCtrl.KBGroup0Blue3;

                        Color newColor3 = Color.FromArgb(alpha, red, green, blue);
                        rtlfill3.Fill = new SolidColorBrush(newColor3);
                        df.ChooseColor3 = (Color)ColorConverter.ConvertFromString(newColor3.ToString());

                        // Layer4
                        alpha = hidCtrl.KBGroup0Alpha4;
                        red = hidCtrl.KBGroup0Red4;
                        green = hidCtrl.KBGroup0Green4;
                        blue = hidCtrl.KBGroup0Blue4;

                        Color newColor4 = Color.FromArgb(alpha, red, green, blue);
                        rtlfill4.Fill = new SolidColorBrush(newColor4);
                        df.ChooseColor4 = (Color)ColorConverter.ConvertFromString(newColor4.ToString());

                        // Layer5
                        alpha = hidCtrl.KBGroup0Alpha5;
                        red = hidCtrl.KBGroup0Red5;
                        green = hidCtrl.KBGroup0Green5;
                        blue = hidCtrl.KBGroup0Blue5;

                        Color newColor5 = Color.FromArgb(alpha, red, green, blue);
                        rtlfill5.Fill = new SolidColorBrush(newColor5);
                        df.ChooseColor5 = (Color)ColorConverter.ConvertFromString(newColor5.ToString());

                        // Layer6
                        alpha = hidCtrl.KBGroup0Alpha6;
                        red = hidCtrl.KBGroup0Red6;
                        green = hidCtrl.KBGroup0Green6;
                        blue = hidCtrl.KBGroup0Blue6;
                        Color newColor6 = Color.FromArgb(alpha, red, green, blue);
                        rtlfill6.Fill = new SolidColorBrush(newColor6);
                        df.ChooseColor6 = (Color)ColorConverter.ConvertFromString(newColor6.ToString());

                        // Layer7
                        alpha = hidCtrl.KBGroup0Alpha7;
                        red = hidCtrl.KBGroup0Red7;
                        green = hidCtrl.KBGroup0Green7;
                        blue = hidCtrl.KBGroup0Blue7;
                        Color newColor7 = Color.FromArgb(alpha, red, green, blue);
                        // Layer 7 goes to rtlfillBlasterX rather than a numbered swatch; the wave
                        // previews in SimulateWaveOnUI take only layers 0 to 6.
                        rtlfillBlasterX.Fill = new SolidColorBrush(newColor7);
                        df.ChooseColor7 = (Color)ColorConverter.ConvertFromString(newColor7.ToString());

                        // Layout
                        DefaultColor.Visibility = (GetKeyZoneOptionFromUI() == KeyZoneOptions.All) ?
                            Visibility.Visible : Visibility.Collapsed;
                        // Color choices are only shown when the key zone option is All; any other
                        // zone shows NoDefaultColor instead.
                        NoDefaultColor.Visibility = (DefaultColor.Visibility == Visibility.Visible) ?
                            Visibility.Collapsed : Visibility.Visible;
                        SoloColor.Visibility = Visibility.Collapsed;

                        // The preview runs after the cache has been read, so it can use the layer
                        // colors just loaded.
                        SimulatePatternsOnUI(activePattern);
                    }
                    break;
            }

            // Runs on every path, since the switch has no early return.
            bUpdateUI = oldBUpdateUI;
        }

        /// <summary>
        /// Starts the wave preview for activeDirection using the cached layer 0 to 6 colors and a
        /// step time in milliseconds taken from the timing BPM. Directions other than the six
        /// handled here start no preview.
        /// </summary>
        private void SimulateWaveOnUI()
        {
            switch (activeDirection)
            {
                case CTLED_PatternDirection.UpToDown:
                case CTLED_PatternDirection.DownToUp:
                    CollectionKeyForWaveUPAndDown();
                    // The default 142 is what 60 BPM gives: 60000 / 60 = 1000, and 1000 / 7 = 142
                    // by integer division. At 120 BPM: 500 / 7 = 71.
                    int nAnimationTimeUpDown = 142;
                    // The BPM > 0 check keeps the division from dividing by zero; a BPM above 8571
                    // makes the integer result 0.
                    if (hidCtrl.activeKBTimingBPM > 0)
                        nAnimationTimeUpDown = 60000 / (int)hidCtrl.activeKBTimingBPM / 7;
                    WaveUpDown(
                            Color.FromArgb(hidCtrl.KBGroup0Alpha0, hidCtrl.KBGroup0Red0, hidCtrl.KBGroup0Green0, hidCtrl.KBGroup0Blue0),//Color Layer 0
                            Color.FromArgb(hidCtrl.KBGroup0Alpha1, hidCtrl.KBGroup0Red1, hidCtrl.KBGroup0Green1, hidCtrl.KBGroup0Blue1),//Color Layer 1
                            Color.FromArgb(hidCtrl.KBGroup0Alpha2, hidCtrl.KBGroup0Red2, hidCtrl.KBGroup0Green2, hidCtrl.KBGroup0Blue2),//Color Layer 2
                            Color.FromArgb(hidCtrl.KBGroup0Alpha3, hidCtrl.KBGroup0Red3, hidCtrl.KBGroup0Green3, hidCtrl.KBGroup0Blue3),//Color Layer 3
                            Color.FromArgb(hidCtrl.KBGroup0Alpha4, hidCtrl.KBGroup0Red4, hidCtrl.KBGroup0Green4, hidCtrl.KBGroup0Blue4),//Color Layer 4
                            Color.FromArgb(hidCtrl.KBGroup0Alpha5, hidCtrl.KBGroup0Red5, hidCtrl.KBGroup0Green5, hidCtrl.KBGroup0Blue5),//Color Layer 5
                            Color.FromArgb(hidCtrl.KBGroup0Alpha6, hidCtrl.KBGroup0Red6, hidCtrl.KBGroup0Green6, hidCtrl.KBGroup0Blue6),//Color Layer 6
                            nAnimationTimeUpDown, activeDirection);
                    break;
                case CTLED_PatternDirection.LeftToRight:
                case CTLED_PatternDirection.RightToLeft:
                    // Left/right splits a beat into 21 parts instead of 7: 60 BPM gives 1000 / 21
                    // = 47, the default, and 120 BPM gives 500 / 21 = 23.
                    CollectionKeyForWaveLeftAndRight();
                    int nAnimationTimeLeftRight = 47;
                    if (hidCtrl.activeKBTimingBPM > 0)
                        nAnimationTimeLeftRight = 60000 / (int)hidCtrl.activeKBTimingBPM / 21;
                    WaveLeftRightAndClockwiseAntiClockwise(
                            Color.FromArgb(hidCtrl.KBGroup0Alpha0, hidCtrl.KBGroup0Red0, hidCtrl.KBGroup0Green0, hidCtrl.KBGroup0Blue0),//Color Layer 0
                            Color.FromArgb(hidCtrl.KBGroup0Alpha1, hidCtrl.KBGroup0Red1, hidCtrl.KBGroup0Green1, hidCtrl.KBGroup0Blue1),//Color Layer 1
                            Color.FromArgb(hidCtrl.KBGroup0Alpha2, hidCtrl.KBGroup0Red2, hidCtrl.KBGroup0Green2, hidCtrl.KBGroup0Blue2),//Color Layer 2
                            Color.FromArgb(hidCtrl.KBGroup0Alpha3, hidCtrl.KBGroup0Red3, hidCtrl.KBGroup0Green3, hidCtrl.KBGroup0Blue3),//Color Layer 3
                            Color.FromArgb(hidCtrl.KBGroup0Alpha4, hidCtrl.KBGroup0Red4, hidCtrl.KBGroup0Green4, hidCtrl.KBGroup0Blue4),//Color Layer 4
                            Color.FromArgb(hidCtrl.KBGroup0Alpha5, hidCtrl.KBGroup0Red5, hidCtrl.KBGroup0Green5, hidCtrl.KBGroup0Blue5),//Color Layer 5
                            Color.FromArgb(hidCtrl.KBGroup0Alpha6, hidCtrl.KBGroup0Red6, hidCtrl.KBGroup0Green6, hidCtrl.KBGroup0Blue6),//Color Layer 6
                            nAnimationTimeLeftRight, activeDirection);
                    break;
                case CTLED_PatternDirection.Clockwise:
                case CTLED_PatternDirection.AntiClockwise:
                    // Clockwise and anticlockwise use their own key collection but the same
                    // animation routine and step time as left/right.
                    CollectionKeyForClockwiseAntiClockwise();
                    int nAnimationTimeClockwiseAntiClockwise = 47;
                    if (hidCtrl.activeKBTimingBPM > 0)
                        nAnimationTimeClockwiseAntiClockwise = 60000 / (int)hidCtrl.activeKBTimingBPM / 21;
                    WaveLeftRightAndClockwiseAntiClockwise(
                           Color.FromArgb(hidCtrl.KBGroup0Alpha0, hidCtrl.KBGroup0Red0, hidCtrl.KBGroup0Green0, hidCtrl.KBGroup0Blue0),//Color Layer 0
                           Color.FromArgb(hidCtrl.KBGroup0Alpha1, hidCtrl.KBGroup0Red1, hidCtrl.KBGroup0Green1, hidCtrl.KBGroup0Blue1),//Color Layer 1
                           Color.FromArgb(hidCtrl.KBGroup0Alpha2, hidCtrl.KBGroup0Red2, hidCtrl.KBGroup0Green2, hidCtrl.KBGroup0Blue2),//Color Layer 2
                           Color.FromArgb(hidCtrl.KBGroup0Alpha3, hidCtrl.KBGroup0Red3, hidCtrl.KBGroup0Green3, hidCtrl.KBGroup0Blue3),//Color Layer 3
                           Color.FromArgb(hidCtrl.KBGroup0Alpha4, hidCtrl.KBGroup0Red4, hidCtrl.KBGroup0Green4, hidCtrl.KBGroup0Blue4),//Color Layer 4
                           Color.FromArgb(hidCtrl.KBGroup0Alpha5, hidCtrl.KBGroup0Red5, hidCtrl.KBGroup0Green5, hidCtrl.KBGroup0Blue5),//Color Layer 5
                           Color.FromArgb(hidCtrl.KBGroup0Alpha6, hidCtrl.KBGroup0Red6, hidCtrl.KBGroup0Green6, hidCtrl.KBGroup0Blue6),//Color Layer 6
                           nAnimationTimeClockwiseAntiClockwise, activeDirection);
                    break;
            }
        }


        private void LightingPage_OnMouseDown(Object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Toggles the clicked key in SelectedButtonIDList and then refreshes the individual-key
        /// panel. It ignores the click while the controller reports a needed firmware update, or
        /// while the on/off checkbox is shown and unchecked.
        /// </summary>
        private void KeyboardKeyPressed(Object sender, MouseButtonEventArgs e)
        {
            // check if need to update FW for gaming effect 
            if (hidCtrl != null && hidCtrl.NeedFWUpdate())
            {
                return;
            }
            if (cbLEDONOFF.Visibility == Visibility.Visible)
            {
                if (cbLEDONOFF.IsChecked == false)
                {
                    return;
                }
            }
   
            // In the All zone, individual patterns are enabled before the key is processed.
            if (GetKeyZoneOptionFromUI() == KeyZoneOptions.All)
            {
                EnableIndividualPatterns(true);
            }
            
            // The sender must be a Path whose Tag holds a CTKEYBOARD_LEDIndex name or number;
            // Enum.Parse throws on any other non-empty text, and an empty Tag does nothing.
            string tagStr = (string)(sender as Path).Tag;
            if (string.IsNullOrEmpty(tagStr) == false)
            {
                CTKEYBOARD_LEDIndex nButtonID = (CTKEYBOARD_LEDIndex)Enum.Parse(typeof(CTKEYBOARD_LEDIndex), tagStr);

                Util.PrintDebug("KeyboardKeyPressed, nButtonID = " + nButtonID.ToString());
                // The key must also exist as a named element built from "L_", the language prefix
                // and the enum name; if none is found for the current prefix, the click is
                // ignored.
                Path path = (Path)this.FindName("L_" + strLangPrefix + nButtonID.ToString());
                if (path == null)
                {
                    return;
                }

                // Scans from the end and removes only the first match, unselecting it before it
                // leaves the list.
                bool bSameFound = false;
                for (int i = SelectedButtonIDList.Count - 1; i >= 0; i--)
                {
                    if (SelectedButtonIDList[i] == nButtonID)
                    {
                        bSameFound = true;
                        UnSelectKey(nButtonID);
                        SelectedButtonIDList.RemoveAt(i);
                        break;
                    }
                }

                // Without Ctrl, earlier selections are cleared after the removal step. Traces:
                // clicking a new key selects just that key; clicking a selected key removes it and
                // does not add it back; with Ctrl held, the click simply toggles that key.
                if (Keyboard.IsKeyDown(Key.LeftCtrl) == false && Keyboard.IsKeyDown(Key.RightCtrl) == false)
                {
                    ClearAllSelectedKeys();
                }

                if (bSameFound == false)
                {
                    SelectKey(nButtonID);
                    SelectedButtonIDList.Add(nButtonID);
                }
                // Called for removals as well as additions, so the panel follows the list after
                // every click.
                OnKeyAdded();
            }
        }

        /// <summary>
        /// Switches the page to individual-key mode and fills its controls by selection size: none
        /// clears the three individual radios, one loads that key's color and pattern from the
        /// controller, and several show a grey swatch with no radio checked.
        /// </summary>
        private void OnKeyAdded()
        {
            // Any selected key enables individual editing; an empty list brings back the cover
            // over the motion controls below.
            bSetIndividualKeys = SelectedButtonIDList.Count > 0;

            // Show Individual page
            gridMotion.Visibility = Visibility.Collapsed;
            gridIndividualMotion.Visibility = Visibility.Visible;
            WaveDirection.Visibility = Visibility.Collapsed;
            DefaultDirection.Visibility = Visibility.Visible;
            DefaultColor.Visibility = Visibility.Collapsed;

            if (SelectedButtonIDList.Count == 0)
            {
                IndivPulsatePattern.IsChecked = false;
                IndivSoloPattern.IsChecked = false;
                IndivFollowGlobalPattern.IsChecked = false;
            }
            else if (SelectedButtonIDList.Count == 1)
            {
                // With one key, its current color comes from the controller, with false as the
                // last argument, and then its pattern.
                CTKEYBOARD_LEDIndex nButtonID = SelectedButtonIDList[0];

                List<CTKEYBOARD_LEDIndex> lstButtonID = new List<CTKEYBOARD_LEDIndex>();
                lstButtonID.Add(nButtonID);
                List<Color> lstLEDColor = new List<Color>();
                List<CTLED_Pattern> lstLEDPattern = null;  // Pass null if not needed
                hidCtrl.GetIndividualLEDColorForKeyboard(lstButtonID, ref lstLEDColor, ref lstLEDPattern, false);
                // If the controller returns no color, the solo swatch and df.SoloColor keep their
                // previous values.
                if (lstLEDColor.Count > 0)
                {
                    df.SoloColor = lstLEDColor[0];
                    rtlfillSolo.Fill = new SolidColorBrush(Color.FromArgb(lstLEDColor[0].A, lstLEDColor[0].R, lstLEDColor[0].G, lstLEDColor[0].B));

                    // Set layer
                    hidCtrl.FillColorByLayer(ColorLayerIndex.ColorLayerSolo.ToString(),
                        df.SoloColor.A, df.SoloColor.R, df.SoloColor.G, df.SoloColor.B);
                }

                
                // The single remaining key is selected again, which also covers the case where a
                // Ctrl-click removed the other of two selected keys.
                SelectKey(nButtonID);

                // Off is the value kept if the controller does not set the pattern, and then none
                // of the three radios is checked.
                CTLED_Pattern pattern = CTLED_Pattern.APattern_Off;
                uint timing = 10; // BPM for Solo
                hidCtrl.GetIndividualLEDPatternTimingForKeyboard(nButtonID, ref pattern, ref timing);

                IndivPulsatePattern.IsChecked = (pattern == CTLED_Pattern.APattern_Pulsate);
                IndivSoloPattern.IsChecked = (pattern == CTLED_Pattern.APattern_Solo);
                // Follow-global is matched by integer value because
                // ActivePatternIndex.PatternIndicatorGlobal belongs to a different enum.
                IndivFollowGlobalPattern.IsChecked = ((int)pattern == (int)ActivePatternIndex.PatternIndicatorGlobal);
            }
            else if (SelectedButtonIDList.Count > 1)
            {
                // Several keys may differ in color, so the swatch copies the grey brush; the cast
                // requires rtlfillGrey.Fill to be a SolidColorBrush.
                df.SoloColor = ((SolidColorBrush)rtlfillGrey.Fill).Color; ;
                rtlfillSolo.Fill = rtlfillGrey.Fill;

                IndivPulsatePattern.IsChecked = false;
                IndivSoloPattern.IsChecked = false;
                IndivFollowGlobalPattern.IsChecked = false;
            }

            // The cover rectangle and the grey label text block the individual motion controls
            // until at least one key is selected.
            if (bSetIndividualKeys)
            {
                rectCoverIndivMotion.Visibility = Visibility.Collapsed;
                txtIndivMotion.Foreground = (SolidColorBrush)MalcolmUtil.GetResourceSolidColorBrush("MainFontBrush");
            }
            else
            {
                rectCoverIndivMotion.Visibility = Visibility.Visible;
                txtIndivMotion.Foreground = (SolidColorBrush)MalcolmUtil.GetSBConV1ThemeResourceSolidColorBrush("LightingGreyBrush");
            }
            // Runs last, so its visibility choices override the DefaultColor and direction
            // settings made earlier in this method.
            UpdateIndividualControlUI();
        }

        /// <summary>
        /// Sets the panels for individual-key mode. The solo color panel appears when Pulsate or
        /// Solo is checked, and the speed and direction panels are fixed to static and default.
        /// </summary>
        private void UpdateIndividualControlUI()
        {
            // HW control
            if (IndivPulsatePattern.IsChecked == false && IndivSoloPattern.IsChecked == false)
            {
                NoDefaultColor.Visibility = Visibility.Visible;
                DefaultColor.Visibility = Visibility.Collapsed;
                SoloColor.Visibility = Visibility.Collapsed;
            }
            else
            {
                NoDefaultColor.Visibility = Visibility.Collapsed;
                DefaultColor.Visibility = Visibility.Collapsed;
                SoloColor.Visibility = Visibility.Visible;
            }

            AuroraSpeed.Visibility = Visibility.Collapsed;
            StaticSpeed.Visibility = Visibility.Visible;

            WaveDirection.Visibility = Visibility.Collapsed;
            DefaultDirection.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Sends the same pattern to every selected key, reads the resulting colors back, and shows
        /// the first key's color as the solo color. An empty selection sends nothing.
        /// </summary>
        private void ApplyPatternToIndividualKeys(CTLED_Pattern APattern)
        {
            List<CTKEYBOARD_LEDIndex> lstKeys = new List<CTKEYBOARD_LEDIndex>();
            List<CTLED_Pattern> lstLEDPattern = new List<CTLED_Pattern>();
            // The two lists are built in parallel, so index i of the pattern list belongs to key
            // i.
            for (int i = 0; i < SelectedButtonIDList.Count; i++)
            {
                lstKeys.Add(SelectedButtonIDList[i]);
                lstLEDPattern.Add(APattern);
            }
            if (lstKeys.Count > 0)
            {
                hidCtrl.LED_SetIndividualKeyForKeyboard(
                    lstKeys, lstLEDPattern, null, null, null, null, 0
                );

                // get the new color from controller backend
                List<Color> lstLEDColor = new List<Color>();
                List<CTLED_Pattern> lstPattern = new List<CTLED_Pattern>();
                // Colors are read back with true as the last argument, since the pattern just
                // written can change what the controller reports.
                hidCtrl.GetIndividualLEDColorForKeyboard(lstKeys, ref lstLEDColor, ref lstPattern, true);
                if (lstLEDColor.Count > 0)
                {
                    // Only the first key's color reaches the swatch, df.SoloColor and the solo
                    // layer, even when several keys are selected.
                    df.SoloColor = lstLEDColor[0];
                    rtlfillSolo.Fill = new SolidColorBrush(Color.FromArgb(lstLEDColor[0].A, lstLEDColor[0].R, lstLEDColor[0].G, lstLEDColor[0].B));

                    // Set layer
                    hidCtrl.FillColorByLayer(ColorLayerIndex.ColorLayerSolo.ToString(),
                        df.SoloColor.A, df.SoloColor.R, df.SoloColor.G, df.SoloColor.B);
                }

                // For follow-global, the global preview is rebuilt before the individual-key
                // preview.
                if ((int)APattern == (int)ActivePatternIndex.PatternIndicatorGlobal)
                {
                    // Update simulation
                    SimulateGlobalPatternOnUI();
                    SimulateIndividualKeyOnUI();
                }
            }
        }
    }
}
