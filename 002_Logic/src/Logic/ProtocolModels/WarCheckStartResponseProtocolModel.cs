/*
 * Response record with two GroupWarInfoProtocolModel sides, attacker and defender, plus a float
 * deltaLevel and an int warCoinsBonus. WarInfoResponseProtocolModel repeats these four fields
 * under the same keys at, df, dl and bn, but at different protobuf numbers.
 */
using Logic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class WarCheckStartResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "at", false, false, false, false), ProtoMember(1)]
		public GroupWarInfoProtocolModel attacker;

		[ProtoMember(2), DataModelProperty(2, "df", false, false, false, false)]
		public GroupWarInfoProtocolModel defender;

		[ProtoMember(3), DataModelProperty(3, "dl", false, false, false, false)]
		public float deltaLevel;

		[DataModelProperty(4, "bn", false, false, false, false), ProtoMember(4)]
		public int warCoinsBonus;

		public WarCheckStartResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return "WarCheckStartResponseProtocolModel{attacker=" + this.attacker + ", defender=" + this.defender + ", deltaLevel=" + this.deltaLevel + ", warCoinsBonus=" + this.warCoinsBonus + '}';
		}
	}
}
