/*
 * Static text utilities for the GUI: checking player names, choosing plural-form keys for counts,
 * formatting durations, dates and large numbers, trimming "<br>" tags, building class style keys
 * and fitting text into a widget's width. Most results are localized by looking keys up in
 * TextManager.Singleton. That manager must have a language loaded, or missing keys come back as
 * "[KEY]". Truncation works by setting a TextWidget's Text over and over and measuring it, so it
 * changes the widget it is given.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

using UnityEngine;

using Gui;


namespace Common
{
	/// <summary>
	/// Утилита для работы с текстом.
	/// </summary>
	public static class TextHelper
	{
		/// <summary>
		/// Grammatical case indexes passed to Get. A nonzero index is appended to the key after
		/// CASE_POSTFIX, so case 2 of "X" looks up "X_CS2".
		/// </summary>
		public const int CASE_NOMINATIVE = 0;
		public const int CASE_GENITIVE = 1;
		public const int CASE_DATIVE = 2;
		public const int CASE_ACCUSATIVE = 3;
		public const int CASE_INSTRUMENTATIVE = 4;
		public const int CASE_PREPOSITION = 5;

		public const string CASE_POSTFIX = "_CS";

		public const string DEFAULT_DATE_FORMAT = "dd.MM.yyyy HH:mm";
		public const string DATE_ONLY_FORMAT = "dd.MM.yyyy";
		public const string TIME_ONLY_FORMAT = "HH:mm:ss";

		/// <summary>
		/// Suffixes indexed by how many trailing three-digit groups number drops: 1 adds "K", 2
		/// adds "M", 3 adds "B", and 0 adds nothing.
		/// </summary>
		private static string[] SKIP_DEC = new string[] { "", "K", "M", "B" };

		#region Проверка входного текста

		/// <summary>
		/// Проверка что имя соответствует игровым требованиям:
		///	 - длина не менее 4 символов;
		///	 - начинается с буквы английского алфавита;
		///	 - разрешается символы: "-", "_", " ", ".", ")", "(", "*", "&", "%", "$", "@", "!" , 0-9a-zA-Z (после первого символа);
		/// </summary>
		/// <summary>
		/// Minimal lengths of a name: INSIDE is a part of a name, as a search takes it.
		/// </summary>
		public static class ValidName
		{
			public const int INSIDE = 1;
		}

		/// <summary>
		/// Uses a default minimum length of 4.
		/// </summary>
		public static bool IsValidName(string Name)
		{
			return IsValidName(Name, 4);
		}

		/// <summary>
		/// Параметр MinLength должен быть в диапазоне 1..10
		/// </summary>
		public static bool IsValidName(string Name, int MinLength)
		{
			bool bResult = false;

			// Clamps MinLength to 1..10 before the pattern is built from it.
			if (MinLength < 1)
			{
				MinLength = 1;
			}
			else if (MinLength > 10)
			{
				MinLength = 10;
			}
			
			if (Name != null && Name.Length >= MinLength)
			{
				// A Latin letter must come first, followed by MinLength-1 to 10 allowed
				// characters, so a valid name is MinLength to 11 characters long. With MinLength
				// 4, "Ab1" fails the length check and "Abcd" matches.
				string Base = @"^[a-zA-Z][\-_ .)(*&%$@!0-9a-zA-Z]{" + (MinLength - 1) + ",10}$";

				bResult = Regex.IsMatch(Name, Base, RegexOptions.Singleline);
			}

			return bResult;
		}

		#endregion

		#region Авто-формирование счетных окончаний

		/// <summary>
		/// Picks the plural-form key with MakeCountText and returns its localized text.
		/// </summary>
		public static string GetCountLabel(int count, string one, string two, string many)
		{
			string key = MakeCountText(count, one, two, many);
			return TextManager.Singleton.GetText(key);
		}

		public static string getHourLabel(int hours)
		{
			return GetCountLabel(hours, "HOUR1", "HOUR2", "HOUR3");
		}

		public static string getMoneyLabel(int money)
		{
			return GetCountLabel(money, @"MONEY1", @"MONEY2", @"MONEY3");
		}

		public static string GetDaysCountLabel(int days)
		{
			return GetCountLabel(days, @"DAY1", @"DAY2", @"DAY3");
		}

		public static string GetMonthCountLabel(int days)
		{
			return GetCountLabel(days, @"MONTH1", @"MONTH2", @"MONTH3");
		}

		public static string GetYearCountLabel(int days)
		{
			return GetCountLabel(days, @"YEAR1", @"YEAR2", @"YEAR3");
		}

		/// <summary>
		/// Chooses among three forms using the last digit and the last two digits of count. Worked
		/// examples: 1 and 21 give one; 3 and 23 give two; 12, 25 and 100 give many.
		/// </summary>
		public static string MakeCountText(int count, string one, string two, string many)
		{
			int iZeroing = count % 10;
			count %= 100;
			string id = many;

			// Only last digits 1 to 4 can select one or two. A count ending in 11 to 19 gets many,
			// because count%100 then falls between 11 and 19.
			if (iZeroing != 0 && iZeroing <= 4 && (count <= 10 || count >= 20))
			{
				if (iZeroing == 1)
				{
					id = one;
				}
				else
				{
					id = two;
				}
			}
			return id;
		}

		#endregion

		/// <summary>
		/// Reports only the largest unit whose total is above 1, rounded. For example, 30 hours
		/// gives 1 with the DAYS text, while exactly one day gives 24 with the HOURS text. One
		/// second or less gives "???".
		/// </summary>
		public static string BriefTimeSpan(TimeSpan timeSpan)
		{
			if(timeSpan.TotalDays > 1){
				return Mathf.RoundToInt((float)timeSpan.TotalDays) + " "+TextManager.Singleton.GetText ("DAYS");
			}else if(timeSpan.TotalHours > 1){
				return Mathf.RoundToInt((float)timeSpan.TotalHours) + " " +TextManager.Singleton.GetText ("HOURS");
			}else if(timeSpan.TotalMinutes > 1){
				return Mathf.RoundToInt((float)timeSpan.TotalMinutes) + " " +TextManager.Singleton.GetText ("MIN");
			}else if(timeSpan.TotalSeconds > 1){
				return Mathf.RoundToInt((float)timeSpan.TotalSeconds) + " " +TextManager.Singleton.GetText ("SEC");
			}else{
				return "???";
			}
		}

		#region Время
		/// <summary>
		/// These overloads take milliseconds. The shorter overloads default to showing minutes and
		/// seconds in the long format.
		/// </summary>
		public static string MakeTimeDiff(long dt)
		{
			return MakeTimeDiff(dt, true);
		}

		public static string MakeTimeDiff(long dt, bool useMin)
		{
			return MakeTimeDiff(dt, useMin, true);
		}

		public static string MakeTimeDiff(long dt, bool useMin, bool useSec)
		{
			return MakeTimeDiff(dt, useMin, useSec, false);
		}

		public static string MakeTimeDiff(long dt, bool useMin, bool useSec, bool shortFormat)
		{
			TimeSpan ts = TimeSpan.FromMilliseconds(dt);
			return MakeTimeDiff(ts, useMin, useSec, shortFormat);
		}

		public static string MakeTimeDiff(TimeSpan dt)
		{
			return MakeTimeDiff(dt, true);
		}

		public static string MakeTimeDiff(TimeSpan dt, bool useMin)
		{
			return MakeTimeDiff(dt, useMin, true);
		}

		public static string MakeTimeDiff(TimeSpan dt, bool useMin, bool useSec)
		{
			return MakeTimeDiff(dt, useMin, useSec, false);
		}

		/// <summary>
		/// Under a day, the long format goes to MakeDTime. The short format uses MakeTimeShort
		/// (m:ss) when there are no hours; that branch takes the raw minutes and seconds whatever
		/// the flags say. With hours, the short format uses MakeTime (h:mm). A day or more goes to
		/// _MakeDTimeDate, which never shows seconds. A false flag reaches the helpers as -1, which
		/// they read as "leave this part out".
		/// </summary>
		public static string MakeTimeDiff(TimeSpan dt, bool useMin, bool useSec, bool shortFormat)
		{
			int secs = useSec ? dt.Seconds : -1;
			int min = useMin ? dt.Minutes : -1;
			if(dt.Days == 0) {
				return shortFormat ? (dt.Hours == 0 ? MakeTimeShort(dt.Minutes, dt.Seconds) : MakeTime(dt.Hours, min, secs)) : MakeDTime(dt.Hours, min, secs);
			}
			return _MakeDTimeDate(dt.Days, dt.Hours, min);
		}

		/// <summary>
		/// Minutes are added only when days is not positive. For example, 2 days 3 hours 10 minutes
		/// gives 2 DAYS 3 HOURS. If every part is empty, the result falls back to 0 with MIN, or
		/// with HOURS when minutes are turned off.
		/// </summary>
		private static string _MakeDTimeDate(int days, int hours, int min)
		{
			string res = string.Empty;
			if(days > 0) {
				res = days + " " + TextManager.Singleton.GetText("DAYS");
			} 
			if(hours > 0) {
				if(!string.IsNullOrEmpty(res)) {
					res += " ";
				}
				res += hours + " " + TextManager.Singleton.GetText("HOURS");
			}
			if(min >= 0 && days <= 0) {
				if(!string.IsNullOrEmpty(res)) {
					res += " ";
				}
				string smin = min.ToString("d2");
				res += smin + " " + TextManager.Singleton.GetText("MIN");
			}
			if(string.IsNullOrEmpty(res)) {
				res = "0 " + TextManager.Singleton.GetText (min >= 0 ? "MIN" : "HOURS");
			}
			return res;
		}
		
		/// <summary>
		/// Hours come first. Minutes appear unless they are -1, and only when they or the hours are
		/// nonzero; they are padded to two digits only after hours. Seconds appear only when there
		/// are no hours. For example, (1,5,30) gives 1 HOURS 05 MIN, and (0,5,7) gives 5 MIN 07
		/// SEC. An empty result falls back to "00" with SEC, or with MIN when seconds are -1.
		/// </summary>
		public static string MakeDTime(int h, int min, int sec)
		{
			string result = "";
			if (h > 0)
			{
				result += h + " " + TextManager.Singleton.GetText("HOURS");
			}
			if(min != -1)
			{
				if (min>0 || h>0 )
				{
					if (!string.IsNullOrEmpty(result))
					{
						result += " ";
					}
					string smin = min.ToString(h > 0 ? "d2" : "d");
					result += smin + " " + TextManager.Singleton.GetText("MIN");
				}
			}
			
			if(sec >= 0 && h <= 0)
			{
				if (!string.IsNullOrEmpty(result))
				{
					result += " ";
				}
				string ssec = sec.ToString("d2");
				result += ssec + " " + TextManager.Singleton.GetText("SEC");
			}
			
			if (string.IsNullOrEmpty(result))
			{
				result = "00 " + TextManager.Singleton.GetText(sec >= 0 ? "SEC" : "MIN");
			}
			
			return result;
		}
		
		/// <summary>
		/// Shows h:mm when there are hours or seconds is negative, and m:ss otherwise. For example,
		/// (0,4,9) gives "4:09" and (2,4) gives "2:04".
		/// </summary>
		public static string MakeTime(int hours, int minutes, int seconds = -1)
		{
			if (hours > 0 || seconds < 0)
			{
				return hours.ToString() + ":" + (minutes < 10 ? ("0" + minutes.ToString()) : (minutes.ToString()));
			}
			else
			{
				return minutes.ToString() + ":" + (seconds < 10 ? ("0" + seconds.ToString()) : (seconds.ToString()));
			}
		}

		/// <summary>
		/// Negative seconds leave only the minutes; otherwise seconds are padded to two digits.
		/// </summary>
		public static string MakeTimeShort(int minutes, int seconds)
		{
			string res = minutes.ToString();
			if(seconds >= 0) {
				res += ":" + seconds.ToString("00");
			}
			return res;
		}

		public static string formatDate(DateTime date)
		{
			return formatDate(date, null);
		}

		/// <summary>
		/// A null or empty format falls back to DEFAULT_DATE_FORMAT.
		/// </summary>
		public static string formatDate(DateTime date, string formatString)
		{
			if (string.IsNullOrEmpty(formatString))
			{
				formatString = DEFAULT_DATE_FORMAT;
			}
			return date.ToString(formatString);
		}
		#endregion

		/// <summary>
		/// Trims whitespace once, then strips all leading and trailing "&lt;br&gt;" tags, so "
		/// &lt;br&gt;Hi&lt;br&gt;&lt;br&gt; " becomes "Hi". Whitespace uncovered by removing a tag
		/// stays: "&lt;br&gt; &lt;br&gt;Hi" becomes " &lt;br&gt;Hi".
		/// </summary>
		public static string trim(string txt)
		{
			if(!string.IsNullOrEmpty(txt))
			{
				txt = txt.Trim();
				txt = trimBr(txt);
			}
			return txt;
		}

		private static string trimBr(string txt)
		{
			txt = trimBrFront(txt);
			txt = trimBrBack(txt);
			return txt;
		}
		
		private static string trimBrBack(string txt)
		{
			if(txt.EndsWith("<br>"))
			{
				while(txt.EndsWith("<br>"))
				{
					txt = txt.Substring(0, txt.Length - "<br>".Length);
				}
			}
			return txt;
		}
		
		private static string trimBrFront(string txt)
		{
			if(txt.StartsWith("<br>"))
			{
				while(txt.StartsWith("<br>"))
				{
					txt = txt.Substring("<br>".Length);
				}
			}
			return txt;
		}
	
		/// <summary>
		/// Builds "CLASS_" plus the class label from Logic.GameData in upper case, adding "_MUL"
		/// when multi is set. Returns null for an unknown class id.
		/// </summary>
		public static string makeStyleId(int id, bool multi)
		{
			Logic.HeroClassData ddata = Logic.GameData.getClass(id);
			if (ddata == null)
			{
				return null;
			}
			string startId = "CLASS_" + ddata.label.ToUpper();
			if (multi)
			{
				startId += "_MUL";
			}
			
			return startId;
		}
		
		public static string makeStyleName(int id)
		{
			return makeStyleName(id, false);
		}
		
		public static string makeStyleName(int id, bool upper)
		{
			return makeStyleName(id, upper, false);
		}
		
		public static string makeStyleName(int id, bool upper, bool multi)
		{
			return makeStyleName(id, upper, multi, 0);
		}
		
		public static string makeStyleName(int id, bool upper, bool multi, int _case)
		{
			string key = makeStyleId(id, multi);
			return Get(key, upper, _case);
		}

		public static string Get(string id) 
		{
			return Get(id, false);
		}

		public static string Get(string id, bool up) 
		{
			return Get(id, up, 0);
		}

		/// <summary>
		/// For a non-nominative case, uses key + "_CS" + case if that text exists and falls back to
		/// the plain key otherwise. up capitalises only the first character.
		/// </summary>
		public static string Get(string id, bool up, int _case)
		{
			if(_case != CASE_NOMINATIVE && TextManager.Singleton.IsText(id + CASE_POSTFIX + _case))
			{
				id = id + CASE_POSTFIX + _case;
			}
		
			string s = TextManager.Singleton.GetText(id);
			if(!string.IsNullOrEmpty(s) && up) {
				s = s.Substring(0, 1).ToUpper() + s.Substring(1);
			}
			return s;
		}
		
		/// <summary>
		/// Takes milliseconds and reports only the largest nonzero unit, counting months as 30
		/// days, followed by the LABEL_TIME_AGO text. For example, 90,000,000 ms is 25 hours, which
		/// gives 1 with DAYS.
		/// </summary>
		public static string formatTimeAgo(long tm)
		{
			// tm is reassigned inside each expression, so every variable holds the whole count in
			// its unit, not a remainder.
			int secs = (int)(tm = tm / 1000);
			int min = (int)(tm = tm / 60);
			int hours = (int)(tm = tm / 60);
			int days = (int)(tm = tm / 24);
			int months = (int)(tm = tm / 30);
			string res = string.Empty;
			if (months > 0)
			{
				res = months + " " + TextManager.Singleton.GetText("MONTH");
			}
			else
			if (days > 0)
			{
				res = days + " " + TextManager.Singleton.GetText("DAYS");
			}
			else
			if (hours > 0)
			{
				res = hours + " " + TextManager.Singleton.GetText("HOURS");
			}
			else
			if (min > 0)
			{
				res = min + " " + TextManager.Singleton.GetText("MIN");
			}
			else
			{
				res = secs + " " + TextManager.Singleton.GetText("SEC");
			}

			res += " " + TextManager.Singleton.GetText("LABEL_TIME_AGO");
			return res;
		}

		/// <summary>
		/// Splits the absolute value into groups of three digits separated by spaces, drops skip
		/// trailing groups and appends the matching SKIP_DEC suffix. Worked case: number(1234567,
		/// 1) splits into 1, 234 and 567, drops 567, and gives "1 234K".
		/// </summary>
		public static string number(int val, int skip)
		{
			string neg = val < 0 ? "-" : "";
			string val_s = Math.Abs(val).ToString();
			int pos = val_s.Length;
			// Caps skip at the number of groups after the first, so a short number never loses all
			// of its digits.
			if((pos-1)/3 < skip) skip = (pos-1)/3;
			List<string> spl = new List<string>();
			while(pos > 3)
			{
				pos -= 3;
				spl.Add(val_s.Substring(pos));
				val_s = val_s.Substring(0, pos);
			}
			// spl holds the lowest group first, so walking it backwards down to skip appends the
			// kept groups in reading order.
			for(int i=spl.Count-1; i>=skip; i--)
			{
				val_s += " " + spl[i];
			}
			if(!string.IsNullOrEmpty(SKIP_DEC[skip]))
			{
				val_s += SKIP_DEC[skip];
			}

			return neg + val_s;
		}	
		
		/// <summary>
		/// Calls the styled version with no size change, no bold and no colour, joining number and
		/// word with "&lt;nbsp&gt;".
		/// </summary>
		public static string MakeClupAccountDurationText(int duration)
		{
			return MakeClubAccountDurationText(duration, 0, false, false, 0, 0, false, false, 0, false);
		}
		
		/// <summary>
		/// Expresses a day count in whole years (365 days) if possible, else whole months (30
		/// days), else days. For example, 400 gives 1 with the YEAR form and 45 gives 1 with the
		/// MONTH form. The number and the word are styled separately with FormattedText and then
		/// joined by "&lt;br&gt;" or "&lt;nbsp&gt;".
		/// </summary>
		public static string MakeClubAccountDurationText(int duration, int countFontSizeDelta, bool isCountBold, bool changeNumberColor, uint countColor, int textFontSizeDelta, bool isTextBold, bool changeTextColor, uint textColor, bool isBr)
		{
			int count = duration;
			string text = string.Empty;
			if (duration >= 365)
			{
				count = System.Convert.ToInt32(duration / 365);
				text = GetYearCountLabel(count);
			}
			else
			if (duration >= 30)
			{
				count = System.Convert.ToInt32(duration / 30);
				text = GetMonthCountLabel(count);
			}
			else
			{
				text = GetDaysCountLabel(count);
			}
			
			string numText = count.ToString();
			numText = Gui.FormattedText.changeFontSize(numText, countFontSizeDelta);
			if (isCountBold)
			{
				numText = Gui.FormattedText.getBold(numText);
			}
			
			if (changeNumberColor)
			{
				numText = Gui.FormattedText.getColored(numText, countColor);
			}
			
			if (isBr)
			{
				numText = numText + "<br>";
			}
			else
			{
				numText = numText + "<nbsp>";
			}
			
			text = Gui.FormattedText.changeFontSize(text, textFontSizeDelta);
			if (isTextBold)
			{
				text = Gui.FormattedText.getBold(text);
			}
			
			if (changeTextColor)
			{
				text = Gui.FormattedText.getColored(text, textColor);
			}
			
			return numText + text;
		}
		
		public static string truncateTextToWidth(string text, int width, TextWidget widget)
		{
			return truncateTextToWidth(text, width, widget, "...");
		}
		
		/// <summary>
		/// Writes text into the widget, then shrinks it there, so the widget keeps the truncated
		/// text. Returns null when no widget is given.
		/// </summary>
		public static string truncateTextToWidth(string text, int width, TextWidget widget, string endStr)
		{
			if (widget != null)
			{
				widget.Text = text;
				return _truncateTextToWidth(width, widget, endStr);
			}
			
			return null;
		}
		
		/// <summary>
		/// First raises the widget height to the font height so that one line fits. It then cuts
		/// characters until the measured size fits both width and height. The loop stops when the
		/// text is empty or when a pass changes nothing. The first pass puts endStr in place of the
		/// last visible character; later passes cut just before it.
		/// </summary>
		private static string _truncateTextToWidth(int width, TextWidget widget, string endStr)
		{
			if (widget != null)
			{
				bool truncated = false;
				Geom2d.Size size = widget.GetActualSize();
				if (widget.Font.Height > widget.Height)
				{
					widget.Height = widget.Font.Height;
				}
				
				while(!string.IsNullOrEmpty(widget.Text) 
					&& (size.Width > width || size.Height > widget.Height))
				{
					string old = widget.Text;
					widget.Text = _truncateString(widget.Text, truncated, endStr);
					if (old == widget.Text)
					{
						break;
					}
					
					size = widget.GetActualSize();
					truncated = true;
				}
				
				return widget.Text;
			}
			
			return null;
		}
		
		/// <summary>
		/// Scans backwards and skips everything between '&lt;' and '&gt;', so markup tags are never
		/// cut. On the first pass the last visible character is replaced by endStr. On later
		/// passes, endStr.Length visible characters are skipped first, so the character removed is
		/// the one before the ending. For example, "Hello" becomes "Hell..." and then "Hel...".
		/// </summary>
		private static string _truncateString(string target, bool truncated, string endStr)
		{
			StringBuilder sb = new StringBuilder(target);
			
			bool isTag = false;
			int index = -1;
			int endIndex = !string.IsNullOrEmpty(endStr) ? endStr.Length - 1 : -1;
			for(int i = sb.Length - 1; i >= 0; i--)
			{
				char ch = target[i];
				if (ch == '>')
				{
					isTag = true;
					continue;
				}
				
				if (ch == '<')
				{
					isTag = false;
					continue;
				}
				
				if (!isTag)
				{
					index = i;
					if (!truncated || endIndex < 0)
					{
						break;
					}
					
					endIndex--;
				}			
			}
			
			if (index >= 0)
			{
				sb.Remove(index, 1);
				if (!truncated && !string.IsNullOrEmpty(endStr))
				{
					sb.Insert(index, endStr, 1);
				}
			}
			
			return sb.ToString();
		}
	}
}
