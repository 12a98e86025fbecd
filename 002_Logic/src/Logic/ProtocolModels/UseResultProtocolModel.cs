/*
 * Reports the result of a use. It can carry used item, key or prototype ids, crash and toxic
 * flags, a prize, a buff prototype id, grammy points, a hero body, the used item itself and a
 * reroll price. Every field is nullable or a reference type, so any of them can be absent from a
 * message.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract, Serializable]
	public sealed class UseResultProtocolModel : AbstractData
	{
		[DataModelProperty(1, "id", true, false, false, false), ProtoMember(1)]
		public int?usedItemId;

		[DataModelProperty(2, "ky", true, false, false, false), ProtoMember(2)]
		public int?usedKeyId;

		[DataModelProperty(3, "crash", true, false, false, false), ProtoMember(3)]
		public bool? crash;

		[DataModelProperty(4, "prize", true, true, false, false), ProtoMember(4)]
		public ScriptPrizeProtocolModel prize;

		[DataModelProperty(5, "bpId", true, false, false, false), ProtoMember(5)]
		public int?buffProtoId;

		[DataModelProperty(6, "toxic", true, false, false, false), ProtoMember(6)]
		public bool? toxic;

		/// <summary>
		/// List.ToString shows only the type name, so the points themselves are never printed.
		/// </summary>
		[DataModelProperty(7, "grammy", true, false, false, false), ProtoMember(7)]
		public List<int> grammyPoints;

		[DataModelProperty(8, "body", true, false, false, false), ProtoMember(8)]
		public HeroBodyProtocolModel body;

		[DataModelProperty(9, "protoId", true, false, false, false), ProtoMember(9)]
		public int?usedProtoId;

		/// <summary>
		/// Tag 20 is declared before tag 10. protobuf-net identifies members by tag, so the
		/// declaration order does not change the encoding.
		/// </summary>
		[DataModelProperty(20, "uitm", true, false, false, false), ProtoMember(20)]
		public ItemProtocolModel usedItem;

		[DataModelProperty(10, "reroll", true, false, false, false), ProtoMember(10)]
		public CustomPriceProtocolModel rerollPrice;

		public override string ToString()
		{
			object[] args = new object[]
			{
				"UseResultProtocolModel{usedItemId=",
				usedItemId,
				", usedKeyId=",
				usedKeyId,
				", crash=",
				crash,
				", prize=",
				prize,
				", buffProtoId=",
				buffProtoId,
				", toxic=",
				toxic,
				", grammyPoints=",
				grammyPoints,
				", body=",
				body,
				", usedProtoId=",
				usedProtoId,
				", usedItem=",
				usedItem,
				", rerollPrice=",
				rerollPrice,
				'}'
			};
			return string.Concat(args);
		}
	}
}
