/*
 * Supplies this device's SBX page: a localized disabled-info text, IsX3HPLineOut fixed to false,
 * and this application's AcousticEnginePageViewModel as its acoustic engine page.
 */
using ZalnoBex.UI.Framework.CMDViewModels.SBX;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.SBConnect2.AE9.ViewModels.SBX
{
    public class SBXPageViewModel : BaseSBXPageViewModel
    {
        public override string SBXDisabledInfo
        {
            get
            {
                // The localized resFeatureDisabledInfo text with "SBX" placed into its {0} slot.
                return string.Format(Utility.GetLocalizedValue<string>("resFeatureDisabledInfo"), "SBX");
            }
        }

        public override bool IsX3HPLineOut => false;

        public SBXPageViewModel(Device device) : base(device)
        {
        }

        protected override void InitAEPageViewModel()
        {
            AcousticEnginePageViewModel = new AcousticEnginePageViewModel(device);
        }
    }
}
