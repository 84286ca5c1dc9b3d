// Stand-in for WPF's PresentationCore, used only by tests under Mono, which has no WPF.
// The settings interfaces name System.Windows.Media.Color in their signatures, so Mono must find
// the type to load the classes that implement them; the voice activity V2 panel builds its level
// colours with FromArgb. Under .NET Framework the real, strong-named PresentationCore is loaded
// instead.
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; private set; }
        public byte R { get; private set; }
        public byte G { get; private set; }
        public byte B { get; private set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };
    }
}
