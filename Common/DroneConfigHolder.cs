namespace Common
{
	/// <summary>
	/// Maps the holder to its bundle and asset name, loaded by ConfigComponent.Preload.
	/// </summary>
	[Config(assetBundle = "DroneConfig", prefab = "DroneConfig")]
	public class DroneConfigHolder: ConfigHolder<DroneConfig>
	{
	}
}
