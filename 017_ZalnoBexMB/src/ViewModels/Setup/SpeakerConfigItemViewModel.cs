/*
 * Holds the display data for one speaker configuration card: a background color, an image, a name
 * and a configuration id. Only CardBgColor raises change notification, so bindings follow later
 * changes to it but not to the other properties. The constructor leaves ConfigId unset.
 */
using GalaSoft.MvvmLight;
using System.Windows;
using System.Windows.Media;

namespace ZalnoBex.MB.ViewModels.Setup
{
    public class SpeakerConfigItemViewModel : ViewModelBase
    {
        private Color cardBgColor;
        public Color CardBgColor
        {
            get
            {
                return cardBgColor;
            }
            set
            {
                cardBgColor = value;
                RaisePropertyChanged(() => CardBgColor);
            }
        }

        public ImageSource ImageSource
        {
            get;set;
        }

        public string Name { get; set; }

        public string ConfigId { get; set; }

        public SpeakerConfigItemViewModel(Color cardBgColor, ImageSource imageSource, string name)
        {
            this.CardBgColor = cardBgColor;
            this.ImageSource = imageSource;
            this.Name = name;
        }
    }

    
}
