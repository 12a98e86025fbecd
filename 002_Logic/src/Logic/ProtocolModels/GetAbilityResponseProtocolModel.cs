/*
 * Holds a list of HeroAbilityProtocolModel entries under tag 1 together with an optional heroId
 * under tag 2, unlike GetAbilityRequestProtocolModel, where heroId takes tag 1.
 */
using System.Collections.Generic;

namespace Logic.ProtocolModels
{
	[DataModel]
	[ProtoBuf.ProtoContract]
	public sealed class GetAbilityResponseProtocolModel : AbstractData
	{
		[DataModelProperty(1, "abilities", false, false, false, false)]
		[ProtoBuf.ProtoMember(1)]
		public List<HeroAbilityProtocolModel> abilities;

		[DataModelProperty(2, "hid", true, false, false, false)]
		[ProtoBuf.ProtoMember(2)]
		public int? heroId;

		public override string ToString()
		{
			return "GetAbilityResponseProtocolModel{abilities=" + this.abilities + ", heroId=" + this.heroId + '}';
		}
	}
}
