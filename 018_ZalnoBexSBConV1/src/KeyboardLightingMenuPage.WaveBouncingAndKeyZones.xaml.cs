/*
 * Builds staggered colour-wave storyboards, converts between the key-zone list box selection and
 * KeyZoneOptions values, and handles page clicks, list arrow keys and the logo press for the
 * lighting page. WaveBouncingFuntion fills a storyboard the caller supplies with 21 colour
 * animations, each delayed by one more step of a fixed interval, all aimed at one named brush.
 * When the key-zone selection changes, hidCtrl is asked about a firmware update first, then the
 * bUpdateUI flag is checked, and only then does the chosen option turn on individual or global
 * patterns and set bNeedToSavePersonal.
 */
using Talrerio.Platform.Analytics;
using Talrerio.Platform.HIDMgr;
using log4net;
using System;
using System.ComponentModel;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace ZalnoBex.SBConV1
{
    public partial class KeyboardLightingMenuPage : UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// Sets Color0 to Color20 to start in steps of time milliseconds, adds them to AStoryBoard
        /// and points each at the brush named strBrush through ppSolidColurBrushProp; for example
        /// time = 50 starts Color1 at 50 ms and Color20 at 1000 ms. The method only adds children
        /// and never clears them, so each call on the same storyboard appends 21 more animations.
        /// </summary>
        private void WaveBouncingFuntion(Storyboard AStoryBoard, ColorAnimation Color0, ColorAnimation Color1,
                                    ColorAnimation Color2, ColorAnimation Color3, ColorAnimation Color4,
                                    ColorAnimation Color5, ColorAnimation Color6, ColorAnimation Color7,
                                    ColorAnimation Color8, ColorAnimation Color9, ColorAnimation Color10,
                                   ColorAnimation Color11, ColorAnimation Color12, ColorAnimation Color13,
                                   ColorAnimation Color14, ColorAnimation Color15, ColorAnimation Color16,
                                   ColorAnimation Color17, ColorAnimation Color18, ColorAnimation Color19,
                                   ColorAnimation Color20, int time, string strBrush)
        {

            // Delays are computed as int products before conversion, so step n begins at n * time;
            // Color0 always begins at once, whatever time is.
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

            // Nothing is played here; the caller begins the storyboard, and each child then waits
            // its own BeginTime counted from that start.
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

            // Every animation uses the same target name, which is resolved against the page's name
            // scope when the storyboard begins, not now.
            Storyboard.SetTargetName(Color0, strBrush);
            Storyboard.SetTargetName(Color1, strBrush);
            Storyboard.SetTargetName(Color2, strBrush);
            Storyboard.SetTargetName(Color3, strBrush);
            Storyboard.SetTargetName(Color4, strBrush);
            Storyboard.SetTargetName(Color5, strBrush);
            Storyboard.SetTargetName(Color6, strBrush);
            Storyboard.SetTargetName(Color7, strBrush);
            Storyboard.SetTargetName(Color8, strBrush);
            Storyboard.SetTargetName(Color9, strBrush);
            Storyboard.SetTargetName(Color10, strBrush);
            Storyboard.SetTargetName(Color11, strBrush);
            Storyboard.SetTargetName(Color12, strBrush);
            Storyboard.SetTargetName(Color13, strBrush);
            Storyboard.SetTargetName(Color14, strBrush);
            Storyboard.SetTargetName(Color15, strBrush);
            Storyboard.SetTargetName(Color16, strBrush);
            Storyboard.SetTargetName(Color17, strBrush);
            Storyboard.SetTargetName(Color18, strBrush);
            Storyboard.SetTargetName(Color19, strBrush);
            Storyboard.SetTargetName(Color20, strBrush);

            // All 21 animations drive the same property, held in the shared ppSolidColurBrushProp
            // field.
            Storyboard.SetTargetProperty(Color0, ppSolidColurBrushProp);
            Storyboard.SetTargetProperty(Color1, ppSolidColurBrushProp);
            Storyboard.SetTargetProperty(Color2, ppSolidColurBrushProp);
            Storyboard.SetTargetProperty(Color3, ppSolidColurBrushProp);
            Storyboard.SetTargetProperty(Color4, ppSolidColurBrushProp);
            Storyboard.SetTargetProperty(Color5, ppSolidColurBrushProp);
            Storyboard.SetTargetProperty(Color6, ppSolidColurBrushProp);
            Storyboard.SetTargetProperty(Color7, ppSolidColurBrushProp);
            Storyboard.SetTargetProperty(Color8, ppSolidColurBrushProp);
            Storyboard.SetTargetProperty(Color9, ppSolidColurBrushProp);
            Storyboard.SetTargetProperty(Color10, ppSolidColurBrushProp);
            Storyboard.SetTargetProperty(Color11, ppSolidColurBrushProp);
            Storyboard.SetTargetProperty(Color12, ppSolidColurBrushProp);
            Storyboard.SetTargetProperty(Color13, ppSolidColurBrushProp);
            Storyboard.SetTargetProperty(Color14, ppSolidColurBrushProp);
            Storyboard.SetTargetProperty(Color15, ppSolidColurBrushProp);
            Storyboard.SetTargetProperty(Color16, ppSolidColurBrushProp);
            Storyboard.SetTargetProperty(Color17, ppSolidColurBrushProp);
            Storyboard.SetTargetProperty(Color18, ppSolidColurBrushProp);
            Storyboard.SetTargetProperty(Color19, ppSolidColurBrushProp);
            Storyboard.SetTargetProperty(Color20, ppSolidColurBrushProp);

        }

        /// <summary>
        /// Any left click on the page runs the firmware check and discards its result; it is
        /// skipped while hidCtrl is null.
        /// </summary>
        private void Page_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (hidCtrl != null)
                hidCtrl.NeedFWUpdate();
        }

        /// <summary>
        /// Gives Invalid when nothing is selected, otherwise the selected item's Tag cast to
        /// KeyZoneOptions; each list item has to be a Task1 for the Tag read to work.
        /// </summary>
        private KeyZoneOptions GetKeyZoneOptionFromUI()
        {
            if (listBoxKeyZone.SelectedIndex < 0)
                return KeyZoneOptions.Invalid;

            return (KeyZoneOptions)(listBoxKeyZone.Items[listBoxKeyZone.SelectedIndex] as Task1).Tag;
        }

        /// <summary>
        /// Linear search for the first item whose Tag equals the option as a uint; if the All item
        /// sits at position 2 it returns 2, and -1 when no item matches.
        /// </summary>
        private int GetKeyZoneIndex(KeyZoneOptions AOption)
        {
            int idx = -1;
            for (var i = 0; i < listBoxKeyZone.Items.Count; i++)
            {
                var li = listBoxKeyZone.Items[i] as Task1;
                if (li.Tag == (uint)AOption)
                {
                    idx = i;
                    break;
                }
            }

            return idx;
        }

        private void listBoxKeyZone_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
			 //Check firmware update.
            if (hidCtrl != null && hidCtrl.NeedFWUpdate())
            {
                // Clearing the selection raises this handler again; that nested call sees index -1
                // and returns, and so does this call at the next check.
                listBoxKeyZone.SelectedIndex = -1;
            }
            if (listBoxKeyZone.SelectedIndex < 0)
                return;

            // While bUpdateUI is set, the selection is accepted but no pattern set is switched.
            if (bUpdateUI)
                return;

            // The cursor saved is the page's own Cursor, not the current override, so the restore
            // below sets the override to that value.
            var lastCursor = this.Cursor;
            Mouse.OverrideCursor = Cursors.Wait;

            switch (GetKeyZoneOptionFromUI())
            {
                // Only Custom and All mark the profile for saving and switch patterns; any other
                // option, Invalid included, leaves state as it is while the wait cursor still
                // flashes.
                case KeyZoneOptions.Custom:
                    bNeedToSavePersonal = true;
                    EnableIndividualPatterns(true);
                    break;

                case KeyZoneOptions.All:
                    bNeedToSavePersonal = true;
                    EnableGlobalPatterns(true);
                    break;
                default:
                    break;
            }

            // Puts back the cursor saved above; this is reached only after the pattern call
            // returns.
            Mouse.OverrideCursor = lastCursor;
        }

        /// <summary>
        /// Up and Down reach the list box; every other key, letters, Home and End included, is
        /// marked handled and never moves the selection.
        /// </summary>
        private void listbox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // for make Left,Right arrow key cannot effect listbox selected change.
            if (e.Key != Key.Up && e.Key != Key.Down)
                e.Handled = true;
        }



        //for Logo Pressed
        void XLogoPressed(object sender, MouseButtonEventArgs e)
        {
            // The element is looked up by name on each press, so strLangPrefix must match a Path
            // named in the page's name scope; an element found under that name that is not a Path
            // makes the cast throw.
            KeyboardKeyPressed((System.Windows.Shapes.Path)this.FindName("L_" + strLangPrefix + "CTKEYBOARD_LEDIndex_Logo"), e);
        }

		
    }
}
