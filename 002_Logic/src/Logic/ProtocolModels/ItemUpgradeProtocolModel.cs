/*
 * Base protobuf-net contract for an item upgrade, carrying type, prototype id and level. Eleven
 * subclasses are registered under include tags 1001 to 1011, with the same subtype-to-tag pairs as
 * ItemProtocolModel except that no ChargeItem upgrade is listed.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// The 1001 to 1011 numbering matches ItemProtocolModel's includes kind for kind.
	/// PandoraBoxUpgradeProtocolModel carries DataModel(11), just as PandoraBoxProtocolModel does.
	/// </summary>
	[DataModel]
	[ProtoContract]
	[ProtoInclude(1001, typeof(WeaponUpgradeProtocolModel))]
	[ProtoInclude(1002, typeof(CardUpgradeProtocolModel))]
	[ProtoInclude(1003, typeof(StudioItemUpgradeProtocolModel))]
	[ProtoInclude(1004, typeof(StimulatorUpgradeProtocolModel))]
	[ProtoInclude(1005, typeof(PresentUpgradeProtocolModel))]
	[ProtoInclude(1006, typeof(PetUpgradeProtocolModel))]
	[ProtoInclude(1007, typeof(AmuletUpgradeProtocolModel))]
	[ProtoInclude(1008, typeof(ClubItemUpgradeProtocolModel))]
	[ProtoInclude(1009, typeof(QuestItemUpgradeProtocolModel))]
	[ProtoInclude(1010, typeof(BagUpgradeProtocolModel))]
	[ProtoInclude(1011, typeof(PandoraBoxUpgradeProtocolModel))]
	public class ItemUpgradeProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "type", false, false, false, true)]
		public sbyte itemType;
		
		[ProtoMember(2)]
		[DataModelProperty(2, "protoId", false, false, false, false)]
		public int protoId;
		
		[ProtoMember(3)]
		[DataModelProperty(3, "lvl", false, false, false, false)]
		public sbyte level;
		
		public override string ToString()
		{
			return "ItemUpgradeProtocolModel{" +
				"itemType=" + itemType +
				", protoId=" + protoId +
				", level=" + level +
				"}";
		}
	}
}
