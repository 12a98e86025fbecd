/*
 * Holds an optional list of ClubCooldownProtocolModel records, a club id and a club time under
 * tags 1 to 3. It shares the list and clubId layout of GroupClubUnlockResponseProtocolModel and
 * adds clubTime at tag 3; ToString shows the list by type name.
 */
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoBuf.ProtoContract]
	public sealed class GroupClubStartResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "list", true, false, false, false)]
		[ProtoBuf.ProtoMember(1)]
		public List<ClubCooldownProtocolModel> list;

		[ProtoBuf.ProtoMember(2)]
		[DataModelProperty(2, "clubId", false, false, false, false)]
		public int clubId;

		[ProtoBuf.ProtoMember(3)]
		[DataModelProperty(3, "clubtm", false, false, false, false)]
		public int clubTime;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"GroupClubStartResponseProtocolModel{list=",
				this.list,
				", clubId=",
				this.clubId,
				", clubTime=",
				this.clubTime,
				'}'
			});
		}
	}
}
