/*
 * Invite request that wraps a list of InviteFriendsListProtocolModel entries under tag 1; the list
 * may be null.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class InviteFriendsRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "data", true, false, false, false), ProtoMember(1)]
		public List<InviteFriendsListProtocolModel> data;

		public override string ToString()
		{
			return "InviteFriendsRequestProtocolModel{data=" + data + "}";
		}
	}
}
