/*
 * Outcome of an SXFI login: signed in, failed, or no linked account.
 */
namespace Talrerio.Platform.Cloud
{
    public enum ELoginState : uint
    {
        Success,
        Failed,
        NotLinked,
    }
}
