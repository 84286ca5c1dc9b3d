/*
 * Drives the on-screen preview of the mouse lighting and handles a few page and list events. Each
 * pulsate preview builds a WPF Storyboard of seven ColorAnimations. Each animation fades one
 * shared SolidColorBrush from transparent to one colour over one beat, the animations start one
 * beat apart, and the whole sequence repeats forever. The brush is registered by name in the
 * page's name scope so the animations can find it, and it is set as the Fill of the LED Path
 * shapes before the storyboard is begun on them. Beat length comes from hidCtrl.activeKBTimingBPM,
 * and the click handler clears the LED selection and resets the individual-pattern controls to
 * match it.
 */
using Talrerio.Platform.Devices;
using Talrerio.Platform.HIDMgr;
using CTHIDRpALibrary;
using GalaSoft.MvvmLight;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Media;

namespace ZalnoBex.SBConV1
{
    public partial class MouseLightingMenuPage : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Averages two colours channel by channel, alpha included, using integer division that
        /// drops the remainder. Two bytes sum to at most 510, so each half is at most 255 and
        /// Convert.ToByte cannot overflow. Example: red 255 and red 0 give (255 + 0) / 2 = 127.
        /// </summary>
        System.Windows.Media.Color CreateMidColor(System.Windows.Media.Color Ctemp0, System.Windows.Media.Color Ctemp1)
        {
            return System.Windows.Media.Color.FromArgb(
                 Convert.ToByte((Ctemp0.A + Ctemp1.A) / 2),
                 Convert.ToByte((Ctemp0.R + Ctemp1.R) / 2),
                 Convert.ToByte((Ctemp0.G + Ctemp1.G) / 2),
                 Convert.ToByte((Ctemp0.B + Ctemp1.B) / 2)
                 );
        }

