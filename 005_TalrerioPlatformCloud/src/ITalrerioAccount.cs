namespace Talrerio.Platform.Cloud
{
    /// <summary>
    /// The whole account service as TalrerioAccount.Instance hands it out: user account and
    /// product registration.
    /// </summary>
    public interface ITalrerioAccount : IUserAccountManagement, IProductAccountManagement
    {
    }
}
