/*
 * Holds the display data for one speaker configuration card. Only CardBgColor raises a change
 * notification; changes to ImageSource, Name or ConfigId after binding do not refresh the view.
 */
using System.Windows.Media;
using GalaSoft.MvvmLight;

namespace ZalnoBex.AE5.ViewModels.Setup
{
    public class SpeakerConfigItemViewModel : ViewModelBase
    {
        private Color cardBgColor;
        public Color CardBgColor
        {
            get { return cardBgColor; }
            set
            {
                cardBgColor = value;
                RaisePropertyChanged(() => CardBgColor);
            }
        }

        public ImageSource ImageSource { get; set; }

        public string Name { get; set; }

        public string ConfigId { get; set; }

        public SpeakerConfigItemViewModel(Color cardBgColor, ImageSource imageSource, string name)
        {
            CardBgColor = cardBgColor;
            ImageSource = imageSource;
            Name = name;
        }
    }
}
