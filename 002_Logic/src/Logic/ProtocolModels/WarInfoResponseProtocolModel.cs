/*
 * Holds the full state of one group war for serialization: id, the two sides as
 * GroupWarInfoProtocolModel, start time, optional end time, a status code and an optional result.
 * It also holds a member list for each side, plus the deltaLevel and warCoinsBonus that
 * WarCheckStartResponseProtocolModel also sends.
 */
using System.Collections.Generic;
using Logic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract, DataModel]
	public sealed class WarInfoResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false), ProtoMember(1)]
		public int id;

		[ProtoMember(2), DataModelProperty(2, "at", false, false, false, false)]
		public GroupWarInfoProtocolModel attacker;

		[DataModelProperty(3, "df", false, false, false, false), ProtoMember(3)]
		public GroupWarInfoProtocolModel defender;

		[ProtoMember(4), DataModelProperty(4, "start", false, false, false, false)]
		public int startTime;

		/// <summary>
		/// endTime and result are int?, so a reader can tell a value that is not set from 0.
		/// startTime and statusInt are plain ints and read 0 when unset.
		/// </summary>
		[DataModelProperty(5, "end", true, false, false, false), ProtoMember(5)]
		public int? endTime;

		[DataModelProperty(6, "st", false, false, false, false), ProtoMember(6)]
		public int statusInt;

		[DataModelProperty(7, "rs", true, false, false, false), ProtoMember(7)]
		public int? result;

		/// <summary>
		/// attackers and defenders are separate lists of GroupWarMemberProtocolModel, and each
		/// stays null until it is assigned.
		/// </summary>
		[DataModelProperty(8, "attackers", false, false, false, false), ProtoMember(8)]
		public List<GroupWarMemberProtocolModel> attackers;

		[ProtoMember(9), DataModelProperty(9, "defenders", false, false, false, false)]
		public List<GroupWarMemberProtocolModel> defenders;

		[DataModelProperty(10, "dl", false, false, false, false), ProtoMember(10)]
		public float deltaLevel;

		[ProtoMember(11), DataModelProperty(11, "bn", false, false, false, false)]
		public int warCoinsBonus;

		public WarInfoResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return "WarInfoResponseProtocolModel{id=" + this.id + ", attacker=" + this.attacker + ", defender=" + this.defender + ", startTime=" + this.startTime + ", endTime=" + this.endTime + ", statusInt=" + this.statusInt + ", result=" + this.result + ", attackers=" + this.attackers + ", defenders=" + this.defenders + ", deltaLevel=" + this.deltaLevel + ", warCoinsBonus=" + this.warCoinsBonus + '}';
		}
	}
}
