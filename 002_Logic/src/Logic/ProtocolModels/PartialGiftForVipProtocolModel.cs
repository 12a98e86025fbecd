/*
 * Describes a gift for VIP as a partial response: the donor's id and name and the item as text,
 * under protobuf-net tags 20 to 22.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(51), ProtoContract, Serializable]
	public sealed class PartialGiftForVipProtocolModel : PartialResponseProtocolModel
	{
		[DataModelProperty(20, "donor", false, false, false, false), ProtoMember(20)]
		public int donorId;

		[DataModelProperty(21, "name", false, false, false, false), ProtoMember(21)]
		public string donorName;

		[DataModelProperty(22, "item", false, false, false, false), ProtoMember(22)]
		public string item;

		public override string ToString()
		{
			// Both strings are quoted in the output, so a null name or item prints as ''.
			object[] args = new object[]
			{
				"PartialGiftForVipProtocolModel{donorId=",
				donorId,
				", donorName='",
				donorName,
				'\'',
				", item='",
				item,
				'\'',
				"} ",
				base.ToString()
			};
			return string.Concat(args);
		}
	}
}
