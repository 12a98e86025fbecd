using System.Collections.Generic;

namespace Logic
{
	/// <summary>
	/// Character points that can be bought for one kind of payment: the price of a point, the
	/// limit of one stat and the points bought into each stat.
	/// </summary>
	public class PointsData : AbstractData
	{
		/// <summary>
		/// Kind of payment; the number is the server's type code.
		/// </summary>
		public enum PointsType
		{
			TYPE_MONEY = 1,
			TYPE_GENOME = 2,
			TYPE_COIN = 3
		}

		/// <summary>
		/// Stat a point goes to; the number is the server's index of the stat.
		/// </summary>
		public enum PointStatsType
		{
			Strength,
			Dexterity,
			Talent,
			Vitality,
			Luck
		}

		public PointsType type;

		[PropertyBinder]
		public int t
		{
			get { return (int)type; }
			set { type = (PointsType)value; }
		}

		[PropertyBinder]
		public int cost;

		[PropertyBinder]
		public int max;

		[PropertyBinder]
		public int total;

		[PropertyBinder]
		public int dc;

		[PropertyBinder]
		public int l;

		[PropertyBinder]
		public List<int> stats;

		public int getPointsStat(PointStatsType stat)
		{
			int index = (int)stat;
			return (stats != null && index < stats.Count) ? stats[index] : 0;
		}

		public void setPointsStat(PointStatsType stat, int value)
		{
			if (stats == null)
				stats = new List<int>();
			int index = (int)stat;
			while (stats.Count <= index)
				stats.Add(0);
			stats[index] = value;
		}
	}
}
