using System;

namespace Common
{
	/// <summary>
	/// Field names must match the JSON keys of the item table so deserialization fills them.
	/// </summary>
	[Serializable]
	public class ItemConfig: IConfig
	{
		/// <summary>
		///  Id
		/// </summary>
		public int ID;
		/// <summary>
		///  物品名
		/// </summary>
		public int name;
		/// <summary>
		///  预制名字
		/// </summary>
		public string prefabName;
		/// <summary>
		///  物品类型
		/// </summary>
		public int type;
		/// <summary>
		///  增加值
		/// </summary>
		public float addValue;

		public int GetID() {
			return this.ID;
		}
	}
}
