namespace Logic
{
	/**
	 * List of the hero's styles.
	 */
	public enum HeroStyle
	{
		None,
		
		Rock,
		
		Karaoke,
		
		Urban,
		
		Club
	}
}
