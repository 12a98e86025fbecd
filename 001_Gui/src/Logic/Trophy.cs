namespace Logic
{
	/// <summary>
	/// A trophy the hero won in a promo event rating.
	/// </summary>
	public class Trophy : AbstractData
	{
		[PropertyBinder]
		public int id;

		[PropertyBinder]
		public int eid;

		[PropertyBinder]
		public string range;

		[PropertyBinder]
		public int rt;

		[PropertyBinder]
		public int ctm;

		public TrophyProto proto
		{
			get { return GameData.getTrophy(id); }
		}

		public override int getId()
		{
			return id;
		}
	}

	/// <summary>
	/// Prototype of a trophy (data/prototypes/trophies).
	/// </summary>
	public class TrophyProto : AbstractData
	{
		[PropertyBinder]
		public int id;

		[PropertyBinder]
		public string resId;

		public override int getId()
		{
			return id;
		}

		public string name
		{
			get { return Common.TextManager.Singleton.GetText(id > 0 ? string.Format("TBL_TROPHY_{0:D6}_NAME", id) : string.Empty); }
		}
	}
}
