/*
 * Describes a trophy from an event: its id, the event id, a range name, a rate and a creation
 * time, under protobuf-net tags 1 to 5. ToString adds no base text.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract, Serializable]
	public sealed class TrophyProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", false, false, false, false), ProtoMember(1)]
		public int trophyId;

		[DataModelProperty(2, "eid", false, false, false, false), ProtoMember(2)]
		public int eventId;

		[DataModelProperty(3, "range", false, false, false, false), ProtoMember(3)]
		public string rangeName;

		[DataModelProperty(4, "rt", false, false, false, false), ProtoMember(4)]
		public int rate;

		[DataModelProperty(5, "ctm", false, false, false, false), ProtoMember(5)]
		public int creationTime;

		public override string ToString()
		{
			// The range name is quoted, so a null name prints as rangeName=''.
			object[] args = new object[]
			{
				"TrophyProtocolModel{trophyId=",
				trophyId,
				", eventId=",
				eventId,
				", rangeName='",
				rangeName,
				'\'',
				", rate=",
				rate,
				", creationTime=",
				creationTime,
				'}'
			};
			return string.Concat(args);
		}
	}
}
