/*
 * WPF Slider base that adds a FormattedValue text for subclasses to fill, an IsSelected flag and a
 * RepeatButtonVisibility value. Changing IsSelected calls the virtual
 * UpdateRepeatButtonVisibility, which subclasses override to add their own rules.
 */
using ZalnoBex.UI.Framework.Utils;
using System.Windows;
using System.Windows.Controls;

namespace ZalnoBex.UI.Framework.ViewModels.Calibration
{
    public class FormattedStringValueSlider : Slider
    {
        /// <summary>
        /// Shows "0" until a subclass writes its own text.
        /// </summary>
        private static readonly DependencyProperty FormattedValueProperty = DependencyProperty.Register("FormattedValue", typeof(string), typeof(FormattedStringValueSlider), new UIPropertyMetadata("0"));

        public string FormattedValue
        {
            get => (string)GetValue(FormattedValueProperty);
            set => SetValue(FormattedValueProperty, value);
        }

        /// <summary>
        /// Has no change callback and is written through UpdateRepeatButtonVisibility. Its Hidden
        /// default matches IsSelected starting as false.
        /// </summary>
        private static readonly DependencyProperty RepeatButtonVisibilityProperty = DependencyProperty.Register("RepeatButtonVisibility", typeof(Visibility), typeof(FormattedStringValueSlider), new UIPropertyMetadata(Visibility.Hidden));



        /// <summary>
        /// Every IsSelected change recomputes the repeat-button visibility through the virtual
        /// method.
        /// </summary>
        private static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(FormattedStringValueSlider), new UIPropertyMetadata(new PropertyChangedCallback(OnIsSelectedChanged)));
        private static void OnIsSelectedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            FormattedStringValueSlider slider = obj as FormattedStringValueSlider;
            slider?.UpdateRepeatButtonVisibility();
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public Visibility RepeatButtonVisibility
        {
            get => (Visibility)GetValue(RepeatButtonVisibilityProperty);
            set => SetValue(RepeatButtonVisibilityProperty, value);
        }

        /// <summary>
        /// Visible only while selected.
        /// </summary>
        public virtual void UpdateRepeatButtonVisibility()
        {
            RepeatButtonVisibility = IsSelected ? Visibility.Visible : Visibility.Hidden;
        }
    }
}
