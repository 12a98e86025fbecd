/*
 * Concert update response holding the current concert in short form, a list of
 * ConcertUpdateInfoProtocolModel entries, the last concert win time, the server time and the
 * ticket price. It uses the same "ctm", "tm" and "tpr" keys as ConcertListResponseProtocolModel,
 * but here both time fields are nullable. ticketPrice stays a plain int that is 0 when unset.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class ConcertUpdateResponseProtocolModel : AbstractData
	{
		public ConcertUpdateResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return "ConcertUpdateResponseProtocolModel{currentConcert=" + currentConcert + ", concerts=" + concerts + ", lastConcertWinTime=" + lastConcertWinTime + ", serverTime=" + serverTime + ", ticketPrice=" + ticketPrice + '}';
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "cur", true, false, false, false)]
		public ConcertShortProtocolModel currentConcert;

		[DataModelProperty(2, "concerts", true, false, false, false)]
		[ProtoMember(2)]
		public List<ConcertUpdateInfoProtocolModel> concerts;

		[DataModelProperty(3, "ctm", true, false, false, false)]
		[ProtoMember(3)]
		public int? lastConcertWinTime;

		[DataModelProperty(4, "tm", true, false, false, false)]
		[ProtoMember(4)]
		public long? serverTime;

		[DataModelProperty(5, "tpr", false, false, false, false)]
		[ProtoMember(5)]
		public int ticketPrice;
	}
}
