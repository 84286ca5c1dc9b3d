/*
 * Declares the internal account contract and the two public QR-login callback delegates. QR
 * sign-in goes through AuthenticateQRCodeForResult<T>: one handler receives the QR code text, the
 * other reports a QRLoginResult with a payload of type T, and the returned CancellationTokenSource
 * lets the caller request cancellation. The remaining members cover licenses, passwords, user
 * data, head-profile clusters and store calls, each awaited as a Task.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using RestSharp;
using RestSharp.Serialization.Json;


using System.Security.Cryptography;

namespace Talrerio.SuperXFi.CloudSDK.CloudServices
{
    /// <summary>
    /// Generic over the result payload, so the same delegate serves any auth result type; the
    /// public LoginQRCode uses it with T = string.
    /// </summary>
    public delegate void OnQRCodeLoginCompleted<T>(QRLoginResult statusCode, T authResult);
    public delegate void OnQRCodeReceivedHandler(string qrCodeString);

    /// <summary>
    /// Internal, so only this assembly sees it, while the delegates above stay public for the
    /// client's LoginQRCode signature.
    /// </summary>
    internal interface IUserAccountManagement
    {
        Task<LicenseStruct> GetLicense(
            string sLoginToken,
            String sAppID,
            String sMaker,
            String sModel,
            bool bStatusOnly);

        Task AddUserProduct(String loginToken, ProductInfo[] productInfos);

        Task ChangePassword(String loginToken, String password, String newPassword);

        Task<UserData> GetUserData(String loginToken);

        Task<bool> ValidateToken(String loginToken);

        Task DeleteUserData(string loginToken);

        Task<HeadProfileCluster> GetHeadProfileClusterInfo(string loginToken);

        Task<List<PersonalHeadProfileCluster>> GetPersonalHeadProfileClusterInfo(string loginToken,
            long? mrrVer = null);

        Task<string> LoginSocial(string email, Access access, string oauthToken);

        Task<string> Login(string password, string email = null, string phone = null);

        /// <summary>
        /// As on the public client, a two-argument positional call binds to this obsolete overload
        /// instead of the optional-parameter form above.
        /// </summary>
        [Obsolete("Use Login(string,string=null,string=null) instead.")]
        Task<string> Login(string email, string password);

        /// <summary>
        /// T is chosen per call and must match the completion handler's type argument. The three
        /// string keys are passed alongside the two handlers.
        /// </summary>
        Task<CancellationTokenSource> AuthenticateQRCodeForResult<T>(String Code4cc,
            String qrResultKey, String authResultKey,
            OnQRCodeReceivedHandler receivedQRCodeCallback, OnQRCodeLoginCompleted<T> completedCallback);

        Task LogOut(string loginToken);

        /// <summary>
        /// A single signature carries email, phone and passcode together, whereas the public client
        /// splits them into an email overload and a phone overload. noVerifyEmail defaults to
        /// false.
        /// </summary>
        Task<string> RegisterUser(string email, string phone, string passcode, string password, string firstName, string lastName, string country,
             bool consentPromo, string prodName = null, string prodCode = null, string productId = null, Access? access = null, string oauthToken = null
             , bool noVerifyEmail = false);

        Task RequestEmailVerification(string email);

        Task ResetPassword(string email = null, string phone = null);

        /// <summary>
        /// date is a long, and the recent list of HeadProfileClusterInfoDetails defaults to null.
        /// </summary>
        Task SetUserHeadProfileClusterId(string loginToken, string id, long date, List<HeadProfileClusterInfoDetails> recent = null);

        Task<bool> IsUserExists(string email = null, string phone = null);


        // Microsoft PWA
        Task<CampaignsList> GetCampaigns(string sLoginToken, string sCountry, string sPlatform, string sPlatformVerCode, string sProductId);
        Task<ActivateVoucherInfo> ActivateVoucher(string sLoginToken, string sCode);
        Task<string> CreateUserDeviceAuthorizationToken(string sLoginToken);
        Task<PackagesList> GetPackages(string sLoginToken, string sStoreId, string sVerCode, string sReleaseNote);
        Task<PackageDownloadUrlInfo> GetPackageDownloadUrl(string sLoginToken, string sPackageId);
        Task<AzureADAccessTokensList> GetAzureADAccessTokens(string sLoginToken);
        Task<UserB2bKeys> SetUserB2BKeys(string sLoginToken, string sB2BKeyDurable, string sB2BKeySubscription);
        Task<string> GetMSStorePurchases(string sLoginToken, string sFlag);
    };
}
