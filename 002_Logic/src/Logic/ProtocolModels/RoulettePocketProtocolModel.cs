/*
 * One roulette pocket: an int id, an sbyte position limited to -128 through 127, and a
 * ScriptPrizeProtocolModel reward, at protobuf-net tags 1 to 3 with the keys id, pos and reward.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class RoulettePocketProtocolModel : AbstractData
	{
		public RoulettePocketProtocolModel()
		{
		}

		[DataModelProperty(1, "id", false, false, false, false)]
		[ProtoMember(1)]
		public int id;

		[DataModelProperty(2, "pos", false, false, false, false)]
		[ProtoMember(2)]
		public sbyte position;

		[ProtoMember(3)]
		[DataModelProperty(3, "reward", false, false, false, false)]
		public ScriptPrizeProtocolModel reward;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"RoulettePocketProtocolModel{id=",
				this.id,
				", position=",
				this.position,
				", reward=",
				this.reward,
				'}'
			});
		}
	}
}
