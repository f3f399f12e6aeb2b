namespace Common
{
	/// <summary>
	/// Maps the holder to its bundle and asset name, loaded by ConfigComponent.Preload.
	/// </summary>
	[Config(assetBundle = "AudioConfig", prefab = "AudioConfig")]
	public class AudioConfigHolder: ConfigHolder<AudioConfig>
	{
	}
}
