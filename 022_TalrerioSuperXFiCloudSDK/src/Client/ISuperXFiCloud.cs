/*
 * Declares the public asynchronous surface of the cloud client. It covers sign-in and
 * registration, licenses, headphone and head-profile data, shared user data, firmware, store and
 * voucher calls, and debug logging. Every member returns a Task, and most take a login-token
 * string as their first argument. Several operations keep an Obsolete-marked overload next to its
 * replacement. Many members mirror one declared on the internal CloudServices interfaces, though
 * names and parameter shapes sometimes differ, as with GetLicenses and GetLicense or the two
 * RegisterUser forms.
 */
using Talrerio.SuperXFi.CloudSDK.CloudServices;

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;


namespace Talrerio.SuperXFi.CloudSDK.Client
{
    /// <summary>
    /// Public contract that callers program against; the CloudServices interfaces it parallels are
    /// internal and not visible outside the assembly.
    /// </summary>
    public interface ISuperXFiCloud
    {
        /// <summary>
        /// Both GetLicenses overloads keep the same four trailing arguments, so switching between
        /// them only adds or drops the leading login token.
        /// </summary>
        Task<LicenseStruct> GetLicenses(String sLoginToken, String sAppID, String sMaker, String sModel, bool bStatusOnly);
        Task<LicenseStruct> GetLicenses(String sAppID, String sMaker, String sModel, bool bStatusOnly);

        /// <summary>
        /// With two positional strings, as in Login(pw, mail), C# prefers the overload that needs
        /// no default values, so the call binds to the obsolete (email, password) form below. Name
        /// the argument, as in Login(pw, email: mail), to reach this one.
        /// </summary>
        Task<string> Login(string password, string email = null, string phone = null);
        /// <summary>
        /// Obsolete without the error flag only raises a compiler warning, so existing callers
        /// still build and run.
        /// </summary>
        [Obsolete("Use Login(string,string=null,string=null) instead.")]
        Task<string> Login(string email, string password);

        /// <summary>
        /// The Access value selects the social provider kind; it is passed together with that
        /// provider's OAuth token.
        /// </summary>
        Task<string> LoginSocial(string email, Access access, string oauthToken);

        /// <summary>
        /// The received handler gets the QR code text, and the completed handler gets a
        /// QRLoginResult plus a string. This matches AuthenticateQRCodeForResult&lt;T&gt; with T =
        /// string, and the returned CancellationTokenSource lets the caller request cancellation.
        /// </summary>
        Task<CancellationTokenSource> LoginQRCode(OnQRCodeReceivedHandler receivedQRCodeCallback, OnQRCodeLoginCompleted<string> completedCallback);

        Task RequestEmailVerification(string email);

        /// <summary>
        /// Email and phone both default to null; the signature itself does not force either one to
        /// be supplied.
        /// </summary>
        Task ResetPassword(string email = null, string phone = null);

        /// <summary>
        /// Takes the current password as well as the new one, alongside the login token.
        /// </summary>
        Task ChangePassword(string loginToken, string password, string newPassword);

        Task AddUserProduct(String loginToken, ProductInfo[] productInfo);

        Task LogOut(string loginToken);

        /// <summary>
        /// Returns the supported-device list as a string in encrypted form rather than as typed
        /// objects; GetSupportedDeviceUpdateTime returns a long beside it.
        /// </summary>
        Task<string> GetSupportDevicesAsEncryptedData(string sLoginToken);
        Task<long> GetSupportedDeviceUpdateTime(string sLoginToken);
        /// <summary>
        /// sortby maps string keys to a SortingOrder and defaults to null.
        /// </summary>
        Task<List<Headphone>> GetSupportedHeadphones(string loginToken, Dictionary<string, SortingOrder> sortby = null);
        Task<long> GetHeadphoneListUpdateStatus(string loginToken);

        /// <summary>
        /// The obsolete message asks callers to move to GetHeadphoneDataByHpid and pass the hpid
        /// value rather than the id.
        /// </summary>
        [Obsolete("Use GetHeadphoneDataByHpid() instead. Pass in hpid instead of id.")]
        Task<HeadphoneData> GetHeadphoneData(string loginToken, string productAuthId, string id, SamplingRate samplingRate = SamplingRate.SamplingRate48k, EQGainType eqGainType = EQGainType.EQGainEx);

