/*
 * Holds color values for the lighting view. ColorSwatch is a bare Color holder, while
 * ColorSectionViewModel raises a Color change notification only when the assigned value differs
 * from the current one.
 */
using System.Windows.Media;
using GalaSoft.MvvmLight;

namespace Talrerio.SBConnect2.AE9.ViewModels.Lighting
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
