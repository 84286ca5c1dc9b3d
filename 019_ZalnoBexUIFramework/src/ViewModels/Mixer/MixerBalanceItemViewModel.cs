/*
 * Represents one speaker channel's balance slider for a mixer line. The constructor reads the
 * channel's current level and picks its title from BalanceNames by index. BalanceVolume writes
 * user changes back to the line, while UpdateBalanceVolume only refreshes the shown value and
 * notifies.
 */
using System.Collections.Generic;
using log4net;
using GalaSoft.MvvmLight;
using Talrerio.Platform.Mixer;

namespace ZalnoBex.UI.Framework.ViewModels.Mixer
{
    public class MixerBalanceItemViewModel : ViewModelBase
    {
        public float BalanceVolume 
        {
            get { return balanceVolume; }
            set
            {
                // An unchanged value does nothing, so assigning the same value again from a
                // binding does not call SetChannelLevel again.
                if (this.balanceVolume != value)
                {
                    balanceVolume = value;

                    if (line != null)
                    {
                        this.line.SetChannelLevel(this.ChannelIndex, value);
                    }

                    RaisePropertyChanged(() => BalanceVolume);
                }
            }
        }

        /// <summary>
        /// Meant for values that come from the line itself: unlike the BalanceVolume setter it
        /// never calls SetChannelLevel, so nothing is written back.
        /// </summary>
        public void UpdateBalanceVolume(float value)
        {
            if (this.balanceVolume != value)
            {
                balanceVolume = value;
                RaisePropertyChanged(() => BalanceVolume);
            }
        }

        public string BalanceTitle 
        {
            get { return _BalanceTitle; }
        }

        public uint ChannelIndex
        {
            get { return _ChannelIndex; }

        }

        private IMixerLine line;
        private uint _ChannelIndex;
        private string _BalanceTitle;
        private float balanceVolume;

        /// <summary>
        /// The entry order is the channel order: index 0 gives resStrSpkLabelL, index 2
        /// resStrSpkLabelC, and index 3 resStrSpkLabelSub.
        /// </summary>
        public List<string> BalanceNames = new List<string>
        {
           "resStrSpkLabelL",
           "resStrSpkLabelR",
           "resStrSpkLabelC",
           "resStrSpkLabelSub",
           "resStrSpkLabelRL",
           "resStrSpkLabelRR",
           "resStrSpkLabelSL",
           "resStrSpkLabelSR",
        };

        public MixerBalanceItemViewModel(IMixerLine line, uint index)
        {
            // With a null line the item keeps its defaults (null title, index 0, volume 0), and
            // the BalanceVolume setter skips the channel write.
            if (null == line)
            {
                return;
            }
            this.line = line;
            // Index 8 and above is outside BalanceNames; the line is kept, but title, index and
            // volume stay at their defaults.
            if (index >= 0 && index < 8)
            {
                _BalanceTitle = BalanceNames[(int)index];
                _ChannelIndex = index;
                balanceVolume = line.GetChannelLevel(index);

                RaisePropertyChanged(() => BalanceTitle);
                RaisePropertyChanged(() => ChannelIndex);
            }
        }

        #region logger
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
    }
}
