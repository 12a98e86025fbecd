namespace Logic
{
	/// <summary>
	/// A title of the promo event rating: its level and name, how many players are promoted or
	/// demoted, the score it needs, its bonus and the price of protection.
	/// </summary>
	public class EventTitleData : AbstractData
	{
		[PropertyBinder]
		public int lvl;

		[PropertyBinder]
		public string name;

		[PropertyBinder]
		public int dprm;

		[PropertyBinder]
		public int prm;

		[PropertyBinder]
		public int nprm;

		[PropertyBinder]
		public int dmn;

		[PropertyBinder]
		public int score;

		[PropertyBinder]
		public float bonus;

		[PropertyBinder]
		public int prpr;

		public override int getId()
		{
			return lvl;
		}

		public static string titleName(int level)
		{
			return titleName(level, false);
		}

		/// <summary>
		/// The shown name of the title of the given level, empty for an unknown level.
		/// </summary>
		public static string titleName(int level, bool bold)
		{
			EventTitleData title = GameData.findEventTitle(level);
			if (title == null || string.IsNullOrEmpty(title.name))
				return string.Empty;

			string text = Common.TextManager.Singleton.GetText(title.name);
			return bold ? Gui.FormattedText.getBold(text) : text;
		}
	}
}
