/*
 * Holds the equalizer's band view models, a second collection of bands that are not active, and
 * the editing, activity and pre-amp state for one equalizer view.
 */
using System;
using System.Collections.ObjectModel;
using ZalnoBex.UI.Framework.ViewModels.Equalizer;
using CMD = ZalnoBex.UI.Framework.CMDViewModels.Equalizer;
using GalaSoft.MvvmLight;
using log4net;

namespace ZalnoBex.UI.Framework.ViewModels.Equalizer
{
    public class EqControlViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazy with its default constructor builds an empty collection on first access, so both
        /// collections start empty rather than null.
        /// </summary>
        private Lazy<ObservableCollection<EqBandViewModel>> lazyEffectViewModels =
            new Lazy<ObservableCollection<EqBandViewModel>>();

        public ObservableCollection<EqBandViewModel> BandViewModels
        {
            get { return lazyEffectViewModels.Value; }
        }

        private Lazy<ObservableCollection<EqBandViewModel>> lazyNonActiveBands =
            new Lazy<ObservableCollection<EqBandViewModel>>();

        public ObservableCollection<EqBandViewModel> NonActiveBands
        {
            get { return lazyNonActiveBands.Value; }
        }

        /// <summary>
        /// Reading BandViewModels here creates the collection if it does not exist yet.
        /// </summary>
        public int Count
        {
            get
            {
                if (BandViewModels != null)
                {
                    return BandViewModels.Count;
                }
                else
                {
                    return 0;
                }
            }
        }

        public bool IsEditable { get; set; }

        public CMD.PreAmpViewModel PreAmpViewModel { get; set; }

        public bool IsActive { get; set; }

        public EqControlViewModel()
        {
        }
    }
}
