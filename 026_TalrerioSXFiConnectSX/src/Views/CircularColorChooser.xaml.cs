/*
 * A clickable color swatch that lets the user pick one color. Releasing a mouse button over the
 * control opens a ColorPickerDialog seeded with the current Color. If the user accepts, the chosen
 * color is stored back into the Color dependency property, and then the bound Command runs. Color
 * writes go through SetValueDp, so each assignment also raises PropertyChanged named after the
 * calling property.
 */
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.Views;
using ZalnoBex.UI.Framework.UserControls;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Talrerio.SXFiConnect.SX.Views
{
    /// <summary>
    /// Interaction logic for CircularColorChooser.xaml
    /// </summary>
    public partial class CircularColorChooser : UserControl
    {
        #region DependencyProperty

        /// <summary>
        /// Registers Color with a default of Colors.Red, so a chooser with nothing bound starts red
        /// and its dialog opens seeded with red.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(CircularColorChooser),
            new PropertyMetadata(Colors.Red, new PropertyChangedCallback(Changed)));

        #endregion

        public Color Color
        {
            set
            {
                // SetValueDp picks up "Color" as the caller member name, so PropertyChanged
                // listeners get the property name without it being passed here.
                SetValueDp(ColorProperty, value);
            }
            get
            {
                return (Color)GetValue(ColorProperty);
            }
        }

        public CircularColorChooser()
        {
            InitializeComponent();
            // Handling MouseUp on the control itself, rather than on one inner shape, means a
            // release over any of its content opens the dialog.
            this.MouseUp += new MouseButtonEventHandler(Path_MouseUp);
        }


        /// <summary>
        /// Common callback for body properties change
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only after the dependency property is set, so handlers read the
        /// new value; p defaults to the calling member's name through CallerMemberName.
        /// </summary>
        private void SetValueDp(DependencyProperty property, object value,
            [System.Runtime.CompilerServices.CallerMemberName] string p = null)
        {
            SetValue(property, value);
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(p));
            }
        }

        #region Command DependencyProperty

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command",
            typeof(ICommand), typeof(CircularColorChooser),
            new UIPropertyMetadata(default(ICommand), new PropertyChangedCallback(Changed)));

        /// <summary>
        /// Color change command to be excuted.
        /// </summary>
        ///  <accessdesc>get:accessor=public;set:accessor=public</accessdesc>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        #endregion

        private void Path_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ColorPickerDialog CPD = new ColorPickerDialog();
            CPD.StartingColor = this.Color;           
            CPD.Owner = Application.Current.MainWindow;
            bool? dlgResult = CPD.ShowDialog();
            // ShowDialog returns a nullable bool, and only an explicit true keeps the picked
            // color, so cancelling or closing the dialog leaves Color unchanged.
            if (dlgResult.HasValue && dlgResult.Value == true)
            {
                Color = CPD.SelectedColor;
            }

            // Execute the command.
            if (Command != null)
            {
                // This runs whether or not the dialog was accepted, so after a cancel the command
                // still receives the current, unchanged color.
                Command.Execute(new ColorChooserEventArgs(this, this.Color));
            }
        }
    }
}
