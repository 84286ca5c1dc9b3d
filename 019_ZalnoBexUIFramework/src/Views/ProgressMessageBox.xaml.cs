/*
 * Shows a draggable progress-style message window whose text can be changed while it is open.
 * ShowDialogAsync defers showing to a later dispatcher turn so the caller can go on, and may close
 * the window before it appears. IsClosed, set from the Closed event, lets that deferred call skip
 * showing a window that is already closed.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace ZalnoBex.UI.Framework.Views
{
    /// <summary>
    /// ProgressMessageBox.xaml 的互動邏輯
    /// </summary>
    public partial class ProgressMessageBox : Window
    {
        private MessageBoxResult MsgBoxResult;
        public bool IsClosed { get; private set; }
        public ProgressMessageBox()
        {
            InitializeComponent();
            // Set when the window has closed, whoever called Close, so ShowDialogAsync can tell a
            // window closed before it was shown.
            Closed += (_, __) =>
            {
                IsClosed = true;
            };
        }

        public async Task<MessageBoxResult> ShowDialogAsync(string text, string caption)
        {
            // Yield returns control to the caller at once and resumes on the current
            // synchronization context, which on a WPF dispatcher thread is a later dispatcher
            // turn.
            await Task.Yield();
            if (IsClosed)
            {
                // A closed WPF window cannot be shown again, so a window closed during the yield
                // is reported as OK without showing it.
                return MessageBoxResult.OK;
            }
            return ShowDialogWith(text, caption);
        }


        public MessageBoxResult ShowDialogWith(string AMessageBoxText, string ACaption)
        {
            lblMainTitle.Text = ACaption;
            tbMessage.Text = AMessageBoxText;
            // Blocks until the window closes. Nothing in this class sets MsgBoxResult, so it
            // returns the enum's default unless another caller sets it.
            ShowDialog();
            return MsgBoxResult;
        }

        public void SetMessage(string message)
        {
            // Can be called while the modal dialog is open to update the text shown.
            tbMessage.Text = message;
        }

        #region UI Methods

        private void gridTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragWindow(sender, e);
        }

        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        #endregion

    }
}
