using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace Fentetia.Pcee.Common.Controls
{
    /// <summary>
    /// Draws the spectrum as bars, sampled on a timer while started.
    /// </summary>
    public class Visualizer : FrameworkElement
    {
        private readonly DispatcherTimer timer = new DispatcherTimer();
        private Func<SpectrumValues> sample;
        private SpectrumValues values;

        public Visualizer()
        {
            timer.Tick += (s, e) =>
            {
                values = sample();
                InvalidateVisual();
            };
        }

        public void Start(TimeSpan period, Func<SpectrumValues> sample)
        {
            this.sample = sample;
            timer.Interval = period;
            timer.Start();
        }

        public void Stop()
        {
            timer.Stop();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (values == null || values.Bands.Length == 0)
                return;
            double width = ActualWidth / values.Bands.Length;
            for (int i = 0; i < values.Bands.Length; i++)
            {
                double height = ActualHeight * values.Bands[i];
                drawingContext.DrawRectangle(Brushes.White, null, new Rect(i * width, ActualHeight - height, width * 0.8, height));
            }
        }
    }
}
