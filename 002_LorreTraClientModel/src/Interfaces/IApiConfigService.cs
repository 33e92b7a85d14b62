/*
 * Contract for per-region API configuration keyed by location type. It has an asynchronous ensure
 * step and synchronous lookups for all regions or for one region code.
 */
using System.Threading.Tasks;

namespace LorreTra.ClientModel.Interfaces
{
	public interface IApiConfigService
	{
		Task EnsureConfigAsync(ClientLocationType locationType);

		ApiRegionConfig[] GetConfigForAllRegions(ClientLocationType locationType);

		ApiRegionConfig GetConfigForRegion(string regionCode, ClientLocationType locationType);
	}
}