        /// <summary>
        /// A three-argument call, or one whose fourth argument is a SamplingRate, binds to this
        /// obsolete overload. Passing a uint mask fourth binds to the newer one.
        /// </summary>
        [Obsolete("Use GetHeadphoneDataByHpid(string, string, string, uint, SamplingRate) instead")]
        Task<HeadphoneData> GetHeadphoneDataByHpid(string loginToken, string productAuthId, string hpid, SamplingRate samplingRate = SamplingRate.SamplingRate48k, EQGainType eqGainType = EQGainType.EQGainEx);
        /// <summary>
        /// Replaces the EQGainType parameter with a required uint supportedHPCompMask placed before
        /// samplingRate, so the mask must always be given.
        /// </summary>
        Task<HeadphoneData> GetHeadphoneDataByHpid(string loginToken, string productAuthId, string hpid, uint supportedHPCompMask, SamplingRate samplingRate = SamplingRate.SamplingRate48k);

        /// <summary>
        /// Get personal RR.
        /// </summary>
        /// <param name="channels">The list of speaker configuration.</param>
        /// <param name="modeChannels">The list of speaker configuration.
        /// e.g. string[] modeChannels = { "5.1", "5.1.2" };
        /// </param>
        Task<List<RRData>> GetPersonalRRData(string loginToken, string productAuthId, SamplingRate samplingRate = SamplingRate.SamplingRate48k
            , Channel[] channels = null, string[] modeChannels = null, int? metaDataVersion = null);

        /// <summary>
        /// Same filters and defaults as GetPersonalRRData, plus an explicit ID string after
        /// productAuthId.
        /// </summary>
        Task<List<RRData>> GetPersonalRRDataByID(string loginToken, string productAuthId, string ID, SamplingRate samplingRate = SamplingRate.SamplingRate48k
            , Channel[] channels = null, string[] modeChannels = null, int? metaDataVersion = null);

        /// <summary>
        /// bDemo is passed straight through as a flag alongside the product auth ID.
        /// </summary>
        Task<string> GetGlobalMedianID(string loginToken, string productAuthId, bool bDemo);

        Task DeleteUser(String loginToken);

        /// <summary>
        /// The email and phone overloads are told apart by where the bool sits. With six leading
        /// arguments ending in a bool, as in (email, pw, first, last, country, true), the call
        /// binds here; the phone form needs a seventh leading string for the passcode.
        /// </summary>
        Task<String> RegisterUser(string email, string password, string firstName, string lastName, string country, bool consentPromo, string prodName = null, string prodCode = null, string productId = null, Access? access = null, string oauthToken = null, bool noVerifyEmail = false);
        Task<String> RegisterUser(string phone, string passcode, string password, string firstName, string lastName, string country, bool consentPromo, string prodName = null, string prodCode = null, string productId = null, Access? access = null, string oauthToken = null, bool noVerifyEmail = false);

        Task<UserData> GetUserData(String loginToken);

        Task<bool> ValidateToken(String loginToken);

        /// <summary>
        /// GetMasterRRID, GetPersonalHeadProfileMeasurments and SelectRecentHeadProfile all take
        /// the same login token; mrrVer is an optional long in each place it appears.
        /// </summary>
        Task<String> GetMasterRRID(string loginToken);
        Task<List<PersonalHeadProfileCluster>> GetPersonalHeadProfileMeasurments(string loginToken, long? mrrVer = null);

        /// <summary>
        /// The three SelectRecentHeadProfile overloads accept either an ID string with an optional
        /// version, a HeadProfileCluster or a HeadProfileClusterInfoDetails.
        /// </summary>
        Task SelectRecentHeadProfile(string loginToken, String masterRRID, long? mrrVer = null);
        Task SelectRecentHeadProfile(string loginToken, HeadProfileCluster headProfile);
        Task SelectRecentHeadProfile(string loginToken, HeadProfileClusterInfoDetails headProfile);

