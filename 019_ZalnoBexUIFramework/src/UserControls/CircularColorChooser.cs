/*
 * Shows a single color and, when the control is clicked, opens a ColorPickerDialog seeded with
 * that color and owned by the main window. An accepted dialog writes the picked color back into
 * Color, which also raises PropertyChanged. After the dialog closes, the bound Command, if any, is
 * executed with the control and its current color.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

namespace ZalnoBex.UI.Framework.UserControls
{
        public class CircularColorChooser : UserControl
        {
            public static readonly DependencyProperty ColorProperty =
                DependencyProperty.Register("Color", typeof(Color), typeof(CircularColorChooser), new PropertyMetadata(Colors.Red, Changed));

            public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(CircularColorChooser),
                new UIPropertyMetadata(null, new PropertyChangedCallback(Changed)));

            /// <summary>
            /// Any mouse button release anywhere on the control opens the dialog.
            /// </summary>
            public CircularColorChooser()
            {
                this.MouseUp += Path_MouseUp;
            }

            public Color Color
            {
                get
                {
                    return (Color)GetValue(ColorProperty);
                }
                set
                {
                    SetValueDp(ColorProperty, value);
                }
            }

            private static void Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
            }

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// CallerMemberName fills in the calling property's name, so setting Color raises
            /// PropertyChanged with "Color".
            /// </summary>
            private void SetValueDp(DependencyProperty property, object value, [CallerMemberName] string p = null)
            {
                SetValue(property, value);
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(p));
            }

            public ICommand Command
            {
                get { return (ICommand)GetValue(CommandProperty); }
                set { SetValue(CommandProperty, value); }
            }

            /// <summary>
            /// Runs modally: ShowDialog blocks until the user closes the picker.
            /// </summary>
            private void Path_MouseUp(object sender, MouseButtonEventArgs e)
            {
                Color selectedColor = Color;
                ColorPickerDialog colorPickerDialog = new ColorPickerDialog
                {
                    StartingColor = selectedColor,
                    Owner = Application.Current.MainWindow
                };
                bool? dialogResult = colorPickerDialog.ShowDialog();
                // ShowDialog returns a nullable bool, and only a true result replaces the color;
                // false or null leave it unchanged.
                if (dialogResult.HasValue && dialogResult.Value)
                {
                    Color = colorPickerDialog.SelectedColor;
                }
                // The command runs whether or not the dialog was accepted, so a cancelled pick
                // still executes it with the unchanged color.
                if (Command != null)
                Command.Execute(new ColorChooserEventArgs(this, Color));
            }
        }
}
