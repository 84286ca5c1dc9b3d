/*
 * Opens the save-preset dialog centred on the application's main window and reports whether the
 * user confirmed a name, which comes back through ANewName.
 */
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.Views;
using log4net;
using System.Windows;

namespace ZalnoBex.UI.Framework.Services
{
    public class PresetDialogService
    {
        public static bool GetPresetSaveName(double ALeft, double ATop, int AMaxLength, char[] AInvalidChars, ref string ANewName)
        {
            bool result = false;
            // Any exception while creating or showing the dialog is swallowed, so the method then
            // returns false.
            try
            {
                SavePresetDialog dialog = new SavePresetDialog();
                dialog.ShowInTaskbar = false;
                dialog.Owner = Application.Current.MainWindow;
                dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                //// Show Save Preset Dialog
                result = dialog.ShowAsSaveDialog(AMaxLength, AInvalidChars, ref ANewName);
            }
            catch
            {
            }

            return result;
        }
    }
}
