/*
 * Returns per-class counts as a list of HeroClassOnlineProtocolModel records, each holding an id,
 * a total and an online number.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ProtoBuf;


namespace Logic.ProtocolModels
{
	[ProtoContract]
	[DataModel]
	public sealed class GetHeroClassesCountsResponseProtocolModel : AbstractData
	{
		/// <summary>
		/// Stays null after deserializing if no records were sent, since the constructor creates no
		/// list.
		/// </summary>
		[ProtoMember(1)]
		[DataModelProperty(1, "counts", false, false, false, false)]
		public List<HeroClassOnlineProtocolModel> counts;

		public GetHeroClassesCountsResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return "GetHeroClassesCountsResponseProtocolModel{counts=" + this.counts + '}';
		}
	}
}
