namespace ZalnoBex.UI.Framework.ViewModels.Login
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using Talrerio.Platform.Cloud;
    using Talrerio.Platform.Cloud.Utils;
    using ZalnoBex.UI.Framework.Utils;

    /// <summary>
    /// Sign-up with a Facebook or Google account that has no account here yet: the profile the
    /// social service returned is shown for the user to complete, then an account carrying the
    /// social id is created. The dialog closes with DialogResult true on success.
    /// </summary>
    public class SocialSignUpDialogViewModel : ViewModelBase
    {
        private readonly SocialAccount socialAccount;
        private readonly SocialUserData userData;

        public SocialSignUpDialogViewModel(SocialAccount socialAccount, string accessToken, SocialUserData userData)
        {
            this.socialAccount = socialAccount;
            this.userData = userData;
            FirstName = userData.FirstName;
            LastName = userData.LastName;
            Email = userData.Email;
            Country = userData.Country?.EnglishName;
            Title = Utility.GetLocalizedValue<string>(socialAccount == SocialAccount.Facebook ? ResourceIds.TitleWFacebook : ResourceIds.TitleWGoogle);
            SignUpCommand = new RelayCommand<object>(SignUp);
        }

        public string Title { get; }
        public string Message => Utility.GetLocalizedValue<string>(ResourceIds.DefaultSocialSignUpMsg);
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Country { get; set; }
        public bool IsWantEmail { get; set; }
        public bool IsFailed { get; private set; }
        public RelayCommand<object> SignUpCommand { get; }

        /// <summary>
        /// The parameter is the dialog window. No birth date is asked, so the "none given" date
        /// 1900-01-01 is sent, as the sign-up page does.
        /// </summary>
        private async void SignUp(object dialog)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            string id = userData.SocialId;
            bool facebook = socialAccount == SocialAccount.Facebook;
            IsFailed = !await TalrerioAccount.Instance.UserSignUp(FirstName, LastName, Email, new DateTime(1900, 1, 1),
                new System.Globalization.RegionInfo(CountryNameConverter.Converter(Country)), null, IsWantEmail, "",
                facebook ? id : null, facebook ? null : id);
            Mouse.OverrideCursor = null;
            RaisePropertyChanged(() => IsFailed);
            if (!IsFailed && dialog is Window window)
                window.DialogResult = true;
        }
    }
}
