/*
 * Two records bound from data: NoteFightData for a fight note with times, status, ids, names,
 * flags and reward amounts, and NoteFriendData for a friend note. Each TIME_ constant is a
 * separate bit, so several can be combined in one mask, while the STATUS_ constants are plain
 * values.
 */
using GameUtils;
using static GameCore;

namespace Logic
{
	public class NoteFightData : AbstractData
	{
		public const int TIME_TODAY = 0x1;
		public const int TIME_YESTERDAY = 0x2;
		public const int TIME_DAY_BEFORE_YESTERDAY = 0x4;

		public const int STATUS_NONE = 0;
		public const int STATUS_FRIEND = 1;
		public const int STATUS_ENEMY = 2;

		[PropertyBinder]		public long tm;
		[PropertyBinder]		public long atm;
		[PropertyBinder]		public int st;
		[PropertyBinder]		public int bid;
		[PropertyBinder]		public int hid;
		[PropertyBinder]		public int grId;
		[PropertyBinder]		public string n;
		[PropertyBinder]		public string gn;

		[PropertyBinder]		public bool wr;
		[PropertyBinder]		public bool at;

		[PropertyBinder]		public int exp;
		[PropertyBinder]		public int money;
		[PropertyBinder]		public int stars;
		[PropertyBinder]		public int fame;
	}

	public class NoteFriendData : AbstractData
	{
		[PropertyBinder]		public int hid;
		[PropertyBinder]		public string n;
		[PropertyBinder]		public int l;
		[PropertyBinder]		public int grId;
		[PropertyBinder]		public string gn;
		[PropertyBinder]		public string desc;
	}
}
