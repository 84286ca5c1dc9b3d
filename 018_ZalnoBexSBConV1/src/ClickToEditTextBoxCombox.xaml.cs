/*
 * Edits a macro event's trigger in place: a TextBlock shows it and, when clicked, gives way to an
 * editor picked by EventType. For keyboard hooks, a TextBox captures a single key, and Enter or
 * losing focus turns that key into a key index. For mouse hooks, a ComboBox offers buttons whose
 * positions map to button indices. New values go out through EventIDChanged, with EventID as the
 * old value, and this control never writes EventID itself. bManualSelection makes the combobox
 * skip the selection change that opening it causes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZalnoBex.SBConV1
{
    public partial class ClickToEditTextBoxCombox : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(ClickToEditTextBoxCombox), new UIPropertyMetadata());
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty EventTypeProperty = DependencyProperty.Register("EventType", typeof(CTMacroMgr.CTMACROMGRHOOKTYPE), typeof(ClickToEditTextBoxCombox), new UIPropertyMetadata());
        public CTMacroMgr.CTMACROMGRHOOKTYPE EventType
        {
            get { return (CTMacroMgr.CTMACROMGRHOOKTYPE)GetValue(EventTypeProperty); }
            set { SetValue(EventTypeProperty, value); }
        }

        public static readonly DependencyProperty EventIDProperty = DependencyProperty.Register("EventID", typeof(uint), typeof(ClickToEditTextBoxCombox), new UIPropertyMetadata());
        public uint EventID
        {
            get { return (uint)GetValue(EventIDProperty); }
            set { SetValue(EventIDProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<uint> EventIDChanged;

        /// <summary>
        /// This flag is false only between texblk_MouseDown setting SelectedIndex in code and the
        /// SelectionChanged that this raises, so that event is not taken as a user pick.
        /// </summary>
        private bool bManualSelection = true;


        //
        // Methods
        //
        public ClickToEditTextBoxCombox()
        {
            this.InitializeComponent();
        }

        private void texblk_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // When EventType's integer value is -1, clicking opens nothing.
            if ((int)this.EventType == -1)
            {
                return;
            }
            this.texblk.Visibility = Visibility.Collapsed;
            if (this.EventType == CTMacroMgr.CTMACROMGRHOOKTYPE.e_KeyboardMacroHook)
            {
                this.texbox.Visibility = Visibility.Visible;

                //restore text box focus
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    Keyboard.Focus(texbox);
                }), System.Windows.Threading.DispatcherPriority.Render);

                this.texbox.SelectAll();
                return;
            }
            if (this.EventType == CTMacroMgr.CTMACROMGRHOOKTYPE.e_MouseMacroHook)
            {
                this.combox.Visibility = Visibility.Visible;

                // Maps EventID to a combobox position: IDs of 7 and up shift down by 2, so EventID
                // 8 selects position 6, and lower IDs are used as they are.
                int index = (int)(this.EventID >= 7 ? this.EventID - 2 : this.EventID);
                // If that position is already selected, no SelectionChanged fires, so the flag
                // stays true. Otherwise the flag is cleared so the coming event is skipped.
                bManualSelection = this.combox.SelectedIndex == index;
                this.combox.SelectedIndex = index;

                //restore combobox focus
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    Keyboard.Focus(combox);
                }), System.Windows.Threading.DispatcherPriority.Render);

                return;
            }
        }
        private void PrvKeyDown_texbox(object sender, KeyEventArgs e)
        {
            // Every key is marked handled so it is never typed. Instead, the box text is replaced
            // with what MacrosUtil.GetCharFromVirtualKey gives for the last key pressed.
            e.Handled = true;

            Key key = e.Key;

            // WPF reports Key.System for Alt combinations and F10 and puts the real key in
            // SystemKey.
            if (e.Key == Key.System)
            {
                key = e.SystemKey;
            }

            this.texbox.Text = MacrosUtil.GetCharFromVirtualKey(key, 0, "");
        }

        private void texbox_LostFocus(object sender, RoutedEventArgs e)
        {
            this.texblk.Visibility = Visibility.Visible;
            this.texbox.Visibility = Visibility.Collapsed;
            this.texblk.Text = this.texbox.Text;
            // An empty box commits nothing. Otherwise the shown text is converted back to a key
            // index and reported with the current EventID as the old value.
            if (!string.IsNullOrEmpty(this.texblk.Text))
            {
                uint keyIndex = (uint)MacrosUtil.GetKeyIndexFromDisplayChar(this.texblk.Text, 0u, "");
                RoutedPropertyChangedEventArgs<uint> changedArgs = new RoutedPropertyChangedEventArgs<uint>(this.EventID, keyIndex);
                this.EventIDChanged(this, changedArgs);
            }
        }

        private void TextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            if (e.Key == Key.Return)
            {
                // Enter commits through the lost-focus path, which never reads its args.
                this.texbox_LostFocus(sender, null);
            }
        }

        /// <summary>
        /// Handles a user pick. This is the inverse of the mapping in texblk_MouseDown: positions
        /// 0-4 stay as they are and positions 5 and up add 2, so position 6 gives button index 8.
        /// </summary>
        private void sel_comboxMouseButton(object sender, SelectionChangedEventArgs e)
        {
            if (bManualSelection == false)
            {
                bManualSelection = true;
                return;
            }

            uint buttonIndex = (uint)combox.SelectedIndex;
            if (combox.SelectedIndex >= 5)
            {
                buttonIndex = buttonIndex + 2;
            }

            this.texblk.Text = MacrosUtil.GetButtonNameFromIndex((CTHIDRpALibrary.CTMOUSE_ButtonIndex)(int)buttonIndex);
            this.texblk.Visibility = Visibility.Visible;
            this.combox.Visibility = Visibility.Collapsed;

            RoutedPropertyChangedEventArgs<uint> changedArgs = new RoutedPropertyChangedEventArgs<uint>(EventID, buttonIndex);
            this.EventIDChanged(this, changedArgs);
        }

        /// <summary>
        /// Commits the current selection without checking bManualSelection, so EventIDChanged is
        /// raised even when the selection matches EventID.
        /// </summary>
        private void close_comboxMouseButton(object sender, EventArgs e)
        {
            uint buttonIndex = (uint)combox.SelectedIndex;
            if (combox.SelectedIndex >= 5)
            {
                buttonIndex = buttonIndex + 2;
            }

            this.texblk.Text = MacrosUtil.GetButtonNameFromIndex((CTHIDRpALibrary.CTMOUSE_ButtonIndex)(int)buttonIndex);
            this.texblk.Visibility = Visibility.Visible;
            this.combox.Visibility = Visibility.Collapsed;

            RoutedPropertyChangedEventArgs<uint> changedArgs = new RoutedPropertyChangedEventArgs<uint>(EventID, buttonIndex);
            this.EventIDChanged(this, changedArgs);
        }

        /// <summary>
        /// Applies the same mapping and display switch as the other combobox handlers but raises no
        /// event, so losing focus alone reports nothing.
        /// </summary>
        private void combox_LostFocus(object sender, RoutedEventArgs e)
        {
            uint buttonIndex = (uint)combox.SelectedIndex;
            if (combox.SelectedIndex >= 5)
            {
                buttonIndex = buttonIndex + 2;
            }

            this.texblk.Text = MacrosUtil.GetButtonNameFromIndex((CTHIDRpALibrary.CTMOUSE_ButtonIndex)(int)buttonIndex);
            this.combox.Visibility = Visibility.Collapsed;
            this.texblk.Visibility = Visibility.Visible;
        }
    }



}
