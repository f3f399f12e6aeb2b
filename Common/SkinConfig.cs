using System;

namespace Common
{
	/// <summary>
	/// Field names must match the JSON keys of the skin table so deserialization fills them.
	/// </summary>
	[Serializable]
	public class SkinConfig: IConfig
	{
		/// <summary>
		///  主键Id
		/// </summary>
		public int ID;
		/// <summary>
		///  皮肤配置ID
		/// </summary>
		public int configID;
		/// <summary>
		///  皮肤类型
		/// </summary>
		public int type;
		/// <summary>
		///  解锁类型
		/// </summary>
		public int unlockType;
		/// <summary>
		///  解锁任务
		/// </summary>
		public int unlockTask;

		public int GetID() {
			return this.ID;
		}
	}
}
