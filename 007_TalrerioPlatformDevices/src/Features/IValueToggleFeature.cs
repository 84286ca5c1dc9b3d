namespace Talrerio.Platform.Devices.Features
{
    /// <summary>
    /// A feature with both an on/off state and effect parameters.
    /// </summary>
    public interface IValueToggleFeature : IValueFeature, IToggleFeature
    {
        new string FeatureId { get; }
    }
}
