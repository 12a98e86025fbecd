/*
 * Update entry for one concert that can hold a short form under "c_sh", a full form under "c_f",
 * or both. Either reference may be null, and ToString prints them in that order.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class ConcertUpdateInfoProtocolModel : AbstractData
	{
		public ConcertUpdateInfoProtocolModel()
		{
		}

		public override string ToString()
		{
			return "ConcertUpdateInfoProtocolModel{concertShort=" + concertShort + ", concertFull=" + concertFull + '}';
		}

		[DataModelProperty(1, "c_sh", true, false, false, false)]
		[ProtoMember(1)]
		public ConcertShortProtocolModel concertShort;

		[DataModelProperty(2, "c_f", true, false, false, false)]
		[ProtoMember(2)]
		public ConcertFullProtocolModel concertFull;
	}
}
