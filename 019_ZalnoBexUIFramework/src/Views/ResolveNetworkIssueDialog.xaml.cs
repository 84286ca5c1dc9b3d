using System.Windows;
using ZalnoBex.UI.Framework.Utils;

namespace ZalnoBex.UI.Framework.Views
{
    /// <summary>
    /// Tells which network issue stopped the app and offers to open the matching system settings:
    /// OK means the user chose to resolve it.
    /// </summary>
    public partial class ResolveNetworkIssueDialog : Window
    {
        public ResolveNetworkIssueDialog()
        {
            InitializeComponent();
        }

        public MessageBoxResult ShowDialogWith(NetworkIssueType issue)
        {
            Title = Utility.GetResourceString("resNetworkIssueTitle", "Network issue");
            tbMessage.Text = Utility.GetResourceString("resNetworkIssue" + issue, "The app cannot reach the internet (" + issue + ").");
            btnResolve.Content = Utility.GetResourceString("resResolve", "Resolve");
            btnCancel.Content = Utility.GetResourceString("resCancel", "Cancel");
            return ShowDialog() == true ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }

        private void btnResolve_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
