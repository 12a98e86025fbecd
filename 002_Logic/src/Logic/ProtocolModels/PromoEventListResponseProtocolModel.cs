/*
 * Promo event list response with an optional next time in milliseconds.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class PromoEventListResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "list", true, false, false, false), ProtoMember(1)]
		public List<PromoEventProtocolModel> eventList;

		/// <summary>
		/// nextTimeMs is a long?, so a missing next time is null rather than 0, and ToString prints
		/// it as empty.
		/// </summary>
		[DataModelProperty(2, "next", true, false, false, false), ProtoMember(2)]
		public long? nextTimeMs;

		public override string ToString()
		{
			return "PromoEventListResponseProtocolModel{eventList=" + eventList + ", nextTimeMs=" + nextTimeMs + "}";
		}
	}
}
