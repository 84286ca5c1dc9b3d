using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using GalaSoft.MvvmLight.Command;
using ZalnoBex.UI.Framework.UserControls;

namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// The performance page's circular dial: 019's circular slider with a value text the page writes.
    /// </summary>
    public class CircularModeSliderControl : CircularSliderControl
    {
        private readonly TextBlock valueBlock = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };

        public string ValueText
        {
            get { return valueBlock.Text; }
            set { valueBlock.Text = value; }
        }

        public void SetValueTextFontSize(double size)
        {
            valueBlock.FontSize = size;
        }
    }

    /// <summary>
    /// The lighting pages' speed dial: a circular slider over Minimum1..Maximum1 in Step1 steps, with
    /// the value and unit the page writes and a marker it colours. ValueChanged reports whole values,
    /// ValueChangeCompleted the end of a drag.
    /// </summary>
    public class CircularSliderControlSPeed : UserControl
    {
        /// <summary>While set, ValueToAngle leaves the marker where it is.</summary>
        public static bool NeedToHalt;

        private readonly CircularSliderControl dial = new CircularSliderControl();
        private readonly TextBlock valueBlock = new TextBlock(), unitBlock = new TextBlock();

        public Ellipse EllipseMarker { get; } = new Ellipse { Width = 12, Height = 12 };

        public event RoutedPropertyChangedEventHandler<int> ValueChanged;
        public event EventHandler ValueChangeCompleted;

        public CircularSliderControlSPeed()
        {
            var textPanel = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            textPanel.Children.Add(valueBlock);
            textPanel.Children.Add(unitBlock);
            var grid = new Grid();
            grid.Children.Add(dial);
            grid.Children.Add(EllipseMarker);
            grid.Children.Add(textPanel);
            Content = grid;
            dial.ValueChanged += (s, e) => ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<int>((int)Math.Round(e.OldValue), (int)Math.Round(e.NewValue)));
            dial.Command = new RelayCommand<object>(a => ValueChangeCompleted?.Invoke(this, EventArgs.Empty));
        }

        public double Value1 { get { return dial.Value; } set { dial.Value = value; } }
        public double Minimum1 { get { return dial.Minimum; } set { dial.Minimum = value; } }
        public double Maximum1 { get { return dial.Maximum; } set { dial.Maximum = value; } }
        public int Step1 { get { return dial.Step; } set { dial.Step = value; } }
        public string ValueText { get { return valueBlock.Text; } set { valueBlock.Text = value; } }
        public string UnitText { get { return unitBlock.Text; } set { unitBlock.Text = value; } }
    }

    public static class SliderAngle
    {
        /// <summary>
        /// Redraws the slider's thumb at its value; does nothing while
        /// CircularSliderControlSPeed.NeedToHalt is set.
        /// </summary>
        public static void ValueToAngle(this Slider slider)
        {
            if (!CircularSliderControlSPeed.NeedToHalt) slider.InvalidateVisual();
        }
    }
}
