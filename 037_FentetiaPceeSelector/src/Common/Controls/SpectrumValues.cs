using System;
using System.Linq;

namespace Fentetia.Pcee.Common.Controls
{
    /// <summary>
    /// Spectrum band levels, each from 0 to 1.
    /// </summary>
    public class SpectrumValues
    {
        public double[] Bands { get; private set; }

        /// <summary>Takes the engine's band levels, clamped to 0..1.</summary>
        public static SpectrumValues FromVisualizationData(float[] data)
        {
            return new SpectrumValues { Bands = (data ?? new float[0]).Select(x => Math.Max(0, Math.Min(1, (double)x))).ToArray() };
        }
    }
}
