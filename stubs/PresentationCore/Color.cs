// Stand-in for WPF's PresentationCore, used only by tests under Mono, which has no WPF.
// The settings interfaces name System.Windows.Media.Color in their signatures, so Mono must find
// the type to load the classes that implement them; no test calls a Color member. Under .NET
// Framework the real, strong-named PresentationCore is loaded instead.
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows.Media
{
    public struct Color
    {
    }
}
