/*
 * Static helpers that sign in to, link and unlink an SXFI account through the TalrerioAccount
 * singleton. SignInSXFI collects a token and email from a modal dialog. LinkUnlinkSXFIAccount then
 * resolves the token's email through GetSXFIEmail and asks the user to confirm. It either unlinks,
 * or probes with CanLinkSXFI before linking, and refreshes the user afterwards. No state is kept
 * between calls, and the wait cursor is shown around each cloud round trip.
 */
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.Views.SXFI;
using Talrerio.Platform.Cloud;
using Talrerio.Platform.Devices.Models;
using GalaSoft.MvvmLight;
using log4net;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Talrerio.SuperXFi.CloudSDK;
using Talrerio.SuperXFi.CloudSDK.Client;
using Talrerio.SuperXFi.CloudSDK.CloudServices;
using System.Reflection;

namespace ZalnoBex.UI.Framework.ViewModels.SXFI
{
    public static class SXFILinkUtility
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns null for an empty token, for null user data, or when a CloudSDKRequestException
        /// is thrown (logged at debug level); other exceptions reach the caller. A new cloud client
        /// is created on each call.
        /// </summary>
        public static async Task<string> GetSXFIEmail(string sxfiToken)
        {
            if (!string.IsNullOrEmpty(sxfiToken))
            {
                SuperXFiCloud cloudClient = new SuperXFiCloud(Constants.SxfiAppAccessToken, false);
                try
                {
                    UserData userData = await cloudClient.GetUserData(sxfiToken);
                    if (userData != null)
                    {
                        return userData.Email;
                    }
                }
                catch (CloudSDKRequestException exCloudSDKRequest)
                {
                    Logger.Debug("failed to retrieve sxfi userdata", exCloudSDKRequest);
                }
            }

            return null;
        }

        /// <summary>
        /// The dialog is modal and owned by the main window; if it is not confirmed, the result is
        /// a tuple of two nulls rather than a null tuple, so callers check the items.
        /// </summary>
        public static Tuple<string, string> SignInSXFI(Device device)
        {
            SuperXFiLoginDialog superXFiLoginDialog = new SuperXFiLoginDialog(device);
            superXFiLoginDialog.Owner = Application.Current.MainWindow;
            if (superXFiLoginDialog.ShowDialog().GetValueOrDefault())
            {
                string sxfiToken = superXFiLoginDialog.Token;
                string sxfiEmail = superXFiLoginDialog.UserEmail;
                return new Tuple<string, string>(sxfiToken, sxfiEmail);
            }

            return new Tuple<string, string>(null, null);
        }

        /// <summary>
        /// The isSXFILinked flag picks unlink; otherwise a token is required, for example
        /// isSXFILinked false with a null token returns false without any prompt.
        /// </summary>
        public static async Task<bool> LinkUnlinkSXFIAccount(Device device, bool isSXFILinked, string sxfiToken = null, bool skipConfirm = false)
        {
            bool isSuccessful = false;
            if (isSXFILinked || !string.IsNullOrEmpty(sxfiToken))
            {
                Mouse.OverrideCursor = Cursors.Wait;
                string sxfiEmail = await GetSXFIEmail(sxfiToken);
                Mouse.OverrideCursor = null;
                // When unlinking, the token may be null, so GetSXFIEmail returns null; linking
                // goes ahead only if the token resolved to an email, which fills the confirmation
                // text.
                if (isSXFILinked || !string.IsNullOrEmpty(sxfiEmail))
                {
                    string msg = isSXFILinked ? Utility.GetLocalizedValue<string>("resUnlinkSXFIText") : string.Format(Utility.GetLocalizedValue<string>("resLinkSXFIText"), sxfiEmail);
                    string btnPosText = Utility.GetLocalizedValue<string>(isSXFILinked ? "resUnlink" : "resLink");
                    string title = Utility.GetLocalizedValue<string>(isSXFILinked ? "resUnlinkSXFI" : "resLinkSXFI");
                    // The skipConfirm flag bypasses the message box; any result other than OK ends
                    // with false.
                    if (skipConfirm || Utility.ShowMessageBoxWithSpecificBtn(msg, btnPosText, title) == MessageBoxResult.OK)
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                        if (isSXFILinked)
                        {
                            bool isUnlinkSuccess = await TalrerioAccount.Instance.UnlinkSXFIAccount();
                            if (isUnlinkSuccess)
                            {
                                // Success for an unlink is the result of refreshing the user, and
                                // that refresh only runs after the unlink succeeded.
                                isSuccessful = await TalrerioAccount.Instance.FetchUser();
                            }
                        }
                        else
                        {
                            bool canLink = await CanLinkSXFI(sxfiToken);
                            if (canLink)
                            {
                                // Success for a link is the link call's own result; the result of
                                // the following FetchUser is ignored.
                                isSuccessful = await TalrerioAccount.Instance.LinkSXFIAccount(sxfiToken);
                                await TalrerioAccount.Instance.FetchUser();
                            }
                        }
                        Mouse.OverrideCursor = null;
                        Logger.Debug("link/unlink successful:" + isSuccessful);
                    }
                }
            }

            return isSuccessful;
        }

        public static async Task<bool> CanLinkSXFI(string sxfiToken)
        {
            // Passes true as the second argument; the result gates the real link call in
            // LinkUnlinkSXFIAccount.
            bool result = await TalrerioAccount.Instance.LinkSXFIAccount(sxfiToken, true);
            return result;
        }
    }
}
