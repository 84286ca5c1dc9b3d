/*
 * Backs the voice-detect indicator info dialog. The constructor sets the title and builds
 * ProductImage as a path in the device's product folder, under Images, named
 * ImageVoiceDetectIndicator followed by the device name and .png. ProductImage raises a change
 * notification only when the path changes.
 */
using System.IO;
using Talrerio.App.UI.Framework.Dialogs;
using Talrerio.App.UI.Framework.ViewModels;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Storage;
using GalaSoft.MvvmLight;

namespace Talrerio.App.Features.WFHCommsKit.ViewModels
{
    public class VoiceDetectIndicatorInfoDialogViewModel : DialogViewModel
    {
        private string _ProductImage;

        public string ProductImage
        {
            get => _ProductImage;
            set
            {
                if (_ProductImage != value)
                {
                    _ProductImage = value;
                    RaisePropertyChanged(() => ProductImage);
                }
            }
        }
        public VoiceDetectIndicatorInfoDialogViewModel(IDevice device) : base("/Talrerio.App.Features.WFHCommsKit;component/Views/VoiceDetectIndicatorInfoResources.xaml")
        {
            Title = "VoiceDetectIndicator";
            // The device must not be null, since its DeviceName picks both the product folder and
            // the image file name.
            this.ProductImage = Path.Combine(ProductFolderLocatorFactory.GetFolderLocator().GetProductFolder(device.DeviceName), "Images", "ImageVoiceDetectIndicator" + device.DeviceName + ".png");
        }
    }
}
