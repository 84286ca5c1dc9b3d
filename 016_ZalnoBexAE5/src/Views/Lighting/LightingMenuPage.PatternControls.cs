/*
 * Handles the lighting page's pattern buttons, wave-direction buttons and one speed slider for two
 * lighting controllers, hidCtrl_Internal and hidCtrl_External; handlers with a 1 or _1 suffix work
 * on the _1 controls and the External variants. Each pattern button takes the same path: show a
 * wait cursor, flag the personal profile, write one pattern to all keys through
 * SetPatternAllKey_Draven with default colour and direction and saving on, swap which speed,
 * direction and colour panels are visible, record the active pattern, switch the lighting on, read
 * colours back and save the profile. The direction buttons forward a flag and direction, then
 * mirror them in index fields. The speed handlers send live values while the slider moves and a
 * saved value once it settles, both skipped while bPageReady is false or bUpdateUI is true.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using System.Security;
using System.Timers;
using CTHIDRpALibrary;
using System.Windows.Input;
using log4net;
using ZalnoBex.SBConV1;


namespace ZalnoBex.AE5.Views.Lighting
{
    public partial class LightingMenuPage : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        #region WavePattern Property

        /// <summary>
        /// Selects the wave pattern for the internal controller; unlike the other internal
        /// patterns, its direction and direction flag come from GetWaveDirectionFromUI and
        /// GetWaveDirectionFlagFromUI instead of None, so the loop or bounce choice already set is
        /// sent with it.
        /// </summary>
        private void btnWavePattern_Click(object sender, RoutedEventArgs e)
        {
            // The control's own Cursor is kept here and assigned to Mouse.OverrideCursor at the
            // end, replacing the application-wide wait cursor that is set on the next line.
            Cursor c = Cursor;
            Mouse.OverrideCursor = Cursors.Wait;


            
            // Raised at the start of every pattern handler, ahead of the
            // SavePersonalProfileIfNecessary call that closes it.
            bNeedToSavePersonal = true;
            CTLED_Pattern p = CTLED_Pattern.CTLED_Pattern_Wave;
            CTLED_PatternDirection dir = GetWaveDirectionFromUI();
            CTLED_PatternDirectionFlag dirFlag = GetWaveDirectionFlagFromUI();
            
            bool bDefaultColor = true;
            bool bDefaultDirection = true;
            bool bSave = true;

            // Wave and colour cycle set global pattern mode to true, while morph, pulsate and mood
            // set it to false; the value is assigned before the write call.
            hidCtrl_Internal.bGlobalPatternMode = true;

            // Writes the pattern to all keys; the true and 0 before bSave are the slots that the
            // speed handlers fill with false and a slider speed, and bSave is true so the change
            // is saved in the same call.
            hidCtrl_Internal.SetPatternAllKey_Draven(false, p, bDefaultColor, dirFlag, bDefaultDirection, dir, true, 0, bSave);

            // Wave shows the AuroraSpeed slider and the WaveDirection panel and hides StaticSpeed
            // and DefaultDirection; each pattern button sets its own mix of these panels.
            StaticSpeed.Visibility = Visibility.Collapsed;
            AuroraSpeed.Visibility = Visibility.Visible;

            DefaultDirection.Visibility = Visibility.Collapsed;
            WaveDirection.Visibility = Visibility.Visible;
            DefaultColor.Visibility = Visibility.Visible;
            NoDefaultColor.Visibility = Visibility.Collapsed;
            SoloColor.Visibility = Visibility.Collapsed;

            // The index and the controller's activeKBPattern change only on a real switch of
            // pattern; clicking Wave again leaves both as they are.
            if (activePatternindex != ActivePattenIndex.Wave)
            {
                activePatternindex = ActivePattenIndex.Wave;
                hidCtrl_Internal.activeKBPattern = CTLED_Pattern.CTLED_Pattern_Wave;
            }
            // Choosing any pattern turns the lighting back on: the on/off box is ticked first,
            // then the shared and the internal on/off routines run.
            cbLEDONOF.IsChecked = true;
            UpdateOnOFFMode();
            UpdateOnOFFMode_Internal();

            // Colours are read back from the internal controller only after the new pattern is
            // written, and the profile is saved after that.
            GetColorFromHID_Internal();
            SavePersonalProfileIfNecessary();
            Mouse.OverrideCursor = c;
        }

        #endregion
        #region MorphPattern Property

        /// <summary>
        /// Morph and mood both send HueShift to the internal controller and both record the Static
        /// index; they differ only in the NumColorGroup they require, 7 here and 5 for mood.
        /// </summary>
        private void btnMorphPattern_Click(object sender, RoutedEventArgs e)
        {
            Cursor c = Cursor;
            Mouse.OverrideCursor = Cursors.Wait;

            
            bNeedToSavePersonal = true;
            CTLED_Pattern p = CTLED_Pattern.CTLED_Pattern_HueShift; // 3
            // No direction applies, so the None flag is cast into the direction enum and dir takes
            // whatever number None has.
            CTLED_PatternDirection dir = (CTLED_PatternDirection)CTLED_PatternDirectionFlag.None;
            CTLED_PatternDirectionFlag dirFlag = CTLED_PatternDirectionFlag.None;
            bool bDefaultColor = true; //bDefaultColor 
            bool bDefaultDirection = true; // bDefaultDirection 
            bool bSave = true; // bSaveToFlash

            hidCtrl_Internal.bGlobalPatternMode = false;

            hidCtrl_Internal.SetPatternAllKey_Draven(false, p, bDefaultColor, dirFlag, bDefaultDirection, dir, true, 0, bSave);

            StaticSpeed.Visibility = Visibility.Visible;
            AuroraSpeed.Visibility = Visibility.Collapsed;
            DefaultDirection.Visibility = Visibility.Visible;
            WaveDirection.Visibility = Visibility.Collapsed;

            // The condition holds unless the index is already Static with 7 colour groups.
            // Example: after Mood the state is Static with 5 groups, so clicking Morph still
            // enters and sets NumColorGroup to 7.
            if ((activePatternindex != ActivePattenIndex.Static) ||
                (activePatternindex == ActivePattenIndex.Static && NumColorGroup != 7))
            {
                activePatternindex = ActivePattenIndex.Static;
                NumColorGroup = 7;
                hidCtrl_Internal.activeKBPattern = CTLED_Pattern.CTLED_Pattern_HueShift;
            }
            cbLEDONOF.IsChecked = true;
            UpdateOnOFFMode();
            UpdateOnOFFMode_Internal();

            GetColorFromHID_Internal();
            SavePersonalProfileIfNecessary();

            // The default colour panel is shown and the solo panel hidden only after the read-back
            // and save; NoDefaultColor is not touched by this handler.
            DefaultColor.Visibility = Visibility.Visible;
            SoloColor.Visibility = Visibility.Collapsed;
            Mouse.OverrideCursor = c;
        }

        #endregion
        #region PulsePattern Property

        /// <summary>
        /// Internal pulsate sends no direction, turns global mode off and shows the same
        /// AuroraSpeed slider that wave uses.
        /// </summary>
        private void btnPulsatePattern_Click(object sender, RoutedEventArgs e)
        {
            Cursor c = Cursor;
            Mouse.OverrideCursor = Cursors.Wait;

            
            bNeedToSavePersonal = true;
            CTLED_Pattern p = CTLED_Pattern.CTLED_Pattern_Pulsate;
            CTLED_PatternDirection dir = (CTLED_PatternDirection)CTLED_PatternDirectionFlag.None;
            CTLED_PatternDirectionFlag dirFlag = CTLED_PatternDirectionFlag.None;
            bool bDefaultColor = true; //bDefaultColor 
            bool bDefaultDirection = true; // bDefaultDirection
            bool bSave = true; // bSaveToFlash

            hidCtrl_Internal.bGlobalPatternMode = false;

            hidCtrl_Internal.SetPatternAllKey_Draven(false, p, bDefaultColor, dirFlag, bDefaultDirection, dir, true, 0, bSave);

            StaticSpeed.Visibility = Visibility.Collapsed;
            AuroraSpeed.Visibility = Visibility.Visible;
            DefaultDirection.Visibility = Visibility.Visible;
            WaveDirection.Visibility = Visibility.Collapsed;

            DefaultColor.Visibility = Visibility.Visible;
            NoDefaultColor.Visibility = Visibility.Collapsed;
            SoloColor.Visibility = Visibility.Collapsed;

            if (activePatternindex != ActivePattenIndex.Pulsate)
            {
                activePatternindex = ActivePattenIndex.Pulsate;
                hidCtrl_Internal.activeKBPattern = CTLED_Pattern.CTLED_Pattern_Pulsate;
            }
            cbLEDONOF.IsChecked = true;
            UpdateOnOFFMode();
            UpdateOnOFFMode_Internal();

            GetColorFromHID_Internal();
            SavePersonalProfileIfNecessary();
            Mouse.OverrideCursor = c;
        }

        #endregion
        #region MoodPattern Property

        /// <summary>
        /// Mood sends the same HueShift pattern as morph and differs only in the colour group count
        /// it requires, 5.
        /// </summary>
        private void btnMoodPattern_Click(object sender, RoutedEventArgs e)
        {
            Cursor c = Cursor;
            Mouse.OverrideCursor = Cursors.Wait;

            
            bNeedToSavePersonal = true;
            CTLED_Pattern p = CTLED_Pattern.CTLED_Pattern_HueShift; // 3
            CTLED_PatternDirection dir = (CTLED_PatternDirection)CTLED_PatternDirectionFlag.None;
            CTLED_PatternDirectionFlag dirFlag = CTLED_PatternDirectionFlag.None;
            bool bDefaultColor = true; //bDefaultColor
            bool bDefaultDirection = true; // bDefaultDirection
            bool bSave = true; // bSaveToFlash

            hidCtrl_Internal.bGlobalPatternMode = false;

            hidCtrl_Internal.SetPatternAllKey_Draven(false, p, bDefaultColor, dirFlag, bDefaultDirection, dir, true, 0, bSave);

            StaticSpeed.Visibility = Visibility.Visible;
            AuroraSpeed.Visibility = Visibility.Collapsed;
            DefaultDirection.Visibility = Visibility.Visible;
            WaveDirection.Visibility = Visibility.Collapsed;

            // Entered unless the state is already Static with 5 groups; coming from Morph, which
            // leaves Static with 7, the count is reset to 5.
            if ((activePatternindex != ActivePattenIndex.Static) ||
                (activePatternindex == ActivePattenIndex.Static && NumColorGroup != 5))
            {
                activePatternindex = ActivePattenIndex.Static;
                NumColorGroup = 5;
                hidCtrl_Internal.activeKBPattern = CTLED_Pattern.CTLED_Pattern_HueShift;
            }
            cbLEDONOF.IsChecked = true;
            UpdateOnOFFMode();
            UpdateOnOFFMode_Internal();

            GetColorFromHID_Internal();
            SavePersonalProfileIfNecessary();
            // Unlike morph, mood also hides NoDefaultColor, and all three colour panels are set
            // after the profile save.
            DefaultColor.Visibility = Visibility.Visible;
            SoloColor.Visibility = Visibility.Collapsed;
            NoDefaultColor.Visibility = Visibility.Collapsed;
            Mouse.OverrideCursor = c;
        }

        #endregion
        #region CyclePattern Property

        /// <summary>
        /// Colour cycle sends Spectrum with global mode on and is the only internal pattern here
        /// that shows NoDefaultColor and hides DefaultColor.
        /// </summary>
        private void btnCyclePattern_Click(object sender, RoutedEventArgs e)
        {
            Cursor c = Cursor;
            Mouse.OverrideCursor = Cursors.Wait;

            
            bNeedToSavePersonal = true;
            CTLED_Pattern p = CTLED_Pattern.CTLED_Pattern_Spectrum; // 1
            CTLED_PatternDirection dir = (CTLED_PatternDirection)CTLED_PatternDirectionFlag.None;
            CTLED_PatternDirectionFlag dirFlag = CTLED_PatternDirectionFlag.None;

            bool bDefaultColor = true; //bDefaultColor
            bool bDefaultDirection = true; // bDefaultDirection 
            bool bSave = true; // bSaveToFlash

            hidCtrl_Internal.bGlobalPatternMode = true;

            hidCtrl_Internal.SetPatternAllKey_Draven(false, p, bDefaultColor, dirFlag, bDefaultDirection, dir, true, 0, bSave);

            DefaultDirection.Visibility = Visibility.Visible;
            WaveDirection.Visibility = Visibility.Collapsed;

            StaticSpeed.Visibility = Visibility.Collapsed;
            AuroraSpeed.Visibility = Visibility.Visible;

            DefaultColor.Visibility = Visibility.Collapsed;
            NoDefaultColor.Visibility = Visibility.Visible;
            SoloColor.Visibility = Visibility.Collapsed;

            if (activePatternindex != ActivePattenIndex.ColourCycle)
            {
                activePatternindex = ActivePattenIndex.ColourCycle;
                hidCtrl_Internal.activeKBPattern = CTLED_Pattern.CTLED_Pattern_Spectrum;
            }
            cbLEDONOF.IsChecked = true;
            UpdateOnOFFMode();
            UpdateOnOFFMode_Internal();

            GetColorFromHID_Internal();
            SavePersonalProfileIfNecessary();
            Mouse.OverrideCursor = c;
        }

        #endregion
        #region Solo Pattern Property
        
        /// <summary>
        /// Solo works on the external controller and the _1 controls; it sends HueShift with global
        /// mode on and records the external index as Static with a single colour group.
        /// </summary>
        private void btnSoloPattern1_Click(object sender, RoutedEventArgs e)
        {
            Cursor c = Cursor;
            Mouse.OverrideCursor = Cursors.Wait;

            bNeedToSavePersonal = true;
            CTLED_Pattern p = CTLED_Pattern.CTLED_Pattern_HueShift;
            CTLED_PatternDirection dir = (CTLED_PatternDirection)CTLED_PatternDirectionFlag.None;
            CTLED_PatternDirectionFlag dirFlag = CTLED_PatternDirectionFlag.None;

            bool bDefaultColor = true; //bDefaultColor
            bool bDefaultDirection = true; // bDefaultDirection
            bool bSave = true; // bSaveToFlash

            hidCtrl_External.bGlobalPatternMode = true;

            hidCtrl_External.SetPatternAllKey_Draven(false, p, bDefaultColor, dirFlag, bDefaultDirection, dir, true, 0, bSave);


            StaticSpeed_1.Visibility = Visibility.Visible;
            AuroraSpeed_1.Visibility = Visibility.Collapsed;
            DefaultDirection_1.Visibility = Visibility.Visible;
            WaveDirection_1.Visibility = Visibility.Collapsed;
            // Both colour pickers are hidden through the external helper methods; the solo colour
            // panel is shown only after the read-back further down.
            ShowDefaultColorPicker_External(Visibility.Collapsed);
            ShowNoDefaultColorPicker_External(Visibility.Collapsed);

            // Entered unless the external index is already Static with exactly 1 group; switching
            // here from external Mood, which leaves Static with 7, resets the count to 1.
            if ((activePatternindex_1 != ActivePattenIndex.Static) ||
                (activePatternindex_1 == ActivePattenIndex.Static && NumColorGroup_1 != 1))
            {
                activePatternindex_1 = ActivePattenIndex.Static;
                NumColorGroup_1 = 1;
                hidCtrl_External.activeKBPattern = CTLED_Pattern.CTLED_Pattern_HueShift;
            }
            cbLEDONOF.IsChecked = true;
            UpdateOnOFFMode();
            // As in the internal handlers, the shared on/off routine runs before the external one.
            UpdateOnOFFMode_External();

            GetColorFromHID_External();
            SavePersonalProfileIfNecessary();
            DefaultColor_1.Visibility = Visibility.Collapsed;
            SoloColor_1.Visibility = Visibility.Visible;
            Mouse.OverrideCursor = c;
        }

        /// <summary>
        /// Aurora appears only on the external side: it sends LowSpeedAurora with global mode on,
        /// shows StaticSpeed_1 and swaps the default colour panel for NoDefaultColor_1.
        /// </summary>
        private void btnAuroraPattern1_Click(object sender, RoutedEventArgs e)
        {
            Cursor c = Cursor;
            Mouse.OverrideCursor = Cursors.Wait;

            bNeedToSavePersonal = true;
            CTLED_Pattern p = CTLED_Pattern.CTLED_Pattern_LowSpeedAurora;
            CTLED_PatternDirection dir = (CTLED_PatternDirection)CTLED_PatternDirectionFlag.None;
            CTLED_PatternDirectionFlag dirFlag = CTLED_PatternDirectionFlag.None;

            bool bDefaultColor = true; //bDefaultColor
            bool bDefaultDirection = true; // bDefaultDirection
            bool bSave = true; // bSaveToFlash

            hidCtrl_External.bGlobalPatternMode = true;

            hidCtrl_External.SetPatternAllKey_Draven(false, p, bDefaultColor, dirFlag, bDefaultDirection, dir, true, 0, bSave);

            DefaultDirection_1.Visibility = Visibility.Visible;
            WaveDirection_1.Visibility = Visibility.Collapsed;

            StaticSpeed_1.Visibility = Visibility.Visible;
            AuroraSpeed_1.Visibility = Visibility.Collapsed;

            DefaultColor_1.Visibility = Visibility.Collapsed;
            NoDefaultColor_1.Visibility = Visibility.Visible;
            SoloColor_1.Visibility = Visibility.Collapsed;

            // The external index and activeKBPattern move to Aurora only when another pattern was
            // active.
            if (activePatternindex_1 != ActivePattenIndex.Aurora)
            {
                activePatternindex_1 = ActivePattenIndex.Aurora;
                hidCtrl_External.activeKBPattern = CTLED_Pattern.CTLED_Pattern_LowSpeedAurora;
            }
            cbLEDONOF.IsChecked = true;
            UpdateOnOFFMode();
            UpdateOnOFFMode_External();

            GetColorFromHID_External();
            SavePersonalProfileIfNecessary();
            Mouse.OverrideCursor = c;
        }

        /// <summary>
        /// External wave reads its direction and flag through the _External helpers, so the loop or
        /// bounce choice already set is sent, and it shows the WaveDirection_1 panel.
        /// </summary>
        private void btnWavePattern1_Click(object sender, RoutedEventArgs e)
        {
            Cursor c = Cursor;
            Mouse.OverrideCursor = Cursors.Wait;

            bNeedToSavePersonal = true;
            CTLED_Pattern p = CTLED_Pattern.CTLED_Pattern_Wave;
            CTLED_PatternDirection dir = GetWaveDirectionFromUI_External();
            CTLED_PatternDirectionFlag dirFlag = GetWaveDirectionFlagFromUI_External();

            bool bDefaultColor = true; //bDefaultColor
            bool bDefaultDirection = true; // bDefaultDirection
            bool bSave = true; // bSaveToFlash

            hidCtrl_External.bGlobalPatternMode = true;

            hidCtrl_External.SetPatternAllKey_Draven(false, p, bDefaultColor, dirFlag, bDefaultDirection, dir, true, 0, bSave);

            StaticSpeed_1.Visibility = Visibility.Collapsed;
            AuroraSpeed_1.Visibility = Visibility.Visible;

            DefaultDirection_1.Visibility = Visibility.Collapsed;
            WaveDirection_1.Visibility = Visibility.Visible;
            SoloColor_1.Visibility = Visibility.Collapsed;
            // The colour pickers are switched through the helper methods, hiding the no-default
            // picker and showing the default one.
            ShowNoDefaultColorPicker_External(Visibility.Collapsed);
            ShowDefaultColorPicker_External(Visibility.Visible);

            if (activePatternindex_1 != ActivePattenIndex.Wave)
            {
                activePatternindex_1 = ActivePattenIndex.Wave;
                hidCtrl_External.activeKBPattern = CTLED_Pattern.CTLED_Pattern_Wave;
            }
            cbLEDONOF.IsChecked = true;
            UpdateOnOFFMode();
            UpdateOnOFFMode_External();

            GetColorFromHID_External();
            SavePersonalProfileIfNecessary();
            Mouse.OverrideCursor = c;
        }

        /// <summary>
        /// External pulsate matches the internal one: global mode off, AuroraSpeed_1 shown and
        /// DefaultColor_1 shown.
        /// </summary>
        private void btnPulsatePattern_1_Click(object sender, RoutedEventArgs e)
        {
            Cursor c = Cursor;
            Mouse.OverrideCursor = Cursors.Wait;

            bNeedToSavePersonal = true;
            CTLED_Pattern p = CTLED_Pattern.CTLED_Pattern_Pulsate;
            CTLED_PatternDirection dir = (CTLED_PatternDirection)CTLED_PatternDirectionFlag.None;
            CTLED_PatternDirectionFlag dirFlag = CTLED_PatternDirectionFlag.None;

            bool bDefaultColor = true; //bDefaultColor
            bool bDefaultDirection = true; // bDefaultDirection
            bool bSave = true; // bSaveToFlash

            hidCtrl_External.bGlobalPatternMode = false;

            hidCtrl_External.SetPatternAllKey_Draven(false, p, bDefaultColor, dirFlag, bDefaultDirection, dir, true, 0, bSave);

            StaticSpeed_1.Visibility = Visibility.Collapsed;
            AuroraSpeed_1.Visibility = Visibility.Visible;
            DefaultDirection_1.Visibility = Visibility.Visible;
            WaveDirection_1.Visibility = Visibility.Collapsed;

            DefaultColor_1.Visibility = Visibility.Visible;
            NoDefaultColor_1.Visibility = Visibility.Collapsed;
            SoloColor_1.Visibility = Visibility.Collapsed;

            if (activePatternindex_1 != ActivePattenIndex.Pulsate)
            {
                activePatternindex_1 = ActivePattenIndex.Pulsate;
                hidCtrl_External.activeKBPattern = CTLED_Pattern.CTLED_Pattern_Pulsate;
            }
            cbLEDONOF.IsChecked = true;
            UpdateOnOFFMode();
            UpdateOnOFFMode_External();

            GetColorFromHID_External();
            SavePersonalProfileIfNecessary();
            Mouse.OverrideCursor = c;
        }

        /// <summary>
        /// External mood sends HueShift with global mode off and records Static with 7 groups,
        /// where internal mood requires 5.
        /// </summary>
        private void btnMoodPattern_1_Click(object sender, RoutedEventArgs e)
        {
            Cursor c = Cursor;
            Mouse.OverrideCursor = Cursors.Wait;

            bNeedToSavePersonal = true;
            CTLED_Pattern p = CTLED_Pattern.CTLED_Pattern_HueShift;
            CTLED_PatternDirection dir = (CTLED_PatternDirection)CTLED_PatternDirectionFlag.None;
            CTLED_PatternDirectionFlag dirFlag = CTLED_PatternDirectionFlag.None;

            bool bDefaultColor = true; //bDefaultColor
            bool bDefaultDirection = true; // bDefaultDirection
            bool bSave = true; // bSaveToFlash

            hidCtrl_External.bGlobalPatternMode = false;

            hidCtrl_External.SetPatternAllKey_Draven(false, p, bDefaultColor, dirFlag, bDefaultDirection, dir, true, 0, bSave);

            StaticSpeed_1.Visibility = Visibility.Visible;
            AuroraSpeed_1.Visibility = Visibility.Collapsed;
            DefaultDirection_1.Visibility = Visibility.Visible;
            WaveDirection_1.Visibility = Visibility.Collapsed;
            ShowDefaultColorPicker_External(Visibility.Collapsed);
            ShowNoDefaultColorPicker_External(Visibility.Collapsed);

            // Entered unless the external index is already Static with 7 groups; coming from Solo,
            // which leaves Static with 1, the count becomes 7.
            if ((activePatternindex_1 != ActivePattenIndex.Static) ||
                (activePatternindex_1 == ActivePattenIndex.Static && NumColorGroup_1 != 7))
            {
                activePatternindex_1 = ActivePattenIndex.Static;
                NumColorGroup_1 = 7;
                hidCtrl_External.activeKBPattern = CTLED_Pattern.CTLED_Pattern_HueShift;
            }
            cbLEDONOF.IsChecked = true;
            UpdateOnOFFMode();
            UpdateOnOFFMode_External();

            GetColorFromHID_External();
            SavePersonalProfileIfNecessary();
            // DefaultColor_1 is made visible and the solo panel hidden only after the read-back
            // and save.
            DefaultColor_1.Visibility = Visibility.Visible;
            SoloColor_1.Visibility = Visibility.Collapsed;
            Mouse.OverrideCursor = c;
        }

        /// <summary>
        /// External colour cycle sends Spectrum with global mode on and shows NoDefaultColor_1 in
        /// place of DefaultColor_1.
        /// </summary>
        private void btnCyclePattern_1_Click(object sender, RoutedEventArgs e)
        {
            Cursor c = Cursor;
            Mouse.OverrideCursor = Cursors.Wait;

            bNeedToSavePersonal = true;
            CTLED_Pattern p = CTLED_Pattern.CTLED_Pattern_Spectrum;
            CTLED_PatternDirection dir = (CTLED_PatternDirection)CTLED_PatternDirectionFlag.None;
            CTLED_PatternDirectionFlag dirFlag = CTLED_PatternDirectionFlag.None;

            bool bDefaultColor = true; //bDefaultColor
            bool bDefaultDirection = true; // bDefaultDirection
            bool bSave = true; // bSaveToFlash

            hidCtrl_External.bGlobalPatternMode = true;

            hidCtrl_External.SetPatternAllKey_Draven(false, p, bDefaultColor, dirFlag, bDefaultDirection, dir, true, 0, bSave);

            DefaultDirection_1.Visibility = Visibility.Visible;
            WaveDirection_1.Visibility = Visibility.Collapsed;

            StaticSpeed_1.Visibility = Visibility.Collapsed;
            AuroraSpeed_1.Visibility = Visibility.Visible;

            DefaultColor_1.Visibility = Visibility.Collapsed;
            NoDefaultColor_1.Visibility = Visibility.Visible;
            SoloColor_1.Visibility = Visibility.Collapsed;

            if (activePatternindex_1 != ActivePattenIndex.ColourCycle)
            {
                activePatternindex_1 = ActivePattenIndex.ColourCycle;
                hidCtrl_External.activeKBPattern = CTLED_Pattern.CTLED_Pattern_Spectrum;
            }
            cbLEDONOF.IsChecked = true;
            UpdateOnOFFMode();
            UpdateOnOFFMode_External();

            GetColorFromHID_External();
            SavePersonalProfileIfNecessary();
            Mouse.OverrideCursor = c;
        }
        #endregion 

        #region WaveDirection Property

        /// <summary>
        /// Each direction button passes a flag and direction to ChangeWaveDirection or its
        /// _External form first, then copies the pair into the index fields only when either of the
        /// two differs.
        /// </summary>
        private void LoopRightToLeft_1_Click(object sender, RoutedEventArgs e)
        {
            ChangeWaveDirection_External(CTLED_PatternDirectionFlag.Loop, CTLED_PatternDirection.RightToLeft);
            if (Dflagindex_1 != DirectionFlagIndex.Loop || Dindex_1 != DirectionIndex.RightToLeft)
            {
                Dflagindex_1 = DirectionFlagIndex.Loop;
                Dindex_1 = DirectionIndex.RightToLeft;
            }
        }

        private void LoopRight_1_Click(object sender, RoutedEventArgs e)
        {
            ChangeWaveDirection_External(CTLED_PatternDirectionFlag.Loop, CTLED_PatternDirection.LeftToRight);
            if (Dflagindex_1 != DirectionFlagIndex.Loop || Dindex_1 != DirectionIndex.LeftToRight)
            {
                Dflagindex_1 = DirectionFlagIndex.Loop;
                Dindex_1 = DirectionIndex.LeftToRight;
            }
        }

        private void BounceLeft_1_Click(object sender, RoutedEventArgs e)
        {
            // This external bounce button pairs Bounce with RightToLeft; BounceRight_1 pairs it
            // with LeftToRight.
            ChangeWaveDirection_External(CTLED_PatternDirectionFlag.Bounce, CTLED_PatternDirection.RightToLeft);
            if (Dflagindex_1 != DirectionFlagIndex.Bounce || Dindex_1 != DirectionIndex.RightToLeft)
            {
                Dflagindex_1 = DirectionFlagIndex.Bounce;
                Dindex_1 = DirectionIndex.RightToLeft;
            }
        }

        private void BounceRight_1_Click(object sender, RoutedEventArgs e)
        {
            ChangeWaveDirection_External(CTLED_PatternDirectionFlag.Bounce, CTLED_PatternDirection.LeftToRight);
            if (Dflagindex_1 != DirectionFlagIndex.Bounce || Dindex_1 != DirectionIndex.LeftToRight)
            {
                Dflagindex_1 = DirectionFlagIndex.Bounce;
                Dindex_1 = DirectionIndex.LeftToRight;
            }
        }

        /// <summary>
        /// The internal direction buttons call ChangeWaveDirection and keep their state in
        /// Dflagindex and Dindex rather than the _1 fields.
        /// </summary>
        private void LoopRightToLeft_Click(object sender, RoutedEventArgs e)
        {
            ChangeWaveDirection(CTLED_PatternDirectionFlag.Loop, CTLED_PatternDirection.RightToLeft);
            if (Dflagindex != DirectionFlagIndex.Loop || Dindex != DirectionIndex.RightToLeft)
            {
                Dflagindex = DirectionFlagIndex.Loop;
                Dindex = DirectionIndex.RightToLeft;
            }
        }

        private void LoopLeft_Click(object sender, RoutedEventArgs e)
        {
            ChangeWaveDirection(CTLED_PatternDirectionFlag.Loop, CTLED_PatternDirection.LeftToRight);
            if (Dflagindex != DirectionFlagIndex.Loop || Dindex != DirectionIndex.LeftToRight)
            {
                Dflagindex = DirectionFlagIndex.Loop;
                Dindex = DirectionIndex.LeftToRight;
            }
        }

        private void BounceLeft_Click(object sender, RoutedEventArgs e)
        {
            // This internal bounce button pairs Bounce with LeftToRight; BounceRight_Click pairs
            // it with RightToLeft.
            ChangeWaveDirection(CTLED_PatternDirectionFlag.Bounce, CTLED_PatternDirection.LeftToRight);
            if (Dflagindex != DirectionFlagIndex.Bounce || Dindex != DirectionIndex.LeftToRight)
            {
                Dflagindex = DirectionFlagIndex.Bounce;
                Dindex = DirectionIndex.LeftToRight;
            }
        }

        private void BounceRight_Click(object sender, RoutedEventArgs e)
        {
            ChangeWaveDirection(CTLED_PatternDirectionFlag.Bounce, CTLED_PatternDirection.RightToLeft);
            if (Dflagindex != DirectionFlagIndex.Bounce || Dindex != DirectionIndex.RightToLeft)
            {
                Dflagindex = DirectionFlagIndex.Bounce;
                Dindex = DirectionIndex.RightToLeft;
            }
        }
        #endregion

        #region Aurora Speed
        /// <summary>
        /// Runs once the external speed slider settles and sends the final speed with saving on;
        /// the live values while dragging come from AuroraSpeed_1_ValueChanged.
        /// </summary>
        private void AuroraSpeed_1_ValueChangeCompleted(object sender, EventArgs e)
        {
            Util.PrintDebug("***** AuroraSpeed_1_ValueChangeCompleted, bUpdateUI=" + bUpdateUI + ", bPageReady=" + bPageReady);
            // Nothing is sent before the page is ready or while bUpdateUI is set, so no device
            // write or save happens in those states.
            if (!bPageReady)
                return;

            if (bUpdateUI)
                return;

            uint aSpeedActual;

            // With bReverseSpeed the slider is inverted, so Maximum1 10 and Value1 3 give 7;
            // otherwise Value1 is rounded directly, 3.4 giving 3.
            if (bReverseSpeed)
                aSpeedActual = (uint)(SldAuroraSpeed_1.Maximum1 - Math.Round((double)SldAuroraSpeed_1.Value1));
            else
                aSpeedActual = (uint)Math.Round((double)SldAuroraSpeed_1.Value1);

            // workaround to get accurate speed value
            uint aSpeed = Convert.ToUInt32(SldAuroraSpeed_1.ValueText);

            // The value sent is aSpeed, parsed from ValueText, which AuroraSpeed_1_ValueChanged
            // fills from the same calculation, so a mismatch with aSpeedActual is only logged;
            // Convert.ToUInt32 throws FormatException if the text is not a number.
            if (aSpeedActual != aSpeed)
            {
                Util.PrintDebug("Workaround, aActual=" + aSpeedActual.ToString() + ", a = " + SldAuroraSpeed_1.ValueText);
            }

            bool bNeedTurnOnLight = false;

            // The light needs switching on only when the on/off box is visible and unchecked;
            // comparing both Visibility values as bytes gives the same result as comparing the
            // enum values.
            if ((byte)cbLEDONOF.Visibility == (byte)Visibility.Visible)
            {
                bNeedTurnOnLight = cbLEDONOF.IsChecked == false;
            }

            bNeedToSavePersonal = true;

            CTLED_Pattern p;
            CTLED_PatternDirection dir;
            CTLED_PatternDirectionFlag dirFlag;
            bool bDefaultColor, bDefaultDirection;

            // The pattern number is the external active index cast to CTLED_Pattern, so the
            // pattern sent depends on the two enums sharing the same numbering.
            p = (CTLED_Pattern)activePatternindex_1;

            dir = (CTLED_PatternDirection)CTLED_PatternDirectionFlag.None;
            dirFlag = CTLED_PatternDirectionFlag.None;

            bDefaultColor = true; // bDefaultColor
            bDefaultDirection = true; // bDefaultDirection

            bool bSave = true;

            // Unlike the pattern buttons, this call passes false and the parsed speed in the two
            // slots before bSave.
            hidCtrl_External.SetPatternAllKey_Draven(false, p, bDefaultColor, dirFlag, bDefaultDirection, dir, false, aSpeed, bSave);

            // When the lights were off, both on/off boxes are ticked and both on/off routines run,
            // after the speed has been written.
            if (bNeedTurnOnLight)
            {
                cbLEDONOF.IsChecked = true;
                cbLEDONOF_External.IsChecked = true;
                UpdateOnOFFMode();
                UpdateOnOFFMode_External();
            }
        }

        /// <summary>
        /// Fires on every slider step: it refreshes ValueText in every state, then, once the page
        /// is ready and bUpdateUI is clear, sends an unsaved live update.
        /// </summary>
        private void AuroraSpeed_1_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<int> e)
        {
            uint aSpeedActual;

            if (bReverseSpeed)
                aSpeedActual = (uint)(SldAuroraSpeed_1.Maximum1 - Math.Round((double)SldAuroraSpeed_1.Value1));
            else
                aSpeedActual = (uint)Math.Round((double)SldAuroraSpeed_1.Value1);

            // ValueText is set before the guards so the shown number follows the slider even
            // before the page is ready; AuroraSpeed_1_ValueChangeCompleted later parses this text.
            SldAuroraSpeed_1.ValueText = aSpeedActual.ToString();

            if (!bPageReady)
                return;

            if (bUpdateUI)
                return;
            CTLED_Pattern p;
            CTLED_PatternDirection dir;
            CTLED_PatternDirectionFlag dirFlag;
            bool bDefaultColor, bDefaultDirection;

            p = (CTLED_Pattern)activePatternindex_1;

            dir = (CTLED_PatternDirection)CTLED_PatternDirectionFlag.None;
            dirFlag = CTLED_PatternDirectionFlag.None;

            bDefaultColor = true; // bDefaultColor
            bDefaultDirection = true; // bDefaultDirection

            // Saving is off so dragging writes live values without saving each step; the completed
            // handler does the save.
            bool bSave = false; // save after change completed
            // Unlike the completed handler, this one sends aSpeedActual directly and never turns
            // the lights on.
            hidCtrl_External.SetPatternAllKey_Draven(false, p, bDefaultColor, dirFlag, bDefaultDirection, dir, false, aSpeedActual, bSave);

        }

        #endregion Aurora Speed
    }
}
