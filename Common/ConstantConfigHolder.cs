/*
 * Points ConstantConfigHolder at its ConstantConfig bundle and asset for loading.
 */
namespace Common
{
	[Config(assetBundle = "ConstantConfig", asset = "ConstantConfig")]
	public class ConstantConfigHolder: ConfigHolder<ConstantConfig>
	{
	}
}
