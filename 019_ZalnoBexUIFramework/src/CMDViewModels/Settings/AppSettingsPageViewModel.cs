/*
 * Extends the cloud update settings page with an update check, a version history viewer and hidden
 * click counters on the version area. The update check records the last check time and asks the
 * updater whether a newer build exists. If one does, it offers the build with its size and
 * what's-new text, and starts the update when the user accepts. Eight left clicks switch the
 * product config to InternalBeta mode, then refresh version history and product config and fire
 * SwitchAppModeEvent. UpdateVersion tags the shown version with the active mode.
 */
using System;
using System.Windows.Input;
using Talrerio.Platform.Devices.Models;
using System.Windows;
using ZalnoBex.UI.Framework.Services.Update;
using ZalnoBex.UI.Framework.Utils;
using log4net;
using GalaSoft.MvvmLight.Command;
using ZalnoBex.UI.Framework.Settings;
using ZalnoBex.UI.Framework.Services.Products;
using GalaSoft.MvvmLight;
using ZalnoBex.UI.Framework.Events;

namespace ZalnoBex.UI.Framework.CMDViewModels.Settings
{
    public class AppSettingsPageViewModel : CloudUpdateGeneralSettingsPageViewModel
    {
        #region Members

        private ComponentUpdate componentUpdate;
        public RelayCommand ShowVersionHistoryCommand { get; set; }
        /// <summary>
        /// Stays empty in Normal mode; UpdateVersion sets it to "Beta" or "Internal Beta".
        /// </summary>
        private string version_subfix = "";
        public override string Version
        {
            get { return version.ToString() + (version_subfix.Length > 0 ? (" (" + version_subfix + ")") : ""); }
        }

        #endregion

        #region Constructor

        public AppSettingsPageViewModel(Device device, string softwareName) : base(device, softwareName)
        {
            ShowVersionHistoryCommand = new RelayCommand(ShowVersionHistory);
            componentUpdate = new ComponentUpdate();
        }

        #endregion Constructor

        #region Interfaces

        #endregion Interfaces

        #region Private Methods

        /// <summary>
        /// Any exception from the updater, config or update calls is caught here, logged, and
        /// reported as a failed check.
        /// </summary>
        protected override async void UpdateApplication()
        {
            string softwareId = SoftwareName;
            ComponentUpdate appUpdate = new ComponentUpdate();

            try
            {
                lastCheckUpdateTime = Updater.LastChecked;
                RaisePropertyChanged(() => LastCheckUpdateTime);

                var updateAvailable = await Updater?.HasUpdateAsync(softwareId, version, true);

                // The config is fetched before branching because GetVersion needs it to work out
                // the offered version.
                var config = await ProductConfigService.Instance.GetProductConfigAsync(softwareId);
                if (updateAvailable == true)
                {
                    long fileSize = await Updater.GetUpdateFileSizeAsync(softwareId, EComponent.Application);
                    var newVersion = appUpdate.GetVersion(device, EComponent.Application, config, true);

                    var appWhatsNew = await appUpdate.GetAppWhatsNew(version.ToString());
                    bool optionalUpdate = appUpdate.OptionalUpdate(device, softwareId, EComponent.Application, newVersion, fileSize, false, appWhatsNew);
                    // The update starts only when OptionalUpdate reports that the user accepted
                    // the offered version.
                    if (optionalUpdate)
                    {
                        await appUpdate.StartUpdateComponent(softwareId, EComponent.Application, newVersion, device);
                    }
                }
                else
                {
                    Utility.ShowMessageBox(String.Format(Utility.GetLocalizedValue<string>("resStrMsgAppIsUpToDate")), softwareId, MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Error checking for app updates ", ex);
                Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resStrMsgFailToCheckUpdate"), softwareId, MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Uses the shared componentUpdate instance and shows the text it returns under the
        /// localized version history title.
        /// </summary>
        private async void ShowVersionHistory()
        {
            string whatsnew = await componentUpdate.GetAppWhatsNew(string.Empty);
            Utility.ShowMessageBox(whatsnew, Utility.GetLocalizedValue<string>("resVersionHistory"));
        }

        protected override async void ChangeAppLanguage(string language)
        {
            base.ChangeAppLanguage(language);

            // A null language only runs the base handling; any other value also refetches the
            // version history.
            if(language != null)
            {
                await AppVersionHistoryService.Instance.CheckAndRetrieveVersionHistoryAsync(true);
            }
        }
        
        protected override async void OnInternalTestClick(MouseButtonEventArgs obj)
        {
            bool isRightMouse = obj.ChangedButton == MouseButton.Right;
            if (isRightMouse)
            {
                // Right clicks are counted up to 8. The eighth one zeroes the version once, and
                // later right clicks change nothing.
                if (versionClickCount < 8)
                {
                    ++versionClickCount;
                    if (versionClickCount == 8)
                    {
                        this.version = new Version(0, 0, 0, 0); // To display the newest version in UI about
                        RaisePropertyChanged(() => Version);
                    }
                }
            }

            // Left clicks stop counting at 8, so the mode switch below runs once. UpdateVersion
            // also sets the counter to 8 whenever InternalBeta is already active.
            if (obj.ChangedButton == MouseButton.Left && developerCount < 8)
            {
                ++developerCount;
                if (developerCount == 8)
                {
                    Logger.Info("Face the wrath of the developers!");

                    // The mode is set first because UpdateVersion, the version history and the
                    // forced config fetch all depend on the active mode.
                    ProductConfigService.Instance.SetActiveMode(ProductConfigService.AppMode.InternalBeta);
                    UpdateVersion();

                    AppVersionHistoryService.Instance.ClearCachedVersionHistory();
                    await AppVersionHistoryService.Instance.CheckAndRetrieveVersionHistoryAsync(true);

                    await ProductConfigService.Instance.GetProductConfigAsync(SoftwareName, true);
                    SimpleEventDispatcher.Fire(SimpleEventType.SwitchAppModeEvent, null);
                }
            }   

        }
        /// <summary>
        /// Does nothing in Normal mode. In other modes it syncs developerCount, e.g. 8 for
        /// InternalBeta and 0 otherwise, sets the suffix, and updates the release notes.
        /// </summary>
        protected override void UpdateVersion()
        {
            var mode = ProductConfigService.Instance.GetActiveMode();

            if (mode != ProductConfigService.AppMode.Normal)
            {
                developerCount = mode == ProductConfigService.AppMode.InternalBeta ? 8 : 0;
                version_subfix = "Beta";
                version_subfix = mode == ProductConfigService.AppMode.InternalBeta ? "Internal " + version_subfix : version_subfix;
                RaisePropertyChanged(() => Version);

                AppVersionHistoryService.Instance.UpdateReleaseNotes();
                Logger.Debug("ReleaseNotes url is: " + AppVersionHistoryService.Instance.ReleaseNotes.FileUrl);
            }
        }

        #endregion Private Methods
    }
}
