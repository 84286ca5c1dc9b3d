using System.Collections.Generic;
using System.Threading.Tasks;

namespace Talrerio.Platform.Analytics.AnalyticsLibrary
{
    public interface IAnalyticsUtility
    {
        Task<T> AggregateData<T>(T analyticsEvent, List<IAnalyticsData<T>> sources) where T : AnalyticsEvent;
        Task SendEvent(AnalyticsEvent analyticsEvent);
    }

    /// <summary>
    /// Builds analytics events from their parts and sends them through the Google Analytics
    /// tracker.
    /// </summary>
    public class TalrerioAnalyticsUtility : IAnalyticsUtility
    {
        public static TalrerioAnalyticsUtility Instance { get; } = new TalrerioAnalyticsUtility();

        /// <summary>
        /// Copies every field a source sets (non-null) into the event; null sources are skipped and
        /// a later source wins over an earlier one.
        /// </summary>
        public async Task<T> AggregateData<T>(T analyticsEvent, List<IAnalyticsData<T>> sources) where T : AnalyticsEvent
        {
            foreach (var source in sources)
            {
                if (source == null) continue;
                var part = await source.GetAnalyticsData();
                foreach (var p in typeof(T).GetProperties())
                {
                    var value = p.GetValue(part);
                    if (value != null && p.Name != nameof(AnalyticsEvent.initial_record))
                        p.SetValue(analyticsEvent, value);
                }
            }
            return analyticsEvent;
        }

        /// <summary>
        /// The event's type name is the category and its set fields the label.
        /// </summary>
        public Task SendEvent(AnalyticsEvent analyticsEvent)
        {
            GoogleAnalyticsTracker.Instance.SendEvent(analyticsEvent.GetType().Name.ToLowerInvariant(),
                analyticsEvent.initial_record ? "initial_record" : "changed", analyticsEvent.ToString(), 0);
            return Task.CompletedTask;
        }
    }
}
