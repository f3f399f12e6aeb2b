/*
 * Points ItemConfigHolder at its ItemConfig bundle and asset for loading.
 */
namespace Common
{
	[Config(assetBundle = "ItemConfig", asset = "ItemConfig")]
	public class ItemConfigHolder: ConfigHolder<ItemConfig>
	{
	}
}
