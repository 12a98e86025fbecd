/*
 * Describes one unit in a mech battle: its type, ids and name, team and levels, two
 * MechUnitBaseProtocolModel values (unitBase and actual), hit points and mana with their maximums,
 * a flag int, an absorb array, items and buffs. It is the protobuf-net base for
 * MechHeroProtocolModel, whose fields travel under include tag 1001. Like subType in the base
 * action payload, type has true as its sixth DataModelProperty argument and is written at tag 1.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	[ProtoInclude(1001, typeof(MechHeroProtocolModel))]
	public class MechUnitProtocolModel : AbstractData
	{
		public MechUnitProtocolModel()
		{
		}

		[DataModelProperty(1, "type", false, false, false, true)]
		[ProtoMember(1)]
		public int type;

		[DataModelProperty(2, "id", false, false, false, false)]
		[ProtoMember(2)]
		public int id;

		[DataModelProperty(3, "hid", false, false, false, false)]
		[ProtoMember(3)]
		public int memberId;

		[DataModelProperty(4, "name", false, false, false, false)]
		[ProtoMember(4)]
		public string name;

		[DataModelProperty(5, "team", false, false, false, false)]
		[ProtoMember(5)]
		public int teamId;

		[DataModelProperty(6, "lvl", false, false, false, false)]
		[ProtoMember(6)]
		public int level;

		[DataModelProperty(7, "uplvl", false, false, false, false)]
		[ProtoMember(7)]
		public int upgradeLevel;

		[DataModelProperty(8, "base", false, false, false, false)]
		[ProtoMember(8)]
		public MechUnitBaseProtocolModel unitBase;

		[DataModelProperty(9, "actual", false, false, false, false)]
		[ProtoMember(9)]
		public MechUnitBaseProtocolModel actual;

		/// <summary>
		/// hp and hpMax are separate ints, as are mana and manaMax; the class itself does not
		/// relate them.
		/// </summary>
		[DataModelProperty(10, "hp", false, false, false, false)]
		[ProtoMember(10)]
		public int hp;

		[DataModelProperty(11, "hpMax", false, false, false, false)]
		[ProtoMember(11)]
		public int hpMax;

		[DataModelProperty(12, "mp", false, false, false, false)]
		[ProtoMember(12)]
		public int mana;

		[DataModelProperty(13, "mpMax", false, false, false, false)]
		[ProtoMember(13)]
		public int manaMax;

		/// <summary>
		/// The tags jump from 13 to 17 and then to 20, and the DataModelProperty indexes jump the
		/// same way.
		/// </summary>
		[DataModelProperty(17, "flags", false, false, false, false)]
		[ProtoMember(17)]
		public int unitFlags;

		/// <summary>
		/// In ToString, arrays and lists print as type names, so absorbs, items and buffs show no
		/// contents.
		/// </summary>
		[DataModelProperty(20, "absorbs", false, false, false, false)]
		[ProtoMember(20)]
		public int[] absorbs;

		[DataModelProperty(21, "items", false, false, false, false)]
		[ProtoMember(21)]
		public List<MechItemProtocolModel> items;

		[DataModelProperty(22, "buffs", false, false, false, false)]
		[ProtoMember(22)]
		public List<MechBuffProtocolModel> buffs;

		public override string ToString()
		{
			// Fields print in tag order; unitBase and actual print through their own ToString, and
			// null references print as empty text.
			return string.Concat(new object[]
			{
				"MechUnitProtocolModel{type=",
				this.type,
				", id=",
				this.id,
				", memberId=",
				this.memberId,
				", name='",
				this.name,
				'\'',
				", teamId=",
				this.teamId,
				", level=",
				this.level,
				", upgradeLevel=",
				this.upgradeLevel,
				", unitBase=",
				this.unitBase,
				", actual=",
				this.actual,
				", hp=",
				this.hp,
				", hpMax=",
				this.hpMax,
				", mana=",
				this.mana,
				", manaMax=",
				this.manaMax,
				", unitFlags=",
				this.unitFlags,
				", absorbs=",
				this.absorbs,
				", items=",
				this.items,
				", buffs=",
				this.buffs,
				'}'
			});
		}
	}
}
