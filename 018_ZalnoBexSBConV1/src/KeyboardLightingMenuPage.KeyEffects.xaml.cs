/*
 * Mirrors keyboard LED effects onto the page's on-screen key shapes and sends individual-key
 * pattern choices to the device through hidCtrl. Each key shape is found by name, built as "L_" +
 * strLangPrefix + the CTKEYBOARD_LEDIndex name, and a matching "C_" shape, when present, gets the
 * same brush instance. CBKEYBOARD_PERKEYINFO paints one key at a time, either with a static brush
 * or with a looping fade animation. Its pulsate period comes from nPeriodTimePulsateInMS, which
 * SimulateIndividualKeyOnUI fills before asking hidCtrl for all individual key colors. The
 * seven-color simulations drive one shared, name-registered brush through seven back-to-back color
 * slots and give that brush to every key shape.
 */
using Talrerio.Platform.HIDMgr;
using CTHIDRpALibrary;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using ZalnoBex.UI.Framework;
using System.Resources;

namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// Interaction logic for KeyboardLightingMenuPage.xaml
    /// </summary>
    public partial class KeyboardLightingMenuPage : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Pulsate period in milliseconds, derived from the device BPM in
        /// SimulateIndividualKeyOnUI. It stays 0 until a BPM above zero is read, and while it is 0
        /// CBKEYBOARD_PERKEYINFO uses 1000 ms instead.
        /// </summary>
        int nPeriodTimePulsateInMS = 0;

        /// <summary>
        /// Sends every selected key to the device with one shared pattern, then reads the colors
        /// back for the same keys to refresh the solo color. When no key is selected, neither the
        /// device nor the swatch is touched.
        /// </summary>
        void ApplyColorToIndividualKeys()
        {
            List<CTKEYBOARD_LEDIndex> ltKeyIdx = new List<CTKEYBOARD_LEDIndex>();
            List<CTLED_Pattern> ltPattern = new List<CTLED_Pattern>();
            // This value stays as the pattern when neither the pulsate nor the solo radio button
            // is checked.
            CTLED_Pattern selectedPattern = CTLED_Pattern.CBLP_LastRecord;
            if (IndivPulsatePattern.IsChecked == true)
            {
                selectedPattern = CTLED_Pattern.CBLP_Pulsate;
            }
            else if (IndivSoloPattern.IsChecked == true)
            {
                selectedPattern = CTLED_Pattern.CBLP_Steady;
            }
            // The two lists grow together, so entry i of ltPattern is the pattern for key i of
            // ltKeyIdx, as the device call expects.
            for (int i = 0; i < SelectedButtonIDList.Count; i++)
            {
                ltKeyIdx.Add(SelectedButtonIDList[i]);
                ltPattern.Add(selectedPattern);
            }

            if (ltKeyIdx.Count > 0)
            {
                hidCtrl.LED_SetIndividualKeyForKeyboard(ltKeyIdx, ltPattern);

                List<Color> ltColor = new List<Color>();
                List<CTLED_Pattern> ltPatternUnused = new List<CTLED_Pattern>();
                // The pattern list must be passed by ref to this read-back call, but only the
                // colors are used afterward.
                hidCtrl.GetIndividualLEDColorForKeyboard(ltKeyIdx, ref ltColor, ref ltPatternUnused);

                // Only the first returned color is used, so with several keys selected the swatch,
                // df.SoloColor and the "ColorLayerSolo" layer all take the first key's color.
                if (ltColor.Count > 0)
                {
                    df.SoloColor = ltColor[0];
                    rtlfillSolo.Fill = new SolidColorBrush(Color.FromArgb(ltColor[0].A, ltColor[0].R, ltColor[0].G, ltColor[0].B));
                    hidCtrl.FillColorByLayer("ColorLayerSolo", df.SoloColor.A, df.SoloColor.R, df.SoloColor.G, df.SoloColor.B);
                }
            }
        }

        /// <summary>
        /// When this check box is visible and unchecked, lighting counts as off: Ctrl+A selects
        /// nothing and per-key colors are drawn as opaque black.
        /// </summary>
        internal System.Windows.Controls.CheckBox cbLEDONOFF;

        internal System.Windows.Controls.RadioButton IndivSoloPattern;

        internal System.Windows.Controls.RadioButton IndivPulsatePattern;

        internal System.Windows.Controls.Grid SoloColor;

        internal System.Windows.Shapes.Path rtlfillSolo;

        /// <summary>
        /// Handles Ctrl+A as "select every key". The exact Modifiers comparison means Ctrl+Shift+A
        /// and other combinations are ignored. It acts only when lighting is not switched off and
        /// the zone option is All.
        /// </summary>
        private void KeyboardPage_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.A && Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (this.cbLEDONOFF.Visibility == System.Windows.Visibility.Visible
                    && this.cbLEDONOFF.IsChecked == false)
                {
                    return;
                }

                if (GetKeyZoneOptionFromUI() == KeyZoneOptions.All)
                {
                    Util.PrintDebug("Select all!");
                    // The list is cleared first, so the loop below does not add a key that is
                    // already selected a second time.
                    ClearAllSelectedKeys();
                    // Indices 0 to 126 are cast into the LED enum in turn. The bound is exclusive.
                    int maxKeyCount = 127;

                    for (int i = 0; i < maxKeyCount; i++)
                    {
                        CTKEYBOARD_LEDIndex ledIdx = (CTKEYBOARD_LEDIndex)i;
                        // CTKEYLEDProfile is skipped because CBKEYBOARD_PERKEYINFO treats that
                        // index as the whole keyboard, not as a single key.
                        if (ledIdx == CTKEYBOARD_LEDIndex.CTKEYLEDProfile)
                        {
                            continue;
                        }

                        SelectKey(ledIdx);
                        SelectedButtonIDList.Add(ledIdx);
                    }

                    // Called once after the whole selection is built, not once for each key.
                    OnKeyAdded();
                }
            }
        }

        private void KeyboardPage_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        /// <summary>
        /// Per-key lighting report. It sets bUpdateUI for the length of the repaint and picks the
        /// drawing from the pattern. Pulsate starts a looping fade, and Steady fills a static
        /// color. Any other pattern paints nothing. When lighting is off, the reported color is
        /// replaced by opaque black; for example, an incoming red 0xFF,0xFF,0,0 becomes 0xFF,0,0,0.
        /// </summary>
        public void CBKEYBOARD_PERKEYINFO(CTKEYBOARD_LEDIndex nButtonID, CTLED_Pattern nPatternID, CTColour color, uint nPeriodTimeMS)
        {
            bUpdateUI = true;

            byte newAlpha = color.bAlpha;
            byte newRed = color.bRed;
            byte newGreen = color.bGreen;
            byte newBlue = color.bBlue;

            // Cleared in the off case below, so that a pulsating key is drawn as static black
            // rather than animated.
            bool bIsNotOFF = true;

            if (this.cbLEDONOFF.Visibility == System.Windows.Visibility.Visible
                    && this.cbLEDONOFF.IsChecked == false)
            {
                bIsNotOFF = false;
                newAlpha = 0xFF;
                newRed = 0x00;
                newGreen = 0x00;
                newBlue = 0x00;
            }

            Color cc = new Color();

            cc = Color.FromArgb(newAlpha, newRed, newGreen, newBlue);

            // The pulsate period comes from the cached nPeriodTimePulsateInMS, not from the
            // nPeriodTimeMS argument.
            if (nPatternID == CTLED_Pattern.CBLP_Pulsate)
            {
                if (bIsNotOFF) // not OFF
                {
                    if (nPeriodTimePulsateInMS > 0)
                    {
                        PulsateOneKeyOneColorLayer(nButtonID, cc, nPeriodTimePulsateInMS);
                    }
                    else
                    {
                        PulsateOneKeyOneColorLayer(nButtonID, cc, 1000); // if hid returns 0ms, use 1000ms as default
                    }
                }
                else
                {
                    FillStaticColorForKey(nButtonID, cc);
                }
            }
            else if (nPatternID == CTLED_Pattern.CBLP_Steady)
            {
                // A Steady report on the profile index paints all 127 indices. The profile index
                // itself is among them, and FillStaticColorForKey ignores it.
                if (nButtonID == CTKEYBOARD_LEDIndex.CTKEYLEDProfile)
                {
                    // full keyboard
                    for (int i = 0; i < 127; i++)
                    {
                        FillStaticColorForKey((CTKEYBOARD_LEDIndex)i, cc);
                    }
                }
                else
                {
                    FillStaticColorForKey(nButtonID, cc);
                }
                // nPeriodTimeMS should be disregarded in case of Solid color
            }
            bUpdateUI = false;
        }

        /// <summary>
        /// Caches the pulsate period before asking the device for all individual key colors.
        /// Pulsate painting in CBKEYBOARD_PERKEYINFO reads that cached value, so the period must be
        /// set first. Nothing is done when hidCtrl is null.
        /// </summary>
        private void SimulateIndividualKeyOnUI()
        {
            if (hidCtrl != null)
            {
                // cache time
                uint tempBPM = 0;
                hidCtrl.GetGlobalLEDTimeByPatternForKeyboard(true, CTLED_Pattern.CBLP_Pulsate, ref tempBPM);

                if (tempBPM > 0)
                {
                    // Beats per minute are converted to the length of one beat in milliseconds
                    // with integer division. For example, 120 BPM gives 60000 / 120 = 500 ms, and
                    // 7 BPM gives 8571 ms. A reading of 0 keeps the previous value.
                    nPeriodTimePulsateInMS = (int)(60000 / tempBPM);
                }

                // get individual key lighing
                hidCtrl.GetAllIndividualLEDColorForKeyboard();
            }
        }

        /// <summary>
        /// Paints one key with a new static brush. The profile index is ignored, and a key with no
        /// "L_" shape is skipped. The old brush is replaced, so a pulsate animation still running
        /// on that earlier brush no longer shows on this key.
        /// </summary>
        private void FillStaticColorForKey(CTKEYBOARD_LEDIndex nButtonID, Color c)
        {
            if (nButtonID == CTKEYBOARD_LEDIndex.CTKEYLEDProfile)
            {
                return;
            }

            Path shape = (Path)this.FindName("L_" + strLangPrefix + nButtonID.ToString());        

            if (shape != null)
            {
                SolidColorBrush newBrush = new SolidColorBrush(c);

                shape.Fill = newBrush;

                Path shapeUI = (Path)this.FindName("C_" + strLangPrefix + nButtonID.ToString());

                if (shapeUI != null)
                {
                    // The "C_" shape gets the very same brush object, so both shapes always show
                    // one color.
                    shapeUI.Fill = shape.Fill;
                }

            }
        }

        /// <summary>
        /// Starts an endless fade on one key. A fresh brush is put on the "L_" and "C_" shapes and
        /// registered under "&lt;key name&gt;_Brush", so the storyboard can target it by name. Each
        /// cycle lasts `time` ms, fading from transparent to C and then jumping back to
        /// transparent. When no "L_" shape exists for the key, nothing happens.
        /// </summary>
        public void PulsateOneKeyOneColorLayer(CTKEYBOARD_LEDIndex nButtonID, Color C, int time)
        {
            Path shape = (Path)this.FindName("L_" + strLangPrefix + nButtonID.ToString());

            if (shape != null)
            {
                SolidColorBrush newBrush = new SolidColorBrush();

                shape.Fill = newBrush;

                Path shapeUI = (Path)this.FindName("C_" + strLangPrefix + nButtonID.ToString());

                if (shapeUI != null)
                {
                    shapeUI.Fill = shape.Fill;
                }

                // The brush name has no strLangPrefix, unlike the shape names, so one key has one
                // brush name whatever the prefix is.
                String brushName = nButtonID.ToString() + "_Brush";

                // must call UnregisterName, or you can not re-register the same name
                if (this.FindName(brushName) != null)
                {
                    this.UnregisterName(brushName);
                }
                this.RegisterName(brushName, newBrush);

                // For example, with time = 500 the brush ramps from transparent to C over 0 to 500
                // ms, then the forever-repeating storyboard restarts it.
                ColorAnimation fadeAnim = new ColorAnimation(Colors.Transparent, C, new Duration(TimeSpan.FromMilliseconds(time)));
                fadeAnim.BeginTime = TimeSpan.FromMilliseconds(0);

                // Using a storyboard to start the animation. This is not really required when you save
                // the animation in the visual state manager because the animation is started there.
                Storyboard story = new Storyboard();
                story.RepeatBehavior = RepeatBehavior.Forever;

                story.Children.Add(fadeAnim);

                Storyboard.SetTargetName(fadeAnim, brushName);
                Storyboard.SetTargetProperty(fadeAnim, new PropertyPath(SolidColorBrush.ColorProperty));

                // The second argument makes the storyboard controllable. The shape is the object
                // the storyboard begins on, and the named brush inside it is what gets animated.
                story.Begin(shape, true);
            }
        }

        /// <summary>
        /// Animates all keys through the seven group-0 colors. Each color gets one slot of
        /// timeInMS, fading in from transparent, and the slots run one after another. One cycle
        /// therefore takes 7 × timeInMS. For example, 60 BPM gives 1000 ms slots and a 7000 ms
        /// cycle. The slot length falls back to 1000 ms when activeKBTimingBPM is 0.
        /// </summary>
        public void SimulatePulsateAllKeySevenColor()
        {
            int timeInMS = 1000;
            if (hidCtrl.activeKBTimingBPM > 0)
            {
                timeInMS = (int)(60000 / hidCtrl.activeKBTimingBPM);
            }

            // One brush is shared by every key shape, so all keys show the same color at the same
            // moment.
            SolidColorBrush allBrushes = new SolidColorBrush();

            String brushName = "PulsateAllKeys_Brush";

            // must call UnregisterName, or you can not re-register the same name
            if (this.FindName(brushName) != null)
            {
                this.UnregisterName(brushName);
            }

            this.RegisterName(brushName, allBrushes);

            
            // Slot 0 uses the group-0 color at index 0. The later animations use indices 1 to 6.
            ColorAnimation fadeAnim = new ColorAnimation(Colors.Transparent, Color.FromArgb(hidCtrl.KBGroup0Alpha0, hidCtrl.KBGroup0Red0, hidCtrl.KBGroup0Green0, hidCtrl.KBGroup0Blue0), new Duration(TimeSpan.FromMilliseconds(timeInMS)));
            fadeAnim.BeginTime = TimeSpan.FromMilliseconds(0);

            ColorAnimation fadeAnim2 = new ColorAnimation(Colors.Transparent, Color.FromArgb(hidCtrl.KBGroup0Alpha1, hidCtrl.KBGroup0Red1, hidCtrl.KBGroup0Green1, hidCtrl.KBGroup0Blue1), new Duration(TimeSpan.FromMilliseconds(timeInMS)));
            // Each BeginTime is the slot index times timeInMS, so the seven fades follow one
            // another without overlap.
            fadeAnim2.BeginTime = TimeSpan.FromMilliseconds(timeInMS);

            ColorAnimation fadeAnim3 = new ColorAnimation(Colors.Transparent, Color.FromArgb(hidCtrl.KBGroup0Alpha2, hidCtrl.KBGroup0Red2, hidCtrl.KBGroup0Green2, hidCtrl.KBGroup0Blue2), new Duration(TimeSpan.FromMilliseconds(timeInMS)));
            fadeAnim3.BeginTime = TimeSpan.FromMilliseconds(timeInMS * 2);

            ColorAnimation fadeAnim4 = new ColorAnimation(Colors.Transparent, Color.FromArgb(hidCtrl.KBGroup0Alpha3, hidCtrl.KBGroup0Red3, hidCtrl.KBGroup0Green3, hidCtrl.KBGroup0Blue3), new Duration(TimeSpan.FromMilliseconds(timeInMS)));
            fadeAnim4.BeginTime = TimeSpan.FromMilliseconds(timeInMS * 3);

            ColorAnimation fadeAnim5 = new ColorAnimation(Colors.Transparent, Color.FromArgb(hidCtrl.KBGroup0Alpha4, hidCtrl.KBGroup0Red4, hidCtrl.KBGroup0Green4, hidCtrl.KBGroup0Blue4), new Duration(TimeSpan.FromMilliseconds(timeInMS)));
            fadeAnim5.BeginTime = TimeSpan.FromMilliseconds(timeInMS * 4);

            ColorAnimation fadeAnim6 = new ColorAnimation(Colors.Transparent, Color.FromArgb(hidCtrl.KBGroup0Alpha5, hidCtrl.KBGroup0Red5, hidCtrl.KBGroup0Green5, hidCtrl.KBGroup0Blue5), new Duration(TimeSpan.FromMilliseconds(timeInMS)));
            fadeAnim6.BeginTime = TimeSpan.FromMilliseconds(timeInMS * 5);

            ColorAnimation fadeAnim7 = new ColorAnimation(Colors.Transparent, Color.FromArgb(hidCtrl.KBGroup0Alpha6, hidCtrl.KBGroup0Red6, hidCtrl.KBGroup0Green6, hidCtrl.KBGroup0Blue6), new Duration(TimeSpan.FromMilliseconds(timeInMS)));
            fadeAnim7.BeginTime = TimeSpan.FromMilliseconds(timeInMS * 6);

            // Using a storyboard to start the animation. This is not really required when you save
            // the animation in the visual state manager because the animation is started there.
            Storyboard story = new Storyboard();
            // The storyboard lasts until its last child ends, at 7 × timeInMS, so Forever repeats
            // the whole seven-color sequence.
            story.RepeatBehavior = RepeatBehavior.Forever;

            story.Children.Add(fadeAnim);
            story.Children.Add(fadeAnim2);
            story.Children.Add(fadeAnim3);
            story.Children.Add(fadeAnim4);
            story.Children.Add(fadeAnim5);
            story.Children.Add(fadeAnim6);
            story.Children.Add(fadeAnim7);

            Storyboard.SetTargetName(fadeAnim, brushName);
            Storyboard.SetTargetProperty(fadeAnim, new PropertyPath(SolidColorBrush.ColorProperty));

            Storyboard.SetTargetName(fadeAnim2, brushName);
            Storyboard.SetTargetProperty(fadeAnim2, new PropertyPath(SolidColorBrush.ColorProperty));

            Storyboard.SetTargetName(fadeAnim3, brushName);
            Storyboard.SetTargetProperty(fadeAnim3, new PropertyPath(SolidColorBrush.ColorProperty));

            Storyboard.SetTargetName(fadeAnim4, brushName);
            Storyboard.SetTargetProperty(fadeAnim4, new PropertyPath(SolidColorBrush.ColorProperty));

            Storyboard.SetTargetName(fadeAnim5, brushName);
            Storyboard.SetTargetProperty(fadeAnim5, new PropertyPath(SolidColorBrush.ColorProperty));

            Storyboard.SetTargetName(fadeAnim6, brushName);
            Storyboard.SetTargetProperty(fadeAnim6, new PropertyPath(SolidColorBrush.ColorProperty));

            Storyboard.SetTargetName(fadeAnim7, brushName);
            Storyboard.SetTargetProperty(fadeAnim7, new PropertyPath(SolidColorBrush.ColorProperty));

            int maxKeyCount = 127;

            // The first pass hands the shared brush to every "L_" shape and its "C_" twin. The
            // brush was registered above, which lets the storyboard find it by name once it is
            // begun.
            for (int i = 0; i < maxKeyCount; i++)
            {
                CTKEYBOARD_LEDIndex ledIdx = (CTKEYBOARD_LEDIndex)i;
                Path shape = (Path)this.FindName("L_" + strLangPrefix + ledIdx.ToString());

                if (shape != null)
                {
                    shape.Fill = allBrushes;

                    Path shapeUI = (Path)this.FindName("C_" + strLangPrefix + ledIdx.ToString());

                    if (shapeUI != null)
                    {
                        shapeUI.Fill = shape.Fill;
                    }
                }
            }

            // The second pass begins the storyboard once for each "L_" shape. Every run targets
            // the same named brush, so the keys stay in step.
            for (int i = 0; i < maxKeyCount; i++)
            {
                CTKEYBOARD_LEDIndex ledIdx = (CTKEYBOARD_LEDIndex)i;
                Path shape = (Path)this.FindName("L_" + strLangPrefix + ledIdx.ToString());

                if (shape != null)
                {
                    story.Begin(shape, true);
                }
            }
        }
        /// <summary>
        /// Builds the same seven-slot structure as SimulatePulsateAllKeySevenColor. Here each
        /// animation goes from a color to that same color, so the brush holds a steady color for
        /// each slot and switches abruptly at the slot boundaries instead of fading in.
        /// </summary>
        public void SimulateBlinkAllKeySevenColor()
        {
            int timeInMS = 1000;
            if (hidCtrl.activeKBTimingBPM > 0)
            {
                timeInMS = (int)(60000 / hidCtrl.activeKBTimingBPM);
            }

            SolidColorBrush allBrushes = new SolidColorBrush();

            String brushName = "BlinkAllKeys_Brush";

            // must call UnregisterName, or you can not re-register the same name
            if (this.FindName(brushName) != null)
            {
                this.UnregisterName(brushName);
            }

            this.RegisterName(brushName, allBrushes);

            Color c1 = Color.FromArgb(hidCtrl.KBGroup0Alpha0, hidCtrl.KBGroup0Red0, hidCtrl.KBGroup0Green0, hidCtrl.KBGroup0Blue0);
            // Since From equals To, this animation keeps c1 for the whole first slot. The same
            // holds for c2 to c7 in their own slots.
            ColorAnimation fadeAnim = new ColorAnimation(c1, c1, new Duration(TimeSpan.FromMilliseconds(timeInMS)));
            fadeAnim.BeginTime = TimeSpan.FromMilliseconds(0);

            Color c2 = Color.FromArgb(hidCtrl.KBGroup0Alpha1, hidCtrl.KBGroup0Red1, hidCtrl.KBGroup0Green1, hidCtrl.KBGroup0Blue1);
            ColorAnimation fadeAnim2 = new ColorAnimation(c2, c2, new Duration(TimeSpan.FromMilliseconds(timeInMS)));
            fadeAnim2.BeginTime = TimeSpan.FromMilliseconds(timeInMS);

            Color c3 = Color.FromArgb(hidCtrl.KBGroup0Alpha2, hidCtrl.KBGroup0Red2, hidCtrl.KBGroup0Green2, hidCtrl.KBGroup0Blue2);
            ColorAnimation fadeAnim3 = new ColorAnimation(c3, c3, new Duration(TimeSpan.FromMilliseconds(timeInMS)));
            fadeAnim3.BeginTime = TimeSpan.FromMilliseconds(timeInMS * 2);

            Color c4 = Color.FromArgb(hidCtrl.KBGroup0Alpha3, hidCtrl.KBGroup0Red3, hidCtrl.KBGroup0Green3, hidCtrl.KBGroup0Blue3);
            ColorAnimation fadeAnim4 = new ColorAnimation(c4, c4, new Duration(TimeSpan.FromMilliseconds(timeInMS)));
            fadeAnim4.BeginTime = TimeSpan.FromMilliseconds(timeInMS * 3);

            Color c5 = Color.FromArgb(hidCtrl.KBGroup0Alpha4, hidCtrl.KBGroup0Red4, hidCtrl.KBGroup0Green4, hidCtrl.KBGroup0Blue4);
            ColorAnimation fadeAnim5 = new ColorAnimation(c5, c5, new Duration(TimeSpan.FromMilliseconds(timeInMS)));
            fadeAnim5.BeginTime = TimeSpan.FromMilliseconds(timeInMS * 4);

            Color c6 = Color.FromArgb(hidCtrl.KBGroup0Alpha5, hidCtrl.KBGroup0Red5, hidCtrl.KBGroup0Green5, hidCtrl.KBGroup0Blue5);
            ColorAnimation fadeAnim6 = new ColorAnimation(c6, c6, new Duration(TimeSpan.FromMilliseconds(timeInMS)));
            fadeAnim6.BeginTime = TimeSpan.FromMilliseconds(timeInMS * 5);

            Color c7 = Color.FromArgb(hidCtrl.KBGroup0Alpha6, hidCtrl.KBGroup0Red6, hidCtrl.KBGroup0Green6, hidCtrl.KBGroup0Blue6);
            ColorAnimation fadeAnim7 = new ColorAnimation(c7, c7, new Duration(TimeSpan.FromMilliseconds(timeInMS)));
            fadeAnim7.BeginTime = TimeSpan.FromMilliseconds(timeInMS * 6);

            // Using a storyboard to start the animation. This is not really required when you save
            // the animation in the visual state manager because the animation is started there.
            Storyboard story = new Storyboard();
            // Forever repeats the 7 × timeInMS sequence. For example, with 500 ms slots each color
            // lasts half a second and the pattern repeats every 3.5 seconds.
            story.RepeatBehavior = RepeatBehavior.Forever;

            story.Children.Add(fadeAnim);
            story.Children.Add(fadeAnim2);
            story.Children.Add(fadeAnim3);
            story.Children.Add(fadeAnim4);
            story.Children.Add(fadeAnim5);
            story.Children.Add(fadeAnim6);
            story.Children.Add(fadeAnim7);

            Storyboard.SetTargetName(fadeAnim, brushName);
            Storyboard.SetTargetProperty(fadeAnim, new PropertyPath(SolidColorBrush.ColorProperty));

            Storyboard.SetTargetName(fadeAnim2, brushName);
            Storyboard.SetTargetProperty(fadeAnim2, new PropertyPath(SolidColorBrush.ColorProperty));

            Storyboard.SetTargetName(fadeAnim3, brushName);
            Storyboard.SetTargetProperty(fadeAnim3, new PropertyPath(SolidColorBrush.ColorProperty));

            Storyboard.SetTargetName(fadeAnim4, brushName);
            Storyboard.SetTargetProperty(fadeAnim4, new PropertyPath(SolidColorBrush.ColorProperty));

            Storyboard.SetTargetName(fadeAnim5, brushName);
            Storyboard.SetTargetProperty(fadeAnim5, new PropertyPath(SolidColorBrush.ColorProperty));

            Storyboard.SetTargetName(fadeAnim6, brushName);
            Storyboard.SetTargetProperty(fadeAnim6, new PropertyPath(SolidColorBrush.ColorProperty));

            Storyboard.SetTargetName(fadeAnim7, brushName);
            Storyboard.SetTargetProperty(fadeAnim7, new PropertyPath(SolidColorBrush.ColorProperty));

            int maxKeyCount = 127;

            // The first pass assigns the shared brush to every key shape that exists.
            for (int i = 0; i < maxKeyCount; i++)
            {
                CTKEYBOARD_LEDIndex ledIdx = (CTKEYBOARD_LEDIndex)i;
                Path shape = (Path)this.FindName("L_" + strLangPrefix + ledIdx.ToString());

                if (shape != null)
                {
                    shape.Fill = allBrushes;

                    Path shapeUI = (Path)this.FindName("C_" + strLangPrefix + ledIdx.ToString());

                    if (shapeUI != null)
                    {
                        shapeUI.Fill = shape.Fill;
                    }
                }
            }

            // The second pass begins the storyboard on each "L_" shape, the same way as in the
            // pulsate version.
            for (int i = 0; i < maxKeyCount; i++)
            {
                CTKEYBOARD_LEDIndex ledIdx = (CTKEYBOARD_LEDIndex)i;
                Path shape = (Path)this.FindName("L_" + strLangPrefix + ledIdx.ToString());

                if (shape != null)
                {
                    story.Begin(shape, true);
                }
            }
        }
    }
}
