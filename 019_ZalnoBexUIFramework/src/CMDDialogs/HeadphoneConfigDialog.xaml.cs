using System.Windows;

namespace ZalnoBex.UI.Framework.CMDDialogs
{
    /// <summary>
    /// Interaction logic for HeadphoneConfigDialog.xaml; the caller sets DataContext and then calls
    /// InitializeComponent.
    /// </summary>
    public partial class HeadphoneConfigDialog : Window
    {
        public HeadphoneConfigDialog()
        {
            InitializeComponent();
        }

        private void gridTitle_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
