/*
 * Holds a collection of band view models, created empty by the Lazy default constructor on first
 * access, with Count reporting its size.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.ObjectModel;

namespace ZalnoBex.MB.ViewModels.Equalizer
{
    public class EqControlViewModel : ViewModelBase
    {
        private Lazy<ObservableCollection<EqBandViewModel>> lazyEffectViewModels = new Lazy<ObservableCollection<EqBandViewModel>>();

        public ObservableCollection<EqBandViewModel> BandViewModels
        {
            get { return lazyEffectViewModels.Value; }
        }

        /// <summary>
        /// Reading this creates the collection if needed, so it returns its current count.
        /// </summary>
        public int Count
        {
            get
            {
                if (BandViewModels != null)
                    return BandViewModels.Count;
                else
                    return 0;
            }
        }
    }
}
