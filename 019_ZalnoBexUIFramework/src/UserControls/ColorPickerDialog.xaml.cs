/*
 * Wraps a colour-picker control, cPicker, in a draggable dialog that also has RGB text boxes and a
 * brightness slider. SelectedColorR, SelectedColorG and SelectedColorB show the picker's colour as
 * decimal strings and write edited channels back to it. The picker's ColorChanged handler
 * refreshes those controls, so both sides stay in step. OK sets a true dialog result and hides the
 * window, while Cancel and closing disable the OK button.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Input;

namespace ZalnoBex.UI.Framework.UserControls
{
    /// <summary>
    /// Interaction logic for ColorPickerDialog.xaml
    /// </summary>
    public partial class ColorPickerDialog
    {


        /// <summary>
        /// Backing field for StartingColor. The picker holds the live colour, which SelectedColor
        /// reads.
        /// </summary>
        Color startingColor;
        public Color StartingColor
        {
            get { return startingColor; }
            set
            {
                {
                    startingColor = value;                    
                    // Pushing the start value into the picker makes it the first SelectedColor
                    // shown.
                    cPicker.Color = startingColor;                
                }                
            }
        }
        public Color SelectedColor
        {
            get
            {
                return cPicker.Color;
            }
        }
        public string SelectedColorR
        {
            get
            {
                // Concatenating with an empty string formats the byte in decimal, so 200 becomes
                // "200".
                return this.SelectedColor.R + "";
            }
            set
            {
                byte temp = this.SelectedColor.R;
                // Text that is not a whole number from 0 to 255, such as "300" or "abc", fails
                // TryParse and leaves the colour unchanged. On success only this channel is
                // replaced, and FromRgb sets alpha to 255.
                if(byte.TryParse(value,out temp))
                {
                    cPicker.Color = Color.FromRgb(temp, this.SelectedColor.G, this.SelectedColor.B);
                }
            }
        }
        public string SelectedColorG
        {
            get
            {
                return this.SelectedColor.G + "";
            }
            set
            {
                byte temp = this.SelectedColor.G;
                if (byte.TryParse(value, out temp))
                {
                    cPicker.Color = Color.FromRgb(this.SelectedColor.R, temp, this.SelectedColor.B);
                }
            }
        }
        public string SelectedColorB
        {
            get
            {
                return this.SelectedColor.B + "";
            }
            set
            {
                byte temp = this.SelectedColor.B;
                if (byte.TryParse(value, out temp))
                {
                    cPicker.Color = Color.FromRgb(this.SelectedColor.R, this.SelectedColor.G, temp);
                }
            }
        }

        public ColorPickerDialog()
        {
            InitializeComponent();
        }

        private void okButtonClicked(object sender, RoutedEventArgs e)
        {
            // In WPF, setting DialogResult on a window shown with ShowDialog ends that call, which
            // then returns true.
            DialogResult = true;
            Hide();
        }

        private void cancelButtonClicked(object sender, RoutedEventArgs e)
        {
            OKButton.IsEnabled = false;
            DialogResult = false;            
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            OKButton.IsEnabled = false;
            base.OnClosing(e);
        }

        private void gridTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragWindow(sender, e);
        }

        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void cPicker_ColorChanged(Color color)
        {
            // UpdateTarget re-reads each binding's source, so the text boxes and the slider show
            // the picker's new colour after it changes.
            RTextBox.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            GTextBox.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            BTextBox.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            BrightnesSlider.GetBindingExpression(Slider.ValueProperty).UpdateTarget();
        }
    }
}
