/*
 * Declares a per-user registration record: an access token, name, email, birth month and year,
 * country, a news preference, a sign-in state and a login way. Each value has a Get method and an
 * Update method. Whole-record Save and Reset and a PropertyChanged event sit alongside. Birth
 * month and year are strings, while the news preference, sign-in state and login way are bools.
 */
using System.ComponentModel;

namespace Talrerio.Platform.Storage
{
    public interface IUserRegistrationInfo
    {
        string UserId { get; set; }

        event PropertyChangedEventHandler PropertyChanged;

        string GetAccessToken();
        void UpdateAccessToken(string token);

        string GetFirstName();
        void UpdateFirstName(string fName);

        string GetLastName();
        void UpdateLastName(string lName);

        string GetUserEmail();
        void UpdateUserEmail(string email);

        string GetBirthMonth();
        void UpdateBirthMonth(string month);

        string GetBirthYear();
        void UpdateBirthYear(string year);

        bool GetLiketoReceiveNews();
        void UpdateLiketoReceiveNews(bool islike);

        string GetCountry();
        void UpdateCountry(string country);

        bool GetSignedInState();
        void UpdateSignedInState(bool isSignedIn);

        bool GetLoginWay();
        void UpdateLoginWay(bool isFacebook);

        void Save();

        void Reset();
    }
}
