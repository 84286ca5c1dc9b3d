/*
 * Holds one object in the Data dependency property. As a Freezable it can be declared as a WPF
 * resource and still take bindings, so other bindings can reach Data through it.
 */
using System.Windows;
namespace ZalnoBex.MB.Utilities
{
    public class BindingProxy : Freezable
    {
        #region Overrides of Freezable

        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        #endregion

        public static readonly DependencyProperty DataProperty =
          DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));
        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
    }
}
