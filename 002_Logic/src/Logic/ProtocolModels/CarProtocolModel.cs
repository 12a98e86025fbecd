/*
 * State of one car: its id and factory, upgrade timing, four stat levels with matching bonuses, an
 * influence bonus, optional hints, and optional upgrade entries. The upgrade entries use the same
 * model that the upgrade info response lists.
 */
using System.Collections.Generic;
using ProtoBuf;

using proto.protobuf.util;

namespace Logic.ProtocolModels
{
	[DataModel, ProtoContract]
	public sealed class CarProtocolModel : AbstractData
	{
		[ProtoMember(1), DataModelProperty(1, "id")]
		public int carId;

		[ProtoMember(2), DataModelProperty(2, "fid")]
		public int factoryId;

		[ProtoMember(3), DataModelProperty(3, "uptm")]
		public int upgradeTime;

		[ProtoMember(4), DataModelProperty(4, "stm")]
		public int startTime;

		[ProtoMember(5), DataModelProperty(5, "strLvl")]
		public int strLevel;

		[ProtoMember(6), DataModelProperty(6, "dexLvl")]
		public int dexLevel;

		[ProtoMember(7), DataModelProperty(7, "vitLvl")]
		public int vitLevel;

		[ProtoMember(8), DataModelProperty(8, "talLvl")]
		public int talLevel;

		[ProtoMember(9), DataModelProperty(9, "str")]
		public int strBonus;

		[ProtoMember(10), DataModelProperty(10, "dex")]
		public int dexBonus;

		[ProtoMember(11), DataModelProperty(11, "vit")]
		public int vitBonus;

		[ProtoMember(12), DataModelProperty(12, "tal")]
		public int talBonus;

		[ProtoMember(13), DataModelProperty(13, "inf")]
		public int influenceBonus;

		/// <summary>
		/// The third attribute argument is true, as on upgrades; ToString prints only the
		/// dictionary's type name, not its entries.
		/// </summary>
		[ProtoMember(14), DataModelProperty(14, "hint", true)]
		public Dictionary<string, ObjectValue> hints;

		/// <summary>
		/// Tags jump from 14 to 20, so the numbers between are free, but every number must stay
		/// unique in this class because protobuf matches fields by number.
		/// </summary>
		[DataModelProperty(20, "ups", true), ProtoMember(20)]
		public List<CarUpgradeProtocolModel> upgrades;

		public CarProtocolModel()
		{
		}

		public override string ToString()
		{
			return "CarProtocolModel{" +
				"carId=" + carId +
				", factoryId=" + factoryId +
				", upgradeTime=" + upgradeTime +
				", startTime=" + startTime +
				", strLevel=" + strLevel +
				", dexLevel=" + dexLevel +
				", vitLevel=" + vitLevel +
				", talLevel=" + talLevel +
				", strBonus=" + strBonus +
				", dexBonus=" + dexBonus +
				", vitBonus=" + vitBonus +
				", talBonus=" + talBonus +
				", influenceBonus=" + influenceBonus +
				", hints=" + hints +
				", upgrades=" + upgrades +
				'}';
		}
	}
}
