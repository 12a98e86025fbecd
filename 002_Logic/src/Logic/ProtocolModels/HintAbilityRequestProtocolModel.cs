/*
 * Protobuf request with an int abilityId and a nullable train flag that can be left null.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class HintAbilityRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false), ProtoMember(1)]
		public int abilityId;

		[DataModelProperty(2, "train", true, false, false, false), ProtoMember(2)]
		public bool? train;

		public override string ToString()
		{
			return "HintAbilityRequestProtocolModel{abilityId=" + abilityId + ", train=" + train + "}";
		}
	}
}
