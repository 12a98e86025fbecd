/*
 * Reply to a concert result query. It carries a full concert form under "c_f" and a short form
 * under "c_sh", the ConcertResultDataProtocolModel under "res", and the server time as a long
 * under "tm".
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class ConcertResultResponseProtocolModel : AbstractData
	{
		public ConcertResultResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return "ConcertResultResponseProtocolModel{concert=" + concert + ", concertShort=" + concertShort + ", result=" + result + ", serverTime=" + serverTime + '}';
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "c_f", true, false, false, false)]
		public ConcertProtocolModel concert;

		[ProtoMember(2)]
		[DataModelProperty(2, "c_sh", true, false, false, false)]
		public ConcertShortProtocolModel concertShort;

		[DataModelProperty(3, "res", false, false, false, false)]
		[ProtoMember(3)]
		public ConcertResultDataProtocolModel result;

		/// <summary>
		/// serverTime is a non-nullable long, so it is 0 when unset, unlike the nullable serverTime
		/// in ConcertUpdateResponseProtocolModel.
		/// </summary>
		[DataModelProperty(4, "tm", false, false, false, false)]
		[ProtoMember(4)]
		public long serverTime;
	}
}
