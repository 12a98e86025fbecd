/*
 * One grand-prix team entry that pairs an int id with a hero name. The id travels under key "id"
 * although the field is winnerId, and the name travels under "n".
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class ConcertGrandPriTeamMemberProtocolModel : AbstractData
	{
		public ConcertGrandPriTeamMemberProtocolModel()
		{
		}

		public override string ToString()
		{
			return "ConcertGrandPriTeamMemberProtocolModel{winnerId=" + winnerId + ", heroName='" + heroName + '\'' + '}';
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "id", false, false, false, false)]
		public int winnerId;

		[DataModelProperty(2, "n", true, false, false, false)]
		[ProtoMember(2)]
		public string heroName;
	}
}
