/*
 * Protobuf request with two ints, abilityId and level, as members 1 and 2 under the keys "id" and
 * "lvl"; both default to zero.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class HintMasterAbilityRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false), ProtoMember(1)]
		public int abilityId;

		[DataModelProperty(2, "lvl", false, false, false, false), ProtoMember(2)]
		public int level;

		public override string ToString()
		{
			return "HintMasterAbilityRequestProtocolModel{abilityId=" + abilityId + ", level=" + level + "}";
		}
	}
}
