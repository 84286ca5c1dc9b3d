/*
 * Modal dialog that asks for a preset name, checks it and returns it trimmed. Callers should open
 * it through ShowAsSaveDialog, which stores the length limit and forbidden characters before
 * ShowDialog runs. Typing re-checks the name on each change: it enables OK only for non-blank text
 * and shows a warning once the limit is reached. OK checks forbidden characters first and length
 * second, and sets DialogResult only when both pass.
 */
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZalnoBex.UI.Framework.Views
{
    /// <summary>
    /// Interaction logic for SavePresetDialog.xaml
    /// </summary>
    public partial class SavePresetDialog : Window
    {
        public SavePresetDialog()
        {
            InitializeComponent();
            txtPresetNameWarning.Visibility = Visibility.Hidden;
            // This runs before ShowAsSaveDialog, so no limit is known yet. OK starts disabled
            // unless the XAML supplies non-blank text.
            btnSaveOK.IsEnabled = tboxSaveName.Text.Trim() != "";
            tboxSaveName.Focus();
        }

        private int MaxCharLength;
        private char[] InvalideChars;

        /// <summary>
        /// ANewName is written only when the dialog returns true. On cancel the caller's string
        /// keeps its old value.
        /// </summary>
        public bool ShowAsSaveDialog(int AMaxLength, char[] AInvalidChars, ref string ANewName)
        {
            MaxCharLength = AMaxLength;
            InvalideChars = AInvalidChars;
            tboxSaveName.MaxLength = MaxCharLength;
            // The localized text takes the limit as its {0} argument, so a limit of 20 puts 20
            // into the warning.
            txtPresetNameWarning.Text = String.Format(Utility.GetLocalizedValue<string>("resStrPresetNameWarning"), MaxCharLength);
            if (ShowDialog() == true)
            {
                ANewName = GetSaveName();
                return true;
            }
            else
                return false;
        }

        private string GetSaveName()
        {
            return tboxSaveName.Text.Trim();
        }

        private void btnSaveOK_Click(object sender, RoutedEventArgs e)
        {
            String Name = GetSaveName();
            // A null array skips the character check entirely. Any single forbidden character
            // anywhere in the trimmed name rejects it.
            if (InvalideChars != null && Name.IndexOfAny(InvalideChars) >= 0)
            {
                Utility.ShowMessageBox(String.Format(Utility.GetLocalizedValue<string>("resStrPresetNameInvalidWarning"), ConvertCharArrayToStr(InvalideChars)), null, MessageBoxButton.OK);
                tboxSaveName.Focus();
                return;
            }

            // A limit of zero or less turns the length check off.
            if (MaxCharLength > 0 && Name.Length > MaxCharLength)
            {
                Utility.ShowMessageBox(String.Format(Utility.GetLocalizedValue<string>("resStrPresetNameWarning"), MaxCharLength), null, MessageBoxButton.OK);
                tboxSaveName.Focus();
                tboxSaveName.Select(tboxSaveName.Text.Length, 0);
                return;
            }


            // Setting DialogResult to true closes the window and makes ShowDialog return true.
            DialogResult = true;
        }

        private string ConvertCharArrayToStr(Char[] ACharArray)
        {
            String str = "";
            // This turns the array into a space-separated list for the message, e.g. ['/', '*']
            // becomes "/ *".
            foreach (Char c in ACharArray)
            {
                str += (c.ToString() + " ");
            }
            str = str.Trim();

            return str;
        }

        private void btnSaveCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false.
            Close();
        }

        private void tboxSaveName_TextChanged(object sender, TextChangedEventArgs e)
        {
            String Name = GetSaveName();
            btnSaveOK.IsEnabled = (Name != "");
            // The check uses >=, so with a limit of 20 a 20-character name shows the warning even
            // though OK still accepts it.
            if (MaxCharLength > 0 && Name.Length >= MaxCharLength)
            {
                txtPresetNameWarning.Visibility = Visibility.Visible;
            }
            else
            {
                txtPresetNameWarning.Visibility = Visibility.Hidden;
            }
        }

        private void gridDragMove_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only single clicks start a drag, so double-clicks on the grid are ignored.
            if (e.ClickCount <= 1)
            {
                DragWindow(sender, e);
            }
        }

        private void DragWindow(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
