using System.Threading.Tasks;
using System.Windows.Input;

namespace Talrerio.App.UI.Framework.ViewModels
{
    public delegate void FeatureSupportedStateChanged(object sender, bool isSupported);

    /// <summary>
    /// A feature page or sub-feature, identified by its feature id and placed by Order.
    /// </summary>
    public interface IFeatureViewModel
    {
        string Id { get; }
        int Order { get; }
        Task OnViewInitialized();
    }

    public interface IToggleFeatureViewModel : IFeatureViewModel
    {
        bool IsEnabled { get; set; }
        ICommand ToggleCommand { get; }
    }

    /// <summary>
    /// A view model whose value analytics reports; SyncSettings re-reads it from the device.
    /// </summary>
    public interface IAnalyticsValueLogger<T>
    {
        Task SyncSettings();
    }
}
