/*
 * Holds one group war as read from server responses: its times, status code, result, bonus
 * attempts, both sides' group info and both member lists. _parseElement merges incoming attacker
 * and defender lists into the existing lists by member id and hands every other field to the base
 * parser. The remaining members compare the two sides' group ids with GameData.heroGroup to find
 * the hero's side, the opposing side and whether the war was won. They return null or false when
 * no hero group is set. createShortWarInfo copies the summary fields into a ShortWarInfoData.
 */
using System.Collections.Generic;

using Logic.Group;

namespace Logic
{
	public class WarInfoData : AbstractData
	{
        /// <summary>
        /// Status codes kept in st. EStatus and FightStatus reuse these values, so a cast enum
        /// compares directly with st.
        /// </summary>
        public const int STATE_AVAILABLE	= 1;
		public const int STATE_PREPARE		= 2;
		public const int STATE_WAR			= 3;
		public const int STATE_COOLDOWN		= 4;
		public const int STATE_EXPLORATION	= 5;
		public const int STATE_FINISHED		= 6;
		public const int STATE_FROZEN		= 7;

		/// <summary>
		/// Negative, so it stays apart from the 1 to 7 range of the other states.
		/// </summary>
		public const int STATE_IMMUNITY		= -1;

		/// <summary>
		/// War states under the names of the war change pushes.
		/// </summary>
		public enum EStatus
		{
			Preparing = STATE_PREPARE,
			Active = STATE_WAR,
			Finished = STATE_FINISHED
		}

		/// <summary>
		/// War state as the war screen reads it: STARTED is the running war.
		/// </summary>
		public enum FightStatus
		{
			STARTED = STATE_WAR
		}

		/// <summary>
		/// War result (rs): 1 when the attacker won, -1 when the defender won.
		/// </summary>
		public enum EResult
		{
			Win = 1,
			Loose = -1
		}

		[PropertyBinder]
        public int id;

		[PropertyBinder]public int start; // 1380386140 // время старта пред. сражения
		[PropertyBinder]public int end;

		[PropertyBinder]public int st; // Статус
		[PropertyBinder]public int rs; // Результат

		[PropertyBinder]public int bn; // попытки бонусного сражения

		[PropertyBinder("at")] // атакующая сторона
		public GroupWarInfoData attackerInfo = new GroupWarInfoData();

		[PropertyBinder("df")] // защищающаяся сторона
		public GroupWarInfoData defenderInfo = new GroupWarInfoData();

		public List<GroupWarMemberData> attackers = new List<GroupWarMemberData>();
		public List<GroupWarMemberData> defenders = new List<GroupWarMemberData>();

		protected override bool _parseElement(string fieldName, object fieldValue)
		{
			if(fieldName == "attackers" || fieldName == "defenders")
			{
				// The value is cast to a list of protocol member models, and the field name picks
				// which of the two lists receives them.
				List<Logic.ProtocolModels.GroupWarMemberProtocolModel> members = fieldValue as List<Logic.ProtocolModels.GroupWarMemberProtocolModel>;
				List<GroupWarMemberData> groupMembers = (fieldName == "attackers" ? attackers : defenders);

				foreach(Logic.ProtocolModels.GroupWarMemberProtocolModel member in members)
				{					
					// Matching is by id with a linear scan. A known member is updated in place,
					// and an unknown one is parsed with false and appended. Members missing from a
					// later response are never removed, so both lists only grow.
					bool found = false;
					foreach(GroupWarMemberData groupMember in groupMembers)
					{
						if(groupMember.id == member.id)
						{
							found = true;
							groupMember.parse(member);
							break;
						}
					}
					
					if(!found)
					{
						GroupWarMemberData groupMember = new GroupWarMemberData();
						groupMember.parse(member, false);
						groupMembers.Add(groupMember);
					}
				}

				// Returning true marks these two fields as handled, so the base parser never sees
				// them.
				return true;
			}
			else
				return base._parseElement(fieldName, fieldValue);
		}

		public int status
		{
			get
			{
				return st;
			}
		}

		public GroupWarInfoData getWinnerGroup()
		{
			// A winner exists only for STATE_FINISHED: rs 1 gives the attacker and rs -1 the
			// defender, as in EResult. Any other rs or state gives null.
			if(status == STATE_FINISHED)
			{
				if(rs == 1)
					return attackerInfo;
				else if(rs == -1)
					return defenderInfo;
			}

			return null;
		}

		public bool isWin()
		{
			if(status == STATE_FINISHED)
			{
				GroupWarInfoData winnerGroup = getWinnerGroup();
				if(winnerGroup != null && GameData.heroGroup != null && winnerGroup.id == GameData.heroGroup.id)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Attackers are searched before defenders, so an id present in both lists returns the
		/// attacker entry.
		/// </summary>
		public GroupWarMemberData getMemeber(int memberId)
		{
			foreach(GroupWarMemberData member in attackers)
				if(member.id == memberId)
					return member;

			foreach(GroupWarMemberData member in defenders)
				if(member.id == memberId)
					return member;

			return null;
		}

		public bool isYourWar()
		{
			if(GameData.heroGroup != null)
				return attackerInfo.id == GameData.heroGroup.id || defenderInfo.id == GameData.heroGroup.id;

			return false;
		}

		public GroupWarInfoData yourGroup
		{
			get
			{
				if(GameData.heroGroup != null)
				{
					if(attackerInfo.id == GameData.heroGroup.id)
						return attackerInfo;
					
					if(defenderInfo.id == GameData.heroGroup.id)
						return defenderInfo;
				}

				return null;
			}
		}

		public List<GroupWarMemberData> yourMembers
		{
			get
			{
				if(GameData.heroGroup != null)
				{
					if(attackerInfo.id == GameData.heroGroup.id)
						return attackers;
					
					if(defenderInfo.id == GameData.heroGroup.id)
						return defenders;
				}

				return null;
			}
		}
		
		public GroupWarInfoData otherGroup
		{
			get
			{
				if(GameData.heroGroup != null)
				{
					// Returns the first side whose id differs from the hero group. With hero group
					// 7, attacker 3 and defender 7 this returns attackerInfo. If the hero's group
					// is on neither side, attackerInfo is still returned.
					if(attackerInfo.id != GameData.heroGroup.id)
						return attackerInfo;
					
					if(defenderInfo.id != GameData.heroGroup.id)
						return defenderInfo;
				}

				return null;
			}
		}

		public List<GroupWarMemberData> otherMembers
		{
			get
			{
				if(GameData.heroGroup != null)
				{
					if(attackerInfo.id != GameData.heroGroup.id)
						return attackers;
					
					if(defenderInfo.id != GameData.heroGroup.id)
						return defenders;
				}

				return null;
			}
		}

		public ShortWarInfoData createShortWarInfo()
		{
            // The previous battle's start time becomes tm, and rs is copied unchanged.
            return new ShortWarInfoData() {
                    id      = this.id,
                    tm      = this.start,
                    atid    = this.attackerInfo.id,
                    dfid    = this.defenderInfo.id,
                    atn     = this.attackerInfo.name,
                    dfn     = this.defenderInfo.name,
                    rs      = this.rs
            };
		}
	}
}
