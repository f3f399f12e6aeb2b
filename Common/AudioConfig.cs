using System;

namespace Common
{
	/// <summary>
	/// Field names must match the JSON keys of the audio table so deserialization fills them.
	/// </summary>
	[Serializable]
	public class AudioConfig: IConfig
	{
		/// <summary>
		///  音频ID
		/// </summary>
		public int ID;
		/// <summary>
		///  剪辑名字
		/// </summary>
		public string clipName;
		/// <summary>
		///  持续时间
		/// </summary>
		public long duration;
		/// <summary>
		///  是否循环
		/// </summary>
		public bool loop;
		/// <summary>
		///  优先级
		/// </summary>
		public int priority;

		public int GetID() {
			return this.ID;
		}
	}
}
