namespace ZalnoBex.ViewModels
{
    /// <summary>
    /// Provides navigation functionality.
    /// </summary>
    public interface INavigationService
    {
        /// <summary>
        /// Navigates to the given page.
        /// </summary>
        /// <param name="sourcePageType">Full name of the page to navigate to.</param>
        void Navigate(string sourcePageType);

        /// <summary>
        /// Navigate to the given page.
        /// </summary>
        /// <param name="sourcePageType">Full name of the page to navigate to.</param>
        void Navigate(string sourcePageType, object parameter);

        /// <summary>
        /// Go back to previous page.
        /// </summary>
        void GoBack();
    }
}
