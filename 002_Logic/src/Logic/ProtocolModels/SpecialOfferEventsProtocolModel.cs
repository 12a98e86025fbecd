/*
 * Collection of SpecialOfferEventProtocolModel entries sent as one message.
 */
using Logic.ProtocolModels;
using ProtoBuf;
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class SpecialOfferEventsProtocolModel : AbstractData
	{
		/// <summary>
		/// Its only member uses tag 2, not 1. protobuf matches fields by tag, so the number must
		/// agree with the other side.
		/// </summary>
		[DataModelProperty(2, "e", false, false, false, false)]
		[ProtoMember(2)]
		public List<SpecialOfferEventProtocolModel> events;

		public SpecialOfferEventsProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat("SpecialOfferEventsProtocolModel{events=", this.events, '}');
		}
	}
}
