using System;

namespace Common
{
	/// <summary>
	/// Each ID in dropGroupIDs must exist in the drop group table, or DropHelper fails.
	/// </summary>
	[Serializable]
	public class DropConfig: IConfig
	{
		/// <summary>
		///  Id
		/// </summary>
		public int ID;
		/// <summary>
		///  掉落组
		/// </summary>
		public int[] dropGroupIDs;

		public int GetID() {
			return this.ID;
		}
	}
}
