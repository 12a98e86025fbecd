/*
 * Carries a fight's outcome: the battle data, an optional winner flag, two optional prize records
 * and the updated dungeon state as a HeroDungeonProtocolModel. The fields are encoded under
 * protobuf-net tags 1 to 5 and rendered by ToString, where unset nullable values appear as empty
 * text.
 */
namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoBuf.ProtoContract]
	public sealed class DungeonFightResponseProtocolModel : AbstractData
	{
		[ProtoBuf.ProtoMember(1)]
		[DataModelProperty(1, "battleData", false, true, false, false)]
		public BattleDataProtocolModel battleData;

		/// <summary>
		/// Only this field's DataModelProperty passes a seventh argument, the string "false"; a
		/// null winner is left out of the protobuf-net encoding.
		/// </summary>
		[DataModelProperty(2, "wr", true, false, false, false, "false")]
		[ProtoBuf.ProtoMember(2)]
		public bool? winner;

		[DataModelProperty(3, "reward", true, false, false, false)]
		[ProtoBuf.ProtoMember(3)]
		public ScriptPrizeProtocolModel reward;

		[DataModelProperty(4, "rwdcht", true, false, false, false)]
		[ProtoBuf.ProtoMember(4)]
		public ScriptPrizeProtocolModel rewardChests;

		[ProtoBuf.ProtoMember(5)]
		[DataModelProperty(5, "game", true, false, false, false)]
		public HeroDungeonProtocolModel dungeon;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"DungeonFightResponseProtocolModel{battleData=",
				this.battleData,
				", winner=",
				this.winner,
				", reward=",
				this.reward,
				", rewardChests=",
				this.rewardChests,
				", dungeon=",
				this.dungeon,
				'}'
			});
		}
	}
}
