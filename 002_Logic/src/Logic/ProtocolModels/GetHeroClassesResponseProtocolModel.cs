/*
 * Returns a list of HeroClassProtocolModel records under protobuf tag 1.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ProtoBuf;


namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoContract]
	public sealed class GetHeroClassesResponseProtocolModel : AbstractData
	{
		[ProtoMember(1)]
		[DataModelProperty(1, "classes", false, false, false, false)]
		public List<HeroClassProtocolModel> classes;

		public GetHeroClassesResponseProtocolModel()
		{
		}

		/// <summary>
		/// The list prints as its type name, or as empty text when null, so the records themselves
		/// never appear in this string.
		/// </summary>
		public override string ToString()
		{
			return "GetHeroClassesResponseProtocolModel{classes=" + this.classes + '}';
		}
	}
}
