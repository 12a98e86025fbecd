/*
 * Holds a radio station's style, index and raw text, and takes its title from that text when the
 * regex matches.
 */
using System.Text.RegularExpressions;

namespace Radio
{
	using HeroStyle = Logic.HeroStyle;
	public class Station
	{
		public HeroStyle style;
		public int index;
		public string text;
		public string title;
		public string track;
		
		public Station (HeroStyle s, int i, string t)
		{
			style = s;
			index = i;
			text = t;
			_title ();
		}
		
		/// <summary>
		/// Group 5 is the text after the "(#N - a/b)" prefix of a TitleN line that directly follows
		/// a FileN line with the same N.
		/// </summary>
		private static Regex regTitle = new Regex ("File(\\d+)=([^\\n]+)\\nTitle\\1=\\(#\\1[\\s]*-[\\s]*(\\d+)\\/(\\d+)\\)[\\s]*([^\\n]+)\\n", RegexOptions.Multiline | RegexOptions.Singleline);
		private void _title ()
		{
			Match m = regTitle.Match (text);
			if (m.Success && m.Groups.Count > 5)
				title = m.Groups [5].Value;
		}
	}
}
