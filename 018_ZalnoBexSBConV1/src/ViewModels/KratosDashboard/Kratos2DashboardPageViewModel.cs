using Talrerio.Platform.Devices.Models;

namespace ZalnoBex.SBConV1.ViewModels.KratosDashboard
{
    /// <summary>
    /// Kratos 2 dashboard: the profile dashboard, holding the lighting page view model it is given.
    /// </summary>
    public class Kratos2DashboardPageViewModel : Dashboard.DashboardPageViewModel
    {
        public Kratos2DashboardPageViewModel(Device device)
            : base(device)
        {
        }

        public Lighting.LightingPageViewModel LightingPageViewModel { get; set; }

        public void SetLightingPageViewModel(Lighting.LightingPageViewModel lightingPageViewModel)
        {
            LightingPageViewModel = lightingPageViewModel;
        }
    }
}
