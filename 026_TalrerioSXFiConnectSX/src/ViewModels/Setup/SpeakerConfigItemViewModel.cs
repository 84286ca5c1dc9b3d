/*
 * Holds what one speaker-configuration card shows: a background colour, an image and a name, plus
 * a ConfigId that the constructor does not set. Only CardBgColor raises a change, so later changes
 * to the other properties are not signalled to bindings.
 */
using System;
using System.Windows.Media;
using GalaSoft.MvvmLight;

namespace Talrerio.SXFiConnect.SX.ViewModels.Setup
{
    public class SpeakerConfigItemViewModel : ViewModelBase
    {
        private Color cardBgColor;

        public Color CardBgColor { get
            {
                return cardBgColor;
            }
            set
            {
                cardBgColor = value;
                RaisePropertyChanged(() => CardBgColor);
            }
        }

        public ImageSource ImageSource { get; set; }
        public String Name { get; set; }
        public String ConfigId { get; set; }

        public SpeakerConfigItemViewModel(Color cardBgColor, ImageSource imageSource, String name)
        {
            this.CardBgColor = cardBgColor;
            this.ImageSource = imageSource;    
            this.Name = name;
        }
    }
}
