/*
 * Delegate type that takes a group name and a page name.
 */
namespace Talrerio.SBConnect2.X3.ViewModels.Voice
{
    public delegate void ProductPageNavigatingDelegate(string groupName, string pageName);
}
