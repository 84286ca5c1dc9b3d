/*
 * Contract for asynchronously getting one device's config by name, optionally forcing a download.
 */
using Talrerio.SBConnect2.DeviceLibrary;
using System.Threading.Tasks;

namespace Talrerio.SBConnect2.Services
{
	public interface IProductConfigService
	{
		Task<ProductViewModelConfig> GetProductConfigAsync(string deviceName, bool forceDownload = false);
	}
}
