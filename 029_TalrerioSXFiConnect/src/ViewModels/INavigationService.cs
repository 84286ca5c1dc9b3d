namespace Talrerio.SXFiConnect.ViewModels
{
    /// <summary>
    /// INavigationService interface.
    ///
    /// Exposes methods for navigation inside SBXFi.
    /// </summary>
    public interface INavigationService
    {
        /// <summary>
        /// Navigates to the page identified by this name.
        /// </summary>
        void Navigate(string sourcePageType);

        void Navigate(string sourcePageType, object parameter);

        void GoBack();
    }
}
