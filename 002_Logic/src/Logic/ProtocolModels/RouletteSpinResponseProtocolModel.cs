/*
 * Response that returns the hero's roulette state as one HeroRouletteProtocolModel at protobuf-net
 * tag 1, printed through that model's own ToString.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class RouletteSpinResponseProtocolModel : AbstractData
	{
		public RouletteSpinResponseProtocolModel()
		{
		}

		[ProtoMember(1)]
		[DataModelProperty(1, "roulette", false, true, false, false)]
		public HeroRouletteProtocolModel roulette;

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"RouletteSpinResponseProtocolModel{roulette=",
				this.roulette,
				'}'
			});
		}
	}
}
