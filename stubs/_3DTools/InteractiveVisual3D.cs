// Stand-in for the 3DTools library's InteractiveVisual3D: shows its 2D Visual painted on its
// Geometry as a ModelVisual3D. Mouse and keyboard input on the 3D surface is not forwarded to the
// 2D visual.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace _3DTools
{
    public class InteractiveVisual3D : ModelVisual3D
    {
        public static readonly DependencyProperty VisualProperty = DependencyProperty.Register(
            "Visual", typeof(Visual), typeof(InteractiveVisual3D), new PropertyMetadata(null, OnChanged));

        public static readonly DependencyProperty GeometryProperty = DependencyProperty.Register(
            "Geometry", typeof(Geometry3D), typeof(InteractiveVisual3D), new PropertyMetadata(null, OnChanged));

        public Visual Visual
        {
            get { return (Visual)GetValue(VisualProperty); }
            set { SetValue(VisualProperty, value); }
        }

        public Geometry3D Geometry
        {
            get { return (Geometry3D)GetValue(GeometryProperty); }
            set { SetValue(GeometryProperty, value); }
        }

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var v = (InteractiveVisual3D)d;
            v.Content = v.Geometry == null ? null
                : new GeometryModel3D(v.Geometry, new DiffuseMaterial(v.Visual == null ? null : new VisualBrush(v.Visual)));
        }
    }
}
