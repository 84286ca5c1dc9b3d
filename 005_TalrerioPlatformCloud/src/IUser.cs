using System;
using System.Globalization;

namespace Talrerio.Platform.Cloud
{
	/// <summary>
	/// Read-only view of the signed-in user's profile; values change only through Set.
	/// </summary>
	public interface IUser
	{
		string FirstName { get; }
		string LastName { get; }
		string Email { get; }

		/// <summary>
		/// DateTime rather than nullable, so an unset birth date has no distinct value here.
		/// </summary>
		DateTime DateOfBirth { get; }

		bool IsGuest { get; }
		string FacebookId { get; }
		string GoogleId { get; }
		/// <summary>
		/// Linked to the headphone-audio service by email, whereas Facebook and Google links use
		/// ids.
		/// </summary>
		string SXFIEmail { get; }

		RegionInfo Country { get; }

		bool WantsEmail { get; }

		/// <summary>
		/// Set defaults this to true, so callers must pass false explicitly for social-only
		/// accounts.
		/// </summary>
		bool HasPassword { get; }

		/// <summary>
		/// Sets the user profile data.
		/// </summary>
		/// <param name="firstName">First name.</param>
		/// <param name="lastName">Last name.</param>
		/// <param name="email">Email.</param>
		/// <param name="dateOfBirth">Date of birth.</param>
		/// <param name="isGuest">A guest account has no profile.</param>
		/// <param name="facebookId">If this profile is linked to a Facebook account.</param>
		/// <param name="googleId">If this profile is linked to a Google account.</param>
		/// <param name="sxfiEmail">If this profile is linked to a SXFI account.</param>
		/// <param name="country">Country.</param>
		/// <param name="wantsEmail">If the user wants to receive newsletters, informational emails etc.</param>
		/// <param name="hasPassword">If this profile has a local password.</param>
		void Set( string firstName = null, string lastName = null, string email = null, DateTime? dateOfBirth = null, bool isGuest = false, string facebookId = null, string googleId = null, string sxfiEmail = null, RegionInfo country = null, bool wantsEmail = false, bool hasPassword = true );
	}
}
