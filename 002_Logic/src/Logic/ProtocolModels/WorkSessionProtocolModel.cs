/*
 * Describes a work session by its type, start and length. ProtoInclude makes protobuf-net write a
 * WorkSessionTextQuestProtocolModel as a sub-message under tag 1001, so it reads back as that
 * subtype. Tag 1001 must not clash with tags 1 to 3.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract, Serializable, ProtoInclude(1001, typeof(WorkSessionTextQuestProtocolModel))]
	public class WorkSessionProtocolModel : AbstractData
	{
		[DataModelProperty(1, "t", false, false, false, true), ProtoMember(1)]
		public sbyte type;

		[DataModelProperty(2, "s", false, false, false, false), ProtoMember(2)]
		public int start;

		[DataModelProperty(3, "l", false, false, false, false), ProtoMember(3)]
		public int length;

		public override string ToString()
		{
			object[] args = new object[]
			{
				"WorkSessionProtocolModel{type=",
				type,
				", start=",
				start,
				", length=",
				length,
				'}'
			};
			return string.Concat(args);
		}
	}
}
