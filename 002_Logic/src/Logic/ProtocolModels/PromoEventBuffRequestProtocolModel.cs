/*
 * Request for a promo event buff with optional item id, hero id and cooldown flag, each nullable
 * so that only the fields set are written.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class PromoEventBuffRequestProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "id", true, false, false, false, "-1")]
		public int? itemId;

		[ProtoMember(2)]
		[DataModelProperty(2, "heroId", true, false, false, false, "0")]
		public int? heroId;

		/// <summary>
		/// bool? has three states; null is not written and prints as empty, unlike an explicit
		/// false.
		/// </summary>
		[ProtoMember(3)]
		[DataModelProperty(3, "cd", true, false, false, false, "1")]
		public bool? cooldown;

		public PromoEventBuffRequestProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"PromoEventBuffRequestProtocolModel{itemId=",
				this.itemId,
				", heroId=",
				this.heroId,
				", cooldown=",
				this.cooldown,
				'}'
			});
		}
	}
}
