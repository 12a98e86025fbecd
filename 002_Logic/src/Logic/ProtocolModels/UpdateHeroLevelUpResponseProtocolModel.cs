/*
 * Response record holding a list of ItemPrototypeShopProtocolModel entries under key items; the
 * field stays null until it is assigned.
 */
using System.Collections.Generic;
using Logic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
	[global::ProtoBuf.ProtoContract, DataModel]
	public sealed class UpdateHeroLevelUpResponseProtocolModel : AbstractData
	{
		[global::ProtoBuf.ProtoMember(1)]
		[DataModelProperty(1, "items", true, false, false, false)]
		public List<ItemPrototypeShopProtocolModel> items;

		public UpdateHeroLevelUpResponseProtocolModel()
		{
		}

		public override string ToString()
		{
			return "UpdateHeroLevelUpResponseProtocolModel{items=" + this.items + '}';
		}
	}
}
