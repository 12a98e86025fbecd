namespace Logic
{
	/// <summary>
	/// The hero's title group in the promo event: its title level, the protection against
	/// demotion and whether the title has just changed.
	/// </summary>
	public class PromoEventTitleGroupData : AbstractData
	{
		[PropertyBinder]
		public int id;

		[PropertyBinder]
		public int ttl;

		[PropertyBinder]
		public bool protection;

		[PropertyBinder]
		public bool busy;
	}
}
