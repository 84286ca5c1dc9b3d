/*
 * Navigates to a page by its type name, optionally with a parameter, or goes back.
 */
namespace ZalnoBex.UI.Framework.ViewModels
{
    public interface INavigationService
    {
        void Navigate(string sourcePageType);
        void Navigate(string sourcePageType, object parameter);
        void GoBack();
    }
}
