using System;

namespace Common
{
	/// <summary>
	/// Field names must match the JSON keys of the drone table so deserialization fills them.
	/// </summary>
	[Serializable]
	public class DroneConfig: IConfig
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
		///  无人机名字
		/// </summary>
		public string droneName;
		/// <summary>
		///  对应物品ID
		/// </summary>
		public int itemID;

		public int GetID() {
			return this.ID;
		}
	}
}
