/*
 * Points TaskConfigHolder at its TaskConfig bundle and asset for loading.
 */
namespace Common
{
	[Config(assetBundle = "TaskConfig", asset = "TaskConfig")]
	public class TaskConfigHolder: ConfigHolder<TaskConfig>
	{
	}
}
