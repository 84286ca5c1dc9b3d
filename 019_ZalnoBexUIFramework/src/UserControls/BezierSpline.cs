/*
 * Computes cubic Bezier control points so that neighbouring segments through the knots meet with
 * matching slope and curvature. For each coordinate, the first control points are solved from one
 * tridiagonal system by GetFirstControlPoints. The second control points are then derived from
 * those results. With only two knots, the system is skipped.
 */
using System.Windows;

namespace ZalnoBex.UI.Framework.UserControls
{
    /// <summary>
    /// Control points of a smooth Bezier curve through the given knots: segment i runs from
    /// knots[i] to knots[i + 1] with control points first[i] and second[i].
    /// </summary>
    public static class BezierSpline
    {
        public static void GetCurveControlPoints(Point[] knots, out Point[] firstControlPoints, out Point[] secondControlPoints)
        {
            // n is the segment count, one less than the knot count.
            int n = knots.Length - 1;
            if (n == 1)
            {
                // A straight line: 3P1 = 2P0 + P3, P2 = 2P1 - P0.
                firstControlPoints = new[] { new Point((2 * knots[0].X + knots[1].X) / 3, (2 * knots[0].Y + knots[1].Y) / 3) };
                secondControlPoints = new[] { new Point(2 * firstControlPoints[0].X - knots[0].X, 2 * firstControlPoints[0].Y - knots[0].Y) };
                return;
            }

            // The rows are 2x0 + x1 for the first, x[i-1] + 4x[i] + x[i+1] for interior rows, and
            // x[n-2] + 3.5x[n-1] for the last row, which is why its right side is halved.
            var rhs = new double[n];
            for (int i = 1; i < n - 1; ++i)
            {
                rhs[i] = 4 * knots[i].X + 2 * knots[i + 1].X;
            }
            rhs[0] = knots[0].X + 2 * knots[1].X;
            rhs[n - 1] = (8 * knots[n - 1].X + knots[n].X) / 2.0;
            double[] x = GetFirstControlPoints(rhs);

            for (int i = 1; i < n - 1; ++i)
            {
                rhs[i] = 4 * knots[i].Y + 2 * knots[i + 1].Y;
            }
            rhs[0] = knots[0].Y + 2 * knots[1].Y;
            rhs[n - 1] = (8 * knots[n - 1].Y + knots[n].Y) / 2.0;
            double[] y = GetFirstControlPoints(rhs);

            firstControlPoints = new Point[n];
            secondControlPoints = new Point[n];
            for (int i = 0; i < n; ++i)
            {
                firstControlPoints[i] = new Point(x[i], y[i]);
                // An interior point mirrors the next first control point through their shared
                // knot. The last point is the midpoint of the end knot and the last first control
                // point.
                secondControlPoints[i] = i < n - 1
                    ? new Point(2 * knots[i + 1].X - x[i + 1], 2 * knots[i + 1].Y - y[i + 1])
                    : new Point((knots[n].X + x[n - 1]) / 2, (knots[n].Y + y[n - 1]) / 2);
            }
        }

        /// <summary>
        /// Solves the tridiagonal system for one coordinate of the first control points.
        /// </summary>
        private static double[] GetFirstControlPoints(double[] rhs)
        {
            int n = rhs.Length;
            var x = new double[n];
            var tmp = new double[n];
            // This is the forward sweep: b is the current pivot and tmp keeps 1/b for back
            // substitution. With n = 2, b becomes 3.5 - 0.5 = 3.
            double b = 2.0;
            x[0] = rhs[0] / b;
            for (int i = 1; i < n; i++)
            {
                tmp[i] = 1 / b;
                b = (i < n - 1 ? 4.0 : 3.5) - tmp[i];
                x[i] = (rhs[i] - x[i - 1]) / b;
            }
            for (int i = 1; i < n; i++)
            {
                x[n - i - 1] -= tmp[n - i] * x[n - i];
            }
            return x;
        }
    }
}
