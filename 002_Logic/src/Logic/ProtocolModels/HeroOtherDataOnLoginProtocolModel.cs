/*
 * Holds the shared part of another hero's data: the nested hero message, a rate, optional
 * abilities, an optional hero id and optional items. HeroOtherDataResponseProtocolModel carries it
 * as heroCommon.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ProtoBuf;


namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class HeroOtherDataOnLoginProtocolModel : AbstractData
	{
		[DataModelProperty(1, "hero", false, true, false, false)]
		[ProtoMember(1)]
		public HeroProtocolModel hero;

		[ProtoMember(2)]
		[DataModelProperty(2, "rate", false, false, false, false)]
		public int rate;

		[ProtoMember(3)]
		[DataModelProperty(3, "abilities", true, false, false, false)]
		public List<HeroAbilityProtocolModel> abilities;

		/// <summary>
		/// Here heroId is an int?, whereas HeroLoginDataResponseProtocolModel sends its heroId as a
		/// plain int.
		/// </summary>
		[ProtoMember(4)]
		[DataModelProperty(4, "hid", true, false, false, false)]
		public int? heroId;

		[ProtoMember(5)]
		[DataModelProperty(5, "items", true, false, false, false)]
		public List<ItemProtocolModel> items;

		public HeroOtherDataOnLoginProtocolModel()
		{
		}

		/// <summary>
		/// The nested hero prints via its own ToString; the two lists print their type name, or
		/// nothing when null.
		/// </summary>
		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"HeroOtherDataOnLoginProtocolModel{hero=",
				this.hero,
				", rate=",
				this.rate,
				", abilities=",
				this.abilities,
				", heroId=",
				this.heroId,
				", items=",
				this.items,
				'}'
			});
		}
	}
}
