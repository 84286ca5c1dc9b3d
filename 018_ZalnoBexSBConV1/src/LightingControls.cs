// Small controls of the keyboard lighting page: the on/off switch, the colour meter whose channel
// weights mix sound-reactive colours, and the speed preview dots.
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ZalnoBex.SBConV1
{
    public class ToggleSwitchControl : ToggleButton
    {
        /// <summary>Sets the state without a Click; enabled decides whether the user may change it.</summary>
        public void SelectionWithoutRaising(bool isOn, bool enabled)
        {
            IsChecked = isOn;
            IsEnabled = enabled;
        }

        public void SelectionWithoutRaisingClick(bool isOn, bool enabled)
        {
            SelectionWithoutRaising(isOn, enabled);
        }
    }

    public class ColorMeterControl : UserControl
    {
        /// <summary>Red, green and blue weights, 1 each until set.</summary>
        public GainsStruct RGBMixer { get; set; } = new GainsStruct(1, 1, 1);
    }

    /// <summary>Four dots placed at Left1 to Left4, width across, redrawn by ResetDots.</summary>
    public class SpeedDotsControl : UserControl
    {
        public double Left1, Left2, Left3, Left4;
        public string Angle1, Angle2, Angle3, Angle4;
        public double width;
        public string Dots;

        public void ResetDots()
        {
            Canvas canvas = new Canvas();
            foreach (double left in new[] { Left1, Left2, Left3, Left4 })
            {
                Ellipse dot = new Ellipse { Width = width, Height = width, Fill = Brushes.White };
                Canvas.SetLeft(dot, left);
                canvas.Children.Add(dot);
            }
            Content = canvas;
        }
    }
}
