/*
 * Points BuffConfigHolder at its BuffConfig bundle and asset for loading.
 */
namespace Common
{
	[Config(assetBundle = "BuffConfig", asset = "BuffConfig")]
	public class BuffConfigHolder: ConfigHolder<BuffConfig>
	{
	}
}
