/*
 * Reports a revoked group by id and name as a partial response, under protobuf-net tags 20 and 21.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(12), ProtoContract, Serializable]
	public sealed class PartialGroupRevokeProtocolModel : PartialResponseProtocolModel
	{
		[DataModelProperty(20, "grId", false, false, false, false), ProtoMember(20)]
		public int groupId;

		[DataModelProperty(21, "gn", false, false, false, false), ProtoMember(21)]
		public string name;

		public override string ToString()
		{
			// The name is wrapped in single quotes, so a null name still prints as name=''.
			object[] args = new object[]
			{
				"PartialGroupRevokeProtocolModel{groupId=",
				groupId,
				", name='",
				name,
				'\'',
				"} ",
				base.ToString()
			};
			return string.Concat(args);
		}
	}
}
