using System;

namespace Common
{
	/// <summary>
	/// Also serialized into the player's save, so isCompleted persists between sessions.
	/// </summary>
	[Serializable]
	public class TaskConfig: IConfig
	{
		/// <summary>
		///  任务ID
		/// </summary>
		public int ID;
		public int name;
		public int message;
		public int unlock;
		/// <summary>
		///  监听事件
		/// </summary>
		public int listen;
		/// <summary>
		///  小红点对应特效
		/// </summary>
		public string icon;
		/// <summary>
		///  类型
		/// </summary>
		public int type;
		/// <summary>
		///  完成类型
		/// </summary>
		public int finishType;
		/// <summary>
		///  判定值
		/// </summary>
		public int finishValue;
		/// <summary>
		///  在线奖励多少时间
		/// </summary>
		public int finishCount;
		/// <summary>
		///  奖励物品
		/// </summary>
		public int[] items;
		/// <summary>
		///  奖励物品数量
		/// </summary>
		public int[] itemsNum;
		/// <summary>
		///  是否已经完成
		/// </summary>
		public bool isCompleted;

		/// <summary>
		/// Task merging and saving match on this ID, so IDs must stay stable across table updates.
		/// </summary>
		public int GetID() {
			return this.ID;
		}
	}
}
