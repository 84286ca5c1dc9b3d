/*
 * Resets a USB device interface through an elevated, hidden cmd.exe that runs devcon.exe from the
 * app's Tool folder to disable, then re-enable, one hardware ID. RepairCommand runs Repair, which
 * raises RepairDone one second after the process starts.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.Platform.Devices.Models;
using RelayCommand = GalaSoft.MvvmLight.Command.RelayCommand;
using ZalnoBex.UI.Framework.Services;
using Talrerio.Platform.Analytics;

namespace Talrerio.SBConnect2.X3.ViewModels
{
    public class RepairCDCPageViewModel : ProductPageViewModel
    {
        public RelayCommand RepairCommand { get; private set; }

        public RepairDoneEventHandler RepairDone;

        public RepairCDCPageViewModel(Device device) : base(device)
        {

            RepairCommand = new RelayCommand(Repair, false);
        }


        private void Repair()
        {
            string appPath = Utility.GetAppExecutionPath();

            // Quoting the hardware ID stops cmd from reading its ampersands as command separators.
            string disable = " disable " + "\"" + @"USB\VID_041E&PID_3264&MI_01" + "\"";
            string enable = " enable " + "\"" + @"USB\VID_041E&PID_3264&MI_01" + "\"";

            string devconPath = appPath + @"\Tool\devcon.exe";
            // Quoting the path keeps an install folder that contains spaces as one token.
            devconPath = "\"" + devconPath + "\"";

            disable = devconPath + disable;
            enable = devconPath + enable;


            var process = new Process();
            process.StartInfo.FileName = "cmd.exe";


            // The && chaining means enable runs only if disable and the two-second timeout both
            // succeed.
            var disableAndEnable = disable + " && timeout 2 && " + enable;
            process.StartInfo.Arguments = "/c " + "\"" + disableAndEnable + "\"";

            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.StartInfo.Verb = "runas";

            try
            {
                process.Start();
            }
            catch (Win32Exception)
            {
                // The elevation prompt was declined or the process could not be started.
                return;
            }
            // Nothing waits for the process to exit, so the devcon steps may still be running when
            // RepairDone fires.
            Thread.Sleep(1000);
            RepairDone?.Invoke();
        }
    }
}
