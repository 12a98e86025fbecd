namespace Radio
{
	/// <summary>
	/// Radio station of a music style; numbered as Logic.HeroStyle, which indexes the same
	/// playlist arrays.
	/// </summary>
	public enum RadioStationType
	{
		ROCK = (int)Logic.HeroStyle.Rock,
		KARAOKE = (int)Logic.HeroStyle.Karaoke,
		URBAN = (int)Logic.HeroStyle.Urban,
		CLUB = (int)Logic.HeroStyle.Club
	}
}
