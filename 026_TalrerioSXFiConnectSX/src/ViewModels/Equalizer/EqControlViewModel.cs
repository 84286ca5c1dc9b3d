/*
 * Holds the equalizer's band view models in a collection created on first access, and exposes how
 * many bands it holds.
 */
using System;
using System.Collections.ObjectModel;
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Models.CDCDevices;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Units;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Talrerio.SXFiConnect.SX.ViewModels.Equalizer
{
    public class EqControlViewModel : ViewModelBase
    {
        /// <summary>
        /// Lazy without a factory builds the collection with its parameterless constructor on first
        /// Value access, so BandViewModels is never null.
        /// </summary>
        private Lazy<ObservableCollection<EqBandViewModel>> lazyEffectViewModels = new Lazy<ObservableCollection<EqBandViewModel>>();

        public ObservableCollection<EqBandViewModel> BandViewModels
        {
            get
            {
                return lazyEffectViewModels.Value;
            }
        }

        public int Count
        {
            get
            {
                // BandViewModels is never null, so this branch always runs, and reading Count
                // creates the empty collection if it does not exist yet.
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
    }
}
