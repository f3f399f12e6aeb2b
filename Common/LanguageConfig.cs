using System;

namespace Common
{
	/// <summary>
	/// One row per text ID, one column per language; LanguageHelper picks the column from the
	/// player's setting.
	/// </summary>
	[Serializable]
	public class LanguageConfig: IConfig
	{
		/// <summary>
		///  语言ID
		/// </summary>
		public int ID;
		/// <summary>
		///  简体
		/// </summary>
		public string ChineseSimplified;
		/// <summary>
		///  繁体
		/// </summary>
		public string ChineseTraditional;
		/// <summary>
		///  英语
		/// </summary>
		public string English;
		/// <summary>
		///  德语
		/// </summary>
		public string German;
		/// <summary>
		///  意大利语
		/// </summary>
		public string Italian;
		/// <summary>
		///  西班牙语
		/// </summary>
		public string Spanish;
		/// <summary>
		///  法语
		/// </summary>
		public string French;
		/// <summary>
		///  葡萄牙语
		/// </summary>
		public string Portuguese;
		/// <summary>
		///  荷兰语
		/// </summary>
		public string Dutch;
		/// <summary>
		///  日语
		/// </summary>
		public string Japanese;
		/// <summary>
		///  韩语
		/// </summary>
		public string Korean;

		/// <summary>
		/// Portuguese has a column here but LanguageHelper has no case for it, so that setting gets
		/// English.
		/// </summary>
		public int GetID() {
			return this.ID;
		}
	}
}
