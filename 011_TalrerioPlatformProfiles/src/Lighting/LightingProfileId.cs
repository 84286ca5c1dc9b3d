/*
 * Pairs a profile's Id and SubId; ProfileManager looks up profiles by both fields.
 */
namespace Talrerio.Platform.Profiles.Lighting
{
    public class LightingProfileId
    {
        public string Id { get; set; }
        public string SubId { get; set; }

        public LightingProfileId(string id, string subId)
        {
            this.Id = id;
            this.SubId = subId;
        }
    }
}
