using System;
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
    /// Drives the SXFI sign-in dialog: signs in with e-mail and password and, on success, hands
    /// the token and e-mail to the dialog and closes it with a true result.
    /// </summary>
    public class SuperXFiLoginDialogViewModel : ViewModelBase
    {
        private string password = "";
        private bool isShowErrorMsg;

        public SuperXFiLoginDialogViewModel(Device device)
        {
            PasswordChangedCommand = new RelayCommand<PasswordBox>(p => password = p.Password);
            SignInCommand = new RelayCommand<SuperXFiLoginDialog>(SignIn);
        }

        public string UserEmail { get; set; } = "";

        public bool IsShowErrorMsg
        {
            get { return isShowErrorMsg; }
            set { isShowErrorMsg = value; RaisePropertyChanged(() => IsShowErrorMsg); }
        }

        public RelayCommand<PasswordBox> PasswordChangedCommand { get; private set; }

        public RelayCommand<SuperXFiLoginDialog> SignInCommand { get; private set; }

        private async void SignIn(SuperXFiLoginDialog dialog)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                string token = await new SuperXFiCloud(Constants.SxfiAppAccessToken).Login(password, UserEmail);
                IsShowErrorMsg = string.IsNullOrEmpty(token);
                if (!IsShowErrorMsg)
                {
                    dialog.Token = token;
                    dialog.UserEmail = UserEmail;
                    dialog.DialogResult = true;
                }
            }
            catch (Exception)
            {
                IsShowErrorMsg = true;
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
    }
}
