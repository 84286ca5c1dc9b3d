using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.App.UI.Framework.ViewModels
{
    /// <summary>
    /// A page grouping the sub-features of one device; removed sub-features are disposed.
    /// </summary>
    public class FeatureGroupViewModel : BaseViewModel, IFeatureViewModel
    {
        protected IDevice device;

        public FeatureGroupViewModel(IDevice device, string resourcePath, string featureGroupId) : base(resourcePath, featureGroupId)
        {
            this.device = device;
        }

        public ObservableCollection<IFeatureViewModel> SubFeatureViewModels { get; } = new ObservableCollection<IFeatureViewModel>();

        public virtual void AddSubFeature(IFeatureViewModel featureViewModel)
        {
            SubFeatureViewModels.Add(featureViewModel);
        }

        protected virtual void RemoveSubFeature(IFeatureViewModel subFeature)
        {
            if (SubFeatureViewModels.Remove(subFeature))
                (subFeature as IDisposable)?.Dispose();
        }

        /// <summary>
        /// Sends the group's own event, then each sub-feature's.
        /// </summary>
        public override async Task SendAnalyticsEvent()
        {
            await base.SendAnalyticsEvent();
            foreach (var subFeature in SubFeatureViewModels.OfType<BaseViewModel>().ToList())
                await subFeature.SendAnalyticsEvent();
        }

        public override void OnDispose(bool isDisposing)
        {
            if (isDisposing)
            {
                foreach (var subFeature in SubFeatureViewModels.OfType<IDisposable>().ToList())
                    subFeature.Dispose();
                SubFeatureViewModels.Clear();
            }
            base.OnDispose(isDisposing);
        }
    }
}
