namespace Talrerio.Platform.Profiles.Features
{
    /// <summary>
    /// Values of the device's output switch (MultiplexOutputParameterId).
    /// </summary>
    public enum MultiplexOutput : uint
    {
        Speaker = 1,
        Headphone = 4
    }
}
