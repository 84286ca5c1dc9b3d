using System.Windows;

namespace ZalnoBex.UI.Framework.CMDDialogs.Login
{
    /// <summary>
    /// Edit profile dialog of the account page; the caller sets its DataContext and then calls
    /// InitializeComponent.
    /// </summary>
    public partial class EditProfileDialog : Window
    {
        public EditProfileDialog()
        {
            InitializeComponent();
        }

        private void gridTitle_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
