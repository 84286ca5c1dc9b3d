/*
 * An item view model holding an image, a display name, an optional name resource key and a config
 * id; its plain auto-properties raise no change notifications, so bindings do not see later
 * assignments.
 */
using GalaSoft.MvvmLight;
using System.Windows.Media;

namespace ZalnoBex.UI.Framework.CMDViewModels.Audio
{
    public class BaseSpeakerConfigItemViewModel : ViewModelBase
    {
        public ImageSource ImageSource { get; set; }
        public string NameResource { get; set; }
        public string Name { get; set; }
        public string ConfigId { get; set; }

        /// <summary>
        /// Leaves NameResource as an empty string, and neither constructor sets ConfigId.
        /// </summary>
        public BaseSpeakerConfigItemViewModel(ImageSource imageSource, string name)
            : this(imageSource, name, "")
        {
        }

        public BaseSpeakerConfigItemViewModel(ImageSource imageSource, string name, string nameResource)
        {
            this.ImageSource = imageSource;
            this.Name = name;
            this.NameResource = nameResource;
        }
    }
}
