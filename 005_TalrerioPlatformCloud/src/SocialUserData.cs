/*
 * Profile fields read from Facebook or Google before sign-in; the account methods never set
 * Country.
 */
using System.Globalization;

namespace Talrerio.Platform.Cloud
{
    public class SocialUserData
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string SocialId { get; set; }

        public RegionInfo Country { get; set; }
    }
}
