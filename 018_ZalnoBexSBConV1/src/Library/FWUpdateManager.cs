/*
 * Checks a device's firmware for updates and keeps, per firmware ID, the last check date and the
 * newest version found. SetFirmwareID must be called first, because every registry read and write
 * and the service query use the stored firmware ID. IsAutoCheckFirmwareUpdateNow reads the date
 * that CheckFirmwareUpdate writes, and GetLatestFWVersion reads the version it stores.
 */
using System;
using System.Reflection;
using log4net;
using ZalnoBex.UI.Framework.Services;
using RegistryKeyUtility = ZalnoBex.MB.Utilities.RegistryKeyUtility;

namespace ZalnoBex.SBConV1.Library
{
    /// <summary>
    /// Firmware update check for the current device: asks the software update service for the
    /// firmware ID and keeps the last check date and latest version per firmware ID.
    /// </summary>
    public static class FWUpdateManager
    {
        private const string AppId = "ZalnoBex.SBConV1";
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly CTSwUpd.CCTSoftwareUpdate softwareUpdateCtrl = new CTSwUpd.CCTSoftwareUpdate();
        private static string firmwareId = "";
        private static string deviceName = "";
        private static string serialNumber = "";

        public static bool UpdatingInProgress;

        public static void SetFirmwareID(string strFirmwareID) { firmwareId = strFirmwareID ?? ""; }

        public static void SetDeviceName(string strDeviceName) { deviceName = strDeviceName ?? ""; }

        public static void SetSerialNumer(string strSerialNumber) { serialNumber = strSerialNumber ?? ""; }

        public static DateTime GetLastCheckFirmwareUpdateDate()
        {
            // The date is kept as DateTime.ToBinary ticks. With no value stored, the default 0L
            // gives DateTime.MinValue, so a device that has never been checked counts as due.
            return DateTime.FromBinary(RegistryKeyUtility.GetCurrentUserRegistryKey(firmwareId, "LastCheckFirmwareUpdate", AppId, 0L));
        }

        /// <summary>Due after more than 14 days, or when the last check lies in the future.</summary>
        public static bool IsAutoCheckFirmwareUpdateNow()
        {
            DateTime lastCheckTime = GetLastCheckFirmwareUpdateDate();
            // Example: a last check 15 days ago gives 15 > 14, so a check is due. A date later
            // than now, such as after a clock change, also forces a check.
            return (DateTime.Now - lastCheckTime).TotalDays > 14 || lastCheckTime > DateTime.Now;
        }

        public static string GetLatestFWVersion()
        {
            string strFWVer = RegistryKeyUtility.GetCurrentUserRegistryKey(firmwareId, "LatestFWVersion", AppId, "0.0.0");
            // A missing or empty stored value both come back as "0.0.0".
            return string.IsNullOrEmpty(strFWVer) ? "0.0.0" : strFWVer;
        }

        public static UpdateCheckStatus CheckFirmwareUpdate(string strCurrentVersion, bool bSilent)
        {
            // The date is written before the try. A check that fails or throws still counts, so
            // the next automatic check waits another 14 days.
            RegistryKeyUtility.SetCurrentUserRegistryKey(firmwareId, "LastCheckFirmwareUpdate", AppId, DateTime.Now.ToBinary());
            try
            {
                string newVer, newVerEx;
                long fileSize;
                int ret = softwareUpdateCtrl.Check(firmwareId, strCurrentVersion, 0, out newVer, out newVerEx, out fileSize);
                if (ret != CTSwUpd.CCTSoftwareUpdate.S_OK)
                    return UpdateCheckStatus.FailToCheck;
                // An empty new version means nothing newer exists. LatestFWVersion is left as it
                // was.
                if (string.IsNullOrEmpty(newVer))
                    return UpdateCheckStatus.FirmwareIsTheLatest;
                // Only a real update changes the stored latest version.
                RegistryKeyUtility.SetCurrentUserRegistryKey(firmwareId, "LatestFWVersion", AppId, newVer);
                Logger.Debug(string.Format("Firmware update {0} for {1} ({2})", newVer, deviceName, serialNumber));
                return UpdateCheckStatus.UpdateIsAvailable;
            }
            catch (Exception ex)
            {
                // Any exception from the service is logged and reported as FailToCheck, not
                // thrown.
                Logger.Debug(ex);
                return UpdateCheckStatus.FailToCheck;
            }
        }
    }
}
