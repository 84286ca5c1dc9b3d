/*
 * Shows the forgot-password form bound to the given view model, or to a new default one when none
 * is passed. It closes with DialogResult true when the view model raises PasswordUpdatedEvent.
 * Pressing the left button on the title grid drags the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ZalnoBex.UI.Framework.ViewModels.Login;
using ZalnoBex.UI.Framework.Utils;

namespace ZalnoBex.UI.Framework.Views.Login
{
    /// <summary>
    /// Interaction logic for ForgetPasswordDialog.xaml
    /// </summary>
    public partial class ForgetPasswordDialog: Window
    {
        public ForgetPasswordDialog(ForgetPasswordDialogViewModel viewModel = null)
        {
            if (viewModel == null)
                viewModel = new ForgetPasswordDialogViewModel();

            InitializeComponent();
            DataContext = viewModel;

            viewModel.PasswordUpdatedEvent += OnPasswordUpdatedEvent;

        }

        private void OnPasswordUpdatedEvent(object sender, EventArgs e)
        {
            // When shown with ShowDialog, this returns true to the caller.
            DialogResult = true;
            Close();
        }

        private void gridTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragWindow(sender, e);
        }

        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button down, which holds because it is reached only from the
            // title grid's left-button-down handler.
            DragMove();
        }
    }
}
