/*
 * Wraps one buff as a partial response for an event rating bonus, under protobuf-net tag 20. It is
 * printed before the base class text.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(30), ProtoContract, Serializable]
	public sealed class PartialEventRatingBonusProtocolModel : PartialResponseProtocolModel
	{
		[DataModelProperty(20, "data", false, true, false, false), ProtoMember(20)]
		public BuffProtocolModel data;

		public override string ToString()
		{
			return "PartialEventRatingBonusProtocolModel{data=" + data + "} " + base.ToString();
		}
	}
}
