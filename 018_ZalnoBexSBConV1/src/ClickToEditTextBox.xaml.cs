/*
 * A click-to-edit field in which a TextBlock shows the value and, once clicked, a TextBox takes
 * its place for editing. Enter or losing focus commits the trimmed entry to Text and raises
 * ValueChanged with the old and new values. With DigitalInput set, only digits can be typed and
 * every space is dropped on commit.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZalnoBex.SBConV1
{

    public partial class ClickToEditTextBox : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(ClickToEditTextBox), new UIPropertyMetadata());
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register("MaxLength", typeof(int), typeof(ClickToEditTextBox), new UIPropertyMetadata(256));
        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        /// <summary>
        /// When true, PrevTxtInput_texbox rejects non-digit input and texbox_LostFocus strips every
        /// space.
        /// </summary>
        public static readonly DependencyProperty DigitalInputProperty = DependencyProperty.Register("DigitalInput", typeof(bool), typeof(ClickToEditTextBox), new UIPropertyMetadata(false));
        public bool DigitalInput
        {
            get { return (bool)GetValue(DigitalInputProperty); }
            set { SetValue(DigitalInputProperty, value); }
        }

        // Events
        public event RoutedPropertyChangedEventHandler<string> ValueChanged;

        //
        // Methods
        //
        public ClickToEditTextBox()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Commits the edit. For example, with DigitalInput on, "  12 3 " is trimmed to "12 3" and
        /// then becomes "123".
        /// </summary>
        private void texbox_LostFocus(object sender, RoutedEventArgs e)
        {
            string newText = this.texbox.Text.Trim();
            if (this.DigitalInput)
            {
                newText = newText.Replace(" ", "");
            }
            // An empty or all-space entry is not committed. The editor stays open and asks for
            // focus back, queued so it runs after the current focus change ends.
            if (string.IsNullOrEmpty(newText))
            {
                //restore text box focus
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    Keyboard.Focus(texbox);
                }), System.Windows.Threading.DispatcherPriority.Render);
                return;
            }
            this.texblk.Visibility = Visibility.Visible;
            this.texbox.Visibility = Visibility.Collapsed;
            // The args are built before Text is assigned so that OldValue still holds the previous
            // value.
            RoutedPropertyChangedEventArgs<string> changedArgs = new RoutedPropertyChangedEventArgs<string>(this.Text, newText);
            this.Text = newText;
            this.ValueChanged(this, changedArgs);
        }

        private void texblk_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.texblk.Visibility = Visibility.Collapsed;
            this.texbox.Visibility = Visibility.Visible;
            // Focus is queued at Render priority so the box, which has only just been made
            // visible, is laid out before it is focused.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                Keyboard.Focus(texbox);
            }), System.Windows.Threading.DispatcherPriority.Render);
            // Highlight the entire text box text otherwise if user
            // clicks 1-2 times in text box it will mess everything up
            this.texbox.SelectAll();
        }

        private void TextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            if (e.Key == Key.Return)
            {
                // Enter commits through the same path as losing focus. The handler never reads its
                // args, so null is passed.
                this.texbox_LostFocus(sender, null);
            }
        }

        private void PrevTxtInput_texbox(object sender, TextCompositionEventArgs e)
        {
            if (!this.DigitalInput)
            {
                e.Handled = false;
                return;
            }
            // The whole composition is blocked if any character is outside 0-9: "42" passes and
            // "4a" is rejected.
            e.Handled = !ClickToEditTextBox.IsTextAllowed(e.Text);
        }

        private static bool IsTextAllowed(string text)
        {
            // This matches any non-digit, so an empty string counts as allowed.
            Regex regex = new Regex("[^0-9]");
            return !regex.IsMatch(text);
        }
    }
}
