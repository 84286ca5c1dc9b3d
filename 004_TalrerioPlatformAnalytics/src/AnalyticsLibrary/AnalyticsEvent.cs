using System.Linq;

namespace Talrerio.Platform.Analytics.AnalyticsLibrary
{
    /// <summary>
    /// An analytics event whose public properties are its fields; a null property is a field not
    /// reported.
    /// </summary>
    public abstract class AnalyticsEvent
    {
        public bool initial_record { get; set; }

        /// <summary>
        /// True when any field other than initial_record differs from the other event.
        /// </summary>
        public bool IsModified(AnalyticsEvent other)
        {
            return GetType().GetProperties().Where(p => p.Name != nameof(initial_record))
                .Any(p => !Equals(p.GetValue(this), p.GetValue(other)));
        }

        /// <summary>
        /// The set fields as "name=value" pairs joined by ';'.
        /// </summary>
        public override string ToString()
        {
            return string.Join(";", GetType().GetProperties().Where(p => p.GetValue(this) != null)
                .Select(p => p.Name + "=" + p.GetValue(this)));
        }
    }
}
