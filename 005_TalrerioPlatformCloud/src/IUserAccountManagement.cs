using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Talrerio.Platform.Cloud
{
	/// <summary>
	/// Every call is asynchronous and reports success as a bool, except LoginSXFI, which returns an
	/// ELoginState.
	/// </summary>
	public interface IUserAccountManagement
	{
		/// <summary>
		/// Settable so a stored session token can be restored without signing in again.
		/// </summary>
		string Token { get; set; }
		IUser User { get; }

		/// <summary>
		/// Login using facebook access token.
		/// </summary>
		/// <param name="facebookAccessToken">Facebook access token.</param>
		Task<bool> ValidateFacebookToken( string facebookAccessToken );

		/// <summary>
		/// Gets the facebook user data.
		/// </summary>
		/// <returns>The facebook user data.</returns>
		/// <param name="facebookAccessToken">Facebook access token.</param>
		Task<SocialUserData> GetFacebookUserData( string facebookAccessToken );

		/// <summary>
		/// Login using google access token.
		/// </summary>
		/// <param name="googleAccessToken">Google access token.</param>
		Task<bool> ValidateGoogleToken( string googleAccessToken );

		/// <summary>
		/// Gets the google user data.
		/// </summary>
		/// <returns>The google user data.</returns>
		/// <param name="googleAccessToken">Google access token.</param>
		Task<SocialUserData> GetGoogleUserData( string googleAccessToken );

		/// <summary>
		/// The social ids are optional, letting one sign-up path serve both password and social
		/// registrations.
		/// </summary>
		Task<bool> UserSignUp( string firstName, string lastName, string email, DateTime dateOfBirth, RegionInfo country, string password, bool wantsEmail, string registrationSource, string facebookId = null, string googleId = null );

		Task<bool> CheckEmailExists( string email );

		Task<bool> FetchUser();

		Task<bool> UserSignIn( string email, string password );

		Task<ELoginState> LoginSXFI( string sxfiToken );

		Task<bool> ForgetPassword( string email );

		Task<bool> ResetPassword( string code, string password );

		Task<bool> ChangePassword( string oldPwd, string newPwd );

		/// <summary>
		/// Every argument is optional and nullable, including wantsEmail, so null can mean leave
		/// unchanged rather than clear.
		/// </summary>
		Task<bool> UpdateUserProfile( string firstName = null, string lastName = null, string email = null, DateTime? dateOfBirth = null, RegionInfo country = null, bool? wantsEmail = null, string facebookId = null );

		/// <summary>
		/// With dryrun set the link request can be made without committing to it.
		/// </summary>
		Task<bool> LinkSXFIAccount( string sxfiToken, bool dryrun = false );

		Task<bool> UnlinkSXFIAccount();
	}
}
