/*
 * Contract for switching advanced mode on or off asynchronously.
 */
namespace Talrerio.App.Features.WFHCommsKit.ViewModels
{
    using System.Threading.Tasks;

    public interface IWFHEnvironmentAdvancedFeatureViewModel
    {
        Task SetAdvancedModeAsync(bool isAdvancedMode);
    }
}
