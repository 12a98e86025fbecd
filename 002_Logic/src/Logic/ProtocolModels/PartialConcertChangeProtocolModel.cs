/*
 * Wraps a concert id and status pair as a partial response. The nested
 * PartialConcertDataProtocolModel is written as a protobuf-net sub-message under tag 20.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(10), ProtoContract, Serializable]
	public sealed class PartialConcertChangeProtocolModel : PartialResponseProtocolModel
	{
		[DataModelProperty(20, "concert", false, false, false, false), ProtoMember(20)]
		public PartialConcertDataProtocolModel concert;

		public override string ToString()
		{
			return "PartialConcertChangeProtocolModel{concert=" + concert + "} " + base.ToString();
		}
	}
}
