/*
 * Builds keyboard lighting animations for a wave-repeat effect and a bouncing effect on this page.
 * WaveRepeatFuntion wires 21 caller-supplied ColorAnimations into one storyboard that repeats
 * forever, staggering their start times and aiming all of them at the Color of a single named
 * brush. CollectionKeyForClockwiseAntiClockwise empties and then refills 21 LED-index groups,
 * AButtonID21Group0 to AButtonID21Group20. SimulateBouncing prepares key groups, calls
 * SimulateOffKeyboad, draws one step at once and then starts a shared Windows Forms timer. Each
 * tick of that timer runs BouncingPerTime1, which steps through seven colours and flips the wave
 * direction. The timer, countbouncing and bBouncingLeftToRight carry the bouncing state between
 * ticks.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using Talrerio.Platform.Devices;
using System.ComponentModel;
using ZalnoBex.UI.Framework;
using System.Windows.Media;
using System.Threading;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using ZalnoBex.MB;
using CTHIDRpALibrary;
using Talrerio.Platform.Profiles;


namespace ZalnoBex.SBConV1
{
    public partial class KeyboardLightingMenuPage : UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// Gives animation n a BeginTime of n * time milliseconds, so the 21 animations start one
        /// after another on the same brush. With time = 100, Color0 starts at 0 ms, Color7 at 700
        /// ms and Color20 at 2000 ms. Duration, From and To are not set here; they come with the
        /// animations that are passed in. The animations are appended to whatever
        /// AStoryBoard.Children already holds, and the storyboard itself is not started here.
        /// </summary>
        private void WaveRepeatFuntion(System.Windows.Media.Animation.Storyboard AStoryBoard, System.Windows.Media.Animation.ColorAnimation Color0, System.Windows.Media.Animation.ColorAnimation Color1, System.Windows.Media.Animation.ColorAnimation Color2, System.Windows.Media.Animation.ColorAnimation Color3, System.Windows.Media.Animation.ColorAnimation Color4, System.Windows.Media.Animation.ColorAnimation Color5, System.Windows.Media.Animation.ColorAnimation Color6, System.Windows.Media.Animation.ColorAnimation Color7, System.Windows.Media.Animation.ColorAnimation Color8, System.Windows.Media.Animation.ColorAnimation Color9, System.Windows.Media.Animation.ColorAnimation Color10, System.Windows.Media.Animation.ColorAnimation Color11, System.Windows.Media.Animation.ColorAnimation Color12, System.Windows.Media.Animation.ColorAnimation Color13, System.Windows.Media.Animation.ColorAnimation Color14, System.Windows.Media.Animation.ColorAnimation Color15, System.Windows.Media.Animation.ColorAnimation Color16, System.Windows.Media.Animation.ColorAnimation Color17, System.Windows.Media.Animation.ColorAnimation Color18, System.Windows.Media.Animation.ColorAnimation Color19, System.Windows.Media.Animation.ColorAnimation Color20, int time, string strBrush)
        {
            // With Forever, the storyboard starts over from zero after its longest child finishes.
            // Because of this the staggered sequence loops instead of stopping on Color20's final
            // value.
            AStoryBoard.RepeatBehavior = RepeatBehavior.Forever;
            // The offsets are counted from the start of each storyboard iteration, so every loop
            // replays the same stagger.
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

            // The children are added in index order. That order matches the BeginTime order set
            // above.
            AStoryBoard.Children.Add(Color0); AStoryBoard.Children.Add(Color1); AStoryBoard.Children.Add(Color2);
            AStoryBoard.Children.Add(Color3); AStoryBoard.Children.Add(Color4); AStoryBoard.Children.Add(Color5);
            AStoryBoard.Children.Add(Color6); AStoryBoard.Children.Add(Color7); AStoryBoard.Children.Add(Color8);
            AStoryBoard.Children.Add(Color9); AStoryBoard.Children.Add(Color10); AStoryBoard.Children.Add(Color11);
            AStoryBoard.Children.Add(Color12); AStoryBoard.Children.Add(Color13); AStoryBoard.Children.Add(Color14);
            AStoryBoard.Children.Add(Color15); AStoryBoard.Children.Add(Color16); AStoryBoard.Children.Add(Color17);
            AStoryBoard.Children.Add(Color18); AStoryBoard.Children.Add(Color19); AStoryBoard.Children.Add(Color20);

            // Target names are resolved only when the storyboard begins. strBrush must therefore
            // be a name registered in the name scope that the storyboard is begun against, or WPF
            // cannot find the target.
            Storyboard.SetTargetName(Color0, strBrush);
            Storyboard.SetTargetName(Color1, strBrush); Storyboard.SetTargetName(Color2, strBrush); Storyboard.SetTargetName(Color3, strBrush);
            Storyboard.SetTargetName(Color4, strBrush); Storyboard.SetTargetName(Color5, strBrush); Storyboard.SetTargetName(Color6, strBrush);
            Storyboard.SetTargetName(Color7, strBrush); Storyboard.SetTargetName(Color8, strBrush); Storyboard.SetTargetName(Color9, strBrush);
            Storyboard.SetTargetName(Color10, strBrush); Storyboard.SetTargetName(Color11, strBrush); Storyboard.SetTargetName(Color12, strBrush);
            Storyboard.SetTargetName(Color13, strBrush); Storyboard.SetTargetName(Color14, strBrush); Storyboard.SetTargetName(Color15, strBrush);
            Storyboard.SetTargetName(Color16, strBrush); Storyboard.SetTargetName(Color17, strBrush); Storyboard.SetTargetName(Color18, strBrush);
            Storyboard.SetTargetName(Color19, strBrush); Storyboard.SetTargetName(Color20, strBrush);

            // Each animation drives SolidColorBrush.Color, so the object named by strBrush has to
            // expose that dependency property. A separate PropertyPath is built for each of the 21
            // animations.
            Storyboard.SetTargetProperty(Color0, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetProperty(Color1, new PropertyPath(SolidColorBrush.ColorProperty)); Storyboard.SetTargetProperty(Color2, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetProperty(Color3, new PropertyPath(SolidColorBrush.ColorProperty)); Storyboard.SetTargetProperty(Color4, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetProperty(Color5, new PropertyPath(SolidColorBrush.ColorProperty)); Storyboard.SetTargetProperty(Color6, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetProperty(Color7, new PropertyPath(SolidColorBrush.ColorProperty)); Storyboard.SetTargetProperty(Color8, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetProperty(Color9, new PropertyPath(SolidColorBrush.ColorProperty)); Storyboard.SetTargetProperty(Color10, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetProperty(Color11, new PropertyPath(SolidColorBrush.ColorProperty)); Storyboard.SetTargetProperty(Color12, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetProperty(Color13, new PropertyPath(SolidColorBrush.ColorProperty)); Storyboard.SetTargetProperty(Color14, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetProperty(Color15, new PropertyPath(SolidColorBrush.ColorProperty)); Storyboard.SetTargetProperty(Color16, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetProperty(Color17, new PropertyPath(SolidColorBrush.ColorProperty)); Storyboard.SetTargetProperty(Color18, new PropertyPath(SolidColorBrush.ColorProperty));
            Storyboard.SetTargetProperty(Color19, new PropertyPath(SolidColorBrush.ColorProperty)); Storyboard.SetTargetProperty(Color20, new PropertyPath(SolidColorBrush.ColorProperty));

        }


        /// <summary>
        /// Fills 21 lists with LED indices from CTKEYBOARD_LEDIndex, the same count as the
        /// animation slots in WaveRepeatFuntion. The lists differ in size: Group3, Group9, Group11
        /// and Group15 hold three entries each, while Group7, Group10 and Group17 hold eight.
        /// Indices are added in the order written, and that order is kept within each list.
        /// </summary>
        public void CollectionKeyForClockwiseAntiClockwise()
        {
            // This runs before any Add because List.Add appends to whatever a group already holds.
            // Without it, calling the method twice would leave each index in its group twice.
            ClearWavebuttonStringForLRAndAnti();

            AButtonID21Group0.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_ESCAPE);
            AButtonID21Group0.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_A);
            AButtonID21Group0.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_1);
            AButtonID21Group0.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_2);

            AButtonID21Group1.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_F1);
            AButtonID21Group1.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_F2);
            AButtonID21Group1.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_3);
            AButtonID21Group1.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_4);

            AButtonID21Group2.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_F3);
            AButtonID21Group2.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_F4);
            AButtonID21Group2.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_5);
            AButtonID21Group2.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_6);

            AButtonID21Group3.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_F5);
            AButtonID21Group3.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_F6);
            AButtonID21Group3.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_7);

            AButtonID21Group4.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_F7);
            AButtonID21Group4.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_F8);
            AButtonID21Group4.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_F9);
            AButtonID21Group4.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_8);
            AButtonID21Group4.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_9);
            AButtonID21Group4.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_0);

            // Entries prefixed CTHIDRpA and entries prefixed CTHIDRpAX are members of the same
            // enum. Both kinds go into the same group here.
            AButtonID21Group5.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_MICMUTE);
            AButtonID21Group5.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_F10);
            AButtonID21Group5.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_U);
            AButtonID21Group5.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_I);
            AButtonID21Group5.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_O);
            AButtonID21Group5.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_MEDIAPLAY_PAUSE);

            AButtonID21Group6.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_RIGHTARROW);
            AButtonID21Group6.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_KP_PLUS);
            AButtonID21Group6.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_KP_MINUS);
            AButtonID21Group6.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_KP_0);
            AButtonID21Group6.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_KP_9);
            AButtonID21Group6.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_KP_8);
            AButtonID21Group6.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_KP_7);


            AButtonID21Group7.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_TAB);
            AButtonID21Group7.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_Q);
            AButtonID21Group7.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_W);
            AButtonID21Group7.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_E);
            AButtonID21Group7.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_R);
            AButtonID21Group7.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_T);
            AButtonID21Group7.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_Y);
            AButtonID21Group7.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_BACKSLASH);

            AButtonID21Group8.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_KP_MULTIPLY);
            AButtonID21Group8.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_BACK_SPACE);
            // Group8 receives two distinct enum members, CTHIDRpAX_KEYBOARD_LED_INDEX_BACK_SPACE
            // and CTHIDRpA_KEYBOARD_LED_INDEX_BACKSPACE. Each one is added separately.
            AButtonID21Group8.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_BACKSPACE);
            AButtonID21Group8.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_RETURN);

            AButtonID21Group9.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_RIGHT_BRACE);
            AButtonID21Group9.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_LEFT_BRACE);
            AButtonID21Group9.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_P);

            AButtonID21Group10.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_CAP_LOCK);
            AButtonID21Group10.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_H);
            AButtonID21Group10.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_G);
            AButtonID21Group10.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_F);
            AButtonID21Group10.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_D);
            AButtonID21Group10.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_S);
            AButtonID21Group10.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_SHIFT);
            AButtonID21Group10.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_RIGHT_SHIFT);

            AButtonID21Group11.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_KP_DOT);
            AButtonID21Group11.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_KP_5);
            AButtonID21Group11.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_KP_6);

            AButtonID21Group12.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_KP_ENTER);
            AButtonID21Group12.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_SUBTRACT);
            AButtonID21Group12.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_SIMICOLON);
            AButtonID21Group12.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_L);
            AButtonID21Group12.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_K);
            AButtonID21Group12.Add(CTKEYBOARD_LEDIndex.CTHIDRpA_KEYBOARD_LED_INDEX_J);

            AButtonID21Group13.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_LEFT_CONTROL);
            AButtonID21Group13.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_LEFT_ALT);
            AButtonID21Group13.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_LEFT_WINDOWS);
            AButtonID21Group13.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_MENU);
            AButtonID21Group13.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_RIGHT_ALT);
            AButtonID21Group13.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_FN);

            AButtonID21Group14.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_LEFTARROW);
            AButtonID21Group14.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_KP_1);
            AButtonID21Group14.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_KP_2);
            AButtonID21Group14.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_KP_3);
            AButtonID21Group14.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_KP_4);
            AButtonID21Group14.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_KP_DIVIDE);

            AButtonID21Group15.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_SQUIGGLE);
            AButtonID21Group15.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_SCLOSE);
            AButtonID21Group15.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_SOPEN);

            AButtonID21Group16.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_PIPE);
            AButtonID21Group16.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_ROPEN);
            AButtonID21Group16.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_CONTEXTMENU);
            AButtonID21Group16.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_OPENI);

            AButtonID21Group17.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_SPACEBAR);
            AButtonID21Group17.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_VOLUMEUP);
            AButtonID21Group17.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_PAGEUP);
            AButtonID21Group17.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_SLOSE);
            AButtonID21Group17.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_RCLOSE);
            AButtonID21Group17.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_CAPSLOCK);
            AButtonID21Group17.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_COMMA);
            AButtonID21Group17.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_PAGEDOWN);

            AButtonID21Group18.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_VOLUMEDOWN);
            AButtonID21Group18.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_NEXT);
            AButtonID21Group18.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_RIGHT_CONTROL);
            AButtonID21Group18.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_DELETE);
            AButtonID21Group18.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_MINUS);
            AButtonID21Group18.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_EQUAL);
            AButtonID21Group18.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_M);

            AButtonID21Group19.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_MUTE);
            AButtonID21Group19.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_PREVIOUSSONG);
            AButtonID21Group19.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_DOWNARROW);
            AButtonID21Group19.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_INSERT);
            AButtonID21Group19.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_SUBTRACT);
            AButtonID21Group19.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_NUM_LOCK);
            AButtonID21Group19.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_KP_TIMES);

            AButtonID21Group20.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_Z);
            AButtonID21Group20.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_X);
            AButtonID21Group20.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_C);
            AButtonID21Group20.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_UPARROW);
            AButtonID21Group20.Add(CTKEYBOARD_LEDIndex.CTHIDRpAX_KEYBOARD_LED_INDEX_PERIOD);

        }

        /// <summary>
        /// Each group field is passed by ref, which lets ClearButtonList assign a new list to the
        /// field itself and not only change the list it points to. All 21 groups used by
        /// CollectionKeyForClockwiseAntiClockwise are covered.
        /// </summary>
        private void ClearWavebuttonStringForLRAndAnti()
        {
            ClearButtonList(ref AButtonID21Group0);
            ClearButtonList(ref AButtonID21Group1);
            ClearButtonList(ref AButtonID21Group2);
            ClearButtonList(ref AButtonID21Group3);
            ClearButtonList(ref AButtonID21Group4);
            ClearButtonList(ref AButtonID21Group5);
            ClearButtonList(ref AButtonID21Group6);
            ClearButtonList(ref AButtonID21Group7);
            ClearButtonList(ref AButtonID21Group8);
            ClearButtonList(ref AButtonID21Group9);
            ClearButtonList(ref AButtonID21Group10);
            ClearButtonList(ref AButtonID21Group11);
            ClearButtonList(ref AButtonID21Group12);
            ClearButtonList(ref AButtonID21Group13);
            ClearButtonList(ref AButtonID21Group14);
            ClearButtonList(ref AButtonID21Group15);
            ClearButtonList(ref AButtonID21Group16);
            ClearButtonList(ref AButtonID21Group17);
            ClearButtonList(ref AButtonID21Group18);
            ClearButtonList(ref AButtonID21Group19);
            ClearButtonList(ref AButtonID21Group20);

        }

        #region keyboardlight bouncing

        /// <summary>
        /// Starts the bouncing effect, or restarts it from the first colour. It rebuilds the key
        /// groups, calls SimulateOffKeyboad, draws step 0 straight away and then lets the timer
        /// draw every later step.
        /// </summary>
        public void SimulateBouncing()
        {
            Util.PrintDebug("SimulateBouncing()");

            // The key collection and the SimulateOffKeyboad call both come before the direct
            // BouncingPerTime1 call below. The first frame is drawn only after both have run.
            CollectionKeyForWaveLeftAndRight();
            SimulateOffKeyboad();

            // The timer is created once and then reused. The Tick handler is attached only inside
            // this branch, so calling SimulateBouncing again does not subscribe BouncingPerTime1 a
            // second time.
            if (NotifybouncingTimer == null)
            {
                // A Windows Forms timer raises Tick through the message loop of the thread that
                // created it. BouncingPerTime1 therefore runs on that same thread.
                NotifybouncingTimer = new System.Windows.Forms.Timer();
                NotifybouncingTimer.Tick += new EventHandler(BouncingPerTime1);
                // One colour step every 890 ms, so the seven colours take 7 × 890 = 6230 ms. Seven
                // is odd and the direction flips on every step, so colour 0 comes back moving the
                // other way. The full colour-and-direction pattern repeats only after 14 steps,
                // which is 12460 ms.
                NotifybouncingTimer.Interval = 890;
            }
            // Resetting both fields makes every restart begin with colorBouncing0 moving in the
            // WAVELEFT direction, whatever step the previous run had reached.
            countbouncing = 0;
            bBouncingLeftToRight = true;
            // Called directly so that the first step appears at once, not 890 ms later. The
            // handler never reads sender or e, so null is accepted for both.
            BouncingPerTime1(null, null);
            // Enabling the timer comes after the direct call. The first tick then draws step 1,
            // 890 ms after step 0.
            NotifybouncingTimer.Enabled = true;
        }

        /// <summary>
        /// Draws one bouncing step, then moves the shared state forward. countbouncing chooses
        /// which colour is lit, and bBouncingLeftToRight chooses the wave direction. For counts 0
        /// through 6, exactly one of the seven branches runs.
        /// </summary>
        private void BouncingPerTime1(object sender, EventArgs e)
        {
            // true maps to CTKEYBOARD_LIGHTING_DIRECTION_WAVELEFT and false to
            // CTKEYBOARD_LIGHTING_DIRECTION_WAVERIGHT.
            CTLED_PatternDirection directionbouncing = bBouncingLeftToRight ? CTLED_PatternDirection.CTKEYBOARD_LIGHTING_DIRECTION_WAVELEFT : CTLED_PatternDirection.CTKEYBOARD_LIGHTING_DIRECTION_WAVERIGHT;
            // Each branch passes a single colorBouncing value followed by six Colors.Black, so
            // only one colour slot is lit at each step. timingBouncing and the chosen direction
            // are passed through unchanged.
            if (countbouncing == 0)
            {
                WaveLeftRightBouncing(colorBouncing0, Colors.Black, Colors.Black, Colors.Black, Colors.Black, Colors.Black, Colors.Black, timingBouncing, directionbouncing);
            }
            if (countbouncing == 1)
            {
                WaveLeftRightBouncing(colorBouncing1, Colors.Black, Colors.Black, Colors.Black, Colors.Black, Colors.Black, Colors.Black, timingBouncing, directionbouncing);
            }
            if (countbouncing == 2)
            {
                WaveLeftRightBouncing(colorBouncing2, Colors.Black, Colors.Black, Colors.Black, Colors.Black, Colors.Black, Colors.Black, timingBouncing, directionbouncing);
            }
            if (countbouncing == 3)
            {
                WaveLeftRightBouncing(colorBouncing3, Colors.Black, Colors.Black, Colors.Black, Colors.Black, Colors.Black, Colors.Black, timingBouncing, directionbouncing);
            }
            if (countbouncing == 4)
            {
                WaveLeftRightBouncing(colorBouncing4, Colors.Black, Colors.Black, Colors.Black, Colors.Black, Colors.Black, Colors.Black, timingBouncing, directionbouncing);
            }
            if (countbouncing == 5)
            {
                WaveLeftRightBouncing(colorBouncing5, Colors.Black, Colors.Black, Colors.Black, Colors.Black, Colors.Black, Colors.Black, timingBouncing, directionbouncing);
            }
            if (countbouncing == 6)
            {
                WaveLeftRightBouncing(colorBouncing6, Colors.Black, Colors.Black, Colors.Black, Colors.Black, Colors.Black, Colors.Black, timingBouncing, directionbouncing);
            }
            // Trace from a fresh start: count 0 goes left, 1 right, 2 left, 3 right, 4 left, 5
            // right and 6 left. After step 6 the count wraps to 0 and the flag is now false, so
            // the next step is colour 0 moving right.
            countbouncing++;
            bBouncingLeftToRight = !bBouncingLeftToRight;
            // The count wraps here, so it never reaches 7 on the next call and one of the seven
            // branches always matches. If countbouncing were set to any value outside 0 to 7 from
            // elsewhere, no branch would run and the count would keep rising without wrapping.
            if (countbouncing == 7)
            {
                countbouncing = 0;
            }
        }
        #endregion
    }
}
