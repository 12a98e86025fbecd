/*
 * Protobuf response with two AbilityProtocolModel values, ability and nextAbility, under the keys
 * "ability" and "next"; either may be null, which ToString prints as empty text.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class HintMasterAbilityResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "ability", true, false, false, false), ProtoMember(1)]
		public AbilityProtocolModel ability;

		[DataModelProperty(2, "next", true, false, false, false), ProtoMember(2)]
		public AbilityProtocolModel nextAbility;

		public override string ToString()
		{
			return "HintMasterAbilityResponseProtocolModel{ability=" + ability + ", nextAbility=" + nextAbility + "}";
		}
	}
}
