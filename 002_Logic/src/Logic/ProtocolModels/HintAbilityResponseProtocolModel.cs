/*
 * Protobuf response returning one AbilityProtocolModel together with the same nullable train flag
 * the request has, under the same key "train".
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class HintAbilityResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "ability", true, false, false, false), ProtoMember(1)]
		public AbilityProtocolModel ability;

		[DataModelProperty(2, "train", true, false, false, false), ProtoMember(2)]
		public bool? train;

		public override string ToString()
		{
			return "HintAbilityResponseProtocolModel{ability=" + ability + ", train=" + train + "}";
		}
	}
}
