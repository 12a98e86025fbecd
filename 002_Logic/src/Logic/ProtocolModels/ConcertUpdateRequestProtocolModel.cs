/*
 * Concert update request built from four nullable values: the concert id, the last update time as
 * a long, the last concert id and the last level. An unset value stays null, and ToString prints
 * it empty, e.g. "lastLevel=}".
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class ConcertUpdateRequestProtocolModel : AbstractData
	{
		public ConcertUpdateRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "ConcertUpdateRequestProtocolModel{concertId=" + concertId + ", lastTimeUpdate=" + lastTimeUpdate + ", lastConcertId=" + lastConcertId + ", lastLevel=" + lastLevel + '}';
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "id", true, false, false, false)]
		public int? concertId;

		[DataModelProperty(2, "tm", true, false, false, false)]
		[ProtoMember(2)]
		public long? lastTimeUpdate;

		[DataModelProperty(3, "last", true, false, false, false)]
		[ProtoMember(3)]
		public int? lastConcertId;

		[DataModelProperty(4, "lvl", true, false, false, false)]
		[ProtoMember(4)]
		public int? lastLevel;
	}
}
