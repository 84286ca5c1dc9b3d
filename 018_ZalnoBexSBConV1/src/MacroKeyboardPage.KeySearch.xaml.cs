/*
 * Tests whether a key assignment's keyIndex equals KeySelected, a bool(KeyAssignment) shape that
 * fits a Predicate for list searches.
 */
using System.Windows.Controls;

namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// Interaction logic for MacroKeyboardPage.xaml
    /// </summary>
    public partial class MacroKeyboardPage : UserControl
    {
        private bool SearchKeyAssignments(KeyAssignment keyAssignment)
        {
            return (keyAssignment.keyIndex == KeySelected) ?true : false;
        }
    }
}
