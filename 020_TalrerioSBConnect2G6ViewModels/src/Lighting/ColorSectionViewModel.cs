/*
 * Bindable color holders: ColorSwatch is a plain property bag, while ColorSectionViewModel raises
 * change notification only when the assigned color differs.
 */
using System.Windows.Media;
using GalaSoft.MvvmLight;

namespace Talrerio.SBConnect2.G6.ViewModels.Lighting
{
    public class ColorSwatch
    {
        public Color Color { get; set; }
    }

    public class ColorSectionViewModel : ViewModelBase
    {
       private Color _Color;

        public Color Color
        {
            get
            {
                return _Color;
            }
            set
            {
                if (value != _Color)
                {
                    _Color = value;
                    RaisePropertyChanged(() => Color);
                }
            }
        }
    }
}
