/*
 * Navigation callback type with two string arguments: a group name, then a page name.
 */
namespace ZalnoBex.UI.Framework.ViewModels.SXFI
{
    public delegate void ProductPageNavigatingDelegate(string groupName, string pageName);
}
