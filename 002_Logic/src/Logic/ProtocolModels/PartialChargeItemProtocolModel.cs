/*
 * Reports a charge item's id, its count and a weapon id as a partial response, serialized by
 * protobuf-net under tags 100 to 102.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(42), ProtoContract, Serializable]
	public sealed class PartialChargeItemProtocolModel : PartialResponseProtocolModel
	{
		[DataModelProperty(100, "id", false, false, false, false), ProtoMember(100)]
		public int itemId;

		[DataModelProperty(101, "count", false, false, false, false), ProtoMember(101)]
		public int count;

		[DataModelProperty(102, "wid", false, false, false, false), ProtoMember(102)]
		public int weaponId;

		public override string ToString()
		{
			// Elements are joined in order, and the base class text comes last, after a closing
			// brace and a space.
			object[] args = new object[]
			{
				"PartialChargeItemProtocolModel{itemId=",
				itemId,
				", count=",
				count,
				", weaponId=",
				weaponId,
				"} ",
				base.ToString()
			};
			return string.Concat(args);
		}
	}
}
