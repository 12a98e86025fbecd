/*
 * Holds one title tier of an event as a protobuf-net contract: a level, a display name, a required
 * score, a float bonus multiplier, a protect price and four counts named for double promotion,
 * promotion, neutral and demotion. Each field's ProtoMember tag equals the first argument of its
 * DataModelProperty, running 1 to 9, and a short key sits beside it.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class EventTitleDataProtocolModel : AbstractData
	{
		[DataModelProperty(1, "lvl", false, false, false, false)]
		[ProtoMember(1)]
		public int level;

		[DataModelProperty(2, "name", false, false, false, false)]
		[ProtoMember(2)]
		public string name;

		[DataModelProperty(3, "dprm", false, false, false, false)]
		[ProtoMember(3)]
		public int doublePromotionCount;

		[ProtoMember(4)]
		[DataModelProperty(4, "prm", false, false, false, false)]
		public int promotionCount;

		[DataModelProperty(5, "nprm", false, false, false, false)]
		[ProtoMember(5)]
		public int neutralCount;

		[ProtoMember(6)]
		[DataModelProperty(6, "dmn", false, false, false, false)]
		public int demotionCount;

		[ProtoMember(7)]
		[DataModelProperty(7, "score", false, false, false, false)]
		public int requiredScore;

		/// <summary>
		/// float is the only non-integer field here; ToString formats it with the current culture,
		/// so the decimal separator can vary between machines.
		/// </summary>
		[DataModelProperty(8, "bonus", false, false, false, false)]
		[ProtoMember(8)]
		public float bonusMultiplier;

		[DataModelProperty(9, "prpr", false, false, false, false)]
		[ProtoMember(9)]
		public int protectPrice;

		public EventTitleDataProtocolModel()
		{
		}

		public override string ToString()
		{
			// name is wrapped in single quotes, and a null name prints as '' because Concat treats
			// null elements as empty strings.
			return string.Concat(new object[]
			{
				"EventTitleDataProtocolModel{level=",
				this.level,
				", name='",
				this.name,
				'\'',
				", doublePromotionCount=",
				this.doublePromotionCount,
				", promotionCount=",
				this.promotionCount,
				", neutralCount=",
				this.neutralCount,
				", demotionCount=",
				this.demotionCount,
				", requiredScore=",
				this.requiredScore,
				", bonusMultiplier=",
				this.bonusMultiplier,
				", protectPrice=",
				this.protectPrice,
				'}'
			});
		}
	}
}
