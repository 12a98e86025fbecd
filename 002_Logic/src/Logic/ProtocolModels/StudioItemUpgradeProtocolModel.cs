/*
 * Adds studio stat changes on top of ItemUpgradeProtocolModel: strength, dexterity, vitality,
 * talent and money. Each is nullable and sits under protobuf-net tags 21 to 25.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(3), ProtoContract, Serializable]
	public sealed class StudioItemUpgradeProtocolModel : ItemUpgradeProtocolModel
	{
		[DataModelProperty(21, "str", true, false, false, false, "0"), ProtoMember(21)]
		public int? strength;

		[DataModelProperty(22, "dex", true, false, false, false, "0"), ProtoMember(22)]
		public int? dexterity;

		[DataModelProperty(23, "vit", true, false, false, false, "0"), ProtoMember(23)]
		public int? vitality;

		[DataModelProperty(24, "talent", true, false, false, false, "0"), ProtoMember(24)]
		public int? talent;

		[DataModelProperty(25, "money", true, false, false, false, "0"), ProtoMember(25)]
		public int? money;

		public override string ToString()
		{
			// Unset stats print as empty text, so a change of strength 5 alone reads strength=5,
			// dexterity=, vitality=, talent=, money=, followed by the base upgrade text.
			object[] args = new object[]
			{
				"StudioItemUpgradeProtocolModel{strength=",
				strength,
				", dexterity=",
				dexterity,
				", vitality=",
				vitality,
				", talent=",
				talent,
				", money=",
				money,
				"} ",
				base.ToString()
			};
			return string.Concat(args);
		}
	}
}