        //Shared user data
        Task DeleteSharedUserData(string loginToken, string key);
        /// <summary>
        /// Shared user data is addressed by a string key; GetSharedUserData takes an optional
        /// updatedAt string, which defaults to null.
        /// </summary>
        Task<SharedUserDataStatus> GetSharedUserDataStatus(string loginToken);
        Task<SharedUserData> GetSharedUserData(string loginToken, string key, string updatedAt = null);
        Task SetSharedUserData(string loginToken, string key, string value);

        //Firmwares
        Task<bool> HasFirmwareUpdate(string loginToken, string productId, string firmwareVersion, string releaseNote);
        /// <summary>
        /// The six-argument firmware overloads add requestVerCode and isAdmin, both typed as
        /// strings rather than as a number and a bool.
        /// </summary>
        Task<bool> HasFirmwareUpdate(string loginToken, string productId, string firmwareVersion, string releaseNote, string requestVerCode, string isAdmin);
        Task<List<Firmware>> EnumFirmwareUpdates(string loginToken, string productId, string firmwareVersion, string releaseNotes);
        /// <summary>
        /// Only the six-argument form returns FirmwareListWithRequestedFirmware; the four-argument
        /// form returns a plain List&lt;Firmware&gt;.
        /// </summary>
        Task<FirmwareListWithRequestedFirmware> EnumFirmwareUpdates(string loginToken, string productId, string firmwareVersion, string releaseNotes, string requestVerCode, string isAdmin);
        Task<FirmwareData> GetFirmwareData(string loginToken, string productId, string firmwareVersion, string releaseNotes);
        Task<FirmwareData> GetFirmwareData(string loginToken, string productId, string firmwareVersion, string releaseNotes, string requestVerCode, string isAdmin);
        /// <summary>
        /// Looks up one firmware entry by ID, without the product and version arguments of the
        /// other two overloads.
        /// </summary>
        Task<FirmwareData> GetFirmwareData(string loginToken, string firmwareId);

        //HeadProfileClusters
        Task<Dictionary<string, HeadProfileInfo>> GetHeadProfileClustersUpdateInfo(String loginToken, params String[] ids);

        //UserAccounts
        Task<bool> IsUserExists(string email = null, string phone = null);

        // Microsoft PWA
        Task<Talrerio.SuperXFi.CloudSDK.CloudServices.CampaignsList> GetCampaigns(string sLoginToken, string sCountry, string sPlatform, string sPlatformVerCode, string sProductId);
        /// <summary>
        /// ActivateVoucher, GetPackageDownloadUrl, SetUserB2BKeys and the neighbouring store calls
        /// each return a dedicated CloudServices type, except CreateUserDeviceAuthorizationToken
        /// and GetMSStorePurchases, which return strings.
        /// </summary>
        Task<Talrerio.SuperXFi.CloudSDK.CloudServices.ActivateVoucherInfo> ActivateVoucher(string sLoginToken, string sCode);
        Task<string> CreateUserDeviceAuthorizationToken(string sLoginToken);
        Task<Talrerio.SuperXFi.CloudSDK.CloudServices.PackagesList> GetPackages(string sLoginToken, string sStoreId, string sVerCode, string sReleaseNote);
        Task<Talrerio.SuperXFi.CloudSDK.CloudServices.PackageDownloadUrlInfo> GetPackageDownloadUrl(string sLoginToken, string sPackageId);
        Task<Talrerio.SuperXFi.CloudSDK.CloudServices.AzureADAccessTokensList> GetAzureADAccessTokens(string sLoginToken);
        Task<Talrerio.SuperXFi.CloudSDK.CloudServices.UserB2bKeys> SetUserB2BKeys(string sLoginToken, string sB2BKeyDurable, string sB2BKeySubscription);
        Task<string> GetMSStorePurchases(string sLoginToken, string sFlag);

        //Analytics

        /// <param name="data">Data should be an JSON string with max 5000 chars.</param>
        /// <param name="info">Info should be an JSON string with max 5000 chars.</param>
        Task<string> AddAppDebugLog(string sLoginToken, string logId, string logIdx
            , string app, string appVer, string device, string devOS, string devOSVer
            , string data, string info);
    }
}
