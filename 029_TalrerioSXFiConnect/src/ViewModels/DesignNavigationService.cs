namespace Talrerio.SXFiConnect.ViewModels
{
    /// <summary>
    /// Navigation service for the designer, where no navigation window exists: it does nothing.
    /// </summary>
    public class DesignNavigationService : INavigationService
    {
        public void Navigate(string sourcePageType)
        {
        }

        public void Navigate(string sourcePageType, object parameter)
        {
        }

        public void GoBack()
        {
        }
    }
}
