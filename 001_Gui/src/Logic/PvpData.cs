namespace Logic
{
	/// <summary>
	/// The hero's PvP event state: when it finishes, the spawn progress gained per fight, the end
	/// of the bought spawn bonus and the wave of the win streak.
	/// </summary>
	public class PvpData : AbstractData
	{
		[PropertyBinder]
		public long ftm;

		[PropertyBinder]
		public int prgdlt;

		[PropertyBinder]
		public long spwbnsetm;

		[PropertyBinder]
		public int wave;

		public bool isInited()
		{
			return ftm > 0;
		}
	}
}
