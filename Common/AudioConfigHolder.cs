/*
 * Points AudioConfigHolder at its AudioConfig bundle and asset for loading.
 */
namespace Common
{
	[Config(assetBundle = "AudioConfig", asset = "AudioConfig")]
	public class AudioConfigHolder: ConfigHolder<AudioConfig>
	{
	}
}
