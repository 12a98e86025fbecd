/*
 * Requests a hero with four optional fields: a login flag, a hero id and two flags asking for
 * actual data and rating event stats.
 */
using System.Runtime.CompilerServices;
using ProtoBuf;


namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class GetHeroRequestProtocolModel : AbstractData
	{
		/// <summary>
		/// Nullable bools let a sender tell unset apart from false, since only values that are set
		/// get written.
		/// </summary>
		[DataModelProperty(1, "login", true, false, false, false)]
		[ProtoMember(1)]
		public bool? login;

		[ProtoMember(2)]
		[DataModelProperty(2, "id", true, false, false, false)]
		public int? heroId;

		[ProtoMember(3)]
		[DataModelProperty(3, "act", true, false, false, false)]
		public bool? needActual;

		[ProtoMember(4)]
		[DataModelProperty(4, "evst", true, false, false, false)]
		public bool? needRatingEventStats;

		public GetHeroRequestProtocolModel()
		{
		}

		/// <summary>
		/// With only heroId 5 set this yields GetHeroRequestProtocolModel{login=, heroId=5,
		/// needActual=, needRatingEventStats=}.
		/// </summary>
		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"GetHeroRequestProtocolModel{login=",
				this.login,
				", heroId=",
				this.heroId,
				", needActual=",
				this.needActual,
				", needRatingEventStats=",
				this.needRatingEventStats,
				'}'
			});
		}
	}
}
