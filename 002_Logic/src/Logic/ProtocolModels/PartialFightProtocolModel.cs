/*
 * Tells whether the defender won a fight, as a partial response. The bool uses protobuf-net tag 20
 * and reads false when it is not sent.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(7), ProtoContract, Serializable]
	public sealed class PartialFightProtocolModel : PartialResponseProtocolModel
	{
		[DataModelProperty(20, "isWinner", false, false, false, false), ProtoMember(20)]
		public bool isDefenderWinner;

		public override string ToString()
		{
			return "PartialFightProtocolModel{isDefenderWinner=" + isDefenderWinner + "} " + base.ToString();
		}
	}
}
