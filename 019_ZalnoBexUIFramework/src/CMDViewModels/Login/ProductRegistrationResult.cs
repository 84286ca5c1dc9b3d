/*
 * Registration outcome with explicit values: Success 0, Fail 1, Cancel 2.
 */
namespace ZalnoBex.UI.Framework.CMDViewModels.Login
{
    public enum ProductRegistrationResult
    {
        Success=0,
        Fail=1,
        Cancel=2,
    }
}
