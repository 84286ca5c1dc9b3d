using System.Threading.Tasks;

namespace Talrerio.Platform.Analytics.AnalyticsLibrary
{
    /// <summary>
    /// Something that fills its part of an analytics event of type T.
    /// </summary>
    public interface IAnalyticsData<T>
    {
        Task<T> GetAnalyticsData();
    }
}
