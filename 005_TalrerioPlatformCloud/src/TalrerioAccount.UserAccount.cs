/*
 * Implements the user-account side of TalrerioAccount. Each method starts with a WebServiceUser
 * request, treats only HTTP 200 as success, reads the JSON body with JObject, and reduces the
 * outcome to a bool, a SocialUserData or an ELoginState; most other statuses and any exception
 * give false, null or Failed. UserSignUp, UserSignIn and LoginSXFI store the returned token in
 * Token, call FetchUser to fill User, then persist the token and signed-in state through
 * RegistrationInfo. FetchUser, ChangePassword, UpdateUserProfile and the SXFI link calls read
 * Token, so a sign-in or token validation must run first, and ChangePassword and UpdateUserProfile
 * clear the session whenever they fail.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Talrerio.Platform.Cloud
{
    public partial class TalrerioAccount : ITalrerioAccount, IUserAccountManagement, IProductAccountManagement
    {
        /// <summary>
        /// 用户注册
        /// </summary>
        /// <param name="firstName"></param>
        /// <param name="lastName"></param>
        /// <param name="email"></param>
        /// <param name="dateOfBirth"></param>
        /// <param name="country"></param>
        /// <param name="password"></param>
        /// <param name="wantsEmail"></param>
        /// <param name="registrationSource"></param>
        /// <param name="facebookId"></param>
        /// <param name="googleId"></param>
        /// <returns></returns>
        public async Task<bool> UserSignUp(string firstName, string lastName, string email, DateTime dateOfBirth, RegionInfo country, string password, bool wantsEmail, string registrationSource, string facebookId = null, string googleId = null)
        {
            try
            {
                // The birth date goes out as DATE_TIME_FORMAT text and the country as its
                // two-letter code; country must not be null, or the exception path returns false.
                HttpResponseMessage response = await this.WebServiceUser.SignUp(firstName, lastName, email, dateOfBirth.ToString(DATE_TIME_FORMAT), country.TwoLetterISORegionName, password, wantsEmail, facebookId, googleId, registrationSource);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    JObject jobject = JObject.Parse(await response.Content.ReadAsStringAsync());

                    string token = (string)jobject["token"];
                    // A 200 reply without a token counts as failure and leaves Token and the
                    // stored session unchanged.
                    if (string.IsNullOrEmpty(token))
                    {
                        return false;
                    }

                    // Token has to be set before FetchUser, which reads it. The token and the
                    // signed-in flag are persisted even when FetchUser fails, and only the
                    // returned value reports that failure.
                    Token = token;
                    bool result = await FetchUser();
                    RegistrationInfo.UpdateAccessToken(token);
                    RegistrationInfo.UpdateSignedInState(true);
                    return result;
                }
                else
                {
                    Logger.Error($"Error when CloudUser.UserSignUp, {response.StatusCode}");
                }
                return false;
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception when CloudUser.UserSignUp, {ex}");
                return false;
            }
        }

        public async Task<bool> UserSignIn(string sEmail, string sPwd)
        {
            string token = "";

            try
            {
                HttpResponseMessage response = await this.WebServiceUser.Login(sEmail, sPwd);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    JObject jobject = JObject.Parse(await response.Content.ReadAsStringAsync());
                    // Only the presence of the key is checked here; the token value itself is not
                    // tested for emptiness before it is stored.
                    if (!jobject.ContainsKey("token"))
                    {
                        return false;
                    }
                    token = (string)jobject["token"];

                    // Same order as sign-up: set Token, fetch the profile, then persist the
                    // session whatever the fetch result.
                    Token = token;
                    bool result = await FetchUser();
                    RegistrationInfo.UpdateAccessToken(token);
                    RegistrationInfo.UpdateSignedInState(true);
                    return result;
                }
                else
                {
                    Logger.Error($"Error when CloudUser.UserSignIn, {response.StatusCode}");
                }
                return false;
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception when CloudUser.UserSignIn, {ex}");
                return false;
            }
        }

        /// <summary>
        /// 从服务器获取User的个人信息
        /// </summary>
        public async Task<bool> FetchUser()
        {
            // Reads the current session token, so a sign-in or token validation must already have
            // set it.
            string token = Token;

            try
            {
                HttpResponseMessage response = await this.WebServiceUser.GetUser(token);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    JObject jobject = JObject.Parse(await response.Content.ReadAsStringAsync());
                    string firstName = (string)jobject["firstName"];
                    string lastName = (string)jobject["lastName"];
                    string dateOfBirthString = (string)jobject["dateOfBirth"];
                    DateTime? dateOfBirth = null;
                    // The birth date is cast only when the field holds text, so a missing or blank
                    // value leaves dateOfBirth null and User keeps its previous birth date.
                    if (!string.IsNullOrEmpty(dateOfBirthString))
                    {
                        dateOfBirth = (DateTime)jobject["dateOfBirth"];
                    }
                    string email = (string)jobject["email"];
                    string sxfiEmail = (string)jobject["sxfiEmail"];

                    string facebookId = (string)jobject["facebookId"];
                    string googleId = (string)jobject["googleId"];
                    // Missing flags become false. hasPassword is passed explicitly, so a missing
                    // key sets HasPassword to false rather than to Set's default of true.
                    bool wantsEmail = jobject.ContainsKey("wantsEmail") ? (bool)jobject["wantsEmail"] : false;
                    bool isGuest = jobject.ContainsKey("isGuest") ? (bool)jobject["isGuest"] : false;
                    bool hasPassword = jobject.ContainsKey("hasPassword") ? (bool)jobject["hasPassword"] : false;
                    // An absent, null or unrecognized country yields null, and Set then keeps the
                    // previous User.Country.
                    RegionInfo country = jobject.ContainsKey("country") && (string)jobject["country"] != null ? Utils.CountryNameConverter.StringToRegionInfoConverter((string)jobject["country"]) : null;

                    User.Set(firstName, lastName, email, dateOfBirth, isGuest, facebookId, googleId, sxfiEmail, country, wantsEmail, hasPassword);
                    Token = token;
                    return true;
                }
                else
                {
                    Logger.Error($"Error when CloudUser.GetUser, {response.StatusCode}");
                }
                return false;
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception when CloudUser.GetUser, {ex}");
                return false;
            }
        }

        /// <summary>
        /// 用户更改密码
        /// </summary>
        public async Task<bool> ChangePassword(string oldPwd, string newPwd)
        {
            string token = Token;

            try
            {
                HttpResponseMessage response = await this.WebServiceUser.ChangePassword(token, oldPwd, newPwd);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // The body is parsed without its result being used; a body that is not JSON
                    // throws and takes the catch path, which signs the user out.
                    JObject.Parse(await response.Content.ReadAsStringAsync());
                    Token = token;
                    return true;
                }
                else
                {
                    // Any non-200 reply clears Token and the stored access token and marks the
                    // user as signed out.
                    Token = "";
                    RegistrationInfo.UpdateAccessToken("");
                    RegistrationInfo.UpdateSignedInState(false);
                    Logger.Error($"Error when CloudUser.ChangePassword, {response.StatusCode}");
                }
                return false;
            }
            catch (Exception ex)
            {
                Token = "";
                 RegistrationInfo.UpdateAccessToken("");
                RegistrationInfo.UpdateSignedInState(false);
                Logger.Error($"Exception when CloudUser.ChangePassword, {ex}");
                return false;
            }
        }

        /// <summary>
        /// 用户更改个人信息
        /// </summary>
        /// <param name="firstName"></param>
        /// <param name="lastName"></param>
        /// <param name="email"></param>
        /// <param name="dateOfBirth"></param>
        /// <param name="country"></param>
        /// <param name="wantsEmail"></param>
        /// <param name="facebookId"></param>
        /// <returns></returns>
        public async Task<bool> UpdateUserProfile(string firstName = null, string lastName = null, string email = null, DateTime? dateOfBirth = null, RegionInfo country = null, bool? wantsEmail = null, string facebookId = null)
        {
            try
            {
                // Null arguments are passed on as null. wantsEmail falls back to User.WantsEmail
                // and is always sent as the text true or false; for example, a null wantsEmail
                // with User.WantsEmail true sends "true".
                HttpResponseMessage response = await this.WebServiceUser.UpdateUser(Token, firstName, lastName, email, dateOfBirth?.ToString(DATE_TIME_FORMAT), country?.TwoLetterISORegionName, (wantsEmail ?? User.WantsEmail) ? "true" : "false", facebookId);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // The local User is not updated on success; FetchUser reloads it from the
                    // server.
                    JObject.Parse(await response.Content.ReadAsStringAsync());
                    return true;
                }
                else
                {
                    // As in ChangePassword, a non-200 reply or an exception ends the session
                    // locally.
                    Token = "";
                    RegistrationInfo.UpdateAccessToken("");
                    RegistrationInfo.UpdateSignedInState(false);
                    Logger.Error($"Error when CloudUser.UpdateUserProfile, {response.StatusCode}");
                }
                return false;
            }
            catch (Exception ex)
            {
                Token = "";
                RegistrationInfo.UpdateAccessToken("");
                RegistrationInfo.UpdateSignedInState(false);
                Logger.Error($"Exception when CloudUser.UpdateUserProfile, {ex}");
                return false;
            }
        }

        /// <summary>
        /// 用户提交忘记密码邮箱地址
        /// </summary>
        public async Task<bool> ForgetPassword(string email)
        {
            try
            {
                HttpResponseMessage response = await this.WebServiceUser.ForgetPassword(email);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // Stores the email so that ResetPassword, which takes no email argument, can
                    // send it; ForgetPassword must therefore succeed before ResetPassword. Set
                    // also resets IsGuest, WantsEmail and HasPassword to their defaults.
                    User.Set(email: email);
                    return true;
                }
                else
                {
                    Logger.Error($"Error when CloudUser.ForgetPassword, {response.StatusCode}");
                }
                return false;
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception when CloudUser.ForgetPassword, {ex}");
                return false;
            }
        }

        /// <summary>
        /// 用户通过验证码重设密码
        /// </summary>
        public async Task<bool> ResetPassword(string code, string password)
        {
            try
            {
                // User.Email comes from ForgetPassword or from the last fetched profile.
                HttpResponseMessage response = await this.WebServiceUser.ResetPassword(User.Email, password, code);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    JObject jobject = JObject.Parse(await response.Content.ReadAsStringAsync());
                    // A status field other than OK means failure, while a 200 reply with no status
                    // field counts as success.
                    if (jobject.ContainsKey("status") && (string)jobject["status"] != "OK")
                    {
                        return false;
                    }
                    return true;
                }
                else
                {
                    Logger.Error($"Error when CloudUser.ResetPassword, {response.StatusCode}");
                }
                return false;
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception when CloudUser.ResetPassword, {ex}");
                return false;
            }
        }

        /// <summary>
        /// 获取 facebook userdata, 此时用户还没有logged in
        /// </summary>
        /// <param name="stoken"></param>
        /// <returns></returns>
        public async Task<SocialUserData> GetFacebookUserData(string stoken)
        {
            try
            {
                HttpResponseMessage response = await this.WebServiceUser.GetFacebookUserData(stoken);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    JObject jobject = JObject.Parse(await response.Content.ReadAsStringAsync());

                    // Maps first_name, last_name, email and id from the reply; Token and User are
                    // left unchanged.
                    string firstName = (string)jobject["first_name"];
                    string lastName = (string)jobject["last_name"];
                    string email = (string)jobject["email"];
                    string facebookId = (string)jobject["id"];

                    return new SocialUserData() { FirstName = firstName, LastName = lastName, Email = email, SocialId = facebookId };
                }
                else
                {
                    Logger.Error($"Error when CloudUser.FacebookLogin, {response.StatusCode}");
                }
                return null;
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception when CloudUser.FacebookLogin, {ex}");
                return null;
            }
        }

        public async Task<bool> ValidateFacebookToken(string stoken)
        {
            try
            {
                HttpResponseMessage res = await this.WebServiceUser.ValidateFacebookToken(stoken);
                // facebook token is validate when status is OK
                if (res.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    JObject jobject = JObject.Parse(await res.Content.ReadAsStringAsync());
                    string token = (string)jobject["token"];
                    string fbid = (string)jobject["fbid"];
                    // Both a session token and a Facebook id are required. Only Token is set:
                    // there is no profile fetch and no persisted session, unlike UserSignIn.
                    if (!string.IsNullOrEmpty(token) && !string.IsNullOrEmpty(fbid))
                    {
                        Token = token;
                        return true;
                    }
                }
                // Also reached for a 200 reply that lacks token or fbid, in which case OK is the
                // status logged.
                Logger.Error($"ValidateFacebookToken failed, {res.StatusCode}");
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception during ValidateFacebookToken, {ex}");
            }

            return false;
        }

        /// <summary>
        /// Google Token verification
        /// </summary>
        /// <param name="stoken"></param>
        /// <returns></returns>
        public async Task<bool> ValidateGoogleToken(string stoken)
        {
            try
            {
                HttpResponseMessage res = await this.WebServiceUser.ValidateGoogleToken(stoken);
                // google token is validate when status is OK
                if (res.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    JObject jobject = JObject.Parse(await res.Content.ReadAsStringAsync());
                    string token = (string)jobject["token"];
                    // Only the session token is required; as with Facebook, Token is the only
                    // thing updated.
                    if (!string.IsNullOrEmpty(token))
                    {
                        Token = token;
                        return true;
                    }
                }
                Logger.Error($"ValidateGoogleToken failed, {res.StatusCode}");
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception during ValidateGoogleToken, {ex}");
            }

            return false;
        }

        public async Task<SocialUserData> GetGoogleUserData(string googleAccessToken)
        {
            try
            {
                HttpResponseMessage response = await this.WebServiceUser.GetGoogleUserData(googleAccessToken);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    JObject jobject = JObject.Parse(await response.Content.ReadAsStringAsync());

                    string firstName = (string)jobject["given_name"];
                    string lastName = (string)jobject["family_name"];
                    string email = (string)jobject["email"];

                    // SocialId holds the Google access token that was passed in, not an id read
                    // from the reply.
                    return new SocialUserData() { FirstName = firstName, LastName = lastName, Email = email, SocialId = googleAccessToken };
                }
                else
                {
                    Logger.Error($"Error when CloudUser.GoogleLogin, {response.StatusCode}");
                }
                return null;
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception when CloudUser.GoogleLogin, {ex}");
                return null;
            }
        }

        public async Task<ELoginState> LoginSXFI(string sxfiToken)
        {
            string token = "";

            try
            {
                HttpResponseMessage response = await this.WebServiceUser.LoginWithSXFI(sxfiToken);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    JObject jobject = JObject.Parse(await response.Content.ReadAsStringAsync());
                    token = (string)jobject["token"];
                    if (string.IsNullOrEmpty(token))
                    {
                        return ELoginState.Failed;
                    }

                    Token = token;
                    bool result = await FetchUser();
                    RegistrationInfo.UpdateAccessToken(token);
                    // Unlike the other sign-ins, the persisted signed-in flag follows the
                    // FetchUser result. A failed fetch reports Failed even though the token is
                    // already stored.
                    RegistrationInfo.UpdateSignedInState(result);
                    return result ? ELoginState.Success : ELoginState.Failed;
                }
                // A 400 reply maps to NotLinked; every other non-200 status falls through to
                // Failed.
                if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    return ELoginState.NotLinked;
                }
            }
            catch (Exception ex)
            {
                // Failures here are logged at Info level, not Error.
                Logger.Info($"Unable to sign in with sxfi", ex);
                return ELoginState.Failed;
            }

            return ELoginState.Failed;
        }

        public async Task<bool> LinkSXFIAccount(string sxfiToken, bool dryrun = false)
        {
            string token = Token;

            try
            {
                // dryrun is passed to the service unchanged. Any 200 reply counts as linked, and
                // the body is only logged at Debug level.
                HttpResponseMessage response = await this.WebServiceUser.LinkSXFIAccount(token, sxfiToken, dryrun);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    string responseStr = await response.Content.ReadAsStringAsync();
                    Logger.Debug($"SXFI Link response is: {responseStr}");

                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Info($"Unable to link sxfi account", ex);
                return false;
            }

            // Non-200 replies return false without logging.
            return false;
        }

        public async Task<bool> UnlinkSXFIAccount()
        {
            string token = Token;

            try
            {
                // Uses the current Token and follows the same result rules as LinkSXFIAccount.
                HttpResponseMessage response = await this.WebServiceUser.UnlinkSXFIAccount(token);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    string responseStr = await response.Content.ReadAsStringAsync();
                    Logger.Debug($"SXFI Link response is: {responseStr}");

                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Info($"Unable to unlink sxfi account", ex);
                return false;
            }

            return false;
        }

        public async Task<bool> CheckEmailExists(string email)
        {
            try
            {
                HttpResponseMessage response = await this.WebServiceUser.CheckEmailExists(email);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    JObject jobject = JObject.Parse(await response.Content.ReadAsStringAsync());
                    // A missing emailExists field converts from null to false.
                    return Convert.ToBoolean(jobject["emailExists"]);
                }
                else
                {
                    Logger.Error($"Error when CloudUser.CheckEmailExists, {response.StatusCode}");
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception when CloudUser.CheckEmailExists, {ex}");
            }
            // A non-200 reply or an exception also gives false, so callers cannot tell an unknown
            // email from a failed check.
            return false;
        }
    }
}
