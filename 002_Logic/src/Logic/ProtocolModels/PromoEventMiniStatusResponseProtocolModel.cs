/*
 * Mini-event status with an optional event id and an optional PromoMiniEventProtocolModel.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class PromoEventMiniStatusResponseProtocolModel : AbstractData
	{
		/// <summary>
		/// Either field can be null, so callers must check each one before using it.
		/// </summary>
		[DataModelProperty(1, "eid", true, false, false, false), ProtoMember(1)]
		public int? eventId;

		[DataModelProperty(2, "mini", true, false, false, false), ProtoMember(2)]
		public PromoMiniEventProtocolModel miniEvent;

		public override string ToString()
		{
			return "PromoEventMiniStatusResponseProtocolModel{eventId=" + eventId + ", miniEvent=" + miniEvent + "}";
		}
	}
}
