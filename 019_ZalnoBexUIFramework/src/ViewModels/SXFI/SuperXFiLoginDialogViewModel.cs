using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Talrerio.Platform.Devices.Models;
using Talrerio.SuperXFi.CloudSDK.Client;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.Views.SXFI;

namespace ZalnoBex.UI.Framework.ViewModels.SXFI
{
    /// <summary>
    /// Drives the SXFI sign-in dialogs (019's and 026's): signs in with e-mail and password and,
    /// on success, keeps the token, hands it and the e-mail to 019's dialog and closes the dialog
    /// with a true result.
    /// </summary>
    public class SuperXFiLoginDialogViewModel : ViewModelBase
    {
        private string password = "";
        private bool isShowErrorMsg;

        public SuperXFiLoginDialogViewModel(Device device)
        {
            PasswordChangedCommand = new RelayCommand<PasswordBox>(p => password = p.Password);
            SignInCommand = new RelayCommand<Window>(SignIn);
        }

        public string UserEmail { get; set; } = "";

        public string Token { get; private set; }

        public bool IsShowErrorMsg
        {
            get { return isShowErrorMsg; }
            set { isShowErrorMsg = value; RaisePropertyChanged(() => IsShowErrorMsg); }
        }

        public RelayCommand<PasswordBox> PasswordChangedCommand { get; private set; }

        public RelayCommand<Window> SignInCommand { get; private set; }

        private async void SignIn(Window dialog)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                if (await SignIn(password))
                {
                    if (dialog is SuperXFiLoginDialog sxfiDialog)
                    {
                        sxfiDialog.Token = Token;
                        sxfiDialog.UserEmail = UserEmail;
                    }
                    dialog.DialogResult = true;
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Signs in with UserEmail and this password and keeps the token; a refused or failed
        /// sign-in shows the error message instead.
        /// </summary>
        public async Task<bool> SignIn(string userPassword)
        {
            try
            {
                Token = await new SuperXFiCloud(Constants.SxfiAppAccessToken).Login(userPassword, email: UserEmail);
                IsShowErrorMsg = string.IsNullOrEmpty(Token);
            }
            catch (Exception)
            {
                IsShowErrorMsg = true;
            }
            return !IsShowErrorMsg;
        }
    }
}
