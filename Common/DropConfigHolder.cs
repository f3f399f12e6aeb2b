/*
 * Points DropConfigHolder at its DropConfig bundle and asset for loading.
 */
namespace Common
{
	[Config(assetBundle = "DropConfig", asset = "DropConfig")]
	public class DropConfigHolder: ConfigHolder<DropConfig>
	{
	}
}
