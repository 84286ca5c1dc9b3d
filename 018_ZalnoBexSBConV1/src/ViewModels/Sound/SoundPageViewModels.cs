using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.ViewModels;

namespace ZalnoBex.SBConV1.ViewModels.Sound
{
    /// <summary>
    /// The Avenger's sound page: the MB sound page with its scout, acoustic engine, EQ, 3D and
    /// environment tabs.
    /// </summary>
    public class SoundPageViewModel : ZalnoBex.MB.ViewModels.Sound.SoundPageViewModel
    {
        public SoundPageViewModel(Device device)
            : base(device)
        {
        }
    }

    /// <summary>
    /// The Kratos2's sound page: the same tabs as the MB sound page.
    /// </summary>
    public class SBConV1DefaultSoundPageViewModel : ZalnoBex.MB.ViewModels.Sound.SoundPageViewModel
    {
        public SBConV1DefaultSoundPageViewModel(Device device)
            : base(device)
        {
        }
    }

    /// <summary>
    /// The Avenger dashboard's Fentetia tile: a page holding the surround-mode slider.
    /// </summary>
    public class FentetiaPageViewModel : ProductPageViewModel
    {
        public FentetiaViewModel Fentetia { get; } = new FentetiaViewModel();

        public FentetiaPageViewModel(Device device)
            : base(device)
        {
        }
    }
}
