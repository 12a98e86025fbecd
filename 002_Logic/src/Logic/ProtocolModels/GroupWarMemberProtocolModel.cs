/*
 * Carries one member's state in a group war for serialization, and fills the attackers and
 * defenders lists of WarInfoResponseProtocolModel. Name, sex, class, equipment, colors, elo and
 * level are nullable or reference fields and may be absent. Coin tallies, timers, revenge data,
 * bonuses, money and online status are plain values that read 0 or false when unset. Each field's
 * ProtoMember number equals its DataModelProperty index. Protobuf identifies fields on the wire by
 * those numbers, so renumbering a field breaks reading data encoded under the old numbers.
 */
using System.Collections.Generic;
using Logic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract, DataModel]
	public sealed class GroupWarMemberProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false), ProtoMember(1)]
		public int id;

		[ProtoMember(2), DataModelProperty(2, "name", true, false, false, false)]
		public string name;

		/// <summary>
		/// sbyte? limits sex to one signed byte, -128 to 127, or null when the field is not set.
		/// </summary>
		[ProtoMember(3), DataModelProperty(3, "sex", true, false, false, false)]
		public sbyte? sex;

		[ProtoMember(4), DataModelProperty(4, "classID", true, false, false, false)]
		public int? classId;

		[ProtoMember(5), DataModelProperty(5, "equip", true, false, false, false)]
		public List<short> equipment;

		[DataModelProperty(6, "colors", true, false, false, false), ProtoMember(6)]
		public sbyte[] equipColors;

		[ProtoMember(7), DataModelProperty(7, "elo", true, false, false, false)]
		public int? eloScore;

		[ProtoMember(8), DataModelProperty(8, "lvl", true, false, false, false)]
		public int? level;

		[ProtoMember(9), DataModelProperty(9, "loot", false, false, false, false)]
		public int coinsLoot;

		[DataModelProperty(10, "lost", false, false, false, false), ProtoMember(10)]
		public int coinsLost;

		/// <summary>
		/// The four long timers at numbers 11 to 14 use the same keys atm, dtm, abtm and dbtm as
		/// the same-named fields in GroupWarMemberTimeoutsProtocolModel.
		/// </summary>
		[ProtoMember(11), DataModelProperty(11, "atm", false, false, false, false)]
		public long warAttackTime;

		[ProtoMember(12), DataModelProperty(12, "dtm", false, false, false, false)]
		public long warDefentTime;

		[DataModelProperty(13, "abtm", false, false, false, false), ProtoMember(13)]
		public long attackBonusTime;

		[DataModelProperty(14, "dbtm", false, false, false, false), ProtoMember(14)]
		public long defendBonusTime;

		[ProtoMember(15), DataModelProperty(15, "rmtm", false, false, false, false)]
		public long reanimationTime;

		[ProtoMember(16), DataModelProperty(16, "rvtm", false, false, false, false)]
		public long revengeTime;

		/// <summary>
		/// revengeCount is a separate field, and nothing in this class ties it to the number of
		/// entries in revengeHistory.
		/// </summary>
		[DataModelProperty(17, "rvhst", false, false, false, false), ProtoMember(17)]
		public List<int> revengeHistory;

		[DataModelProperty(18, "rvcnt", false, false, false, false), ProtoMember(18)]
		public int revengeCount;

		[ProtoMember(19), DataModelProperty(19, "gbonus", false, false, false, false)]
		public int coinsGroupBonus;

		[ProtoMember(20), DataModelProperty(20, "hbonus", false, false, false, false)]
		public int coinsHeroBonus;

		[ProtoMember(21), DataModelProperty(21, "money", false, false, false, false)]
		public int money;

		[DataModelProperty(22, "online", false, false, false, false), ProtoMember(22)]
		public bool online;

		public GroupWarMemberProtocolModel()
		{
		}

		public override string ToString()
		{
			// The equipment, equipColors and revengeHistory collections are appended through their
			// own ToString, which shows the collection type rather than its elements.
			return "GroupWarMemberProtocolModel{id=" + this.id + ", name='" + this.name + '\'' + ", sex=" + this.sex + ", classId=" + this.classId + ", equipment=" + this.equipment + ", equipColors=" + this.equipColors + ", eloScore=" + this.eloScore + ", level=" + this.level + ", coinsLoot=" + this.coinsLoot + ", coinsLost=" + this.coinsLost + ", warAttackTime=" + this.warAttackTime + ", warDefentTime=" + this.warDefentTime + ", attackBonusTime=" + this.attackBonusTime + ", defendBonusTime=" + this.defendBonusTime + ", reanimationTime=" + this.reanimationTime + ", revengeTime=" + this.revengeTime + ", revengeHistory=" + this.revengeHistory + ", revengeCount=" + this.revengeCount + ", coinsGroupBonus=" + this.coinsGroupBonus + ", coinsHeroBonus=" + this.coinsHeroBonus + ", money=" + this.money + ", online=" + this.online + '}';
		}
	}
}
