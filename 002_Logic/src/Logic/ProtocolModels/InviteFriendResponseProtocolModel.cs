/*
 * Response with one string under tag 1. snIds is a single string, not a list, and it may be null.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class InviteFriendResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "ids", true, false, false, false), ProtoMember(1)]
		public string snIds;

		public override string ToString()
		{
			return "InviteFriendResponseProtocolModel{snIds=" + snIds + "}";
		}
	}
}
