/*
 * Holds two extra persisted settings, each a PlayerPrefsHelper key that its getter fills with a
 * default on first read. Neither the getters nor the setters call Save, so writes wait for a later
 * save.
 */
using Core;

namespace Model
{
	/// <summary>
	/// 玩家拓展数据
	/// </summary>
	public class PlayerExtensionData
	{
		//游戏玩法状态 0-无生存   1-有生存
		public int gamePlayModel
		{
			get
			{
				if (!PlayerPrefsHelper.HasKey("GamePlayModel"))
				{
					PlayerPrefsHelper.SetInt("GamePlayModel", 0);
				}
				return PlayerPrefsHelper.GetInt("GamePlayModel");
			}
			set
			{
				PlayerPrefsHelper.SetInt("GamePlayModel", value);
			}
		}
		//从加载界面过渡到主页帧数
		public int loadToGameFrameCount
		{
			get
			{
				if (!PlayerPrefsHelper.HasKey("LoadToGameFrameCount"))
				{
					// The default is 180 frames, and the setter accepts any value.
					PlayerPrefsHelper.SetInt("LoadToGameFrameCount", 180);
				}
				return PlayerPrefsHelper.GetInt("LoadToGameFrameCount");
			}
			set
			{
				PlayerPrefsHelper.SetInt("LoadToGameFrameCount", value);
			}
		}
	}
}
