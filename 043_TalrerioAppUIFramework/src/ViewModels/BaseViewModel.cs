using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Analytics.AnalyticsLibrary;

namespace Talrerio.App.UI.Framework.ViewModels
{
    /// <summary>
    /// Common life cycle of pages and features: the view initialises, loads and unloads them, and
    /// Dispose ends them.
    /// </summary>
    public abstract class BaseViewModel : ViewModelBase, IDisposable
    {
        protected BaseViewModel(string resourcePath, string id)
        {
            ResourcePath = resourcePath;
            Id = id;
        }

        /// <summary>
        /// Pack URI of the resource dictionary holding this view model's view.
        /// </summary>
        public string ResourcePath { get; }

        public string Id { get; protected set; }

        public int Order { get; set; }

        public string AnalyticsId { get; set; }

        protected IAnalyticsUtility IAnalyticsUtility => TalrerioAnalyticsUtility.Instance;

        public virtual Task OnViewInitialized() => Task.CompletedTask;

        public virtual Task OnViewLoaded(ViewModelMode mode) => Task.CompletedTask;

        public virtual async Task OnViewUnloaded(ViewModelMode mode)
        {
            await SendEventOnViewUnloaded();
        }

        /// <summary>
        /// Reports the page as viewed under its AnalyticsId; pages without one send nothing.
        /// </summary>
        public virtual Task SendAnalyticsEvent()
        {
            if (AnalyticsId != null)
                GoogleAnalyticsTracker.Instance.SendView(AnalyticsId);
            return Task.CompletedTask;
        }

        public virtual Task SendInitialRecordAnalyticsEvent() => Task.CompletedTask;

        protected virtual Task SendEventOnViewUnloaded() => Task.CompletedTask;

        public void Dispose()
        {
            OnDispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual void OnDispose(bool isDisposing)
        {
            Cleanup();
        }
    }
}
