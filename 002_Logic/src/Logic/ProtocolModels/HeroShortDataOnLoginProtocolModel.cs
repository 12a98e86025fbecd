/*
 * Carries a short view of a hero: a nested HeroShortProtocolModel, trophies, abilities, an
 * optional id, buffs and items. HeroOtherDataResponseProtocolModel carries it as heroOther.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ProtoBuf;


namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class HeroShortDataOnLoginProtocolModel : AbstractData
	{
		/// <summary>
		/// As in the other login models, hero has the second DataModelProperty flag set, while the
		/// lists and the id have only the first.
		/// </summary>
		[DataModelProperty(1, "hero", false, true, false, false)]
		[ProtoMember(1)]
		public HeroShortProtocolModel hero;

		[DataModelProperty(2, "trophies", true, false, false, false)]
		[ProtoMember(2)]
		public List<TrophyProtocolModel> trophies;

		[DataModelProperty(3, "abilities", true, false, false, false)]
		[ProtoMember(3)]
		public List<HeroAbilityProtocolModel> abilities;

		[DataModelProperty(4, "hid", true, false, false, false)]
		[ProtoMember(4)]
		public int? heroId;

		[DataModelProperty(5, "buffs", true, false, false, false)]
		[ProtoMember(5)]
		public List<BuffProtocolModel> buffs;

		[ProtoMember(6)]
		[DataModelProperty(6, "items", true, false, false, false)]
		public List<ItemProtocolModel> items;

		public HeroShortDataOnLoginProtocolModel()
		{
		}

		/// <summary>
		/// With every member null this prints HeroShortDataOnLoginProtocolModel{hero=, trophies=,
		/// abilities=, heroId=, buffs=, items=}.
		/// </summary>
		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"HeroShortDataOnLoginProtocolModel{hero=",
				this.hero,
				", trophies=",
				this.trophies,
				", abilities=",
				this.abilities,
				", heroId=",
				this.heroId,
				", buffs=",
				this.buffs,
				", items=",
				this.items,
				'}'
			});
		}
	}
}
