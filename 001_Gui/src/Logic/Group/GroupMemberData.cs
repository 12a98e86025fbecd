/*
 * Holds one group member's bound fields plus region bonuses parsed from the mapb field.
 * calculateBonusWeight scores those bonuses, and the two check methods compare stored timestamps
 * against a time supplied by the caller.
 */
using System.Collections.Generic;
using GameUtils;
using Logic.ProtocolModels;

namespace Logic.Group {
	public class GroupMemberData : AbstractData {
		[PropertyBinder]
		public int id;
		[PropertyBinder]
		public string n;
		[PropertyBinder]
		public int l;
		[PropertyBinder]
		public int c;

		[PropertyBinder]
		public int sex;
		[PropertyBinder]
		public int rate;
		[PropertyBinder]
		public long tm;
		[PropertyBinder]
		public int rid;
		[PropertyBinder]
		public int tid;

		[PropertyBinder]
		public int policy;
		[PropertyBinder]
		public int inf;
		[PropertyBinder("t")]
		public int inviteRevengeTimeout;
		[PropertyBinder]
		public bool vip;
		public OnlineStatus status;
		public List<RegionBonusData> bonuses;

		protected override bool _parseElement(string fieldName, object fieldValue) {
			if (fieldName == "mapb") {
				parseBonuses(fieldValue as List<RegionRewardProtocolModel>);
				return true;
			}
			return base._parseElement(fieldName, fieldValue);
		}

		/// <summary>
		/// Replaces bonuses with a new list, which stays empty when the value is null or of another
		/// type.
		/// </summary>
		private void parseBonuses(List<RegionRewardProtocolModel> array) {
			bonuses = new List<RegionBonusData>();
			if (null != array) {
				foreach (RegionRewardProtocolModel d in array) {
					RegionBonusData bonusData = new RegionBonusData();
					bonusData.parse(d, false);
					bonuses.Add(bonusData);
				}
			}
		}

		/// <summary>
		/// Each bonus adds 100 plus its medal, e.g. medals 3 and 5 give 208; no bonuses gives 0.
		/// </summary>
		public int calculateBonusWeight() {
			int num = 0;
			if (null != bonuses) {
				foreach (RegionBonusData d in bonuses) {
					num += 100 + d.medal;
				}
			}
			return num;
		}

		public bool checkGroupCooldown(long cur) {
			return cur - tm >= 864000000L;
		}

		/// <summary>
		/// The parameter tm hides the field tm; the check passes when inviteRevengeTimeout (bound
		/// from key t) times 1000 is strictly below the caller's value.
		/// </summary>
		public bool isReadyForRevenge(long tm) {
			return (long) inviteRevengeTimeout * 1000L < tm;
		}
	}
}
