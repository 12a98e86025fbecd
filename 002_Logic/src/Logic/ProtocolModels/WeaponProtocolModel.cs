/*
 * Extends ItemProtocolModel with weapon data: a hit count, an auto-charge flag, a charge id and an
 * optional ability. These use protobuf-net tags 101 to 105, with tag 104 unused.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(1), ProtoContract, Serializable]
	public sealed class WeaponProtocolModel : ItemProtocolModel
	{
		[DataModelProperty(101, "hits", false, false, false, false), ProtoMember(101)]
		public int hitCount;

		[DataModelProperty(102, "achrg", false, false, false, false), ProtoMember(102)]
		public bool autoCharge;

		[DataModelProperty(103, "chrgId", false, false, false, false), ProtoMember(103)]
		public int chargeId;

		[DataModelProperty(105, "abil", true, false, false, false), ProtoMember(105)]
		public AbilityProtocolModel ability;

		public override string ToString()
		{
			// The weapon fields come first, then the item text from base.ToString, after a brace
			// and a space.
			object[] args = new object[]
			{
				"WeaponProtocolModel{hitCount=",
				hitCount,
				", autoCharge=",
				autoCharge,
				", chargeId=",
				chargeId,
				", ability=",
				ability,
				"} ",
				base.ToString()
			};
			return string.Concat(args);
		}
	}
}
