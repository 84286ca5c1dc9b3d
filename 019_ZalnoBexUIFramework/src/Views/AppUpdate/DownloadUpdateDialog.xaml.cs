/*
 * Modal window that guides the user through downloading and then installing an application update.
 * ShowDialogWith resets the state to Unknown, fills in the texts, hides the progress area, and
 * blocks in ShowDialog until the window closes. The first click on the download button reports
 * ProceedDownload and disables the button; SetDownloadProgress updates the bar and, on completion,
 * re-enables the button as Install, so a second click reports ProceedInstall. Every state change
 * goes through NotifyDownloadUpdateStatusChanged, which records it in UpdateStatus and calls the
 * DownloadUpdateStatusChanged delegate.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ZalnoBex.UI.Framework.Utils;

namespace ZalnoBex.UI.Framework.Views.AppUpdate
{
    /// <summary>
    /// Interaction logic for DownloadUpdateDialog.xaml
    /// </summary>
    public partial class DownloadUpdateDialog : Window
    {
        private DownloadUpdateStatus UpdateStatus;
        /// <summary>
        /// Optional callback; when null, state changes are still recorded in UpdateStatus but not
        /// reported.
        /// </summary>
        public DownloadUpdateStatusChangedEvent DownloadUpdateStatusChanged = null;

        public DownloadUpdateDialog()
        {
            InitializeComponent();
        }

        public void ShowDialogWith(string AMessageBoxText, string ACaption, string AProgressTitle)
        {
            UpdateStatus = DownloadUpdateStatus.Unknown;

            btnDownload.Content = Utility.GetResourceString("resStrDownload", "");
            lblMainTitle.Content = ACaption;
            tbMessage.Text = AMessageBoxText;
            lblDonwload.Content = AProgressTitle;
            gridProgress.Visibility = Visibility.Collapsed;
            ShowDialog();
        }

        /// <summary>
        /// Only the completed call changes the labels and re-enables the button; plain progress
        /// calls leave it disabled.
        /// </summary>
        public void SetDownloadProgress(int APercentage, bool ACompleted = false)
        {
            pbProgress.Value = APercentage;
            lblProgress.Content = APercentage + "%";

            if (ACompleted)
            {
                lblDonwload.Content = Utility.GetResourceString("resStrDownloadCompleted", "");
                btnDownload.Content = Utility.GetResourceString("resStrInstall", "");
                btnDownload.IsEnabled = true;
            }
        }

        #region Title Bar

        private void gridTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragWindow(sender, e);
        }

        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left mouse button to be down, which holds here because it is only
            // reached from a MouseLeftButtonDown handler.
            DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            StopUpdate();
        }

        /// <summary>
        /// Returns 0.0 when the resource is missing or is not a double, since both errors are
        /// swallowed.
        /// </summary>
        private double GetLocalResourceDouble(string ResName)
        {
            double val = 0.0;
            try
            {
                val = (double)this.FindResource(ResName);
            }
            catch (Exception)
            {

            }
            return val;
        }

        private void NotifyDownloadUpdateStatusChanged(DownloadUpdateStatus AUpdateStatus)
        {
            UpdateStatus = AUpdateStatus;
            if (DownloadUpdateStatusChanged != null)
            {
                DownloadUpdateStatusChanged(AUpdateStatus);
            }
        }
        #endregion


        #region Control Buttons

        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            // After ProceedInstall or either cancel no branch matches, so further clicks do
            // nothing.
            if (UpdateStatus == DownloadUpdateStatus.Unknown)
            {
                btnDownload.IsEnabled = false;
                gridProgress.Visibility = Visibility.Visible;
                NotifyDownloadUpdateStatusChanged(DownloadUpdateStatus.ProceedDownload);
            }
            else if (UpdateStatus == DownloadUpdateStatus.ProceedDownload)
            {
                NotifyDownloadUpdateStatusChanged(DownloadUpdateStatus.ProceedInstall);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            StopUpdate();
        }

        private void StopUpdate()
        {
            // An enabled button means no download is running, either before it starts or after it
            // completes, so the whole update is cancelled; a disabled one means a download is in
            // progress.
            NotifyDownloadUpdateStatusChanged(btnDownload.IsEnabled ? DownloadUpdateStatus.CancelUpdate : DownloadUpdateStatus.CancelDownload);
        }
        #endregion
    }
}
