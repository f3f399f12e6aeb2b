/*
 * Points DropGroupConfigHolder at its DropGroupConfig bundle and asset for loading.
 */
namespace Common
{
	[Config(assetBundle = "DropGroupConfig", asset = "DropGroupConfig")]
	public class DropGroupConfigHolder: ConfigHolder<DropGroupConfig>
	{
	}
}
