/*
 * Response that describes the roulette: the pocket list, the hero's current roulette state, three
 * prices and a minimum hero level, all non-nullable, at protobuf-net tags 1 to 6. The pocket model
 * and the hero state model each carry a ScriptPrizeProtocolModel reward.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class RouletteInfoResponseProtocolModel : AbstractData
	{
		public RouletteInfoResponseProtocolModel()
		{
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "pockets", false, false, false, false)]
		public List<RoulettePocketProtocolModel> pockets;

		[DataModelProperty(2, "roulette", false, false, false, false)]
		[ProtoMember(2)]
		public HeroRouletteProtocolModel roulette;

		/// <summary>
		/// spinPrice, spinRealsPrice and retryPrice are separate plain ints, so for each one a zero
		/// value and an absent tag read back alike.
		/// </summary>
		[ProtoMember(3)]
		[DataModelProperty(3, "price", false, false, false, false)]
		public int spinPrice;

		[DataModelProperty(4, "rprice", false, false, false, false)]
		[ProtoMember(4)]
		public int spinRealsPrice;

		[DataModelProperty(5, "retry", false, false, false, false)]
		[ProtoMember(5)]
		public int retryPrice;

		[DataModelProperty(6, "minLvl", false, false, false, false)]
		[ProtoMember(6)]
		public int minHeroLevel;

		public override string ToString()
		{
			// pockets prints as the list's type name, not as its pockets.
			return string.Concat(new object[]
			{
				"RouletteInfoResponseProtocolModel{pockets=",
				this.pockets,
				", roulette=",
				this.roulette,
				", spinPrice=",
				this.spinPrice,
				", spinRealsPrice=",
				this.spinRealsPrice,
				", retryPrice=",
				this.retryPrice,
				", minHeroLevel=",
				this.minHeroLevel,
				'}'
			});
		}
	}
}
