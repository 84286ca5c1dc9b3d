/*
 * Drives the update page. Update checks for internet, then downloads a firmware installer, an
 * application installer, or both through the updater, and reports download percent through
 * Progress. IsUpdating, IsFinished and HasConnectionError are the flags the view binds to.
 * Continue relies on the installer files that Update stored: it starts them, chaining both through
 * cmd when both exist, and then shuts the application down.
 */
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Network;
using ZalnoBex.UI.Framework.Services.Update;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace ZalnoBex.UI.Framework.ViewModels.Update
{
    public class DashboardPageViewModel : ProductPageViewModel
    {
        public RelayCommand UpdateCommand { get; set; }

        public RelayCommand ContinueCommand { get; set; }

        public IUpdater Updater { get; }

        /// <summary>
        /// A null version skips the application download in Update; in the same way, a null
        /// RequiredFirmwareVersion skips the firmware download.
        /// </summary>
        public Version RequiredAppVersion { get; }

        public Version RequiredFirmwareVersion { get; }

        private int progress;

        public int Progress
        {
            get { return progress; }
            set
            {
                progress = value;
                RaisePropertyChanged(() => Progress);
            }
        }

        private bool isUpdating;

        public bool IsUpdating
        {
            get { return isUpdating; }
            set
            {
                isUpdating = value;
                RaisePropertyChanged(() => IsUpdating);
            }
        }

        private bool isFinished;

        public bool IsFinished
        {
            get { return isFinished; }
            set
            {
                isFinished = value;
                RaisePropertyChanged(() => IsFinished);
            }
        }

        private bool hasConnectionError;

        public bool HasConnectionError
        {
            get { return hasConnectionError; }
            set
            {
                hasConnectionError = value;
                RaisePropertyChanged(() => HasConnectionError);
            }
        }

        /// <summary>
        /// Set by Update and read by Continue; each is null when its download was skipped or
        /// returned no file.
        /// </summary>
        private FileInfo appInstallerFile;
        private FileInfo firmwareInstallerFile;

        public DashboardPageViewModel(Device device, IUpdater updater, Version requiredAppVersion, Version requiredFirmwareVersion) : base(device)
        {
            UpdateCommand = new RelayCommand(this.Update);
            ContinueCommand = new RelayCommand(this.Continue);

            Updater = updater;
            RequiredAppVersion = requiredAppVersion;
            RequiredFirmwareVersion = requiredFirmwareVersion;
        }

        private async void Update(object obj)
        {
            // Without internet, only the connection-error flag is set, and the other flags keep
            // their values.
            if (NetworkConnectionService.Instance.IsInternetAvailable())
            {
                IsUpdating = true;
                IsFinished = false;
                HasConnectionError = false;
                if (Updater != null)
                {
                    // Firmware is fetched before the app, and success stays true only if every
                    // requested download returned a file.
                    bool success = true;
                    
                    // Update firmware
                    if (RequiredFirmwareVersion != null)
                    {
                        // The progress handler is attached for a single download and removed right
                        // after it, so each download reports its own percentage through the same
                        // Progress property.
                        Updater.DownloadProgressChanged += Updater_DownloadProgressChanged;
                        firmwareInstallerFile = await Updater.UpdateComponentAsync(device.DeviceName, EComponent.Firmware);
                        Updater.DownloadProgressChanged -= Updater_DownloadProgressChanged;

                        success &= firmwareInstallerFile != null;
                    }                    

                    // Update app
                    if (RequiredAppVersion != null)
                    {
                        Updater.DownloadProgressChanged += Updater_DownloadProgressChanged;
                        FileInfo appInstaller = await Updater.UpdateApplicationAsync("SXFi Control", RequiredAppVersion?.ToString());
                        appInstallerFile = appInstaller;
                        Updater.DownloadProgressChanged -= Updater_DownloadProgressChanged;

                        success &= appInstallerFile != null;
                    }

                    // IsUpdating is cleared even on failure, while IsFinished needs every
                    // requested file; for example, a firmware file with a null app file leaves
                    // IsFinished false.
                    IsUpdating = false;

                    if (success)
                    {
                        IsFinished = true;
                    }
                }
            }
            else
            {
                HasConnectionError = true;
            }
        }

        private void Updater_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            if (e != null)
            {
                // ProgressPercentage is the 0–100 value carried by download progress events.
                Progress = e.ProgressPercentage;
            }
        }

        private void Continue(object obj)
        {
            // update firmware according to .exe file generated from updater

            string startFile = string.Empty;
            string arguments = string.Empty;

            // The existence check skips an installer whose file is no longer on disk.
            if (firmwareInstallerFile != null && File.Exists(firmwareInstallerFile.FullName))
            {
                startFile = firmwareInstallerFile.FullName;
            }

            if (appInstallerFile != null && File.Exists(appInstallerFile.FullName))
            {
                // If only the app installer exists, it starts directly. If both exist, cmd /C runs
                // ""fw.exe" && "app.exe"", so the app installer starts only after the firmware
                // installer exits successfully.
                if (string.IsNullOrEmpty(startFile))
                {
                    // No firmware executable so just launch the app updater
                    startFile = appInstallerFile.FullName;
                }
                else
                {
                    // Need to launch both firmware and app updators, use cmd to wait for firmware install to finish before launching app updater
                    arguments = "/C \"\"" + startFile + "\" && \"" + appInstallerFile.FullName + "\"\"";
                    startFile = "cmd.exe";
                }
            }

            var proc = new Process();
            proc.StartInfo.FileName = startFile;
            proc.StartInfo.Arguments = arguments;
            // The hidden window style also hides the cmd console in the chained case.
            proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            proc.Start();

            // The application exits right after starting the installers and does not wait for
            // them.
            Application.Current.Shutdown();
        }
    }
}
