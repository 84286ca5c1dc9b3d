/*
 * Drives the on-screen keyboard preview for two lighting effects and handles the per-key pattern
 * buttons. The cycle effect builds one forever-repeating storyboard that steps a single shared
 * brush through seven stored colours, then paints every key path and its glyph with that brush.
 * The cosmic effect uses a Windows Forms timer that, on each tick, picks a random non-reserved key
 * and flashes it red through the shared storyBoard_Cosmic. StopKeyboardSimulateTimer disables the
 * cosmic and bouncing timers without discarding them, so SimulateCosmic can re-enable the same
 * instance later.
 */
namespace ZalnoBex.SBConV1
{
    #region Using Directives

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;
    using System.ComponentModel;
    using System.Windows.Input;
    using System.Threading;
    using Microsoft.Win32;
    using System.Runtime.CompilerServices;
    using CTHIDRpALibrary;
    using Talrerio.Platform.HIDMgr;
    using System.Windows.Interop;
    using System.Windows.Shell;
    using GalaSoft.MvvmLight.Messaging;
    using ZalnoBex.MB;
    using ZalnoBex.UI.Framework;

    #endregion

    public partial class KeyboardLightingMenuPage : UserControl, INotifyPropertyChanged
    {
        public void SimulateCycleAllKeySevenColor()
        {
            // One colour step lasts one beat when a positive BPM is set, otherwise one second; for
            // example 120 BPM gives 60000 / 120 = 500 ms.
            int animationTime = 1000;

            if (hidCtrl.activeKBTimingBPM > 0)
            {
                animationTime = 1 * 60000 / (int)hidCtrl.activeKBTimingBPM;
            }

            SolidColorBrush br1 = new SolidColorBrush();

            string myBinding = "CycleAllKeys_Brush";
            // The brush is registered under a fixed name so the animations can find it by name; an
            // existing registration is removed first because RegisterName rejects a name that is
            // already in the scope.
            if (this.FindName(myBinding) != null)
                this.UnregisterName(myBinding);
            this.RegisterName(myBinding, br1);

            Color C1 = Color.FromArgb(hidCtrl.KBGroup0Alpha0, hidCtrl.KBGroup0Red0, hidCtrl.KBGroup0Green0, hidCtrl.KBGroup0Blue0);
            Color C2 = Color.FromArgb(hidCtrl.KBGroup0Alpha1, hidCtrl.KBGroup0Red1, hidCtrl.KBGroup0Green1, hidCtrl.KBGroup0Blue1);
            Color C3 = Color.FromArgb(hidCtrl.KBGroup0Alpha2, hidCtrl.KBGroup0Red2, hidCtrl.KBGroup0Green2, hidCtrl.KBGroup0Blue2);
            Color C4 = Color.FromArgb(hidCtrl.KBGroup0Alpha3, hidCtrl.KBGroup0Red3, hidCtrl.KBGroup0Green3, hidCtrl.KBGroup0Blue3);
            Color C5 = Color.FromArgb(hidCtrl.KBGroup0Alpha4, hidCtrl.KBGroup0Red4, hidCtrl.KBGroup0Green4, hidCtrl.KBGroup0Blue4);
            Color C6 = Color.FromArgb(hidCtrl.KBGroup0Alpha5, hidCtrl.KBGroup0Red5, hidCtrl.KBGroup0Green5, hidCtrl.KBGroup0Blue5);
            Color C7 = Color.FromArgb(hidCtrl.KBGroup0Alpha6, hidCtrl.KBGroup0Red6, hidCtrl.KBGroup0Green6, hidCtrl.KBGroup0Blue6);

            // Each step fades one colour into the next, and the last one returns C7 to C1, so the
            // repeating loop has no jump. Step k starts at k * animationTime; at 500 ms the full
            // loop takes 3500 ms.
            ColorAnimation sb1 = new ColorAnimation(C1, C2, new Duration(TimeSpan.FromMilliseconds(animationTime)));
            sb1.BeginTime = TimeSpan.FromMilliseconds(0 * animationTime);

            ColorAnimation sb2 = new ColorAnimation(C2, C3, new Duration(TimeSpan.FromMilliseconds(animationTime)));
            sb2.BeginTime = TimeSpan.FromMilliseconds(1 * animationTime);

            ColorAnimation sb3 = new ColorAnimation(C3, C4, new Duration(TimeSpan.FromMilliseconds(animationTime)));
            sb3.BeginTime = TimeSpan.FromMilliseconds(2 * animationTime);

            ColorAnimation sb4 = new ColorAnimation(C4, C5, new Duration(TimeSpan.FromMilliseconds(animationTime)));
            sb4.BeginTime = TimeSpan.FromMilliseconds(3 * animationTime);

            ColorAnimation sb5 = new ColorAnimation(C5, C6, new Duration(TimeSpan.FromMilliseconds(animationTime)));
            sb5.BeginTime = TimeSpan.FromMilliseconds(4 * animationTime);

            ColorAnimation sb6 = new ColorAnimation(C6, C7, new Duration(TimeSpan.FromMilliseconds(animationTime)));
            sb6.BeginTime = TimeSpan.FromMilliseconds(5 * animationTime);

            ColorAnimation sb7 = new ColorAnimation(C7, C1, new Duration(TimeSpan.FromMilliseconds(animationTime)));
            sb7.BeginTime = TimeSpan.FromMilliseconds(6 * animationTime);

            // All seven animations target the colour of the same named brush, so only their begin
            // times keep them in order.
            Storyboard st = new Storyboard();
            st.RepeatBehavior = RepeatBehavior.Forever;
            st.Children.Add(sb1);
            st.Children.Add(sb2);
            st.Children.Add(sb3);
            st.Children.Add(sb4);
            st.Children.Add(sb5);
            st.Children.Add(sb6);
            st.Children.Add(sb7);

            Storyboard.SetTargetName(sb1, myBinding);
            Storyboard.SetTargetProperty(sb1, new PropertyPath(SolidColorBrush.ColorProperty));

            Storyboard.SetTargetName(sb2, myBinding);
            Storyboard.SetTargetProperty(sb2, new PropertyPath(SolidColorBrush.ColorProperty));

            Storyboard.SetTargetName(sb3, myBinding);
            Storyboard.SetTargetProperty(sb3, new PropertyPath(SolidColorBrush.ColorProperty));

            Storyboard.SetTargetName(sb4, myBinding);
            Storyboard.SetTargetProperty(sb4, new PropertyPath(SolidColorBrush.ColorProperty));

            Storyboard.SetTargetName(sb5, myBinding);
            Storyboard.SetTargetProperty(sb5, new PropertyPath(SolidColorBrush.ColorProperty));

            Storyboard.SetTargetName(sb6, myBinding);
            Storyboard.SetTargetProperty(sb6, new PropertyPath(SolidColorBrush.ColorProperty));

            Storyboard.SetTargetName(sb7, myBinding);
            Storyboard.SetTargetProperty(sb7, new PropertyPath(SolidColorBrush.ColorProperty));

            // The 127 LED indices are cast to the enum, and its name builds the element names: L_
            // for the key shape and C_ for its glyph, with the language prefix. Indices with no
            // matching element are skipped.
            int nKeyCount = 127;
            for (int i = 0; i < nKeyCount; i++)
            {
                CTKEYBOARD_LEDIndex nButtonId = (CTKEYBOARD_LEDIndex)i;

                Path keyPath = (Path)this.FindName("L_" + strLangPrefix + nButtonId.ToString());

                if (keyPath != null)
                {
                    // Every found key and its glyph share the one brush, so a single animated
                    // colour drives the whole keyboard.
                    keyPath.Fill = br1;

                    Path glyphPath = (Path)this.FindName("C_" + strLangPrefix + nButtonId.ToString());
                    if (glyphPath != null)
                        glyphPath.Fill = keyPath.Fill;
                }
            }

            // A second pass starts the storyboard once on each found key path, after all fills
            // have been assigned. Passing true makes each run controllable.
            for (int i = 0; i < nKeyCount; i++)
            {
                CTKEYBOARD_LEDIndex nButtonId = (CTKEYBOARD_LEDIndex)i;

                Path keyPath = (Path)this.FindName("L_" + strLangPrefix + nButtonId.ToString());

                if (keyPath != null)
                {
                    st.Begin(keyPath, true);
                }
            }
        }

