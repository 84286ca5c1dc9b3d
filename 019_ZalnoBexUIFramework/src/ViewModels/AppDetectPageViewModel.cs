/*
 * Keeps a saved, editable list of application rows for one device and switches the device's active
 * profile when a watched application is detected. Init must be called after construction. It loads
 * the rows, gets the profile manager, opens and starts the detector with the usable rows, and
 * creates AddNewRowCommand. Edits to a row pass through OnPropertyChanged, which merges duplicate
 * paths, restarts the detector when needed and saves the list. Removals pass through OnRowRemoved.
 * The detector is stopped and closed when the application exits.
 */
using Talrerio.AppDetect;
using Talrerio.Platform.Profiles;
using Talrerio.Platform.Storage;
using Talrerio.UI.Framework.AppDetect;
using GalaSoft.MvvmLight;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace ZalnoBex.UI.Framework.ViewModels
{
    public class AppDetectPageViewModel : ProductPageViewModel
    {
        private AppDetector appDetector;
        private ObservableCollection<AppDetectItemViewModel> appDetectItems;
        private ProfileManager profileManager;
        private ObservableCollection<Profile> profileList;
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Items shown on the app detect page.
        /// </summary>
        public ObservableCollection<AppDetectItemViewModel> AppDetectItemViewModels
        {
            get { return appDetectItems; }
        }

        /// <summary>
        /// Plain auto-property: the view only learns of a new value through the explicit
        /// RaisePropertyChanged calls in this class.
        /// </summary>
        public int SelectedIndex { get; set; }

        public RelayCommand AddNewRowCommand { get; set; }

        public AppDetectPageViewModel(Talrerio.Platform.Devices.Models.Device device)
            : base(device)
        {
            this.device = device;
        }

        /// <summary>
        /// Must run before the page is used, because the detector, the profile manager and
        /// AddNewRowCommand are all created here rather than in the constructor.
        /// </summary>
        public void Init()
        {
            // get detect item list from setting
            LoadAppDetectInfoList();

            // get profile list
            profileManager = ProfileManagerPool.Instance.GetProfileManager(device);
            profileList = new ObservableCollection<Profile>(profileManager?.GetProfileList());

            // init app detect
            appDetector = new AppDetector();
            // The detector is opened before it gets its list. The handler is attached before Start
            // so that detections after starting reach OnAppDetected.
            appDetector.Open();
            appDetector.SetAppDetectInfoList(getAppDetectInfoList());
            appDetector.AppDetectedEventHandler += OnAppDetected;
            appDetector.Start();

            // Assigned only here and raises no change notification, so a binding made before Init
            // sees no command.
            AddNewRowCommand = new RelayCommand(onAddNewRow);
        }

        /// <summary>
        /// Load App Detect Info List
        /// </summary>
        private void LoadAppDetectInfoList()
        {
            // load detect item list from setting
            this.appDetectItems = LoadAppDetectItemList() ?? new ObservableCollection<AppDetectItemViewModel>();

            // Each loaded row gets the same device and the same two handlers as a row added by
            // onAddNewRow, so saved rows and new rows behave alike.
            foreach (AppDetectItemViewModel i in this.appDetectItems)
            {
                i.Init(device);
                i.AppDetectItemViewRemoveEventHandler += OnRowRemoved;
                i.PropertyChanged += OnPropertyChanged;
            }
        }

        /// <summary>
        /// Get a list of app detect info that both valid path and checked
        /// </summary>
        private List<AppDetectInfo> getAppDetectInfoList()
        {
            // Only rows that are enabled and whose file exists are kept. For example, three rows
            // with one disabled and one pointing at a missing file give a single AppDetectInfo
            // built from that row's Id and AppPath.
            return appDetectItems.Where(p => System.IO.File.Exists(p.AppPath) && p.Enable)
                                 .Select(v => new AppDetectInfo(v.Id, v.AppPath))
                                 .ToList();
        }

        private void onAddNewRow(object obj)
        {
            AppDetectItemViewModel vm = new AppDetectItemViewModel();
            vm.Init(device);
            vm.AppDetectItemViewRemoveEventHandler += OnRowRemoved;
            vm.PropertyChanged += OnPropertyChanged;

            // New rows go to the top, which is why the selection is set to index 0.
            this.appDetectItems.Insert(0, vm);

            // select the item
            SelectedIndex = 0;
            RaisePropertyChanged(() => SelectedIndex);
        }

        /// <summary>
        /// when the property of Appath, SelectedProfile or enable changed
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Paths are compared with the default ordinal, case-sensitive string equality. So
            // "C:\a.exe" and "c:\A.exe" count as different rows here, though OnAppDetected ignores
            // case.
            if (e.PropertyName.Equals(nameof(AppDetectItemViewModel.AppPath)))
            {
                // if "AppPath" is existed, delete it,then select it
                AppDetectItemViewModel edited = (AppDetectItemViewModel)sender;
                foreach (AppDetectItemViewModel item in appDetectItems)
                {
                    if (!edited.Equals(item) && edited.AppPath.Equals(item.AppPath))
                    {
                        // exist and move edited item to that position
                        appDetectItems.Remove(edited);
                        SelectedIndex = appDetectItems.IndexOf(item);
                        RaisePropertyChanged(() => SelectedIndex);
                        // The loop must stop here because the collection was just changed. Going
                        // on with the foreach would throw.
                        break;
                    }
                }
            }

            // The detector is stopped, given a freshly filtered list and started again. A change
            // to only the selected profile skips this and just saves.
            if (e.PropertyName.Equals(nameof(AppDetectItemViewModel.AppPath)) || e.PropertyName.Equals(nameof(AppDetectItemViewModel.Enable)))
            {
                // app path or enable changed
                appDetector.Stop();
                appDetector.SetAppDetectInfoList(getAppDetectInfoList());
                appDetector.Start();
            }


            // save the setting
            SaveAppDetectItemList();
        }

        /// <summary>
        /// Remove the row from the list.
        /// </summary>
        /// <param name="id">The id of that row.</param>
        private void OnRowRemoved(string id)
        {
            // Rows are found by Id. If no row matches, nothing is removed, but the list is still
            // saved.
            AppDetectItemViewModel deletedItem = appDetectItems.FirstOrDefault(p => p.Id.Equals(id));
            if (deletedItem != null)
            {
                // Handlers are detached before removal so the removed row can no longer trigger
                // saves or detector restarts.
                deletedItem.AppDetectItemViewRemoveEventHandler -= OnRowRemoved;
                deletedItem.PropertyChanged -= OnPropertyChanged;
                appDetectItems.Remove(deletedItem);
            }

            // save the setting
            SaveAppDetectItemList();
        }

        /// <summary>
        /// The detector's string is matched against each row's AppPath, ignoring case. When no row
        /// matches, or the matching row has no profile, null is passed.
        /// </summary>
        private void OnAppDetected(string id)
        {
            AppDetectItemViewModel matched = appDetectItems.FirstOrDefault(p => string.Equals(p.AppPath, id, StringComparison.OrdinalIgnoreCase));
            // If the matched row has no selected profile, null is passed as well.
            profileManager.SetActiveProfileId(matched?.SelectedProfile?.Id);
        }

        protected override void OnApplicationExit(object sender, ExitEventArgs e)
        {
            // Stop comes before Close, the reverse of the Open then Start order in Init.
            appDetector.Stop();
            appDetector.Close();
        }

        private void SaveAppDetectItemList()
        {
            // The whole collection is written under the device name each time, so every change
            // rewrites the full list.
            UserManager.Instance.UserSettingsIO.SetAppDetectItemList(device.DeviceName, appDetectItems);
        }

        private ObservableCollection<AppDetectItemViewModel> LoadAppDetectItemList()
        {
            // Gives null when the stored value is not this collection type. LoadAppDetectInfoList
            // then falls back to an empty collection.
            return UserManager.Instance.UserSettingsIO.GetAppDetectItemList(device.DeviceName, typeof(ObservableCollection<AppDetectItemViewModel>)) as ObservableCollection<AppDetectItemViewModel>;
        }
    }
}
