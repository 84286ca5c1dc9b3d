/*
 * A multi-color chooser in which each clickable Path maps, through its Tag, to one entry of the
 * SelectedColors collection. ClickedCommand, created in the constructor, receives the mouse event
 * and reads the clicked Path's Tag as the index. It then opens a ColorPickerDialog seeded with
 * that entry. Only when the dialog is accepted does it replace the entry in place, reassign
 * SelectedColors, and run the bound Command with a MultiColorChooserEventArgs carrying the index
 * and new color. SelectedColors has no default, so it must be set before any Path is clicked.
 */
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.Views;
using ZalnoBex.UI.Framework.UserControls;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Talrerio.SXFiConnect.SX.Views
{
    /// <summary>
    /// Interaction logic for CircularMultiColorChooser.xaml
    /// </summary>
    public partial class CircularMultiColorChooser : UserControl
    {
        #region DependencyProperty

        /// <summary>
        /// Registered without a default value, so the property stays null until a collection is
        /// bound or assigned.
        /// </summary>
        public static readonly DependencyProperty SelectedColorsProperty = DependencyProperty.Register("SelectedColors", typeof(ObservableCollection<Color>), typeof(CircularMultiColorChooser),
            new PropertyMetadata(new PropertyChangedCallback(Changed)));

        #endregion

        public ObservableCollection<Color> SelectedColors
        {
            set
            {
                SetValue(SelectedColorsProperty, value);
            }
            get
            {
                return (ObservableCollection<Color>)GetValue(SelectedColorsProperty);
            }
        }

        public CircularMultiColorChooser()
        {
            InitializeComponent();
            // ClickedCommand is a plain CLR property set once here; RelayCommand forwards its
            // parameter to ColorClicked, so whatever invokes it must pass the mouse event args
            // that ColorClicked expects.
            ClickedCommand = new RelayCommand(ColorClicked);
        }

        /// <summary>
        /// Common callback for body properties change
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public ICommand ClickedCommand { get; set; }

        private void ColorClicked(object param)
        {
            // The parameter must be a MouseButtonEventArgs whose Source is a Path whose Tag
            // converts to an int; for example, a Tag of "2" selects SelectedColors[2], the third
            // color. A Tag outside 0 to Count−1 makes the indexer throw
            // ArgumentOutOfRangeException.
            int ColorIndex = Convert.ToInt32(((Path)(((MouseButtonEventArgs)param).Source)).Tag);
            Color SelectedColor = SelectedColors[ColorIndex];

            ColorPickerDialog CPD = new ColorPickerDialog();
            CPD.StartingColor = SelectedColor;           
            CPD.Owner = Application.Current.MainWindow;
            bool? dlgResult = CPD.ShowDialog();
            if (dlgResult.HasValue && dlgResult.Value == true)
            {
                // Assigning through the indexer replaces the item, so the ObservableCollection
                // raises a Replace CollectionChanged notification for that index.
                SelectedColors[ColorIndex] = CPD.SelectedColor;
                SelectedColors = SelectedColors; //Fire change;

                // Execute the command.
                if (Command != null)
                {
                    // Unlike the single-color chooser, the command runs only after an accepted
                    // dialog, and it carries the index and new color rather than the whole
                    // collection.
                    Command.Execute(new MultiColorChooserEventArgs(this, ColorIndex, CPD.SelectedColor));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets the dependency property first and then raises PropertyChanged with the caller's
        /// member name, matching the helper in the single-color chooser.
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

        /// <summary>
        /// Command is optional; when it is null, an accepted change only updates SelectedColors.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command",
            typeof(ICommand), typeof(CircularMultiColorChooser),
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
    }

    /// <summary>
    /// Describes the arguments of the command being excuted when a color is changed.
    /// </summary>
    public class MultiColorChooserEventArgs
    {
        /// <summary>
        /// Gets the sender <see cref="CircularMultiColorChooser"/> that invokes the command.
        /// </summary>
        /// <accessdesc>accessor=public</accessdesc>
        public CircularMultiColorChooser Sender { get; }

        /// <summary>
        /// Gets the color index being changed.
        /// </summary>
        /// <accessdesc>accessor=public</accessdesc>
        public int ColorIndex { get; }

        /// <summary>
        /// Gets the new color.
        /// </summary>
        /// <accessdesc>accessor=public</accessdesc>
        public System.Windows.Media.Color NewColor { get; }


        /// <summary>
        /// The get-only properties are fixed here, so a handler sees the chooser that fired, the
        /// Tag index that was clicked, and the color accepted in that dialog.
        /// </summary>
        public MultiColorChooserEventArgs(CircularMultiColorChooser sender, int colorIndex, System.Windows.Media.Color newColor)
        {
            ColorIndex = colorIndex;
            Sender = sender;
            NewColor = newColor;
        }
    }
}