        public void StopKeyboardSimulateTimer()
        {
            if (NotifyCosmicTimer != null)
            {
                if (NotifyCosmicTimer.Enabled == true)
                {
                    NotifyCosmicTimer.Enabled = false;
                }
            }

            if (NotifybouncingTimer != null)
            {
                if (NotifybouncingTimer.Enabled == true)
                {
                    NotifybouncingTimer.Enabled = false;
                }
            }
        }
        public void SimulateCosmic()
        {
            SimulateOffKeyboad();
            // The timer is created and its Tick handler attached only once, so repeated calls do
            // not stack handlers. Later calls just re-enable it after the SimulateOffKeyboad call.
            if (NotifyCosmicTimer == null)
            {
                NotifyCosmicTimer = new System.Windows.Forms.Timer();
                NotifyCosmicTimer.Tick += new EventHandler(SpikePerSecond);
                // At 200 ms a new spike starts five times per second, and each spike lasts longer
                // than that, so several keys glow at once.
                NotifyCosmicTimer.Interval = 200;
            }

            NotifyCosmicTimer.Enabled = true;
        }

        private void SpikePerSecond(object sender, EventArgs e)
        {
            // Each tick flashes one random key red with a 1280 ms step time.
            SpikeOneKeyOneColorLayer(GetRandomKey(), System.Windows.Media.Colors.Red, 1280);
        }

