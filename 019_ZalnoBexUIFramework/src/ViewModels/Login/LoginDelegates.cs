/*
 * Three login callback types: one takes a page name, one takes no arguments, and one takes a user
 * name and a photo path.
 */
namespace ZalnoBex.UI.Framework.ViewModels.Login
{
    public delegate void ProductPageNavigatingDelegate(string pageName);

    public delegate void RefreshUserNameEventHandler();

    public delegate void UpdateUserNameEventHandler(string strUserName, string photoPath);
}
