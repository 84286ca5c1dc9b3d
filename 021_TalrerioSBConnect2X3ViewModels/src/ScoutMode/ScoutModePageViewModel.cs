/*
 * Scout-mode page view model that keeps one availability handler attached to whichever scout
 * master feature is assigned. It turns that feature's availability updates into a change
 * notification for IsSCoutAvailable.
 */
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.CMDViewModels.ScoutMode;
using ZalnoBex.UI.Framework.ViewModels.FeatureGroup;

namespace Talrerio.SBConnect2.X3.ViewModels.ScoutMode
{
    public class ScoutModePageViewModel : BaseScoutModePageViewModel
    {
        private Feature scoutMasterFeature;
        public override Feature SCoutMasterFeature
        {
            get
            {
                return scoutMasterFeature;
            }

            set
            {
                // The old feature is detached before it is replaced. Assigning null clears the
                // field without raising a property change.
                if (scoutMasterFeature != null)
                {
                    scoutMasterFeature.UpdateFeatureAvailabilityHandler -= UpdateFeatureAvailability;
                }

                scoutMasterFeature = value;

                if (scoutMasterFeature != null)
                {
                    scoutMasterFeature.UpdateFeatureAvailabilityHandler += UpdateFeatureAvailability;
                    RaisePropertyChanged(() => SCoutMasterFeature);
                }
            }
        }

        public ScoutModePageViewModel(Device device) : base(device)
        {

        }

        private void UpdateFeatureAvailability()
        {
            RaisePropertyChanged(() => IsSCoutAvailable);
        }
    }
}
