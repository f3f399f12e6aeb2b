using System;

namespace Common
{
	/// <summary>
	/// dropRate is a relative weight among the groups of one drop, not a percentage.
	/// </summary>
	[Serializable]
	public class DropGroupConfig: IConfig
	{
		/// <summary>
		///  Id
		/// </summary>
		public int ID;
		/// <summary>
		///  掉率
		/// </summary>
		public int dropRate;
		/// <summary>
		///  掉落ID
		/// </summary>
		public int[] range;

		/// <summary>
		/// range must be non-empty for any group that DropHelper can pick.
		/// </summary>
		public int GetID() {
			return this.ID;
		}
	}
}
