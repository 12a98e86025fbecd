namespace Logic
{
	/**
	 * Possible hero's sexes. Default hero is a male.
	 */
	public enum HeroSex
	{
		/// <summary>
		/// The hero is a male.
		/// </summary>
		Male,
		
		/// <summary>
		/// The hero is a female.
		/// </summary>
		Female
	}
}
