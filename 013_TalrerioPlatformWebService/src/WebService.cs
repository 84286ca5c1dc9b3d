/*
 * Wraps a remote account and product-registration HTTP API, plus two public social-profile
 * lookups, as async methods that each return the raw HttpResponseMessage. Every call builds a
 * fresh HttpClient and, where the call needs it, adds the caller's session token as the
 * x-access-token header. Where the request has a body, it sends form-url-encoded fields named by
 * Utility's constants, then disposes the client. The API's endpoint URLs are read from Utility at
 * call time, so the static debug flag picks the staging or production root for each request. After
 * any exception the error is logged and null comes back instead of a response, so callers must
 * check for null as well as for the status code.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;

namespace Talrerio.Platform.WebService
{
    /// <summary>
    /// Product operations. The token is the session value sent in the x-access-token header;
    /// ModelMap sends no token.
    /// </summary>
    public interface IWebServiceProduct
    {
        Task<HttpResponseMessage> GetProducts(string token);
        Task<HttpResponseMessage> ModelMap(string modelNumber);
        Task<HttpResponseMessage> RegisterProducts(string token, string sku, string productId, string serialNumber, string dateOfPurchase, string country);
    }

    public class WebServiceProduct : IWebServiceProduct
    {
        /// <summary>
        /// Reflection on the static initializer's declaring type names the logger after
        /// WebServiceProduct, so log4net configuration can filter this class's errors by that name.
        /// </summary>
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Sends a GET for the products registered to the token's user. A non-success status does
        /// not throw, so it reaches the caller as a normal response; only exceptions in the try
        /// land in the catch and yield null.
        /// </summary>
        public async Task<HttpResponseMessage> GetProducts(string token)
        {
            HttpResponseMessage res = null;
            try
            {
                var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Add(Utility.USER_X_ACCESS_TOKEN, token);

                // The default completion option buffers the whole body before the await finishes,
                // so disposing the client on the next line still leaves the response content
                // readable.
                res = await httpClient.GetAsync(Utility.GetProductSPath);
                httpClient.Dispose();
                return res;
            }
            catch (Exception e)
            {
                Logger.Error($"Exception when WebServiceProduct.GetProducts, {e}");
            }
            return res;
        }

        /// <summary>
        /// Posts the five product fields as one form body, for example
        /// sku=S1&amp;productId=P1&amp;serialNumber=..., with names from Utility's PROD_ constants.
        /// The date and country strings are passed through unchanged, so any format the API expects
        /// must come from the caller.
        /// </summary>
        public async Task<HttpResponseMessage> RegisterProducts(string token, string sku, string productId, string serialNumber, string dateOfPurchase, string country)
        {
            HttpResponseMessage res = null;
            try
            {
                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>(Utility.PROD_SKU, sku),
                    new KeyValuePair<string, string>(Utility.PROD_ID, productId),
                    new KeyValuePair<string, string>(Utility.PROD_SERIAL_NUMBER, serialNumber),
                    new KeyValuePair<string, string>(Utility.PROD_DATE_OF_PURCHASE, dateOfPurchase),
                    new KeyValuePair<string, string>(Utility.PROD_COUNTRY, country)
                });

                var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Add(Utility.USER_X_ACCESS_TOKEN, token);

                res = await httpClient.PostAsync(Utility.RegisterProductPath, content);
                httpClient.Dispose();
                return res;
            }
            catch (Exception e)
            {
                Logger.Error($"Exception when WebServiceProduct.RegisterProducts, {e}");
            }
            return res;
        }

        /// <summary>
        /// Builds the URL by appending modelNumber, as given, right after ModelMapPath's trailing
        /// slash: "A1" gives the root followed by "/products/mappings/A1". No token header is sent.
        /// </summary>
        public async Task<HttpResponseMessage> ModelMap(string modelNumber)
        {
            HttpResponseMessage res = null;
            try
            {
                var httpClient = new HttpClient();
                res = await httpClient.GetAsync(Utility.ModelMapPath+modelNumber);
                httpClient.Dispose();
                return res;
            }
            catch (Exception e)
            {
                Logger.Error($"Exception when WebServiceProduct.ModelMap, {e}");
            }
            return res;
        }
    }

    /// <summary>
    /// Account operations. Methods that take a token send it as x-access-token, except
    /// LinkSXFIAccount, which puts it in the form body. UpdateUser's null defaults mean that field
    /// is left out.
    /// </summary>
    public interface IWebServiceUser
    {
        Task<HttpResponseMessage> CheckEmailExists(string email);
        Task<HttpResponseMessage> SignUp(string firstName, string lastName, string email, string dateOfBirth, string country, string password, bool wantsEmail, string facebookId, string googleId, string regSource);
        Task<HttpResponseMessage> Login(string username, string password);
        Task<HttpResponseMessage> GetUser(string token);
        Task<HttpResponseMessage> ChangePassword(string token, string oldPassword, string newPassword);
        Task<HttpResponseMessage> ForgetPassword(string email);
        Task<HttpResponseMessage> ResetPassword(string email, string password, string resetCode);
        Task<HttpResponseMessage> UpdateUser(string token, string firstName = null, string lastName = null, string email = null, string dateOfBirth = null, string country = null, string wantsEmail = null, string facebookId = null);
        Task<HttpResponseMessage> LoginWithSXFI(string sxfitoken);
        Task<HttpResponseMessage> LinkSXFIAccount(string token, string sxfitoken, bool dryrun = false);
        Task<HttpResponseMessage> UnlinkSXFIAccount(string token);
        Task<HttpResponseMessage> ValidateFacebookToken(string facebookToken);
        Task<HttpResponseMessage> ValidateGoogleToken(string googleToken);
        Task<HttpResponseMessage> GetFacebookUserData(string facebookToken);
        Task<HttpResponseMessage> GetGoogleUserData(string googleToken);
    }

    public class WebServiceUser : IWebServiceUser
    {
        /// <summary>
        /// Same per-class logger scheme as WebServiceProduct, named after WebServiceUser.
        /// </summary>
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Posts the username under the email field name, along with the password, to the login
        /// path with no token header. The result is returned after the try block, which gives the
        /// same outcome as the other methods: the response on success, null after a logged
        /// exception.
        /// </summary>
        public async Task<HttpResponseMessage> Login(string username, string password)
        {
            HttpResponseMessage res = null;
            try
            {
                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>(Utility.USER_EMAIL, username),
                    new KeyValuePair<string, string>(Utility.USER_PASSWORD, password)
                });

                var httpClient = new HttpClient();

                res = await httpClient.PostAsync(Utility.LoginPath, content);
                httpClient.Dispose();
            }
            catch (Exception e)
            {
                Logger.Error($"Exception when WebServiceUser.Login, {e}");
            }
            return res;
        }

        /// <summary>
        /// Uses PUT with the session token to change the password. The reset flow below instead
        /// works on the longer /users/password/reset path without a token.
        /// </summary>
        public async Task<HttpResponseMessage> ChangePassword(string token, string oldPassword, string newPassword)
        {
            HttpResponseMessage res = null;
            try
            {
                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>(Utility.USER_OLD_PASSWORD, oldPassword),
                    new KeyValuePair<string, string>(Utility.USER_NEW_PASSWORD, newPassword)
                });

                var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Add(Utility.USER_X_ACCESS_TOKEN, token);

                res = await httpClient.PutAsync(Utility.ChangePWDPath, content);
                httpClient.Dispose();
                return res;
            }
            catch (Exception e)
            {
                Logger.Error($"Exception when WebServiceUser.ChangePassword, {e}");
            }
            return res;
        }

        /// <summary>
        /// Posts every field even when it is null or empty, unlike UpdateUser, which drops empty
        /// ones. The same /users URL also serves GetUser (GET) and UpdateUser (PUT), so the HTTP
        /// verb alone selects the action.
        /// </summary>
        public async Task<HttpResponseMessage> SignUp(string fname, string lname, string email, string dob, string country, string password, bool wantsEmail, string facebookId, string googleId, string regSource)
        {
            HttpResponseMessage res = null;
            try
            {
                // A null password is sent as an empty string. wantsEmail is turned into text by
                // Convert.ToString, which yields "True" or "False" with a capital letter.
                // LinkSXFIAccount, by contrast, writes its flag as lowercase "true" or "false".
                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>(Utility.USER_FIRST_NAME, fname),
                    new KeyValuePair<string, string>(Utility.USER_LAST_NAME, lname),
                    new KeyValuePair<string, string>(Utility.USER_EMAIL, email),
                    new KeyValuePair<string, string>(Utility.USER_DOB, dob),
                    new KeyValuePair<string, string>(Utility.USER_COUNTRY, country),
                    new KeyValuePair<string, string>(Utility.USER_PASSWORD, password == null ? string.Empty : password),
                    new KeyValuePair<string, string>(Utility.USER_WANTS_EMAIL, Convert.ToString(wantsEmail)),
                    new KeyValuePair<string, string>(Utility.USER_REG_SOURCE, regSource),
                    new KeyValuePair<string, string>(Utility.USER_FBID, facebookId),
                    new KeyValuePair<string, string>(Utility.USER_GOOGLEID, googleId)
                });

                var httpClient = new HttpClient();

                res = await httpClient.PostAsync(Utility.SignUpPath, content);
                httpClient.Dispose();
                return res;
            }
            catch (Exception e)
            {
                Logger.Error($"Exception when WebServiceUser.SignUp, {e}");
            }
            return res;
        }

        /// <summary>
        /// A GET on /users carrying just the token header and no body, so the request names the
        /// user by nothing but that token.
        /// </summary>
        public async Task<HttpResponseMessage> GetUser(string token)
        {
            HttpResponseMessage res = null;
            try
            {
                var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Add(Utility.USER_X_ACCESS_TOKEN, token);
                res = await httpClient.GetAsync(Utility.GetUserPath);
                httpClient.Dispose();
                return res;
            }
            catch (Exception e)
            {
                Logger.Error($"Exception when WebServiceUser.GetUser, {e}");
            }
            return res;
        }

        /// <summary>
        /// Sends a partial update: only arguments that are neither null nor empty become form
        /// fields, so a field cannot be set to an empty value through this method. For example,
        /// UpdateUser(t, country: "DE") sends just country=DE, and with no optional arguments the
        /// PUT carries an empty body.
        /// </summary>
        public async Task<HttpResponseMessage> UpdateUser(string token, string firstName=null, string lname = null, string email = null, string dob = null, string country = null, string wantsEmail = null, string facebookId = null)
        {
            HttpResponseMessage res = null;
            try
            {
                var pairs = new List<KeyValuePair<string, string>>();
                if (!string.IsNullOrEmpty(firstName))
                    pairs.Add(new KeyValuePair<string, string>(Utility.USER_FIRST_NAME, firstName));
                if (!string.IsNullOrEmpty(lname))
                    pairs.Add(new KeyValuePair<string, string>(Utility.USER_LAST_NAME, lname));
                if (!string.IsNullOrEmpty(email))
                    pairs.Add(new KeyValuePair<string, string>(Utility.USER_EMAIL, email));
                if (!string.IsNullOrEmpty(dob))
                    pairs.Add(new KeyValuePair<string, string>(Utility.USER_DOB, dob));
                if (!string.IsNullOrEmpty(country))
                    pairs.Add(new KeyValuePair<string, string>(Utility.USER_COUNTRY, country));
                // Here wantsEmail is already a string and is sent exactly as given, without the
                // Convert.ToString step that SignUp applies to its bool.
                if (!string.IsNullOrEmpty(wantsEmail))
                    pairs.Add(new KeyValuePair<string, string>(Utility.USER_WANTS_EMAIL, wantsEmail));
                if (!string.IsNullOrEmpty(facebookId))
                    pairs.Add(new KeyValuePair<string, string>(Utility.USER_FBID, facebookId));

                var content = new FormUrlEncodedContent(pairs);
                
                var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Add(Utility.USER_X_ACCESS_TOKEN, token);
                res = await httpClient.PutAsync(Utility.UpdateUserPath, content);
                httpClient.Dispose();
                return res;
            }
            catch (Exception e)
            {
                Logger.Error($"Exception when WebServiceUser.UpdateUser, {e}");
            }
            return res;
        }

        /// <summary>
        /// POSTs only the email to the reset path. ResetPassword PUTs to the same path with the
        /// code, so the verb is what separates starting a reset from completing it.
        /// </summary>
        public async Task<HttpResponseMessage> ForgetPassword(string email)
        {
            HttpResponseMessage res = null;
            try
            {
                
                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>(Utility.USER_EMAIL, email)
                });

                var httpClient = new HttpClient();
                res = await httpClient.PostAsync(Utility.ResetPWDPath, content);
                httpClient.Dispose();
                return res;
            }
            catch (Exception e)
            {
                Logger.Error($"Exception when WebServiceUser.ForgetPassword, {e}");
            }
            return res;
        }

        /// <summary>
        /// Sends the email, the new password and resetCode together with PUT to the path that
        /// ForgetPassword posts to. No token header is involved.
        /// </summary>
        public async Task<HttpResponseMessage> ResetPassword(string email, string password, string resetCode)
        {
            HttpResponseMessage res = null;
            try
            {
                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>(Utility.USER_EMAIL, email),
                    new KeyValuePair<string, string>(Utility.USER_PASSWORD, password),
                    new KeyValuePair<string, string>(Utility.USER_RESET_CODE, resetCode)
                });

                var httpClient = new HttpClient();
                res = await httpClient.PutAsync(Utility.ResetPWDPath, content);
                httpClient.Dispose();
                return res;
            }
            catch (Exception e)
            {
                Logger.Error($"Exception when WebServiceUser.ResetPassword, {e}");
            }
            return res;
        }

        /// <summary>
        /// Posts the social token under the generic field name "token" to the API's validation
        /// endpoint. ValidateGoogleToken uses the same field name and differs only in its path.
        /// </summary>
        public async Task<HttpResponseMessage> ValidateFacebookToken(string fbToken)
        {
            HttpResponseMessage res = null;
            try
            {
                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>(Utility.USER_SOCIALTOKEN, fbToken)
                });

                var httpClient = new HttpClient();
                res = await httpClient.PostAsync(Utility.ValidateFBTokenPath, content);
                httpClient.Dispose();
                return res;
            }
            catch (Exception e)
            {
                Logger.Error($"Exception when WebServiceUser.ValidateFacebookToken, {e}");
            }
            return res;
        }
        public async Task<HttpResponseMessage> ValidateGoogleToken(string googleToken)
        {
            HttpResponseMessage res = null;
            try
            {
                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>(Utility.USER_SOCIALTOKEN, googleToken)
                });

                var httpClient = new HttpClient();
                res = await httpClient.PostAsync(Utility.ValidateGoogleTokenPath, content);
                httpClient.Dispose();
                return res;
            }
            catch (Exception e)
            {
                Logger.Error($"Exception when WebServiceUser.ValidateGoogleToken, {e}");
            }
            return res;
        }

        /// <summary>
        /// Calls the public Facebook Graph endpoint directly rather than the API, appending the
        /// token as given to the query string of a fixed absolute URL. Because that URL does not
        /// come from Server, the debug flag has no effect here.
        /// </summary>
        public async Task<HttpResponseMessage> GetFacebookUserData(string token)
        {
            HttpResponseMessage res = null;
            try
            {
                var httpClient = new HttpClient();
                res = await httpClient.GetAsync(Utility.FBLoginPath+token);
                httpClient.Dispose();
                return res;
            }
            catch (Exception e)
            {
                Logger.Error($"Exception when WebServiceUser.FacebookLogin, {e}");
            }
            return res;
        }

        /// <summary>
        /// Same pattern against Google's userinfo endpoint: the token is appended as given, and no
        /// x-access-token header is sent.
        /// </summary>
        public async Task<HttpResponseMessage> GetGoogleUserData(string token)
        {
            HttpResponseMessage res = null;
            try
            {
                var httpClient = new HttpClient();
                res = await httpClient.GetAsync(Utility.GoogleLoginPath + token);
                httpClient.Dispose();
                return res;
            }
            catch (Exception e)
            {
                Logger.Error($"Exception when WebServiceUser.GoogleLogin, {e}");
            }
            return res;
        }

        /// <summary>
        /// Posts an SXFI token under the sxfitoken field to the login-with-token path with no
        /// x-access-token header. Like Login, it returns after the try, yielding either the
        /// response or null.
        /// </summary>
        public async Task<HttpResponseMessage> LoginWithSXFI(string sxfitoken)
        {

            HttpResponseMessage res = null;
            try
            {
                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>(Utility.USER_SXFITOKEN, sxfitoken)
                });

                var httpClient = new HttpClient();

                res = await httpClient.PostAsync(Utility.LoginWithSXFIPath, content);
                httpClient.Dispose();
            }
            catch (Exception e)
            {
                Logger.Error($"Exception when WebServiceUser.ValidateFacebookToken, {e}");
            }
            return res;
        }
        /// <returns>HttpResponseMessage or null value.</returns>
        public async Task<HttpResponseMessage> LinkSXFIAccount(string token, string sxfitoken, bool dryrun = false)
        {
            // The session token travels in the form body as talreriotoken rather than in a header.
            // dryrun is written as lowercase text; for example, LinkSXFIAccount(t, s, true) posts
            // sxfitoken=s&talreriotoken=t&dryrun=true.
            HttpResponseMessage res = null;
            try
            {
                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>(Utility.USER_SXFITOKEN, sxfitoken),
                    new KeyValuePair<string, string>(Utility.USER_TALRERIOTOKEN, token),
                    new KeyValuePair<string, string>(Utility.USER_DRYRUN, dryrun?"true":"false")
                });

                var httpClient = new HttpClient();

                res = await httpClient.PostAsync(Utility.LinkSXFIAccountPath, content);
                httpClient.Dispose();
            }
            catch (Exception e)
            {
                Logger.Error($"Exception when WebServiceUser.ValidateFacebookToken, {e}");
            }
            return res;
        }

        /// <summary>
        /// Sends DELETE with no body to the same link path that LinkSXFIAccount posts to. The token
        /// is set in the client's default headers, which SendAsync merges into the request.
        /// </summary>
        public async Task<HttpResponseMessage> UnlinkSXFIAccount(string token)
        {
            HttpResponseMessage res = null;
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Delete, Utility.LinkSXFIAccountPath);
                var httpClient = new HttpClient();

                httpClient.DefaultRequestHeaders.Add(Utility.USER_X_ACCESS_TOKEN, token);

                res = await httpClient.SendAsync(request);
                httpClient.Dispose();
            }
            catch (Exception e)
            {
                Logger.Error($"Exception when WebServiceUser.ValidateFacebookToken, {e}");
            }
            return res;
        }

        /// <summary>
        /// Posts only the email, with no token header, so it needs no session. The answer is in the
        /// returned response, which the caller must read.
        /// </summary>
        public async Task<HttpResponseMessage> CheckEmailExists(string email)
        {
            HttpResponseMessage res = null;
            try
            {
                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>(Utility.USER_EMAIL, email)
                });

                var httpClient = new HttpClient();
                res = await httpClient.PostAsync(Utility.EmailExistsPath, content);
                httpClient.Dispose();
                return res;
            }
            catch (Exception e)
            {
                Logger.Error($"Exception when WebServiceUser.CheckEmailExists, {e}");
            }
            return res;
        }
    }

    /// <summary>
    /// Holds the form field names shared by both service classes and builds each API endpoint URL
    /// on demand. Because the path properties re-read Server on every access, setting debug before
    /// a request switches that request between the staging and production roots.
    /// </summary>
    public static class Utility
    {
        public const string USER_FIRST_NAME = "firstName";
        public const string USER_LAST_NAME = "lastName";
        public const string USER_EMAIL = "email";
        public const string USER_DOB = "dateOfBirth";
        public const string USER_COUNTRY = "country";
        public const string USER_PASSWORD = "password";
        public const string USER_WANTS_EMAIL = "wantsEmail";
        public const string USER_OLD_PASSWORD = "oldPassword";
        public const string USER_NEW_PASSWORD = "newPassword";
        /// <summary>
        /// A header name, not a form field. Every token-bearing request except LinkSXFIAccount puts
        /// the session token under it.
        /// </summary>
        public const string USER_X_ACCESS_TOKEN = "x-access-token";
        public const string STAGEURL_FILE_NAME = "CreatvieStageServerUrl.txt";
        public const string USER_RESET_CODE = "resetCode";
        public const string USER_REG_SOURCE = "regSource";
        public const string USER_FBID = "facebookId";
        public const string USER_GOOGLEID = "googleId";
        /// <summary>
        /// Both social validation calls share this generic name; the SXFI calls use their own field
        /// names below.
        /// </summary>
        public const string USER_SOCIALTOKEN = "token";
        public const string USER_SXFITOKEN = "sxfitoken";
        public const string USER_TALRERIOTOKEN = "talreriotoken";
        public const string USER_DRYRUN = "dryrun";
        public const string PROD_SKU = "sku";
        public const string PROD_ID = "productId";
        public const string PROD_SERIAL_NUMBER = "serialNumber";
        public const string PROD_DATE_OF_PURCHASE = "dateOfPurchase";
        /// <summary>
        /// Same text as USER_COUNTRY, so product and user forms use one field name for country.
        /// </summary>
        public const string PROD_COUNTRY = "country";

        /// <summary>
        /// Paths are formed by plain concatenation onto these roots, so neither root may end with
        /// '/', or the result would contain "//". The host's appSettings keys
        /// "TalrerioStagingServerUrl" and "TalrerioServerUrl", or the host before a request, can
        /// point them elsewhere.
        /// </summary>
        public static string StagingServer = ConfigurationManager.AppSettings["TalrerioStagingServerUrl"] ?? "https://api.stage.talrerio.example/v1";
        public static string ProductionServer = ConfigurationManager.AppSettings["TalrerioServerUrl"] ?? "https://api.talrerio.example/v1";
        /// <summary>
        /// false selects ProductionServer and true selects StagingServer. It is a plain static
        /// field, so a change affects every later call in the process, from any thread.
        /// </summary>
        public static bool debug = false;


        public static string Server
        {
            // The only place that picks a root; every API path property below is built from this
            // value.
            get { return debug ? StagingServer : ProductionServer; }
        }


        public static string LoginPath
        {
            get { return Server + "/users/login"; }
        }

        public static string ChangePWDPath
        {
            get { return Server + "/users/password"; }
        }

        /// <summary>
        /// SignUpPath, GetUserPath and UpdateUserPath resolve to the same URL; the callers differ
        /// only by verb (POST, GET, PUT).
        /// </summary>
        public static string SignUpPath
        {
            get { return Server + "/users";  }
        }

        public static string GetUserPath
        {
            get { return Server + "/users";  }
        }

        public static string UpdateUserPath
        {
            get { return Server + "/users";  }
        }

        /// <summary>
        /// Shared by ForgetPassword (POST) and ResetPassword (PUT).
        /// </summary>
        public static string ResetPWDPath
        {
            get { return Server + "/users/password/reset";  }
        }

        /// <summary>
        /// These are absolute URLs kept as settable fields, not derived from Server, so debug
        /// leaves them unchanged. Each ends with access_token= so that the token the caller appends
        /// becomes that parameter's value.
        /// </summary>
        public static string FBLoginPath = "https://graph.facebook.com/v2.10/me?fields=id,first_name,last_name,email&access_token=";
        public static string GoogleLoginPath = "https://www.googleapis.com/oauth2/v3/userinfo?alt=json&access_token=";

        public static string ValidateFBTokenPath
        {
            get { return Server + "/users/validateFacebookToken"; }
        }
        public static string ValidateGoogleTokenPath
        {
            get { return Server + "/users/validateGoogleToken"; }
        }
        /// <summary>
        /// Used for both linking (POST) and unlinking (DELETE), and it sits outside the /users
        /// prefix.
        /// </summary>
        public static string LinkSXFIAccountPath
        {
            get { return Server + "/link/sxfi"; }
        }

        public static string LoginWithSXFIPath
        {
            get { return Server + "/users/loginWithSXFIToken"; }
        }

        public static string EmailExistsPath
        {
            get { return Server + "/users/checkEmailExists"; }
        }

        public static string RegisterProductPath
        {
            get { return Server + "/products/register"; }
        }

        public static string GetProductSPath
        {
            get { return Server + "/products/registered-products"; }
        }
        /// <summary>
        /// The only path with a trailing slash, because ModelMap appends the model number straight
        /// after it.
        /// </summary>
        public static string ModelMapPath
        {
            get { return Server + "/products/mappings/"; }
        }
    }
}
