using System;

namespace Common
{
	/// <summary>
	/// Field names must match the JSON keys of the remote control table so deserialization fills
	/// them.
	/// </summary>
	[Serializable]
	public class RemoteControlConfig: IConfig
	{
		/// <summary>
		///  Id
		/// </summary>
		public int ID;
		/// <summary>
		///  名字ID
		/// </summary>
		public int name;
		/// <summary>
		///  遥控器名字
		/// </summary>
		public string controlName;
		/// <summary>
		///  拖尾颜色
		/// </summary>
		public float trailColorR;
		/// <summary>
		///  拖尾颜色
		/// </summary>
		public float trailColorG;
		/// <summary>
		///  拖尾颜色
		/// </summary>
		public float trailColorB;
		/// <summary>
		///  拖尾高度
		/// </summary>
		public float height;
		/// <summary>
		///  对应物品Id
		/// </summary>
		public int itemID;

		public int GetID() {
			return this.ID;
		}
	}
}
