using System;

namespace Common
{
	/// <summary>
	/// Field names must match the JSON keys of the buff table so deserialization fills them.
	/// </summary>
	[Serializable]
	public class BuffConfig: IConfig
	{
		/// <summary>
		///  Id
		/// </summary>
		public int ID;
		/// <summary>
		///  Buff名字
		/// </summary>
		public int name;
		/// <summary>
		///  预制名字
		/// </summary>
		public string prefabName;
		/// <summary>
		///  同名Buff最大叠加个数
		/// </summary>
		public int maxCount;
		/// <summary>
		///  加减的值
		/// </summary>
		public float value;

		public int GetID() {
			return this.ID;
		}
	}
}
