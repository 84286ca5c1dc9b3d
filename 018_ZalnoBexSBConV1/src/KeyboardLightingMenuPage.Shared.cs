// Shared fields and the PropertyChanged event of KeyboardLightingMenuPage, moved unchanged out of
// KeyboardLightingMenuPage.xaml.cs because the other pieces of the partial class use them.
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.HIDMgr;
using Talrerio.Platform.Storage;
using Talrerio.Platform.Profiles.Lighting.JsonOnly;
using ZalnoBex.UI.Framework.Defaults;

namespace ZalnoBex.SBConV1
{
    public partial class KeyboardLightingMenuPage
    {
        //Variables Initialization
        private HIDControl hidCtrl = null;
        //UI update flag.
        private bool bUpdateUI = false;
        private bool bPageReady = false;
        private int currentPattern = 0;

        //Store current settings
        public uint TimeSpeed = 19u;
        private bool bReverseSpeed = false;

        private ActivePatternIndex activePatternindex;
        /// <summary>
        /// Rows of the profile list box, filled by Tasks.AddLedProfiles. Each row's Position is
        /// matched against the Keys in listDeviceLEDProfiles.
        /// </summary>
        private ObservableCollection<Task> tasks = new ObservableCollection<Task>();

        /// <summary>
        /// Rows of the key zone list box, rebuilt in full by LEDEffectsBasedOnKeyzone and
        /// EffectsBasedOn.
        /// </summary>
        private ObservableCollection<Task1> keyZoneListBox = new ObservableCollection<Task1>();

        /// <summary>
        /// The lighting profiles loaded from the profile manager, sorted by ID.
        /// </summary>
        public List<LEDPresetInfo> listLEDProfiles = new List<LEDPresetInfo>();
        //Dynamic LED
        private const uint nMaxSubID = 255u;

        //Default value, check it later when this page is loaded.
        private Default df = new Default();

        private bool bNeedToSavePersonal = false;

        //Page availability flag
        protected bool isPageAvailable = false;
        private Device device;
        private uint uPID;
        private ProfileManager profileManager;
        private int LoadingCount;

        /// <summary>
        /// Static, so one value is shared by every page instance, through SourceB.
        /// </summary>
        private static uint _SourceB = 0;

        /// <summary>
        /// Static and shared like _SourceB, through SourceA.
        /// </summary>
        private static uint _SourceA = 0;

        string CurrentPersonalImage;
        private bool? dialogResult = null;
        private bool bSetIndividualKeys = false;

        #region NotifyTimer
        /// <summary>
        /// Windows Forms timers. switchEffect only starts or stops NotifyCosmicTimer when it
        /// exists.
        /// </summary>
        private System.Windows.Forms.Timer NotifyCosmicTimer = null;
        private System.Windows.Forms.Timer NotifybouncingTimer = null;
        #endregion

        #region "Cosmic direction Timer"
        int countbouncing = 0;
        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Part of INotifyPropertyChanged, for the XAML bindings that use this page as their
        /// DataContext.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
