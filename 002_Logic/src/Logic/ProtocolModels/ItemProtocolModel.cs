/*
 * Base protobuf-net contract for an inventory item. Its fields (tags 1 to 21) are shared by every
 * item kind, and twelve subclasses are registered through ProtoInclude. On the wire, subclass data
 * is nested under its include tag, so the reader builds the matching subclass instance. Many
 * fields are nullable, so an absent tag stays null and is distinct from zero or false.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using proto.protobuf.util;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Include tags 1001 to 1012 must not clash with member tags of this class or of any subclass
	/// (PandoraBoxProtocolModel uses 101 to 108). Changing a pairing makes stored or sent data
	/// deserialize as a different subclass.
	/// </summary>
	[ProtoInclude(1001, typeof(WeaponProtocolModel))]
	[ProtoInclude(1002, typeof(CardProtocolModel))]
	[ProtoInclude(1003, typeof(StudioItemProtocolModel))]
	[ProtoInclude(1004, typeof(StimulatorProtocolModel))]
	[ProtoInclude(1005, typeof(PresentProtocolModel))]
	[ProtoInclude(1006, typeof(PetProtocolModel))]
	[ProtoInclude(1007, typeof(AmuletProtocolModel))]
	[ProtoInclude(1008, typeof(ClubItemProtocolModel))]
	[ProtoInclude(1009, typeof(QuestItemProtocolModel))]
	[ProtoInclude(1010, typeof(BagProtocolModel))]
	[ProtoInclude(1011, typeof(PandoraBoxProtocolModel))]
	[ProtoInclude(1012, typeof(ChargeItemProtocolModel))]
	[DataModel]
	[ProtoContract]
	public class ItemProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "id", false, false, false, false)]
		public int id;
		
		[ProtoMember(2)]
		[DataModelProperty(2, "protoId", false, false, false, false)]
		public int protoId;
		
		[ProtoMember(3)]
		[DataModelProperty(3, "auct", true, false, false, false)]
		public bool? auction;
		
		[ProtoMember(4)]
		[DataModelProperty(4, "br", true, false, false, false)]
		public bool? broken;
		
		[ProtoMember(5)]
		[DataModelProperty(5, "lvl", false, false, false, false)]
		public sbyte level;
		
		[ProtoMember(6)]
		[DataModelProperty(6, "rsld", true, false, false, false)]
		public sbyte? resaleCount;
		
		[ProtoMember(7)]
		[DataModelProperty(7, "isOn", true, false, false, false)]
		public bool? itemOn;
		
		[ProtoMember(8)]
		[DataModelProperty(8, "slot", false, false, false, false)]
		public sbyte slot;
		
		/// <summary>
		/// The only field in this class whose last DataModelProperty flag is true.
		/// ItemUpgradeProtocolModel sets the same flag on its own "type" field.
		/// </summary>
		[ProtoMember(9)]
		[DataModelProperty(9, "type", false, false, false, true)]
		public sbyte itemType;
		
		[ProtoMember(10)]
		[DataModelProperty(10, "sell", true, false, false, false)]
		public int? sellPrice;
		
		/// <summary>
		/// A short?, range -32768 to 32767, or null when tag 11 is absent.
		/// </summary>
		[ProtoMember(11)]
		[DataModelProperty(11, "c", true, false, false, false)]
		public short? countMini;
		
		[ProtoMember(12)]
		[DataModelProperty(12, "up", false, false, false, false)]
		public bool canUpgrade;
		
		[ProtoMember(13)]
		[DataModelProperty(13, "ex", true, false, false, false)]
		public long? expirationTime;
		
		[ProtoMember(14)]
		[DataModelProperty(14, "hint", true, false, false, false)]
		public Dictionary<String, proto.protobuf.util.ObjectValue> hints;
		
		[ProtoMember(15)]
		[DataModelProperty(15, "dc", true, false, false, false)]
		public int? countDelta;
		
		/// <summary>
		/// Not nullable, so it reads as 0 when tag 16 is missing.
		/// </summary>
		[ProtoMember(16)]
		[DataModelProperty(16, "upr", false, false, false, false)]
		public int upgrateProgress;
		
		[ProtoMember(17)]
		[DataModelProperty(17, "bag", false, false, false, false)]
		public int bagId;
		
		[ProtoMember(18)]
		[DataModelProperty(18, "fbr", true, false, false, false)]
		public bool? fightBuyRestore;
		
		[ProtoMember(19)]
		[DataModelProperty(19, "ltm", true, false, false, false)]
		public int? customLifeTime;
		
		[ProtoMember(20)]
		[DataModelProperty(20, "buffs", true, false, false, false)]
		public List<BuffProtocolModel> buffs;
		
		[ProtoMember(21)]
		[DataModelProperty(21, "exa", true, false, false, false)]
		public bool? expirationActivated;
		
		/// <summary>
		/// Prints base fields only. Subclasses such as PandoraBoxProtocolModel print their own
		/// fields first and then append this string.
		/// </summary>
		public override string ToString()
		{
			return "ItemProtocolModel{" +
				"id=" + id +
				", protoId=" + protoId +
				", auction=" + auction +
				", broken=" + broken +
				", level=" + level +
				", resaleCount=" + resaleCount +
				", itemOn=" + itemOn +
				", slot=" + slot +
				", itemType=" + itemType +
				", sellPrice=" + sellPrice +
				", countMini=" + countMini +
				", canUpgrade=" + canUpgrade +
				", expirationTime=" + expirationTime +
				", hints=" + hints +
				", countDelta=" + countDelta +
				", upgrateProgress=" + upgrateProgress +
				", bagId=" + bagId +
				", fightBuyRestore=" + fightBuyRestore +
				", customLifeTime=" + customLifeTime +
				", buffs=" + buffs +
				", expirationActivated=" + expirationActivated +
				"}";
		}
	}
}
