/*
 * Holds the view state of one selectable input entry. Checking it reports its Index to the owner's
 * handler. Init sets state without notifications or handler calls.
 */
using GalaSoft.MvvmLight;
using System.Linq.Expressions;

namespace ZalnoBex.UI.Framework.CMDViewModels
{
    public class MultiplexInputItemViewModel : ViewModelBase
    {
        #region Public Varible
        public UpdateItemCheckedChangedDelegate UpdateItemChangedHandler = null;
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
                    // Only a change to checked calls the handler; unchecking just raises the
                    // notification.
                    if (isChecked)
                    {
                        if (UpdateItemChangedHandler != null)
                        {
                            UpdateItemChangedHandler(Index);
                        }
                    }
                    RaisePropertyChanged(() => IsChecked);
                }
            }
        }

        public string Name { set; get; }

        public int Index { set; get; }
        #endregion

        #region Private Varible
        private bool isChecked = false;
        #endregion

        #region Function
        /// <summary>
        /// Writing the backing field directly keeps setup from firing the handler for an entry that
        /// starts checked.
        /// </summary>
        public void Init(int index, string name, bool isChecked)
        {
            this.isChecked = isChecked;
            this.Index = index;
            this.Name = name;
        }
        #endregion
    }
}
