/*
 * Draws an elliptical arc that fills the control's render box, inset by half the stroke thickness.
 * Either angle property changing invalidates the visual, and both DefiningGeometry and OnRender
 * then rebuild the same geometry from the current angles, size and stroke. PointAtAngle maps a
 * degree angle onto the ellipse and GetArcGeometry joins two such points with a clockwise arc.
 */
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System;

namespace ZalnoBex.UI.Framework.UserControls
{
    public class ArcKnob : Shape
    {
        /// <summary>
        /// Angles are in degrees and their order does not matter, since the geometry always runs
        /// from the smaller to the larger one; the defaults draw 0 to 90.
        /// </summary>
        public static readonly DependencyProperty StartAngleKnobProperty = DependencyProperty.Register(
            "StartAngleKnob", typeof(double), typeof(ArcKnob),
                new UIPropertyMetadata(0.0, new PropertyChangedCallback(UpdateArc)));

        public double StartAngleKnob
        {
            get
            {
                return (double)GetValue(StartAngleKnobProperty);
            }
            set
            {
                SetValue(StartAngleKnobProperty, value);
            }
        }

        public static readonly DependencyProperty EndAngleKnobProperty = DependencyProperty.Register(
            "EndAngleKnob", typeof(double), typeof(ArcKnob),
                new UIPropertyMetadata(90.0, new PropertyChangedCallback(UpdateArc)));

        public double EndAngleKnob
        {
            get
            {
                return (double)GetValue(EndAngleKnobProperty);
            }
            set
            {
                SetValue(EndAngleKnobProperty, value);
            }
        }

        /// <summary>
        /// Shared change callback for both angles; it only schedules a redraw, which rebuilds the
        /// geometry from scratch.
        /// </summary>
        protected static void UpdateArc(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var arc = d as ArcKnob;
            arc.InvalidateVisual();
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                return GetArcGeometry();
            }
        }

        /// <summary>
        /// Draws only the stroke with no fill brush, using the same geometry that DefiningGeometry
        /// reports for layout and hit testing.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawGeometry(null, new Pen(Stroke, StrokeThickness), GetArcGeometry());
        }

        /// <summary>
        /// Rebuilt on every call with no caching, so it always reflects the current RenderSize,
        /// StrokeThickness and angles.
        /// </summary>
        private Geometry GetArcGeometry()
        {
            Point startPoint = PointAtAngle(Math.Min(StartAngleKnob, EndAngleKnob));
            Point endPoint = PointAtAngle(Math.Max(StartAngleKnob, EndAngleKnob));

            // Radii are the half-extents of the box minus the stroke, clamped at zero so a box
            // smaller than the stroke gives no negative size.
            Size arcSize = new Size(
                Math.Max(0, (RenderSize.Width - StrokeThickness) / 2),
                Math.Max(0, (RenderSize.Height - StrokeThickness) / 2));

            // A span over 180 degrees needs the large-arc flag; otherwise ArcTo would take the
            // short way between the same two points.
            bool largeArc = Math.Abs(EndAngleKnob - StartAngleKnob) > 180;

            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext ctx = geometry.Open())
            {
                ctx.BeginFigure(startPoint, false, false);
                ctx.ArcTo(endPoint, arcSize, 0, largeArc, SweepDirection.Clockwise, true, false);
            }

            // Shifts the figure by half the stroke so the outer edge of a thick stroke stays
            // inside the render box, e.g. a 100x100 box with stroke 10 puts angle 90 at (45,0)
            // then (50,5).
            geometry.Transform = new TranslateTransform(StrokeThickness / 2, StrokeThickness / 2);
            return geometry;
        }

        /// <summary>
        /// Angle 0 lands at the left middle (0, b) and 90 at the top middle (a, 0), so angles grow
        /// clockwise on screen, matching the clockwise sweep used for the arc.
        /// </summary>
        private Point PointAtAngle(double angle)
        {
            const double DegreesToRadians = Math.PI / 180.0;

            double angleRad = angle * DegreesToRadians;
            double semiMajor = (RenderSize.Width - StrokeThickness) / 2;
            double semiMinor = (RenderSize.Height - StrokeThickness) / 2;

            double relPointX = semiMajor - semiMajor * Math.Cos(angleRad);
            double relPointY = semiMinor - semiMinor * Math.Sin(angleRad);

            return new Point(relPointX, relPointY);
        }
    }
}
