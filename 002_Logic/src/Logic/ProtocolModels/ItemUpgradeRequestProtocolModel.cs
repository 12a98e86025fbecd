/*
 * A request naming which item to upgrade, the upgrade kind and a stars flag. All three are
 * nullable, so a request may omit any of them, and they map to protobuf-net members 1 to 3.
 */
namespace Logic.ProtocolModels
{
	using System;
	using proto.protobuf.util;
	using ProtoBuf;

	[ProtoContract, DataModel]
	public sealed class ItemUpgradeRequestProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "id", true, false, false, false, "-1")]
		public Nullable<int> itemId;
		/// <summary>
		/// Nullable like itemId, so a request that leaves it out is distinct from one that sends 0.
		/// </summary>
		[DataModelProperty(2, "type", true, false, false, false, "-1"), ProtoMember(2)]
		public Nullable<int> upgradeType;
		[ProtoMember(3), DataModelProperty(3, "stars", true, false, false, false, "false")]
		public Nullable<bool> stars;

		public ItemUpgradeRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return "ItemUpgradeRequestProtocolModel{itemId=" + this.itemId + ", upgradeType=" + this.upgradeType + ", stars=" + this.stars + '}';
		}
	}
}
