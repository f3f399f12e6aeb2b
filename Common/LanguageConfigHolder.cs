/*
 * Points LanguageConfigHolder at its LanguageConfig bundle and asset for loading.
 */
namespace Common
{
	[Config(assetBundle = "LanguageConfig", asset = "LanguageConfig")]
	public class LanguageConfigHolder: ConfigHolder<LanguageConfig>
	{
	}
}
