/*
 * Reads the mouse's current lighting state through hidCtrl and mirrors it onto this page's
 * controls and a live preview. GetColorFromHID is the full refresh: it reads the on/off switch,
 * the global pattern mode, the active pattern, its direction, speed and colors, sets which option
 * panels are shown, loads the color swatches and df, and then hands the pattern to
 * SimulatePatternsOnUI. SimulateGlobalPatternOnUI is a shorter path that reads only the pattern
 * and direction before simulating. SimulatePatternsOnUI picks the preview: the off state, wave,
 * pulsate, or nothing for static. Each Get call on hidCtrl must come before the hidCtrl fields it
 * fills are read, and the results are also kept in the shared fields activePattern and
 * activeDirection.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using CTHIDRpALibrary;
using Talrerio.Platform.HIDMgr;
using Talrerio.Platform.Analytics;
using ZalnoBex.MB;
using ZalnoBex.UI.Framework;

namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// Interaction logic for MouseLightingMenuPage.xaml
    /// </summary>
    public partial class MouseLightingMenuPage : UserControl
    {
        /// <summary>
        /// Simulate global pattern on UI.
        /// </summary>
        private void SimulateGlobalPatternOnUI()
        {
            // Passed to GetGlobalLEDColorForMouse so that it reads from the device instead of any
            // earlier result.
            bool bForceGetFromHID = true;

            //Request getting the active pattern changes from HID
            CTLED_Pattern ActivePattern = (CTLED_Pattern)ActivePatternIndex.NoPattern;
            // If the read fails, ActivePattern stays NoPattern and is still used for the avatar
            // and the preview, while activeDirection and activeDirectionFlag keep whatever values
            // they held before.
            if (hidCtrl.GetGlobalLEDColorForMouse(bForceGetFromHID))
            {
                // These hidCtrl fields are read only after the Get call above has returned true.
                ActivePattern = hidCtrl.activeKBPattern;
                activeDirection = hidCtrl.activeKBPatternDirection;
                activeDirectionFlag = hidCtrl.activeKBDirectionFlag;
                activePattern = (ActivePatternIndex)ActivePattern;
            }


            // The avatar image is chosen by the pattern's integer value, so NoPattern also selects
            // an image.
            CurrentPersonalImage = GetAvatarImageWithPattern((int)ActivePattern);

            //Simulate the pattern on the UI
            SimulatePatternsOnUI(ActivePattern);
        }

        /// <summary>
        /// Get the pulsate timing and the color of each LED from HID.
        /// </summary>
        private void SimulateIndividualKeyOnUI()
        {
            // When hidCtrl is null, both HID reads are skipped and nPeriodTimePulsateInMS keeps
            // its previous value.
            if (hidCtrl != null)
            {
                uint BPMTime = 0;
                // Asks for the pulsate pattern's timing as beats per minute, and forces a read
                // from the device by passing true.
                if (hidCtrl.GetGlobalLEDTimeByPatternForMouse(true, CTLED_Pattern.CTLED_PATTERN_PULSATE, ref BPMTime))
                {
                    // 60000 ms divided by BPM gives the period of one beat, for example 120 BPM
                    // gives 500 ms and 70 BPM gives 857 ms after integer division. The zero check
                    // avoids dividing by zero and leaves the old period in place.
                    if (BPMTime > 0)
                        nPeriodTimePulsateInMS = 60000 / (int)BPMTime;
                }

                //Request getting the color of each LED from HID
                hidCtrl.GetAllIndividualLEDColorForMouse();
            }
        }

        /// <summary>
        /// Get the current LED color, effect from the HID and simulate the effect on the control panel
        /// </summary>
        private void GetColorFromHID()
        {
            // bUpdateUI is held true while the controls are set and is put back to its saved value
            // on both return paths, so the caller's value survives.
            Boolean orignalUpdatFlag = this.bUpdateUI;
            this.bUpdateUI = true;
            // The keyboard switch state is read only while the on/off checkbox is shown, otherwise
            // its checked state is left as it was.
            if (this.cbLEDONOFF.Visibility == System.Windows.Visibility.Visible)
            {
                bool bKeyBoardSwitch = false;
                hidCtrl.GetIsKeyboardLEDOn(ref bKeyBoardSwitch);
                this.cbLEDONOFF.IsChecked = bKeyBoardSwitch;
            }
            // Runs whether or not the checkbox was refreshed.
            UpdateOnOFFMode();

            //Update Pattern mode
            bool bGlobal = false;
            // If this call fails, bGlobal stays false. The result is only logged, then passed as
            // the argument that SimulateGlobalPatternOnUI names bForceGetFromHID.
            if (hidCtrl.GetIsLEDPatternModeGlobal(ref bGlobal))
            {
                Util.PrintDebug("bGlobal =" + bGlobal.ToString());
            }

            CTLED_Pattern ActivePattern = (CTLED_Pattern)ActivePatternIndex.NoPattern;
            // Unlike SimulateGlobalPatternOnUI, this path does not refresh activeDirectionFlag.
            if (hidCtrl.GetGlobalLEDColorForMouse(bGlobal))
            {
                ActivePattern = hidCtrl.activeKBPattern;
                activeDirection = hidCtrl.activeKBPatternDirection;
                activePattern = (ActivePatternIndex)ActivePattern;
            }
            CurrentPersonalImage = GetAvatarImageWithPattern((int)ActivePattern);

            // At most one of the three pattern buttons is checked. A static pattern checks
            // SoloPattern only when hidCtrl.bGlobalPatternMode is true, so static in non-global
            // mode leaves all three unchecked.
            this.WavePattern.IsChecked = (ActivePattern == CTLED_Pattern.CTLED_PATTERN_WAVE);
            this.PulsatePattern.IsChecked = (ActivePattern == CTLED_Pattern.CTLED_PATTERN_PULSATE);
            this.SoloPattern.IsChecked = (ActivePattern == CTLED_Pattern.CTLED_PATTERN_STATIC) ? hidCtrl.bGlobalPatternMode : false;
            this.activePattern = (ActivePatternIndex)ActivePattern;


            // The static speed panel is shown only for the static pattern.
            if (ActivePattern != CTLED_Pattern.CTLED_PATTERN_STATIC)
                this.StaticSpeed.Visibility = System.Windows.Visibility.Collapsed;
            else
                this.StaticSpeed.Visibility = System.Windows.Visibility.Visible;

            // The speed panel is shown for these six patterns and hidden for all others, including
            // static and NoPattern.
            switch (ActivePattern)
            {
                case CTLED_Pattern.CTLED_PATTERN_SOUND:
                case CTLED_Pattern.CTLED_PATTERN_PULSATE:
                case CTLED_Pattern.CTLED_PATTERN_WAVE:
                case CTLED_Pattern.CTLED_PATTERN_FLAME:
                case CTLED_Pattern.CTLED_PATTERN_REACTIVE:
                case CTLED_Pattern.CTLED_PATTERN_RANDOM:
                    this.AuroraSpeed.Visibility = System.Windows.Visibility.Visible;
                    break;
                default:
                    this.AuroraSpeed.Visibility = System.Windows.Visibility.Collapsed;
                    break;
            }

            {
                // The slider is loaded from activeKBTimingBPM only when its panel is shown, so a
                // hidden slider keeps its old value.
                if (this.AuroraSpeed.Visibility == System.Windows.Visibility.Visible)
                {
                    this.SldAuroraSpeed.Value1 = (int)hidCtrl.activeKBTimingBPM;
                    this.SldAuroraSpeed.ValueText = hidCtrl.activeKBTimingBPM.ToString();
                }
            }

            // Direction choices apply only to the wave pattern.
            if (ActivePattern == CTLED_Pattern.CTLED_PATTERN_WAVE)
                this.WaveDirection.Visibility = System.Windows.Visibility.Visible;
            else
                this.WaveDirection.Visibility = System.Windows.Visibility.Collapsed;

            {
                // DefaultDirection is always the opposite of WaveDirection, so exactly one of the
                // two is shown.
                this.DefaultDirection.Visibility = (this.WaveDirection.Visibility != System.Windows.Visibility.Visible) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                if (this.WaveDirection.Visibility == System.Windows.Visibility.Visible)
                {
                    // Only these two directions are mapped; any other direction leaves both radio
                    // buttons unchecked.
                    RadioButton_Clockwise.IsChecked = (activeDirection == CTLED_PatternDirection.CTLED_PATTERNDIRECTION_CLOCKWISE);
                    RadioButton_AntiClockwise.IsChecked = (activeDirection == CTLED_PatternDirection.CTLED_PATTERNDIRECTION_ANTICLOCKWISE);

                }
            }

            // Global and individual motion grids are shown one at a time, driven by the mode flag
            // that hidCtrl holds.
            gridGlobalMotion.Visibility = hidCtrl.bGlobalPatternMode ? Visibility.Visible : Visibility.Collapsed;
            gridIndividualMotion.Visibility = hidCtrl.bGlobalPatternMode ? Visibility.Collapsed : Visibility.Visible;

            // For the random pattern, color loading and the preview are skipped entirely and
            // bUpdateUI is restored before the early return.
            if(ActivePattern == CTLED_Pattern.CTLED_PATTERN_RANDOM)
            {
                this.NoDefaultColor.Visibility = System.Windows.Visibility.Visible;
                this.bUpdateUI = orignalUpdatFlag;
                return;
            }
            else
                this.NoDefaultColor.Visibility = System.Windows.Visibility.Collapsed;

            byte Alpha , Red , Green , Blue ;
            Alpha = Red = Green = Blue = 0;
          
            // The checkbox was set above from the pattern and mode, so this branch runs only for
            // static in global mode.
            if (this.SoloPattern.IsChecked == true)
            {
                //Update Solo Color
                Alpha = hidCtrl.KBSoloAlpha0;
                // The solo color uses only hidCtrl's slot-0 solo values. This branch does not call
                // SimulatePatternsOnUI, so the preview is not refreshed here.
                Red = hidCtrl.KBSoloRed0;
                Green = hidCtrl.KBSoloGreen0;
                Blue = hidCtrl.KBSoloBlue0;

                Color SoloColorColor = new Color();
                SoloColorColor = Color.FromArgb(Alpha, Red, Green, Blue);
                this.rtlfillSolo.Fill = new SolidColorBrush(SoloColorColor);
                // The color goes through its string form and back: Color.ToString gives #AARRGGBB,
                // so ARGB 255,16,32,48 becomes "#FF102030" and parses back to the same color.
                this.df.SoloColor = (Color)ColorConverter.ConvertFromString(SoloColorColor.ToString());

                this.DefaultColor.Visibility = System.Windows.Visibility.Collapsed;
                this.SoloColor.Visibility = System.Windows.Visibility.Visible;
            }
            else //non-Solo
            {
                //Update Pattern Color
                Alpha = hidCtrl.KBGroup0Alpha0;
                // Group-0 slots 0 to 7 give eight pattern colors. Slots 0 to 6 each fill a swatch
                // rectangle and a df color, following the same steps for every slot.
                Red = hidCtrl.KBGroup0Red0;
                Green = hidCtrl.KBGroup0Green0;
                Blue = hidCtrl.KBGroup0Blue0; 

                Color DefaultColor01 = new Color();
                DefaultColor01 = Color.FromArgb(Alpha, Red, Green, Blue);
                this.rtlfill.Fill = new SolidColorBrush(DefaultColor01);
                this.df.ChooseColor = (Color)ColorConverter.ConvertFromString(DefaultColor01.ToString());

                Alpha = hidCtrl.KBGroup0Alpha1;
                Red = hidCtrl.KBGroup0Red1;
                Green = hidCtrl.KBGroup0Green1;
                Blue = hidCtrl.KBGroup0Blue1; 
                Color DefaultColor02 = new Color();
                DefaultColor02 = Color.FromArgb(Alpha, Red, Green, Blue);
                this.rtlfill1.Fill = new SolidColorBrush(DefaultColor02);
                this.df.ChooseColor1 = (Color)ColorConverter.ConvertFromString(DefaultColor02.ToString());


                Alpha = hidCtrl.KBGroup0Alpha2;
                Red = hidCtrl.KBGroup0Red2;
                Green = hidCtrl.KBGroup0Green2;
                Blue = hidCtrl.KBGroup0Blue2;                  
                Color DefaultColor03 = new Color();
                DefaultColor03 = Color.FromArgb(Alpha, Red, Green, Blue);
                this.rtlfill2.Fill = new SolidColorBrush(DefaultColor03);
                this.df.ChooseColor2 = (Color)ColorConverter.ConvertFromString(DefaultColor03.ToString());

                Alpha = hidCtrl.KBGroup0Alpha3;
                Red = hidCtrl.KBGroup0Red3;
                Green = hidCtrl.KBGroup0Green3;
                Blue = hidCtrl.KBGroup0Blue3;
                Color DefaultColor04 = new Color();
                DefaultColor04 = Color.FromArgb(Alpha, Red, Green, Blue);
                this.rtlfill3.Fill = new SolidColorBrush(DefaultColor04);
                this.df.ChooseColor3 = (Color)ColorConverter.ConvertFromString(DefaultColor04.ToString());

                Alpha = hidCtrl.KBGroup0Alpha4;
                Red = hidCtrl.KBGroup0Red4;
                Green = hidCtrl.KBGroup0Green4;
                Blue = hidCtrl.KBGroup0Blue4;
                Color DefaultColor05 = new Color();
                DefaultColor05 = Color.FromArgb(Alpha, Red, Green, Blue);
                this.rtlfill4.Fill = new SolidColorBrush(DefaultColor05);
                this.df.ChooseColor4 = (Color)ColorConverter.ConvertFromString(DefaultColor05.ToString());

                Alpha = hidCtrl.KBGroup0Alpha5;
                Red = hidCtrl.KBGroup0Red5;
                Green = hidCtrl.KBGroup0Green5;
                Blue = hidCtrl.KBGroup0Blue5;         
                Color DefaultColor06 = new Color();
                DefaultColor06 = Color.FromArgb(Alpha, Red, Green, Blue);
                this.rtlfill5.Fill = new SolidColorBrush(DefaultColor06);
                this.df.ChooseColor5 = (Color)ColorConverter.ConvertFromString(DefaultColor06.ToString());



                Alpha = hidCtrl.KBGroup0Alpha6;
                Red = hidCtrl.KBGroup0Red6;
                Green = hidCtrl.KBGroup0Green6;
                Blue = hidCtrl.KBGroup0Blue6;        
                Color DefaultColor07 = new Color();
                DefaultColor07 = Color.FromArgb(Alpha, Red, Green, Blue);
                this.rtlfill6.Fill = new SolidColorBrush(DefaultColor07);
                this.df.ChooseColor6 = (Color)ColorConverter.ConvertFromString(DefaultColor07.ToString());



                Alpha = hidCtrl.KBGroup0Alpha7;
                Red = hidCtrl.KBGroup0Red7;
                Green = hidCtrl.KBGroup0Green7;
                Blue = hidCtrl.KBGroup0Blue7;
                Color DefaultColor08 = new Color();
                DefaultColor08 = Color.FromArgb(Alpha, Red, Green, Blue);
                // Slot 7 goes only to df.ChooseColor7; no swatch rectangle is filled for it.
                this.df.ChooseColor7 = (Color)ColorConverter.ConvertFromString(DefaultColor08.ToString());

                this.DefaultColor.Visibility =  System.Windows.Visibility.Visible;
                this.SoloColor.Visibility = System.Windows.Visibility.Collapsed;

                // The preview is refreshed only after every df color has been set.
                SimulatePatternsOnUI(ActivePattern);
            }
            this.bUpdateUI = orignalUpdatFlag;
        }

        /// <summary>
        /// Simulate the pattern editor effect on the UI. (Global mode)
        /// </summary>
        private void SimulatePatternsOnUI(CTLED_Pattern APattern)
        {
            // The off check applies only while the checkbox is shown. An unchecked box blacks out
            // the preview and returns, while a null (indeterminate) state is not treated as off.
            if (this.cbLEDONOFF.Visibility == System.Windows.Visibility.Visible)
            {
                if (this.cbLEDONOFF.IsChecked == false)
                {
                    SimulateLEDOff();
                    return;
                }
            }
            // non soild mode
            switch (APattern)
            {
                // Static leaves the preview as it is.
                case CTLED_Pattern.CTLED_PATTERN_STATIC:
                    break;
                case CTLED_Pattern.CTLED_PATTERN_WAVE:
                    SimulateWaveOnUI();
                    break;
                case CTLED_Pattern.CTLED_PATTERN_PULSATE:
                    SimulatePulsateAllKeySevenColor();
                    break;
                // Any pattern other than static, wave or pulsate, for example sound or flame, is
                // previewed as off.
                default:
                    SimulateLEDOff();
                    break;
            }
        }

        /// <summary>
        /// Simulate the LED off
        /// </summary>
        private void SimulateLEDOff()
        {
            // Alpha 255 makes the black opaque, so the preview shows the LEDs as dark and not as
            // transparent.
            CTColour BlackColour = new CTColour();
            BlackColour.bAlpha = 255;
            BlackColour.bRed = 0;
            BlackColour.bGreen = 0;
            BlackColour.bBlue = 0;
            // The top, bottom and logo zones are each set to static black with a final argument of
            // 0.
            CBMOUSE_PERKEYINFO(CTMOUSE_LEDIndex.TOP_ZONE, CTLED_Pattern.CTLED_PATTERN_STATIC, BlackColour, 0);
            CBMOUSE_PERKEYINFO(CTMOUSE_LEDIndex.BOTTOM_ZONE, CTLED_Pattern.CTLED_PATTERN_STATIC, BlackColour, 0);
            CBMOUSE_PERKEYINFO(CTMOUSE_LEDIndex.LOGO_ZONE, CTLED_Pattern.CTLED_PATTERN_STATIC, BlackColour, 0);
        }

        private void SimulateWaveOnUI()
        {
            // Only clockwise and anticlockwise start a preview; any other direction leaves it
            // unchanged.
            switch (activeDirection)
            {
                case CTLED_PatternDirection.CTLED_PATTERNDIRECTION_CLOCKWISE:
                case CTLED_PatternDirection.CTLED_PATTERNDIRECTION_ANTICLOCKWISE:
                    {
                        // Rebuilds the seven LED groups before each wave so that they match the
                        // order of the colors passed below.
                        CollectionKeyForClockwiseAntiClockwise();
                            // 47 ms is the default step time when no BPM is known. With a BPM, the
                            // step time is 60000 / BPM / 21 using integer division, so 60 BPM
                            // gives 1000 / 21 = 47 and 120 BPM gives 500 / 21 = 23.
                            Int32 StepTimeInMS = 47;

                            if (hidCtrl.activeKBTimingBPM > 0)
                                StepTimeInMS = 60000 / (int)hidCtrl.activeKBTimingBPM / 21;

                            // Group-0 colors 0 to 6 are passed in slot order; slot 7 is not used
                            // by the wave.
                            WaveLeftRightAndClockwiseAntiClockwise(Color.FromArgb(hidCtrl.KBGroup0Alpha0,hidCtrl.KBGroup0Red0,hidCtrl.KBGroup0Green0,hidCtrl.KBGroup0Blue0), 
                                                     Color.FromArgb(hidCtrl.KBGroup0Alpha1, hidCtrl.KBGroup0Red1, hidCtrl.KBGroup0Green1, hidCtrl.KBGroup0Blue1),
                                                     Color.FromArgb(hidCtrl.KBGroup0Alpha2, hidCtrl.KBGroup0Red2, hidCtrl.KBGroup0Green2, hidCtrl.KBGroup0Blue2), 
                                                     Color.FromArgb(hidCtrl.KBGroup0Alpha3, hidCtrl.KBGroup0Red3, hidCtrl.KBGroup0Green3, hidCtrl.KBGroup0Blue3), 
                                                     Color.FromArgb(hidCtrl.KBGroup0Alpha4, hidCtrl.KBGroup0Red4, hidCtrl.KBGroup0Green4, hidCtrl.KBGroup0Blue4), 
                                                     Color.FromArgb(hidCtrl.KBGroup0Alpha5, hidCtrl.KBGroup0Red5, hidCtrl.KBGroup0Green5, hidCtrl.KBGroup0Blue5), 
                                                     Color.FromArgb(hidCtrl.KBGroup0Alpha6, hidCtrl.KBGroup0Red6, hidCtrl.KBGroup0Green6, hidCtrl.KBGroup0Blue6), 
                                                     StepTimeInMS, activeDirection
                            );
                        break;
                    }
               
            }
        }

        /// <summary>
        /// Puts exactly one mouse LED into each of the seven groups, in the order logo, bottom,
        /// right, scroll forward, scroll back, scroll middle, top. Each group is cleared first, so
        /// repeated calls do not pile up entries.
        /// </summary>
        public void CollectionKeyForClockwiseAntiClockwise()
        {
            this.ButtonIDGroup0.Clear();
            this.ButtonIDGroup0.Add(CTMOUSE_LEDIndex.LOGO);

            this.ButtonIDGroup1.Clear();
            this.ButtonIDGroup1.Add(CTMOUSE_LEDIndex.BOTTOM);

            this.ButtonIDGroup2.Clear();
            this.ButtonIDGroup2.Add(CTMOUSE_LEDIndex.RIGHT);

            this.ButtonIDGroup3.Clear();
            this.ButtonIDGroup3.Add(CTMOUSE_LEDIndex.SCROLLFORWARD);

            this.ButtonIDGroup4.Clear();
            this.ButtonIDGroup4.Add(CTMOUSE_LEDIndex.SCROLLBACK);

            this.ButtonIDGroup5.Clear();
            this.ButtonIDGroup5.Add(CTMOUSE_LEDIndex.SCROLLMID);

            this.ButtonIDGroup6.Clear();
            this.ButtonIDGroup6.Add(CTMOUSE_LEDIndex.TOP);
        }

    }
}
