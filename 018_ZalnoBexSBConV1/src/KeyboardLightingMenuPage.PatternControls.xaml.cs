/*
 * Turns the keyboard lighting page's pattern controls into device commands and keeps the on-screen
 * preview in step. The controls are the wave direction buttons, the speed slider, the lighting
 * profile list and the colour swatches. Each handler builds its arguments from page state and
 * calls hidCtrl (SetKeyboadPatternAllKey, FillColorByLayer, LEDGrouping_*), then redraws through
 * SimulateWaveOnUI, SimulatePatternsOnUI or SimulateIndividualKeyOnUI. The flags bPageReady and
 * bUpdateUI stop handlers from sending anything while the page is being filled in by code.
 * bNeedToSavePersonal marks user edits so SavePersonalProfileIfNecessary saves them before another
 * profile is loaded. Several handlers also tick a visible, unchecked cbLEDONOFF and call
 * UpdateOnOFFMode after the effect has been sent.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Talrerio.Platform.HIDMgr;
using CTHIDRpALibrary;
using ZalnoBex.UI.Framework.UserControls;
using System.CodeDom;
using System.Diagnostics;
using System.Windows.Threading;
using Microsoft.Win32;
using ZalnoBex.UI.Framework;



namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// Interaction logic for KeyboardLightingMenuPage.xaml
    /// </summary>
    public partial class KeyboardLightingMenuPage : UserControl, INotifyPropertyChanged
    {
        #region UI Handler

        /// <summary>
        /// Each direction button here passes one fixed CTLED_PatternDirection to
        /// ChangeWaveDirection, which sends a Wave effect and redraws the preview. Adding a
        /// direction means adding a handler of this one-line shape.
        /// </summary>
        private void LoopRight_Click(object sender, RoutedEventArgs e)
        {
            ChangeWaveDirection(CTLED_PatternDirection.UniDirectionalHorizontal_Right);
        }

        private void BounceLeft_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BounceRight_Click(object sender, RoutedEventArgs e)
        {

        }

        private void LoopUp_Click(object sender, RoutedEventArgs e)
        {
            ChangeWaveDirection(CTLED_PatternDirection.KBUnidirectionalVertical_Up);
        }

        private void LoopDown_Click(object sender, RoutedEventArgs e)
        {
            ChangeWaveDirection(CTLED_PatternDirection.KBUnidirectionalVertical_Down);
        }

        /// <summary>
        /// The rotational buttons use the same path as the linear loop buttons. Only the enum value
        /// differs.
        /// </summary>
        private void Clockwise_Click(object sender, RoutedEventArgs e)
        {
            ChangeWaveDirection(CTLED_PatternDirection.Clockwise);
        }

        private void AntiClockwise_Click(object sender, RoutedEventArgs e)
        {
            ChangeWaveDirection(CTLED_PatternDirection.CounterClockwise);
        }




        /// <summary>
        /// Stores the direction in activeDirection and sends a Wave pattern to all keys.
        /// Show_colorpicker later reuses activeDirection when it re-applies the current pattern, so
        /// a colour change keeps the last chosen direction.
        /// </summary>
        private void ChangeWaveDirection(CTLED_PatternDirection ADirection)
        {
            Boolean bNeedSwitchToLedOn = false;

            // The LED switch is only considered when it is shown. If it is hidden, no automatic
            // switch-on happens.
            if (cbLEDONOFF.Visibility == Visibility.Visible)
            {
                // IsChecked is a nullable bool and is compared with false, so an indeterminate
                // (null) checkbox does not count as off and is left alone.
                bNeedSwitchToLedOn = cbLEDONOFF.IsChecked == false ? true : false;
            }

            // Marks the personal profile as edited so the next profile switch saves it first.
            bNeedToSavePersonal = true;
            activeDirection = ADirection;

            CTLED_Pattern l_pattern = CTLED_Pattern.Wave;
            Boolean l_reverse = false;
            Boolean l_twowayWave = true;

            // Global pattern mode is set before sending. Show_colorpicker reads this flag to
            // decide whether it must also redraw individual keys.
            hidCtrl.bGlobalPatternMode = true;
            // The speed argument is 0 and the two-way flag is true here. The speed slider handlers
            // send the same call with their own value and the two-way flag false.
            hidCtrl.SetKeyboadPatternAllKey(false, l_pattern, l_reverse, ADirection, true, 0, l_twowayWave);

            // The LED is switched on only after the effect has been sent, and only if it was found
            // off before.
            if (bNeedSwitchToLedOn)
            {
                cbLEDONOFF.IsChecked = true;

                UpdateOnOFFMode();
            }

            SimulateWaveOnUI();
        }


        /// <summary>
        /// Runs on every slider move. It updates the label first, so the label tracks the slider
        /// even while the page is not ready or is being filled by code. The device is then updated
        /// live unless either guard returns.
        /// </summary>
        private void AuroraSpeed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            UInt32 l_value;

            // With bReverseSpeed set, the label shows the distance from the maximum. For example,
            // with Maximum1 = 10 and Value1 = 3.4, the value rounds to 3 and the label shows 7.
            // Math.Round uses banker's rounding, so 2.5 gives 2.
            if (bReverseSpeed)
            {
                l_value = (UInt32)(SldAuroraSpeed.Maximum1 - Math.Round(SldAuroraSpeed.Value1));
            }
            else
            {
                l_value = (UInt32)(Math.Round(SldAuroraSpeed.Value1));
            }

            SldAuroraSpeed.ValueText = l_value.ToString();

            if (!bPageReady)
                return;

            if (bUpdateUI)
                return;

            // activePatternindex is cast straight to the enum, so the index must match
            // CTLED_Pattern's numeric values.
            CTLED_Pattern l_pattern = (CTLED_Pattern)activePatternindex;
            CTLED_PatternDirection l_direction = CTLED_PatternDirection.None; //  Dynamic - controlled by wave direction panel
            Boolean l_reverse = true;
            Boolean l_twowayWave = false; //this is the the speed slider


            // The live send does not touch the LED switch or bNeedToSavePersonal. Those are
            // handled once, in AuroraSpeed_ValueChangeCompleted.
            hidCtrl.SetKeyboadPatternAllKey(false, l_pattern, l_reverse, l_direction, false, l_value, l_twowayWave);
            SimulatePatternsOnUI(l_pattern);
        }

        /// <summary>
        /// Runs when the slider is released. It sends the final speed, marks the profile as edited,
        /// switches the LED on if needed and redraws the pattern preview.
        /// </summary>
        private void AuroraSpeed_ValueChangeCompleted(object sender, EventArgs e)
        {
            Util.PrintDebug("***** AuroraSpeed_ValueChangeCompleted, bUpdateUI=" + bUpdateUI.ToString() + ", bPageReady=" + bPageReady.ToString());

            if (!bPageReady)
                return;

            if (bUpdateUI)
                return;

            UInt32 l_value = 0;
            UInt32 l_valueactual = 0;
            // This is the raw rounded slider position, used only for the comparison below.
            l_valueactual = (UInt32)(Math.Round(SldAuroraSpeed.Value1));

            // The value actually sent is parsed from ValueText, which AuroraSpeed_ValueChanged
            // filled with the possibly reversed speed. With bReverseSpeed set, the two values
            // differ on most positions (slider 3 of 10 gives 7), and that difference is only
            // logged.
            l_value = Convert.ToUInt32(SldAuroraSpeed.ValueText);

            if (l_valueactual != l_value)
            { Util.PrintDebug("Workaround, aActual=" + l_valueactual.ToString() + ", a = " + SldAuroraSpeed.ValueText); }

            Boolean bNeedSwitchToLedOn = false;

            if (cbLEDONOFF.Visibility == Visibility.Visible)
            {
                bNeedSwitchToLedOn = cbLEDONOFF.IsChecked == false ? true : false;
            }

            bNeedToSavePersonal = true;

            CTLED_Pattern l_pattern = (CTLED_Pattern)activePatternindex;
            CTLED_PatternDirection l_direction = CTLED_PatternDirection.None;
            Boolean l_reverse = true;
            Boolean l_twowayWave = false; //this is the the speed slider

            // The call is identical to the live one in AuroraSpeed_ValueChanged, so the device
            // ends on the released value.
            hidCtrl.SetKeyboadPatternAllKey(false, l_pattern, l_reverse, l_direction, false, l_value, l_twowayWave);

            if (bNeedSwitchToLedOn)
            {
                cbLEDONOFF.IsChecked = true;
                UpdateOnOFFMode();
            }

            SimulatePatternsOnUI(l_pattern);
        }


        private void StaticSpeed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {

        }

        /// <summary>
        /// Only writes a debug line; nothing is sent to the device.
        /// </summary>
        private void SldtestingSpeed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Util.PrintDebug("***** SldtestingSpeed_ValueChanged, bUpdateUI=" + bUpdateUI.ToString());
        }

        #endregion


        #region Lighting Preset Profilem, Light Personalization, Up Down Buttons, Switch Drive Button

        private void lightPresertProfile_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!bUpdateUI)
            {
                int l_index = listBox.SelectedIndex;
            }
        }

        private void lightPresertProfile_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }


        /// <summary>
        /// Saves the current lighting as the personal profile when either no personal profile is
        /// selected in listBox1 (SelectedIndex &lt; 0) or the user has edited lighting since the
        /// last profile load. It does not clear bNeedToSavePersonal;
        /// MainlightPresertProfile_SelectionChanged does that after loading the new profile.
        /// </summary>
        public void SavePersonalProfileIfNecessary()
        {
            bool l_bNeedCount = false;
            if (listBox1.SelectedIndex < 0)
            {
                //this passed LED profile is not a LED personal profie, and no personal profile is selected, always exchg personal profile
                l_bNeedCount = true;
            }

            if (l_bNeedCount || bNeedToSavePersonal)
            {
                SavingPersonalJson();
            }
        }


        /// <summary>
        /// Loads the profile the user picked in listBox1. It first saves pending personal edits,
        /// then pushes the chosen profile to the device and refreshes the title and the preview.
        /// </summary>
        private void MainlightPresertProfile_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Util.PrintDebug("MainlightPresertProfile_SelectionChanged(), bUpdateUI = " + bUpdateUI.ToString());

            // While a firmware update is pending, profile selection is refused by clearing the
            // selection. Clearing it raises this handler again, which takes the same branch.
            if (this.hidCtrl != null && this.hidCtrl.NeedFWUpdate())
            {
                listBox1.SelectedIndex = -1;
                return;
            }




            // bUpdateUI is set while the list is being filled by code. Returning here stops a
            // programmatic selection from saving or sending anything.
            if (bUpdateUI)
                return;

            // The control's cursor is kept so it can be put back into Mouse.OverrideCursor on each
            // exit path below the wait cursor.
            Cursor tmpcur = this.Cursor;
            Mouse.OverrideCursor = Cursors.Wait;
            
            // The chosen index is cached and written back after saving, so listBox1 ends on the
            // user's choice even if saving changes the selection.
            int cachedProfileIndex = listBox1.SelectedIndex;

            SavePersonalProfileIfNecessary();

            listBox1.SelectedIndex = cachedProfileIndex;

            // A negative index means nothing is selected, so nothing is loaded.
            if (cachedProfileIndex < 0)
            {
                Mouse.OverrideCursor = tmpcur;
                return;
            }




            // listLEDProfiles is indexed in step with listBox1's items, so both must hold the same
            // profiles in the same order.
            lblAudioTitle.Content = MalcolmUtil.GetTranslatedUIString(this.listLEDProfiles[cachedProfileIndex].DisplayName).ToUpper();
            
            // The profile goes to the device before DecideGloabalOrIndividual runs. Individual
            // keys are redrawn only when the zone option is IndividualKeys.
            this.hidCtrl.SetKeyboardUserProfile(this.listLEDProfiles[cachedProfileIndex]);
            DecideGloabalOrIndividual();

            if (GetKeyZoneOptionFromUI() == KeyZoneOptions.IndividualKeys)
            {
                SimulateIndividualKeyOnUI();
            }
            // A freshly loaded profile has no edits, so the flag is cleared. Any later change sets
            // it again.
            bNeedToSavePersonal = false;
            Mouse.OverrideCursor = tmpcur;
        }
        #endregion

        #region Zone UI Update
        /// <summary>
        /// A CLR wrapper over the FillColorProperty dependency property. WPF bindings and styles
        /// call GetValue and SetValue directly, so no logic should be added to these accessors.
        /// </summary>
        public Color FillColor
        {
            get { return (Color)GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }
        #endregion

        /// <summary>
        /// One mouse handler shared by all colour swatches. The sender picks which df colour slot
        /// seeds the dialog and which named device layer is filled. For example, rtlfill maps to
        /// ColorLayerZero and ChooseColor, and rtlfill6 maps to ColorLayerSix and ChooseColor6.
        /// Confirmed colours are sent at once, then the shared block at the end re-applies the
        /// current pattern. The solo swatch instead applies its own effect.
        /// </summary>
        private void Show_colorpicker(object sender, MouseButtonEventArgs e)
        {

            if (this.hidCtrl != null && this.hidCtrl.NeedFWUpdate())
            {
                return;
            }
            Boolean bNeedCallApply = false;// mouse down, lightning menu light tab and turn on LED men mouse move will cause LED blinking 


            if (sender == rtlfill)
            {
                ColorPickerDialog colorPickerDialog = new ColorPickerDialog();
                MalcolmUtil.TranslateColorPicker(colorPickerDialog);

                // Starting from the stored df colour makes the dialog open on the swatch's last
                // confirmed colour.
                colorPickerDialog.StartingColor = df.ChooseColor;
                colorPickerDialog.Owner = (Application.Current.MainWindow);

                Byte aA = 0;
                Byte aR = 0;
                Byte aG = 0;
                Byte aB = 0;

                // ShowDialog is modal and returns null or false on cancel. In that case nothing is
                // sent and bNeedCallApply stays false.
                dialogResult = colorPickerDialog.ShowDialog();

                if (dialogResult.HasValue && dialogResult.Value == true)
                {
                    aA = colorPickerDialog.SelectedColor.A;
                    aR = colorPickerDialog.SelectedColor.R;
                    aG = colorPickerDialog.SelectedColor.G;
                    aB = colorPickerDialog.SelectedColor.B;
                    // The layer name is the only device-side difference between the swatch
                    // branches.
                    hidCtrl.FillColorByLayer("ColorLayerZero", aA, aR, aG, aB);
                    this.rtlfill.Fill = new SolidColorBrush(colorPickerDialog.SelectedColor);
                    // Round-tripping through the "#AARRGGBB" string from Color.ToString gives back
                    // the same Color, which is then stored in df.
                    df.ChooseColor = (Color)ColorConverter.ConvertFromString(colorPickerDialog.SelectedColor.ToString());
                    bNeedCallApply = true;
                }

            }
            else if (sender == rtlfill1)
            {
                ColorPickerDialog colorPickerDialog = new ColorPickerDialog();
                MalcolmUtil.TranslateColorPicker(colorPickerDialog);

                colorPickerDialog.StartingColor = df.ChooseColor1;
                colorPickerDialog.Owner = (Application.Current.MainWindow);

                Byte aA = 0;
                Byte aR = 0;
                Byte aG = 0;
                Byte aB = 0;
                dialogResult = colorPickerDialog.ShowDialog();

                if (dialogResult.HasValue && dialogResult.Value == true)
                {
                    aA = colorPickerDialog.SelectedColor.A;
                    aR = colorPickerDialog.SelectedColor.R;
                    aG = colorPickerDialog.SelectedColor.G;
                    aB = colorPickerDialog.SelectedColor.B;
                    hidCtrl.FillColorByLayer("ColorLayerOne", aA, aR, aG, aB);
                    this.rtlfill1.Fill = new SolidColorBrush(colorPickerDialog.SelectedColor);
                    df.ChooseColor1 = (Color)ColorConverter.ConvertFromString(colorPickerDialog.SelectedColor.ToString());
                    bNeedCallApply = true;
                }
            }
            else if (sender == rtlfill2)
            {
                ColorPickerDialog colorPickerDialog = new ColorPickerDialog();
                MalcolmUtil.TranslateColorPicker(colorPickerDialog);

                colorPickerDialog.StartingColor = df.ChooseColor2;
                colorPickerDialog.Owner = (Application.Current.MainWindow);

                Byte aA = 0;
                Byte aR = 0;
                Byte aG = 0;
                Byte aB = 0;

                dialogResult = colorPickerDialog.ShowDialog();

                if (dialogResult.HasValue && dialogResult.Value == true)
                {
                    aA = colorPickerDialog.SelectedColor.A;
                    aR = colorPickerDialog.SelectedColor.R;
                    aG = colorPickerDialog.SelectedColor.G;
                    aB = colorPickerDialog.SelectedColor.B;
                    hidCtrl.FillColorByLayer("ColorLayerTwo", aA, aR, aG, aB);
                    this.rtlfill2.Fill = new SolidColorBrush(colorPickerDialog.SelectedColor);
                    df.ChooseColor2 = (Color)ColorConverter.ConvertFromString(colorPickerDialog.SelectedColor.ToString());
                    bNeedCallApply = true;
                }
            }
            else if (sender == rtlfill3)
            {
                ColorPickerDialog colorPickerDialog = new ColorPickerDialog();
                MalcolmUtil.TranslateColorPicker(colorPickerDialog);

                colorPickerDialog.StartingColor = df.ChooseColor3;
                colorPickerDialog.Owner = (Application.Current.MainWindow);

                Byte aA = 0;
                Byte aR = 0;
                Byte aG = 0;
                Byte aB = 0;

                dialogResult = colorPickerDialog.ShowDialog();

                if (dialogResult.HasValue && dialogResult.Value == true)
                {
                    aA = colorPickerDialog.SelectedColor.A;
                    aR = colorPickerDialog.SelectedColor.R;
                    aG = colorPickerDialog.SelectedColor.G;
                    aB = colorPickerDialog.SelectedColor.B;
                    hidCtrl.FillColorByLayer("ColorLayerThree", aA, aR, aG, aB);
                    this.rtlfill3.Fill = new SolidColorBrush(colorPickerDialog.SelectedColor);
                    df.ChooseColor3 = (Color)ColorConverter.ConvertFromString(colorPickerDialog.SelectedColor.ToString());
                    bNeedCallApply = true;
                }
            }
            else if (sender == rtlfill4)
            {
                ColorPickerDialog colorPickerDialog = new ColorPickerDialog();
                MalcolmUtil.TranslateColorPicker(colorPickerDialog);

                colorPickerDialog.StartingColor = df.ChooseColor4;
                colorPickerDialog.Owner = (Application.Current.MainWindow);

                Byte aA = 0;
                Byte aR = 0;
                Byte aG = 0;
                Byte aB = 0;

                dialogResult = colorPickerDialog.ShowDialog();

                if (dialogResult.HasValue && dialogResult.Value == true)
                {
                    aA = colorPickerDialog.SelectedColor.A;
                    aR = colorPickerDialog.SelectedColor.R;
                    aG = colorPickerDialog.SelectedColor.G;
                    aB = colorPickerDialog.SelectedColor.B;
                    hidCtrl.FillColorByLayer("ColorLayerFour", aA, aR, aG, aB);
                    this.rtlfill4.Fill = new SolidColorBrush(colorPickerDialog.SelectedColor);
                    df.ChooseColor4 = (Color)ColorConverter.ConvertFromString(colorPickerDialog.SelectedColor.ToString());
                    bNeedCallApply = true;
                }
            }
            else if (sender == rtlfill5)
            {
                ColorPickerDialog colorPickerDialog = new ColorPickerDialog();
                MalcolmUtil.TranslateColorPicker(colorPickerDialog);

                colorPickerDialog.StartingColor = df.ChooseColor5;
                colorPickerDialog.Owner = (Application.Current.MainWindow);

                Byte aA = 0;
                Byte aR = 0;
                Byte aG = 0;
                Byte aB = 0;

                dialogResult = colorPickerDialog.ShowDialog();

                if (dialogResult.HasValue && dialogResult.Value == true)
                {
                    aA = colorPickerDialog.SelectedColor.A;
                    aR = colorPickerDialog.SelectedColor.R;
                    aG = colorPickerDialog.SelectedColor.G;
                    aB = colorPickerDialog.SelectedColor.B;
                    hidCtrl.FillColorByLayer("ColorLayerFive", aA, aR, aG, aB);
                    this.rtlfill5.Fill = new SolidColorBrush(colorPickerDialog.SelectedColor);
                    df.ChooseColor5 = (Color)ColorConverter.ConvertFromString(colorPickerDialog.SelectedColor.ToString());
                    bNeedCallApply = true;
                }
            }
            else if (sender == rtlfill6)
            {
                ColorPickerDialog colorPickerDialog = new ColorPickerDialog();
                MalcolmUtil.TranslateColorPicker(colorPickerDialog);

                colorPickerDialog.StartingColor = df.ChooseColor6;
                colorPickerDialog.Owner = (Application.Current.MainWindow);

                Byte aA = 0;
                Byte aR = 0;
                Byte aG = 0;
                Byte aB = 0;

                dialogResult = colorPickerDialog.ShowDialog();

                if (dialogResult.HasValue && dialogResult.Value == true)
                {
                    aA = colorPickerDialog.SelectedColor.A;
                    aR = colorPickerDialog.SelectedColor.R;
                    aG = colorPickerDialog.SelectedColor.G;
                    aB = colorPickerDialog.SelectedColor.B;
                    hidCtrl.FillColorByLayer("ColorLayerSix", aA, aR, aG, aB);
                    this.rtlfill6.Fill = new SolidColorBrush(colorPickerDialog.SelectedColor);
                    df.ChooseColor6 = (Color)ColorConverter.ConvertFromString(colorPickerDialog.SelectedColor.ToString());
                    bNeedCallApply = true;
                }
            }
            else if (sender == colorBlasterX)
            {
                ColorPickerDialog colorPickerDialog = new ColorPickerDialog();
                MalcolmUtil.TranslateColorPicker(colorPickerDialog);

                colorPickerDialog.StartingColor = df.ChooseColor7;
                colorPickerDialog.Owner = (Application.Current.MainWindow);

                Byte aA = 0;
                Byte aR = 0;
                Byte aG = 0;
                Byte aB = 0;

                dialogResult = colorPickerDialog.ShowDialog();

                if (dialogResult.HasValue && dialogResult.Value == true)
                {
                    aA = colorPickerDialog.SelectedColor.A;
                    aR = colorPickerDialog.SelectedColor.R;
                    aG = colorPickerDialog.SelectedColor.G;
                    aB = colorPickerDialog.SelectedColor.B;
                    hidCtrl.FillColorByLayer("ColorLayerSeven", aA, aR, aG, aB);
                    this.rtlfillBlasterX.Fill = new SolidColorBrush(colorPickerDialog.SelectedColor);
                    df.ChooseColor7 = (Color)ColorConverter.ConvertFromString(colorPickerDialog.SelectedColor.ToString());
                    bNeedCallApply = true;
                }
            }
            else if (sender == rtlfillSolo)
            {
                ColorPickerDialog colorPickerDialog = new ColorPickerDialog();
                MalcolmUtil.TranslateColorPicker(colorPickerDialog);

                colorPickerDialog.StartingColor = df.SoloColor;

                colorPickerDialog.Owner = (Application.Current.MainWindow);

                Byte aA = 0;
                Byte aR = 0;
                Byte aG = 0;
                Byte aB = 0;

                dialogResult = colorPickerDialog.ShowDialog();

                if (dialogResult.HasValue && dialogResult.Value == true)
                {
                    aA = colorPickerDialog.SelectedColor.A;
                    aR = colorPickerDialog.SelectedColor.R;
                    aG = colorPickerDialog.SelectedColor.G;
                    aB = colorPickerDialog.SelectedColor.B;
                    hidCtrl.FillColorByLayer("ColorLayerSolo", aA, aR, aG, aB);
                    this.rtlfillSolo.Fill = new SolidColorBrush(colorPickerDialog.SelectedColor);
                    df.SoloColor = (Color)ColorConverter.ConvertFromString(colorPickerDialog.SelectedColor.ToString());

                    //solo need call apply prior color effect , because it's about better mouse up dlg show issue
                    Cursor tmpcur = this.Cursor;
                    Mouse.OverrideCursor = Cursors.Wait;

                    // The LED switch is turned on before the colour effect here, whereas
                    // ChangeWaveDirection turns it on after sending.
                    Boolean bNeedSwitchToLedOn = false;

                    if (cbLEDONOFF.Visibility == Visibility.Visible)
                    {
                        bNeedSwitchToLedOn = cbLEDONOFF.IsChecked == false ? true : false;
                    }

                    if (bNeedSwitchToLedOn)
                    {
                        cbLEDONOFF.IsChecked = true;

                        UpdateOnOFFMode();
                    }

                    bNeedToSavePersonal = true;

                    // Individual keys are coloured only when bSetIndividualKeys is also set. In
                    // All mode the solid effect is sent and its colour is read back with
                    // GetColorFromHID. Any other zone option sends nothing beyond
                    // FillColorByLayer.
                    if (bSetIndividualKeys && GetKeyZoneOptionFromUI() == KeyZoneOptions.IndividualKeys)
                    { 
                        ApplyColorToIndividualKeys();
                    }
                    else if (GetKeyZoneOptionFromUI() == KeyZoneOptions.All)
                    {
                        hidCtrl.LEDGrouping_SoloForKeyboard();    //Call solid color effect
                        GetColorFromHID();
                    }

                    Mouse.OverrideCursor = tmpcur;

                    // Cleared so the shared pattern block does not re-apply a pattern over the
                    // solo colour.
                    bNeedCallApply = false;
                }
            }

            // Reached for the layer swatches after a confirmed colour. It re-sends the active
            // keyboard pattern so the new layer colour shows on the device.
            if (bNeedCallApply)
            {
                Cursor tmpcur = this.Cursor;
                Mouse.OverrideCursor = Cursors.Wait;

                Boolean bNeedSwitchToLedOn = false;

                if (cbLEDONOFF.Visibility == Visibility.Visible)
                {
                    bNeedSwitchToLedOn = cbLEDONOFF.IsChecked == false ? true : false;
                }

                if (bNeedSwitchToLedOn)
                {
                    cbLEDONOFF.IsChecked = true;

                    UpdateOnOFFMode();
                }

                bNeedToSavePersonal = true;

                bool bGlobal = true;

                // Breathing is the only pattern sent with bGlobal false; every other pattern is
                // sent as global.
                if (hidCtrl.activeKBPattern == CTLED_Pattern.Breathing)
                {
                    bGlobal = false;
                }


                //call keyboard patter effect begin
                hidCtrl.LEDGrouping_PatternForKeyboard(bGlobal, hidCtrl.activeKBPattern, activeDirection, activeDirectionFlag, GetTimeFromUI());
                //call keyboard patter effect end
                SimulatePatternsOnUI(hidCtrl.activeKBPattern);

                // When the device is not in global pattern mode, per-key colours also need
                // redrawing, so the individual-key preview is refreshed after the pattern preview.
                if (!hidCtrl.bGlobalPatternMode)
                {
                    
                    SimulateIndividualKeyOnUI();
                }

                Mouse.OverrideCursor = tmpcur;
            }
        }

       
    }
}
