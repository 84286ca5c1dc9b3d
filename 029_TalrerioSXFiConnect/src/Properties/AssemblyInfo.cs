using System.Reflection;
using System.Windows;

// The product name picks the SXFi product folders (ProductFolderLocatorFactory); the version is
// compared with each product module's required version before it is installed.
[assembly: AssemblyTitle("SXFi Control")]
[assembly: AssemblyProduct("Talrerio.SXFiConnect")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
