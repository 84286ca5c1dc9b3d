/*
 * Voice page code-behind; its content and bindings come from the XAML loaded by
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ZalnoBex.SBConV1.Views.Voice
{
    public partial class VoicePage : UserControl
    {
        public VoicePage()
        {
            InitializeComponent();
        }
    }
}
