/*
 * Carries a war member's id and four war timers (attack, defend, attack bonus and defend bonus)
 * for serialization. The keys atm, dtm, abtm and dbtm match the same-named fields in
 * GroupWarMemberProtocolModel. The protobuf numbers differ: they are 2 to 5 here and 11 to 14
 * there.
 */
using ProtoBuf;
using Logic;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class GroupWarMemberTimeoutsProtocolModel : AbstractData
	{
		[ProtoMember(1), DataModelProperty(1, "id", false, false, false, false)]
		public int id;

		[DataModelProperty(2, "atm", false, false, false, false), ProtoMember(2)]
		public long warAttackTime;

		[ProtoMember(3), DataModelProperty(3, "dtm", false, false, false, false)]
		public long warDefentTime;

		[ProtoMember(4), DataModelProperty(4, "abtm", false, false, false, false)]
		public long attackBonusTime;

		[ProtoMember(5), DataModelProperty(5, "dbtm", false, false, false, false)]
		public long defendBonusTime;

		public GroupWarMemberTimeoutsProtocolModel()
		{
		}

		public override string ToString()
		{
			return "GroupWarMemberTimeoutsProtocolModel{id=" + this.id + ", warAttackTime=" + this.warAttackTime + ", warDefentTime=" + this.warDefentTime + ", attackBonusTime=" + this.attackBonusTime + ", defendBonusTime=" + this.defendBonusTime + '}';
		}
	}
}
