/*
 * Keeps a switchable feature's on/off state in the ToggleFeatureViewModel base and one effect
 * value in an inner SingleValueFeatureViewModel, whose Value this class passes through.
 */
using System.Threading.Tasks;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.App.UI.Framework.ViewModels
{
    /// <summary>
    /// A switchable feature with one value; the value is handled by SingleValueViewModelDelegate.
    /// </summary>
    public class SingleValueToggleFeatureViewModel<T> : ToggleFeatureViewModel
    {
        protected IValueToggleFeature valueFeature;

        public SingleValueToggleFeatureViewModel(IDevice device, IValueToggleFeature feature, string effectId, string resourcePath, bool isValueLogged = false)
            : base(device, feature, resourcePath)
        {
            valueFeature = feature;
            // The inner view model gets the same feature object, a null resource path, and the
            // effectId of the one parameter it reads and writes.
            SingleValueViewModelDelegate = new SingleValueFeatureViewModel<T>(device, feature, effectId, null, isValueLogged);
            // Each property change of the inner view model is raised again under the same name, so
            // bindings to this class's Value update too.
            SingleValueViewModelDelegate.PropertyChanged += (s, e) => RaisePropertyChanged(e.PropertyName);
        }

        public SingleValueFeatureViewModel<T> SingleValueViewModelDelegate { get; }

        public T Value
        {
            get => SingleValueViewModelDelegate.Value;
            set => SingleValueViewModelDelegate.Value = value;
        }

        public override async Task OnViewInitialized()
        {
            await base.OnViewInitialized();
            await SingleValueViewModelDelegate.OnViewInitialized();
        }

        public override void OnDispose(bool isDisposing)
        {
            if (isDisposing)
                SingleValueViewModelDelegate.Dispose();
            base.OnDispose(isDisposing);
        }
    }
}
