/*
 * Holds the locale identifiers the game can be played in, with two helpers that turn a locale into
 * a compact or a short form.
 */
using System;

namespace Common
{
	/// <summary>
	/// Список возможных идентификаторов языков, на которых можно играть
	/// </summary>
	public class LanguageIds
	{
		public const string russian = "ru_RU";
		public const string english = "en_US";
		public const string french = "fr_FR";
		public const string polish = "pl_PL";
		public const string german = "de_DE";
		public const string korean = "ko_KR";
		public const string portugese = "pt_BR";
		public const string spanish = "es_ES";
		public const string turkish = "tr_TR";

		/// <summary>
		/// Removes every underscore, so "ru_RU" becomes "ruRU". Null or empty input gives an empty
		/// string.
		/// </summary>
		public static string getLocaleCompact(string locale)
		{
			if(!string.IsNullOrEmpty(locale)) 
			{
				return locale.Replace("_", string.Empty);
			}
			return string.Empty;
		}
		
		/// <summary>
		/// Keeps the first two characters, so "pt_BR" becomes "pt".
		/// </summary>
		public static string getLocaleShort(string locale)
		{
			if (!string.IsNullOrEmpty(locale))
			{
				return locale.Substring(0, 2);
			}
			return string.Empty;
		}
	}
}
