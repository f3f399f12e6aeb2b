using UnityEngine;
using Core;

namespace Model
{
	/// <summary>
	/// 玩家数据管理类 
	/// </summary>
	public class PlayerPrefsServices : Singleton<PlayerPrefsServices>
	{
		private PlayerBaseData _playerBaseData;
		/// <summary>
		/// Created lazily on first access, so it is never null to callers.
		/// </summary>
		public PlayerBaseData playerBaseData
		{
			get
			{
				if (this._playerBaseData == null)
				{
					this._playerBaseData = new PlayerBaseData();
				}
				return this._playerBaseData;
			}
		}

		private PlayerExtensionData _playerExtensionData;
		public PlayerExtensionData playerExtensionData
		{
			get
			{
				if (this._playerExtensionData == null)
				{
					this._playerExtensionData = new PlayerExtensionData();
				}
				return this._playerExtensionData;
			}
		}

		/// <summary>
		/// The timestamp setter only ever moves forward, so it stays at the latest of stored and
		/// current time. Going through playerBaseData makes sure _playerBaseData exists first.
		/// </summary>
		public void Save()
		{
			this.playerBaseData.timestamp = TimeHelper.ClientNow();
			PlayerPrefs.Save();
		}
	}
}
