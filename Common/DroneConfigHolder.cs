/*
 * Points DroneConfigHolder at its DroneConfig bundle and asset for loading.
 */
namespace Common
{
	[Config(assetBundle = "DroneConfig", asset = "DroneConfig")]
	public class DroneConfigHolder: ConfigHolder<DroneConfig>
	{
	}
}
