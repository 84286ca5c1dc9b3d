/*
 * Checks that a MutualExclusiveViewModel over two fake features lets the enabled feature be
 * switched off without switching the other one on.
 */
using System.Collections.Generic;
using Talrerio.Platform.Devices.Selections;
using Xunit;
using ZalnoBex.UI.Framework.ViewModels.FeatureGroup;

namespace ZalnoBex.UI.Framework.Tests
{
    public class FeatureGroupTests
    {
        [Fact]
        public void MutualExclusiveFeatureThatWasOnCanBeSwitchedOff()
        {
            var first = new FakeAggregatedFeature { Enabled = true };
            var second = new FakeAggregatedFeature();
            new MutualExclusiveViewModel().Init(new List<IAggregatedFeature> { first, second });

            first.SetEnabled(false);

            Assert.False(first.IsEnabled());
            Assert.False(second.IsEnabled());
        }
    }
}
