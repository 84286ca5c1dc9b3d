/*
 * Represents one keyboard key in a bound list: its key index from the HID library, a display name
 * and an assignment text. keyName and keyAssignment raise PropertyChanged on every set so list
 * rows update in place, while keyIndex raises nothing.
 */
using Talrerio.Platform.HIDMgr;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ZalnoBex.SBConV1
{
    // KeyAssignment object (for the binding list to be updated)
    public class KeyAssignment : INotifyPropertyChanged
    {
		private CTHIDRpALibrary.CTKEYBOARD_KeyIndex _keyIndex;
        private string _keyName;
		private string _keyAssignment;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only if a handler is attached; a name that doesn't match a property
        /// leaves bindings unrefreshed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public KeyAssignment(CTHIDRpALibrary.CTKEYBOARD_KeyIndex aKeyIndex, string aKeyName, string aKeyAssignment)
        {
			this.keyIndex = aKeyIndex;
            this.keyName = aKeyName;
            this.keyAssignment = aKeyAssignment;
        }

		/// <summary>
		/// Setting keyIndex after construction doesn't notify, so a view bound to it keeps showing
		/// the old value.
		/// </summary>
		public CTHIDRpALibrary.CTKEYBOARD_KeyIndex keyIndex
		{
			get
			{
				return this._keyIndex;
			}
			set
			{
				this._keyIndex = value;
			}
		}

        public string keyName
        {
            get
            {
                return this._keyName;
            }
            set
            {
                this._keyName = value;
                this.OnPropertyChanged("keyName");
            }
        }

        public string keyAssignment
        {
            get
            {
                return this._keyAssignment;
            }
            set
            {
                this._keyAssignment = value;
                this.OnPropertyChanged("keyAssignment");
            }
        }
	}
}
