// Stand-in for WPF's PresentationFramework, used only by tests under Mono, which has no WPF.
// The view models name these types in their fields and read Application.Current, so Mono must find
// them to load those classes; no window or control is ever made. Under .NET Framework the real,
// strong-named PresentationFramework is loaded instead.
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    /// <summary>No WPF application runs in a test.</summary>
    public class Application
    {
        public static Application Current => null;
    }

    public class Window
    {
    }
}

namespace System.Windows.Controls
{
    public class PasswordBox
    {
    }
}
