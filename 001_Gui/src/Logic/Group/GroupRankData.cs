/*
 * Holds a group rank and localizes its name right after parsing: the three placeholder names are
 * swapped for localized text and any other name is kept.
 */
using Common;

namespace Logic.Group {
	public class GroupRankData : AbstractData {
		public const string NOTICE_RANK = "${Notice}";
		public const string ADVANCE_RANK = "${Member}";
		public const string VETERAN_RANK = "${Veteran}";
		/// <summary>
		/// isLeader treats only rank id 4 as the leader.
		/// </summary>
		public const int LEADER_RANK_ID = 4;
		[PropertyBinder]
		public int id;

		[PropertyBinder]
		public string name;

		[PropertyBinder]
		public int policy;
		public bool isNew;

		protected override bool _parseData(object obj, bool ignoreTargetInlines, bool warningUnknown) {
			bool parsed = base._parseData(obj, ignoreTargetInlines, warningUnknown);
			// Runs after base._parseData, so it sees the freshly bound name.
			name = GetRankName(name);
			return parsed;
		}

		public static string GetRankName(string rankName) {
			switch (rankName) {
				case NOTICE_RANK:
					rankName = TextManager.Singleton.GetText("GROUP_RANK_NOTICE_NAME");
					break;
				case ADVANCE_RANK:
					rankName = TextManager.Singleton.GetText("GROUP_RANK_MEMBER_NAME");
					break;
				case VETERAN_RANK:
					rankName = TextManager.Singleton.GetText("GROUP_RANK_VETERAN_NAME");
					break;
			}
			return rankName;
		}

		public bool isLeader() {
			return id == LEADER_RANK_ID;
		}

		/// <summary>
		/// Lists the policies through GroupTitleData's shared formatter.
		/// </summary>
		public string getPolicyString() {
			return GroupTitleData.getPolicyString(policy);
		}
	}
}
