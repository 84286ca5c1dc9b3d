/*
 * Holds the view state of one EQ slot: whether it is checked, its selected preset, its mode and
 * whether it is enabled. The owner assigns the two handler delegates, and the property setters
 * call them so the owner can react to user changes. Init fills the backing fields directly, so the
 * initial values raise no change notifications and call no handlers.
 */
using Talrerio.Platform.Profiles;
using ZalnoBex.UI.Framework.Utils;
using GalaSoft.MvvmLight;
using System.Linq.Expressions;

namespace ZalnoBex.UI.Framework.CMDViewModels
{
    public class EQSlotViewModel : ViewModelBase
    {
        #region Public Varible
        public UpdateEQSlotCheckedChangedDelegate UpdateEQSlotCheckedChangedHandler = null;
        public UpdateEQSlotSelectedPresetChangedDelegate UpdateEQSlotSelectedPresetChangedHandler = null;
        #endregion

        #region Public property
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    // The handler runs only when the slot becomes checked, not when it is
                    // unchecked, and it runs before the change notification.
                    if (isChecked)
                    {
                        if (UpdateEQSlotCheckedChangedHandler != null)
                        {
                            UpdateEQSlotCheckedChangedHandler(selectedPreset, Mode);
                        }
                    }
                    RaisePropertyChanged(() => IsChecked);
                }
            }
        }

        public IdNamePair SelectedPreset
        {
            get { return selectedPreset; }
            set
            {
                // A null value is ignored, so once set the preset cannot be cleared through this
                // setter.
                if (selectedPreset != value && value != null)
                {
                    selectedPreset = value;
                    RaisePropertyChanged(() => SelectedPreset);

                    // Unlike IsChecked, notification is raised before the handler runs.
                    if (UpdateEQSlotSelectedPresetChangedHandler != null)
                    {
                        UpdateEQSlotSelectedPresetChangedHandler(selectedPreset, Mode);
                    }
                }
            }
        }

        public EQMode Mode { set; get; }

        public string DefaultPresetId { set; get; }

        public DeviceState State
        {
            get
            {
                // A plain numeric cast, so each EQMode value maps to the DeviceState with the same
                // underlying number.
                return (DeviceState)Mode;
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
        #endregion

        #region Private Varible
        private bool isChecked = false;
        private IdNamePair selectedPreset = null;
        private bool isEnabled = true;
        #endregion

        #region Function
        /// <summary>
        /// The int mode is cast unchecked, so any number is accepted, including one that matches no
        /// EQMode name.
        /// </summary>
        public void Init(bool isChecked, IdNamePair selectedPreset, int mode, string defaultPresetId, bool isEnabled)
        {
            this.isChecked = isChecked;
            this.selectedPreset = selectedPreset;
            this.Mode = (EQMode)mode;
            this.DefaultPresetId = defaultPresetId;
            this.isEnabled = isEnabled;
        }
        #endregion
    }
}
