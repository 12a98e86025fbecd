/*
 * Reports a change to one group as a partial response. groupId is a plain int, while the group
 * data and the remove flag can each be left unsent.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(11), ProtoContract, Serializable]
	public sealed class PartialGroupChangeProtocolModel : PartialResponseProtocolModel
	{
		[DataModelProperty(20, "gid", false, false, false, false), ProtoMember(20)]
		public int groupId;

		[DataModelProperty(21, "gr", true, false, false, false), ProtoMember(21)]
		public GroupProtocolModel group;

		/// <summary>
		/// Has three states: null when not sent, otherwise true or false. A null value prints as
		/// remove= with nothing after it.
		/// </summary>
		[DataModelProperty(22, "rm", true, false, false, false), ProtoMember(22)]
		public bool? remove;

		public override string ToString()
		{
			object[] args = new object[]
			{
				"PartialGroupChangeProtocolModel{groupId=",
				groupId,
				", group=",
				group,
				", remove=",
				remove,
				"} ",
				base.ToString()
			};
			return string.Concat(args);
		}
	}
}
