/*
 * Drives the lighting page's pattern controls: the Solo pattern button, the wave direction
 * buttons, the speed slider, preset profile selection, the color swatches and the per-LED pattern
 * buttons. Each handler sends its change to the device through hidCtrl and mirrors it on the
 * preview through the Simulate* and Fill* helpers. Chosen colors are kept in df, so the next color
 * dialog opens on them. Most edits set bNeedToSavePersonal, which SavePersonalProfileIfNecessary
 * reads to decide whether to write the personal JSON, and loading a preset clears it. The speed
 * handlers return early while bPageReady is false or bUpdateUI is true, and the preset handler
 * returns early while bUpdateUI is true, in each case before touching the device.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Input;

using Talrerio.Platform.HIDMgr;
using Talrerio.Platform.Storage;
using Talrerio.Platform.Devices;

using ZalnoBex.UI.Framework.UserControls;
using MessageBox = System.Windows.MessageBox;
using Talrerio.Platform.Profiles;
using CTHIDRpALibrary;
using ZalnoBex.UI.Framework;


namespace ZalnoBex.SBConV1
{
    public partial class MouseLightingMenuPage : UserControl, INotifyPropertyChanged
    {
        #region UI

        /// <summary>
        /// Switches the whole mouse to the Solo pattern in global mode, then rebuilds the solo
        /// color from the device's values and paints it on the device's special LEDs and on the
        /// preview.
        /// </summary>
        private void btnSoloPattern_Click(object sender, RoutedEventArgs e)
        {
            Cursor ocsr = Cursor;
            Mouse.OverrideCursor = Cursors.Wait;

            bNeedToSavePersonal = true;
            //For the Solo pattern, need to force bGlobalPatternMode
            CTLED_Pattern _pattern;
            _pattern = CTLED_Pattern.CTSolo;
            CTLED_PatternDirection _direction;
            _direction = CTLED_PatternDirection.CT_UNKNOWN_DIRECTION;
            bool _isStart = true;
            bool _bIgnoreContainerKey = true;
            hidCtrl.bGlobalPatternMode = true;
            // Container keys are left out of this all-key call (last argument true). They are set
            // one by one through SetIndividualLEDMouse further down.
            hidCtrl.SetKeyboadPatternAllKey(false, _pattern, _isStart, _direction, true, 0, _bIgnoreContainerKey);
            //Visibility UI Component
            DefaultDirection.Visibility = Visibility.Visible;
            WaveDirection.Visibility = Visibility.Collapsed;
            DefaultColor.Visibility = Visibility.Collapsed;
            SoloColor.Visibility = Visibility.Visible;
            NoDefaultColor.Visibility = Visibility.Collapsed;

            // GetColorFromHID runs before the KBSolo*0 bytes are read from hidCtrl below.
            GetColorFromHID();

            byte soloA, soloR, soloG, soloB;
            soloA = hidCtrl.KBSoloAlpha0;
            soloR = hidCtrl.KBSoloRed0;
            soloG = hidCtrl.KBSoloGreen0;
            soloB = hidCtrl.KBSoloBlue0;

            Color solocolor = new Color();
            solocolor = Color.FromArgb(soloA, soloR, soloG, soloB);

            rtlfillSolo.Fill = new SolidColorBrush(solocolor);

            // Round-tripping through the "#AARRGGBB" string from Color.ToString gives df an equal
            // ARGB value. df.SoloColor is the color the Solo swatch dialog opens on.
            df.SoloColor = (Color)ColorConverter.ConvertFromString(solocolor.ToString());

            //Update HID
         
            hidCtrl.SetIndividualLEDMouse(true,
                new List<CTMOUSE_LEDIndex>() { CTMOUSE_LEDIndex.CTMOUSE_ContainterSpecial1, CTMOUSE_LEDIndex.CTMOUSE_ContainterSpecial2 },
                new List<CTLED_Pattern>() { CTLED_Pattern.CTSolo, CTLED_Pattern.CTSolo },
                null, null, null, new List<Color>() { solocolor, Colors.White }, 1);


            // The device call above pairs its lists by position, so Special1 gets the solo color
            // and Special2 gets white. The preview gets the solo color on Special1 and white on
            // the wheel.
            FillStaticColorForKey(CTMOUSE_LEDIndex.CTMOUSE_ContainterSpecial1, solocolor);
            FillStaticColorForWheel(Colors.White);
           
            // Choosing Solo resets the page to the Static pattern with a single color group. The
            // assignments run only when either value differs.
            if (activePattern != ActivePatternIndex.Static || NumColorGroup != 1)
            {
                activePattern = ActivePatternIndex.Static;
                NumColorGroup = 1;
            }

            // bNeedToSavePersonal was set at the top, so this call writes the personal JSON.
            SavePersonalProfileIfNecessary();

            // Sets the override to the page's Cursor captured at entry, rather than clearing it.
            Mouse.OverrideCursor = ocsr;
        }

        private void LoopLeft_Click(object sender, RoutedEventArgs e)
        {

        }

        private void LoopRight_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BounceLeft_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BounceRight_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Both rotation buttons share ChangeWaveDirection and differ only in the direction they
        /// pass.
        /// </summary>
        private void Clockwise_Click(object sender, RoutedEventArgs e)
        {
            ChangeWaveDirection(CTLED_PatternDirection.CTClockwise);
        }

        private void AntiClockwise_Click(object sender, RoutedEventArgs e)
        {
            ChangeWaveDirection(CTLED_PatternDirection.CTAntiClockwise);
        }

        /// <summary>
        /// Starts the Wave pattern on all keys in the given direction. It stores the direction in
        /// activeDirection, which Show_colorpicker passes on when a swatch color changes, and
        /// switches the LEDs on if they were off.
        /// </summary>
        private void ChangeWaveDirection(CTLED_PatternDirection ADirection)
        {
            // The LEDs count as off only when the on/off checkbox is shown and unchecked. A hidden
            // checkbox leaves bOnOFF false and the on/off state untouched.
            bool bOnOFF = false;
            if (cbLEDONOFF.Visibility == Visibility.Visible)
            {
                bOnOFF = cbLEDONOFF.IsChecked == false;
            }
            bNeedToSavePersonal = true;
            activeDirection = ADirection;
            CTLED_Pattern _pattern;
            _pattern = CTLED_Pattern.CTWave;
            // Unlike the Solo and speed handlers, Wave is sent with a start flag of false.
            bool _isStart = false;
            bool _bIgnoreContainerKey = true;
            hidCtrl.bGlobalPatternMode = true;
            hidCtrl.SetKeyboadPatternAllKey(false, _pattern, _isStart, ADirection, true, 0, _bIgnoreContainerKey);

            // The switch is checked only after the Wave pattern has been sent to the device.
            if (bOnOFF)
            {
                cbLEDONOFF.IsChecked = true;
                UpdateOnOFFMode();
            }

            SimulateWaveOnUI();
        }

        /// <summary>
        /// Fires while the slider moves. It always refreshes the number shown, and once the page is
        /// ready and not under a programmatic update, it resends the active keyboard pattern with
        /// that speed.
        /// </summary>
        private void AuroraSpeed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            uint _speed;
            // With bReverseSpeed the speed counts down from Maximum1. For example, Maximum1 = 10
            // and Value1 = 3.4 give 10 - 3 = 7, while without the flag the speed is 3. Math.Round
            // rounds halves to even, so 2.5 becomes 2.
            if (bReverseSpeed == true)
            {
                _speed = (uint)(SldAuroraSpeed.Maximum1 - (Math.Round(SldAuroraSpeed.Value1)));
            }
            else
            {
                _speed = (uint)Math.Round(SldAuroraSpeed.Value1);
            }

            // The label is updated before the guards, so it follows the thumb even during setup or
            // a programmatic refresh.
            SldAuroraSpeed.ValueText = _speed.ToString();

            if (bPageReady == false)
            {
                return;
            }

            if (bUpdateUI == true)
            {
                return;
            }

            CTLED_Pattern _pattern = hidCtrl.activeKBPattern;
            CTLED_PatternDirection _direction = CTLED_PatternDirection.CT_UNKNOWN_DIRECTION;
            bool _isStart = true;
            // Container keys are included in this live update (false), whereas the completed
            // handler excludes them.
            bool _bIgnoreContainerKey = false;
            hidCtrl.SetKeyboadPatternAllKey(false, _pattern, _isStart, _direction, false, _speed, _bIgnoreContainerKey);
            SimulatePatternsOnUI(_pattern);
        }

        /// <summary>
        /// Runs when the drag ends and sends the final speed. Unlike the live handler, it marks the
        /// profile dirty, turns the LEDs on if they were off, and excludes container keys.
        /// </summary>
        private void AuroraSpeed_ValueChangeCompleted(object sender, EventArgs e)
        {
            Util.PrintDebug("***** AuroraSpeed_ValueChangeCompleted, bUpdateUI=" + bUpdateUI + ", bPageReady=" + bPageReady);

            if (bPageReady == false)
            {
                return;
            }

            if (bUpdateUI == true)
            {
                return;
            }

            uint _speed, _speedActual;
            if (bReverseSpeed == true)
            {
                _speedActual = (uint)(SldAuroraSpeed.Maximum1 - (Math.Round(SldAuroraSpeed.Value1)));
            }
            else
            {
                _speedActual = (uint)Math.Round(SldAuroraSpeed.Value1);
            }

            // The speed sent comes from ValueText, which AuroraSpeed_ValueChanged last wrote, not
            // from the slider position. If the two disagree, the difference is only logged and the
            // ValueText value is used.
            _speed = Convert.ToUInt32(SldAuroraSpeed.ValueText);

            if (_speedActual != _speed)
            {
                Util.PrintDebug("Workaround, aActual=" + _speedActual + ", a = " + SldAuroraSpeed.ValueText);
            }


            bool bOnOFF = false;
            if (cbLEDONOFF.Visibility == Visibility.Visible)
            {
                bOnOFF = cbLEDONOFF.IsChecked == false;
            }
            bNeedToSavePersonal = true;

            CTLED_Pattern _pattern = hidCtrl.activeKBPattern;
            CTLED_PatternDirection _direction = CTLED_PatternDirection.CT_UNKNOWN_DIRECTION;
            bool _isStart = true;
            bool _bIgnoreContainerKey = true;
            hidCtrl.SetKeyboadPatternAllKey(false, _pattern, _isStart, _direction, false, _speed, _bIgnoreContainerKey);
            // The switch is checked only after the new speed has reached the device.
            if (bOnOFF)
            {
                cbLEDONOFF.IsChecked = true;
                UpdateOnOFFMode();
            }

            SimulatePatternsOnUI(_pattern);
        }

        private void StaticSpeed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
        }

        #endregion UI

        #region profile

        /// <summary>
        /// Writes the personal JSON when no preset is selected in listBoxProfile, or when an edit
        /// has set bNeedToSavePersonal. It does not clear that flag;
        /// MainlightPresetProfile_SelectionChanged does after loading a preset.
        /// </summary>
        public void SavePersonalProfileIfNecessary()
        {
            Util.PrintDebug("SavePersonalProfileIfNecessary()");
            bool bNeedToSave = false;
            if (listBoxProfile.SelectedIndex < 0)
            {
                bNeedToSave = true;
            }

            if (bNeedToSave || bNeedToSavePersonal)
            {
                SavingPersonalJson();
            }
        }

        /// <summary>
        /// Loads the chosen preset into the device and the preview, first saving any unsaved
        /// personal edits.
        /// </summary>
        private void MainlightPresetProfile_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // While a firmware update is pending, any pick is undone. Setting -1 raises this
            // handler again, which comes back here, writes the same -1 and returns.
            if (hidCtrl != null && hidCtrl.NeedFWUpdate())
            {
                listBoxProfile.SelectedIndex = -1;
                return;
            }
            Util.PrintDebug("MainlightPresetProfile_SelectionChanged(), bUpdateUI = " + bUpdateUI);
            if (bUpdateUI == true)
            {
                return;
            }
            // A deselection (index -1) loads nothing.
            if (listBoxProfile.SelectedIndex < 0)
            {
                return;
            }
            Cursor ocsr = Cursor;
            Mouse.OverrideCursor = Cursors.Wait;

            // The index is captured before saving and written back afterwards. At this point
            // SelectedIndex is at least 0, so the save runs only if bNeedToSavePersonal is set.
            int idx = listBoxProfile.SelectedIndex;

            //Need to save the current volatile profile before clear if necessary
            //So we save first, then reset the index, then load the selected new profile
            SavePersonalProfileIfNecessary();

            listBoxProfile.SelectedIndex = idx;

            lblAudioTitle.Content = MalcolmUtil.GetTranslatedUIString(listLEDProfiles[idx].DisplayName).ToUpper();
            // Applies the preset to the device first, then rebuilds the preview from it: selected
            // LEDs are cleared, global versus individual mode is decided, and the global pattern
            // is drawn.
            hidCtrl.SetMouseUserProfile(listLEDProfiles[idx]);
            ClearAllSelectedLEDs();
            DecideGlobalOrIndividual();
            SimulateGlobalPatternOnUI();

            // Per-key colors are drawn only when the zone option is Custom.
            if (GetKeyZoneOptionFromUI() == LEDZonesType.Custom)
            {
                SimulateIndividualKeyOnUI();
            }


            // A freshly loaded preset carries no personal edits, so the flag is cleared.
            bNeedToSavePersonal = false;
            Mouse.OverrideCursor = ocsr;
        }

        #endregion profile

        #region fill color


        /// <summary>
        /// WPF dependency property behind FillColor, registered on this page with LightGray as its
        /// default.
        /// </summary>
        public static readonly DependencyProperty FillColorProperty = DependencyProperty.Register("FillColor", typeof(Color), typeof(MouseLightingMenuPage), new PropertyMetadata(Colors.LightGray));

        public Color FillColor
        {
            get { return (Color)GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }

        /// <summary>
        /// Opens a color dialog for whichever swatch was clicked (rtlfill through rtlfill6, or
        /// rtlfillSolo). Each numbered swatch stores its color in its own device layer and in df,
        /// then runs the shared code at the end, which resends the active pattern. The Solo swatch
        /// applies its color itself and skips that shared code.
        /// </summary>
        private void Show_colorpicker(object sender, MouseButtonEventArgs e)
        {
            // No dialog opens while a firmware update is pending.
            if (hidCtrl != null && hidCtrl.NeedFWUpdate())
            {
                return;
            }
            bool isSetColor = false;
            if (sender == rtlfill)
            {
                ColorPickerDialog dialog = new ColorPickerDialog();
                MalcolmUtil.TranslateColorPicker(dialog);
                // The dialog opens on the color last stored in df for this swatch and is owned by
                // the main window.
                dialog.StartingColor = df.ChooseColor;
                dialog.Owner = System.Windows.Application.Current.MainWindow;

                byte transparency = 0;
                byte red = 0;
                byte green = 0;
                byte blue = 0;


                // The result is kept in the dialogResult field. Only an explicit true counts, so a
                // cancelled or closed dialog (false or null) changes nothing.
                dialogResult = dialog.ShowDialog();

                if ((dialogResult.HasValue == true) && (dialogResult.Value == true))
                {
                    transparency = dialog.SelectedColor.A;
                    red = dialog.SelectedColor.R;
                    green = dialog.SelectedColor.G;
                    blue = dialog.SelectedColor.B;

                    // Layer names are fixed per swatch: rtlfill uses ColorLayerZero, rtlfill1 uses
                    // ColorLayerOne, and so on up to rtlfill6 and ColorLayerSix.
                    hidCtrl.FillColorByLayer("ColorLayerZero", transparency, red, green, blue);
                    rtlfill.Fill = new SolidColorBrush(dialog.SelectedColor);
                    df.ChooseColor = (Color)ColorConverter.ConvertFromString(dialog.SelectedColor.ToString());

                    // Sends this swatch through the shared pattern update at the end of the
                    // method.
                    isSetColor = true;
                }
            }
            else if (sender == rtlfill1)
            {
                ColorPickerDialog dialog = new ColorPickerDialog();
                MalcolmUtil.TranslateColorPicker(dialog);
                dialog.StartingColor = df.ChooseColor1;
                dialog.Owner = System.Windows.Application.Current.MainWindow;

                byte transparency = 0;
                byte red = 0;
                byte green = 0;
                byte blue = 0;


                dialogResult = dialog.ShowDialog();

                if ((dialogResult.HasValue == true) && (dialogResult.Value == true))
                {
                    transparency = dialog.SelectedColor.A;
                    red = dialog.SelectedColor.R;
                    green = dialog.SelectedColor.G;
                    blue = dialog.SelectedColor.B;

                    // Same steps as rtlfill, on ColorLayerOne and df.ChooseColor1.
                    hidCtrl.FillColorByLayer("ColorLayerOne", transparency, red, green, blue);
                    rtlfill1.Fill = new SolidColorBrush(dialog.SelectedColor);
                    df.ChooseColor1 = (Color)ColorConverter.ConvertFromString(dialog.SelectedColor.ToString());

                    isSetColor = true;
                }
            }
            else if (sender == rtlfill2)
            {
                ColorPickerDialog dialog = new ColorPickerDialog();
                MalcolmUtil.TranslateColorPicker(dialog);
                dialog.StartingColor = df.ChooseColor2;
                dialog.Owner = System.Windows.Application.Current.MainWindow;

                byte transparency = 0;
                byte red = 0;
                byte green = 0;
                byte blue = 0;


                dialogResult = dialog.ShowDialog();

                if ((dialogResult.HasValue == true) && (dialogResult.Value == true))
                {
                    transparency = dialog.SelectedColor.A;
                    red = dialog.SelectedColor.R;
                    green = dialog.SelectedColor.G;
                    blue = dialog.SelectedColor.B;

                    hidCtrl.FillColorByLayer("ColorLayerTwo", transparency, red, green, blue);
                    rtlfill2.Fill = new SolidColorBrush(dialog.SelectedColor);
                    df.ChooseColor2 = (Color)ColorConverter.ConvertFromString(dialog.SelectedColor.ToString());

                    isSetColor = true;
                }
            }
            else if (sender == rtlfill3)
            {
                ColorPickerDialog dialog = new ColorPickerDialog();
                MalcolmUtil.TranslateColorPicker(dialog);
                dialog.StartingColor = df.ChooseColor3;
                dialog.Owner = System.Windows.Application.Current.MainWindow;

                byte transparency = 0;
                byte red = 0;
                byte green = 0;
                byte blue = 0;


                dialogResult = dialog.ShowDialog();

                if ((dialogResult.HasValue == true) && (dialogResult.Value == true))
                {
                    transparency = dialog.SelectedColor.A;
                    red = dialog.SelectedColor.R;
                    green = dialog.SelectedColor.G;
                    blue = dialog.SelectedColor.B;

                    hidCtrl.FillColorByLayer("ColorLayerThree", transparency, red, green, blue);
                    rtlfill3.Fill = new SolidColorBrush(dialog.SelectedColor);
                    df.ChooseColor3 = (Color)ColorConverter.ConvertFromString(dialog.SelectedColor.ToString());

                    isSetColor = true;
                }
            }
            else if (sender == rtlfill4)
            {
                ColorPickerDialog dialog = new ColorPickerDialog();
                MalcolmUtil.TranslateColorPicker(dialog);
                dialog.StartingColor = df.ChooseColor4;
                dialog.Owner = System.Windows.Application.Current.MainWindow;

                byte transparency = 0;
                byte red = 0;
                byte green = 0;
                byte blue = 0;


                dialogResult = dialog.ShowDialog();

                if ((dialogResult.HasValue == true) && (dialogResult.Value == true))
                {
                    transparency = dialog.SelectedColor.A;
                    red = dialog.SelectedColor.R;
                    green = dialog.SelectedColor.G;
                    blue = dialog.SelectedColor.B;

                    hidCtrl.FillColorByLayer("ColorLayerFour", transparency, red, green, blue);
                    rtlfill4.Fill = new SolidColorBrush(dialog.SelectedColor);
                    df.ChooseColor4 = (Color)ColorConverter.ConvertFromString(dialog.SelectedColor.ToString());

                    isSetColor = true;
                }
            }
            else if (sender == rtlfill5)
            {
                ColorPickerDialog dialog = new ColorPickerDialog();
                MalcolmUtil.TranslateColorPicker(dialog);
                dialog.StartingColor = df.ChooseColor5;
                dialog.Owner = System.Windows.Application.Current.MainWindow;

                byte transparency = 0;
                byte red = 0;
                byte green = 0;
                byte blue = 0;


                dialogResult = dialog.ShowDialog();

                if ((dialogResult.HasValue == true) && (dialogResult.Value == true))
                {
                    transparency = dialog.SelectedColor.A;
                    red = dialog.SelectedColor.R;
                    green = dialog.SelectedColor.G;
                    blue = dialog.SelectedColor.B;

                    hidCtrl.FillColorByLayer("ColorLayerFive", transparency, red, green, blue);
                    rtlfill5.Fill = new SolidColorBrush(dialog.SelectedColor);
                    df.ChooseColor5 = (Color)ColorConverter.ConvertFromString(dialog.SelectedColor.ToString());

                    isSetColor = true;
                }
            }

            else if (sender == rtlfill6)
            {
                ColorPickerDialog dialog = new ColorPickerDialog();
                MalcolmUtil.TranslateColorPicker(dialog);
                dialog.StartingColor = df.ChooseColor6;
                dialog.Owner = System.Windows.Application.Current.MainWindow;

                byte transparency = 0;
                byte red = 0;
                byte green = 0;
                byte blue = 0;


                dialogResult = dialog.ShowDialog();

                if ((dialogResult.HasValue == true) && (dialogResult.Value == true))
                {
                    transparency = dialog.SelectedColor.A;
                    red = dialog.SelectedColor.R;
                    green = dialog.SelectedColor.G;
                    blue = dialog.SelectedColor.B;

                    hidCtrl.FillColorByLayer("ColorLayerSix", transparency, red, green, blue);
                    rtlfill6.Fill = new SolidColorBrush(dialog.SelectedColor);
                    df.ChooseColor6 = (Color)ColorConverter.ConvertFromString(dialog.SelectedColor.ToString());

                    isSetColor = true;
                }
            }
            else if (sender == rtlfillSolo)
            {
                // For the Solo swatch, the color goes to ColorLayerSolo and df.SoloColor. Where it
                // lands on the device depends on the zone option.
                ColorPickerDialog dialog = new ColorPickerDialog();
                MalcolmUtil.TranslateColorPicker(dialog);
                dialog.StartingColor = df.SoloColor;
                dialog.Owner = System.Windows.Application.Current.MainWindow;

                byte transparency = 0;
                byte red = 0;
                byte green = 0;
                byte blue = 0;


                dialogResult = dialog.ShowDialog();

                if ((dialogResult.HasValue == true) && (dialogResult.Value == true))
                {
                    transparency = dialog.SelectedColor.A;
                    red = dialog.SelectedColor.R;
                    green = dialog.SelectedColor.G;
                    blue = dialog.SelectedColor.B;

                    hidCtrl.FillColorByLayer("ColorLayerSolo", transparency, red, green, blue);
                    rtlfillSolo.Fill = new SolidColorBrush(dialog.SelectedColor);
                    df.SoloColor = (Color)ColorConverter.ConvertFromString(dialog.SelectedColor.ToString());

                    // Turns the LEDs on if their shown switch is off, as the shared code below
                    // does for the numbered swatches.
                    bool bOnOFF = false;
                    if (cbLEDONOFF.Visibility == Visibility.Visible)
                    {
                        bOnOFF = cbLEDONOFF.IsChecked == false;
                    }

                    if (bOnOFF)
                    {
                        cbLEDONOFF.IsChecked = true;
                        UpdateOnOFFMode();
                    }
                    bNeedToSavePersonal = true;
                    // In the Custom zone with individual-key editing on, only the selected LEDs
                    // change, through ApplyColorToIndividualKeys.
                    if (bSetIndividualKeys == true && GetKeyZoneOptionFromUI() == LEDZonesType.Custom)
                    {
                        ApplyColorToIndividualKeys();
                    }
                    else if (GetKeyZoneOptionFromUI() == LEDZonesType.All)
                    {
                        //Update HID
                        hidCtrl.LEDGrouping_SoloForKeyboard();

                        // In the All zone, the keyboard grouping is set to Solo and Special1 gets
                        // the chosen color. The preview is painted and then refreshed from the
                        // device.
                        hidCtrl.SetIndividualLEDMouse(true,
                            new List<CTMOUSE_LEDIndex>() { CTMOUSE_LEDIndex.CTMOUSE_ContainterSpecial1 },
                            new List<CTLED_Pattern>() { CTLED_Pattern.CTSolo },
                            null, null, null, new List<Color>() { dialog.SelectedColor }, 1);

                        FillStaticColorForKey(CTMOUSE_LEDIndex.CTMOUSE_ContainterSpecial1, dialog.SelectedColor);

                        //Simulate any changes of color
                        GetColorFromHID();
                    }

                    // Any other zone keeps only the layer and swatch change. Clearing the flag
                    // skips the shared pattern update below for the Solo swatch.
                    isSetColor = false;

                }
            }

            // Shared tail for the numbered swatches: turn the LEDs on if needed, mark the profile
            // dirty and reapply the active keyboard pattern.
            if (isSetColor == true)
            {
                bool bOnOFF = false;
                if (cbLEDONOFF.Visibility == Visibility.Visible)
                {
                    bOnOFF = cbLEDONOFF.IsChecked == false;
                }

                if (bOnOFF)
                {
                    cbLEDONOFF.IsChecked = true;
                    UpdateOnOFFMode();
                }
                bNeedToSavePersonal = true;
                // Special keys are included only when the zone option is All.
                bool bAffectSpecialKeys = (GetKeyZoneOptionFromUI() == LEDZonesType.All);
                // With Pulsate active, Special1 is re-sent the Pulsate pattern with no color list
                // before the grouping call.
                if (hidCtrl.activeKBPattern == CTLED_Pattern.CTPulsate)
                {
                    hidCtrl.SetIndividualLEDMouse(true,
                       new List<CTMOUSE_LEDIndex>() { CTMOUSE_LEDIndex.CTMOUSE_ContainterSpecial1 },
                       new List<CTLED_Pattern>() { hidCtrl.activeKBPattern },
                           null, null, null, null, 7);
                }
                // Uses activeDirection, last set by ChangeWaveDirection, and the time read by
                // GetTimeFromUI.
                hidCtrl.LEDGrouping_PatternForKeyboard(
                    bAffectSpecialKeys,
                    hidCtrl.activeKBPattern,
                    activeDirection,
                    default(CTLED_PatternDirectionFlag),
                    GetTimeFromUI());


                SimulatePatternsOnUI(hidCtrl.activeKBPattern);
                // Individual key colors are redrawn only outside global pattern mode.
                if (hidCtrl.bGlobalPatternMode == false)
                {
                    SimulateIndividualKeyOnUI();
                }
            }
        }

        /// <summary>
        /// Sends each selected LED the pattern chosen by the individual-pattern radio buttons. It
        /// then reads those LEDs back from the device and takes the first returned color as the new
        /// Solo color. With nothing selected, it does nothing.
        /// </summary>
        private void ApplyColorToIndividualKeys()
        {
            List<CTMOUSE_LEDIndex> LEDIDList = new List<CTMOUSE_LEDIndex>();
            List<CTLED_Pattern> PatternList = new List<CTLED_Pattern>();

            // Pulsate if checked, else Solo if checked, else the same -2 value that
            // btnIndivFollowGlobalPattern_Click passes.
            CTLED_Pattern _pattern = unchecked((CTLED_Pattern)(-2));
            if (IndivPulsatePattern.IsChecked == true)
            {
                _pattern = CTLED_Pattern.CTPulsate;
            }
            else if (IndivSoloPattern.IsChecked == true)
            {
                _pattern = CTLED_Pattern.CTSolo;
            }

            // Builds two lists of equal length in SelectedLEDList order. For example, three
            // selected LEDs with Solo checked give three LED ids and three CTSolo entries.
            for (int i = 0; i < SelectedLEDList.Count; i++)
            {
                LEDIDList.Add(SelectedLEDList[i]);
                PatternList.Add(_pattern);

            }

            if (LEDIDList.Count > 0)
            {
                hidCtrl.SetIndividualLEDMouse(false, LEDIDList, PatternList, null, null, null, null, 1);

                List<Color> outColorList = new List<Color>();
                List<CTLED_Pattern> outPatternList = new List<CTLED_Pattern>();

                // Only outColorList[0] is used, so with several selected LEDs the Solo swatch and
                // layer take the first returned color.
                hidCtrl.GetIndividualLEDColorForMouse(LEDIDList, ref outColorList, ref outPatternList, true);
                if (outColorList.Count > 0)
                {
                    df.SoloColor = outColorList[0];

                    // The swatch and ColorLayerSolo are both set from that color, matching
                    // df.SoloColor.
                    rtlfillSolo.Fill = new SolidColorBrush(Color.FromArgb(outColorList[0].A, outColorList[0].R, outColorList[0].G, outColorList[0].B));
                    hidCtrl.FillColorByLayer("ColorLayerSolo", df.SoloColor.A, df.SoloColor.R, df.SoloColor.G, df.SoloColor.B);
                }

                SimulateGlobalPatternOnUI();
                SimulateIndividualKeyOnUI();

            }
        }
        #endregion fill color
        #region display static
        /// <summary>
        /// Gives the selected LEDs the Pulsate pattern. The profile is marked dirty even when
        /// individual-key editing is off; in that case the radio is unchecked and nothing is sent.
        /// </summary>
        private void btnIndivPulsatePattern_Click(object sender, RoutedEventArgs e)
        {
            bNeedToSavePersonal = true;
            if (bSetIndividualKeys == false)
            {
                IndivPulsatePattern.IsChecked = false;
                return;
            }
            Cursor ocsr = Cursor;
            Mouse.OverrideCursor = Cursors.Wait;

            ApplyPatternToIndividualKeys(CTLED_Pattern.CTPulsate);
            UpdateIndividualControlUI();

            Mouse.OverrideCursor = ocsr;
        }

        /// <summary>
        /// Same flow as the Pulsate button, with the Solo pattern.
        /// </summary>
        private void btnIndivSoloPattern_Click(object sender, RoutedEventArgs e)
        {
            bNeedToSavePersonal = true;
            if (bSetIndividualKeys == false)
            {
                IndivSoloPattern.IsChecked = false;
                return;
            }
            Cursor ocsr = Cursor;
            Mouse.OverrideCursor = Cursors.Wait;

            ApplyPatternToIndividualKeys(CTLED_Pattern.CTSolo);
            UpdateIndividualControlUI();
            Mouse.OverrideCursor = ocsr;
        }

        /// <summary>
        /// Picks the color panel after an individual pattern change. No color panel shows when
        /// neither Pulsate nor Solo is checked or when Special2 is selected; otherwise the Solo
        /// swatch shows. In every case the static speed and plain direction panels replace the
        /// aurora speed and wave direction panels.
        /// </summary>
        private void UpdateIndividualControlUI()
        {
            if ((IndivPulsatePattern.IsChecked == false &&
            IndivSoloPattern.IsChecked == false) ||
            SelectedLEDList.Contains(CTMOUSE_LEDIndex.CTMOUSE_ContainterSpecial2))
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
        /// Sends the -2 pattern value to the selected LEDs. ApplyPatternToIndividualKeys gives this
        /// value an extra preview redraw.
        /// </summary>
        private void btnIndivFollowGlobalPattern_Click(object sender, RoutedEventArgs e)
        {
            bNeedToSavePersonal = true;
            if (bSetIndividualKeys == false)
            {
                IndivFollowGlobalPattern.IsChecked = false;
                return;
            }
            Cursor ocsr = Cursor;
            Mouse.OverrideCursor = Cursors.Wait;

            ApplyPatternToIndividualKeys(unchecked((CTLED_Pattern)(-2)));
            UpdateIndividualControlUI();
            Mouse.OverrideCursor = ocsr;
        }

        /// <summary>
        /// Same flow as ApplyColorToIndividualKeys, but the caller supplies the pattern and the
        /// last argument to SetIndividualLEDMouse is 0. An empty selection sends nothing.
        /// </summary>
        private void ApplyPatternToIndividualKeys(CTLED_Pattern APattern)
        {
            List<CTMOUSE_LEDIndex> LEDIDList = new List<CTMOUSE_LEDIndex>();
            List<CTLED_Pattern> PatternList = new List<CTLED_Pattern>();

            for (int i = 0; i < SelectedLEDList.Count; i++)
            {
                LEDIDList.Add(SelectedLEDList[i]);
                PatternList.Add(APattern);

            }

            if (LEDIDList.Count > 0)
            {
                hidCtrl.SetIndividualLEDMouse(false, LEDIDList, PatternList, null, null, null, null, 0);

                List<Color> outColorList = new List<Color>();
                List<CTLED_Pattern> outPatternList = new List<CTLED_Pattern>();

                hidCtrl.GetIndividualLEDColorForMouse(LEDIDList, ref outColorList, ref outPatternList, true);
                if (outColorList.Count > 0)
                {
                    df.SoloColor = outColorList[0];

                    rtlfillSolo.Fill = new SolidColorBrush(Color.FromArgb(outColorList[0].A, outColorList[0].R, outColorList[0].G, outColorList[0].B));
                    hidCtrl.FillColorByLayer("ColorLayerSolo", df.SoloColor.A, df.SoloColor.R, df.SoloColor.G, df.SoloColor.B);
                }
                // Only the -2 value redraws the global pattern and the individual keys here.
                // Pulsate and Solo leave the preview unchanged in this method.
                if ((int)APattern == -2)
                {
                    SimulateGlobalPatternOnUI();
                    SimulateIndividualKeyOnUI();
                }
            }

        }
        #endregion display static
    }
}
