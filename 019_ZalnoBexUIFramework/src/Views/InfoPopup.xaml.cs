/*
 * Shows a title and message in a small window owned by the application's main window, closed by
 * its close button.
 */
using System.Windows;

namespace ZalnoBex.UI.Framework.Views
{
    /// <summary>
    /// Interaction logic for InfoPopup.xaml
    /// </summary>
    public partial class InfoPopup : Window
    {
        #region Construction and destruction

        public InfoPopup(string szInfoTitle, string szInfoText)
        {
            InitializeComponent();

            // Owning the window to the main window keeps it above that window and ties its
            // minimise and close to it.
            Owner = Application.Current.MainWindow;

            lblInfoTitle.Content = szInfoTitle;
            txtInfoMessage.Text = szInfoText;
        }

       

        #endregion

        #region Handler Methods

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion


    }
}
