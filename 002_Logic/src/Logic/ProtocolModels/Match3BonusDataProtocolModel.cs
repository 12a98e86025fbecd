/*
 * Match-3 bonus definition with an int type code, a cooldown and a fury cost.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class Match3BonusDataProtocolModel : AbstractData
	{
		[DataModelProperty(1, "type", false, false, false, false), ProtoMember(1)]
		public int type;

		[DataModelProperty(2, "cooldown", false, false, false, false), ProtoMember(2)]
		public int cooldown;

		/// <summary>
		/// The attribute key fury_cost is written differently from the field name furyCost.
		/// </summary>
		[DataModelProperty(3, "fury_cost", false, false, false, false), ProtoMember(3)]
		public int furyCost;

		public override string ToString()
		{
			return "Match3BonusDataProtocolModel{type=" + type + ", cooldown=" + cooldown + ", furyCost=" + furyCost + "}";
		}
	}
}
