/*
 * Turns pointer input on a circular color wheel into a color. The angle from the center gives the
 * hue, the distance from the center gives the saturation, and Brightness gives the value. The
 * fields x and y hold the marker's center in control pixels and are shared by every path. Mouse
 * handlers and the Hue, Saturation and Brightness setters all go through UpdateWithHSV to compute
 * Color. An outside change to Color goes the other way through UpdateWithColor, which moves the
 * marker and writes Hue, Saturation and Brightness. Every Color change raises ColorChanged and
 * executes Command.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Markup;

namespace ZalnoBex.UI.Framework.Views.Lighting.ColorPicker
{
    /// <summary>
    /// CircularColorPicker.xaml 的互動邏輯
    /// </summary>
    public partial class CircularColorPicker : UserControl
    {
        /// <summary>
        /// Executed from the shared property callback, with the new Color as its parameter.
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// All five properties share one change callback, and it acts only on Brightness and Color.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(CircularColorPicker), 
            new UIPropertyMetadata(null, PropertyChanged));

        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(CircularColorPicker), 
            new UIPropertyMetadata(Colors.White, PropertyChanged));

        public static readonly DependencyProperty HueProperty = DependencyProperty.Register("Hue", typeof(double), typeof(CircularColorPicker), 
            new UIPropertyMetadata(0.0, PropertyChanged));

        public static readonly DependencyProperty SaturationProperty = DependencyProperty.Register("Saturation", typeof(double), typeof(CircularColorPicker), 
            new UIPropertyMetadata(0.0, PropertyChanged));

        public static readonly DependencyProperty BrightnessProperty = DependencyProperty.Register("Brightness", typeof(double), typeof(CircularColorPicker),
            new UIPropertyMetadata(0.0, PropertyChanged));
        
        /// <summary>
        /// Marker center in control pixels. The mouse handlers, MoveToHueSaturation and
        /// UpdateWithColor write it, and UpdateWithHSV reads it.
        /// </summary>
        private double x, y;
        /// <summary>
        /// Marks a Color change made by UpdateWithHSV, so the callback skips converting that color
        /// back to HSV and the marker stays where the pointer put it.
        /// </summary>
        private bool changedInternally;
     

        public CircularColorPicker()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised with the new color for every change of ColorProperty, whatever its source.
        /// </summary>
        public event ColorChangedHandler ColorChanged;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Preview (tunneling) left-button-down lets the picker see presses before child
            // elements handle them.
            MouseMove += OnMouseMove;
            this.MouseLeave += OnMouseLeave;
            this.PreviewMouseLeftButtonDown += OnMouseLeftButtonDown;
            this.MouseLeftButtonUp += OnMouseLeftButtonUp;
            Focusable = true;
        }

        //mouse handling code

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Moving only updates the color while the left button is held, which turns pointer
            // movement into dragging.
            if (e.LeftButton == MouseButtonState.Pressed && sender is UserControl)
            {
                var t = (UserControl)sender;
                x = e.GetPosition(t).X;
                y = e.GetPosition(t).Y;
                UpdateWithHSV(false);
            }
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            // A drag that leaves the control still updates, and UpdateWithHSV clamps the point
            // onto the rim.
            if (e.LeftButton == MouseButtonState.Pressed && sender is UserControl)
            {
                var t = (UserControl)sender;
                x = e.GetPosition(t).X;
                y = e.GetPosition(t).Y;
                UpdateWithHSV(false);
            }
        }

        private static double DegreeToRadian(double angle)
        {
            return (Math.PI * angle) / 180.0;
        }

        private static double RadianToDegree(double angle)
        {
            return angle * (180.0 / Math.PI);
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is UserControl)
            {
                var picker = (UserControl)sender;
                x = e.GetPosition(picker).X;
                y = e.GetPosition(picker).Y;
                UpdateWithHSV(false);
            }
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is UserControl)
            {
                var picker = (UserControl)sender;
                x = e.GetPosition(picker).X;
                y = e.GetPosition(picker).Y;
                UpdateWithHSV(false);
            }
        }

        //update to UI Components
        private void UpdateWithHSV(bool left = false)
        {
            // Brightness is a percentage, so 50 gives a value of 0.5.
            var va = Brightness/100.0;
            // Both axes use Height/2 as the center and radius, so the wheel is a circle of
            // diameter Height at the control's top-left.
            var c = Height/2.0;

            //check if left click is pressed. If so color saturation can not be more than 1
            var dx = Math.Max(Math.Min((x - c)/c, 1), -1.0);
            var dy = Math.Max(Math.Min((y - c)/c, 1), -1.0);
            var sqrtsum = 1.0;
            // When left is true, the distance is fixed at 1, giving full saturation.
            if (!left)
                sqrtsum = Math.Sqrt(Math.Pow(dx, 2.0) + Math.Pow(dy, 2.0));

            var originalsqrtsum = sqrtsum;
            sqrtsum = Math.Min(1.0, sqrtsum);

            // Normalizing to a unit vector lets Acos find the angle; at the exact center the raw
            // zeros are kept.
            var cosinus = originalsqrtsum > 0 ? dx*(1.0/originalsqrtsum) : dx;
            var sinus = originalsqrtsum > 0 ? dy*(1.0/originalsqrtsum) : dy;

            // Acos only covers 0 to 180 degrees, so the negative-y half is mirrored. Example with
            // c=100 and a click at (50,50): dx=dy=-0.5, Acos gives 135, and the result is 225.
            var hueangle = RadianToDegree(Math.Acos(cosinus));
            if (cosinus < 0 && sinus < 0)
                hueangle = 180 - hueangle + 180;
            if (cosinus > 0 && sinus < 0)
                hueangle = 360 - hueangle;

            // The image's opacity shows the brightness, from 0 to 1.
            Image.Opacity = va;
           
            Color newColor;
            newColor = ColorUtility.HSVToRGB(hueangle, sqrtsum, va);

            var oldColor = (Color)GetValue(ColorProperty);
            // Setting the same color again does not fire the callback, so the flag is set only
            // when the color really changes.
            if (oldColor != newColor)
            {
                changedInternally = true;
            }

            SetValue(ColorProperty, newColor);


            // Pulls points beyond the rim back onto it. With c=100 and a point at (200,200), the
            // original distance is 1.414, so the marker lands at about (170.7, 170.7).
            x = dx / Math.Max(originalsqrtsum, 1.0) * c + c;
            y = dy / Math.Max(originalsqrtsum, 1.0) * c + c;
            Canvas.SetLeft(pickerTarget, x - pickerTarget.Width / 2);
            Canvas.SetTop(pickerTarget, y - pickerTarget.Height / 2);
        }

        //update to HSV values
        private void UpdateWithColor(Color color)
        {
            var newColor = ColorUtility.RGBToHSV(color.R, color.G, color.B);
            var hue = newColor[0];
            // Negative hues wrap around; -30 becomes 330.
            if (hue < 0) hue += 360;
            var saturation = newColor[1];

            var h = Height;
            double c = h / 2;

            // Puts the marker at the hue angle and saturation×radius. Hue 90 with saturation 0.5
            // and c=100 gives (100,150), below center because screen y grows downward.
            double cosinus = Math.Cos(DegreeToRadian(hue));
            double sinus = Math.Sin(DegreeToRadian(hue));
            double dx = cosinus * saturation;
            double dy = sinus * saturation;

            x = dx * c + c;
            y = dy * c + c;

            Canvas.SetLeft(pickerTarget, x - pickerTarget.Width / 2);
            Canvas.SetTop(pickerTarget, y - pickerTarget.Height / 2);
            
            // Setting Brightness fires the callback, which runs UpdateWithHSV from the x and y
            // just set.
            SetValue(HueProperty, hue);
            SetValue(SaturationProperty, saturation);
            SetValue(BrightnessProperty, (newColor[2] * 100.0));
        }


        //DependencyProperty
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set
            {
                if (Color != value)
                {
                    SetValue(ColorProperty, value);
                    UpdateWithColor(value);
                }
            }
        }


        public double Brightness
        {
            get {  return  (double)GetValue(BrightnessProperty);}
            set
            {
                if (Brightness != value)
                {
                    SetValue(BrightnessProperty, value);
                    UpdateWithHSV(false);
                }
            }
        }

        public double Saturation
        {
            get { return  (double)GetValue(SaturationProperty);}
            set
            {
                if (Saturation != value)
                {
                    SetValue(SaturationProperty, value);
                    // Hue and Saturation changes that arrive through SetValue or bindings reach
                    // the shared callback, which ignores them; only these CLR setters move the
                    // marker.
                    MoveToHueSaturation();
                    UpdateWithHSV(false);
                }
            }
        }

        public double Hue
        {
            get {  return  (double)GetValue(HueProperty);}
            set
            {
                if (Hue != value)
                {
                    SetValue(HueProperty, value);
                    MoveToHueSaturation();
                    UpdateWithHSV(false);
                }
            }
        }

        /// <summary>
        /// The inverse of UpdateWithHSV's angle math: hue 0 with saturation 1 and c=100 gives
        /// (200,100). It only sets x and y, and the following UpdateWithHSV moves pickerTarget.
        /// </summary>
        private void MoveToHueSaturation()
        {
            var c = Height/2.0;
            x = Math.Cos(DegreeToRadian(Hue)) * Saturation * c + c;
            y = Math.Sin(DegreeToRadian(Hue)) * Saturation * c + c;
        }

        private static void PropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var colorPicker = obj as CircularColorPicker;
            // Properties are told apart by their registered name strings.
            if (e.Property.Name == "Brightness")
            {
                colorPicker?.UpdateWithHSV(false);
            }
            else if (e.Property.Name == "Color")
            {

                // An outside change is converted back to HSV. An internal change only clears the
                // flag so the next outside change is handled.
                if (colorPicker != null && !colorPicker.changedInternally)
                {
                    colorPicker.UpdateWithColor((Color) e.NewValue);
                }
                else
                {
                    if (colorPicker != null) colorPicker.changedInternally = false;
                }

                colorPicker?.ColorChanged?.Invoke((Color) e.NewValue);

                if (colorPicker?.Command != null)
                    colorPicker.Command.Execute((Color) e.NewValue);
            }
        }
    }
}
