/*
 * Equalizer page for this device. The disabled message is built from two localized strings, the
 * SXFi and line-out states are fixed to off, and output matching also reloads the inactive EQ
 * settings.
 */
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.CMDViewModels.Equalizer;
using ZalnoBex.UI.Framework.Utils;

namespace Talrerio.SBConnect2.AE9.ViewModels.EQ
{
    public class EqPageViewModel : BaseEqPageViewModel
    {
        #region Public Properties

        public override string EQDisabledInfo
        {
            get
            {
                return string.Format(Utility.GetLocalizedValue<string>("resFeatureDisabledInfo"), Utility.GetLocalizedValue<string>("resEQ"));
            }
        }

        public override bool IsSXFiOn => false;
        public override bool IsX3HPLineOut => false;

        #endregion

        public EqPageViewModel(Device device)
            : base(device)
        {

        }

        #region Protected Methods
        protected override void MatchOutputProcessing()
        {
            // Inactive EQ settings are reloaded only after the base output matching has run.
            base.MatchOutputProcessing();
            GetNonActiveEqSettings();
        }
        #endregion
    }
}
