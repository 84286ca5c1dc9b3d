/*
 * Represents one node of the tray context menu as a bindable object, with a label, a display name,
 * selection and enabled flags, a position index and a command. Nodes form a tree through
 * SubMenuItemsList and ParentMenuItem. In ProductSysTrayMenuViewModel, the parent carries the
 * selected profile's name in ItemName, and each child carries a profile name in ItemLabel. Each
 * text, flag and index setter compares before assigning, so PropertyChanged fires only on real
 * changes. The command, the child list and the parent link are plain auto-properties that raise
 * nothing.
 */
namespace ZalnoBex.UI.Framework.ViewModels.SysTray
{
    using System.Collections.Generic;
    using GalaSoft.MvvmLight;
    using System.Linq.Expressions;

    /// <summary>
    /// Contains the data model required for the tray menu commands.
    /// </summary>
    public class SysTrayMenuItemViewModel : ViewModelBase
    {
        #region Members

        private string itemLabel = string.Empty;

        private string itemName = string.Empty;

        private bool isSelected;

        /// <summary>
        /// Items start enabled unless a caller turns them off.
        /// </summary>
        private bool isEnabled = true;

        /// <summary>
        /// Stays -1 until the item is given a position in its parent's list.
        /// </summary>
        private int itemIndex = -1;

        #endregion

        #region Properties

        /// <summary>
        /// Raises no change notification, so it has to be set before a view binds to it.
        /// </summary>
        public RelayCommand SelectMenuItemCommand { get; set; }

        public string ItemName
        {
            get { return itemName; }

            set
            {
                if (itemName != value)
                {
                    itemName = value;
                    RaisePropertyChanged(() => ItemName);
                }
            }
        }

        public string ItemLabel
        {
            get { return itemLabel; }
            set
            {
                if (itemLabel != value)
                {
                    itemLabel = value;
                    RaisePropertyChanged(() => ItemLabel);
                }
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }

            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }

            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    RaisePropertyChanged(() => IsEnabled);
                }
            }
        }

        public int ItemIndex
        {
            get { return itemIndex; }

            set
            {
                if (itemIndex != value)
                {
                    itemIndex = value;
                    RaisePropertyChanged(() => ItemIndex);
                }
            }
        }

        /// <summary>
        /// Replacing this list notifies no binding; ProductSysTrayMenuViewModel fills it before
        /// publishing the parent item.
        /// </summary>
        public List<SysTrayMenuItemViewModel> SubMenuItemsList { get; set; }

        /// <summary>
        /// Back-reference to the item whose SubMenuItemsList holds this one; null for a top-level
        /// item.
        /// </summary>
        public SysTrayMenuItemViewModel ParentMenuItem { get; set; }

        #endregion
    }
}
