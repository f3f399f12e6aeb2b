/*
 * Turns a language ID into text in the player's chosen language and gives a short code for that
 * language. Both methods switch on the system language stored in the player's saved base data, so
 * changing that saved value changes every result.
 */
using Core;
using Model;
using UnityEngine;

namespace Common
{
	public static class LanguageHelper
	{
		public static string GetLanguage(int languageID)
		{
			string languageText = "";

			LanguageConfig languageConfig = ConfigComponent.Instance.Get<LanguageConfig>(languageID);

			// When the holder returns null for this ID, an error is logged and an empty string is
			// returned instead of throwing.
			if (languageConfig == null)
			{
				LogHelper.Error(string.Format("LanguageConfig未找到Id : {0}", languageID));
				return "";
			}

			switch (PlayerPrefsServices.sharedInstance.playerBaseData.systemLanguage)
			{
				case SystemLanguage.English:
                    languageText = languageConfig.English;
                    break;

				case SystemLanguage.ChineseSimplified:
                // Plain Chinese reads the Simplified column, the same as ChineseSimplified.
                case SystemLanguage.Chinese:
					languageText = languageConfig.ChineseSimplified;
					break;

				case SystemLanguage.ChineseTraditional:
					languageText =languageConfig.ChineseTraditional;
					break;

				case SystemLanguage.German:
					languageText = languageConfig.German;
					break;
				
				case SystemLanguage.Italian:
					languageText = languageConfig.Italian;
					break;

				case SystemLanguage.Spanish:
					languageText = languageConfig.Spanish;
					break;

				case SystemLanguage.French:
					languageText = languageConfig.French;
					break;

				case SystemLanguage.Dutch:
					languageText = languageConfig.Dutch;
					break;

				case SystemLanguage.Japanese:
					languageText = languageConfig.Japanese;
					break;

				case SystemLanguage.Korean:
					languageText = languageConfig.Korean;
					break;

				// Unknown and any language without a case, Portuguese included, read the English
				// column.
				case SystemLanguage.Unknown:
					languageText = languageConfig.English;
					break;

				default:
					languageText = languageConfig.English;
					break;
			}

			return languageText;
		}

		/// <summary>
		/// Maps the stored language to a short code. Only English, Chinese, Simplified and
		/// Traditional Chinese, Japanese and Korean have cases, and every other language gets en.
		/// </summary>
		public static string GetLanguageAbbr()
		{
			string languageText = "";

			switch (PlayerPrefsServices.sharedInstance.playerBaseData.systemLanguage)
			{
				case SystemLanguage.English:
                    languageText = "en";
                    break;

				// Plain and Simplified Chinese share cn, while Traditional Chinese gets hk.
				case SystemLanguage.Chinese:
				case SystemLanguage.ChineseSimplified:
					languageText = "cn";
					break;

				case SystemLanguage.ChineseTraditional:
					languageText = "hk";
					break;

				case SystemLanguage.Japanese:
					languageText = "jp";
					break;

				case SystemLanguage.Korean:
					languageText = "kr";
					break;

				case SystemLanguage.Unknown:
					languageText = "en";
					break;

				default:
					languageText = "en";
					break;
			}

			return languageText;
		}
	}
}
