/*
 * Extends DungeonBaseProtocolModel with a dungeon id, a boss flag, a floor level and an optional
 * chest list, reached through the base's ProtoInclude tag 1001. Its own tags start at 20, clear of
 * the base's 1 to 11, and ToString prints these fields, then "} " and the base's text.
 */
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// The 1 here lines up with the base's ProtoInclude tag 1001.
	/// </summary>
	[DataModel(1)]
	[ProtoBuf.ProtoContract]
	public sealed class HeroDungeonProtocolModel : DungeonBaseProtocolModel
	{
		[ProtoBuf.ProtoMember(20)]
		[DataModelProperty(20, "id", false, false, false, false)]
		public int dungeonId;

		[DataModelProperty(21, "boss", false, false, false, false)]
		[ProtoBuf.ProtoMember(21)]
		public bool boss;

		[DataModelProperty(22, "flr", false, false, false, false)]
		[ProtoBuf.ProtoMember(22)]
		public int floorLevel;

		[ProtoBuf.ProtoMember(23)]
		[DataModelProperty(23, "chests", true, false, false, false)]
		public List<DungeonChestProtocolModel> chests;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"HeroDungeonProtocolModel{dungeonId=",
				this.dungeonId,
				", boss=",
				this.boss,
				", floorLevel=",
				this.floorLevel,
				", chests=",
				this.chests,
				"} ",
				base.ToString()
			});
		}
	}
}
