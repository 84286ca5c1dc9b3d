/*
 * Handles the key-mapping grid on the macro keyboard page. Right-clicking a column header attaches
 * a delete-all menu, whose handler resets every assigned key, empties keyAssList and clears the
 * editor after a Yes confirmation. When keyAssList gains an item, the grid selects and shows the
 * last entry.
 */
using CTHIDRpALibrary;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using System;
using System.Collections.Specialized;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// MacroKeyboardPage.xaml 的交互逻辑
    /// </summary>
    public partial class MacroKeyboardPage : UserControl
    {

        #region 按键映射页面

        private void DeleteAllAssignments(object sender, RoutedEventArgs e)
        {
            // Any answer other than Yes, including closing the box, leaves all assignments
            // untouched.
            if (MalcolmUtil.ShowMessageBox(MalcolmUtil.GetResourceString("resStrDeleteAllConfirmation"), MalcolmUtil.AppName, MessageBoxButton.YesNo, MessageBoxResult.None) != MessageBoxResult.Yes)
            {
                return;
            }

            // Keys are reset while the list still holds them, because clearing first would leave
            // no key indices to reset.
            foreach(KeyAssignment keyAss in keyAssList)
            {
                ResetKey(keyAss.keyIndex);
            }
            keyAssList.Clear();

            gridKeyMap.Visibility = Visibility.Collapsed;
            btnNone.IsChecked = true;
            comboxMacroList.SelectedIndex = -1;
            tboxHotkey.Text = "";
            comboxMouseButton.SelectedIndex = -1;
            // btnNone is checked and then unchecked again when no key is selected, so the editor
            // ends with no option chosen.
            if (KeySelected == CTKEYBOARD_KeyIndex.CTKEYBOARD_KeyIndex_Invalid)
            {
                btnNone.IsChecked = false;
            }
        }

        #endregion 按键映射页面

        private void MouseRightButtonUp_dgKeyMap(object sender, MouseButtonEventArgs e)
        {
            // iterate up the visual tree to see if the right click was over the column header
            DependencyObject originalSource = (DependencyObject)e.OriginalSource;
            // A click on a row or cell finds no header and climbs past the root to null.
            while (originalSource != null && !(originalSource is System.Windows.Controls.Primitives.DataGridColumnHeader))
            {
                originalSource = VisualTreeHelper.GetParent(originalSource);
            }

            if (originalSource == null)
            {
                return;
            }
            else
            {
                if (originalSource is System.Windows.Controls.Primitives.DataGridColumnHeader)
                {
                    (originalSource as System.Windows.Controls.Primitives.DataGridColumnHeader).ContextMenu =
                        dg_KeyAssignment.Resources["contextMenu_DeleteAll"] as System.Windows.Controls.ContextMenu;
                }
            }
        }

        private void keyAssList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // The flag is false only while the selection is set in code, and it is restored
                // afterwards.
                bManSelKeyAss = false;

                // This selects the last item, which is the new one when it was appended.
                dg_KeyAssignment.SelectedItem = keyAssList[keyAssList.Count - 1];
                dg_KeyAssignment.ScrollIntoView(dg_KeyAssignment.SelectedItem);

                bManSelKeyAss = true;
            }
        }
    }
}
