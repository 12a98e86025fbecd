/*
 * Holds a hero's roulette state: a pocket id, a spin counter and a prize model, at protobuf-net
 * tags 1 to 3 that match the DataModelProperty indexes.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class HeroRouletteProtocolModel : AbstractData
	{
		public HeroRouletteProtocolModel()
		{
		}

		[DataModelProperty(1, "pocket", false, false, false, false)]
		[ProtoMember(1)]
		public int pocketId;

		/// <summary>
		/// An sbyte, so the counter holds only -128 to 127.
		/// </summary>
		[ProtoMember(2)]
		[DataModelProperty(2, "spinCount", false, false, false, false)]
		public sbyte spinCount;

		[ProtoMember(3)]
		[DataModelProperty(3, "reward", false, false, false, false)]
		public ScriptPrizeProtocolModel reward;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"HeroRouletteProtocolModel{pocketId=",
				this.pocketId,
				", spinCount=",
				this.spinCount,
				", reward=",
				this.reward,
				'}'
			});
		}
	}
}
