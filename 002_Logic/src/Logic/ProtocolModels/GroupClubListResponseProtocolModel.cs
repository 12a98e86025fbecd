/*
 * Wraps an optional list of ClubCooldownProtocolModel records; a null list is omitted from the
 * encoding and prints as empty text.
 */
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoBuf.ProtoContract]
	public sealed class GroupClubListResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "list", true, false, false, false)]
		[ProtoBuf.ProtoMember(1)]
		public List<ClubCooldownProtocolModel> list;

		public override string ToString()
		{
			return "GroupClubListResponseProtocolModel{list=" + this.list + '}';
		}
	}
}
