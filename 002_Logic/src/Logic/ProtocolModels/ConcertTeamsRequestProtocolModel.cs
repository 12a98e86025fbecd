/*
 * Request for the teams of one concert. concertId is nullable, so it can be sent empty and then
 * prints as "concertId=" in ToString.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class ConcertTeamsRequestProtocolModel : AbstractData
	{
		public ConcertTeamsRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "ConcertTeamsRequestProtocolModel{concertId=" + concertId + '}';
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "concert", true, false, false, false)]
		public int? concertId;
	}
}
