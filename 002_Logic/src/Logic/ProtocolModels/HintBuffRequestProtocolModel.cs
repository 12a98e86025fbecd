/*
 * Protobuf request with four ints, buffId, abilityId, level and heroId, as members 1 to 4; none is
 * nullable, so each always has a value, which is zero if never set.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class HintBuffRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false), ProtoMember(1)]
		public int buffId;

		[DataModelProperty(2, "aid", false, false, false, false), ProtoMember(2)]
		public int abilityId;

		[DataModelProperty(3, "lvl", false, false, false, false), ProtoMember(3)]
		public int level;

		[DataModelProperty(4, "hid", false, false, false, false), ProtoMember(4)]
		public int heroId;

		public override string ToString()
		{
			return "HintBuffRequestProtocolModel{buffId=" + buffId + ", abilityId=" + abilityId + ", level=" + level + ", heroId=" + heroId + "}";
		}
	}
}
