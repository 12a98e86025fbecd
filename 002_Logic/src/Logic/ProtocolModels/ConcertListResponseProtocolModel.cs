/*
 * Concert list response holding the full concert entries, the last concert win time as an int, the
 * server time as a long, and a ticket price. The short keys "ctm", "tm" and "tpr" are the names
 * used on the DataModel side. ToString uses the longer field names instead.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class ConcertListResponseProtocolModel : AbstractData
	{
		public ConcertListResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return "ConcertListResponseProtocolModel{concerts=" + concerts + ", lastConcertWinTime=" + lastConcertWinTime + ", serverTime=" + serverTime + ", ticketPrice=" + ticketPrice + '}';
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "concerts", false, false, false, false)]
		public List<ConcertFullProtocolModel> concerts;

		/// <summary>
		/// lastConcertWinTime is an int, while serverTime below is a long, so the two time values
		/// do not have the same width.
		/// </summary>
		[DataModelProperty(2, "ctm", false, false, false, false)]
		[ProtoMember(2)]
		public int lastConcertWinTime;

		[ProtoMember(3)]
		[DataModelProperty(3, "tm", false, false, false, false)]
		public long serverTime;

		[ProtoMember(4)]
		[DataModelProperty(4, "tpr", false, false, false, false)]
		public int ticketPrice;
	}
}
