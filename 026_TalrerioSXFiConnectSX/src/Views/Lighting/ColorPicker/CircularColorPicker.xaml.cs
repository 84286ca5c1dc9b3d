/*
 * Implements a circular hue/saturation picker. The marker's angle around the centre gives the hue,
 * its distance from the centre gives the saturation, and the Brightness property (0..100) gives
 * the value. Mouse input and the Hue, Saturation and Brightness setters store a position in x and
 * y and call UpdateWithHSV, which builds the Color and moves the marker. Setting Color from
 * outside runs UpdateWithColor, which goes the other way, from colour to marker and HSV
 * properties. The changedInternally flag keeps a colour produced by UpdateWithHSV from being
 * turned back into a marker position.
 */
using System;
using System.Linq;
using System.Windows.Media;
using ZalnoBex.UI.Framework.Views.Lighting.ColorPicker;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace Talrerio.SXFiConnect.SX.Views.Lighting.ColorPicker
{
    /// <summary>
    /// Interaction logic for CircularColorPicker.xaml
    /// </summary>
    public partial class CircularColorPicker
    {
        /// <summary>
        /// Last pointer or marker position in control coordinates, with the wheel centred at
        /// (Height / 2, Height / 2).
        /// </summary>
        double x, y;
        /// <summary>
        /// Set only around the Color write in UpdateWithHSV, so the Color callback skips
        /// UpdateWithColor for that write.
        /// </summary>
        bool changedInternally;

        /// <summary>
        /// All four properties share one change callback, but it acts only on Brightness and Color.
        /// Hue and Saturation react only through their CLR setters.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(CircularColorPicker), new UIPropertyMetadata(Colors.White, PropertyChanged));
        public static readonly DependencyProperty HueProperty = DependencyProperty.Register("Hue", typeof(double), typeof(CircularColorPicker), new UIPropertyMetadata(0.0, PropertyChanged));
        public static readonly DependencyProperty SaturationProperty = DependencyProperty.Register("Saturation", typeof(double), typeof(CircularColorPicker), new UIPropertyMetadata(0.0, PropertyChanged));
        public static readonly DependencyProperty BrightnessProperty = DependencyProperty.Register("Brightness", typeof(double), typeof(CircularColorPicker), new UIPropertyMetadata(0.0, PropertyChanged));

        public event ColorChangedHandler ColorChanged;

        public CircularColorPicker()
        {
            InitializeComponent();
            // The registered default is 0, so this change runs the Brightness callback as well as
            // the setter, and the wheel starts at full value.
            Brightness = 100;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            MouseMove += new MouseEventHandler(OnMouseMove);
            MouseLeave += new MouseEventHandler(OnMouseLeave);
            // The preview event is used so that a press is seen even if a child element handles it
            // first.
            PreviewMouseLeftButtonDown += new MouseButtonEventHandler(OnMouseLeftButtonDown);
            MouseLeftButtonUp += new MouseButtonEventHandler(OnMouseLeftButtonUp);
            Focusable = true;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // The marker follows the pointer only while the left button is held.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (sender is UserControl)
                {
                    UserControl c = (UserControl)sender;
                    x = e.GetPosition(c).X;
                    y = e.GetPosition(c).Y;
                    UpdateWithHSV();
                }
            }
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the control mid-drag still updates, and UpdateWithHSV pulls an outside point
            // back onto the rim.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (sender is UserControl)
                {
                    UserControl c = (UserControl)sender;
                    x = e.GetPosition(c).X;
                    y = e.GetPosition(c).Y;
                    UpdateWithHSV();
                }
            }
        }

        private static double DegreeToRadian(double angle)
        {
            return Math.PI * angle / 180.0;
        }

        private static double RadianToDegree(double angle)
        {
            return angle * (180.0 / Math.PI);
        }


        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is UserControl)
            {
                UserControl c = (UserControl)sender;
                x = e.GetPosition(c).X;
                y = e.GetPosition(c).Y;
                UpdateWithHSV();
            }
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is UserControl)
            {
                UserControl c = (UserControl)sender;
                x = e.GetPosition(c).X;
                y = e.GetPosition(c).Y;
                UpdateWithHSV();
            }
        }

        private void UpdateWithHSV(bool left = false)
        {
            // Converts Brightness from 0..100 to the 0..1 value HSVToRGB expects.
            double val = (Brightness / 100);
            // The radius. This assumes a square control whose wheel fills its height.
            double size = Height / 2;
            // Position relative to the centre, scaled so the rim is at 1 and clamped to -1..1 on
            // each axis.
            double x2 = Math.Max(Math.Min((x - size) / size, 1), -1);
            double y2 = Math.Max(Math.Min((y - size) / size, 1), -1);
            double magnitude = 1;
            if (!left)
            {
                magnitude = Math.Sqrt(Math.Pow(x2, 2) + Math.Pow(y2, 2));
            }
            double realMag = magnitude;
            // Saturation is capped at 1 outside the circle, and realMag is kept to find the angle
            // and to pull the marker back onto the rim.
            magnitude = Math.Min(1, magnitude);
            // At the exact center, realMag is 0 and the vector stays (0, 0). Acos then gives 90
            // degrees, but saturation is 0 there anyway.
            double xn = realMag > 0 ? x2 * (1 / realMag) : x2;
            // Unit direction vector, used only to find the angle.
            double yn = realMag > 0 ? y2 * (1 / realMag) : y2;
            // Acos alone gives 0 to 180 degrees, and the branches below reflect points above the
            // centre, where screen y is negative. Example: xn = -0.6, yn = -0.8 gives 126.87,
            // which becomes 233.13. With y pointing down, hue grows clockwise on screen.
            double angle = RadianToDegree(Math.Acos(xn));
            if (xn < 0 && yn < 0)
            {
                angle = 180 - angle + 180;
            }
            else if (xn > 0 && yn < 0)
            {
                angle = 360 - angle;
            }
            Color col = ColorUtility.HSVToRGB(angle, magnitude, val);
            // Fades the wheel image to match the brightness.
            Image.Opacity = val;
            changedInternally = true;
            // The callback fires ColorChanged and clears the flag itself.
            SetValue(CircularColorPicker.ColorProperty, col);
            changedInternally = false;
            // Points outside the circle are scaled back onto the rim, and points inside are
            // unchanged. Example: size 100 and x2 = y2 = 0.9 give realMag ≈ 1.273, so x and y
            // become about 170.7.
            x = (x2 / Math.Max(realMag, 1) * size) + size;
            y = (y2 / Math.Max(realMag, 1) * size) + size;
            Canvas.SetLeft(pickerTarget, x - pickerTarget.Width / 2);
            Canvas.SetTop(pickerTarget, y - pickerTarget.Height / 2);
        }

        private void UpdateWithColor(Color color)
        {
            // Takes the channels from 0 to 255 and returns hue in degrees, saturation from 0 to 1
            // and value from 0 to 1.
            double[] hsv = ColorUtility.RGBToHSV(color.R, color.G, color.B);
            double angle = hsv[0];

            if (angle < 0)
            {
                angle += 360;
            }
            double mag = hsv[1];
            double size = Height / 2;
            double cosAngle = Math.Cos(DegreeToRadian(angle));
            double sinAngle = Math.Sin(DegreeToRadian(angle));
            // Polar to Cartesian, using the same clockwise-from-right layout that UpdateWithHSV
            // reads.
            double xs = cosAngle * mag;
            double ys = sinAngle * mag;

            x = (xs * size) + size;
            y = (ys * size) + size;
            Canvas.SetLeft(pickerTarget, x - pickerTarget.Width / 2);
            Canvas.SetTop(pickerTarget, y - pickerTarget.Height / 2);

            // SetValue bypasses the Hue and Saturation setters, so the marker is not moved again.
            SetValue(CircularColorPicker.HueProperty, angle);
            SetValue(CircularColorPicker.SaturationProperty, mag);
            // If the value differs, the Brightness callback runs UpdateWithHSV, which rebuilds
            // Color from the new marker and brightness and raises ColorChanged.
            SetValue(CircularColorPicker.BrightnessProperty, hsv[2] * 100);
        }

        public Color Color
        {
            get
            {
                return (Color)GetValue(ColorProperty);
            }
            set
            {
                // Equal values are ignored. SetValue runs the callback, which already calls
                // UpdateWithColor, so the call below repeats the same placement. Bindings set the
                // property without this setter and rely on the callback alone.
                if (Color != value)
                {
                    SetValue(CircularColorPicker.ColorProperty, value);
                    UpdateWithColor(value);
                }
            }
        }

        public double Brightness
        {
            get
            {
                return (double)GetValue(BrightnessProperty);
            }
            set
            {
                if (Brightness != value)
                {
                    // The callback also runs UpdateWithHSV for this change.
                    SetValue(CircularColorPicker.BrightnessProperty, value);
                    UpdateWithHSV();
                }
            }
        }

        public double Saturation
        {
            get
            {
                return (double)GetValue(SaturationProperty);
            }
            set
            {
                if (Saturation != value)
                {
                    SetValue(CircularColorPicker.SaturationProperty, value);
                    // The marker must move before UpdateWithHSV reads x and y to build the colour.
                    MoveToHueSaturation();
                    UpdateWithHSV();
                }
            }
        }

        public double Hue
        {
            get
            {
                return (double)GetValue(HueProperty);
            }
            set
            {
                if (Hue != value)
                {
                    SetValue(CircularColorPicker.HueProperty, value);
                    MoveToHueSaturation();
                    UpdateWithHSV();
                }
            }
        }

        private void MoveToHueSaturation()
        {
            double size = Height / 2;
            // Places the marker at the hue angle and the saturation radius. Example: Hue 90,
            // Saturation 0.5 and size 100 give (100, 150), which is straight below the centre.
            x = (Math.Cos(DegreeToRadian(Hue)) * Saturation * size) + size;
            y = (Math.Sin(DegreeToRadian(Hue)) * Saturation * size) + size;
        }


        private static void PropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj as CircularColorPicker is CircularColorPicker)
            {
                CircularColorPicker colorPicker = (CircularColorPicker)obj;
                if (e.Property.Name == "Brightness")
                {                    
                    colorPicker.UpdateWithHSV();
                }
                else if (e.Property.Name == "Color")
                {
                    if (!colorPicker.changedInternally)
                    {
                        colorPicker.UpdateWithColor((Color)e.NewValue);
                    }
                    else
                    {
                        colorPicker.changedInternally = false;
                    }

                    // Raised for every Color change, whether it came from the wheel or from
                    // outside.
                    if (colorPicker.ColorChanged != null)
                    {
                        colorPicker.ColorChanged((Color)e.NewValue);
                    }
                }
            }
        }        
    }
}
