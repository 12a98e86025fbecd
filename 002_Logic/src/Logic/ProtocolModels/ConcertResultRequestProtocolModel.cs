/*
 * Request for a concert result in which every field is optional: a concert id, a hero id under key
 * "hid", and two flags for first place and full concert info. Each field is nullable, so an unset
 * value stays null rather than 0 or false.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class ConcertResultRequestProtocolModel : AbstractData
	{
		public ConcertResultRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "ConcertResultRequestProtocolModel{concertId=" + concertId + ", resultHeroId=" + resultHeroId + ", firstPlace=" + firstPlace + ", fullConcertInfo=" + fullConcertInfo + '}';
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "concert", true, false, false, false)]
		public int? concertId;

		[ProtoMember(2)]
		[DataModelProperty(2, "hid", true, false, false, false)]
		public int? resultHeroId;

		[DataModelProperty(3, "first", true, false, false, false)]
		[ProtoMember(3)]
		public bool? firstPlace;

		[DataModelProperty(4, "full", true, false, false, false)]
		[ProtoMember(4)]
		public bool? fullConcertInfo;
	}
}
