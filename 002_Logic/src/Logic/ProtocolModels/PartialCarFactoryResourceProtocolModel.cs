/*
 * Reports a count for one resource at one factory as a partial response. The three ints use
 * protobuf-net tags 20 to 22.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(27), ProtoContract, Serializable]
	public sealed class PartialCarFactoryResourceProtocolModel : PartialResponseProtocolModel
	{
		[DataModelProperty(20, "fid", false, false, false, false), ProtoMember(20)]
		public int factoryId;

		[DataModelProperty(21, "rid", false, false, false, false), ProtoMember(21)]
		public int resourceId;

		[DataModelProperty(22, "c", false, false, false, false), ProtoMember(22)]
		public int count;

		public override string ToString()
		{
			// Concat turns each int into text, so a result reads like factoryId=3, resourceId=7,
			// count=12, followed by the base text.
			object[] args = new object[]
			{
				"PartialCarFactoryResourceProtocolModel{factoryId=",
				factoryId,
				", resourceId=",
				resourceId,
				", count=",
				count,
				"} ",
				base.ToString()
			};
			return string.Concat(args);
		}
	}
}
