using ZalnoBex.Lib.Language;
using ZalnoBex.MB.Core.Implementor;
using ZalnoBex.MB.ViewModel;
using CTHIDRpALibrary;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;

namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// Interaction logic for MacroKeyboardPage.xaml
    /// </summary>
    public partial class MacroKeyboardPage : UserControl
    {
        /// <summary>
        /// Matches an assignment to the selected key by index only; a null assignment throws.
        /// </summary>
        private bool SearchKeyAssignments(KeyAssignment keyAssignment)
        {
            return (keyAssignment.keyIndex == KeySelected) ?true : false;
        }
    }
}
