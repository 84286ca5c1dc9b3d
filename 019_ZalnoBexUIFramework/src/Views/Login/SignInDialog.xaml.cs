/*
 * Shows the sign-in form. The view model is assigned before InitializeComponent, so bindings find
 * it as they are created. The dialog closes with DialogResult true when the view model's
 * CompletedEvent carries SignInEventArgs.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ZalnoBex.UI.Framework.ViewModels.Login;

namespace ZalnoBex.UI.Framework.Views.Login
{
    /// <summary>
    /// Interaction logic for SignInDialog.xaml
    /// </summary>
    public partial class SignInDialog : Window
    {
        public SignInDialog(SignInDialogViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();

            viewModel.CompletedEvent += OnCompletedEvent;
        }

        private void OnCompletedEvent(object sender, EventArgs e)
        {
            // A CompletedEvent with any other EventArgs type leaves the dialog open.
            var args = e as SignInEventArgs;
            if (args != null)
            {
                DialogResult = true;
                this.Close();
            }
        }

        private void gridTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragWindow(sender, e);
        }


        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