        private CTKEYBOARD_LEDIndex GetRandomKey()
        {
            CTKEYBOARD_LEDIndex nButtonId;
            do
            {
                // Next(127) returns 0 to 126, matching the key range used by the cycle effect.
                // Draws are repeated until the index is not in MacrosUtil.keysReserve.
                nButtonId = (CTKEYBOARD_LEDIndex)randomNum.Next(127);
            }
            while (MacrosUtil.IsOneOf(MacrosUtil.keysReserve, nButtonId));
            return nButtonId;
        }
        /// <summary>
        ///一个按键，动画上一个颜色，持续动画，尾部是黑色
        /// </summary>
        public void SpikeOneKeyOneColorLayer(CTKEYBOARD_LEDIndex nButtonID, Color C, int time)
        {
            Path keyPath = (Path)this.FindName("L_" + strLangPrefix + nButtonID.ToString());

            if (keyPath != null)
            {
                // Each spike gets its own new brush, so keys flashed earlier keep their own fading
                // brush when storyBoard_Cosmic is reused.
                SolidColorBrush br1 = new SolidColorBrush();

                keyPath.Fill = br1;

                Path glyphPath = (Path)this.FindName("C_" + strLangPrefix + nButtonID.ToString());
                if (glyphPath != null)
                    glyphPath.Fill = keyPath.Fill;

                // The registered name includes the key, so each key has its own brush name;
                // re-flashing the same key replaces its earlier registration.
                string bindingName = nButtonID.ToString() + "_Brush";
                if (this.FindName(bindingName) != null)
                    this.UnregisterName(bindingName);
                this.RegisterName(bindingName, br1);

                // The first half fades from black up to C starting at 0. The second half fades
                // from C back to black starting at time / 2. With time = 1280, the rise runs from
                // 0 to 1280 ms and the fall from 640 to 1920 ms.
                ColorAnimation sb = new ColorAnimation(Colors.Black, C, new Duration(TimeSpan.FromMilliseconds(time)));
                sb.BeginTime = TimeSpan.FromMilliseconds(0 / 2);

                ColorAnimation sb2 = new ColorAnimation(C, Colors.Black, new Duration(TimeSpan.FromMilliseconds(time)));
                sb2.BeginTime = TimeSpan.FromMilliseconds(time / 2);

                // storyBoard_Cosmic is shared by every spike, so its children are cleared before
                // this key's two animations are added.
                this.storyBoard_Cosmic.Children.Clear();
                this.storyBoard_Cosmic.Children.Add(sb);
                this.storyBoard_Cosmic.Children.Add(sb2);

                Storyboard.SetTargetName(sb2, bindingName);
                Storyboard.SetTargetProperty(sb2, ppSolidColurBrushProp);
                Storyboard.SetTargetName(sb, bindingName);
                Storyboard.SetTargetProperty(sb, ppSolidColurBrushProp);

                this.storyBoard_Cosmic.Begin(keyPath, true);
                // Removing the handler before adding it keeps exactly one Completed subscription,
                // however many spikes have run.
                this.storyBoard_Cosmic.Completed -= new EventHandler(storyBoardCosmic_Completed);
                this.storyBoard_Cosmic.Completed += new EventHandler(storyBoardCosmic_Completed);
            }
        }

