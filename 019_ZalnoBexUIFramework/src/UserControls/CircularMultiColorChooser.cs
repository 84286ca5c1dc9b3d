/*
 * Edits one entry of a bound list of colors at a time. A view element bound to ClickedCommand
 * passes the mouse event; ColorClicked reads the clicked Path's Tag as an index, opens a
 * ColorPickerDialog seeded with that entry, and on acceptance stores the new color at that index.
 * The external Command is then executed with the control, the index and the new color.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Media;
using ZalnoBex.UI.Framework.ViewModels;
using System.Collections.ObjectModel;

namespace ZalnoBex.UI.Framework.UserControls
{
        public class CircularMultiColorChooser : UserControl
        {
            public static readonly DependencyProperty SelectedColorsProperty = DependencyProperty.Register("SelectedColors", typeof(ObservableCollection<Color>), typeof(CircularMultiColorChooser),
                new PropertyMetadata(new PropertyChangedCallback(Changed)));

            public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(CircularMultiColorChooser),
                new UIPropertyMetadata(null, new PropertyChangedCallback(Changed)));

            public CircularMultiColorChooser()
            {
                // ClickedCommand is set once here; the view triggers it, while Command is the
                // caller-supplied hook fired after an edit.
                ClickedCommand = new RelayCommand(new Action<object>(ColorClicked));
            }

            public ObservableCollection<Color> SelectedColors
            {
                get { return (ObservableCollection<Color>)GetValue(SelectedColorsProperty); }
                set { SetValue(SelectedColorsProperty, value); }
            }

            private static void Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {

            }

            public ICommand ClickedCommand { get; set; }

            /// <summary>
            /// Expects the parameter to be a MouseButtonEventArgs whose Source is a Path; any other
            /// parameter makes the casts throw.
            /// </summary>
            private void ColorClicked(object param)
            {
                var path = (Path)((MouseButtonEventArgs)param).Source;
                // The Tag must convert to an integer that is a valid index into SelectedColors,
                // e.g. Tag "2" edits the third color.
                int colorIndex = Convert.ToInt32(path.Tag);
                Color startingColor = this.SelectedColors[colorIndex];
                ColorPickerDialog colorPickerDialog = new ColorPickerDialog
                {
                    StartingColor = startingColor,
                    Owner = Application.Current.MainWindow
                };
                bool? dialogResult = colorPickerDialog.ShowDialog();
                if (dialogResult.HasValue && dialogResult.Value)
                {
                    // Replacing by index raises the ObservableCollection's Replace notification,
                    // so bindings to the collection see the change.
                    this.SelectedColors[colorIndex] = colorPickerDialog.SelectedColor;
                    this.SelectedColors = this.SelectedColors;
                // Sits inside the acceptance branch, so a cancelled dialog changes nothing and
                // executes no command.
                if (Command != null)
                    Command.Execute(new MultiColorChooserEventArgs(this, colorIndex, colorPickerDialog.SelectedColor));
            }
            }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Same pattern as the single-color chooser: CallerMemberName supplies the property name
        /// for PropertyChanged.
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
        }
}
