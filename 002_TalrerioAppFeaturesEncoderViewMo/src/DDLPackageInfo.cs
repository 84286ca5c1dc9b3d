/*
 * Holds the version, download URL and hash for fetching the DDL package.
 */
namespace Talrerio.App.Features.Encoder.ViewModels
{
	public class DDLPackageInfo
	{
		public string Version { get; set; }

		public string PackageUrl { get; set; }

		public string PackageHash { get; set; }
	}
}
