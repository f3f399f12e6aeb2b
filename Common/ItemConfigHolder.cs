namespace Common
{
	/// <summary>
	/// Maps the holder to its bundle and asset name, loaded by ConfigComponent.Preload.
	/// </summary>
	[Config(assetBundle = "ItemConfig", prefab = "ItemConfig")]
	public class ItemConfigHolder: ConfigHolder<ItemConfig>
	{
	}
}
