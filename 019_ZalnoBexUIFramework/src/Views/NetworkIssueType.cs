namespace ZalnoBex.UI.Framework.Views
{
    /// <summary>
    /// Network issue type enumeration.
    /// </summary>
    public enum NetworkIssueType
    {
        /// <summary>
        /// Indicates firewall issues.
        /// </summary>
        Firewall,

        /// <summary>
        /// Indicates proxy issues.
        /// </summary>
        Proxy,

        /// <summary>
        /// Indicates network cable or wirless issues.
        /// </summary>
        Network,

        /// <summary>
        /// Indicates internet related issues.
        /// </summary>
        Internet,

        /// <summary>
        /// Indicates unknown issues.
        /// </summary>
        Unknown,

        // Another name callers use for the same value.
        FireWall = Firewall,

        // The names the SXFi home page uses.
        FirewallIssue = Firewall,
        ProxyIssue = Proxy,
        NoNetwork = Network,
        NoInternet = Internet,
        UnknowError = Unknown
    }
}
