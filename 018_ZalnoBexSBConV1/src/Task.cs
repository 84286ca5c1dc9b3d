/*
 * Two kinds of list box row, each of which also serves as the owner of a list of rows of its own
 * type. A page keeps one instance, clears it with CreateTasks, fills it with the Add calls and
 * binds the collection those calls return. Every method hands back the same ObservableCollection
 * object, so a binding made once keeps seeing later inserts and removals. Rows created by the Add
 * methods are new instances with their own empty collections. Only ImagePath, and in Task also
 * InstallButtonVisibility, raise PropertyChanged, so the other row properties should be set before
 * the row is added.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// A row of a profile list box (name, avatar, delete and install buttons). The instance a page
    /// keeps also holds the page's rows: each call changes them and returns the same collection.
    /// </summary>
    public class Task : INotifyPropertyChanged
    {
        /// <summary>
        /// The page's rows. Each row added here is a fresh Task that carries its own separate,
        /// empty collection.
        /// </summary>
        private ObservableCollection<Task> items = new ObservableCollection<Task>();
        /// <summary>
        /// The row that AddPersonalItem marked. DeleteMyItemDepentOnNumber finds it by reference;
        /// it and CreateTasks reset it to null.
        /// </summary>
        private Task personalItem;
        private string imagePath;
        /// <summary>
        /// Starts collapsed, so a new row hides its install button until ShowInstallButton changes
        /// it.
        /// </summary>
        private Visibility installButtonVisibility = Visibility.Collapsed;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Name, Position, IsSelected and LightingDeleteButtonVisibility raise no change
        /// notification, so a bound view shows only the values they held when it first read them.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// The row's place in the list when it was added, as text.
        /// </summary>
        public string Position { get; set; }
        public bool IsSelected { get; set; }
        public Visibility LightingDeleteButtonVisibility { get; set; }

        public string ImagePath
        {
            get { return imagePath; }
            set { imagePath = value; OnPropertyChanged("ImagePath"); }
        }

        public Visibility InstallButtonVisibility
        {
            get { return installButtonVisibility; }
            set { installButtonVisibility = value; OnPropertyChanged("InstallButtonVisibility"); }
        }

        public ObservableCollection<Task> CreateTasks()
        {
            // Clear raises a single Reset on the collection. Dropping personalItem makes
            // UpdatePersonalItem do nothing until a new Personal row is added.
            items.Clear();
            personalItem = null;
            return items;
        }

        public ObservableCollection<Task> AddMyItem(string name, string imagePath, Visibility deleteButtonVisibility)
        {
            // Position is the count before the add. With three rows, the new one gets "3".
            // Positions are never renumbered: after rows "0", "1", "2", deleting index 0 and
            // adding again gives "2" a second time.
            items.Add(new Task { Name = name, ImagePath = imagePath, LightingDeleteButtonVisibility = deleteButtonVisibility, Position = items.Count.ToString() });
            return items;
        }

        /// <summary>
        /// Adds the Personal row last; UpdatePersonalItem later changes its avatar.
        /// </summary>
        public ObservableCollection<Task> AddPersonalItem(string name, string imagePath, Visibility deleteButtonVisibility)
        {
            AddMyItem(name, imagePath, deleteButtonVisibility);
            // The row just appended is the last one, at index Count - 1.
            personalItem = items[items.Count - 1];
            return items;
        }

        public ObservableCollection<Task> UpdatePersonalItem(string imagePath)
        {
            // personalItem is null after CreateTasks or after the Personal row is deleted, so the
            // call then changes nothing.
            if (personalItem != null)
                personalItem.ImagePath = imagePath;
            return items;
        }

        public ObservableCollection<Task> CountNum()
        {
            return items;
        }

        public int GetCount()
        {
            return items.Count;
        }

        public ObservableCollection<Task> DeleteMyItemDepentOnNumber(int index)
        {
            // An index outside 0..Count-1 throws from the indexer before personalItem or the list
            // is touched.
            if (items[index] == personalItem)
                personalItem = null;
            items.RemoveAt(index);
            return items;
        }

        public ObservableCollection<Task> DeleteAllMyItemDepentOnNumber()
        {
            return CreateTasks();
        }

        public void ShowInstallButton(int index, Visibility visibility)
        {
            // Throws for an index outside 0..Count-1. The change is announced by that row alone;
            // the collection raises nothing.
            items[index].InstallButtonVisibility = visibility;
        }
    }

    /// <summary>
    /// A row of a slot or key zone list box. As with Task, the instance a page keeps holds the rows.
    /// </summary>
    public class Task1 : INotifyPropertyChanged
    {
        /// <summary>
        /// Same pattern as Task's rows, with no Personal row to track.
        /// </summary>
        private ObservableCollection<Task1> items = new ObservableCollection<Task1>();
        private string imagePath;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Name and its lowercase alias share one value. Like id and enabled, they raise no
        /// PropertyChanged.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// The key zone rows' name for Name.
        /// </summary>
        public string name { get { return Name; } set { Name = value; } }
        public int id { get; set; }
        public bool enabled { get; set; }
        /// <summary>
        /// Only AddMyItemWithTag sets Tag; rows from the other Add methods keep 0.
        /// </summary>
        public uint Tag { get; set; }

        public string ImagePath
        {
            get { return imagePath; }
            // The only Task1 property that notifies, so UpdateMyItem's change reaches a bound
            // image.
            set { imagePath = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ImagePath")); }
        }

        public ObservableCollection<Task1> CreateTasks()
        {
            items.Clear();
            return items;
        }

        public ObservableCollection<Task1> AddMyItem(string name, string imagePath)
        {
            items.Add(new Task1 { Name = name, ImagePath = imagePath });
            return items;
        }

        public ObservableCollection<Task1> AddMyItemWithTag(string name, uint tag, string imagePath)
        {
            items.Add(new Task1 { Name = name, Tag = tag, ImagePath = imagePath });
            return items;
        }

        public ObservableCollection<Task1> AddMyItemDepentOnNumber(int index, string name, string imagePath)
        {
            // An index equal to Count appends; a larger or negative index throws.
            items.Insert(index, new Task1 { Name = name, ImagePath = imagePath });
            return items;
        }

        public ObservableCollection<Task1> UpdateMyItem(int index, string imagePath)
        {
            items[index].ImagePath = imagePath;
            return items;
        }

        public ObservableCollection<Task1> DeleteMyItemDepentOnNumber(int index)
        {
            items.RemoveAt(index);
            return items;
        }

        public ObservableCollection<Task1> DeleteAllMyItemDepentOnNumber()
        {
            return CreateTasks();
        }

        public int GetCount()
        {
            return items.Count;
        }

        public string GetProfileName(int index)
        {
            // Throws for an index outside 0..Count-1.
            return items[index].Name;
        }
    }
}
