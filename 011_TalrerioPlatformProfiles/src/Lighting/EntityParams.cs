namespace Talrerio.Platform.Profiles.Lighting
{
    /// <summary>
    /// The data type of lighting feature parameter values for a single entity.
    /// </summary>
    public class EntityParams : LightingParams
    {
        /// <summary>
        /// Names the single entity these parameter values apply to.
        /// </summary>
        public uint EntityId { get; set; }
    }
}
