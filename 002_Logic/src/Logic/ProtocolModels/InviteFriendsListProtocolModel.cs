/*
 * One entry of an invite request: an sbyte network code together with a list of strings.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class InviteFriendsListProtocolModel : AbstractData
	{
		[DataModelProperty(1, "sn", false, false, false, false), ProtoMember(1)]
		public sbyte snName;

		/// <summary>
		/// ToString prints this list's type name, not the strings it contains.
		/// </summary>
		[DataModelProperty(2, "list", true, false, false, false), ProtoMember(2)]
		public List<string> list;

		public override string ToString()
		{
			return "InviteFriendsListProtocolModel{snName=" + snName + ", list=" + list + "}";
		}
	}
}
