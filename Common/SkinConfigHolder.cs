namespace Common
{
	/// <summary>
	/// Maps the holder to its bundle and asset name, loaded by ConfigComponent.Preload.
	/// </summary>
	[Config(assetBundle = "SkinConfig", asset = "SkinConfig")]
	public class SkinConfigHolder: ConfigHolder<SkinConfig>
	{
	}
}
