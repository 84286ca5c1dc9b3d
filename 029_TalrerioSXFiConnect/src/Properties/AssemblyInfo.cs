using System.Reflection;
using System.Windows;

// The product name picks the SXFi product folders (ProductFolderLocatorFactory). The version, compared
// with each product module's required version before it is installed, is set for every part in
// Directory.Build.props.
[assembly: AssemblyTitle("SXFi Control")]
[assembly: AssemblyProduct("Talrerio.SXFiConnect")]
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