        /// <summary>
        /// Empty handler; it only gives the Completed subscription above a target.
        /// </summary>
        private void storyBoardCosmic_Completed(object sender, EventArgs e)
        {
        }

        private void storyBoardWLRB_Completed(object sender, EventArgs e)
        {
        }

        private void btnIndivPulsatePattern_Click(object sender, RoutedEventArgs e)
        {
            // The save flag is raised even when the click is rejected below.
            bNeedToSavePersonal = true;

            // Outside individual-key mode the toggle is unchecked again and nothing is applied.
            if (bSetIndividualKeys == false)
            {
                IndivPulsatePattern.IsChecked = false;
                return;
            }

            var prevCursor = this.Cursor;
            // The wait cursor covers applying the pattern and refreshing the controls. Afterwards
            // the override is set to this control's Cursor, read before the change.
            Mouse.OverrideCursor = Cursors.Wait;

            ApplyPatternToIndividualKeys(CTLED_Pattern.HID_PULSATING);
            UpdateIndividualControlUI();

            Mouse.OverrideCursor = prevCursor;
        }

        private void btnIndivSoloPattern_Click(object sender, RoutedEventArgs e)
        {
            bNeedToSavePersonal = true;

            if (bSetIndividualKeys == false)
            {
                IndivSoloPattern.IsChecked = false;
                return;
            }

            var prevCursor = this.Cursor;
            Mouse.OverrideCursor = Cursors.Wait;

            // Same flow as the pulsating handler, with HID_SOLID applied to the individual keys.
            ApplyPatternToIndividualKeys(CTLED_Pattern.HID_SOLID);
            UpdateIndividualControlUI();

            Mouse.OverrideCursor = prevCursor;
        }

        private void btnIndivFollowGlobalPattern_Click(object sender, RoutedEventArgs e)
        {
            bNeedToSavePersonal = true;

            if (bSetIndividualKeys == false)
            {
                IndivFollowGlobalPattern.IsChecked = false;
                return;
            }

            var prevCursor = this.Cursor;
            Mouse.OverrideCursor = Cursors.Wait;

            // Same flow again with HID_FOLLOWINGHOST, so the individual keys take the
            // following-host pattern.
            ApplyPatternToIndividualKeys(CTLED_Pattern.HID_FOLLOWINGHOST);
            UpdateIndividualControlUI();

            Mouse.OverrideCursor = prevCursor;
        }
    }
}
