/*
 * Requests group emblems for a list of integer ids, sent under protobuf tag 1.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ProtoBuf;


namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class GetGroupEmblemRequestProtocolModel : AbstractData
	{
		[DataModelProperty(1, "ids", true, false, false, false)]
		[ProtoMember(1)]
		public List<int> ids;

		public GetGroupEmblemRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			// Concatenating a List prints its type name rather than the ids, and prints nothing
			// when ids is null.
			return "GetGroupEmblemRequestProtocolModel{ids=" + this.ids + '}';
		}
	}
}
