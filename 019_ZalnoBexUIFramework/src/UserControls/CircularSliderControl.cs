namespace ZalnoBex.UI.Framework.UserControls
{
    /// <summary>
    /// The circular dial the lighting and three-mode sliders build on: the dial of
    /// CircularMultiModeSliderControl (progress arc, marker dragging, angle moves). When a change
    /// completes, its Command gets the slider and its value.
    /// </summary>
    public class CircularSliderControl : CircularMultiModeSliderControl
    {
        protected override void HandleValueChangeCompleted()
        {
            Command?.Execute(new CircularSliderCommandArgs(this, Value));
        }
    }

    /// <summary>
    /// Passed to a circular slider's Command: the slider and the value it was left at.
    /// </summary>
    public class CircularSliderCommandArgs
    {
        public CircularSliderControl Sender { get; }
        public double Value { get; }

        public CircularSliderCommandArgs(CircularSliderControl sender, double value)
        {
            Sender = sender;
            Value = value;
        }
    }
}
