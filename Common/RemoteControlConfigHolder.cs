namespace Common
{
	/// <summary>
	/// Maps the holder to its bundle and asset name, loaded by ConfigComponent.Preload.
	/// </summary>
	[Config(assetBundle = "RemoteControlConfig", asset = "RemoteControlConfig")]
	public class RemoteControlConfigHolder: ConfigHolder<RemoteControlConfig>
	{
	}
}
