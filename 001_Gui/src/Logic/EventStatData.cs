namespace Logic
{
	/// <summary>
	/// The hero's counters in one kind of event rating.
	/// </summary>
	public class EventStatData : AbstractData
	{
		[PropertyBinder]
		public int t;

		[PropertyBinder]
		public int c1;

		[PropertyBinder]
		public int c2;

		[PropertyBinder]
		public int c3;

		public int type()
		{
			return t;
		}
	}
}
