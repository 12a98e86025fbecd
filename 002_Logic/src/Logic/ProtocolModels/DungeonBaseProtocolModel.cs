/*
 * Base record for a dungeon node that polymorphic subtypes share: a level, three times, finished
 * and last-node flags, an optional reward and an optional opponent list. protobuf-net writes a
 * derived HeroDungeonProtocolModel or AtomicGameProtocolModel through the ProtoInclude tags, and
 * ToString renders the base fields, which HeroDungeonProtocolModel appends after its own.
 */
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
	/// <summary>
	/// Subtype tags 1001 and 1002 sit well above the member tags 1 to 11, so they cannot collide;
	/// an encoded subtype is identified by its tag, so neither tag may change.
	/// </summary>
	[DataModel]
	[ProtoBuf.ProtoContract]
	[ProtoBuf.ProtoInclude(1001, typeof (HeroDungeonProtocolModel))]
	[ProtoBuf.ProtoInclude(1002, typeof (AtomicGameProtocolModel))]
	public class DungeonBaseProtocolModel : AbstractData
	{
		/// <summary>
		/// subType's DataModelProperty is the only one here with its last flag set.
		/// </summary>
		[DataModelProperty(1, "_t", false, false, false, true)]
		[ProtoBuf.ProtoMember(1)]
		public sbyte subType;

		[ProtoBuf.ProtoMember(2)]
		[DataModelProperty(2, "lvl", false, false, false, false)]
		public int level;

		[ProtoBuf.ProtoMember(3)]
		[DataModelProperty(3, "etm", false, false, false, false)]
		public int finishTime;

		[DataModelProperty(4, "ctm", false, false, false, false)]
		[ProtoBuf.ProtoMember(4)]
		public int cooldownTime;

		[DataModelProperty(5, "atm", false, false, false, false)]
		[ProtoBuf.ProtoMember(5)]
		public int attackTime;

		[DataModelProperty(6, "fn", false, false, false, false)]
		[ProtoBuf.ProtoMember(6)]
		public bool finished;

		[DataModelProperty(7, "last", false, false, false, false)]
		[ProtoBuf.ProtoMember(7)]
		public bool lastNode;

		/// <summary>
		/// Tags jump from 7 to 10; reward and opponents may be null, and protobuf-net then leaves
		/// them out of the encoding.
		/// </summary>
		[ProtoBuf.ProtoMember(10)]
		[DataModelProperty(10, "rwd", true, false, false, false)]
		public ScriptPrizeProtocolModel reward;

		[DataModelProperty(11, "ops", true, false, false, false)]
		[ProtoBuf.ProtoMember(11)]
		public List<BattleFindNPCProtocolModel> opponents;

		public override string ToString()
		{
			// List<T> does not override ToString, so opponents shows its type name rather than its
			// elements; reward shows whatever its own ToString returns.
			return string.Concat(new object[]
			{
				"DungeonBaseProtocolModel{subType=",
				this.subType,
				", level=",
				this.level,
				", finishTime=",
				this.finishTime,
				", cooldownTime=",
				this.cooldownTime,
				", attackTime=",
				this.attackTime,
				", finished=",
				this.finished,
				", lastNode=",
				this.lastNode,
				", reward=",
				this.reward,
				", opponents=",
				this.opponents,
				'}'
			});
		}
	}
}
