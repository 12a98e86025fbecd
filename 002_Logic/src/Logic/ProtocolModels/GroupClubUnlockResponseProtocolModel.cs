/*
 * Holds an optional ClubCooldownProtocolModel list and the clubId under tags 1 and 2, the same
 * layout GroupClubStartResponseProtocolModel opens with, so the two differ only by that type's
 * clubTime.
 */
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoBuf.ProtoContract]
	public sealed class GroupClubUnlockResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "list", true, false, false, false)]
		[ProtoBuf.ProtoMember(1)]
		public List<ClubCooldownProtocolModel> list;

		[ProtoBuf.ProtoMember(2)]
		[DataModelProperty(2, "clubId", false, false, false, false)]
		public int clubId;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"GroupClubUnlockResponseProtocolModel{list=",
				this.list,
				", clubId=",
				this.clubId,
				'}'
			});
		}
	}
}
