/*
 * Checks that MixerItemViewModel.SetMixerLine builds its balance rows from the channel count of
 * the new line. StereoLine always reports two channels, ignores every setter and takes no change
 * handlers.
 */
using Talrerio.Platform.Mixer;
using Xunit;
using ZalnoBex.UI.Framework.ViewModels.Mixer;

namespace ZalnoBex.UI.Framework.Tests
{
    public class MixerItemViewModelTests
    {
        class StereoLine : IMixerLine
        {
            public event MixerChangedDelegate MixerChangedHandler { add { } remove { } }
            public float GetLevel() => 0.5f;
            public void SetLevel(float level) { }
            public bool GetMute() => false;
            public void SetMute(bool mute) { }
            public uint GetChannelCount() => 2;
            public float GetChannelLevel(uint channel) => 0.5f;
            public void SetChannelLevel(uint channel, float level) { }
        }

        [Fact]
        public void SetMixerLineBuildsOneBalanceRowPerChannelOfTheNewLine()
        {
            // Built with one line and then switched to a new one; the last argument is its
            // default.
            var item = new MixerItemViewModel(new StereoLine(), "Speakers", false, default);

            item.SetMixerLine(new StereoLine(), true);
            Assert.Equal(2, item.BalanceViewModels.Count);

            // A second line replaces the rows of the first.
            item.SetMixerLine(new StereoLine(), true);
            // Still 2, not 4: the old rows are replaced rather than added to.
            Assert.Equal(2, item.BalanceViewModels.Count);
        }
    }
}
