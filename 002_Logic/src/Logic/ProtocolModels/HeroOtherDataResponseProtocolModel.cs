/*
 * Returns another hero's data split into two optional parts, heroCommon of type
 * HeroOtherDataOnLoginProtocolModel and heroOther of type HeroShortDataOnLoginProtocolModel, plus
 * optional rating event stats.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ProtoBuf;


namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class HeroOtherDataResponseProtocolModel : AbstractData
	{
		/// <summary>
		/// All three fields are references, so any part that was not sent stays null and callers
		/// must check each one.
		/// </summary>
		[DataModelProperty(1, "hero", true, false, false, false)]
		[ProtoMember(1)]
		public HeroOtherDataOnLoginProtocolModel heroCommon;

		[ProtoMember(2)]
		[DataModelProperty(2, "other", true, false, false, false)]
		public HeroShortDataOnLoginProtocolModel heroOther;

		[ProtoMember(3)]
		[DataModelProperty(3, "evst", true, false, false, false)]
		public List<RatingEventStatsProtocolModel> eventStats;

		public HeroOtherDataResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"HeroOtherDataResponseProtocolModel{heroCommon=",
				this.heroCommon,
				", heroOther=",
				this.heroOther,
				", eventStats=",
				this.eventStats,
				'}'
			});
		}
	}
}
