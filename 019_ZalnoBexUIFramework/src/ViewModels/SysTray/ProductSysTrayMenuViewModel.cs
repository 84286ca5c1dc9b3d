/*
 * Extends the tray menu with a submenu of the device's audio profiles and keeps its check mark in
 * step with the active profile. Profiles and the current selection are read from sbxVM. That
 * property must be assigned before InitializeSysTray runs, and before the device's ProfileManager,
 * subscribed to in the constructor, raises events. A profile list change or a UI language change
 * rebuilds the whole submenu. An active-profile change or a menu click moves the check mark by
 * position, as tracked in selectedProfileIndex.
 */
namespace ZalnoBex.UI.Framework.ViewModels.SysTray
{
    using System.Collections.Generic;
    using System.Linq;
    using log4net;
    using System.Linq.Expressions;
    using System;
    using System.Reflection;
    using UI.Framework.CMDViewModels.SBX;
    using Talrerio.Platform.Profiles;
    using Talrerio.Platform.Profiles.Audio;
    using GalaSoft.MvvmLight;
    using Talrerio.Platform.Devices.Models;
    using Localization;

    /// <summary>
    /// Contains the data model required for the tray menu commands.
    /// </summary>
    public class ProductSysTrayMenuViewModel : SysTrayMenuViewModel
    {
        /// <summary>
        /// Profile manager shared from the pool for this device; its events trigger rebuilds and
        /// selection changes.
        /// </summary>
        protected ProfileManager profileManager;
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Auto Properties

        /// <summary>
        /// Supplies ProfileList and SelectedProfile; a menu selection is written back to its
        /// SelectedProfile.
        /// </summary>
        public BaseSBXPageViewModel sbxVM { get; set; }

        #endregion

        #region Properties

        private SysTrayMenuItemViewModel profilesItemList;

        /// <summary>
        /// Gets the list of profiles that have been added to the system tray.
        /// </summary>
        /// <value>
        /// A <see cref="SysTrayMenuItemViewModel"/> containing menu items of profile labels.
        /// </value>
        public SysTrayMenuItemViewModel ProfilesItemList
        {
            get { return profilesItemList; }
            set { profilesItemList = value; RaisePropertyChanged(() => ProfilesItemList); }
        }
        #endregion

        public ProductSysTrayMenuViewModel(Device device) : base(device)
        {
            profileManager = ProfileManagerPool.Instance.GetProfileManager(device);
            profileManager.ActiveProfileChangedHandler += ActiveProfileChangedHandler;
            profileManager.ProfileListChangedHandler += ProfileListChangedHandler;
        }

        /// <summary>
        /// Creates the profile list from <see cref="BaseSBXPageViewModel.ProfileList"/> and adds it to the profile list in <see cref="ProductSysTrayMenuViewModel.ProfilesItemList" />.
        /// </summary>
        public void InitializeSysTray()
        {
            BuildProfileMenuItemsList();
        }

        /// <summary>
        /// Builds <see cref="ProductSysTrayMenuViewModel.ProfilesItemList" />
        /// </summary>
        private void BuildProfileMenuItemsList()
        {
            // A new parent item is created on every build and replaces ProfilesItemList, so the
            // old tree is discarded rather than updated.
            SysTrayMenuItemViewModel menuItemModel = new SysTrayMenuItemViewModel();
            List<SysTrayMenuItemViewModel> menuItemList = new List<SysTrayMenuItemViewModel>();

            SysTrayMenuItemViewModel profileMenuItemModel = null;
            int index = 0;

            if (sbxVM.ProfileList != null)
            {
                foreach (AudioProfile profile in sbxVM.ProfileList)
                {
                    profileMenuItemModel = new SysTrayMenuItemViewModel();
                    profileMenuItemModel.ItemLabel = profile.Name;
                    // ItemIndex equals the profile's position in both sbxVM.ProfileList and
                    // SubMenuItemsList; ProfileSelectDeviceCommand relies on this to index both
                    // lists with one number.
                    profileMenuItemModel.ItemIndex = index;

                    profileMenuItemModel.ParentMenuItem = menuItemModel;
                    profileMenuItemModel.SelectMenuItemCommand = new RelayCommand(ProfileSelectDeviceCommand);

                    // Only a profile equal to SelectedProfile under == is checked; if none
                    // matches, selectedProfileIndex keeps its previous value.
                    if (sbxVM.SelectedProfile == profile)
                    {
                        profileMenuItemModel.IsSelected = true;
                        selectedProfileIndex = index;
                    }

                    menuItemList.Add(profileMenuItemModel);
                    index++;
                }

                menuItemModel.SubMenuItemsList = menuItemList;
                // Expects SelectedProfile to be non-null whenever ProfileList is non-null; if
                // ProfileList is null, ProfilesItemList is left as it was.
                menuItemModel.ItemName = sbxVM.SelectedProfile.Name;
                ProfilesItemList = menuItemModel;
            }
        }

        /// <summary>
        /// Position of the currently checked submenu item, kept so the next selection can uncheck
        /// it without scanning the list.
        /// </summary>
        private int selectedProfileIndex;
        /// <summary>
        /// The parameter is a position index. For example, with item 0 checked and index 2 chosen,
        /// the profile at 2 becomes selected, item 0 is unchecked, item 2 is checked,
        /// selectedProfileIndex becomes 2, and the header shows that profile's name.
        /// </summary>
        private void ProfileSelectDeviceCommand(object parameters)
        {
            int index = (int)parameters;
            sbxVM.SelectedProfile = sbxVM.ProfileList[index];
            ProfilesItemList.SubMenuItemsList[selectedProfileIndex].IsSelected = false;
            ProfilesItemList.SubMenuItemsList[index].IsSelected = true;
            selectedProfileIndex = index;
            ProfilesItemList.ItemName = sbxVM.SelectedProfile.Name;
            RaisePropertyChanged(() => ProfilesItemList);
        }

        private void ActiveProfileChangedHandler(string Id)
        {
            // Maps the profile id to its position and reuses the menu-click path, which also
            // assigns SelectedProfile on sbxVM.
            ProfileSelectDeviceCommand(sbxVM.ProfileList.IndexOf(sbxVM.ProfileList.FirstOrDefault(p => p.Id == Id)));
        }

        private void ProfileListChangedHandler()
        {
            // A changed profile list invalidates every stored index, so the submenu is rebuilt
            // from scratch.
            BuildProfileMenuItemsList();
        }

        protected override void OnUILanguageChanged()
        {
            // Rebuilds the submenu so its item text is produced again after a language switch.
            BuildProfileMenuItemsList();
        }
    }
}
