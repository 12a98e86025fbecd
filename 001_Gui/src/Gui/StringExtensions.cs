namespace GameUtils
{
	/// <summary>
	/// The formatted-text markup of Gui.FormattedText, written on the string itself.
	/// </summary>
	public static class StringExtensions
	{
		public static string getBold(this string str)
		{
			return Gui.FormattedText.getBold(str);
		}

		public static string getColored(this string text, uint color)
		{
			return Gui.FormattedText.getColored(text, color);
		}
	}
}
