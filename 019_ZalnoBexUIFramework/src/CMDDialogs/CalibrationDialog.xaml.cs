using System.Windows;

namespace ZalnoBex.UI.Framework.CMDDialogs
{
    /// <summary>
    /// Interaction logic for CalibrationDialog.xaml; the caller sets DataContext and then calls
    /// InitializeComponent.
    /// </summary>
    public partial class CalibrationDialog : Window
    {
        public CalibrationDialog()
        {
            InitializeComponent();
        }

        private void gridTitle_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
