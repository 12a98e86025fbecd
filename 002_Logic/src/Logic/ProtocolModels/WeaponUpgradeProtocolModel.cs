/*
 * Extends ItemUpgradeProtocolModel with an optional ability under protobuf-net tag 21, printed
 * before the base upgrade text.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel(1), ProtoContract, Serializable]
	public sealed class WeaponUpgradeProtocolModel : ItemUpgradeProtocolModel
	{
		[DataModelProperty(21, "abil", true, false, false, false), ProtoMember(21)]
		public AbilityProtocolModel ability;

		public override string ToString()
		{
			return "WeaponUpgradeProtocolModel{ability=" + ability + "} " + base.ToString();
		}
	}
}
