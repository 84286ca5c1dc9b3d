/*
 * Plain holder that GetAllProfiles fills with each profile's Id, Name and Type.
 */
namespace Talrerio.Platform.Profiles
{
    public class IdNamePair
    {
        public string Id { get; set;}
        public string Name { get; set; }

        public ProfileType Type { get; set; }
    }
}
