// Stand-in for the Facebook C# SDK's FacebookClient: only the login and logout dialog addresses
// are built (from an anonymous object or a dictionary of query parameters); no Graph API calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook
{
    public class FacebookClient
    {
        public Uri GetLoginUrl(object parameters)
        {
            return BuildUrl("https://www.facebook.com/dialog/oauth", parameters);
        }

        public Uri GetLogoutUrl(object parameters)
        {
            return BuildUrl("https://www.facebook.com/logout.php", parameters);
        }

        private static Uri BuildUrl(string address, object parameters)
        {
            var values = parameters as IDictionary<string, object>
                ?? parameters?.GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(parameters))
                ?? new Dictionary<string, object>();
            string query = string.Join("&", values.Select(v => Uri.EscapeDataString(v.Key) + "=" + Uri.EscapeDataString(Convert.ToString(v.Value))));
            return new Uri(query.Length == 0 ? address : address + "?" + query);
        }
    }
}
