/*
 * Upgrade-info response made of a broken flag, a repair cost, a list of
 * ItemUpgradeDataProtocolModel entries, an upgrade cost and an upgrade mask.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class ItemGetUpgradeInfoResponseProtocolModel : AbstractData
	{
		/// <summary>
		/// Each of the five fields is either nullable or a reference type, so any of them can be
		/// absent. Readers must check each one for null before using it.
		/// </summary>
		[DataModelProperty(1, "broken", true, false, false, false), ProtoMember(1)]
		public bool? broken;

		[DataModelProperty(2, "repair", true, false, false, false), ProtoMember(2)]
		public RepairCostProtocolModel repairCost;

		[DataModelProperty(3, "items", true, false, false, false), ProtoMember(3)]
		public List<ItemUpgradeDataProtocolModel> items;

		[DataModelProperty(4, "cost", true, false, false, false), ProtoMember(4)]
		public UpgradeCostProtocolModel upgradeCost;

		[DataModelProperty(5, "mask", true, false, false, false), ProtoMember(5)]
		public int? upgradeMask;

		public override string ToString()
		{
			// When a field is null it prints as empty. The list prints as its type name, not its
			// entries.
			return "ItemGetUpgradeInfoResponseProtocolModel{broken=" + broken + ", repairCost=" + repairCost + ", items=" + items + ", upgradeCost=" + upgradeCost + ", upgradeMask=" + upgradeMask + "}";
		}
	}
}