        /// <summary>
        /// Wires 21 caller-built ColorAnimations into AStoryBoard as one staggered sequence aimed
        /// at the Color of the brush registered under strBrush. Animation k starts at k * time
        /// milliseconds, so with time = 100 the last one starts at 2000 ms. Durations and From/To
        /// values stay as the caller set them, and nothing is started here. The caller must
        /// register strBrush in a name scope and call Begin.
        /// </summary>
        void WaveRepeatFuntion(System.Windows.Media.Animation.Storyboard AStoryBoard, System.Windows.Media.Animation.ColorAnimation Color0, System.Windows.Media.Animation.ColorAnimation Color1,
            System.Windows.Media.Animation.ColorAnimation Color2, System.Windows.Media.Animation.ColorAnimation Color3,
            System.Windows.Media.Animation.ColorAnimation Color4, System.Windows.Media.Animation.ColorAnimation Color5,
            System.Windows.Media.Animation.ColorAnimation Color6, System.Windows.Media.Animation.ColorAnimation Color7,
            System.Windows.Media.Animation.ColorAnimation Color8, System.Windows.Media.Animation.ColorAnimation Color9,
            System.Windows.Media.Animation.ColorAnimation Color10, System.Windows.Media.Animation.ColorAnimation Color11,
            System.Windows.Media.Animation.ColorAnimation Color12, System.Windows.Media.Animation.ColorAnimation Color13,
            System.Windows.Media.Animation.ColorAnimation Color14, System.Windows.Media.Animation.ColorAnimation Color15,
            System.Windows.Media.Animation.ColorAnimation Color16, System.Windows.Media.Animation.ColorAnimation Color17,
            System.Windows.Media.Animation.ColorAnimation Color18, System.Windows.Media.Animation.ColorAnimation Color19,
            System.Windows.Media.Animation.ColorAnimation Color20, int time, string strBrush)
        {
            // Repeating forever restarts the whole staggered sequence once the last child ends,
            // because a storyboard's natural length runs to the end of its latest child.
            AStoryBoard.RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever;

            // Each animation waits one more step of time milliseconds than the one before it.
            Color0.BeginTime = TimeSpan.FromMilliseconds(0);
            Color1.BeginTime = TimeSpan.FromMilliseconds(time);
            Color2.BeginTime = TimeSpan.FromMilliseconds(time * 2);
            Color3.BeginTime = TimeSpan.FromMilliseconds(time * 3);
            Color4.BeginTime = TimeSpan.FromMilliseconds(time * 4);
            Color5.BeginTime = TimeSpan.FromMilliseconds(time * 5);
            Color6.BeginTime = TimeSpan.FromMilliseconds(time * 6);
            Color7.BeginTime = TimeSpan.FromMilliseconds(time * 7);
            Color8.BeginTime = TimeSpan.FromMilliseconds(time * 8);
            Color9.BeginTime = TimeSpan.FromMilliseconds(time * 9);
            Color10.BeginTime = TimeSpan.FromMilliseconds(time * 10);
            Color11.BeginTime = TimeSpan.FromMilliseconds(time * 11);
            Color12.BeginTime = TimeSpan.FromMilliseconds(time * 12);
            Color13.BeginTime = TimeSpan.FromMilliseconds(time * 13);
            Color14.BeginTime = TimeSpan.FromMilliseconds(time * 14);
            Color15.BeginTime = TimeSpan.FromMilliseconds(time * 15);
            Color16.BeginTime = TimeSpan.FromMilliseconds(time * 16);
            Color17.BeginTime = TimeSpan.FromMilliseconds(time * 17);
            Color18.BeginTime = TimeSpan.FromMilliseconds(time * 18);
            Color19.BeginTime = TimeSpan.FromMilliseconds(time * 19);
            Color20.BeginTime = TimeSpan.FromMilliseconds(time * 20);

            // Children are appended in step order, so a storyboard that already has children keeps
            // them alongside these 21.
            AStoryBoard.Children.Add(Color0);
            AStoryBoard.Children.Add(Color1);
            AStoryBoard.Children.Add(Color2);
            AStoryBoard.Children.Add(Color3);
            AStoryBoard.Children.Add(Color4);
            AStoryBoard.Children.Add(Color5);
            AStoryBoard.Children.Add(Color6);
            AStoryBoard.Children.Add(Color7);
            AStoryBoard.Children.Add(Color8);
            AStoryBoard.Children.Add(Color9);
            AStoryBoard.Children.Add(Color10);
            AStoryBoard.Children.Add(Color11);
            AStoryBoard.Children.Add(Color12);
            AStoryBoard.Children.Add(Color13);
            AStoryBoard.Children.Add(Color14);
            AStoryBoard.Children.Add(Color15);
            AStoryBoard.Children.Add(Color16);
            AStoryBoard.Children.Add(Color17);
            AStoryBoard.Children.Add(Color18);
            AStoryBoard.Children.Add(Color19);
            AStoryBoard.Children.Add(Color20);

            // The target is resolved by name when the storyboard begins, so strBrush must be
            // registered in a name scope reachable from the element the storyboard is begun on.
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color0, strBrush);
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color1, strBrush);
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color2, strBrush);
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color3, strBrush);
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color4, strBrush);
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color5, strBrush);
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color6, strBrush);
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color7, strBrush);
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color8, strBrush);
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color9, strBrush);
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color10, strBrush);
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color11, strBrush);
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color12, strBrush);
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color13, strBrush);
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color14, strBrush);
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color15, strBrush);
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color16, strBrush);
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color17, strBrush);
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color18, strBrush);
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color19, strBrush);
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color20, strBrush);

            // All 21 animations drive the same Color property of one brush, so they take turns on
            // it according to their BeginTime.
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color0, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color1, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color2, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color3, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color4, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color5, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color6, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color7, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color8, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color9, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color10, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color11, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color12, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color13, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color14, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color15, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color16, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color17, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color18, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color19, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color20, new PropertyPath(SolidColorBrush.ColorProperty));
        }

        /// <summary>
        /// Previews a seven-colour pulse on every mouse LED shape and the logo at once. The colours
        /// are those stored in hidCtrl for group 0, slots 0 to 6.
        /// </summary>
        public void SimulatePulsateAllKeySevenColor()
        {
            // Beat length in milliseconds is 60000 divided by the beats per minute, so 120 BPM
            // gives 500 ms. When the BPM is zero or less, the beat stays at 1000 ms.
            int beatMS = 1000;
            if (hidCtrl.activeKBTimingBPM > 0)
                beatMS = (int)(60000 / hidCtrl.activeKBTimingBPM);
            SolidColorBrush brushColor = new SolidColorBrush();
            string brushName = "PulsateAllKeys_Brush";

            // RegisterName fails if the name is already registered, so a brush left from an
            // earlier call is unregistered first. Each call therefore replaces the named brush
            // with a fresh one.
            if (this.FindName(brushName) != null)
                this.UnregisterName(brushName);

            this.RegisterName(brushName, brushColor);

            // Each step fades from transparent to its colour over one beat and starts one beat
            // after the previous step. At 500 ms per beat, a full cycle of seven colours lasts
            // 3500 ms before repeating.
            System.Windows.Media.Animation.ColorAnimation Color0 = new System.Windows.Media.Animation.ColorAnimation(Colors.Transparent, Color.FromArgb(hidCtrl.KBGroup0Alpha0, hidCtrl.KBGroup0Red0, hidCtrl.KBGroup0Green0, hidCtrl.KBGroup0Blue0), new Duration(TimeSpan.FromMilliseconds(beatMS)));
            Color0.BeginTime = TimeSpan.FromMilliseconds(0);
            System.Windows.Media.Animation.ColorAnimation Color1 = new System.Windows.Media.Animation.ColorAnimation(Colors.Transparent, Color.FromArgb(hidCtrl.KBGroup0Alpha1, hidCtrl.KBGroup0Red1, hidCtrl.KBGroup0Green1, hidCtrl.KBGroup0Blue1), new Duration(TimeSpan.FromMilliseconds(beatMS)));
            Color1.BeginTime = TimeSpan.FromMilliseconds(beatMS);
            System.Windows.Media.Animation.ColorAnimation Color2 = new System.Windows.Media.Animation.ColorAnimation(Colors.Transparent, Color.FromArgb(hidCtrl.KBGroup0Alpha2, hidCtrl.KBGroup0Red2, hidCtrl.KBGroup0Green2, hidCtrl.KBGroup0Blue2), new Duration(TimeSpan.FromMilliseconds(beatMS)));
            Color2.BeginTime = TimeSpan.FromMilliseconds(beatMS * 2);
            System.Windows.Media.Animation.ColorAnimation Color3 = new System.Windows.Media.Animation.ColorAnimation(Colors.Transparent, Color.FromArgb(hidCtrl.KBGroup0Alpha3, hidCtrl.KBGroup0Red3, hidCtrl.KBGroup0Green3, hidCtrl.KBGroup0Blue3), new Duration(TimeSpan.FromMilliseconds(beatMS)));
            Color3.BeginTime = TimeSpan.FromMilliseconds(beatMS * 3);
            System.Windows.Media.Animation.ColorAnimation Color4 = new System.Windows.Media.Animation.ColorAnimation(Colors.Transparent, Color.FromArgb(hidCtrl.KBGroup0Alpha4, hidCtrl.KBGroup0Red4, hidCtrl.KBGroup0Green4, hidCtrl.KBGroup0Blue4), new Duration(TimeSpan.FromMilliseconds(beatMS)));
            Color4.BeginTime = TimeSpan.FromMilliseconds(beatMS * 4);
            System.Windows.Media.Animation.ColorAnimation Color5 = new System.Windows.Media.Animation.ColorAnimation(Colors.Transparent, Color.FromArgb(hidCtrl.KBGroup0Alpha5, hidCtrl.KBGroup0Red5, hidCtrl.KBGroup0Green5, hidCtrl.KBGroup0Blue5), new Duration(TimeSpan.FromMilliseconds(beatMS)));
            Color5.BeginTime = TimeSpan.FromMilliseconds(beatMS * 5);
            System.Windows.Media.Animation.ColorAnimation Color6 = new System.Windows.Media.Animation.ColorAnimation(Colors.Transparent, Color.FromArgb(hidCtrl.KBGroup0Alpha6, hidCtrl.KBGroup0Red6, hidCtrl.KBGroup0Green6, hidCtrl.KBGroup0Blue6), new Duration(TimeSpan.FromMilliseconds(beatMS)));
            Color6.BeginTime = TimeSpan.FromMilliseconds(beatMS * 6);
            // Repeating forever restarts the seven-step cycle after the seventh step ends.
            System.Windows.Media.Animation.Storyboard sdStoryboard = new System.Windows.Media.Animation.Storyboard();
            sdStoryboard.RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever;
            sdStoryboard.Children.Add(Color0);
            sdStoryboard.Children.Add(Color1);
            sdStoryboard.Children.Add(Color2);
            sdStoryboard.Children.Add(Color3);
            sdStoryboard.Children.Add(Color4);
            sdStoryboard.Children.Add(Color5);
            sdStoryboard.Children.Add(Color6);
            // All seven animations are pointed at the Color of the one registered brush before any
            // Begin call, since targets are read when the storyboard starts.
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color0, brushName);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color0, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color1, brushName);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color1, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color2, brushName);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color2, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color3, brushName);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color3, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color4, brushName);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color4, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color5, brushName);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color5, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color6, brushName);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color6, new PropertyPath(SolidColorBrush.ColorProperty));

            // LED indices 0 to 10 are cast to CTMOUSE_LEDIndex and turned into shape names made of
            // "B_" plus the enum member name. An index with no named member formats as its number,
            // and any name with no matching shape is simply skipped.
            int ledCount = 11;
            for (int ledValue = 0; ledValue < ledCount; ledValue++)
            {
                CTMOUSE_LEDIndex ledIndex = (CTMOUSE_LEDIndex)ledValue;
                System.Windows.Shapes.Path shape_LED = (System.Windows.Shapes.Path)this.FindName("B_" + ledIndex.ToString());

                if (shape_LED != null)
                {
                    // Every found shape gets the same brush instance, so changing that brush's
                    // Color recolours all LEDs together.
                    shape_LED.Fill = brushColor;
                }
            }
            // Fills are all set in the first pass, before any storyboard begins. The storyboard is
            // then begun once per found shape with isControllable true. Each start resolves the
            // brush name from that shape and drives the same shared brush.
            for (int ledValue = 0; ledValue < ledCount; ledValue++)
            {
                CTMOUSE_LEDIndex ledIndex = (CTMOUSE_LEDIndex)ledValue;
                System.Windows.Shapes.Path shape_LED = (System.Windows.Shapes.Path)this.FindName("B_" + ledIndex.ToString());

                if (shape_LED != null)
                {
                    sdStoryboard.Begin(shape_LED, true);
                }
            }

            // The logo shape is named apart from the indexed LEDs, so it is looked up by its own
            // name. It receives the shared brush and its own start of the storyboard.
            System.Windows.Shapes.Path shape_X_LED = (System.Windows.Shapes.Path)this.FindName("B_CTMOUSE_LEDIndex_Logo");

            if (shape_X_LED != null)
            {
                shape_X_LED.Fill = brushColor;
                sdStoryboard.Begin(shape_X_LED, true);
            }
        }

        /// <summary>
        /// Runs the same seven-step pulse as the all-keys preview, but only on the logo shape and
        /// with colours from the caller's array instead of hidCtrl. Indices 0 to 6 of colors are
        /// read without a length check, so a shorter array throws before anything is animated.
        /// </summary>
        public void SimulateXLogoPulsate(CTColour[] colors)
        {
            int beatMS = 1000;
            if (hidCtrl.activeKBTimingBPM > 0)
                beatMS = (int)(60000 / hidCtrl.activeKBTimingBPM);
            SolidColorBrush brushColor = new SolidColorBrush();
            // Uses a brush name distinct from the all-keys preview, so re-registering here does
            // not unregister the brush that preview uses.
            string brushName = "PulsateXLogo_Brush";

            if (this.FindName(brushName) != null)
                this.UnregisterName(brushName);

            this.RegisterName(brushName, brushColor);

            System.Windows.Media.Animation.ColorAnimation Color0;
            System.Windows.Media.Animation.ColorAnimation Color1;
            System.Windows.Media.Animation.ColorAnimation Color2;
            System.Windows.Media.Animation.ColorAnimation Color3;
            System.Windows.Media.Animation.ColorAnimation Color4;
            System.Windows.Media.Animation.ColorAnimation Color5;
            System.Windows.Media.Animation.ColorAnimation Color6;

            // Each step takes the alpha, red, green and blue bytes of one array entry. It fades in
            // from transparent over one beat and starts beatMS * k milliseconds into the cycle.
            Color0 = new System.Windows.Media.Animation.ColorAnimation(Colors.Transparent, Color.FromArgb(colors[0].bAlpha, colors[0].bRed, colors[0].bGreen, colors[0].bBlue), new Duration(TimeSpan.FromMilliseconds(beatMS)));
            Color0.BeginTime = TimeSpan.FromMilliseconds(0);
            Color1 = new System.Windows.Media.Animation.ColorAnimation(Colors.Transparent, Color.FromArgb(colors[1].bAlpha, colors[1].bRed, colors[1].bGreen, colors[1].bBlue), new Duration(TimeSpan.FromMilliseconds(beatMS)));
            Color1.BeginTime = TimeSpan.FromMilliseconds(beatMS);
            Color2 = new System.Windows.Media.Animation.ColorAnimation(Colors.Transparent, Color.FromArgb(colors[2].bAlpha, colors[2].bRed, colors[2].bGreen, colors[2].bBlue), new Duration(TimeSpan.FromMilliseconds(beatMS)));
            Color2.BeginTime = TimeSpan.FromMilliseconds(beatMS * 2);
            Color3 = new System.Windows.Media.Animation.ColorAnimation(Colors.Transparent, Color.FromArgb(colors[3].bAlpha, colors[3].bRed, colors[3].bGreen, colors[3].bBlue), new Duration(TimeSpan.FromMilliseconds(beatMS)));
            Color3.BeginTime = TimeSpan.FromMilliseconds(beatMS * 3);
            Color4 = new System.Windows.Media.Animation.ColorAnimation(Colors.Transparent, Color.FromArgb(colors[4].bAlpha, colors[4].bRed, colors[4].bGreen, colors[4].bBlue), new Duration(TimeSpan.FromMilliseconds(beatMS)));
            Color4.BeginTime = TimeSpan.FromMilliseconds(beatMS * 4);
            Color5 = new System.Windows.Media.Animation.ColorAnimation(Colors.Transparent, Color.FromArgb(colors[5].bAlpha, colors[5].bRed, colors[5].bGreen, colors[5].bBlue), new Duration(TimeSpan.FromMilliseconds(beatMS)));
            Color5.BeginTime = TimeSpan.FromMilliseconds(beatMS * 5);
            Color6 = new System.Windows.Media.Animation.ColorAnimation(Colors.Transparent, Color.FromArgb(colors[6].bAlpha, colors[6].bRed, colors[6].bGreen, colors[6].bBlue), new Duration(TimeSpan.FromMilliseconds(beatMS)));
            Color6.BeginTime = TimeSpan.FromMilliseconds(beatMS * 6);

            System.Windows.Media.Animation.Storyboard sdStoryboard = new System.Windows.Media.Animation.Storyboard();
            sdStoryboard.RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever;
            sdStoryboard.Children.Add(Color0);
            sdStoryboard.Children.Add(Color1);
            sdStoryboard.Children.Add(Color2);
            sdStoryboard.Children.Add(Color3);
            sdStoryboard.Children.Add(Color4);
            sdStoryboard.Children.Add(Color5);
            sdStoryboard.Children.Add(Color6);
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color0, brushName);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color0, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color1, brushName);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color1, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color2, brushName);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color2, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color3, brushName);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color3, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color4, brushName);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color4, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color5, brushName);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color5, new PropertyPath(SolidColorBrush.ColorProperty));
            System.Windows.Media.Animation.Storyboard.SetTargetName(Color6, brushName);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(Color6, new PropertyPath(SolidColorBrush.ColorProperty));

            // If the logo shape is not found, nothing is animated, but the new brush stays
            // registered under its name.
            System.Windows.Shapes.Path shape_X_LED = (System.Windows.Shapes.Path)this.FindName("B_CTMOUSE_LEDIndex_Logo");

            if (shape_X_LED != null)
            {
                shape_X_LED.Fill = brushColor;
                sdStoryboard.Begin(shape_X_LED, true);
            }
        }

		#region Events

        #region Page

        /// <summary>
        /// Has an empty body, so a mouse-down routed here changes nothing.
        /// </summary>
        private void MouseLightingPage_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// A left click anywhere on the page calls hidCtrl.NeedFWUpdate. The null guard lets clicks
        /// that arrive before hidCtrl is set pass without throwing.
        /// </summary>
        private void Page_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (hidCtrl != null)
            {
                hidCtrl.NeedFWUpdate();
            }
        }

        #endregion

        #region UI Event

        /// <summary>
        /// Every key except Up and Down is marked handled in this tunnelling preview event, so it
        /// never reaches the list box. As a result, only those two arrows change the selection by
        /// keyboard.
        /// </summary>
        private void listbox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Up && e.Key != Key.Down)
                e.Handled = true;
        }
        /// <summary>
        /// Resets the individual LED selection and the three individual pattern check boxes, then
        /// refreshes the individual control area.
        /// </summary>
        private void click_VB(object sender, MouseButtonEventArgs e)
        {

            // Nothing is reset while the zone option is Invalid.
            if (GetKeyZoneOptionFromUI() == LEDZonesType.Invalid)
            {
                return;
            }
            // The selection is cleared before the pattern check boxes are unchecked.
            ClearAllSelectedLEDs();

            IndivPulsatePattern.IsChecked = false;
            IndivSoloPattern.IsChecked = false;
            IndivFollowGlobalPattern.IsChecked = false;

            // The flag follows the selection count as read after clearing and unchecking. With any
            // selected LEDs, the cover over the individual motion controls is hidden and the label
            // uses the main font brush. Otherwise the cover is shown and the label is greyed.
            bSetIndividualKeys = SelectedLEDList.Count > 0;
            if (bSetIndividualKeys)
            {
                rectCoverIndivMotion.Visibility = Visibility.Collapsed;
                txtIndivMotion.Foreground = MalcolmUtil.GetSBConV1ThemeResourceSolidColorBrush("MainFontBrush");
            }
            else
            {
                rectCoverIndivMotion.Visibility = Visibility.Visible;
                txtIndivMotion.Foreground = MalcolmUtil.GetSBConV1ThemeResourceSolidColorBrush("LightingGreyBrush");
            }
            // Runs last, after the flag, cover and check boxes have been set.
            UpdateIndividualControlUI();
        }
        /// <summary>
        /// Unselects each LED through UnSelectLED first and empties the list only after the loop,
        /// so this method does not change the list while it is enumerating it.
        /// </summary>
        void ClearAllSelectedLEDs()
        {
            foreach (var selectedLED in SelectedLEDList)
            {
                UnSelectLED(selectedLED);
            }
            SelectedLEDList.Clear();
        }
        #endregion

        #endregion
    }
}
