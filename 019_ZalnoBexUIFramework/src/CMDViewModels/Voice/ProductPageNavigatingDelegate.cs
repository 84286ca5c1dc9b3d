/*
 * Callback that receives the name of a product page.
 */
namespace ZalnoBex.UI.Framework.CMDViewModels.Voice
{
    public delegate void ProductPageNavigatingDelegate(string pageName);
}
